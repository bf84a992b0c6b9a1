/*
 * Drives the demon card window, which has three tabs. The challenge tab draws a demon and lets the
 * player challenge it, sweep it or refresh its fragment count. The fragment tab compounds or
 * exchanges fragments. The bag tab pages through owned cards eight at a time and equips or
 * decomposes them. Start looks up every widget by path, wires the click handlers, registers the
 * three tabs, builds the first card bag page and fills each panel once. Player attribute and kit
 * bag events keep the panels current afterwards: a huamochallenge change starts the card roll
 * animation, and item updates or removals rebuild the bag and fragment lists a frame later.
 * Actions go through the player's demon manager, and OnDestroy removes the five player event
 * handlers from Start plus the screen press handler.
 */
#region 大量引用
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
#endregion

namespace AssemblyCSharp
{
    /// <summary>
    /// Start calls ChangeUi before any setup and BeginUi after all of it. Every lookup relies on
    /// the hierarchy under Camera/Anchor matching these paths exactly, because FindChild returns
    /// null on a mismatch and the next member access then throws.
    /// </summary>
    public class UIHuaMo : UILogicBase
    {
        /// <summary>
        /// Static resource path for this window, so callers can read it before any instance exists.
        /// </summary>
        public static string assetUrl = "UI/UIHuamo.zwres";

        //魔魂提示窗口缩放
        public float m_erDuoTopY = -3.0F;
        /// <summary>
        /// These two offsets, m_erDuoTopY and this one, go to SetCardTipsPos for the upper and
        /// lower ear sprites of both tip windows. They are public fields, so the inspector can tune
        /// them.
        /// </summary>
        public float m_erDuoBottomY = -3.5F;

        /// <summary>
        /// Cultivation tiers numbered from 1. NOTYPE is the starting value of m_PeiYuType.
        /// </summary>
        private enum PeiYuType
        {
            Common = 1,
            Advanced = 2,
            Platinum = 3,
            Supreme = 4,
            NOTYPE = 5
        }

        /// <summary>
        /// Tells MoveToAnimation how to build its flying clone. SaoDang clones the challenge card
        /// under the challenge panel and takes its item ID from the current challenge. The two
        /// fragment kinds clone a fragment toggle under the fragment scroll panel and parse the
        /// item ID from the toggle's name.
        /// </summary>
        private enum HuaMoEffectType
        {
            SaoDang = 0,
            SuiPianDuiHuan = 1,
            SuiPianHeCheng = 2
        }

        /// <summary>
        /// The names of these values build the SendMessage target in OnPageToggleClick, so TiaoZhan
        /// calls OnTiaoZhanPageShow. Max bounds the loop over the enum. Start registers only
        /// TiaoZhan, SuiPian and BeiBao in m_mapPages.
        /// </summary>
        public enum HuaMoPageType
        {
            QiangHua = 0,
            XiuLian = 1,
            TiaoZhan = 2,
            SuiPian = 3,
            BeiBao = 4,
            Max = 5
        }

        /// <summary>
        /// Pairs a tab toggle with the panels it owns. The constructor creates the panel list so
        /// that Start can add to it right after registering the tab.
        /// </summary>
        public class PageData
        {
            public GameObject m_Toggle;
            public List<GameObject> m_Pages;
            public HuaMoPageType m_PageType;

            public PageData()
            {
                m_Pages = new List<GameObject>();
            }
        }


        #region 成员变量

        /// <summary>
        /// Start fills these tables and the demon manager. The handlers below use them without a
        /// null check, so they depend on Start having run first.
        /// </summary>
        private SkillConfigTable       m_SkillConfigTable                   = null;
        private StringTable            m_StrTable                           = null;
        private GodTable               m_GodTable                           = null;
        private DemonMgr               m_DemonMgr                           = null;

        //通用组件
        private Transform              m_XinXiPanel                         = null;
        private Transform              m_HeTiPanel                          = null;
        private Transform              m_PeiYuPanel                         = null;
        private Transform              m_XiuLianPanel                       = null;
        private Transform              m_TiaoZhanPanel                      = null;
        private Transform              m_SuiPianPanel                       = null;
        private Transform              m_BeiBaoPanel                        = null;
        private Transform              m_ChouQuEffectPanel                  = null;
        private Transform              m_SuiPianEffectPanel                 = null;
        private Transform              m_DuiHuanPanel                       = null;

        private Transform              m_DemonCardTips                      = null;
        private Transform              m_DemonCardPartTips                  = null;

        private Transform              m_QiangHuaEffect                     = null;

        private Transform              m_RankEffect                         = null;
        private Transform              m_RefreshPartEffect                  = null;

        private UILabel                m_LabelGold                          = null;
        private UILabel                m_LabelMoney                         = null;
        private UILabel                m_LabelSilver                        = null;

        private Transform[]            XuanJingTrans                        = null;
        private UIToggle[]             m_GodEquipMent                       = null;
        private UIToggle[]             m_SkillCellTogge                     = null;
        private GameObject             m_PeiYu                              = null;
        private GameObject             m_Save                               = null;
        private GameObject             m_Cancel                             = null;

        private bool                   m_XuanJingToggleflag                 = false;
        private bool                   m_bTipShow                           = false;
        private int                    ShuXingPanelFlag                     = 0;
        private PeiYuType              m_PeiYuType                          = PeiYuType.NOTYPE;
        private Item                   m_Item                               = null;

        //挑战部分
        private GameObject             m_uiDungoneListItemTemplate          = null;
        /// <summary>
        /// Challenge list items. ClearTiaoZhan destroys each one and then empties the list.
        /// </summary>
        private List<GameObject>       m_uiDungoneList                      = null;
        private Transform              m_uiDungoneListParent                = null;

        private GameObject             m_DemonTouXiangTZ                    = null;
        private GameObject             m_DemonExtractEffectSprite           = null;
        private UILabel                m_LabelDemonSpecialityDescribeTZ     = null;
        private UILabel                m_LabelDemonSpecialityNameTZ         = null;
        private UILabel                m_LabelChallengeTimesTZ              = null;
        private UILabel                m_LabelOpenLevelTZ                   = null;
        private UILabel                m_LabelDemonNameTZ                   = null;
        private UISprite               m_SpriteBianKuangTZ                  = null;
        private UISprite               m_SpriteRewardIconTZ                 = null;
        private UISprite               m_SpriteRewardBianKuangTZ            = null;
        private GameObject             m_SpriteWenHaoTZ                     = null;
        private float                  m_fDungoneListStartPosY              = 204.0f;
        private int                    m_nDungoneToggleGroupID              = 0;
        private float                  m_fDungoneListStartPosX              = 0.0f;
        /// <summary>
        /// Minimum gap in seconds between accepted extract presses, and also the length of the card
        /// roll: PlayExtractEffect ends the roll once RealTime passes m_PressTime plus this value.
        /// </summary>
        private readonly float         m_TimeDistance                       = 1.0f;
        /// <summary>
        /// Seconds between faces of the card roll. AttributeChanged passes it as the wait time when
        /// it starts PlayExtractEffect.
        /// </summary>
        private readonly float         m_CardRollSpeed                      = 0.1f;
        /// <summary>
        /// RealTime stamp of the last accepted extract. Every accepted branch of OnClickExtract
        /// sets it.
        /// </summary>
        private float                  m_PressTime                          = 0.0f;
        /// <summary>
        /// True while the roll should keep cycling random faces. OnClickExtract sets it, and
        /// PlayExtractEffect clears it once the one-second window has passed.
        /// </summary>
        private bool                   m_bIsExtract                         = false;
        /// <summary>
        /// Whether the sweep group may show when a card is drawn. It is recomputed from
        /// IsCanQuickFinishChallenge in Start and on each huamochallenge change.
        /// </summary>
        private bool                   m_bIsShowSaoDangButton               = false;
        private bool                   m_bIsShowChouQuConsume               = true;
        /// <summary>
        /// Pool of one item per FragmentList entry, filled by LoadDemonCardHagID. The roll
        /// animation picks its random faces from here.
        /// </summary>
        private List<Item>             m_DemonCardItems                     = null;

        //碎片部分
        public int                     m_fDungoneListSpacing                = 96;
        /// <summary>
        /// Guid of the selected bag card, parsed from its slot name; the sell and equip buttons act
        /// on it. It holds ulong.MaxValue until UpdateBeiBaoPanel or a card click sets it.
        /// </summary>
        private ulong                  m_ulCurSelectCardID                  = ulong.MaxValue;
        /// <summary>
        /// Card ID of the last clicked fragment toggle. The compound, exchange-open and
        /// exchange-target handlers all read it, so a fragment must be clicked before any of them.
        /// </summary>
        private uint                   m_uCurHeChengCardID                  = uint.MaxValue;
        /// <summary>
        /// Card ID of the toggle clicked in the exchange panel. GetMoveTargetPos also looks up a
        /// toggle by this name.
        /// </summary>
        private uint                   m_uCurDuiHuanCardPartID              = uint.MaxValue;
        private Transform              m_uiDemonCardParent                  = null;
        private Transform              m_uiSuiPianPanel                     = null;
        private Transform              m_uiZheDangPanel                     = null;
        private Transform              m_uiDemonCardPanel                   = null;
        private GameObject             m_uiDemonCardListItemTemplate        = null;
        /// <summary>
        /// One entry per card slot. Each bag page appends its eight toggles in order, so slot i
        /// lives in CardBag(i / 8 + 1) at Toggle(i % 8 + 1); for example, index 9 is
        /// CardBag2/Toggle2.
        /// </summary>
        private List<GameObject>       m_uiDemonCardList                    = null;
        /// <summary>
        /// The twelve fragment toggles under GameObject1, cached in Start.
        /// UpdateHeChengCardPartList addresses them by table position.
        /// </summary>
        private List<GameObject>       m_uiDemonCardPartList                = null;
        /// <summary>
        /// Cloned bag pages in creation order. Because it is a stack, DeleCardBagFromCardList
        /// always removes the page added most recently.
        /// </summary>
        private Stack<GameObject>      m_uiDemonCardBagQueue                = null;
        private int                    m_nDemonCardToggleGroupID            = 0;
        private float                  m_fDemonCardStartPosY                = 204.0f;
        private float                  m_fDemonCardStartPosX                = 0.0f;
        private bool                   m_bIsGetDemonHag                     = true;
        /// <summary>
        /// Upper bound on the page number CloneDemonBagObject will create.
        /// </summary>
        private int                    m_nDemonCardMax                      = 999;
        /// <summary>
        /// Number used in the next page's name. It starts at 1, so the first clone is CardBag1, and
        /// it drops by one when a page is deleted so that name is reused.
        /// </summary>
        private int                    m_nDemonCardCurCount                 = 1;
        /// <summary>
        /// How many fragment toggles Start caches. UpdateHeChengCardPartList indexes them by
        /// fragment table position, so the table is expected to hold no more entries than this.
        /// </summary>
        private int                    m_nDemonCardPartMax                  = 12;
        /// <summary>
        /// Time unit for MoveToAnimation: the effect shows for twice this value (0.8 s) and the
        /// flight lasts three times it (1.2 s).
        /// </summary>
        private float                  m_fDemonCardDuiHuanEffectTimeRatio   = 0.4f;
        public int                     m_fDemonCardSpacing                  = 96;

        /// <summary>
        /// Tab registry keyed by page type. OnPageToggleClick scans it to map a clicked toggle back
        /// to its type.
        /// </summary>
        private Dictionary<HuaMoPageType, PageData> m_mapPages = null;

        private GameObject btnChallenge = null;
        private GameObject btnExtract = null;

        //页签
        private Transform[]            m_kToggleYeQian                      = null;
        /// <summary>
        /// Use button on the bag card tip. SetDemonCardTipsData shows or hides it together with the
        /// sell button.
        /// </summary>
        private GameObject m_kTipsButton = null;
        /// <summary>
        /// Makes the guide step in OnHeChengCardItemClick complete at most once per window.
        /// </summary>
        private bool m_bIsOnce = false;

        private string curShowSpriteName = string.Empty;
        /// <summary>
        /// The same one-time guard for the guide step in OnPageToggleClick when the challenge tab
        /// is chosen.
        /// </summary>
        private bool m_bIsNoviceOne = false;

        #endregion


        #region 系统函数


