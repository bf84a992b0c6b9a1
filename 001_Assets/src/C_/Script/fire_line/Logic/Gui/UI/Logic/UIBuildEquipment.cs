/*
 * Drives the equipment-crafting window: a drawing from the bag is shown with the item it builds,
 * its first material (an equipment piece) and its other materials, and the player can craft or
 * jump to a dungeon that drops a missing piece. ShowDrawingInfo is the entry point. It stores the
 * drawing, renders the result item, then fills up to eight material cells. Filling the cells sets
 * m_BuildFlag and NEInfo, which the craft and go-to buttons read later. Clicking a cell records
 * m_ChooseType and m_ChooseDungeonID. GotoMaterialDungeon checks these against the current task
 * and the player's dungeon record before opening the dungeon hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace AssemblyCSharp
{

    public class UIBuildEquipment : UILogicBase
    {
        /// <summary>
        /// Asset path this window loads from.
        /// </summary>
        public static string assetUrl = "UI/UIZhuangbeihecheng.zwres";

        /// <summary>
        /// Main panel holding the result preview and the close, craft and go-to buttons.
        /// </summary>
        private Transform m_DiBanPanel;
        /// <summary>
        /// List panel holding the material toggles; it is nudged by SpringPanels after each
        /// refresh.
        /// </summary>
        private Transform m_GeZiPanel;



        /// <summary>
        /// Eight material cells found as Toggle1..Toggle8 in Awake; index 0 is always the required
        /// equipment, 1..7 are ordinary materials.
        /// </summary>
        private UIToggle[] m_MaterialCellTog;
        /// <summary>
        /// The drawing item taken from bag page 1 by ShowDrawingInfo; its ID keys the build tables
        /// and its GUID is sent when crafting.
        /// </summary>
        private Item m_Drawing;
        /// <summary>
        /// Which kind of cell was last clicked: 0 none, 1 the equipment cell (OnEquipClick), 2 a
        /// material cell (OnMaterialClick).
        /// </summary>
        private uint m_ChooseType;
        /// <summary>
        /// Target dungeon for the go-to button; 0 means none, and GotoMaterialDungeon never matches
        /// 0.
        /// </summary>
        private uint m_ChooseDungeonID;

        //材料格子数
        int m_ToggleCount;
        /// <summary>
        /// Starts true; ShowMaterialCellInfo clears it when any cell has fewer items than needed,
        /// and a sent craft request also clears it, so a later craft click only shows the
        /// material-shortage toast.
        /// </summary>
        bool m_BuildFlag = true;

        public UIBuildEquipment()
            : base()
        {
        }

        /// <summary>
        /// Caches the two panels, collects the eight toggles and wires the three buttons. A missing
        /// child named Toggle1..Toggle8 would throw here.
        /// </summary>
        void Awake()
        {
            ChangeUi(typeof(UIBuildEquipment));
            m_DiBanPanel = transform.FindChild("Camera/Anchor/Panel");
            m_GeZiPanel = transform.FindChild("Camera/Anchor/Panel_Liebiao");

            m_MaterialCellTog = new UIToggle[8];
            for (int i = 0; i < 8; i++)
            {
                m_MaterialCellTog[i] = m_GeZiPanel.FindChild("Toggle" + (i + 1)).GetComponent<UIToggle>();
            }
            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button_X").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("Button_Hecheng").gameObject).onClick += OnHeChengClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("Button_Qiangwang").gameObject).onClick += OnQianWangClick;
            BeginUi(gameObject);
        }

        void Update()
        {
        }

        private void OnCloseClick(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIBuildEquipment>();
        }
        /// <summary>
        /// A craft needs m_BuildFlag set and the player's "level" at least the drawing's "level".
        /// For example, player 20 and drawing 25 shows the level toast with 25 formatted in, while
        /// player 25 and drawing 25 crafts.
        /// </summary>
        private void OnHeChengClick(GameObject btn)
        {
            uint requirelevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            uint buildedlevel = m_Drawing.GetAttribute("level").AttributeValue.AsUInt();
            if (m_BuildFlag == true)
            {
                if (requirelevel >= buildedlevel)
                {
                    // The kit-bag manager is flagged as building before the use-item request for
                    // the drawing's GUID goes out; the window then closes.
                    GameClient.Instance.SelfPlayer.PlayerKitBagMgr.IsBuild = true;
                    GameClient.Instance.SelfPlayer.PlayerKitBagMgr.SendUseItemRequest(m_Drawing.ItemGuid);
                    UIMgr.instance.CloseUi<UIBuildEquipment>();
                    m_BuildFlag = false;
                }
                else
                {
                    string trip = string.Format(StringTable.instance.GetString(LocalStringIndex.LEVEL_NOTENOUGH_CANNOT_BUILD), buildedlevel);
                    UIMgr.instance.ShowToast(trip);
                }
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.MATERIAL_NOT_ENOUGH));
            }
            
        }

        /// <summary>
        /// Routes the go-to button by the last clicked cell: no selection shows a prompt, the
        /// equipment cell uses NEInfo, and a material cell goes straight to its dungeon.
        /// </summary>
        private void OnQianWangClick(GameObject btn)
        {
            if (m_ChooseType == 0)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.FIRST_SELECT_METERIAL));
                return;
            }
            if (m_ChooseType == 1)
            {
                // NEInfo was filled by SetNeedEquipInfo when cell 0 was drawn. IsHave means the
                // bag already holds enough of the required equipment.
                if (NEInfo.IsHave)
                {
                    UIMgr.instance.ShowToast("你已获得所需装备!");
                }
                else 
                {
                    // DrawingPosition 0 means no dungeon is known for this equipment: it is green
                    // quality, no drawing builds it, or the player already has it.
                    if (NEInfo.DrawingPosition == 0)
                    {
                        UIMgr.instance.ShowToast("此装备只能通过任务获得!");
                    }
                    else
                    {
                        m_ChooseDungeonID = NEInfo.DrawingPosition;
                        GotoMaterialDungeon();

                    }
                }
            }
            if (m_ChooseType == 2)
            {
                GotoMaterialDungeon();
            }

        }
        /// <summary>
        /// Maps an EASY or ELITE dungeon to its related dungeon ID from the global table. Any other
        /// level type, or an ID with no table row, comes back unchanged.
        /// </summary>
        private uint GetEasyDungeonID(uint uDungeonID)
        {
            GlobalTable table = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue worldvalue = table.GetWorldValue(uDungeonID);
            if (worldvalue == null)
            {
                return uDungeonID;
            }
   
            if (worldvalue.m_eDungeonLevelType == DungeonLevelType.EASY || worldvalue.m_eDungeonLevelType == DungeonLevelType.ELITE)
            {
                return worldvalue.m_uRelateDungeonID;
            }
            return uDungeonID;
        }
        /// <summary>
        /// Opens the dungeon hint for m_ChooseDungeonID only if that dungeon is reachable.
        /// Reachable means it is the current task's dungeon, or it appears in the player's
        /// "dungeonevaluate" record directly or through GetEasyDungeonID. Otherwise a not-open
        /// toast is shown.
        /// </summary>
        private void GotoMaterialDungeon()
        {
            //当前任务为从副本推进的副本则直接显示
            Task task = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetCurrentTask();
            if (task != null) 
            {
                uint dungeonid = task.TaskTemplet.p_uDungeonID;
                // The zero check keeps an unset choice from matching a task whose dungeon ID is 0.
                if (m_ChooseDungeonID != 0&&m_ChooseDungeonID == dungeonid)
                {
                    UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, uint>("DungeonHint", m_ChooseDungeonID);
                    return; 
                }
            }
            //非简单副本且非精英副本
            DynamicAttribute PassMark = GameClient.Instance.SelfPlayer.Data.GetAttribute("dungeonevaluate");
            if (PassMark != null)
            {
                
                Dictionary<int, int> valueTable = new Dictionary<int, int>();
                string tempstr = PassMark.AttributeValue.AsString();
                valueTable = ValueParser.ConvertStringToIntTable(tempstr);
                foreach (int key in valueTable.Keys)
                {
                    if (m_ChooseDungeonID != 0)
                    {
                       // A recorded EASY or ELITE key counts when its related dungeon is the
                       // chosen one. For example, key 101 whose related ID is 201 matches a chosen
                       // 201.
                       if (key == m_ChooseDungeonID || GetEasyDungeonID((uint)key) == m_ChooseDungeonID)
                       {
                           UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, uint>("DungeonHint", m_ChooseDungeonID);
                           return;
                       }
                    }  
                }
            }
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DUNGEON_NOT_OPEN));
        }
        /// <summary>
        /// Entry point that fills the window for a drawing ID. It must run before the craft button
        /// is used, since OnHeChengClick reads m_Drawing.
        /// </summary>
        public void ShowDrawingInfo(uint drawingid)
        {
            BuildEquipmentTable buildequiptable = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
            KitBagPage DrawingKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
            List<Item> Drawings = DrawingKitBagPage.GetPageItems();
            // No break, so if several page-1 items share the ID the last one wins. With no match,
            // m_Drawing keeps its earlier value.
            for (int i = 0; i < Drawings.Count; i++)
            {
                Item neededItem = Drawings[i];
                if (neededItem.ID == drawingid)
                {
                    m_Drawing = neededItem;
                }
            }
            //要打造的装备
            uint mBuildedEquipID = buildequiptable.GetBuildEquipID(m_Drawing.ID);
            // A fresh item is created from the table ID so the preview can change its strength
            // level without touching a bag item.
            Item BuildEquip = Singleton<ItemFactory>.Instance.CreateItem(mBuildedEquipID);

            //装备图纸所需材料
            List<BuildEquipmentTable.BuildMaterial> mMaterialList = buildequiptable.GetBuildMaterialList(m_Drawing.ID);


            // The first material entry is the equipment piece consumed by the craft; it is looked
            // up in the equipment bag to carry over its strength level.
            uint NeedEquipID = mMaterialList[0].MaterialID;
            Item NeedEquip = null;
            KitBagPage mNeedEquipKitBagPage;
            
            // Items with itemtargettype 2 live on bag page 7, all others on page 5;
            // ShowMaterialCellInfo uses the same rule for cell 0.
            if (BuildEquip.GetAttribute("itemtargettype") != null && BuildEquip.GetAttribute("itemtargettype").AttributeValue.AsInt() == 2)
            {
                mNeedEquipKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(7);
            }
            else 
            {
                mNeedEquipKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(5);
            }
            if (mNeedEquipKitBagPage == null){ return;}
            List<Item> Equips = mNeedEquipKitBagPage.GetPageItems();
            // Like the drawing search, the last matching equipment wins; NeedEquip stays null if
            // none is owned, and the preview then keeps the created item's own strength level.
            for (int i = 0; i < Equips.Count; i++)
            {
                Item neededEquip = Equips[i];
                if (neededEquip.ID == NeedEquipID)
                {
                    NeedEquip = neededEquip;
                }
            }

            ShowBuildEquipInfo(NeedEquip, BuildEquip);
            ShowMaterialInfo(mMaterialList);



            // The panel nudge runs one frame later, after the cells have been filled and hidden.
            StartCoroutine(SpringPanels());
        }

        /// <summary>
        /// yield return 1 waits one frame. SpringPanel then moves the list panel up by 0.01 at
        /// strength 100.
        /// </summary>
        IEnumerator SpringPanels()
        {
            yield return 1;

            Vector3 pos = m_GeZiPanel.localPosition;
            SpringPanel.Begin(m_GeZiPanel.gameObject, new Vector3(pos.x, pos.y + 0.01f, pos.z), 100).onFinished = SpringFinish;

        }
        void SpringFinish()
        {
            
        }
        /// <summary>
        /// Renders the result item: icon, strength label, quality-coloured name, and one or two
        /// attribute lines chosen by equipment subtype.
        /// </summary>
        void ShowBuildEquipInfo(Item NeedEquip, Item BuildEquip)
        {
            Item mBuildEquip = BuildEquip;
            Item mNeedEquip = NeedEquip;

            UISprite mAppearanceSpr = m_DiBanPanel.FindChild("Sprite").GetComponent<UISprite>();
            UISprite mIconSpr = m_DiBanPanel.FindChild("Sprite/Sprite").GetComponent<UISprite>();
            UILabel mStrInfo = m_DiBanPanel.FindChild("Sprite/Label2").GetComponent<UILabel>();
            UILabel mNameInfo = m_DiBanPanel.FindChild("Sprite/Label1").GetComponent<UILabel>();
            UILabel mAttrInfo = m_DiBanPanel.FindChild("Sprite/Label3").GetComponent<UILabel>();

            //成功合成后装备的属性
            if (mNeedEquip != null)
            {
                // The crafted item inherits the owned piece's strength level minus 5, with a floor
                // of 1 and a special case of 0. For example, 8 gives 3, 4 gives 1, and 0 stays 0.
                uint templevel = mNeedEquip.GetAttribute("itemstrenlv").AttributeValue.AsUInt();
                uint newlevel = templevel > 5 ? templevel - 5 : 1;
                if (templevel == 0)
                {
                    newlevel = 0;
                }
                Variable newStrlvl = new Variable(newlevel);
                mBuildEquip.GetAttribute("itemstrenlv").AttributeValue = newStrlvl;
            }


            // Subtypes not listed in the switch leave both attribute strings null. The label then
            // shows only the colour tags and a bare "+".
            EQUIP_SUBSORT subsort = (EQUIP_SUBSORT)((int)mBuildEquip.GetAttribute("itemsubtype").AttributeValue.AsUInt());
            string AttrInfo1 = null;
            string Attr1 = null;
            string AttrInfo2 = null;
            string Attr2 = null;

            switch (subsort)
            {
                case EQUIP_SUBSORT.ITEM_NECKLACE:
                    AttrInfo1 = StringTable.instance.GetString("HP_INCREASE");
                    Attr1 = mBuildEquip.GetAttribute("hpmax").AttributeValue.AsFloat().ToString();
                    break;

                case EQUIP_SUBSORT.ITEM_HELMET:
                    AttrInfo1 = StringTable.instance.GetString("magdef");
                    Attr1 = mBuildEquip.GetAttribute("magdef").AttributeValue.AsFloat().ToString();
                    break;

                case EQUIP_SUBSORT.ITEM_CLOTHES:
                    AttrInfo1 = StringTable.instance.GetString("phydef");
                    Attr1 = mBuildEquip.GetAttribute("phydef").AttributeValue.AsFloat().ToString();
                    break;

                case EQUIP_SUBSORT.ITEM_WEAPON:
                    // Weapons with itemtargettype 2 show physical and magic attack; others pick
                    // their pair from the "itemprf" profession. Professions other than the three
                    // checked leave the lines empty.
                    if (mBuildEquip.GetAttribute("itemtargettype").AttributeValue.AsUInt() == 2)
                    {
                        AttrInfo1 = StringTable.instance.GetString("phyatk");
                        Attr1 = mBuildEquip.GetAttribute("phyatk").AttributeValue.AsFloat().ToString();
                        AttrInfo2 = StringTable.instance.GetString("magatk");
                        Attr2 = mBuildEquip.GetAttribute("magatk").AttributeValue.AsFloat().ToString();
                    }
                    else
                    {
                        PlayerType type = (PlayerType)mBuildEquip.GetAttribute("itemprf").AttributeValue.AsInt();
                        if (type == PlayerType.FENCER)
                        {
                            AttrInfo1 = StringTable.instance.GetString("phyatk");
                            Attr1 = mBuildEquip.GetAttribute("phyatk").AttributeValue.AsFloat().ToString();
                            AttrInfo2 = StringTable.instance.GetString("peeratk");
                            Attr2 = mBuildEquip.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
                        }
                        if (type == PlayerType.ALCHEMIST)
                        {
                            AttrInfo1 = StringTable.instance.GetString("magatk");
                            Attr1 = mBuildEquip.GetAttribute("magatk").AttributeValue.AsFloat().ToString();
                            AttrInfo2 = StringTable.instance.GetString("peeratk");
                            Attr2 = mBuildEquip.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
                        }
                        if (type == PlayerType.ASSASSIN)
                        {
                            AttrInfo1 = StringTable.instance.GetString("phyatk");
                            Attr1 = mBuildEquip.GetAttribute("phyatk").AttributeValue.AsFloat().ToString();
                            AttrInfo2 = StringTable.instance.GetString("peeratk");
                            Attr2 = mBuildEquip.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
                        }
                    }
                    break;

                case EQUIP_SUBSORT.ITEM_RING:
                    AttrInfo1 = StringTable.instance.GetString("peeratk");
                    Attr1 = mBuildEquip.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
                    break;

                case EQUIP_SUBSORT.ITEM_SHOE:
                    AttrInfo1 = StringTable.instance.GetString("peerdef");
                    Attr1 = mBuildEquip.GetAttribute("peerdef").AttributeValue.AsFloat().ToString();
                    break;

            }
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(mAppearanceSpr, mIconSpr, mBuildEquip);
            mStrInfo.text = StringTable.instance.GetItemStrLvl(mBuildEquip.GetAttribute("itemstrenlv").AttributeValue.AsInt());
            LabelColor qualityInfo = (LabelColor)mBuildEquip.GetAttribute("itemcolor").AttributeValue.AsInt();
            string ColorInfo = LabelColorType.GetLabelColorValue(qualityInfo);
            mNameInfo.text = ColorInfo + mBuildEquip.GetAttribute("name").AttributeValue.AsString();
            // NGUI colour tags wrap each name and value; a second line is added only when the
            // subtype filled Attr2.
            if (string.IsNullOrEmpty(Attr2))
            {
                mAttrInfo.text = "[31597a]" + AttrInfo1 + "[-][00fff1]  +" + Attr1 + "[-]";
            }
            else
            {
                mAttrInfo.text = "[31597a]" + AttrInfo1 + "[-][00fff1]  +" + Attr1 + "[-]\n[31597a]" + AttrInfo2 + "[-][00fff1]  +" + Attr2 + "[-]";
            }
        }

        /// <summary>
        /// Fills one cell per material entry in order, then hides the rest. For example, 3 entries
        /// show cells 0–2 and hide 3–7. The list may hold at most eight entries, the size of
        /// m_MaterialCellTog.
        /// </summary>
        void ShowMaterialInfo(List<BuildEquipmentTable.BuildMaterial> materiallist)
        {
           int materialkindcount = materiallist.Count;
           m_ToggleCount = materialkindcount;
           for (int i = 0; i < materialkindcount; i++)
           {
               uint materialid = materiallist[i].MaterialID;
               Item materialitem = Singleton<ItemFactory>.Instance.CreateItem(materialid);
               uint materialnum = materiallist[i].MaterialNum;
               ShowMaterialCellInfo(i, materialitem, materialnum);
           }
            //相应格子不显示
           for (int i = materialkindcount; i < 8; i++)
           {
               m_MaterialCellTog[i].transform.gameObject.SetActive(false);
           }

        }

        /// <summary>
        /// Fills one material cell and checks the owned count against neednum. A shortfall turns
        /// the count red and clears m_BuildFlag, which the craft button then reports as missing
        /// material.
        /// </summary>
        void ShowMaterialCellInfo(int cellnum, Item materialitem,uint neednum)
        {
            //材料表里获取的装备的材料
            MaterialPositionTable MPTable = Singleton<DataTableMgr>.Instance.GetDataTable<MaterialPositionTable>(DataTableName.MATERIAL_POSITION_TABLE);
            KitBagPage mKitBagPage;

            UISprite mIconSpr = m_MaterialCellTog[cellnum].transform.FindChild("Sprite").GetComponent<UISprite>();
            UISprite mIconBoxSpr = m_MaterialCellTog[cellnum].transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
            UILabel mNameLbl = m_MaterialCellTog[cellnum].transform.FindChild("Label4").GetComponent<UILabel>();
            UILabel mHaveNumLbl = m_MaterialCellTog[cellnum].transform.FindChild("Label1").GetComponent<UILabel>();
            UILabel matetialNumLbl = m_MaterialCellTog[cellnum].transform.FindChild("Label2").GetComponent<UILabel>();
            UILabel mNeedNumLbl = m_MaterialCellTog[cellnum].transform.FindChild("Label3").GetComponent<UILabel>();
            // Cell 0 is the equipment piece: its bag page follows the itemtargettype rule.
            // SetNeedEquipInfo fills NEInfo for the go-to button, and the name label shows the
            // owned piece's strength level.
            if (cellnum == 0)
            {
                if (materialitem.GetAttribute("itemtargettype") != null && materialitem.GetAttribute("itemtargettype").AttributeValue.AsInt() == 2) 
                {
                    mKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(7);
                }
                else 
                {
                    mKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(5);
                }
                Item CellEquip = SetNeedEquipInfo(materialitem, mKitBagPage, neednum);
                mNameLbl.text = StringTable.instance.GetItemStrLvl(CellEquip.GetAttribute("itemstrenlv").AttributeValue.AsInt());

                // Handlers are added with +=, so each call to this method adds a further
                // subscription to the same toggle.
                UIEventListener.Get(m_MaterialCellTog[cellnum].gameObject).onClick += OnEquipClick;

            }
            else
            {
                // Ordinary materials name their own bag page in "itempgid". The toggle's name is
                // set to the material's position from MaterialPositionTable, which OnMaterialClick
                // parses back into a dungeon ID.
                uint bagpageid = materialitem.GetAttribute("itempgid").AttributeValue.AsUInt();
                mKitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(bagpageid);
                mNameLbl.text = materialitem.GetAttribute("itemtips1").AttributeValue.AsString();
                m_MaterialCellTog[cellnum].name = MPTable.GetMaterialPosition(materialitem.ID).ToString();
                UIEventListener.Get(m_MaterialCellTog[cellnum].gameObject).onClick += OnMaterialClick;
            }
            uint materialCount = mKitBagPage.GetItemCountByItemId(materialitem.ID);
            if (materialCount < neednum)
            {
                m_BuildFlag = false;
                matetialNumLbl.color = Color.red;
            }
            else
            {
                matetialNumLbl.color = Color.white;
            }
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(mIconSpr, mIconBoxSpr, materialitem);

            LabelColor qualityInfo = (LabelColor)materialitem.GetAttribute("itemcolor").AttributeValue.AsInt();
            string ColorInfo = LabelColorType.GetLabelColorValue(qualityInfo);

            // The label in mHaveNumLbl receives the quality-coloured item name, while Label2 and
            // Label3 show the owned and needed counts as "owned" and "/needed".
            mHaveNumLbl.text = ColorInfo + materialitem.GetAttribute("name").AttributeValue.AsString();
            matetialNumLbl.text = materialCount.ToString();
            mNeedNumLbl.text = "/" + neednum.ToString();
        }
        //所需装备的错误检测
        private Item SetNeedEquipInfo(Item materialitem, KitBagPage page, uint neednum)
        {
            MaterialPositionTable MPTable = Singleton<DataTableMgr>.Instance.GetDataTable<MaterialPositionTable>(DataTableName.MATERIAL_POSITION_TABLE);
            BuildEquipmentTable BETable = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
            Item CellEquip = materialitem;
            List<Item> items = page.GetPageItems();
            for (int i = 0; i < items.Count; i++)
            {
                Item Equip = items[i];
                if (Equip.ID == materialitem.ID)
                {
                    CellEquip = Equip;
                    break;
                }
            }

            uint materialCount = page.GetItemCountByItemId(CellEquip.ID);
            NEInfo.NeedEquip = CellEquip;
            if (materialCount < neednum)
            {
                NEInfo.IsHave = false;
                ItemColor quality = (ItemColor)CellEquip.GetAttribute("itemcolor").AttributeValue.AsInt();
                // Green equipment gets no dungeon position. For other qualities, the drawing that
                // builds this equipment is looked up, and that drawing's material position becomes
                // the target; 0 when no drawing exists.
                if (quality == ItemColor.GREEN)
                {
                    NEInfo.DrawingPosition = 0;
                }
                else
                {
                    uint DrawingID = BETable.GetBuildDrawingID(CellEquip.ID);
                    if (DrawingID != 0)
                    {
                        NEInfo.DrawingPosition = MPTable.GetMaterialPosition(DrawingID);
                    }
                    else
                    {
                        NEInfo.DrawingPosition = 0;
                    }
                }
            }
            else
            {
                NEInfo.IsHave = true;
                NEInfo.DrawingPosition = 0;
            }
            return CellEquip;
        }

        /// <summary>
        /// State shared between SetNeedEquipInfo and OnQianWangClick for the equipment cell. It is
        /// a struct held in a field, so the writes change NEInfo itself.
        /// </summary>
        private struct NeedEquipInfo
        {
            public bool IsHave;
            public Item NeedEquip;
            public uint DrawingPosition;
        };
        NeedEquipInfo NEInfo = new NeedEquipInfo();

        private void OnEquipClick(GameObject tog)
        {
            m_ChooseType = 1;
        }

        /// <summary>
        /// The toggle's name was set to a numeric material position in ShowMaterialCellInfo.
        /// Convert.ToUInt32 throws if the name is not a number, for example if the toggle was never
        /// filled.
        /// </summary>
        private void OnMaterialClick(GameObject tog)
        {
            m_ChooseType = 2;
            m_ChooseDungeonID = Convert.ToUInt32(tog.name); 
        }
    }
}
