/*
 * Shows a quick-buy grid for one resource type. Awake finds the panels, the ten item toggles and
 * the currency labels, raises panel depths, wires clicks and subscribes to player attribute
 * changes. LoadItem then picks the resource shown, fills cells from the store table's quick-buy
 * items keyed by slot and hides unused cells. Clicking a filled cell opens a confirm dialog.
 * Confirming checks the price against gold, or gold plus silver, and for some types a free
 * bag-page-1 cell, then sends SendQuickBuyRequest. m_QuickBuyUIChanged gets true in Awake and
 * false on close or destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    class UIQuickBuy : UILogicBase
    {
        public UIQuickBuy()
        {

        }

        public static string assetUrl = "UI/UIkuaisugoumai.zwres";

        private Transform m_MainPanel;
        private Transform m_GeZiPanel;
        private Transform m_DiBanPanel;
        private Transform m_XiuWeiTrans;
        private Transform m_JinBiTrans;
        /// <summary>
        /// One toggle per grid slot. Each toggle's GameObject name holds its slot number as text,
        /// with "0" marking an empty cell.
        /// </summary>
        private UIToggle[] m_ItemCell;
        private UILabel m_JinBiLab;
        private UILabel m_JinYuanBaoLab;
        private UILabel m_YinYuanBaoLab;
        private UILabel m_XiuWeiLab;
        private UISprite m_ChangeSpr;
        /// <summary>
        /// Slot of the last clicked cell, used by OnQueDingFunc as the key into m_BuyItemInfoDic.
        /// </summary>
        private uint m_SelectOrder;
        private StringTable m_StrTable;
        private NPCStoreTable m_StoreTable;
        /// <summary>
        /// Maps a 1-based slot number to its item info. Each LoadItem call replaces the whole map.
        /// </summary>
        private Dictionary<uint, QuickBuyItemInfo> m_BuyItemInfoDic = new Dictionary<uint, QuickBuyItemInfo>();
        private QuickBuyType m_BuyType;
        /// <summary>
        /// Player attribute whose count fills m_JinBiLab. It is set by SetSelectRes and stays null
        /// until then.
        /// </summary>
        private string m_ChangeName;
        /// <summary>
        /// Toggle clicked last. SetTogEffect unchecks it when the dialog is confirmed, and the same
        /// method is passed to CallAlertWindow as the dialog's other callback.
        /// </summary>
        private GameObject m_NowClickGo;
        /// <summary>
        /// Matches QuickBuyItemInfo.MoneyType. A 1 is checked against gold, a 2 against gold plus
        /// silver, and any other value does nothing on confirm.
        /// </summary>
        private enum MoneyType
        { 
            GOLD=1,
            SILVER,
            GAMEMONEY,
        }
        void Awake()
        {
            ChangeUi(typeof(UIQuickBuy));
            if (QuickBuyMgr.instance.m_QuickBuyUIChanged != null)
            {
                QuickBuyMgr.instance.m_QuickBuyUIChanged(true);
            }
            //设置UI层级 
            gameObject.GetComponent<UIPanel>().depth = 1;
            // GetComponentsInChildren includes this object and inactive children, so every panel
            // is raised by 100. Example: the root, just set to depth 1, ends at 101, and a child
            // at 3 ends at 103.
            UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>(true);
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].depth += 100;
            }

            m_StoreTable = Singleton<DataTableMgr>.Instance.GetDataTable<NPCStoreTable>(DataTableName.NPC_STORE_TABLE);
            m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_MainPanel = transform.FindChild("Camera/Anchor");
            m_GeZiPanel = m_MainPanel.FindChild("Panel_Bag/GameObject");
            m_DiBanPanel = m_MainPanel.FindChild("Panel_Di");
            m_XiuWeiTrans = m_DiBanPanel.FindChild("GameObject_Xiuwei");
            m_JinBiTrans = m_DiBanPanel.FindChild("GameObject_Jinbi");
            m_ChangeSpr = m_JinBiTrans.FindChild("Sprite_Jinbi_Di/Sprite").GetComponent<UISprite>();
            // The XiuWei group is hidden here and nothing in this class shows it again.
            m_XiuWeiTrans.gameObject.SetActive(false);
            m_JinBiLab = m_JinBiTrans.FindChild("Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_JinYuanBaoLab = m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_YinYuanBaoLab = m_DiBanPanel.FindChild("GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();          
            m_XiuWeiLab = m_XiuWeiTrans.FindChild("Sprite_Jinbi_Di/Label").GetComponent<UILabel>();

            // Every cell starts named "0", so clicks on cells LoadItem leaves empty are ignored by
            // OnItemCellClick.
            m_ItemCell = new UIToggle[10];
            for (int i = 0; i < 10;i++ )
            {
                m_ItemCell[i] = m_GeZiPanel.FindChild("GameObject_" + (i + 1) + "/Toggle_1").GetComponent<UIToggle>();              
                m_ItemCell[i].name = "0";
                UIEventListener.Get(m_ItemCell[i].gameObject).onClick += OnItemCellClick;
            }
           
            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnJinYuanBaoClick;
          
            // Paired with the removal in OnDestroy.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            
            BeginUi(gameObject);
        }

        private void SetResCountPanel()
        {
            // Before any SetSelectRes call, m_ChangeName is null and only the gold and silver
            // labels are filled.
            if (m_ChangeName != null)
            {
                ulong changeCount = GameClient.Instance.SelfPlayer.Data.GetAttribute(m_ChangeName).AttributeValue.AsULong();
                m_JinBiLab.text = MiscUtils.ProduceLargeNumberString(changeCount);
            }

            ulong moneyCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
            m_JinYuanBaoLab.text = MiscUtils.ProduceLargeNumberString(moneyCount);

            ulong silverCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
            m_YinYuanBaoLab.text = MiscUtils.ProduceLargeNumberString(silverCount);
        }

        void Update()
        {
        }

        /// <summary>
        /// Opens the recharge window unless it is already open.
        /// </summary>
        private void OnJinYuanBaoClick(GameObject btn)
        {
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }

        public void LoadItem(QuickBuyType BuyType)
        {
            // SetSelectRes runs first so the resource label matches BuyType before the cells are
            // filled.
            SetSelectRes(BuyType);           
  
            m_BuyType = BuyType;
            m_BuyItemInfoDic =  m_StoreTable.GetQuickBuyItems(BuyType);
            string buyIconName = null;
            // Only MONEY and SKILLPOINT activate the m_JinBiTrans group. A type with no case
            // leaves buyIconName null, so each cell below takes its icon and atlas from the item
            // template.
            switch (BuyType)
            {
                 
                case QuickBuyType.MONEY:
                    buyIconName = IconName.Money;
                    m_JinBiTrans.gameObject.SetActive(true);
                    break;
                case QuickBuyType.SKILLPOINT:
                    buyIconName = IconName.SkillPoint;
                    m_JinBiTrans.gameObject.SetActive(true);
                    break;
                case QuickBuyType.ZHENYUAN:
                    buyIconName = IconName.ZhenYuan;
                    break;
                case QuickBuyType.BLUEXUANJING:
                    buyIconName = IconName.BLUEXUANJING;
                    break;
                case QuickBuyType.GREENXUANJING:
                    buyIconName = IconName.GREENXUANJING;
                    break; 
                case QuickBuyType.PURPLEXUANJING:
                    buyIconName = IconName.PURPLEXUANJING;
                    break;
                case QuickBuyType.WHITEXUANJING:
                    buyIconName = IconName.WHITEXUANJING;
                    break;
            }
            // Keys are used as 1-based slot numbers from 1 to 10, and key k fills m_ItemCell[k -
            // 1].
            foreach (KeyValuePair<uint, QuickBuyItemInfo> item in m_BuyItemInfoDic)
            {
                uint cur = item.Key;                
                UISprite buySprite = m_ItemCell[cur - 1].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>();
                UISprite qualitySprite = m_ItemCell[cur - 1].transform.FindChild("Background").GetComponent<UISprite>();
                // Quality colour starts as white and is replaced below when an item template
                // exists.
                qualitySprite.color = UIAuxiliaryFunction.Instance.GetQualityBoxColor(ItemColor.WHITE, QualityBoxType.ItemQualityBox);
                buySprite.transform.gameObject.SetActive(true);
                buySprite.spriteName = buyIconName;
             
                // The price label and the currency sprite sit on the cell's parent, not under the
                // toggle.
                UILabel label = m_ItemCell[cur - 1].transform.parent.FindChild("Sprite_Cailiaodikuang/Label_1").GetComponent<UILabel>();
              
                UILabel count = m_ItemCell[cur - 1].transform.FindChild("Background/Label_Shuliang").GetComponent<UILabel>();
                UISprite imgPath = m_ItemCell[cur - 1].transform.parent.FindChild("Sprite_Cailiaodikuang/Sprite").GetComponent<UISprite>();
                label.text = item.Value.Price.ToString();
                uint iCount = item.Value.Count;
                count.text = MiscUtils.ProduceLargeNumberString(iCount);

                Transform NoneItemCountTrans = m_ItemCell[cur - 1].transform.FindChild("Background/Label");
                if (NoneItemCountTrans != null)
                {
                    NoneItemCountTrans.gameObject.SetActive(false);
                }

                // MoneyType 1 shows the gold icon and 2 the silver icon. Other values leave the
                // sprite unchanged.
                if (item.Value.MoneyType == 1u)
                {
                    imgPath.spriteName = IconName.Gold;
                }
                if (item.Value.MoneyType == 2u)
                {
                    imgPath.spriteName = IconName.Silver;
                }
                // Naming the toggle with its slot makes the cell clickable, and OnItemCellClick
                // parses the name back.
                m_ItemCell[cur - 1].name = cur.ToString();

                // BuyType in the item info serves as the item template id.
                Item tempItem = ItemFactory.Instance.GetItemTemplet(item.Value.BuyType);
                if (tempItem != null)
                { 
                    int qulity = tempItem.GetAttribute("itemcolor").AttributeValue.AsInt();
                    qualitySprite.color = UIAuxiliaryFunction.Instance.GetQualityBoxColor((ItemColor)qulity, QualityBoxType.ItemQualityBox);
                    // Only types without a fixed icon take the template's atlas and icon.
                    if (buyIconName == null)
                    {
                        buySprite.atlas = AtlasMgr.Instance.GetAtlas(tempItem.GetAttribute("atlas").AttributeValue.AsString());
                        buySprite.spriteName = tempItem.GetAttribute("ico").AttributeValue.AsString(); 
                    }
                }
            }

            // Cells from index Count upward are hidden. Example: 6 entries hide indexes 6 to 9,
            // which are slots 7 to 10. This matches only when the keys are 1 to Count with no
            // gaps.
            for (int i = m_BuyItemInfoDic.Count; i < 10;i++ )
            {
                m_ItemCell[i].transform.parent.gameObject.SetActive(false);
            }
        }

        private void SetSelectRes(QuickBuyType BuyType)
        {
            // Defaults to money. A type with no case keeps that default and leaves the sprite
            // unchanged.
            m_ChangeName = "money";
            switch (BuyType)
            {
                case QuickBuyType.MONEY:
                    m_ChangeSpr.spriteName = "zw_cz_jinbi";
                    m_ChangeName = "money";
                    break;
                case QuickBuyType.SKILLPOINT:
                    m_ChangeSpr.spriteName = "zw_cz_xiuwei";
                    m_ChangeName = "skillpoint";
                    break;
                case QuickBuyType.ZHENYUAN:
                    m_ChangeSpr.spriteName = "zw_zhenyuan";
                    m_ChangeName = PlayerAttributeNames.CurMp;
                    break;
            }
            SetResCountPanel();
        }

        private void OnItemCellClick(GameObject tog)
        {
            m_NowClickGo = tog;
            // Parses the toggle name. A "0" marks an empty cell and opens no dialog.
            uint order = uint.Parse(tog.name);
            if (order != 0)
            {
                m_SelectOrder = order;
                string message = StringTable.instance.GetString(LocalStringIndex.WHETHER_BUY_RES);
                // OnQueDingFunc runs on confirm. SetTogEffect is passed as the dialog's other
                // callback.
                UIMgr.instance.CallAlertWindow(message, OnQueDingFunc, SetTogEffect);
            }
        }

        private void OnQueDingFunc()
        {
            // The toggle is unchecked first, whatever the outcome of the purchase.
            SetTogEffect();
            // m_SelectOrder must be a key from the latest LoadItem, because the dictionary indexer
            // throws for a missing key.
            switch (m_BuyItemInfoDic[m_SelectOrder].MoneyType)
            {
                case (int)MoneyType.GOLD:
                    // The gold path compares the gold attribute alone. Only the four XUANJING
                    // types also need a free cell in bag page 1.
                    if (GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt() < m_BuyItemInfoDic[m_SelectOrder].Price)
                    {
                        UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.INGOT_NOTENOUGH));
                        break;
                    }
                    else
                    {
                        if (m_BuyType == QuickBuyType.BLUEXUANJING ||
                            m_BuyType == QuickBuyType.GREENXUANJING ||
                            m_BuyType == QuickBuyType.PURPLEXUANJING ||
                            m_BuyType == QuickBuyType.WHITEXUANJING)
                        {
                            if (CheckCommonBagePagePos())
                            {
                                GameClient.Instance.SelfPlayer.PlayerShopMgr.SendQuickBuyRequest((uint)m_BuyType, m_SelectOrder);
                            }
                            else
                            {
                                UIMgr.instance.ShowToast(m_StrTable.GetString("BAGPOSITION_NOTENOUGH"));
                            }
                        }
                        else
                        {
                            GameClient.Instance.SelfPlayer.PlayerShopMgr.SendQuickBuyRequest((uint)m_BuyType, m_SelectOrder);
                        }
                       
                    }
                    break;
                case (int)MoneyType.SILVER:
                    // The silver path compares the price with gold and silver together. Example:
                    // 300 silver and 200 gold cover a price of 450. Eight types also need a free
                    // bag cell.
                    if (GetAllYuanBao() < m_BuyItemInfoDic[m_SelectOrder].Price)
                    {
                        UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                        break;
                    }
                    else
                    {
                        if (m_BuyType == QuickBuyType.BLUEXUANJING ||
                                m_BuyType == QuickBuyType.GREENXUANJING ||
                                m_BuyType == QuickBuyType.PURPLEXUANJING ||
                                m_BuyType == QuickBuyType.WHITEXUANJING ||
                                m_BuyType == QuickBuyType.WHITE_HUNSHI ||
                                m_BuyType == QuickBuyType.GREEN_HUNSHI ||
                                m_BuyType == QuickBuyType.BLUE_HUNSHI ||
                                m_BuyType == QuickBuyType.PURPLE_HUNSHI)
                        {
                            if (CheckCommonBagePagePos())
                            {
                                GameClient.Instance.SelfPlayer.PlayerShopMgr.SendQuickBuyRequest((uint)m_BuyType, m_SelectOrder);
                            }
                            else
                            {
                                UIMgr.instance.ShowToast(m_StrTable.GetString("BAGPOSITION_NOTENOUGH"));
                            }
                        }
                        else
                        {
                            GameClient.Instance.SelfPlayer.PlayerShopMgr.SendQuickBuyRequest((uint)m_BuyType, m_SelectOrder); 
                        }
                    }
                    break;
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Sums two uint attributes. C# uint addition is unchecked by default, so a total above
        /// uint.MaxValue wraps.
        /// </summary>
        private uint GetAllYuanBao()
        {
            uint silverCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            uint goldCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            return silverCount + goldCount;
        }

        /// <summary>
        /// Reads the template's itempgid to pick a bag page, then compares that page's item count
        /// with the matching cell-count attribute for the common, gem or yuanling page. Any other
        /// page returns true.
        /// </summary>
        private bool CheckBagePagePos(uint itemid)
        {
            Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemid);
            KitBagePageDefine pageCount = (KitBagePageDefine)item.GetAttribute("itempgid").AttributeValue.AsInt();

            KitBagPage kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)pageCount);
            switch (pageCount)
            {
                case KitBagePageDefine.COMMON_KITBAG:
                    {
                        int max = GameClient.Instance.SelfPlayer.Data.GetAttribute("comcellcount").AttributeValue.AsInt();
                        if (kitBag.GetPageItems().Count < max)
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
                        int max = GameClient.Instance.SelfPlayer.Data.GetAttribute("gemcellcount").AttributeValue.AsInt();
                        if (kitBag.GetPageItems().Count < max)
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
                        int max = GameClient.Instance.SelfPlayer.Data.GetAttribute("spicellcount").AttributeValue.AsInt();
                        if (kitBag.GetPageItems().Count < max)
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

        private bool CheckCommonBagePagePos()
        {
            // Page 1 is compared with comcellcount. The result is true while a cell is free, for
            // example 39 items with 40 cells.
            KitBagPage kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
            int max = GameClient.Instance.SelfPlayer.Data.GetAttribute("comcellcount").AttributeValue.AsInt();
            if (kitBag.GetPageItems().Count < max)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void SetTogEffect()
        {
            if (m_NowClickGo != null)
            {
                // The group is set to 0 while the value is cleared and then restored, so the
                // uncheck is applied as for an ungrouped toggle.
                int groudId = m_NowClickGo.GetComponent<UIToggle>().group;
                m_NowClickGo.GetComponent<UIToggle>().group = 0;
                m_NowClickGo.GetComponent<UIToggle>().value = false;
                m_NowClickGo.GetComponent<UIToggle>().group = groudId;
            }
        }

        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            string attributeName = attribute.GetAttributeName();

            // Any listed attribute refreshes all three labels. Other attributes are ignored.
            switch (attributeName)
            {
                case "skillpoint":
                case "money":
                case "silver":
                case "gold":
                case "curmp":
                    SetResCountPanel();
                    break;              
            }
        }

        void OnDestroy()
        {    
            // Reports false to m_QuickBuyUIChanged, then removes the handler added in Awake.
            if (QuickBuyMgr.instance.m_QuickBuyUIChanged != null)
            {
                QuickBuyMgr.instance.m_QuickBuyUIChanged(false);
            }
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;   
        }

        private void OnCloseClick(GameObject btn)
        {
            // The close button reports false here too, before CloseUi.
            if (QuickBuyMgr.instance.m_QuickBuyUIChanged != null)
            {
                QuickBuyMgr.instance.m_QuickBuyUIChanged(false);
            }
            UIMgr.instance.CloseUi<UIQuickBuy>();
        }

    }
}