        /// <summary>
        /// Runs once when the window starts: resolves tables and widgets, registers the tabs and
        /// handlers, then fills each panel. The collections are created first because
        /// AddCardBagToCardList and the fill calls below write into them.
        /// </summary>
        void Start()
        {
            m_GodTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            m_SkillConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillConfigTable>(DataTableName.SKILL_CONFIG_TABLE);
            m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            m_DemonMgr = GameClient.Instance.SelfPlayer.PlayerDemonMgr;

            m_mapPages = new Dictionary<HuaMoPageType, PageData>();
            m_uiDungoneList = new List<GameObject>();
            m_uiDemonCardList = new List<GameObject>();
            m_uiDemonCardPartList = new List<GameObject>();
            m_uiDemonCardBagQueue = new Stack<GameObject>();
            m_DemonCardItems = new List<Item>();

            this.ChangeUi(typeof(UIHuaMo));

            Transform rootTransform = this.transform.FindChild("Camera/Anchor");

            //通用组件
            m_XinXiPanel = rootTransform.FindChild("Panel_XinXi");

            m_PeiYuPanel = rootTransform.FindChild("Panel_Qianghua");
            m_XiuLianPanel = rootTransform.FindChild("Panel_Xiulian");
            m_TiaoZhanPanel = rootTransform.FindChild("Panel_Tiaozhan");
            m_SuiPianPanel = rootTransform.FindChild("Panel_Suipian");
            m_BeiBaoPanel = rootTransform.FindChild("Panel_Beibao");
            m_ChouQuEffectPanel = rootTransform.FindChild("Panel_Chouqu_Effect");
            // The effect panels and the exchange panel start hidden; only the handlers that play
            // or open them show them.
            m_ChouQuEffectPanel.gameObject.SetActive(false);
            m_SuiPianEffectPanel = m_SuiPianPanel.FindChild("Panel_SuiPian_Effect");
            m_SuiPianEffectPanel.gameObject.SetActive(false);
            m_DuiHuanPanel = rootTransform.FindChild("Panel_Duihuan");
            // Clipping is switched off on the exchange list here, and OnDuiHuanBtnClick sets it
            // again each time the panel opens.
            m_DuiHuanPanel.FindChild("Panel_Suipian").GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
            m_DuiHuanPanel.gameObject.SetActive(false);

            m_DemonExtractEffectSprite = m_ChouQuEffectPanel.FindChild("GameObject_Kapai").gameObject;
            m_DemonExtractEffectSprite.SetActive(false);

            // With restrictWithinPanel off, the bag scroll view may drag past its edge. Paging is
            // left to UICenterOnChild, whose onFinished callback updates the arrow buttons.
            m_BeiBaoPanel.FindChild("Panel_Mohun").gameObject.GetComponent<UIScrollView>().restrictWithinPanel = false;
            m_uiDemonCardPanel = m_BeiBaoPanel.FindChild("Panel_Mohun/GameObject");
            m_uiDemonCardPanel.GetComponent<UICenterOnChild>().onFinished = UpdateTurnPageButtonState;

            m_DemonCardTips = m_BeiBaoPanel.FindChild("Panel_Suipiantips");
            m_kTipsButton = m_DemonCardTips.FindChild("Sprite_Suipiantips/Button").gameObject;
            m_DemonCardPartTips = m_SuiPianPanel.FindChild("Panel_Suipiantips");
            m_DemonCardPartTips.gameObject.SetActive(false);
            Player player = GameClient.Instance.SelfPlayer;

            // Three tab slots: index 0 is the challenge tab, 1 the fragment tab and 2 the bag tab.
            // Later code uses indices 1 and 2 as flight targets and indices 0 and 1 for red dot
            // sprites.
            m_kToggleYeQian = new Transform[3];

            // Loops five times, but only indices 0 to 2 map to a page. Indices 3 and 4 hit the
            // continue, so Toggle_1 to Toggle_3 are the only tabs looked up.
            for (int i = 0; i < 5; i++)
            {
                HuaMoPageType eHuaMoPageType = HuaMoPageType.Max;

                if (i == 0)
                {
                    eHuaMoPageType = HuaMoPageType.TiaoZhan;
                }
                else if (i == 1)
                {
                    eHuaMoPageType = HuaMoPageType.SuiPian;
                }
                else if (i == 2)
                {
                    eHuaMoPageType = HuaMoPageType.BeiBao;
                }
                else
                {
                    continue;
                }

                m_kToggleYeQian[i] = rootTransform.FindChild("Panel_Yeqain/Toggle_" + (i + 1));

                PageData kData = new PageData();
                UIEventListener.Get(m_kToggleYeQian[i].gameObject).onClick = OnPageToggleClick;
                //设置页签信息	
                kData.m_Toggle = m_kToggleYeQian[i].gameObject;
                m_mapPages.Add(eHuaMoPageType, kData);
            }

            // Each registered tab owns exactly one panel.
            m_mapPages[HuaMoPageType.TiaoZhan].m_Pages.Add(m_TiaoZhanPanel.gameObject);
            m_mapPages[HuaMoPageType.SuiPian].m_Pages.Add(m_SuiPianPanel.gameObject);
            m_mapPages[HuaMoPageType.BeiBao].m_Pages.Add(m_BeiBaoPanel.gameObject);

            // The lambdas below capture rootTransform and search for the help panel on every
            // click.
            UIEventListener.Get(rootTransform.FindChild("Panel_Di/Image Button").gameObject).onClick +=OnClose;
            // 帮助
            UIEventListener.Get(rootTransform.FindChild("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick += (go) =>
            {
                rootTransform.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
            };

            // 帮助窗口关闭
            UIEventListener.Get(rootTransform.FindChild("Panel_Bangzhu/Button").gameObject).onClick += (go) =>
            {
                rootTransform.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
            };

            // These player data and kit bag events drive all later refreshes. OnDestroy removes
            // each of these five handlers.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdataItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += RemovedItem;

            // 监听元神模型数据加载完成消息
            GameClient.Instance.SelfPlayer.IOrnamentMgr.m_EventOnYuanShenLoadFinished += YuanShenLoadFinished;

            // 监听已经装备的魔与当前化魔发生改变时，进行的处理
            GameClient.Instance.SelfPlayer.PlayerDemonMgr.m_EventOnEquipedDemonChanged += OnEquipedDemonChanged;

            m_LabelChallengeTimesTZ = m_TiaoZhanPanel.FindChild("Label_1").GetComponent<UILabel>();
            m_DemonTouXiangTZ = m_TiaoZhanPanel.FindChild("GameObject_Kapai").gameObject;
            m_SpriteWenHaoTZ = m_TiaoZhanPanel.FindChild("Sprite_Wenhao").gameObject;

            // Uses the challenge ID the manager already holds. UpdateTiaoZhanPanel reloads that ID
            // from the player attribute further down.
            m_bIsShowSaoDangButton = m_DemonMgr.IsCanQuickFinishChallenge(m_DemonMgr.CurChallengeID);

            btnChallenge = m_TiaoZhanPanel.FindChild("Image Button_Tiaozhan").gameObject;
            UIEventListener.Get(btnChallenge).onClick = OnClickChallenge;

            btnExtract = m_TiaoZhanPanel.FindChild("Image Button_Chouqu").gameObject;
            UIEventListener.Get(btnExtract).onClick = OnClickExtract;

            GameObject btnRefresh = m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Image Button_Shuaxin").gameObject;
            UIEventListener.Get(btnRefresh).onClick = OnClickRefreshPartCount;

            GameObject quickFinishChallenge = m_TiaoZhanPanel.FindChild("GameObject_SaoDang/Image Button_Kuaisu").gameObject;
            UIEventListener.Get(quickFinishChallenge).onClick = OnClickQuickFinishChallenge;
            // Deactivates the sweep button and its cost sprite themselves.
            // SetTiaoZhanPanelButtonShow toggles only their GameObject_SaoDang parent group.
            m_TiaoZhanPanel.FindChild("GameObject_SaoDang/Image Button_Kuaisu").gameObject.SetActive(false);
            m_TiaoZhanPanel.FindChild("GameObject_SaoDang/Sprite_Saodang").gameObject.SetActive(false);

            // Group ID reserved for the bag card toggles.
            m_nDemonCardToggleGroupID = UIToggleGroupID.GetUniqueGroupID();
            m_uiSuiPianPanel = m_SuiPianPanel.FindChild("Panel_Suipian");

            Transform toggleTranform = m_uiSuiPianPanel.FindChild("GameObject");

            // Caches the fragment toggles hidden. UpdateHeChengCardPartList shows one toggle per
            // table entry.
            for (int i = 0; i < m_nDemonCardPartMax; ++i)
            {
                string strID = "GameObject1/Toggle" + (i + 1);
                GameObject toggle = toggleTranform.FindChild(strID).gameObject;
                toggle.SetActive(false);
                m_uiDemonCardPartList.Add(toggle);
            }

            // Paging the fragment list updates its dot toggles in OnDragFinished.
            m_SuiPianPanel.FindChild("Panel_Suipian/GameObject").GetComponent<UICenterOnChild>().onFinished = OnDragFinished;

            GameObject  btnBg =  null;

            // On the bag tip, Button_Duihuan runs the decompose flow and Button equips. On the
            // fragment tip further down, Button compounds and Button_Duihuan opens the exchange
            // panel.
            btnBg = m_DemonCardTips.FindChild("Sprite_Suipiantips/Button_Duihuan").gameObject;
            btnBg.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(btnBg).onClick = OnHeChengSellBtnClick;
            

            btnBg = m_DemonCardTips.FindChild("Sprite_Suipiantips/Button").gameObject;
            btnBg.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(btnBg).onClick = OnHeChengZhuangBeiBtnClick;

            // The first bag page must exist at this point, because the next line hands slot 0 to
            // the novice guide.
            AddCardBagToCardList();

            ZwNoviceGuideMng.Instance.m_kFirstHuaMoObject = m_uiDemonCardList[0];

            btnBg = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Button").gameObject;
            btnBg.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(btnBg).onClick = OnHeChengBtnClick;

            btnBg = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Button_Duihuan").gameObject;
            btnBg.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(btnBg).onClick = OnDuiHuanBtnClick;

            m_LabelMoney           = rootTransform.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_LabelSilver          = rootTransform.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();
            m_LabelGold            = rootTransform.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Label").GetComponent<UILabel>();
         
            // The currency labels are filled once here and afterwards from AttributeChanged.
            SetPlayerResource("gold", m_LabelGold);
            SetPlayerResource("money", m_LabelMoney);
            SetPlayerResource("silver", m_LabelSilver);

            GameObject resourceBtn = rootTransform.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject;
            UIEventListener.Get(resourceBtn).onClick += OnAddMoney;

            resourceBtn = rootTransform.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Image Button").gameObject;
            UIEventListener.Get(resourceBtn).onClick += OnJinYuanBaoClick;

            //翻页按钮
            GameObject leftPageBtn = m_BeiBaoPanel.FindChild("Button_Zuo").gameObject;
            // Both arrows share OnTurnPage, which tells them apart by object name.
            leftPageBtn.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(leftPageBtn).onClick = OnTurnPage;

            GameObject rightPageBtn = m_BeiBaoPanel.FindChild("Button_You").gameObject;
            rightPageBtn.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(rightPageBtn).onClick = OnTurnPage;
            // Initial fill order: model, challenge panel with card view, bag list, fragment list,
            // exchange panel, and finally the roll pool, which is needed only once an extraction
            // animates.
            UpdateHuaMoModel();
            //如果第一次点击则默认是挑战页
            UpdateTiaoZhanPanel(true);
            UpdateBeiBaoPanel();
            UpdateHeChengCardPartList();
            UpdateDemonPartDuiHuanPanel();
            LoadDemonCardHagID();
            // Completes the pending guide task if the guide is waiting on this window.
            if (ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
            {
                ZwNoviceGuideMng.Instance.OnTaskOver("UI/UIHuaMo/Camera/Anchor");
            }

			this.BeginUi(this.gameObject);
        }

        /// <summary>
        /// Shows the info panel after one frame; in Unity, a non-null yield such as 1 resumes the
        /// coroutine on the next frame.
        /// </summary>
        IEnumerator OnStartAfter()
        {
            yield return 1;
            m_XinXiPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// 清除挑战列表中的界面对象
        /// </summary>
        private void ClearTiaoZhan()
        {
            // DestroyImmediate removes each object at once rather than at frame end. The list is
            // cleared afterwards so that no destroyed reference stays in it.
            for (int i = 0; i < m_uiDungoneList.Count; i++)
            {
                DestroyImmediate(m_uiDungoneList[i]);
            }
            m_uiDungoneList.Clear();
        }

        /// <summary>
        /// 更新挑战界面的人物信息
        /// </summary>
        private void UpdateTiaoZhanPanel(bool bIsShowDemonCard)
        {
            // Refreshes the cost labels, the fragment count and the red dot on every call. When
            // bIsShowDemonCard is true, it also reloads the challenge card from the huamochallenge
            // attribute and switches between the card view and the question mark view. Callers
            // pass false when only counts changed.
            Player player = GameClient.Instance.SelfPlayer;
            StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            string strTimeFormat = string.Format(table.GetString(LocalStringIndex.DEMON_EXTRACT_TIME), m_DemonMgr.GetChallengeTime());
            uint curCount = player.Data.GetAttribute("huamofragmentcount").AttributeValue.AsUInt();
            // Fallback costs, used when the table has no entry for the current fragment count.
            uint refreshPartCost = 500;
            uint sweepPartCost = 10;

            bool bIsCanRefresh = true;

            m_DemonMgr.CurChallengeFramentCount = player.Data.GetAttribute("huamofragmentcount").AttributeValue.AsUInt();
            // The sweep cost is keyed by the current fragment count; with count 2 it takes
            // SweepConsume[2]. A miss keeps the value 10 and logs a warning.
            if (m_GodTable.SweepConsume.ContainsKey(m_DemonMgr.CurChallengeFramentCount))
            {
                sweepPartCost = m_GodTable.SweepConsume[m_DemonMgr.CurChallengeFramentCount];
            }
            else
            {
                DebugConsole.LogWarning("读取扫荡消耗银元宝数量错误！  " + m_DemonMgr.CurChallengeFramentCount);
            }

            // The refresh cost is also keyed by fragment count. When the count has no entry, the
            // entry at HuamoFragmentMaxCount - 1 supplies the shown price and the refresh button
            // is hidden; with a max of 5, the price comes from key 4.
            if (m_GodTable.RefreshHuaMoConsume.ContainsKey(m_DemonMgr.CurChallengeFramentCount))
            {
                refreshPartCost = m_GodTable.RefreshHuaMoConsume[m_DemonMgr.CurChallengeFramentCount];
            }
            else
            {
                if (m_GodTable.RefreshHuaMoConsume.ContainsKey(m_GodTable.HuamoFragmentMaxCount - 1))
                {
                    refreshPartCost = m_GodTable.RefreshHuaMoConsume[m_GodTable.HuamoFragmentMaxCount - 1];
                    bIsCanRefresh = false;
                }
                else
                {
                    DebugConsole.LogWarning("读取刷新碎片消耗数量错误！  " + m_DemonMgr.CurChallengeFramentCount);
                }
            }

            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Label2").GetComponent<UILabel>().text = curCount.ToString();
            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Sprite_Shuaxin/Label").GetComponent<UILabel>().text = refreshPartCost.ToString();
            m_TiaoZhanPanel.FindChild("GameObject_SaoDang/Sprite_Saodang/Label").GetComponent<UILabel>().text = sweepPartCost.ToString();
            m_TiaoZhanPanel.FindChild("Sprite_Chouqu/Label").GetComponent<UILabel>().text = m_GodTable.HuamoRefreshConsumeSilver.ToString();
            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Image Button_Shuaxin").gameObject.SetActive(bIsCanRefresh);
            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Sprite_Shuaxin").gameObject.SetActive(bIsCanRefresh);

            // Tab 0's red dot follows the manager's challenge flag.
            m_kToggleYeQian[0].FindChild("Sprite").gameObject.SetActive(m_DemonMgr.IsTiaoZhanShowRedPoint());

            m_LabelChallengeTimesTZ.text = strTimeFormat;
            if (!bIsShowDemonCard)
            {
                return;
            }
            // Writes the attribute value back into the manager, so later handlers read the fresh
            // ID. A value of 0 means no card is drawn.
            m_DemonMgr.CurChallengeID = player.Data.GetAttribute("huamochallenge").AttributeValue.AsUInt();

            if (m_DemonMgr.CurChallengeID != 0)
            {
                Item item = Singleton<ItemFactory>.Instance.CreateItem(m_DemonMgr.CurChallengeID);
                UISprite tx = m_DemonTouXiangTZ.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
                UISprite kuang = m_DemonTouXiangTZ.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel name = m_DemonTouXiangTZ.transform.FindChild("Label_Mingzi").GetComponent<UILabel>();
                // When the factory returns null for the ID, only a warning is logged and the view
                // stays as it was.
                if (item != null)
                {
                    Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(tx, kuang, item);
                    name.text = item.GetAttribute("name").AttributeValue.AsString();

                    m_SpriteWenHaoTZ.gameObject.SetActive(false);
                    m_DemonTouXiangTZ.SetActive(true);
                    SetTiaoZhanPanelButtonShow(true);
                }
                else
                {
                    DebugConsole.LogWarning("获取的挑战魔魂ID错误ID：" + m_DemonMgr.CurChallengeID);
                }
            }
            else
            {
                // No card is drawn: the question mark and the extract controls replace the
                // challenge controls.
                m_SpriteWenHaoTZ.gameObject.SetActive(true);
                m_DemonTouXiangTZ.SetActive(false);
                SetTiaoZhanPanelButtonShow(false);
            }
        }

        /// <summary>
        /// Plays Effect_UI_ZhanLi_001 once on each child of m_QiangHuaEffect. Every child must
        /// carry an object and clip by that name.
        /// </summary>
        private void PlayQiangHuaEffect()
        {
            m_QiangHuaEffect.gameObject.SetActive(true);

            for (int i = 0; i < m_QiangHuaEffect.childCount; i++)
            {
                Transform t = m_QiangHuaEffect.GetChild(i);

                Animation a = t.FindChild("Effect_UI_ZhanLi_001").gameObject.animation;
                a["Effect_UI_ZhanLi_001"].wrapMode = WrapMode.Once;
                a.Play("Effect_UI_ZhanLi_001");
            }
        }

        /// <summary>
        /// 清除化魔列表中的界面对象
        /// </summary>
        private void ClearHeChengCardList()
        {
            // Only deactivates the slots. The toggles stay in m_uiDemonCardList so that
            // UpdateBeiBaoPanel can reuse them.
            for (int i = 0; i < m_uiDemonCardList.Count; i++)
            {
                m_uiDemonCardList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 更新背包界面的魔魂列表
        /// </summary>
        private void UpdateBeiBaoPanel()
        {
            // Rebuilds the bag tab in this order: hide all slots, fill one slot per card with the
            // equipped demon first, trim surplus pages, lay out the pages, set the dot toggles.
            // Paging is settled a frame later in RefreshHuaMoPanel.
            ClearHeChengCardList();

            List<Item> items = GetSortedCardList();

            // The equipped demon comes from the manager and is inserted ahead of the sorted bag
            // cards, so when present it always takes slot 0. Its slot also gets the Sprite marker.
            Item equiped = m_DemonMgr.CurrentDemon;

            int nCardCount = 0;
            uint equipedID = 0;
            UILabel headMessage = m_BeiBaoPanel.FindChild("Label").GetComponent<UILabel>();

            if (equiped != null)
            {
                items.Insert(0, equiped);
                equipedID = equiped.ID;
                string name = equiped.GetAttribute("name").AttributeValue.AsString();
                headMessage.text = name;
                headMessage.gameObject.SetActive(true);
            }
            else
            {
                headMessage.gameObject.SetActive(false);
            }

            for (int i = 0; i < items.Count; ++i)
            {
                // Grows the slot list one page of eight at a time. If CloneDemonBagObject refuses
                // because the page limit is passed, the second check ends the loop.
                if (i >= m_uiDemonCardList.Count)
                {
                    AddCardBagToCardList();
                }

                if (i >= m_uiDemonCardList.Count)
                {
                    DebugConsole.LogWarning("化魔卡牌列表索引错误!");
                    break;
                }

                Item item = items[i];
                GameObject go = m_uiDemonCardList[i];
                if (go.GetComponent<PlaySoundEffect>() == null)
                {
                    go.AddComponent<PlaySoundEffect>();
                }
                go.SetActive(true);
                go.transform.FindChild("Sprite").gameObject.SetActive(item.Equals(equiped));
                // The slot name stores the item guid. The selection below and
                // OnHeChengCardItemClick parse it back with ulong.Parse.
                go.name = item.ItemGuid.ToString();
                UILabel name = go.transform.FindChild("GameObject_Kapai/Label_Mingzi").GetComponent<UILabel>();

                name.text = item.GetAttribute("name").AttributeValue.AsString();

                //魔卡等级显示
                UILabel level = go.transform.FindChild("GameObject_Kapai/Label_Dengji").GetComponent<UILabel>();
                // The level label and its backing are hidden for every card.
                level.gameObject.SetActive(false);
                UISprite touxiang = go.transform.FindChild("GameObject_Kapai/Sprite_Touxiang").GetComponent<UISprite>();
                UISprite kuang = go.transform.FindChild("GameObject_Kapai/Sprite_Kuang").GetComponent<UISprite>();
                go.transform.FindChild("GameObject_Kapai/Sprite_Dengjidi").gameObject.SetActive(false);

                Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(touxiang, kuang, item);

                UIEventListener.Get(go).onClick = OnHeChengCardItemClick;
                nCardCount++;
            }
            // With at least one card, slot 0 is selected and its guid becomes the current
            // selection.
            if (nCardCount > 0)
            {
                m_uiDemonCardList[0].GetComponent<UIToggle>().value = true;
                GameObject selectedCard = m_uiDemonCardList[0];
                m_ulCurSelectCardID = ulong.Parse(selectedCard.name);

                // Pages needed = ceil(cards / 8). For example, 17 cards need 3 pages, so if the
                // stack holds 5 pages the two newest are destroyed.
                int nRequiredCardBag = (int)Math.Ceiling(((float)nCardCount) / 8.0f);
                int nDeleteCount = m_uiDemonCardBagQueue.Count - nRequiredCardBag;
                for (int i = 0; i < nDeleteCount; ++i)
                {
                    DeleCardBagFromCardList();
                }

                // Places CardBag1, CardBag2 and so on 760 units apart on x, so CardBag3 sits at x
                // = 1520. Loop index i maps to CardBag(i + 1).
                for (int i = 0; i < m_uiDemonCardPanel.childCount; ++i)
                {
                    Transform cardBag = m_uiDemonCardPanel.FindChild(string.Format("CardBag{0}", i + 1));
                    if (cardBag != null)
                    {
                        Vector3 vOldPos = cardBag.localPosition;
                        cardBag.localPosition = new Vector3(i * 760, vOldPos.y, vOldPos.z);
                        cardBag.gameObject.SetActive(true);
                    }
                }
            }

            // Dot toggles for up to three pages, shown for more than 0, 8 and 16 cards.
            m_BeiBaoPanel.FindChild("Panel_Dou/Toggle1").gameObject.SetActive(nCardCount > 0);
            m_BeiBaoPanel.FindChild("Panel_Dou/Toggle2").gameObject.SetActive(nCardCount > 8);
            m_BeiBaoPanel.FindChild("Panel_Dou/Toggle3").gameObject.SetActive(nCardCount > 16);

            // Paging needs the panel to see the new children, so it runs in a coroutine one frame
            // later.
            StartCoroutine(RefreshHuaMoPanel(nCardCount));
        }

        private IEnumerator RefreshHuaMoPanel(int nItemCount)
        {
            // Waits one frame so that panel.Refresh sees this frame's activations and
            // destructions.
            yield return null;
            //使新的拖动区域起作用
            UIPanel panel = m_BeiBaoPanel.FindChild("Panel_Mohun").GetComponent<UIPanel>();
            panel.Refresh();
            //刷新背包当前Toggle显示,获取当前选中的toggle索引
            UICenterOnChild coc = panel.transform.FindChild("GameObject").GetComponent<UICenterOnChild>();
            GameObject centeredObject = coc.centeredObject;
            if (centeredObject != null)
            {
                // Compares the centered page number (the text after the seven letters of CardBag)
                // with the page count. For example, with CardBag3 centered and 9 cards (2 pages),
                // the view recenters on CardBag2.
                int nHideObjectIndex = (int)Math.Ceiling(((float)nItemCount) / 8.0f);
                int nCurrentlyIndex = int.Parse(centeredObject.name.Substring(7));
                //如果当前索引大于最新需求的索引则重新设置为新的索引
                if (nCurrentlyIndex > nHideObjectIndex)
                {
                    coc.CenterOn(panel.transform.FindChild(string.Format("GameObject/CardBag{0}", nHideObjectIndex)));
                }
            }
            else if (m_uiDemonCardList.Count > 0)
            {
                // When nothing is centered yet, the view centers on the page that holds slot 0.
                coc.CenterOn(m_uiDemonCardList[0].transform.parent);
            }

            UpdateTurnPageButtonState();
        }

        /// <summary>
        /// 更新合体界面的化魔碎片列表
        /// </summary>
        private void UpdateHeChengCardPartList()
        {
            // Sets tab 1's red dot from the manager. Then each FragmentList entry fills the next
            // cached toggle, named after the card ID and showing owned fragments against mCount.
            m_kToggleYeQian[1].FindChild("Sprite_Hongdian").gameObject.SetActive(m_DemonMgr.IsShowSuiPianRedPoint());

            Player player = GameClient.Instance.SelfPlayer;
            KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);

            int i = 0;

            // Table order decides toggle order; the position index i walks the cached toggles one
            // by one.
            foreach (HuaMoFragmentData frag in m_GodTable.FragmentList.Values)
            {
                GameObject go = m_uiDemonCardPartList[i];
                go.name = frag.mID.ToString();
                go.SetActive(true);
                UISprite BackGround = go.transform.FindChild("Background").GetComponent<UISprite>();
                UISprite touxiang = BackGround.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
                UILabel name = BackGround.transform.FindChild("Label").GetComponent<UILabel>();
                UILabel mxmax = go.transform.FindChild("Label2").GetComponent<UILabel>();
                UILabel mxcur = go.transform.FindChild("Label1").GetComponent<UILabel>();

                // The icon and name come from the card item, while the owned count below uses the
                // fragment ID.
                Item item = Singleton<ItemFactory>.Instance.CreateItem(frag.mID);

                //set des
                Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardPortIconAndQualityBox(touxiang, null, item);
                name.text = item.GetAttribute("name").AttributeValue.AsString();

                mxmax.text = "/" + frag.mCount;
                
                UIEventListener.Get(go).onClick = OnHeChengCardPartItemClick;
                
                // Without a debris page, the owned count shows 0.
                uint nCount = 0;
                if (page != null)
                {
                    nCount = page.GetItemCountByItemId(frag.mFragmentID);
                }

                mxcur.text = nCount.ToString();
                ++i;
            }
        }

        private void UpdateDemonPartDuiHuanPanel()
        {
            // Fills the exchange panel's toggles in the same table order as the fragment list.
            // Each toggle is named after its card ID, which OnDuiHuanCardPartItemClick parses.
            // Unlike the fragment list, the label shows the fragment item's name.
            Player player = GameClient.Instance.SelfPlayer;
            KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);

            // The close handler is assigned with =, so a repeat call replaces it instead of
            // stacking a second handler.
            UIEventListener.Get(m_DuiHuanPanel.FindChild("Panel_Suipian/Button").gameObject).onClick = (go) =>
                {
                    m_DuiHuanPanel.gameObject.SetActive(false);
                };

            int i = 0;
            foreach (HuaMoFragmentData frag in m_GodTable.FragmentList.Values)
            {
                GameObject toggle = m_DuiHuanPanel.FindChild("Panel_Suipian/GameObject/GameObject1/Toggle" + (i + 1)).gameObject;
                toggle.name = frag.mID.ToString();
                toggle.SetActive(true);

                UISprite BackGround = toggle.transform.FindChild("Background").GetComponent<UISprite>();
                UISprite touxiang = BackGround.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
                UILabel name = BackGround.transform.FindChild("Label").GetComponent<UILabel>();

                Item cardItem = Singleton<ItemFactory>.Instance.CreateItem(frag.mID);
                Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardPortIconAndQualityBox(touxiang, null, cardItem);

                Item cardPartItem = Singleton<ItemFactory>.Instance.CreateItem(frag.mFragmentID);
                name.text = cardPartItem.GetAttribute("name").AttributeValue.AsString();

                UIEventListener.Get(toggle).onClick = OnDuiHuanCardPartItemClick;
                ++i;
            }
        }

        #endregion

        /// <summary>
        /// 返回不同排名的背景色
        /// </summary>
        /// <param name="nSortNum"></param>
        /// <returns></returns>
        private Color GetDungoneListItemBackgroupName(int nSortNum)
        {
            // Rank 1 gets Green; every other rank gets Verdancy.
            if (nSortNum == 1)
            {
                return ListItemBgSpriteName.Green;
            }
            return ListItemBgSpriteName.Verdancy;
        }

        private Color GetDemonCardListItemBackgroupName(int nSortNum)
        {
            // Rank 1 gets Violet; any other rank gets Pink.
            if (nSortNum == 1)
            {
                return ListItemBgSpriteName.Violet;
            }
            return ListItemBgSpriteName.Pink;
        }

        /// <summary>
        /// 挑战列表元素被单击时的响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickDungoneListItem(GameObject btn)
        {
            // The list item's name carries its item ID.
            uint uiSelectedID = uint.Parse(btn.name);
            Item item = Singleton<ItemFactory>.Instance.CreateItem(uiSelectedID);
        }

        /// <summary>
        /// 挑战按钮单击时响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickChallenge(GameObject btn)
        {
            // Disables the buttons first to block repeat clicks and re-enables them before sending
            // the challenge. Both 0 and uint.MaxValue count as no drawn card.
            SetTiaoZhanPanelButtonEnable(false);
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (m_DemonMgr.CurChallengeID != uint.MaxValue && m_DemonMgr.CurChallengeID != 0)
            {
                Player player = GameClient.Instance.SelfPlayer;
                KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);

                // FragmentList is indexed with no ContainsKey check, so the drawn challenge ID is
                // expected to be a table key.
                uint nFragID = m_GodTable.FragmentList[m_DemonMgr.CurChallengeID].mFragmentID;
                uint nDuihuanCount = 0;
                if (page != null)
                {
                    nDuihuanCount = page.GetItemCountByItemId(nFragID);
                }
                SetTiaoZhanPanelButtonEnable(true);
                m_DemonMgr.Challenge(m_DemonMgr.CurChallengeID);

                if (ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
                {
                    ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
                }
            }
            else
            {
                UIMgr.instance.ShowToast(strTable.GetString(LocalStringIndex.PLEASE_EXTRACT_NOT_GOD));
                SetTiaoZhanPanelButtonEnable(true);
            } 
        }

        /// <summary>
        /// 创建化魔特效
        /// </summary>
        /// <param name="fWaitTime"></param>
        private IEnumerator PlayExtractEffect( float fWaitTime )
        {
            UISprite spriteItemIco = null;
            UISprite spriteQualityBox = null;
            UILabel labelName = null;
            Item item = null;

            // Tab colliders stay off for the whole roll so the page cannot change mid-animation.
            // The loop after the while turns them back on, including after an early break.
            for(int i =0;i < m_kToggleYeQian.Length;i++)
            {
                m_kToggleYeQian[i].collider.enabled = false;
            }

            // Each pass waits fWaitTime (0.1 s from AttributeChanged), then either ends the roll
            // or shows another random face. Over the one-second window, about ten faces appear.
            while ( m_bIsExtract )
            {
                yield return new WaitForSeconds( fWaitTime );

                spriteItemIco = m_DemonExtractEffectSprite.transform.FindChild( "Sprite_Touxiang" ).GetComponent<UISprite>();
                spriteQualityBox = m_DemonExtractEffectSprite.transform.FindChild( "Sprite_Kuang" ).GetComponent<UISprite>();
                labelName = m_DemonExtractEffectSprite.transform.FindChild( "Label_Mingzi" ).GetComponent<UILabel>();
                

                // The roll ends on the first pass more than m_TimeDistance after the press. The
                // real challenge card is then shown, the panel switches to the card view, the
                // buttons are re-enabled and the refresh effect plays with its sound.
                if ( m_PressTime + m_TimeDistance < RealTime.time )
                {
                    m_bIsExtract = false;

                    // A zero challenge ID ends the roll with a warning; the tab colliders are
                    // still re-enabled after the loop.
                    if ( m_DemonMgr.CurChallengeID == 0 )
                    {
                        DebugConsole.LogWarning("获取化魔挑战ID出错："+m_DemonMgr.CurChallengeID);
                        break;
                    }

                    item = Singleton<ItemFactory>.Instance.CreateItem(m_DemonMgr.CurChallengeID);
                    labelName.text = item.GetAttribute("name").AttributeValue.AsString();
                    Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(spriteItemIco, spriteQualityBox, item);

                    UpdateTiaoZhanPanel(true);

                    SetTiaoZhanPanelButtonEnable(true);

                    m_DemonExtractEffectSprite.SetActive(false);
                    m_ChouQuEffectPanel.gameObject.SetActive(true);
                    if (m_ChouQuEffect != null)
                    {
                        m_ChouQuEffect.SetActive(true);
                        SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");
                    }
                    break;
                }

                // Shows a card picked at random from the pool as the next face of the roll.
                item = m_DemonCardItems[UnityEngine.Random.Range( 0, m_DemonCardItems.Count - 1 )];
                labelName.text = item.GetAttribute("name").AttributeValue.AsString();
                Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(spriteItemIco, spriteQualityBox, item);

                m_DemonExtractEffectSprite.SetActive(true);
            }

            for (int i = 0; i < m_kToggleYeQian.Length; i++)
            {
                m_kToggleYeQian[i].collider.enabled = true;
            }
        }

        /// <summary>
        /// Effect objects loaded on first use. The LoadEffect callbacks set them, so they stay null
        /// until the first load completes.
        /// </summary>
        private GameObject m_ChouQuEffect = null;
        private GameObject m_SuiPianEffect = null;

        /// <summary>
        /// 抽取按钮单击时响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickExtract(GameObject btn)
        {
            // Ignores presses within m_TimeDistance (1 s) of the last accepted one; a press at
            // 10.4 s after one at 10.0 s returns here.
            if ( m_PressTime + m_TimeDistance > RealTime.time )
            {
                return;
            }

            Player player = GameClient.Instance.SelfPlayer;
            GodTable godtable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            // Loads the refresh effect on the first press. Until the callback sets m_ChouQuEffect,
            // the null checks below skip it.
            if(m_ChouQuEffect == null)
            {
                LoadEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_ChouQuEffectPanel.FindChild("Effect_UI_ShuaXin_Root_001").gameObject, (go) =>
                    {
                        go.transform.localScale = Vector3.one;
                        m_ChouQuEffect = go;
                    }
                );
            }
            // Three paths. During guide step 43, the extract request is sent directly. When
            // GetChallengeTime is at or below 0, a confirmation quoting HuamoRefreshConsumeSilver
            // comes before Extract(false). Otherwise Extract(true) runs at once. Every accepted
            // path hides the extract controls, shows the effect panel and arms the roll through
            // m_PressTime and m_bIsExtract.
            if (ZwNoviceGuideMng.Instance.m_bIsNoviceGuide && ZwNoviceGuideMng.Instance.CurGuideID == 43)
            {
                if (ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
                {
                    ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
                }
                // The guide path checks no return value and always arms the roll.
                m_DemonMgr.SendChouQuMsg();
                SetTiaoZhanPanelButtonEnable(false);

                btnExtract.SetActive(false);
                m_TiaoZhanPanel.FindChild("Sprite_Chouqu").gameObject.SetActive(false);
                m_DemonTouXiangTZ.SetActive(false);

                if (m_ChouQuEffect != null)
                {
                    m_ChouQuEffect.SetActive(false);
                }
                m_ChouQuEffectPanel.gameObject.SetActive(true);

                m_SpriteWenHaoTZ.gameObject.SetActive(false);
                // The animation itself starts in AttributeChanged when huamochallenge changes;
                // these flags tell it to roll.
                m_PressTime = RealTime.time;
                m_bIsExtract = true;
                m_bIsGetDemonHag = true;
            }
            else if (m_DemonMgr.GetChallengeTime() <= 0)
            {
                UIMgr.instance.CallAlertWindow(string.Format(table.GetString(LocalStringIndex.DEMON_EXTRACT_NOTICE), (godtable.HuamoRefreshConsumeSilver)),
                    () =>
                    {
                        bool success = m_DemonMgr.Extract(false);

                        if (success)
                        {
                            SetTiaoZhanPanelButtonEnable(false);

                            btnExtract.SetActive(false);
                            m_TiaoZhanPanel.FindChild("Sprite_Chouqu").gameObject.SetActive(false);
                            m_DemonTouXiangTZ.SetActive(false);
                            if (m_ChouQuEffect != null)
                            {
                                m_ChouQuEffect.SetActive(false);
                            }
                            m_ChouQuEffectPanel.gameObject.SetActive(true);

                            m_SpriteWenHaoTZ.gameObject.SetActive(false);
                            m_PressTime = RealTime.time;
                            m_bIsExtract = true;
                            m_bIsGetDemonHag = true;
                        }
                    }
                );
            }
            else
            {
                bool success = m_DemonMgr.Extract(true);
                if (success)
                {
                    SetTiaoZhanPanelButtonEnable(false);

                    btnExtract.SetActive(false);
                    m_TiaoZhanPanel.FindChild("Sprite_Chouqu").gameObject.SetActive(false);
                    m_DemonTouXiangTZ.SetActive(false);
                    if (m_ChouQuEffect != null)
                    {
                        m_ChouQuEffect.SetActive(false);
                    }
                    m_ChouQuEffectPanel.gameObject.SetActive(true);

                    m_SpriteWenHaoTZ.gameObject.SetActive(false);
                    m_PressTime = RealTime.time;
                    m_bIsExtract = true;
                    m_bIsGetDemonHag = true;
                }
            }
        }

        /// <summary>
        /// 播放碎片刷新特效
        /// </summary>
        private IEnumerator PlayRefreshPartEffect( float fWaitTime )
        {
            // Loads the effect on first use; the callback shows it and stores its transform. Later
            // calls just reactivate it. After fWaitTime (0.5 s from the caller) it is hidden
            // again.
            if ( m_RefreshPartEffect == null )
            {
                LoadEffect( GameConfig.EFFECT_JUEJI, 
                    m_TiaoZhanPanel.FindChild( "Effect_UI_Jueji_Root_001" ).gameObject, 
                    ( go ) =>
                    {
                        go.SetActive( true );
                        SoundManager.instance.PlaySoundEffect( "TurnPageSound" );
                        m_RefreshPartEffect = go.transform;
                    });
            }
            else
            {
                m_RefreshPartEffect.gameObject.SetActive(true);
                SoundManager.instance.PlaySoundEffect("TurnPageSound");
            }

            yield return new WaitForSeconds( fWaitTime );

            m_RefreshPartEffect.gameObject.SetActive( false );
        }

        /// <summary>
        /// 化魔碎片刷新按钮按下时响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickRefreshPartCount(GameObject btn)
        {
            // After a successful request the buttons stay disabled; AttributeChanged re-enables
            // them when huamofragmentcount changes.
            SetTiaoZhanPanelButtonEnable(false);
            // Both 0 and uint.MaxValue mean no card is drawn.
            if (m_DemonMgr.CurChallengeID == uint.MaxValue || m_DemonMgr.CurChallengeID == 0)
            {
                UIMgr.instance.ShowToast("请先抽取化魔！");
                SetTiaoZhanPanelButtonEnable(true);
                return;
            }

            if (m_DemonMgr.RefreshPartCount(m_DemonMgr.CurChallengeID))
            {
                StartCoroutine(PlayRefreshPartEffect( 0.5f ));
            }
            else
            {
                SetTiaoZhanPanelButtonEnable(true);
            }
        }

        /// <summary>
        /// 化魔碎片扫荡按钮按下时响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickQuickFinishChallenge(GameObject btn)
        {
            // Sweeps the drawn card. On success the panel returns to the question mark view, the
            // effect panel shows, and the card face flies toward the fragment tab (tab index 1)
            // through MoveToAnimation in SaoDang mode. On failure the buttons are re-enabled.
            SetTiaoZhanPanelButtonEnable(false);
            if (m_DemonMgr.CurChallengeID == uint.MaxValue || m_DemonMgr.CurChallengeID == 0)
            {
                UIMgr.instance.ShowToast("请先抽取化魔！");
                SetTiaoZhanPanelButtonEnable(true);
                return;
            }
            if( m_DemonMgr.QuickFinishChallenge(m_DemonMgr.CurChallengeID))
            {
                m_SpriteWenHaoTZ.gameObject.SetActive(true);
                m_DemonTouXiangTZ.SetActive(false);
                SetTiaoZhanPanelButtonShow(false);
                if (m_ChouQuEffect != null)
                {
                    m_ChouQuEffect.SetActive(false);
                }
                m_ChouQuEffectPanel.gameObject.SetActive(true);

                if (m_ChouQuEffect != null)
                {
                    m_ChouQuEffect.SetActive(true);
                    SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");
                }

                Vector3 vPos = m_kToggleYeQian[1].position;
                StartCoroutine(MoveToAnimation(m_DemonExtractEffectSprite, vPos, HuaMoEffectType.SaoDang));
            }
            else
            {
                SetTiaoZhanPanelButtonEnable(true);
            }
        }

        /// <summary>
        /// 卡牌掉落Item显示按钮单击时响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClickDropItem(GameObject btn)
        {
            // Shows the tip for the drawn card's fragment. The ID is indexed directly, so it must
            // be a FragmentList key. Only uint.MaxValue is excluded here, not 0.
            if (m_DemonMgr.CurChallengeID != uint.MaxValue)
            {
                uint nFragID = m_GodTable.FragmentList[m_DemonMgr.CurChallengeID].mFragmentID;
                Item item = Singleton<ItemFactory>.Instance.CreateItem(nFragID);
                TipsMgr.instance.ShowTips(TipsType.HuaMoPart, item, btn.transform);
            }
        }

        /// <summary>
        /// 加载碎片表中的化魔ID，把所有物品加入到物品集合中
        /// </summary>
        private void LoadDemonCardHagID()
        {
            ActorProfileTable actorTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
            // Appends one factory item per table entry, so the roll pool has as many faces as
            // FragmentList has entries. Each call appends without clearing; Start calls it once.
            foreach (var pair in m_GodTable.FragmentList.Values)
            {
                Item newItem = Singleton<ItemFactory>.Instance.CreateItem(pair.mID);
                m_DemonCardItems.Add(newItem);
            }
        }

        /// <summary>
        /// 获得化魔背包中的卡牌列表
        /// </summary>
        /// <returns></returns>
        private List<Item> GetSortedCardList()
        {
            Player player = GameClient.Instance.SelfPlayer;
            // Returns a new list, so callers such as UpdateBeiBaoPanel can insert into it without
            // touching the page's own list. A missing page yields an empty list.
            KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonPage);

            List<Item> sortedList = new List<Item>();
            if (page != null)
            {
                List<Item> pageList = page.GetPageItems();
                sortedList.AddRange(pageList);
            }

            if (sortedList.Count > 0)
            {
                sortedList.Sort(CompareHuaMoCard);
            }
            return sortedList;
        }

        /// <summary>
        /// 化魔卡牌进行排序比较的逻辑
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public int CompareHuaMoCard(Item item1, Item item2)
        {
            // Orders by itemcolor ascending: colors 3 and 5 give -1, so 3 sorts first. Equal
            // colors return 0, and List.Sort is not stable, so their relative order can change
            // between refreshes.
            int nColor1 = item1.GetAttribute("itemcolor").AttributeValue.AsInt();
            int nColor2 = item2.GetAttribute("itemcolor").AttributeValue.AsInt();
            if (nColor1 > nColor2)
            {
                return 1;
            }
            else if (nColor1 < nColor2)
	        {
                return -1;
	        }
            return 0;
        }

        /// <summary>
        /// 更新界面碎片列表被按下的响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnHeChengCardPartItemClick(GameObject btn)
        {
            // The toggle name is the card ID set in UpdateHeChengCardPartList. The debris page is
            // searched with that ID, and if the player holds none the factory creates the item
            // instead.
            uint id = uint.Parse(btn.name);
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);
            Item item = null;
            if (page != null)
            {
                item = page.GetItem(id);
            }
            if (item == null)
            {
                //不存在
                item = Singleton<ItemFactory>.Instance.CreateItem(id);
            }

            Vector2 vOffset;
            vOffset.x = btn.transform.FindChild("Background").GetComponent<UISprite>().width;
            vOffset.y = btn.transform.FindChild("Background").GetComponent<UISprite>().height;

            // Records the card for the compound and exchange buttons on the tip before the tip is
            // shown.
            m_uCurHeChengCardID = id;
            SetDemonCardPartTipsData(item);
            // Toggles left of local x = 80 get their tip placed with bLeft true.
            ShowDemonCardPartTips(btn.transform.position, vOffset,btn.transform.localPosition.x < 80f);
        }

        /// <summary>
        /// 兑换卡牌碎片被按下的响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnDuiHuanCardPartItemClick(GameObject btn)
        {
            // Exchanges fragments of the card chosen on the fragment tab (m_uCurHeChengCardID) for
            // fragments of the card clicked in this panel. The exchange is refused with a toast
            // when both map to the same fragment ID.
            if ( m_SuiPianEffect == null )
            {
                LoadEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_SuiPianEffectPanel.transform.FindChild("Effect_UI_ShuaXin_Root_002").gameObject, (go) =>
                {
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                    m_SuiPianEffect = go;
                });
            }

            m_uCurDuiHuanCardPartID = uint.Parse(btn.name);
            uint uCurHunCardPartID = 0;
            uint uDuiHuanCardPartID = 0;

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            // If either ID is missing from FragmentList, the handler stops with a warning.
            if (m_GodTable.FragmentList.ContainsKey(m_uCurHeChengCardID))
            {
                uCurHunCardPartID = m_GodTable.FragmentList[m_uCurHeChengCardID].mFragmentID;
            }
            else
            {
                DebugConsole.LogWarning("获取化魔消耗碎片ID出错！");
                return;
            }

            if (m_GodTable.FragmentList.ContainsKey(m_uCurDuiHuanCardPartID))
            {
                uDuiHuanCardPartID = m_GodTable.FragmentList[m_uCurDuiHuanCardPartID].mFragmentID;
            }
            else
            {
                DebugConsole.LogWarning("获取化魔对话碎片ID出错！");
                return;
            }

            if (uCurHunCardPartID == uDuiHuanCardPartID)
            {
                UIMgr.instance.ShowToast(strTable.GetString(LocalStringIndex.DEMON_EXCHANGE_CANNOT));
                return;
            }
            
            // On success the panel closes and the clicked toggle flies to the fragment tab toggle
            // with the same name, found by GetMoveTargetPos.
            if (m_DemonMgr.PartExchange(uCurHunCardPartID, uDuiHuanCardPartID))
            {
                m_DuiHuanPanel.gameObject.SetActive(false);
                SoundManager.instance.PlaySoundEffect("HeCheng_Success");
                StartCoroutine(MoveToAnimation(btn, GetMoveTargetPos(m_uCurDuiHuanCardPartID), HuaMoEffectType.SuiPianDuiHuan));
            }
        }

        /// <summary>
        /// 卡牌被单击时的响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnHeChengCardItemClick(GameObject btn)
        {
            // Slot names hold guids. If the bag page lacks the guid, the click falls back to the
            // equipped demon, which UpdateBeiBaoPanel puts in slot 0; with no equipped demon, the
            // click does nothing.
            ulong id = ulong.Parse(btn.name);
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)kitPageType.demonPage);
            Item item = null;
            if (page != null)
            {
                item = page.GetItem(id);
            }

