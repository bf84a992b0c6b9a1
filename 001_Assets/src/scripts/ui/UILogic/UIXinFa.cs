/*
 * Runs a twelve-page cultivation-chart screen. Each page is an image of acupoint toggles, and its
 * progress is parsed from one player attribute string. That progress is shown through layer
 * sprites, particle effects and a block of description labels, and it advances by sending practice
 * or refinement requests. Start caches the widgets and calls InitXinFaPanel, which builds one
 * Acupoint per page, wires every button and shows page 0. From then on, tab clicks, arrow buttons
 * and drag-centering all lead into UpdateCurrentPanel, which rereads the record and redraws the
 * page. OnClickUpgradeXinFa sets the m_ButtonClickState lock before sending a request, and
 * UpdateImageState applies the outcome locally and releases the lock. Effect prefabs load lazily,
 * so each effect handle is null until its load callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// One instance drives the open screen. All per-page progress shown here is parsed from the
    /// MenPracticeRecord attribute into m_Acupoints; nothing but the click lock, the timers and
    /// spawned effects is kept between redraws.
    /// </summary>
    public class UIXinFa : UILogicBase
    {
        #region Const Variable
        /// <summary>
        /// Prefab that supplies the point flash (m_kPointEffect) and the completion glow template
        /// (m_kCompletePointEffect). LoadEffect loads it under m_Effect_Xinfa_Root on the first
        /// arrow or upgrade click, and only while that root has no children.
        /// </summary>
        const string EFFECT_XINFA = "Effects/UI/UIXinFa/Effect_XinFa.zwres";
        /// <summary>
        /// Prefab that supplies the two layer effects. LoadDengjiEffectLater loads it 1.5 seconds
        /// after Start, and its callback redraws the layer row so the effects appear.
        /// </summary>
        const string EFFECT_DENGJI = "Effects/UI/UIXinFa/Effect_XinFaDengJi.zwres";

        /// <summary>
        /// Page background sprite used by SetBGImageColor when the player's level reaches the
        /// page's open level; BGIMAGE_GREY is used below it.
        /// </summary>
        const string BGIMAGE_COLORIZED = "ZW_xinfa_tupu";
        const string BGIMAGE_GREY = "ZW_xinfa_tupuzhihui";

        /// <summary>
        /// Number of chart pages. It sizes m_Acupoints, bounds the right arrow and the next-page
        /// prefetch, and must agree with IMAGE_NUM, which sizes the tab array.
        /// </summary>
        private const int PAGE_SIZE = 12;
        #endregion

        #region Enum and Struct Variable
        /// <summary>
        /// The values 1 to 3 equal the stage digits in the progress record and are cast to UInt32
        /// as the key for GetSkillPointConsume, so the numbering must stay as it is.
        /// </summary>
        private enum ImageState
        {
            XiuLian = 1,
            JingXiu,
            Final,
        }

        /// <summary>
        /// Progress of one point on a page, filled by SetAcupointInfo from one comma-separated
        /// group of the record.
        /// </summary>
        private struct AcupointInfomation
        {
            /// <summary>
            /// First number of the group minus one. In the practice stage every point of a page
            /// holds the same value, and it works as the count of finished points: RefreshAcupoint
            /// lights points whose position is below it, and the stage is complete once it reaches
            /// m_AcupointCount.
            /// </summary>
            public int m_AcupointIndex;
            /// <summary>
            /// Refinement layer, expected in 0..5. It indexes m_LayerLevelSprName and
            /// refinementInfo.SuccessRate, and at 5 the JingXiu button is hidden for this point.
            /// </summary>
            public int m_AcupointLayer;
            /// <summary>
            /// Current success percentage. Each failure adds 1 up to a cap of 100, and ShowDesc
            /// displays the part above the table's base rate as a separate bonus.
            /// </summary>
            public int m_SuccessRate;
            /// <summary>
            /// Toggle at Object{page}/Object_Dian/Toggle{n}; the number after the name's "e" is the
            /// 1-based point number that OnClickAcupoint reads back.
            /// </summary>
            public Transform m_AcupointButton;
        }

        /// <summary>
        /// Handles to the description labels, looked up once in Start. ShowDesc writes all of them
        /// in one pass, so Start must finish the lookups before any redraw.
        /// </summary>
        private struct XinFaDescribeLabel
        {
            public UILabel XiaoHaoHint;         //消耗提升
            public UILabel TiShengHint;         //修炼提升
            public UILabel XiuLianHuoDe_Name;   
            public UILabel XiuLianHuoDe_Value;
            public UILabel JingXiuHuoDe_Name;
            public UILabel JingXiuHuoDe_Value;
            public UILabel JingXiuXiaoHao_Name;
            public UILabel JingXiuXiaoHao_Value;
            public UILabel JingXiuXiaoHao_Sign;
            public UILabel JingXiuTiSheng_Name;
            public UILabel JingXiuTiSheng_Value;
            public UILabel SuccessRate_1;
            public UILabel SuccessRate_2;
            public UILabel JingXiuLayerCount;
            public UILabel JingXiuTiSheng_Sign;
            public UILabel JingXiuHuoDe_Sign;
        }

        /// <summary>
        /// State of one chart page: its stage, its points and its table row. UpdateCurrentPanel and
        /// the stage parsing code replace the fields in place rather than rebuilding the object.
        /// </summary>
        private sealed class Acupoint
        {
            /// <summary>
            /// 1-based page number. It selects the page's entry in the record, is sent in the
            /// request messages, and is the key into m_kCompletePointEffectTable.
            /// </summary>
            public int m_ImageIndex;
            public int m_AcupointCount;
            /// <summary>
            /// 1-based number of the selected point; subtract 1 before indexing AcupointInfo.
            /// OnClickAcupoint and OnClickNextStone keep it between 1 and m_AcupointCount.
            /// </summary>
            public int m_ClickedAcupoint;

            /// <summary>
            /// 状态：1-修炼 2-精修 3-完成
            /// </summary>
            public ImageState m_ImageState;
            /// <summary>
            /// Sized once from the table's point count in the constructor; every loop over points
            /// uses m_AcupointCount as its bound.
            /// </summary>
            public AcupointInfomation[] AcupointInfo;
            /// <summary>
            /// Reassigned from MentalTable whenever the page is shown or prefetched; ShowDesc, the
            /// level check and the success-rate updates all read it.
            /// </summary>
            public MentalAtlasInfo ImageInfo;

            /// <summary>
            /// Starts with the first point selected and the practice stage; SetAcupointState
            /// replaces the stage with the recorded one before the page is drawn.
            /// </summary>
            public Acupoint(int imageIndex, int acupointCount)
            {
                m_ImageIndex = imageIndex;
                m_AcupointCount = acupointCount;
                m_ClickedAcupoint = 1;
                m_ImageState = ImageState.XiuLian;
                AcupointInfo = new AcupointInfomation[acupointCount];
            }
        }
        #endregion

        #region Public Variable
        /// <summary>
        /// Asset path of this screen's prefab.
        /// </summary>
        public static string assetUrl = "UI/UIXinFa.zwres";
        #endregion

        #region Private Variable
        /// <summary>
        /// Camera/Anchor root; most other lookups are relative paths below it.
        /// </summary>
        private Transform m_MainPanel;
        private Transform m_ImagePanel;
        private Transform m_XinFaInfoPanel;
        /// <summary>
        /// Bottom panel holding the info block, the currency label, the close button and the level
        /// row.
        /// </summary>
        private Transform m_PanelDi;

        /// <summary>
        /// Not assigned to a live use beyond InitXinFaPanel; paging goes through m_CenterView and
        /// the tab toggles.
        /// </summary>
        private UIScrollView m_ScrollView;
        private UICenterOnChild m_CenterView;
        /// <summary>
        /// Page tabs. The first one whose value is true marks the current page for the arrow
        /// buttons, and OnDragPanelFinished keeps exactly one of them set.
        /// </summary>
        private UIToggle[] m_YeQian;
        private XinFaDescribeLabel m_DescLabel = new XinFaDescribeLabel();
        /// <summary>
        /// Filled in InitXinFaPanel; slot i holds the page whose m_ImageIndex is i + 1.
        /// </summary>
        readonly Acupoint[] m_Acupoints = new Acupoint[PAGE_SIZE];

        /// <summary>
        /// Six layer names used to build Panel_Di/Object_Level/Sprite_{name} paths. Its length, 6,
        /// is the refinement layer cap that UpdateImageState tests against.
        /// </summary>
        private string[] m_LayerLevel = new string[6] { "Hui", "Lv", "Lan", "Zi", "Cheng", "Huang" };
        /// <summary>
        /// Sprite for each layer value 0..5, set by SetSprObject; finished pages use the last
        /// entry.
        /// </summary>
        private string[] m_LayerLevelSprName = new string[6] { "ZW_XF_huid", "ZW_XF_lvd", "ZW_XF_land", "ZW_XF_zid", "ZW_XF_chengd", "ZW_XF_huangd" };

        /// <summary>
        /// Both tables are fetched while the component is constructed, before Awake runs.
        /// </summary>
        private StringTable m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        private MentalTable m_MentalTable = Singleton<DataTableMgr>.Instance.GetDataTable<MentalTable>(DataTableName.MENTAL_TABBLE);

        /// <summary>
        /// Transparent collider made by CreateBackgroundBox. Update enables it only while the
        /// chart's SpringPanel is moving.
        /// </summary>
        private BoxCollider m_BackgroundBox;
        /// <summary>
        /// Count of page tabs; kept equal to PAGE_SIZE.
        /// </summary>
        private UInt32 IMAGE_NUM = 12;

        /// <summary>
        /// Request-in-flight lock. OnClickUpgradeXinFa sets it; UpdateImageState,
        /// UpdateAcupointStateLater, a failed precheck or the three-second timeout clears it.
        /// </summary>
        private bool m_ButtonClickState;
        /// <summary>
        /// RealTime stamp of the click that took the lock, used by UpdateButtonClickTimeOutState.
        /// </summary>
        private float m_PressTime;

        private Transform m_Effect_Xinfa_Root;// 点到点的revert特效
        private Transform m_Effect_Dengji_Root;

        /// <summary>
        /// This handle and the three below stay null until the LoadEffect callbacks assign them, so
        /// each use is guarded by a null check.
        /// </summary>
        private Transform m_kLayerEffect;// 升层的特效
        private Transform m_kCompleteLayerEffect;
        private Transform m_kPointEffect;// 升层特效
        private Transform m_kCompletePointEffect;
        //完成升到等级特效
        private Dictionary<int, List<Transform>> m_kCompletePointEffectTable = new Dictionary<int, List<Transform>>();

        /// <summary>
        /// Page currently shown; set by UpdateCurrentPanel and read by nearly every handler.
        /// </summary>
        private Acupoint m_CurrentAcupoint;
        /// <summary>
        /// Cached copy of the progress record string; it is reread before each parse so that server
        /// updates are picked up.
        /// </summary>
        private string m_XinFaState;
        /// <summary>
        /// Seconds the chart's SpringPanel has been running; -0.1 means idle. Update uses it to
        /// force-stop springs that last too long.
        /// </summary>
        private float m_ColliderTime = -0.1f;
        /// <summary>
        /// True from the first drag delta until the drag finishes, so OnBeginDrag runs once per
        /// drag.
        /// </summary>
        private bool m_bDraging;
        #endregion

        #region UI Original Function
        void Awake()
        {
            // The camera child is switched on before the anchor lookups below.
            this.transform.FindChild("Camera").gameObject.SetActive(true);

            m_MainPanel = this.transform.FindChild("Camera/Anchor");
            m_PanelDi = m_MainPanel.FindChild("Panel_Di");
            m_Effect_Xinfa_Root = m_MainPanel.FindChild("Panel_Texiao/Effect_UI_XinFa_Root_001");
            m_Effect_Dengji_Root = m_MainPanel.FindChild("Panel_Texiao/Effect_UI_XinFaDengJi_Root_001");
            // Effect handles start null; the LoadEffect callbacks fill them once the prefabs
            // arrive.
            m_kCompleteLayerEffect = null;
            m_kLayerEffect = null;
            m_kCompletePointEffect = null;
            m_kPointEffect = null;
        }

        void Start()
        {
            ChangeUi(typeof(UIXinFa));

            // If the novice guide is waiting on this screen, opening it completes that guide step.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(@"UI/UIXinFa/Camera/Anchor");
            }

            BeginUi(this.gameObject);

            // The image panel holds the Object1..Object12 page nodes and carries the
            // UICenterOnChild used for paging.
            m_ImagePanel = m_MainPanel.FindChild(@"Panel_XinFaTu/GameObject");
            m_XinFaInfoPanel = m_PanelDi.FindChild("Object_XinFa");

            m_DescLabel.XiaoHaoHint = m_XinFaInfoPanel.FindChild(@"Label_JingXiuXiaoHao1").GetComponent<UILabel>();
            m_DescLabel.TiShengHint = m_XinFaInfoPanel.FindChild(@"Label_JingXiuTiSheng1").GetComponent<UILabel>();

            m_DescLabel.XiuLianHuoDe_Name = m_XinFaInfoPanel.FindChild(@"Label_XiuLianGet2").GetComponent<UILabel>();
            m_DescLabel.XiuLianHuoDe_Value = m_XinFaInfoPanel.FindChild(@"Label_XiuLianGetNum").GetComponent<UILabel>();

            m_DescLabel.JingXiuHuoDe_Name = m_XinFaInfoPanel.FindChild("Label_JingLianGet2").GetComponent<UILabel>();
            m_DescLabel.JingXiuHuoDe_Value = m_XinFaInfoPanel.FindChild("Label_JingLianGetNum").GetComponent<UILabel>();

            m_DescLabel.JingXiuXiaoHao_Name = m_XinFaInfoPanel.FindChild(@"Label_JingXiuXiaoHao2").GetComponent<UILabel>();
            m_DescLabel.JingXiuXiaoHao_Value = m_XinFaInfoPanel.FindChild(@"Label_JingXiuXiaoHaoNum").GetComponent<UILabel>();
            m_DescLabel.JingXiuXiaoHao_Sign = m_XinFaInfoPanel.FindChild(@"Label_JingXiuXiaoHao").GetComponent<UILabel>();

            m_DescLabel.JingXiuTiSheng_Name = m_XinFaInfoPanel.FindChild("Label_JingXiuTiSheng2").GetComponent<UILabel>();
            m_DescLabel.JingXiuTiSheng_Value = m_XinFaInfoPanel.FindChild("Label_JingXiuTiShengNum").GetComponent<UILabel>();

            m_DescLabel.SuccessRate_1 = m_XinFaInfoPanel.FindChild("Label_ChengGongLv2").GetComponent<UILabel>();
            m_DescLabel.SuccessRate_2 = m_XinFaInfoPanel.FindChild("Label_ChengGongLvNum").GetComponent<UILabel>();

            m_DescLabel.JingXiuLayerCount = m_XinFaInfoPanel.FindChild("Label_JingXiuCengShuNum").GetComponent<UILabel>();
            m_DescLabel.JingXiuTiSheng_Sign = m_XinFaInfoPanel.FindChild("Label_JingXiuTiSheng").GetComponent<UILabel>();
            m_DescLabel.JingXiuHuoDe_Sign = m_XinFaInfoPanel.FindChild("Label_JingLianGet").GetComponent<UILabel>();

            // The blocker is created as a sibling of Panel_XinFaTu; see CreateBackgroundBox.
            m_BackgroundBox = CreateBackgroundBox(m_MainPanel.FindChild("Panel_XinFaTu").gameObject);
            // Point 1 of page 1 starts toggled on, matching the selection that UpdateCurrentPanel
            // makes for page 0.
            m_ImagePanel.FindChild(@"Object1/Object_Dian/Toggle1").GetComponent<UIToggle>().startsActive = true;

            m_ButtonClickState = false;

            // Must run after the label lookups above, because it ends by drawing page 0 through
            // ShowDesc.
            InitXinFaPanel();

            // Passing true also installs the quick-buy click handler; later refreshes from
            // OnAttributeChange pass false, so the handler is assigned only once.
            RefreshXiuWei(true);

            // If the centering component has no centered object yet, both arrows are hidden until
            // OnDragPanelFinished refreshes them.
            UpdateTurnPageButtonState();
            // The layer-effect prefab is loaded after a delay; until then the layer row is drawn
            // without effects.
            StartCoroutine(LoadDengjiEffectLater(1.5f));
        }
       
        void RefreshXiuWei(bool isInit)
        {
            //刷新修为
            UILabel xiuWeiValueLabel = m_PanelDi.FindChild("GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();
            // Current MP read as unsigned 64-bit and shortened by ProduceLargeNumberString for
            // display.
            UInt64 xiuWei = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeNames.CurMp).AttributeValue.AsULong();
            xiuWeiValueLabel.text = MiscUtils.ProduceLargeNumberString(xiuWei);
            // The click handler is set with "=", so repeating it would be harmless, but only the
            // first call needs it.
            if (isInit)
            {
                UIEventListener.Get(xiuWeiValueLabel.transform.parent.FindChild("Image Button").gameObject).onClick = delegate(GameObject go)
                {
                    //修为不足---快速购物
                    QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.ZHENYUAN, false);
                };
            }
        }

        void Update()
        {
            // Hard stop: once the spring has run one second, the blocker and the spring are both
            // disabled. Example: the timer starts at -0.1 and reaches 1.0 after about 1.1 seconds
            // of frames.
            if (m_ColliderTime >= 1.0f)
            {
                m_BackgroundBox.enabled = false;
                m_MainPanel.FindChild("Panel_XinFaTu").GetComponent<SpringPanel>().enabled = false;
                m_ColliderTime = -0.1f;
            }

            // While the spring runs, the blocker is enabled on its first frame (timer at or below
            // zero), and the timer then accumulates frame time.
            if (m_MainPanel.FindChild("Panel_XinFaTu").GetComponent<SpringPanel>() != null &&
                m_MainPanel.FindChild("Panel_XinFaTu").GetComponent<SpringPanel>().enabled)
            {
                if (m_ColliderTime <= 0.0f)
                {
                    m_BackgroundBox.enabled = true;
                }
                m_ColliderTime += Time.deltaTime;
            }
            else
            {
                // No active spring: the blocker stays off and the timer returns to its idle value.
                m_BackgroundBox.enabled = false;
                m_ColliderTime = -0.1f;
            }
        }

        void OnDestroy()
        {
            // Removes the handler that InitXinFaPanel added, guarded in case the player object is
            // already gone.
            if (null != GameClient.Instance.SelfPlayer)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= OnAttributeChange;
            }
        }

        #endregion

        #region 心法结交换
        void InitXinFaPanel()
        {
            // Activates every child under the image panel whose name contains Sprite_Kong.
            List<Transform> dianList = GetNodeNameIncludeString(m_ImagePanel, "Sprite_Kong");
            foreach (Transform dian in dianList)
            {
                dian.gameObject.SetActive(true);
            }

            // Builds one Acupoint per page from table rows 1..PAGE_SIZE and binds each point to
            // its toggle.
            for (int index = 0; index < PAGE_SIZE; index++)
            {
                MentalAtlasInfo temp = m_MentalTable.GetMentalAtlasInfo(index + 1);
                m_Acupoints[index] = new Acupoint(index + 1, temp.AcupointCount);

                for (int ai = 0; ai < temp.AcupointCount; ai++)
                {
                    // Example: page index 2, point 0 resolves to Object3/Object_Dian/Toggle1.
                    m_Acupoints[index].AcupointInfo[ai].m_AcupointButton = m_ImagePanel.FindChild(string.Format("Object{0}/Object_Dian/Toggle{1}", index + 1, ai + 1));
                    // UIDragScrollView lets a drag that starts on a point scroll the chart;
                    // PlaySoundEffect adds click audio.
                    var script = m_Acupoints[index].AcupointInfo[ai].m_AcupointButton.gameObject.AddComponent<UIDragScrollView>();
                    m_Acupoints[index].AcupointInfo[ai].m_AcupointButton.gameObject.AddComponent<PlaySoundEffect>();
                }
            }

            // 按钮
            UIEventListener.Get(m_XinFaInfoPanel.FindChild("Button_XiuLian").gameObject).onClick = OnClickUpgradeXinFa;
            UIEventListener.Get(m_XinFaInfoPanel.FindChild("Button_JingXiu").gameObject).onClick = OnClickUpgradeXinFa;
            UIEventListener.Get(m_PanelDi.FindChild("Image Button_Close").gameObject).onClick = OnClickCloseMainPanel;
            UIEventListener.Get(m_XinFaInfoPanel.FindChild("Button_Next").gameObject).onClick = OnClickNextStone;
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Button/Button_Left").gameObject).onClick = OnClickLeftButton;
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Button/Button_Right").gameObject).onClick = OnClickRightButton;
            // Opens the help panel and scrolls its text back to the top.
            UIEventListener.Get(m_PanelDi.FindChild("Sprite_Daizizuo/Sprite").gameObject).onClick = delegate(GameObject go)
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                m_MainPanel.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
            };
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Bangzhu/Button").gameObject).onClick = delegate(GameObject go)
            {
                go.transform.parent.gameObject.SetActive(false);
            };

            // 修为数据监测
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += OnAttributeChange;

            // Scroll
            m_CenterView = m_ImagePanel.GetComponent<UICenterOnChild>();
            // Fires after a drag or a CenterOn settles; OnDragPanelFinished turns the centered
            // page into the current page.
            m_CenterView.onFinished = OnDragPanelFinished;
            m_ScrollView = m_ImagePanel.parent.GetComponent<UIScrollView>();

            // 页签
            m_YeQian = new UIToggle[IMAGE_NUM];
            // Tab n is found at Panel_Di/GameObject_point/Toggle{n}, and OnYeQianOnClicked later
            // reads n back from that name.
            for (int index = 0; index < m_YeQian.Length; index++)
            {
                m_YeQian[index] = m_MainPanel.FindChild(string.Format("Panel_Di/GameObject_point/Toggle{0}", index + 1)).GetComponent<UIToggle>();
                UIEventListener.Get(m_YeQian[index].gameObject).onClick += OnYeQianOnClicked;
            }

            // 进入界面的时候,刷id和数据一致
            m_XinFaState = GetXinFaStateAttrib();
            UpdateCurrentPanel(0);

            // Also parses and redraws the page in slot 2, after UpdateCurrentPanel(0) has already
            // prefetched slot 1.
            UpdateAcupointState(1);

            Transform xinfatu = m_MainPanel.FindChild("Panel_XinFaTu");
            UIScrollView scrollView = xinfatu.GetComponent<UIScrollView>();
            // m_bDraging makes OnBeginDrag run only on the first movement of each drag;
            // onDragFinished resets it.
            scrollView.m_dDrag += (Vector3 kOffset) =>
                {
                    if (!m_bDraging)
                        OnBeginDrag();
                    m_bDraging = true;
                };
            scrollView.onDragFinished += () =>
                {
                    m_bDraging = false;
                };
        }

        void OnBeginDrag()
        {
            // -1 matches no page key, so every completion glow is destroyed while the chart is
            // dragged.
            SetEffectVisible(-1);
        }

        void UpdateAcupointState(Int32 nIndex)
        {
            // Reads slot nIndex + 1, so callers must keep nIndex below PAGE_SIZE - 1;
            // UpdateCurrentPanel checks this before calling.
            Acupoint tempPoint = m_Acupoints[nIndex + 1];
            tempPoint.ImageInfo = m_MentalTable.GetMentalAtlasInfo(nIndex + 1);
            SetAcupointState(tempPoint);
            // A null effect list means RefreshAcupoint creates no completion glows for this
            // background page.
            RefreshAcupoint(tempPoint, false, null);
        }

        //***********************事件响应处理******************************

        void OnClickCloseMainPanel(GameObject go)
        {
            // UIMgr closes the screen; OnDestroy then unsubscribes from attribute changes.
            UIMgr.instance.CloseUi<UIXinFa>();
        }


        private IEnumerator IdentityPanelPos()
        {
            // Yielding a plain object resumes the coroutine on the next frame.
            yield return (object)10;
            Vector3 vecFinalPos = this.m_MainPanel.FindChild("Panel_XinFaTu").localPosition;
            // A spring strength of uint.MaxValue makes the panel arrive almost at once, nudging
            // the chart 0.05 units to the right.
            SpringPanel.Begin(this.m_MainPanel.FindChild("Panel_XinFaTu").gameObject, new Vector3(vecFinalPos.x + 0.05f, vecFinalPos.y, vecFinalPos.z), (float)uint.MaxValue);
        }

        /// <summary>
        /// Applies a practice or refinement result to the current page without rereading the
        /// record, except where a stage completes and UpdateAcupointStateLater rereads it after one
        /// second.
        /// </summary>
        public void UpdateImageState(bool isSuccess)
        {
            if (isSuccess)
            {
                SoundManager.instance.PlaySoundEffect("GemSynthSound");
                if (m_CurrentAcupoint.m_ImageState == ImageState.XiuLian)
                {
                    // 修炼成功
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.XINFASYS_XIULIAN_SUCCEED)); // 修练成功

                    // All points advance together, so every m_AcupointIndex stays equal to the
                    // number of finished points.
                    for (int index = 0; index < m_CurrentAcupoint.m_AcupointCount; index++)
                    {
                        m_CurrentAcupoint.AcupointInfo[index].m_AcupointIndex++;
                    }
                    for (int index = 0; index < m_CurrentAcupoint.m_AcupointCount; index++)
                    {
                        // Each point's rate is reset to the practice table value keyed by its
                        // 1-based position.
                        m_CurrentAcupoint.AcupointInfo[index].m_SuccessRate = int.Parse(m_CurrentAcupoint.ImageInfo.practiceInfo.SuccessRate[index + 1]);
                    }

                    // Redraws buttons, layer row, point sprites and labels for the new count.
                    UpdateXinFaLayerState(m_CurrentAcupoint);

                    // First slot of the layer row; the completion burst is placed there when
                    // practice finishes.
                    Transform pParent = m_MainPanel.FindChild(string.Format("Panel_Di/Object_Level/Sprite_{0}",this.m_LayerLevel[0]));
                    // 某个穴位修炼完成
                    if (m_CurrentAcupoint.AcupointInfo[0].m_AcupointIndex >= m_CurrentAcupoint.m_AcupointCount)
                    {
                        if (m_kCompleteLayerEffect != null)
                        {
                            m_kCompleteLayerEffect.parent = pParent;
                            m_kCompleteLayerEffect.localPosition = new Vector3(28, 16, 0);
                            m_kCompleteLayerEffect.gameObject.SetActive(true);
                        }

                        // Returning here skips the lock release at the end;
                        // UpdateAcupointStateLater rereads the record after one second and clears
                        // the lock itself.
                        StartCoroutine(UpdateAcupointStateLater());
                        return;
                    }
                }
                else if (m_CurrentAcupoint.m_ImageState == ImageState.JingXiu)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.XINFASYS_JINGXIU_SUCCEED)); // 精修成功

                    // Only the selected point gains a layer in refinement.
                    m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer++;
                    // The new rate comes from refinementInfo.SuccessRate indexed by the new layer
                    // number.
                    int nSuccessRate = int.Parse(
                        m_CurrentAcupoint.ImageInfo.refinementInfo.SuccessRate[
                            m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer]);
                    m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_SuccessRate = nSuccessRate;

                    // true asks the layer row to play its completion burst for lit slots.
                    UpdateXinFaLayerState(m_CurrentAcupoint, true);

                    // Reaching 6 layers, the length of m_LayerLevel, ends refinement for this
                    // point; the delayed reread picks up the stage the record now holds.
                    if (m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer >= m_LayerLevel.Length)
                    {
                        StartCoroutine(UpdateAcupointStateLater());
                        return;
                    }
                }
                else
                {
                    // For a finished page a success only redraws.
                    UpdateXinFaLayerState(m_CurrentAcupoint);
                }
            }
            else
            {
                // Failures keep the stage and raise the success rate, so the next try is more
                // likely to succeed.
                SoundManager.instance.PlaySoundEffect("XinFaXiuLian");
                if (m_CurrentAcupoint.m_ImageState == ImageState.XiuLian)
                {
                    // 修炼失败
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.XINFASYS_XIULIAN_FAILD)); // 修练失败

                    // Example: a rate of 99 becomes 100, and 100 stays at 100.
                    for (int index = 0; index < m_CurrentAcupoint.m_AcupointCount; index++)
                    {
                        if (m_CurrentAcupoint.AcupointInfo[index].m_SuccessRate < 100)
                        {
                            m_CurrentAcupoint.AcupointInfo[index].m_SuccessRate++;
                        }
                    }
                }
                else if (m_CurrentAcupoint.m_ImageState == ImageState.JingXiu)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.XINFASYS_JINGXIU_FAILD)); // 精修失败

                    // In refinement only the selected point's rate rises.
                    if (m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_SuccessRate < 100)
                    {
                        m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_SuccessRate++;
                    }
                }
                // Failures redraw just the labels; success paths redraw through
                // UpdateXinFaLayerState, which calls ShowDesc itself.
                ShowDesc(m_CurrentAcupoint);
            }

            // Releases the lock for every path that did not return early above.
            m_ButtonClickState = false;
        }

        /// <summary>
        /// Reparses the current page from m_XinFaState, so callers must refresh that cache first.
        /// </summary>
        void UpdateAcupointState()
        {
            Acupoint acupoint = m_CurrentAcupoint;

            SetAcupointState(acupoint);

            foreach (var pinfo in acupoint.AcupointInfo)
            {
                // Each point's Checkmark child is shown only in the refinement stage, where points
                // can be selected.
                SetActiveObject(pinfo.m_AcupointButton.FindChild("Checkmark"), acupoint.m_ImageState == ImageState.JingXiu);
            }
        }

        private void UpdateTurnPageButtonState()
        {
            UICenterOnChild scrollViewControler = m_CenterView;

            if (scrollViewControler.centeredObject != null)
            {
                // The centered node is named Object{n}; Substring(6) drops "Object", so Object7
                // gives page 7.
                int pageIndex = int.Parse(scrollViewControler.centeredObject.name.Substring(6));

                // Left is hidden on page 1, and Right is hidden once the page number reaches the
                // count of page nodes.
                m_MainPanel.FindChild("Panel_Button/Button_Left").gameObject.SetActive((pageIndex != 1));
                m_MainPanel.FindChild("Panel_Button/Button_Right").gameObject.SetActive((pageIndex < m_CenterView.transform.childCount));
            }
            else
            {
                m_MainPanel.FindChild("Panel_Button/Button_Left").gameObject.SetActive(false);
                m_MainPanel.FindChild("Panel_Button/Button_Right").gameObject.SetActive(false);
            }
        }

        void SetAcupointState(Acupoint acupoint)
        {
            // Record format: entries separated by ';', one per page in page order, each split by
            // ':' into an unused head, a stage digit and the point data.
            string states = m_XinFaState;

            string[] otherAcupoints = states.Split(';');
            // Example: for page 2 the second entry is taken; an entry such as x:2:3,1,40 yields
            // stage "2" and point data "3,1,40".
            string[] stateInfo = otherAcupoints[acupoint.m_ImageIndex - 1].Split(':');

            // Stage digits 1 and 2 also parse the point data; stage 3 keeps whatever point values
            // the page already had.
            if (stateInfo[1] == "1")
            {
                // 修炼阶段
                acupoint.m_ImageState = ImageState.XiuLian;
                SetAcupointInfo(acupoint, stateInfo[2]);
            }
            else if (stateInfo[1] == "2")
            {
                // 精修阶段
                acupoint.m_ImageState = ImageState.JingXiu;
                SetAcupointInfo(acupoint, stateInfo[2]);
            }
            else if (stateInfo[1] == "3")
            {
                // 已完成
                acupoint.m_ImageState = ImageState.Final;
            }
        }

        /// <summary>
        /// 更新心法完成度状态的显示.
        /// </summary>
        /// <param name="acupoint">心法.</param>
        /// <param name="bServerUpdate">播放特效的标志.</param>
        void UpdateXinFaLayerState(Acupoint acupoint, bool bServerUpdate = false)
        {
            // 如果是精修，但未开启，显示“精修未开启”，其规定完成度为0.
            bool bNoteVisible = false;
            // The level gate reads m_CurrentAcupoint rather than the parameter; callers pass the
            // current page.
            if (m_CurrentAcupoint.m_ImageState == ImageState.JingXiu)
            {
                Player pPlayer = GameClient.Instance.SelfPlayer;
                int nPlayerLevel = pPlayer.Data.GetAttribute(PlayerAttributeNames.Level).AttributeValue.AsInt();
                // Below level 40, refinement is locked: AlterNote swaps the info block for the
                // not-open notice. OnClickUpgradeXinFa applies the same level 40 rule.
                if (nPlayerLevel < 40)
                {
                    bNoteVisible = true;
                }
            }
            AlterNote(bNoteVisible);

            // 精升修炼.
            SetActiveObject(m_XinFaInfoPanel, "Button_JingXiu", acupoint.m_ImageState == ImageState.JingXiu);
            SetActiveObject(m_XinFaInfoPanel, "Button_XiuLian", acupoint.m_ImageState == ImageState.XiuLian);
            SetActiveObject(m_XinFaInfoPanel, "Button_Next", (acupoint.m_ImageState == ImageState.JingXiu || acupoint.m_ImageState == ImageState.Final));
            // Outside practice, the JingXiu button is also hidden when the selected point is at
            // layer 5 or the page is finished.
            if (ImageState.XiuLian != acupoint.m_ImageState)
            {
                SetHideJingXiuButton();
            }

            // Creates this page's glow list on first use, so RefreshAcupoint can record the glows
            // it spawns.
            if (!m_kCompletePointEffectTable.ContainsKey(acupoint.m_ImageIndex))
            {
                m_kCompletePointEffectTable[acupoint.m_ImageIndex] = new List<Transform>();
            }
            List<Transform> aCompletePointEffect = m_kCompletePointEffectTable[acupoint.m_ImageIndex];

            // 计算一下完成润度. (对于修炼而言，要算小点，对于精修而言完美精修后要算作六级精修)
            RefreshAcupoint(acupoint, bServerUpdate, aCompletePointEffect);

            // Number of lit slots in the six-slot layer row. It defaults to 6, which is what
            // finished pages keep, because neither branch below runs for them.
            Int32 nCompleteLayer = 6;
            for (int nLoop = 0; nLoop < acupoint.m_AcupointCount; ++nLoop)
            {
                if (acupoint.m_ImageState == ImageState.XiuLian)
                {
                    // Practice checks only the first point, since all points share one count, and
                    // breaks: 1 slot when every point is finished, otherwise 0.
                    if (acupoint.AcupointInfo[nLoop].m_AcupointIndex >= acupoint.m_AcupointCount)
                    {
                        nCompleteLayer = 1;
                    }
                    else
                    {
                        nCompleteLayer = 0;
                    }
                    break;
                }
                else if (acupoint.m_ImageState == ImageState.JingXiu)
                {
                    // Refinement lights the lowest layer + 1 among all points. Example: layers 2,
                    // 4 and 3 give min(3, 5, 4) = 3 lit slots; all points at layer 5 leave 6.
                    if (acupoint.AcupointInfo[nLoop].m_AcupointLayer + 1 < nCompleteLayer)
                    {
                        nCompleteLayer = acupoint.AcupointInfo[nLoop].m_AcupointLayer + 1;
                    }
                }
            }

            // Walks the six slots: lit slots get a layer effect and hide their Sprite_Kong, and
            // unlit slots show Sprite_Kong and hide any effect.
            for (int nLoop = 0; nLoop < 6; ++nLoop)
            {
                // Only argument {1}, the layer name, is used in the path; the page number argument
                // is ignored, so every page shares one layer row.
                Transform subStone = m_MainPanel.FindChild(string.Format("Panel_Di/Object_Level/Sprite_{1}/Sprite_Kong", acupoint.m_ImageIndex, m_LayerLevel[nLoop]));
                if (nLoop < nCompleteLayer)
                {
                    // The effect is cloned from m_kLayerEffect once per slot and found again later
                    // by the name "Effect"; before the prefab loads, a lit slot gets no effect.
                    Transform pBg = subStone.transform.parent.FindChild("Effect");
                    if (pBg == null)
                    {
                        if (m_kLayerEffect != null)
                        {
                            GameObject pGo = (GameObject)UnityEngine.Object.Instantiate(m_kLayerEffect.gameObject);
                            pBg = pGo.transform;
                            pBg.name = "Effect";
                            pBg.parent = subStone.parent;
                            pBg.transform.localPosition = new Vector3(28, 16, 0);
                            pBg.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // Switching an existing effect off and on restarts its playback.
                        pBg.gameObject.SetActive(false);
                        pBg.gameObject.SetActive(true);
                    }

                    // The burst plays only on a server-confirmed change, and only for a slot that
                    // is turning lit now, because its Sprite_Kong is still active.
                    if (bServerUpdate && subStone.gameObject.activeSelf)
                    {
                        if (m_kCompleteLayerEffect != null)
                        {
                            m_kCompleteLayerEffect.parent = subStone.parent;
                            m_kCompleteLayerEffect.localPosition = new Vector3(28, 16, 0);
                            m_kCompleteLayerEffect.gameObject.SetActive(true);
                        }
                        
                        // HideEffect switches the burst off after one second.
                        StartCoroutine(HideEffect());
                    }

                    SetActiveObject(subStone, false);
                }
                else
                {
                    Transform pBg = subStone.transform.parent.FindChild("Effect");
                    if (pBg != null)
                    {
                        pBg.gameObject.SetActive(false);
                    }

                    SetActiveObject(subStone, true);
                }
            }
            // Labels are rewritten after the row, so they match the state just drawn.
            ShowDesc(acupoint);

            // A count of 1 means practice is complete; 6 means refinement is maxed or the page is
            // finished, and each fires its logic event every time this redraw runs.
            if (nCompleteLayer == 1)
            {
                // 修炼已经达到极限
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XinFaXiuLianYuanMan, null);
            }
            else if (nCompleteLayer == 6)
            {
                // 精修已经达到极限
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XinFaJingXiuHighest, null);
                // Overrides the earlier button setup, since there is no point left to step to.
                SetActiveObject(m_XinFaInfoPanel, "Button_Next", false);
            }
        }

        /// <summary>
        /// 刷新一个心法的穴点状态.
        /// </summary>
        /// <param name="acupoint">具体的穴点.</param>
        /// <param name="bServerUpdate"></param>
        void RefreshAcupoint(Acupoint acupoint, bool bServerUpdate, List<Transform> aCompletePointEffect)
        {
            // aCompletePointEffect may be null, in which case no completion glows are created.
            for (int i = 0; i < acupoint.m_AcupointCount; ++i)
            {
                var pinfo = acupoint.AcupointInfo[i];

                if (acupoint.m_ImageState == ImageState.XiuLian)
                {
                    // In practice the points are not clickable; the stage acts on the whole page.
                    pinfo.m_AcupointButton.collider.enabled = false;

                    // Points at or beyond the finished count are skipped and keep their previous
                    // look.
                    if (i >= pinfo.m_AcupointIndex)
                    {
                        continue;
                    }

                    if (pinfo.m_AcupointLayer > 0)
                    {
                        // The two calls leave Background_Cheng active with the sprite for the
                        // point's current layer.
                        SetSprObject(pinfo.m_AcupointButton.FindChild("Background_Cheng"), pinfo.m_AcupointLayer - 1, false);
                    }
                    Transform pPoint = pinfo.m_AcupointButton.FindChild("Background_Cheng");

                    SetSprObject(pinfo.m_AcupointButton.FindChild("Background_Cheng"),  pinfo.m_AcupointLayer, true);

                    // The flash plays on the newest finished point, the one at position count - 1.
                    if (bServerUpdate && i == pinfo.m_AcupointIndex-1)
                    {
                        if (m_kPointEffect != null)
                        {
                            m_kPointEffect.parent = pPoint;
                            m_kPointEffect.gameObject.SetActive(true);
                            m_kPointEffect.localPosition = new Vector3(-24, -30, -4212);
                            StartCoroutine(HideEffect2());
                        }
                    }
                }
                else if (acupoint.m_ImageState == ImageState.JingXiu)
                {
                    // In refinement, points are clickable to choose which one to refine.
                    pinfo.m_AcupointButton.collider.enabled = true;

                    if (pinfo.m_AcupointLayer > 0)
                    {
                        SetSprObject(pinfo.m_AcupointButton.FindChild("Background_Cheng"), pinfo.m_AcupointLayer - 1, false);
                    }
                    Transform pPoint = pinfo.m_AcupointButton.FindChild("Background_Cheng");

                    // The layer sprite is set while hidden here and shown again by the
                    // SetActiveObject call at the end of this branch.
                    SetSprObject(pinfo.m_AcupointButton.FindChild("Background_Cheng"), pinfo.m_AcupointLayer, false);

                    // The flash condition compares the selected point number minus one with this
                    // point's m_AcupointIndex.
                    if (bServerUpdate && m_CurrentAcupoint.m_ClickedAcupoint - 1 == pinfo.m_AcupointIndex)
                    {
                        if (m_kPointEffect != null)
                        {
                            m_kPointEffect.parent = pPoint;
                            m_kPointEffect.gameObject.SetActive(true);
                            m_kPointEffect.localPosition = new Vector3(-24, -30, -4212);

                            StartCoroutine(HideEffect2());
                        }
                    }

                    // At layer 5, the last layer sprite, the point gets one persistent completion
                    // glow, created only if none named "Effect" exists under it yet.
                    if (m_LayerLevel.Length - 1 == pinfo.m_AcupointLayer)
                    {
                        if (aCompletePointEffect != null)
                        {
                            // 播放特效，如果未播放到还没有创建，播放完成需要销毁
                            Transform pEffect = pPoint.FindChild("Effect");
                            if (null == pEffect && m_kCompletePointEffect != null)
                            {
                                GameObject pGo = (GameObject)UnityEngine.Object.Instantiate(m_kCompletePointEffect.gameObject);
                                pEffect = pGo.transform;
                                pEffect.name = "Effect";
                                pEffect.parent = pPoint;
                                pEffect.transform.localPosition = new Vector3(-55, -15, 0);
                                pEffect.gameObject.SetActive(true);
                                // Recording the glow lets SetEffectVisible destroy it when another
                                // page is shown or the chart is dragged.
                                aCompletePointEffect.Add(pGo.transform);
                            }
                        }
                    }

                    SetActiveObject(pPoint, true);
                }
                else
                {
                    // Finished pages show every point with the last layer sprite and a completion
                    // glow.
                    Transform pPoint = pinfo.m_AcupointButton.FindChild("Background_Cheng");

                    SetSprObject(pinfo.m_AcupointButton.FindChild("Background_Cheng"), m_LayerLevelSprName.Length-1, true);
                    if (aCompletePointEffect != null)
                    {
                        // 播放特效，如果未播放到还没有创建，播放完成需要销毁
                        Transform pEffect = pPoint.FindChild("Effect");
                        if (null == pEffect && m_kCompletePointEffect != null)
                        {
                            GameObject pGo = (GameObject)UnityEngine.Object.Instantiate(m_kCompletePointEffect.gameObject);
                            pEffect = pGo.transform;
                            pEffect.name = "Effect";
                            pEffect.parent = pPoint;
                            pEffect.transform.localPosition = new Vector3(-55, -15, 0);
                            pEffect.gameObject.SetActive(true);
                            aCompletePointEffect.Add(pGo.transform);
                        }
                    }

                    SetActiveObject(pPoint, true);
                }
            }
        }

        IEnumerator HideEffect2()
        {
            // Hides the shared point flash one second after it was started.
            yield return new WaitForSeconds(1.0f);
            m_kPointEffect.gameObject.SetActive(false);
        }

        IEnumerator HideEffect()
        {
            // Hides the shared layer burst one second after it was started.
            yield return new WaitForSeconds(1.0f);
            m_kCompleteLayerEffect.gameObject.SetActive(false);
        }

        IEnumerator UpdateAcupointStateLater()
        {
            // The one-second wait lets the completion burst play before the page is rebuilt from
            // the reread record.
            yield return new WaitForSeconds(1.0f);

            m_XinFaState = GetXinFaStateAttrib();
            UpdateAcupointState();
            UpdateXinFaLayerState(m_CurrentAcupoint);

            // Releases the lock that UpdateImageState left set when it returned early.
            m_ButtonClickState = false;
            m_kCompleteLayerEffect.gameObject.SetActive(false);
        }

        #endregion
        #region logic operation

        void UpdateCurrentPanel(int currentIndex)
        {
            // Sets the current page first, because the calls below read m_CurrentAcupoint.
            m_CurrentAcupoint = m_Acupoints[currentIndex];
            // Rereads the record so that results confirmed since the last view are shown.
            m_XinFaState = GetXinFaStateAttrib();
            // Row id is the page index plus one.
            m_CurrentAcupoint.ImageInfo = m_MentalTable.GetMentalAtlasInfo(currentIndex + 1);

            UpdateAcupointState();
            UpdateXinFaLayerState(m_CurrentAcupoint);

            // Simulates a click on point 1: m_ClickedAcupoint becomes 1 and the labels are redrawn
            // for it.
            OnClickAcupoint(m_CurrentAcupoint.AcupointInfo[0].m_AcupointButton.gameObject);

            // Hide Other Panel
            SetHideComponent(currentIndex);

            // 默认选中第一个点
            SetToggleSelectedState(m_CurrentAcupoint.AcupointInfo[0].m_AcupointButton);

            // Keys are 1-based page numbers, so this keeps the current page's glows and destroys
            // all others.
            SetEffectVisible(currentIndex + 1);

            // Prefetches the next page so that it is already drawn when it scrolls into view.
            if (currentIndex < PAGE_SIZE - 1)
            {
                //下一个界面
                UpdateAcupointState(currentIndex);
            }
            // Recolours the page and both neighbours; out-of-range indices such as -1 or 12 are
            // ignored inside SetBGImageColor.
            SetBGImageColor(currentIndex);
            SetBGImageColor(currentIndex - 1);
            SetBGImageColor(currentIndex + 1);

            Int32 nPlayerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeNames.Level).AttributeValue.AsInt();
            Int32 nOpenLevel = (Int32)m_CurrentAcupoint.ImageInfo.OpenLevel;
            // The open-level number is red when the player is below it. The colour string opens a
            // colour tag that the trailing [-] closes in the label markup.
            string color = nPlayerLevel >= nOpenLevel ? LabelColorType.WHITE : LabelColorType.RED;
            m_PanelDi.FindChild("Label_name").GetComponent<UILabel>().text = m_CurrentAcupoint.ImageInfo.AtlasName;
            string level = string.Format("开启：{0}{1}级[-]", color, m_CurrentAcupoint.ImageInfo.OpenLevel);
            m_PanelDi.FindChild("Label_name").FindChild("Label_Openlevel").GetComponent<UILabel>().text = level;
        }

        void SetBGImageColor(Int32 nImageIndex)
        {
            // Guards the neighbour calls from UpdateCurrentPanel at the first and last page.
            if (nImageIndex < 0 || nImageIndex >= m_Acupoints.Length)
            {
                return;
            }

            MentalAtlasInfo acupointInfo = new MentalAtlasInfo();
            acupointInfo = m_MentalTable.GetMentalAtlasInfo(nImageIndex + 1);
            Acupoint acupoint = m_Acupoints[nImageIndex];
            Acupoint acupointLayer = acupoint;

            // 角色当前等级
            Int32 nPlayerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeNames.Level).AttributeValue.AsInt();
            Int32 nOpenLevel = (Int32)acupointInfo.OpenLevel;

            // The point's parent.parent is the page node Object{n} that holds the two background
            // sprites.
            Transform trans = acupointLayer.AcupointInfo[0].m_AcupointButton.parent.parent;
            // Sprite_di1 shows only once the page is open, and Sprite_di2 switches between the
            // colour and grey art.
            trans.FindChild("Sprite_di1").gameObject.SetActive(nPlayerLevel >= nOpenLevel);
            trans.FindChild("Sprite_di2").GetComponent<UISprite>().spriteName = (nPlayerLevel >= nOpenLevel) ? BGIMAGE_COLORIZED : BGIMAGE_GREY;
        }

        void SetEffectVisible(Int32 nIndex)
        {
            // Destroys every recorded glow of every page except nIndex and empties those lists;
            // nIndex = -1 clears them all.
            foreach(var pPair in m_kCompletePointEffectTable)
            {
                if (pPair.Key != nIndex)
                {
                    foreach(var pEffect in pPair.Value)
                    {
                        UnityEngine.Object.Destroy(pEffect.gameObject);
                    }
                    pPair.Value.Clear();
                }
            }
        }

        bool UpdateButtonClickTimeOutState()
        {
            // While no request is pending, the stamp follows the current time, so the check below
            // passes.
            if (!m_ButtonClickState)
            {
                m_PressTime = RealTime.time;
            }
            // Example: the lock was taken at t = 10. A click at t = 13.5 finds 13 < 13.5, so it
            // clears the lock and returns false; that click is dropped, and the next one proceeds.
            if ((m_PressTime + 3.0f) < RealTime.time)
            {
                m_ButtonClickState = false;
                return false;
            }
            return true;
        }

        void OnClickAcupoint(GameObject go)
        {
            // Toggle names end in their number: "Toggle3".Split('e') gives "Toggl" and "3", so
            // point 3 is selected.
            m_CurrentAcupoint.m_ClickedAcupoint = Int32.Parse(go.name.Split('e')[1]);
            ShowDesc(m_CurrentAcupoint);
            SetHideJingXiuButton();

            Transform t = go.transform.FindChild("Checkmark");
            StartCoroutine(RefreshCheckMark(t));
        }

        IEnumerator RefreshCheckMark(Transform t)
        {
            yield return 1;

        }

        void OnClickLeftButton(GameObject go)
        {
            // The effect prefab is requested before the spring check, so even an ignored click
            // starts the load.
            LoadEffect(EFFECT_XINFA, m_Effect_Xinfa_Root.gameObject);
            Transform pNode = m_MainPanel.FindChild("Panel_XinFaTu");
            SpringPanel pCtrl = pNode.GetComponent<SpringPanel>();
            // Clicks are ignored while the chart is still springing to a page.
            if (pCtrl.enabled)
            {
                return;
            }

            int oldValue = 0;
            // The current page is the first tab whose value is true; if none is set, page 0 is
            // assumed.
            for (int index = 0; index < m_YeQian.Length; index++)
            {
                if (m_YeQian[index].value)
                {
                    oldValue = index;
                    break;
                }
            }

            // There is no page to the left of the first page; in that case only the glow cleanup
            // below runs.
            if (oldValue > 0)
            {
                oldValue--;
                for (int index = 0; index < m_YeQian.Length; index++)
                {
                    m_YeQian[index].value = (index == oldValue) ? true : false;
                }

                // Reset the Panel
                Transform trans = m_MainPanel.FindChild("Panel_XinFaTu/GameObject/Object" + (oldValue + 1).ToString());
                // Centers the chart on the target page node, then redraws it as the current page.
                m_CenterView.CenterOn(trans);
                UpdateCurrentPanel(oldValue);
            }

            // Runs after UpdateCurrentPanel, so the new page's glows are destroyed as well.
            SetEffectVisible(-1);
        }

        void OnClickRightButton(GameObject go)
        {
            LoadEffect(EFFECT_XINFA, m_Effect_Xinfa_Root.gameObject);
            Transform pNode = m_MainPanel.FindChild("Panel_XinFaTu");
            SpringPanel pCtrl = pNode.GetComponent<SpringPanel>();
            if (pCtrl.enabled)
            {
                return;
            }

            int oldValue = 0;
            for (int index = 0; index < m_YeQian.Length; index++)
            {
                if (m_YeQian[index].value)
                {
                    oldValue = index;
                    break;
                }
            }

            // The last page, PAGE_SIZE - 1, has no right neighbour.
            if (oldValue < PAGE_SIZE - 1)
            {
                oldValue++;
                for (int index = 0; index < m_YeQian.Length; index++)
                {
                    m_YeQian[index].value = (index == oldValue) ? true : false;
                }

                // Reset the Panel
                Transform trans = m_MainPanel.FindChild("Panel_XinFaTu/GameObject/Object" + (oldValue + 1).ToString());
                m_CenterView.CenterOn(trans);
                UpdateCurrentPanel(oldValue);
            }

            SetEffectVisible(-1);
        }

        void OnClickNextStone(GameObject go)
        {
            // reset the old one
            UIToggle pPoint = m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointButton.GetComponent<UIToggle>();
            // The old point's toggle is cleared before the selection moves, so only one point
            // shows as selected.
            pPoint.value = false;

            // Wraps around: with 4 points, Next from point 4 goes back to point 1.
            if (m_CurrentAcupoint.m_ClickedAcupoint == m_CurrentAcupoint.m_AcupointCount)
            {
                m_CurrentAcupoint.m_ClickedAcupoint = 1;
            }
            else
            {
                m_CurrentAcupoint.m_ClickedAcupoint++;
            }
            
            pPoint = m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointButton.GetComponent<UIToggle>();
            pPoint.value = true;

            ShowDesc(m_CurrentAcupoint);

            // A point already at layer 5 cannot be refined further, so the JingXiu button hides
            // for it.
            bool bVisible = (m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint-1].m_AcupointLayer != 5);
            SetActiveObject(m_XinFaInfoPanel, "Button_JingXiu", bVisible);

            Transform t = (pPoint).transform.FindChild("Checkmark");
            StartCoroutine(RefreshCheckMark(t));
        }

        void OnClickUpgradeXinFa(GameObject go)
        {
            LoadEffect(EFFECT_XINFA, m_Effect_Xinfa_Root.gameObject);
            // A lock older than three seconds is released here, and that click does nothing.
            if (!UpdateButtonClickTimeOutState())
            {
                return;
            }
            // A request is still pending; ignore repeated clicks.
            if (m_ButtonClickState)
            {
                return;
            }
            // Every early return below clears the lock again; otherwise it stays set until a
            // result or the timeout.
            m_ButtonClickState = true;

            Player pPlayer = GameClient.Instance.SelfPlayer;

            // 检查玩家修为是否满足
            int nPlayerLevel = pPlayer.Data.GetAttribute(PlayerAttributeNames.Level).AttributeValue.AsInt();
            if (m_CurrentAcupoint.m_ImageState == ImageState.XiuLian)
            {
                // The practice stage requires the page's open level.
                if (nPlayerLevel < m_CurrentAcupoint.ImageInfo.OpenLevel)
                {
                    UIMgr.instance.ShowToast(string.Format(m_StringTable.GetString(LocalStringIndex.XINFASYS_XIULIAN_LVL), m_CurrentAcupoint.ImageInfo.OpenLevel));
                    m_ButtonClickState = false;
                    return;
                }
            }
            else if (m_CurrentAcupoint.m_ImageState == ImageState.JingXiu)
            {
                // The refinement stage requires level 40; the toast fills 40 into the string.
                if (nPlayerLevel < 40)
                {
                    UIMgr.instance.ShowToast(string.Format(m_StringTable.GetString(LocalStringIndex.XINFASYS_JINGXIU_LVL), 40));
                    m_ButtonClickState = false;
                    return;
                }
            }
            // 检查是否是新手引导.
            if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 71)
            {
                GameClient.Instance.SelfPlayer.PlayerXinFaMgr.SendMentalPracticeRequestMsg((UInt32)m_CurrentAcupoint.m_ImageIndex);
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                // 修炼心法
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XinFaXiuLian, null);
            }
            else
            {
                // MP is compared as UInt32 against the cost for the current stage.
                UInt32 nPlayerMp = pPlayer.Data.GetAttribute(PlayerAttributeNames.CurMp).AttributeValue.AsUInt();
                UInt32 nRequestedMp = m_MentalTable.GetSkillPointConsume((UInt32)m_CurrentAcupoint.m_ImageState);
                if (nPlayerMp < nRequestedMp)
                {
                    // Not enough MP: open the quick-buy window instead of sending.
                    QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.ZHENYUAN);
                    m_ButtonClickState = false;
                    return;
                }

                // Re-asserts the lock for a request in either active stage.
                if (m_CurrentAcupoint.m_ImageState != ImageState.Final)
                {
                    m_ButtonClickState = true;
                }
                
                if (m_CurrentAcupoint.m_ImageState == ImageState.XiuLian)
                {
                    GameClient.Instance.SelfPlayer.PlayerXinFaMgr.SendMentalPracticeRequestMsg((UInt32)m_CurrentAcupoint.m_ImageIndex);
                    // 修炼心法
                    Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XinFaXiuLian, null);
                }
                else if (m_CurrentAcupoint.m_ImageState == ImageState.JingXiu)
                {
                    // m_ClickedAcupoint starts at 1 and only moves within 1..count, so this test
                    // guards against an unset selection.
                    if (m_CurrentAcupoint.m_ClickedAcupoint != 0)
                    {
                        GameClient.Instance.SelfPlayer.PlayerXinFaMgr.SendMentalRefinementRequestMsg((UInt32)m_CurrentAcupoint.m_ImageIndex, (UInt32)m_CurrentAcupoint.m_ClickedAcupoint);
                        // 精修心法
                        Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XinFaJingXiu, null);
                    }
                }
                // Recolours the cost label right away; the MP change arriving later recolours it
                // again through OnAttributeChange.
                SetSkillPointColor(m_CurrentAcupoint);
            }
        }

        public void OnYeQianOnClicked(GameObject go)
        {
            // Resets the spring timer so that the new CenterOn gets a full second before Update
            // force-stops it.
            m_ColliderTime = -0.1f;
            // Tab names are Toggle{n}; Substring(6) drops "Toggle", so Toggle5 gives 5, the node
            // is Object5, and the page index is 4.
            Int32 newValue = Int32.Parse(go.name.Substring(6));
            Transform newTrans = m_MainPanel.FindChild("Panel_XinFaTu/GameObject/Object" + newValue);
            m_CenterView.CenterOn(newTrans);
            UpdateCurrentPanel(newValue - 1);
        }

        public void OnDragPanelFinished()
        {
            // Page index from the centered node's name: Object3 gives 3 - 1 = 2. Requires a
            // centered object, which onFinished supplies.
            UInt32 pageIndex = Convert.ToUInt32(m_CenterView.centeredObject.name.Substring(6))-1;
            for (int index = 0; index < m_YeQian.Length; index++)
            {
                // Syncs the tabs to the page that the drag settled on, so the arrow buttons start
                // from the right page.
                m_YeQian[index].value = (index == (long)pageIndex) ? true : false;
            }
            UpdateCurrentPanel((int)pageIndex);
            UpdateTurnPageButtonState();
        }

        /// <summary>
        /// Builds every description string for the current stage and selected point, then writes
        /// them to the labels in one pass.
        /// </summary>
        void ShowDesc(Acupoint curAcupoint)
        {
            string XiuLianHuoDe_Name = string.Empty;
            string XiuLianHuoDe_Value = string.Empty;
            string JingXiuHuoDe_Name = string.Empty;
            string JingXiuHuoDe_Value = string.Empty;
            string JingXiuXiaoHao_Name = string.Empty;
            string JingXiuXiaoHao_Value = string.Empty;
            string JingXiuTiSheng_Name = string.Empty;
            string JingXiuTiSheng_Value = string.Empty;
            string SuccessRate_1 = string.Empty;
            string SuccessRate_2 = string.Empty;
            string JingXiuLayerNum = string.Empty;
            string JingXiuHuoDeValue_Sign = "+";   // 精修获得的后面的加号
            string JingXiuTiSheng_Sign = "+";   // 精修提升的后面的加号

            // Enable Or Disable 精修 Button
            SetButtonActives(curAcupoint, curAcupoint.m_ImageState == ImageState.JingXiu);

            // 修练获得
            XiuLianHuoDe_Name = m_StringTable.GetString(curAcupoint.ImageInfo.practiceInfo.Award.Name);
            int attributeValue = 0;
            int largePoint = 0;
            // In practice, only finished points count. Example: 2 points done with AddAttribute[1]
            // = 10 and [2] = 15 gives 25. Other stages count all points plus the practice award
            // value.
            if (curAcupoint.m_ImageState == ImageState.XiuLian)
            {
                largePoint = curAcupoint.AcupointInfo[0].m_AcupointIndex;
            }
            else
            {
                largePoint = curAcupoint.m_AcupointCount;
                attributeValue += int.Parse(curAcupoint.ImageInfo.practiceInfo.Award.Value);
            }

            for (int index = 0; index < largePoint; index++)
            {
                // AddAttribute keys are 1-based point numbers; missing keys add nothing.
                if (curAcupoint.ImageInfo.practiceInfo.AddAttribute.ContainsKey(index+1))
                {
                    attributeValue += int.Parse(curAcupoint.ImageInfo.practiceInfo.AddAttribute[index+1].Value);
                }
            }
            XiuLianHuoDe_Value = attributeValue.ToString();

            // 精修获得属性
            int length = curAcupoint.ImageInfo.refinementInfo.Award.Count;
            attributeValue = 0;
            for (int index = 0; index < length; index++)
            {
                JingXiuHuoDe_Name += m_StringTable.GetString(curAcupoint.ImageInfo.refinementInfo.Award[index].Name) + '\n';
            }
            // Trims the last newline; the award list must be non-empty, because Substring would
            // get -1 on an empty string.
            JingXiuHuoDe_Name = JingXiuHuoDe_Name.Substring(0, JingXiuHuoDe_Name.Length - 1);
            for (int index = 0; index < length; index++)
            {
                // 精修只能精修五个小星星,不能第六个小星星
                int iii = 0;
                // Per-layer bonus of this award's attribute.
                int nAdd = int.Parse(curAcupoint.ImageInfo.refinementInfo.AddAttribute[index].Value);
                for (int j = 0; j < curAcupoint.m_AcupointCount; j++)
                {
                    // 精修不到七阶
                    if (curAcupoint.m_ImageState != ImageState.Final)
                    {
                        // Sums layer × bonus over all points; finished pages count every point at
                        // layer 5.
                        iii += curAcupoint.AcupointInfo[j].m_AcupointLayer * nAdd;
                    }
                    else
                    {
                        iii += 5 * nAdd;    // 超过六级，默认为精修上限
                    }
                }


                // 初始值为0不能显示加5%
                if (iii == nAdd * curAcupoint.m_AcupointCount * 5)
                {
                    iii += int.Parse(curAcupoint.ImageInfo.refinementInfo.Award[index].Value);
                }
                attributeValue += iii;
                JingXiuHuoDe_Value += attributeValue.ToString() + '\n';
                attributeValue = 0;
            }
            JingXiuHuoDe_Value = JingXiuHuoDe_Value.Substring(0, JingXiuHuoDe_Value.Length - 1);
            // Two award lines need a two-line sign label; other counts leave the one-line "+".
            if (length == 2)
            {
                // 2行
                JingXiuHuoDeValue_Sign = "+\n+";
            }
            else
            {
                JingXiuTiSheng_Sign = "+";
            }

            // The cost name and value come from the stage: GetSkillPointConsume is keyed by the
            // stage's numeric value.
            JingXiuXiaoHao_Name = m_StringTable.GetString(LocalStringIndex.STR_GLOBAL_REALLY_SPIRIT);
            JingXiuXiaoHao_Value = m_MentalTable.GetSkillPointConsume((UInt32)curAcupoint.m_ImageState).ToString();

            // 有可能修练层数为0
            // 修练属性提升
            if (curAcupoint.m_ImageState == ImageState.XiuLian)
            {
                // 修炼属性提升.
                if (curAcupoint.AcupointInfo[0].m_AcupointIndex + 1 <= curAcupoint.m_AcupointCount)
                {
                    // The next point's 1-based key is the finished count plus one.
                    JingXiuTiSheng_Name = m_StringTable.GetString(curAcupoint.ImageInfo.practiceInfo.AddAttribute[curAcupoint.AcupointInfo[0].m_AcupointIndex + 1].Name);
                    JingXiuTiSheng_Value = curAcupoint.ImageInfo.practiceInfo.AddAttribute[curAcupoint.AcupointInfo[0].m_AcupointIndex + 1].Value;
                    JingXiuTiSheng_Sign = "+";
                }
            }
            else
            {
                // 精修属性提升
                length = curAcupoint.ImageInfo.refinementInfo.AddAttribute.Count;
                for (int index = 0; index < length; index++)
                {
                    JingXiuTiSheng_Name = JingXiuTiSheng_Name + m_StringTable.GetString(curAcupoint.ImageInfo.refinementInfo.AddAttribute[index].Name) + '\n';
                    JingXiuTiSheng_Value = JingXiuTiSheng_Value + curAcupoint.ImageInfo.refinementInfo.AddAttribute[index].Value + '\n';
                }
                // 去掉最后一个换行符
                JingXiuTiSheng_Name = JingXiuTiSheng_Name.Substring(0, JingXiuTiSheng_Name.Length - 1);
                JingXiuTiSheng_Value = JingXiuTiSheng_Value.Substring(0, JingXiuTiSheng_Value.Length - 1);
                // 添加精修后面的“+”号
                if (length == 2)
                {
                    // 双行精修.
                    JingXiuTiSheng_Sign = "+\n+";
                }
                else
                {
                    JingXiuTiSheng_Sign = "+";
                }
            }

            // 有可能修练层数为0
            // 修练成功率
            if (curAcupoint.m_ImageState == ImageState.XiuLian)
            {
                //修炼成功率
                if (curAcupoint.AcupointInfo[0].m_AcupointIndex + 1 <= curAcupoint.m_AcupointCount)
                {
                    // Base rate of the next point. Example: a table rate of 40 with a stored rate
                    // of 43 after three failures shows "40%" and a bonus of "3%".
                    string rate = curAcupoint.ImageInfo.practiceInfo.SuccessRate[curAcupoint.AcupointInfo[0].m_AcupointIndex + 1];
                    SuccessRate_1 = rate + '%';
                    // AcupointInfo is 0-based, so the finished count indexes the next point
                    // directly.
                    SuccessRate_2 = (curAcupoint.AcupointInfo[curAcupoint.AcupointInfo[0].m_AcupointIndex].m_SuccessRate - int.Parse(rate)).ToString() + '%';
                }
            }
            else
            {
                // 精修成功率
                string rateX = curAcupoint.ImageInfo.refinementInfo.SuccessRate[curAcupoint.AcupointInfo[curAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer];
                // A point at layer 5 shows a stored rate of 0, and finished pages use a base of
                // "0" as well.
                int value = curAcupoint.AcupointInfo[curAcupoint.m_ClickedAcupoint-1].m_AcupointLayer == 5 ? 0 : curAcupoint.AcupointInfo[curAcupoint.m_ClickedAcupoint - 1].m_SuccessRate;
                if (curAcupoint.m_ImageState == ImageState.Final)
                {
                    rateX = "0";
                }
                SuccessRate_1 = rateX + '%';
                SuccessRate_2 = (value - int.Parse(rateX)).ToString() + '%';
            }

            // 精修层数.
            if (curAcupoint.m_ImageState != ImageState.Final)
            {
                JingXiuLayerNum = string.Format("{0}", m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer);
            }
            else
            {
                JingXiuLayerNum = string.Format("{0}", 5);
            }

            // Two caption labels switch text between the practice and refinement wording.
            if (curAcupoint.m_ImageState == ImageState.XiuLian)
            {
                m_DescLabel.XiaoHaoHint.text = "修炼消耗:";
                m_DescLabel.TiShengHint.text = "修炼提升:";
            }
            else
            {
                m_DescLabel.XiaoHaoHint.text = "精修消耗:";
                m_DescLabel.TiShengHint.text = "精修提升:";
            }

            m_DescLabel.XiuLianHuoDe_Name.text = XiuLianHuoDe_Name;
            m_DescLabel.XiuLianHuoDe_Value.text = XiuLianHuoDe_Value;
            m_DescLabel.JingXiuHuoDe_Name.text = JingXiuHuoDe_Name;
            m_DescLabel.JingXiuHuoDe_Value.text = JingXiuHuoDe_Value;
            m_DescLabel.JingXiuXiaoHao_Name.text = JingXiuXiaoHao_Name;
            m_DescLabel.JingXiuXiaoHao_Value.text = JingXiuXiaoHao_Value;
            m_DescLabel.JingXiuTiSheng_Name.text = JingXiuTiSheng_Name;
            m_DescLabel.JingXiuTiSheng_Value.text = JingXiuTiSheng_Value;
            m_DescLabel.SuccessRate_1.text = SuccessRate_1;
            m_DescLabel.SuccessRate_2.text = SuccessRate_2;
            m_DescLabel.JingXiuLayerCount.text = JingXiuLayerNum;
            m_DescLabel.JingXiuHuoDe_Sign.text = JingXiuHuoDeValue_Sign;
            m_DescLabel.JingXiuTiSheng_Sign.text = JingXiuTiSheng_Sign;

            // The not-open notice repeats the practice gain, so it shows the same figures while it
            // replaces the info block.
            m_MainPanel.FindChild(@"Panel_Di/Object_JingLianWeiKaiQi/Label_XiuLianGet").GetComponent<UILabel>().text = XiuLianHuoDe_Name;
            m_MainPanel.FindChild(@"Panel_Di/Object_JingLianWeiKaiQi/Label_XiuLianGetNum").GetComponent<UILabel>().text = XiuLianHuoDe_Value;

            // Recolours the cost labels against the current MP.
            SetSkillPointColor(curAcupoint);
        }

        #endregion

        BoxCollider CreateBackgroundBox(GameObject coverObject)
        {
            // The blocker is a sibling of the covered panel, one panel depth above it, so its
            // collider sits over the chart.
            GameObject go = NGUITools.AddChild(coverObject.transform.parent.gameObject);
            go.name = "BackgroundBoxPanel";
            UIPanel panel = go.AddComponent<UIPanel>();
            panel.depth = coverObject.GetComponent<UIPanel>().depth + 1;

            GameObject obj = NGUITools.AddChild(go);
            obj.name = "BoxCollider";
            UISprite sprite = obj.AddComponent<UISprite>();
            sprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
            // Transparent sprite from the town atlas; the 1200 × 900 box collider spans the chart
            // area.
            sprite.spriteName = "ZW_touming";
            BoxCollider box = obj.AddComponent<BoxCollider>();
            box.size = new Vector3(1200, 900, 0);

            return box;
        }

        void SetBackgroundBox(GameObject panelObject)
        {
            // Sets the blocker's enabled flag to the spring's state, writing it only when the two
            // differ.
            var script = panelObject.GetComponent<SpringPanel>();

            bool isEnable = false;
            if (script != null && (script).enabled)
            {
                isEnable = true;
            }
            else
            {
                isEnable = false;
            }

            if (m_BackgroundBox.enabled != isEnable)
            {
                m_BackgroundBox.enabled = isEnable;
            }
        }

        string GetXinFaStateAttrib()
        {
            // Raw progress record string; SetAcupointState and SetAcupointInfo parse it.
            return GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeNames.MenPracticeRecord).AttributeValue.AsString();
        }

        void SetHideComponent(Int32 index)
        {
            // Only the current page and its immediate neighbours stay active. Example: index 5
            // keeps Object5, Object6 and Object7.
            for (int i = 0; i < IMAGE_NUM; i++)
            {
                if (i == index - 1 || i == index || i == index + 1)
                {
                    SetActiveObject(m_ImagePanel, string.Format("Object{0}", i + 1), true);
                }
                else
                {
                    SetActiveObject(m_ImagePanel, string.Format("Object{0}", i + 1), false);
                }
            }

            // For indices 0 to 3 this also activates low-numbered nodes. Index 0 walks i = -1..2;
            // names with no matching child are skipped by SetActiveObject, so it keeps Object1 and
            // Object2 on.
            for (int i = (index - 1); i < 3; i++)
            {
                SetActiveObject(m_ImagePanel, string.Format("Object{0}", i), true);
            }
        }

        void SetHideJingXiuButton()
        {
            // In practice the JingXiu button is already hidden by the stage button setup.
            if (m_CurrentAcupoint.m_ImageState == ImageState.XiuLian)
            {
                return;
            }

            if (m_CurrentAcupoint.m_ImageState != ImageState.Final)
            {
                // Refinement hides the button for a selected point at layer 5; finished pages
                // always hide it.
                bool bVisible = (m_CurrentAcupoint.AcupointInfo[m_CurrentAcupoint.m_ClickedAcupoint - 1].m_AcupointLayer != 5);
                SetActiveObject(m_XinFaInfoPanel, "Button_JingXiu", bVisible);
            }
            else
            {
                SetActiveObject(m_XinFaInfoPanel, "Button_JingXiu", false);
            }

        }

        /// <summary>
        /// 是否对界面进行排版.
        /// </summary>
        /// <param name="bNoteVisible"></param>
        private void AlterNote(bool bNoteVisible)
        {
            // Swaps the info block for the not-open notice and copies the practice gain value in.
            // ShowDesc later rewrites the notice's labels from the new state.
            SetActiveObject(m_MainPanel, "Panel_Di/Object_JingLianWeiKaiQi", bNoteVisible);
            SetActiveObject(m_MainPanel, "Panel_Di/Object_XinFa", !bNoteVisible);
            m_MainPanel.FindChild(@"Panel_Di/Object_JingLianWeiKaiQi/Label_XiuLianGetNum").GetComponent<UILabel>().text = m_DescLabel.XiuLianHuoDe_Value.text;
        }

        void SetAcupointInfo(Acupoint acupoint, string sInfo)
        {
            // Point data: groups separated by '.', each "index,layer,rate". Example: "3,1,40"
            // gives m_AcupointIndex 2, layer 1 and rate 40.
            string[] singlePoint = sInfo.Split('.');
            string[] pinfo = null;
            for (int i = 0; i < acupoint.m_AcupointCount; i++)
            {
                // With fewer groups than points, the missing points copy the first group. This
                // fits practice, where all points share one count.
                if (i < singlePoint.Length)
                {
                    pinfo = singlePoint[i].Split(',');
                }
                else
                {
                    pinfo = singlePoint[0].Split(',');
                }

                // Any group with fewer than three numbers throws here, because pinfo[1] or
                // pinfo[2] would not exist.
                acupoint.AcupointInfo[i].m_AcupointIndex = int.Parse(pinfo[0]) - 1;
                acupoint.AcupointInfo[i].m_AcupointLayer = int.Parse(pinfo[1]);
                acupoint.AcupointInfo[i].m_SuccessRate = int.Parse(pinfo[2]);

                // Assigning with "=" replaces the handler, so repeated parses do not stack click
                // handlers.
                UIEventListener.Get(acupoint.AcupointInfo[i].m_AcupointButton.gameObject).onClick = OnClickAcupoint;
            }
        }

        void SetActiveObjects(Component[] comObjects, string componentName, bool isActive)
        {
            // Applies the child-by-name toggle to each component in turn.
            foreach (var com in comObjects)
            {
                SetActiveObject(com, componentName, isActive);
            }
        }

        void SetActiveObject(Component comObject, string comName, bool isActive)
        {
            // A null component and a missing child are both ignored, so callers can pass paths
            // that may not exist.
            if (comObject == null)
            {
                return;
            }
            // A null name targets the component's own GameObject.
            if (comName == null)
            {
                comObject.gameObject.SetActive(isActive);
                return;
            }

            Transform com = comObject.transform.FindChild(comName);
            if (com != null)
            {
                com.gameObject.SetActive(isActive);
            }
        }

        void SetActiveObject(Component comObject, bool isActive)
        {
            SetActiveObject(comObject, null, isActive);
        }

        // 通过层的显示控制层的背景
        void SetSprObject(Component comObject, Int32 layer, bool isActive)
        {
            (comObject.transform).GetComponent<UISprite>().spriteName = m_LayerLevelSprName[layer];
            // layer must be within 0..5, the range of m_LayerLevelSprName.
            comObject.gameObject.SetActive(isActive);
        }

        void SetSkillPointColor(Acupoint curAcupoint)
        {
            // m_CurrentAcupoint is null until InitXinFaPanel sets it, and an MP change can arrive
            // before that.
            if (curAcupoint == null)
            {
                return;
            }

            // Red when current MP is below the cost for this stage, green otherwise; the value
            // label and its sign label change together.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeNames.CurMp).AttributeValue.AsUInt() 
                < m_MentalTable.GetSkillPointConsume((UInt32)curAcupoint.m_ImageState))
            {
                m_DescLabel.JingXiuXiaoHao_Value.color = Color.red;
                m_DescLabel.JingXiuXiaoHao_Sign.color = Color.red;
            }
            else
            {
                m_DescLabel.JingXiuXiaoHao_Value.color = Color.green;
                m_DescLabel.JingXiuXiaoHao_Sign.color = Color.green;
            }
        }

        void SetToggleSelectedState(Component com)
        {
            // Missing components are skipped silently.
            if (com != null)
            {
                UIToggle toggle = com.GetComponent<UIToggle>();

                if (toggle != null)
                {
                    toggle.value = true;
                }
            }
        }

        void SetButtonActive(Collider com, bool value)
        {
            // A null collider is skipped, for points that have no SphereCollider.
            if (com != null)
            {
                com.enabled = value;
            }
        }

        void SetButtonActives(Acupoint acup, bool value)
        {
            // Only SphereCollider components are toggled here; RefreshAcupoint toggles each
            // button's main collider separately.
            foreach (var pinfo in acup.AcupointInfo)
            {
                SetButtonActive(pinfo.m_AcupointButton.GetComponent<SphereCollider>(), value);
            }
        }

        #region Change of Xiu Wei

        void OnAttributeChange(DynamicAttribute attribute, Variable preValue)
        {
            // Record changes are not handled here; the record is reread whenever a page is redrawn
            // or a stage completes.
            switch (attribute.GetAttributeName())
            {
                case PlayerAttributeNames.MenPracticeRecord:
                    break;
                // An MP change recolours the cost labels and updates the MP readout.
                case PlayerAttributeNames.CurMp:
                    SetSkillPointColor(m_CurrentAcupoint);
                    //玩家修为属性改变时,刷新一下
                    RefreshXiuWei(false);
                    break;
                default:
                    break;
            }
        }
        #endregion

        void LoadEffect(string sEffectPath, GameObject kNode)
        {
            // 第多个动画
            if (sEffectPath == EFFECT_XINFA)
            {
                // The prefab is loaded only while the root is empty, so repeated clicks do not
                // load it again.
                if (kNode.transform.childCount <= 0)
                {
                    LoadEffect(sEffectPath, kNode.gameObject, delegate(GameObject go)
                    {
                        // Takes the completion glow template and the point flash from the loaded
                        // prefab by child name.
                        m_kCompletePointEffect = go.transform.FindChild(@"xinfashaoguang_02");
                        m_kPointEffect = go.transform.FindChild(@"baoguang_01");
                    });
                }
            }
            if (sEffectPath == EFFECT_DENGJI)
            {
                if (kNode.transform.childCount <= 0)
                {
                    LoadEffect(sEffectPath, kNode.gameObject, delegate(GameObject go)
                    {
                        // Takes the layer burst and the per-slot layer effect template from the
                        // loaded prefab.
                        m_kCompleteLayerEffect = go.transform.FindChild(@"dengjixiaoguo_01");
                        m_kLayerEffect = go.transform.FindChild(@"dengjixiaoguo_02");
                        // Redraws the layer row so that already-lit slots receive their effects
                        // once the prefab exists.
                        UpdateXinFaLayerState(m_CurrentAcupoint);
                    });
                }
            }
        }

        IEnumerator LoadDengjiEffectLater(float fTime)
        {
            // Waits the given seconds before loading; Start passes 1.5.
            yield return new WaitForSeconds(fTime);
            LoadEffect(EFFECT_DENGJI, m_Effect_Dengji_Root.gameObject);
        }
    }
}
