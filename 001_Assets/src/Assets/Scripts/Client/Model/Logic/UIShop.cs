/*
 * Runs the in-game shop window. Awake caches the panel hierarchy, the data tables, five top tabs
 * and a fixed grid of 100 item cells, and Start fills the grid for the current tab. Tabs 1 to 3
 * list shop items filtered by the player's level, school type and VIP level. Tabs 4 and 5 list
 * exchange targets that cost bag materials. Clicking a filled cell opens a buy or an exchange tip
 * panel whose buttons send requests through the player's managers. Navigation depends on object
 * names: page groups are GameObject_N, filled cells carry their item ID as their name, and bottom
 * page toggles are cloned as cloneK. Page groups that are not used are moved out of the scroll
 * content, and ResertSetPanelParent must move them back before a tab is reloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIShop : UILogicBase
	{
		private const string WUPIN_KUANG = "ZW_SC_wupinbeijing";			//物品框
		/// <summary>
		/// Equals ITEM_YEQIAN_COUNT pages times YEQIAN_CHILD_COUNT cells per page. ShowItems and
		/// ShowDuiHuanItem stop filling once this many cells are used.
		/// </summary>
		private const int MAX_ITEM_COUNT = 100;
		/// <summary>
		/// Number of page groups under the grid, named GameObject_1 to GameObject_10.
		/// SetPanelParent and ResertSetPanelParent also loop over exactly 10.
		/// </summary>
		private const int ITEM_YEQIAN_COUNT = 10;
        /// <summary>
        /// Cells per page, so a page count is the filled cell count divided by 10 and rounded up.
        /// </summary>
        private const int YEQIAN_CHILD_COUNT = 10;

        public static string assetUrl = "UI/UIShop.zwres";

		private UnityEngine.Transform m_mainPanel;

		private UnityEngine.Transform m_GeZiPanel;				// 格子图
		private UnityEngine.Transform m_GouMaiTipsPanel;		// 购买信息提示框
        private UnityEngine.Transform m_DuiHuanTipsPanel;		// 兑换信息提示框
		private UnityEngine.Transform m_YeQianPanel;			// 页签图
        private UnityEngine.Transform m_DiBanPanel;             // 货币显示的面板

		/// <summary>
		/// Update turns this object on only while a SpringPanel on the grid is enabled.
		/// </summary>
		private UnityEngine.Transform m_BoxCollider;

		private UIScrollView m_GeZiPanelView;					// 格子图滚动视图
        private UICenterOnChild m_GeZiPanelCenterView;			// 格子图UICenterOnChild
		private UIToggle[] m_YeQianTop;							// 顶部页签列表 索引最大为 5
        private GameObject m_YeQianBottomTemplate;				// 底部页签列表 索引最大为行数的最大值

        /// <summary>
        /// Top tab number from 1 to 5. OnItemCellClick, RemoveItem and UpdataItem treat values up
        /// to 3 as purchase tabs and values above 3 as exchange tabs.
        /// </summary>
        private uint m_NowTopToggleNum = 1;			// 当前顶部页签索引,默认为1
        /// <summary>
        /// Purchase quantity. It is reset to 1 on each cell click and kept between 1 and 99 by
        /// OnChangeBuyCountClick.
        /// </summary>
        private uint m_BuyCount = 1;
		/// <summary>
		/// Flattened as page * 10 + slot. For example, page 3 slot 5 (i = 2, j = 4) is index 24,
		/// which is the 25th item placed by ShowItems.
		/// </summary>
		private UIToggle[] m_ItemCell;					// 物品单元格列表 索引最大为 100

		private UnityEngine.Transform m_BuyButton;		// 购买按钮
		private UnityEngine.Transform m_CancelButton;	// 取消按钮

		private UIAtlas m_BeforeAtlas;						// 物品单元格初始的背景图集
		/// <summary>
		/// Stays 0 until a filled cell is clicked. OnExchangeButtonClick sends nothing while it is
		/// 0.
		/// </summary>
		private uint m_SelectItemID;						// 标记当前选中的物品ID(null)

        /// <summary>
        /// Written by ShowItems and ShowDuiHuanItem, then read by SetPanelParent and
        /// OnChangPanelClick to get the page count.
        /// </summary>
        private uint m_EachItemCellNum;					// 记录每页单元格放置的个数
        private StringTable m_StrTable;
		private ShopItemsTable m_ItemTable;
        private NPCStoreTable m_StoreTable;

        /// <summary>
        /// StartWindow writes only the first two entries, the visible item counts for tabs 1 and 2.
        /// </summary>
        private uint[] m_ToggleNum;						// 记录每个子项下单元格的个数

		private uint m_MaxToggleNum;					// 记录每个子项下单元格的最大个数

        private bool m_flag = true;						// 记录是否可据点

        private uint m_VIPLvl;							// VIP礼包的等级
        private float m_VIPDisCount = 1f;				//设置每一页的 vip折扣
        /// <summary>
        /// CloseAllTips switches this cell's toggle off when the tips close.
        /// </summary>
        private GameObject m_NowClickGo;				// 当前所点击的按钮

        /// <summary>
        /// Maps a top tab object to the system ID that is recorded when the tab's red point is
        /// cleared.
        /// </summary>
        private Dictionary<GameObject, uint> m_ButtonOpenInfoDic = new Dictionary<GameObject, uint>();

        /// <summary>
        /// Page count set by SetPanelParent. OnDragPanelFineshed uses it to sync the page toggles
        /// and the arrows.
        /// </summary>
        private uint m_PanelCount;

        /// <summary>
        /// Set in Start. Until then StartWindow only stores the requested tab.
        /// </summary>
        bool IsStart = false;

		private void Awake()
		{
			// All further lookups go through this anchor, so renaming it in the prefab breaks
			// every FindChild below.
			m_mainPanel = transform.FindChild("Camera/Anchor");

			ChangeUi(typeof(UIShop));

			m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			m_ItemTable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);
			m_StoreTable = Singleton<DataTableMgr>.Instance.GetDataTable<NPCStoreTable>(DataTableName.NPC_STORE_TABLE);

			m_GeZiPanel = m_mainPanel.FindChild("Panel_Rexiao");
			m_GouMaiTipsPanel = m_mainPanel.FindChild("Panel_Tishi");
            m_DuiHuanTipsPanel = m_mainPanel.FindChild("Panel_Duihuanerji");
			m_YeQianPanel = m_mainPanel.FindChild("Panel_Yeqian");
            m_DiBanPanel = m_mainPanel.FindChild("Panel_Di");

			m_BoxCollider = m_mainPanel.FindChild("Panel_Zhedang");
            // The VIP level is read once here, and the discount below is looked up from VipTable
            // for that level.
            m_VIPLvl = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();

            VipTable vip = Singleton<DataTableMgr>.Instance.GetDataTable<VipTable>(DataTableName.VIP_TABLE);
            m_VIPDisCount = vip.GetDiscount(m_VIPLvl);
			m_GeZiPanelView = m_GeZiPanel.GetComponent<UIScrollView>();
			m_GeZiPanelCenterView = m_GeZiPanel.FindChild("GameObject").GetComponent<UICenterOnChild>();
            // After each page centering finishes, the bottom toggles and arrows are resynced.
            m_GeZiPanelCenterView.onFinished = OnDragPanelFineshed;

			m_YeQianTop = new UIToggle[5];
            m_YeQianBottomTemplate = m_mainPanel.FindChild("Panel_Dou/Toggle_1").gameObject;
            // The template stays hidden. SetPanelParent shows clones of it, one per page, only
            // when there are two or more pages.
            m_YeQianBottomTemplate.SetActive(false);

            for (int i = 0; i < 5; i++)
            {
                // Each toggle is named ToggleN, and OnTopYeQianClicked parses N back out of that
                // name.
                m_YeQianTop[i] = m_YeQianPanel.FindChild(string.Format("GameObject_Yeqian/Toggle{0}", i + 1)).GetComponent<UIToggle>();
                UIEventListener.Get(m_YeQianTop[i].gameObject).onClick += OnTopYeQianClicked;
            }
            // yuanling is open
            m_ButtonOpenInfoDic.Add(m_YeQianTop[1].gameObject, SystemOpenLevelTable.instance.Shop_YuanLingOpenInfo.SystemID);
            // baoshi is open
            m_ButtonOpenInfoDic.Add(m_YeQianTop[2].gameObject, SystemOpenLevelTable.instance.Shop_BaoShiOpenInfo.SystemID);

            uint prolv = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            // Below the open level the tab is hidden. Otherwise its red point Sprite is shown if
            // the system ID has not been recorded yet.
            if (prolv < SystemOpenLevelTable.instance.YuanLingOpenInfo.SystemOpenLvl)
            {
                m_YeQianTop[1].gameObject.SetActive(false);
            }
            else
            {
                //yuanling
                List<UInt32> listyuanlingrecord = RecordDungeonInfo.instance.GetSysOpenInfo();
                UInt32 yuanlingsysid = SystemOpenLevelTable.instance.Shop_YuanLingOpenInfo.SystemID;
                if (!listyuanlingrecord.Contains(yuanlingsysid))
                {
                    m_YeQianTop[1].transform.FindChild("Sprite").gameObject.SetActive(true);
                }
            }

            // Same rule for tab 3, using the BaoShi open level and system ID.
            if (prolv < SystemOpenLevelTable.instance.BaoShiOpenInfo.SystemOpenLvl)
            {
                m_YeQianTop[2].gameObject.SetActive(false);
            }
            else
            {
                List<UInt32> listbaoshirecord = RecordDungeonInfo.instance.GetSysOpenInfo();
                UInt32 baoshisysid = SystemOpenLevelTable.instance.Shop_BaoShiOpenInfo.SystemID;
                if (!listbaoshirecord.Contains(baoshisysid))
                {
                    m_YeQianTop[2].transform.FindChild("Sprite").gameObject.SetActive(true);
                }
            }

            m_ItemCell = new UIToggle[MAX_ITEM_COUNT];
			// Finds the cell toggle for every page and slot in the prefab layout.
			for (int i = 0; i < ITEM_YEQIAN_COUNT; i++)
			{
				for (int j = 0; j < YEQIAN_CHILD_COUNT; j++)
				{
					m_ItemCell[j + i * YEQIAN_CHILD_COUNT] = m_GeZiPanel.FindChild(string.Format("GameObject/GameObject_{0}/GameObject_{1}/Toggle_1", i + 1, j + 1)).GetComponent<UIToggle>();
					// A shared nonzero group makes the 100 cells behave as one radio group, so
					// only one cell stays selected.
					m_ItemCell[j + i * YEQIAN_CHILD_COUNT].group = 5;
					// A cell named "empty" is ignored by OnItemCellClick except to close the tips.
					// AddItemToCell later renames it to an item ID.
					m_ItemCell[j + i * YEQIAN_CHILD_COUNT].name = "empty";
					UIEventListener.Get(m_ItemCell[j + i * YEQIAN_CHILD_COUNT].gameObject).onClick += OnItemCellClick;
					m_ItemCell[j + i * YEQIAN_CHILD_COUNT].gameObject.AddComponent<PlaySoundEffect>();
				}
			}

			// Records the atlas the cell icon starts with.
			m_BeforeAtlas = m_ItemCell[0].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>().atlas;

			m_BuyButton = m_GouMaiTipsPanel.FindChild("Button_GouMai");
			m_CancelButton = m_GouMaiTipsPanel.FindChild("Button_QuXiao");

            InitClickEvent();

            // The close button and the left and right arrows all use shared handlers that tell
            // buttons apart by name.
            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button").gameObject).onClick += ShopClose;
			UIEventListener.Get(m_YeQianPanel.FindChild("Image Button_You").gameObject).onClick += OnChangPanelClick;
			UIEventListener.Get(m_YeQianPanel.FindChild("Image Button_Zuo").gameObject).onClick += OnChangPanelClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnJinYuanBaoClick;

            #region 玩家背包和货币信息更新
            //玩家属性信息更改
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            //玩家背包置空
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += RemoveItem;
            //玩家背包信息改变
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdataItem;

            #endregion

            // Sized for all five tabs, though StartWindow fills only indexes 0 and 1.
            m_ToggleNum = new uint[5];
        }

        /// <summary>
        /// Both tip panels share OnCancelButtonClick. The plus and minus buttons share one callback
        /// that branches on the button name.
        /// </summary>
        private void InitClickEvent()
        {
            UIEventListener.Get(m_BuyButton.gameObject).onClick += OnBuyButtonClick;
            UIEventListener.Get(m_CancelButton.gameObject).onClick += OnCancelButtonClick;
            UIEventListener.Get(m_DuiHuanTipsPanel.FindChild("Button_GouMai").gameObject).onClick += OnExchangeButtonClick;
            UIEventListener.Get(m_DuiHuanTipsPanel.FindChild("Button_QuXiao").gameObject).onClick += OnCancelButtonClick;


            //购买 增减数量按钮
            GameObject gobj = m_GouMaiTipsPanel.FindChild("Sprite_Di/Button_Jia").gameObject;
            // The quantity buttons use UIContinuousButton with m_EventOnClicked instead of a
            // UIEventListener click.
            UIContinuousButton con = gobj.AddComponent<UIContinuousButton>();
            con.m_EventOnClicked = OnChangeBuyCountClick;

            GameObject gobj2 = m_GouMaiTipsPanel.FindChild("Sprite_Di/Button_Jian").gameObject;
            UIContinuousButton con2 = gobj2.AddComponent<UIContinuousButton>();
            con2.m_EventOnClicked = OnChangeBuyCountClick;

        }

		private void Start()
		{
			// Must be set before StartWindow, or StartWindow would only store the tab and load
			// nothing.
			IsStart = true;
			// Hides all 100 cells first, so only the cells filled by LoadItem become visible.
			ClearItem();
			StartWindow(m_NowTopToggleNum);
			SetResCountPanel();
			StartCoroutine(SpringPanels());
			BeginUi(gameObject);
		}

		/// <summary>
		/// Waits one frame, then springs the grid 0.1 units to the right with strength 8. While
		/// that spring runs, Update keeps the blocker object active.
		/// </summary>
		private IEnumerator SpringPanels()
		{
			yield return null;

			UnityEngine.Vector3 pos = m_GeZiPanel.localPosition;

			SpringPanel.Begin(m_GeZiPanel.gameObject, new UnityEngine.Vector3(pos.x + 0.1f, pos.y, pos.z), 8.0f);
		}

		private void Update()
		{
			// The blocker is visible only while a SpringPanel exists on the grid and is enabled,
			// and it is hidden otherwise.
			if (m_GeZiPanel.GetComponent<SpringPanel>() != null && m_GeZiPanel.GetComponent<SpringPanel>().enabled == true)
			{
				m_BoxCollider.gameObject.SetActive(true);
			}
			else
			{
				m_BoxCollider.gameObject.SetActive(false);
			}
		}
        #region 点击货币事件

        private void OnJinYuanBaoClick(GameObject btn)
        {
            // Prevents a second recharge window from opening when one is already open.
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }


        #endregion
		//商城关闭
		private void ShopClose(GameObject btn)
		{
			UIMgr.instance.CloseUi<UIShop>();
		}

        #region 左右或点击页签的活动
		//左右按钮点击
		private void OnChangPanelClick(GameObject btn)
		{
			// The right arrow moves to the next page, but not past the last filled page.
			if (btn.name == "Image Button_You")
			{
				uint pagenum = 0;

				// "GameObject_" is 11 characters long, so Substring(11) leaves the page number.
				// For example, GameObject_2 gives 2.
				Int32 nextPanelNum = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));

				// Rounds up. With 23 filled cells, pagenum is 3, and pressing right on page 3
				// returns without moving.
				if (m_EachItemCellNum % 10 == 0)
				{
					pagenum = m_EachItemCellNum / 10;
				}
				else
				{
					pagenum = m_EachItemCellNum / 10 + 1;
				}

				if (nextPanelNum < pagenum)
				{
					nextPanelNum++;
				}
				else
				{
					return;
				}

				Transform nextTrans = m_GeZiPanel.FindChild("GameObject/GameObject_" + nextPanelNum);

				m_GeZiPanelCenterView.CenterOn(nextTrans);
			}
			// The left arrow moves to the previous page and stops at page 1.
			if (btn.name == "Image Button_Zuo")
			{
				Int32 nextPanelNum = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));

				if (nextPanelNum != 1)
				{
					nextPanelNum--;
				}
				else
				{
					return;
				}

				Transform nextTrans = m_GeZiPanel.FindChild("GameObject/GameObject_" + nextPanelNum);

				m_GeZiPanelCenterView.CenterOn(nextTrans);
			}
		}

        /// <summary>
        /// 当滑动到下一页结束后调用
        /// </summary>
        public void OnDragPanelFineshed()
        {
            // Zero-based page index. For example, GameObject_3 gives 2, which matches the toggle
            // clone2.
            uint tPagtNum = Convert.ToUInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11)) - 1;
            for (long i = 0; i < m_PanelCount; i++)
            {
                // Clones exist only when SetPanelParent found two or more pages, so the null check
                // skips the single-page case.
                if (m_mainPanel.FindChild("Panel_Dou/clone" + i) != null)
                {
                    // Selects only the toggle of the page now centered.
                    m_mainPanel.FindChild("Panel_Dou/clone" + i).gameObject.GetComponent<UIToggle>().value = i == tPagtNum ? true : false;
                }
            }

            // First page hides left and shows right, and last page does the reverse. Middle pages
            // show both. With one page or none the arrows are left as SetPanelParent set them.
            if (tPagtNum == 0 && m_PanelCount > 1)
            {

                m_YeQianPanel.FindChild("Image Button_Zuo").gameObject.SetActive(false);
                m_YeQianPanel.FindChild("Image Button_You").gameObject.SetActive(true);
            }
            else if (tPagtNum == m_PanelCount - 1 && m_PanelCount > 1)
            {
                m_YeQianPanel.FindChild("Image Button_Zuo").gameObject.SetActive(true);
                m_YeQianPanel.FindChild("Image Button_You").gameObject.SetActive(false);
            }
            else if (m_PanelCount > 1)
            {
                m_YeQianPanel.FindChild("Image Button_Zuo").gameObject.SetActive(true);
                m_YeQianPanel.FindChild("Image Button_You").gameObject.SetActive(true);
            }
        }

		// 顶部页签点击
		private void OnTopYeQianClicked(GameObject tog)
		{
			// "Toggle" is 6 characters long, so Toggle3 gives 3.
			uint yeqiannum = Convert.ToUInt32(tog.name.Substring(6));

            //row of leftbutton red icon
            if (m_ButtonOpenInfoDic.ContainsKey(tog))
            {
                GameObject goSp = tog.transform.FindChild("Sprite").gameObject;
                if (goSp.activeInHierarchy)
                {
                    goSp.SetActive(false);

                    // minus red point
                    RecordDungeonInfo.instance.SendRecordSysInfoRequest(m_ButtonOpenInfoDic[tog]);
                }
            }


            // Tab 2 refuses to open below its open level and shows a toast instead.
            if (yeqiannum == 2)
            {
                uint prolv = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
                if (prolv < SystemOpenLevelTable.instance.YuanLingOpenInfo.SystemOpenLvl)
                {
                    UIMgr.instance.ShowToast("元灵系统未开放");
                    return;
                }
            }
			// 重置panel的子物体的父物体
			if (yeqiannum != m_NowTopToggleNum)
			{
				ResertSetPanelParent();
			}

			// The grid scrolls back to page 1 even when the same tab is clicked again.
			GotoYeQianFirst();

			// Clicking the current tab does not rebuild the cells.
			if (yeqiannum != m_NowTopToggleNum)
			{
				// 清除物品
				ClearItem();
				// 重新加载物品
				LoadItem(yeqiannum);
			}

			// Updated after LoadItem, so the tab comparisons above used the previous tab.
			m_NowTopToggleNum = yeqiannum;
		}

		// 格子图底部页签点击
		private void OnMiddleYeQianClicked(GameObject tog)
		{
			// Clone names are zero-based, while page groups start at 1. For example, clone0
			// centers on GameObject_1.
			Int32 yeqiannum = Convert.ToInt32(tog.name.Substring(5)) + 1;// 底部页签从0开始
			Transform trs = m_GeZiPanel.FindChild("GameObject/GameObject_" + yeqiannum);

			m_GeZiPanelCenterView.CenterOn(trs);
		}

		/// <summary>
		/// 每次换页时滚动视图回到第一个格子图位置
		/// </summary>
		private void GotoYeQianFirst()
		{
			// Same name parsing as OnChangPanelClick: the number of the page currently centered.
			uint dqangedqian = Convert.ToUInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
			if (dqangedqian != 1)
			{
				// A strength of uint.MaxValue makes the spring settle almost at once. Recenter
				// then snaps the center-on-child to page 1.
				SpringPanel.Begin(m_GeZiPanel.gameObject, new UnityEngine.Vector3(0, -57.2f, 0), uint.MaxValue).onFinished = m_GeZiPanelCenterView.Recenter;
			}
		}

		/// <summary>
		/// 创建mainpanel上的子物体的时候设置其父物体
		/// </summary>
		private void SetPanelParent()
		{
			//销毁上次创建的子物体
			DestroyNewObj();

			// 设置数量
			uint paginum = 0;

			// Rounds up to whole pages: 23 cells give 3, 30 give 3, and 0 give 0.
			if (m_EachItemCellNum % 10 == 0)
			{
				paginum = m_EachItemCellNum / 10;
			}
			else
			{
				paginum = m_EachItemCellNum / 10 + 1;
			}

            m_PanelCount = paginum;

			GameObject[] panelgo = new GameObject[paginum];

			// 先创建出需要的Toggle
			if (paginum != 1 && paginum != 0)
			{
				for (int i = 0; i < paginum; i++)
				{
					panelgo[i] = Instantiate(m_YeQianBottomTemplate) as GameObject;

					panelgo[i].transform.parent = m_YeQianBottomTemplate.transform.parent;
					panelgo[i].transform.localScale = new UnityEngine.Vector3(1, 1, 1);
					panelgo[i].transform.name = "clone" + i.ToString();
				}
			}

            UnityEngine.Vector3 templatepos = m_YeQianBottomTemplate.transform.localPosition;
			// Adding 15 for an even count centers the row. For 4 pages the offsets are -60, -30, 0
			// and 30, which become -45, -15, 15 and 45. For 3 pages they are -30, 0 and 30.
			if (paginum % 2 == 0)
			{
				templatepos = new UnityEngine.Vector3(templatepos.x + 15, templatepos.y, templatepos.z);
			}
			else
			{
				 templatepos = m_YeQianBottomTemplate.transform.localPosition;
			}

			if (paginum != 1 && paginum != 0)
			{
				// A fresh load always starts on page 1, so only the right arrow is shown.
				m_YeQianPanel.FindChild("Image Button_You").gameObject.SetActive(true);
				m_YeQianPanel.FindChild("Image Button_Zuo").gameObject.SetActive(false);

				for (int i = 0; i < paginum; i++)
				{
					panelgo[i].transform.localPosition = new UnityEngine.Vector3(templatepos.x + ((int)i - (int)paginum / 2) * 30, templatepos.y, templatepos.z);
					panelgo[i].SetActive(true);
					UIEventListener.Get(panelgo[i].gameObject).onClick += OnMiddleYeQianClicked;
				}

				// Marks page 1 as selected, matching GotoYeQianFirst.
				panelgo[0].transform.GetComponent<UIToggle>().value = true;

				m_GeZiPanelView.enabled = true;
			}

			if (paginum == 1)
			{
				m_YeQianPanel.FindChild("Image Button_You").gameObject.SetActive(false);
				m_YeQianPanel.FindChild("Image Button_Zuo").gameObject.SetActive(false);

				// With a single page, drag scrolling is turned off and both arrows are hidden.
				m_GeZiPanelView.enabled = false;
			}

			// Pages beyond the count are hidden and moved under m_mainPanel, so the scroll view
			// and the center-on-child see only pages that hold items. With 0 pages, all 10 groups
			// are moved, and the arrows keep whatever state they had before.
			for (int i = 1; i <= 10; i++)
			{
				if (i > paginum)
				{
					m_GeZiPanel.FindChild("GameObject/GameObject_" + i).gameObject.SetActive(false);
					m_GeZiPanel.FindChild("GameObject/GameObject_" + i).parent = m_mainPanel;
				}
			}
		}

		/// <summary>
		/// 销毁上次创建的物体
		/// </summary>
		private void DestroyNewObj()
		{
			// Collects the nodes under Panel_Dou through GetNodeNameIncludeString with "clone",
			// which is how the page toggles created in SetPanelParent were named.
			List<Transform> nodeName = GetNodeNameIncludeString(m_mainPanel.FindChild("Panel_Dou").transform, "clone");

			foreach (Transform node in nodeName)
			{
				Destroy(node.gameObject);
			}
		}

		/// <summary>
		/// 重置设置过的panel的父物体
		/// </summary>
		private void ResertSetPanelParent()
		{
			Vector3 pos = m_GeZiPanelView.transform.localPosition;
			pos.x = 0;
			for (int i = 1; i <= 10; i++)
			{
                // Only groups that SetPanelParent moved to m_mainPanel are found here. Groups
                // still inside the grid are not changed.
                if (m_mainPanel.FindChild("GameObject_" + i) != null)
                {
                    m_mainPanel.FindChild("GameObject_" + i).gameObject.SetActive(true);
                    m_mainPanel.FindChild("GameObject_" + i).parent = m_GeZiPanel.FindChild("GameObject");
                    // Restores the fixed page spacing of 1150 units. For example, GameObject_3
                    // goes back to x = 2300.
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).localPosition = new UnityEngine.Vector3((i - 1) * 1150, 0, 0);
                }
			}
		}
        #endregion
        #region 点击跳出相应的提示框相关
		/// <summary>
		/// 关闭所有提示
		/// </summary>
		private void CloseAllTips()
		{
            // Setting the group to 0 for a moment lets the cell be switched off outside its radio
            // group's one-selected rule. The group is restored afterwards.
            if (m_NowClickGo != null)
            {
                Int32 prenum = m_NowClickGo.GetComponent<UIToggle>().group;
                m_NowClickGo.GetComponent<UIToggle>().group = 0;
                m_NowClickGo.GetComponent<UIToggle>().value = false;
                m_NowClickGo.GetComponent<UIToggle>().group = prenum;
                
            }

			// Both tip panels are hidden, whichever one was open.
			m_GouMaiTipsPanel.gameObject.SetActive(false);
            m_DuiHuanTipsPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// 格子图单元点击
		/// </summary>
		/// <param name="tog">被点击的框.</param>
		private void OnItemCellClick(GameObject tog)
		{
            // Stored for CloseAllTips, even when the click lands on an empty cell.
            m_NowClickGo = tog;
			// Tabs 1 to 3 open the buy panel. Tabs 4 and 5 fall through to the exchange panel.
			if (m_NowTopToggleNum < 4)
			{
				// B部 且点击的不是框时
				if (tog.name != "empty")
				{
					m_BuyCount = 1;
					// Filled cells are named with their item ID by AddItemToCell, so this parse
					// gets the selected item.
					m_SelectItemID = uint.Parse(tog.name);
					Item showitem = Singleton<ItemFactory>.Instance.CreateItem(uint.Parse(tog.name));

                    // When the factory returns null, the click does nothing and no panel opens.
                    if (showitem == null)
                    {
                        return;
                    }

					m_GouMaiTipsPanel.gameObject.SetActive(true);

					UILabel lvlLabel = m_GouMaiTipsPanel.FindChild("Label_Level").GetComponent<UILabel>();
					UILabel inforLabel = m_GouMaiTipsPanel.FindChild("Label_ShuoMing").GetComponent<UILabel>();
					UILabel nameLabel = m_GouMaiTipsPanel.FindChild("Label_Name").GetComponent<UILabel>();
					UISprite sprLabel = m_GouMaiTipsPanel.FindChild("Sprite_Di/Sprite").GetComponent<UISprite>();

					// Picks the currency icon from the shop table's MoneyType. Other types keep
					// the previous sprite.
					if (m_ItemTable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.GOLD)
					{
                        sprLabel.spriteName = IconName.Gold;
					}
					if (m_ItemTable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.SILVER)
					{
                        sprLabel.spriteName = IconName.Silver;
					}
                    
					lvlLabel.text = showitem.GetAttribute("itemuselv").AttributeValue.AsInt().ToString();

					string tipsinfo = showitem.GetAttribute("itemtips1").AttributeValue.AsString();

					// The second tip line is optional and added only if the attribute exists.
					if (showitem.GetAttribute("itemtips2") != null)
					{
						tipsinfo = tipsinfo + "\n" + showitem.GetAttribute("itemtips2").AttributeValue.AsString();
					}

					// Item type 9 gets its gem stat line, and item type 11 gets the list from
					// GetYuanLingInfo.
					if (showitem.GetAttribute("itemtype").AttributeValue.AsInt() == 9)
					{
						string str = GemShuXingStr(showitem);
						tipsinfo = tipsinfo + "\n" + str;
					}

                    if (showitem.GetAttribute("itemtype").AttributeValue.AsInt() == 11)
                    {
                        string yuanlinginfo = GetYuanLingInfo(showitem);
                        tipsinfo = tipsinfo + "\n" + yuanlinginfo;
                    }

                    inforLabel.text = tipsinfo;

					// The colour code from itemcolor is put in front of the name.
					LabelColor namecolor = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
					string strcolor = LabelColorType.GetLabelColorValue(namecolor);
					nameLabel.text = strcolor + showitem.GetAttribute("name").AttributeValue.AsString();

					// Fills the quantity and total price labels for the quantity just reset to 1.
					SetBuyCountLab();
				}
				else
				{
					CloseAllTips();
				}
			}
			// C部点击
            else
            {
                // 且点击的不是框时
                if (tog.name != "empty")
                {
                    // On exchange tabs the buy quantity is not used, and an exchange always makes
                    // one item.
                    m_SelectItemID = uint.Parse(tog.name);
                    Item showItem = Singleton<ItemFactory>.Instance.CreateItem(m_SelectItemID);

                    if (showItem == null)
                    {
                        return;
                    }

                    // Looks up which material and how many of it the target item costs.
                    MaterialItemInfo matinfo = m_StoreTable.GetMaterialItemInfo(showItem.ID);
                    Item matItem = Singleton<ItemFactory>.Instance.CreateItem(matinfo.MaterialItemID);

                    //目标物品信息描述（右侧部分）
                    UILabel lvlLabel = m_DuiHuanTipsPanel.FindChild("Label_Level").GetComponent<UILabel>();
                    UILabel inforLabel = m_DuiHuanTipsPanel.FindChild("Label_ShuoMing").GetComponent<UILabel>();
                    UILabel nameLabel = m_DuiHuanTipsPanel.FindChild("Label_Name").GetComponent<UILabel>();
                    UILabel job_label = m_DuiHuanTipsPanel.FindChild("Sprite_Di/Label").GetComponent<UILabel>();
                    UILabel matNameLabel = m_DuiHuanTipsPanel.FindChild("Sprite_Di/Label7").GetComponent<UILabel>();
                    UILabel matCountLabel = m_DuiHuanTipsPanel.FindChild("Sprite_Di/Label8").GetComponent<UILabel>();

                    //兑换道具的信息显示
                    LabelColor namecolor = (LabelColor)matItem.GetAttribute("itemcolor").AttributeValue.AsInt();
                    string strcolor = LabelColorType.GetLabelColorValue(namecolor);
                    matNameLabel.text = strcolor + matItem.GetAttribute("name").AttributeValue.AsString();

                    // (物品信息)兑换需要消耗道具的数量
                    KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)BagPageType.MainBag);
                    uint curmatcount = page.GetItemCountByItemId(matinfo.MaterialItemID);

                    // Shows owned over required, white when there is enough and red otherwise.
                    // Owning 3 of 5 gives a red "3[-]/5".
                    if (curmatcount >= matinfo.Count)
                    {
                        matCountLabel.text = LabelColorType.WHITE + curmatcount.ToString() + "[-]/" + matinfo.Count.ToString();
                    }
                    else
                    {
                        matCountLabel.text = LabelColorType.RED + curmatcount.ToString() + "[-]/" + matinfo.Count.ToString();
                    }

                    lvlLabel.text = showItem.GetAttribute("level").AttributeValue.AsInt().ToString();
					string tipsinfo = showItem.GetAttribute("itemtips1").AttributeValue.AsString();

                    inforLabel.text = tipsinfo;

                    LabelColor targetnamecolor = (LabelColor)showItem.GetAttribute("itemcolor").AttributeValue.AsInt();
                    string strtargetcolor = LabelColorType.GetLabelColorValue(targetnamecolor);
                    nameLabel.text = strtargetcolor + showItem.GetAttribute("name").AttributeValue.AsString();

                    string job = null;
                    // School types outside the four listed cases leave the job label set to null.
                    switch ((ECatagoryType)showItem.GetAttribute("itemprf").AttributeValue.AsInt())
                    {
                        case ECatagoryType.ECT_All:
                            job = StringTable.instance.GetString(LocalStringIndex.ALLSCHOOLTYPE_CAN_USE);
                            break;
                        case ECatagoryType.ECT_Alchemist:
                            job = StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);
                            break;
                        case ECatagoryType.ECT_Assasin:
                            job = StringTable.instance.GetString(LocalStringIndex.ASSASSIN);
                            break;
                        case ECatagoryType.ECT_Fencer:
                            job = StringTable.instance.GetString(LocalStringIndex.FENCER);
                            break;
                    }
                    job_label.text = job;

                    // The panel is activated only after all labels are filled.
                    m_DuiHuanTipsPanel.gameObject.SetActive(true);
                }
            }
		}

		/// <summary>
		/// 设置购买框内的物品数量信息///设置购买框内的价钱
		/// </summary>
		private void SetBuyCountLab()
		{
			m_GouMaiTipsPanel.FindChild("Sprite_Di/Label").GetComponent<UILabel>().text = m_BuyCount.ToString();
			// The total is the unit PresentPrice times the quantity, floored. For example, 12.5 *
			// 3 = 37.5 shows as 37.
			float itemBuyPrice = m_ItemTable.GetNomalItem(m_SelectItemID).PresentPrice;

			m_GouMaiTipsPanel.FindChild("Sprite_Di/Label7").GetComponent<UILabel>().text = Math.Floor(itemBuyPrice * m_BuyCount).ToString();
		}

		/// <summary>
		///物品购买数量的增减
        /// </summary>
		private void OnChangeBuyCountClick(GameObject btn)
		{
			// Minus stops at 1 and plus stops at 99. A press at either limit still refreshes the
			// labels.
			if (btn.name == "Button_Jian" && m_BuyCount > 1)
			{
				m_BuyCount--;
			}
			if (btn.name == "Button_Jia" && m_BuyCount < 99)
			{
				m_BuyCount++;
			}

			SetBuyCountLab();
		}

		/// <summary>
		///物品购买按钮
        /// </summary>
		private void OnBuyButtonClick(GameObject btn)
		{
			// The tips close first. CloseAllTips does not reset m_SelectItemID, so the lookups
			// below still see the selected item.
			CloseAllTips();

			ShopItemsTable shoptable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);
			// The cost is the unrounded price times the quantity, compared against the player's
			// balance.
			float pay = shoptable.GetNomalItem(m_SelectItemID).PresentPrice * m_BuyCount;

			// Gold items can be paid with gold only.
			if (shoptable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.GOLD)
			{
				if (pay <= GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsFloat())
				{
					// The request is sent only when the bag has room. CheckBagePagePos shows its
					// own toast when it does not.
					if (CheckBagePagePos(m_SelectItemID, m_BuyCount))
					{
						GameClient.Instance.SelfPlayer.PlayerShopMgr.SendBuyItemRequest(m_SelectItemID, shoptable.GetNomalItem(m_SelectItemID).ItemType, m_BuyCount);
					}
				}
				else
				{
					UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.INGOT_NOTENOUGH));
				}
			}
			else if (shoptable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.SILVER)
			{
				float cupplayergold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsFloat();
				float cupplayersilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsFloat();

				// Silver items are allowed when gold plus silver covers the cost, so gold can make
				// up a silver shortfall.
				if (pay <= cupplayergold + cupplayersilver)
				{
					if (CheckBagePagePos(m_SelectItemID, m_BuyCount))
					{
						GameClient.Instance.SelfPlayer.PlayerShopMgr.SendBuyItemRequest(m_SelectItemID, shoptable.GetNomalItem(m_SelectItemID).ItemType, m_BuyCount);
					}
				}
				else
				{
					UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
				}
			}
		}

		/// <summary>
		/// 物品购买取消按钮
		/// </summary>
		private void OnCancelButtonClick(GameObject btn)
		{
			CloseAllTips();
		}

		// C部 兑换按钮
		private void OnExchangeButtonClick(GameObject btn)
		{
			KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)BagPageType.MainBag);

			// Nothing is sent before any item has been selected.
			if (m_SelectItemID != 0)
			{
				uint matid = m_StoreTable.GetMaterialItemInfo(m_SelectItemID).MaterialItemID;
				uint matcount = m_StoreTable.GetMaterialItemInfo(m_SelectItemID).Count;

				// Checks the owned count of the material in the main bag against the required
				// count again, since the count label may be out of date.
				if (page.GetItemCountByItemId(matid) < matcount)
				{
					UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.MATERIAL_NOT_ENOUGH));
				}
				else
				{
					// Checks bag room for the single item an exchange yields.
					if (CheckBagePagePos(m_SelectItemID, 1))
					{
						GameClient.Instance.SelfPlayer.PlayerKitBagMgr.SendExchangeItemMsg(m_SelectItemID);
					}
				}
			}

			// The tips close whether or not the exchange was sent.
			CloseAllTips();
		}

		/// <summary>
		/// 检查背包三个格子是否已满 三个都满的情况下提示
		/// </summary>
		/// <returns></returns>
		private bool CheckBagePagePos(uint itemid, uint count)
		{
			Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemid);

			List<Item> items = new List<Item>();
			
			// Builds a list of count copies of the item template, so the bag can check room for
			// the whole stack. A count of 0 gives an empty list.
			for (int i = 0; i < count; i++)
			{
				items.Add(item);
			}

			KitBag bag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
			KitBagPageInfo info = bag.HaveFreeCountForItems(items);
			if (!info.IsFree)
			{
				// When the bag is short of room, the toast text names the page that is full.
				string strinfo = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(info.Page);
				UIMgr.instance.ShowToast(strinfo);
			}

			return info.IsFree;
		}
        #endregion

		/// <summary>
		/// 清空所有物品格子
		/// </summary>
		private void ClearItem()
		{
			for (int i = 0; i < MAX_ITEM_COUNT; i++)
			{
				// Resetting the name makes later clicks treat the cell as empty, and hiding the
				// parent hides the whole slot, including its price label and icon.
				m_ItemCell[i].name = "empty";
				m_ItemCell[i].transform.parent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 刷新格子图数据
		/// </summary>
		/// <param name="num">数据类型.</param>
		private void LoadItem(uint num)
		{
			// Maps the tab to its data. Tab 1 uses shop list 1, tab 2 list 3, tab 3 list 2, and
			// tabs 4 and 5 use exchange lists 1 and 2. Any other number loads nothing.
			switch (num)
			{
				case 1:
					ShowItems(1);
					// SetPanelParent runs after filling, because it sizes the pages from the cell
					// count just written.
					SetPanelParent();
					break;
				case 2:
                    ShowItems(3);
					SetPanelParent();
					break;
				case 3:
					ShowItems(2);
					SetPanelParent();
					break;
				case 4:
					ShowDuiHuanItem(1);
					SetPanelParent();
					break;
				case 5:
					ShowDuiHuanItem(2);
					SetPanelParent();
					break;
			}
		}

		/// <summary>
		/// 依次放入B部C部数据
		/// </summary>
		/// <param name="num">数据类型.</param>
		private void ShowItems(uint num)
		{
			int index = 0;
			ShopItemsTable shopTable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);

			List<ShopItemsTable.ShopItem> tableList = shopTable.GetItemList(num);
			for (int i = 0; i < tableList.Count; i++)
			{
				// An item is shown only if the player's level is at least RoleLevelLimit.
				if (tableList[i].RoleLevelLimit <= GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt())
				{
					// A PlayerTypeLimit of 0 passes every school type. Any other value must equal
					// the player's schooltype.
					if (tableList[i].PlayerTypeLimit != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt())
					{
						if (tableList[i].PlayerTypeLimit != 0)
						{
							continue;
						}
					}
					// An item is shown only if the player's VIP level is at least VipLevelLimit.
					if (tableList[i].VipLevelLimit <= GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt())
					{
						Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(tableList[i].ItemID);
						float originalprice = tableList[i].OriginalPrice;
						float presentprice = tableList[i].PresentPrice;

						AddItemToCell(item, index, originalprice, presentprice, 1);

						// Stops at the 100th item. Any rows after it are dropped, and the count is
						// set to 100.
						if (index == MAX_ITEM_COUNT - 1)
						{
							m_EachItemCellNum = MAX_ITEM_COUNT;
							return;
						}
						index++;
					}
				}
			}

			m_EachItemCellNum = (uint)index;
		}
		/// <summary>
		/// 设置底部页签和panel）
		/// </summary>
		/// <param name="num"></param>
		private uint SetButtonAndPanel(uint num)
		{
			ShopItemsTable shopTable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);

			List<ShopItemsTable.ShopItem> tableList = new List<ShopItemsTable.ShopItem>();

			// Tab 1 reads list 1, tab 2 list 3 and tab 3 list 4. Any other number leaves the list
			// empty, so the count is 0.
			if (num == 1)
			{
				tableList = shopTable.GetItemList(1);
			}
			if (num == 2)
			{
				tableList = shopTable.GetItemList(3);
			}
			if (num == 3)
			{
				tableList = shopTable.GetItemList(4);
			}

			// Counts with the same filters as ShowItems, but without the 100-item cap.
			uint count = 0;
            for (int i = 0; i < tableList.Count; i++)
            {
                if (tableList[i].RoleLevelLimit <= GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt())
                {
                    if (tableList[i].PlayerTypeLimit != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt())
                    {
                        if (tableList[i].PlayerTypeLimit != 0)
                        {
                            continue;
                        }
                    }
                    if (tableList[i].VipLevelLimit <= GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt())
                    {
                        count++;
                    }
                }
            }

			// A tab with nothing visible for this player is hidden.
			if (count == 0)
			{
				m_YeQianTop[num - 1].transform.gameObject.SetActive(false);
			}

			return count;
		}

		/// <summary>
		/// 设置物品框信息
		/// </summary>
		/// <param name="showitem">需要显示的物品对象.</param>
		/// <param name="pos">放置在第几个物品单元格.</param>
		private void AddItemToCell(Item showitem, int pos, float originalprice, float presentprice, uint type)
		{
			// Shows the slot again after ClearItem hid it.
			m_ItemCell[pos].transform.parent.gameObject.SetActive(true);

			UISprite backsprite = m_ItemCell[pos].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>();
			UISprite bg = backsprite.transform.parent.GetComponent<UISprite>();
			UILabel numlabel = m_ItemCell[pos].transform.FindChild("Background/Label").GetComponent<UILabel>();
			UILabel valuelabel = m_ItemCell[pos].transform.parent.FindChild("Label_1").GetComponent<UILabel>();
			UISprite sp = m_ItemCell[pos].transform.parent.FindChild("Sprite").GetComponent<UISprite>();

			// Type 1 fills a shop cell with currency icon and price. Type 2 fills an exchange cell
			// with material icon and count.
			if (type == 1)
			{
				ShopItemsTable table = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);
                Singleton<UIAuxiliaryFunction>.Instance.SetCardIconAndQualityBox(backsprite, bg, showitem);

				LabelColor namecolor = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
				string strcolor = LabelColorType.GetLabelColorValue(namecolor);
				numlabel.text = strcolor + showitem.GetAttribute("name").AttributeValue.AsString();

				// The price icon always uses the town atlas. The sprite is chosen by the shop
				// table's MoneyType.
				sp.atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;
				if (table.GetNomalItem(showitem.ID).MoneyType == (uint)MoneyType.GOLD)
				{
                    sp.spriteName = IconName.Gold;
				}
				if (table.GetNomalItem(showitem.ID).MoneyType == (uint)MoneyType.SILVER)
				{
                    sp.spriteName = IconName.Silver;
				}



				valuelabel.text = presentprice.ToString();

				// The item ID is stored as the cell name, and OnItemCellClick parses it back.
				m_ItemCell[pos].name = showitem.ID.ToString();

				//刷新状态
				Int32 temp = m_ItemCell[pos].group;
				m_ItemCell[pos].group = 0;
				m_ItemCell[pos].value = false;
				m_ItemCell[pos].group = temp;
			}

			if (type == 2)
			{
				KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)BagPageType.MainBag);
				MaterialItemInfo info = m_StoreTable.GetMaterialItemInfo(showitem.ID);
				Item matitem = Singleton<ItemFactory>.Instance.CreateItem(info.MaterialItemID);

                Singleton<UIAuxiliaryFunction>.Instance.SetCardIconAndQualityBox(backsprite, bg, showitem);
				// On exchange cells the small sprite shows the material's icon instead of a
				// currency.
				sp.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(matitem.GetAttribute("atlas").AttributeValue.AsString());
				sp.spriteName = matitem.GetAttribute("ico").AttributeValue.AsString();
				LabelColor namecolor = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
				string strcolor = LabelColorType.GetLabelColorValue(namecolor);
				numlabel.text = strcolor + showitem.GetAttribute("name").AttributeValue.AsString();

				// 需要道具的数量
				uint curmatcount = page.GetItemCountByItemId(info.MaterialItemID);
				// Uses the same white or red rule as the exchange tip. For example, 6 owned of 5
				// needed shows in white.
				if (curmatcount >= info.Count)
				{
					valuelabel.text = LabelColorType.WHITE + curmatcount.ToString() + "[-]/" + info.Count.ToString();
				}
				else
				{
					valuelabel.text = LabelColorType.RED + curmatcount.ToString() + "[-]/" + info.Count.ToString();
				}

				m_ItemCell[pos].transform.parent.gameObject.SetActive(true);
				m_ItemCell[pos].name = showitem.ID.ToString();

				//刷新状态
				Int32 temp = m_ItemCell[pos].group;
				m_ItemCell[pos].group = 0;
				m_ItemCell[pos].value = false;
				m_ItemCell[pos].group = temp;
			}
		}

		/// <summary>
		/// 宝石类型属性信息
		/// </summary>
		private string GemShuXingStr(Item showgem)
		{
			string str = null;

			int n = showgem.GetAttribute("itemsubtype").AttributeValue.AsInt();

			// Item subtypes 1 to 7 each map to one stat. Any other subtype leaves str null, and
			// only the colour wrapper is returned.
			switch (n)
			{
				case 1:
					str = m_StrTable.GetString("HP_INCREASE") + "+" + showgem.GetAttribute("hpmax").AttributeValue.AsFloat().ToString();
					break;
				case 2:
					str = m_StrTable.GetString("phyatk") + "+" + showgem.GetAttribute("phyatk").AttributeValue.AsFloat().ToString();
					break;
				case 3:
					str = m_StrTable.GetString("magatk") + "+" + showgem.GetAttribute("magatk").AttributeValue.AsFloat().ToString();
					break;
				case 4:
					str = m_StrTable.GetString("peeratk") + "+" + showgem.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
					break;
				case 5:
					str = m_StrTable.GetString("phydef") + "+" + showgem.GetAttribute("phydef").AttributeValue.AsFloat().ToString();
					break;
				case 6:
					str = m_StrTable.GetString("magdef") + "+" + showgem.GetAttribute("magdef").AttributeValue.AsFloat().ToString();
					break;
				case 7:
					str = m_StrTable.GetString("peerdef") + "+" + showgem.GetAttribute("peerdef").AttributeValue.AsFloat().ToString();
					break;
			}

            return LabelColorType.LIGHTGREEN + str + "[-]";
		}


        /// <summary>
        /// Attribute names checked in this order by GetYuanLingInfo. Each one the item has adds one
        /// line.
        /// </summary>
        string[] ads = new string[]{ "hpmax", "phyatk",  "phydef",  "magatk",  "magdef",  "peeratk",  "peerdef",  "erupt",  "tenacity",  "penetration",  "shield",  "hit",  "jouk" };
        /// <summary>
        /// 灵元属性信息
        /// </summary>
        private string GetYuanLingInfo(Item showitem)
        {
            String str = null;

            for (int i = 0; i < ads.Length; i++)
            {
                // Attributes the item lacks are skipped. If it has none, the result is just the
                // colour wrapper around a null string.
                if (showitem.GetAttribute(ads[i]) != null)
                {
                    string line = StringTable.instance.GetString(ads[i]) + "+" + showitem.GetAttribute(ads[i]).AttributeValue.AsString();
                    // Lines are joined with newlines, and no newline comes before the first line.
                    str = str == null ? line : str + "\n" + line;
                }
            }
            return LabelColorType.LIGHTGREEN + str + "[-]";
        }

        private void SetResCountPanel()
        {
			UILabel playergoldlabel = m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
			UILabel playersilverlabel = m_DiBanPanel.FindChild("GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();

			// Both balances are read as ulong and formatted by MiscUtils.ProduceLargeNumberString.
			ulong playergold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
			playergoldlabel.text = MiscUtils.ProduceLargeNumberString(playergold);

			ulong playersilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
			playersilverlabel.text = MiscUtils.ProduceLargeNumberString(playersilver);
		}
        #region 商城各种属性改变执行的刷新
        //玩家属性改变信息
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                // lastshoptime is matched but triggers nothing.
                case "lastshoptime":
                    {
                        
                    }
                    break;
                case "gold":
                // A change to either currency redraws both balance labels.
                case "silver":
                    {
                        SetResCountPanel();
                    }
                    break;
                case "buttoneffectrecord":
                    {
                        // Forwards the change to RedPointEvent for the shop system.
                        Singleton<RedPointEvent>.Instance.SendMessage(SystemType.Shop);
                    }
                    break;
            }
        }

        /// <summary>
        /// 商店兑换道具删除时执行刷新
        /// </summary>
        /// <param name="newitem"></param>
        private void RemoveItem(Item newitem)
        {
            // Only exchange tabs are rebuilt, and only when the removed item's itempgid is 1.
            // m_NowTopToggleNum - 3 maps tab 4 to list 1 and tab 5 to list 2.
            if (m_NowTopToggleNum > 3 && newitem.GetAttribute("itempgid").AttributeValue.AsInt() == 1)
            {
                // SetPanelParent is not called here, so the page layout from the last load stays.
                ClearItem();
                ShowDuiHuanItem(m_NowTopToggleNum - 3);
            }
        }

        /// <summary>
        /// 商城兑换道具增加时执行刷新
        /// </summary>
        /// <param name="newitem"></param>
        /// <param name="olditem"></param>
        private void UpdataItem(Item newitem, Item oldItem)
        {
            // Same rule as RemoveItem, applied when a bag item is updated.
            if (m_NowTopToggleNum > 3)
            {
                if (newitem.GetAttribute("itempgid").AttributeValue.AsInt() == 1)
                {
                    ClearItem();
                    ShowDuiHuanItem(m_NowTopToggleNum - 3);
                }
            }
        }
        #endregion
        public void OnDestroy()
		{
			// Unsubscribes only while a player exists, since the handlers hang off that player's
			// data.
			if (GameClient.Instance.SelfPlayer != null)
			{
				GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
				GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= RemoveItem;
				GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdataItem;
			}
        }

		/// <summary>
		/// 点击商城 执行相应的事情
		/// </summary>
		public void StartWindow(uint num)
		{
			// Before Start has run, only the tab is stored, and Start calls this again with that
			// stored value.
			if (IsStart)
			{
				// Only tabs 1 and 2 are counted, which may hide either of them.
				for (int i = 0; i < 2; i++)
				{
					m_ToggleNum[i] = SetButtonAndPanel((uint)i + 1);
				}

				// 重置panel的子物体的父物体
                ResertSetPanelParent();

                LoadItem(num);

				// Tab 1 is cleared first, then the requested tab is selected. num must be between
				// 1 and 5.
				m_YeQianTop[0].value = false;
				m_YeQianTop[num - 1].value = true;

                // Opening straight on tab 3 clears its red point and records it, as a click on the
                // tab would.
                if (num == 3)
                {
                    List<UInt32> listbaoshirecord = RecordDungeonInfo.instance.GetSysOpenInfo();
                    UInt32 baoshisysid = SystemOpenLevelTable.instance.Shop_BaoShiOpenInfo.SystemID;
                    if (!listbaoshirecord.Contains(baoshisysid))
                    {
                        m_YeQianTop[2].transform.FindChild("Sprite").gameObject.SetActive(false);
                        RecordDungeonInfo.instance.SendRecordSysInfoRequest(baoshisysid);
                    }
                }

				m_NowTopToggleNum = num;
			}
			else
			{
				m_NowTopToggleNum = num;
			}
		}

		/// <summary>
		/// 依次放入C部的物品数据
		/// </summary>
		/// <param name="num">数据类型.</param>
		private void ShowDuiHuanItem(uint num)
		{
			int index = 0;

			List<TargetItemInfo> tableList = m_StoreTable.GetTargetItemList(num);

			for (int i = 0; i < tableList.Count; i++)
			{
                // A target is listed when its Occupation equals the player's schooltype or equals
                // 100.
                if (tableList[i].Occupation == GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt() || tableList[i].Occupation == 100u)
                {
                    // Filling stops once 100 cells are used, and the count is then set to 100.
                    if (index < MAX_ITEM_COUNT)
                    {
                        uint itemid = tableList[i].TargetItemID;
                        Item item = Singleton<ItemFactory>.Instance.CreateItem(itemid);

                        AddItemToCell(item, index, 0, 0, 2);

                        if (index == MAX_ITEM_COUNT - 1)
                        {
                            m_EachItemCellNum = MAX_ITEM_COUNT;
                            return;
                        }
                        index++;
                    }
                }
			}

			m_EachItemCellNum = (uint)index;
		}

		/// <summary>
		/// 物品价格类型
		/// </summary>
		private enum MoneyType
		{
			/// <summary>
			/// These values are compared against the shop table's MoneyType in OnItemCellClick,
			/// OnBuyButtonClick and AddItemToCell.
			/// </summary>
			GOLD = 1,
			SILVER = 2,
			GAMEMONEY = 3
		}
	}
}