            if (item == null)
            {
                if (m_DemonMgr.CurrentDemon == null)
                {
                    return;
                }
                item = m_DemonMgr.CurrentDemon;
            }
            m_ulCurSelectCardID = id;

            Vector2 vOffset;
            vOffset.x = btn.transform.FindChild("GameObject_Kapai/Sprite_Di").GetComponent<UISprite>().width;
            vOffset.y = btn.transform.FindChild("GameObject_Kapai/Sprite_Di").GetComponent<UISprite>().height;

            SetDemonCardTipsData(item);
            ShowDemonCardTips(btn.transform.position, vOffset, btn.transform.localPosition.x < 80f);
            // Reloads the model from CurrentDemon, so it shows the equipped demon rather than the
            // clicked card.
            UpdateHuaMoModel();
            if (!m_bIsOnce && ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
            {
                m_bIsOnce = true;
                ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
            }
        }

        /// <summary>
        /// 化魔卡牌出售按钮按下响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnHeChengSellBtnClick(GameObject btn)
        {
            // Builds the decompose confirmation from the selected card's DecompseList entry:
            // money, drop count, and the drop item's name wrapped as [color]name[-] using
            // QualityColorValue.
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            string strFormat = strTable.GetString(LocalStringIndex.DEMON_DECOMPOST_NOTICE);

            uint uMoney = 0;
            Item destroyItem = null;
            string destoryName = null;
            uint destroyCount = 0;

            Player player = GameClient.Instance.SelfPlayer;
            KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonPage);
            Item item = null;
            if (page != null)
            {
                item = page.GetItem(m_ulCurSelectCardID);
            }
            if (item == null)
            {
                DebugConsole.LogWarning("获取化魔出错 ID：" + m_ulCurSelectCardID);
                return;
            }


