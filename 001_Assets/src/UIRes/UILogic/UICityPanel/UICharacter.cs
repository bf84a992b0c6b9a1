/*
 * Runs the character panel. Awake finds the fixed nodes, hides the two cell templates and wires
 * the page and close buttons. Start subscribes to bag, attribute and combat-power events and
 * builds every view once, and OnDestroy removes the same handlers. Each change event rebuilds the
 * affected views wholesale, destroying the old cells and cloning the templates again instead of
 * patching single cells. Cells are named with their item GUID, which OnItemClick parses back to
 * look the item up; the clicked item is remembered for the tip button handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 人物界面：角色信息（名字、等级、战力、主要属性）、身上的装备、背包（普通/宝石包裹页）。
    /// 点物品弹出物品提示（TipsMgr），按物品种类可使用（KitBagMgr）、打造（图纸）、出售。
    /// 界面节点（Camera/Anchor下）：
    ///   Panel_Info（Label_Name, Label_Level, Label_ZhanLi, Label_属性名…）
    ///   Panel_Zhuangbei/Grid/Item        装备格子模板（Sprite_Icon, Sprite_Kuang）
    ///   Panel_Beibao/Panel_YeQian/Toggle1|Toggle2   普通包裹/宝石包裹
    ///   Panel_Beibao/Grid/Item           物品格子模板（Sprite_Icon, Sprite_Kuang, Label_Count）
    ///   Panel_Beibao/Label_Count         已用格子/格子数
    ///   Button_Close
    /// </summary>
    public class UICharacter : UILogicBase
    {
        /// <summary>
        /// Static path of the panel's resource, readable before any instance exists.
        /// </summary>
        public static string assetUrl = "UI/UIRenWu.zwres";

        //界面上显示的属性
        private static readonly string[] ATTRIBUTE_NAMES = { "hpmax", "phyatk", "magatk", "phydef", "magdef", "strength", "intellect", "peerless" };

        private Transform m_kInfo;
        private Transform m_kEquipGrid;
        private GameObject m_kEquipTemplate;
        private Transform m_kBagGrid;
        private GameObject m_kBagTemplate;
        private UILabel m_kBagCountLabel;
        private List<GameObject> m_kEquipCellList = new List<GameObject>();
        private List<GameObject> m_kBagCellList = new List<GameObject>();
        /// <summary>
        /// Bag page being shown; starts on the common page and switches through the two toggles.
        /// </summary>
        private KitBagePageDefine m_eBagPage = KitBagePageDefine.COMMON_KITBAG;
        /// <summary>
        /// Item whose tip is open. The use, build and sell handlers act on it, and OnRemovedItem
        /// clears it when that item leaves the bag.
        /// </summary>
        private Item m_kTipsItem;
        private StringTable m_kStringTable;

        void Awake()
        {
            ChangeUi(typeof(UICharacter));
            m_kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            Transform kAnchor = transform.FindChild("Camera/Anchor");
            m_kInfo = kAnchor.FindChild("Panel_Info");
            m_kEquipGrid = kAnchor.FindChild("Panel_Zhuangbei/Grid");
            m_kEquipTemplate = m_kEquipGrid.FindChild("Item").gameObject;
            // Templates stay inactive and are never listed as cells; AddCell activates each clone
            // it makes.
            m_kEquipTemplate.SetActive(false);
            m_kBagGrid = kAnchor.FindChild("Panel_Beibao/Grid");
            m_kBagTemplate = m_kBagGrid.FindChild("Item").gameObject;
            m_kBagTemplate.SetActive(false);
            m_kBagCountLabel = kAnchor.FindChild("Panel_Beibao/Label_Count").GetComponent<UILabel>();
            // Both toggles share one handler, which tells them apart by node name.
            UIEventListener.Get(kAnchor.FindChild("Panel_Beibao/Panel_YeQian/Toggle1").gameObject).onClick = OnBagPageClick;
            UIEventListener.Get(kAnchor.FindChild("Panel_Beibao/Panel_YeQian/Toggle2").gameObject).onClick = OnBagPageClick;
            UIEventListener.Get(kAnchor.FindChild("Button_Close").gameObject).onClick = OnCloseClick;
            BeginUi(gameObject);
        }

        void Start()
        {
            // Runs after Awake, so the node fields that the refresh methods read are already set
            // when the first refresh happens.
            PlayerData kData = GameClient.Instance.SelfPlayer.Data;
            kData.KitBagSys.OnObtainItem += OnObtainItem;
            kData.KitBagSys.OnRemovedItem += OnRemovedItem;
            kData.KitBagSys.OnUpdateItem += OnUpdateItem;
            kData.OnAttributeChanged += OnAttributeChanged;
            GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower += OnPlayerCombatPower;
            RefreshInfo();
            RefreshEquip();
            RefreshBag();
            // When ZwNoviceGuideMng's check passes for this object's name, OnTaskOver is called
            // with the panel's anchor path.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UICharacter/Camera/Anchor");
            }
        }

        void OnDestroy()
        {
            // With no own player or no bag system there is nothing to unsubscribe from, and
            // reading through them would throw.
            if (GameClient.Instance.SelfPlayer == null || GameClient.Instance.SelfPlayer.Data.KitBagSys == null)
            {
                return;
            }
            PlayerData kData = GameClient.Instance.SelfPlayer.Data;
            kData.KitBagSys.OnObtainItem -= OnObtainItem;
            kData.KitBagSys.OnRemovedItem -= OnRemovedItem;
            kData.KitBagSys.OnUpdateItem -= OnUpdateItem;
            kData.OnAttributeChanged -= OnAttributeChanged;
            GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower -= OnPlayerCombatPower;
        }

        #region 数据变化
        private void OnObtainItem(Item item)
        {
            RefreshEquip();
            RefreshBag();
        }

        private void OnRemovedItem(Item item)
        {
            // If the removed item is the one whose tip is open, the tip closes and the item is
            // forgotten, so its buttons cannot act on it.
            if (item == m_kTipsItem)
            {
                TipsMgr.instance.Close();
                m_kTipsItem = null;
            }
            RefreshEquip();
            RefreshBag();
        }

        private void OnUpdateItem(Item item, Item oldItem)
        {
            RefreshEquip();
            RefreshBag();
            // An item update redraws the info panel as well, unlike obtaining or removing an item.
            RefreshInfo();
        }

        private void OnAttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            RefreshInfo();
        }

        //战力在属性重算之后算出（等级、技能、装备变化的下一帧），此时属性与战力都已是新值
        private void OnPlayerCombatPower(uint uCombatPower)
        {
            RefreshInfo();
        }
        #endregion

        #region 显示
        private void RefreshInfo()
        {
            PlayerData kData = GameClient.Instance.SelfPlayer.Data;
            // Labels are looked up by child name on every refresh, so the prefab must keep names
            // such as Label_Name and Label_Level.
            m_kInfo.FindChild("Label_Name").GetComponent<UILabel>().text = kData.GetAttribute("name").AttributeValue.AsString();
            m_kInfo.FindChild("Label_Level").GetComponent<UILabel>().text = kData.GetAttribute("level").AttributeValue.AsString();
            m_kInfo.FindChild("Label_ZhanLi").GetComponent<UILabel>().text = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower.ToString();
            for (int i = 0; i < ATTRIBUTE_NAMES.Length; i++)
            {
                // A computed attribute that is missing shows 0. Each label must be named Label_
                // plus the attribute key, for example Label_phyatk.
                Variable kValue = kData.GetComputePlayerAttribute(ATTRIBUTE_NAMES[i]);
                m_kInfo.FindChild("Label_" + ATTRIBUTE_NAMES[i]).GetComponent<UILabel>().text = kValue == null ? "0" : kValue.AsInt().ToString();
            }
        }

        private GameObject AddCell(GameObject kTemplate, Transform kGrid, Item item, List<GameObject> kCellList)
        {
            // The clone copies the inactive template, so the SetActive(true) below is what makes
            // the cell visible.
            GameObject kCell = UnityEngine.Object.Instantiate(kTemplate) as GameObject;
            // The GUID as the name is how OnItemClick finds the item again; for example, GUID 1234
            // gives a cell named 1234.
            kCell.name = item.ItemGuid.ToString();
            // Parenting first, then setting local position and scale, puts the cell at the grid
            // origin at unit scale until UIGrid.Reposition places it.
            kCell.transform.parent = kGrid;
            kCell.transform.localPosition = Vector3.zero;
            kCell.transform.localScale = Vector3.one;
            kCell.SetActive(true);
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(
                kCell.transform.FindChild("Sprite_Icon").GetComponent<UISprite>(),
                kCell.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>(), item);
            UIEventListener.Get(kCell).onClick = OnItemClick;
            kCellList.Add(kCell);
            return kCell;
        }

        private void ClearCells(List<GameObject> kCellList)
        {
            for (int i = 0; i < kCellList.Count; i++)
            {
                // Destroy only takes effect at the end of the frame, so deactivating first hides
                // old cells at once instead of leaving them until then.
                kCellList[i].SetActive(false);
                UnityEngine.Object.Destroy(kCellList[i]);
            }
            kCellList.Clear();
        }

        private void RefreshEquip()
        {
            ClearCells(m_kEquipCellList);
            // The worn equipment comes from the EQUIP_DISPLAY page, looked up by KitBagType rather
            // than by the page enum used for the bag.
            KitBagPage kPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)KitBagType.EQUIP_DISPLAY);
            if (kPage != null)
            {
                List<Item> kItems = kPage.GetPageItems();
                for (int i = 0; i < kItems.Count; i++)
                {
                    // the page also holds the gems inlaid in the worn items (their values count with the page)
                    if ((ItemSort)kItems[i].GetAttribute("itemtype").AttributeValue.AsUInt() == ItemSort.ITEM_EQUIP)
                    {
                        AddCell(m_kEquipTemplate, m_kEquipGrid, kItems[i], m_kEquipCellList);
                    }
                }
            }
            // Reposition runs even when the page is missing, so the cleared grid is still laid
            // out.
            m_kEquipGrid.GetComponent<UIGrid>().Reposition();
        }

        private void RefreshBag()
        {
            ClearCells(m_kBagCellList);
            KitBag kKitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
            KitBagPage kPage = kKitBag.GetPage(m_eBagPage);
            int nUsed = 0;
            if (kPage != null)
            {
                List<Item> kItems = kPage.GetPageItems();
                // The used count is item entries on the page, not stacked quantities; for example,
                // three stacks of 10 show 3/max.
                nUsed = kItems.Count;
                for (int i = 0; i < kItems.Count; i++)
                {
                    GameObject kCell = AddCell(m_kBagTemplate, m_kBagGrid, kItems[i], m_kBagCellList);
                    // Each bag cell also shows its stack count; equipment cells have no count
                    // label set.
                    kCell.transform.FindChild("Label_Count").GetComponent<UILabel>().text = KitBagPage.GetStackCount(kItems[i]).ToString();
                }
            }
            // A missing page shows 0 used over that page's maximum.
            m_kBagCountLabel.text = string.Format("{0}/{1}", nUsed, kKitBag.GetBagMaxCount(m_eBagPage));
            m_kBagGrid.GetComponent<UIGrid>().Reposition();
        }
        #endregion

        #region 点击
        private void OnBagPageClick(GameObject kToggle)
        {
            // Any toggle not named Toggle2 selects the common page.
            m_eBagPage = kToggle.name == "Toggle2" ? KitBagePageDefine.GEM_KITBAG : KitBagePageDefine.COMMON_KITBAG;
            RefreshBag();
        }

        //物品提示：装备只看，图纸可打造，宝石可出售，其他物品可使用、出售
        private void OnItemClick(GameObject kCell)
        {
            // The cell name is parsed back into the GUID; if the item has left the bag since the
            // refresh, the click is ignored.
            Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ulong.Parse(kCell.name));
            if (item == null)
            {
                return;
            }
            // Stored before the tip opens, so the button callbacks can find it.
            m_kTipsItem = item;
            ItemSort eSort = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
            switch (eSort)
            {
                // Equipment uses the tip overload with no action callbacks, so it can only be
                // viewed.
                case ItemSort.ITEM_EQUIP:
                    TipsMgr.instance.ShowTips(item, kCell.transform);
                    break;
                case ItemSort.ITEM_DRAWING:
                    TipsMgr.instance.ShowTips(TipsType.Drawing, item, kCell.transform, OnBuildClick);
                    break;
                case ItemSort.ITEM_GEM:
                    TipsMgr.instance.ShowTips(TipsType.GemBag, item, kCell.transform, OnSellClick);
                    break;
                default:
                    TipsMgr.instance.ShowTips(TipsType.General, item, kCell.transform, OnUseClick, OnSellClick);
                    break;
            }
        }

        private void OnUseClick(GameObject kButton)
        {
            // The tip closes first in each handler, even when nothing else follows.
            TipsMgr.instance.Close();
            if (m_kTipsItem == null)
            {
                return;
            }
            // A missing itemuselv attribute counts as level 0, so any player passes. For example,
            // with item level 30 and player level 25 the toast shows and nothing is sent.
            uint uUseLevel = m_kTipsItem.GetAttribute("itemuselv") == null ? 0 : m_kTipsItem.GetAttribute("itemuselv").AttributeValue.AsUInt();
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < uUseLevel)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.USELEVEL_LIMIT));
                return;
            }
            // Only the request is sent here; the panel redraws when the bag raises its item
            // events.
            GameClient.Instance.SelfPlayer.PlayerKitBagMgr.SendUseItemRequest(m_kTipsItem.ItemGuid);
        }

        private void OnBuildClick(GameObject kButton)
        {
            TipsMgr.instance.Close();
            if (m_kTipsItem == null)
            {
                return;
            }
            // Passes the item's ID, not its ItemGuid, to UIBuildEquipment.ShowDrawingInfo,
            // creating that panel if needed.
            UIMgr.instance.CreateAndSendMessage<UIBuildEquipment, uint>("ShowDrawingInfo", m_kTipsItem.ID);
        }

        private void OnSellClick(GameObject kButton)
        {
            TipsMgr.instance.Close();
            if (m_kTipsItem == null)
            {
                return;
            }
            // No itemprice attribute means the item cannot be sold: a notice shows and nothing is
            // sent.
            if (m_kTipsItem.GetAttribute("itemprice") == null)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.STONE_SELL_NOTICE));
                return;
            }
            // The GUID is copied to a local before the confirm dialog opens, so confirming sells
            // the item chosen now even if m_kTipsItem changes or is cleared while the dialog is
            // open.
            ulong uItemGuid = m_kTipsItem.ItemGuid;
            UIMgr.instance.CallAlertWindow(m_kStringTable.GetString(LocalStringIndex.SELL_ITEM_NOTICE), delegate
            {
                C2S_SellItem kMsg = new C2S_SellItem();
                kMsg.uGuid = uItemGuid;
                NetWorkMgr.NetWork.SendNetMessage<C2S_SellItem>(kMsg);
                // The coin sound plays as the sell message goes out, before any reply arrives.
                SoundManager.instance.PlaySoundEffect("CoinDropSound");
            }, null);
        }

        private void OnCloseClick(GameObject kButton)
        {
            UIMgr.instance.CloseUi<UICharacter>();
        }
        #endregion
    }
}
