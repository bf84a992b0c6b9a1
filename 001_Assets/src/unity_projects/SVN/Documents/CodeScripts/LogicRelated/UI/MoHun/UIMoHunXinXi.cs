/*
 * Shows the detail page of one magic-ghost item. Show stores the item, and OnShow calls
 * LoadItemDetail, which fills the card header, up to three skill bonus lines and seven floored
 * base stats from that item's attributes. Init must run before Start because Start fills the lists
 * that Init creates. The card setup also wires the go-to button. Its handler looks up the item's
 * fragment config. When a dungeon is set, it checks whether the player can reach that dungeon
 * through the current task or the passed-dungeon record, then hands the ID to the dungeon
 * selection panel; otherwise it shows a toast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMoHunXinXi: MoHunWindowBase
    {
        #region override
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            // These lists are created here rather than at declaration, so Start, which fills them,
            // depends on Init having run first.
            m_LabelSkillDesc = new List<UILabel>();
            m_goSpecialList = new Dictionary<MGSpecialProperty, GameObject>();
        }
        public override void Start()
        {
            // All stat rows and the three skill rows sit under the GameObject child, while the
            // go-to and close buttons sit directly under the panel.
            Transform trans = m_Panel.transform.FindChild("GameObject");
            m_ButtonQianWang = m_Panel.transform.FindChild("Button_Qianwang").gameObject;

            for(int i = 1; i <= 3; i++)
            {
                m_LabelSkillDesc.Add(trans.FindChild("Label_Jiacheng"+i).GetComponent<UILabel>());
            }

            m_LabelHPMax = trans.FindChild("Label_Shengming/Label").GetComponent<UILabel>();
            m_LabelPhyAtk = trans.FindChild("Label_Wugong/Label").GetComponent<UILabel>();
            m_LabelPhyDef = trans.FindChild("Label_WuFang/Label").GetComponent<UILabel>();
            m_LabelMagAtk = trans.FindChild("Label_Fagong/Label").GetComponent<UILabel>();
            m_LabelMagDef = trans.FindChild("Label_Fafang/Label").GetComponent<UILabel>();
            m_LabelPeerAtk = trans.FindChild("Label_Juegong/Label").GetComponent<UILabel>();
            m_LabelPeerDef = trans.FindChild("Label_Juefang/Label").GetComponent<UILabel>();

            UIEventListener.Get(m_Panel.transform.FindChild("Button_Guanbi").gameObject).onClick += OnCloseBtnClick;
        }
        public override void Update()
        {
        }
        public override void OnShow()
        {
            // Rebuilds every field from m_Item on each show, so the item must already be set.
            LoadItemDetail();
        }
        public override void OnHide()
        {
        }    
        #endregion


        #region vars
        /// <summary>
        /// Set by Show and read by LoadItemDetail and the go-to handler; it is null until the first
        /// Show.
        /// </summary>
        private Item m_Item = null;

        private UISprite m_SpriteTouXiangDi;
        private UISprite m_SpriteTouXiangBorder;
        private UILabel m_LabelQuality;
        private UILabel m_LabelLevel;

        private UILabel m_LabelHPMax;
        private UILabel m_LabelPhyAtk;
        private UILabel m_LabelPhyDef;
        private UILabel m_LabelMagAtk;
        private UILabel m_LabelMagDef;
        private UILabel m_LabelPeerAtk;
        private UILabel m_LabelPeerDef;

        private UILabel m_LabelName;

        private GameObject m_ButtonQianWang;
        /// <summary>
        /// The dungeon chosen by the go-to button. 0 means none, and in that case
        /// GotoMaterialDungeon only shows a toast.
        /// </summary>
        private uint m_ChooseDungeonID = 0;

        private List<Transform> m_attributeList = new List<Transform>();
        private List<Transform> m_specialityList = new List<Transform>();

        /// <summary>
        /// This initializer runs when the window object is constructed, so the magic-ghost table
        /// must already be loaded by then.
        /// </summary>
        private MagicGhostTables m_MgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

        Dictionary<MGSpecialProperty, GameObject> m_goSpecialList;
        List<UILabel> m_LabelSkillDesc;
        #endregion

        #region functions
        /// <summary>
        /// Reads mgqualityexp and each base stat without null checks, so the item must carry all of
        /// these attributes.
        /// </summary>
        public void LoadItemDetail()
        {
            SetCardInfo(m_Panel.transform.FindChild("GameObject/kapai"), m_Item);
            Item equipMG = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;

            MagicGhostMgr migMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
            MagicGhostTables mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            DynamicAttribute attribLevelUPExp = m_Item.GetAttribute("mgqualityexp");
            float mgExp = attribLevelUPExp.AttributeValue.AsFloat();
            int qualityTableId = mgTables.GetQualityID(mgExp);
            string strQualityColor = QualityColorValue.GetQualityColorValue((ItemColor)qualityTableId);

            List<MGSkillData> listMGSkillData = mgTables.GetSkillData(m_Item.ID);
            int showedSkillNumber = 0;
            // Hides all three skill rows first so that an item with fewer skills does not keep
            // rows from the previous item.
            for (int i = 0; i < m_LabelSkillDesc.Count; i++)
            {
                m_LabelSkillDesc[i].gameObject.SetActive(false);
            }
            // Skill rows are filled only when the table lists skill data for this item ID, but the
            // values come from the item's own attributes. Properties are checked in enum order
            // from 0 to 15 and fill rows from the top, stopping after three. For example, an item
            // with properties 2, 5, 7 and 9 shows the first three.
            if (listMGSkillData != null && listMGSkillData.Count > 0)
            {
                MGQualityData CurMGQualityData = mgTables.GetMGQualityData(qualityTableId);
                for (int i = 0; i < 16; i++)
                {
                    MGSkillProperty eProperty = (MGSkillProperty)i;
                    DynamicAttribute skillAttri = m_Item.GetAttribute(eProperty.ToString());
                    if (skillAttri != null)
                    {
                        float fValue = skillAttri.AttributeValue.AsFloat();
                        string property = mgTables.GetAttributeName((MGSkillProperty)i);

                        m_LabelSkillDesc[showedSkillNumber].text = property;
                        UILabel percentLabel = m_LabelSkillDesc[showedSkillNumber].transform.FindChild("Label").GetComponent<UILabel>();
                        // One decimal with a leading plus; for example, 7.24 becomes +7.2%.
                        percentLabel.text = string.Format(string.Format("+{0:F1}%", fValue));

                        m_LabelSkillDesc[showedSkillNumber].gameObject.SetActive(true);
                        showedSkillNumber++;
                        if (showedSkillNumber >= m_LabelSkillDesc.Count)
                            break;
                    }
                }
            }

            float hpMax = 0.0f, fPhyAtk = 0.0f, fPhyDef = 0.0f, fMagAtk = 0.0f, fMagDef = 0.0f, fPeerAtk = 0.0f, fPeerDef = 0.0f;

            hpMax = m_Item.GetAttribute("hpmax").AttributeValue.AsFloat();
            fPhyAtk = m_Item.GetAttribute("phyatk").AttributeValue.AsFloat();
            fPhyDef = m_Item.GetAttribute("phydef").AttributeValue.AsFloat();
            fMagAtk = m_Item.GetAttribute("magatk").AttributeValue.AsFloat();
            fMagDef = m_Item.GetAttribute("magdef").AttributeValue.AsFloat();
            fPeerAtk = m_Item.GetAttribute("peeratk").AttributeValue.AsFloat();
            fPeerDef = m_Item.GetAttribute("peerdef").AttributeValue.AsFloat();

            // Each stat is floored and wrapped in an NGUI color tag that [-] closes; for example,
            // 1234.8 displays as 1234 in that color.
            m_LabelHPMax.text = "[f7b936]" + Mathf.Floor(hpMax) + "[-]";
            m_LabelPhyAtk.text = "[f7b936]" + Mathf.Floor(fPhyAtk) + "[-]";
            m_LabelPhyDef.text = "[f7b936]" + Mathf.Floor(fPhyDef) + "[-]";
            m_LabelMagAtk.text = "[f7b936]" + Mathf.Floor(fMagAtk) + "[-]";
            m_LabelMagDef.text = "[f7b936]" + Mathf.Floor(fMagDef) + "[-]";
            m_LabelPeerAtk.text = "[f7b936]" + Mathf.Floor(fPeerAtk) + "[-]";
            m_LabelPeerDef.text = "[f7b936]" + Mathf.Floor(fPeerDef) + "[-]";
        }

        /// <summary>
        /// Fills the card under kapai with name, level, icon, quality border and boss mark, and
        /// arms the go-to button.
        /// </summary>
        private void SetCardInfo(Transform kapai, Item mgItem)
        {
            UILabel label_Name = kapai.FindChild("Label_Name").GetComponent<UILabel>();
            UILabel label_Lv = kapai.FindChild("Label_Lv").GetComponent<UILabel>();
            UISprite sprite_Dengjidi = kapai.FindChild("Sprite_Dengjidi").GetComponent<UISprite>();
            UISprite sprite_Touxiang = kapai.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            UISprite sprite_Ditiao = kapai.FindChild("Sprite_Ditiao").GetComponent<UISprite>();
            UISprite sprite_Beijing = kapai.FindChild("Sprite_Beijing").GetComponent<UISprite>();
            UISprite border = kapai.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            UISprite label_Boss = kapai.FindChild("Sprite_Boss").GetComponent<UISprite>();

            // These four sprites draw from the card atlas; SetMGCardIconAndQualityBox sets the
            // icon and border separately.
            UIAtlas KaPaiAtlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            sprite_Dengjidi.atlas = KaPaiAtlas;
            sprite_Ditiao.atlas = KaPaiAtlas;
            sprite_Beijing.atlas = KaPaiAtlas;
            label_Boss.atlas = KaPaiAtlas;

            string strName = mgItem.GetAttribute("name").AttributeValue.AsString();
            string strLevel = mgItem.GetAttribute("level").AttributeValue.AsString();
            bool isMGBoss = mgItem.GetAttribute("bebossmagic").AttributeValue.AsBool();

            label_Name.text = strName;
            label_Lv.text = strLevel;

            // Every child is turned on first, and the boss mark is set afterwards so that a
            // non-boss item hides it again. Swapping these two steps would always show the mark.
            for (int i = 0; i < kapai.childCount; i++)
            {
                kapai.GetChild(i).gameObject.SetActive(true);
            }

            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(sprite_Touxiang, border, mgItem);
            label_Boss.gameObject.SetActive(isMGBoss);

            kapai.gameObject.SetActive(true);
            // The inner kapai child is optional and is shown only if present.
            Transform cardKapai = kapai.FindChild("kapai");
            if (cardKapai != null)
            {
                cardKapai.gameObject.SetActive(true);
            }

            m_ButtonQianWang.SetActive(true);
            // Assigned with =, so refreshing the card replaces the handler instead of adding
            // another.
            UIEventListener.Get(m_ButtonQianWang).onClick = OnQianWangButtonClicked;
        }

        /// <summary>
        /// Scans the fragment configs in turn for the current item's ID; if no entry matches, the
        /// click does nothing. A dungeon ID of 0 leads only to a toast.
        /// </summary>
        private void OnQianWangButtonClicked(GameObject go)
        {
            Dictionary<uint, MGFragmentConfig>.Enumerator iter = m_MgTables.MGFragmentConfigDic.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Key == m_Item.ID)
                {
                    if (iter.Current.Value.uDungeonID == 0)
                    {
                        UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DUNGEON_NOT_OPEN));
                    }
                    else
                    {
                        m_ChooseDungeonID = iter.Current.Value.uDungeonID;
                        GotoMaterialDungeon();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the related dungeon ID for EASY or ELITE dungeons. It returns the input
        /// unchanged for other types or when the global table has no entry. For example, if 1002 is
        /// ELITE with related ID 1001, the result is 1001, so a passed dungeon can match the chosen
        /// one through its related ID.
        /// </summary>
        private UInt32 GetEasyDungeonID(UInt32 uDungeonID)
        {
            GlobalTable GlobalTables = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue dungeon = GlobalTables.GetWorldValue(uDungeonID);
            if (dungeon == null)
            {
                return uDungeonID;
            }

            if(dungeon.m_eDungeonLevelType == DungeonLevelType.EASY || dungeon.m_eDungeonLevelType == DungeonLevelType.ELITE)
            {
                return dungeon.m_uRelateDungeonID;
            }

            return uDungeonID;
        }

        /// <summary>
        /// Runs two checks in order: first the current task's dungeon, then the player's
        /// passed-dungeon record. The first match closes UIMoHun and sends the chosen ID to
        /// UISelectDungeonPanel with the DungeonHint message. If neither matches, a toast is shown.
        /// </summary>
        private void GotoMaterialDungeon()
        {
            //如果选择的地图ID等于 任务的副本ID 
            Task curTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetCurrentTask();
            if(curTask != null)
            {
                UInt32 curTaskDungeonID = curTask.TaskTemplet.p_uDungeonID;
                if (m_ChooseDungeonID != 0 && m_ChooseDungeonID == curTaskDungeonID)
                {
                    UIMgr.instance.CloseUi<UIMoHun>();
                    UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, UInt32>("DungeonHint", m_ChooseDungeonID);
                    return;
                }
            }


            // The dungeonevaluate string is parsed into an int table whose keys are used as
            // dungeon IDs; its values are not used here.
            DynamicAttribute passDungeonAttr = GameClient.Instance.SelfPlayer.Data.GetAttribute("dungeonevaluate");
            if (passDungeonAttr != null)
            {
                Dictionary<Int32, Int32> dicDungeonID = new Dictionary<Int32, Int32>();
                String strDungeonID = passDungeonAttr.AttributeValue.AsString();
                dicDungeonID = ValueParser.ConvertStringToIntTable(strDungeonID);

                foreach (Int32 iDungeonID in dicDungeonID.Keys)
                {
                    if (m_ChooseDungeonID != 0)
                    {
                        // A recorded dungeon counts if it equals the chosen ID directly or through
                        // GetEasyDungeonID.
                        if (iDungeonID == m_ChooseDungeonID || GetEasyDungeonID((uint)iDungeonID) == m_ChooseDungeonID)
                        {
                            UIMgr.instance.CloseUi<UIMoHun>();
                            UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, UInt32>("DungeonHint", m_ChooseDungeonID);
                            return;
                        }
                    }
                }
            }

            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DUNGEON_NOT_OPEN));
        }

        public void ClearList()
        {
        }

        /// <summary>
        /// Stores the item before base.Show so that it is in place for LoadItemDetail when OnShow
        /// runs.
        /// </summary>
        public void Show(Item item)
        {
            m_Item = item;
            base.Show();
        }
        #endregion

        #region event
        public void OnCloseBtnClick(GameObject btn)
        {
            Hide();
        }
        #endregion


        #region UI回调
        /// <summary>
        /// Left empty: this window holds no press-screen subscription to drop when the parent
        /// closes.
        /// </summary>
        public override void OnParentClose()
        {

        }
        #endregion
    }
}