            // A card with no table entry, or whose drop item cannot be created, stops with a
            // warning and no dialog.
            if (m_GodTable.DecompseList.ContainsKey(item.ID))
            {
                destroyItem = Singleton<ItemFactory>.Instance.CreateItem(m_GodTable.DecompseList[item.ID].mDropItemID);
                if (destroyItem == null)
                {
                    DebugConsole.LogWarning("化魔分解，物品ID配置错误ID：" + m_GodTable.DecompseList[item.ID].mDropItemID);
                    return;
                }

                uMoney = m_GodTable.DecompseList[item.ID].mDropMoney;
                destoryName = destroyItem.GetAttribute("name").AttributeValue.AsString();
                destroyCount = m_GodTable.DecompseList[item.ID].mDropItemCount;

                string colorString;
                DynamicAttribute attr = destroyItem.GetAttribute("itemcolor");
                if (attr != null)
                {
                    colorString = QualityColorValue.GetQualityColorValue((ItemColor)(int)attr.AttributeValue.AsUInt());
                    destoryName = "[" + colorString + "]" + destoryName + "[-]";
                }
            }
            else
            {
                DebugConsole.LogWarning("化魔分解，化魔ID配置错误ID：" + item.ID);
                return;
            }

            // The placeholders are filled as {0} money, {1} count and {2} colored name.
            strFormat = string.Format(strFormat, uMoney, destroyCount, destoryName);
            UIMgr.instance.CallAlertWindow(strFormat, () =>
                {
                    // On confirm, Sell runs only if IsEquipedHuaMoFromID still finds the selected
                    // guid in the bag page; the tip then closes.
                    if (IsEquipedHuaMoFromID(m_ulCurSelectCardID))
                    {
                        m_DemonMgr.Sell(item.ID, item.ItemGuid);
                        HideTip();
                    } 
                });
        }

