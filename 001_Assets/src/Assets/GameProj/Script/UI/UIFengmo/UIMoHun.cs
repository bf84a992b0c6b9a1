/*
 * Runs a tabbed Unity UI window: Init finds nodes under "Camera/Anchor", builds the page list,
 * wires tab toggles and buttons, and hands the shared list, info and tips panels to the pages that
 * use them. Tab clicks and SwitchToPage go through ChangePage, which hides the current page and
 * shows the new one, so only one page is shown at a time and m_CurPage records it. Player
 * attribute and bag events refresh the currency labels and the red dot on Toggle_5. LoadProtrait
 * queues model names and Update renders one model per frame into cached RenderTextures before
 * calling the request's callback. OnDestroy undoes the Init subscriptions and frees the textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMoHun : UILogicBase
    {
        public const int HeadPageGroupID = 100; //页签ToggleGroup值
        public const string EFFECT_ZUOJIANTOU_PATH = "Effects/UI/UIFengmo/Effect_ChuanCheng_ZuoJianTou.zwres";
        public const string EFFECT_YOUJIANTOU_PATH = "Effects/UI/UIFengmo/Effect_ChuanCheng_YouJianTou.zwres";
        public const string EFFECT_PINZHI_UPGRADE_PATH = "Effects/UI/UIFengmo/Effect_UI_PinZhiTiSheng_Root_001.zwres";
        public const string EFFECT_PINZHI_UPGRADE_002_PATH = "Effects/UI/UIFengmo/Effect_UI_PinZhiTiSheng_002.zwres";
        public const string EFFECT_SHUAXIN_EFFECT = "Effects/UI/UIFengmo/ShuaXin_01.zwres";
        public const string EFFECT_BUILD_EFFECT = "Effects/UI/UIFengmo/Effect_UI_MoChongHeCheng_001.zwres";
        public const string EFFECT_LOOP_EFFECT = "Effects/UI/UIFengmo/Effect_UI_ShuaXin_Loop.zwres";
        public const string EFFECT_HECHENG_TOGGLE_PATH = "Effects/UI/UIFengmo/Effect_UI_PinZhiXuanZe_001.zwres";
        public const string EFFECT_HECHENG_KAPAI_PATH = "Effects/UI/UIFengmo/Effect_UI_HeChengSuiPian_001.zwres";
        public static string assetUrl = "UI/UIFengmo.zwres";
        public float HechengCardStartTime = 0.8f;      // 摩魂材料卡片飞入FlyIn动画播放开始时间
        public float HechengCardStopTime = 3f;         // 摩魂材料卡片飞入FlyIn动画播放结束时间
        public float HechengLoopStartTime = 0f;        // 摩魂材料卡片Loop动画播放开始时间
        public float HechengLoopStopTime = 2.4f;       // 摩魂材料卡片Loop动画播放结束时间
        public float HechengMoveStartTime = 2f;        // 摩魂材料卡片Move动画播放开始时间

        public float m_erDuoTopY = 3;
        public float m_erDuoBottomY = -5;

        public UIMoHunShengJi ShengJi
        {
            get { return m_ShengJi;}
        }      
        public UIMoHunPinZhi PinZhi
        {
            get { return m_PinZhi;}
        }
        public UIMoHunLieBiao LieBiao
        {
            get { return m_LieBiao;}
        }
        public UIMoHunXinXi XinXi
        {
            get { return m_XinXi;}
        }
        public UIMoHunHuoQu HuoQu
        {
            get { return m_HuoQu;}
        }
        public UIMoHunQuZhu QuZhu
        {
            get { return m_QuZhu;}
        }
        public UIMoHunMoChongList MoChongList
        {
            get { return m_MoChongList;}
        }
        public UIMoHunTongYongTips TongYongTips
        {
            get { return m_TongYongTips;}
        }

        public delegate void MainBtnClickedFunction(GameObject btn);
        public delegate void OnLoadProtraitFinishedFunction(List<string> strHagList, List<object> args);

        /// <summary>
        /// Per-page button registration; Init creates one per page with BindTabBtn set to that
        /// page's tab toggle and style Button_None.
        /// </summary>
        public class MainBtnData
        {
            public MoHunMainBtnStyle BtnStyle;
            public MainBtnClickedFunction BtnClicked;
            public GameObject BindTabBtn;
        }

        /// <summary>
        /// One queued portrait request: HagList stays intact and is what the callback receives,
        /// while CurHagList is the work list that Update consumes name by name once Loaded is set.
        /// </summary>
        public class LoadProtraitData
        {
            public List<string> HagList = new List<string>();
            public List<string> CurHagList = new List<string>();
            public OnLoadProtraitFinishedFunction Callback;
            public List<object> Args;
            public bool Loaded = false;
        }

        /// <summary>
        /// Indexed by (int)MoHunPages, so the order of this list must match the enum numbering that
        /// ChangePage and ProcessCareEvent rely on.
        /// </summary>
        private List<MoHunWindowBase> m_Pages;
        private Transform m_Panel_Root;
        private Transform m_Panel_YeQian;
        private Transform m_MainBtnBackground;
        private Transform m_TransformZheDang;
        private UILabel m_LabelMoney;
        private UILabel m_LabelSilver;
        private UILabel m_LabelGold;
        /// <summary>
        /// Max is the "no page shown yet" value, so the first ChangePage has nothing to hide.
        /// </summary>
        private MoHunPages m_CurPage = MoHunPages.Max;
        //子界面
        private UIMoHunLieBiao m_LieBiao = new UIMoHunLieBiao();
        private UIMoHunShengJi m_ShengJi = new UIMoHunShengJi();
        private UIMoHunPinZhi m_PinZhi = new UIMoHunPinZhi();
        private UIMoHunHuoQu m_HuoQu = new UIMoHunHuoQu();
        private UIMoHunChuanCheng m_ChuanCheng = new UIMoHunChuanCheng();
        private UIMoHunXinXi m_XinXi = new UIMoHunXinXi();
        private UIMoHunQuZhu m_QuZhu = new UIMoHunQuZhu();
        private UIMoHunMoChongList m_MoChongList = new UIMoHunMoChongList(); // 摩宠列表
        private UIMoHunTongYongTips m_TongYongTips = new UIMoHunTongYongTips(); 
        private UIMoHunZhuangBei m_ZhuangBei = new UIMoHunZhuangBei();
        private UIMoHunBeiBao m_BeiBao = new UIMoHunBeiBao();
        private UIMoHunHeCheng m_HeCheng = new UIMoHunHeCheng();

        /// <summary>
        /// Keyed by page; the tab toggle stored here is what SwitchToPage turns on.
        /// </summary>
        private Dictionary<MoHunPages, MainBtnData> m_RegistMainBtnMap = new Dictionary<MoHunPages, MainBtnData>();
        /// <summary>
        /// Every object in this map is hidden by OnChangePageBefore on each page change.
        /// </summary>
        private Dictionary<MoHunMainBtnStyle, GameObject> m_MainBtnMap = new Dictionary<MoHunMainBtnStyle, GameObject>();
        /// <summary>
        /// Rendered portraits keyed by model name; the window owns these textures and releases them
        /// in OnDestroy.
        /// </summary>
        private Dictionary<string,RenderTexture> m_mgBodyPortraitMap = new Dictionary<string, RenderTexture>();
        /// <summary>
        /// FIFO of portrait requests; only the head request is worked on, so later requests wait
        /// until it finishes.
        /// </summary>
        private List<LoadProtraitData> m_LoadProtraitQueue = new List<LoadProtraitData>();
        /// <summary>
        /// Guards Init so that Start and outside callers run it at most once.
        /// </summary>
        private bool m_inited = false;

        void Awake()
        {

        }
        // Use this for initialization
        void Start()
        {
            // Init runs between the base class's ChangeUi and BeginUi calls, so the nodes and
            // handlers exist before the window begins.
            ChangeUi(typeof(UIMoHun));

            Init();

            BeginUi(this.gameObject);
        }

        public void Init()
        {
            //防止开始动画重播
            if(m_inited)
            {
                // Running Init twice would also throw from m_RegistMainBtnMap.Add, because the
                // page keys would already be present, and would attach every click and player-data
                // handler a second time.
                return;
            }
            
            m_inited = true;

            m_MainBtnMap = new Dictionary<MoHunMainBtnStyle, GameObject>();

            // Pages are picked by index, so position 0 is the page for MoHunPages value 0,
            // position 1 for value 1, and so on.
            m_Pages = new List<MoHunWindowBase>()
            {
                m_ZhuangBei, m_BeiBao, m_ShengJi, m_PinZhi, m_HeCheng
            };

            // Every node lookup below is relative to this anchor; a missing path makes FindChild
            // return null and the chained call throw.
            m_Panel_Root = transform.FindChild("Camera/Anchor");

            //主界面节点
            m_Panel_YeQian = m_Panel_Root.FindChild("Panel_Yeqain");
            
            m_LabelMoney = m_Panel_Root.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            m_LabelSilver = m_Panel_Root.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();
            m_LabelGold = m_Panel_Root.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Label").GetComponent<UILabel>();
            m_TransformZheDang = m_Panel_Root.FindChild("Panel_ZheDang");

            // The plus button on the coin display opens quick-buy, and the one on the third
            // resource opens the recharge window.
            var amt = m_Panel_Root.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject;
            UIEventListener.Get(amt).onClick += OnAddMoney;

            var jys = m_Panel_Root.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Tili_Di/Image Button").gameObject;
            UIEventListener.Get(jys).onClick += OnJinYuanBaoClick;

            var beijingnode = m_Panel_Root.FindChild("Panel_Di/Sprite_Beijing");
            // Gives the background a 2048 by 2048 collider so clicks on empty areas land on it,
            // and moves it to local z 300.
            var boxcollider = beijingnode.gameObject.AddComponent<BoxCollider>();
            boxcollider.size = new Vector3(2048, 2048, 0);
            beijingnode.localPosition = new Vector3(beijingnode.localPosition.x, beijingnode.localPosition.y, 300f);

            //关闭按钮
            UIEventListener.Get(m_Panel_Root.FindChild("Panel_Di/Image Button").gameObject).onClick += OnCloseBtnClicked;
            
            //帮助按钮打开
            UIEventListener.Get(m_Panel_Root.FindChild("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick =
                (go) =>
                {
                    // Opening help also scrolls its label view back to the start; these handlers
                    // are assigned with = rather than +=, so they replace any earlier onClick.
                    m_Panel_Root.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                    m_Panel_Root.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
                };
            //帮助按钮关闭
            UIEventListener.Get(m_Panel_Root.FindChild("Panel_Bangzhu/Button").gameObject).onClick =
                (go) =>
                {
                    m_Panel_Root.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
                };

            // Fills the three currency labels once; later changes arrive through AttributeChanged.
            SetPlayerResource("gold", m_LabelGold);
            SetPlayerResource("money", m_LabelMoney);
            SetPlayerResource("silver", m_LabelSilver);

            //子页面的初始化
            for (int i = 0; i < (int)MoHunPages.Max; i++)
            {
                // Each page's node is found by the enum member name, so MoHunPages names must
                // match the "Panel_" node names in the prefab.
                GameObject page = m_Panel_Root.FindChild(@"Panel_" + (MoHunPages)i).gameObject;
                m_Pages[i].Init(gameObject ,page);
                m_Pages[i].InitMoHunObject(this);


                // Toggles are numbered from 1, so page i is bound to "Toggle_" + (i + 1), which
                // OnClickPages parses back to i.
                GameObject tog = m_Panel_YeQian.FindChild(@"Toggle_" + (i+1)).gameObject;
                UIEventListener.Get(tog).onClick += OnClickPages;
                // Sharing group 100 makes the tab toggles mutually exclusive, so turning one on
                // turns the others off.
                tog.GetComponent<UIToggle>().group = HeadPageGroupID;

                MainBtnData mdata = new MainBtnData();
                mdata.BindTabBtn = tog;
                mdata.BtnStyle = MoHunMainBtnStyle.Button_None;
                // Add throws on a duplicate key, which is one reason Init must not run twice.
                m_RegistMainBtnMap.Add((MoHunPages)i, mdata);
                m_Pages[i].Start();
            }

            //摩宠列表的初始化
            Transform panelMochong = m_Panel_Root.FindChild("Panel_MochongList");
            // The list panel is shared by the pages handed it below rather than owned by any one
            // page.
            m_MoChongList.Init(gameObject, panelMochong.gameObject);
            m_MoChongList.Start();
            m_MoChongList.InitMoHunObject(this);

            m_ZhuangBei.SetMoChongList(m_MoChongList);
            m_ShengJi.SetMoChongList(m_MoChongList);
            m_PinZhi.SetMoChongList(m_MoChongList);

            m_TongYongTips.InitMoHunObject(this);

            //卡牌信息的初始化
            Transform panelCard = m_Panel_Root.FindChild("Panel_Kapaixinxi");
            // One info panel is shared by four pages, and ProcessCareEvent forwards events to it
            // on top of the current page.
            m_XinXi.Init(gameObject,panelCard.gameObject);
            m_XinXi.Start();

            m_ZhuangBei.SetXinXiPanel(m_XinXi);
            m_HeCheng.SetXinXiPanel(m_XinXi);
            m_ShengJi.SetXinXiPanel(m_XinXi);
            m_PinZhi.SetXinXiPanel(m_XinXi);

            Transform panelTips = m_Panel_Root.FindChild("Panel_TongyongTips");
            m_TongYongTips.Init(gameObject, panelTips.gameObject);
            m_TongYongTips.Start();

            Transform panelTunshi = m_Panel_Root.FindChild("Panel_TunshiList");
            // The upgrade page gets an extra node as its selection window.
            m_ShengJi.InitSelectedWindow(panelTunshi.gameObject);

            // These three subscriptions are removed in OnDestroy; without that, player data would
            // keep calling into a destroyed window.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;

            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += RemoveItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += ObtainItem;

            GameClient.Instance.SelfPlayer.IMagicGhostMgr.OnWindowShow();

            // 打开界面，设置默认界面
            SwitchToPage(MoHunPages.ZhuangBei);
            // Passing null makes ShowRedPoint treat the call as a chip change, so the red dot is
            // evaluated once on open.
            ShowRedPoint(null);
        }

        // Update is called once per frame
        void Update()
        {
            // Drives each page's per-frame work, since pages receive Update only from here.
            for (int i = 0; i < (int)MoHunPages.Max; i++)
            {
                m_Pages[i].Update();
            }

            // Handles at most one model name per frame from the head request, spreading rendering
            // cost over several frames.
            if (m_LoadProtraitQueue.Count > 0)
            {
                if(m_LoadProtraitQueue[0].Loaded)
                {
                    // When the work list empties, the else branch finishes the request; a name
                    // already in the cache is skipped without rendering.
                    if(m_LoadProtraitQueue[0].CurHagList.Count > 0)
                    {
                        // Example: a request for ["a","b"] with "a" already cached drops "a" this
                        // frame, renders "b" the next, and fires the callback on the frame after
                        // that.
                        if (m_mgBodyPortraitMap.ContainsKey(m_LoadProtraitQueue[0].CurHagList[0]))
                        {
                            m_LoadProtraitQueue[0].CurHagList.RemoveAt(0);
                        }
                        else
                        {
                            // If the model object is not available yet, the name stays at the head
                            // and is tried again next frame.
                            GameObject gEntity = Singleton<UIModelHelper>.Instance.GetEntityGameObject(m_LoadProtraitQueue[0].CurHagList[0]);
                            if (null != gEntity)
                            {
                                // Moves the model far off the visible area before it is rendered
                                // into the texture.
                                gEntity.transform.localPosition = new Vector3(0, 100000, 0);
                                // A fixed 200 by 200 texture with a 24-bit depth buffer is created
                                // for each name and kept until OnDestroy.
                                RenderTexture renTex = new RenderTexture(200, 200, 24, RenderTextureFormat.Default);
                                RenderToTexture.RenderBodyPortrait(gEntity, renTex);
                                m_mgBodyPortraitMap.Add(m_LoadProtraitQueue[0].CurHagList[0], renTex);
                                //销毁
                                Destroy(gEntity);
                                m_LoadProtraitQueue[0].CurHagList.RemoveAt(0);
                            }
                        }
                    }
                    else
                    {
                        // The callback receives the full original name list, not the emptied work
                        // list, plus the caller's args.
                        m_LoadProtraitQueue[0].Callback(m_LoadProtraitQueue[0].HagList, m_LoadProtraitQueue[0].Args);
                        m_LoadProtraitQueue.RemoveAt(0);
                    }
                }
            }

            m_BeiBao.Update();

      
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        public void OnDisable()
        {
        }

        public void OnDestroy()
        {
            // SelfPlayer may be gone by the time the window is destroyed, so unsubscribing is
            // guarded.
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;

                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= RemoveItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= ObtainItem;

                GameClient.Instance.SelfPlayer.IMagicGhostMgr.OnWindowHide();
            }

            //主动调用某些界面的OnDestroy()函数。
            m_XinXi.OnParentClose();
            for (int i = 0; i < m_Pages.Count; ++i )
            {
                m_Pages[i].OnParentClose();
            }

            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.IMagicGhostMgr.OnWindowHide();
            }

            //销毁创建的RenderTexture
            foreach (var kv in m_mgBodyPortraitMap)
            {
                // RenderTextures are native resources that are not freed with the dictionary, so
                // each one is released and destroyed explicitly.
                kv.Value.Release();
                kv.Value.DiscardContents();
                Destroy(kv.Value);
            }
            m_mgBodyPortraitMap.Clear();

            //释放无用资源
            ResMgr.instance.UnLoadUnusedRes();
        }

        public void OnEnable()
        {
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void SetPlayerResource(string sAttributeDefine, UILabel kLabel)
        {
            // Reads the attribute as an unsigned 64-bit value and formats it for display through
            // ProduceLargeNumberString.
            ulong value = GameClient.Instance.SelfPlayer.Data.GetAttribute(sAttributeDefine).AttributeValue.AsULong();
            kLabel.text = MiscUtils.ProduceLargeNumberString(value);
        }

        /// <summary>
        /// 属性变化事件
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="preVariable"></param>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Only the three currencies and the challenge-count attribute are acted on; other
            // attribute names are ignored.
            switch (attribute.GetAttributeName())
            {
                case "money":
                    SetPlayerResource("money", m_LabelMoney);
                    break;
                case "silver":
                    SetPlayerResource("silver", m_LabelSilver);
                    break;
                case "gold":
                    SetPlayerResource("gold", m_LabelGold);
                    break;
                case "mgchallengetimes":
                    RefreshRedPoint();
                    break;
            }
        }

        /// <summary>
        /// 获得物品事件
        /// </summary>
        /// <param name="item"></param>
        private void ObtainItem(Item item)
        {
            ShowRedPoint(item);
        }

        /// <summary>
        /// 丢弃物品删除物品事件
        /// </summary>
        /// <param name="item"></param>
        private void RemoveItem(Item item)
        {
            ShowRedPoint(item);
        }

        /// <summary>
        /// 是否显示主菜单红点
        /// </summary>
        /// <param name="item"></param>
        private void ShowRedPoint(Item item)
        {
            // A null item counts as a chip, so the red-dot check runs; for a real item it runs
            // only when the itemtype is chip or skill.
            int itemType = item != null ? item.GetAttribute("itemtype").AttributeValue.AsInt() : (int)MyItemType.ITEM_MAGICCHIP;
            if (itemType == (int)MyItemType.ITEM_MAGICCHIP || itemType == (int)MyItemType.ITEM_SKILL)
            {
                bool show = GameClient.Instance.SelfPlayer.IMagicGhostMgr.IsShowRedPoint();
                // Whether the dot shows is decided by the manager; this only toggles the Sprite
                // under Toggle_5.
                m_Panel_YeQian.FindChild("Toggle_5/Sprite").gameObject.SetActive(show);
            }
        }

        public Transform GetYeQianToggle(int nIndex)
        {
            // nIndex is 1-based like the toggle names, so page 0's tab is GetYeQianToggle(1);
            // returns null when no such child exists.
            Transform tra = m_Panel_YeQian.FindChild("Toggle_" + nIndex);
            if (tra != null)
            {
                return tra;
            }

            return null;
        }

        public void RegistMainBtn(MoHunPages page, MoHunMainBtnStyle btnStyle, MainBtnClickedFunction callback)
        {
            // An existing entry is updated in place so its BindTabBtn is kept; entries created in
            // the else branch have no tab toggle.
            if (m_RegistMainBtnMap.ContainsKey(page))
            {
                m_RegistMainBtnMap[page].BtnStyle = btnStyle;
                m_RegistMainBtnMap[page].BtnClicked = callback;
            }
            else
            {
                var info = new MainBtnData { BtnStyle = btnStyle, BtnClicked = callback };
                m_RegistMainBtnMap.Add(page, info);
            }
        }

        public void RefreshPageBtn()
        {
        }

        public void EnableZheDang()
        {
            m_TransformZheDang.gameObject.SetActive(true);
        }

        public void DisableZheDang()
        {
            m_TransformZheDang.gameObject.SetActive(false);
        }

        public RenderTexture GetBodyGetPortrait(string strHag)
        {
            // Returns null until Update has rendered that name, so callers should read it after
            // their LoadProtrait callback has fired.
            if(m_mgBodyPortraitMap.ContainsKey(strHag))
            {
                return m_mgBodyPortraitMap[strHag];
            }
            return null;
        }

        public void LoadProtrait(List<string> strHagList, OnLoadProtraitFinishedFunction callback, List<object> args = null)
        {
            // Names are copied into the request, so later changes to the caller's list do not
            // affect it.
            LoadProtraitData data = new LoadProtraitData();
            data.HagList.AddRange(strHagList);
            data.Callback = callback;
            data.Args = args;
            m_LoadProtraitQueue.Add(data);
            // The loader's completion is matched to a request by queue order in
            // OnLoadEntityProtraitFinished, not by the names it reports.
            Singleton<UIModelHelper>.Instance.LoadEntityModel(strHagList, OnLoadEntityProtraitFinished);
        }

        public void OnLoadEntityProtraitFinished(List<string> entityNameList)
        {
            // Takes the earliest request not yet marked loaded, so completions are assumed to
            // arrive in the order LoadProtrait was called.
            LoadProtraitData data = m_LoadProtraitQueue.Find(d => !d.Loaded);
            if(data != null)
            {
                data.Loaded = true;
                // Filling the work list is what lets Update start rendering this request.
                data.CurHagList.AddRange(data.HagList);
            }
        }

        public void ProcessCareEvent(object[] para)
        {
            // para[0] must be a boxed int event id and para[1] a ToggleNetworkEventData, or the
            // casts throw.
            MGNetEventID nEventID = (MGNetEventID)((int)para[0]);
            ToggleNetworkEventData msg = (ToggleNetworkEventData)para[1];
            //分别分发给子页面
            m_Pages[(int)m_CurPage].ProcessCareEvent(nEventID, msg);
            m_XinXi.ProcessCareEvent(nEventID, msg);
        }

        public void SwitchToPage(MoHunPages page)
        {
            // Setting the toggle's value does not go through its click listener, so ChangePage is
            // called directly afterwards.
            m_RegistMainBtnMap[page].BindTabBtn.GetComponent<UIToggle>().value = true;
            ChangePage(page);
        }

        public void PlayEffect(string sEffectPath, GameObject kNode, bool bIsPlay = true)
        {
            // Passes no callback, so the effect is only shown or hidden.
            PlayEffect(sEffectPath, kNode, null, bIsPlay);
        }

        public void PlayEffect(string sEffectPath, GameObject kNode, Vector3 vLocalScale, int nRenderQ = 4000, bool bIsPlay = true)
        {
            // The callback reads kNode's first child rather than its argument, so it works both
            // for an effect already attached (argument null) and for one just loaded.
            PlayEffect(sEffectPath, kNode, go => {
                if (kNode != null && kNode.transform.childCount > 0)
                {
                    kNode.transform.GetChild(0).localScale = vLocalScale;

                    // A value of 0 or less leaves the render queues as they are; the default 4000
                    // is applied to every UIRenderQueue under kNode.
                    if (nRenderQ > 0)
                    {
                        UIRenderQueue[] queues = kNode.transform.GetComponentsInChildren<UIRenderQueue>();
                        for (int i = 0; i < queues.Length; i++)
                        {
                            queues[i].renderQueue = nRenderQ;
                        }
                    }
                }
            }, bIsPlay);
        }

        public void PlayEffect(string sEffectPath, GameObject kNode,  System.Action<GameObject> callback,bool bIsPlay = true)
        {
            // A null node does nothing and the callback is not called.
            if(kNode != null)
            {
                if(kNode.transform.childCount > 0)
                {
                    // A node that already has a child is treated as holding the loaded effect;
                    // switching it off and on restarts it instead of loading again.
                    if(bIsPlay)
                    {
                        kNode.transform.GetChild(0).gameObject.SetActive(false);
                        kNode.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        kNode.transform.GetChild(0).gameObject.SetActive(false);
                    }

                    if(callback != null)
                    {
                        // The callback gets null here because no new object was created.
                        callback(null);
                    }
                }
                else
                {
                    //加到kNode上
                    LoadEffect(sEffectPath,kNode, go => 
                    {
                        // Only this one effect path has its scale reset to one after loading.
                        if (sEffectPath == GameConfig.EFFECT_SHUAXIN_PATH)
                        {
                            go.transform.localScale = Vector3.one;
                        }

                        go.SetActive(bIsPlay);
                        if (callback != null)
                        {
                            callback(go);
                        }
                    });
                }
            }

        }

        public void PlayPinZhiUpgradeEffect(bool bSuccess)
        {
            PinZhi.UpgradeResultRet(bSuccess);
        }

        public void OpenMoHunTab(MoHunPages mhPage)
        {
            // The switch happens 0.1 seconds of scaled game time later, through the coroutine
            // below.
            StartCoroutine( OpenMoHunTabLater(mhPage));
        }

        IEnumerator OpenMoHunTabLater(MoHunPages mhPage)
        {
            // Because WaitForSeconds follows Time.timeScale, a timescale of 0 holds the switch
            // back until time runs again.
            yield return new WaitForSeconds(0.1f);
            SwitchToPage(mhPage);
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="fWaitTime"></param>
        /// <param name="gMoveObject"></param>
        /// <param name="vTargetPos"></param>
        /// <returns></returns>
        public IEnumerator PlayMoveEffect(float fWaitTime, GameObject gMoveObject, Vector3 vTargetPos)
        {
            //等待时间
            yield return new WaitForSeconds(fWaitTime);
            // This coroutine must be started by the caller with StartCoroutine; after the wait it
            // hides the object's LoopEffect child and animates it.
            if (gMoveObject != null)
            {
                gMoveObject.transform.FindChild("LoopEffect").gameObject.SetActive(false);
                //移动动画
                iTween.MoveTo(gMoveObject, iTween.Hash(new object[] { 
                    "time", 1.2f,
                    "position", vTargetPos,
                    "easetype", iTween.EaseType.easeOutCubic,
                    "oncomplete", "DestroyGameObject",
                    "oncompletetarget", this.gameObject,
                    "oncompleteparams", gMoveObject}));

                // Runs alongside the 1.2 second move, shrinking the object to a fifth of its size
                // while iTween's MoveTo calls DestroyGameObject on this window when done.
                iTween.ScaleTo(gMoveObject, iTween.Hash(new object[] { "time", 1.2f,
                    "scale", new Vector3(0.2f,0.2f,0.2f),
                    "easyType", iTween.EaseType.easeOutCubic }));
            }
            else
                GameClient.Instance.StopCoroutine("MoveToAPlayMoveEffectnimation");
        }


        private void ChangePage(MoHunPages curPage)
        {
            // Out-of-range pages are ignored, and the next check makes reselecting the current
            // page do nothing, so pages are not hidden and reshown.
            if ((int)curPage < 0 || (int)curPage >= (int)MoHunPages.Max)
            {
                return;
            }

            if (curPage == m_CurPage)
            {
                return;
            }

            OnChangePageBefore();

            // Skips Hide when m_CurPage is still Max, which happens on the first switch from Init.
            if ((int)m_CurPage >= 0 && (int)m_CurPage < (int)MoHunPages.Max)
            {
                m_Pages[(int)m_CurPage].Hide();
            }

            // m_CurPage is set before Show so that code run during Show already sees the new page.
            m_CurPage = curPage;
            m_Pages[(int)curPage].Show();

            OnChangePageAfter();
        }

        private void OnChangePageBefore()
        {
            // Buttons from the previous page are hidden before the new page is shown.
            foreach (var kv in m_MainBtnMap)
            {
                kv.Value.SetActive(false);
            }
        }

        private void OnChangePageAfter()
        {
            if (m_RegistMainBtnMap.ContainsKey(m_CurPage) &&
                m_MainBtnMap.ContainsKey(m_RegistMainBtnMap[m_CurPage].BtnStyle))
            {
            }
            RefreshRedPoint();
        }

        private void OnJinYuanBaoClick(GameObject btn)
        {
            // Opens recharge only if it is not already open, so repeated clicks do not stack
            // windows.
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }


        //增加金币
        private void OnAddMoney(GameObject kGameObject)
        {
            // The quick-buy call is made with the MONEY type.
            QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
        }

        private void OnMGMainBtnClick(GameObject btn)
        {
            if (m_RegistMainBtnMap.ContainsKey(m_CurPage))
            {
                // Runs the callback registered for the current page; it must have been set through
                // RegistMainBtn.
                m_RegistMainBtnMap[m_CurPage].BtnClicked(btn);
            }
        }

        private void OnCloseBtnClicked(GameObject btn)
        {
            GameClient.Instance.SelfPlayer.IMagicGhostMgr.CloseMoHunWindow();
        }

        private void OnClickPages(GameObject btn)
        {
            // Example: clicking "Toggle_3" splits into ["Toggle","3"], index 3, and selects page
            // 2; a name without a numeric second part throws.
            string[] fenGe = btn.name.Split('_');
            int index = int.Parse(fenGe[1]);
            ChangePage((MoHunPages)(index - 1));
        }

        private void SetHuoQuRefreshing(bool bShow)
        {
            // Forwards the flag to the HuoQu panel's Refreshing property.
            HuoQu.Refreshing = bShow;
            
        }

        void RefreshRedPoint()
        {
        }

        /// <summary>
        /// 摩魂成功消耗材料飞往上侧卡牌或者摩石
        /// </summary>
        /// <param name="go"></param>
        /// <param name="targetPos"></param>
        public void MoveToAnimation(GameObject go, Vector3 targetPos)
        {
            // The object itself is moved and later destroyed, not a copy.
            GameObject clone = go;
            Hashtable align = new Hashtable();
            align.Add("time", 0.6f);
            align.Add("position", targetPos);
            align.Add("easetype", "easeInCubic");
            // iTween calls the update and complete handlers by method name through messages, so
            // renaming onAnimationUpdate or DestroyGameObject breaks them.
            align.Add("onupdate", "onAnimationUpdate");
            align.Add("onstarttarget", this.gameObject);
            align.Add("onupdateparams", clone);
            // After 0.6 seconds of ease-in movement, iTween sends DestroyGameObject to this window
            // with the moved object as its argument.
            align.Add("oncomplete", "DestroyGameObject");
            align.Add("oncompletetarget", this.gameObject);
            align.Add("oncompleteparams", clone);
            iTween.MoveTo(clone, align);
        }

        private void onAnimationUpdate(GameObject clone)
        {
            // Compares local positions of the clone and the upgrade page's target node; once they
            // are under 0.01 apart the clone is hidden.
            float dis = Vector3.Distance(clone.transform.localPosition, ShengJi.m_ShengJiEffectTargetNode.gameObject.transform.localPosition);
            if (dis < 0.01f)
                clone.SetActive(false);
        }

        private void DestroyGameObject(GameObject go)
        {
            // A null or already-destroyed object is ignored, so repeated completion messages are
            // harmless.
            if (go != null)
            {
                NGUITools.Destroy(go);
                // This clears only the local parameter; callers still holding the reference see a
                // destroyed object.
                go = null;
            }
        }
    }
}
