/*
 * Shows the rewards for the guild boss at the guild's current boss level, and a tip popup for a
 * clicked reward. Init creates the five row slots, the icon-to-reward map and the table reference.
 * Start binds the rows and the close button to prefab children, and OnShow calls Refresh, so Init
 * must run before Start, and Start before the first Refresh. Refresh fills five rows from
 * GroupBossTable and records each filled icon with its reward in m_MapButton. OnShowTips reads
 * that map to place and fill the tip panel, and OnPressScreen hides the panel when a press lands
 * outside it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
    public class UIBangPaiBossRewardList : BangPaiPageBase
    {
        UILabel m_kBossLevel;
        GroupBossTable m_groupBossTable;
        /// <summary>
        /// One entry per prefab row: index k holds Panel_Label/Obj_(k+1), so index 0 is Obj_1 and
        /// index 4 is Obj_5.
        /// </summary>
        GameObject[] m_RewardObject;
        /// <summary>
        /// Maps each icon filled during the latest Refresh to the reward drawn on it; OnShowTips
        /// uses it to look up what was clicked.
        /// </summary>
        Dictionary<GameObject, GroupBossRewardInfo> m_MapButton;
        /// <summary>
        /// Popup that OnShowTips fills and moves and OnPressScreen hides; it starts as whatever
        /// state the prefab gives it.
        /// </summary>
        GameObject m_TipPanel;
        public UIBangPaiBossRewardList()
        {
        }

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            // Fixed at five to match the five reward lists Refresh draws and the Obj_1 to Obj_5
            // lookup in Start.
            m_RewardObject = new GameObject[5];
            m_MapButton = new Dictionary<GameObject, GroupBossRewardInfo>();
            m_groupBossTable = Singleton<DataTableMgr>.Instance.GetDataTable<GroupBossTable>(DataTableName.GROUP_BOSS_TABLE);
        }

        public override void Start()
        {
            // The child named Button closes the whole reward list through the panel logic object.
            UIEventListener.Get(m_Panel.transform.FindChild("Button").gameObject).onClick += delegate(GameObject go)
            {
                m_PanelLogicObject.GuildBossRewardList.Hide();
            };
            m_TipPanel = m_Panel.transform.FindChild("Panel_Tips").gameObject;
            m_kBossLevel = m_Panel.transform.FindChild("Label_Level").GetComponent<UILabel>();
            for (int i = 0; i < m_RewardObject.Length; ++i)
            {
                m_RewardObject[i] = m_Panel.transform.FindChild("Panel_Label/Obj_" + (i+1).ToString()).gameObject;
            }

            // Subscribes to every screen press so the tip popup can close when the player presses
            // somewhere else.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
        }

        public override void OnShow()
        {
            Refresh();
        }

        void ResetLabel()
        {
            m_kBossLevel.text = string.Empty;
            // Clearing is required before Refresh adds entries again, because Dictionary.Add
            // throws when an icon registered by an earlier refresh is added a second time.
            m_MapButton.Clear();
        }

        public override void Refresh()
        {
            ResetLabel();
            // The same level is shown in the label and used as the key for all five table lookups
            // below.
            uint level = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GuildBossData.BoosLevel;
            m_kBossLevel.text = level.ToString();
            // Row 0 (Obj_1) gets the ranking reward list selected by second argument 1; rows 1 and
            // 2 use 2 and 4. Reward i goes into Sprite1/Sprite_Wupin(i+1), so the third reward
            // lands in Sprite_Wupin3. A list longer than the row's slot count makes FindChild
            // return null, and the GetComponent call that follows then throws.
            List<GroupBossRewardInfo> chuangShouReward = m_groupBossTable.GetRankingReward(level, 1);
            for (int i = 0; i < chuangShouReward.Count; ++i)
            {
                UISprite iconSprite = m_RewardObject[0].transform.FindChild("Sprite1/Sprite_Wupin" + (i + 1).ToString()).GetComponent<UISprite>();
                UISprite bordSprite = iconSprite.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel labelLabel = iconSprite.transform.FindChild("Label").GetComponent<UILabel>();
                // Item ID 1 is not looked up in ItemFactory. It is drawn with the
                // IconName.BangGong sprite from CailiaoAtlas inside a white box, and OnShowTips
                // gives the same ID fixed text.
                if (chuangShouReward[i].m_uItemID == 1)
                {
                    iconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    iconSprite.spriteName = IconName.BangGong;
                    bordSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(chuangShouReward[i].m_uItemID);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(iconSprite, bordSprite, item);
                }
                // Registering the icon is what lets OnShowTips find this reward when the icon is
                // clicked.
                m_MapButton.Add(iconSprite.gameObject, chuangShouReward[i]);
                // Plain assignment rather than += leaves a single handler on each icon however
                // many times Refresh runs.
                UIEventListener.Get(iconSprite.gameObject).onClick = OnShowTips;
                // The count is shown through MiscUtils.ProduceLargeNumberString rather than as a
                // raw number.
                labelLabel.text = MiscUtils.ProduceLargeNumberString(chuangShouReward[i].m_uItemCount);
            }
            List<GroupBossRewardInfo> paiMingReward = m_groupBossTable.GetRankingReward(level, 2);
            for (int i = 0; i < paiMingReward.Count; ++i)
            {
                // Same filling steps as row 0, into Obj_2's slots.
                UISprite iconSprite = m_RewardObject[1].transform.FindChild("Sprite1/Sprite_Wupin" + (i + 1).ToString()).GetComponent<UISprite>();
                UISprite bordSprite = iconSprite.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel labelLabel = iconSprite.transform.FindChild("Label").GetComponent<UILabel>();
                if (paiMingReward[i].m_uItemID == 1)
                {
                    iconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    iconSprite.spriteName = IconName.BangGong;
                    bordSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(paiMingReward[i].m_uItemID);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(iconSprite, bordSprite, item);
                }
                m_MapButton.Add(iconSprite.gameObject, paiMingReward[i]);
                UIEventListener.Get(iconSprite.gameObject).onClick = OnShowTips;
                labelLabel.text = MiscUtils.ProduceLargeNumberString(paiMingReward[i].m_uItemCount);
            }
            List<GroupBossRewardInfo> ShouhuzheReward = m_groupBossTable.GetRankingReward(level, 4);
            for (int i = 0; i < ShouhuzheReward.Count; ++i)
            {
                // Same filling steps as row 0, into Obj_3's slots.
                UISprite iconSprite = m_RewardObject[2].transform.FindChild("Sprite1/Sprite_Wupin" + (i + 1).ToString()).GetComponent<UISprite>();
                UISprite bordSprite = iconSprite.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel labelLabel = iconSprite.transform.FindChild("Label").GetComponent<UILabel>();
                if (ShouhuzheReward[i].m_uItemID == 1)
                {
                    iconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    iconSprite.spriteName = IconName.BangGong;
                     bordSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(ShouhuzheReward[i].m_uItemID);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(iconSprite, bordSprite, item);
                }
                m_MapButton.Add(iconSprite.gameObject, ShouhuzheReward[i]);
                UIEventListener.Get(iconSprite.gameObject).onClick = OnShowTips;
                labelLabel.text = MiscUtils.ProduceLargeNumberString(ShouhuzheReward[i].m_uItemCount);
            }
            // Row 3 (Obj_4) takes the list from GetTakePartInReward, which needs only the level.
            List<GroupBossRewardInfo> canyuReward = m_groupBossTable.GetTakePartInReward(level);
            for (int i = 0; i < canyuReward.Count; ++i)
            {
                UISprite iconSprite = m_RewardObject[3].transform.FindChild("Sprite1/Sprite_Wupin" + (i + 1).ToString()).GetComponent<UISprite>();
                UISprite bordSprite = iconSprite.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel labelLabel = iconSprite.transform.FindChild("Label").GetComponent<UILabel>();
                if (canyuReward[i].m_uItemID == 1)
                {
                    iconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    iconSprite.spriteName = IconName.BangGong;
                    bordSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(canyuReward[i].m_uItemID);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(iconSprite, bordSprite, item);
                }
                m_MapButton.Add(iconSprite.gameObject, canyuReward[i]);
                UIEventListener.Get(iconSprite.gameObject).onClick = OnShowTips;
                labelLabel.text = MiscUtils.ProduceLargeNumberString(canyuReward[i].m_uItemCount);
            }
            // Row 4 (Obj_5) takes the list from GetHitReward, which also needs only the level.
            List<GroupBossRewardInfo> jixiReward = m_groupBossTable.GetHitReward(level);
            for (int i = 0; i < jixiReward.Count; ++i)
            {
                UISprite iconSprite = m_RewardObject[4].transform.FindChild("Sprite1/Sprite_Wupin" + (i + 1).ToString()).GetComponent<UISprite>();
                UISprite bordSprite = iconSprite.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel labelLabel = iconSprite.transform.FindChild("Label").GetComponent<UILabel>();
                if (jixiReward[i].m_uItemID == 1)
                {
                    iconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    iconSprite.spriteName = IconName.BangGong;
                    bordSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(jixiReward[i].m_uItemID);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(iconSprite, bordSprite, item);
                }
                m_MapButton.Add(iconSprite.gameObject, jixiReward[i]);
                UIEventListener.Get(iconSprite.gameObject).onClick = OnShowTips;
                labelLabel.text = MiscUtils.ProduceLargeNumberString(jixiReward[i].m_uItemCount);
            }
        }

        void OnShowTips(GameObject go) 
        {
            // Clicks on icons not registered by the latest Refresh fall through without showing
            // anything.
            if (m_MapButton.ContainsKey(go))
            { 
                Bounds selfBounds = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
                // The true argument makes inactive widgets count, so the panel can be measured
                // while it is still hidden.
                Bounds tipsBounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_TipPanel.transform,true);
                // Moves the tip left by half the icon's width and up by half the icon's height
                // plus half the tip's height. Example: icon extents (40, 40) and tip extent y 60
                // give a world offset of (-40, 100) from the icon's position.
                m_TipPanel.transform.position = go.transform.position + new Vector3(-selfBounds.extents.x,selfBounds.extents.y + tipsBounds.extents.y);
                // After the world-space placement, the tip is raised a further 29 local units.
                m_TipPanel.transform.localPosition = m_TipPanel.transform.localPosition + new Vector3(0f, 29f,0f);
                // White stays only for item ID 1; every other item replaces it with the template's
                // itemcolor attribute.
                LabelColor labelColor = LabelColor.WHITE;
                UILabel nameLabel = m_TipPanel.transform.FindChild("Label_Name").GetComponent<UILabel>();
                UILabel tipLabel = m_TipPanel.transform.FindChild("Label_Tips").GetComponent<UILabel>();

                if (m_MapButton[go].m_uItemID == 1)
                {
                    // NGUI color markup: the prefix from GetLabelColorValue opens the color and
                    // [-] closes it, so only the name is tinted.
                    nameLabel.text = LabelColorType.GetLabelColorValue(labelColor) + "帮贡[-]";
                    tipLabel.text = "使用后获得帮贡";
                }
                else {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(m_MapButton[go].m_uItemID);
                    // The itemcolor attribute is read as an int and cast straight to LabelColor.
                    labelColor = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                    nameLabel.text = LabelColorType.GetLabelColorValue(labelColor) + item.GetAttribute("name").AttributeValue.AsString()+ "[-]";
                    tipLabel.text = item.GetAttribute("itemtips1").AttributeValue.AsString();
                }
                // The panel is shown only after its text and position are set.
                m_TipPanel.SetActive(true);
            }
        }

        void OnPressScreen(GameObject kGameObject)
        {
            if(kGameObject != null && m_TipPanel != null)
            {
                // A press on the tip panel itself or on any of its descendants keeps it open; any
                // other non-null press hides it.
                bool tipsIncludeIns = kGameObject.transform.IsChildOf(m_TipPanel.transform);
                bool tipsIsIns = kGameObject == m_TipPanel;
                if(!tipsIncludeIns && !tipsIsIns)
                {
                    m_TipPanel.gameObject.SetActive(false);
                }
            }
        }
    }
}