        /// <summary>
        /// 化魔卡牌使用按钮按下响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnHeChengZhuangBeiBtnClick(GameObject btn)
        {
            // Equips only when the selected guid is in the bag page. SetDemonCardTipsData hides
            // this button for the equipped demon.
            if (IsEquipedHuaMoFromID(m_ulCurSelectCardID))
            {
                m_DemonMgr.Puton(m_ulCurSelectCardID);
                if (ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
                {
                    ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
                }
                SoundManager.instance.PlaySoundEffect("HuanHuaShou");
                HideTip();
            }
        }

        /// <summary>
        /// 合成化魔碎片按钮按下响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnHeChengBtnClick(GameObject btn)
        {
            // Loads the fragment effect on first use, the same way as in the exchange handler.
            if ( m_SuiPianEffect == null )
            {
                LoadEffect( GameConfig.EFFECT_SHUAXIN_PATH, m_SuiPianEffectPanel.transform.FindChild( "Effect_UI_ShuaXin_Root_002" ).gameObject, ( go ) =>
                    {
                        go.transform.localScale = Vector3.one;
                        go.SetActive( true );
                        m_SuiPianEffect = go;
                    } );
            }

            // On a successful compound, the toggle named after the card ID is cloned and flies to
            // the bag tab (tab index 2) as a complete card. The tip closes whether or not the
            // request succeeded.
            if (m_DemonMgr.PartCompound(m_uCurHeChengCardID))
            {
                GameObject completeCard = null;

                Vector3 vTargetPos = m_kToggleYeQian[2].position;

                // Keeps the last toggle whose name matches. Names are table card IDs, so one match
                // is expected.
                foreach (GameObject go in m_uiDemonCardPartList)
                {
                    if (go.name == m_uCurHeChengCardID.ToString())
                    {
                        completeCard = go.gameObject;
                    }
                }
                SoundManager.instance.PlaySoundEffect("GemSynthSound");
                StartCoroutine(MoveToAnimation(completeCard, vTargetPos, HuaMoEffectType.SuiPianHeCheng, true));
            }
            HideTip();
        }

        /// <summary>
        /// 碎片兑换按钮按下响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnDuiHuanBtnClick(GameObject btn)
        {
            // Opening the exchange panel needs at least HuamoFragmentExchangeNeedCount fragments
            // of the selected card; with a need of 10 and 7 owned, a toast shows and the tip
            // closes. The exchange target is chosen afterwards by clicking a card in the panel.
            Player player = GameClient.Instance.SelfPlayer;
            KitBagPage page = player.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            uint nCount = 0;
            if (page != null)
            {
                // Indexed directly, so a fragment toggle must have been clicked first to set
                // m_uCurHeChengCardID to a table key.
                nCount = page.GetItemCountByItemId(m_GodTable.FragmentList[m_uCurHeChengCardID].mFragmentID);
            }
            if (nCount < m_GodTable.HuamoFragmentExchangeNeedCount)
            {
                UIMgr.instance.ShowToast("魔魂碎片不足");
                HideTip();
                return;
            }
            Item item = Singleton<ItemFactory>.Instance.CreateItem(m_GodTable.FragmentList[m_uCurHeChengCardID].mID);
            UILabel info = m_DuiHuanPanel.FindChild("Panel_Suipian/Sprite_Di/Label").GetComponent<UILabel>();
            string strFormat = item.GetAttribute("name").AttributeValue.AsString();
            info.text = string.Format(strTable.GetString(LocalStringIndex.DEMON_EXCHANGE_NOTICE), strFormat);
            m_DuiHuanPanel.gameObject.SetActive(true);
            m_DuiHuanPanel.FindChild("Panel_Suipian").GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
            HideTip();
        }

        /// <summary>
        /// 移动动画
        /// </summary>
        /// <params name="gMoveObject:需要移动的对象,vTargetPos:目标位置,hmEffectType:魔魂特效类型,bIsCompleteCard:是否移至满卡背包,即化魔成功"></params>
        private IEnumerator MoveToAnimation(GameObject gMoveObject, Vector3 vTargetPos, HuaMoEffectType hmEffectType, bool bIsCompleteCard = false)
        {
            // Clones the object, shows the fragment effect over the clone for 0.8 s, then tweens
            // the clone to vTargetPos over 1.2 s and destroys it on arrival. Complete cards and
            // sweeps also shrink to 0.2 scale. A null object ends the coroutine without animating.
            if (gMoveObject != null)
            {
                // SaoDang reads the drawn card's ID; the other kinds parse the toggle name, which
                // holds a card ID.
                uint uItemID = uint.MaxValue;
                //特效类型0为挑战特效
                if (hmEffectType == HuaMoEffectType.SaoDang)
                {
                    uItemID = m_DemonMgr.CurChallengeID;
                }
                else
                {
                    uItemID = uint.Parse(gMoveObject.name);
                }
                //复制一个物件
                GameObject clone = NGUITools.AddChild(gMoveObject.transform.parent.gameObject, gMoveObject);
                clone.transform.localRotation = gMoveObject.transform.localRotation;
                clone.transform.localScale = gMoveObject.transform.localScale;
                clone.gameObject.SetActive(true);

                 //坐标需要重新转换
                if (hmEffectType != HuaMoEffectType.SaoDang)
                {
                    // Assigning transform.parent keeps the world position, so the local zero set
                    // first puts the clone at the original parent's origin before it moves under
                    // the fragment scroll panel. Its sprite depths are then raised.
                    clone.transform.localPosition = Vector3.zero;
                    clone.transform.parent = m_SuiPianPanel.FindChild("Panel_Suipian");
                    clone.transform.FindChild("Background").GetComponent<UISprite>().depth = 10;
                    clone.transform.FindChild("Background/Label").GetComponent<UILabel>().depth = 15;
                    clone.transform.FindChild("Background/Sprite").GetComponent<UISprite>().depth = 13;
                    clone.transform.FindChild("Background/Sprite_Touxiang").GetComponent<UISprite>().depth = 11;
                }
                else
                {
                    // Sweep clones keep the challenge card's local position and move under the
                    // challenge panel with raised depths.
                    clone.transform.localPosition = gMoveObject.transform.localPosition;
                    clone.transform.parent = m_TiaoZhanPanel;
                    clone.transform.FindChild("Sprite_Di").GetComponent<UISprite>().depth = 63;
                    clone.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>().depth = 62;
                    clone.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>().depth = 65;
                }
                

                Vector3 cloneVec = clone.transform.localPosition;

                // Puts the effect panel at a fixed offset of (-110.6, -166.2) from the clone; a
                // clone at (200, 0) places it at (89.4, -166.2).
                m_SuiPianEffectPanel.localPosition = new Vector3(-110.6f + cloneVec.x, -166.2f + cloneVec.y, cloneVec.z);

                m_SuiPianEffectPanel.gameObject.SetActive(true);

                UISprite uiTouXiang = null;
                UISprite uiQualityBox = null;
                Item item = Singleton<ItemFactory>.Instance.CreateItem(uItemID);

                if (hmEffectType != HuaMoEffectType.SaoDang)
                {
                    uiTouXiang = clone.transform.FindChild("Background/Sprite_Touxiang").GetComponent<UISprite>();
                    uiQualityBox = clone.transform.FindChild("Background").GetComponent<UISprite>();
                }
                else
                {
                    uiTouXiang = clone.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
                    uiQualityBox = clone.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                }
                //完整卡 兑换卡
                if (bIsCompleteCard || hmEffectType == HuaMoEffectType.SaoDang)
                {
                    // Complete fragment cards hide the count labels, marker and backing so only
                    // the full card face shows. Sweep clones skip this and just get the card icon.
                    if( hmEffectType != HuaMoEffectType.SaoDang )
                    {
                        clone.transform.FindChild("Background/Sprite").gameObject.SetActive(false);
                        clone.transform.FindChild("Label1").gameObject.SetActive(false);
                        clone.transform.FindChild("Label2").gameObject.SetActive(false);
                        clone.transform.FindChild("Sprite_Di").gameObject.SetActive(false);

                        uiTouXiang = clone.transform.FindChild("Background/Sprite_Touxiang").GetComponent<UISprite>();
                        uiQualityBox = clone.transform.FindChild("Background").GetComponent<UISprite>();
                    }

                    Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(uiTouXiang, uiQualityBox, item);
                }
                //碎片卡
                else
                {
                    // Fragment clones keep the fragment icon style.
                    Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardPortIconAndQualityBox(uiTouXiang, null, item);
                }

                // 0.8 s with the ratio 0.4.
                yield return new WaitForSeconds(2 * m_fDemonCardDuiHuanEffectTimeRatio);

                m_SuiPianEffectPanel.gameObject.SetActive(false);

                // When the 1.2 s move ends, iTween calls DestroyGameObject by name on this
                // window's object, passing the clone as the argument.
                iTween.MoveTo(clone, iTween.Hash(
                    "time", 3 * m_fDemonCardDuiHuanEffectTimeRatio, 
                    "position", vTargetPos,
                    "easetype", iTween.EaseType.easeOutCubic,
                    "oncomplete", "DestroyGameObject",
                    "oncompletetarget", gameObject,
                    "oncompleteparams", clone));

                // Shrinks the clone to a fifth of its scale during the flight.
                if (bIsCompleteCard || hmEffectType == HuaMoEffectType.SaoDang)
                {
                    iTween.ScaleTo(clone, iTween.Hash(
                        "time", 3 * m_fDemonCardDuiHuanEffectTimeRatio, 
                        "scale", new Vector3(0.2f, 0.2f, 0.2f), 
                        "easyType", iTween.EaseType.easeOutCubic));
                }
            }
            else
            {
                StopCoroutine("MoveToAnimation");
            }
        }

        private IEnumerator CloseSuiPianEffectLater(float fWaitTime)
        {
            // Hides the fragment effect panel after fWaitTime seconds.
            yield return new WaitForSeconds(fWaitTime);
            m_SuiPianEffectPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 根据魔ID提取其位置数据
        /// </summary>
        private Vector3 GetMoveTargetPos(uint uTargetDemonPartID)
        {
            // Returns the world position of the fragment toggle named with this ID, or
            // Vector3.zero when no toggle matches.
            Vector3 vPos = Vector3.zero;
            foreach (GameObject go in m_uiDemonCardPartList)
            {
                if (go.name == uTargetDemonPartID.ToString())
                {
                    vPos = go.transform.position;
                }
            }

            return vPos;
        }

        private void DestroyGameObject(GameObject go)
        {
            // Target of the iTween oncomplete message, which iTween finds by this exact method
            // name, so the name must not change.
            if (go != null)
            {
                NGUITools.Destroy(go);
                go = null;
            }
        }

        /// <summary>
        /// 返回品质颜色
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string GetQualityColor(uint num)
        {
            // Maps 50-59 to blue, 60-69 to purple, 70-79 to orange, 80-89 to yellow and 90-100 to
            // pink; 65 gives PURPLE. Values below 50 or above 100 return null.
            string LabelColor = null;

            if ((50 <= num) && (num < 60))
            {
                LabelColor = LabelColorType.BLUE;
            }
            if ((60 <= num) && (num < 70))
            {
                LabelColor = LabelColorType.PURPLE;
            }
            if ((70 <= num) && (num < 80))
            {
                LabelColor = LabelColorType.ORANGE;
            }
            if ((80 <= num) && (num < 90))
            {
                LabelColor = LabelColorType.YELLOW;
            }
            if ((90 <= num) && (num <= 100))
            {
                LabelColor = LabelColorType.PINK;
            }
            return LabelColor;
        }

        void Update()
        {
        }
        
        /// <summary>
        /// 关闭按钮单击响应事件
        /// </summary>
        /// <param name="btn"></param>
        private void OnClose(GameObject btn)
        {
            // Closes this window through UIMgr.
            UIMgr.instance.CloseUi<UIHuaMo>();
        }
        
        /// <summary>
        /// 设置玩家身上的资源数值(铜钱、元宝等)
        /// </summary>
        /// <param name="sAttributeDefine"></param>
        /// <param name="kLabel"></param>
        private void SetPlayerResource(string sAttributeDefine, UILabel kLabel)
        {
            // Reads the attribute as ulong and hands it to MiscUtils.ProduceLargeNumberString for
            // the label text.
            ulong ulCount = GameClient.Instance.SelfPlayer.Data.GetAttribute(sAttributeDefine).AttributeValue.AsULong();
            kLabel.text = MiscUtils.ProduceLargeNumberString(ulCount);
        }

        /// <summary>
        /// 监听玩家自身的属性更改消息回调
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="preVariable"></param>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Dispatches on attribute name. Only the three currencies and three demon attributes
            // are handled; every other name falls to default.
            switch (attribute.GetAttributeName())
            {
                case "gold":
                    SetPlayerResource("gold", m_LabelGold);
                    break;
                case "silver":
                    SetPlayerResource("silver", m_LabelSilver);
                    break;
                case "money":
                    SetPlayerResource("money", m_LabelMoney);
                    break;
                // A new challenge ID always starts the roll coroutine. If no extract armed it,
                // PlayExtractEffect skips its loop and only re-enables the tab colliders, and the
                // panel is refreshed directly here.
                case "huamochallenge":
                    m_DemonMgr.CurChallengeID = attribute.AttributeValue.AsUInt();
                    m_bIsShowSaoDangButton = m_DemonMgr.IsCanQuickFinishChallenge(m_DemonMgr.CurChallengeID);
                    StartCoroutine( PlayExtractEffect(m_CardRollSpeed) );
                    if (!m_bIsExtract)
                    {
                        UpdateTiaoZhanPanel(true);
                    }
                    break;
                // A change of mgfragmenttimes refreshes only costs and counts.
                case "mgfragmenttimes":
                    UpdateTiaoZhanPanel(false);
                    break;
                // New fragment count: update the label and the manager, re-enable the buttons a
                // refresh disabled, then recompute the costs.
                case "huamofragmentcount":
                    uint curCount = attribute.AttributeValue.AsUInt();
                    m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Label2").GetComponent<UILabel>().text = curCount.ToString();
                    m_DemonMgr.CurChallengeFramentCount = curCount;
                    SetTiaoZhanPanelButtonEnable(true);
                    UpdateTiaoZhanPanel(false);
                    break;
                default:break;
            }
        }

        /// <summary>
        /// 物品发生更新事件的回调
        /// </summary>
        /// <param name="updateItem"></param>
        /// <param name="replaceItem"></param>
        private void UpdataItem(Item updateItem, Item oldItem)
        {
            // Only demon cards and demon fragments trigger a rebuild, deferred one frame through
            // UpdateHeCheng.
            ItemSort itemType = (ItemSort)updateItem.GetAttribute("itemtype").AttributeValue.AsUInt();
            switch (itemType)
            {
                case ItemSort.ITEM_HUAMO:
                case ItemSort.ITEM_HUAMOPART:
                    StartCoroutine( UpdateHeCheng() );
                    break;
            }
        }

        /// <summary>
        /// 物品发生移除事件的回调
        /// </summary>
        /// <param name="destroyItem"></param>
        private void RemovedItem(Item newitem)
        {
            // Removing a demon card or fragment rebuilds the same two lists.
            ItemSort itemType = (ItemSort)newitem.GetAttribute("itemtype").AttributeValue.AsUInt();
            switch (itemType)
            {
                case ItemSort.ITEM_HUAMO:
                case ItemSort.ITEM_HUAMOPART:
                    StartCoroutine(UpdateHeCheng());
                    break;
            }
        }

        private IEnumerator UpdateHeCheng()
        {
            // Waits one frame, then rebuilds the bag list before the fragment list.
            yield return 1;
            UpdateBeiBaoPanel();
            UpdateHeChengCardPartList();
        }

        /// <summary>
        /// 更新背包界面中翻页按钮的状态
        /// </summary>
        private void UpdateTurnPageButtonState()
        {
            // Reads the centered page's number after the CardBag prefix. The left arrow hides on
            // page 1, and the right arrow hides once the number reaches the child count; with 3
            // pages, CardBag3 hides the right arrow. With nothing centered, both arrows hide.
            UICenterOnChild coc = m_uiDemonCardPanel.GetComponent<UICenterOnChild>();

            if (coc.centeredObject != null)
            {
                int nCenteredObjectIndex = int.Parse(coc.centeredObject.name.Substring(7));
                m_BeiBaoPanel.FindChild("Button_Zuo").gameObject.SetActive(nCenteredObjectIndex != 1);
                m_BeiBaoPanel.FindChild("Button_You").gameObject.SetActive(nCenteredObjectIndex < m_uiDemonCardPanel.childCount);
            }
            else
            {
                m_BeiBaoPanel.FindChild("Button_Zuo").gameObject.SetActive(false);
                m_BeiBaoPanel.FindChild("Button_You").gameObject.SetActive(false);
            }
        }

        // 接收角色模型更换通知
        private void YuanShenLoadFinished()
        {
            // 刷新Avatar看到的的角色模型
            OrnamentTables ornamentTable = Singleton<DataTableMgr>.Instance.GetDataTable<OrnamentTables>(DataTableName.ORNAMENT_TABLE);

            // A godrank of 0 is treated as 1, so a config is still found.
            uint rank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            if (rank <= 0)//如果客户端有数据加载bug，这儿避免无法加载
            {
                rank = 1;
            }

            PlayerType type = (PlayerType)(int)GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt();

            OrnamentTables.OrnamentYuanShenConfig config = ornamentTable.GetOrnamentYuanShen(type, rank);
            // The model texture is drawn at 1.5 times the configured size, so 200 x 300 becomes
            // 300 x 450.
            m_XinXiPanel.FindChild("Sprite_Model").GetComponent<UITexture>().width = (int)(1.5f * config.TextureWidth);
            m_XinXiPanel.FindChild("Sprite_Model").GetComponent<UITexture>().height = (int)(1.5f * config.TextureHeight);
        }


        #region 添加部分

        /// <summary>
        /// 在物品提示窗口中，显示魔魂技能信息
        /// </summary>
        /// <param name="vTogglePos"></param>
        /// <param name="vOffset"></param>
        /// <param name="bLeft"></param>
        private void ShowDemonCardTips(Vector3 vTogglePos, Vector2 vOffset, bool bLeft)
        {
            // Places the bag card tip next to the clicked slot, then listens for screen presses so
            // that a press elsewhere closes it through OnPressScreen. HideTip removes the
            // listener.
            GameObject tipGo = m_DemonCardTips.gameObject;

            UISprite mainBg = tipGo.transform.FindChild("Sprite_Suipiantips").GetComponent<UISprite>();
            UISprite upBg = tipGo.transform.FindChild("Sprite_Erduoshang").GetComponent<UISprite>();
            UISprite downBg = tipGo.transform.FindChild("Sprite_Erduoxia").GetComponent<UISprite>();
            Singleton<UIAuxiliaryFunction>.Instance.SetCardTipsPos(tipGo, mainBg, upBg, downBg, vTogglePos, vOffset, m_erDuoTopY, m_erDuoBottomY, bLeft);

            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
            m_bTipShow = true;
        }

        private void ShowDemonCardPartTips(Vector3 vTogglePos, Vector2 vOffset, bool bLeft)
        {
            // Same placement and listener, for the fragment tip.
            GameObject tipGo = m_DemonCardPartTips.gameObject;

            UISprite mainBg = tipGo.transform.FindChild("Sprite_Suipiantips").GetComponent<UISprite>();
            UISprite upBg = tipGo.transform.FindChild("Sprite_Erduoshang").GetComponent<UISprite>();
            UISprite downBg = tipGo.transform.FindChild("Sprite_Erduoxia").GetComponent<UISprite>();
            Singleton<UIAuxiliaryFunction>.Instance.SetCardTipsPos(tipGo, mainBg, upBg, downBg, vTogglePos, vOffset, m_erDuoTopY, m_erDuoBottomY, bLeft);

            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
            m_bTipShow = true;
        }

        /// <summary>
        /// 设置化魔碎片提示数据
        /// </summary>
        /// <param name="item"></param>
        private void SetDemonCardPartTipsData(Item item)
        {
            // Fills the fragment tip with the effect text of the item's mgbuffid and with owned
            // and needed fragment counts. item.ID must be a FragmentList key.
            Player player = GameClient.Instance.SelfPlayer;
            
             ToDemonTable toDemonTable = Singleton<DataTableMgr>.Instance.GetDataTable<ToDemonTable>(DataTableName.TO_DEMON_TABLE);
            KitBagPage debrisBagPage = player.Data.KitBagSys.GetPage((uint)kitPageType.demonDebrisPage);

            int nId = item.GetAttribute("mgbuffid").AttributeValue.AsInt();
            ToDemonTable.ToDemonEffectDescribe effectDescribe = toDemonTable.GetToDemonEffect((uint)nId);


            UILabel labelName = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Label_Texingneirong").GetComponent<UILabel>();
            UILabel labelDescribe = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Label_Shuomingneirong").GetComponent<UILabel>();
            UILabel labelHaveCount = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Label_Suipianshu1").GetComponent<UILabel>();
            UILabel labelNeedCount = m_DemonCardPartTips.FindChild("Sprite_Suipiantips/Label_Suipianshu2").GetComponent<UILabel>();

            labelName.text = effectDescribe.Name;
            labelDescribe.text = effectDescribe.Describe;
            labelNeedCount.text = "/" + m_GodTable.FragmentList[item.ID].mCount;
            // Without a debris page, the owned count shows 0.
            if (debrisBagPage == null)
            {
                labelHaveCount.text = "0";
            }
            else
            {
                labelHaveCount.text = debrisBagPage.GetItemCountByItemId(m_GodTable.FragmentList[item.ID].mFragmentID).ToString();
            }
        }

        /// <summary>
        /// 设置化魔提示数据
        /// </summary>
        /// <param name="item"></param>
        private void SetDemonCardTipsData(Item item)
        {
            // Fills the card tip with its effect text. Both the sell and use buttons are hidden
            // when the item equals the equipped demon.
            Player player = GameClient.Instance.SelfPlayer;

            ToDemonTable toDemonTable = Singleton<DataTableMgr>.Instance.GetDataTable<ToDemonTable>(DataTableName.TO_DEMON_TABLE);

            int nId = item.GetAttribute("mgbuffid").AttributeValue.AsInt();
            ToDemonTable.ToDemonEffectDescribe effectDescribe = toDemonTable.GetToDemonEffect((uint)nId);
            bool bIsShowDuiHuanButton = true;

            UILabel labelName = m_DemonCardTips.FindChild("Sprite_Suipiantips/Label_Texingneirong").GetComponent<UILabel>();
            UILabel labelDescribe = m_DemonCardTips.FindChild("Sprite_Suipiantips/Label_Shuomingneirong").GetComponent<UILabel>();
            UILabel labelHaveCount = m_DemonCardTips.FindChild("Sprite_Suipiantips/Label_Suipianshu1").GetComponent<UILabel>();
            UILabel labelNeedCount = m_DemonCardTips.FindChild("Sprite_Suipiantips/Label_Suipianshu2").GetComponent<UILabel>();
            
            labelName.text = effectDescribe.Name;
            labelDescribe.text = effectDescribe.Describe;

            if (m_DemonMgr.CurrentDemon != null)
            {
                if (item.Equals(m_DemonMgr.CurrentDemon))
                {
                    bIsShowDuiHuanButton = false;
                }
            }
            m_DemonCardTips.FindChild("Sprite_Suipiantips/Button_Duihuan").gameObject.SetActive(bIsShowDuiHuanButton);

            m_kTipsButton.SetActive(bIsShowDuiHuanButton);
        }

        private void SetTiaoZhanPanelButtonEnable(bool bIsEnable)
        {
            // Switches the colliders of the refresh, challenge, extract and sweep buttons. NGUI
            // ignores clicks on objects without an enabled collider, so the buttons stay visible
            // but do not respond.
            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin/Image Button_Shuaxin").collider.enabled = bIsEnable;
            btnChallenge.collider.enabled = bIsEnable;
            btnExtract.collider.enabled = bIsEnable;
            m_TiaoZhanPanel.FindChild("GameObject_SaoDang/Image Button_Kuaisu").collider.enabled = bIsEnable;
        }

        private void SetTiaoZhanPanelButtonShow(bool bIsShow)
        {
            // true shows the drawn-card controls (refresh group, challenge, and the sweep group
            // when allowed) and hides extract. false does the reverse and shows the extract cost
            // sprite only when GetChallengeTime is 0.
            m_TiaoZhanPanel.FindChild("GameObject_Shuaxin").gameObject.SetActive(bIsShow);
            btnChallenge.SetActive(bIsShow);

            m_TiaoZhanPanel.FindChild("GameObject_SaoDang").gameObject.SetActive(bIsShow && m_bIsShowSaoDangButton);

            btnExtract.SetActive(!bIsShow);
            m_TiaoZhanPanel.FindChild("Sprite_Chouqu").gameObject.SetActive(!bIsShow && m_DemonMgr.GetChallengeTime() == 0);
            m_bIsShowChouQuConsume = !bIsShow;
        }

        #endregion

        private GameObject CloneDemonBagObject()
        {
            // Refuses once the next page number exceeds m_nDemonCardMax. Otherwise it clones the
            // CardBag template from the panel's parent into the panel, names the clone CardBag
            // plus the counter, and pushes it on the stack.
            if (m_nDemonCardCurCount > m_nDemonCardMax)
            {
                DebugConsole.LogWarning("化魔卡背包超上限");
                return null;
            }
            GameObject bag = null;
            Transform bagModle = m_uiDemonCardPanel.parent.FindChild("CardBag");
            // The template is kept inactive, so clones start inactive until UpdateBeiBaoPanel
            // activates the pages it places.
            bagModle.gameObject.SetActive(false);
            if (bagModle != null)
            {
                bag = NGUITools.AddChild(m_uiDemonCardPanel.gameObject, bagModle.gameObject);
                bag.name = "CardBag" + m_nDemonCardCurCount++;
                m_uiDemonCardBagQueue.Push(bag);
            }

            return bag;
        }

        private void AddCardBagToCardList()
        {
            // Appends the new page's Toggle1 to Toggle8, hidden, which keeps the slot rule page =
            // i / 8 + 1.
            GameObject bag = CloneDemonBagObject();
            if (bag != null)
            {
                for (int i = 0; i < 8; ++i)
                {
                    Transform demonCard = bag.transform.FindChild("Toggle" + (i + 1));
                    demonCard.gameObject.SetActive(false);
                    m_uiDemonCardList.Add(demonCard.gameObject);
                }
            }
        }

        private void DeleCardBagFromCardList()
        {
            // Does nothing on an empty stack. Otherwise it pops the newest page, removes its
            // children from the slot list, destroys it and lowers the counter so the next clone
            // reuses its name.
            if (m_uiDemonCardBagQueue.Count <= 0)
            {
                return;
            }

            GameObject bag = m_uiDemonCardBagQueue.Pop();

            //这儿应当是可以直接删除的
            for (int i = 0; i < bag.transform.childCount; ++i)
            {
                bool bSucceed = m_uiDemonCardList.Remove(bag.transform.GetChild(i).gameObject);
            }

            //destroy the object
            DestroyObject(bag);
            m_nDemonCardCurCount--;
        }

        private void HideTip()
        {
            // Closes both tips and removes the screen press listener.
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
            m_DemonCardTips.gameObject.SetActive(false);
            m_DemonCardPartTips.gameObject.SetActive(false);
            m_bTipShow = false;
        }

        /// <summary>
        /// While guide step 43 is active, both tips stay open.
        /// </summary>
        private void OnPressScreen(GameObject kGameObject)
        {
            // 新手指引 如果现在是化魔的新手指引并且还没有完成 就不要关闭
            if (ZwNoviceGuideMng.Instance.CurGuideID == 43 && ZwNoviceGuideMng.Instance.m_bIsNoviceGuide)
            {
                return;
            }

            // A press on either tip or any of its children keeps the tips open; a press on any
            // other object closes both. A null object changes nothing.
            if (kGameObject != null && kGameObject.transform != null)
            {
                bool bIsMainTips = kGameObject.transform.IsChildOf(m_DemonCardTips);
                bool bIsMainPartTips = kGameObject.transform.IsChildOf(m_DemonCardPartTips);
                bool bIsMain = kGameObject == m_DemonCardTips.gameObject;
                bool bIsMainPart = kGameObject == m_DemonCardPartTips.gameObject;

                if (!bIsMainTips && !bIsMainPartTips && !bIsMain && !bIsMainPart)
                {
                    HideTip();
                }
            }
        }

        private void PlayUpRankEffect()
        {
            // Plays Effect_Jn_shengji_001 once on m_RankEffect with its sound.
            m_RankEffect.gameObject.SetActive(true);
            Animation anim = m_RankEffect.gameObject.animation;
            anim["Effect_Jn_shengji_001"].wrapMode = WrapMode.Once;
            anim.Play("Effect_Jn_shengji_001");
            SoundManager.instance.PlaySoundEffect("HuaMoXiuLian");
        }

        private void OnEquipedDemonChanged()
        {
            // The equipped demon changed, so the shown model is rebuilt.
            UpdateHuaMoModel();
        }

        private void OnDestroy()
        {
            // 清数据
            if (GameClient.Instance.SelfPlayer != null)
            {
                // Guarded because SelfPlayer can be null when the window is destroyed. The screen
                // press handler is removed in either case.
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdataItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= RemovedItem;
                GameClient.Instance.SelfPlayer.IOrnamentMgr.m_EventOnYuanShenLoadFinished -= YuanShenLoadFinished;
                GameClient.Instance.SelfPlayer.PlayerDemonMgr.m_EventOnEquipedDemonChanged -= OnEquipedDemonChanged;
            }
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }

        private void OnLoadEntityFinished(List<string> entityNameList)
        {
            // Unity's overloaded == reports a destroyed component as null, so a load that finishes
            // after the window closed is ignored.
            if (this == null)
            {
                return;
            }

			//entityNameList是魔主模版名，有下面两种情况：
			//1.当化魔玩家时，entityNameList就是当前玩家正在使用的化魔模版名称
			//2.当化魔炼器界面打开时，entityNameList就是界面上显示的玩家正在使用的化魔模版名称

            if (m_Item == null)
            {
                DebugConsole.LogWarning("化魔Item为空!");
                return;
            }
            EntityTemplateTable entityTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

            // Builds from m_Item, which UpdateHuaMoModel set before the load started, rather than
            // from entityNameList.
            Item item = m_Item;

            string resID = item.GetAttribute("mgmonsterhag").AttributeValue.AsString();

            GameObject go = Singleton<UIModelHelper>.Instance.GetEntityGameObject(resID);
			
            EntityTemplate template = entityTable.GetEntityTemplate(resID);
			if(template == null)
			{
                DebugConsole.LogError("not found EntityTemplate Name:" + resID);
				return;
			}

            // The fixed name lets ClearHuaMoModel find and destroy this model.
            go.name = "MGToDemonName";
			go.transform.parent = m_BeiBaoPanel; 
			// Template offsets adjust a base position of (380, -230). Scale on x and y is 200 *
			// m_fNormalFactor + 30, so a factor of 1 gives 230.
			go.transform.localPosition = new Vector3(380 + template.m_fmgOffsetX, -230 + template.m_fmgOffsetY, 0);
			go.transform.localScale = new Vector3(200 * template.m_fNormalFactor + 30, 200 * template.m_fNormalFactor + 30, 100);
			
			Animation anim = go.transform.GetChild(0).animation;
			anim["idle"].wrapMode = WrapMode.Loop;
			anim.Play("idle");

			// When a Particle System node exists, its material switches to the Character shader.
			Transform trans = TransformHelper.GetNode(go.transform, "Particle System");
			if (null != trans)
			{
				ParticleSystem particleEffect = trans.GetComponent<ParticleSystem>();
				Shader newshader = Shader.Find("Character");
				particleEffect.renderer.material.shader = newshader;
			}
			// Moves the model onto the panel's layer, so the camera that draws the panel also
			// draws it.
			TransformHelper.ChangeLayersRecursively(go.transform, m_BeiBaoPanel.gameObject.layer);
        }

        private void OnPageToggleClick(GameObject btn)
        {
            // Hides the extract effect and the question mark before the page switch.
            m_ChouQuEffectPanel.gameObject.SetActive(false);
            m_SpriteWenHaoTZ.gameObject.SetActive(false);
            HuaMoPageType curType = HuaMoPageType.QiangHua;

            // Maps the clicked toggle back to its page type, defaulting to QiangHua when nothing
            // matches.
            for (int i = 0; i < (int)HuaMoPageType.Max; i++)
            {
                if (!m_mapPages.ContainsKey((HuaMoPageType)i))
                {
                    continue;
                }

                if (m_mapPages[(HuaMoPageType)i].m_Toggle == btn)
                {
                    curType = (HuaMoPageType)i;
                    break;
                }
            }

            // 新手指引 挑战
            if (!m_bIsNoviceOne && curType == HuaMoPageType.TiaoZhan)
            {
                m_bIsNoviceOne = true;
                if (ZwNoviceGuideMng.Instance.OnButtonCheck(gameObject.name))
                {
                    ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
                }
            }

            // SendMessage calls the OnXxxPageShow method named after the page type, such as
            // OnBeiBaoPageShow for the bag tab, so those method names must match the enum names.
            SendMessage("On" + curType.ToString() + "PageShow");
        }

        private void OnTurnPage(GameObject btn)
        {
            // Moves one page left or right from the centered CardBag number. If the target page
            // does not exist, nothing moves.
            UICenterOnChild coc = m_uiDemonCardPanel.GetComponent<UICenterOnChild>();
            if (coc.centeredObject == null)
            {
                return;
            }
            int nCenteredObjectIndex = int.Parse(coc.centeredObject.name.Substring(7));
            if (btn.name == "Button_Zuo")
            {
                Transform trans = m_uiDemonCardPanel.FindChild(string.Format("CardBag{0}", nCenteredObjectIndex - 1));
                if (trans != null)
                {
                    coc.CenterOn(trans);
                }
            }
            else if (btn.name == "Button_You")
            {
                Transform trans = m_uiDemonCardPanel.FindChild(string.Format("CardBag{0}", nCenteredObjectIndex + 1));
                if (trans != null)
                {
                    coc.CenterOn(trans);
                }
            }
        }

        private void OnJinYuanBaoClick(GameObject btn)
        {
            // Opens the recharge window unless it is already open.
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }
       
        private void OnAddMoney(GameObject kGameObject)
        {
            // Opens the quick buy flow for money.
            QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY);
        }

