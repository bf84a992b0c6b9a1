/*
 * Drives a panel of four MG card slots, filled from the player's refresh list or, while a
 * challenge MG is pending, from that single card in slot 0, plus a header for the equipped MG and
 * a detail panel for the selected slot. Init caches the data tables and the player's MG manager,
 * and Start must run after it to find every widget by child path, hook the click handlers and load
 * one refresh effect under each slot. Button clicks only send requests through IMagicGhostMgr. The
 * replies come back through ProcessCareEvent, whose handlers either redraw at once or start a
 * card-flip coroutine on GameClient that redraws partway through the animation. The selected slot
 * is stored as its "Toggle_N" root object, and the name suffix is the 1-based index into the
 * refresh list that removal, the detail panel and the remove button all parse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class UIMoHunHuoQu : MoHunWindowBase
    {
        /// <summary>
        /// Exposes the refresh-in-progress flag so other code can set it. While it is true, both
        /// refresh buttons show a toast and the extract button does nothing. The countdown in
        /// Update clears it.
        /// </summary>
        public bool Refreshing
        {
            get { return this.m_bRefreshing; }
            set { this.m_bRefreshing = value; }
        }

        /// <summary>
        /// Only caches lookups and resets state. No widget fields exist yet, so every Refresh*
        /// method depends on Start having run after this.
        /// </summary>
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            this.m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            this.m_entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            this.m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            this.m_SelectedToggle = null;
            this.m_PlayerMGMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
            this.m_bRefreshing = false;
            this.m_bRemoving = false;
            this.m_RefreshEffect = new List<GameObject>();
        }

        /// <summary>
        /// Resolves all widgets by fixed child paths, so renaming a node in the panel prefab breaks
        /// the matching lookup here. It also registers the click handlers and starts loading the
        /// slot refresh effects.
        /// </summary>
        public override void Start()
        {
            Transform transform  = null;

            transform = m_Panel.transform.FindChild("Sprite_Touxiang/GameObject1");
            m_SpritePortrait        = transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            m_SpritePortraitBorder  = transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            m_LabelLevel            = transform.FindChild("Label_Lv").GetComponent<UILabel>();
            m_LabelName             = transform.FindChild("Label_Name").GetComponent<UILabel>();
            m_BossStamp             = transform.FindChild("Sprite_Boss").gameObject;

            transform = m_Panel.transform.FindChild("Sprite_Touxiang/Sprite_Di");
            m_LabelSkillName        = transform.FindChild("Label_Jineng").GetComponent<UILabel>();
            m_LabelSkillDescribe    = transform.FindChild("Label_Xiaoguo").GetComponent<UILabel>();

            //Init Toggle List
            UIMoHun panelGroup = m_PanelParent.GetComponent<UIMoHun>();

            // m_RefreshList and m_vLocalPosition are filled in the same loop, so index i of each
            // refers to the same slot "Toggle_(i+1)".
            m_RefreshList = new List<Transform>();
            m_vLocalPosition = new List<Vector3>();

            List<Transform> listPg = new List<Transform>();
            // Slots are numbered from 1 to 4 in the hierarchy. That 1-based number is the suffix
            // that later gets parsed back out of the selected toggle's name.
            for (int i = 1; i <= 4; ++i)
            {
                transform =  m_Panel.transform.FindChild("Toggle_" + i);

                GameObject toggleObj = transform.FindChild("CardItem/Toggle").gameObject;
                // The click listener sits on the inner CardItem/Toggle object. OnPortraitClicked
                // climbs two parents from it to reach the "Toggle_N" root.
                UIEventListener.Get( toggleObj ).onClick += new UIEventListener.VoidDelegate(OnPortraitClicked);

                // The slot's starting position is recorded so PlayChouQuEffect can slide a card to
                // slot 0's spot and then put every slot back where it was.
                m_vLocalPosition.Add(transform.localPosition);

                // The effect root suffix is offset by two from the slot number. For example,
                // "Toggle_1" uses "Effect_UI_Shuaxin_Root_003" and "Toggle_4" uses "..._006".
                Transform effectTran = transform.FindChild("Effect_UI_Shuaxin_Root_00" + (i + 2));
                // The effect instance is only added to m_RefreshEffect when this callback runs, so
                // that list holds whatever instances have been delivered so far, in callback
                // order.
                panelGroup.PlayEffect(GameConfig.EFFECT_SHUAXIN_PATH, effectTran.gameObject, (o) =>
                    {
                        o.transform.localScale = Vector3.one;
                        m_RefreshEffect.Add(o);

                    }, false);

                m_RefreshList.Add(transform);

            }

            m_BtnGaoJiShuaXin   = m_Panel.transform.FindChild("Image Button_Gaoji").gameObject;
            m_BtnChouQu         = m_Panel.transform.FindChild("Image Button_Chouqu").gameObject;
            m_BtnQuZhu          = m_Panel.transform.FindChild("Image Button_Quzhu").gameObject;
            m_BtnShuaXin        = m_Panel.transform.FindChild("Image Button_Shuaxin").gameObject;
            m_BtnTianZhan       = m_Panel.transform.FindChild("Button_Tiaozhan").gameObject;
            m_BtnShouHun        = m_Panel.transform.FindChild("Button_Shouhun").gameObject;

            m_SprQuZhuSilver               = m_Panel.transform.FindChild("Sprite_2").GetComponent<UISprite>();
            m_LabelQuZhu        = m_Panel.transform.FindChild("Label_2").GetComponent<UILabel>();
            m_LabelGaojiShuaXin = m_Panel.transform.FindChild("Image Button_Gaoji/Label_1").GetComponent<UILabel>();
            m_LabelShuaXin      = m_Panel.transform.FindChild("Label_3").GetComponent<UILabel>();
            // The advanced refresh button is shown only when the VIP level is at least 6, and this
            // is checked once, here in Start.
            m_BtnGaoJiShuaXin.SetActive( Singleton<VipMgr>.Instance.GetVipLevel() >= 6
                                        );


            m_HintPanel         = m_Panel.transform.FindChild("Sprite_Shuxingdi/GameObject2").gameObject;
            m_DescribePanel     = m_Panel.transform.FindChild("Sprite_Shuxingdi/GameObject1").gameObject;

            m_LabelExp          = m_DescribePanel.transform.FindChild("Label_5/Label").GetComponent<UILabel>(); 
            m_LabelHPMax        = m_DescribePanel.transform.FindChild("Label_3/Label").GetComponent<UILabel>(); 
            m_LabelPhyAtk       = m_DescribePanel.transform.FindChild("Label_7/Label").GetComponent<UILabel>(); 
            m_LabelPhyDef       = m_DescribePanel.transform.FindChild("Label_9/Label").GetComponent<UILabel>(); 
            m_LabelMagAtk       = m_DescribePanel.transform.FindChild("Label_8/Label").GetComponent<UILabel>(); 
            m_LabelMagDef       = m_DescribePanel.transform.FindChild("Label_10/Label").GetComponent<UILabel>(); 
            m_LabelPeerAtk      = m_DescribePanel.transform.FindChild("Label_4/Label").GetComponent<UILabel>(); 
            m_LabelPeerDef      = m_DescribePanel.transform.FindChild("Label_6/Label").GetComponent<UILabel>();

            m_LabelSelectedSkillName = m_DescribePanel.transform.FindChild("Sprite_1/Label_2").GetComponent<UILabel>();

            // Exactly three labels are available for the selected card's properties, so
            // RefreshCardInfo stops listing properties after three.
            m_LabelSelectedSkillDesc    = new UILabel[3];
            m_LabelSelectedSkillDesc[0] = m_DescribePanel.transform.FindChild("Sprite_2/Label_2").GetComponent<UILabel>();
            m_LabelSelectedSkillDesc[1] = m_DescribePanel.transform.FindChild("Sprite_2/Label_3").GetComponent<UILabel>();
            m_LabelSelectedSkillDesc[2] = m_DescribePanel.transform.FindChild("Sprite_2/Label_4").GetComponent<UILabel>();

            // The advanced refresh click handler goes on a same-named child inside the button
            // object. Every other button gets its handler on the button object itself.
            GameObject gaojiButton = m_BtnGaoJiShuaXin.transform.FindChild("Image Button_Gaoji").gameObject;
            UIEventListener.Get(gaojiButton).onClick        += new UIEventListener.VoidDelegate(OnGaojiShuaXinClicked);
            UIEventListener.Get(m_BtnShuaXin.gameObject).onClick        += new UIEventListener.VoidDelegate(OnShuaXinClicked);
            UIEventListener.Get(m_BtnChouQu.gameObject).onClick         += new UIEventListener.VoidDelegate(OnChouQuClicked);

            UIEventListener.Get(m_BtnTianZhan.gameObject).onClick       += new UIEventListener.VoidDelegate(OnTianZhanBtnClicked);
            UIEventListener.Get(m_BtnShouHun.gameObject).onClick        += new UIEventListener.VoidDelegate(OnShouHunBtnClicked);

            UIEventListener.Get(m_BtnQuZhu.gameObject).onClick          += new UIEventListener.VoidDelegate(OnQuZhuBtnClicked);
            SetAtlas();
        }

        /// <summary>
        /// Assigns the card atlas to every sprite under each slot's Background_pai and under the
        /// equipped-MG header. The true argument also reaches inactive sprites. Any sprite whose
        /// name contains "Checkmark" keeps its own atlas.
        /// </summary>
        private void SetAtlas()
        {
            UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);

            for (int i = 1; i <= 4; ++i)
            {
                Transform transform = m_Panel.transform.FindChild("Toggle_" + i);

                GameObject toggleObj = transform.FindChild("CardItem/Toggle").gameObject;

                UISprite[] ss = toggleObj.transform.FindChild("Background_pai").GetComponentsInChildren<UISprite>(true);

                for (int j = 0; j < ss.Length; ++j)
                {
                    if (ss[j].name.Contains("Checkmark"))
                    {
                        continue;
                    }

                    ss[j].atlas = atlas;
                }

            }

            UISprite[] sss = m_Panel.transform.FindChild("Sprite_Touxiang/GameObject1").GetComponentsInChildren<UISprite>(true);
            for (int i = 0; i < sss.Length; ++i)
            {
                sss[i].atlas = atlas;
            }
        }

        /// <summary>
        /// Counts down the timer set by LoadRefreshList. On the first frame it drops below zero, it
        /// clears m_bRefreshing and redraws the buttons. After that it stays idle until the timer
        /// is set to a positive value again. With the field's starting value of 0.2, this fires
        /// once after Update is first called.
        /// </summary>
        public override void Update()
        {
            if (m_fPlayRefreshEffectTime > 0.0f)
            {
                m_fPlayRefreshEffectTime -= BtDateTime.DeltaTime;
                if (m_fPlayRefreshEffectTime < 0.0f)
                {
                    m_bRefreshing = false;
                    RefreshCommonInfo();
                }

            }
        }

        /// <summary>
        /// Clears the selection before redrawing, so reopening the window always starts with the
        /// hint panel showing and no card checked.
        /// </summary>
        public override void OnShow() 
        {
            m_SelectedToggle = null;
            RefreshHuoQu();
        }

        public override void OnHide() 
        {
        }

        public override void OnParentClose()
        {
            base.OnParentClose();
        }


        /// <summary>
        /// Routes each MG server reply to its handler. Event IDs that are not listed are ignored.
        /// </summary>
        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            switch (networkEventID)
            {
                case MGNetEventID.MG_REFRESH:
                    OnRetRefresh(eventData);
                    break;
                case MGNetEventID.MG_REMOVE:
                    OnRetRemove(eventData);
                    break;
                case MGNetEventID.MG_EXTRACT:
                    OnRetExtract(eventData);
                    break;
                case MGNetEventID.MG_GATHER:
                    OnRetGather(eventData);
                    break;
                case MGNetEventID.MG_CHALLENGE:
                    OnRetChallenge(eventData);
                    break;
            }

        }

        //Refresh Begin
        public void RefreshHuoQu()
        {
            // The order matters. The slots are reloaded first because that step may pick slot 0 as
            // the selection when a challenge MG exists. The header comes next, then the buttons
            // and detail panel, which read that selection.
            RefreshRefreshList();
            RefreshEquipedMG();
            RefreshCommonInfo();
            RefreshCardInfo();

            // The refresh effects are hidden after every full redraw. PlayRefreshEffect turns them
            // back on only after its own call to this method.
            foreach (GameObject obj in m_RefreshEffect)
            {
                obj.SetActive(false);
            }

        }

        public void RefreshCommonInfo()
        {
            // Shows the cost of an advanced refresh as reported by the manager.
            m_LabelGaojiShuaXin.text = GameClient.Instance.SelfPlayer.IMagicGhostMgr.ConstGaoJiRefresh.ToString();

            int level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            // The normal refresh cost goes up by 3000 for every full 10 player levels. The
            // division is already integer division, so level 37 gives 3 × 3000 = 9000, and any
            // level below 10 costs 0.
            int ShuaXinCost = Mathf.FloorToInt(level / 10) * 3000;
            m_LabelShuaXin.text = ShuaXinCost.ToString();

            DynamicAttribute dyAttr = GameClient.Instance.SelfPlayer.Data.GetAttribute("mgchallengetimes");
            int challengeCount = dyAttr != null ? dyAttr.AttributeValue.AsInt() : 0;

            int removeCount = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCount();

            bool canExtract = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CanExtractMG();

            // The remove button depends on the current selection. Callers that change
            // m_SelectedToggle must run this method again afterwards.
            bool bCanRemove = CurSelectedIsCanRemove();

            m_LabelQuZhu.text = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCost().ToString();

            // A disabled button has its BoxCollider turned off so clicks are ignored, and its
            // child "Sprite" is shown as the unavailable look. The extract button below follows
            // the same pattern.
            m_BtnQuZhu.GetComponent<BoxCollider>().enabled                  = bCanRemove;
            m_BtnQuZhu.transform.FindChild("Sprite").gameObject.SetActive(!bCanRemove);

            m_BtnChouQu.GetComponent<BoxCollider>().enabled                 = canExtract;
            m_BtnChouQu.transform.FindChild("Sprite").gameObject.SetActive(!canExtract);

            // Both challenge-related buttons start hidden. With a pending challenge MG, exactly
            // one of them is shown: challenge while that MG is still locked, gather once it is
            // unlocked.
            m_BtnTianZhan.SetActive(false);
            m_BtnShouHun.SetActive(false);
            if (m_PlayerMGMgr.CurChallengeMG != null)
            {
                bool bUnlockMG = m_PlayerMGMgr.IsUnlockMG(m_PlayerMGMgr.CurChallengeMG.ID);

                m_BtnTianZhan.SetActive(!bUnlockMG);
                m_BtnShouHun.SetActive(bUnlockMG);
            }
        }

        /// <summary>
        /// Returns true only when a slot is selected, its index is inside the refresh list, that
        /// entry is not null, and the manager allows a removal. It fails at the first check that
        /// does not pass.
        /// </summary>
        public bool CurSelectedIsCanRemove()
        {
            if (null == m_SelectedToggle)
            {
                return false;
            }

            // The toggle name "Toggle_N" gives the zero-based index N-1. For example, "Toggle_3"
            // gives index 2.
            string[] s = m_SelectedToggle.name.Split('_');
            int idx = int.Parse(s[1]) - 1;

            List<Item> refreshmglist = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRefreshMGList();
            if (idx >= refreshmglist.Count)
            {
                return false;
            }

            if (refreshmglist[idx] == null)
            {
                return false;
            }

            // The manager's general permission is checked last, after the slot itself has been
            // confirmed to hold a card.
            if (!GameClient.Instance.SelfPlayer.IMagicGhostMgr.IsCanRemove())
            {
                return false;
            }

            return true;

        }
        
        /// <summary>
        /// Always resets the four slots to card backs first, then chooses between showing a single
        /// pending challenge card and showing the refresh list.
        /// </summary>
        public void RefreshRefreshList()
        {
            ClearRefreshList();

            // A pending challenge MG replaces the whole list. Every slot is hidden, including its
            // card back, and slot 0 becomes the forced selection so the detail panel and the
            // remove button refer to it.
            if (m_PlayerMGMgr.CurChallengeMG != null)
            {
                HideCardList();
                m_SelectedToggle = m_RefreshList[0].gameObject;
                LoadCurChallengeMG();
            }
            else
            {
                bool bHaveRefrensList = false;
                // This snapshot is the list PlayChouQuEffect later compares against the challenge
                // MG, so it must stay in slot order. It is only updated in this branch.
                m_RefreshItemList = m_PlayerMGMgr.GetRefreshMGList();
                for (int i = 0; i < m_RefreshItemList.Count; ++i)
                {
                    if (m_RefreshItemList[i] != null)
                    {
                        bHaveRefrensList = true;
                        break;
                    }
                }

                // If every entry is null, nothing is loaded and all four slots keep the card backs
                // set by ClearRefreshList.
                if (bHaveRefrensList)
                {
                    LoadRefreshList();
                }
            }
        }

        /// <summary>
        /// Slot 0 is switched on explicitly so the challenge card appears checked, even though
        /// HideCardList has just deactivated that slot's CardItem.
        /// </summary>
        public void LoadCurChallengeMG()
        {
            LoadCardItem(m_RefreshList[0], m_PlayerMGMgr.CurChallengeMG);
            m_RefreshList[0].FindChild("CardItem/Toggle").gameObject.SetActive(true);
            m_RefreshList[0].FindChild("CardItem/Toggle").GetComponent<UIToggle>().value = true;
        }

        /// <summary>
        /// Fills one slot's card face from an MG item. It shows the CardItem and Toggle objects,
        /// hides the card back, and writes the name, level, icon, quality border, checkmark and
        /// boss stamp.
        /// </summary>
        public void LoadCardItem(Transform toggleTransform, Item mg)
        {
            Transform item = toggleTransform.FindChild("CardItem/Toggle");

            item.parent.gameObject.SetActive(true);
            item.gameObject.SetActive(true);

            // The "mgmonsterhag" attribute is the key into the entity template table. The
            // template's property set ID is then used to build monster data, and the displayed
            // level is read from that data.
            string monsterId    = mg.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            EntityTemplate temp = m_entityTemplateTable.GetEntityTemplate(monsterId);
            MonsterData data = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)temp.m_nPropertySetID);

            UILabel label = null;

            int curLevel    = data.GetAttribute("level").AttributeValue.AsInt();
            label           = item.FindChild("Background_pai/Label_Name").GetComponent<UILabel>();
            float exp = mg.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            // Quality comes from the accumulated "mgqualityexp" value, looked up through the MG
            // tables. It selects the color used in the NGUI markup "[color]text[-]".
            int qualityid = m_mgTables.GetQualityID(exp);
            string quality    = QualityColorValue.GetQualityColorValue((ItemColor)qualityid);
            string name = mg.GetAttribute("name").AttributeValue.AsString();
            name = string.Format("[{0}]{1}[-]",quality, name);
            label.text      = name;

            label           = item.FindChild("Background_pai/Label_Lv").GetComponent<UILabel>();
            // Levels of 60 or more are shown as "?" instead of the number.
            label.text      = curLevel >= 60 ? "?" : curLevel.ToString();

            //选中状态
            Transform selectChecked = item.FindChild("Background_pai/Checkmark2");
            // The second checkmark is shown only on the slot that matches the stored selection, so
            // reloading a slot keeps its highlight in line with m_SelectedToggle.
            if (selectChecked != null)
            {
                if (toggleTransform.gameObject == m_SelectedToggle)
                {
                    selectChecked.gameObject.SetActive(true);
                }
                else
                {
                    selectChecked.gameObject.SetActive(false);
                }
            }

            UISprite icon           = item.FindChild("Background_pai/Sprite_Touxiang").GetComponent<UISprite>();
            UISprite iconBorder     = item.FindChild("Background_pai/Sprite_Kuang").GetComponent<UISprite>();
            
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(icon, iconBorder, mg);
            toggleTransform.FindChild("Background_Kabei").gameObject.SetActive(false);

            // The boss stamp is shown only when a template was found and its post is Boss.
            // Otherwise it is hidden, so reused slots do not keep an old stamp.
            item.FindChild("Background_pai/Sprite_Boss").gameObject.SetActive(temp != null && temp.m_ePost == MPost.Boss);

        }

        /// <summary>
        /// Redraws the header for the currently equipped MG. It hides everything first, so when
        /// nothing is equipped the header stays empty and m_EquipedMG is null.
        /// </summary>
        public void RefreshEquipedMG()
        {
            ClearEquipedMG();
            if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG == null)
            {
                m_EquipedMG = null;
                return;
            }

            Player player                   = GameClient.Instance.SelfPlayer;
            MagicGhostTables mgLabelReg     = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            m_EquipedMG                     = player.IMagicGhostMgr.CurrentEquipMG;
            MagicGhostMgr MGMgr             = GameClient.Instance.SelfPlayer.IMagicGhostMgr;

            EntityTemplateTable entityTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);



            m_SpritePortrait.gameObject.SetActive(true);
            m_SpritePortraitBorder.gameObject.SetActive(true);
            m_LabelLevel.gameObject.SetActive(true);
            m_LabelName.gameObject.SetActive(true);

            m_LabelSkillName.gameObject.SetActive(true);
            m_LabelSkillDescribe.gameObject.SetActive(true);

            // Quality color, skill name and property lines are worked out the same way as in
            // RefreshCardInfo. The differences are that the lines here are joined into one label
            // and up to four are listed.
            float dyAttr = m_EquipedMG.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            int qualityid = mgLabelReg.GetQualityID(dyAttr);
            string color = QualityColorValue.GetQualityColorValue((ItemColor)qualityid);
            List<MGSkillData> skillData = mgLabelReg.GetSkillData(m_EquipedMG.ID);
            int propCount = 0;
            string desc = string.Empty;
            if (skillData != null && skillData.Count > 0)
            {
                MGQualityData qualityData = mgLabelReg.GetMGQualityData(qualityid);
                // Walks the 16 property kinds in enum order. The name of each enum value is used
                // as the item attribute name, and only attributes that are present produce a line.
                for (int i = 0; i < 16; ++i)
                {
                    MGSkillProperty type = (MGSkillProperty)i;
                    DynamicAttribute dyAttrMGAttr = m_EquipedMG.GetAttribute(type.ToString());
                    if (dyAttrMGAttr != null)
                    {
                        float value = dyAttrMGAttr.AttributeValue.AsFloat();
                        string name = mgLabelReg.GetAttributeName((MGSkillProperty)i);
                        desc += string.Format("[{0}]{1} + {2}[-]\n", color, name, Mathf.Floor(value));
                        ++propCount;
                        // The counter is checked after each line is appended, so the loop stops
                        // once a fourth line has been written. For example, if properties 2, 5, 7,
                        // 9 and 11 are present, only the first four are listed.
                        if (propCount > 3)
                        {
                            break;
                        }
                    }
                }
                // Every line ends in a newline, and this strips the last one so the label has no
                // blank line at the bottom.
                if (desc.Length > 2)
                    desc = desc.Remove(desc.Length - 1);

                m_LabelSkillName.gameObject.SetActive(true);
                m_LabelSkillDescribe.gameObject.SetActive(true);

                // The skill name combines the quality's skill-level prefix with the first skill's
                // name. It goes into the child "Label" object, not into m_LabelSkillName itself.
                m_LabelSkillName.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format("[{0}]{1}{2}[-]", color, qualityData.skillLevelDesc, skillData[0].Name);
                m_LabelSkillDescribe.transform.FindChild("Label").GetComponent<UILabel>().text = desc;

            }

            m_LabelName.gameObject.SetActive(true);
            m_LabelLevel.gameObject.SetActive(true);
            m_SpritePortrait.gameObject.SetActive(true);
            m_SpritePortraitBorder.gameObject.SetActive(true);

            m_LabelName.transform.parent.gameObject.SetActive(true);
            m_LabelName.text    = m_EquipedMG.GetAttribute("name").AttributeValue.AsString();
            m_LabelLevel.text   = m_EquipedMG.GetAttribute("level").AttributeValue.AsUInt().ToString();

            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(m_SpritePortrait, m_SpritePortraitBorder, m_EquipedMG);

            string monsterId = m_EquipedMG.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            EntityTemplate temp = entityTable.GetEntityTemplate(monsterId);
            // The boss stamp is only switched on here. ClearEquipedMG has already hidden it for
            // any MG that is not a boss.
            if (temp != null && temp.m_ePost == MPost.Boss)
            {
                m_BossStamp.SetActive(true);
            }
        }

        public void ClearEquipedMG()
        {
            m_SpritePortrait.gameObject.SetActive(false);
            m_SpritePortraitBorder.gameObject.SetActive(false);
            m_LabelLevel.gameObject.SetActive(false);
            m_LabelName.gameObject.SetActive(false);

            m_LabelSkillName.gameObject.SetActive(false);
            m_LabelSkillDescribe.gameObject.SetActive(false);
            // The name label's parent is hidden as well, which hides that whole group of the
            // header until RefreshEquipedMG shows it again.
            m_LabelName.transform.parent.gameObject.SetActive(false);

            m_BossStamp.SetActive(false);
        }

        /// <summary>
        /// Resets the slots to an empty, unchecked state that shows only the card back.
        /// LoadRefreshList and LoadCurChallengeMG then fill in the faces.
        /// </summary>
        public void ClearRefreshList()
        {
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                // At most four slots are processed, matching the number created in Start.
                if (i >= 4)
                {
                    break;
                }
                UIToggle toggle = m_RefreshList[i].FindChild("CardItem/Toggle").GetComponent<UIToggle>();
                // The toggle is taken out of its radio group while it is set to false, so NGUI
                // lets it switch off even if it is the group's only checked member. The group is
                // restored right after.
                int tempgroup   = toggle.group;
                toggle.group    = 0;
                toggle.value    = false;
                toggle.group    = tempgroup;

                // Deactivating CardItem hides the face without touching the card back, and the
                // back is switched on here explicitly.
                m_RefreshList[i].FindChild("CardItem").gameObject.SetActive(false);
                m_RefreshList[i].FindChild("CardItem/Toggle").gameObject.SetActive(false);
                m_RefreshList[i].FindChild("Background_Kabei").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hides both the face and the back of every slot, leaving them empty before slot 0 is
        /// filled with the challenge card.
        /// </summary>
        public void HideCardList()
        {
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                if (i >= 4)
                {
                    break;
                }

                m_RefreshList[i].FindChild("CardItem").gameObject.SetActive(false);
                m_RefreshList[i].FindChild("Background_Kabei").gameObject.SetActive(false);
            }
        }

        public void LoadRefreshList()
        {
            // When a refresh is in progress and the timer is idle, the timer is restarted at 0.7
            // seconds. Update then clears m_bRefreshing once it runs out.
            if (m_bRefreshing && m_fPlayRefreshEffectTime <= 0.0f)
            {
                PlayRefreshEffect();
                m_fPlayRefreshEffectTime = 0.7f;
            }
            
            
            List<Item> refreshMGList = m_PlayerMGMgr.GetRefreshMGList();
            if (refreshMGList.Count <= 0)
            {
                return;
            }

            // Entry i always goes into slot i. A null entry leaves its slot as a card back rather
            // than moving later cards forward.
            for (int i = 0; i < refreshMGList.Count; ++i)
            {
                if (refreshMGList[i] == null)
                {
                    continue;
                }

                // Refresh entries beyond the number of slots are ignored.
                if (i >= m_RefreshList.Count)
                {
                    break;
                }

                LoadCardItem(m_RefreshList[i], refreshMGList[i]);
                
            }
        }

        /// <summary>
        /// Shows the hint panel by default. The description panel replaces it only when a selection
        /// exists and resolves to a non-null MG.
        /// </summary>
        public void RefreshCardInfo()
        {
            m_HintPanel.SetActive(true);
            m_DescribePanel.SetActive(false);
            if (null != m_SelectedToggle)
            {
                Item mg     = null;
                // When a challenge MG is pending it is always the card described, whichever slot
                // is selected. Otherwise the slot number in the toggle name picks the refresh list
                // entry.
                if (m_PlayerMGMgr.CurChallengeMG != null)
                {
                    mg = m_PlayerMGMgr.CurChallengeMG;
                }
                else
                {
                    string[] names  = m_SelectedToggle.name.Split('_');
                    int idx         = int.Parse(names[1]) - 1;
                    List<Item> mgs = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRefreshMGList();

                    mg              = mgs[idx];
                }
                
                // An empty selected slot leaves the hint panel visible and skips the rest,
                // including re-checking the toggle.
                if (mg == null)
                {
                    return;
                }

                m_DescribePanel.SetActive(true);
                m_HintPanel.SetActive(false);

                float dyAttr    = mg.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
                int qualityid   = m_mgTables.GetQualityID(dyAttr);
                string color    = QualityColorValue.GetQualityColorValue((ItemColor)qualityid);
                List<MGSkillData> skillData = m_mgTables.GetSkillData(mg.ID);
                // The old property lines are cleared first, so an MG with fewer properties does
                // not leave lines from the previously selected card.
                m_LabelSkillName.text = string.Empty;
                for (int i = 0; i < m_LabelSelectedSkillDesc.Length; ++i)
                {
                    m_LabelSelectedSkillDesc[i].text = string.Empty;
                }
                if (skillData != null && skillData.Count > 0)
                {
                    MGQualityData qualityData = m_mgTables.GetMGQualityData(qualityid);
                    int idx = 0;
                    // Fills at most three labels. Because idx only goes up for properties that are
                    // present, missing property kinds do not leave gaps between the lines.
                    for (int i = 0; i < 16 && idx < m_LabelSelectedSkillDesc.Length; ++i)
                    {
                        MGSkillProperty type = (MGSkillProperty)i;
                        DynamicAttribute dyAttrMGAttr = mg.GetAttribute(type.ToString());
                        if (dyAttrMGAttr != null)
                        {
                            float value = dyAttrMGAttr.AttributeValue.AsFloat();
                            string name = m_mgTables.GetAttributeName((MGSkillProperty)i);
                            m_LabelSelectedSkillDesc[idx++].text = string.Format("[{0}]{1}+{2}[-]", color, name, Mathf.Floor(value));
                        }
                    }

                    m_LabelSelectedSkillName.text = string.Format("[{0}]{1}{2}[-]", color, qualityData.skillLevelDesc, skillData[0].Name);
                }



                // The experience shown comes from MG level data entry 15 no matter which card is
                // selected.
                MGLevel mgData  = m_mgTables.GetMGLevelData(15);

                float maxhp     = 0;
                float phyAtk    = 0;
                float phyDef    = 0;
                float magAtk    = 0;
                float magDef    = 0;
                float peerAtk   = 0;
                float peerDef   = 0;



                // All seven stats are read directly from the item's attributes and shown rounded
                // down.
                maxhp           = mg.GetAttribute("hpmax").AttributeValue.AsFloat();
                phyAtk          = mg.GetAttribute("phyatk").AttributeValue.AsFloat();
                phyDef          = mg.GetAttribute("phydef").AttributeValue.AsFloat();
                magAtk          = mg.GetAttribute("magatk").AttributeValue.AsFloat();
                magDef          = mg.GetAttribute("magdef").AttributeValue.AsFloat();
                peerAtk         = mg.GetAttribute("peeratk").AttributeValue.AsFloat();
                peerDef         = mg.GetAttribute("peerdef").AttributeValue.AsFloat();

                m_LabelHPMax.text   = Mathf.Floor(maxhp).ToString();
                m_LabelPhyAtk.text  = Mathf.Floor(phyAtk).ToString();
                m_LabelPhyDef.text  = Mathf.Floor(phyDef).ToString();
                m_LabelMagAtk.text  = Mathf.Floor(magAtk).ToString();
                m_LabelMagDef.text  = Mathf.Floor(magDef).ToString();
                m_LabelPeerAtk.text = Mathf.Floor(peerAtk).ToString();
                m_LabelPeerDef.text = Mathf.Floor(peerDef).ToString();
                m_LabelExp.text     = mgData.dropexp.ToString();

                // Setting the selected slot's toggle to true keeps the NGUI toggle group in step
                // with the stored selection.
                Transform tempTransform = m_SelectedToggle.transform.FindChild("CardItem/Toggle");
                UIToggle toggle = tempTransform.GetComponent<UIToggle>();
                toggle.value = true;
            }
            
        }
        
        /// <summary>
        /// Coroutine for the refresh reply. All slots flip to edge-on over 0.3 seconds, the panel
        /// redraws with the new data, the faces flip back over 0.3 seconds, and the refresh effects
        /// play. It is started on GameClient, so its timing does not depend on this window's
        /// lifecycle.
        /// </summary>
        public IEnumerator PlayRefreshEffect()
        {
            // Without a UIMoHun parent the coroutine ends at once, without redrawing.
            if (m_PanelParent.GetComponent<UIMoHun>() == null)
            {
                yield break;
            }
            // EnableZheDang is paired with DisableZheDang at the end. The only early exit is
            // before this call, so the two always match unless the coroutine is stopped from
            // outside.
            m_PanelParent.GetComponent<UIMoHun>().EnableZheDang();
            List<Item> refreshMGList = m_PlayerMGMgr.GetRefreshMGList();

            List<Transform> rotationList = new List<Transform>();
            // The challenge and gather buttons are hidden while the cards are turning.
            // RefreshHuoQu later decides whether to show them again.
            if (m_BtnTianZhan.activeSelf || m_BtnShouHun.activeSelf)
            {
                m_BtnTianZhan.SetActive(false);
                m_BtnShouHun.SetActive(false);
            }

            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                Transform tempTransform = null;
                tempTransform = m_RefreshList[i].FindChild("CardItem/Toggle");
                // A slot that is currently empty flips its card back instead of its face, so all
                // four slots animate together.
                if (!tempTransform.gameObject.activeSelf)
                {
                    tempTransform = m_RefreshList[i].FindChild("Background_Kabei");
                }
                tempTransform.localEulerAngles = Vector3.zero;
                tempTransform.gameObject.SetActive(true);
                rotationList.Add(tempTransform);
            }

            // Each tween turns the object 90 degrees around Y, leaving the card edge-on and out of
            // sight when the new content is swapped in.
            for (int i = 0; i < rotationList.Count; ++i)
            {
                TweenRotation tweenRotation      = rotationList[i].gameObject.AddComponent<TweenRotation>();
                tweenRotation.from               = Vector3.zero;
                tweenRotation.to                 = new Vector3(0f, 90.0f, 0.0f);
                tweenRotation.duration           = 0.3f;
                tweenRotation.PlayForward(); 
            }

            // The wait matches the tween duration. Afterwards the rotation is reset and the object
            // hidden, so the next flip starts from 0 degrees, and the tween component is removed
            // so it cannot add up across refreshes.
            yield return new WaitForSeconds(0.3f);
            for (int i = 0; i < rotationList.Count; ++i)
            {
                rotationList[i].localEulerAngles = Vector3.zero;
                rotationList[i].gameObject.SetActive(false);
                TweenRotation tweenRotation      = rotationList[i].GetComponent<TweenRotation>();
                UnityEngine.Object.Destroy(tweenRotation);
            }

            // Yielding a non-null value that is not a YieldInstruction waits one frame before the
            // redraw.
            yield return 1;

            // New data is loaded while the cards are hidden, which hides the effects and resets
            // every slot's objects.
            RefreshHuoQu();

            // The second half always turns each slot's face, since RefreshHuoQu has just rebuilt
            // the faces.
            List<Transform> rerotationList = new List<Transform>();
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                Transform tempTransform = null;
                tempTransform = m_RefreshList[i].FindChild("CardItem/Toggle");
                        
                tempTransform.localEulerAngles = Vector3.zero;
                tempTransform.gameObject.SetActive(true);
                rerotationList.Add(tempTransform);
            }

            for (int i = 0; i < rerotationList.Count; ++i)
            {
                TweenRotation tweenRotation      = rerotationList[i].gameObject.AddComponent<TweenRotation>();
                tweenRotation.from               = new Vector3(0f, 90.0f, 0.0f);
                tweenRotation.to                 = Vector3.zero;
                tweenRotation.duration           = 0.3f;
                tweenRotation.PlayForward(); 
            }

            // The sound and effects start after the faces finish turning back in, 0.6 seconds
            // after the first flip began.
            yield return new WaitForSeconds(0.3f);
            SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");

            // Each effect is set to play its "Effect_ShuaXin" clip once instead of looping.
            for (int i = 0; i < m_RefreshEffect.Count; ++i)
            {
                m_RefreshEffect[i].SetActive(true);
                Animation anim = m_RefreshEffect[i].animation;
                anim["Effect_ShuaXin"].wrapMode = WrapMode.Once;
                anim.Play("Effect_ShuaXin");
            }
            // Removing the tweens and forcing zero rotation leaves the faces square to the screen
            // and without leftover tween components for the next animation.
            for (int i = 0; i < rerotationList.Count; ++i)
            {
                TweenRotation tweenRotation = rerotationList[i].GetComponent<TweenRotation>();
                UnityEngine.Object.Destroy(tweenRotation);
                rerotationList[i].localEulerAngles = Vector3.zero;
            }

            // The extra 0.5 seconds keeps ZheDang enabled while the refresh effects play.
            yield return new WaitForSeconds(0.5f);
            m_PanelParent.GetComponent<UIMoHun>().DisableZheDang();
        }

        /// <summary>
        /// Coroutine for the remove reply. It flips the selected slot's face to edge-on, swaps in
        /// the card back and flips that back into view, then clears the selection and redraws. It
        /// needs m_SelectedToggle to still point at the removed slot when it starts.
        /// </summary>
        public IEnumerator PlayQuZhuEffect()
        {
            m_PanelParent.GetComponent<UIMoHun>().EnableZheDang();
            // Only the selected slot takes part in this animation. The other slots stay as they
            // are until the redraw at the end.
            Transform rotationTransform     = m_SelectedToggle.transform.FindChild("CardItem/Toggle");
            Transform rerotationTransform   = m_SelectedToggle.transform.FindChild("Background_Kabei");
            
            TweenRotation tweenRotation     = rotationTransform.gameObject.AddComponent<TweenRotation>();
            tweenRotation.from              = Vector3.zero;
            tweenRotation.to                = new Vector3(0f, 90.0f, 0.0f);
            tweenRotation.duration          = 0.3f;
            tweenRotation.PlayForward();

            yield return new WaitForSeconds(0.3f);

            rotationTransform.localEulerAngles = Vector3.zero;
            rotationTransform.gameObject.SetActive(false);
            // The face is hidden and its rotation reset before the back appears, so both halves of
            // the flip use the same 0→90 and 90→0 angles.
            rerotationTransform.gameObject.SetActive(true);

            tweenRotation                   = rerotationTransform.gameObject.AddComponent<TweenRotation>();
            tweenRotation.from              = new Vector3(0f, 90.0f, 0.0f);
            tweenRotation.to                = Vector3.zero;
            tweenRotation.duration          = 0.3f;
            tweenRotation.PlayForward();

            // Both tween components are removed after the second half. The one on the face was
            // left in place by the first half until now.
            yield return new WaitForSeconds(0.3f);

            UnityEngine.Object.Destroy(tweenRotation);

            tweenRotation                   = rotationTransform.gameObject.GetComponent<TweenRotation>();
            UnityEngine.Object.Destroy(tweenRotation);

            // The selection is cleared before the redraws, so the remove button turns off and the
            // detail panel goes back to the hint.
            m_SelectedToggle                = null;
            RefreshCommonInfo();
            RefreshRefreshList();
            RefreshCardInfo();
            m_PanelParent.GetComponent<UIMoHun>().DisableZheDang();
            SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");
        }

        /// <summary>
        /// Coroutine for the extract reply. The slot holding the challenge MG stays in place, every
        /// other visible card flips to its back and fades out, the kept card slides to slot 0 if
        /// needed, and then the panel redraws with that card as the selection. It relies on
        /// CurChallengeMG already being set.
        /// </summary>
        public IEnumerator PlayChouQuEffect()
        {
            m_PanelParent.GetComponent<UIMoHun>().EnableZheDang();
            Transform selectTransform       = null;
            Transform tempTransform         = null;

            // If the kept card is already in slot 0 it is not moved, so the position tween below
            // is skipped.
            bool bPlayPos                   = true;
            List<Transform> rotationList    = new List<Transform>();
            List<Transform> rerotationList  = new List<Transform>();
            // Slot i is matched against m_RefreshItemList[i], the snapshot from the last
            // non-challenge list load. Only the first matching slot is kept.
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                tempTransform = m_RefreshList[i].FindChild("CardItem/Toggle");
                if (tempTransform.gameObject.activeSelf)
                {
                    // A face that is visible but does not hold the challenge MG goes into both
                    // lists. Its face turns away and its card back turns in.
                    if (null == selectTransform
                        && m_RefreshItemList[i].ID == m_PlayerMGMgr.CurChallengeMG.ID)
                    {
                        selectTransform = m_RefreshList[i];
                        if (i == 0)
                        {
                            bPlayPos = false;
                        }
                    }
                    else
                    {
                        rotationList.Add(tempTransform);

                        tempTransform = m_RefreshList[i].FindChild("Background_Kabei");
                        rerotationList.Add(tempTransform);
                    }
                    
                }
            }

            // The first phase turns the other faces edge-on over 0.3 seconds, the same way as the
            // refresh animation.
            for (int i = 0; i < rotationList.Count; ++i)
            {
                TweenRotation tweenRotation = rotationList[i].gameObject.AddComponent<TweenRotation>();
                tweenRotation.from          = Vector3.zero;
                tweenRotation.to            = new Vector3(0f, 90.0f, 0.0f);
                tweenRotation.duration       = 0.3f;

                tweenRotation.PlayForward();
            }

            yield return new WaitForSeconds(0.3f);

            for (int i = 0; i < rotationList.Count; ++i)
            {
                TweenRotation tweenRotation = rotationList[i].gameObject.GetComponent<TweenRotation>();
                UnityEngine.Object.Destroy(tweenRotation);

                rotationList[i].localEulerAngles = Vector3.zero;
                rotationList[i].gameObject.SetActive(false);
            }

            // The card backs start edge-on at 90 degrees and turn back to face the viewer,
            // finishing the visual swap from face to back.
            for (int i = 0; i < rerotationList.Count; ++i)
            {
                rerotationList[i].gameObject.SetActive(true);

                TweenRotation tweenRotation = rerotationList[i].gameObject.AddComponent<TweenRotation>();
                tweenRotation.from          = new Vector3(0f, 90.0f, 0.0f);
                tweenRotation.to            = Vector3.zero;
                tweenRotation.duration       = 0.3f;
                tweenRotation.PlayForward();
            }

            yield return new WaitForSeconds(0.3f);

            for (int i = 0; i < rerotationList.Count; ++i)
            {
                rerotationList[i].localEulerAngles = Vector3.zero;
                TweenRotation tweenRotation = rerotationList[i].GetComponent<TweenRotation>();
                UnityEngine.Object.Destroy(tweenRotation);

                // After the flip, each back fades from alpha 1 to 0 over 0.2 seconds, so the
                // discarded cards disappear instead of staying as backs.
                TweenAlpha tweenAlpha       = rerotationList[i].gameObject.AddComponent<TweenAlpha>();
                tweenAlpha.from             = 1;
                tweenAlpha.to               = 0;
                tweenAlpha.duration         = 0.2f;
                tweenAlpha.PlayForward();
            }

            yield return new WaitForSeconds(0.2f);

            for (int i = 0; i < rerotationList.Count; ++i)
            {
                TweenAlpha tweenAlpha       = rerotationList[i].GetComponent<TweenAlpha>();
                tweenAlpha                  = rerotationList[i].GetComponent<TweenAlpha>();
                UnityEngine.Object.Destroy(tweenAlpha);
                Color tempColor             = rerotationList[i].GetComponent<UIWidget>().color;
                // Alpha is set back to 1 before the back is hidden. Without this, the card backs
                // would stay invisible the next time ClearRefreshList shows them.
                rerotationList[i].GetComponent<UIWidget>().color = new Color(tempColor.r,tempColor.g,tempColor.b,1);

                rerotationList[i].gameObject.SetActive(false);
            }

            // The kept card slides from its own slot to slot 0's recorded position over 0.2
            // seconds. For example, a card in "Toggle_3" moves onto the spot of "Toggle_1".
            if (bPlayPos)
            {
                TweenPosition tweenPos  = selectTransform.gameObject.AddComponent<TweenPosition>();
                tweenPos.from           = selectTransform.localPosition;
                tweenPos.to             = m_vLocalPosition[0];
                tweenPos.duration       = 0.2f;
                tweenPos.PlayForward();

                yield return new WaitForSeconds(0.2f);

                UnityEngine.Object.Destroy(tweenPos);
            }
            
            // Slot 0 becomes the selection because RefreshRefreshList now loads the challenge card
            // there.
            m_SelectedToggle                = m_RefreshList[0].gameObject;

            RefreshHuoQu();

            // Every slot goes back to its original position. The slot that slid is currently
            // sitting on slot 0's spot, and would overlap it.
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                m_RefreshList[i].localPosition = m_vLocalPosition[i];
            }


            m_PanelParent.GetComponent<UIMoHun>().DisableZheDang();
        }
        
        /// <summary>
        /// While a refresh is running, a toast is shown and the request is not sent. Otherwise the
        /// advanced refresh is requested by passing false to RefreshMG.
        /// </summary>
        public void OnGaojiShuaXinClicked(GameObject btn)
        {
            if (m_bRefreshing)
            {
                StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(strTable.GetString("MG_HUOQU_REFRESH_ERROR"));
                return;
            }
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.RefreshMG(false);
        }

        /// <summary>
        /// The same guard as the advanced refresh applies, but this button passes true to
        /// RefreshMG.
        /// </summary>
        public void OnShuaXinClicked(GameObject btn)
        {

            if (m_bRefreshing)
            {
                
                StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(strTable.GetString("MG_HUOQU_REFRESH_ERROR"));
                return;
            }
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.RefreshMG(true);
        }

        public void OnChouQuClicked(GameObject btn)
        {
            // Unlike the refresh buttons, a blocked extract click gives the player no message.
            if (m_bRefreshing)
            {
                return;
            }
			GameClient.Instance.SelfPlayer.IMagicGhostMgr.ExtractMG();
        }

        /// <summary>
        /// Does nothing without a selection. Otherwise it sends the zero-based slot index taken
        /// from the toggle name, for example 1 for "Toggle_2".
        /// </summary>
        public void OnQuZhuBtnClicked(GameObject btn)
        {
            if (null == m_SelectedToggle)
            {
                return;
            }

            string toggleName   = m_SelectedToggle.name;
            string[] names      = toggleName.Split('_');
            int idx             = int.Parse(names[1]);
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.RemoveMG(idx - 1);
            
        }

        public void OnPortraitClicked(GameObject btn)
        {
            // The clicked object is CardItem/Toggle, so its parent's parent is the "Toggle_N" root
            // stored as the selection.
            m_SelectedToggle    = btn.transform.parent.parent.gameObject;
            RefreshCardInfo();
            RefreshCommonInfo();

            //选中状态
            Transform tempTransform = null;
            // Every slot's second checkmark is turned off and then only the clicked one is turned
            // on, so exactly one card shows as selected when the clicked slot has that child.
            for (int i = 0; i < m_RefreshList.Count; ++i)
            {
                tempTransform = m_RefreshList[i].FindChild("CardItem/Toggle/Background_pai/Checkmark2");
                tempTransform.gameObject.SetActive(false);
            }
            tempTransform = btn.transform.FindChild("Background_pai/Checkmark2");
            if (tempTransform != null)
            {
                tempTransform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Without a pending challenge MG, an alert is shown instead of sending a challenge
        /// request.
        /// </summary>
        public void OnTianZhanBtnClicked(GameObject btn)
        {
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurChallengeMG == null)
            {
                UIMgr.instance.CallAlertWindow(strTable.GetString("MG_HUOQU_NOTICE1"));
                return;
            }
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.ChallengeMG();
        }

        public void OnShouHunBtnClicked(GameObject btn)
        {
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.GatherMG();
        }


        /// <summary>
        /// The selection is cleared before the animation, so after the refresh the detail panel
        /// shows the hint and the remove button is off.
        /// </summary>
        public void OnRetRefresh(ToggleNetworkEventData eventData)
        {
            m_SelectedToggle = null;

            GameClient.Instance.StartCoroutine(PlayRefreshEffect());
        }
        /// <summary>
        /// The selection is not cleared here because PlayQuZhuEffect reads it to find the slot to
        /// flip.
        /// </summary>
        public void OnRetRemove(ToggleNetworkEventData eventData)
        {
            GameClient.Instance.StartCoroutine(PlayQuZhuEffect());
        }

        /// <summary>
        /// The redraw is left to PlayChouQuEffect, which does it after the discard animation.
        /// </summary>
        public void OnRetExtract(ToggleNetworkEventData eventData)
        {
            GameClient.Instance.StartCoroutine(PlayChouQuEffect());
        }
        /// <summary>
        /// Gather redraws straight away with no animation: it clears the selection, then updates
        /// the buttons, the slots and the detail panel.
        /// </summary>
        public void OnRetGather(ToggleNetworkEventData eventData)
        {
            m_SelectedToggle = null;
            RefreshCommonInfo();
            RefreshRefreshList();
            RefreshCardInfo();
            SoundManager.instance.PlaySoundEffect("FengMoshuohun");
        }

        /// <summary>
        /// A challenge reply causes no change in this panel.
        /// </summary>
        public void OnRetChallenge(ToggleNetworkEventData eventData)
        {
        }

        UISprite    m_SpritePortrait;             //当前装备魔灵头像
        UISprite    m_SpritePortraitBorder;       //当前装备魔灵头像边框
        UILabel     m_LabelLevel;                 //当前装备魔灵等级
        UILabel     m_LabelName;                  //当前装备魔灵名字
        UILabel     m_LabelSkillName;
        UILabel     m_LabelSkillDescribe;

        GameObject  m_BossStamp;

        GameObject m_HintPanel;
        GameObject m_DescribePanel;



        /// <summary>
        /// Holds the four "Toggle_N" slot roots in order. Index i matches refresh list entry i and
        /// position m_vLocalPosition[i].
        /// </summary>
        List<Transform> m_RefreshList;

        /// <summary>
        /// Holds the effect instances delivered by PlayEffect in Start. They are hidden on every
        /// full redraw and replayed at the end of PlayRefreshEffect.
        /// </summary>
        List<GameObject> m_RefreshEffect;
        //按钮
        GameObject  m_BtnGaoJiShuaXin;
        GameObject  m_BtnShuaXin;             //刷新按钮
        GameObject  m_BtnChouQu;              //抽取按钮   
        GameObject  m_BtnQuZhu;               //驱逐按钮
        GameObject  m_BtnTianZhan;            //挑战按钮
        GameObject  m_BtnShouHun;             //收魂按钮

        UISprite    m_SprQuZhuGold;
        UISprite    m_SprQuZhuSilver;

        UILabel     m_LabelGaojiShuaXin;      //获取刷新文本
        UILabel     m_LabelShuaXin;           //获取刷新文本
        UILabel     m_LabelQuZhu;             //驱逐文本
        UILabel     m_LabelExp;
        UILabel     m_LabelHPMax;
        UILabel     m_LabelPhyAtk;
        UILabel     m_LabelPhyDef;
        UILabel     m_LabelMagAtk;
        UILabel     m_LabelMagDef;
        UILabel     m_LabelPeerAtk;
        UILabel     m_LabelPeerDef;

        UILabel     m_LabelSelectedSkillName;
        /// <summary>
        /// Three labels for the selected card's property lines, in the order they are filled.
        /// </summary>
        UILabel[]   m_LabelSelectedSkillDesc;

        Item        m_EquipedMG;                //当前装备魔灵

        StringTable m_stringTable;              //StringTable读取

        EntityTemplateTable m_entityTemplateTable;
        MagicGhostTables    m_mgTables;
        MagicGhostMgr       m_PlayerMGMgr;

        /// <summary>
        /// Snapshot of the refresh list from the last RefreshRefreshList that ran without a
        /// challenge MG. PlayChouQuEffect reads it to find which slot held the extracted card.
        /// </summary>
        List<Item>   m_RefreshItemList;

        /// <summary>
        /// Original local positions of the slots, recorded in Start and used to put them back after
        /// the slide in PlayChouQuEffect.
        /// </summary>
        List<Vector3> m_vLocalPosition;

        /// <summary>
        /// Either null or a "Toggle_N" root object. Several methods parse N from its name, so a
        /// selected object without that name format cannot be handled.
        /// </summary>
        GameObject  m_SelectedToggle;         //选中的Toggle
        
        /// <summary>
        /// Set from outside through Refreshing, and cleared by Update when the countdown runs out.
        /// </summary>
        bool        m_bRefreshing;            //触发刷新动画

        bool m_bRemoving;

        /// <summary>
        /// Countdown in seconds for clearing m_bRefreshing. A positive value means it is running,
        /// and LoadRefreshList sets it to 0.7 seconds.
        /// </summary>
        float       m_fPlayRefreshEffectTime = 0.2f;

    }
}
