/*
 * Drives the guild window. It builds one page object for each BangPaiPages value below Max, finds
 * each page's class by reflection from the enum name, and binds it to a matching panel and tab
 * toggle. It also sets up the create, search, apply-management and boss list sub-panels.
 * ChangePage hides the tracked page, shows the new one and records it in m_CurPage, then
 * OnChangePageAfter decides which info-page buttons appear from the player's guild post.
 * RefreshPageBtn shows tabs by guild membership and level and packs the visible ones into saved
 * slots, while Update drives every page each frame and filters the notice input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIBangPai : UILogicBase
	{
		/// <summary>
		/// Pairs a tab toggle with the page it opens; entries sit in m_TabPageMap at the index of
		/// their enum value.
		/// </summary>
		public class PageBtnData
		{
			public GameObject TabBtn;
			public BangPaiPageBase IndexPage;
		}
		public static string assetUrl = "UI/UIBangPai.zwres";

		/// <summary>
		/// Max means no page is selected yet; Refresh returns early on it, and ChangePage then
		/// hides every visible page.
		/// </summary>
		private BangPaiPages m_CurPage = BangPaiPages.Max;
		private List<PageBtnData> m_TabPageMap = new List<PageBtnData>();
		private BangPaiPageBase m_kCurWindow;

		private Transform m_Panel_Root;
		private Transform m_Panel_Center;
		private Transform m_Background;
		private Transform m_BtnBangPaiLieBiao;
		private GameObject m_GuildUpgradeEffect;
		private GameObject m_MGUpgradeEffect;
		private GameObject m_MGSkillUpgradeEffect;
		private UIBangPaiCreate m_CreateGuild = new UIBangPaiCreate();
		private UIBangPaiSouSuo m_SouSuoGuild = new UIBangPaiSouSuo();
		private UIBangPaiGuanLi m_ShenQingGuanLi = new UIBangPaiGuanLi();
		private UIBangPaiGongGao m_GuildGongGao = new UIBangPaiGongGao();
		private UIBangPaiBossDamageList m_GuildBossDamageList = new UIBangPaiBossDamageList();
		private UIBangPaiBossRewardList m_GuildBossRewardList = new UIBangPaiBossRewardList();

		private GameObject m_BtnOtherBangPai;
		private GameObject m_GuildNotice;
		private GuildMgr m_GuildMgr;

		private UILabel m_LabelTreasure;
		private UILabel m_LabelContribute;
		private UILabel m_LabelName;
		private UILabel m_LabelCount;
		private UIInput m_InputGuildNotice;
		private FilterDirtyWordTable m_FilterDirtyWordTable;
		private Transform m_ShuXingPanel;

		/// <summary>
		/// Set on the first Init so that later calls return at once.
		/// </summary>
		private bool m_inited;
		/// <summary>
		/// Holds the name label's layout text, which RefreshCommonInfo restores when the player has
		/// no guild.
		/// </summary>
		private string m_strGuild;
		private bool m_bReturn;

		private string m_sInput = string.Empty;
		/// <summary>
		/// The filtered notice text from the last change, so Update runs the filter only when the
		/// input differs from it.
		/// </summary>
		private string m_sLastInput = string.Empty;

		private int HeadPageGroupID = 200;
		/// <summary>
		/// Original local positions of the tab toggles, filled in Init; RefreshPageBtn moves the
		/// visible tabs into these slots in order. There are four slots, so a page index of four or
		/// more throws when it is written.
		/// </summary>
		private Vector3[] m_TogglePos = new Vector3[4];

		public UIBangPaiCreate CreateGuild
		{
			get { return m_CreateGuild; }
		}

		public UIBangPaiSouSuo SouSuoGuild
		{
			get { return m_SouSuoGuild; }
		}

		public UIBangPaiGuanLi ShenQingGuanLi
		{
			get { return m_ShenQingGuanLi; }
		}

		public UIBangPaiLieBiao GuildList
		{
			// Looks the page up by its enum index and casts with as, so the result is null if that
			// slot holds another page type.
			get { return m_TabPageMap[(int)BangPaiPages.LieBiao].IndexPage as UIBangPaiLieBiao; }
		}

		public UIBangPaiXinXi GuildXinXi
		{
			get { return m_TabPageMap[(int)BangPaiPages.XinXi].IndexPage as UIBangPaiXinXi; }
		}

		public UIBangPaiGongGao GuildGongGao
		{
			get { return m_GuildGongGao; }
		}

		public UIBangPaiBossDamageList GuidBossDamageList
		{
			get { return m_GuildBossDamageList; }
		}

		public UIBangPaiBossRewardList GuildBossRewardList
		{
			get { return m_GuildBossRewardList; }
		}

		public GuildMgr IGuildMgr
		{
			get
			{
				return m_GuildMgr;
			}
		}

		public void Start()
		{
			ChangeUi(typeof(UIBangPai));
			BeginUi (gameObject);
			Init();
		}

        /// <summary>
        /// Runs only once. It wires the close, help and notice controls, creates every tab page and
        /// sub-panel, and zeroes the treasury and contribution labels. It then tells the guild
        /// manager the window opened and fills the notice.
        /// </summary>
        public void Init()
		{
			if (m_inited)
			{
				return;
			}

			m_inited = true;

			m_FilterDirtyWordTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);


			m_GuildMgr = GameClient.Instance.SelfPlayer.IGuildMgr;

			m_Panel_Root = transform.FindChild("Camera/Anchor");
			m_Panel_Center = m_Panel_Root.FindChild("Panel_Di");

			Transform bg = m_Panel_Center.FindChild("Sprite_Beijing");
			// Pushes the background back to z 300 and gives it a 2048 by 2048 collider, so clicks
			// anywhere over that area land on the background.
			bg.localPosition = new Vector3(bg.localPosition.x, bg.localPosition.y, 300);
			BoxCollider boxcollider = bg.gameObject.AddComponent<BoxCollider>();
			boxcollider.size = new Vector3(2048, 2048, 0);


			GameObject CloseBtn = m_Panel_Center.FindChild("Image Button").gameObject;
			UIEventListener.Get(CloseBtn).onClick += OnCloseBtnClicked;

			m_InputGuildNotice = m_Panel_Center.FindChild("Input").GetComponent<UIInput>();
			// Adds the sound component only when the input lacks one, so there is never a second
			// copy.
			if (m_InputGuildNotice.gameObject.GetComponent<PlaySoundEffect>() == null)
			{
				m_InputGuildNotice.gameObject.AddComponent<PlaySoundEffect>();
			}
			// Selecting the notice input hooks OnDeselect, which sends the text and then unhooks
			// itself, so each edit session sends one change.
			m_InputGuildNotice.onSelected = OnSelected;

			m_ShuXingPanel = m_Panel_Root.FindChild("Panel_Shuxing");
			GameObject detailCloseBtn = m_ShuXingPanel.FindChild("Button_Guanbi").gameObject;
			UIEventListener.Get(detailCloseBtn).onClick = CloseDetailPanel;

			// The help button opens the help panel with its text scrolled back to the top; the
			// help panel's own button hides its parent.
			UIEventListener.Get(m_Panel_Center.FindChild("Sprite_Daizizuo/Sprite_Bangzhu").gameObject).onClick = (btn) =>
			{
				m_Panel_Root.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
				m_Panel_Root.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
			};
			
			UIEventListener.Get(m_Panel_Root.FindChild ("Panel_Bangzhu/Button").gameObject).onClick = (btn) => {
				btn.transform.parent.gameObject.SetActive(false);
			};

			// Page, panel, class and toggle names all derive from the enum: a value named LieBiao
			// gives class AssemblyCSharp.UIBangPaiLieBiao and panel Panel_Content/Panel_LieBiao,
			// and value i gives tab Toggle_(i+1). A name with no matching class makes Type.GetType
			// return null and CreateInstance throw. Pages are added in index order so that
			// m_TabPageMap[(int)page] finds them.
			for (int i = 0; i < (int)BangPaiPages.Max; ++i)
			{
				PageBtnData tabData = new PageBtnData();
				GameObject panelParent = m_Panel_Root.FindChild("Panel_Content/Panel_" + ((BangPaiPages)i).ToString()).gameObject;
				panelParent.SetActive(false);
				string pageLogicClassName = string.Format("AssemblyCSharp.UIBangPai{0}", ((BangPaiPages)i).ToString());
				Type logicType = Type.GetType(pageLogicClassName);
				object logicInstance = Activator.CreateInstance(logicType);
				tabData.IndexPage = logicInstance as BangPaiPageBase;
				tabData.IndexPage.Init(gameObject, panelParent);

				Transform tabBtn = m_Panel_Root.FindChild("Panel_Content/Panel_YeQian/Toggle_" + (i + 1).ToString());
				tabBtn.gameObject.SetActive(false);
				tabData.TabBtn = null != tabBtn ? tabBtn.gameObject : null;
				if (null != tabBtn)
				{
					m_TogglePos[i] = new Vector3( tabBtn.localPosition.x,tabBtn.localPosition.y,tabBtn.localPosition.z);
					UIEventListener.Get(tabBtn.gameObject).onClick += OnClickPages;
					// Puts all tabs in one toggle group so that only one is checked at a time.
					tabBtn.gameObject.GetComponent<UIToggle>().group = HeadPageGroupID;
				}
				m_TabPageMap.Add(tabData);
				m_TabPageMap[i].IndexPage.Start();
			}

			m_ShenQingGuanLi.Init(gameObject, m_Panel_Root.FindChild("Panel_GuanLi").gameObject);
			m_ShenQingGuanLi.Start();

			m_CreateGuild.Init(gameObject, m_Panel_Root.FindChild("Panel_Create").gameObject);
			m_CreateGuild.Start();

			m_GuildBossDamageList.Init(gameObject, m_Panel_Root.FindChild("Panel_BossDamageList").gameObject);
			m_GuildBossDamageList.Start();

			m_GuildBossRewardList.Init(gameObject, m_Panel_Root.FindChild("Panel_BossRewardList").gameObject);
			m_GuildBossRewardList.Start();

			m_SouSuoGuild.Init(gameObject, m_Panel_Root.FindChild("Panel_SouSuo").gameObject);
			m_SouSuoGuild.Start();

			m_LabelTreasure = m_Panel_Root.transform.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
			m_LabelTreasure.text = "0";

			m_LabelContribute = m_Panel_Root.transform.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();
			m_LabelContribute.text = "0";

			m_LabelName = m_Panel_Root.transform.FindChild("Panel_Di/Sprite_Beibaodikuang1/Label").GetComponent<UILabel>();
			m_strGuild = m_LabelName.text;
			m_LabelCount = m_Panel_Root.transform.FindChild("Panel_Di/Label_Renshu").GetComponent<UILabel>();
			m_LabelCount.gameObject.SetActive(false);

			// Paired with OnCloseWindow in OnDisable.
			GameClient.Instance.SelfPlayer.IGuildMgr.OnOpenWindow();
			RefreshNotice();
			if (!m_bReturn)
				InitWindowConfig (BangPaiPages.Max);
		}

		/// <summary>
		/// Opens the given page, or, when given Max, opens XinXi for a guild member and LieBiao
		/// otherwise, then refreshes the tabs. Being an iterator, its body runs only as the
		/// returned sequence is enumerated; it sets m_bReturn and yields once before choosing the
		/// page.
		/// </summary>
		public System.Collections.IEnumerable InitWindowConfig (BangPaiPages tagPage = BangPaiPages.Max) {
			m_bReturn = true;
			yield return 5;
			BangPaiPages curPage;
			if (tagPage != BangPaiPages.Max) {
				curPage = tagPage;
			} else {
				curPage = BangPaiPages.LieBiao;
				if (m_GuildMgr.GuildSys.IGuild != null)
				{
					curPage = BangPaiPages.XinXi;
				}
			}
			ChangePage(curPage);
			RefreshPageBtn();
			
		}

		/// <summary>
		/// Jumps straight to the Boss page and redraws the tab row.
		/// </summary>
		public void OnPenGuildBossPage() {
			ChangePage(BangPaiPages.Boss);
			RefreshPageBtn();
		}

		public void RefreshDamageList() {
			if (GuidBossDamageList.IsShow()) {
				GuidBossDamageList.Refresh();
			}
		}

		public void Update()
		{
			// Each frame drives every tab page, then the notice filter, then the create and search
			// panels.
			for (int i = 0; i < (int)BangPaiPages.Max; ++i)
			{
				m_TabPageMap[i].IndexPage.Update();
			}

			m_sInput = m_InputGuildNotice.value;
			// Filters only when the text differs from the last filtered result. Storing that
			// result back means the same text is not filtered again next frame.
			if (m_sInput != m_sLastInput && m_InputGuildNotice.value != null)
			{
				m_InputGuildNotice.value = m_FilterDirtyWordTable.FilterDirtyWord(m_sInput);
				m_sLastInput = m_InputGuildNotice.value;
			}

			if (m_CreateGuild != null)
			{
				m_CreateGuild.Update();
			}

			if (m_SouSuoGuild != null)
			{
				m_SouSuoGuild.Update();
			}
		}

		protected override void OnHide()
		{
			base.OnHide();
		}

		public void OnDisable()
		{
			GameClient.Instance.SelfPlayer.IGuildMgr.OnCloseWindow();
		}

		public void OnEnable()
		{
		}

		protected override void OnShow()
        {
			base.OnShow();
		}

		/// <summary>
		/// Does nothing until a page has been chosen; otherwise it refreshes only the current page,
		/// then the tabs and the shared header.
		/// </summary>
		public void Refresh()
		{
			if (m_CurPage == BangPaiPages.Max)
			{
				return;
			}

			m_TabPageMap[(int)m_CurPage].IndexPage.Refresh();
			RefreshPageBtn();
			RefreshCommonInfo();
		}

		public void RefreshNotice()
		{
			// The notice input starts hidden and stays hidden while page 1 is showing or the
			// player has no guild.
			m_InputGuildNotice.gameObject.SetActive(false);
			if (m_TabPageMap[1].IndexPage.IsShow())
			{
				return;
			}

			if (m_GuildMgr.GuildSys.IGuild != null)
			{
				m_InputGuildNotice.value = string.Empty;
				m_InputGuildNotice.value = m_GuildMgr.GuildSys.IGuild.Notice;
				// When the notice is empty, any post other than Normal sees the GUILD_NOTICE_EMPTY
				// string and ordinary members see the GUILD_NOTICE_DEFAULT string.
				if(string.IsNullOrEmpty(m_GuildMgr.GuildSys.IGuild.Notice))
				{
					GuildPost post = m_GuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
					StringTable str = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
					LocalStringIndex index = post != GuildPost.Normal ? LocalStringIndex.GUILD_NOTICE_EMPTY : LocalStringIndex.GUILD_NOTICE_DEFAULT ;
					string content = str.GetString(index);
					m_InputGuildNotice.value = content;	
				}
				m_InputGuildNotice.gameObject.SetActive(true);
				GuildPost p = m_GuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
				// Only non-Normal posts keep the input's collider, so ordinary members cannot
				// click into the notice to edit it.
				m_InputGuildNotice.gameObject.GetComponent<BoxCollider>().enabled = (p == GuildPost.Normal) ? false : true ;
			}
		}

		/// <summary>
		/// Fills treasury, contribution, name and member count from the guild, or resets them to
		/// zero and the layout name when there is none, then refreshes the notice.
		/// </summary>
		public void RefreshCommonInfo()
		{
			if (GameClient.Instance.SelfPlayer.IGuildMgr.GuildSys.IGuild != null)
			{
				m_LabelTreasure.text = MiscUtils.ProduceLargeNumberString((ulong)m_GuildMgr.GuildSys.IGuild.Treasure);
				m_LabelContribute.text = MiscUtils.ProduceLargeNumberString(m_GuildMgr.GuildSys.CurContribute);
				m_LabelName.text = m_GuildMgr.GuildSys.IGuild.Name;
				m_LabelCount.gameObject.SetActive(true);
				StringTable stable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
				GuildLevelConfig config = m_GuildMgr.GuildTable.GetGuildLevelConfig(m_GuildMgr.GuildSys.IGuild.Level);
				int currentCount = m_GuildMgr.GuildSys.IGuild.MemberList.Count;
				string content = stable.GetString("GUILD_MEMBER_COUNT_CONTENT");
				// Shows the localized prefix followed by current/max; 12 members at a level whose
				// config allows 30 gives the prefix then 12/30.
				m_LabelCount.text = content +string.Format("{0}/{1}",currentCount,config.MemberCount);
			}
			else
			{
				m_LabelTreasure.text = "0";
				m_LabelContribute.text = "0";
				m_LabelName.text = m_strGuild;
				m_LabelCount.gameObject.SetActive(false);
			}
			RefreshNotice();
		}

		public void OpenOtherGuildList()
		{
			ChangePage(BangPaiPages.LieBiao);
			RefreshPageBtn();
			RefreshNotice();
		}

		public void RefreshApplyList()
		{
			if (ShenQingGuanLi.IsShow())
			{
				ShenQingGuanLi.Refresh();
			}
		}

		/// <summary>
		/// Precondition: m_CurPage must name a page, because the last step indexes the list with it
		/// and Max falls past the list's end.
		/// </summary>
		public void RefreshPageBtn()
		{
			//刷新toggle，clear之后还原
			for (int i = 0; i < (int)BangPaiPages.Max; i++)
			{
				// Clearing with the group set to 0 lets every toggle be unchecked without the
				// group logic stepping in; the group is set to 20 afterwards.
				m_TabPageMap[i].TabBtn.GetComponent<UIToggle>().group = 0;
				m_TabPageMap[i].TabBtn.GetComponent<UIToggle>().value = false;
				m_TabPageMap[i].TabBtn.GetComponent<UIToggle>().group = 20;
			}
			
			// Without a guild only tab 2 shows, along with the LieBiao panel's extra object. With
			// a guild, XinXi and LieBiao show, tab 3 needs guild level 2 or more, and tab 1 needs
			// the level config's MGOpened.
			if (m_GuildMgr.GuildSys.IGuild == null)
			{
				m_TabPageMap[0].TabBtn.SetActive(false);
				m_TabPageMap[1].TabBtn.SetActive(false);
				m_TabPageMap[3].TabBtn.SetActive(false);
				m_TabPageMap[2].TabBtn.SetActive(true);
				m_Panel_Root.FindChild("Panel_Content/Panel_LieBiao/GameObject").gameObject.SetActive(true);
			}
			else
			{
				m_TabPageMap[(int)BangPaiPages.XinXi].TabBtn.SetActive(true);
				m_TabPageMap[(int)BangPaiPages.LieBiao].TabBtn.SetActive(true);
				m_Panel_Root.FindChild("Panel_Content/Panel_LieBiao/GameObject").gameObject.SetActive(false);
				m_TabPageMap[3].TabBtn.SetActive(m_GuildMgr.GuildSys.IGuild.Level >= 2);
				GuildLevelConfig config = m_GuildMgr.GuildTable.GetGuildLevelConfig(m_GuildMgr.GuildSys.IGuild.Level);
				m_TabPageMap[1].TabBtn.SetActive(config.MGOpened());
			}
			// Packs visible tabs in index order: if tabs 0, 2 and 3 are visible they take slots 0,
			// 1 and 2, leaving no gap for hidden tab 1.
			int num = 0;
			for (int i = 0; i < 4; i++)
			{
				if (m_TabPageMap[i].TabBtn.activeSelf)
				{
					m_TabPageMap[i].TabBtn.transform.localPosition = m_TogglePos[num++];

				}
			}

			//刷新toggle按钮
			m_TabPageMap[(int)m_CurPage].TabBtn.GetComponent<UIToggle>().value = true;

		}

		public void SwitchToPage(BangPaiPages page)
		{
			ChangePage(page);
		}

		/// <summary>
		/// Hides the tracked page, shows the target, records it, then updates the info page's
		/// buttons; values outside 0 to Max return with no change.
		/// </summary>
		public void ChangePage(BangPaiPages curPage)
		{
			if (curPage < 0 || curPage > BangPaiPages.Max)
			{
				return;
			}

			OnChangePageBefore();
			// With no tracked page, any page that happens to be visible is hidden so that only the
			// target ends up shown.
			if (m_CurPage == BangPaiPages.Max)
			{
				for (int i = 0; i < m_TabPageMap.Count; ++i)
				{
					if (m_TabPageMap[i].IndexPage.IsShow())
					{
						m_TabPageMap[i].IndexPage.Hide();
					}
				}
			}

			if (m_CurPage >= 0 && m_CurPage < BangPaiPages.Max)
			{
				m_TabPageMap[(int)m_CurPage].IndexPage.Hide();
			}

			m_TabPageMap[(int)curPage].IndexPage.Show();
			m_CurPage = curPage;
			OnChangePageAfter();
		}

		private void OnChangePageBefore()
		{
		}

		/// <summary>
		/// Sets the info page's panels by the player's post. The effect, member list and buttons
		/// show only while XinXi is current; dissolve needs Leader, apply and upgrade need Leader
		/// or AssistantLeader, and a Leader never sees Leave. Without a guild the whole info panel
		/// is hidden.
		/// </summary>
		private void OnChangePageAfter()
		{
			RefreshNotice();
			Transform info = m_TabPageMap[(int)BangPaiPages.XinXi].IndexPage.CurPanel.transform;
			if (m_GuildMgr.GuildSys.IGuild != null)
			{
				// Leaves the effect panel alone while the guild manager's level-up effect flag is
				// set.
				if (!GameClient.Instance.SelfPlayer.IGuildMgr.m_bIsUpLevelEffect)
				{
					info.FindChild("Panel_Effect").gameObject.SetActive(m_CurPage == BangPaiPages.XinXi);
				}

				info.FindChild("Panel_MemberList").gameObject.SetActive(m_CurPage == BangPaiPages.XinXi);
				GuildPost post = m_GuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
				info.FindChild("Panel_QiFu/DissolveBtn").gameObject.SetActive((int)m_CurPage == (int)BangPaiPages.XinXi && post == GuildPost.Leader);
				if (post == GuildPost.Leader || post == GuildPost.AssistantLeader)
				{
					info.FindChild("Panel_QiFu/ApplyMgrBtn").gameObject.SetActive(m_CurPage == BangPaiPages.XinXi);
					info.FindChild("Panel_QiFu/UpgradeBtn").gameObject.SetActive(m_CurPage == BangPaiPages.XinXi);
				}
				else
				{
					info.FindChild("Panel_QiFu/ApplyMgrBtn").gameObject.SetActive(false);
					info.FindChild("Panel_QiFu/UpgradeBtn").gameObject.SetActive(false);
				}

				if (post == GuildPost.Leader)
				{
					info.FindChild("Panel_QiFu/LeaveBtn").gameObject.SetActive(false);
				}
				else
				{
					info.FindChild("Panel_QiFu/LeaveBtn").gameObject.SetActive(true);
				}
				info.gameObject.SetActive(true);
			}
			else
			{
				info.gameObject.SetActive(false);
			}
		}

		private void OnCloseBtnClicked(GameObject btn)
		{
			// Closing goes through the guild manager rather than hiding this object directly.
			m_GuildMgr.CloseWindow();
		}

		private void OnEditGuildNotice(GameObject btn)
		{
			GuildPost post = IGuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
			// Ordinary members cannot open the notice editor.
			if (post == GuildPost.Normal)
			{
				return;
			}
			m_GuildGongGao.Show();
		}

		private void OnClickPages(GameObject btn)
		{
			// Tab names carry a 1-based index after the underscore, so Toggle_3 opens page 2. A
			// name without a numeric second token throws.
			string[] tokens = btn.name.Split(new char[] { '_' });
			ChangePage((BangPaiPages)(int.Parse(tokens[1]) - 1));
		}


		public void OnSelected()
		{
			m_InputGuildNotice.onDeselected = OnDeselect;
		}

		public void OnDeselect()
		{
			// Sends the input's text to the guild manager, then unhooks so that the next selection
			// re-arms the handler.
			m_GuildMgr.ChangeGuildNotice( m_InputGuildNotice.GetComponent<UIInput>().value);
			m_InputGuildNotice.onDeselected = null;
		}

		public string GetProtraitNameByOccupation(int nOccupation)
		{
			// Any occupation other than the three listed gives an empty name.
			switch ((PlayerType)nOccupation)
			{
				case PlayerType.ALCHEMIST:
					return IconName.ALCHEMIST_ICO;
				case PlayerType.ASSASSIN:
					return IconName.ASSASSIN_ICO;
				case PlayerType.FENCER:
					return IconName.FENCER_ICO;
				default:
					break;
			}
			return string.Empty;
		}

		public void PlayEffect(int effectType)
		{//0:神树升级 1:魔云格子升级 2:魔云技能升级 3:祈福成功
			// Only code 0 plays a visual effect, on the info page, plus a sound; codes 1 and 2
			// play sounds only; code 3 plays the prayer effect only while the info page shows;
			// other codes do nothing.
			if (effectType == 0)
			{
				GuildXinXi.PlayUpgradeEffect();
				SoundManager.instance.PlaySoundEffect("GuildLevelUpSound");
			}
			else if (effectType == 1)
			{
				SoundManager.instance.PlaySoundEffect("GuildMGLevelUpSound");
			}
			else if (effectType == 2)
			{
				SoundManager.instance.PlaySoundEffect("GuildMGSkillLevelUpSound");
			}
			else if (effectType == 3)
			{
				if (GuildXinXi.IsShow())
				{
					GuildXinXi.PlayPrayEffect();
				}
			}

		}

		#region Notify
		private void ShowCreateGuildWindow()
		{
			CreateGuild.Show();
		}

		private void RefreshApplyedFlag()
		{
			GuildList.RefreshApplyedFlag();
		}

		private void AddGuildListData(object guildList)
		{
			// The argument must be a List<Guild>; any other type throws an invalid cast.
			List<Guild> guildList1 = (List<Guild>)guildList;
			GuildList.AddGuildListData(guildList1);
		}

		private void UpdateApplyNotice()
		{
			GuildXinXi.UpdateApplyNotice();
		}

		private void ClearGuildListData()
		{
			GuildList.Clear();
		}
		#endregion

		#region 详细信息面板

		/// <summary>
		/// Expects friendinfo[1] to be a FriendDetailInfo and friendinfo[2] a boxed ulong id; each
		/// stat is floored to a whole number before display.
		/// </summary>
		private void ShowDetailInfo(object[] friendinfo)
		{
			Transform mytransform = m_ShuXingPanel.FindChild("GameObject");
			UILabel m_RayOfLaserLvLabel = mytransform.FindChild("Label_7").GetComponent<UILabel>();
			UILabel m_ShieldLvLabel = mytransform.FindChild("Label_9").GetComponent<UILabel>();
			UILabel m_MagicDefenceLvLabel = mytransform.FindChild("Label_6").GetComponent<UILabel>();
			UILabel m_MagicAttackLvLabel = mytransform.FindChild("Label_5").GetComponent<UILabel>();
			UILabel m_PerillessDefenceLvLabel = mytransform.FindChild("Label_14").GetComponent<UILabel>();
			UILabel m_PerillessAttackLvLabel = mytransform.FindChild("Label_13").GetComponent<UILabel>();

			UILabel m_LabelLv = mytransform.FindChild("Label_1").GetComponent<UILabel>();

			UILabel m_HitLvLabel = mytransform.FindChild("Label_12").GetComponent<UILabel>();
			UILabel m_PenetrationLvLabel = mytransform.FindChild("Label_10").GetComponent<UILabel>();
			UILabel m_TenacityLvLabel = mytransform.FindChild("Label_8").GetComponent<UILabel>();
			UILabel m_JoukLvLabel = mytransform.FindChild("Label_11").GetComponent<UILabel>();
			UILabel m_PhysicalDefenceLvLabel = mytransform.FindChild("Label_4").GetComponent<UILabel>();
			UILabel m_PhysicalAttackLvLabel = mytransform.FindChild("Label_3").GetComponent<UILabel>();
			UILabel m_LabelJob = mytransform.FindChild("Label_2").GetComponent<UILabel>();

			vallerel.FriendDetailInfo friendsInfo = friendinfo[1] as vallerel.FriendDetailInfo;
			m_RayOfLaserLvLabel.text = Math.Floor(friendsInfo.erupt).ToString();
			m_ShieldLvLabel.text = Math.Floor(friendsInfo.shield).ToString();
			m_MagicDefenceLvLabel.text = Math.Floor(friendsInfo.magic_defend).ToString();
			m_MagicAttackLvLabel.text = Math.Floor(friendsInfo.magic_attack).ToString();
			m_PerillessDefenceLvLabel.text = Math.Floor(friendsInfo.peerless_defend).ToString();
			m_PerillessAttackLvLabel.text = Math.Floor(friendsInfo.peerless_attack).ToString();
			m_HitLvLabel.text = Math.Floor(friendsInfo.hit).ToString();

			m_PenetrationLvLabel.text = Math.Floor(friendsInfo.penetration).ToString();
			m_TenacityLvLabel.text = Math.Floor(friendsInfo.tenacity).ToString();
			m_JoukLvLabel.text = Math.Floor(friendsInfo.jouk).ToString();
			m_PhysicalDefenceLvLabel.text = Math.Floor(friendsInfo.physical_defend).ToString();
			m_PhysicalAttackLvLabel.text = Math.Floor(friendsInfo.physical_attack).ToString();

			// The unboxing cast needs exactly a ulong; any other boxed numeric type throws.
			ulong id = (ulong)friendinfo[2];
			// Occupation defaults to FENCER. The level comes from the guild member, or else from a
			// matching nearby player, where a later match overwrites an earlier one; with neither,
			// the level label keeps its old text. IGuild must be non-null here.
			PlayerType occupation = PlayerType.FENCER;
			GuildMember member = m_GuildMgr.GuildSys.IGuild.GetMember(id);
			if (member != null)
			{
				occupation = (PlayerType)member.Occupation;
				m_LabelLv.text = member.Level.ToString();
			}
			else
			{
				List<vallerel.NearPlayer> nearInfoList = GameClient.Instance.SelfPlayer.PlayerFriendMgr.NearPlayerInfoList;
				foreach (vallerel.NearPlayer nearPlayerInfo in nearInfoList)
				{
					if (nearPlayerInfo.guid == id)
					{
						occupation = (PlayerType)nearPlayerInfo.schooltype;
						m_LabelLv.text = nearPlayerInfo.level.ToString();
					}
				}
			}
			switch (occupation)
			{
				case PlayerType.ALCHEMIST:
					m_LabelJob.text = StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);
					break;
				case PlayerType.ASSASSIN:
					m_LabelJob.text = StringTable.instance.GetString(LocalStringIndex.ASSASSIN);
					break;
				case PlayerType.FENCER:
					m_LabelJob.text = StringTable.instance.GetString(LocalStringIndex.FENCER);
					break;
				default:
					break;
			}
			m_ShuXingPanel.gameObject.SetActive(true);
		}

		private void CloseDetailPanel(GameObject btn)
		{
			m_ShuXingPanel.gameObject.SetActive(false);
		}

		#endregion

		public void LoadEffect(string sEffectPath, GameObject kNode, System.Action<GameObject> OnLoadEffectFinished)
		{
			// Forwards to the base loader unchanged through a public method.
			base.LoadEffect (sEffectPath, kNode, OnLoadEffectFinished);
		}

	}
}
