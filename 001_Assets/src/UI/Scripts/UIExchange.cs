/*
 * Runs a two-tab exchange window in which each tab lists target items from the NPC store table,
 * filtered by the player's schooltype attribute, on up to four pages of ten toggle cells. Start
 * finds the widgets, wires clicks and player-data events, builds tab 1 through StartWindow, and
 * nudges the page scroll view. Tab clicks rebuild the cells and the page markers with ClearItem,
 * LoadBagItem and SetPanelParent. Clicking a filled cell shows a tips panel for the item and its
 * material, and the exchange button checks materials and bag space before sending the exchange
 * request. Changes to bag page 1 refill the cells of the current tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace AssemblyCSharp
{
    /// <summary>
    /// Pairs a reward type string with its info string.
    /// </summary>
    class RewardData
    {
        public string m_sRewardType;
        public string m_sRewardInfo;
        public RewardData(string sRewardType, string RewardInfo)
        {
            m_sRewardType = sRewardType;
            m_sRewardInfo = RewardInfo;
        }
    }
    /// <summary>
    /// The cell toggle's GameObject name carries state: "empty" marks an unused cell, and any other
    /// name is the decimal ID of the item shown there.
    /// </summary>
    class UIExchange : UILogicBase
    {
        private Transform m_MainPanel;

        private Transform m_GeZiPanel;
        private Transform m_YeQianPanel;
        private Transform m_TipsPanel;
        private Transform m_DiBanPanel;
        private Transform m_BoxCollider;

        private UIScrollView m_GeZiPanelView;
        private UICenterOnChild m_GeZiPanelCenterView;

        private GameObject m_YeQianMiddle;

        /// <summary>
        /// Forty cells in page-major order: index i*10+j is slot j+1 on page GameObject_(i+1).
        /// </summary>
        private UIToggle[] m_ItemCell;
        /// <summary>
        /// The two left tab toggles, named Toggle1 and Toggle2 in the scene.
        /// </summary>
        private UIToggle[] m_YeQianTop;

        /// <summary>
        /// Equals ITEM_YEQIAN_COUNT * YEQIAN_CHILD_COUNT (4 * 10), the number of cells that exist;
        /// longer lists are cut to this size.
        /// </summary>
        private const int MaxCount = 40;

        private const int ITEM_YEQIAN_COUNT = 4;
        private const int YEQIAN_CHILD_COUNT = 10;

        private const string NAME_EMPTY = "empty";

        /// <summary>
        /// Zero means no cell has been picked yet, and OnExchangeButtonClick then sends nothing.
        /// </summary>
        private uint m_SelectItemID;

        /// <summary>
        /// One-based number of the active left tab; it indexes m_ToggleNum as value - 1.
        /// </summary>
        private uint m_NowLeftToggleNum = 1;

        /// <summary>
        /// Filtered item count per left tab, already capped at MaxCount; page counts come from it
        /// as ceil(count / 10).
        /// </summary>
        private uint[] m_ToggleNum;

        /// <summary>
        /// Vertical values passed unchanged to SetCardTipsPos by ShowTips; public, so they can be
        /// set per instance.
        /// </summary>
        public float m_erDuoTopY = -6.0f;
        public float m_erDuoBottomY = -7.0f;

        private StringTable m_StrTable;

        private NPCStoreTable m_StoreTable;

        public static string assetUrl = "UI/UIDuihuan.zwres";

        private enum MoneyType
        {
            GOLD = 1,
            SILVER,
            GAMEMONEY,
        }

        private static Dictionary<string, int> zl;

        /// <summary>
        /// The order here matters: the tables are read before StartWindow uses them, m_ItemCell and
        /// m_ToggleNum are filled before ClearItem and StartWindow, and the handlers subscribed
        /// here are removed again in OnDestroy.
        /// </summary>
        void Start()
        {
            ChangeUi(typeof(UIExchange));
            m_StoreTable = Singleton<DataTableMgr>.Instance.GetDataTable<NPCStoreTable>(DataTableName.NPC_STORE_TABLE);
            m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_MainPanel = transform.FindChild("Camera/Anchor");

            m_GeZiPanel = m_MainPanel.FindChild("Panel_Tuzhi");
            m_TipsPanel = m_MainPanel.FindChild("Panel_Tips");
            m_YeQianPanel = m_MainPanel.FindChild("Panel_Yeqian");
            m_DiBanPanel = m_MainPanel.FindChild("Panel_Di");
            m_BoxCollider = m_MainPanel.FindChild("Panel_Zhedang");

            m_GeZiPanelView = m_GeZiPanel.GetComponent<UIScrollView>();
            m_GeZiPanelCenterView = m_GeZiPanel.FindChild("GameObject").GetComponent<UICenterOnChild>();
            m_GeZiPanelCenterView.onFinished = OnDragPanelFineshed;

            m_ItemCell = new UIToggle[MaxCount];

            // Cell for page i+1, slot j+1 lands at index i*10+j, e.g. page 2 slot 3 → index 12.
            for (int i = 0; i < ITEM_YEQIAN_COUNT; ++i)
            {
                for (int j = 0; j < YEQIAN_CHILD_COUNT; j++)
                {
                    m_ItemCell[i * YEQIAN_CHILD_COUNT + j] = m_GeZiPanel.FindChild("GameObject/GameObject_" + (i + 1) + "/GameObject_" + (j + 1) + "/Toggle_1").GetComponent<UIToggle>();
                    // Starting every cell as "empty" makes OnItemCellClicked ignore it until
                    // AddItemToCell stores an item ID in its name.
                    m_ItemCell[i * YEQIAN_CHILD_COUNT + j].name = NAME_EMPTY;
                    UIEventListener.Get(m_ItemCell[i * YEQIAN_CHILD_COUNT + j].gameObject).onClick += OnItemCellClicked;

                }
            }
            m_ToggleNum = new uint[2];

            m_YeQianMiddle = (m_MainPanel.FindChild("Panel_Dou/Toggle_1")).gameObject;
            // This toggle is only a template that SetPanelParent clones for the page markers, so
            // it stays hidden.
            m_YeQianMiddle.SetActive(false);

            m_YeQianTop = new UIToggle[2];
            for (int i = 0; i < 2; i++)
            {
                m_YeQianTop[i] = m_YeQianPanel.FindChild("GameObject_Yeqian/Toggle" + (i + 1)).GetComponent<UIToggle>();
                UIEventListener.Get(m_YeQianTop[i].gameObject).onClick += OnLeftYeQianClick;
            }

            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_YeQianPanel.FindChild("Image Button_You").gameObject).onClick += OnChangPanelClick;
            UIEventListener.Get(m_YeQianPanel.FindChild("Image Button_Zuo").gameObject).onClick += OnChangPanelClick;
            UIEventListener.Get(m_TipsPanel.FindChild("Sprite/Button_Duihuan").gameObject).onClick += OnExchangeButtonClick;
            ClearItem();
            StartWindow();

            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += RemoveItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdataItem;

            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            StartCoroutine(SpringPanels());

            BeginUi(this.gameObject);
        }

        /// <summary>
        /// Waits one frame and then springs the page panel toward a point 0.01 units to the right.
        /// While that SpringPanel is enabled, Update keeps the Panel_Zhedang object active.
        /// </summary>
        private IEnumerator SpringPanels()
        {
            yield return null;
            Vector3 pos = m_GeZiPanel.localPosition;
            SpringPanel.Begin(m_GeZiPanel.gameObject, new Vector3(pos.x + 0.01f, pos.y, pos.z), 1000);
        }

        /// <summary>
        /// Checked every frame: Panel_Zhedang is active exactly while an enabled SpringPanel is
        /// moving the page panel, and inactive otherwise, including when no SpringPanel component
        /// exists.
        /// </summary>
        void Update()
        {
            if (m_GeZiPanel.GetComponent<SpringPanel>() != null && m_GeZiPanel.GetComponent<SpringPanel>().enabled == true)
            {
                m_BoxCollider.gameObject.SetActive(true);
            }
            else
            {
                m_BoxCollider.gameObject.SetActive(false);
            }
        }
        //关闭按钮事件
        private void OnCloseClick(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIExchange>();
        }
        //点击其他区域
        void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && m_TipsPanel != null)
            {
                bool bIsChild = kGameObject.transform.IsChildOf(m_TipsPanel);
                bool bIsGongju = kGameObject == m_TipsPanel.gameObject;
                if (!bIsChild && !bIsGongju)
                {
                    m_TipsPanel.gameObject.SetActive(false);
                }
            }
        }

        //拖拽面板结束后回调
        public void OnDragPanelFineshed()
        {
            uint num = Convert.ToUInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11)) - 1;
            for (int i=0;i<4;++i)
            {
                if (m_MainPanel.FindChild("Panel_Dou/clone" + i) != null)
                {
                    m_MainPanel.FindChild("Panel_Dou/clone" + i).gameObject.GetComponent<UIToggle>().value = ((i== num)?true:false);
                }
            }
            return;
        }
        ///换下面转盘页码面板
        private void OnChangPanelClick(GameObject btn)
        {
            if (btn.name == "Image Button_You")
            {
                uint maxindex = 0;
                int nowindex = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
                // The page count is ceil(items / 10). For example, 23 items on the current tab
                // give 3 pages, so a right click on page 3 returns without moving.
                if (m_ToggleNum[m_NowLeftToggleNum -1] % YEQIAN_CHILD_COUNT == 0)
                {
                    maxindex = (m_ToggleNum[m_NowLeftToggleNum - 1] / YEQIAN_CHILD_COUNT);
                }
                else
                {
                    maxindex = (m_ToggleNum[m_NowLeftToggleNum - 1] / YEQIAN_CHILD_COUNT) + 1;
                }

                if (nowindex < maxindex)
                {
                    ++nowindex;
                }
                else { return; }
                Transform transform = m_GeZiPanel.FindChild("GameObject/GameObject_" + nowindex);

                m_GeZiPanelCenterView.CenterOn(transform);
            }
            // The left button stops at page 1; otherwise it centers on the previous page.
            if (btn.name == "Image Button_Zuo")
            {
                int nowindex = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
                if (nowindex != 1)
                {
                    --nowindex;
                }
                else { return; }
                Transform transform = m_GeZiPanel.FindChild("GameObject/GameObject_" + nowindex);

                m_GeZiPanelCenterView.CenterOn(transform);
            }
        }

        ///点击左边按钮事件
        private void OnLeftYeQianClick(GameObject tog)
        {
            // Tab names are "Toggle1" and "Toggle2", so Substring(6) gives 1 or 2.
            uint num = Convert.ToUInt32(tog.name.Substring(6));

            // Putting every page back under the scroll container before the jump to the first page
            // makes all four pages available again. The comparisons use the old
            // m_NowLeftToggleNum, which is only updated at the end, so clicking the tab that is
            // already open only jumps to page 1.
            if (num != m_NowLeftToggleNum)
            {
                ResertSetPanelParent();
            }
            GotoYeQianFirst();

            if (num != m_NowLeftToggleNum)
            {
                ClearItem();
                LoadBagItem(num);

                SetPanelParent((int)num);
            }

            m_NowLeftToggleNum = num;
        }

        ///跳到第一页
        private void GotoYeQianFirst()
        {
            uint nowindex = Convert.ToUInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
            if (nowindex != 1)
            {
                m_GeZiPanelCenterView.CenterOn(m_GeZiPanel.FindChild("GameObject/GameObject_1"));
            }
        }
        //初始化
        private void StartWindow()
        {
            for (int i = 0; i < 2; i++)
            {
                m_ToggleNum[i] = SetButtonAndPanel((uint)(i + 1));
            }
            ResertSetPanelParent();
            LoadBagItem(1);
            SetPanelParent(1);
        }

        //设置左侧界面中配方的数量，并根据数量设置页码
        private uint SetButtonAndPanel(uint num)
        {
            List<TargetItemInfo> targetitemlist = m_StoreTable.GetTargetItemList(num);
            uint count = 0;
            for (int i = 0; i < targetitemlist.Count; i++)
            {
                if ((targetitemlist[i].Occupation != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype")
                    .AttributeValue.AsUInt()) && (targetitemlist[i].Occupation != 100))
                {
                    continue;
                }
                count++;
            }

            if (count > MaxCount)
            {
                count = MaxCount;
            }
            return count;
        }

        ///初始化设置转盘位置
        private void ResertSetPanelParent()
        {
            for (int i = 1; i <= ITEM_YEQIAN_COUNT; ++i)
            {
                if (m_MainPanel.FindChild("GameObject_" + i) != null)
                {
                    m_MainPanel.FindChild("GameObject_" + i).gameObject.SetActive(true);
                    m_MainPanel.FindChild("GameObject_" + i).parent = m_GeZiPanel.FindChild("GameObject");
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).localPosition = new Vector3((i - 1) * 1100, 0, 0);
                }
            }
            return;
        }

        ///根据页码确定设置转盘位置
        private void SetPanelParent(int num)
        {
            DestroyNewObj();

            uint count = 0;
            if (m_ToggleNum[num - 1] % YEQIAN_CHILD_COUNT == 0)
            {
                count = (m_ToggleNum[num - 1] / YEQIAN_CHILD_COUNT);
            }
            else
            {
                count = (m_ToggleNum[num - 1] / YEQIAN_CHILD_COUNT) + 1;
            }

            GameObject[] newobj = new GameObject[count];
            // With zero or one page, no markers are made.
            if (count != 1 && count != 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    newobj[i] = (GameObject)GameObject.Instantiate(m_YeQianMiddle);
                    newobj[i].transform.parent = m_YeQianMiddle.transform.parent;
                    newobj[i].transform.localScale = new Vector3(1, 1, 1);
                    newobj[i].transform.name = "clone" + i.ToString();
                }
            }

            Vector3 localpos = m_YeQianMiddle.transform.localPosition;
            // For an even count the row shifts 15 (half of the 30 spacing) to stay centered. For
            // example, with 4 pages the offsets i - 2 give -60, -30, 0, 30, and after the shift
            // they become -45, -15, 15, 45. With 3 pages they are -30, 0, 30.
            if (count % 2 == 0)
            {
                localpos = new Vector3(localpos.x + 15, localpos.y, localpos.z);
            }
            else
            {
                localpos = m_YeQianMiddle.transform.localPosition;
            }

            if (count != 1 && count != 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    // i - count / 2 mixes int and uint, so C# computes it as long and negative
                    // offsets stay negative.
                    newobj[i].transform.localPosition = new Vector3(localpos.x + (i - count / 2) * 30, localpos.y, localpos.z);
                    newobj[i].SetActive(true);
                    UIEventListener.Get(newobj[i].gameObject).onClick += OnBagYeQianClick;
                }
                // A new tab always opens on page 1, so the first marker starts on.
                newobj[0].transform.GetComponent<UIToggle>().value = true;
                m_GeZiPanelView.enabled = true;
            }
            // With one page the scroll view is disabled, so the single page can't be dragged.
            if (count == 1)
            {
                m_GeZiPanelView.enabled = false;
            }

            // Pages past the needed count are hidden and moved out of the scroll container under
            // m_MainPanel. ResertSetPanelParent is what brings them back.
            for (int i = 1; i <= ITEM_YEQIAN_COUNT; ++i)
            {
                if (i > count)
                {
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).gameObject.SetActive(false);
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).parent = m_MainPanel;
                }
            }
        }

        private void DestroyNewObj()
        {
            List<Transform> objlist = GetNodeNameIncludeString(m_MainPanel.FindChild("Panel_Dou").transform, "clone");

            foreach (Transform tran in objlist)
            {
                GameObject.Destroy(tran.gameObject);
            }
            return;
        }

        ///点击页码标签
        private void OnBagYeQianClick(GameObject tog)
        {
            int num = Convert.ToInt32(tog.name.Substring(5)) + 1;
            Transform tran = m_GeZiPanel.FindChild("GameObject/GameObject_" + num);


            m_GeZiPanelCenterView.CenterOn(tran);
        }

        //清空图标
        private void ClearItem()
        {
            for (int i = 0; i < MaxCount; ++i)
            {
                m_ItemCell[i].name = NAME_EMPTY;
                m_ItemCell[i].transform.parent.gameObject.SetActive(false);
            }
        }

        //加载不同配方的图标数量
        private void LoadBagItem(uint num)
        {
            int count = 0;
            List<TargetItemInfo> targetitemlist = m_StoreTable.GetTargetItemList(num);
            for (int k = 0; k < targetitemlist.Count; k++)
            {
                if ((targetitemlist[k].Occupation != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt()) && (targetitemlist[k].Occupation != 100))
                {
                    continue;
                }
                if (count < MaxCount)
                {
                    uint itemid = targetitemlist[k].TargetItemID;
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(itemid);
                    AddItemToCell(item, count);
                    count++;
                }
            }
        }
        //设置cell，在cell上加装备图标，名字，材料图标，数量
        private void AddItemToCell(Item showitem, int pos)
        {
            KitBagPage kitpage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
            //配方
            MaterialItemInfo info = m_StoreTable.GetMaterialItemInfo(showitem.ID);
            Item item = Singleton<ItemFactory>.Instance.CreateItem(info.MaterialItemID);
            //卡牌图标
            UISprite icon = m_ItemCell[pos].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>();
            //卡牌背景
            UISprite quality = m_ItemCell[pos].transform.FindChild("Background").GetComponent<UISprite>();
            Singleton<UIAuxiliaryFunction>.Instance.SetCardIconAndQualityBox(icon, quality, showitem);
            //材料图标
            UISprite mater = m_ItemCell[pos].transform.parent.FindChild("Sprite_Cailiaodikuang/Sprite").GetComponent<UISprite>();

            UILabel label = m_ItemCell[pos].transform.FindChild("Background/Label").GetComponent<UILabel>();
            UILabel value = m_ItemCell[pos].transform.parent.FindChild("Sprite_Cailiaodikuang/Label_1").GetComponent<UILabel>();
            UILabel value2 = m_ItemCell[pos].transform.parent.FindChild("Sprite_Cailiaodikuang/Label_2").GetComponent<UILabel>();

            mater.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute("atlas").AttributeValue.AsString());
            mater.spriteName = item.GetAttribute("ico").AttributeValue.AsString();

            LabelColor color = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
            String str = LabelColorType.GetLabelColorValue(color);

            label.text = str + showitem.GetAttribute("name").AttributeValue.AsString();

            //材料数量
            uint count = kitpage.GetItemCountByItemId(info.MaterialItemID);
            // Shows "have / need", with "have" in white when enough and red when short, e.g. 3 of
            // 5 needed shows a red 3 then "/5". "[-]" closes the color tag that opens the value.
            if (count >= info.Count)
            {
                value.text = LabelColorType.WHITE + count + "[-]";
                value2.text = "/" + info.Count;
            }
            else
            {
                value.text = LabelColorType.RED + count + "[-]";
                value2.text = "/" + info.Count;
            }
            m_ItemCell[pos].transform.parent.gameObject.SetActive(true);
            // Storing the item ID in the name is what OnItemCellClicked parses later.
            m_ItemCell[pos].name = showitem.ID.ToString();
            // Clears the group while switching the toggle off, so the group's rules don't apply to
            // that change, and then restores the original group.
            int num = m_ItemCell[pos].group;
            m_ItemCell[pos].group = 0;
            m_ItemCell[pos].value = false;
            m_ItemCell[pos].group = num;
        }

        //点击子件显示“配方”面板
        private void OnItemCellClicked(GameObject tog)
        {
            if (tog.name != NAME_EMPTY)
            {
                m_SelectItemID = uint.Parse(tog.name);

                var item = Singleton<ItemFactory>.Instance.CreateItem(m_SelectItemID);
                if (item == null)
                {
                    return;
                }
                MaterialItemInfo info = m_StoreTable.GetMaterialItemInfo(item.ID);
                Item materialItem = Singleton<ItemFactory>.Instance.CreateItem(info.MaterialItemID);
                UILabel lvLabel = m_TipsPanel.FindChild("Sprite/Label_Level").GetComponent<UILabel>();                //使用等级
                UILabel uilabel1 = m_TipsPanel.FindChild("Sprite/Label_Jieshao").GetComponent<UILabel>();             //介绍
                UILabel uilabel2 = m_TipsPanel.FindChild("Sprite/Label_Name").GetComponent<UILabel>();                //名字
                UILabel uilabel4 = m_TipsPanel.FindChild("Sprite/Label_ZhiYe").GetComponent<UILabel>();               //职业

                UILabel uilabel5 = m_TipsPanel.FindChild("Sprite/Label_CaiLiaoName").GetComponent<UILabel>();         //兑换的道具的名字
                UILabel uilabel6 = m_TipsPanel.FindChild("Sprite/Label_CaiLiaoShu").GetComponent<UILabel>();          //物品数量
                LabelColor color = (LabelColor)materialItem.GetAttribute("itemcolor").AttributeValue.AsInt();
                string colorstr = LabelColorType.GetLabelColorValue(color);
                uilabel5.text = colorstr + materialItem.GetAttribute("name").AttributeValue.AsString();

                //材料的数量变化
                KitBagPage kitpage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
                uint count = kitpage.GetItemCountByItemId(info.MaterialItemID);
                if (count >= info.Count)
                {
                    uilabel6.text = LabelColorType.WHITE + count + "[-]" + "/" + info.Count;
                }
                else
                {
                    uilabel6.text = LabelColorType.RED + count + "[-]" + "/" + info.Count;
                }
                lvLabel.text = (item.GetAttribute("itemuselv").AttributeValue.AsInt().ToString());

                string content = (item.GetAttribute("itemtips1").AttributeValue.AsString());
                uilabel1.text = content;
                ///属性部分
                LabelColor name_color = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                string name_colorstr = LabelColorType.GetLabelColorValue(name_color);
                uilabel2.text = name_colorstr + item.GetAttribute("name").AttributeValue.AsString();


                string strZl = null;
                // Only itemprf values 100 to 103 have a text; any other value leaves the label set
                // to null.
                switch (item.GetAttribute("itemprf").AttributeValue.AsInt())
                {
                    case 100:
                        strZl = StringTable.instance.GetString(LocalStringIndex.ALLSCHOOLTYPE_CAN_USE);
                        break;
                    case 102:
                        strZl = StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);
                        break;
                    case 103:
                        strZl = StringTable.instance.GetString(LocalStringIndex.ASSASSIN);
                        break;
                    case 101:
                        strZl = StringTable.instance.GetString(LocalStringIndex.FENCER);
                        break;
                }

                uilabel4.text = strZl;
                m_TipsPanel.gameObject.SetActive(true);
                // The offset is the size of the cell's Background sprite. The tips open toward the
                // left side when the cell's screen x is in the left half of the screen.
                Vector2 vOffset;
                vOffset.x = tog.transform.FindChild("Background").GetComponent<UISprite>().width;
                vOffset.y = tog.transform.FindChild("Background").GetComponent<UISprite>().height;
                Vector3 pos = CameraMgr.instance.uiCamera.WorldToScreenPoint(tog.transform.position);
                ShowTips(tog.transform.position, vOffset, pos.x < Screen.width / 2);
            }
        }
        //显示设置tips
        private void ShowTips(Vector3 vTogglePos, Vector2 vOffset, Boolean bLeft)
        {
            GameObject kTips = m_TipsPanel.gameObject;
            UISprite kBg = m_TipsPanel.FindChild("Sprite").GetComponent<UISprite>();

            UISprite kErduoRight = m_TipsPanel.FindChild("Sprite_Erduoxia").GetComponent<UISprite>();
            UISprite kErduoLeft = m_TipsPanel.FindChild("Sprite_Erduoshang").GetComponent<UISprite>();

            Singleton<UIAuxiliaryFunction>.Instance.SetCardTipsPos(kTips, kBg, kErduoLeft, kErduoRight, vTogglePos, vOffset, m_erDuoTopY, m_erDuoBottomY, bLeft);
        }
        //兑换按钮
        private void OnExchangeButtonClick(GameObject btn)
        {
            KitBagPage kitpage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);

            // Checks run in order: material count first, then free space in the bag page the item
            // goes to, and only then the exchange request is sent. Whatever the outcome, the tips
            // panel is closed after the click.
            if (m_SelectItemID != 0)
            {
                uint materialid = m_StoreTable.GetMaterialItemInfo(m_SelectItemID).MaterialItemID;
                uint count = m_StoreTable.GetMaterialItemInfo(m_SelectItemID).Count;
                if (kitpage.GetItemCountByItemId(materialid) < count)
                {
                    UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.MATERIAL_NOT_ENOUGH));
                }
                else if (CheckBagePagePos(m_SelectItemID))
                {
                    GameClient.Instance.SelfPlayer.PlayerKitBagMgr.SendExchangeItemMsg(m_SelectItemID);
                }
                else
                {
                    UIMgr.instance.ShowToast(m_StrTable.GetString("BAGPOSITION_NOTENOUGH"));
                }
            }

            m_TipsPanel.gameObject.SetActive(false);                                //关闭UI
        }
        //关闭UI的Tips
        private void OnCloseTipsClick(GameObject btn)
        {
            m_TipsPanel.gameObject.SetActive(false);
        }
        //检查兑换给物品的包裹空间是是否够用
        private Boolean CheckBagePagePos(uint itemid)
        {
            Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemid);
            KitBagePageDefine pageid = (KitBagePageDefine)(item.GetAttribute("itempgid").AttributeValue.AsInt());
            KitBagPage kitpage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)pageid);
            switch (pageid)
            {
                case KitBagePageDefine.COMMON_KITBAG:
                    {
                        int maxsize = GameClient.Instance.SelfPlayer.Data.GetAttribute("comcellcount").AttributeValue.AsInt();
                        if (kitpage.GetPageItems().Count < maxsize)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case KitBagePageDefine.GEM_KITBAG:
                    {
                        int maxsize = GameClient.Instance.SelfPlayer.Data.GetAttribute("gemcellcount").AttributeValue.AsInt();
                        if (kitpage.GetPageItems().Count < maxsize)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case KitBagePageDefine.YUANLING_KITBAG:
                    {
                        int maxsize = GameClient.Instance.SelfPlayer.Data.GetAttribute("spicellcount").AttributeValue.AsInt();
                        if (kitpage.GetPageItems().Count < maxsize)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return true;
        }
        //人物发生变化
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "lastshoptime":
                    {
                    }
                    break;
            }
        }
        //移除物品
        private void RemoveItem(Item newitem)
        {
            if (newitem.GetAttribute("itempgid").AttributeValue.AsInt() == 1)
            {
                ClearItem();
                LoadBagItem(m_NowLeftToggleNum);
            }
        }
        //更新物品
        private void UpdataItem(Item newitem, Item oldItem)
        {
            if (newitem.GetAttribute("itempgid").AttributeValue.AsInt() == 1)
            {
                ClearItem();
                LoadBagItem(m_NowLeftToggleNum);
            }
        }

        /// <summary>
        /// Removes the same handlers Start added to the player data, the bag system and
        /// EventCenter, so none of them call into this destroyed window.
        /// </summary>
        public void OnDestroy()
        {
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= RemoveItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdataItem;
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }
    }
}