        // 内部功能

        // 挑战界面显示
        private void OnTiaoZhanPageShow()
        {
            // Reached through SendMessage from OnPageToggleClick; reloads the challenge panel with
            // its card view.
            UpdateTiaoZhanPanel(true);
        }

        // 碎片界面显示
        private void OnSuiPianPageShow()
        {
        }

        // 背包界面显示
        private void OnBeiBaoPageShow()
        {
            // Reached through SendMessage from OnPageToggleClick; rebuilds the bag list.
            UpdateBeiBaoPanel();
        }

        private void UpdateHuaMoModel()
        {
            // Removes any shown model and stores the equipped demon in m_Item for
            // OnLoadEntityFinished, then starts the load. With no equipped demon, nothing loads.
            ClearHuaMoModel();
            m_Item = m_DemonMgr.CurrentDemon;
            LoadHuaMoModel( m_Item );
        }

        //删除界面上的化魔模型
        private void ClearHuaMoModel()
        {
            Transform t = m_BeiBaoPanel.FindChild("MGToDemonName");
            if (null != t)
            {
                // Uses DestroyImmediate so the old model is gone before a new one with the same
                // name is added.
                DestroyImmediate(t.gameObject);
            }
        }

        // 拖拽完成时 需要修改Toggle的选中状态
        private void OnDragFinished()
        {
            Transform trans = m_SuiPianPanel.FindChild("Panel_Suipian/GameObject");
            // Takes the centered child's name after its first ten characters as a 1-based page, so
            // GameObject1 becomes index 0. Only the matching one of the two dot toggles is
            // selected.
            uint uSelectedCardIndex = Convert.ToUInt32(trans.GetComponent<UICenterOnChild>().centeredObject.name.Substring(10)) - 1;
            for (int i = 0; i < 2; i++)
            {
                GameObject go = m_SuiPianPanel.FindChild("Panel_Dou/Toggle" + (i + 1)).gameObject;
                //改变相应的Toggle状态为选中
                go.GetComponent<UIToggle>().value = (uint)i == uSelectedCardIndex ? true : false;
            }
        }

        private void LoadHuaMoModel(Item item )
        {
            // The Sprite child shows only when there is a model to load. Loading is asynchronous
            // and finishes in OnLoadEntityFinished.
            m_BeiBaoPanel.FindChild("Sprite").gameObject.SetActive(item != null);
            if (item != null)
            {
                string monsterHag = item.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                List<string> temlatelist = new List<string>();
                temlatelist.Add(monsterHag);
                Singleton<UIModelHelper>.Instance.LoadEntityModel(temlatelist, OnLoadEntityFinished);
            }
        }

        /// <summary>
        /// 根据ID判断化魔卡牌是否装备
        /// </summary>
        /// <param name="uID"></param>
        /// <returns></returns>
        private bool IsEquipedHuaMoFromID(ulong uID)
        {
            // Returns true when the bag page holds an item with this guid. Returns false when it
            // does not, or when the page is absent.
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)kitPageType.demonPage);
            if (page != null)
            {
                Item item = page.GetItem(uID);
                if (item != null)
                    { return true;}
                return false;
            }
            return false;
        }
    }
}
