/*
 * Holds one player's client-side reward state: it asks the server for reward page data, rebuilds
 * the replies into maps keyed by day, slot or VIP level, and answers which rewards can be taken or
 * need a red point by reading the player's dynamic attributes. Each claim method sends a
 * C2S_GetReward and sets a busy flag for its kind. OnPlayerAttributeChanged clears that flag when
 * the matching state attribute changes, and refreshes UIJiangLi if it is open.
 * OnPlayerDataInitialized subscribes those handlers and may send the first daily query. Text and
 * icon helpers turn RewardItemData into labels and cache hover text per GameObject.
 */
using UnityEngine;
using vallerel;
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class DailyRewardMgr
	{
		/// <summary>
		/// Set true by OnQueryRewardDataRet when a daily login reply arrives; OnSceneReady reads it
		/// so entering town only queries until the first reply.
		/// </summary>
		public bool QueriedDailyRewardList
		{
			get { return m_bQueriedDailyRewardList; }
			set { m_bQueriedDailyRewardList = value; }
		}

		/// <summary>
		/// Hands out the live dictionary, so callers see every later write made by
		/// SetShowRewardInfo.
		/// </summary>
		public Dictionary<GameObject, string> DescribeDic
        {
            get { return m_DescribeDic; }
        }

		/// <summary>
		/// Null until the first daily login reply; each reply replaces it with a new dictionary
		/// keyed by the index field of each server Reward_List.
		/// </summary>
		private Dictionary<int, List<RewardItemData>> m_mapDailyRewardData;
		/// <summary>
		/// Built from the same reply as the daily map; GetVipDailyRewardList looks it up by VIP
		/// level.
		/// </summary>
		private Dictionary<int, List<RewardItemData>> m_mapVIPDailyRewardData;

		//渠道充值
		private Dictionary<int, List<RewardItemData>> m_mapRechargeRewardData;
		

		private Dictionary<int, List<RewardItemData>> m_mapGiftRewardData;

		private List<RewardItemData> m_listLoginRewardData;

		/// <summary>
		/// Created anew in Init, so calling Init again drops all cached hover text.
		/// </summary>
		private Dictionary<GameObject, string> m_DescribeDic;
		
		/// <summary>
		/// Cached once in Init; the title, VIP and login reward getters read it directly instead of
		/// waiting for server data.
		/// </summary>
		private DailyRewardTable m_DailyRewardTable;

		private Player m_player;
		/// <summary>
		/// Busy flags: each is set when its claim is sent and cleared when OnPlayerAttributeChanged
		/// sees the matching state attribute. While one is set, further taps send nothing. Init
		/// resets only the daily and VIP daily flags.
		/// </summary>
		private bool m_bCheckDailyReward = false;
		private bool m_bCheckVIPDailyReward = false;
		private bool m_bCheckTitleDailyReward = false;
		
		private bool m_bQueriedDailyRewardList = false;
		
		private bool m_bCheckWeekReward = false;
		
		/// <summary>
		/// Set by TaskWeekReward, TakeVIPDailyReward and TakeTitleReward to the reward list of the
		/// claim being attempted.
		/// </summary>
		private List<RewardItemData> m_CurTakeRewardList;
		
		
		/// <summary>
		/// The player is stored before Init so every later attribute read goes to this player.
		/// </summary>
		public DailyRewardMgr(Player player)
		{
			m_player = player;
			Init();
		}

		public void Init()
		{
			// Nulling the server-built maps makes their getters return null until a fresh reply
			// arrives.
			m_DailyRewardTable = Singleton<DataTableMgr>.Instance
				.GetDataTable<DailyRewardTable>(DataTableName.DAILY_REWARD_TABLE);
			
			m_mapDailyRewardData = null;
			m_mapVIPDailyRewardData = null;
			m_mapRechargeRewardData = null;
			m_mapGiftRewardData = null;
			m_bCheckDailyReward = false;
			m_bCheckVIPDailyReward = false;

			m_DescribeDic = new Dictionary<GameObject, string>();
		}

		public void Update()
		{
		}
		
		public void Release()
		{
		}
		
		/// <summary>
		/// Opens UIJiangLi when it is closed and closes it when it is open.
		/// </summary>
		public void ToggleDailyReward()
		{
			if (!UIMgr.instance.IsOpen<UIJiangLi>())
				OpenWindow();
			else
				CloseWindow();
		}
		
		public void OpenWindow()
		{
			UIMgr.instance.ShowUi<UIJiangLi>();
		}
		
		public void CloseWindow()
		{
			UIMgr.instance.CloseUi<UIJiangLi>();
		}

		public void OnWindowShow()
        {
           
        }

        public void OnWindowHide()
        {
          
        }

		// Get Data ***********************************

		public Dictionary<int, List<RewardItemData>> GetDailyRewardMap()
		{
			// Returns null before the first daily login reply.
			return m_mapDailyRewardData;
		}

		public Dictionary<int, List<RewardItemData>> GetVIPDailyRewardMap()
		{
			return m_mapVIPDailyRewardData;
		}
		
		public Dictionary<int, List<RewardItemData>> GetTitleRewardMap()
		{
			// Comes from the static table, so it is usable right after Init, unlike the
			// server-built maps.
			return m_DailyRewardTable.MapTitleReward;
		}

		public Dictionary<int, List<RewardItemData>> GetVIPRewardMap()
		{
			return m_DailyRewardTable.MapVIPReward;
		}

		public Dictionary<int, List<RewardItemData>> GetRechargeRewardMap()
		{
			return m_mapRechargeRewardData;
		}

		/// <summary>
		/// Returns null when the map is not built yet or has no entry for nIndex. The brace-less
		/// outer if makes the inner check its body.
		/// </summary>
		public List<RewardItemData> GetDailyRewardList( int nIndex )
		{
			Dictionary<int, List<RewardItemData>> dicDailyReward = GetDailyRewardMap();
			
			if( dicDailyReward != null )
			if( dicDailyReward.ContainsKey(nIndex) )
			{
				return dicDailyReward[nIndex];
			}
			
			return null;
		}

		public List<RewardItemData> GetVipDailyRewardList( int nVIPLevel )
		{
			Dictionary<int, List<RewardItemData>> dicVipDailyReward = GetVIPDailyRewardMap();

			if (dicVipDailyReward != null)
				if (dicVipDailyReward.ContainsKey(nVIPLevel))
			{
				return dicVipDailyReward[nVIPLevel];
			}

			return null;
		}

		/// <summary>
		/// Looks in the table's VIP map, not the server's VIP daily map.
		/// </summary>
		public List<RewardItemData> GetVipRewardList(int nVIPLevel)
		{
			Dictionary<int, List<RewardItemData>> dicVipReward = GetVIPRewardMap();
			
			if (dicVipReward != null)
				if (dicVipReward.ContainsKey(nVIPLevel))
				{
					return dicVipReward[nVIPLevel];
				}
			
			return null;
		}

		/// <summary>
		/// Example: for a list of three entries, indexes 0 to 2 return an entry, and 3 or -1 return
		/// null.
		/// </summary>
		public RewardItemData GetVipRewardItem(int nVIPLevel, int nIndex)
		{
			List<RewardItemData> rewardItemList = GetVipRewardList(nVIPLevel);
			
			if (rewardItemList == null)
				return null;
			
			if (nIndex < rewardItemList.Count && nIndex >= 0)
			{
				return rewardItemList[nIndex];
			}
			
			return null;
		} 

		/// <summary>
		/// The login list comes from the table; TakeDailyReward uses it for the bag space check.
		/// </summary>
		public List<RewardItemData> GetLoginRewardList()
		{
			return m_DailyRewardTable.LoginReward;
		}
		
		// Send Message ***********************************
		public void QueryDailyReward()
		{
			// Asks for the daily login page. The reply fills both the daily and the VIP daily
			// maps.
			QueryReward(REWARD_PAGE_TYPE.REWARD_PAGE_DAILY_LOGINREWARD);
		}

		public void QueryRechargeReward()
		{
			QueryReward(REWARD_PAGE_TYPE.REWARD_PAGE_CHANNEL_RECHARGE);
		}

		//体力奖励领取
		public void QueryTiLiReward()
		{
			// Uses its own request type with no page type, so no reply is handled by
			// OnQueryRewardDataRet.
			C2S_Receive_TireReward_Request kMsg = new C2S_Receive_TireReward_Request();
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
		}
		
		public void QueryCompensationGiftReward()
		{
			QueryReward(REWARD_PAGE_TYPE.REWARD_COMPENSATION_GIFT);
		}

		/// <summary>
		/// OnQueryRewardDataRet takes the matching reply type and branches on the same page type.
		/// </summary>
		public void QueryReward(REWARD_PAGE_TYPE optType)
		{
			C2S_RequestRewardUIData kMsg = new C2S_RequestRewardUIData();
			kMsg.reward_page_type = optType;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
		}

		/// <summary>
		/// Branches on the page type echoed by the server. A daily reply rebuilds the daily and VIP
		/// daily maps, then refreshes the open window. A recharge reply rebuilds the recharge map.
		/// A compensation gift reply changes nothing here.
		/// </summary>
		public void OnQueryRewardDataRet(S2C_RequestRewardUIDataResult msg)
		{
			if (msg.reward_page_type == REWARD_PAGE_TYPE.REWARD_PAGE_DAILY_LOGINREWARD)
			{
				m_bQueriedDailyRewardList = true;

				RebuldRewardMap(ref m_mapDailyRewardData, msg.daily_reward);

				RebuldRewardMap(ref m_mapVIPDailyRewardData, msg.vip_daily_reward);
				
				if(UIMgr.instance.IsOpen<UIJiangLi>())
				{
					UIMgr.instance.SendMessage<UIJiangLi>("Refresh");
				}
			}
			else if (msg.reward_page_type == REWARD_PAGE_TYPE.REWARD_PAGE_CHANNEL_RECHARGE)
			{
				// RebuldRewardList assigns a new dictionary anyway, so this Clear only empties the
				// old instance for callers still holding it from GetRechargeRewardMap.
				if (m_mapRechargeRewardData != null)
					m_mapRechargeRewardData.Clear();
				RebuldRewardList(ref m_mapRechargeRewardData, msg.recharge_reward);
			}
			else if (msg.reward_page_type == REWARD_PAGE_TYPE.REWARD_COMPENSATION_GIFT)
			{
			}
		}

		/// <summary>
		/// Builds one single-entry list per reward item, keyed by its position. ITEM takes value as
		/// ID with Count 1, and other types take value as the amount. Example: [ITEM 501, SILVER
		/// 2000] gives {0: [item 501 x1], 1: [silver x2000]}.
		/// </summary>
		void RebuldRewardList(ref Dictionary<int, List<RewardItemData>> rewardMap, Reward_List totalRewardList)
		{
			// Because rewardMap is passed by ref, this assignment replaces the caller's field, not
			// just a local copy.
			rewardMap = new Dictionary<int, List<RewardItemData>>();

			for (int i = 0; i < totalRewardList.reward_item.Count; i++)
			{
				List<RewardItemData> RewardItemList = new List<RewardItemData>();
				RewardItemData data = new RewardItemData();
				data.DType = (RewardType)totalRewardList.reward_item[i].reward_type;
				if (data.DType == RewardType.ITEM)
				{
					data.ID = totalRewardList.reward_item[i].value;
					data.Count = 1;
				}
				else
				{
					data.Count = totalRewardList.reward_item[i].value;
				}
				RewardItemList.Add(data);

				rewardMap.Add(i, RewardItemList);
			}
		}

		/// <summary>
		/// Builds one list per Reward_List keyed by its index. Items with the same ID in the same
		/// list merge their counts. A repeated index makes Dictionary.Add throw, and the partly
		/// built map stays in the caller's field.
		/// </summary>
		void RebuldRewardMap(ref Dictionary<int, List<RewardItemData>> rewardMap, List< Reward_List > totalRewardList )
		{	
			rewardMap = new Dictionary<int, List<RewardItemData>>();
			
			//恢复数据到数据结构
			
			// 遍历所有天数
			for (int i = 0; i < totalRewardList.Count; i++)
			{
				// 每天的数据列表
				List<RewardItemData> RewardItemList = new List<RewardItemData>();
				
				for (int j = 0; j < totalRewardList[i].reward_item.Count; j++)
				{               
					RewardItemData data = new RewardItemData();
					data.DType = (RewardType)totalRewardList[i].reward_item[j].reward_type;

					// 道具ID相同要合并
					if (data.DType == RewardType.ITEM)
					{							
						// 查找之前的item记录
						int lastRecordIndex = 0;
						// Linear search of the entries already added for this day, looking for an
						// ITEM with the same ID.
						while (lastRecordIndex < RewardItemList.Count)
						{
							if (RewardItemList[lastRecordIndex].DType == RewardType.ITEM &&
							    RewardItemList[lastRecordIndex].ID == totalRewardList[i].reward_item[j].value)
							{
								// Example: ITEM 501 count 2, then ITEM 501 count 3, leaves a
								// single entry with count 5.
								RewardItemList[lastRecordIndex].Count += totalRewardList[i].reward_item[j].count;
								break;
							}
							lastRecordIndex++;
						}
						
						// 没有之前的记录
						if (lastRecordIndex == RewardItemList.Count)
						{
							data.ID = totalRewardList[i].reward_item[j].value;
							data.Count = totalRewardList[i].reward_item[j].count;
						}
						else
						{
							// Skipping the Add keeps the merged item from appearing twice.
							continue;
						}
					}
					else
					{
						// Non-item rewards use value as the amount and ignore count; they are
						// never merged, so two SILVER entries stay separate.
						data.Count = totalRewardList[i].reward_item[j].value;
					}
					
					RewardItemList.Add(data);
				}

				rewardMap.Add((int)totalRewardList[i].index, RewardItemList);
			}
		}
		
		
		
		/// <summary>
		/// Checks bag space before the busy flag, so a full bag shows the toast even while a claim
		/// is pending. The sound plays only once the request is sent.
		/// </summary>
		public void TakeDailyReward()
		{
			List<Item> itemList = GetItemListForRewardList(GetLoginRewardList());
			KitBagPageInfo kitBagPageInfo = m_player.Data.KitBagSys.HaveFreeCountForItems(
				KitBagePageDefine.COMMON_KITBAG, itemList);

			if (!kitBagPageInfo.IsFree)
			{
				string str = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(kitBagPageInfo.Page);
				UIMgr.instance.ShowToast(str);
				return;
			}

			if (m_bCheckDailyReward)
			{
				return;
			}

			m_bCheckDailyReward = true;

			C2S_GetReward kMsg = new C2S_GetReward();
			kMsg.reward_option = REWARD_OPTION.REWARD_OPTION_DAILY_LOGIN;

			NetWorkMgr.NetWork.SendNetMessage(kMsg);
			
			
			SoundManager.instance.PlaySoundEffect("GetReward");
		}

		/// <summary>
		/// Refuses once weeksignlasttime falls on today. Otherwise it takes the list for nDayCount
		/// from the server-built daily map, checks bag space, then applies the busy flag and sends
		/// the request.
		/// </summary>
		public void TaskWeekReward(int nDayCount)
		{
			if (TakenForWeekRewardInToday())
			{
				UIMgr.instance.ShowToast("领取失败!");
				return;
			}

			m_CurTakeRewardList = GetDailyRewardList(nDayCount);

			List<Item> itemList = GetItemListForRewardList(m_CurTakeRewardList);
			KitBagPageInfo kitBagPageInfo = m_player.Data.KitBagSys.HaveFreeCountForItems(
				KitBagePageDefine.COMMON_KITBAG, itemList);
			
			if (!kitBagPageInfo.IsFree)
			{
				string str = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(kitBagPageInfo.Page);
				UIMgr.instance.ShowToast(str);
				return;
			}
			
			if (m_bCheckWeekReward)
			{
				return;
			}

			m_bCheckWeekReward = true;
			
			C2S_GetReward kMsg = new C2S_GetReward();
			kMsg.reward_option = REWARD_OPTION.REWARD_OPTION_WEEK;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
			
			SoundManager.instance.PlaySoundEffect("GetReward");

		}
		
		/// <summary>
		/// Adds one template per ITEM entry, whatever its Count, so an item x5 counts as one Item
		/// for the bag check. Other reward types add nothing.
		/// </summary>
		public List<Item> GetItemListForRewardList(List<RewardItemData> rewardList)
		{
			List<Item> itemList = new List<Item>();

			for (int i = 0; i < rewardList.Count; i++)
			{
				if (rewardList[i].DType == RewardType.ITEM)
				{
					itemList.Add(Singleton<ItemFactory>.Instance.GetItemTemplet(rewardList[i].ID));
				}
			}

			return itemList;
		}

		/// <summary>
		/// Does no bag check. A missing viplevel attribute falls back to level 0 for the list
		/// lookup.
		/// </summary>
		public void TakeVIPDailyReward()
		{
			if (m_bCheckVIPDailyReward)
			{
				return;
			}

			uint viplv = 0;
			DynamicAttribute vipAttribute = m_player.Data.GetAttribute("viplevel");
			if (vipAttribute != null)
			{
				viplv = vipAttribute.AttributeValue.AsUInt();
			}

			m_bCheckVIPDailyReward = true;

			m_CurTakeRewardList = GetVipDailyRewardList((int)viplv);

			C2S_GetReward kMsg = new C2S_GetReward();
			kMsg.reward_option = REWARD_OPTION.REWARD_OPTION_VIP_LOGIN;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
			
			SoundManager.instance.PlaySoundEffect("GetReward");
		}
		
		/// <summary>
		/// Stores the title list only when the table has the player's titlelv. The request is sent
		/// even when there is no such entry, unless the busy flag is set.
		/// </summary>
		public void TakeTitleReward()
		{
			// 爵位等级
			uint titleLevel = m_player.Data.GetAttribute("titlelv").AttributeValue.AsUInt();

			// 领取爵位礼包
			Dictionary<int, List<RewardItemData>> reward = GetTitleRewardMap();
			if (reward.ContainsKey((int)titleLevel))
			{
				m_CurTakeRewardList = reward[(int)titleLevel];
			}

			if (m_bCheckTitleDailyReward)
			{
				return;
			}

			m_bCheckTitleDailyReward = true;

			C2S_GetReward kMsg = new C2S_GetReward();
			kMsg.reward_option = REWARD_OPTION.REWARD_OPTION_NOBILITY_REWARD;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
			
			SoundManager.instance.PlaySoundEffect("GetReward");
		}

		/// <summary>
		/// Sends the same option as the VIP daily claim, plus the level as param. It uses no busy
		/// flag and no bag check, so each call sends a request.
		/// </summary>
		public void TakeVIPReward(int nVIPLevel)
		{
			C2S_GetReward kMsg = new C2S_GetReward();
			kMsg.reward_option = REWARD_OPTION.REWARD_OPTION_VIP_LOGIN;
			kMsg.param = (uint)nVIPLevel;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
			
			SoundManager.instance.PlaySoundEffect("GetReward");
		}

		/// <summary>
		/// Players whose BeFreshPlayer is true skip the first query here; OnSceneReady can send it
		/// later in town. Each call subscribes both handlers again.
		/// </summary>
		public void OnPlayerDataInitialized()
		{
			bool BeFreshPlayer = GameClient.Instance.SelfPlayer.Data.GetAttribute("BeFreshPlayer").AttributeValue.AsBool();
			if (!BeFreshPlayer)
			{
				QueryDailyReward();
			}

			m_player.Data.OnAttributeChanged += OnPlayerAttributeChanged;
			EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;
		}

		/// <summary>
		/// Each state attribute clears its own busy flag and refreshes the open window, which
		/// unlocks the matching claim method.
		/// </summary>
		public void OnPlayerAttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			if (attribute.GetAttributeName() == "dailyrewardstate")
			{
				m_bCheckDailyReward = false;
				if(UIMgr.instance.IsOpen<UIJiangLi>())
				{
					UIMgr.instance.SendMessage<UIJiangLi>("Refresh");
				}
			}
			else if (attribute.GetAttributeName() == "viprewardstate")
			{
				m_bCheckVIPDailyReward = false;
				if(UIMgr.instance.IsOpen<UIJiangLi>())
				{
					UIMgr.instance.SendMessage<UIJiangLi>("Refresh");
				}
			}
			else if (attribute.GetAttributeName() == "titlerewardstate")
			{
				m_bCheckTitleDailyReward = false;
				if(UIMgr.instance.IsOpen<UIJiangLi>())
				{
					UIMgr.instance.SendMessage<UIJiangLi>("Refresh");
				}
			}
			else if (attribute.GetAttributeName() == "weeksignlasttime")
			{
				m_bCheckWeekReward = false;
				if(UIMgr.instance.IsOpen<UIJiangLi>())
				{
					UIMgr.instance.SendMessage<UIJiangLi>("Refresh");
				}
			}
		}

		/// <summary>
		/// Queries only in the town world and only until a daily login reply has set
		/// QueriedDailyRewardList.
		/// </summary>
		public void OnSceneReady( bool bFirst )
		{
			if(GameClient.Instance.p_eWorldType == WorldType.TOWN && !QueriedDailyRewardList)					
			{
				QueryDailyReward();
			}
		}

		#region 数据查询

		/// <summary>
		/// Only 0 counts as takeable. TakenForTitleReward is true only for 1, so any other value
		/// makes both return false.
		/// </summary>
		public bool IsCanTakeForTitleReward()
		{
			uint title = m_player.Data.GetAttribute("titlerewardstate").AttributeValue.AsUInt();
			if(title == 0)
				return true;

			return false;
		}

		public bool TakenForTitleReward()
		{
			uint title = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlerewardstate").AttributeValue.AsUInt();
			return title == 1;
		}

		/// <summary>
		/// Reads through GameClient's SelfPlayer, not m_player, and treats only 1 as taken.
		/// </summary>
		public bool TakenForDailyReward()
		{
			uint dailyrewardstate = GameClient.Instance.SelfPlayer.Data.GetAttribute("dailyrewardstate").AttributeValue.AsUInt();
			return dailyrewardstate == 1u;
		}

		public bool TakenForDailyVIPReward()
		{
			uint viprewardstate = GameClient.Instance.SelfPlayer.Data.GetAttribute("viprewardstate").AttributeValue.AsUInt();
			return viprewardstate == 1u;
		}

		//是否周签到已经领取
		public bool TakenForWeekRewardInToday()
		{
			return IsToday("weeksignlasttime");
		}
		
		/// <summary>
		/// A missing attribute returns false, so TakenForWeekRewardInToday lets the claim go ahead.
		/// </summary>
		public bool IsToday(string strAttributeName)
		{
			DynamicAttribute attribute = m_player.Data.GetAttribute(strAttributeName);
			if (attribute != null)
			{
				ulong time = attribute.AttributeValue.AsULong();
				return MiscUtils.IsToday(time);
			}
			
			return false;
		}

		//每日奖励领取记录字段
		public string GetDailyRewardRecord()
		{
			// Returns an empty string when the attribute is missing.
			DynamicAttribute attribute = m_player.Data.GetAttribute("dailyrewardrecord");
			if (attribute != null)
			{
				return attribute.AttributeValue.AsString();
			}

			return string.Empty;
		}
		
		//周签到次数
		public int GetWeekSignTimes()
		{
			// A missing attribute yields int.MaxValue, so IsShowWeekRedPoint's >= 7 test hides the
			// dot.
			DynamicAttribute attribute = m_player.Data.GetAttribute("weeksigntimes");
			if (attribute != null)
			{
				return attribute.AttributeValue.AsInt();
			}
			
			return int.MaxValue;
		}

		//天数领取奖励
		public bool IsCanTakeForDailyReward(int nDayCount)
		{
			// IsShowVIPRedPoint passes 8, so this value takes the VIP path: no VIP level gives
			// false, and a state of 0 or 1 decides. Any other state falls through to the login
			// count check below.
			if (nDayCount == 8)
			{
				DynamicAttribute attribute = m_player.Data.GetAttribute("viplevel");
				if (attribute == null || attribute.AttributeValue.AsUInt() < 1)
				{
					return false;
				}

				uint viprewardstate = m_player.Data.GetAttribute("viprewardstate").AttributeValue.AsUInt();
				if (viprewardstate == 0)
				{
					return true;
				}
				else if (viprewardstate == 1)
				{
					return false;
				}
			}

			DynamicAttribute attributeLogin = m_player.Data.GetAttribute("consecutivelogincount");
			// A missing login count counts as 0, so no positive day number matches.
			int nConsecutiveloginCount = attributeLogin == null ? 0 : (int)attributeLogin.AttributeValue.AsUInt();
			// Only the day equal to the consecutive login count can be taken, and only when the
			// last claim is not on today's date. Example: count 3 and last claim today gives
			// false; last claim yesterday gives true.
			if (nDayCount == nConsecutiveloginCount)
			{
				//第二天以后如果上次领取时间小于当日0点，需要重置登陆领取按钮
				DynamicAttribute attributeLogin1 = m_player.Data.GetAttribute("lastdailyrewardtime");
				if (attributeLogin1 != null)
				{
					ulong lastdailyrewardtimeEx = attributeLogin1.AttributeValue.AsULong();
					DateTime lastdailyrewardtime = BtDateTime.Time_tToDateTime((long)lastdailyrewardtimeEx);
					DateTime currentDate = BtDateTime.GetNowDateTime();
					
					if (nDayCount == 1)
					{
						// For day 1, a stored time of 0 skips the same-date test and returns true.
						if (lastdailyrewardtimeEx != 0 && currentDate.Year == lastdailyrewardtime.Year &&
						    currentDate.Month == lastdailyrewardtime.Month && (currentDate.Day - lastdailyrewardtime.Day) < 1)
						{
							return false;
						}
					}
					else
					{
						// The date test needs the same year and month and a day difference below
						// 1; a claim in an earlier month passes.
						if (currentDate.Year == lastdailyrewardtime.Year &&
						    currentDate.Month == lastdailyrewardtime.Month && (currentDate.Day - lastdailyrewardtime.Day) < 1)
						{
							return false;
						}
					}	
				}

				return true;
			}
			return false;
		}


		public bool IsCanTakeForVIPReward(int nVIPLevel)
		{
			// Returns false for every level.
			return false;
		}
		
		#endregion

		#region 界面数据
		
		/// <summary>
		/// Joins one line per reward with '\n'. An item line wraps its name in the colour prefix
		/// and a closing [-] tag. Example: [item x2, silver x500] gives
		/// "&lt;colour&gt;Name[-]x2\n&lt;silver text&gt;x500". An unknown type adds only the
		/// separator.
		/// </summary>
		public string GetRewardDescribeInfo(List<RewardItemData> rewardList)
		{
			string text = string.Empty;
			if (rewardList == null)
			{
				return text;
			}

			StringTable stringTab = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            
            for (int i = 0; i < rewardList.Count; i++)
			{
                if(i != 0)
                {
                    text += '\n';
                }
				if (rewardList[i].DType == RewardType.ITEM)
				{
					Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(rewardList[i].ID);
					string itemName = item.GetAttribute("name").AttributeValue.AsString();
					
					string itemColorStr = LabelColorType.WHITE;
					Variable colorVar = item.GetAttribute("itemcolor").AttributeValue;
					// With no itemcolor value, the name keeps the white prefix.
					if (colorVar != null)
					{
						LabelColor col = (LabelColor)colorVar.AsInt();
						itemColorStr = LabelColorType.GetLabelColorValue(col);
					}
					
					itemName = string.Format("{0}{1}[-]x{2}", itemColorStr, itemName, rewardList[i].Count);
					text += itemName;
				}
				else if (rewardList[i].DType == RewardType.SILVER)
				{
					string strSilver = stringTab.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
					text += string.Format("{0}x{1}", strSilver, rewardList[i].Count);
				}
				else if (rewardList[i].DType == RewardType.MONEY)
				{
					string strCoin = stringTab.GetString(LocalStringIndex.STR_GLOBAL_COIN);
					text += string.Format("{0}x{1}", strCoin, rewardList[i].Count);
				}
				else if (rewardList[i].DType == RewardType.EXP)
				{
					string strExp = stringTab.GetString(LocalStringIndex.STR_GLOBAL_EXP);
					text += string.Format("{0}x{1}", strExp, rewardList[i].Count);
				}
				else if (rewardList[i].DType == RewardType.TIRE)
				{
					string strTire = stringTab.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
					text += string.Format("{0}x{1}", strTire, rewardList[i].Count);
				} 
				else if (rewardList[i].DType == RewardType.SKILLPOINT)
				{
					string strEnergy = stringTab.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
					text += string.Format("{0}x{1}", strEnergy, rewardList[i].Count);
				}
			}
			
			return text;
		}

		/// <summary>
		/// Formats a single reward without colour markup; null input gives an empty string, and an
		/// unknown type also gives an empty string.
		/// </summary>
		public string GetRewardItemInfo(RewardItemData rewardItem)
		{
			string text = string.Empty;
			if (rewardItem == null)
			{
				return text;
			}
			
			StringTable stringTab = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			
			if (rewardItem.DType == RewardType.ITEM)
			{
				Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(rewardItem.ID);
				string itemName = item.GetAttribute("name").AttributeValue.AsString();
				text += string.Format("{0}x{1}", itemName, rewardItem.Count);
			}
			else if (rewardItem.DType == RewardType.SILVER)
			{
				string strSilver = stringTab.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
				text += string.Format("{0}x{1}", strSilver, rewardItem.Count);
			}
			else if (rewardItem.DType == RewardType.MONEY)
			{
				string strCoin = stringTab.GetString(LocalStringIndex.STR_GLOBAL_COIN);
				text += string.Format("{0}x{1}", strCoin, rewardItem.Count);
			}
			else if (rewardItem.DType == RewardType.EXP)
			{
				string strExp = stringTab.GetString(LocalStringIndex.STR_GLOBAL_EXP);
				text += string.Format("{0}x{1}", strExp, rewardItem.Count);
			}
			else if (rewardItem.DType == RewardType.TIRE)
			{
				string strTire = stringTab.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
				text += string.Format("{0}x{1}", strTire, rewardItem.Count);
			}   
			else if (rewardItem.DType == RewardType.SKILLPOINT)
			{
				string strEnergy = stringTab.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
				text += string.Format("{0}x{1}", strEnergy, rewardItem.Count);
			}
			
			return text;
		}

		/// <summary>
		/// Sets the icon, the quality frame colour of the child "Sprite_Dikuang" and the count
		/// label. It stores the hover text under the sprite's GameObject. The child must exist on
		/// the sprite or FindChild yields nothing.
		/// </summary>
		public void SetShowRewardInfo(UISprite sprite, UILabel label, RewardItemData rewardItem)
		{
            // Starts as null; C# string concatenation treats null as empty, and an unknown type
            // leaves null as the stored text.
            string text = null;
			// The material atlas is set first so the fixed icon names of non-item rewards resolve
			// in it; items replace it with their own atlas.
			sprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
			StringTable stringTab = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			
			if (rewardItem.DType == RewardType.ITEM)
			{
				Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(rewardItem.ID);
				string itemName = item.GetAttribute("name").AttributeValue.AsString();
				
				string itemColorStr = LabelColorType.WHITE;
				Variable colorVar = item.GetAttribute("itemcolor").AttributeValue;
				if (colorVar != null)
				{
					LabelColor col = (LabelColor)colorVar.AsInt();
					itemColorStr = LabelColorType.GetLabelColorValue(col);
				}
				
				text += string.Format("{0}{1}[-]x{2}", itemColorStr, itemName, rewardItem.Count);
				text = text + '\n' + item.GetAttribute("itemtips1").AttributeValue.AsString();
				sprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute("atlas").AttributeValue.AsString());
				sprite.spriteName = item.GetAttribute("ico").AttributeValue.AsString();
				
				uint itemColor = item.GetAttribute("itemcolor").AttributeValue.AsUInt();
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = Singleton<UIAuxiliaryFunction>.Instance.GetQualityBoxColor((ItemColor)itemColor, QualityBoxType.ItemQualityBox);

			}
			else if (rewardItem.DType == RewardType.SILVER)
			{
				string strSilver = stringTab.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
				text += string.Format("{0}x{1}", strSilver, rewardItem.Count);
				sprite.spriteName = IconName.GraySilver;
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
			}
			else if (rewardItem.DType == RewardType.MONEY)
			{
				string strCoin = stringTab.GetString(LocalStringIndex.STR_GLOBAL_COIN);
				text += string.Format("{0}x{1}", strCoin, rewardItem.Count);

				sprite.spriteName = IconName.Money;
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
			}
			else if (rewardItem.DType == RewardType.EXP)
			{
				string strExp = stringTab.GetString(LocalStringIndex.STR_GLOBAL_EXP);
				text += string.Format("{0}x{1}", strExp, rewardItem.Count);

				sprite.spriteName = IconName.Exp;
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
			}
			else if (rewardItem.DType == RewardType.TIRE)
			{
				string strTire = stringTab.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
				text += string.Format("{0}x{1}", strTire, rewardItem.Count);

				sprite.spriteName = IconName.LittleTire;
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
			}   
			else if (rewardItem.DType == RewardType.SKILLPOINT)
			{
				string strEnergy = stringTab.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
				text += string.Format("{0}x{1}", strEnergy, rewardItem.Count);
				
				sprite.spriteName = IconName.SkillPoint;
				UISprite diKuangSprite = sprite.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
				diKuangSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
			}
			
			// Keeps one text per GameObject, replacing the earlier text when the same sprite is
			// reused.
			if (m_DescribeDic.ContainsKey(sprite.gameObject))
			{
				m_DescribeDic[sprite.gameObject] = text;
			}
			else
			{
				m_DescribeDic.Add(sprite.gameObject, text);
			}    
			
			uint count = rewardItem.Count;
			// The label shows only the count, formatted by ProduceLargeNumberString, while the
			// name goes to the hover text.
			label.text = MiscUtils.ProduceLargeNumberString(count);
		}
		#endregion

		#region 显示红点
		public bool IsShowRedPoint()
		{
			// Short-circuits: the first check that returns true skips the rest.
			return IsShowWeekRedPoint() ||
					IsShowTouXianRedPoint() ||
					IsShowVIPRedPoint() ||
					IsShowDengJiRedPoint() ||
					IsShowZhangJieRedPoint() ||
					IsShowLoginRedPoint() ||
					IsShowTiLiRedPoint();
		}
		
		public bool IsShowLoginRedPoint()
		{
			return !TakenForDailyReward();
		}

		/// <summary>
		/// Reads tirerewardrecord as two ':'-separated fields. Between 12:00 and 13:59 the first
		/// field decides, between 18:00 and 19:59 the second. Outside those hours the result is
		/// false. Example: "0:1" gives true at 13:00 and false at 19:00.
		/// </summary>
		public bool IsShowTiLiRedPoint()
		{
			bool bShow = false;
			
			string szRecord = GameClient.Instance.SelfPlayer.Data.GetAttribute("tirerewardrecord").AttributeValue.AsString();
			string[] szValue = szRecord.Split(':');
			DateTime nowTime = BtDateTime.GetNowDateTime();
			int nHour = nowTime.Hour;	
		
			if (nHour >= 12 && nHour < 14 )
			{
				if (int.Parse(szValue[0]) == 0)
				{
					bShow = true;
				}								
			}
			else if(nHour >= 18 && nHour < 20)
			{
				if (int.Parse(szValue[1]) == 0)
				{
					bShow = true;
				}
			}
			
			return bShow;
		}
		
		/// <summary>
		/// The dot shows only while fewer than seven week sign-ins are recorded and today's has not
		/// been taken.
		/// </summary>
		public bool IsShowWeekRedPoint()
		{
			//获得周签到次数
			if (GetWeekSignTimes() >= 7)
			{
				return false;
			}
			
			//如果今日周签到已经领取
			return !TakenForWeekRewardInToday();
		}
		
		/// <summary>
		/// Hidden below the open level of XianShuOpenInfo; above it, shown until the title reward
		/// state is 1.
		/// </summary>
		public bool IsShowTouXianRedPoint()
		{
			if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl)
			{
				return false;
			}
			
			return !TakenForTitleReward(); 
		}	
		
		public bool IsShowVIPRedPoint()
		{
			// Because the attribute is a uint, <= 0 only matches level 0.
			if (GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt() <= 0)
			{
				return false;
			}
			return IsCanTakeForDailyReward(8);
		}	
		
		/// <summary>
		/// Walks every level gift entry at or below the player's level. Enumeration order does not
		/// matter, since any one level still open returns true.
		/// </summary>
		public bool IsShowDengJiRedPoint()
		{
			LevelGiftTable levelGiftTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelGiftTable>(DataTableName.LEVEL_GIFT_TABLE);
			uint level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			
			Dictionary<uint,List<LevelGiftInfo>>.Enumerator em = levelGiftTable.LevelGiftDic.GetEnumerator();
			
			while (em.MoveNext())
			{
				if (em.Current.Key <= level)
				{
					bool animate = IsCanReceive(em.Current.Key);
					if (animate)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void SendOpenLevelGift( uint level )
		{
			C2S_OpenGift_Request kMsg = new C2S_OpenGift_Request();
			kMsg.uLevel = level;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
		}
		/// <summary>
		/// A missing or empty giftrewardrecord means every level can be received. Otherwise the
		/// comma-separated list is matched as whole strings. Example: record "5,10" with level 1
		/// gives true, because "1" does not match "10".
		/// </summary>
		public bool IsCanReceive(uint level)
		{
			if (GameClient.Instance.SelfPlayer.Data.GetAttribute("giftrewardrecord") == null)
			{
				return true;
			}
			string levelstr = GameClient.Instance.SelfPlayer.Data.GetAttribute("giftrewardrecord").AttributeValue.AsString();
			
			if (string.IsNullOrEmpty(levelstr))
			{
				return true;
			}
			//转成list判断是否有此等级，有表示已领取
			string[] value = levelstr.Split(',');
			List<string> levellist = new List<string>(value);
			
			string sendlevel = level.ToString();
			
			if (levellist.Contains(sendlevel))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Checks chapters 1 to 6 against the ';'-separated awardrecord. A chapter counts when it
		/// is full star and not in the record. With no record, any full-star chapter shows the dot.
		/// </summary>
		public bool IsShowZhangJieRedPoint()
		{
			//已领取的
			DynamicAttribute attribute = GameClient.Instance.SelfPlayer.Data.GetAttribute("awardrecord");
			List<string>awardlist = null;
			
			if (attribute != null)
			{
				string gotzhangjie = attribute.AttributeValue.AsString();
				string[] votestr = gotzhangjie.Split(';');
				
				awardlist = new List<string>(votestr);
			}         
			
			for (int i = 1; i <= 6; i++)
			{
				//今日星数已满足领取,未领取
				
				if (IsFullStar(i) && (awardlist == null || !awardlist.Contains(i.ToString())))
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns true when any dungeon of the chapter names uDungeonID as its m_uRelateDungeonID.
		/// A chapter missing from the table makes the indexer throw.
		/// </summary>
		private bool IsJingYingDungeon(uint uChapterID, uint uDungeonID)
		{
			GlobalTable kGlobalTableEx = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
			WorldValue kWorldValue = kGlobalTableEx.GetWorldValue(uDungeonID);
			for (int i = 0; i < kGlobalTableEx.p_kChapterDungeonIDTable[uChapterID].Count;  ++i)
			{
				WorldValue kWorldValueTmp = kGlobalTableEx.GetWorldValue(kGlobalTableEx.p_kChapterDungeonIDTable[uChapterID][i]);
				if (kWorldValueTmp.m_uRelateDungeonID == uDungeonID)
				{
					return true;
				}
			}
		
			return false;
		}
		
		/// <summary>
		/// Parses dungeonevaluate as comma-separated "dungeonID:value" pairs, skipping empty
		/// pieces. A repeated dungeon ID makes Add throw, and a piece without ':' fails on vs[1].
		/// </summary>
		public bool IsFullStar(int nChapterID)
		{			
				DynamicAttribute attribute = GameClient.Instance.SelfPlayer.Data.GetAttribute("dungeonevaluate");
				if (attribute == null)
				{
					return false;
				}
				
				Dictionary<uint, int> totalStarMap = new Dictionary<uint, int>();
				
				string str = attribute.AttributeValue.AsString();
				string[] valueListStr = str.Split(',');
				for (int i = 0; i < valueListStr.Length; i++)
				{
					if (string.IsNullOrEmpty(valueListStr[i]))
					{
						continue;
					}
					
					string[] vs = valueListStr[i].Split(':');
					uint dungeonID = uint.Parse(vs[0]);
					int evaluateId = int.Parse(vs[1]);
									
					totalStarMap.Add(dungeonID, evaluateId);
				}

				GlobalTable kGlobalTableEx = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);

				// An unknown chapter logs an error and counts as not full, rather than throwing.
				if (!kGlobalTableEx.p_kChapterDungeonIDTable.ContainsKey((uint)nChapterID))
				{
					Debug.LogError("错误的章节ID：" + nChapterID);
					return false;
				}
				List<uint> kDungeonIDTable = kGlobalTableEx.p_kChapterDungeonIDTable[(uint)nChapterID];
				for (int i = 0; i < kDungeonIDTable.Count; ++i)
				{
					WorldValue kWorldValue = kGlobalTableEx.GetWorldValue(kDungeonIDTable[i]);
					// A dungeon that another dungeon relates to passes if it or its own related
					// dungeon has 3 or more. Example: dungeon 12 at 2 with related dungeon 22 at 3
					// passes.
					if (IsJingYingDungeon((uint)nChapterID, kDungeonIDTable[i]))
					{
						if (totalStarMap.ContainsKey(kDungeonIDTable[i]) && totalStarMap[kDungeonIDTable[i]] >= 3)
						{
							continue;
						}
						if (totalStarMap.ContainsKey(kWorldValue.m_uRelateDungeonID) && totalStarMap[kWorldValue.m_uRelateDungeonID] >= 3)
						{
							continue;
						}
						return false;
					}
					else
					{
						// Every other dungeon needs an entry of at least 3; a missing entry fails
						// the chapter.
						if (totalStarMap.ContainsKey(kDungeonIDTable[i]))
						{
							if (totalStarMap[kDungeonIDTable[i]] < 3)
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}

				return true;
		}		
		#endregion
		
		#region 序列码系统
		/// <summary>
		/// Sends the code string as given, with no local check.
		/// </summary>
		public void SendSerialcode(string sSerialCodeValue)
		{
			C2S_Use_Serialcode_Request kMsg = new C2S_Use_Serialcode_Request();
			kMsg.sSerialCodeValue = sSerialCodeValue;
			NetWorkMgr.NetWork.SendNetMessage(kMsg);
		}
		#endregion
	}
}
