/*
 * Builds and drives a tabbed reward window. UIJiangLi finds its widgets and shows the player's
 * money, skill point and silver. It handles a code-redemption input and creates one page object
 * per JiangLiPages value, using reflection and a matching panel. Each page derives from
 * UIJiangLiPageBase, which shows and hides its panel and can clone the window's shared looping
 * effect under a node. The window forwards Update, Refresh and close to the pages and switches
 * between them through ChangePage, which hides the previous page before showing the next.
 * UIJiangLiQiandaojiangli fills seven day slots from the daily reward manager, lets the current
 * day be claimed, and redraws when the weekly sign-in attributes change. Setup order matters: Init
 * loads the effect and runs each page's Init and then Start, and only afterwards does a coroutine
 * lay out the tabs and select the first visible one.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIJiangLi : UILogicBase
    {
        public static string assetUrl = "UI/UIJiangLi.zwres";
        /// <summary>
        /// Looping effect loaded once in Init. Pages never load it themselves; they clone it
        /// through PlayEffect.
        /// </summary>
        const string EFFECT_LOOP_PATH = "Effects/UI/UIJiangLi/Effect_UI_JiangLi_001.zwres";
        /// <summary>
        /// Guard that makes Init run its setup at most once.
        /// </summary>
        bool m_inited = false;

        Transform m_Panel_Root;
        Transform m_Background;
        /// <summary>
        /// Max means no page is selected. ChangePage treats Max as "hide all pages", and Refresh
        /// does nothing while it holds.
        /// </summary>
        public JiangLiPages m_CurPage = JiangLiPages.Max;
        Transform m_BanTouPanel = null;
        public DailyRewardMgr IRewardMgr
        {
            get
            {
                return m_RewardMgr;
            }
        }
		/// <summary>
		/// Set once in Init from the local player. Pages reach it through IRewardMgr.
		/// </summary>
		private DailyRewardMgr m_RewardMgr;
        /// <summary>
        /// Filled in Init in JiangLiPages order, skipping any page whose panel is missing.
        /// ChangePage, Refresh and Update index it by a page's enum value.
        /// </summary>
        List<PageBtnData> m_TabPageList = new List<PageBtnData>();
        int HeadPageGroupID = 209;
        UILabel m_kLabelMoney;
        UILabel m_kLabelSkillPoint;
        UILabel m_kLabelSilver;
        UIInput m_kInput;
        StringTable m_kStringTable;

        /// <summary>
        /// Registers this logic with the UI base before building. Init's own guard keeps a later
        /// direct Init call harmless.
        /// </summary>
        public void Start()
        {
            ChangeUi(typeof(UIJiangLi));
            BeginUi(gameObject);
            Init();
        }

        //初始化
        public void Init()
        {
            // A second call returns here, so click handlers, event subscriptions and pages are not
            // created twice.
            if (m_inited)
            {
                return;
            }
			m_inited = true;
			m_RewardMgr = GameClient.Instance.SelfPlayer.IDailyRewardMgr;
            m_Panel_Root = transform.FindChild("Camera/Anchor");
            m_BanTouPanel = m_Panel_Root.FindChild("Panel_Bantoudi");
            m_kLabelMoney = m_Panel_Root.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_kLabelSkillPoint = m_Panel_Root.FindChild("Panel_Di/GameObject_Xiuwei/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_kLabelSilver = m_Panel_Root.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();

            m_kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_kInput = m_Panel_Root.FindChild("Panel_Libao/Input").GetComponent<UIInput>();
            // Restricts what can be typed into the redemption field to letters and digits.
            m_kInput.validation = UIInput.Validation.Alphanumeric;
            UIEventListener.Get(m_Panel_Root.FindChild("Panel_Libao/Button").gameObject).onClick +=
                (btn)=>{
                    //非空  
                    if (m_kInput.value == string.Empty)
                    {
                        UIMgr.instance.ShowToast(m_kStringTable.GetString("PLEASE_INPUT_KEY"));
                    }
                    else
                    {
                        m_RewardMgr.SendSerialcode(m_kInput.value);
                    }
                };


            // Fills the three currency labels once. AttributeChanged keeps them current
            // afterwards.
            SetPlayerResource("money", m_kLabelMoney);
            SetPlayerResource("skillpoint", m_kLabelSkillPoint);
            SetPlayerResource("silver", m_kLabelSilver);
			//金钱
            UIEventListener.Get(m_kLabelMoney.transform.parent.FindChild("Image Button").gameObject).onClick = (btn)=>{QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);};
			//修为
			UIEventListener.Get(m_kLabelSkillPoint.transform.parent.FindChild("Image Button").gameObject).onClick = (btn)=>{QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.SKILLPOINT, false);};


            // Both subscriptions are removed in OnDestroy.
            QuickBuyMgr.instance.m_QuickBuyUIChanged += OnQuickBuyUiChanged;

            UIEventListener.Get(m_Panel_Root.FindChild("Panel_Di/Image Button").gameObject).onClick += OnCloseBtnClicked;
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            SetEffectCamera();

            // Loads asynchronously under the effect root node. The callback keeps the instance
            // inactive and stores it in m_EffectObject, which PlayAndCloneEffect polls until it is
            // set.
            LoadEffect(EFFECT_LOOP_PATH, m_Panel_Root.FindChild("Effect_UI_JiangLi_Root_001").gameObject, (go) =>
            {
                go.SetActive(false);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                this.m_EffectObject = go;
                NGUITools.SetLayer(go, (int)Layers.vLAYER_2D_UI_EFFECT);
            });

            for (int pageid = 0; pageid < (int)JiangLiPages.Max; ++pageid )
            {
                PageBtnData data = new PageBtnData();
                GameObject panel = null;

                // The panel name is "Panel_" plus the enum name. When no such child exists, the
                // page is skipped and gets no list entry.
                Transform panelTrans = m_Panel_Root.FindChild("Panel_" + ((JiangLiPages)pageid).ToString());
                if (panelTrans == null)
                {
                    continue;
                }
                panel = panelTrans.gameObject;
                // The page class is resolved by name. For example, a page named Qiandaojiangli
                // resolves to UIJiangLiQiandaojiangli. Activator.CreateInstance needs a public
                // parameterless constructor.
                string JiangLiPageName = "AssemblyCSharp.UIJiangLi" + ((JiangLiPages)pageid).ToString();
                Type pageType = Type.GetType(JiangLiPageName);
                object pageInstance = Activator.CreateInstance(pageType);
                data.IndexPage = pageInstance as UIJiangLiPageBase;
                // The page receives the window's own GameObject, from which it fetches this
                // UIJiangLi component and the shared collider.
                data.IndexPage.Init(this.gameObject, panel);

                // Toggle N belongs to page N-1. OnClickPages and SetTopBottom reverse this by
                // parsing the digit after "Toggle".
                Transform tabTrans = m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle" + (pageid + 1));
                data.TabBtn = null != tabTrans ? tabTrans.gameObject : null;
                if (null != tabTrans)
                {
                    UIEventListener.Get(tabTrans.gameObject).onClick += OnClickPages;
                }                           

                m_TabPageList.Add(data);
                // Start runs after Init because the page's Start uses the panel and window
                // references that Init stores.
                m_TabPageList[pageid].IndexPage.Start();
            }

            RefreshPageBtn();

            // Tab layout and the first page selection are deferred to a coroutine rather than done
            // inline.
            StartCoroutine(SetTopBottom());
        }

        /// <summary>
        /// Configures the orthographic camera on the "GameObject" child that renders UI effects.
        /// The viewport is offset by an amount chosen from the screen aspect ratio.
        /// </summary>
        void SetEffectCamera()
        {
            Camera camera = m_Panel_Root.FindChild("GameObject").GetComponent<Camera>();
            // The culling mask has bits 24 and 8 set, so this camera draws only those two layers.
            camera.cullingMask = (1 << 24) | (1 << 8);

            float currentWidthHeight = (float)Screen.width / (float)Screen.height;
            float standWidthHeight = (float)GameConfig.SCREEN_STANDARD_WIDTH / GameConfig.SCREEN_STANDARD_HEIGHT;

            const float WIDTH_HEIGHT_1920 = 1920.0f / 1080.0f;
            const float WIDTH_OFFSET_1920 = 0.07f;

            float widthHeight = WIDTH_HEIGHT_1920;
            float widthOffset = WIDTH_OFFSET_1920;

            widthHeight = 16 / 9.0f;
            widthOffset = 0.07f;
            // Each branch accepts a ratio within ±0.02 of its target. A 1920x1080 screen gives
            // 1.778, which matches 16:9 and keeps offset 0.07. A 1024x768 screen gives 1.333,
            // which matches 4:3 and sets 0.18. A ratio matching no target keeps 0.07.
            if (currentWidthHeight - widthHeight < 0.02f && currentWidthHeight - widthHeight > -0.02f)
            {
                widthOffset = 0.07f;
            }
            else
            {
                widthHeight = 16 / 10.0f;
                if (currentWidthHeight - widthHeight < 0.02f && currentWidthHeight - widthHeight > -0.02f)
                {
                    widthOffset = 0.115f;
                }
                else
                {
                    widthHeight = 4 / 3.0f;
                    if (currentWidthHeight - widthHeight < 0.02f && currentWidthHeight - widthHeight > -0.02f)
                    {
                        widthOffset = 0.18f;
                    }
                    else
                    {
                        widthHeight = 5 / 4.0f;
                        if (currentWidthHeight - widthHeight < 0.02f && currentWidthHeight - widthHeight > -0.02f)
                        {
                            widthOffset = 0.2f;
                        }
                        else
                        {
                            widthHeight = 3 / 2.0f;
                            if (currentWidthHeight - widthHeight < 0.02f && currentWidthHeight - widthHeight > -0.02f)
                            {
                                widthOffset = 0.137f;
                            }
                        }
                    }
                }
            }


            // Size and viewport height both scale with the current ratio divided by the standard
            // ratio. When the screen has the standard ratio, both come out as 0.7.
            camera.orthographicSize = 0.7f * currentWidthHeight / standWidthHeight;
            camera.rect = new Rect(.0f, widthOffset, 1f, 0.7f * currentWidthHeight / standWidthHeight);
        }
		/// <summary>
		/// Maps the redemption result code to a toast. Codes 0 to 3 each pick a string, and any
		/// other code shows nothing.
		/// </summary>
		public void OnUseSerialcodeRespond(uint uRetCode)
		{
            if (0 == uRetCode)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString("KEY_EXCHANGE_SUCCEED"));
            }
            else if (1 == uRetCode)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString("KEY_EXCHANGE_FAIL"));
            }
            else if (2 == uRetCode)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString("KEY_SAME_REGCODE"));
            }
            else if (3 == uRetCode)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString("KEY_REGCODE_EXCEED"));
            }

		}

        public void OnDestroy()
        {
            // The player checks guard teardown that can happen after the player or the quick-buy
            // delegate is gone. Each page then drops its own subscriptions through OnParentClose.
            if (GameClient.Instance.SelfPlayer != null)
            {
				GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            }
            if (QuickBuyMgr.instance.m_QuickBuyUIChanged != null)
            {
                QuickBuyMgr.instance.m_QuickBuyUIChanged -= OnQuickBuyUiChanged;
            }
            for (int i = 0; i < m_TabPageList.Count; ++i)
            {
                m_TabPageList[i].IndexPage.OnParentClose();
            }
        }

        public void Update()
        {
            // Forwards the frame tick to each page by enum index, up to JiangLiPages.Max.
            for (int i = 0; i < (int)JiangLiPages.Max; ++i)
            {
                m_TabPageList[i].IndexPage.Update();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        public void OnDisable()
        {
        }

        public void OnEnable()
        {
        }
        IEnumerator SetTopBottom()
        {
            // Pauses the coroutine for at least one frame, so the pages' Start work has run before
            // toggles are read.
            yield return 2;

            // The order of this list sets the left-to-right order of the tabs: 1, 4, 5, 2, 3.
            List<Transform> togs = new List<Transform>();
            togs.Add(m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle1"));
            togs.Add(m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle4"));
            togs.Add(m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle5"));
            togs.Add(m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle2"));
            togs.Add(m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle3"));

            Transform tMeiRiJiangLiToggle = m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle2");
            Transform tQianDaoToggle = m_Panel_Root.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle1");
            // Toggle1 is hidden after seven weekly sign-ins. RefreshRedPoint suppresses its red
            // dot under the same condition.
            if (IRewardMgr.GetWeekSignTimes() >= 7)
            {
                tQianDaoToggle.gameObject.SetActive(false);
            }
            int nPosIndex = 0;
            for (int i = 0; i < togs.Count; i++)
            {
                if (togs[i].gameObject.activeInHierarchy)
                {
                    Vector3 vec = togs[i].localPosition;
                    // Active tabs are packed 150 units apart from x = -468. With Toggle1 hidden,
                    // Toggle4 sits at -468, Toggle5 at -318, Toggle2 at -168 and Toggle3 at -18.
                    togs[i].localPosition = new Vector3(-468 + (150 * nPosIndex++), vec.y, vec.z);
                }
                else
                {
                    // "Toggle" has six characters, so "Toggle4" parses to 4 and hides page index
                    // 3, whose tab is not shown.
                    int nTogIndex = int.Parse(togs[i].name.Substring(6));
                    m_TabPageList[nTogIndex - 1].IndexPage.Hide();
                }
            }

            // Selects the first active tab in list order rather than in numeric order, so Toggle4
            // wins when Toggle1 is hidden.
            foreach (Transform obj in togs)
            {
                if (obj.gameObject.activeInHierarchy)
                {
                    int nTogIndex = int.Parse(obj.name.Substring(6));
                    if (nTogIndex > 0 && nTogIndex <= (int)JiangLiPages.Max)
                    {
                        obj.GetComponent<UIToggle>().value = true;
                        ChangePage((JiangLiPages)(nTogIndex - 1));
                        break;
                    }
                }
            }
             
        }
        public void Refresh()
        {
            // Only the selected page is refreshed. With no selection, nothing happens.
            if (m_CurPage == JiangLiPages.Max)
            {
                return;
            }
            m_TabPageList[(int)m_CurPage].IndexPage.Refresh();
            RefreshPageBtn();
        }

        public void RefreshPageBtn()
        {
            
        }

        public void ChangePage(JiangLiPages curPage)
        {            
            // Values from 0 to Max inclusive pass. Max is handled below as "hide everything".
            if ((int)curPage < 0 || (int)curPage > (int)JiangLiPages.Max)
            {
                return;
            }
            // Reselecting the current page is a no-op, so its panel is not hidden and reshown.
            if (curPage == m_CurPage)
            {
                return;
            }
            OnChangePageBefore();

            // Hides every page that is currently shown, rather than only the recorded current one.
            if (curPage == JiangLiPages.Max)
            {
                for (int i = 0; i < m_TabPageList.Count; ++i)
                {
                    if (m_TabPageList[i].IndexPage.IsShow())
                    {
                        m_TabPageList[i].IndexPage.Hide();
                    }
                }
            }
            else
            {
                int nToIndex = (int)curPage;
                int nFromIndex = (int)m_CurPage;
                // A target beyond the list's length skips the show and hide but is still recorded
                // as m_CurPage.
                if (nToIndex < m_TabPageList.Count)
                {
                    if (nFromIndex >= 0 && nFromIndex < (int)JiangLiPages.Max)
                    {
                        m_TabPageList[nFromIndex].IndexPage.Hide();
                    }
                    m_TabPageList[nToIndex].IndexPage.Show();
                    // Opening the gift-code page clears any previously typed code.
                    if (curPage == JiangLiPages.Libao)
                    {
                        m_kInput.value = string.Empty;
                    }
                }
            }
            m_CurPage = curPage;
            OnChangePageAfter();
        }

        void OnChangePageBefore()
        {
        }

        void OnChangePageAfter()
        {
            // Returns when m_CurPage is Max or otherwise outside the list. Otherwise it resets the
            // newly shown page's m_ColliderTime to its initial -0.1.
            if ((int)m_CurPage >= m_TabPageList.Count)
            {
                return;
            }
            m_TabPageList[(int)m_CurPage].IndexPage.m_ColliderTime = -0.1f;
        }

        void OnCloseBtnClicked(GameObject btn)
        {
            // Closing is delegated to the reward manager instead of hiding this object here.
            IRewardMgr.CloseWindow();
        }

        void OnQuickBuyUiChanged(bool bIsOpend)
        {
            // While the quick-buy UI is open, the effect camera object is hidden, and it is shown
            // again when the quick-buy UI closes.
            m_Panel_Root.FindChild("GameObject").gameObject.SetActive(bIsOpend == false);
        }

        void OnClickPages(GameObject btn)
        {
            // "Toggle3" parses to 3 and selects page index 2. That same index hides the
            // m_BanTouPanel overlay, and every other tab shows it.
            ChangePage((JiangLiPages)(int.Parse(btn.name.Substring(6)) - 1));
            if (int.Parse(btn.name.Substring(6)) - 1 == 2)
            {
                m_BanTouPanel.gameObject.SetActive(false);
            }
            else
            {
                m_BanTouPanel.gameObject.SetActive(true);
            }
        }

        void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Only money, skill point and silver changes update a label. Other attributes are
            // ignored.
            switch (attribute.GetAttributeName())
            {
                case AttributeDefine.MONEY:
                    SetPlayerResource(AttributeDefine.MONEY, m_kLabelMoney);
                    break;
                case AttributeDefine.SKILLPOINT:
                    SetPlayerResource(AttributeDefine.SKILLPOINT, m_kLabelSkillPoint);
                    break;
                case AttributeDefine.SILVER:
                    SetPlayerResource(AttributeDefine.SILVER, m_kLabelSilver);
                    break;
            }
        }

        void SetPlayerResource(string sAttributeDefine, UILabel kLabel)
        {
            // The value is read as a ulong and formatted by ProduceLargeNumberString before
            // display.
            ulong uRes = GameClient.Instance.SelfPlayer.Data.GetAttribute(sAttributeDefine).AttributeValue.AsULong();
            kLabel.text = MiscUtils.ProduceLargeNumberString(uRes);
        }


        /// <summary>
        /// Pairs a tab toggle, which is null when the scene has none, with the page object created
        /// for it.
        /// </summary>
        public class PageBtnData
        {
            public GameObject TabBtn;
            public UIJiangLiPageBase IndexPage;
        }
        /// <summary>
        /// Inactive effect template set by the LoadEffect callback. It stays null until loading
        /// completes.
        /// </summary>
        public GameObject m_EffectObject;
    }

    /// <summary>
    /// Common page behaviour. A page owns one panel, shows and hides it, and can attach clones of
    /// the window's effect template.
    /// </summary>
    public abstract class UIJiangLiPageBase
    {
        protected GameObject m_PanelParent;
        protected GameObject m_Panel;
        private GameObject m_BoxCollider;
        protected JiangLiPages m_ID;
        protected UIJiangLi m_PanelLogicObject;
        protected bool m_bTipsCanClick = false;

        public float m_ColliderTime = -0.1f;

        public virtual void Init(GameObject panelParent, GameObject panel)
        {
            m_PanelLogicObject = panelParent.GetComponent<UIJiangLi>();
            m_PanelParent = panelParent;
            m_Panel = panel;
            // Every page resolves the same shared blocker object under the window. Its object is
            // activated, but its collider is turned off.
            m_BoxCollider = panelParent.transform.FindChild("Camera/Anchor/Panel_Zhedang/Sprite").gameObject;
            m_BoxCollider.GetComponent<Collider>().enabled = false;         
            m_BoxCollider.SetActive(true);

            // Inactive children are included, so scroll views that start hidden still get the
            // handler. Assigning onDrag replaces any existing drag handler and closes open tips
            // while dragging.
            UIDragScrollView[] array = m_Panel.transform.GetComponentsInChildren<UIDragScrollView>(true);
            for (int i = 0; i < array.Length; i++)
            {
                UIEventListener.Get(array[i].gameObject).onDrag = (go, delta) => { TipsMgr.instance.Close(); };
            }
        }
        public abstract void OnParentClose();
        public virtual void Start()
        {
        }
        public virtual void Update()
        {
        }
        public virtual void Show()
        {
            // The panel is toggled first and the hook runs second, so OnShow and OnHide overrides
            // see the new active state.
            m_Panel.SetActive(true);
            OnShow();
        }
        public virtual void Hide()
        {
            m_Panel.SetActive(false);
            OnHide();
        }
        public virtual bool IsShow()
        {
            // Uses activeInHierarchy, so a page reads as hidden whenever an ancestor is inactive,
            // even if its own panel is active.
            return m_Panel.activeInHierarchy;
        }
		
		
        //controller effect in clone
		public void PlayEffect(GameObject effectNode, bool bPlay)
		{
			// Started on GameClient.Instance because this page class is not a component and cannot
			// run coroutines itself.
			GameClient.Instance.StartCoroutine(PlayAndCloneEffect(effectNode, bPlay, 1));
		}

        IEnumerator PlayAndCloneEffect(GameObject effectNode, bool bPlay, int nWaitFrame)
        {
            // Polls until the window's effect template has finished loading, so PlayEffect can be
            // called before loading completes.
            while (m_PanelLogicObject.m_EffectObject == null)
            {
                yield return nWaitFrame;
            }
            // The clone is found by name, so repeated calls reuse one child per node. For a node
            // "GameObject3", the clone is "GameObject3Effect".
            Transform cloneEffect = effectNode.transform.FindChild(effectNode.name + "Effect");
            if (bPlay)
            {
                if (cloneEffect == null)
                {
                    // The template is kept inactive, so the new clone must be activated explicitly
                    // on the next line.
                    cloneEffect = NGUITools.AddChild(effectNode, m_PanelLogicObject.m_EffectObject).transform;
                    cloneEffect.name = effectNode.name + "Effect";
                }
                cloneEffect.gameObject.SetActive(true);
            }
            else if (cloneEffect != null)
            {
                cloneEffect.gameObject.SetActive(false);
            }
        }

        public virtual void OnShow()
        {
        }
		
        public virtual void OnHide()
        {
        }
        public virtual void Refresh()
        {
        }

        public virtual bool CanTake()
        {
            return false;
        }
    }

    /// <summary>
    /// Page for the seven-day weekly sign-in. Each slot's button state, label, effect and reward
    /// icons are derived from the week's sign count and from whether today's reward has already
    /// been taken.
    /// </summary>
    public class UIJiangLiQiandaojiangli:UIJiangLiPageBase
    {
        public override void Start()
        {
            for (int i = 1; i <= 7; i++)
            {
                // Hooks the claim button of each day slot GameObject1 to GameObject7.
                UIEventListener.Get(m_Panel.transform.FindChild(string.Format("GameObject{0}/Image Button", i)).gameObject).onClick += OnItemBtnClicked;
            }
            RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowWeekRedPoint());
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            // Records the panel's starting position. SetPosition scrolls relative to it, so Start
            // must run before the first OnShow.
            m_TopPosition = m_Panel.transform.localPosition;
        }

        Vector3 m_TopPosition = Vector3.zero;
        public override void OnParentClose()
        {          
            // The attribute subscription lives on the player, so there is nothing to remove once
            // the player is gone.
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
        }

        public override void OnShow()
        {
            base.OnShow();
            Refresh();
            SetPosition();
        }

        private void SetPosition()
        {
            int nSignTimes = m_PanelLogicObject.IRewardMgr.GetWeekSignTimes();
            bool bIsTaked = m_PanelLogicObject.IRewardMgr.TakenForWeekRewardInToday();
            // The slot to claim next is one past the sign count. The panel only scrolls while
            // today's reward is still unclaimed.
            int nWeekIndex = nSignTimes + 1;
            if (bIsTaked == false)
            {
                if (nWeekIndex > 0 && nWeekIndex < 6)
                {
                    // Scrolls 205 units per slot. For example, two sign-ins give slot 3 and y =
                    // top + 410. Slot 6 and later use a fixed y of 926 instead.
                    Vector3 vec = new Vector3(m_TopPosition.x, m_TopPosition.y + (nWeekIndex - 1) * 205.0f, m_TopPosition.z);
                    SpringPanel.Begin(m_Panel.gameObject, vec, float.MaxValue);
                }
                if (nWeekIndex >= 6)
                {
                    Vector3 vec = new Vector3(m_TopPosition.x, 926.0f, m_TopPosition.z);
                    SpringPanel.Begin(m_Panel.gameObject, vec, float.MaxValue);
                }
            }
        }

        public override void Refresh()
        {
            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            int nSignTimes = m_PanelLogicObject.IRewardMgr.GetWeekSignTimes();
            bool bCanTake = true;
            string tipText = stringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
            for (int i = 1; i <=7; i++)
            {
                GameObject btn = m_Panel.transform.FindChild(string.Format("GameObject{0}/Image Button", i)).gameObject;
                bCanTake = true;
                tipText = stringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                // Example with two sign-ins and nothing taken today: days 1 and 2 show "drew", day
                // 3 is claimable, and days 4 to 7 show "undone".
                if (i <= nSignTimes + 1)
                {
                    if (m_PanelLogicObject.IRewardMgr.TakenForWeekRewardInToday() == false)
                    {
                        if (i == nSignTimes + 1)
                        {
                            bCanTake = true;
                            tipText = stringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                        }
                        else
                        {
                            bCanTake = false;
                            tipText = stringTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                        }
                    }
                    else
                    {
                        // Once today's reward is taken, slot signTimes+1 becomes "undone" and
                        // cannot be claimed.
                        if (i == nSignTimes + 1)
                        {
                            bCanTake = false;
                            tipText = stringTable.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
                        }
                        else
                        {
                            bCanTake = false;
                            tipText = stringTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                        }
                    }
                }
                else
                {
                    bCanTake = false;
                    tipText = stringTable.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
                }
                SetJiangliBtnEnable(btn, bCanTake);
                btn.transform.FindChild("Label").GetComponent<UILabel>().text = tipText;
                // The looping effect appears only on slots whose label is the draw string, which
                // is the single claimable slot.
                if (tipText == stringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT))
                {
                    PlayEffect(btn.transform.parent.gameObject, true);
                }
                else
                {
                    PlayEffect(btn.transform.parent.gameObject, false);
                }
                List<RewardItemData> RewardList = m_PanelLogicObject.IRewardMgr.GetDailyRewardList(i);
                // A missing reward list logs a warning and stops the refresh, leaving the later
                // days untouched.
                if (RewardList == null)
                {
                    DebugConsole.LogWarning("每日奖励物品获取错误!");
                    return;
                }

                // Each slot has four icon positions. Positions beyond the reward count are hidden,
                // and the rest are filled by the reward manager.
                for (int j = 0; j < 4; j++)
                {
                    if (j >= RewardList.Count)
                    {
                        btn.transform.parent.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + j)).gameObject.SetActive(false);
                    }
                    else
                    {
                        UISprite icon = btn.transform.parent.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + j)).GetComponent<UISprite>();
                        UILabel lbl_number = btn.transform.parent.FindChild(string.Format("Sprite_Di/Sprite{0}/Label", 1 + j)).GetComponent<UILabel>();
                        // Attaches the tip handler only when none is set yet, so repeated
                        // refreshes do not stack handlers.
                        if (UIEventListener.Get(btn.transform.parent.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + j)).gameObject).onClick == null)
                        {
                            UIEventListener.Get(btn.transform.parent.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + j)).gameObject).onClick += OnRewardClick;
                        }
                        m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(icon, lbl_number, RewardList[j]);
                    }
                }
            }
        }

        void OnRewardClick(GameObject go)
        {
            UIWidget w = go.GetComponent<UIWidget>();
            // Tips appear only for icons that the reward manager has recorded a description for.
            if (m_PanelLogicObject.IRewardMgr.DescribeDic.ContainsKey(go))
            {
                TipsMgr.instance.ShowTips(m_PanelLogicObject.IRewardMgr.DescribeDic[go], go.transform , w);
            }
        }

        int GetDayCount()
        {
			DynamicAttribute attribute = GameClient.Instance.SelfPlayer.Data.GetAttribute(AttributeDefine.CONSECUTIVELOGINCOUNT);
            // A missing attribute counts as zero days.
            int nDays = attribute == null ? 0 : (int)attribute.AttributeValue.AsUInt();
            int nWeekSign = nDays;
            return nWeekSign;
        }

        void OnItemBtnClicked(GameObject btn)
        {
            if (IsJiangliBtnEnable(btn) == false)
            {
                return;
            }
            // "GameObject" has ten characters, so the parent "GameObject3" yields day 3.
            int nClickBtnIndex = int.Parse(btn.transform.parent.name.Substring(10));
            List<RewardItemData> RewardList = null;
            if (nClickBtnIndex < 8)
            {
                RewardList = m_PanelLogicObject.IRewardMgr.GetDailyRewardList(nClickBtnIndex);
            }
            string describe = m_PanelLogicObject.IRewardMgr.GetRewardDescribeInfo(RewardList);

            OnTakeBtnClicked(btn);
        }

        void OnTakeBtnClicked(GameObject btn)
        {
            // The check compares the Background sprite name. SetJiangliBtnEnable changes only the
            // colour and collider, not the name.
            if (btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
            {
                StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.AWARD_ALREADY));
                return;
            }

            int nClickBtnIndex = int.Parse(btn.transform.parent.name.Substring(10));
            if (nClickBtnIndex < 8)
            {
                // Only days 1 to 7 reach the manager's claim call.
                m_PanelLogicObject.IRewardMgr.TaskWeekReward(nClickBtnIndex);
            }
        }

        bool IsJiangliBtnEnable(GameObject btn)
        {
            if (btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
            {
                return false;
            }
            return true;
        }
        void SetJiangliBtnEnable(GameObject btn, bool bIsEnable)
        {
            // Disabling the collider stops clicks, and the colour switch marks the state visually.
            btn.GetComponent<Collider>().enabled = bIsEnable;
            btn.transform.FindChild("Background").GetComponent<UISprite>().color = (bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray);
        }
        void SetQualityBox(UISprite sprite, bool isCanTake)
        {
            // Claimable boxes are tinted purple, and the others blue.
            if (isCanTake)
            {
                sprite.color = ItemQualityBoxSpriteName.QualityBox_PURPLE;
            }
            else
            {
                sprite.color = ItemQualityBoxSpriteName.QualityBox_BLUE;
            }
        }

        void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case AttributeDefine.WEEK_SIG_IN_TIMES:
                case AttributeDefine.WEEK_SIGN_LAST_TIME:
                    // Both weekly sign-in attributes trigger the same redraw. It runs as a
                    // coroutine on GameClient.Instance, one frame later.
                    GameClient.Instance.StartCoroutine(DelayRefresh());
                    break;
            }
        }

        IEnumerator DelayRefresh()
        {
            yield return 1;
            // Scroll position, red dot and slots are recomputed together, so all three reflect the
            // new sign state.
            SetPosition();
            RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowWeekRedPoint());
            Refresh();
        }

        void RefreshRedPoint(bool bIsShow)
        {
            // After seven sign-ins the dot is forced off, whatever the caller passed in.
            if (m_PanelLogicObject.IRewardMgr.GetWeekSignTimes() >= 7)
            {
                bIsShow = false;
            }
            GameObject tRedPoint = m_PanelParent.transform.FindChild("Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle1/Sprite").gameObject;
            tRedPoint.SetActive(bIsShow);
        }
    }
}
