/*
 * Runs the gem screen. It lists the equipment on the chosen equipment page, shows the three holes
 * of the selected equipment and the gem bag page, and turns button clicks into GemMgr requests.
 * Awake caches nodes and binds handlers, Start subscribes to the kit bag's obtain, remove and
 * update events and does the first Refresh, and OnDestroy unsubscribes. Any bag change rebuilds
 * all four areas, so inlays, removals and compositions show up once they reach the bag, not when
 * the button is clicked. Selection state (tab, equipment, gem, hole) lives in fields shared by the
 * refresh and click methods. The public effect methods only play visuals or redraw the resonance
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 宝石界面：选穿戴的装备（人物/化魔），在装备的三个孔上开孔、镶嵌、拆卸宝石；
    /// 宝石背包里的宝石合成、出售、整理；装备宝石共鸣。操作经GemMgr发给服务器，背包变化后刷新。
    /// 界面节点（Camera/Anchor下）：
    ///   Panel_YeQian/Toggle1|Toggle2            人物装备/化魔装备
    ///   Panel_Zhuangbei/Grid/Item               装备格子模板（Sprite_Icon, Sprite_Kuang, Label_Name）
    ///   Panel_Kong/Kong1..Kong3                 宝石孔（Sprite_Icon, Sprite_Kuang, Sprite_Suo, Label）
    ///   Panel_Beibao/Grid/Item                  宝石格子模板（Sprite_Icon, Sprite_Kuang, Label_Count）
    ///   Panel_GongMing/Label_Level, Sprite_GongMing   共鸣等级
    ///   Button_XiangQian, Button_XieXia, Button_XieXiaQuanBu, Button_HeCheng, Button_ChuShou,
    ///   Button_GongMing, Button_ZhengLi, Button_Close
    /// </summary>
    public class UIGem : UILogicBase
    {
        /// <summary>
        /// Path of this screen's UI resource.
        /// </summary>
        public static string assetUrl = "UI/UIBaoShi.zwres";

        /// <summary>
        /// Sizes m_aHole and bounds every hole loop. Holes are 0-based in code, but 1-based in the
        /// "itemhole1".."itemhole3" attribute names and in the hole numbers sent to GemMgr.
        /// </summary>
        private const int HOLE_COUNT = 3;
        private const uint ROLE_EQUIP = 1;      //人物共鸣
        private const uint HUAMO_EQUIP = 2;     //化魔共鸣

        private Transform m_kAnchor;
        private Transform m_kEquipGrid;
        private GameObject m_kEquipTemplate;
        private Transform m_kGemGrid;
        private GameObject m_kGemTemplate;
        private Transform[] m_aHole = new Transform[HOLE_COUNT];
        private UILabel m_kGongMingLevel;
        private GameObject m_kGongMingSprite;
        /// <summary>
        /// Cells cloned from the templates. Each refresh destroys all of them and rebuilds the list
        /// from scratch.
        /// </summary>
        private List<GameObject> m_kEquipCellList = new List<GameObject>();
        private List<GameObject> m_kGemCellList = new List<GameObject>();

        private GemMgr m_kGemMgr;
        private StringTable m_kStringTable;
        /// <summary>
        /// Current tab. It starts on the role page and decides both the page read (7 for huamo,
        /// otherwise 5) and which resonance level is shown.
        /// </summary>
        private uint m_uEquipType = ROLE_EQUIP;
        /// <summary>
        /// Kept by reference. RefreshEquipList looks it up again by GUID when the fresh list no
        /// longer contains this exact instance.
        /// </summary>
        private Item m_kSelectedEquip;
        /// <summary>
        /// Set by a gem cell click. It is cleared when that exact item is removed and right after
        /// an inlay request is sent.
        /// </summary>
        private Item m_kSelectedGem;
        /// <summary>
        /// 0..2 for the selected hole, or -1 for none. It is reset whenever the equipment or the
        /// tab changes.
        /// </summary>
        private int m_nSelectedHole = -1;

        void Awake()
        {
            ChangeUi(typeof(UIGem));
            m_kGemMgr = GameClient.Instance.SelfPlayer.PlayerGemMgr;
            m_kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            // Both templates are hidden and stay as children of their grids. They never enter the
            // cell lists, so ClearCells never destroys them.
            m_kAnchor = transform.FindChild("Camera/Anchor");
            m_kEquipGrid = m_kAnchor.FindChild("Panel_Zhuangbei/Grid");
            m_kEquipTemplate = m_kEquipGrid.FindChild("Item").gameObject;
            m_kEquipTemplate.SetActive(false);
            m_kGemGrid = m_kAnchor.FindChild("Panel_Beibao/Grid");
            m_kGemTemplate = m_kGemGrid.FindChild("Item").gameObject;
            m_kGemTemplate.SetActive(false);
            for (int i = 0; i < HOLE_COUNT; i++)
            {
                // Holes are found as Kong1..Kong3. Their position in m_aHole is what OnHoleClick
                // turns back into a hole number.
                m_aHole[i] = m_kAnchor.FindChild("Panel_Kong/Kong" + (i + 1));
                UIEventListener.Get(m_aHole[i].gameObject).onClick = OnHoleClick;
            }
            m_kGongMingLevel = m_kAnchor.FindChild("Panel_GongMing/Label_Level").GetComponent<UILabel>();
            m_kGongMingSprite = m_kAnchor.FindChild("Panel_GongMing/Sprite_GongMing").gameObject;

            // Both tabs share one handler, which tells them apart by node name.
            UIEventListener.Get(m_kAnchor.FindChild("Panel_YeQian/Toggle1").gameObject).onClick = OnEquipTypeClick;
            UIEventListener.Get(m_kAnchor.FindChild("Panel_YeQian/Toggle2").gameObject).onClick = OnEquipTypeClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_XiangQian").gameObject).onClick = OnXiangQianClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_XieXia").gameObject).onClick = OnXieXiaClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_XieXiaQuanBu").gameObject).onClick = OnXieXiaQuanBuClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_HeCheng").gameObject).onClick = OnHeChengClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_ChuShou").gameObject).onClick = OnChuShouClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_GongMing").gameObject).onClick = OnGongMingClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_ZhengLi").gameObject).onClick = OnZhengLiClick;
            UIEventListener.Get(m_kAnchor.FindChild("Button_Close").gameObject).onClick = OnCloseClick;

            BeginUi(gameObject);
        }

        void Start()
        {
            KitBag kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
            // Subscribed here and removed in OnDestroy. Without the removal, the bag would keep
            // calling handlers of a destroyed screen.
            kitBag.OnObtainItem += OnObtainItem;
            kitBag.OnRemovedItem += OnRemovedItem;
            kitBag.OnUpdateItem += OnUpdateItem;
            Refresh();
            // When the guide manager's check on this object's name passes, it is sent OnTaskOver
            // with the anchor path.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIGem/Camera/Anchor");
            }
        }

        void OnDestroy()
        {
            // If the player or the bag is already gone, there is nothing to unsubscribe from.
            if (GameClient.Instance.SelfPlayer == null || GameClient.Instance.SelfPlayer.Data.KitBagSys == null)
            {
                return;
            }
            KitBag kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
            kitBag.OnObtainItem -= OnObtainItem;
            kitBag.OnRemovedItem -= OnRemovedItem;
            kitBag.OnUpdateItem -= OnUpdateItem;
        }

        private void OnObtainItem(Item item)
        {
            Refresh();
        }

        private void OnRemovedItem(Item item)
        {
            // Drops the gem selection only when the removed item is that same instance, so later
            // clicks do not act on it.
            if (item == m_kSelectedGem)
            {
                m_kSelectedGem = null;
            }
            Refresh();
        }

        private void OnUpdateItem(Item item, Item oldItem)
        {
            Refresh();
        }

        #region 显示
        /// <summary>
        /// The order matters: RefreshEquipList settles m_kSelectedEquip before RefreshHoles reads
        /// it.
        /// </summary>
        private void Refresh()
        {
            RefreshEquipList();
            RefreshHoles();
            RefreshGemList();
            RefreshGongMing();
        }

        private List<Item> GetEquipList()
        {
            // HUAMO_EQUIP maps to page MAHUN_EQUIP; any other tab value maps to ROLE_EQUIP.
            uint uPage = m_uEquipType == HUAMO_EQUIP ? (uint)ItemBagType.MAHUN_EQUIP : (uint)ItemBagType.ROLE_EQUIP;
            List<Item> equipList = new List<Item>();
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(uPage);
            if (page == null)
            {
                return equipList;
            }
            List<Item> pageItems = page.GetPageItems();
            for (int i = 0; i < pageItems.Count; i++)
            {
                // Keeps only the items whose "itemtype" attribute casts to ITEM_EQUIP.
                if ((ItemSort)pageItems[i].GetAttribute("itemtype").AttributeValue.AsUInt() == ItemSort.ITEM_EQUIP)
                {
                    equipList.Add(pageItems[i]);
                }
            }
            return equipList;
        }

        private GameObject CloneCell(GameObject kTemplate, Transform kGrid, string sName)
        {
            // The clone is parented under the grid at zero position with unit scale. The grid's
            // Reposition lays the cells out afterwards.
            GameObject kCell = UnityEngine.Object.Instantiate(kTemplate) as GameObject;
            kCell.name = sName;
            kCell.transform.parent = kGrid;
            kCell.transform.localPosition = Vector3.zero;
            kCell.transform.localScale = Vector3.one;
            kCell.SetActive(true);
            return kCell;
        }

        private void ClearCells(List<GameObject> kCellList)
        {
            for (int i = 0; i < kCellList.Count; i++)
            {
                // Unity's Destroy only takes effect at the end of the frame, so each cell is
                // deactivated first to vanish at once.
                kCellList[i].SetActive(false);
                UnityEngine.Object.Destroy(kCellList[i]);
            }
            kCellList.Clear();
        }

        private void RefreshEquipList()
        {
            ClearCells(m_kEquipCellList);
            List<Item> equipList = GetEquipList();
            // The lookup by GUID can return null. In that case the next step falls back to the
            // first listed equipment, and it stays null if the list is empty.
            if (m_kSelectedEquip != null && !equipList.Contains(m_kSelectedEquip))
            {
                m_kSelectedEquip = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(m_kSelectedEquip.ItemGuid);
            }
            if (m_kSelectedEquip == null && equipList.Count > 0)
            {
                m_kSelectedEquip = equipList[0];
            }
            for (int i = 0; i < equipList.Count; i++)
            {
                Item equip = equipList[i];
                // The cell name is the GUID as text, and OnEquipClick parses it back, so the name
                // must stay numeric.
                GameObject kCell = CloneCell(m_kEquipTemplate, m_kEquipGrid, equip.ItemGuid.ToString());
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(
                    kCell.transform.FindChild("Sprite_Icon").GetComponent<UISprite>(),
                    kCell.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>(), equip);
                kCell.transform.FindChild("Label_Name").GetComponent<UILabel>().text = equip.GetAttribute("name").AttributeValue.AsString();
                // The toggle is switched on only for the cell whose Item is the same instance as
                // the selection.
                kCell.GetComponent<UIToggle>().value = equip == m_kSelectedEquip;
                UIEventListener.Get(kCell).onClick = OnEquipClick;
                m_kEquipCellList.Add(kCell);
            }
            // Runs once, after all cells have been added.
            m_kEquipGrid.GetComponent<UIGrid>().Reposition();
        }

        private void RefreshHoles()
        {
            for (int i = 0; i < HOLE_COUNT; i++)
            {
                Transform kHole = m_aHole[i];
                UISprite kIcon = kHole.FindChild("Sprite_Icon").GetComponent<UISprite>();
                UISprite kBox = kHole.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel kLabel = kHole.FindChild("Label").GetComponent<UILabel>();
                GameObject kLock = kHole.FindChild("Sprite_Suo").gameObject;
                kIcon.gameObject.SetActive(false);
                kLabel.text = string.Empty;
                // Only the selected hole's toggle is switched on, and -1 leaves all three off.
                kHole.GetComponent<UIToggle>().value = i == m_nSelectedHole;

                // Reads attribute "itemhole{i+1}". A missing attribute means the hole is not
                // opened and the lock shows. A value of 0 means it is open and empty. Any other
                // value is the GUID of the inlaid gem.
                DynamicAttribute kHoleAttribute = m_kSelectedEquip == null ? null : m_kSelectedEquip.GetAttribute("itemhole" + (i + 1));
                // With no equipment selected, no lock is shown on any hole.
                kLock.SetActive(m_kSelectedEquip != null && kHoleAttribute == null);
                if (kHoleAttribute == null || kHoleAttribute.AttributeValue.AsULong() == 0)
                {
                    continue;
                }
                // If the GUID is not found in the bag, the hole is drawn empty.
                Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(kHoleAttribute.AttributeValue.AsULong());
                if (gem == null)
                {
                    continue;
                }
                kIcon.gameObject.SetActive(true);
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(kIcon, kBox, gem);
                kLabel.text = gem.GetAttribute("name").AttributeValue.AsString();
            }
        }

        private void RefreshGemList()
        {
            ClearCells(m_kGemCellList);
            // If the gem page is missing, the grid stays empty, because the cells were already
            // cleared above.
            KitBagPage gemPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.GEM_KITBAG);
            if (gemPage == null)
            {
                return;
            }
            List<Item> gemList = gemPage.GetPageItems();
            for (int i = 0; i < gemList.Count; i++)
            {
                Item gem = gemList[i];
                GameObject kCell = CloneCell(m_kGemTemplate, m_kGemGrid, gem.ItemGuid.ToString());
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(
                    kCell.transform.FindChild("Sprite_Icon").GetComponent<UISprite>(),
                    kCell.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>(), gem);
                // Shows the stack count, which is 1 for a gem with no "itemcurcount" attribute.
                kCell.transform.FindChild("Label_Count").GetComponent<UILabel>().text = KitBagPage.GetStackCount(gem).ToString();
                kCell.GetComponent<UIToggle>().value = gem == m_kSelectedGem;
                UIEventListener.Get(kCell).onClick = OnGemClick;
                m_kGemCellList.Add(kCell);
                // The first cell of each rebuild is handed to the guide manager as
                // m_kFirstGemObject.
                if (i == 0)
                {
                    Singleton<ZwNoviceGuideMng>.Instance.m_kFirstGemObject = kCell;
                }
            }
            m_kGemGrid.GetComponent<UIGrid>().Reposition();
        }

        private void RefreshGongMing()
        {
            // The level comes from GemMgr for the current tab. The resonance sprite shows only
            // when the level is above zero.
            uint uLevel = m_uEquipType == HUAMO_EQUIP ? m_kGemMgr.HuamoResonanceLevel : m_kGemMgr.RoleResonanceLevel;
            m_kGongMingLevel.text = uLevel.ToString();
            m_kGongMingSprite.SetActive(uLevel > 0);
        }
        #endregion

        #region 点击
        private void OnEquipTypeClick(GameObject kToggle)
        {
            // "Toggle2" selects huamo and any other name selects role. Clicking the current tab
            // does nothing. Switching clears the equipment and hole selection but keeps the gem
            // selection, and the refresh then picks the first equipment.
            uint uType = kToggle.name == "Toggle2" ? HUAMO_EQUIP : ROLE_EQUIP;
            if (uType == m_uEquipType)
            {
                return;
            }
            m_uEquipType = uType;
            m_kSelectedEquip = null;
            m_nSelectedHole = -1;
            Refresh();
        }

        private void OnEquipClick(GameObject kCell)
        {
            // The GUID is read back from the cell name. GetItem may return null, leaving no
            // equipment selected. Only the holes are redrawn here.
            m_kSelectedEquip = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ulong.Parse(kCell.name));
            m_nSelectedHole = -1;
            RefreshHoles();
        }

        private void OnGemClick(GameObject kCell)
        {
            // Only records the selection; nothing is redrawn.
            m_kSelectedGem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ulong.Parse(kCell.name));
        }

        private void OnHoleClick(GameObject kHole)
        {
            if (m_kSelectedEquip == null)
            {
                return;
            }
            // The hole number comes from the clicked object's position in m_aHole, which holds the
            // hole roots bound in Awake.
            int nHole = Array.IndexOf(m_aHole, kHole.transform);
            m_nSelectedHole = nHole;
            // An unopened hole asks for confirmation first. The notice is UNLOCK_HOLE_3 for the
            // third hole and UNLOCK_HOLE_2 otherwise, and confirming sends the 1-based hole
            // number.
            if (m_kSelectedEquip.GetAttribute("itemhole" + (nHole + 1)) == null)
            {
                //未开的孔：确认后开孔
                LocalStringIndex eNotice = nHole == 2 ? LocalStringIndex.UNLOCK_HOLE_3 : LocalStringIndex.UNLOCK_HOLE_2;
                // The GUID is copied to a local, so the confirmation callback uses the equipment
                // chosen at click time even if the selection changes first.
                ulong uEquipGuid = m_kSelectedEquip.ItemGuid;
                UIMgr.instance.CallAlertWindow(m_kStringTable.GetString(eNotice), delegate
                {
                    m_kGemMgr.SendOpenEnchaseMsg(uEquipGuid, (uint)(nHole + 1));
                }, null);
            }
            // The selected hole is redrawn whether or not it was opened.
            RefreshHoles();
        }

        private void OnXiangQianClick(GameObject kButton)
        {
            // Both an equipment and a gem must be selected.
            if (m_kSelectedEquip == null || m_kSelectedGem == null)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.POSITION_NOTENOUGH));
                return;
            }
            //同类宝石只能镶一颗
            DynamicAttribute kGemSort = m_kSelectedGem.GetAttribute("itemsubtype");
            bool bHasEmptyHole = false;
            // Scans only opened holes. An empty hole (0) sets bHasEmptyHole. A filled hole's
            // "itemsubtype" is compared with the selected gem's, and a match stops with a toast.
            // If either side lacks the attribute, the comparison is skipped.
            for (int i = 0; i < HOLE_COUNT; i++)
            {
                DynamicAttribute kHole = m_kSelectedEquip.GetAttribute("itemhole" + (i + 1));
                if (kHole == null)
                {
                    continue;
                }
                if (kHole.AttributeValue.AsULong() == 0)
                {
                    bHasEmptyHole = true;
                    continue;
                }
                Item inlaid = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(kHole.AttributeValue.AsULong());
                DynamicAttribute kInlaidSort = inlaid == null ? null : inlaid.GetAttribute("itemsubtype");
                if (kGemSort != null && kInlaidSort != null && kGemSort.AttributeValue.AsUInt() == kInlaidSort.AttributeValue.AsUInt())
                {
                    UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.HAVE_SAMETYPE_GEM));
                    return;
                }
            }
            // With no empty opened hole, nothing is sent. The request carries only the two GUIDs,
            // so no hole is chosen here.
            if (!bHasEmptyHole)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.POSITION_NOTENOUGH));
                return;
            }
            m_kGemMgr.SendStoneEnchaseMsg(m_kSelectedEquip.ItemGuid, m_kSelectedGem.ItemGuid);
            // The gem selection is cleared as soon as the request is sent, before any reply
            // arrives.
            m_kSelectedGem = null;
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        private void OnXieXiaClick(GameObject kButton)
        {
            // Needs an equipment and a hole selection.
            if (m_kSelectedEquip == null || m_nSelectedHole < 0)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.EQUIP_NOGEM));
                return;
            }
            // The selected hole must be opened and filled. The request then sends its 1-based
            // number.
            DynamicAttribute kHole = m_kSelectedEquip.GetAttribute("itemhole" + (m_nSelectedHole + 1));
            if (kHole == null || kHole.AttributeValue.AsULong() == 0)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.EQUIP_NOGEM));
                return;
            }
            m_kGemMgr.SendStoneTeardDownMsg2(m_kSelectedEquip.ItemGuid, (uint)(m_nSelectedHole + 1));
        }

        private void OnXieXiaQuanBuClick(GameObject kButton)
        {
            if (m_kSelectedEquip == null)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.EQUIP_NOGEM));
                return;
            }
            // Only checks that an equipment is selected, not its holes. The bool argument is
            // passed as true.
            m_kGemMgr.SendStoneTeardDownMsg1(m_kSelectedEquip.ItemGuid, true);
        }

        private void OnHeChengClick(GameObject kButton)
        {
            if (m_kSelectedGem == null)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.GEMNUM_NOTENOUGH));
                return;
            }
            // Sends the gem's item ID, not its GUID.
            m_kGemMgr.SendBuildStoneMsg(m_kSelectedGem.ID);
        }

        private void OnChuShouClick(GameObject kButton)
        {
            if (m_kSelectedGem == null)
            {
                return;
            }
            // The GUID is copied before confirmation, so clearing or changing m_kSelectedGem
            // meanwhile does not change which gem is sold.
            ulong uGemGuid = m_kSelectedGem.ItemGuid;
            UIMgr.instance.CallAlertWindow(m_kStringTable.GetString(LocalStringIndex.WHETHER_SELL), delegate
            {
                m_kGemMgr.SendSellGemMsg(uGemGuid);
            }, null);
        }

        private void OnGongMingClick(GameObject kButton)
        {
            // The tab is copied for the callback. GemResonMoney is called with it before the two
            // cost getters are read, and the notice is formatted as "label money/second cost".
            uint uType = m_uEquipType;
            m_kGemMgr.GemResonMoney(uType);
            string sNotice = string.Format("{0} {1}/{2}", m_kStringTable.GetString(LocalStringIndex.LEVELUP_COST),
                m_kGemMgr.GetCostMoney(), m_kGemMgr.GetCostInGot());
            UIMgr.instance.CallAlertWindow(sNotice, delegate
            {
                m_kGemMgr.SendResonMsg(uType);
            }, null);
        }

        private void OnZhengLiClick(GameObject kButton)
        {
            // The display updates later through the bag events, not here.
            m_kGemMgr.SendTidyGemBagMsg();
        }

        private void OnCloseClick(GameObject kButton)
        {
            UIMgr.instance.CloseUi<UIGem>();
        }
        #endregion

        #region 特效（GemMgr收到回应后发来）
        private void PlayEffectAt(string sEffectPath, Transform kNode)
        {
            // Loads the effect under the node. Once loaded, the effect is activated and destroyed
            // after 2 seconds.
            LoadEffect(sEffectPath, kNode.gameObject, delegate(GameObject kEffect)
            {
                kEffect.SetActive(true);
                UnityEngine.Object.Destroy(kEffect, 2f);
            });
        }

        //合成成功
        public void PlayHeChengEffect()
        {
            PlayEffectAt(GameConfig.EFFECT_BAOSHI_001, m_kGemGrid);
        }

        //镶嵌成功：孔上播特效
        public void PlayXiangQianEffect(uint uHole)
        {
            // uHole is treated as a 0-based index: 0..2 play the effect at that hole, and any
            // other value is ignored.
            if (uHole < HOLE_COUNT)
            {
                PlayEffectAt(GameConfig.EFFECT_BAOSHI_XIANGQIAN, m_aHole[uHole]);
            }
        }

        //共鸣成功
        public void PlayGongMingEffect()
        {
            PlayEffectAt(GameConfig.EFFECT_BAOSHIGONGMING, m_kGongMingSprite.transform);
        }

        //共鸣等级刷新后
        public void ShowGongMingPanelSprite()
        {
            // Redraws only the resonance level and sprite, not the lists or holes.
            RefreshGongMing();
        }
        #endregion
    }
}
