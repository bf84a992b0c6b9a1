/*
 * Drives a two-tab player panel in which both tabs share an info panel: one tab rolls changes to
 * three attributes and then saves or discards them, and the other feeds items into a gauge and
 * sends a practice request. Awake caches tables and panel nodes, wires the buttons and subscribes
 * to attribute, bag, ornament-load and combat-power events, and OnDestroy removes all six of those
 * handlers. Start fills the currency labels and runs LoadYuanShenInfo. After that, attribute and
 * bag events re-run the matching refresh methods, so the labels follow the player's data instead
 * of being set by the button handlers. A separate path loads a character model, gives it an X-Ray
 * rim shader, and draws it through a hidden orthographic camera into a RenderTexture that Update
 * renders every frame.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    public class UIGod : UILogicBase
    {
        private SkillConfigTable m_SkillConfigTable;
        private StringTable m_StrTable;
        private GodTable m_GodTable;
        private GodMgr m_GodMgr;
        private Transform m_XinXiPanel;
        private Transform m_PeiYuPanel;
        private Transform m_XiuLianPanel;
        private Transform m_QualityBoxPanel;
        private Transform m_RankEffect_Root;
        private Transform m_QiangHuaEffect;
        /// <summary>
        /// Null until PlayUpRankEffect's first load completes; after that it is reused and
        /// restarted by toggling it off and on.
        /// </summary>
        private Transform m_RankEffect;
        private UILabel m_LabelGold;
        private UILabel m_LabelMoney;
        private UILabel m_LabelSilver;
        /// <summary>
        /// The four item buttons on the practice panel. SetXiuLianPanelTogglesInfo renames each one
        /// to an item template ID, and OnXuanJingClick parses that name back.
        /// </summary>
        private Transform[] XuanJingTrans;
        /// <summary>
        /// The six equipment cells, indexed by the slot ShowGodEquip picks. A cell's name holds its
        /// item's GUID, or "0" while the cell is empty, and OnEquipCellClick reads that name.
        /// </summary>
        private UIToggle[] m_GodEquipMent;
        private UIToggle[] m_SkillCellTogge;
        private GameObject m_PeiYu;
        private GameObject m_Save;
        private GameObject m_Cancel;
        private GameObject m_QualityDesc;
        /// <summary>
        /// Keyed by GodPageType. Each entry holds that tab's toggle and the panels shown under it.
        /// </summary>
        private Dictionary<GodPageType, PageData> m_mapPages;
        private GameObject m_PlayerBoneRoot;
        private UITexture m_ModelTexture;
        /// <summary>
        /// A shared timer gate. An item click or a save sets it, and Update clears it once
        /// GlobalVars.CLICK_EFFECT_TIME has passed; while it is set, OnPeiYuSaveClick sends
        /// nothing.
        /// </summary>
        private bool m_XuanJingToggleflag;
        private bool m_bTipShow;
        private int ShuXingPanelFlag;
        /// <summary>
        /// Seconds accumulated by Update while m_XuanJingToggleflag is set, reset to zero when the
        /// gate clears.
        /// </summary>
        private float m_time;
        private float m_fPlayAnimWaitTime;
        private float m_fPlayAnimCurWaitTime;
        private Item m_Item;
        /// <summary>
        /// Loaded rank effects keyed by rank number; ShowGodModel hides the entry for the previous
        /// rank and shows or loads the one for the requested rank.
        /// </summary>
        private Dictionary<int, GameObject> m_EffectGodPathDic;
        private string EFFECT_GOD_MODEL_PATH;
        /// <summary>
        /// Created once by DelayRender and left inactive, so it draws only when Update calls Render
        /// on it.
        /// </summary>
        private Camera m_roleCamera;
        private float m_erDuoTopY = -3f;
        private float m_erDuoBottomY = -3.5f;
        /// <summary>
        /// Renderers of the loaded character model. SetEquipedMGEntityInfo clears and refills the
        /// list, and ChangeModelColor reads it.
        /// </summary>
        private List<Renderer> m_Renderers = new List<Renderer>();
        /// <summary>
        /// Stays NOTYPE until a type toggle is clicked; OnPeiYuClick shows a prompt while it is
        /// still NOTYPE.
        /// </summary>
        private PeiYuType m_PeiYuType = PeiYuType.NOTYPE;
        /// <summary>
        /// Indexed by rank minus one, so ranks 1 to 6 each have a parent node here. Entry 0 is also
        /// the node that is hidden while the quality box is open.
        /// </summary>
        private readonly string[] EFFECT_GOD_ROOT_NODE = new string[] { "Effect_UI_YuanShen_Root_001", "Effect_UI_YuanShen_Root_001/Effect_UI_YuanShen_Root_002", "Effect_UI_YuanShen_Root_001/Effect_UI_YuanShen_Root_003", "Effect_UI_YuanShen_Root_001/Effect_UI_YuanShen_Root_004", "Effect_UI_YuanShen_Root_001/Effect_UI_YuanShen_Root_005", "Effect_UI_YuanShen_Root_001/Effect_UI_YuanShen_Root_006" };
        private readonly string EFFECT_RANK_PATH = "Effects/UI/UIYuanshen/Effect_Rank.zwres";
        public static string assetUrl = "UI/UIYuanshen.zwres";

        private void Awake()
        {
            // If the novice guide is waiting on this UI's game object, opening the panel completes
            // that guide step.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(base.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIGod/Camera/Anchor");
            }
            // Tables and the player's manager are fetched once here, and every later refresh and
            // click handler reuses them.
            this.m_GodTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            this.m_SkillConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillConfigTable>(DataTableName.SKILL_CONFIG_TABLE);
            this.m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            this.m_GodMgr = GameClient.Instance.SelfPlayer.IGodMgr;
            this.m_mapPages = new Dictionary<GodPageType, PageData>();
            Player selfPlayer = GameClient.Instance.SelfPlayer;
            this.m_EffectGodPathDic = new Dictionary<int, GameObject>();
            this.m_Item = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            base.ChangeUi(typeof(UIGod));
            // Every node lookup below is relative to Camera/Anchor, so renaming a node in the
            // prefab breaks the matching FindChild call with a null reference.
            Transform parent = base.transform.FindChild("Camera/Anchor");
            this.m_XinXiPanel = parent.FindChild("Panel_XinXi");
            this.m_PeiYuPanel = parent.FindChild("Panel_Qianghua");
            this.m_XiuLianPanel = parent.FindChild("Panel_Xiulian");
            this.m_QualityBoxPanel = parent.FindChild("QualityScript");
            GameObject gameObject = this.m_XinXiPanel.FindChild("Texture").gameObject;
            // The UITexture is added at runtime. DelayRender later points it at the RenderTexture,
            // and OnDestroy releases that texture.
            this.m_ModelTexture = gameObject.AddComponent<UITexture>();
            Transform background = parent.FindChild("Panel_Yeqain/Sprite_Beibaodikuang2");
            // Only the depth of this background sprite changes, to 500, and its x and y are kept.
            background.localPosition = new Vector3(background.localPosition.x, background.localPosition.y, 500f);
            this.m_RankEffect_Root = this.m_XinXiPanel.FindChild("Effect_UI_Rank_001");
            this.m_RankEffect = null;
            // Toggle_1 maps to GodPageType 0 (QiangHua) and Toggle_2 to 1 (XiuLian). The literal
            // bound 2 has to match the enum's page count, because the same loop shape is used in
            // OnPageToggleClick.
            for (int i = 0; i < 2; i++)
            {
                PageData data = new PageData();
                Transform toggle = parent.FindChild("Panel_Yeqain/Toggle_" + (i + 1));
                UIEventListener.Get(toggle.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnPageToggleClick);
                data.m_Toggle = toggle.gameObject;
                this.m_mapPages.Add((GodPageType) i, data);
            }
            // Both tabs list the info panel, so it stays part of either page. Only the training
            // panel or the practice panel differs between them.
            this.m_mapPages[GodPageType.QiangHua].m_Pages.Add(this.m_XinXiPanel.gameObject);
            this.m_mapPages[GodPageType.QiangHua].m_Pages.Add(this.m_PeiYuPanel.gameObject);
            this.m_mapPages[GodPageType.XiuLian].m_Pages.Add(this.m_XinXiPanel.gameObject);
            this.m_mapPages[GodPageType.XiuLian].m_Pages.Add(this.m_XiuLianPanel.gameObject);
            // Each cell starts named "0", off and disabled. AddEquipToCell renames, enables and
            // wires only the cells that get an item, so OnEquipCellClick parses 0 for the rest.
            this.m_GodEquipMent = new UIToggle[6];
            for (int j = 0; j < 6; j++)
            {
                this.m_GodEquipMent[j] = this.m_XinXiPanel.FindChild("Sprite" + (j + 1) + "/Toggle1").GetComponent<UIToggle>();
                this.m_GodEquipMent[j].name = "0";
                this.m_GodEquipMent[j].value = false;
                this.m_GodEquipMent[j].enabled = false;
            }
            UIEventListener.Get(parent.FindChild("Panel_Di/Image Button").gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(parent.FindChild("Panel_Di/Image Button").gameObject).onClick, new UIEventListener.VoidDelegate(this.OnClose));
            // Opening the help panel resets its scroll view to drag amount (0,0), so each opening
            // starts from the beginning of the text.
            UIEventListener.Get(parent.Find("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick = delegate (GameObject go) {
                parent.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                parent.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
            };
            UIEventListener.Get(parent.FindChild("Panel_Bangzhu/Button").gameObject).onClick = delegate (GameObject go) {
                parent.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
            };
            uint vipLevel = selfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();
            // The four type toggles are named Toggle1 to Toggle4. OnPeiYuTypeClick reads the digit
            // after the six-letter prefix as the PeiYuType value.
            for (int k = 0; k < 4; k++)
            {
                GameObject typeToggle = this.m_PeiYuPanel.FindChild("Toggle" + (k + 1)).gameObject;
                UIEventListener.Get(typeToggle).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(typeToggle).onClick, new UIEventListener.VoidDelegate(this.OnPeiYuTypeClick));
            }
            this.m_PeiYu = this.m_PeiYuPanel.FindChild("Image Button_Qianghua").gameObject;
            this.m_QualityDesc = this.m_PeiYuPanel.FindChild("Image Button_Pinzhishuoming").gameObject;
            this.m_QualityDesc.SetActive(false);
            this.m_Save = this.m_PeiYuPanel.FindChild("Image Button_Baocun").gameObject;
            this.m_Cancel = this.m_PeiYuPanel.FindChild("Image Button_Quxiao").gameObject;
            this.m_QiangHuaEffect = this.m_PeiYuPanel.FindChild("HintEffect");
            UIEventListener.Get(this.m_PeiYu).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_PeiYu).onClick, new UIEventListener.VoidDelegate(this.OnPeiYuClick));
            UIEventListener.Get(this.m_QualityDesc).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_QualityDesc).onClick, new UIEventListener.VoidDelegate(this.OnQualityDesc));
            UIEventListener.Get(this.m_Cancel).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_Cancel).onClick, new UIEventListener.VoidDelegate(this.OnPeiYuDesertClick));
            UIEventListener.Get(this.m_Save).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_Save).onClick, new UIEventListener.VoidDelegate(this.OnPeiYuSaveClick));
            // These six subscriptions match the six removals in OnDestroy. Any handler added here
            // needs a matching removal there, or the player objects keep calling into a destroyed
            // UI.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += new Action<DynamicAttribute, Variable>(this.AttributeChanged);
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += new Action<Item, Item>(this.UpdataItem);
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += new Action<Item>(this.ObtainItem);
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += new Action<Item>(this.RemovedItem);
            GameClient.Instance.SelfPlayer.IOrnamentMgr.m_EventOnYuanShenLoadFinished += new Action(this.YuanShenLoadFinished);
            GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower += new Action<uint>(this.OnPlayerCombatPowerChanged);
            UIEventListener.Get(this.m_XiuLianPanel.FindChild("Image Button2").gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_XiuLianPanel.FindChild("Image Button2").gameObject).onClick, new UIEventListener.VoidDelegate(this.OnAddSuccessRateClick));
            UIEventListener.Get(this.m_XiuLianPanel.FindChild("Image Button1").gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_XiuLianPanel.FindChild("Image Button1").gameObject).onClick, new UIEventListener.VoidDelegate(this.OnXiuLianClick));
            // The item buttons are wired through UIContinuousButton's m_EventOnClicked and not
            // through UIEventListener, unlike the other buttons.
            this.XuanJingTrans = new Transform[4];
            for (int m = 0; m < 4; m++)
            {
                Transform xuanJing = this.m_XiuLianPanel.FindChild("Toggle" + (m + 1));
                this.XuanJingTrans[m] = xuanJing;
                UIContinuousButton button = xuanJing.gameObject.AddComponent<UIContinuousButton>();
                button.m_EventOnClicked = new Action<GameObject>(this.OnXuanJingClick);
            }
            GameObject buttonObject = parent.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject;
            UIEventListener.Get(buttonObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(buttonObject).onClick, new UIEventListener.VoidDelegate(this.OnAddMoney));
            buttonObject = parent.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Image Button").gameObject;
            UIEventListener.Get(buttonObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(buttonObject).onClick, new UIEventListener.VoidDelegate(this.OnJinYuanBaoClick));
            buttonObject = this.m_QualityBoxPanel.FindChild("Panel_QualityScript/Btn_Close").gameObject;
            UIEventListener.Get(buttonObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(buttonObject).onClick, new UIEventListener.VoidDelegate(this.OnCloseQualityBox));
            // The demon model load starts during Awake; OnLoadEntityFinished attaches it to the
            // info panel when the load reports back.
            this.UpdateHuaMoModel();
            int godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsInt();
            base.BeginUi(base.gameObject);
        }

        private void Start()
        {
            // The currency labels are looked up in Start, not Awake, and are filled at once from
            // the current gold, money and silver values.
            Transform parent = base.transform.FindChild("Camera/Anchor");
            Player selfPlayer = GameClient.Instance.SelfPlayer;
            this.m_LabelMoney = parent.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            this.m_LabelSilver = parent.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();
            this.m_LabelGold = parent.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Label").GetComponent<UILabel>();
            this.SetPlayerResource("gold", this.m_LabelGold);
            this.SetPlayerResource("money", this.m_LabelMoney);
            this.SetPlayerResource("silver", this.m_LabelSilver);
            this.m_XinXiPanel.FindChild("Sprite_Di/Sprite1/Label").GetComponent<UILabel>().text = selfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower.ToString();
            this.LoadYuanShenInfo();
            // Starts with the Train button shown and Save and Cancel hidden, which also empties
            // the three delta labels.
            this.SetPeiYuPanelBtnAndLab(false);
            // Activates the info panel one frame later through OnStartAfter.
            base.StartCoroutine(this.OnStartAfter());
        }

        private void Update()
        {
            // While the gate is set, deltaTime accumulates until CLICK_EFFECT_TIME. For example,
            // with a value of 0.5 and 60 fps, the gate clears on about the 30th frame.
            if (this.m_XuanJingToggleflag)
            {
                float deltaTime = Time.deltaTime;
                this.m_time += deltaTime;
                if (this.m_time >= GlobalVars.CLICK_EFFECT_TIME)
                {
                    this.SetXuanJingToggleColor(false);
                    this.m_XuanJingToggleflag = false;
                    this.m_time = 0f;
                }
            }
            // The role camera's game object is inactive, so Unity does not draw it on its own.
            // Calling Render here redraws the model into the RenderTexture every frame.
            if (null != this.m_roleCamera)
            {
                this.m_roleCamera.Render();
            }
        }

        /// <summary>
        /// Yields once, so the info panel becomes active on the frame after Start.
        /// </summary>
        private IEnumerator OnStartAfter()
        {
            yield return 1;
            this.m_XinXiPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows Toggle3 from VIP level 4 and Toggle4 from level 6. It only activates them and
        /// never hides them again.
        /// </summary>
        private void VIPLevelCheck()
        {
            uint vipLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();
            if (vipLevel >= 4)
            {
                this.m_PeiYuPanel.FindChild("Toggle3").gameObject.SetActive(true);
            }
            if (vipLevel >= 6)
            {
                this.m_PeiYuPanel.FindChild("Toggle4").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Fills the six equipment cells from bag page 7. It returns quietly if the bag system or
        /// the page is missing and skips any item that is not equipment.
        /// </summary>
        private void ShowGodEquip()
        {
            if (GameClient.Instance.SelfPlayer.Data.KitBagSys == null)
            {
                return;
            }
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(7);
            if (page == null)
            {
                return;
            }
            List<Item> items = page.GetPageItems();
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                ItemSort sort = (ItemSort) ((int) item.GetAttribute("itemtype").AttributeValue.AsUInt());
                if (sort != ItemSort.ITEM_EQUIP)
                {
                    continue;
                }
                EQUIP_SUBSORT subSort = (EQUIP_SUBSORT) ((int) item.GetAttribute("itemsubtype").AttributeValue.AsUInt());
                // Slot order is necklace 0, helmet 1, weapon 2, clothes 3, ring 4, shoe 5; other
                // subtypes are not shown.
                switch (subSort)
                {
                    case EQUIP_SUBSORT.ITEM_NECKLACE:
                        this.AddEquipToCell(item, 0);
                        break;

                    case EQUIP_SUBSORT.ITEM_HELMET:
                        this.AddEquipToCell(item, 1);
                        break;

                    case EQUIP_SUBSORT.ITEM_WEAPON:
                        this.AddEquipToCell(item, 2);
                        break;

                    case EQUIP_SUBSORT.ITEM_CLOTHES:
                        this.AddEquipToCell(item, 3);
                        break;

                    case EQUIP_SUBSORT.ITEM_RING:
                        this.AddEquipToCell(item, 4);
                        break;

                    case EQUIP_SUBSORT.ITEM_SHOE:
                        this.AddEquipToCell(item, 5);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows an item in cell pos. If the build table gives a nonzero drawing ID and that ID
        /// appears in bag page 1, the cell's Sprite_Up marker is shown and named with the drawing
        /// ID.
        /// </summary>
        private void AddEquipToCell(Item pageItem, int pos)
        {
            UIToggle toggle = this.m_GodEquipMent[pos];
            BuildEquipmentTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
            uint drawingID = dataTable.GetDrawingID(pageItem.ID);
            if (drawingID != 0)
            {
                // If page 1 is missing, the method returns here, before the cell's icon, name and
                // click handler are set.
                KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
                if (page == null)
                {
                    return;
                }
                List<Item> items = page.GetPageItems();
                for (int i = 0; i < items.Count; i++)
                {
                    Item item = items[i];
                    if (item.ID == drawingID)
                    {
                        Transform upSprite = toggle.transform.FindChild("Sprite_Up");
                        upSprite.gameObject.SetActive(true);
                        upSprite.name = item.ID.ToString();
                        // Delegate.Combine adds to any handler already on this sprite, so each
                        // call to AddEquipToCell adds one more OnUpDataEquipClick.
                        UIEventListener.Get(upSprite.gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(upSprite.gameObject).onClick, new UIEventListener.VoidDelegate(this.OnUpDataEquipClick));
                        break;
                    }
                }
            }
            UISprite component = toggle.transform.FindChild("Sprite").GetComponent<UISprite>();
            UISprite icon = toggle.transform.FindChild("Background").GetComponent<UISprite>();
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(component, icon, pageItem);
            // The cell's name becomes the item GUID, which OnEquipCellClick parses to look the
            // item up again.
            toggle.name = pageItem.ItemGuid.ToString();
            UIEventListener.Get(toggle.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnEquipCellClick);
            toggle.GetComponent<UIToggle>().value = false;
            toggle.GetComponent<UIToggle>().enabled = true;
            component.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reads the drawing ID that AddEquipToCell wrote into the sprite's name and asks
        /// UIBuildEquipment to show it.
        /// </summary>
        private void OnUpDataEquipClick(GameObject btn)
        {
            uint drawingID = uint.Parse(btn.name);
            UIMgr.instance.CreateAndSendMessage<UIBuildEquipment, uint>("ShowDrawingInfo", drawingID);
        }

        private void OnEquipCellClick(GameObject tog)
        {
            // A GUID of 0 is the "0" name given in Awake, so empty cells open no tips.
            ulong ulGUID = ulong.Parse(tog.name);
            if (ulGUID != 0L)
            {
                Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ulGUID);
                TipsMgr.instance.ShowTips(item, tog.transform);
            }
        }

        /// <summary>
        /// Refreshes the attribute labels first, then the item counts, then the equipment cells.
        /// </summary>
        private void LoadYuanShenInfo()
        {
            this.SetYuanShenShuXingInfo();
            this.SetXiuLianPanelTogglesInfo();
            this.ShowGodEquip();
        }

        /// <summary>
        /// Reads the first four template IDs from the god table, so that list must hold at least
        /// four entries. Each button shows its bag page 1 count and is renamed to its template ID.
        /// </summary>
        private void SetXiuLianPanelTogglesInfo()
        {
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
            List<uint> addAnimaXuanJingList = this.m_GodTable.GetAddAnimaXuanJingList();
            Item item = null;
            for (int i = 0; i < 4; i++)
            {
                item = Singleton<ItemFactory>.Instance.CreateItem(addAnimaXuanJingList[i]);
                this.XuanJingTrans[i].FindChild("Background/Label").GetComponent<UILabel>().text = page.GetItemCountByItemId(addAnimaXuanJingList[i]).ToString();
                this.XuanJingTrans[i].name = addAnimaXuanJingList[i].ToString();
            }
        }

        private void SetXuanJingToggleColor(bool flag)
        {
        }

        /// <summary>
        /// Rebuilds every label on the info, training and practice panels from the player's god
        /// attributes and the current rank's row. Each attribute event handled in AttributeChanged
        /// calls it.
        /// </summary>
        private void SetYuanShenShuXingInfo()
        {
            LevelUpExperienceTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            uint godLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel").AttributeValue.AsUInt();
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            uint peerless = GameClient.Instance.SelfPlayer.Data.GetAttribute("godpeerless").AttributeValue.AsUInt();
            uint strength = GameClient.Instance.SelfPlayer.Data.GetAttribute("godstrength").AttributeValue.AsUInt();
            uint quality = GameClient.Instance.SelfPlayer.Data.GetAttribute("godquality").AttributeValue.AsUInt();
            uint intellect = GameClient.Instance.SelfPlayer.Data.GetAttribute("godintellect").AttributeValue.AsUInt();
            string qualityColor = this.GetQualityColor(quality);
            string qualityText = quality.ToString();
            GodRankInfo godRankInfo = this.m_GodTable.GetGodRankInfo(godRank);
            string mRankName = godRankInfo.mRankName;
            UISlider expSlider = this.m_XinXiPanel.FindChild("Progress Bar").GetComponent<UISlider>();
            UILabel levelLabel = expSlider.transform.FindChild("Label2").GetComponent<UILabel>();
            UILabel nameLabel = this.m_XinXiPanel.FindChild("Label").GetComponent<UILabel>();
            UILabel peerlessLabel = this.m_XinXiPanel.FindChild("Sprite_Di/Label4/Label").GetComponent<UILabel>();
            UILabel strengthLabel = this.m_XinXiPanel.FindChild("Sprite_Di/Label2/Label").GetComponent<UILabel>();
            UILabel qualityLabel = this.m_XinXiPanel.FindChild("Sprite_Di/Label1/Label").GetComponent<UILabel>();
            UILabel intellectLabel = this.m_XinXiPanel.FindChild("Sprite_Di/Label3/Label").GetComponent<UILabel>();
            // At or above the table's top level, the experience bar is emptied and not filled.
            if (godLevel >= dataTable.GetPlayerMaxLV())
            {
                expSlider.value = 0f;
            }
            else
            {
                uint nextLevelExperience = dataTable.GetLevelUpExperience(godLevel + 1);
                uint levelExperience = dataTable.GetLvlExperience(godLevel);
                double godExp = GameClient.Instance.SelfPlayer.Data.GetAttribute("godexp").AttributeValue.AsDouble();
                // Progress is experience above this level's value, divided by the next level's
                // requirement. For example, exp 1200, level value 1000 and next 500 give
                // (1200-1000)/500 = 0.4.
                double progress = (godExp - levelExperience) / ((double) nextLevelExperience);
                expSlider.value = (float) progress;
            }
            this.m_Item = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            levelLabel.text = godLevel.ToString();
            // The rank number is cast to LabelColor, so the rank picks the colour prefix for both
            // the name and the rank label.
            string labelColorValue = LabelColorType.GetLabelColorValue((LabelColor) ((int) godRank));
            nameLabel.text = labelColorValue + (this.m_Item == null ? string.Empty : this.m_Item.GetAttribute("name").AttributeValue.AsString());
            peerlessLabel.text = peerless.ToString();
            strengthLabel.text = strength.ToString();
            qualityLabel.text = qualityText;
            intellectLabel.text = intellect.ToString();
            UISlider animaSlider = this.m_XiuLianPanel.FindChild("Sprite_Di/Progress Bar").GetComponent<UISlider>();
            float anima = GameClient.Instance.SelfPlayer.Data.GetAttribute("godanima").AttributeValue.AsFloat();
            uint mNeedAnima = godRankInfo.mNeedAnima;
            // The gauge foreground is shown only when anima exceeds 1, and the fill is anima
            // divided by the rank's needed anima. For example, 30 of 120 gives 0.25.
            animaSlider.transform.FindChild("Foreground").gameObject.SetActive(anima > 1f);
            animaSlider.value = anima / ((float) mNeedAnima);
            UILabel successRateLabel = this.m_XiuLianPanel.FindChild("Label2").GetComponent<UILabel>();
            // Rounds the rate to a whole percent by adding 0.5 before truncating. For example,
            // 0.456 gives 45.6 + 0.5 = 46.1, shown as "46%".
            successRateLabel.text = ((int) ((GameClient.Instance.SelfPlayer.Data.GetAttribute("godsuccessrate").AttributeValue.AsFloat() * 100f) + 0.5)) + "%";
            UILabel animaLabel = this.m_XiuLianPanel.FindChild("Sprite_Di/Label2").GetComponent<UILabel>();
            // At the maximum rank, the gauge text becomes the GODANIMA_MAX string and the bar is
            // forced full, replacing the fill set above.
            if (godRank >= this.m_GodTable.MaxRank)
            {
                animaLabel.text = this.m_StrTable.GetString("GODANIMA_MAX");
                animaSlider.value = 1f;
            }
            else
            {
                animaLabel.text = "灵力" + anima + "/" + mNeedAnima;
            }
            UILabel rankLabel = this.m_PeiYuPanel.FindChild("Label2").GetComponent<UILabel>();
            UILabel peiYuQualityLabel = this.m_PeiYuPanel.FindChild("Label6").GetComponent<UILabel>();
            UILabel totalLabel = this.m_PeiYuPanel.FindChild("Label4").GetComponent<UILabel>();
            UILabel label1 = this.m_PeiYuPanel.FindChild("Label1").GetComponent<UILabel>();
            UILabel label3 = this.m_PeiYuPanel.FindChild("Label3").GetComponent<UILabel>();
            UILabel label5 = this.m_PeiYuPanel.FindChild("Label5").GetComponent<UILabel>();
            peiYuQualityLabel.text = qualityText;
            // The total compares the sum of the three attributes with three times the
            // single-attribute cap. For example, 40+35+25 with a cap of 50 shows "100/150".
            totalLabel.text = (((strength + intellect) + peerless) + "/") + (godRankInfo.mUpperSingleAttribute * 3);
            rankLabel.text = labelColorValue + mRankName;
            UILabel peerlessUpperLabel = this.m_PeiYuPanel.FindChild("Label9/Label1").GetComponent<UILabel>();
            UILabel intellectUpperLabel = this.m_PeiYuPanel.FindChild("Label8/Label1").GetComponent<UILabel>();
            UILabel strengthUpperLabel = this.m_PeiYuPanel.FindChild("Label7/Label1").GetComponent<UILabel>();
            peerlessUpperLabel.text = peerless + "/" + godRankInfo.mUpperSingleAttribute;
            intellectUpperLabel.text = intellect + "/" + godRankInfo.mUpperSingleAttribute;
            strengthUpperLabel.text = strength + "/" + godRankInfo.mUpperSingleAttribute;
            // All five practice labels take the quality colour from GetQualityColor, converted to
            // RGB by SetTextLabelColor.
            this.SetTextLabelColor(peiYuQualityLabel, qualityColor);
            this.SetTextLabelColor(totalLabel, qualityColor);
            this.SetTextLabelColor(label1, qualityColor);
            this.SetTextLabelColor(label3, qualityColor);
            this.SetTextLabelColor(label5, qualityColor);
        }

        /// <summary>
        /// Shows a rolled result. Index 0 goes to the strength row (Label7), 1 to the peerless row
        /// (Label9) and 2 to the intellect row (Label8), so the array needs at least three entries.
        /// It also switches the buttons to Save and Cancel.
        /// </summary>
        private void SetYuanShenShuXingAddInfo(int[] addShuXing)
        {
            this.PlayQiangHuaEffect();
            this.SetPeiYuPanelBtnAndLab(true);
            UILabel component = this.m_PeiYuPanel.FindChild("Label7/Label2").GetComponent<UILabel>();
            UILabel label2 = this.m_PeiYuPanel.FindChild("Label9/Label2").GetComponent<UILabel>();
            UILabel label3 = this.m_PeiYuPanel.FindChild("Label8/Label2").GetComponent<UILabel>();
            // Zero or above shows green with a plus sign, so 0 shows "+0". Negative values show
            // red with their own minus sign.
            if (addShuXing[0] >= 0)
            {
                component.color = Color.green;
                component.text = "+" + addShuXing[0];
            }
            else
            {
                component.color = Color.red;
                component.text = addShuXing[0].ToString();
            }
            if (addShuXing[1] >= 0)
            {
                label2.color = Color.green;
                label2.text = "+" + addShuXing[1];
            }
            else
            {
                label2.color = Color.red;
                label2.text = addShuXing[1].ToString();
            }
            if (addShuXing[2] >= 0)
            {
                label3.color = Color.green;
                label3.text = "+" + addShuXing[2];
            }
            else
            {
                label3.color = Color.red;
                label3.text = addShuXing[2].ToString();
            }
        }

        /// <summary>
        /// On the first call, the effect loads under Root_001 and copies are added under Root_002
        /// and Root_003. Later calls restart the existing three copies without loading again.
        /// </summary>
        private void PlayQiangHuaEffect()
        {
            if (this.m_QiangHuaEffect.FindChild("Effect_UI_Jueji_Root_001").childCount <= 0)
            {
                // The loaded object is hidden before it is reparented and cloned, and shown only
                // after all three copies are placed. NGUITools.AddChild instantiates a copy of go
                // under each other root.
                this.LoadEffect(GameConfig.EFFECT_JUEJI, this.m_QiangHuaEffect.gameObject, delegate (GameObject go) {
                    go.SetActive(false);
                    go.transform.parent = this.m_QiangHuaEffect.FindChild("Effect_UI_Jueji_Root_001");
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    NGUITools.AddChild(this.m_QiangHuaEffect.FindChild("Effect_UI_Jueji_Root_002").gameObject, go);
                    NGUITools.AddChild(this.m_QiangHuaEffect.FindChild("Effect_UI_Jueji_Root_003").gameObject, go);
                    this.m_QiangHuaEffect.gameObject.SetActive(true);
                    for (int k = 0; k < this.m_QiangHuaEffect.childCount; k++)
                    {
                        this.m_QiangHuaEffect.GetChild(k).gameObject.SetActive(true);
                        this.m_QiangHuaEffect.GetChild(k).GetChild(0).gameObject.SetActive(true);
                    }
                });
            }
            else
            {
                // Turning every child off and then back on resets the effects. The ZhanLi
                // animation is then set to play once and played again, and each child needs that
                // node under its first child.
                for (int i = 0; i < this.m_QiangHuaEffect.childCount; i++)
                {
                    this.m_QiangHuaEffect.GetChild(i).gameObject.SetActive(false);
                }
                this.m_QiangHuaEffect.gameObject.SetActive(true);
                for (int j = 0; j < this.m_QiangHuaEffect.childCount; j++)
                {
                    this.m_QiangHuaEffect.GetChild(j).gameObject.SetActive(true);
                    Transform effectRoot = this.m_QiangHuaEffect.GetChild(j).GetChild(0);
                    Animation animation = effectRoot.FindChild("Effect_UI_ZhanLi_001").gameObject.animation;
                    animation["Effect_UI_ZhanLi_001"].wrapMode = WrapMode.Once;
                    animation.Play("Effect_UI_ZhanLi_001");
                }
            }
        }

        /// <summary>
        /// Maps a quality value to a colour in steps of ten. For example, 65 gives purple and 92
        /// gives pink. Values below 50 or above 100 stay white.
        /// </summary>
        private string GetQualityColor(uint num)
        {
            string color = LabelColorType.WHITE;
            if ((50 <= num) && (num < 60))
            {
                color = LabelColorType.BLUE;
            }
            if ((60 <= num) && (num < 70))
            {
                color = LabelColorType.PURPLE;
            }
            if ((70 <= num) && (num < 80))
            {
                color = LabelColorType.ORANGE;
            }
            if ((80 <= num) && (num < 90))
            {
                color = LabelColorType.YELLOW;
            }
            if ((90 <= num) && (num <= 100))
            {
                color = LabelColorType.PINK;
            }
            return color;
        }

        private void ChangeToQiangHuaUI(GameObject btn)
        {
        }

        /// <summary>
        /// Reads the attribute as a ulong and formats it with MiscUtils.ProduceLargeNumberString.
        /// </summary>
        private void SetPlayerResource(string sAttributeDefine, UILabel kLabel)
        {
            ulong value = GameClient.Instance.SelfPlayer.Data.GetAttribute(sAttributeDefine).AttributeValue.AsULong();
            kLabel.text = MiscUtils.ProduceLargeNumberString(value);
        }

        /// <summary>
        /// Routes each changed attribute to the narrowest refresh. All god stats rebuild the
        /// attribute labels, and each currency updates only its own label.
        /// </summary>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "godanima":
                case "godexp":
                case "godlevel":
                case "godquality":
                case "godsuccessrate":
                    this.SetYuanShenShuXingInfo();
                    break;

                // A rank change also plays the rank-up effect and re-applies the new rank's
                // outline colour to the demon model, if that model is loaded.
                case "godrank":
                {
                    this.SetYuanShenShuXingInfo();
                    this.PlayUpRankEffect();
                    uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
                    GodRankInfo godRankInfo = this.m_GodTable.GetGodRankInfo(godRank);
                    if (this.m_XinXiPanel.FindChild("MGToDemonName"))
                    {
                        this.SetGodForEffect(this.m_XinXiPanel.FindChild("MGToDemonName").gameObject, godRankInfo);
                    }
                    break;
                }
                case "godintellect":
                case "godpeerless":
                case "godstrength":
                    this.SetYuanShenShuXingInfo();
                    break;

                case "money":
                    this.SetPlayerResource("money", this.m_LabelMoney);
                    break;

                case "silver":
                    this.SetPlayerResource("silver", this.m_LabelSilver);
                    break;

                case "gold":
                    this.SetPlayerResource("gold", this.m_LabelGold);
                    break;
            }
        }

        /// <summary>
        /// Only items of the ITEM_XUANJING sort refresh the item counts; equipment updates are
        /// matched and do nothing here.
        /// </summary>
        private void UpdataItem(Item updateItem, Item oldItem)
        {
            ItemSort sort = (ItemSort) ((int) updateItem.GetAttribute("itemtype").AttributeValue.AsUInt());
            switch (sort)
            {
                case ItemSort.ITEM_EQUIP:
                    break;

                case ItemSort.ITEM_XUANJING:
                    this.SetXiuLianPanelTogglesInfo();
                    break;
            }
        }

        /// <summary>
        /// Refreshes the item counts only for a new item whose itemtype value is 5.
        /// </summary>
        private void ObtainItem(Item newItem)
        {
            uint itemType = newItem.GetAttribute("itemtype").AttributeValue.AsUInt();
            if (itemType == 5)
            {
                this.SetXiuLianPanelTogglesInfo();
            }
        }

        private void RemovedItem(Item newitem)
        {
            ItemSort sort = (ItemSort) ((int) newitem.GetAttribute("itemtype").AttributeValue.AsUInt());
            if (sort == ItemSort.ITEM_XUANJING)
            {
                this.SetXiuLianPanelTogglesInfo();
            }
        }

        /// <summary>
        /// Sizes the model texture from the ornament table for the player's class and rank. A rank
        /// of 0 is treated as 1, and both sides are scaled by 1.5 and truncated, so a width of 201
        /// becomes 301.
        /// </summary>
        private void YuanShenLoadFinished()
        {
            OrnamentTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<OrnamentTables>(DataTableName.ORNAMENT_TABLE);
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            if (godRank <= 0)
            {
                godRank = 1;
            }
            PlayerType eColType = (PlayerType) ((int) GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt());
            OrnamentTables.OrnamentYuanShenConfig ornamentYuanShen = dataTable.GetOrnamentYuanShen(eColType, godRank);
            this.m_XinXiPanel.FindChild("Sprite_Model").GetComponent<UITexture>().width = (int) (1.5f * ornamentYuanShen.TextureWidth);
            this.m_XinXiPanel.FindChild("Sprite_Model").GetComponent<UITexture>().height = (int) (1.5f * ornamentYuanShen.TextureHeight);
        }

        /// <summary>
        /// Loads the rank effect once and caches it. Later calls restart it by deactivating and
        /// reactivating the effect and its first child.
        /// </summary>
        private void PlayUpRankEffect()
        {
            if (null == this.m_RankEffect)
            {
                this.LoadEffect(this.EFFECT_RANK_PATH, this.m_RankEffect_Root.gameObject, delegate (GameObject go) {
                    this.m_RankEffect = go.transform;
                    go.SetActive(true);
                });
            }
            else
            {
                this.m_RankEffect.gameObject.SetActive(false);
                this.m_RankEffect.GetChild(0).gameObject.SetActive(false);
                this.m_RankEffect.gameObject.SetActive(true);
                this.m_RankEffect.GetChild(0).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The old model is destroyed first, so the model attached after the load is the only child
        /// named "MGToDemonName".
        /// </summary>
        private void UpdateHuaMoModel()
        {
            this.ClearHuaMoModel();
            this.m_Item = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            this.LoadHuaMoModel(this.m_Item);
        }

        /// <summary>
        /// Switches the shown rank effect to nGodRank. Because EFFECT_GOD_ROOT_NODE is indexed with
        /// nGodRank - 1, only ranks 1 to 6 are valid.
        /// </summary>
        private void ShowGodModel(int nGodRank)
        {
            this.EFFECT_GOD_MODEL_PATH = this.m_GodTable.GetGodRankInfo((uint) nGodRank).mGodEffectPath;
            string effectPath = this.EFFECT_GOD_MODEL_PATH;
            // Hides the previous rank's effect if it is loaded, so rank 3 hides rank 2's. Effects
            // for other ranks keep their current state.
            if (this.m_EffectGodPathDic.ContainsKey(nGodRank - 1))
            {
                this.m_EffectGodPathDic[nGodRank - 1].SetActive(false);
            }
            if (!this.m_EffectGodPathDic.ContainsKey(nGodRank))
            {
                this.LoadEffect(effectPath, this.m_XinXiPanel.FindChild(this.EFFECT_GOD_ROOT_NODE[nGodRank - 1]).gameObject, delegate (GameObject go) {
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Dictionary.Add throws on a duplicate key, so the callback checks again
                    // before storing the loaded effect.
                    if (!this.m_EffectGodPathDic.ContainsKey(nGodRank))
                    {
                        this.m_EffectGodPathDic.Add(nGodRank, go);
                    }
                    go.SetActive(true);
                });
            }
            else if (this.m_EffectGodPathDic.ContainsKey(nGodRank))
            {
                this.m_EffectGodPathDic[nGodRank].SetActive(true);
            }
        }

        /// <summary>
        /// DestroyImmediate removes the node at once, so a FindChild for "MGToDemonName" later in
        /// the same frame no longer finds it.
        /// </summary>
        private void ClearHuaMoModel()
        {
            Transform transform = this.m_XinXiPanel.FindChild("MGToDemonName");
            if (null != transform)
            {
                UnityEngine.Object.DestroyImmediate(transform.gameObject);
            }
        }

        /// <summary>
        /// A null demon loads nothing, and the panel then has no model.
        /// </summary>
        private void LoadHuaMoModel(Item item)
        {
            if (item != null)
            {
                string modelName = item.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                List<string> entityNames = new List<string>();
                entityNames.Add(modelName);
                Singleton<UIModelHelper>.Instance.LoadEntityModel(entityNames, new UIModelHelper.FuncLoadModelFinished(this.OnLoadEntityFinished));
            }
        }

        private void OnPlayerCombatPowerChanged(uint uCombatPower)
        {
            this.m_XinXiPanel.FindChild("Sprite_Di/Sprite1/Label").GetComponent<UILabel>().text = uCombatPower.ToString();
        }

        private void OnClose(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIGod>();
        }

        /// <summary>
        /// Removes the six handlers added in Awake. Delegate removal matches on target and method,
        /// so the new delegate instances here remove the originals.
        /// </summary>
        private void OnDestroy()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= new Action<DynamicAttribute, Variable>(this.AttributeChanged);
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= new Action<Item, Item>(this.UpdataItem);
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= new Action<Item>(this.ObtainItem);
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= new Action<Item>(this.RemovedItem);
                GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower -= new Action<uint>(this.OnPlayerCombatPowerChanged);
                GameClient.Instance.SelfPlayer.IOrnamentMgr.m_EventOnYuanShenLoadFinished -= new Action(this.YuanShenLoadFinished);
            }
            // Releases and destroys the RenderTexture made in DelayRender, then clears the
            // camera's target, which still points at that texture.
            if (null != this.m_ModelTexture.mainTexture)
            {
                RenderTexture mainTexture = this.m_ModelTexture.mainTexture as RenderTexture;
                mainTexture.Release();
                mainTexture.DiscardContents();
                UnityEngine.Object.Destroy(mainTexture);
            }
            if (null != this.m_roleCamera)
            {
                this.m_roleCamera.targetTexture = null;
            }
        }

        /// <summary>
        /// Attaches the loaded demon model to the info panel, names it "MGToDemonName", starts its
        /// looping idle animation, and applies the rank's outline effect.
        /// </summary>
        private void OnLoadEntityFinished(List<string> entityNameList)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // load that finishes after the panel closes stops here.
            if (null == this)
            {
                return;
            }
            EntityTemplateTable entityTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            // Reads the current demon again instead of using entityNameList, so a demon change
            // during the load shows the newer one, or nothing if there is none.
            Item demon = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            if (demon == null)
            {
                return;
            }
            string modelName = demon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            GameObject model = Singleton<UIModelHelper>.Instance.GetEntityGameObject(modelName);
            EntityTemplate entityTemplate = entityTable.GetEntityTemplate(modelName);
            if (entityTemplate == null)
            {
                DebugConsole.LogError("not found EntityTemplate Name:" + modelName);
                return;
            }
            model.name = "MGToDemonName";
            model.transform.parent = this.m_XinXiPanel;
            model.transform.localPosition = new Vector3(-230f, -260f, -100f);
            model.transform.localScale = new Vector3(145f, 145f, 145f);
            ParticleScaler scaler = model.AddComponent<ParticleScaler>();
            // The particle scale follows the model's 145 scale times GameConfig.UIScale, so the
            // particles grow in step with the model.
            scaler.particleScale = 145f * GameConfig.UIScale;
            Animation animation = model.transform.GetChild(0).animation;
            animation["idle"].wrapMode = WrapMode.Loop;
            animation.Play("idle");
            Transform particleNode = TransformHelper.GetNode(model.transform, "Particle System");
            if (null != particleNode)
            {
                ParticleSystem particleSystem = particleNode.GetComponent<ParticleSystem>();
                Shader shader = Shader.Find("Character");
                particleSystem.renderer.material.shader = shader;
            }
            // Moves the whole model onto the info panel's layer, so the UI camera draws it with
            // the panel.
            TransformHelper.ChangeLayersRecursively(model.transform, this.m_XinXiPanel.gameObject.layer);
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            GodRankInfo godRankInfo = this.m_GodTable.GetGodRankInfo(godRank);
            this.SetGodForEffect(model, godRankInfo);
        }

        /// <summary>
        /// Does nothing unless the rank row enables the outline. Otherwise it sets every OutGolw's
        /// colour, including inactive ones, activates them, and adds a UIRenderQueue on each call.
        /// </summary>
        public void SetGodForEffect(GameObject playerGameObject, GodRankInfo info)
        {
            if (info.mIsShowOut)
            {
                OutGolw[] componentsInChildren = playerGameObject.GetComponentsInChildren<OutGolw>(true);
                foreach (OutGolw golw in componentsInChildren)
                {
                    golw.SetGodForEffect(info.mOutColor);
                    golw.gameObject.SetActive(info.mIsShowOut);
                    golw.gameObject.AddComponent<UIRenderQueue>();
                }
            }
        }

        /// <summary>
        /// Finds which page owns the clicked toggle. If none matches, it falls back to QiangHua.
        /// </summary>
        private void OnPageToggleClick(GameObject btn)
        {
            GodPageType mainPage = GodPageType.QiangHua;
            for (int i = 0; i < 2; i++)
            {
                if (this.m_mapPages[(GodPageType) i].m_Toggle == btn)
                {
                    mainPage = (GodPageType) i;
                    break;
                }
            }
            // SendMessage calls the method named "On" + enum name + "PageShow" on this game
            // object. Renaming an enum member needs a matching method name, or Unity reports that
            // no receiver was found.
            base.SendMessage("On" + mainPage.ToString() + "PageShow");
            if (null != this.m_RankEffect)
            {
                this.m_RankEffect.gameObject.SetActive(false);
            }
            if (null != this.m_QiangHuaEffect)
            {
                this.m_QiangHuaEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Opens the recharge UI only if it is not already open, so repeated clicks do not stack
        /// it.
        /// </summary>
        private void OnJinYuanBaoClick(GameObject btn)
        {
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }

        private void OnAddMoney(GameObject kGameObject)
        {
            QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
        }

        private void OnQiangHuaPageShow()
        {
        }

        private void OnXiuLianPageShow()
        {
        }

        /// <summary>
        /// Reverses OnQualityDesc: shows the first rank effect root again and hides the quality
        /// box.
        /// </summary>
        private void OnCloseQualityBox(GameObject btn)
        {
            this.m_XinXiPanel.FindChild(this.EFFECT_GOD_ROOT_NODE[0]).gameObject.SetActive(true);
            this.m_QualityBoxPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks rank, rate and funds in turn and shows a toast for the first check that fails.
        /// Only when all pass does it ask for confirmation before sending the request.
        /// </summary>
        private void OnAddSuccessRateClick(GameObject btn)
        {
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            if (godRank < this.m_GodTable.MaxRank)
            {
                // The rate is truncated after scaling, so 0.995 gives 99 and is still allowed,
                // while 1.0 gives 100 and is refused.
                if (((int) (GameClient.Instance.SelfPlayer.Data.GetAttribute("godsuccessrate").AttributeValue.AsFloat() * 100f)) < 100)
                {
                    // Gold plus silver must be strictly greater than the cost, so a balance equal
                    // to the cost is refused.
                    if (this.GetAllGold() > this.m_GodTable.GetGodRankInfo(godRank).mPromoteSuccessRateConsume)
                    {
                        // The prompt shows the cost and (1 - base success rate) * 100. For
                        // example, a base rate of 0.7 shows 30.
                        string message = string.Format(this.m_StrTable.GetString(LocalStringIndex.USESILVER_ADDSUCCESSRATE), this.m_GodTable.GetGodRankInfo(godRank).mPromoteSuccessRateConsume, (1f - this.m_GodTable.GetGodRankInfo(godRank).mSuccessRate) * 100f);
                        UIMgr.instance.CallAlertWindow(message, new Action(this.AddSuccessRateFunc), null);
                    }
                    else
                    {
                        UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                    }
                }
                else
                {
                    UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.USUCCESSRATE_MAX));
                }
            }
            else
            {
                UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.GODLEVEL_MAX_NOADDRATE));
            }
        }

        /// <summary>
        /// Runs only from the confirm button of the alert opened in OnAddSuccessRateClick.
        /// </summary>
        private void AddSuccessRateFunc()
        {
            GameClient.Instance.SelfPlayer.PlayerDemonMgr.SendPromoteSuccessRateMsg();
            SoundManager.instance.PlaySoundEffect("GL_Use");
        }

        /// <summary>
        /// Spends one of the clicked item on the gauge, but only while the rank is below the
        /// maximum and anima is below the rank's need. The template ID comes from the button's
        /// name.
        /// </summary>
        private void OnXuanJingClick(GameObject tog)
        {
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            if (godRank < this.m_GodTable.MaxRank)
            {
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute("godanima").AttributeValue.AsUInt() < this.m_GodTable.GetGodRankInfo(godRank).mNeedAnima)
                {
                    KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
                    uint itemTempID = uint.Parse(tog.name);
                    uint itemCount = page.GetItemCountByItemId(itemTempID);
                    // With stock, the shared gate starts and the inject request is sent. Without
                    // stock, a quick-buy window opens, chosen by the item's colour value plus 2.
                    if (itemCount > 0)
                    {
                        this.m_XuanJingToggleflag = true;
                        this.SetXuanJingToggleColor(true);
                        GameClient.Instance.SelfPlayer.PlayerDemonMgr.InjectAnima(itemTempID);
                    }
                    else
                    {
                        Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemTempID);
                        int itemColor = item.GetAttribute("itemcolor").AttributeValue.AsInt();
                        QuickBuyMgr.instance.OpenQuickBuyWindow((QuickBuyType) (itemColor + 2));
                    }
                }
                else
                {
                    UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.GODANIMA_MAX));
                }
            }
            else
            {
                UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.GODLEVEL_MAX_NOZHULING));
            }
        }

        /// <summary>
        /// Sends the practice request only when the rank is below the maximum and anima has reached
        /// the rank's need, which is the opposite anima test from OnXuanJingClick.
        /// </summary>
        private void OnXiuLianClick(GameObject btn)
        {
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            if (godRank < this.m_GodTable.MaxRank)
            {
                uint needAnima = this.m_GodTable.GetGodRankInfo(godRank).mNeedAnima;
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute("godanima").AttributeValue.AsUInt() >= needAnima)
                {
                    GameClient.Instance.SelfPlayer.PlayerDemonMgr.Practice();
                }
                else
                {
                    UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.GODANIMA_NOTENOUGH));
                }
            }
            else
            {
                UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.GODLEVEL_MAX));
            }
        }

        /// <summary>
        /// Toggle names are "Toggle1" to "Toggle4", so Substring(6) gives "1" to "4", which become
        /// Common, Advanced, Platinum and Supreme.
        /// </summary>
        private void OnPeiYuTypeClick(GameObject tog)
        {
            this.m_PeiYuType = (PeiYuType) ((int) uint.Parse(tog.name.Substring(6)));
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(base.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        /// <summary>
        /// Refuses to train when all three attributes sit exactly at the rank's cap, then handles
        /// the request according to the chosen training type.
        /// </summary>
        private void OnPeiYuClick(GameObject btn)
        {
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            uint upperAttribute = this.m_GodTable.GetGodRankInfo(godRank).mUpperSingleAttribute;
            uint intellect = GameClient.Instance.SelfPlayer.Data.GetAttribute("godintellect").AttributeValue.AsUInt();
            uint strength = GameClient.Instance.SelfPlayer.Data.GetAttribute("godstrength").AttributeValue.AsUInt();
            uint peerless = GameClient.Instance.SelfPlayer.Data.GetAttribute("godpeerless").AttributeValue.AsUInt();
            if ((intellect == upperAttribute) && (strength == upperAttribute) && (peerless == upperAttribute))
            {
                UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.ATTRIBUTE_MAX_CANNOTPEIYU));
                return;
            }
            switch (this.m_PeiYuType)
            {
                case PeiYuType.Common:
                    // During guide step 45, Common training is sent without the cost check and the
                    // guide step is completed.
                    if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && (Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 45))
                    {
                        GameClient.Instance.SelfPlayer.PlayerDemonMgr.Breed((uint) this.m_PeiYuType);
                        if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(base.gameObject.name))
                        {
                            Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                        }
                    }
                    else if (this.CheckPeiYuConsume(this.m_PeiYuType))
                    {
                        GameClient.Instance.SelfPlayer.PlayerDemonMgr.Breed((uint) this.m_PeiYuType);
                    }
                    break;

                case PeiYuType.Advanced:
                case PeiYuType.Platinum:
                case PeiYuType.Supreme:
                    if (this.CheckPeiYuConsume(this.m_PeiYuType))
                    {
                        GameClient.Instance.SelfPlayer.PlayerDemonMgr.Breed((uint) this.m_PeiYuType);
                    }
                    break;

                case PeiYuType.NOTYPE:
                    UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.SELECT_PEIYU_TYPE));
                    break;
            }
        }

        /// <summary>
        /// Checks each cost row in order and stops at the first shortfall, opening a purchase path
        /// for it. An empty cost list returns true.
        /// </summary>
        private bool CheckPeiYuConsume(PeiYuType type)
        {
            List<PeiYuConsume> consumes = this.m_GodTable.GetPeiYuConsume((uint) type);
            for (int i = 0; i < consumes.Count; i++)
            {
                // Type 1 is checked against money and type 2 against gold plus silver. Any other
                // type value is treated as an item template ID and counted in bag page 1.
                if (consumes[i].m_Type == 1)
                {
                    if (GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt() < consumes[i].m_Count)
                    {
                        QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                        return false;
                    }
                }
                else if (consumes[i].m_Type == 2)
                {
                    if (this.GetAllGold() < consumes[i].m_Count)
                    {
                        UIMgr.instance.ShowToast(this.m_StrTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                        return false;
                    }
                }
                else
                {
                    KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
                    uint itemCount = page.GetItemCountByItemId(consumes[i].m_Type);
                    if (itemCount < consumes[i].m_Count)
                    {
                        ShopItemsTable shopTable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);
                        // If the shop sells the missing item, a confirm window offers to open the
                        // shop. Otherwise only a toast is shown. Both paths return false.
                        if (shopTable.IsExistNomalItem(consumes[i].m_Type))
                        {
                            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                            UIMgr.instance.CallAlertWindow(stringTable.GetString(LocalStringIndex.GOD_XUANJING_NOTENOUGH), delegate {
                                UIMgr.instance.ShowUi<UIShop>();
                            }, delegate {
                            });
                        }
                        else
                        {
                            UIMgr.instance.ShowToast("玄晶数量不足！");
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Hides the first rank effect root while the quality box is open, and OnCloseQualityBox
        /// restores it.
        /// </summary>
        private void OnQualityDesc(GameObject btn)
        {
            this.m_XinXiPanel.FindChild(this.EFFECT_GOD_ROOT_NODE[0]).gameObject.SetActive(false);
            this.m_QualityBoxPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// The sum is unchecked uint arithmetic, so a combined balance above uint.MaxValue wraps to
        /// a small number.
        /// </summary>
        private uint GetAllGold()
        {
            uint gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            uint silver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            return (gold + silver);
        }

        /// <summary>
        /// Discards a rolled result by returning to the Train button and clearing the three delta
        /// labels.
        /// </summary>
        private void OnPeiYuDesertClick(GameObject btn)
        {
            this.SetPeiYuPanelBtnAndLab(false);
        }

        /// <summary>
        /// Sends the save request only when the shared gate is clear, and then sets the gate, so a
        /// second save within CLICK_EFFECT_TIME is ignored. The guide step completes either way.
        /// </summary>
        private void OnPeiYuSaveClick(GameObject btn)
        {
            if (!this.m_XuanJingToggleflag)
            {
                this.m_XuanJingToggleflag = true;
                this.SetPeiYuPanelBtnAndLab(false);
                GameClient.Instance.SelfPlayer.PlayerDemonMgr.SendSaveBreedResultMsg();
            }
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(base.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        /// <summary>
        /// true shows Save and Cancel and hides Train; false does the reverse and also empties the
        /// three delta labels.
        /// </summary>
        private void SetPeiYuPanelBtnAndLab(bool flag)
        {
            this.m_PeiYu.SetActive(!flag);
            this.m_Save.SetActive(flag);
            this.m_Cancel.SetActive(flag);
            if (!flag)
            {
                UILabel component = this.m_PeiYuPanel.FindChild("Label7/Label2").GetComponent<UILabel>();
                UILabel label2 = this.m_PeiYuPanel.FindChild("Label9/Label2").GetComponent<UILabel>();
                UILabel label3 = this.m_PeiYuPanel.FindChild("Label8/Label2").GetComponent<UILabel>();
                component.text = string.Empty;
                label2.text = string.Empty;
                label3.text = string.Empty;
            }
        }

        /// <summary>
        /// Reads six hex digits starting at the second character. For example, "[FF8000]" gives red
        /// 255, green 128 and blue 0, which is (1, 0.502, 0). Shorter strings throw.
        /// </summary>
        private void SetTextLabelColor(UILabel lab, string strColor)
        {
            string hex = strColor.Substring(1, 6);
            int red = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            int green = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            int blue = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            lab.color = new Color(((float) red) / 255f, ((float) green) / 255f, ((float) blue) / 255f);
        }

        /// <summary>
        /// Strips the model's camera components, keeps the model hidden, and hands it to
        /// WaitSeconds, which places and colours it after 0.1 seconds.
        /// </summary>
        public void OnLoadSelfPlayerFinished(GameObject go)
        {
            if (null == go)
            {
                UnityEngine.Debug.LogError("Load Entity Failed ");
                return;
            }
            this.ProcessGameObject(go);
            go.SetActive(false);
            base.StartCoroutine(this.WaitSeconds(go));
        }

        /// <summary>
        /// The colour is applied after SetEquipedMGEntityInfo has filled m_Renderers, because
        /// ChangeModelColor only walks that list.
        /// </summary>
        private IEnumerator WaitSeconds(GameObject go)
        {
            yield return new WaitForSeconds(0.1f);
            this.SetEquipedMGEntityInfo(go);
            uint godRank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            Color color = this.m_GodTable.GetGodRankInfo(godRank).mColor;
            this.ChangeModelColor(color);
        }

        /// <summary>
        /// Places the character model under the info panel as "Model", sets the class-specific
        /// rotation and idle animation, hides extra nodes, and switches its materials to the X-Ray
        /// shader.
        /// </summary>
        public void SetEquipedMGEntityInfo(GameObject go)
        {
            go.SetActive(true);
            // Layer 15 matches the role camera's culling mask 0x8000, which is 1 << 15, so only
            // this model is drawn into the RenderTexture.
            NGUITools.SetLayer(go, 15);
            go.name = "Model";
            go.transform.parent = this.m_XinXiPanel;
            go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 60f, 0f));
            Transform transform = go.transform.GetChild(0);
            this.m_PlayerBoneRoot = transform.gameObject;
            Animation component = transform.animation;
            // An unlisted player type gets no rotation or animation here.
            switch (GameClient.Instance.SelfPlayer.p_ePlayerType)
            {
                case PlayerType.ALCHEMIST:
                    go.transform.localPosition = new Vector3(0f, 0f, 0f);
                    transform.localRotation = Quaternion.Euler(new Vector3(0f, 80f, 0f));
                    component["idle_s"].wrapMode = WrapMode.Loop;
                    component.Play("idle_s");
                    break;

                case PlayerType.ASSASSIN:
                {
                    go.transform.localPosition = new Vector3(-258f, -272f, -100f);
                    transform.localRotation = Quaternion.Euler(new Vector3(0f, 160f, 0f));
                    component["idle"].wrapMode = WrapMode.Loop;
                    component.Play("idle");
                    Transform hand = TransformHelper.GetNode(go.transform, "Hand_L");
                    if (null != hand)
                    {
                        hand.gameObject.SetActive(false);
                    }
                    hand = TransformHelper.GetNode(go.transform, "Hand_R");
                    if (null != hand)
                    {
                        hand.gameObject.SetActive(false);
                    }
                    break;
                }
                case PlayerType.FENCER:
                    go.transform.localPosition = new Vector3(-248f, -272f, -100f);
                    component["idle_c"].wrapMode = WrapMode.Loop;
                    component.Play("idle_c");
                    break;
            }
            for (int i = 1; i <= 2; i++)
            {
                Transform dummy = TransformHelper.GetNode(go.transform, "Dummy0" + i);
                if (null != dummy)
                {
                    dummy.gameObject.SetActive(false);
                }
            }
            // This assignment replaces the position set for each class in the switch above, so
            // only the rotation and animation from that switch remain.
            go.transform.localPosition = new Vector3(0f, 0f, 0f);
            go.transform.localScale = new Vector3(1000f, 1000f, 1000f);
            this.m_Renderers.Clear();
            TransformHelper.GetComponentsInChildren<Renderer>(go.transform, ref this.m_Renderers);
            // The ground effect node must exist under this exact name, or the next line throws.
            Transform t = go.transform.FindChild("Effect_Role_JiaoDi_001(Clone)(Clone)");
            t.gameObject.SetActive(false);
            Transform node = TransformHelper.GetNode(go.transform, "ChiBang");
            if (null != node)
            {
                node.gameObject.SetActive(false);
            }
            // If X-Ray is unsupported, the model moves to this UI's layer and no camera is
            // created. ChangeModelColor then finds no X-Ray material and changes nothing.
            Shader shader = Shader.Find("X-Ray");
            if (!shader.isSupported)
            {
                TransformHelper.ChangeLayersRecursively(go.transform, base.gameObject.layer);
                return;
            }
            for (int j = 0; j < this.m_Renderers.Count; j++)
            {
                this.m_Renderers[j].material.shader = shader;
                this.m_Renderers[j].material.SetFloat("_RimPower", 1.5f);
            }
            // The camera is created only once, and the coroutine runs on GameClient, so it is not
            // tied to this component.
            if (null == this.m_roleCamera)
            {
                GameClient.Instance.StartCoroutine(this.DelayRender(transform.gameObject));
            }
        }

        /// <summary>
        /// After 0.2 seconds, creates an inactive orthographic camera that renders layer 15 into a
        /// new 512 by 512 texture with a 24-bit depth buffer and 2x anti-aliasing, and shows that
        /// texture on m_ModelTexture.
        /// </summary>
        private IEnumerator DelayRender(GameObject gObject)
        {
            yield return new WaitForSeconds(0.2f);
            GameObject cameraGo = new GameObject("XRayCamera");
            // gObject is the model's first child, so its parent's parent is the info panel, and
            // the camera sits beside the model.
            cameraGo.transform.parent = gObject.transform.parent.parent;
            cameraGo.transform.localPosition = new Vector3(0f, 950.7f, -879.5f);
            cameraGo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            cameraGo.transform.localScale = new Vector3(1f, 1f, 1f);
            this.m_roleCamera = cameraGo.AddComponent<Camera>();
            this.m_roleCamera.orthographic = true;
            this.m_roleCamera.cullingMask = 0x8000;
            this.m_roleCamera.orthographicSize = 3f;
            this.m_roleCamera.gameObject.SetActive(false);
            this.m_ModelTexture.width = 0x200;
            this.m_ModelTexture.height = 0x200;
            this.m_ModelTexture.uvRect = new Rect(0f, 0f, 1f, 1f);
            RenderTexture rt = new RenderTexture(0x200, 0x200, 0x18, RenderTextureFormat.Default);
            rt.antiAliasing = 2;
            this.m_roleCamera.targetTexture = rt;
            this.m_ModelTexture.mainTexture = rt;
            // Restarts the class idle animation on the model that SetEquipedMGEntityInfo named
            // "Model".
            this.PlayPlayerAnim();
        }

        /// <summary>
        /// Only materials that ended up with the X-Ray shader receive the rim colour.
        /// </summary>
        private void ChangeModelColor(Color color)
        {
            for (int i = 0; i < this.m_Renderers.Count; i++)
            {
                if (this.m_Renderers[i].material.shader.name == "X-Ray")
                {
                    this.m_Renderers[i].material.SetColor("_RimColor", color);
                }
            }
        }

        /// <summary>
        /// Unlike SetEquipedMGEntityInfo, the alchemist gets "idle" here instead of "idle_s". An
        /// unlisted type gets no animation.
        /// </summary>
        private void PlayPlayerAnim()
        {
            PlayerType p_ePlayerType = GameClient.Instance.SelfPlayer.p_ePlayerType;
            GameObject model = this.m_XinXiPanel.FindChild("Model").gameObject;
            Animation animation = model.transform.GetChild(0).animation;
            switch (p_ePlayerType)
            {
                case PlayerType.ALCHEMIST:
                    animation["idle"].wrapMode = WrapMode.Loop;
                    animation.Play("idle");
                    break;

                case PlayerType.ASSASSIN:
                    animation["idle"].wrapMode = WrapMode.Loop;
                    animation.Play("idle");
                    break;

                case PlayerType.FENCER:
                    animation["idle_c"].wrapMode = WrapMode.Loop;
                    animation.Play("idle_c");
                    break;
            }
        }

        /// <summary>
        /// Removes every Behaviour on the model's "Camera" node, the Camera component included, in
        /// reverse order. A model without that node is left as it is.
        /// </summary>
        private void ProcessGameObject(GameObject kGameObject)
        {
            if (null != kGameObject)
            {
                Transform cameraNode = kGameObject.transform.GetChild(0).FindChild("Camera");
                if (cameraNode != null)
                {
                    Behaviour[] behaviours = cameraNode.GetComponents<Behaviour>();
                    for (int i = behaviours.Length - 1; i >= 0; i--)
                    {
                        UnityEngine.Object.DestroyImmediate(behaviours[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same path as a tab click after a 0.1 second wait, then marks that tab's toggle
        /// as on.
        /// </summary>
        public void OpenGodTab(GodPageType gPageType)
        {
            base.StartCoroutine(this.OpenGodTabLater(gPageType));
        }

        private IEnumerator OpenGodTabLater(GodPageType gPageType)
        {
            yield return new WaitForSeconds(0.1f);
            this.OnPageToggleClick(this.m_mapPages[gPageType].m_Toggle);
            this.m_mapPages[gPageType].m_Toggle.GetComponent<UIToggle>().value = true;
        }

        /// <summary>
        /// Page entry built in Awake. m_Toggle identifies the tab in OnPageToggleClick, and m_Pages
        /// lists the panels for that tab.
        /// </summary>
        public class PageData
        {
            public GameObject m_Toggle;
            public List<GameObject> m_Pages;
            public GodPageType m_PageType;

            public PageData()
            {
                this.m_Pages = new List<GameObject>();
            }
        }

        /// <summary>
        /// QiangHua and XiuLian are used both as map keys and as loop indices 0 and 1, and their
        /// names form the SendMessage target in OnPageToggleClick.
        /// </summary>
        public enum GodPageType
        {
            QiangHua = 0,
            XiuLian = 1,
            Max = 2
        }

        /// <summary>
        /// Values 1 to 4 match the digits in the type toggle names and are passed as uint to Breed
        /// and GetPeiYuConsume. NOTYPE marks that no type has been chosen.
        /// </summary>
        private enum PeiYuType
        {
            Common = 1,
            Advanced = 2,
            Platinum = 3,
            Supreme = 4,
            NOTYPE = 5
        }
    }
}
