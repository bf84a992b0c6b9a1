/*
 * Runs a 16-slot card-flipping activity window and its exchange sub-panel. Awake and Start find
 * the panels by child path and wire the click handlers. Clicking a face-down slot checks bag space
 * and the flip count, may ask the player to confirm a cost, then locks every slot and sends a flip
 * request through the activity object. Bag and attribute events feed results back: items on page
 * 11 are placed on slots by their itemindex and animated face up. Unused four-phase cards are
 * tallied by color and type into shared counters, which fill the six exchange labels and eight
 * indicators and gate the exchange and sell-all requests. Slot names carry state: "ToggleN" while
 * face down, the item guid once filled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using vallerel;


namespace AssemblyCSharp
{
    public class UIFourPhaseTurnCard : UILogicBase
    {
        public static string assetUrl = "UI/UISixiangcangbao.zwres";
        private Transform m_MainPanel; //主面板
        private Transform m_TurnCardPanel; //两面板切换的主面板
        private Transform m_ExchangePanel; //转化面板
        private Transform m_GainCardHint; //获得卡牌提示面板
        private Transform m_GainReward; //转换APN面板
        private GameObject m_FourPhaseExchangeButton; //兑奖按钮
        private GameObject m_AddGold; //增加金币
        private GameObject m_Confirm; //卡牌提示面板中的Button
        private GameObject m_Effect; //Effect
        private GameObject[] m_TurnCardToggle; //翻牌面板中卡牌图标盒子
        private GameObject[] m_ExchangeButton; //兑换面板中的按钮
        private GameObject[] m_FourPhaseToggle; //兑换面板中的卡牌图标盒子
        /// <summary>
        /// Holds only the atlas and sprite name copied from slot 1's Sprite_Di in Start, before any
        /// card is shown; RetrievedToggle copies them back when the board resets.
        /// </summary>
        private UISprite m_ToggleOriginICO = new UISprite(); //翻牌初始时(即无卡牌)卡牌图标信息
        private UILabel[] m_ExchangeLabel; //兑换面板中选项标签文本内容
        /// <summary>
        /// Every four-phase card placed on the flip board, used or not. AddItemToBag fills it,
        /// OnRemovedItem prunes it, and it is emptied only when the flip count returns to 0.
        /// ClearTempData leaves it alone because the exchange tallies are rebuilt from it on each
        /// refresh.
        /// </summary>
        private List<Item> m_AllFourPhaseCardList = new List<Item>(); //所有的四相卡牌
        private List<Item> m_WhitePhaseCardList = new List<Item>(); //未使用的白色四相卡列表
        private List<Item> m_BlackPhaseCardList = new List<Item>(); //未使用的黑色四相卡列表
        private List<Item> m_NoUsedPhaseCardList = new List<Item>(); //未使用的四相卡列表
        private List<GameObject> m_HaveItemGameObject = new List<GameObject>(); //存储已有卡片的翻牌的Gameobject列表
        private ActivityFourPhaseTurnCard m_ActivityFourPhaseTurnCard; //四相卡牌的活动
        private ActivityTables m_ActivityTable; //活动表格
        private StringTable m_StringTable; //字符表格
        private int m_nAnyBlackCard = 0; //黑色四相卡的总数
        private int m_nAnyWhiteCard = 0; //白色四相卡的总数
        /// <summary>
        /// Rises by 2 for every white/black pairing that shares a type, so it counts cards in such
        /// pairings rather than pairs; see SetExchangeLabel.
        /// </summary>
        private int m_nSamePhaseDiffentColor = 0; //相同阶段不同颜色四向卡的对数
        /// <summary>
        /// Set from the clicked slot's name and compared with each item's itemindex in
        /// AddItemToBag, so only the slot just flipped gets the reveal rotation and burst effect.
        /// </summary>
        private uint m_uCount = 0; //点击的卡牌序号(范围为1-16)
        private bool m_bIsPlayMove = false; //是否翻了动画
        /// <summary>
        /// Runs before Start, so the panel transforms, the activity object and both tables exist by
        /// the time Start wires handlers and first refreshes the board.
        /// </summary>
        private void Awake()
        {
            //查找相应的面板
            m_MainPanel = transform.FindChild("Camera/Anchor");
            m_TurnCardPanel = m_MainPanel.FindChild("Panel_1");
            m_ExchangePanel = m_MainPanel.FindChild("Panel_Duihuan");
            m_GainCardHint = m_MainPanel.FindChild("Panel_Fanpai");
            m_GainReward = m_MainPanel.FindChild("Panel_Huodekapai");
            m_ActivityFourPhaseTurnCard = (ActivityFourPhaseTurnCard) Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.FourPhaseTurnCard);
            m_ActivityTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            ChangeUi(typeof(UIFourPhaseTurnCard));
        }
        private void Start()
        {
            // One shared effect object serves every slot; ShowEffect moves it over whichever card
            // it is revealing.
            m_Effect = m_MainPanel.FindChild("Panel_Effect").gameObject; 
            //翻牌面板的切换功能实现
            m_FourPhaseExchangeButton = m_TurnCardPanel.FindChild("Button").gameObject; //兑换按钮
            UIEventListener.Get(m_FourPhaseExchangeButton).onClick += OnFourPhaseExchange;
            m_AddGold = m_TurnCardPanel.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject;
            UIEventListener.Get(m_AddGold).onClick += OnAddGold;
            UIEventListener.Get(m_TurnCardPanel.FindChild("Image Button_X").gameObject).onClick += OnCloseTurnCardPanel;

            //获得卡牌提示面板
            m_Confirm = m_GainCardHint.FindChild("Button_Tiaozhan").gameObject;
            UIEventListener.Get(m_Confirm).onClick += OnConfirmClicked;
            UIEventListener.Get(m_GainReward.FindChild("Button_Tiaozhan").gameObject).onClick += OnExchangeConfirmClicked;

            //翻卡功能的实现
            m_TurnCardToggle = new GameObject[16];
            for (int i = 0; i < m_TurnCardToggle.Length; i ++)
            {
                m_TurnCardToggle[i] = m_TurnCardPanel.FindChild("Kapai/Toggle" + (i + 1)).gameObject;
                m_TurnCardToggle[i].transform.FindChild("Checkmark/Sprite_Pinzhikuang").gameObject.SetActive(false);
                m_TurnCardToggle[i].transform.FindChild("Checkmark/Sprite_Di").gameObject.SetActive(false);
                m_TurnCardToggle[i].transform.FindChild("Checkmark").gameObject.SetActive(false);
                UIEventListener.Get(m_TurnCardToggle[i]).onClick += OnTurnCardClicked;
            
            }
            // Must run before any card is revealed, because it captures slot 1's untouched
            // Sprite_Di look for later resets.
            UISprite spriteCopy1 = m_TurnCardToggle[0].transform.FindChild("Checkmark/Sprite_Di").GetComponent<UISprite>();
            m_ToggleOriginICO.atlas = spriteCopy1.atlas;
            m_ToggleOriginICO.spriteName = spriteCopy1.spriteName;

            //兑换面板
            UIEventListener.Get(m_ExchangePanel.FindChild("Button_X").gameObject).onClick += OnExchangePanelClose;
            // Button and label n sit under Sprite(n+1), and the number after "Sprite" is what
            // OnExchangeClicked parses as the exchange type, so array index 0 to 5 lines up with
            // ExcangeRype 1 to 6.
            m_ExchangeButton = new GameObject[6];
            m_ExchangeLabel = new UILabel[6];
            for (int n = 0; n < m_ExchangeButton.Length; n ++)
            {
                m_ExchangeButton[n] = m_ExchangePanel.FindChild("Duihuanjiangli/Sprite" + (n + 1)  + "/Button").gameObject;
                m_ExchangeLabel[n] = m_ExchangePanel.FindChild("Duihuanjiangli/Sprite" + (n + 1) + "/Label3").GetComponent<UILabel>();
                UIEventListener.Get(m_ExchangeButton[n]).onClick += OnExchangeClicked;
            }
            // Indicators are Toggle11 to Toggle14 and Toggle21 to Toggle24, stored at index k +
            // 4*j; for example j=1, k=2 finds Toggle23 and stores it at 6.
            // SetExchangePanelCardShow matches the two digits against color and then type.
            m_FourPhaseToggle = new GameObject[8];
            for (int j = 0; j < 2; j ++)
            {
                for (int k = 0; k < 4; k ++)
                {
                    m_FourPhaseToggle[k + 4*j] = m_ExchangePanel.FindChild("Sixiang/Toggle" + (j + 1) + (k + 1)).gameObject;
                }
            }
            UIEventListener.Get(m_ExchangePanel.FindChild("Sixiang/Button").gameObject).onClick += AllSell;

            //玩家的属性变化
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += OnObtainItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += OnUpdateItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += OnRemovedItem;

            // The first UpdateTurnBag restores face-down slots when the flip count is 0 and
            // re-displays any cards already on page 11.
            SetPlayerResource();
            UpdateTurnBag();
            BeginUi(gameObject);
        }
        private void Update()
        {
        }
        //销毁事件
        private void OnDestroy()
        {
            // Handlers are detached only while player data still exists, since the event sources
            // are reached through it.
            if (GameClient.Instance.SelfPlayer.Data != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= OnObtainItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= OnUpdateItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= OnRemovedItem;
            }
        }
        //拥有的银两总数(包括金币折合的银两)
        private uint PlayerSliver()
        {
            // Adds gold and silver as uint values; in C#'s default unchecked context a total above
            // uint.MaxValue wraps around. OnTurnCardClicked compares this total with the flip
            // cost.
            uint gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt() ;
            uint silver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            return gold + silver;
        }
        //翻牌请求
        private void OnTurnCardClicked(GameObject go)
        {
            // A face-down slot is named "ToggleN", so Substring(6) gives N; for example "Toggle12"
            // gives 12. The number is stored before any check, so it changes even when the flip is
            // then refused. Filled slots are renamed to a guid and also have their collider off.
            m_uCount = uint.Parse(go.name.Substring(6));
            // A flip adds an item, so at least one free cell in the common bag is required before
            // anything else.
            int nFreeBagCellCount = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
            if (nFreeBagCellCount <= 0)
            {
                //弹出空间不足的提示信息
                UIMgr.instance.ShowToast(m_StringTable.GetString("BAG_SPACE_NOT_ENOUGH"));
                return;
            }
            // fourphasetimes is the number of flips already made. At 0 the flip is sent at once;
            // at 1 to 15 the next flip is priced by TurnCardCost(count + 1), so after 3 flips the
            // 4th flip's cost is checked; any larger value does nothing here.
            uint HavedTurnedCardCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("fourphasetimes").AttributeValue.AsUInt();
            if (HavedTurnedCardCount <= 15 && HavedTurnedCardCount > 0)
            {
                //收费翻牌
                uint uCost = m_ActivityTable.FourPhaseTurnCardCfg.TurnCardCost(HavedTurnedCardCount + 1);
                if (PlayerSliver() >= uCost)
                {
                    // The request goes out only through the alert's callback, that is, after the
                    // player confirms.
                    UIMgr.instance.CallAlertWindow(string.Format(m_StringTable.GetString("TURN_CARD_COST"), uCost), SendTurnCardRequest, null);
                }
                else
                {
                    UIMgr.instance.CallAlertWindow(m_StringTable.GetString("GOLD_EMTY"), null, true);
                }
            }
            else if (HavedTurnedCardCount == 0)
            {
                //发送翻牌请求
                SendTurnCardRequest();
            }
        }
        //发送翻牌请求
        private void SendTurnCardRequest()
        {
            // Every slot loses its click handler and collider until the response arrives, so no
            // second flip can be requested meanwhile; DelayShowTurnUpCardRespond restores them.
            for (int i = 0; i < m_TurnCardToggle.Length; i++)
            {
                UIEventListener.Get(m_TurnCardToggle[i]).onClick -= OnTurnCardClicked;
                m_TurnCardToggle[i].GetComponent<BoxCollider>().enabled =false;
            }
            // Set immediately before the request, as in SendExchangeRequest; the gained card is
            // then presented by the hint panel in DelayShowTurnUpCardRespond.
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            m_ActivityFourPhaseTurnCard.SendTurnCardRequest(m_uCount);
            // The exchange button is locked together with the slots and reopened by the same
            // response handler.
            UIEventListener.Get(m_FourPhaseExchangeButton).onClick -= OnFourPhaseExchange; //关闭兑换按钮
            m_FourPhaseExchangeButton.GetComponent<BoxCollider>().enabled = false; 
        }
        //翻牌响应
        public void OnFourPhaseTurnUpCardRespond(uint uItemID)
        {
            // Public entry for the flip response; the display is deferred into a coroutine that
            // waits one second before touching the UI.
            StartCoroutine(DelayShowTurnUpCardRespond(uItemID));
        }
        //延迟1秒展现获得的卡牌信息
        private IEnumerator DelayShowTurnUpCardRespond(uint uItemID)
        {
            yield return new WaitForSeconds(1f); //展现获得的卡牌信息，再刷新翻牌包
            // Fills the hint panel from the item template: the atlas and ico attributes give the
            // picture, and the name is prefixed with the color code for its itemcolor value.
            UISprite BackGround = m_GainCardHint.FindChild("Sprite").GetComponent<UISprite>();
            UILabel Label = m_GainCardHint.FindChild("Label2").GetComponent<UILabel>(); 
            Item GainItem = Singleton<ItemFactory>.Instance.GetItemTemplet(uItemID);
            if (m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardFlag(uItemID)) //判断是否是四相卡
            {
                m_bIsPlayMove = true;
            }
            else
            {
                m_bIsPlayMove = false;
            }
            //设置获得卡片的信息
            BackGround.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(GainItem.GetAttribute("atlas").AttributeValue.AsString());
            BackGround.spriteName = GainItem.GetAttribute("ico").AttributeValue.AsString();
            int ItemColor = GainItem.GetAttribute("itemcolor").AttributeValue.AsInt();
            Label.text = LabelColorType.GetLabelColorValue((LabelColor)ItemColor) + GainItem.GetAttribute("name").AttributeValue.AsString();
            m_GainCardHint.gameObject.SetActive(true);
            // Undoes the lock from SendTurnCardRequest. Every slot gets its handler back, and
            // filled slots then get a remove-then-add so they end with exactly one. Their collider
            // is turned back off, so only face-down slots stay clickable.
            for (int i = 0; i < m_TurnCardToggle.Length; i ++)
            {
                UIEventListener.Get(m_TurnCardToggle[i]).onClick += OnTurnCardClicked;
                m_TurnCardToggle[i].GetComponent<BoxCollider>().enabled = true;
                
            }
            for (int i = 0; i < m_HaveItemGameObject.Count; i++)
            {
                UIEventListener.Get(m_HaveItemGameObject[i]).onClick -= OnTurnCardClicked;
                UIEventListener.Get(m_HaveItemGameObject[i]).onClick += OnTurnCardClicked;
                m_HaveItemGameObject[i].GetComponent<BoxCollider>().enabled = false;
            }
            // Reopens the exchange button closed in SendTurnCardRequest.
            UIEventListener.Get(m_FourPhaseExchangeButton).onClick += OnFourPhaseExchange; //打开兑换按钮
            m_FourPhaseExchangeButton.GetComponent<BoxCollider>().enabled = true;         
        }
        //延迟一帧刷新翻牌背包
        private IEnumerator DelayUpdateTurnBag()
        {
            yield return 3;
            UpdateTurnBag();
        }
        //对话框上Button的事件
        private void OnConfirmClicked(GameObject go)
        {
            // Only hides the hint panel; the board was already updated through the bag events.
            m_GainCardHint.gameObject.SetActive(false);
        }
        //Effect的飞行轨迹回调函数
        private void onAnimationUpdate(GameObject clone)
        {
            if (Vector3.Distance(clone.transform.localPosition, m_FourPhaseExchangeButton.transform.localPosition) < 0.01f)
            {
                clone.SetActive(false);
            }
            if (Vector3.Distance(clone.transform.localPosition, m_FourPhaseExchangeButton.transform.localPosition) < 500f)
            {
                TweenScale.Begin(clone, 0.25f, new Vector3(0.1f, 0.1f, 0.1f));
            }
        }
        //销毁物体
        private void DestroyGameObject(GameObject go)
        {
            if (go != null)
            {
                NGUITools.Destroy(go);
                go = null;
            }
        }
        //物品事件
        //物品被删除的回调事件
        private void OnRemovedItem(Item item)
        {
            // Item type 16 marks the cards handled by this window. Removing one drops it from the
            // master list, and the tallies are recomputed without it; other removals change
            // nothing here.
            int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            if (itemType == 16)
            {
                m_AllFourPhaseCardList.Remove(item);
                UpdateExchangeBag();
            }
 
        }
        //物品属性改变的时间
        private void OnUpdateItem(Item item, Item oldItem)
        {
            // Refreshes the tallies on every item update, because they depend on each card's
            // itembeused attribute.
            UpdateExchangeBag();
        }
        //物品获得事件
        private void OnObtainItem(Item item)
        {
            // Type 16 items go through UpdateTurnBag, which places them on a slot and adds
            // four-phase cards to the master list; any other item only refreshes the exchange
            // tallies.
            int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            if (itemType == 16)
            {
                UpdateTurnBag();
            }
            else
            {
                UpdateExchangeBag();
            }
        }
        //1、更新背包(翻牌包和兑换包)
        //翻牌包的更新
        private void UpdateTurnBag()
        {
            // Page 11 holds the items laid out on the flip board. The reset runs before items are
            // re-added, and every item on the page is replayed through AddItemToBag on each call,
            // not only the new one.
            KitBagPage kitBagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(11u);
            if (kitBagPage != null)
            {
                List<Item> itemList = kitBagPage.GetPageItems();
                ResetFourPhaseBag();
                for (int i = 0; i < itemList.Count; i++)
                {
                    Item obtainItem = itemList[i];
                    AddItemToBag(obtainItem, m_TurnCardToggle);
                }
            }
        }
        //翻牌包的重置
        private void ResetFourPhaseBag()
        {
            // The board resets only when the flip count is 0; otherwise cards already shown stay
            // in place. Restoring the "ToggleN" names is what lets OnTurnCardClicked parse slot
            // numbers again.
            uint turnedCount = GameClient.Instance.SelfPlayer.Data.GetAttribute("fourphasetimes").AttributeValue.AsUInt();
            if (turnedCount == 0)
            {
                m_HaveItemGameObject.Clear();
                for (int i = 0; i < m_TurnCardToggle.Length; i++)
                {
                    RetrievedToggle(m_TurnCardToggle[i], "Toggle" + (i + 1));
                    m_AllFourPhaseCardList.Clear();

                }
            }
        }
        //添加物品进背包的同时播放的动画
        private void AddItemToBag(Item obtainItem, GameObject[] bag)
        {
           
            // itemindex is the 1-based slot number, so slot N maps to bag[N-1]; values outside
            // 1..bag.Length, including 0 and negatives, are skipped.
            int index = obtainItem.GetAttribute("itemindex").AttributeValue.AsInt();
            if (index <= 0 || index > bag.Length)
            {
                return;
            }
            // The Contains checks keep the repeated replays from UpdateTurnBag from adding the
            // same card or slot twice.
            if (m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardFlag(obtainItem.ID) && !m_AllFourPhaseCardList.Contains(obtainItem))
            {
                m_AllFourPhaseCardList.Add(obtainItem);
            }
            if (!m_HaveItemGameObject.Contains(bag[index - 1]))
            {
                m_HaveItemGameObject.Add(bag[index - 1]);
            }

            bool bIsFourPhaseCard = m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardFlag(obtainItem.ID);
            // Only the slot whose index equals the last clicked number gets the reveal rotation
            // and burst; other filled slots just show their face after the Background turn.
            bool bIsNeedRotation = index == m_uCount? true : false;
            StartCoroutine(ShowEffect(obtainItem, bag[index - 1], bIsFourPhaseCard, bIsNeedRotation));
            // Renaming the slot to the item guid and disabling its collider mark it as filled;
            // RetrievedToggle reverses both.
            bag[index - 1].name = obtainItem.ItemGuid.ToString();
            bag[index - 1].GetComponent<BoxCollider>().enabled = false;

        }
        //播放翻牌Effect
        private IEnumerator ShowEffect(Item kItem, GameObject kCard, bool bIsFourPhaseCard, bool bIsNeedRotation)
        {
            // The shared effect object is moved over the card, with local z forced to 0 so it lies
            // in the panel's plane.
            Vector3 kUIPosition = WorldToUIPOsiton(kCard);
            m_Effect.transform.position = kUIPosition;
            Vector3 kGestureLocalPosition=m_Effect.transform.localPosition;
            m_Effect.transform.localPosition = new Vector3(kGestureLocalPosition.x,kGestureLocalPosition.y,0.0f);
            GameObject kBackGround = kCard.transform.FindChild("Background").gameObject;
            GameObject kFourCard = kCard.transform.FindChild("Sprite").gameObject;
            GameObject kOther = kCard.transform.FindChild("Checkmark").gameObject;
            // For the first 0.3 s the Background turns edge-on, from 0 to 90 degrees about Y, and
            // is then hidden. A new TweenRotation component is added on each call.
            TweenRotation tweenRotation = kBackGround.AddComponent<TweenRotation>();
            tweenRotation.from = new Vector3(0, 0, 0);
            tweenRotation.to = new Vector3(0, 90.0f, 0);
            tweenRotation.duration = 0.3f;
            tweenRotation.PlayForward();
            yield return new WaitForSeconds(0.3f);
            kBackGround.SetActive(false);
            // Four-phase cards show their icon on the Sprite child; any other item uses the
            // Checkmark's background and quality frame, filled by SetItemIconAndQualityBox. On the
            // clicked slot the face turns from 90 back to 0 degrees, completing the flip.
            if (bIsFourPhaseCard)
            {
                kFourCard.GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(kItem.GetAttribute("atlas").AttributeValue.AsString());
                kFourCard.GetComponent<UISprite>().spriteName = kItem.GetAttribute("ico").AttributeValue.AsString();
                kFourCard.SetActive(true);
                if (bIsNeedRotation)
                {
                    TweenRotation tweenRotationFour = kFourCard.AddComponent<TweenRotation>();
                    tweenRotationFour.from = new Vector3(0, 90.0f, 0);
                    tweenRotationFour.to = new Vector3(0, 0, 0);
                    tweenRotationFour.duration = 0.3f;
                    tweenRotationFour.PlayForward();
                }
            }
            else
            {
                UISprite BackGround = kOther.transform.Find("Sprite_Di").GetComponent<UISprite>();
                UISprite Frame = kOther.transform.FindChild("Sprite_Pinzhikuang").GetComponent<UISprite>();
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(BackGround, Frame, kItem);
                kOther.SetActive(true);
                BackGround.gameObject.SetActive(true);
                Frame.gameObject.SetActive(true);
                if (bIsNeedRotation)
                {
                    TweenRotation tweenRotationNormal = kOther.AddComponent<TweenRotation>();
                    tweenRotationNormal.from = new Vector3(0, 90.0f, 0);
                    tweenRotationNormal.to = new Vector3(0, 0, 0);
                    tweenRotationNormal.duration = 0.3f;
                    tweenRotationNormal.PlayForward();
                }
            }
            // After a further 0.3 s, only the clicked slot plays Effect_ShuaXin once;
            // DelayEffectFalse hides the effect object 0.2 s later.
            yield return new WaitForSeconds(0.3f);
            if (bIsNeedRotation)
            {
                Animation animationTemp = m_Effect.transform.FindChild("ShuaXin_01").gameObject.animation;
                animationTemp["Effect_ShuaXin"].wrapMode = WrapMode.Once;
                animationTemp.Play("Effect_ShuaXin");
                m_Effect.SetActive(true);
                StartCoroutine(DelayEffectFalse());
            }
        }
        //延迟刷新Effect的状态为False
        private IEnumerator DelayEffectFalse()
        {
            yield return new WaitForSeconds(0.2f);
            m_Effect.SetActive(false);
        }
        //三维坐标转到ui的相对三维坐标
        public Vector3 WorldToUIPOsiton(GameObject go)
        {
            // Projects the world position to screen space with the UI camera, then unprojects the
            // same x and y at depth 0. The result is a world point at zero distance from the
            // camera, which is why ShowEffect resets local z afterwards.
            Vector3 position = go.transform.position;
            Vector3 pos = CameraMgr.instance.uiCamera.WorldToScreenPoint(position);
            Vector3 localPosition = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f));
            return localPosition;

        }
        //修改翻牌包的背面图标为初始状态
        private void RetrievedToggle(GameObject tog, string togName)
        {
            // Reverses everything AddItemToBag and ShowEffect change on a slot: Sprite_Di's look,
            // the guid name, the shown Sprite and Checkmark, the Background's 90-degree rotation
            // and hidden state, and the disabled collider.
            UISprite scp = tog.transform.Find("Checkmark/Sprite_Di").GetComponent<UISprite>();
            scp.atlas = m_ToggleOriginICO.atlas;
            scp.spriteName = m_ToggleOriginICO.spriteName;
            tog.name = togName;
            tog.transform.FindChild("Sprite").gameObject.SetActive(false);
            tog.transform.FindChild("Checkmark").gameObject.SetActive(false);
            tog.transform.FindChild("Background").localRotation = Quaternion.identity;
            tog.transform.FindChild("Background").gameObject.SetActive(true);
            tog.GetComponent<BoxCollider>().enabled = true;
             
        }
        //属性变化的处理
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // When fourphasetimes changes, the board is reset if it is now 0. Silver refreshes
            // both tallies and currency labels, gold only the labels, and skillpoint only the
            // tallies; other attributes are ignored.
            switch (attribute.GetAttributeName())
            {
                case "fourphasetimes": //翻牌包中TurnedTimes对应的属性名
                    {
                        ResetFourPhaseBag();
                        break;
                    }
                case "silver":
                    {
                        UpdateExchangeBag();
                        SetPlayerResource();
                        break;
                    }
                case "gold":
                    {
                        SetPlayerResource();
                        break;
                    }
                case "skillpoint":
                    {
                        UpdateExchangeBag();
                        break;
                    }

            }
        }
        //设置玩家的金币和银两
        private void SetPlayerResource()
        {
            // Both labels are looked up on every call and formatted with ProduceLargeNumberString
            // from the 64-bit attribute values.
            UILabel GoldLabel = m_TurnCardPanel.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            UILabel SilverLabel = m_TurnCardPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            ulong gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
            GoldLabel.text = MiscUtils.ProduceLargeNumberString(gold);
           ulong silver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
            SilverLabel.text = MiscUtils.ProduceLargeNumberString(silver);
        }
        //关闭翻牌包
        private void OnCloseTurnCardPanel(GameObject go)
        {
            UIMgr.instance.CloseUi<UIFourPhaseTurnCard>();

        }
        //2、清零暂用数据
        private void ClearTempData()
        {
            // Resets the derived counts and lists but not m_AllFourPhaseCardList, which is their
            // source.
            m_nAnyWhiteCard = 0;
            m_nAnyBlackCard = 0;
            m_nSamePhaseDiffentColor = 0;
            m_WhitePhaseCardList.Clear();
            m_BlackPhaseCardList.Clear();
            m_NoUsedPhaseCardList.Clear();
        }
        //3、设置兑换背包里的文本内容
        private void SetExchangeLabel()
        {
            // With no known cards, all counts stay at the zeros set by ClearTempData.
            if (m_AllFourPhaseCardList.Count > 0)
            {
                //①统计未使用的四向卡片
                for (int i = 0; i < m_AllFourPhaseCardList.Count; i ++)
                {
                    // itembeused is stored as text and read with bool.Parse, which accepts only
                    // "True" or "False" (case-insensitive, surrounding spaces allowed) and throws
                    // a FormatException on anything else.
                    string twhether = m_AllFourPhaseCardList[i].GetAttribute("itembeused").AttributeValue.AsString();
                    if (!bool.Parse(twhether) && !m_NoUsedPhaseCardList.Contains(m_AllFourPhaseCardList[i]))
                    {
                        m_NoUsedPhaseCardList.Add(m_AllFourPhaseCardList[i]);
                    }
                }
                //②分别记录白色和黑色四向卡的数量，并将其GameObject名记录在白和黑的List里面
                for (int j = 0; j < m_NoUsedPhaseCardList.Count; j ++)
                {
                    int cardColor = m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_NoUsedPhaseCardList[j].ID).nColor;
                    int cardType  = m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_NoUsedPhaseCardList[j].ID).nType;
                    // Any color other than White is counted as black.
                    if (cardColor == (int)FourPhaseCardColor.White)
                    {
                        if (!m_WhitePhaseCardList.Contains(m_NoUsedPhaseCardList[j]))
                        {
                            m_WhitePhaseCardList.Add(m_NoUsedPhaseCardList[j]);
                        }
                        m_nAnyWhiteCard++;
                    }
                    else
                    {
                        if (!m_BlackPhaseCardList.Contains(m_NoUsedPhaseCardList[j]))
                        {
                            m_BlackPhaseCardList.Add(m_NoUsedPhaseCardList[j]);
                        }
                        m_nAnyBlackCard++;
                    }
                }

                //③计算相同阶段不用颜色的卡对数
                for (int m = 0; m < m_WhitePhaseCardList.Count; m ++)
                {
                    for (int n = 0; n < m_BlackPhaseCardList.Count; n ++)
                    {
                        if (m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_WhitePhaseCardList[m].ID).nType
                               == m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_BlackPhaseCardList[n].ID).nType)
                        {
                            m_nSamePhaseDiffentColor += 2;
                        }

                    }
                }

            }
        }
        //4、设置兑换面板中未使用的卡牌显示
        private void SetExchangePanelCardShow()
        {
            //①清除当前的显示
            for (int j = 0; j < m_FourPhaseToggle.Length; j++)
            {
                // Reads m_NoUsedPhaseCardList, so it must follow SetExchangeLabel in the same
                // refresh. All eight indicators start grayed with the icon hidden, and those
                // matching an unused card are then lit.
                m_FourPhaseToggle[j].transform.FindChild("Sprite_Di").GetComponent<UISprite>().color = Color.gray;
                m_FourPhaseToggle[j].transform.FindChild("Sprite").gameObject.SetActive(false);
            }
            //②设置现有卡牌的显示
            for (int i = 0; i < m_NoUsedPhaseCardList.Count; i ++)
            {
                for (int k = 0; k < m_FourPhaseToggle.Length; k ++)
                { 
                    int cardColor = m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_NoUsedPhaseCardList[i].ID).nColor;
                    int cardType  = m_ActivityTable.FourPhaseTurnCardCfg.FourPhaseCardInfo(m_NoUsedPhaseCardList[i].ID).nType;
                    // Matches on the indicator's name, the color digit followed by the type digit.
                    // For example, White (2) with type 3 gives "23", found in Toggle23. Several
                    // cards of one color and type light the same indicator.
                    if (m_FourPhaseToggle[k].name.Contains(cardColor.ToString() + cardType.ToString()))
                    {
                        m_FourPhaseToggle[k].transform.FindChild("Sprite_Di").GetComponent<UISprite>().color = Color.white;
                        m_FourPhaseToggle[k].transform.FindChild("Sprite").gameObject.SetActive(true);
                    }
                }
            }
        }
        //5、写入文本
        private void WriteExchangeLabel()
        {
            // The label index equals the ExcangeRype value minus one. Indices 0 to 2 use
            // ANY_WHITE_CARD with the black, white and pairing counts, 3 and 4 use SAME_PHASE_CARD
            // with black and white, and 5 uses ALL_PHASE_CARD with the total of unused cards.
            m_ExchangeLabel[0].text = string.Format(m_StringTable.GetString("ANY_WHITE_CARD"), m_nAnyBlackCard); //2张黑任意兑白任意
            m_ExchangeLabel[1].text = string.Format(m_StringTable.GetString("ANY_WHITE_CARD"), m_nAnyWhiteCard); //2张白任意兑白任意
            m_ExchangeLabel[2].text = string.Format(m_StringTable.GetString("ANY_WHITE_CARD"), m_nSamePhaseDiffentColor);
            m_ExchangeLabel[3].text = string.Format(m_StringTable.GetString("SAME_PHASE_CARD"), m_nAnyBlackCard);
            m_ExchangeLabel[4].text = string.Format(m_StringTable.GetString("SAME_PHASE_CARD"), m_nAnyWhiteCard);
            m_ExchangeLabel[5].text = string.Format(m_StringTable.GetString("ALL_PHASE_CARD"), m_nAnyBlackCard + m_nAnyWhiteCard);
        }       
        //更新兑换包
        private void UpdateExchangeBag()
        {
            //清零暂用数据：为避免在计算数据时引用了前一次计算的结果，需要在计算前对其清零
            ClearTempData();
            //初始化一些相关数据
            SetExchangeLabel();
            //设置兑换面板中未使用的卡牌显示
            SetExchangePanelCardShow();
            //向相应的标签中写入文字
            WriteExchangeLabel();
        }

        //兑换面板中的一系列函数
        //兑换面板关闭
        private void OnExchangePanelClose(GameObject go)
        {
            m_ExchangePanel.gameObject.SetActive(false);
        }
        //兑换转化
        private void OnFourPhaseExchange(GameObject go)
        {
            // Refreshing before showing the panel makes labels and indicators reflect the current
            // cards. The counts it leaves behind are what OnExchangeClicked and AllSell test.
            UpdateExchangeBag();
            m_ExchangePanel.gameObject.SetActive(true);
        }
        //兑换转化请求
        private void OnExchangeClicked(GameObject go)
        {
            // The button's parent is named SpriteN, so Substring(6) gives N, which is cast to
            // ExcangeRype; for example the button under Sprite3 selects AnySamePhaseDifColor.
            // Numbers outside 1 to 6 match no case and do nothing.
            uint uExchangeType = uint.Parse(go.transform.parent.name.Substring(6));
            // An exchange yields items, so the same free-cell check as for flips comes first.
            int nFreeBagCellCount = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
            if (nFreeBagCellCount <= 0)
            {
                //弹出空间不足的提示信息
                UIMgr.instance.ShowToast(m_StringTable.GetString("BAG_SPACE_NOT_ENOUGH"));
                return;
            }
            // Each case tests the counts from the last UpdateExchangeBag: 2 black, 2 white, a
            // pairing count of 2 (one match), 4 black, 4 white, or 8 cards in total. A short count
            // shows a toast instead of sending.
            switch ((ExcangeRype)(int)uExchangeType)
            {
                case ExcangeRype.AnyBlackPhaseCard:
                    {
                        if (m_nAnyBlackCard >= 2)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
                case ExcangeRype.AnyWhitePhaseCard:
                    {
                        if (m_nAnyWhiteCard >= 2)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
                case ExcangeRype.AnySamePhaseDifColor:
                    {
                        if (m_nSamePhaseDiffentColor >= 2)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
                case ExcangeRype.AllBlackPhaseCard:
                    {
                        if (m_nAnyBlackCard >= 4)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
                case ExcangeRype.AllWhitePhaseCard:
                    {
                        if (m_nAnyWhiteCard >= 4)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
                case ExcangeRype.AllPhaseCard:
                    {
                        if (m_nAnyBlackCard + m_nAnyWhiteCard >= 8)
                        {
                            SendExchangeRequest(uExchangeType);
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("CARD_NOT_ENOUGH"));
                        }
                        break;
                    }
            }

        }

        //发送兑换请求
        private void SendExchangeRequest(uint uExchangeType)
        {
            // Flags the next gain notice the same way SendTurnCardRequest does, immediately before
            // sending.
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            m_ActivityFourPhaseTurnCard.SendExchangeRequest(uExchangeType);
        }
        //兑换响应
        private void OnFourPhaseExchangeRespond(List<FourPhaseReward> FourPhaseRewardList)
        {
            // Builds one line per reward into Label2, which is cleared first. Each line is
            // prefixed by the table's color code for its reward type, and lines are joined by
            // newlines with none after the last.
            UILabel Label = m_GainReward.FindChild("Label2").GetComponent<UILabel>();
            Label.gameObject.SetActive(true);
            Label.text = string.Empty;
            for (int i = 0; i < FourPhaseRewardList.Count; i++)
            {
                uint uRewardType = FourPhaseRewardList[i].RewardType;
                LabelColor enumLabelColor = (LabelColor)m_ActivityTable.FourPhaseTurnCardCfg.GetRewardExchangeColor(uRewardType);
                string tempColor = LabelColorType.GetLabelColorValue(enumLabelColor);
                // Types 1 to 3 fill the REWARD_TYPE_n text with the count. Any other value is
                // taken as an item template id, and its name and count go into the REWARD_TYPE_4
                // text.
                if (uRewardType == (uint)RewardType.Money || uRewardType == (uint)RewardType.Silver || uRewardType == (uint)RewardType.SkillPoint)
                {
                    
                    Label.text += tempColor + string.Format(m_StringTable.GetString("REWARD_TYPE_" + FourPhaseRewardList[i].RewardType),
                        FourPhaseRewardList[i].RewardCount) + (i + 1 == FourPhaseRewardList.Count ? string.Empty : "\n");
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)FourPhaseRewardList[i].RewardType);
                    string ItemName = item.GetAttribute("name").AttributeValue.AsString();
                    Label.text += tempColor + string.Format(m_StringTable.GetString("REWARD_TYPE_" + (uint)RewardType.OtherItems),
              ItemName, FourPhaseRewardList[i].RewardCount) + (i + 1 == FourPhaseRewardList.Count ? string.Empty : "\n");
                }
            }
            m_GainReward.gameObject.SetActive(true);
        }
        //兑换展现面板的确定按钮事件
        private void OnExchangeConfirmClicked(GameObject go)
        {
            m_GainReward.gameObject.SetActive(false);
        }
        //一键出售
        private void AllSell(GameObject go)
        {
            // Any nonzero tally means at least one unused card exists; the sale is requested only
            // through the alert's confirm callback.
            if (m_nSamePhaseDiffentColor + m_nAnyBlackCard + m_nAnyWhiteCard > 0)
            {
                //弹出确认界面
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString("BE_OR_NOT_SELL_ALL_CARD"),SendSellAllCardRequest, null);
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("NO_CARD_TO_SELL"));
            }
        }
        //向服务器发送全卖卡牌的请求
        private void SendSellAllCardRequest()
        {
            m_ActivityFourPhaseTurnCard.SendSellAllRequest();
        }
        //服务器响应出售卡牌的动作
        public void AllSellRespond()
        {
            //卡牌资源会刷新，不用作过多处理
        }
        //延迟刷新兑换包
        private IEnumerator DelayUpdateExchangeBag()
        {
            yield return 20;
            UpdateExchangeBag();
        }
        //增加金币
        //打开面板
        private void OnAddGold(GameObject go)
        {
            // Opens the recharge window only if it isn't already open, so repeated clicks don't
            // stack it.
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }
        //兑换类型
        private enum ExcangeRype
        {
            AnyBlackPhaseCard = 1, //2张黑任意兑白任意
            AnyWhitePhaseCard = 2, //2张白任意兑白任意
            AnySamePhaseDifColor = 3, //相同阶段不同属性卡牌
            AllBlackPhaseCard = 4, //4张黑任意兑换黑卡有任意
            AllWhitePhaseCard = 5, //4张白任意兑换白卡全任意
            AllPhaseCard = 6, //8张任意兑换任意
        }
        //卡牌的颜色
        private enum FourPhaseCardColor
        {
            Black = 1,
            White = 2,
        }
        //APN奖励的类型
        private enum RewardType
        {
            Money = 1, //1：表示金币类型
            Silver = 2, //2：表示银两类型
            SkillPoint = 3, //3：表示技能点类型
            OtherItems = 4, //表示其他物品类型
        }
    }
}
