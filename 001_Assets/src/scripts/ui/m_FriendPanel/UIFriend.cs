/*
 * Runs the friend screen. On wake it asks the friend manager for the friend list and the
 * nearby-player list, and it wires every button. LoadFriends clones one list cell per friend from
 * a hidden template, and LoadNearPlayerList fills up to three fixed nearby-player slots. Clicking
 * a cell or slot records the selection in shared fields (m_SelectType, m_SelectFriendGuid or
 * m_SelectNearPlayerName, m_ClickGo) and opens a tip popup. The popup's three buttons read those
 * fields to open a private chat, to delete or add, or to request detailed stats. Touches outside
 * the popup close it, and Update keeps the add-friend input within the name length and filtered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
	public class UIFriend : UILogicBase
	{
		public static string assetUrl = "UI/UIFriend.zwres";	
		/// <summary>
		/// Cloned cells get this name briefly and are then renamed to the friend id, and
		/// OnFriendCellClick ignores any cell still carrying it.
		/// </summary>
		private const string CLONE = "clone";

		public enum TipsAnchor
		{
			Top,
			Bottom,
		}
		
		private enum SelectType
		{
			Friend,
			NPlayer,
		}
		
		/// <summary>
		/// Decides how ShowTips lays out the popup and which action the popup buttons perform; set
		/// by the two click handlers.
		/// </summary>
		private SelectType m_SelectType;
		/// <summary>
		/// Flips between 1 and -1 on each SpringThePanel run, so successive list reloads nudge the
		/// panel up and then down by 0.1.
		/// </summary>
		private int m_SpringNum = 1;
		
		private Transform m_MainPanel;
		private Transform m_LieBiaoPanel;
		private Transform m_RightPanel;
		private Transform m_ShuXingPanel;
		private Transform m_AddFriendPanel;
		private Transform m_DeleteFriendPanel;
		private Transform m_ShuMingPanel;
		private Transform m_TipPanel;
		private Transform m_FriendCellTemplate;
		private UIInput m_Input;
		private UIToggle[] m_NearPlayerToggle;
		private UILabel m_FriendCountLab;
		
		/// <summary>
		/// Parsed from the clicked cell's name. It is still read when the delete confirmation
		/// fires, so a later click changes which friend gets deleted.
		/// </summary>
		private ulong m_SelectFriendGuid;
		private string m_SelectNearPlayerName;
		
		private StringTable m_StrTable;
		private FilterDirtyWordTable m_FilterDirtyWordTable;
		
		private EntityTemplateTable temtable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
		private ActorProfileTable actorPerfileTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
		/// <summary>
		/// Toggle that opened the current popup; OnPressScreen clears its checked state when the
		/// popup is dismissed.
		/// </summary>
		private GameObject m_ClickGo = null;
		
		private string m_sInput = string.Empty;
		/// <summary>
		/// Last value written back after dirty-word filtering; Update compares against it so the
		/// filter runs only when the text changes.
		/// </summary>
		private string m_sLastInput = string.Empty;

		#region Map
		/// <summary>
		/// Maps each friend info to its cell and that cell's normal background colour, so
		/// RefreshInfoGo can restore the colour later.
		/// </summary>
		private Dictionary<FriendSimpleInfo, BackInfo> m_InfoGoDics = new Dictionary<FriendSimpleInfo, BackInfo>();
		/// <summary>
		/// Maps a nearby-player slot toggle to the player name shown in it; slots are reused, so
		/// each reload overwrites entries.
		/// </summary>
		private Dictionary<GameObject, string> m_NearInfoGoDics = new Dictionary<GameObject, string>();
		#endregion
		
		#region MonoBehaviour funcs.
		private void Awake()
		{
			// Both list requests go out before any UI lookup; the lists are drawn later by
			// LoadFriends and LoadNearPlayerList, not here.
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestFriendListMsg();
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestNearPlayerListMsg();
			
			m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
				
			m_MainPanel = this.transform.FindChild("Camera/Anchor");
			m_AddFriendPanel = m_MainPanel.FindChild("Panel_Tishi2");
			m_LieBiaoPanel = m_MainPanel.FindChild("Panel_Haoyouliebiao");
			m_RightPanel = m_MainPanel.FindChild("Panel_Di");
			m_ShuXingPanel = m_MainPanel.FindChild("Panel_Shuxing/GameObject");
			m_DeleteFriendPanel = m_MainPanel.FindChild("Panel_Tishi3");
			m_ShuMingPanel = m_MainPanel.FindChild("Panel_Shuoming");
			m_TipPanel = m_MainPanel.FindChild("Panel_Tishi1");	
			// Exactly three nearby-player slots exist in the layout; they start hidden and are
			// revealed only for players actually present.
			m_NearPlayerToggle = new UIToggle[3];
			for (int i=0;i<3;i++){
				m_NearPlayerToggle[i] = (m_MainPanel.FindChild("Panel_Fujinhaoyou/Panel_Liebiao/Toggle_" + (i+1))).GetComponent<UIToggle>();
				m_NearPlayerToggle[i].gameObject.SetActive(false);		
				UIEventListener.Get(m_NearPlayerToggle[i].gameObject).onClick += OnNearPlayerTogClick;
			}
			// The template cell is kept inactive and is never destroyed by ClearFriendCell, which
			// matches it by the name "Toggle".
			m_FriendCellTemplate = m_LieBiaoPanel.FindChild("Toggle");	
			m_FriendCellTemplate.gameObject.SetActive(false);
			m_FriendCountLab = (m_MainPanel.FindChild("Panel_Bantou/Sprite/Label")).GetComponent<UILabel>();
			
			m_Input = (m_AddFriendPanel.FindChild("Sprite_Dikuang/Input")).GetComponent< UIInput >();
			// This limit counts characters; the stricter width limit from GetNameLimit is applied
			// separately in Update.
			m_Input.characterLimit=12;		
			
			m_FilterDirtyWordTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);
				
			UIEventListener.Get(m_RightPanel.FindChild("Image Button_Tianjia").gameObject).onClick += OnAddFriendBtnClick;
			UIEventListener.Get(m_RightPanel.FindChild("Image Button").gameObject).onClick += OnCloseClick;
			UIEventListener.Get(m_ShuXingPanel.parent.FindChild("Button_Guanbi").gameObject).onClick += OnCloseXinXiPanelClick;
			UIEventListener.Get(m_MainPanel.FindChild("Panel_Fujinhaoyou/Sprite_Di/Button").gameObject).onClick += OnRefreshClick;
			UIEventListener.Get(m_AddFriendPanel.FindChild("Sprite_Dikuang/Image Button1").gameObject).onClick += AddFriendFunc;

			UIEventListener.Get(m_AddFriendPanel.FindChild("Sprite_Dikuang/Image Button2").gameObject).onClick += OnClosePanelClick;

			UIEventListener.Get(m_TipPanel.FindChild("Sprite/Image Button1").gameObject).onClick += OnPrivateChatClick;

			UIEventListener.Get(m_TipPanel.FindChild("Sprite/Image Button2").gameObject).onClick += OnTypeBtnClick;
			
			UIEventListener.Get(m_TipPanel.FindChild("Sprite/Image Button3").gameObject).onClick += OnWatchDetialInfoClick;
			
			// These two help-panel handlers are assigned with = rather than +=, so they replace
			// any handler already on those buttons.
			UIEventListener.Get(m_RightPanel.FindChild("Sprite_Daizizuo/Sprite_Bangzhu").gameObject).onClick = delegate(GameObject go) {
				m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
			};
			
			UIEventListener.Get(m_MainPanel.FindChild("Panel_Bangzhu/Button").gameObject).onClick = delegate(GameObject go) {
				m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
			};
		}

		private void Start()
		{
			ChangeUi(typeof(UIFriend));
			
			// This subscription must be paired with the removal in OnDestroy, or the event center
			// keeps calling into a destroyed panel.
			EventCenter.Instance.m_dPressScreenEvent += this.OnPressScreen;
			
			BeginUi(base.gameObject);
		}

		/// <summary>
		/// Waits one frame so cells instantiated in the same frame exist before the spring starts.
		/// It then springs the list 0.1 units vertically, which gives the panel a small visible
		/// move after each reload.
		/// </summary>
		private IEnumerator SpringThePanel()
		{
			yield return null;
			Vector3 pos1 = m_LieBiaoPanel.localPosition;
			SpringPanel.Begin(m_LieBiaoPanel.gameObject, new Vector3(pos1.x,pos1.y + (float)(m_SpringNum * 0.1f),pos1.z), 8f);
			m_SpringNum = -1 * m_SpringNum;
		}
		#endregion

		#region On screen touch event.
		private void OnPressScreen(GameObject kGameObject)
		{
			// Any touch outside the popup (neither the popup object nor one of its children) hides
			// the popup and unchecks the toggle that opened it.
			if (kGameObject != null && kGameObject.transform != null && m_TipPanel != null)
			{
				bool bChild = kGameObject.transform.IsChildOf(m_TipPanel);
				bool bCurParent = kGameObject == m_TipPanel.gameObject;
				
				if (!bChild && !bCurParent)
				{
					CloseTip();
					if (m_ClickGo != null)
					{
						// Clearing the group before setting the value to false lets the toggle
						// switch off without its group's rules taking part; the original group is
						// then put back so the list still behaves as a group.
						int nGroup = m_ClickGo.GetComponent<UIToggle>().group;
						m_ClickGo.GetComponent<UIToggle>().group = 0;
						m_ClickGo.GetComponent<UIToggle>().value = false;
						m_ClickGo.GetComponent<UIToggle>().group = nGroup;
					}
				}
			}
		}
		#endregion
		
		#region Private funcs.
		private void CloseTip()
		{
			m_TipPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Removes every child of the list except the template. Unity's Destroy takes effect at the
		/// end of the frame, so childCount and indices stay stable while this loop runs.
		/// </summary>
		public void ClearFriendCell()
		{
			for (int i = 0; i < m_LieBiaoPanel.childCount; i++)
			{
				Transform trans = m_LieBiaoPanel.GetChild(i);
				if (trans.name != "Toggle")
				{
					GameObject.Destroy(trans.gameObject);
				}
			}
		}
		
		/// <summary>
		/// For each online friend that matches a stored key, resets its cell background to the
		/// colour saved by LoadFriends, for example back to green for the first cell.
		/// </summary>
		private void RefreshInfoGo(List<FriendSimpleInfo> infos)
		{
			foreach (FriendSimpleInfo info in infos)
			{
				if (m_InfoGoDics.ContainsKey (info))
				{
					if (info.state == true)
					{
						if (m_InfoGoDics[info].go != null)
						{
							m_InfoGoDics[info].go.transform.FindChild ("Background").GetComponent<UISprite> ().color = m_InfoGoDics [info].backname;
						} else
						{
							m_InfoGoDics[info].go.transform.FindChild ("Background").GetComponent<UISprite> ().color = ListItemBgSpriteName.Gray;
						}
					}
				}
			}

		}

		/// <summary>
		/// Rebuilds the friend list from scratch: it clears the map and old cells, clones one cell
		/// per friend, fills its labels and icon, and starts the spring animation.
		/// </summary>
		public void LoadFriends()
		{
			m_InfoGoDics.Clear ();
			Vector3 v = m_FriendCellTemplate.localPosition;
			ClearFriendCell();
			List<FriendSimpleInfo> infos = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoList;
			int count = infos.Count;
			// Shown as count over 50, the same cap that OnAddFriendBtnClick enforces.
			m_FriendCountLab.text = count.ToString() + "/50";
			GameObject[] gos = new GameObject[count];

			// With fewer than six friends, scrolling is turned off; with six or more, the list can
			// scroll.
			if (count < 6)
			{
				m_LieBiaoPanel.GetComponent<UIScrollView>().enabled = false;			
			}
			else
			{
				m_LieBiaoPanel.GetComponent<UIScrollView>().enabled = true;
			}
			for (int i = 0; i < count; i++)
			{
				BackInfo backInfo;
				backInfo = new BackInfo ();
				gos[i] = Instantiate(m_FriendCellTemplate.gameObject) as GameObject;
				gos[i].transform.parent = m_FriendCellTemplate.parent;
				gos[i].transform.localScale = new Vector3(1f,1f,1f);
				gos[i].transform.name = CLONE;
				
				// Cells are stacked 100 units apart below the template, so the third friend (i =
				// 2) sits at template y minus 200.
				gos[i].transform.localPosition = new Vector3(v.x,(v.y - (i * 100)),v.z);
				gos[i].SetActive(true);
				
				// The first cell uses the green background and every later cell uses the other
				// colour. That colour is saved in BackInfo so it can be restored after the gray
				// offline tint.
				if(i==0)
				{
					backInfo.backname = ListItemBgSpriteName.Green;
					gos[i].transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Green;
				}
				else
				{
					backInfo.backname = ListItemBgSpriteName.Verdancy;
					gos[i].transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Verdancy;
				}
				FriendSimpleInfo info = infos[i];
				backInfo.go = gos [i];
				// Dictionary Add throws if the same info object appears twice in the list; the map
				// is cleared above so one reload never collides with the last.
				m_InfoGoDics.Add (info, backInfo);
				UISprite sprite_jiaobanhead = gos[i].transform.FindChild("Background/Sprite_Touxiangdi").GetComponent<UISprite>();
				UILabel label_jiaobangzhu = gos[i].transform.FindChild("Background/Label_Bangzhu").GetComponent<UILabel>();
				UILabel label_jiaolv = gos[i].transform.FindChild("Background/Label_Lv").GetComponent<UILabel>();
				UILabel label_jiaojuesemingcheng = gos[i].transform.FindChild("Background/Label_Jiaosemingcheng").GetComponent<UILabel>();
				sprite_jiaobanhead.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
				// Only the three known classes set an icon; any other occupation keeps whatever
				// sprite name the template had.
				switch ((PlayerType)(int)info.occupation)
				{
				case PlayerType.FENCER:        sprite_jiaobanhead.spriteName = IconName.FENCER_ICO;     break;
				case PlayerType.ALCHEMIST:     sprite_jiaobanhead.spriteName = IconName.ALCHEMIST_ICO;  break;
				case PlayerType.ASSASSIN:      sprite_jiaobanhead.spriteName = IconName.ASSASSIN_ICO;   break;
				}
				
				if (info.party != null)
					label_jiaobangzhu.text = info.party.ToString();
				label_jiaolv.text = info.level.ToString();
				label_jiaojuesemingcheng.text = info.friend_name.ToString();
				// The cell is named after the friend id so the click handler can recover the guid
				// with UInt64.Parse.
				gos[i].name = info.friend_id.ToString();	
				
				UIEventListener.Get(gos[i].gameObject).onClick += OnFriendCellClick;
				// Offline friends are tinted gray after the normal colour is applied, and this
				// tint overrides it.
				if (info.state == false)
				{
					gos[i].transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Gray;
				}
				
			}
            ShowFirstFriendInfo();
            StartCoroutine(SpringThePanel());
		}
		/// <summary>
		/// Fills the three fixed slots from the nearby-player list. With no players it shows the
		/// explanation panel instead.
		/// </summary>
		private void LoadNearPlayerList()
		{
			List<NearPlayer> nearPlayerList = GameClient.Instance.SelfPlayer.PlayerFriendMgr.NearPlayerInfoList;
			int nearPlayerCount = nearPlayerList.Count;
			
			if (nearPlayerCount <= 0)
			{
				m_ShuMingPanel.gameObject.SetActive(true);
				
			}
			else
			{
				
				m_ShuMingPanel.gameObject.SetActive(false);
			}

			
			// Entries beyond the three slots are ignored. For example, five nearby players show
			// only the first three.
			for (int i=0;i<nearPlayerCount && i<m_NearPlayerToggle.Length;i++){ 
				UILabel label_jiaojuesemingcheng2 = m_NearPlayerToggle[i].transform.FindChild("Background/Label_Jiaosemingcheng").GetComponent<UILabel>();
				UILabel label_jiaolv2	 = m_NearPlayerToggle[i].transform.FindChild("Background/Label_Lv").GetComponent<UILabel>();
				UISprite sprite_jiaobanhead2 = m_NearPlayerToggle[i].transform.FindChild("Background/Sprite_Touxiangdi").GetComponent<UISprite>();
				label_jiaojuesemingcheng2.text = nearPlayerList[i].name.ToString();
				label_jiaolv2.text = nearPlayerList[i].level.ToString();

				sprite_jiaobanhead2.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
				switch ((PlayerType)(int)nearPlayerList[i].schooltype)
				{
					case PlayerType.FENCER:        sprite_jiaobanhead2.spriteName = IconName.FENCER_ICO;     break;
					case PlayerType.ALCHEMIST:     sprite_jiaobanhead2.spriteName = IconName.ALCHEMIST_ICO;  break;
					case PlayerType.ASSASSIN:      sprite_jiaobanhead2.spriteName = IconName.ASSASSIN_ICO;   break;
				}

				m_NearInfoGoDics[m_NearPlayerToggle[i].gameObject]=nearPlayerList[i].name.ToString();

				m_NearPlayerToggle[i].gameObject.SetActive(true);
			}

			// Hides slots left over from a longer earlier list. For example, one player leaves
			// slots 2 and 3 hidden.
			if (nearPlayerCount < 3)
			{
				for (int i=nearPlayerCount;i<3;i++)
				{
					m_NearPlayerToggle[i].gameObject.SetActive(false);
				}
			}
		}
		
		private void OnFriendCellClick(GameObject tog)
		{
			if(tog.name != CLONE)
			{
				m_ClickGo = tog;
				m_SelectType = SelectType.Friend;
				m_SelectFriendGuid = UInt64.Parse(tog.name);
				ShowTips(tog);
				
				
				Dictionary<UInt64, FriendSimpleInfo> dic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic;
			}
		}
		
		private void OnNearPlayerTogClick(GameObject tog)
		{
			m_ClickGo = tog;
			
			m_SelectType = SelectType.NPlayer;
			
			// The name is looked up from the map filled in LoadNearPlayerList; this slot's latest
			// name is what the popup actions use.
			m_SelectNearPlayerName = m_NearInfoGoDics[tog];
			
			
			ShowTips(tog);
			
		}
		
		/// <summary>
		/// Places the popup next to the clicked item. Friend cells sit on the left side of the
		/// layout and nearby slots on the right, so the arrow and body use different fixed x
		/// offsets. The middle button's label is also switched: for friends it leads to a delete
		/// confirmation, and for nearby players it sends an add request.
		/// </summary>
		private void ShowTips(GameObject tog)
		{
			Transform arrows = m_TipPanel.FindChild("Sprite_ErDuo");
			Transform stripe = m_TipPanel.FindChild("Sprite");	
			
			float multiple = (((float)Screen.width) / 1280.0f);
			Vector2 resolution = new Vector2(0.0f,0.0f);
			float tempHeight = 0.0f;
			Vector3 pos = tog.transform.position;
			TipsAnchor anchor = TipsAnchor.Top;
			Vector3 coord = CameraMgr.instance.uiCamera.WorldToScreenPoint(pos);

            UILabel label_middlebtn = m_TipPanel.FindChild("Sprite/Image Button2/Label").GetComponent<UILabel>();
			if (m_SelectType == SelectType.Friend)
			{
				label_middlebtn.text = "删除";
				// The arrow first takes the clicked item's world height, and only then is its
				// local x set, so its y follows the item while its x is fixed.
				arrows.position = new Vector3(arrows.position.x, pos.y, arrows.position.z);
				arrows.localPosition = new Vector3(-490, arrows.localPosition.y, arrows.localPosition.z);
			}
			
			if (m_SelectType == SelectType.NPlayer)
			{
				label_middlebtn.text = "结交";
				arrows.position = new Vector3(arrows.position.x, pos.y, arrows.position.z);
				arrows.localPosition = new Vector3(170, arrows.localPosition.y, arrows.localPosition.z);
			}
			
			// adapt the screen resolution.
			if (coord.y < Screen.height / 2)
			{
				anchor = TipsAnchor.Top;
				tempHeight = arrows.localPosition.y + 60.0f;
			}
			else
			{
				anchor = TipsAnchor.Bottom;
				tempHeight = arrows.localPosition.y - 60.0f;
			}
			
			if (m_SelectType == SelectType.Friend)
			{
				stripe.localPosition = new Vector3(-387, tempHeight, stripe.localPosition.z);
			}
			
			if (m_SelectType == SelectType.NPlayer)
			{
				stripe.localPosition = new Vector3(273, tempHeight, stripe.localPosition.z);
			}
			
			m_TipPanel.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Clears the detail panel and then fills only the level and class labels from the cached
		/// friend entry; a guid not in the friend map leaves the panel blank.
		/// </summary>
		private void ShowSimpleInfo()
		{
			ClearDetailInfoPanel();
			Dictionary<UInt64, FriendSimpleInfo> dic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic;
			if (dic.ContainsKey(m_SelectFriendGuid))
			{
				UILabel label_2 = m_ShuXingPanel.FindChild("Label_1/Label").GetComponent<UILabel>();	
				UILabel label_3 = m_ShuXingPanel.FindChild("Label_2/Label").GetComponent<UILabel>();
				
				switch ((PlayerType)(int)dic[m_SelectFriendGuid].occupation)
				{
			    case PlayerType.ALCHEMIST:    label_3.text = StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);   break;
                case PlayerType.ASSASSIN:     label_3.text = StringTable.instance.GetString(LocalStringIndex.ASSASSIN);    break;
                case PlayerType.FENCER:       label_3.text = StringTable.instance.GetString(LocalStringIndex.FENCER);      break;
				}
				
				label_2.text = dic[m_SelectFriendGuid].level.ToString();
			}
		}
		
		/// <summary>
		/// Expects the array to hold the detail record at index 1 and the player guid at index 2.
		/// Each stat is floored before display, so 153.8 shows as 153.
		/// </summary>
		private void ShowDetailInfo(object[] friendinfo)
		{
			Dictionary<UInt64, FriendSimpleInfo> dic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic;
			UILabel label_ht = m_ShuXingPanel.FindChild("Label_7").GetComponent<UILabel> ();
			UILabel label_fy = m_ShuXingPanel.FindChild("Label_9").GetComponent<UILabel>();
			UILabel label_mgfy = m_ShuXingPanel.FindChild("Label_6").GetComponent<UILabel>();
			UILabel label_mggj = m_ShuXingPanel.FindChild("Label_5").GetComponent<UILabel>();
			UILabel label_wqfy = m_ShuXingPanel.FindChild("Label_14").GetComponent<UILabel>();
			UILabel label_wqgj = m_ShuXingPanel.FindChild("Label_13").GetComponent<UILabel>();
			UILabel label_djbg_lv = m_ShuXingPanel.FindChild("Label_1").GetComponent<UILabel>();
			UILabel label_mz = m_ShuXingPanel.FindChild("Label_12").GetComponent<UILabel>();
			UILabel label_cj = m_ShuXingPanel.FindChild("Label_10").GetComponent<UILabel>();
			UILabel label_cj_2 = m_ShuXingPanel.FindChild("Label_8").GetComponent<UILabel>();
			UILabel label_sb = m_ShuXingPanel.FindChild("Label_11").GetComponent<UILabel>();
			UILabel label_wlfy = m_ShuXingPanel.FindChild("Label_4").GetComponent<UILabel>();
			UILabel label_wlgj = m_ShuXingPanel.FindChild("Label_3").GetComponent<UILabel>();
			UILabel label_djbg_zh = m_ShuXingPanel.FindChild("Label_2").GetComponent<UILabel>();
			
			FriendDetailInfo info = friendinfo[1] as FriendDetailInfo; 
			label_ht.text = Math.Floor(info.erupt).ToString ();
			label_fy.text = Math.Floor(info.shield).ToString ();
			label_mgfy.text = Math.Floor(info.magic_defend).ToString ();
			label_mggj.text = Math.Floor(info.magic_attack).ToString ();
			label_wqfy.text = Math.Floor(info.peerless_defend).ToString ();
			label_wqgj.text = Math.Floor(info.peerless_attack).ToString ();
			label_mz.text = Math.Floor(info.hit).ToString ();
			label_cj.text = Math.Floor(info.penetration).ToString ();
			label_cj_2.text = Math.Floor(info.tenacity).ToString ();
			label_sb.text = Math.Floor(info.jouk).ToString ();
			label_wlfy.text = Math.Floor(info.physical_defend).ToString ();
			label_wlgj.text = Math.Floor(info.physical_attack).ToString ();
			
			UInt64 id = (UInt64)friendinfo[2];
                // The class defaults to FENCER when the guid is found in neither list; in that
                // case the level label keeps its previous text.
                PlayerType occup = PlayerType.FENCER;
				if(dic.ContainsKey(id))
				{
					occup = (PlayerType)(int)dic[id].occupation;
					label_djbg_lv.text = dic[id].level.ToString();
				}
				else
				{
				
					// Players who are not friends are looked up among nearby players by guid to
					// get their class and level.
					List<NearPlayer> list = GameClient.Instance.SelfPlayer.PlayerFriendMgr.NearPlayerInfoList;
					foreach (NearPlayer kp in list)
					{
						if (kp.guid == id)
						{
							occup = (PlayerType)(int)kp.schooltype;
							label_djbg_lv.text = kp.level.ToString();
						}
					}
				}
			switch (occup)
			{
				case PlayerType.ALCHEMIST: label_djbg_zh.text = StringTable.instance.GetString(LocalStringIndex.ALCHEMIST); break;
                case PlayerType.ASSASSIN: label_djbg_zh.text = StringTable.instance.GetString(LocalStringIndex.ASSASSIN); break;
				case PlayerType.FENCER:   label_djbg_zh.text = StringTable.instance.GetString(LocalStringIndex.FENCER);   break;

			}
			// Shows the parent of the stats object, which is the same panel that
			// OnCloseXinXiPanelClick hides.
			m_ShuXingPanel.parent.gameObject.SetActive(true);
		}

		private void ShowFirstFriendInfo()
		{
		}
		
		/// <summary>
		/// Blanks every stat label that ShowDetailInfo fills, so nothing from the previous player
		/// remains on screen.
		/// </summary>
		private void ClearDetailInfoPanel()
		{
			UILabel label_ht = m_ShuXingPanel.FindChild("Label_7").GetComponent<UILabel>();
			UILabel label_fy = m_ShuXingPanel.FindChild("Label_9").GetComponent<UILabel>();
			UILabel label_mgfy = m_ShuXingPanel.FindChild("Label_6").GetComponent<UILabel>();
			UILabel label_mggj = m_ShuXingPanel.FindChild("Label_5").GetComponent<UILabel>();
			UILabel label_wqfy = m_ShuXingPanel.FindChild("Label_14").GetComponent<UILabel>();
			UILabel label_wqgj = m_ShuXingPanel.FindChild("Label_13").GetComponent<UILabel>();
			UILabel label_djbg_lv = m_ShuXingPanel.FindChild("Label_1").GetComponent<UILabel>();
			UILabel label_mz = m_ShuXingPanel.FindChild("Label_12").GetComponent<UILabel>();
			UILabel label_cj = m_ShuXingPanel.FindChild("Label_10").GetComponent<UILabel>();
			UILabel label_cj1 = m_ShuXingPanel.FindChild("Label_8").GetComponent<UILabel>();
			UILabel label_sb = m_ShuXingPanel.FindChild("Label_11").GetComponent<UILabel>();
			UILabel label_wlfy = m_ShuXingPanel.FindChild("Label_4").GetComponent<UILabel>();
			UILabel label_wlgj = m_ShuXingPanel.FindChild("Label_3").GetComponent<UILabel>();
			UILabel label_djbg_zh = m_ShuXingPanel.FindChild("Label_2").GetComponent<UILabel>();
				label_ht.text = string.Empty;
				label_fy.text = string.Empty;
				label_mgfy.text = string.Empty;
				label_mggj.text = string.Empty;
				label_wqfy.text = string.Empty;
				label_wqgj.text = string.Empty;
				label_mz.text = string.Empty;
				label_cj.text = string.Empty;
				label_cj1.text = string.Empty;
				label_sb.text = string.Empty;
				label_wlfy.text = string.Empty;
				label_wlgj.text = string.Empty;
				label_djbg_lv.text = string.Empty;
				label_djbg_zh.text = string.Empty;
		}
		
		#endregion
		
		#region On click funcs.
		
		private void OnCloseClick(GameObject btn)
		{
			UIMgr.instance.CloseUi<UIFriend>();
		}

		private void OnCloseXinXiPanelClick(GameObject btn)
		{			
			m_ShuXingPanel.parent.gameObject.SetActive(false);
			
		}

		
		private void OnRefreshClick(GameObject btn)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestNearPlayerListMsg();
			
		}
		
		private void OnAddFriendBtnClick(GameObject btn)
		{
			// Stops at 50 friends, the cap shown in the count label, before the input panel is
			// opened.
			if (GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoList.Count >= 50)
			{
				UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.FRIEND_COUNT_LIMIT));
				return;
			}
			m_Input.value = string.Empty;
			m_AddFriendPanel.gameObject.SetActive(true);			
		}
		
		/// <summary>
		/// For a friend, asks for confirmation and deletes only through the DeleteFriendFunc
		/// callback. For a nearby player, it sends the add request by name at once. Either way the
		/// popup closes.
		/// </summary>
		private void OnTypeBtnClick(GameObject btn)
		{
			if (m_SelectType == SelectType.Friend && m_SelectFriendGuid != 0 && GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic.ContainsKey(m_SelectFriendGuid))
			{
				string fri_name = (GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic[m_SelectFriendGuid]).friend_name;
				string message = string.Format(m_StrTable.GetString(LocalStringIndex.REMOVE_FRIEND), fri_name);
					UIMgr.instance.CallAlertWindow(message,DeleteFriendFunc,null);
			}
			if (m_SelectType == SelectType.NPlayer && m_SelectNearPlayerName != null)
			{
				GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendAddFriendMsg(m_SelectNearPlayerName);
			}
			// close the tips.
			CloseTip();
		}
		
		
		/// <summary>
		/// A friend's details are requested only while that friend is online; otherwise a toast
		/// explains why nothing happens. A nearby player is resolved from name to guid first.
		/// </summary>
		private void OnWatchDetialInfoClick(GameObject btn)
		{
			if (m_SelectType == SelectType.Friend)
			{
				if (m_SelectFriendGuid != 0)
				{
					if (GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic.ContainsKey(m_SelectFriendGuid))
					{

						if(GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic[m_SelectFriendGuid].state)
						{
							GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestFriendInfoMsg(m_SelectFriendGuid);
						}
						else
						{
							UIMgr.instance.ShowToast("此玩家不在线，无法查看详细信息");
						}
					}
				}
			}
			else
			{
				UInt64 tempid = 0;
				List<NearPlayer> Nearlist = GameClient.Instance.SelfPlayer.PlayerFriendMgr.NearPlayerInfoList;
				// If several nearby players share the name, the last match wins; a result of 0
				// means no match, and then no request is sent.
				foreach(NearPlayer kp in Nearlist)
				{
					if (kp.name == m_SelectNearPlayerName)
					{
						tempid = kp.guid;
					}
				}
				if (tempid != 0)
				{
					GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestFriendInfoMsg(tempid);
				}
			}
			// close the tips.
			CloseTip();
		}
		
		private void OnPrivateChatClick(GameObject btn)
		{
			if (btn.transform.parent.name != CLONE)
			{

				// A friend must be online to start a chat, while a nearby player's chat opens
				// without an online check.
				if (m_SelectType == SelectType.Friend)
				{
					if (GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic.ContainsKey(m_SelectFriendGuid))
					{
						
						if(GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic[m_SelectFriendGuid].state)
						{
							string name = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendSimpleInfoDic[m_SelectFriendGuid].friend_name;

							// The chat mode is set before the chat UI is created, so the chat
							// window opens on the private tab for the given name.
							Singleton<ChatMgr>.Instance.m_InitChatUIMode = ChatMode.SILIAO;
							UIMgr.instance.CreateAndSendMessage<UIChat, string>("OpenSiLiao",name);
						}
						else
						{
							UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.NOTONLINE_CANNOTCHAT));
						}
					}
				}
				else
				{
					Singleton<ChatMgr>.Instance.m_InitChatUIMode = ChatMode.SILIAO;
					UIMgr.instance.CreateAndSendMessage<UIChat, string>("OpenSiLiao",m_SelectNearPlayerName);
					
				}
			}
		}
		
		/// <summary>
		/// Sends an add request for the typed name, refusing an empty name or the player's own
		/// name. The input panel closes only after a request is sent.
		/// </summary>
		private void AddFriendFunc(GameObject btn)
		{
			if (m_Input.value != string.Empty)
			{
				if (m_Input.value == GameClient.Instance.SelfPlayer.Data.GetAttribute("name").AttributeValue.AsString())
				{
					UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.CANNOT_ADDSELF));
					return;
				}
				// Send add friend network message.
				GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendAddFriendMsg(m_Input.value);
				m_AddFriendPanel.gameObject.SetActive(false);
			}
			else
			{
				UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.INPUT_FRIEND_NAME));
			}
			
		}
		
		
		private void OnClosePanelClick(GameObject btn)
		{
			m_AddFriendPanel.gameObject.SetActive(false);
		}
		
		
		private void DeleteFriendFunc()
		{
				// Send delete friend network message.
				GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendDeleteFriendMsg(m_SelectFriendGuid);
		}
		#endregion
		
		public void OnDestroy()
		{
			EventCenter.Instance.m_dPressScreenEvent -= this.OnPressScreen;
					
		}
		
		/// <summary>
		/// While the input has focus, each frame trims the text to the width limit. The dirty-word
		/// filter runs only when the text differs from the last filtered result, so unchanged text
		/// is not filtered again every frame.
		/// </summary>
		private void Update()
		{
			if(m_Input.isSelected)
			{	
				m_Input.value = GetNameLimit(m_Input.value,12);
				m_sInput = m_Input.value;
				if(m_sInput != m_sLastInput)
				{
					
					if(m_Input.value != null)
					{
						m_Input.value = m_FilterDirtyWordTable.FilterDirtyWord(m_sInput);
						m_sLastInput = m_Input.value;
					}
				}
				
				
			}
		}

		/// <summary>
		/// Keeps characters while their running width fits the limit. A character whose UTF-8 form
		/// is 3 bytes (for example a CJK character) counts 2, and any other counts 1. With a limit
		/// of 12, six 3-byte characters fit and a seventh is dropped. The counter keeps growing
		/// after the limit is passed, so no later character is added, even a narrow one.
		/// </summary>
		private string GetNameLimit(string strContent,int nLimitCount)
		{
			int i = 0;
			string strName = string.Empty;
			for(int j=0;j < strContent.Length ;j++)
			{
				string strLess = strContent.Substring(j,1);
				byte[] auc = System.Text.Encoding.UTF8.GetBytes(strLess);
				int nLenth = auc.Length;
				nLenth = nLenth == 3 ? 2 : 1;
				
				i += nLenth;
				if(i <= nLimitCount)
				{
					strName += strLess;
				}
			}
			
			return strName;
		}
		#region 
		/// <summary>
		/// Stored as the value in m_InfoGoDics: the cell object and its normal background colour
		/// before any offline tint.
		/// </summary>
		public struct BackInfo
		{
			public GameObject go;
			public Color backname;
		}
		#endregion
	}
}
