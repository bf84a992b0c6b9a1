/*
 * Runs the quality-upgrade page of the pet-soul window for the pet held in m_CurShowItem. It shows
 * the pet's name, level, portrait, boss stamp and quality-experience bar, the upgrade chance and
 * gain per attempt, the bag count of the material item, and the current versus next-quality
 * attribute bonus. Start caches widgets and wires clicks, OnShow fills everything, and the upgrade
 * button sends a request through the magic ghost manager. Refreshes come from the MG_QUALITYUP
 * network event, one frame later through a coroutine, and from kit-bag item events, which also
 * play the result effects. Each refresh clears its widgets before reloading, so an absent pet
 * leaves zeroed placeholders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMoHunPinZhi : MoHunWindowBase
    {
        /// <summary>
        /// Set through SetMoChongList. It must be set before ProcessCareEvent or an avatar click,
        /// because both call it without a null check.
        /// </summary>
        UIMoHunMoChongList m_MoChongList; //魔宠列表
        /// <summary>
        /// Set through SetXinXiPanel and used only when a detail button registered in m_XiangXiMap
        /// is clicked.
        /// </summary>
        UIMoHunXinXi m_XinXiPanel;        //魔宠详细信息

        UILabel m_LabelEquipedName;
        UILabel m_LabelEquipedLevel;

        UILabel m_LabelEquipedQuality;
        UISprite m_SpritePortrait;
        UISprite m_SpritePortraitBorder;

        /// <summary>
        /// Base chance, extra chance over the base, and gain per attempt, all filled by
        /// LoadQualityNutriment. ClearQualityNutriment resets the first and third to "0" but leaves
        /// the extra-chance label as it was.
        /// </summary>
        UILabel m_LabelAddReate;
        UILabel m_LabelExtraAddReate;
        UILabel m_LabelAddValue;

        List<UILabel> m_LabelQualityValue;
        List<UILabel> m_LabelQualityEffectValue;

        /// <summary>
        /// Material slot with an icon, a border and a count label. Clicking it opens m_TipsPanel.
        /// </summary>
        Transform m_XuanJing;
        Transform m_BossStamp;

        Transform m_PinZhiEffectRoot;
        Transform m_PinZhiUpgreadEffectRoot;
        Transform m_PinZhiUpgreadEffect002Root;
        Transform m_YouJianTouEffectRoot;
        Transform m_PinZhiShuaXinEffectRoot;

        Transform m_PinZhiTiao;

        GameObject m_TipsPanel;
        /// <summary>
        /// Built from the quality row's decomposeItem in LoadQualityNutriment. OnShowTips reads its
        /// color, name and tips text.
        /// </summary>
        Item m_HunShiItem;
        /// <summary>
        /// The pet being shown. Every load method reads it, and most return early or hide their
        /// widgets when it is null.
        /// </summary>
        public Item m_CurShowItem;

        StringTable m_stringTable;

        /// <summary>
        /// Countdown used by Update: while m_StartRefresh is true, frame time is taken off
        /// m_DelayRefreshTime, and one refresh runs once it reaches zero or below.
        /// </summary>
        bool m_StartRefresh = false;
        float m_DelayRefreshTime = 1.0f;

        /// <summary>
        /// Result flag from UpgradeResultRet. UpdateMgItem reads it to pick the success or failure
        /// effect.
        /// </summary>
        bool m_bUpgradeSuccess = false;

        /// <summary>
        /// Maps each detail button to the item it opens. ClearEquilpedMG empties it and
        /// LoadEquilpedMG rebuilds it on every refresh.
        /// </summary>
        Dictionary<GameObject, Item> m_XiangXiMap = new Dictionary<GameObject, Item>();

        /// <summary>
        /// Caps how many attribute entries each map in LoadMagicGhostSpeciality collects.
        /// </summary>
        int MAX_SKILL_NUM = 3;

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        public override void Start()
        {
            // The avatar group. Its object name is also parsed by OnShowMoChongListPanel when it
            // is clicked.
            Transform equipedMonsterObject = m_Panel.transform.FindChild("Sprite_Touxiangyou/GameObject1");

            m_PinZhiTiao = m_Panel.transform.FindChild("Sprite_Touxiangyou/Sprite");

            m_LabelEquipedName = equipedMonsterObject.FindChild("Label_Name").GetComponent<UILabel>();
            m_LabelEquipedLevel = equipedMonsterObject.FindChild("Label_Lv").GetComponent<UILabel>();
            m_SpritePortrait = equipedMonsterObject.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            m_SpritePortraitBorder = equipedMonsterObject.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            m_BossStamp = equipedMonsterObject.FindChild("Sprite_Boss");

            m_LabelEquipedQuality = m_Panel.transform.FindChild("Label_Dangqianshu").GetComponent<UILabel>();

            m_LabelAddReate = m_Panel.transform.FindChild("Label_Jilvshu").GetComponent<UILabel>();
            m_LabelExtraAddReate = m_Panel.transform.FindChild("Label_Jilvshujia").GetComponent<UILabel>();
            m_LabelAddValue = m_Panel.transform.FindChild("Label_Meicishu").GetComponent<UILabel>();

            m_XuanJing = m_Panel.transform.FindChild("Sprite_Languang/Sprite_Yuan/Sprite_Huidi");
            UIEventListener.Get(m_XuanJing.gameObject).onClick = OnShowTips;

            // 查看已装备魔宠属性事件
            UIEventListener.Get(equipedMonsterObject.gameObject).onClick = OnShowMoChongListPanel;

            // Cached for the toast shown by OnMainBtnClicked.
            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            m_TipsPanel = m_Panel.transform.FindChild("Panel_Tips").gameObject;

            // This effect root is looked up under the panel's parent, not under the panel itself.
            m_PinZhiEffectRoot = m_Panel.transform.parent.FindChild("Effect_UI_Jueji_Root_001");

            m_PinZhiUpgreadEffectRoot = m_Panel.transform.FindChild("Effect_UI_PinZhiTiSheng_Root_001");
            m_PinZhiUpgreadEffect002Root = m_Panel.transform.FindChild("Effect_UI_PinZhiTiSheng_Root_002");

            m_YouJianTouEffectRoot = m_Panel.transform.FindChild("Effect_UI_JianTou_Root_003");

            m_PinZhiShuaXinEffectRoot = m_Panel.transform.FindChild("Effect_UI_PuTongTiSheng_Root_001");

            GameObject upResultHandler = m_Panel.transform.FindChild("Button_Tisheng").gameObject;
            UIEventListener.Get(upResultHandler).onClick += OnMainBtnClicked;

            // Global press hook that OnPressScreen uses to close the tips panel when a press lands
            // outside it.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            //预设图集
            UIAtlas atlas = FontAndAtlasMgr.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            // Passing true includes inactive children, so sprites that are hidden now still carry
            // the card atlas when they are shown later.
            UISprite[] sprites = equipedMonsterObject.GetComponentsInChildren<UISprite>(true);
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].atlas = atlas;
            }
        }

        public override void Update()
        {
            if (m_StartRefresh)
            {
                // Once the delay runs out, this reloads both the material section and the avatar
                // section, then clears the flag so the refresh does not repeat each frame.
                m_DelayRefreshTime -= BtDateTime.DeltaTime;
                if (m_DelayRefreshTime <= 0.0f)
                {
                    RefreshQualityNutriment();
                    RefreshEquilpedMG();
                    m_StartRefresh = false;
                }
            }
        }

        public override void Show()
        {
            base.Show();

            // Removed again in OnHide and OnParentClose. Calling Show twice without a hide in
            // between adds each handler twice, so a single bag change would refresh twice.
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdateMgItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += ObtainMgItem;
        }

        public override void OnShow()
        {
            LoadQualityInfo();
            RefreshQualityNutriment();

            RefreshEquilpedMG();
            LoadMagicGhostSpeciality();

            UIMoHun parent = m_PanelParent.GetComponent<UIMoHun>();
            // The same five roots are replayed by PlayUpgradeEffect, which passes true as the last
            // argument instead of false.
            parent.PlayEffect(GameConfig.EFFECT_JUEJI, m_PinZhiEffectRoot.gameObject, false);
            parent.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_YouJianTou.zwres", m_YouJianTouEffectRoot.gameObject, false);
            parent.PlayEffect("Effects/UI/UIFengmo/Effect_UI_PinZhiTiSheng_Root_001.zwres", m_PinZhiUpgreadEffectRoot.gameObject, false);
            parent.PlayEffect("Effects/UI/UIFengmo/Effect_UI_PinZhiTiSheng_002.zwres", m_PinZhiUpgreadEffect002Root.gameObject, false);
            parent.PlayEffect("Effects/UI/UIFengmo/ShuaXin_01.zwres", m_PinZhiShuaXinEffectRoot.gameObject, false);
        }

        public void SetMoChongList(UIMoHunMoChongList mochongList)
        {
            m_MoChongList = mochongList;
        }

        public void SetXinXiPanel(UIMoHunXinXi xinxiPanel)
        {
            m_XinXiPanel = xinxiPanel;
        }

        //打开魔宠列表
        private void OnShowMoChongListPanel(GameObject go)
        {
            // Worked example: the only object wired to this handler is GameObject1, whose
            // 11-character name gives Substring(10) = "1". That is non-empty, so the list opens
            // with 5. A 10-character name would give "" and -1, and a shorter one makes Substring
            // throw ArgumentOutOfRangeException.
            string sLoadOrEquip = go.name.Substring(10);
            if (string.IsNullOrEmpty(sLoadOrEquip))//魔宠装备预览
            {
                m_MoChongList.Show(-1, UIMoHunMoChongList.MoChongListType.PinZhi);
            }
            else//魔宠装备
            {
                m_MoChongList.Show(5, UIMoHunMoChongList.MoChongListType.PinZhi);
            }
        }

        //打开魔宠详细信息
        private void OnShowMoHunXinXiPanel(GameObject go)
        {
            // Keys come from LoadEquilpedMG. A button whose mapping has been cleared only logs a
            // warning.
            if (m_XiangXiMap.ContainsKey(go))
            {
                m_XinXiPanel.Show(m_XiangXiMap[go]);
            }
            else
            {
                DebugConsole.LogWarning("打开魔宠详细信息失败");
            }
        }

        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            switch (networkEventID)
            {
                case MGNetEventID.MG_QUALITYUP:                //品质提升
                    // After this, every event, the quality-up reply included, is forwarded to the
                    // pet list.
                    OnRetQualityUp(eventData);
                    break;
                default: break;
            }
            this.m_MoChongList.ProcessCareEvent(networkEventID, eventData);
        }

        public override void OnParentClose()
        {
            base.OnParentClose();

            // OnHide does the same removal. Removing a handler that is not attached is a no-op in
            // C#, so running both paths is harmless.
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdateMgItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= ObtainMgItem;
        }

        public override void OnHide()
        {
            base.OnHide();

            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdateMgItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= ObtainMgItem;
        }

        public void RefreshQualityNutriment()
        {
            // Clear first, then load. If no pet is shown, the load returns early, leaving "0"
            // labels, a grey material icon and a "0/0" bar.
            ClearQualityNutriment();
            LoadQualityNutriment();
        }

        private void ClearQualityNutriment()
        {
            m_LabelAddReate.text = "0";
            m_LabelAddValue.text = "0";

            ClearHunShiState();

            // This zeroes the quality bar. LoadEquilpedMG, not LoadQualityNutriment, fills it
            // back, so both refreshes are called together.
            m_PinZhiTiao.GetComponent<UISlider>().value = 0.0f;
            m_PinZhiTiao.FindChild("Label").GetComponent<UILabel>().text = "0/0";
            // The star is hidden here. LoadEquilpedMG shows it again only when the bar value is
            // above zero.
            m_PinZhiTiao.FindChild("Sprite_Xin").gameObject.SetActive(false);
        }

        private void ClearHunShiState()
        {
            Transform kuangTransform = m_XuanJing.FindChild("Sprite_Kuang");
            Transform iconTransform = m_XuanJing.FindChild("Sprite_Wupin");
            // Placeholder state: a white border and the grey material sprite from the equipment
            // atlas, with the count hidden.
            kuangTransform.GetComponent<UIWidget>().color = Singleton<UIAuxiliaryFunction>.Instance.GetQualityBoxColor(ItemColor.WHITE, QualityBoxType.ItemQualityBox);
            iconTransform.GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.ZhuangbeiAtlas);
            iconTransform.GetComponent<UISprite>().spriteName = IconName.WuPin_HunShiGrey;
            m_XuanJing.FindChild("Label").gameObject.SetActive(false);
        }

        private void OnShowTips(GameObject go)
        {
            // The tips text itself comes from m_HunShiItem, which is set by LoadQualityNutriment.
            if (m_CurShowItem == null) return;

            LabelColor labelColor = (LabelColor)m_HunShiItem.GetAttribute("itemcolor").AttributeValue.AsInt();
            // The name is wrapped in the item's color code and closed with [-], the NGUI
            // end-of-color tag.
            m_TipsPanel.transform.FindChild("Label_Name").GetComponent<UILabel>().text = LabelColorType.GetLabelColorValue(labelColor) + m_HunShiItem.GetAttribute("name").AttributeValue.AsString() + "[-]";
            m_TipsPanel.transform.FindChild("Label_Tips").GetComponent<UILabel>().text = m_HunShiItem.GetAttribute("itemtips1").AttributeValue.AsString();

            m_TipsPanel.SetActive(true);

        }
        private void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && m_TipsPanel != null)
            {
                // A press on the panel or inside it keeps the panel open. A press anywhere else
                // hides it.
                bool isChild = kGameObject.transform.IsChildOf(m_TipsPanel.transform);
                bool isSelf = (kGameObject == m_TipsPanel);
                if (!isChild && !isSelf)
                {
                    m_TipsPanel.gameObject.SetActive(false);
                }
            }

        }

        private void LoadQualityNutriment()
        {
            Item MGItem = m_CurShowItem;

            if (MGItem == null) return;

            //1，品质几率
            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            float mgPromoteChance = MGItem.GetAttribute("mgpromotechance").AttributeValue.AsFloat();   //魔兽提升几率
            // The stored chance is scaled to a percent, for example 0.35 becomes 35.
            mgPromoteChance *= 100f;

            //2，品质次数
            MagicGhostTables MGTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            float mgqualityexp = MGItem.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            // The quality row is picked from accumulated experience, not from the mgquality
            // attribute. Its addValue is the gain per attempt.
            int qualityid = MGTable.GetQualityID(mgqualityexp);
            MGQualityData mgQualityData = MGTable.GetMGQualityData(qualityid);
            m_LabelAddValue.text = mgQualityData.addValue.ToString();

            //3，玄晶
            uint mgQualityNutriment = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItemTotalCount(mgQualityData.decomposeItem);
            // A new item from the factory supplies the slot's icon, its quality border and, later,
            // the tips text.
            Item itemHunshi = Singleton<ItemFactory>.Instance.CreateItem(mgQualityData.decomposeItem);
            m_HunShiItem = itemHunshi;

            UISprite mgQualityNutritimentIcon = m_XuanJing.FindChild("Sprite_Wupin").GetComponent<UISprite>();
            UISprite mgQualityNutritimentBorder = m_XuanJing.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            UIAuxiliaryFunction.Instance.SetItemIconAndQualityBox(mgQualityNutritimentIcon, mgQualityNutritimentBorder, itemHunshi);

            m_LabelAddReate.text = mgQualityData.addRate + "%";
            // Worked example: a chance of 35 with addRate 20 gives Floor(35 - 20 + 0.5) = 15,
            // shown as "+15%". Adding 0.5 before Floor rounds to the nearest whole percent, so
            // 35.7 gives 16.
            m_LabelExtraAddReate.text = "+" + Mathf.Floor(mgPromoteChance - mgQualityData.addRate + 0.5f) + "%";

            m_XuanJing.FindChild("Label").GetComponent<UILabel>().text = mgQualityNutriment.ToString();
            m_XuanJing.FindChild("Label").gameObject.SetActive(true);
        }

        private void LoadQualityInfo()
        {
        }

        private void LoadMagicGhostSpeciality()
        {
            Item MGItem = m_CurShowItem;
            MagicGhostMgr mgmrg = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
            // Row 1 shows the current-quality bonus and row 2 the next-quality bonus.
            UILabel skillnamelabel1 = m_Panel.transform.FindChild("Sprite_Di/GameObject1/Label2").GetComponent<UILabel>();
            UILabel skillvaluelabel1 = m_Panel.transform.FindChild("Sprite_Di/GameObject1/Label3").GetComponent<UILabel>();

            UILabel skillnamelabel2 = m_Panel.transform.FindChild("Sprite_Di/GameObject2/Label2").GetComponent<UILabel>();
            UILabel skillvaluelabel2 = m_Panel.transform.FindChild("Sprite_Di/GameObject2/Label3").GetComponent<UILabel>();

            MagicGhostTables datatable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            bool bIsMaxQuality = false;
            if (MGItem != null)
            {
                Dictionary<string, float> attributeMap = new Dictionary<string, float>();
                Dictionary<string, float> attributeNextMap = new Dictionary<string, float>();
               
                List<MGSkillData> skillData = datatable.GetSkillData(MGItem.ID);

                uint quality = MGItem.GetAttribute("mgquality").AttributeValue.AsUInt();
                // Quality 6 or above counts as the top quality: the next-quality walk is skipped
                // and row 2 is hidden.
                bIsMaxQuality = quality >= 6 ? true : false;

                // Walks MGSkillProperty in enum order, looks up an attribute named after each
                // value, and keeps at most MAX_SKILL_NUM (3) present ones. Dictionary.Add throws
                // ArgumentException if two property types map to the same display name.
                for (int i = 0; i < (int)MGSkillProperty.MG_PROPERTY_MAX; i++)
                {
                    MGSkillProperty type = (MGSkillProperty)i;
                    DynamicAttribute dynamicAttribute = MGItem.GetAttribute(type.ToString());
                    if (dynamicAttribute != null)
                    {
                        string attributeName = datatable.GetAttributeName(type);
                        float attributeValue = dynamicAttribute.AttributeValue.AsFloat();
                        attributeMap.Add(attributeName, attributeValue);
                        if (attributeMap.Count >= MAX_SKILL_NUM)
                        {
                            break;
                        }
                    }                 
                }

                for (int i = 0; i < (int)MGSkillProperty.MG_PROPERTY_MAX; i++)
                {
                    //品质6的魔兽没有下一级品质的属性
                    if (bIsMaxQuality)
                    {
                        break;
                    }

                    MGSkillProperty type = (MGSkillProperty)i;
                    // Same walk, but the values come from the manager's next-quality lookup
                    // instead of the item itself.
                    DynamicAttribute dynamicAttribute = mgmrg.GetAttributeNextQuality(MGItem, type.ToString(), 1);
                    if (dynamicAttribute != null)
                    {
                        string attributeName = datatable.GetAttributeName(type);
                        float attributeValue = dynamicAttribute.AttributeValue.AsFloat();
                        attributeNextMap.Add(attributeName, attributeValue);
                        if (attributeNextMap.Count >= MAX_SKILL_NUM)
                        {
                            break;
                        }
                    }
                }

                if (attributeMap.Count > 0)//当前品质换行显示技能加成
                {
                    int index = 0;
                    foreach (KeyValuePair<string, float> pair in attributeMap)
                    {
                        // Only the first enumerated pair is written, and index just counts the
                        // rest. For example, a value of 12.34 is formatted with F1 as "+12.3%".
                        if (index == 0)
                        {
                            skillnamelabel1.text = string.Format("{0}{1}[-]", LabelColorType.ORANGE, pair.Key);
                            skillvaluelabel1.text = string.Format("{0}+{1:F1}%[-]", LabelColorType.LIGHTBLUE, pair.Value);
                        }

                        index++;
                    }
                }

                if (attributeNextMap.Count > 0)//下一品质换行显示技能加成
                {
                    int index = 0;
                    foreach (KeyValuePair<string, float> pair in attributeNextMap)
                    {
                        if (index == 0)
                        {
                            skillnamelabel2.text = string.Format("{0}{1}[-]", LabelColorType.ORANGE, pair.Key);
                            skillvaluelabel2.text = string.Format("{0}+{1:F1}%[-]", LabelColorType.LIGHTBLUE, pair.Value);
                        }

                        index++;
                    }
                }

                // All four labels are shown, then row 2 is hidden again at top quality. When a map
                // is empty, its labels keep the text from an earlier call.
                skillnamelabel1.gameObject.SetActive(true);
                skillvaluelabel1.gameObject.SetActive(true);
                skillnamelabel2.gameObject.SetActive(true);
                skillvaluelabel2.gameObject.SetActive(true);

                if (bIsMaxQuality)
                {
                    skillnamelabel2.gameObject.SetActive(false);
                    skillvaluelabel2.gameObject.SetActive(false);
                }
                
            }
            else
            {
                skillnamelabel1.gameObject.SetActive(false);
                skillvaluelabel1.gameObject.SetActive(false);
                skillnamelabel2.gameObject.SetActive(false);
                skillvaluelabel2.gameObject.SetActive(false);
            }
        }

        private void RefreshEquilpedMG()
        {
            //刷新魔宠大贴图            
            ClearEquilpedMG();
            LoadEquilpedMG();

        }

        private void ClearEquilpedMG()
        {
            // Emptying the map first lets LoadEquilpedMG register the detail button again without
            // reaching the duplicate warning.
            m_XiangXiMap.Clear();
        }

        private void LoadEquilpedMG()
        {// 查看已装备魔宠属性事件
            // Puts the avatar area into its empty state first, so an early return for a null pet
            // leaves it that way.
            ClearBossMGCardInfo();

            Item MGItem = m_CurShowItem;
            if (MGItem == null)
            {
                return;
            }

            MagicGhostTables MGTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            //魔宠贴图框
            float mgqualityexp = MGItem.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            int qualityid = MGTable.GetQualityID(mgqualityexp);
            // The name color comes from the quality id derived from experience, cast to ItemColor.
            string mgQualityColor = QualityColorValue.GetQualityColorValue((ItemColor)qualityid);

            //魔兽名字等级
            string mosterName = MGItem.GetAttribute("name").AttributeValue.AsString();
            int lv = MGItem.GetAttribute("level").AttributeValue.AsInt();
            int mgquality = MGItem.GetAttribute("mgquality").AttributeValue.AsInt();
            mosterName = string.Format("[{0}]{1}[-]", mgQualityColor, mosterName);
            m_LabelEquipedName.text = mosterName;
            m_LabelEquipedLevel.text = lv.ToString();

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            string sFormat = strTable.GetString("MG_QUALITY_VALUE_FORMAT");


            //魔宠品质
            m_LabelEquipedQuality.text = MoHunWindowBase.FloatToString(mgqualityexp, 1);

            //魔宠小贴图
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(m_SpritePortrait, m_SpritePortraitBorder, MGItem);

            //显示魔兽信息
            Transform monsterInfoPanel = m_LabelEquipedName.transform.parent;
            // Shows every child of the avatar area, then hides Sprite_Di and Label. This is the
            // reverse of ClearBossMGCardInfo.
            for (int i = 0; i < monsterInfoPanel.childCount; i++)
            {
                monsterInfoPanel.GetChild(i).gameObject.SetActive(true);
            }

            //隐藏魔宠技能
            monsterInfoPanel.FindChild("Sprite_Di").gameObject.SetActive(false);
            monsterInfoPanel.FindChild("Label").gameObject.SetActive(false);

            //boss魔宠印章
            bool ifBossBeast = MGItem.GetAttribute("bebossmagic").AttributeValue.AsBool();
            m_BossStamp.gameObject.SetActive(ifBossBeast);

            UILabel labelExp = m_PinZhiTiao.FindChild("Label").GetComponent<UILabel>();

            // Worked example: experience 150.7 with expValue 400 shows "150/400", because the int
            // casts truncate, and sets the slider to 0.37675. An expValue of 0 makes the float
            // division give Infinity or NaN.
            float maxExp = MGTable.MGQualityTable[qualityid].expValue;
            labelExp.text = string.Format("{0}/{1}", (int)mgqualityexp, (int)maxExp);
            m_PinZhiTiao.GetComponent<UISlider>().value = mgqualityexp / maxExp;

            Transform xiangXiObj = m_Panel.transform.FindChild("Sprite_Touxiangyou/GameObject1/Sprite_Xiang");
            if (xiangXiObj != null)
            {
                if (!m_XiangXiMap.ContainsKey(xiangXiObj.gameObject))
                {
                    m_XiangXiMap.Add(xiangXiObj.gameObject, m_CurShowItem);
                }
                else
                    DebugConsole.LogWarning("添加魔宠详细按钮出错ID:" + MGItem.ID);
                // Assigning with = replaces any earlier handler, so repeated loads do not stack
                // clicks.
                UIEventListener.Get(xiangXiObj.gameObject).onClick = OnShowMoHunXinXiPanel;
            }

            //显示魔兽擅长技能
            ClearMGSkillInfoPanelActive(true);

            // The star appears only when the bar shows some experience.
            if (m_PinZhiTiao.GetComponent<UISlider>().value > 0.0f)
            {
                m_PinZhiTiao.FindChild("Sprite_Xin").gameObject.SetActive(true);
            }
        }

        private void ClearBossMGCardInfo()
        {
            // Hides every avatar child but leaves Sprite_Di and Label visible as the empty-state
            // view.
            Transform monsterInfoPanel = m_LabelEquipedName.transform.parent;
            for (int i = 0; i < monsterInfoPanel.childCount; i++)
            {
                monsterInfoPanel.GetChild(i).gameObject.SetActive(false);
            }

            monsterInfoPanel.FindChild("Sprite_Di").gameObject.SetActive(true);
            monsterInfoPanel.FindChild("Label").gameObject.SetActive(true);

            ClearMGSkillInfoPanelActive(false);
        }

        private void ClearMGSkillInfoPanelActive(bool bActive)
        {
            // For both skill rows, true shows the content children and hides the row's "Label";
            // false does the opposite. The loop also touches "Label", and the line after it
            // overrides that.
            Transform skillPanel = m_Panel.transform.FindChild("Sprite_Di/GameObject1");
            for (int i = 0; i < skillPanel.childCount; i++)
            {
                skillPanel.GetChild(i).gameObject.SetActive(bActive);
            }
            skillPanel.FindChild("Label").gameObject.SetActive(!bActive);

            skillPanel = m_Panel.transform.FindChild("Sprite_Di/GameObject2");
            for (int i = 0; i < skillPanel.childCount; i++)
            {
                skillPanel.GetChild(i).gameObject.SetActive(bActive);
            }
            skillPanel.FindChild("Label").gameObject.SetActive(!bActive);
        }

        // 刷新玄晶界面
        private void RefreshXuanJing()
        {
            MagicGhostTables MGTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            // Requires m_CurShowItem to be non-null, since it reads the item's attribute directly.
            float mgqualityexp = m_CurShowItem.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            int qualityid = MGTable.GetQualityID(mgqualityexp);
            MGQualityData data = MGTable.GetMGQualityData(qualityid);

            int itemId = (int)data.decomposeItem;
            string resId = string.Empty;
            Item item = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)itemId);
            if (item != null)
                resId = item.GetAttribute("ico").AttributeValue.AsString();

            int itemCount = 0;
            if (GameClient.Instance.SelfPlayer.Data.KitBagSys != null)
            {
                KitBag kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
                KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1u);
                if (page != null)
                {
                    itemCount = (int)page.GetItemCountByItemId((uint)itemId);
                }
            }

            UISprite sprite = m_XuanJing.FindChild("Sprite").GetComponent<UISprite>();            
            UILabel label = m_XuanJing.FindChild("Label_Num").GetComponent<UILabel>();            

        }

        public void OnMainBtnClicked(GameObject btn)
        {
            // With no pet shown, only a toast appears. Otherwise the request goes out, and the
            // reply comes back as MG_QUALITYUP through ProcessCareEvent and as kit-bag item
            // events.
            if (m_CurShowItem == null)
            {
                UIMgr.instance.ShowToast(m_stringTable.GetString(LocalStringIndex.MG_NOT_QUALITY_NOTICE));
                return;
            }

            GameClient.Instance.SelfPlayer.IMagicGhostMgr.QualityUpgradeMG(m_CurShowItem.ItemGuid);
        }

        public void OnRetQualityUp(ToggleNetworkEventData eventData)
        {
            // The coroutine runs on the parent UIMoHun component. yield return null resumes on the
            // next frame before reloading both sections.
            m_PanelParent.GetComponent<UIMoHun>().StartCoroutine(DelayRefresh());
        }

        public IEnumerator DelayRefresh()
        {
            yield return null;
            RefreshQualityNutriment();
            RefreshEquilpedMG();
        }

        #region 升品特效

        public void UpgradeResultRet(bool bSuccess)
        {
            // Must be called before the pet's bag update arrives, so UpdateMgItem picks the right
            // effect.
            m_bUpgradeSuccess = bSuccess;
        }

        private void PlayUpgradeEffect(bool bSuccess, bool bPlayUpgrade002Effect)
        {
            UIMoHun parent = m_PanelParent.GetComponent<UIMoHun>();

            // When the quality level rose, only the 002 effect plays, with no result text or
            // sound.
            if (bPlayUpgrade002Effect)
            {
                parent.PlayEffect("Effects/UI/UIFengmo/Effect_UI_PinZhiTiSheng_002.zwres", m_PinZhiUpgreadEffect002Root.gameObject, true);                
            }
            else
            {
                parent.PlayEffect(GameConfig.EFFECT_JUEJI, m_PinZhiEffectRoot.gameObject, true);

                if (bSuccess)
                {
                    parent.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_YouJianTou.zwres", m_YouJianTouEffectRoot.gameObject, true);
                    parent.PlayEffect("Effects/UI/UIFengmo/ShuaXin_01.zwres", m_PinZhiShuaXinEffectRoot.gameObject, true);   
                }

                // Expects the result-text node at child 0 of child 0 of the root, and GetChild
                // throws if it is not there. Turning the node off before setting its children and
                // on again gives its components a new OnEnable. The child name "chenggong "
                // includes a trailing space and must match it exactly.
                Transform txt = m_PinZhiUpgreadEffectRoot.GetChild(0).GetChild(0);
                txt.gameObject.SetActive(false);
                txt.parent.gameObject.SetActive(true);
                txt.FindChild("chenggong ").gameObject.SetActive(bSuccess);
                txt.FindChild("shibai").gameObject.SetActive(!bSuccess);

                txt.gameObject.SetActive(true);

                if (bSuccess)
                {
                    SoundManager.instance.PlaySoundEffect("YSXL_Success");
                }
                else
                {
                    SoundManager.instance.PlaySoundEffect("FengMo_Fail");
                }
            }
        }
        #endregion

        private void UpdateMgItem(Item item, Item oldItem)
        {
            // Only pet-type items trigger a refresh. Every other bag update is ignored.
            int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            if (itemType == (int)GoodTypeSub.GT_MAGIC_GHOST)
            {
                RefreshQualityNutriment();
                LoadMagicGhostSpeciality();
                RefreshEquilpedMG();

                // Worked example: old quality 3 and new quality 4 plays the 002 effect, while
                // equal values play the success or failure text from m_bUpgradeSuccess. oldItem
                // must be non-null here.
                int new_mgquality = item.GetAttribute("mgquality").AttributeValue.AsInt();
                int old_mgquality = oldItem.GetAttribute("mgquality").AttributeValue.AsInt();

                PlayUpgradeEffect(m_bUpgradeSuccess, (new_mgquality > old_mgquality));
            }
        }

        private void ObtainMgItem(Item item)
        {
            // Filters by package type rather than item type, and refreshes the page without
            // playing any effect.
            int packType = item.GetAttribute("itempgid").AttributeValue.AsInt();
            if (packType == (int)PackageType.PT_MAGIC_GHOST)
            {
                RefreshQualityNutriment();
                LoadMagicGhostSpeciality();
                RefreshEquilpedMG();
            }
        }
    }
}
