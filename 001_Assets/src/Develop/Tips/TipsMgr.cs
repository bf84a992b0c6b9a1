/*
 * Builds item tooltips on several prefab panels under a Camera node, and switches on a separate
 * erduo panel of side sprites with each tip it shows. Start finds the panels, sets their depth and
 * render order, and registers the object with the UITipBase code through the static instance set
 * in Awake. ShowTips(Item, Transform) builds equipment tips: it writes colored NGUI markup for
 * base, gem and baptize stats and stores divider line counts in m_LineList, which SetLinePosition
 * reads and then clears. The TipsType overloads use TipsInfoTable to choose attribute lines and
 * buttons, then call the base PopupTip. SetTitle, SetDescribe and SetActiveNodeInStyle override
 * base hooks and write into whichever panel m_SelectPanel holds, while the string overload shows
 * plain text in the common panel.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class TipsMgr : UITipBase
    {
        /// <summary>
        /// Root 'Camera' child found in Start; all tip panels sit under Camera/UITips.
        /// </summary>
        private Transform m_MainPanel;
        /// <summary>
        /// Panel used by the TipsType overloads; Start sets its z to PANEL_POS_Z and its render
        /// queue to start at 4017.
        /// </summary>
        private Transform m_NormalPanel;
        /// <summary>
        /// Panel used by the equipment overload ShowTips(Item, Transform); its divider sprites are
        /// placed by SetLinePosition.
        /// </summary>
        private Transform m_EquipTipsPanel;
        /// <summary>
        /// Panel used by the plain-text ShowTips(string, Transform, UIWidget); its text goes into
        /// the Label_Description child.
        /// </summary>
        private Transform m_CommonPanel;
        /// <summary>
        /// Holds the four side sprites. It is also stored in the base field m_ActiveErduoPanel,
        /// which every show path switches on.
        /// </summary>
        private Transform m_ErduoPanel;
        /// <summary>
        /// Panel picked by the current ShowTips call. Title, description and divider lookups all
        /// search under it, so it must be set before they run.
        /// </summary>
        private Transform m_SelectPanel;
        /// <summary>
        /// Running line counts, one per section, where ShowTips(Item, Transform) wants a divider.
        /// SetLinePosition reads the entries in order and then clears the list, so nothing carries
        /// over to the next tip.
        /// </summary>
        private List<uint> m_LineList = new List<uint>();
        /// <summary>
        /// Local z shared by the normal, equipment and common panels in Start; the erduo panel
        /// keeps the z it already has.
        /// </summary>
        private float PANEL_POS_Z = -250f;  //UIPANEL Position z轴

        /// <summary>
        /// Set in Awake. A TipsMgr that awakes later replaces it, so instance returns the one that
        /// awoke most recently.
        /// </summary>
        private static TipsMgr _singleton = null;

        /// <summary>
        /// Path of the tips resource; it is public static, so it can be read without an instance.
        /// </summary>
        public static string assetUrl = "UI/UITips.zwres";

        private static Dictionary<string, int> s_OffsetTable;

        // Use this for initialization
        void Start()
        {
            // Every lookup below is by child path. If a path is missing, the field is null and the
            // first use of that field throws.
            m_MainPanel = this.transform.FindChild("Camera");
            m_NormalPanel = this.transform.FindChild("Camera/UITips/Panel_normal");
            m_EquipTipsPanel = this.transform.FindChild("Camera/UITips/Panel_equipment");
            m_CommonPanel = this.transform.FindChild("Camera/UITips/Panel_common");
            m_ErduoPanel = this.transform.FindChild("Camera/UITips/Panel_YeQian");
            // Base field aimed at the erduo panel; the show methods switch it on together with the
            // chosen tip panel.
            m_ActiveErduoPanel = m_ErduoPanel;
            // The four side sprites are kept in base fields, found by child name under the erduo
            // panel.
            m_kLeftErDuo = m_ErduoPanel.FindChild("Sprite_Zuo");
            m_kRightErDuo = m_ErduoPanel.FindChild("Sprite_You");
            m_kTopErDuo = m_ErduoPanel.FindChild("Sprite_Shang");
            m_kBottomErDuo = m_ErduoPanel.FindChild("Sprite_Xia");


            // The three tip panels are centered in x and y and given the same z, so they share a
            // position and only the active one shows.
            m_NormalPanel.localPosition = new Vector3(0.0f, 0.0f, PANEL_POS_Z);
            m_EquipTipsPanel.localPosition = new Vector3(0.0f, 0.0f, PANEL_POS_Z);
            m_CommonPanel.localPosition = new Vector3(0.0f, 0.0f, PANEL_POS_Z);

            // With StartAt, each panel draws its widgets from the given queue. The tip panels
            // share 4017 and the erduo panel starts at 4018, so its sprites draw after them.
            m_NormalPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
            m_NormalPanel.GetComponent<UIPanel>().startingRenderQueue = 4017;
            m_EquipTipsPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
            m_EquipTipsPanel.GetComponent<UIPanel>().startingRenderQueue = 4017;
            m_CommonPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
            m_CommonPanel.GetComponent<UIPanel>().startingRenderQueue = 4017;
            m_ErduoPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
            m_ErduoPanel.GetComponent<UIPanel>().startingRenderQueue = 4018;

            // Runs through the static instance, which is already this object: Unity calls Awake
            // before Start on the same component.
            TipsMgr.instance.Initialize();
            TipsMgr.instance.BeginUi(this.gameObject);
        }

        /// <summary>
        /// Awake call
        /// </summary>
        void Awake()
        {
            // Runs before Start, so instance is set by the time Start calls through it.
            _singleton = this;
        }

        /// <summary>
        /// Return a instance of TipsMgr
        /// </summary>
        static public TipsMgr instance
        {
            get
            {
                // Returns null until some TipsMgr has awoken.
                return _singleton;
            }
        }
        //宝石属性字符串
        string GemShuXingStr(Item showgem)
        {
            // Builds the long gem label. The item subtype picks both the string-table key and the
            // attribute to read; for example, a physical gem with phyatk 25 gives the phyatk label
            // followed by '+25'.
            string AttributeValue = null;
            int SubType = showgem.GetAttribute("itemsubtype").AttributeValue.AsInt();
            // A subtype outside these seven cases leaves AttributeValue null. String concatenation
            // treats null as empty, so only the color tags are returned.
            switch (SubType)
            {
                case (int)GEM_SUBSORT.ITEM_HP:
                    AttributeValue = StringTable.instance.GetString("HP_INCREASE") + "+" + showgem.GetAttribute("hpmax").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_PHYSICAL:
                    AttributeValue = StringTable.instance.GetString("phyatk") + "+" + showgem.GetAttribute("phyatk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_MAGIC:
                    AttributeValue = StringTable.instance.GetString("magatk") + "+" + showgem.GetAttribute("magatk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_LONGRANGE:
                    AttributeValue = StringTable.instance.GetString("peeratk") + "+" + showgem.GetAttribute("peeratk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_PHYSICALDEFENSE:
                    AttributeValue = StringTable.instance.GetString("phydef") + "+" + showgem.GetAttribute("phydef").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_MAGICDEFENSE:
                    AttributeValue = StringTable.instance.GetString("magdef") + "+" + showgem.GetAttribute("magdef").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_LONGRANGEDEFENSE:
                    AttributeValue = StringTable.instance.GetString("peerdef") + "+" + showgem.GetAttribute("peerdef").AttributeValue.AsFloat();
                    break;
            }
            // Wraps the text in the light-green color code and NGUI's [-] tag, which ends that
            // color.
            return LabelColorType.LIGHTGREEN + AttributeValue + "[-]";
        }


        //宝石属性简化字符串
        string GemShuXingShortStr(Item showgem)
        {
            // Same subtype mapping as GemShuXingStr but with the short LocalStringIndex labels;
            // the equipment tip uses this form for socketed gems.
            string AttributeValue = null;
            int SubType = showgem.GetAttribute("itemsubtype").AttributeValue.AsInt();
            switch (SubType)
            {
                case (int)GEM_SUBSORT.ITEM_HP:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.HP_INCREASE_SHORT) + "+" + showgem.GetAttribute("hpmax").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_PHYSICAL:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.PHYATK_SHORT) + "+" + showgem.GetAttribute("phyatk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_MAGIC:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.MAGATK_SHORT) + "+" + showgem.GetAttribute("magatk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_LONGRANGE:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showgem.GetAttribute("peeratk").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_PHYSICALDEFENSE:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.PHYDEF_SHORT) + "+" + showgem.GetAttribute("phydef").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_MAGICDEFENSE:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.MAGDEF_SHORT) + "+" + showgem.GetAttribute("magdef").AttributeValue.AsFloat();
                    break;
                case (int)GEM_SUBSORT.ITEM_LONGRANGEDEFENSE:
                    AttributeValue = StringTable.instance.GetString(LocalStringIndex.PEERDEF_SHORT) + "+" + showgem.GetAttribute("peerdef").AttributeValue.AsFloat();
                    break;
            }
            return LabelColorType.LIGHTGREEN + AttributeValue + "[-]";
        }


        /// <summary>
        /// Attribute keys tried by GetYuanLingInfo. Each key is also passed to the string table, so
        /// every entry needs a matching string there.
        /// </summary>
        string[] ads = new string[]{"hpmax","phyatk","phydef","magatk","magdef","peeratk","peerdef","erupt","tenacity",
                                    "penetration","shield","hit","jouk"};

        string GetYuanLingInfo(Item showitem)
        {
            string Attributedesc = null;
            for (int i = 0; i < ads.Length; i++)
            {
                // Keys the item does not have are skipped; a match builds 'label+value' from the
                // string table and the raw attribute string.
                if (showitem.GetAttribute(ads[i]) != null)
                {
                    Attributedesc = StringTable.instance.GetString(ads[i]);
                    Attributedesc = Attributedesc + "+" + showitem.GetAttribute(ads[i]).AttributeValue.AsString();
                }
            }
            // If no key matched, Attributedesc is still null and the result is just the
            // light-green tags.
            return LabelColorType.LIGHTGREEN + Attributedesc + "[-]";
        }

        string GetYuanLingExp(Item showitem)
        {
            int itemcolor = showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
            int itemlevel = showitem.GetAttribute("level").AttributeValue.AsInt();

            // Highest level in SpiritMapTable for this item color. Once the item's level reaches
            // it, the exp text becomes '-/-'.
            uint maxPowerLevel = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetMaxLevel(itemcolor);

            // C# widens the int level and the uint max to long here, so the comparison is exact
            // even for a negative level.
            if (itemlevel >= maxPowerLevel)
            {
                return "-/-";
            }

            // Otherwise the text is current exp over needed exp; for example, itemexp 120 and a
            // table value of 300 give '120/300'.
            string curexp = showitem.GetAttribute("itemexp").AttributeValue.AsUInt().ToString();
            uint maxexp = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetUpgradeNeedExp(itemcolor, itemlevel);
            string Attributedesc = curexp + "/" + maxexp.ToString();
            return Attributedesc;
        }


        /// <summary>
        /// Returns one description line. If the item has an attribute named AttributeName, its raw
        /// value is used; otherwise AttributeName is treated as a key handled by the switch below.
        /// Null means the line has nothing to show.
        /// </summary>
        string GetInfoStr(int buttoncnum, Item ShowItem, string AttributeName)
        {
            string Attributedesc = null;
            if (ShowItem.GetAttribute(AttributeName) != null)
            {
                Attributedesc = ShowItem.GetAttribute(AttributeName).AttributeValue.AsString();
                // With two buttons, a value shorter than 10 chars gets ceil((10 - length) * 2.5)
                // spaces, because the loop runs while n is below a fractional bound. A 4-char
                // value gets 15 spaces and a 7-char one gets 8 (n runs 0 to 7 while below 7.5).
                if (buttoncnum == 2)
                {
                    int m = Attributedesc.Length;
                    if (m < 10)
                    {
                        for (int n = 0; n < ((10 - m) * 2.5); n++)
                        {
                            Attributedesc += " ";
                        }
                    }
                }
                // With three buttons the base is 15 chars, counted the same way, so a 5-char value
                // gets 25 spaces. Any other button count leaves the value unpadded.
                if (buttoncnum == 3)
                {
                    int m = Attributedesc.Length;
                    if (m < 15)
                    {
                        for (int n = 0; n < ((15 - m) * 2.5); n++)
                        {
                            Attributedesc += " ";
                        }
                    }
                }
            }
            else
            {
                switch (AttributeName)
                {
                    // Shown only when the item has itemprice: the SELL_PRICE label, the price,
                    // then a literal currency suffix, all in gold.
                    case "SELL_PRICE":
                        if (ShowItem.GetAttribute("itemprice") != null)
                        {
                            Attributedesc = LabelColorType.GOLDEN + StringTable.instance.GetString("SELL_PRICE") + ShowItem.GetAttribute("itemprice").AttributeValue.AsString() + "金币[-]";
                        }
                        break;
                    case "NEED_LEVEL":
                        // Compares the local player's level with itemuselv. A player below the
                        // requirement sees the line in red; for example, level 18 against 20.
                        uint selflv = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
                        uint needlv = ShowItem.GetAttribute("itemuselv").AttributeValue.AsUInt();
                        if (selflv < needlv)
                        {
                            Attributedesc = LabelColorType.RED + StringTable.instance.GetString("NEED_LEVEL") + needlv.ToString() + "[-]";
                        }
                        else
                        {
                            Attributedesc = StringTable.instance.GetString("NEED_LEVEL") + needlv.ToString();
                        }
                        break;
                    case "NEED_PLAYERTYPE":
                        int playertype = ShowItem.GetAttribute("itemprf").AttributeValue.AsInt();
                        // A profession value outside these four cases leaves the line null.
                        switch (playertype)
                        {
                            case (int)PlayerType.PLAYERTYPE_ALL:
                                Attributedesc = StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.ALLSCHOOLTYPE_CAN_USE);
                                break;
                            case (int)PlayerType.ALCHEMIST:
                                Attributedesc = StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);
                                break;
                            case (int)PlayerType.ASSASSIN:
                                Attributedesc = StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.ASSASSIN);
                                break;
                            case (int)PlayerType.FENCER:
                                Attributedesc = StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.FENCER);
                                break;
                        }
                        break;
                    case "itemattribute":
                        // Only gem and YuanLing item types produce text here; every other item
                        // type gives null.
                        ItemSort itemtype = (ItemSort)ShowItem.GetAttribute("itemtype").AttributeValue.AsInt();
                        switch (itemtype)
                        {
                            case ItemSort.ITEM_GEM:
                                Attributedesc = GemShuXingStr(ShowItem);
                                break;
                            case ItemSort.ITEM_YUANLING:
                                // These three item IDs get no attribute line. The TipsType
                                // ShowTips overload gives the same IDs the pink name color.
                                if(ShowItem.ID == 110800102 || ShowItem.ID == 110800144 || ShowItem.ID == 110800145)
                                {
                                    Attributedesc = null;
                                }
                                else
                                {
                                    Attributedesc = GetYuanLingInfo(ShowItem);
                                }

                                break;
                        }
                        break;
                    case "SPRITE_LEVEL":
                        // Level line: the SPRITE_LEVEL label followed by the raw 'level' attribute
                        // string.
                        Attributedesc = StringTable.instance.GetString("SPRITE_LEVEL") + ShowItem.GetAttribute("level").AttributeValue.AsString();
                        break;
                    case "SPRITE_EXP":
                        // Only item 110800102 gets no exp line; other items get 'cur/need' or
                        // '-/-' from GetYuanLingExp.
                        if (ShowItem.ID == 110800102)
                        {
                            Attributedesc = null;
                        }
                        else
                        {
                            string exp = GetYuanLingExp(ShowItem);
                            Attributedesc = StringTable.instance.GetString("SPRITE_EXP") + exp;
                        }
                        break;
                }
            }
            // Keys the switch does not handle, and special keys whose data is missing, end here as
            // null.
            if (Attributedesc != null)
                return Attributedesc;
            return null;
        }

        //一级面板Param：装备信息物品，激活装备信息面板的按钮
        #region
        public new void ShowTips(Item showitem, Transform obj)
        {
            // Equipment tip: selects the equipment panel and keeps the clicked object and its x/y
            // scale in base fields. It then fills the name, strength, attribute and requirement
            // labels and pops the tip up at the icon.
            m_SelectPanel = m_EquipTipsPanel;
            m_kActivePanelNode = m_SelectPanel;
            m_kActiveToggle = obj.gameObject;
            m_kScale = new Vector2(obj.localScale.x, obj.localScale.y); //记录缩放
            // Running line count inside Label_Description2. It starts at 2, for the header and one
            // base-stat line, and each section below adds to it and pushes the total into
            // m_LineList as a divider position.
            int Lnum = 2;

            //Find Item Icon
            Transform icon = null;
            // Searches the clicked object's children, then one level deeper, for a UISprite whose
            // sprite name equals the item's 'ico' attribute.
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform child = obj.transform.GetChild(i);
                if (child.GetComponent<UISprite>() != null)
                {
                    if (child.GetComponent<UISprite>().spriteName == showitem.GetAttribute("ico").AttributeValue.AsString())
                    {
                        icon = child;
                        break;
                    }
                    else
                    {
                        for (int j = 0; j < child.childCount; j++)
                        {
                            if (child.GetChild(j).GetComponent<UISprite>() != null && child.GetChild(j).GetComponent<UISprite>().spriteName == showitem.GetAttribute("ico").AttributeValue.AsString())
                            {
                                icon = child;
                                break;
                            }
                        }
                    }
                }
            }

            //装备强化等级
            string strengthdesc = null;
            // The string table turns the strength level into display text. strengthdesc starts
            // null, and += leaves it holding that text alone.
            int strengthlv = showitem.GetAttribute("itemstrenlv").AttributeValue.AsInt();
            string lightlv = StringTable.instance.GetItemStrLvl(strengthlv);
            strengthdesc += lightlv;

            string EquipAttributedesc = null;
            string baseattri = null;

            // Header line; every section below is appended to this one string, so Lnum has to
            // count each newline those sections add.
            EquipAttributedesc = LabelColorType.LIGHTYELLOW + StringTable.instance.GetString(LocalStringIndex.EQUIPMENT_PROPERTIES) + "[-]\n";  //装备属性

            //装备基本属性
            EQUIP_SUBSORT equipsort = (EQUIP_SUBSORT)(int)showitem.GetAttribute("itemsubtype").AttributeValue.AsUInt();
            // Each equipment subtype shows one base stat. A weapon can show several, one for each
            // attack attribute it has, and adds one to Lnum for the extra line.
            switch (equipsort)
            {
                case EQUIP_SUBSORT.ITEM_NECKLACE:
                    baseattri = StringTable.instance.GetString(LocalStringIndex.HP_INCREASE_SHORT) + "+" + showitem.GetAttribute("hpmax").AttributeValue.AsFloat();
                    break;
                case EQUIP_SUBSORT.ITEM_HELMET:
                    baseattri = StringTable.instance.GetString(LocalStringIndex.MAGDEF_SHORT) + "+" + showitem.GetAttribute("magdef").AttributeValue.AsFloat();
                    break;
                case EQUIP_SUBSORT.ITEM_CLOTHES:
                    baseattri = StringTable.instance.GetString(LocalStringIndex.PHYDEF_SHORT) + "+" + showitem.GetAttribute("phydef").AttributeValue.AsFloat();
                    break;
                case EQUIP_SUBSORT.ITEM_WEAPON:
                    // Weapons that do not target enemies list attacks in an order set by
                    // profession: fencer and assassin start with phyatk, alchemist with magatk.
                    // Only the first of these strings ends with a newline.
                    if (showitem.GetAttribute("itemtargettype").AttributeValue.AsInt() != (int)TargetType.TT_ENEMY)
                    {
                        int playertype = showitem.GetAttribute("itemprf").AttributeValue.AsInt();
                        if (playertype == (int)PlayerType.FENCER)
                        {
                            if (showitem.GetAttribute("phyatk") != null)
                            {
                                baseattri = StringTable.instance.GetString(LocalStringIndex.PHYATK_SHORT) + "+" + showitem.GetAttribute("phyatk").AttributeValue.AsFloat() + "\n";
                            }
                            if (showitem.GetAttribute("peeratk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showitem.GetAttribute("peeratk").AttributeValue.AsFloat();
                            }
                            if (showitem.GetAttribute("magatk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.MAGATK_SHORT) + "+" + showitem.GetAttribute("magatk").AttributeValue.AsFloat();
                            }
                        }
                        if (playertype == (int)PlayerType.ALCHEMIST)
                        {
                            if (showitem.GetAttribute("magatk") != null)
                            {
                                baseattri = StringTable.instance.GetString(LocalStringIndex.MAGATK_SHORT) + "+" + showitem.GetAttribute("magatk").AttributeValue.AsFloat() + "\n";
                            }
                            if (showitem.GetAttribute("peeratk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showitem.GetAttribute("peeratk").AttributeValue.AsFloat();
                            }
                            if (showitem.GetAttribute("phyatk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.PHYATK_SHORT) + "+" + showitem.GetAttribute("phyatk").AttributeValue.AsFloat();
                            }
                        }
                        if (playertype == (int)PlayerType.ASSASSIN)
                        {
                            if (showitem.GetAttribute("phyatk") != null)
                            {
                                baseattri = StringTable.instance.GetString(LocalStringIndex.PHYATK_SHORT) + "+" + showitem.GetAttribute("phyatk").AttributeValue.AsFloat() + "\n";
                            }
                            if (showitem.GetAttribute("peeratk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showitem.GetAttribute("peeratk").AttributeValue.AsFloat();
                            }
                            if (showitem.GetAttribute("magatk") != null)
                            {
                                baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.MAGATK_SHORT) + "+" + showitem.GetAttribute("magatk").AttributeValue.AsFloat();
                            }
                        }
                    }
                    else   //魔法武器
                    {
                        // Enemy-targeting weapons use a fixed phyatk, peeratk, magatk order,
                        // whatever the profession.
                        if (showitem.GetAttribute("phyatk") != null)
                        {
                            baseattri = StringTable.instance.GetString(LocalStringIndex.PHYATK_SHORT) + "+" + showitem.GetAttribute("phyatk").AttributeValue.AsFloat() + "\n";
                        }
                        if (showitem.GetAttribute("peeratk") != null)
                        {
                            baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showitem.GetAttribute("peeratk").AttributeValue.AsFloat();
                        }
                        if (showitem.GetAttribute("magatk") != null)
                        {
                            baseattri = baseattri + StringTable.instance.GetString(LocalStringIndex.MAGATK_SHORT) + "+" + showitem.GetAttribute("magatk").AttributeValue.AsFloat();
                        }
                    }

                    //Tips行数
                    ++Lnum;
                    break;
                case EQUIP_SUBSORT.ITEM_RING:
                    baseattri = StringTable.instance.GetString(LocalStringIndex.PEERATK_SHORT) + "+" + showitem.GetAttribute("peeratk").AttributeValue.AsFloat();
                    break;
                case EQUIP_SUBSORT.ITEM_SHOE:
                    baseattri = StringTable.instance.GetString(LocalStringIndex.PEERDEF_SHORT) + "+" + showitem.GetAttribute("peerdef").AttributeValue.AsFloat();
                    break;
            }

            // Base stats are shown in light blue. A subtype outside the switch leaves baseattri
            // null, so the line holds only the color tags.
            EquipAttributedesc += LabelColorType.LIGHTBLUE + baseattri + "[-]\n";

            // First divider, placed after the header and base stats: 2 lines, or 3 for a weapon.
            m_LineList.Add((uint)Lnum);

            //宝石属性
            bool bshowgem = false;
            string gemadddesc = "\n" + LabelColorType.LIGHTYELLOW + StringTable.instance.GetString("GEM_ADD_EFFECT") + "[-]";
            string gemdesc = null;
            // A missing hole or a value of 0 means empty. Otherwise the value is a bag item ID,
            // looked up in the local player's KitBagSys and shown with the short gem text.
            if (showitem.GetAttribute("itemhole1") != null && showitem.GetAttribute("itemhole1").AttributeValue.AsULong() != 0)
            {
                bshowgem = true;
                Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(showitem.GetAttribute("itemhole1").AttributeValue.AsULong());
                gemdesc = gemdesc + "\n" + GemShuXingShortStr(gem);
                ++Lnum;
            }
            if (showitem.GetAttribute("itemhole2") != null && showitem.GetAttribute("itemhole2").AttributeValue.AsULong() != 0)
            {
                bshowgem = true;
                Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(showitem.GetAttribute("itemhole2").AttributeValue.AsULong());
                gemdesc = gemdesc + "\n" + GemShuXingShortStr(gem);
                ++Lnum;
            }
            if (showitem.GetAttribute("itemhole3") != null && showitem.GetAttribute("itemhole3").AttributeValue.AsULong() != 0)
            {
                bshowgem = true;
                Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(showitem.GetAttribute("itemhole3").AttributeValue.AsULong());
                gemdesc = gemdesc + "\n" + GemShuXingShortStr(gem);
                ++Lnum;
            }
            // The gem block adds a header and a trailing blank line, so two more lines. For
            // example, a weapon with two gems pushes 3 and then 3 + 2 + 2 = 7.
            if (bshowgem)
            {
                EquipAttributedesc = EquipAttributedesc + gemadddesc + gemdesc + "\n";
                Lnum = Lnum + 2;
                m_LineList.Add((uint)Lnum);
            }

            //装备洗练属性
            EquipmentBaptizeTable equipbapdt = Singleton<DataTableMgr>.Instance.GetDataTable<EquipmentBaptizeTable>(DataTableName.EQUIPMENT_BAPTIZE_TABLE);
            bool bshowbaptize = false;
            string baptizedatadesc = "\n" + LabelColorType.LIGHTYELLOW + StringTable.instance.GetString("REFINING_DATA") + "[-]";
            string baptizedesc = null;
            // Each baptize hole is a comma string. Field 0 is the key for GetEquipmentName, field
            // 1 the value shown after '+', and field 2 an integer that, plus one, is cast to
            // LabelColor for the line color. Fewer than three fields, or a non-integer third
            // field, throws.
            if (showitem.GetAttribute("baptizehole1") != null)
            {
                bshowbaptize = true;
                string str = showitem.GetAttribute("baptizehole1").AttributeValue.AsString();
                string[] CName = str.Split(',');
                baptizedesc = baptizedesc + "\n" + LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(CName[2]) + 1)) + equipbapdt.GetEquipmentName(CName[0]) + "+" + CName[1];
                ++Lnum;
            }
            if (showitem.GetAttribute("baptizehole2") != null)
            {
                bshowbaptize = true;
                string str = showitem.GetAttribute("baptizehole2").AttributeValue.AsString();
                string[] CName = str.Split(',');
                baptizedesc = baptizedesc + "\n" + LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(CName[2]) + 1)) + equipbapdt.GetEquipmentName(CName[0]) + "+" + CName[1];
                ++Lnum;
            }
            if (showitem.GetAttribute("baptizehole3") != null)
            {
                bshowbaptize = true;
                string str = showitem.GetAttribute("baptizehole3").AttributeValue.AsString();
                string[] CName = str.Split(',');
                baptizedesc = baptizedesc + "\n" + LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(CName[2]) + 1)) + equipbapdt.GetEquipmentName(CName[0]) + "+" + CName[1];
                ++Lnum;
            }

            // The baptize header and blank line add 2 more. Continuing the example above with one
            // baptize line: 7 + 1 + 2 = 10.
            if (bshowbaptize)
            {
                EquipAttributedesc = EquipAttributedesc + baptizedatadesc + baptizedesc + "\n";
                Lnum = Lnum + 2;
                m_LineList.Add((uint)Lnum);
            }

            //Description1
            string levelDesc = null;
            // Requirement label: the required level, then on the next line either the enemy-target
            // usage text or the profession requirement.
            levelDesc = StringTable.instance.GetString("NEED_LEVEL") + showitem.GetAttribute("itemuselv").AttributeValue.AsString() + "\n";
            // Enemy-targeting items skip the profession lines entirely.
            if (showitem.GetAttribute("itemtargettype").AttributeValue.AsInt() == (int)TargetType.TT_ENEMY)
            {
                levelDesc = levelDesc + StringTable.instance.GetString(LocalStringIndex.MAG_CAN_USE);
            }
            else
            {
                int playertype = showitem.GetAttribute("itemprf").AttributeValue.AsInt();
                if (playertype == (int)PlayerType.FENCER)
                {
                    levelDesc = levelDesc + StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.FENCER);
                }
                if (playertype == (int)PlayerType.ALCHEMIST)
                {
                    levelDesc = levelDesc + StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.ALCHEMIST);
                }
                if (playertype == (int)PlayerType.ASSASSIN)
                {
                    levelDesc = levelDesc + StringTable.instance.GetString("NEED_PLAYERTYPE") + StringTable.instance.GetString(LocalStringIndex.ASSASSIN);
                }
                // A profession outside these four adds nothing after the level line.
                if (playertype == (int)PlayerType.PLAYERTYPE_ALL)
                {
                    levelDesc = levelDesc + StringTable.instance.GetString(LocalStringIndex.ALLSCHOOLTYPE_CAN_USE);
                }
            }

            //二级面板组件
            Transform Label_Description1 = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_Description1");
            Transform Label_Description2 = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_Description2/Label_Description2");
            Transform Label_Description3 = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_Description3");

            // The item name is prefixed with the color code for its itemcolor attribute.
            LabelColor color = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
            string labelcolorvalue = LabelColorType.GetLabelColorValue(color);

            GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_name").GetComponent<UILabel>().text = labelcolorvalue + showitem.GetAttribute("name").AttributeValue.AsString();
            Label_Description1.GetComponent<UILabel>().text = strengthdesc;
            Label_Description2.GetComponent<UILabel>().text = EquipAttributedesc;
            Label_Description3.GetComponent<UILabel>().text = levelDesc;

            // Runs after every section has pushed its count, because it reads m_LineList and then
            // clears it.
            SetLinePosition();//设置分割线

            // The popup is anchored on the matched icon's sprite widget.
            UIWidget uiw = icon.GetComponent<UISprite>();
            PopupTip(uiw);
            m_kActivePanelNode.gameObject.SetActive(true);

            // The erduo panel is switched on after the tip panel, matching the other show paths.
            m_ActiveErduoPanel.gameObject.SetActive(true);
        }

        private void SetLinePosition()
        {
            // Every Sprite_Line node is hidden first, so lines left from an earlier tip with more
            // sections disappear.
            foreach (Transform t in GetNodeNameIncludeString(m_kActivePanelNode,"Sprite_Line"))
            {
                t.gameObject.SetActive(false);
            }

            // Divider positions are measured down from Label_Description2 using its font size and
            // line spacing.
            UILabel Describe = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_Description2/Label_Description2").GetComponent<UILabel>();
            int fsize = Describe.fontSize;
            int spacey = Describe.spacingY;
            Vector3 pos = Describe.transform.localPosition;

            if (m_LineList.Count > 0)
            {
                for (int i = 0; i < m_LineList.Count; i++)
                {
                    float num = (float)m_LineList[i];
                    // Divider nodes must be direct children of the active panel named
                    // Sprite_Line1, Sprite_Line2 and so on, one for each list entry.
                    Transform t = m_kActivePanelNode.FindChild("Sprite_Line" + (i + 1));
                    // Places a line half a line below line count num. With y 0, num 3, font size
                    // 20 and spacing 4, it lands at 0 - 3.5*20 - 3*4 = -82.
                    float posy = pos.y - (num + 0.5f) * fsize - num * spacey;
                    // x is fixed at 15, and z follows the label's z.
                    t.localPosition = new Vector3(15, posy, pos.z);
                    t.gameObject.SetActive(true);
                }
            }
            // Cleared every time, even when empty, so the next equipment tip starts from an empty
            // list.
            m_LineList.Clear();
        }
        #endregion


        //Param：Tips类型，物品信息，父体，显示窗体的按钮回调函数
        #region
        public new void ShowTips(TipsType type, Item showitem, Transform obj, UIEventListener.VoidDelegate Fun1 = null)
        {
            // These shorter overloads pass null for the callbacks they do not take.
            ShowTips(type, showitem, obj, Fun1, null, null);
        }

        public new void ShowTips(TipsType type, Item showitem, Transform obj, UIEventListener.VoidDelegate Fun1, UIEventListener.VoidDelegate Fun2)
        {
            ShowTips(type, showitem, obj, Fun1, Fun2, null);
        }

        public new void ShowTips(TipsType type, Item showitem, Transform obj, UIEventListener.VoidDelegate Fun1, UIEventListener.VoidDelegate Fun2, UIEventListener.VoidDelegate Fun3)
        {

            // Table-driven tip on the normal panel. This method does not switch panels on itself;
            // the SetActiveNodeInStyle override does that.
            m_SelectPanel = m_NormalPanel;
            m_kActiveToggle = obj.gameObject;
            m_kScale = new Vector2(obj.localScale.x, obj.localScale.y);

            // Callbacks are paired with button names by index, so the table may list at most three
            // buttons for a type; a fourth would index past this array.
            UIEventListener.VoidDelegate[] funs = { Fun1, Fun2, Fun3 };

            Transform icon = null;

            LabelColor color = (LabelColor)showitem.GetAttribute("itemcolor").AttributeValue.AsInt();
            string labelcolorvalue = null;
            // These three item IDs always get the pink name color; every other item uses its
            // itemcolor.
            if (showitem.ID == 110800102 || showitem.ID == 110800144 || showitem.ID == 110800145)//元灵
            {
                labelcolorvalue = LabelColorType.GetLabelColorValue(LabelColor.PINK);
            }
            else
            {
                labelcolorvalue = LabelColorType.GetLabelColorValue(color);
            }
            string itemName = labelcolorvalue + showitem.GetAttribute("name").AttributeValue.AsString();

            List<string> Describes = new List<string>();
            Dictionary<string, UIEventListener.VoidDelegate> ButtonTable = new Dictionary<string, UIEventListener.VoidDelegate>();

            //Find Item Icon
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                // Same icon search as the equipment tip: a direct child whose sprite name matches
                // 'ico', or a matching sprite one level deeper.
                Transform child = obj.transform.GetChild(i);
                if (child.GetComponent<UISprite>() != null && child.GetComponent<UISprite>().spriteName == showitem.GetAttribute("ico").AttributeValue.AsString())
                {
                    icon = child;
                    break;
                }
                for (int j = 0; j < child.childCount; j++)
                {
                    if (child.GetChild(j).GetComponent<UISprite>() != null && child.GetChild(j).GetComponent<UISprite>().spriteName == showitem.GetAttribute("ico").AttributeValue.AsString())
                    {
                        icon = child;
                        break;
                    }
                }
            }

            TipsInfoTable tipsinfodt = Singleton<DataTableMgr>.Instance.GetDataTable<TipsInfoTable>(DataTableName.TIPS_INFO_TABLE);
            // Both lists are keyed by the TipsType value cast to uint.
            List<string> ADes = tipsinfodt.GetAttributeList((uint)type);
            List<string> Btns = tipsinfodt.GetButtonNameList((uint)type);

            for (int i = 0; i < ADes.Count; i++)
            {
                // The button count is passed on because GetInfoStr pads values differently for two
                // and three buttons. Null results stay in the list for SetDescribe to handle.
                Describes.Add(GetInfoStr(Btns.Count, showitem, ADes[i]));

            }

            for (int i = 0; i < Btns.Count; i++)
            {
                // Dictionary.Add throws if the table lists the same button name twice for one
                // type.
                ButtonTable.Add(Btns[i], funs[i]);
            }

            UIWidget uiw = null;
            // If no icon matched, a null widget is passed to PopupTip.
            if (null != icon)
            {
                uiw = icon.GetComponent<UISprite>();
            }
            PopupTip(uiw, itemName, Describes, ButtonTable);
        }
        #endregion

        //顶部的共通提示框
        public void ShowTips(String strDescription, Transform obj, UIWidget icon)
        {
            // Plain text tip in the common panel. The caller supplies the anchor widget, and the
            // base PopupTipTopBottom positions the tip.
            m_SelectPanel = m_CommonPanel;
            m_kActivePanelNode = m_SelectPanel;
            m_kActiveToggle = obj.gameObject;
            m_kScale = new Vector2(obj.localScale.x, obj.localScale.y);

            UILabel Describe = m_CommonPanel.FindChild("Label_Description").GetComponent<UILabel>();
            Describe.text = strDescription;
            PopupTipTopBottom(icon);
            m_kActivePanelNode.gameObject.SetActive(true);

            m_ActiveErduoPanel.gameObject.SetActive(true);

        }

        /// <summary>
        /// Overrides the base hook. It ignores all three arguments; it only makes the selected
        /// panel the active one and switches on that panel and the erduo panel.
        /// </summary>
        protected override void SetActiveNodeInStyle(String sTitle, List<String> aDescribe, Dictionary<string, UIEventListener.VoidDelegate> kButtonTable)
        {
            m_kActivePanelNode = m_SelectPanel;

            m_kActivePanelNode.gameObject.SetActive(true);

            m_ActiveErduoPanel.gameObject.SetActive(true);
        }

        IEnumerator SetPanelActive()
        {
            // Waits one frame before switching on both panels.
            yield return null;
            m_kActivePanelNode.gameObject.SetActive(true);
            m_ActiveErduoPanel.gameObject.SetActive(true);
        }

        //设置标题内容
        protected override void SetTitle(String sTitle)
        {
            // The title goes into the Label_name leaf of whichever panel m_SelectPanel holds.
            Transform LabelName = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_name");
            UILabel Name = LabelName.GetComponent<UILabel>();
            Name.text = sTitle;

        }

        //设置描述信息
        protected override void SetDescribe(List<String> aDescribe)
        {
            // Joins descriptions with newlines. Null entries before the last are skipped, and the
            // last entry gets no trailing newline; if it is null it adds nothing, since
            // concatenation treats null as empty. For example, ['a', null, 'b'] gives 'a\nb'.
            Transform DescribeInfo = GetNodeInUniqueLeafNodeName(m_SelectPanel, "Label_Description");
            UILabel Describe = DescribeInfo.GetComponent<UILabel>();
            string strdesc = null;
            for (int i = 0; i < aDescribe.Count; i++)
            {
                if (i < aDescribe.Count - 1)
                {
                    if (aDescribe[i] != null)
                    {
                        strdesc = strdesc + aDescribe[i] + "\n";
                    }
                }
                else
                {
                    strdesc = strdesc + aDescribe[i];
                }
            }
            Describe.text = strdesc;
        }

        public new void Close()
        {
            // Only forwards to the base Close. Because it is declared with new, not override,
            // calls through a UITipBase reference go straight to the base method.
            base.Close();
        }

        void OnDestroy()
        {
            // Calls the base End when Unity destroys this object.
            End();
        }
    }
}
