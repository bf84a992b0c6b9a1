/*
 * Tracks which demon item the player has equipped and sends the client's demon-related requests to
 * the server. The equipped demon is the first ITEM_HUAMO item found on kit bag page 7. Item
 * obtain, remove and update events for such items schedule a rescan one frame later. When the
 * rescan finds a different item, speed and school type are recomputed from that item's monster
 * template and m_EventOnEquipedDemonChanged fires. Logic events drive the challenge dungeon:
 * monster levels are scaled when the scene is ready, and a player death leads to a reborn prompt
 * or to failure. Most action methods check currency, fragments or bag space against GodTable
 * values, and return false with a toast or alert instead of sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
	public class DemonMgr : ILogicEventListener
	{
		/// <summary>
		/// Invoked with no arguments after every detected change of equipped demon, including a
		/// change to none; by then DemonSpeed and m_sSchoolType are already updated.
		/// </summary>
		public Action m_EventOnEquipedDemonChanged = null;
		
		private Player m_player;
		private GodTable m_godTable;
		/// <summary>
		/// Stays null when the kit bag system or page 7 is missing, or when page 7 holds no
		/// ITEM_HUAMO item.
		/// </summary>
		private Item m_CurEquipDemon = null;
		/// <summary>
		/// Speed attribute of the equipped demon's monster data; reset to 0 on every change, so it
		/// reads 0 when nothing is equipped.
		/// </summary>
		private float m_fDemonSpeed;
        /// <summary>
        /// Filled lazily by IsCanQuickFinishChallenge from the "challengehuamorecord" attribute;
        /// only Init replaces it, so IDs accumulate for the manager's lifetime.
        /// </summary>
        private List<uint> m_ChallengeDemonRecord;  //记录测试过的妖神的ID
        private uint m_uCurChallengeID = 0xffffffff;
        /// <summary>
        /// Used as the lookup key into GodTable.RefreshHuaMoConsume and SweepConsume; while it
        /// holds its starting uint.MaxValue, those methods take their fallback paths unless the
        /// tables contain that key.
        /// </summary>
        private uint m_uCurChallengeFramentCount = 0xffffffff;
        /// <summary>
        /// Only overwritten when the new demon's monster data has a "schooltype" attribute, so
        /// unequipping or a template without it keeps the previous value.
        /// </summary>
        public string m_sSchoolType = string.Empty;
		public DemonMgr(Player player)
		{
			m_player = player;
			Init();
		}

		public Item CurrentDemon
		{
			get
			{
				return m_CurEquipDemon;
			}
		}

		public float DemonSpeed
		{
			get
			{
				return m_fDemonSpeed;
			}
		}

        public uint CurChallengeID
        {
            get
            {
                return m_uCurChallengeID;
            }
            set
            {
                m_uCurChallengeID = value;
            }
        }
        public uint CurChallengeFramentCount
        {
            get
            {
                return m_uCurChallengeFramentCount;
            }
            set
            {
                m_uCurChallengeFramentCount = value;
            }
        }

		/// <summary>
		/// The constructor calls this; it registers for logic events and caches GodTable for
		/// OnSceneReady and IsShowSuiPianRedPoint, and it also replaces the challenge record list
		/// with an empty one.
		/// </summary>
		public void Init()
		{
			LogicEventSystem.Instance.RegistEventProcess(this);
			m_godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            m_ChallengeDemonRecord = new List<uint>();
		}

        public void Update()
        {

        }

		/// <summary>
		/// Undoes only the logic event registration from Init; the kit bag handlers added in
		/// OnPlayerDataInitialized stay attached.
		/// </summary>
		public void Release()
		{
			LogicEventSystem.Instance.UnRegistEventProcess(this);
		}

		/// <summary>
		/// DemonMgr is not a MonoBehaviour, so the coroutine runs on GameClient; several item
		/// events in one frame each schedule their own check, and all of them run on the next
		/// frame.
		/// </summary>
		public void CheckEquipDemonDelay()
		{
			GameClient.Instance.StartCoroutine(DelayCheckEquipDemon());
		}

		private IEnumerator DelayCheckEquipDemon()
		{
			yield return 1;
			CheckDemonChange();
		}

		/// <summary>
		/// Always clears and rescans rather than updating incrementally, then compares old and new
		/// by reference; finding the same Item object again raises nothing, while an empty page
		/// after an unequip turns the old item into null and fires the change.
		/// </summary>
		public void CheckDemonChange()
		{
			Item oldDemon = m_CurEquipDemon;
			m_CurEquipDemon = null;
			if (m_player.Data.KitBagSys != null)
			{
				KitBag kitBag = m_player.Data.KitBagSys;
				// Page 7 must match the page filter in OnItemChanged, or item events and the
				// rescan would disagree about which page matters.
				KitBagPage noviceKitBagPage = m_player.Data.KitBagSys.GetPage(7u);
				if (noviceKitBagPage != null)
				{
					List<Item> kitbagItems = noviceKitBagPage.GetPageItems();
					for (int i = 0; i < kitbagItems.Count; i++)
					{
						Item item = kitbagItems[i];
						// Every item on the page is expected to carry an "itemtype" attribute; the
						// first ITEM_HUAMO match wins, and any later ones are ignored.
						ItemSort itemType = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
						if (itemType == ItemSort.ITEM_HUAMO)
						{
							m_CurEquipDemon = item;
							break;
						}
					}
				}
			}
			if (oldDemon != m_CurEquipDemon)
			{
				OnEquipedDemonChange();
			}
		}

		/// <summary>
		/// Only three event types are handled and everything else is ignored; the PlayerDied
		/// argument is unboxed straight to UInt32, so it must be boxed as exactly that type.
		/// </summary>
		public void OnLogicEvent(LogicEvent logicEvent)
		{
			switch (logicEvent.Type)
			{
				case LogicEventType.ChallengeToDemonFailed:
					OnChallengeToDemonFailed();
					break;
				case LogicEventType.ReadyEnterWorld:
					OnSceneReady();
					break;
				case LogicEventType.PlayerDied:
					OnPlayerDied((UInt32)logicEvent.Args[0]);
					break;
			}
		}

		/// <summary>
		/// The lookup chain runs from the item's "mgmonsterhag" template name to the
		/// EntityTemplate, then to its property set ID, then to freshly created MonsterData, from
		/// which Speed and schooltype are read.
		/// </summary>
		private void OnEquipedDemonChange()
		{
			m_fDemonSpeed = 0.0f;
			if (CurrentDemon != null)
			{
				EntityTemplateTable entityTemplateTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
				string templateName = CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
				EntityTemplate entityTemplate = entityTemplateTable.GetEntityTemplate(templateName);
				MonsterData monsterData = MonsterDataFactory.Instance.CreateMonsterData((uint)entityTemplate.m_nPropertySetID);
				m_fDemonSpeed = monsterData.GetAttribute("Speed").AttributeValue.AsFloat();
                DynamicAttribute schooltypeAttr = monsterData.GetAttribute("schooltype");
                if (schooltypeAttr != null)
                {
                    m_sSchoolType = schooltypeAttr.AttributeValue.AsString();
                }
			}
			if (m_EventOnEquipedDemonChanged != null)
			{
				m_EventOnEquipedDemonChanged();
			}
		}

		/// <summary>
		/// Hooks the bag events of GameClient.Instance.SelfPlayer rather than m_player and then
		/// schedules the first equip check; calling it twice would subscribe each handler twice.
		/// </summary>
		public void OnPlayerDataInitialized()
		{
			GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += new Action<Item>(OnObtainItem);
			GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += new Action<Item>(OnRemovedItem);
			GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += new Action<Item, Item>(OnUpdateItem);
			CheckEquipDemonDelay();
		}

		public void OnObtainItem(Item item)
		{
			OnItemChanged(item);
		}

		public void OnRemovedItem(Item item)
		{
			OnItemChanged(item);
		}

		public void OnUpdateItem(Item item, Item oldItem)
		{
			OnItemChanged(item);
		}

		/// <summary>
		/// Filters on the changed item's own attributes: it must be ITEM_HUAMO with "itempgid" 7.
		/// For example, an ITEM_HUAMO item obtained on page 3 schedules no rescan.
		/// </summary>
		public void OnItemChanged(Item item)
		{
			int itemSort = item.GetAttribute("itemtype").AttributeValue.AsInt();
			if (itemSort != (int)ItemSort.ITEM_HUAMO)
			{
				return;
			}

			uint pageID = item.GetAttribute("itempgid").AttributeValue.AsUInt();
			if (pageID != 7u)
			{
				return;
			}
			CheckEquipDemonDelay();
		}

		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
			{
			}
		}

        /// <summary>
        /// Counts fragments of FragmentList[uID].mFragmentID on page 10 and compares them with the
        /// required mCount. If 30 are needed and 12 are held, it shows a toast, returns false and
        /// sends nothing; true only means the build request was sent.
        /// </summary>
        public bool PartCompound(uint uID)
        {
            GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            KitBagPage fragmentPage = m_player.Data.KitBagSys.GetPage(10u);
            uint fragmentCount = 0;
            if (fragmentPage != null)
            {
                fragmentCount = fragmentPage.GetItemCountByItemId(godTable.FragmentList[uID].mFragmentID);
            }
            if (fragmentCount < godTable.FragmentList[uID].mCount)
            {
                UIMgr.instance.ShowToast("魔魂碎片不足");
                return false;
            }
            C2S_BuildHuamo_Request sendData = new C2S_BuildHuamo_Request();
            sendData.HuamoItemID = uID;

            NetWorkMgr.NetWork.SendNetMessage<C2S_BuildHuamo_Request>(sendData);
            return true;
        }

        /// <summary>
        /// No local validation here; the server decides, and the return value is always true.
        /// </summary>
        public bool PartExchange(uint uConsumePartID, uint uExchangedPartID)
        {
            C2S_HuamoFragmentExchange_Request sendData = new C2S_HuamoFragmentExchange_Request();
            sendData.uConsumeFragmentItemID = uConsumePartID;
            sendData.uNeedFragmentItemID = uExchangedPartID;

            NetWorkMgr.NetWork.SendNetMessage<C2S_HuamoFragmentExchange_Request>(sendData);
            return true;
        }

		/// <summary>
		/// Needs at least one free cell in the common kit bag, queried with uDemonID as the second
		/// argument, before asking the server to decompose the item by GUID; the sound plays at
		/// send time, not on the server's reply.
		/// </summary>
		public bool Sell(uint uDemonID, UInt64 uLItemGuid)
		{
			StringTable stringTable = DataTableMgr.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

			PlayerData playerData = GameClient.Instance.SelfPlayer.Data;

			if (playerData.KitBagSys.GetBagCellFreeCount(KitBagePageDefine.COMMON_KITBAG, (int)uDemonID) <= 0)
			{
				UIMgr.instance.CallAlertWindow(stringTable.GetString(LocalStringIndex.MG_DECOMPOSE_BAGFULL_NOT));
				return false;
			}
			C2S_DecomposeHuamo_Request sendData = new C2S_DecomposeHuamo_Request();
			sendData.HuamoGuid = uLItemGuid;
			NetWorkMgr.NetWork.SendNetMessage<C2S_DecomposeHuamo_Request>(sendData);

            SoundManager.instance.PlaySoundEffect("Huanhuashoufenjie");
			return true;
		}

		public bool Puton(UInt64 uLItemGuid)
		{
			C2S_EquipmentHuamo_Request sendData = new C2S_EquipmentHuamo_Request();
			sendData.HuamoGuid = uLItemGuid;
			NetWorkMgr.NetWork.SendNetMessage<C2S_EquipmentHuamo_Request>(sendData);
			return true;
		}

		/// <summary>
		/// The forced switch to human must come before the state check below, or a player in Demon
		/// state in the open world could never start the challenge.
		/// </summary>
		public bool Challenge(uint uID)
		{
			if (GameClient.Instance.p_eWorldType == WorldType.WORLD
				&& m_player != null
				&& m_player.Data != null
				&& m_player.IDemonStateMgr.DemonState == DemonStateMgr.EDemonState.Demon)
			{
				// 由于任务取消了驯服，没法立即召唤出来，客户端强制设成人形，不然不让下本
				m_player.IDemonStateMgr.ForceToHuman();
			}
			// Any state other than Human rejects the challenge, for example Demon state while not
			// in the open world, where no forced switch happens.
			if (m_player.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.Human)
			{
				return false;
			}

			GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			UIMgr.instance.CloseUi<UIHuaMo>();
			C2S_EnterDungeon sendData = new C2S_EnterDungeon();
			sendData.dungeon_id = godTable.ChallengeDungeonID;
			sendData.player_guid_set.Add(m_player.p_kGUID);
            sendData.HuamoItemID = uID;
			NetWorkMgr.NetWork.SendNetMessage<C2S_EnterDungeon>(sendData);
            // The player's level before entering is recorded only when the current world is the
            // open world.
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.WORLD)
            {
                RecordDungeonInfo.instance.PlayerBeforeLvl = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            }
            SoundManager.instance.StopBackgroundMusic();
            UIMgr.instance.SetCenterFlower(true);
            Singleton<PlayerBehaviourRecordMgr>.Instance.StartBehaviourRecord(BehaviourRecordType.BR_DUNGEON);
            BehaviourRecordDungeon kDungeonRecord = Singleton<PlayerBehaviourRecordMgr>.Instance.GetDungeonRecordObject();
            kDungeonRecord.SetRecordData.uDungeonID = godTable.ChallengeDungeonID;
			return true;
		}

		/// <summary>
		/// When bIsHaveTime is true, the cost check is skipped. Otherwise silver and gold are
		/// summed against HuamoRefreshConsumeSilver; for example, 300 silver and 100 gold against a
		/// cost of 500 gives 400, which shows a toast and returns false.
		/// </summary>
		public bool Extract(bool bIsHaveTime)
		{
			GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			StringTable stringTable = DataTableMgr.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			uint silverCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            uint goldCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
			if (!bIsHaveTime && (silverCount + goldCount) < godTable.HuamoRefreshConsumeSilver)
			{
				UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
				return false;
			}
			C2S_RefreshHuamo_Request sendData = new C2S_RefreshHuamo_Request();
			NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshHuamo_Request>(sendData);
			return true;
		}

		/// <summary>
		/// Sends the same refresh request as Extract without any currency check.
		/// </summary>
		public void SendChouQuMsg()
		{
			C2S_RefreshHuamo_Request sendData = new C2S_RefreshHuamo_Request();
			NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshHuamo_Request>(sendData);
		}

        /// <summary>
        /// Finds the cost in RefreshHuaMoConsume by the current fragment count. If that key is
        /// absent, it uses the entry at HuamoFragmentMaxCount - 1. If that is absent too, it logs a
        /// warning and keeps the default of 500. The combined silver and gold must reach that cost.
        /// </summary>
        public bool RefreshPartCount(uint uDemonID)
        {
            GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            PlayerData playerData = GameClient.Instance.SelfPlayer.Data;
            StringTable stringTable = DataTableMgr.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            uint havePartCount = playerData.GetAttribute("huamofragmentcount").AttributeValue.AsUInt();

            uint maxPartCount = 500;
            // 如果已经比最大的碎片数还大 那就不应该会有这种需求 读策划表消耗
            if (!godTable.RefreshHuaMoConsume.ContainsKey(this.CurChallengeFramentCount))
            {
                // 但是如果表里没有 返回最大值 并报错
                if (!godTable.RefreshHuaMoConsume.ContainsKey(godTable.HuamoFragmentMaxCount - 1))
                {
                    DebugConsole.LogWarning("读取刷新碎片消耗数量错误！  " + this.CurChallengeFramentCount);
                }
                else
                {
                    maxPartCount = godTable.RefreshHuaMoConsume[godTable.HuamoFragmentMaxCount - 1];
                }
            }
            else
            {
                maxPartCount = godTable.RefreshHuaMoConsume[this.CurChallengeFramentCount];
            }
            uint silverCount = playerData.GetAttribute("silver").AttributeValue.AsUInt();
            uint goldCount = playerData.GetAttribute("gold").AttributeValue.AsUInt();
            if ((silverCount + goldCount) < maxPartCount)
            {
                UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.GOLD_EMTY));
                return false;
            }

            C2S_RefreshHuamoFragmentCount_Request sendData = new C2S_RefreshHuamoFragmentCount_Request();
            NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshHuamoFragmentCount_Request>(sendData);

            return true;
        }

        /// <summary>
        /// The sweep cost is keyed by CurChallengeFramentCount; an unknown count logs a warning and
        /// falls back to key 1. For example, a count of 4 with a cost of 20 fails when silver plus
        /// gold is 15.
        /// </summary>
        public bool QuickFinishChallenge(uint uDemonID)
        {
            GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            PlayerData playerData = GameClient.Instance.SelfPlayer.Data;
            StringTable stringTable = DataTableMgr.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            uint silverCount = playerData.GetAttribute("silver").AttributeValue.AsUInt();
            uint goldCount = playerData.GetAttribute("gold").AttributeValue.AsUInt();

            uint count = this.CurChallengeFramentCount;

            // 如果表上没有就是VIP表读取出错了
            if (!godTable.SweepConsume.ContainsKey(count))
            {
                DebugConsole.LogWarning("读取扫荡消耗银元宝数量错误！  " + count);
                count = 1;
            }

            if (silverCount + goldCount < (godTable.SweepConsume[count]))
            {
                UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.GOLD_EMTY));
                return false;
            }

            C2S_HuamoSweep_Request sendData = new C2S_HuamoSweep_Request();
            NetWorkMgr.NetWork.SendNetMessage<C2S_HuamoSweep_Request>(sendData);

            return true;

        }


		/// <summary>
		/// Posts the YuanShenPeiYu logic event before sending the request; the sound plays only
		/// while UIGod is open.
		/// </summary>
		public void Breed(uint type)
		{
			LogicEventSystem.Instance.PostLogicEvent(LogicEventType.YuanShenPeiYu);
            SendBreedMsg(type);
            if (UIMgr.instance.IsOpen<UIGod>())
            {
                SoundManager.instance.PlaySoundEffect("Xilian");
            }
		}

        public void Practice()
        {
            SendPracticeMsg();
        }

        /// <summary>
        /// Same pattern as Breed: it posts YuanShenZhuLing, sends the item ID, and plays a sound
        /// only while UIGod is open.
        /// </summary>
        public void InjectAnima(uint itemid)
        {
            LogicEventSystem.Instance.PostLogicEvent(LogicEventType.YuanShenZhuLing);
            SendInjectAnimaMsg(itemid);
            if (UIMgr.instance.IsOpen<UIGod>())
            {
                SoundManager.instance.PlaySoundEffect("ZL_Use");
            }
        }

        public void SendInjectAnimaMsg(uint itemid)
        {
            C2S_InjectAnima_Request sendData = new C2S_InjectAnima_Request();
            sendData.uItemID = itemid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_InjectAnima_Request>(sendData);
        }

        public void SendPracticeMsg()
        {
            C2S_PracticeGod_Request practiceGodRequest = new C2S_PracticeGod_Request();

            NetWorkMgr.NetWork.SendNetMessage<C2S_PracticeGod_Request>(practiceGodRequest);
        }

        public void SendPromoteSuccessRateMsg()
        {
            C2S_PromoteSuccessRate_Request promoteSuccessRateRequest = new C2S_PromoteSuccessRate_Request();

            NetWorkMgr.NetWork.SendNetMessage<C2S_PromoteSuccessRate_Request>(promoteSuccessRateRequest);
        }

		public void SendBreedMsg(uint type)
		{
            C2S_BreedGod_Request breedGodRequest = new C2S_BreedGod_Request();
            breedGodRequest.uBreedType = type;

			NetWorkMgr.NetWork.SendNetMessage<C2S_BreedGod_Request>(breedGodRequest);
		}

		/// <summary>
		/// The combat power change is raised right after sending, not after any server
		/// confirmation.
		/// </summary>
		public void SendSaveBreedResultMsg()
		{
            C2S_SaveBreedResult_Request saveBreedResultRequest = new C2S_SaveBreedResult_Request();

            NetWorkMgr.NetWork.SendNetMessage<C2S_SaveBreedResult_Request>(saveBreedResultRequest);

            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.HuaMoPeiYu);
		}

		/// <summary>
		/// UIHuaMo's SetYuanShenShuXingAddInfo receives the array in exactly the order built here,
		/// so changing the order changes what the UI shows.
		/// </summary>
		public void OnBreedResult(CNetRecvMsg msg)
		{
            S2C_BreedGod_Respond breedGodRespond = msg.DeSerializeProtocol<S2C_BreedGod_Respond>();
            int intellect = breedGodRespond.DeltaPeerless;
            int strength = breedGodRespond.DeltaStrength;
            int vitality = breedGodRespond.DeltaIntellect;
            int[] propertyBonus = { strength, intellect, vitality};
            UIMgr.instance.SendMessage<UIHuaMo, int[]>("SetYuanShenShuXingAddInfo", propertyBonus);

		}

		/// <summary>
		/// Combat input, AI and UI are shut down immediately, and the result screen comes later
		/// from the coroutine.
		/// </summary>
		public void OnChallengeToDemonWon(S2C_DungeonFinsh kDungeonFinishMsg)
		{
			UIMgr.instance.CloseUi<UISkillButton>();
			GameClient.Instance.p_kWorld.PauseAI();
			GameClient.Instance.SelfPlayer.Idle();
			InputMgr.Instance.DisableCombatButtons();
			UIMgr.instance.CloseUi<UIDungeonCombat>();
            GameClient.Instance.StartCoroutine(DelayWinPoseTime(kDungeonFinishMsg));
		}

        /// <summary>
        /// The win pose starts one second after the win, and the result window opens two seconds
        /// after that, three seconds in total.
        /// </summary>
        IEnumerator DelayWinPoseTime(S2C_DungeonFinsh kDungeonFinishMsg)
        {
            yield return new UnityEngine.WaitForSeconds(1.0f);
            GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
            yield return new UnityEngine.WaitForSeconds(2.0f);
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, S2C_DungeonFinsh>("WonChallengeMagicGhost", kDungeonFinishMsg);
        }

		/// <summary>
		/// With no reborns left it shows the failure window; with reborns remaining, it requests a
		/// return to town instead.
		/// </summary>
		private void OnChallengeToDemonFailed()
		{
			InputMgr.Instance.DisableCombatButtons();
			GameClient.Instance.p_kWorld.PauseAI();
			UIMgr.instance.CloseUi<UIDungeonCombat>();

            if (GameClient.Instance.p_kWorld.uReborn <= 0)
			    UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("FailedChallengeMagicGhost");
            else
                GameClient.Instance.RequestEnterTown();
		}

		/// <summary>
		/// On entering the challenge dungeon, it sets the first MGMonster and every Monster to the
		/// player's level and then calls RecoverHP on each, so their health matches the new level.
		/// </summary>
		private void OnSceneReady()
		{
			if (GameClient.Instance.p_kWorld.p_uWorldID == m_godTable.ChallengeDungeonID)
			{
				List<Entity> entityList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(MGMonster));
				DynamicAttribute levelAttribute = m_player.Data.GetAttribute("level");
				if (entityList.Count > 0)
				{
					MGMonster mgMonster = entityList[0] as MGMonster;
					DynamicAttribute mgMonsterLevelAttribute = mgMonster.Data.GetAttribute("level");
					mgMonsterLevelAttribute.AttributeValue = levelAttribute.AttributeValue;
					mgMonster.RecoverHP();
				}
				List<Entity> normalMonsterList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(Monster));
				for (int i = 0; i < normalMonsterList.Count; i++)
				{
					Monster monster = normalMonsterList[i] as Monster;
					DynamicAttribute normalMonsterLevelAttribute = monster.Data.GetAttribute("level");
					normalMonsterLevelAttribute.AttributeValue = levelAttribute.AttributeValue;
					monster.RecoverHP();
				}
			}
		}

		/// <summary>
		/// Ignores deaths outside the challenge dungeon and deaths of other entities. With uReborn
		/// at 2, the first two deaths show the reborn prompt and count it down to 0, and the third
		/// fires ChallengeToDemonFailed, which OnLogicEvent routes to OnChallengeToDemonFailed.
		/// </summary>
		private void OnPlayerDied(UInt32 uEntityID)
		{
			GodTable godTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			if (GameClient.Instance.p_kWorld.p_uWorldID != godTable.ChallengeDungeonID)
			{
				return;
			}
			if (uEntityID != m_player.p_uID)
			{
				return;
			}
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
			InputMgr.Instance.Disable();

            UIDungeonCombat.p_bbIsHiteMonsterHP = true;

            if (GameClient.Instance.p_kWorld.uReborn > 0)
            {
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("RebornInChallengeMagicGhost");
                GameClient.Instance.p_kWorld.uReborn--;
            }
            else
            {
                LogicEventSystem.Instance.FireLogicEvent(LogicEventType.ChallengeToDemonFailed, 1, 0);
            }
		}

        /// <summary>
        /// An ID of 0 or uint.MaxValue means the "huamochallenge" attribute is used instead, and
        /// false is returned if that is also 0, uint.MaxValue or missing. The cache is checked
        /// first, then the comma-separated record attribute is merged into it; "3,7,,9" adds 3, 7
        /// and 9, and a non-numeric entry makes uint.Parse throw.
        /// </summary>
        public bool IsCanQuickFinishChallenge(uint uDemonID)
        {
            uint uID = uDemonID;
            DynamicAttribute attr = null;
            if (uID == 0 || uID == uint.MaxValue)
            {
                attr = GameClient.Instance.SelfPlayer.Data.GetAttribute("huamochallenge");
                if (attr != null)
                {
                    uID = attr.AttributeValue.AsUInt();
                }

                if (uID == 0 || uID == uint.MaxValue)
                {
                    return false;
                }
            }

            if (m_ChallengeDemonRecord.Contains(uID))
            {
                return true;
            }

            attr = GameClient.Instance.SelfPlayer.Data.GetAttribute("challengehuamorecord");
            if (attr == null)
            {
                return false;
            }

            string strMonsterIDList = attr.AttributeValue.AsString();
            string[] strList = strMonsterIDList.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < strList.Length; i++)
            {
                if (!m_ChallengeDemonRecord.Contains(uint.Parse(strList[i])))
                {
                    m_ChallengeDemonRecord.Add(uint.Parse(strList[i]));
                }
            }

            if (m_ChallengeDemonRecord.Contains(uID))
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Remaining attempts are the VIP limit minus "mgfragmenttimes", floored at 0 so the uint
		/// cannot wrap. For example, a limit of 5 with 3 used gives 2, and 6 used gives 0.
		/// </summary>
		public uint GetChallengeTime()
		{
			Player me = GameClient.Instance.SelfPlayer;
			uint existCount = me.Data.GetAttribute("mgfragmenttimes").AttributeValue.AsUInt();
			uint leftTime = existCount >= (uint)Singleton<VipMgr>.Instance.GetBuyIHuaMoLimit() ? 0 : (uint)(Singleton<VipMgr>.Instance.GetBuyIHuaMoLimit() - existCount);
			return leftTime;
		}

		/// <summary>
		/// Below level 10 there is never a red point; from level 10 up, one shows while challenge
		/// attempts remain.
		/// </summary>
		public bool IsTiaoZhanShowRedPoint()
		{
			PlayerData data = GameClient.Instance.SelfPlayer.Data;
			uint level = data.GetAttribute("level").AttributeValue.AsUInt();
			if (level < 10)
			{
				return false;
			}
			return GetChallengeTime() != 0;
		}

		/// <summary>
		/// True when any FragmentList entry has at least its mCount fragments on page 10; if the
		/// page is missing, every count is 0, so only entries needing 0 qualify.
		/// </summary>
		public bool IsShowSuiPianRedPoint()
		{
			KitBagPage page = m_player.Data.KitBagSys.GetPage(10u);
			bool isShow = false;
			foreach (KeyValuePair<uint, HuaMoFragmentData> keyValue in m_godTable.FragmentList)
			{
				uint itemCount = 0;
				if (page != null)
				{
					itemCount = (uint)page.GetItemCountByItemId(keyValue.Value.mFragmentID);
				}
				if (itemCount >= keyValue.Value.mCount)
				{
					isShow = true;
				}
			}
			return isShow;
		}

		/// <summary>
		/// The fragment check runs first; the challenge check only runs when no fragment entry
		/// qualifies.
		/// </summary>
		public bool IsShowRedPoint()
		{
			return IsShowSuiPianRedPoint() || IsTiaoZhanShowRedPoint();
		}
	}
}
