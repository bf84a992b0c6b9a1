/*
 * Runs a window for strengthening, refining and precise-refining equipment, either the player's
 * own or the current demon's. All item and currency data is read from
 * GameClient.Instance.SelfPlayer, and every request goes out through the shared StrengthenMgr.
 * Awake looks up widgets and wires click handlers. Start subscribes to bag, attribute and
 * combat-power events, fills the six equipment slots, picks a selected item and draws both panels.
 * The selected GUID is kept in m_StrengthenMgr.m_uItemGuid and also written as the name of each
 * slot toggle, so QiangHuaInfo and XiLianInfo can rebuild the panels from it after any slot click,
 * tab switch or bag update. OnDestroy undoes the subscriptions and resets the manager's selection
 * and tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Per-window widgets and counters are held in the fields below. The selected item GUID and the
    /// player or demon tab are stored on StrengthenMgr, so they persist after this window closes
    /// until OnDestroy resets them.
    /// </summary>
    public class UIQiangHua : UILogicBase
    {
        /// <summary>
        /// Sprite name put back on the strengthen frame background by ResetQiangHuaInfo when no
        /// item is selected.
        /// </summary>
        private const string WUPIN_KUANG = "zw_jn_wenzidikuang";
        /// <summary>
        /// Name prefixes for each hole's Btn_unlock button. The name holds the hole's state, and
        /// the digit after it is the 1-based hole number, as in active2, onlock2 or unlock2. Each
        /// prefix is exactly six characters, which OnActivateButtonClick relies on when it splits
        /// the name with Substring(0, 6) and Substring(6).
        /// </summary>
        private const string ACTIVATE = "active";
        private const string LOCK = "onlock";
        private const string UNLOCK = "unlock";
        public static string assetUrl = "UI/UIQiangHua.zwres";

        /// <summary>
        /// Data tables are fetched once in Awake from DataTableMgr and only read afterwards.
        /// </summary>
        private StringTable m_StrTable;
        private StrengthenConsumeTable m_StrengthenConsumeTable;
        private EquipmentBaptizeTable m_EquipmentBaptizeTable;
        private GodTable m_GodTable;
        /// <summary>
        /// The self player's strengthen manager. It holds the selected item GUID, the current tab,
        /// the refining mode, the previous precise-refine values per hole, and flags such as
        /// m_bIsJiHuo, m_bIsShowEffect and m_bIsOneKeyQiangHua that this window reads and clears.
        /// </summary>
        private StrengthenMgr m_StrengthenMgr;
        private GameObject m_kAddGold;
        private GameObject m_kCloseUI;
        private GameObject m_kPlayerTabs;
        private GameObject m_kHuaMoTabs;
        private GameObject m_kQiangHuaBotton;         ///<强化按钮>
        private GameObject m_kRefining;               ///<洗炼按钮>
        private GameObject m_kPreciseRefining;        ///<精炼按钮>

        private GameObject m_kActiveButton;
        /// <summary>
        /// Both animations are created lazily by LoadQiangHuaEffect the first time a strengthen
        /// request is sent, and stay null until their loads finish. PlayEffect does nothing while
        /// either one is missing.
        /// </summary>
        private Animation m_kShuaXin;
        private Animation m_kQiangHua;
        /// <summary>
        /// One effect per hole, for refining and for precise refining. LoadXiLianEffect and
        /// LoadJingLianEffect fill all three slots inside one callback, so a non-null last slot
        /// means the whole array is filled.
        /// </summary>
        private Animation[] m_kRefiningEffect;
        private Animation[] m_kJingLianEffect;
        /// <summary>
        /// Three attribute rows of the refine panel, indexed 0 to 2 for holes 1 to 3.
        /// </summary>
        private GameObject[] m_kAttribute;
        /// <summary>
        /// The Btn_unlock button of each attribute row. Its GameObject name is the state token
        /// parsed by OnActivateButtonClick, and LockCut switches its child sprites.
        /// </summary>
        private GameObject[] m_kLock;
        /// <summary>
        /// Six slots in the order used by ShowEquipmentIcon: necklace, weapon, ring, helmet,
        /// clothes, shoe. Each slot's name is its item GUID, or "0" when the slot is empty.
        /// </summary>
        private GameObject[] m_kPlayerEquipmentToggle;     ///<玩家装备图标GameObject>
        private GameObject[] m_kHuaMoEquipmentToggle;      ///<化魔装备图标GameObject>
        private GameObject[] m_kYeQianToggle;              ///<强化、洗炼、精炼切换按钮GameObject>
        private GameObject[] m_kJingLianToggle;            ///<精炼属性Toggle>
        /// <summary>
        /// The "Sprite" child of each slot. It is shown, renamed to a drawing ID and made clickable
        /// when the bag holds the drawing that builds that equipment.
        /// </summary>
        private GameObject[] m_kPlayerHeCheng;             ///<玩家合成标记>
        private GameObject[] m_kHuaMoHeCheng;              ///<化魔合成标记>

        private Transform m_kPanelDi;                 ///<背景>
        private Transform m_kPanelQiangHua;
        private Transform m_kPanelXiLian;
        private Transform m_kPanelYeQian;             ///<页签>
        private Transform m_kJingLianPanel;           ///<精炼界面>

        private UIAtlas m_kFormerAtlas;

        private List<Renderer> m_Renderers = new List<Renderer>();
        /// <summary>
        /// Attribute names checked in this order. QiangHuaInfo shows the first two that the
        /// selected item actually has.
        /// </summary>
        private string[] ads = new string[] { "hpmax", "phyatk", "phydef", "magatk", "magdef", "peeratk", "peerdef" };

        /// <summary>
        /// Counts of activated holes in the locked and unlocked states. ResetXianLianInfo zeroes
        /// them and SetAttributeData adds one per hole, so after XiLianInfo their sum is the number
        /// of activated holes. That sum decides the visible rows, the precise-refine toggles and
        /// whether a cost is charged.
        /// </summary>
        private uint m_uLockCound = 0;
        private uint m_uUnLockCount;
        /// <summary>
        /// Both costs are set in XiLianInfo from EquipmentBaptizeTable. They stay 0 when the item
        /// has no unlocked hole.
        /// </summary>
        private uint m_uRefiningCost;
        private uint m_uPreciseRefiningCost;
        /// <summary>
        /// 1-based hole last asked to activate. SendActiveMsg uses it after the confirmation
        /// dialog, and XiLianInfo uses it to play the activation effect on that row.
        /// </summary>
        private uint m_uHoleNum;
        /// <summary>
        /// Cost of raising the selected item by one strengthen level, computed in QiangHuaInfo and
        /// compared against the player's money on every click.
        /// </summary>
        private float m_StrengthenMoney;
        /// <summary>
        /// Debounce state: a click sets m_bIsCanClicked, and Update accumulates m_fTime until the
        /// flag may clear.
        /// </summary>
        private float m_fTime;
        private bool m_bIsCanClicked = false;
        /// <summary>
        /// Set by equipment and tab clicks and cleared by a precise-refine click. While true,
        /// SetAttributeData does not flash a changed hole value, so switching items does not look
        /// like a refine result.
        /// </summary>
        private bool m_bIsOnEquipClicked;

        private UITexture m_ModelTexture;
        /// <summary>
        /// Collider on a transparent panel above the strengthen panel. It is enabled while a
        /// one-key strengthen is in progress to block further clicks.
        /// </summary>
        private BoxCollider m_ButtonMask;             ///点击强化后按钮屏蔽框不可用

        private GameObject m_kQiangHuaToggle;
        private GameObject m_kXiLianToggle;
        private GameObject m_SelfModelGO;
        private Dictionary<int, GameObject> m_EffectGodPathDic;            ///<头像进阶效果>
        /// <summary>
        /// Makes the refine-tab novice-guide step fire at most once per window instance.
        /// </summary>
        private bool m_bIsOnce;

        /// <summary>
        /// 1-based precise-refine hole chosen by the user. 0 means none is chosen and blocks the
        /// precise-refine button.
        /// </summary>
        private uint m_uJingLianHole = 0;
        private bool m_bLoadOnce = false;

        /// <summary>
        /// These widgets are cached lazily by ResetQiangHuaInfo. QiangHuaInfo calls that method
        /// first, so they are non-null before it writes to them.
        /// </summary>
        private UISprite m_kFrame;
        private UISprite m_kBack;
        private UILabel m_kEquipName;
        private UILabel m_kEquipLv;
        private UILabel m_kEquipAttributeNameOne;
        private UILabel m_kEquipAttributeOne;
        private UILabel m_kEquipAttributeNameTwo;
        private UILabel m_kEquipAttributeTwo;

        /// <summary>
        /// m_nStrengLv is the item's current level. m_kStrengBeforeLv is the first level a
        /// strengthen would reach. m_kStrengLevel is the highest level the player can afford in one
        /// go, and m_kOneKeyStrengMoney is the total cost of reaching it.
        /// </summary>
        private int m_nStrengLv = 0;
        private float m_kOneKeyStrengMoney;
        private float m_kStrengLevel;
        /// <summary>
        /// Activation prices. Hole 2 is paid in money, and hole 3 in gold and silver added
        /// together. Hole 1 is free.
        /// </summary>
        private static uint ACTIVE_MONEY_COST = 50000;
        private static uint ACTIVE_GOLD_COST = 20;
        private float m_kStrengBeforeLv = 0;
        /// <summary>
        /// X-Ray camera for the demon model. DelayRender creates it once, and SetGodEntityInfo
        /// checks it to avoid creating a second one.
        /// </summary>
        private Camera m_roleCamera;

        /// <summary>
        /// Finds the child widgets by path, registers every click handler and sets the initial
        /// visibility. It reads no selected item; Start does the first data fill.
        /// </summary>
        private void Awake()
        {

            ChangeUi(typeof(UIQiangHua));

            m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_StrengthenConsumeTable = Singleton<DataTableMgr>.Instance.GetDataTable<StrengthenConsumeTable>(DataTableName.STRENGTHEN_CONSUME_TABLE);
            m_EquipmentBaptizeTable = Singleton<DataTableMgr>.Instance.GetDataTable<EquipmentBaptizeTable>(DataTableName.EQUIPMENT_BAPTIZE_TABLE);
            m_GodTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);

            m_StrengthenMgr = GameClient.Instance.SelfPlayer.PlayerStrengthenMgr;
            m_kPanelDi = transform.FindChild("Camera/Anchor/Panel_Di");
            // The help button opens the help panel and scrolls its text back to the start each
            // time.
            UIEventListener.Get(m_kPanelDi.FindChild("Sprite_Daizizuo/Sprite").gameObject).onClick +=
                go =>
                {
                    transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(true);
                    transform.FindChild("Camera/Anchor/Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
                };
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Bangzhu/Button").gameObject).onClick +=
                go =>
                {
                    transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(false);
                };
            m_kPanelQiangHua = transform.FindChild("Camera/Anchor/Panel_Qianghua");
            m_kPanelXiLian = transform.FindChild("Camera/Anchor/Panel_Xilian");
            m_kPanelXiLian.gameObject.SetActive(false);
            m_kPanelYeQian = transform.FindChild("Camera/Anchor/Panel_Yeqian");

            //屏蔽框
            m_ButtonMask = CreateBackgroundBox(m_kPanelQiangHua.gameObject, new Vector3(2400, 900, 0));
            m_ButtonMask.transform.localPosition = new Vector3(0, -190, 0);
            m_ButtonMask.enabled = false;

            m_kPanelQiangHua.FindChild("YijianqiangHuaCost").gameObject.SetActive(false);
            // Shows the combat power at open time. Later changes arrive through
            // OnPlayerCombatPowerChanged.
            m_kPanelDi.FindChild("Sprite_Zhandouli/Label").GetComponent<UILabel>().text = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower.ToString();
            Transform m_kHuaMoInfoN = m_kPanelDi.FindChild("GameObject_Huamozhuangbei");
            GameObject kText = m_kHuaMoInfoN.FindChild("Texture").gameObject;
            ShowPlayerInfo();

            m_kAddGold = m_kPanelDi.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Image Button").gameObject;
            UIEventListener.Get(m_kAddGold).onClick += OnAddGold;

            UIEventListener.Get(m_kPanelDi.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnAddMoney;

            m_kCloseUI = m_kPanelDi.FindChild("Image Button").gameObject;
            UIEventListener.Get(m_kCloseUI).onClick += OnClose;

            m_kPlayerTabs = m_kPanelDi.FindChild("Image Button_Renwu").gameObject;
            // Both tab buttons share one handler, which branches on the clicked object's name.
            UIEventListener.Get(m_kPlayerTabs).onClick += PlayerAndHuaMoChanged;

            m_kHuaMoTabs = m_kPanelDi.FindChild("Image Button_Huamo").gameObject;
            UIEventListener.Get(m_kHuaMoTabs).onClick += PlayerAndHuaMoChanged;

            m_kQiangHuaBotton = m_kPanelQiangHua.FindChild("Image Button_Qianghua").gameObject;
            UIEventListener.Get(m_kQiangHuaBotton).onClick += OnQiangHuabuttonClicked;

            UIEventListener.Get(m_kPanelQiangHua.FindChild("Image Button_Yijian1ianghua").gameObject).onClick += OnOneKeyQiangHuabuttonClicked;

            m_kRefining = m_kPanelXiLian.FindChild("Image Button_Xilian").gameObject;
            UIEventListener.Get(m_kRefining).onClick += OnXiLianbuttonClicked;

            m_kPreciseRefining = m_kPanelXiLian.FindChild("Image ButtonJinglian").gameObject;
            UIEventListener.Get(m_kPreciseRefining).onClick += OnJingLianbuttonClicked;

            m_kQiangHuaToggle = m_kPanelQiangHua.FindChild("Toggle").gameObject;
            m_kPanelQiangHua.FindChild("Sprite_Dikuang").gameObject.SetActive(false);
            m_kQiangHuaToggle.SetActive(true);
            // Clicking the item frame on either panel shows the tooltip of the selected item.
            UIEventListener.Get(m_kQiangHuaToggle).onClick +=
                go =>
                {
                    OnQiangHuaTipsShow(go);
                };

            m_kXiLianToggle = m_kPanelXiLian.FindChild("Toggle").gameObject;
            m_kPanelXiLian.FindChild("Sprite_Dikuang").gameObject.SetActive(false);
            m_kXiLianToggle.SetActive(true);
            UIEventListener.Get(m_kXiLianToggle).onClick +=
                go =>
                {
                    OnQiangHuaTipsShow(go);
                };


            m_kPlayerEquipmentToggle = new GameObject[6];
            m_kHuaMoEquipmentToggle = new GameObject[6];
            m_kPlayerHeCheng = new GameObject[6];
            m_kHuaMoHeCheng = new GameObject[6];
            // Finds Toggle1 to Toggle6 under both equipment groups, along with each slot's
            // synthesis mark.
            for (int i = 0; i < m_kPlayerEquipmentToggle.Length; i++)
            {
                m_kPlayerEquipmentToggle[i] = m_kPanelDi.FindChild("GameObject_Renwuzhuangbei/Toggle" + (i + 1)).gameObject;
                m_kPlayerHeCheng[i] = m_kPlayerEquipmentToggle[i].transform.FindChild("Sprite").gameObject;
                m_kHuaMoEquipmentToggle[i] = m_kPanelDi.FindChild("GameObject_Huamozhuangbei/Toggle" + (i + 1)).gameObject;
                m_kHuaMoHeCheng[i] = m_kHuaMoEquipmentToggle[i].transform.FindChild("Sprite").gameObject;
                // Each loop pass overwrites this field, so it ends up holding the atlas of the
                // sixth demon slot's background.
                m_kFormerAtlas = m_kHuaMoEquipmentToggle[i].transform.FindChild("Background").GetComponent<UISprite>().atlas;
            }

            m_kAttribute = new GameObject[3];
            m_kRefiningEffect = new Animation[3];
            m_kLock = new GameObject[3];
            // Attribute rows start hidden. Each row's button is renamed active1 to active3, so a
            // first click is treated as activation until XiLianInfo renames it from item data.
            for (int i = 0; i < m_kAttribute.Length; i++)
            {
                m_kAttribute[i] = m_kPanelXiLian.FindChild("Sprite_Dikuang1/Attribute" + (i + 1)).gameObject;
                m_kAttribute[i].SetActive(false);

                UIEventListener.Get(m_kAttribute[i].transform.FindChild("Btn_unlock").gameObject).onClick += OnActivateButtonClick;
                m_kLock[i] = m_kAttribute[i].transform.FindChild("Btn_unlock").gameObject;
                m_kAttribute[i].transform.FindChild("Btn_unlock").gameObject.name = ACTIVATE + (i + 1);
            }

            // The precise-refine sub-panel stays hidden until the third tab is chosen.
            m_kJingLianPanel = m_kPanelXiLian.FindChild("Jinglian");
            m_kJingLianPanel.gameObject.SetActive(false);
            m_kJingLianToggle = new GameObject[3];
            m_kJingLianEffect = new Animation[3];
            for (int i = 0; i < m_kJingLianToggle.Length; i++)
            {
                // The toggles keep the names Toggle1 to Toggle3. OnJingLianTollgeClick takes the
                // hole number from the digit after those six letters.
                m_kJingLianToggle[i] = m_kJingLianPanel.FindChild("Toggle" + (i + 1)).gameObject;
                UIEventListener.Get(m_kJingLianToggle[i]).onClick += OnJingLianTollgeClick;
            }

            // One tab per QiangHuaPageType value before Max, so three tabs. Toggle1 is strengthen,
            // Toggle2 refine and Toggle3 precise refine.
            m_kYeQianToggle = new GameObject[(int)QiangHuaPageType.Max];
            for (int i = 0; i < m_kYeQianToggle.Length; i++)
            {
                m_kYeQianToggle[i] = m_kPanelYeQian.FindChild("GameObject_Yeqian/Toggle" + (i + 1)).gameObject;
                UIEventListener.Get(m_kYeQianToggle[i]).onClick += OnYeQianClick;
            }
        }

        /// <summary>
        /// Order matters here. Events are subscribed and the slots filled before a GUID is chosen,
        /// because the default choice is read from the weapon slot's name. BeginUi is called last,
        /// after both panels hold data.
        /// </summary>
        private void Start()
        {
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIQiangHua/Camera/Anchor");
            // All three subscriptions are removed again in OnDestroy.
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdataEquipment;
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower += OnPlayerCombatPowerChanged;
            // The character model loads asynchronously. OnLoadSelfPlayerFinished places it under
            // the player equipment group.
            Singleton<UIAuxiliaryFunction>.Instance.CreatSelfPlayerModel(205f, m_kPanelDi.FindChild("GameObject_Renwuzhuangbei"), OnLoadSelfPlayerFinished);
            ShowEquipmentIcon(m_StrengthenMgr.m_eRefiningTabs);

            m_EffectGodPathDic = new Dictionary<int, GameObject>();

            // Both tab buttons stay hidden unless the player's level reaches the demon system's
            // opening level. In that case the demon info and model are loaded too.
            m_kPlayerTabs.SetActive(false);
            m_kHuaMoTabs.SetActive(false);
            //如果化魔开启则
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
            {
                ShowGodInfo();
                m_kHuaMoTabs.SetActive(true);
                m_kPlayerTabs.SetActive(true);
                int AnimName = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsInt();
                UpdateHuaMoModel();
            }
            //如果化洗练开启则
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.XiLianOpenInfo.SystemOpenLvl)
            {
                // Index 0 is the strengthen tab and is never hidden. Only the refine and
                // precise-refine tabs depend on the refine opening level.
                for (int i = 1; i < m_kYeQianToggle.Length; i++)
                {
                    m_kYeQianToggle[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 1; i < m_kYeQianToggle.Length; i++)
                {
                    m_kYeQianToggle[i].SetActive(false);
                }
                m_kPanelXiLian.gameObject.SetActive(false);
            }
            SetPlayerResource();
            // With no preselected item, the weapon slot (index 1) is used. Its name is the GUID,
            // or "0" when empty, so the GUID may stay 0 and the reset branch below runs.
            if (m_StrengthenMgr.m_uItemGuid == 0)
            {
                m_StrengthenMgr.m_uItemGuid = ulong.Parse(m_kPlayerEquipmentToggle[1].name);
            }
            if (m_StrengthenMgr.m_uItemGuid != 0)
            {
                QiangHuaInfo(m_StrengthenMgr.m_uItemGuid);
                XiLianInfo(m_StrengthenMgr.m_uItemGuid);
            }
            else
            {
                ResetQiangHuaInfo();
                ResetXianLianInfo();
            }
            BeginUi(gameObject);
        }

        /// <summary>
        /// Combat power event handler that keeps the label current while the window is open.
        /// </summary>
        private void OnPlayerCombatPowerChanged(uint uCombatPower)
        {
            m_kPanelDi.FindChild("Sprite_Zhandouli/Label").GetComponent<UILabel>().text = uCombatPower.ToString();
        }

        /// <summary> 关闭按钮回调 </summary>
        private void OnClose(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIQiangHua>();
        }

        /// <summary>
        /// Removes the event handlers and the cloned character model. It clears the selected GUID
        /// and returns the tab to player equipment, so the next opening starts without a selection.
        /// </summary>
        void OnDestroy()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdataEquipment;
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
                GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower -= OnPlayerCombatPowerChanged;
                GameClient.Instance.SelfPlayer.PlayerStrengthenMgr.m_bIsOneKeyQiangHua = false;
            }
            if (m_SelfModelGO != null)
            {
                DestroyImmediate(m_SelfModelGO);
            }
            m_StrengthenMgr.m_uItemGuid = 0;
            m_StrengthenMgr.m_eRefiningTabs = RefiningTabs.RefiningTabs_PlayerEquipment;
        }

        /// <summary>
        /// Clears the click debounce once GlobalVars.CLICK_EFFECT_TIME seconds of frame time have
        /// added up since the click. Until then the strengthen, refine and precise-refine buttons
        /// ignore clicks.
        /// </summary>
        private void Update()
        {
            if (m_bIsCanClicked)
            {
                float elapseTime = Time.deltaTime;
                m_fTime += elapseTime;
                if (m_fTime >= GlobalVars.CLICK_EFFECT_TIME)
                {
                    m_bIsCanClicked = false;
                    m_fTime = 0;
                }
            }
        }

        /// <强化洗炼点击事件>
        /// <param name="kGameobject"></param>
        private void OnYeQianClick(GameObject kGameObject)
        {
            m_kPanelQiangHua.gameObject.SetActive(kGameObject.name == "Toggle1");
            m_kPanelXiLian.gameObject.SetActive(kGameObject.name != "Toggle1");
            if (m_kShuaXin != null)
            {
                m_kShuaXin.gameObject.SetActive(false);
            }
            if (m_kQiangHua != null)
            {
                m_kQiangHua.gameObject.SetActive(false);
            }
            for (int i = 0; i < m_kRefiningEffect.Length; i++)
            {
                if (m_kRefiningEffect[i] != null)
                {
                    m_kRefiningEffect[i].gameObject.SetActive(false);
                }
                if (m_kJingLianEffect[i] != null)
                {
                    m_kJingLianEffect[i].gameObject.SetActive(false);
                }
            }

            // Refine mode shows the attribute rows with their lock buttons and the refine cost.
            // Precise mode hides them and shows the hole toggles and the precise cost instead.
            if (kGameObject.name == "Toggle2")
            {
                m_StrengthenMgr.m_eRefiningState = RefiningState.RefiningState_Refining;
                LoadXiLianEffect();
                // The cost and detail widgets only change when an item is selected. Otherwise they
                // keep the hidden state set by ResetXianLianInfo.
                if (m_StrengthenMgr.m_uItemGuid != 0)
                {
                    m_kPanelXiLian.FindChild("XiLianCost").gameObject.SetActive(true);
                    m_kPanelXiLian.FindChild("JingLianCost").gameObject.SetActive(false);
                    m_kPanelXiLian.FindChild("Sprite_Dikuang1").gameObject.SetActive(true);
                    m_kJingLianPanel.gameObject.SetActive(false);
                }
                for (int i = 0; i < m_kLock.Length; i++)
                {
                    m_kLock[i].SetActive(true);
                }
                m_kPreciseRefining.SetActive(false);
                m_kRefining.SetActive(true);
                // The novice-guide step for this tab completes only on the first refine-tab click
                // in this window.
                if (!m_bIsOnce)
                {
                    m_bIsOnce = true;
                    if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                        Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("");
                }
            }
            else if (kGameObject.name == "Toggle3")
            {

                m_StrengthenMgr.m_eRefiningState = RefiningState.RefiningState_PreciseRefining;
                LoadJingLianEffect();
                if (m_StrengthenMgr.m_uItemGuid != 0)
                {
                    m_kPanelXiLian.FindChild("XiLianCost").gameObject.SetActive(false);
                    m_kPanelXiLian.FindChild("JingLianCost").gameObject.SetActive(true);
                    m_kPanelXiLian.FindChild("Sprite_Dikuang1").gameObject.SetActive(false);
                    m_kJingLianPanel.gameObject.SetActive(true);
                    bool bIsJingLian = false;
                    // XiLianInfo returns true when the item has at least one hole with data. In
                    // that case hole 1 is preselected; otherwise the selection is cleared so the
                    // button asks for a choice.
                    bIsJingLian=XiLianInfo(m_StrengthenMgr.m_uItemGuid);
                    if (bIsJingLian)
                    {
                        ResetJingLianInfo();
                    }
                    else
                    {
                        m_uJingLianHole = 0;
                    }          
                }
                for (int i = 0; i < m_kLock.Length; i++)
                {
                    m_kLock[i].SetActive(false);
                }
                m_kPreciseRefining.SetActive(true);
                m_kRefining.SetActive(false);

            }
        }

        /// <精炼选择孔点击事件>
        /// <param name="kButton"></param>
        private void OnJingLianTollgeClick(GameObject kButton)
        {
            // Takes the digit after the six-letter "Toggle" prefix, so Toggle2 selects hole 2.
            m_uJingLianHole = uint.Parse(kButton.name.Substring(6));
        }

        ///<洗炼点击事件>
        private void OnXiLianbuttonClicked(GameObject kButton)
        {
            if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 22)
            {
                SendRefiningRequistMsg();
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("");
            }
            else if (m_StrengthenMgr.m_uItemGuid == 0)
            {
                UIMgr.instance.ShowToast(m_StrTable.GetString("PLEASE_CHOOSE_REFINING_EQUIP"));
            }
            else if (m_uLockCound + m_uUnLockCount <= 0)
            {
                UIMgr.instance.ShowToast(m_StrTable.GetString("PLEASE_ACTIVE"));
            }
            else
            {
                // money is read as int and compared with a uint cost, so both are widened to long.
                // Not enough money opens quick-buy instead of sending.
                int uMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsInt();
                if (uMoney < m_uRefiningCost)
                {
                    QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                }
                else if (!m_bIsCanClicked)
                {
                    m_bIsCanClicked = true;
                    SendRefiningRequistMsg();
                    Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XiLianEquipment, null, null);
                }
            }
        }

        /// <summary>
        /// Loads the effect only once, guarded by slot 0. The callback keeps the loaded object
        /// under hole 1's root and puts two copies under the roots of holes 2 and 3, keeping each
        /// inner animation hidden until a result triggers it.
        /// </summary>
        private void LoadXiLianEffect()
        {
            if (m_kRefiningEffect[0] == null)
            {
                LoadEffect(GameConfig.EFFECT_JUEJI, m_kAttribute[0].transform.FindChild("Effect_UI_ZhanLi_Root_004").gameObject, delegate(GameObject go)
                {
                    go.SetActive(true);
                    m_kRefiningEffect[0] = go.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kRefiningEffect[0].gameObject.SetActive(false);
                    // Each copy is reparented first, then given the original's scale and a zero
                    // local position so it lines up with its row.
                    GameObject kEffect = Instantiate(go) as GameObject;
                    kEffect.transform.parent = m_kAttribute[1].transform.FindChild("Effect_UI_ZhanLi_Root_005").transform;
                    kEffect.transform.localScale = go.transform.localScale;
                    kEffect.transform.localPosition = Vector3.zero;
                    m_kRefiningEffect[1] = kEffect.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kRefiningEffect[1].gameObject.SetActive(false);
                    GameObject kEffectCopy = Instantiate(go) as GameObject;
                    kEffectCopy.transform.parent = m_kAttribute[2].transform.FindChild("Effect_UI_ZhanLi_Root_006").transform;
                    kEffectCopy.transform.localScale = go.transform.localScale;
                    kEffectCopy.transform.localPosition = Vector3.zero;
                    m_kRefiningEffect[2] = kEffectCopy.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kRefiningEffect[2].gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Same loading scheme as LoadXiLianEffect, but the effects are attached to the three
        /// precise-refine toggles.
        /// </summary>
        private void LoadJingLianEffect()
        {
            if (m_kJingLianEffect[0] == null)
            {
                LoadEffect(GameConfig.EFFECT_JUEJI, m_kJingLianToggle[0].transform.FindChild("Effect_UI_ZhanLi_Root_001").gameObject, delegate(GameObject go)
                {
                    go.SetActive(true);
                    m_kJingLianEffect[0] = go.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kJingLianEffect[0].gameObject.SetActive(false);
                    GameObject kEffect = Instantiate(go) as GameObject;
                    kEffect.transform.parent = m_kJingLianToggle[1].transform.FindChild("Effect_UI_ZhanLi_Root_002").transform;
                    kEffect.transform.localScale = go.transform.localScale;
                    kEffect.transform.localPosition = Vector3.zero;
                    m_kJingLianEffect[1] = kEffect.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kJingLianEffect[1].gameObject.SetActive(false);
                    GameObject kEffectCopy = Instantiate(go) as GameObject;
                    kEffectCopy.transform.parent = m_kJingLianToggle[2].transform.FindChild("Effect_UI_ZhanLi_Root_003").transform;
                    kEffectCopy.transform.localScale = go.transform.localScale;
                    kEffectCopy.transform.localPosition = Vector3.zero;
                    m_kJingLianEffect[2] = kEffectCopy.transform.FindChild("Effect_UI_ZhanLi_001").animation;
                    m_kJingLianEffect[2].gameObject.SetActive(false);
                });
            }
        }

        /// <发送洗炼协议>  
        private void SendRefiningRequistMsg()
        {
            m_StrengthenMgr.SendRefiningRequestMsg(m_StrengthenMgr.m_uItemGuid);
            SoundManager.instance.PlaySoundEffect("Xilian");
        }

        /// <精炼点击事件>  
        private void OnJingLianbuttonClicked(GameObject kBotton)
        {
            if (m_StrengthenMgr.m_uItemGuid == 0)
            {
                UIMgr.instance.ShowToast(m_StrTable.GetString("PLEASE_CHOOSE_PRECISEREFINING_EQUIP"));
            }
            else if (m_uLockCound + m_uUnLockCount <= 0)
            {
                UIMgr.instance.ShowToast(m_StrTable.GetString("PLEASE_ACTIVE"));
            }
            else if (m_uJingLianHole == 0)
            {
                UIMgr.instance.ShowToast("请选择一条属性进行精炼。");
            }
            else
            {
                // Gold and silver are added together against the price. For example, 15 gold and
                // 10 silver cover a cost of 20.
                uint uGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
                uint uSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
                if (uGold + uSilver < m_uPreciseRefiningCost)
                {
                    UIMgr.instance.CallAlertWindow(m_StrTable.GetString("GOLD_EMTY"));
                }
                else if (BeIsMaxValue())
                {
                    if (!m_bIsCanClicked)
                    {
                        m_bIsCanClicked = true;
                        // Cleared so that SetAttributeData flashes the hole whose value changes
                        // when the refreshed item arrives.
                        m_bIsOnEquipClicked = false;
                        SecdJingLianRequestMsg();
                        Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.XiLianEquipment, null, null);
                    }
                }
                else
                {
                    UIMgr.instance.ShowToast("属性已满。");
                }
            }
        }

        /// <发送精炼协议>
        private void SecdJingLianRequestMsg()
        {

            m_StrengthenMgr.SendJingLianRequestMsg(m_StrengthenMgr.m_uItemGuid, m_uJingLianHole);
        }

        /// <解锁属性点击事件>
        private void OnActivateButtonClick(GameObject kButton)
        {
            // Kept so that SendActiveMsg can rename the same button after the confirmation dialog.
            m_kActiveButton = kButton;
            if (kButton.transform.name.Substring(0, 6).Contains(ACTIVATE))
            {
                uint uIndex = uint.Parse(kButton.transform.name.Substring(6));
                // Hole 1 is free, so its activation is sent without confirmation.
                if (uIndex == 1)
                {
                    m_uHoleNum = uIndex;
                    m_StrengthenMgr.SendActivateRequestMsg(m_StrengthenMgr.m_uItemGuid, uIndex);
                    kButton.transform.name = UNLOCK + uIndex;
                    if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                        Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("");
                }
                else if (uIndex == 2)
                {
                    uint uMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt();
                    if (uMoney >= ACTIVE_MONEY_COST)
                    {
                        m_uHoleNum = uIndex;
                        UIMgr.instance.CallAlertWindow(m_StrTable.GetString("ACTIVE_SECOND_DATA_COST"), SendActiveMsg, null);
                    }
                    else
                    {
                        QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                    }
                }
                else
                {
                    // Hole 3 needs gold plus silver of at least ACTIVE_GOLD_COST. It is also
                    // confirmed through the dialog before SendActiveMsg runs.
                    uint uGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
                    uint uSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
                    if (uGold + uSilver >= ACTIVE_GOLD_COST)
                    {
                        m_uHoleNum = uIndex;
                        UIMgr.instance.CallAlertWindow(m_StrTable.GetString("ACTIVE_THIRST_DATA_COST"), SendActiveMsg, null);
                    }
                    else
                    {
                        UIMgr.instance.CallAlertWindow(m_StrTable.GetString("GOLD_EMTY"));
                    }
                }

            }
            else if (kButton.transform.name.Substring(0, 6).Contains(LOCK))
            {
                uint uIndex = uint.Parse(kButton.transform.name.Substring(6));
                m_StrengthenMgr.SetBaptizeLockStateMsg(m_StrengthenMgr.m_uItemGuid, uIndex, 1);
                kButton.transform.name = UNLOCK + uIndex;
            }
            else
            {
                uint uIndex = uint.Parse(kButton.transform.name.Substring(6));
                // At least two holes must be unlocked, and afterwards one must stay unlocked. For
                // example, with 0 locked and 2 unlocked, 0 <= 1 and 2 > 1, so the lock is sent.
                // With 1 locked and 1 unlocked it is refused with a toast.
                if (m_uLockCound <= m_uUnLockCount - 1 && m_uUnLockCount > 1)
                {
                    m_StrengthenMgr.SetBaptizeLockStateMsg(m_StrengthenMgr.m_uItemGuid, uIndex, 0);
                    kButton.transform.name = LOCK + uIndex;
                }
                else
                {
                    UIMgr.instance.ShowToast(m_StrTable.GetString("CAN_NOT_LOCK"));
                }

            }

        }

        /// <summary>
        /// Confirmation callback for holes 2 and 3. It uses the hole number and button stored by
        /// OnActivateButtonClick.
        /// </summary>
        private void SendActiveMsg()
        {
            m_StrengthenMgr.SendActivateRequestMsg(m_StrengthenMgr.m_uItemGuid, m_uHoleNum);
            m_kActiveButton.transform.name = UNLOCK + m_uHoleNum;
        }

        /// <summary>
        /// Shows exactly one of the button's three children. Index 0 is the locked sprite, 1 the
        /// unlocked sprite and 2 the activate label, matching lock flags 0 and 1 from item data and
        /// 2 for a hole not yet activated.
        /// </summary>
        private void LockCut(GameObject kAttribute, int nIndex)
        {
            GameObject[] kObject = new GameObject[3];
            kObject[0] = kAttribute.transform.FindChild("Sprite_locked").gameObject;
            kObject[1] = kAttribute.transform.FindChild("Sprite_unlock").gameObject;
            kObject[2] = kAttribute.transform.FindChild("Label_Activate").gameObject;
            for (int i = 0; i < kObject.Length; i++)
            {
                kObject[i].SetActive(i == nIndex);
            }
        }

        /// <summary>
        /// Returns the refine panel to its empty state and zeroes the hole counts and costs.
        /// XiLianInfo calls it first, so the counts are rebuilt from item data each time instead of
        /// adding up across refreshes.
        /// </summary>
        private void ResetXianLianInfo()
        {
            for (int i = 0; i < m_kAttribute.Length; i++)
            {
                m_kAttribute[i].SetActive(false);
                // Slot 2 is tested because the load callback assigns slots 0, 1 and 2 in that
                // order. A non-null slot 2 therefore means slot i is non-null for every row.
                if (m_kRefiningEffect[2] != null)
                {
                    m_kRefiningEffect[i].gameObject.SetActive(false);
                }
                if (m_kJingLianEffect[2] != null)
                {
                    m_kJingLianEffect[i].gameObject.SetActive(false);
                }
            }
            m_kJingLianPanel.gameObject.SetActive(false);
            m_uLockCound = 0;
            m_uPreciseRefiningCost = 0;
            m_uRefiningCost = 0;
            m_uUnLockCount = 0;
            m_kXiLianToggle.GetComponent<BoxCollider>().enabled = false;
            m_kXiLianToggle.transform.FindChild("Background").gameObject.SetActive(false);
            m_kXiLianToggle.transform.FindChild("Sprite_DI").gameObject.SetActive(false);
            m_kXiLianToggle.transform.FindChild("Sprite_DI").gameObject.GetComponent<UISprite>().depth = 3;
            m_kPanelXiLian.FindChild("Label_Zhuangbeimingcheng").GetComponent<UILabel>().text = string.Empty;

            m_kXiLianToggle.transform.FindChild("Sprite_Zhuangbei").gameObject.SetActive(false);
            m_kPanelXiLian.FindChild("XiLianCost").gameObject.SetActive(false);
            m_kPanelXiLian.FindChild("JingLianCost").gameObject.SetActive(false);
        }

        ////<重置精炼选择孔>
        private void ResetJingLianInfo()
        {
            m_uJingLianHole = 1;
            m_kJingLianToggle[0].GetComponent<UIToggle>().value = true;
        }

        /// <summary>
        /// Rebuilds the refine panel for one item. Rows are reset, each existing baptizehole
        /// attribute is applied, costs are chosen by lock count, and cost colours and row
        /// visibility are set. Returns true when any hole has data; a GUID of 0 returns false and
        /// changes nothing.
        /// </summary>
        private bool XiLianInfo(ulong uItemGuid)
        {
            if (uItemGuid != 0)
            {
                ResetXianLianInfo();
                string strGuid = uItemGuid.ToString();
                // The slot toggle is found by its name, which AddEquipmentToInterface set to the
                // GUID, and is checked so the slot shows as selected.
                Transform kAttributeToggle = GetNodeInUniqueLeafNodeName(strGuid);
                kAttributeToggle.gameObject.GetComponent<UIToggle>().value = true;
                Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(uItemGuid);               
                m_kXiLianToggle.GetComponent<BoxCollider>().enabled = true;
                m_kXiLianToggle.transform.FindChild("Sprite_Zhuangbei").gameObject.SetActive(true);
                UISprite kEquipIcon = m_kXiLianToggle.transform.FindChild("Sprite_DI").GetComponent<UISprite>();
                UISprite kBackGround = m_kXiLianToggle.transform.FindChild("Background").GetComponent<UISprite>();
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(kEquipIcon, kBackGround, item);
                kEquipIcon.gameObject.SetActive(true);
                LabelColor eLabelColor = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                string color = LabelColorType.GetLabelColorValue(eLabelColor);
                m_kPanelXiLian.FindChild("Label_Zhuangbeimingcheng").GetComponent<UILabel>().text = color + item.GetAttribute("name").AttributeValue.AsString();
                m_kPanelXiLian.FindChild("Label_Zhuangbeimingcheng").GetComponent<UILabel>().effectColor = LabelEffectColorType.GetLabelEffectColorValue(eLabelColor);
                // Every row starts as not activated, with its button renamed to the active prefix.
                // The hole data below then overwrites the rows that exist.
                for (int i = 0; i < m_kAttribute.Length; i++)
                {

                    LockCut(m_kLock[i], 2);
                    m_kLock[i].name = ACTIVATE + (i + 1);
                    m_kAttribute[i].transform.FindChild("Label_AttributeName").gameObject.GetComponent<UILabel>().text = m_StrTable.GetString("NOT_ACTIVE");
                    m_kAttribute[i].transform.FindChild("Label_AttributeModify").gameObject.GetComponent<UILabel>().text = string.Empty;
                    m_kAttribute[i].transform.FindChild("Label_AttributeLimit").gameObject.GetComponent<UILabel>().text = string.Empty;
                }
                // m_bIsJiHuo is read here and then cleared. When set, the effect plays once on the
                // row of the hole last activated from this window.
                if (m_uHoleNum != 0 && m_StrengthenMgr.m_bIsJiHuo)
                {
                    int nId = (int)(m_uHoleNum - 1);
                    if (m_kRefiningEffect[nId] != null)
                    {
                        m_kRefiningEffect[nId].gameObject.SetActive(true);
                        SoundManager.instance.PlaySoundEffect("Xilian");
                    }
                    m_StrengthenMgr.m_bIsJiHuo = false;
                }

                // Holes are applied in the order 3, 2, 1. Each one present adds to the lock
                // counts, so the order only affects which row is written first.
                bool bIsJingLian = false;
                if (item.GetAttribute("baptizehole3") != null)
                {
                    string strAttribute = item.GetAttribute("baptizehole3").AttributeValue.AsString();
                    string[] nAttributeData = strAttribute.Split(',');
                    SetAttributeData(nAttributeData, 2);
                    bIsJingLian = true;
                }
                if (item.GetAttribute("baptizehole2") != null)
                {
                    string strAttribute = item.GetAttribute("baptizehole2").AttributeValue.AsString();
                    string[] nAttributeData = strAttribute.Split(',');
                    SetAttributeData(nAttributeData, 1);
                    bIsJingLian = true;
                }
                if (item.GetAttribute("baptizehole1") != null)
                {
                    string strAttribute = item.GetAttribute("baptizehole1").AttributeValue.AsString();
                    string[] nAttributeData = strAttribute.Split(',');
                    SetAttributeData(nAttributeData, 0);
                    bIsJingLian = true;
                }

                int nEquipLv = item.GetAttribute("itemuselv").AttributeValue.AsInt();
                // The refine price depends on how many holes are locked. For example, with one
                // locked hole the price is the table's uOneLockMoney for the item's use level, and
                // two or more locked use uTwoLockMoney. Nothing is charged while no hole is
                // unlocked.
                RefiningCost cost = m_EquipmentBaptizeTable.GetRefiningCost(nEquipLv);
                if (m_uUnLockCount > 0)
                {
                    if (m_uLockCound == 0)
                    {
                        m_uRefiningCost = cost.uUnLockMoney;                     
                    }
                    else if (m_uLockCound == 1)
                    {
                        m_uRefiningCost = cost.uOneLockMoney;
                    }
                    else
                    {
                        m_uRefiningCost = cost.uTwoLockMoney;
                    }
                   
                    m_uPreciseRefiningCost = cost.uSilver;
                }
                // Cleared after SetAttributeData has used it, so the refine flash plays only for
                // the refresh right after a refine.
                m_StrengthenMgr.m_bIsShowEffect = false;
                if (m_StrengthenMgr.m_eRefiningState == RefiningState.RefiningState_Refining)
                {
                    m_kPanelXiLian.FindChild("XiLianCost").gameObject.SetActive(true);
                }
                else if (m_StrengthenMgr.m_eRefiningState == RefiningState.RefiningState_PreciseRefining)
                {
                    m_kPanelXiLian.FindChild("JingLianCost").gameObject.SetActive(true);
                    m_kJingLianPanel.gameObject.SetActive(true);
                }
                UILabel kXiLianCost = m_kPanelXiLian.FindChild("XiLianCost/Label_Feiyongshuliang").GetComponent<UILabel>();
                UILabel kJingLianCost = m_kPanelXiLian.FindChild("JingLianCost/Label_Feiyongshuliang").GetComponent<UILabel>();
                uint nMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt();
                // A price above the player's balance is drawn in red. The same check for precise
                // refining uses gold plus silver.
                if (m_uRefiningCost > nMoney)
                {
                    kXiLianCost.color = Color.red;
                }
                else
                {
                    kXiLianCost.color = Color.white;
                }
                uint uGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
                uint uSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
                if (m_uPreciseRefiningCost > uGold + uSilver)
                {
                    kJingLianCost.color = Color.red;
                }
                else
                {
                    kJingLianCost.color = Color.white;
                }
                kXiLianCost.text = m_uRefiningCost.ToString();
                kJingLianCost.text = m_uPreciseRefiningCost.ToString();

                // One row more than the number of activated holes is shown, so the next hole can
                // be activated. For example, 1 activated hole shows rows 0 and 1, and 3 activated
                // show all three.
                for (int i = 0; i < m_kAttribute.Length; i++)
                {
                    m_kAttribute[i].SetActive(i <= m_uLockCound + m_uUnLockCount);
                }
                // Precise-refine toggles are shown only for activated holes; 2 activated show
                // Toggle1 and Toggle2.
                for (int i = 0; i < m_kJingLianToggle.Length; i++)
                {
                    m_kJingLianToggle[i].SetActive(i < m_uLockCound + m_uUnLockCount);
                }
                return bIsJingLian;
            }
            return false;
        }

        /// <判断精炼属性是否以达最大值>
        private bool BeIsMaxValue()
        {
            if (m_uJingLianHole != 0)
            {
                Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(m_StrengthenMgr.m_uItemGuid);
                int Equiplv = item.GetAttribute("itemuselv").AttributeValue.AsInt();
                if (item.GetAttribute("baptizehole" + m_uJingLianHole) != null)
                {
                    string data = item.GetAttribute("baptizehole" + m_uJingLianHole).AttributeValue.AsString();
                    string[] strAttribute = data.Split(',');
                    // Field 0 of the hole data is the attribute key and field 1 its current value.
                    if (int.Parse(strAttribute[1]) == m_EquipmentBaptizeTable.GetMaxValue(Equiplv, strAttribute[0]))
                    {
                        UIMgr.instance.ShowToast("属性已满。");
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Fills one hole's row and precise-refine toggle from its comma-separated data. Field 0 is
        /// the attribute key, field 1 the value, field 2 the colour tier and field 3 the lock flag
        /// (0 locked, 1 unlocked). It also updates the lock counts and starts the change effects.
        /// </summary>
        private void SetAttributeData(string[] aData, int nIndex)
        {
            GameObject label_LianGongShuXing = m_kAttribute[nIndex].transform.FindChild("Label_AttributeName").gameObject;
            UILabel kJingLianAttribute = m_kJingLianToggle[nIndex].transform.FindChild("Background/Label_AttributeName").GetComponent<UILabel>();
            label_LianGongShuXing.SetActive(true);
            // The colour tier is shifted by one before being cast to LabelColor, so tier 0 uses
            // LabelColor value 1.
            label_LianGongShuXing.GetComponent<UILabel>().text = LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(aData[2]) + 1)) + m_EquipmentBaptizeTable.GetEquipmentName(aData[0]) + ":";
            kJingLianAttribute.text = LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(aData[2]) + 1)) + m_EquipmentBaptizeTable.GetEquipmentName(aData[0]) + ":";
            GameObject Label_GongJiZhi = m_kAttribute[nIndex].transform.FindChild("Label_AttributeModify").gameObject;
            UILabel kJingLianValue = m_kJingLianToggle[nIndex].transform.FindChild("Background/Label_AttributeModify").GetComponent<UILabel>();
            Label_GongJiZhi.SetActive(true);
            Label_GongJiZhi.GetComponent<UILabel>().text = LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(aData[2]) + 1)) + "+" + aData[1];
            kJingLianValue.text = LabelColorType.GetLabelColorValue((LabelColor)(int.Parse(aData[2]) + 1)) + "+" + aData[1];

            // Renames the button to match the lock flag and counts the hole. Any other flag value
            // leaves the counts unchanged.
            if (int.Parse(aData[3]) == 0)
            {
                m_kLock[nIndex].name = LOCK + (nIndex + 1);
                m_uLockCound++;
            }
            else if (int.Parse(aData[3]) == 1)
            {
                m_kLock[nIndex].name = UNLOCK + (nIndex + 1);
                m_uUnLockCount++;
            }
            // The flash plays only when a previous value was stored, that value differs from the
            // new one, the refresh was not caused by an equipment or tab click, and the effect has
            // loaded.
            if (m_StrengthenMgr.m_kJingLianData[nIndex] != 0 && m_StrengthenMgr.m_kJingLianData[nIndex] != uint.Parse(aData[1]) && !m_bIsOnEquipClicked && m_kJingLianEffect[nIndex] != null)
            {
                m_kJingLianEffect[nIndex].gameObject.SetActive(true);
            }
            // Stored per hole index on the manager and used as the baseline for the next refresh.
            m_StrengthenMgr.m_kJingLianData[nIndex] = uint.Parse(aData[1]);
            // The refine flash plays only on unlocked holes and only while m_bIsShowEffect is set.
            if (m_StrengthenMgr.m_bIsShowEffect && int.Parse(aData[3]) == 1 && m_kRefiningEffect[nIndex] != null)
            {
                m_kRefiningEffect[nIndex].gameObject.SetActive(true);
            }
            LockCut(m_kLock[nIndex], int.Parse(aData[3]));
            m_kAttribute[nIndex].transform.FindChild("Label_Unactivated").gameObject.SetActive(false);

        }

        ///<显示玩家角色信息>
        private void ShowPlayerInfo()
        {
            UISlider kPlayerLvBar = m_kPanelDi.FindChild("GameObject_Renwuzhuangbei/Progress Bar").GetComponent<UISlider>();
            UILabel kPlayerName = m_kPanelDi.FindChild("GameObject_Renwuzhuangbei/Label_Playername").GetComponent<UILabel>();
            UILabel kPlayerLv = m_kPanelDi.FindChild("GameObject_Renwuzhuangbei/Sprite_Lvjindutiaodikuang/Label").GetComponent<UILabel>();

            LevelUpExperienceTable levelUpTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            uint lvPlayer = (uint)GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            // At or above the table's maximum player level the bar is simply full.
            if (lvPlayer >= levelUpTable.GetPlayerMaxLV())
            {
                kPlayerLvBar.value = 1.0f;
            }
            else
            {
                double maxExp = levelUpTable.GetLevelUpExperience(lvPlayer + 1);
                uint mustExp = levelUpTable.GetLvlExperience(lvPlayer);
                double playerExp = GameClient.Instance.SelfPlayer.Data.GetAttribute("exp").AttributeValue.AsDouble();
                double value = (playerExp - mustExp) / maxExp;
                kPlayerLvBar.value = (float)value;
            }

            kPlayerLv.text = lvPlayer.ToString();
            kPlayerName.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
        }

        ///<显示化魔信息>
        private void ShowGodInfo()
        {
            UISlider kPlayerLvBar = m_kPanelDi.FindChild("GameObject_Huamozhuangbei/Progress Bar").GetComponent<UISlider>();
            UILabel kPlayerLv = m_kPanelDi.FindChild("GameObject_Huamozhuangbei/Sprite_Lvjindutiaodikuang/Label").GetComponent<UILabel>();

            uint nGodLv = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            LevelUpExperienceTable levelUpTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            uint lvPlayer = GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel").AttributeValue.AsUInt();

            if (lvPlayer >= levelUpTable.GetPlayerMaxLV())
            {
                kPlayerLvBar.value = 1.0f;
            }
            else
            {
                uint maxExp = levelUpTable.GetLevelUpExperience(lvPlayer + 1u);
                uint mustExp = levelUpTable.GetLvlExperience(lvPlayer);
                double playerExp = GameClient.Instance.SelfPlayer.Data.GetAttribute("godexp").AttributeValue.AsDouble();
                double value = (playerExp - mustExp) / maxExp;
                kPlayerLvBar.value = (float)value;
            }

            kPlayerLv.text = lvPlayer.ToString();

            Item item = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            m_kPanelDi.FindChild("GameObject_Huamozhuangbei/Label_Playername").GetComponent<UILabel>().text = item.GetAttribute("name").AttributeValue.AsString();
        }

        //<增加金元宝回调函数>
        private void OnAddGold(GameObject kGameObject)
        {
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }

        //<增加银元宝回调函数>
        private void OnAddMoney(GameObject kGameObject)
        {
            QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
        }

        //<玩家和化魔切换>
        private void PlayerAndHuaMoChanged(GameObject kGameObject)
        {

            bool bIsInit = false;
            bool bIsShow = false;
            m_StrengthenMgr.m_bIsShowEffect = false;
            // Marks the refresh as caused by a click, so SetAttributeData does not flash changed
            // values.
            m_bIsOnEquipClicked = true;
            for (int i = 0; i < m_kRefiningEffect.Length; i++)
            {
                if (m_kRefiningEffect[i] != null)
                {
                    m_kRefiningEffect[i].gameObject.SetActive(false);
                }
                if (m_kJingLianEffect[i] != null)
                {
                    m_kJingLianEffect[i].gameObject.SetActive(false);
                }
            }


            if (kGameObject.name == "Image Button_Renwu")
            {
                m_kPanelDi.FindChild("GameObject_Renwuzhuangbei").gameObject.SetActive(true);
                m_kPanelDi.FindChild("GameObject_Huamozhuangbei").gameObject.SetActive(false);
                // Switching to a tab that differs from the stored one triggers reselection after
                // the slots are refilled.
                if (m_StrengthenMgr.m_eRefiningTabs != RefiningTabs.RefiningTabs_PlayerEquipment)
                {
                    bIsInit = true;
                }
                m_StrengthenMgr.m_eRefiningTabs = RefiningTabs.RefiningTabs_PlayerEquipment;
            }
            if (kGameObject.name == "Image Button_Huamo")
            {
                m_kPanelDi.FindChild("GameObject_Renwuzhuangbei").gameObject.SetActive(false);
                m_kPanelDi.FindChild("GameObject_Huamozhuangbei").gameObject.SetActive(true);
                if (m_StrengthenMgr.m_eRefiningTabs != RefiningTabs.RefiningTabs_GodEquipment)
                {
                    bIsShow = true;
                }
                m_StrengthenMgr.m_eRefiningTabs = RefiningTabs.RefiningTabs_GodEquipment;
            }
            ShowEquipmentIcon(m_StrengthenMgr.m_eRefiningTabs);
            // Index 1 is the weapon slot. Its name is a GUID, or "0" if empty, and the empty case
            // is handled by the reset branch below.
            if (bIsInit)
            {
                m_StrengthenMgr.m_uItemGuid = ulong.Parse(m_kPlayerEquipmentToggle[1].name);
            }
            if (bIsShow)
            {
                m_StrengthenMgr.m_uItemGuid = ulong.Parse(m_kHuaMoEquipmentToggle[1].name);
                PlayGodAnim();
            }
            bool bIsJingLian = false;
            if (m_StrengthenMgr.m_uItemGuid != 0)
            {
                QiangHuaInfo(m_StrengthenMgr.m_uItemGuid);
                bIsJingLian = XiLianInfo(m_StrengthenMgr.m_uItemGuid);
            }
            else
            {
                ResetQiangHuaInfo();
                ResetXianLianInfo();
            }
            // When the new item has holes, hole 1 becomes the precise-refine choice; otherwise the
            // choice is cleared.
            if (bIsJingLian)
            {
                ResetJingLianInfo();
            }
            else
            {
                m_uJingLianHole = 0;
            }        
       

            // Restarts the looping idle animation of the character model if it has been placed.
            if (m_kPanelDi.transform.FindChild("GameObject_Renwuzhuangbei/Model") != null)
            {
                GameObject model = m_kPanelDi.transform.FindChild("GameObject_Renwuzhuangbei/Model").gameObject;
                Animation idle = model.transform.GetChild(0).animation;
                idle["idle_c"].wrapMode = WrapMode.Loop;
                idle.Play("idle_c");
            }
        }

        /// <summary>
        /// Public entry point taking two values. Element 0 is an int tab index, where 2 means demon
        /// equipment, and element 1 is a ulong item GUID. A GUID of 0 falls back to
        /// RecordDungeonInfo.instance.m_lItemGuid. Only the selection and visible group are set
        /// here.
        /// </summary>
        public void ShowItemClick(object[] kObject)
        {
            ulong nItemGuid = (ulong)kObject[1];
            DebugConsole.Log("装备ID:" + nItemGuid);
            if (nItemGuid != 0)
            {
                m_StrengthenMgr.m_uItemGuid = nItemGuid;
            }
            else
            {
                DebugConsole.Log("RecordDungeonInfo.instance.m_lItemGuid:" + RecordDungeonInfo.instance.m_lItemGuid);
                m_StrengthenMgr.m_uItemGuid = RecordDungeonInfo.instance.m_lItemGuid;
            }
            int nIndex = (int)kObject[0];
            if (nIndex == 2)
            {
                m_kPanelDi.FindChild("GameObject_Renwuzhuangbei").gameObject.SetActive(false);
                m_kPanelDi.FindChild("GameObject_Huamozhuangbei").gameObject.SetActive(true);
                m_StrengthenMgr.m_eRefiningTabs = RefiningTabs.RefiningTabs_GodEquipment;
            }
            else
            {
                m_kPanelDi.FindChild("GameObject_Renwuzhuangbei").gameObject.SetActive(true);
                m_kPanelDi.FindChild("GameObject_Huamozhuangbei").gameObject.SetActive(false);
                m_StrengthenMgr.m_eRefiningTabs = RefiningTabs.RefiningTabs_PlayerEquipment;
            }
        }

        ///<显示装备图标>
        private void ShowEquipmentIcon(RefiningTabs eRefiningTabs)
        {
            if (GameClient.Instance.SelfPlayer.Data.KitBagSys == null)
            {
                return;
            }
            KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(5u);
            GameObject[] kEquipmentToggleOfTemp = new GameObject[6];
            if (eRefiningTabs == RefiningTabs.RefiningTabs_GodEquipment)
            {
                kEquipmentToggleOfTemp = m_kHuaMoEquipmentToggle;
                page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(7u);
            }
            else
            {
                kEquipmentToggleOfTemp = m_kPlayerEquipmentToggle;
            }
            // Slots are cleared before the page check, so a missing page leaves them all empty
            // instead of stale.
            RefreshEquipmenIcon(kEquipmentToggleOfTemp, eRefiningTabs);
            if (page == null)
            {
                return;
            }
            List<Item> aPageItem = page.GetPageItems();
            for (int i = 0; i < aPageItem.Count; i++)
            {
                Item pageItem = aPageItem[i];
                // Non-equipment items on the page are skipped. An equipment subtype outside the
                // six cases is also left out.
                ItemSort eItemSort = (ItemSort)(int)pageItem.GetAttribute("itemtype").AttributeValue.AsUInt();
                if (eItemSort != ItemSort.ITEM_EQUIP)
                {
                    continue;
                }
                EQUIP_SUBSORT eSubSort = (EQUIP_SUBSORT)(int)pageItem.GetAttribute("itemsubtype").AttributeValue.AsUInt();             
                switch (eSubSort)
                {
                    case EQUIP_SUBSORT.ITEM_NECKLACE:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 0);
                        break;
                    case EQUIP_SUBSORT.ITEM_WEAPON:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 1);
                        break;
                    case EQUIP_SUBSORT.ITEM_RING:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 2);
                        break;
                    case EQUIP_SUBSORT.ITEM_HELMET:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 3);
                        break;
                    case EQUIP_SUBSORT.ITEM_CLOTHES:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 4);
                        break;
                    case EQUIP_SUBSORT.ITEM_SHOE:
                        AddEquipmentToInterface(kEquipmentToggleOfTemp, pageItem, 5);
                        break;
                }
            }
        }

        ///<刷新装备图标>
        private void RefreshEquipmenIcon(GameObject[] kEquipmentToggleOfTemp, RefiningTabs eRefiningTabs)
        {
            for (int i = 0; i < kEquipmentToggleOfTemp.Length; i++)
            {
                UIEventListener.Get(kEquipmentToggleOfTemp[i]).onClick -= OnEquipmentClick;
                kEquipmentToggleOfTemp[i].name = "0";
                kEquipmentToggleOfTemp[i].GetComponent<UIToggle>().group = 0;
                kEquipmentToggleOfTemp[i].GetComponent<UIToggle>().value = false;
                kEquipmentToggleOfTemp[i].GetComponent<UIToggle>().group = 2;
                kEquipmentToggleOfTemp[i].GetComponent<UIToggle>().enabled = false;
                UISprite equipmentIcon = kEquipmentToggleOfTemp[i].transform.FindChild("Sprite_Zhuangbei").GetComponent<UISprite>();
                equipmentIcon.gameObject.SetActive(false);
                UISprite kanZaiKuang = kEquipmentToggleOfTemp[i].transform.FindChild("Background").GetComponent<UISprite>();
                kanZaiKuang.gameObject.SetActive(false);
                // Restores the name "Sprite", which AddEquipmentToInterface looks up and then
                // replaces with a drawing ID.
                m_kPlayerHeCheng[i].name = "Sprite";
                m_kHuaMoHeCheng[i].name = "Sprite";
                UIEventListener.Get(m_kPlayerHeCheng[i]).onClick -= OnUpDataEquipClick;
                UIEventListener.Get(m_kHuaMoHeCheng[i]).onClick -= OnUpDataEquipClick;
                m_kPlayerHeCheng[i].SetActive(false);
                m_kHuaMoHeCheng[i].SetActive(false);
            }
        }

        /// <summary>
        /// Shows one item in a slot. If the table gives a drawing for the item and bag page 1 holds
        /// an item with that ID, the synthesis mark appears. The slot is then enabled, named with
        /// the item GUID and given its icon and quality frame.
        /// </summary>
        private void AddEquipmentToInterface(GameObject[] kEquipmentToggleOfTemp, Item pageItem, int pos)
        {
            BuildEquipmentTable table = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
            uint itemdrawing = table.GetDrawingID(pageItem.ID);
            if (itemdrawing != 0)
            {
                // When page 1 is missing the method returns here, before the slot is enabled, so
                // the equipment does not appear in its slot.
                KitBagPage drawingPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
                if (drawingPage == null)
                {
                    return;
                }
                List<Item> drawingPageItem = drawingPage.GetPageItems();
                for (int i = 0; i < drawingPageItem.Count; i++)
                {
                    Item item = drawingPageItem[i];
                    if (item.ID == itemdrawing)
                    {
                        Transform sprite = kEquipmentToggleOfTemp[pos].transform.FindChild("Sprite");
                        sprite.gameObject.SetActive(true);
                        // The mark is renamed to the drawing ID, which OnUpDataEquipClick parses
                        // back out when it is clicked.
                        sprite.name = item.ID.ToString();
                        UIEventListener.Get(sprite.gameObject).onClick += OnUpDataEquipClick;
                        break;
                    }
                }
            }
            kEquipmentToggleOfTemp[pos].GetComponent<UIToggle>().enabled = true;
            kEquipmentToggleOfTemp[pos].name = pageItem.ItemGuid.ToString();
            UIEventListener.Get(kEquipmentToggleOfTemp[pos]).onClick += OnEquipmentClick;

            UISprite equipmentIcon = kEquipmentToggleOfTemp[pos].transform.FindChild("Sprite_Zhuangbei").GetComponent<UISprite>();
            equipmentIcon.gameObject.SetActive(true);

            UISprite kanZai = kEquipmentToggleOfTemp[pos].transform.FindChild("Background").GetComponent<UISprite>();
            kanZai.gameObject.SetActive(true);

            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(equipmentIcon, kanZai, pageItem);
        }

        ///装备合成
        private void OnUpDataEquipClick(GameObject btn)
        {
            uint drawingId = uint.Parse(btn.name);
            UIMgr.instance.CreateAndSendMessage<UIBuildEquipment, uint>("ShowDrawingInfo", drawingId);
        }

        ///<装备按钮点击事件回调>
        private void OnEquipmentClick(GameObject tog)
        {
            m_bIsOnEquipClicked = true;
            ulong eqiupGuid = ulong.Parse(tog.name);
            if (m_StrengthenMgr.m_uItemGuid != eqiupGuid)
            {
                m_uJingLianHole = 0;
            }
            if (eqiupGuid != 0)
            {
                m_StrengthenMgr.m_uItemGuid = eqiupGuid;
                QiangHuaInfo(eqiupGuid);
                bool bIsJingLian = XiLianInfo(eqiupGuid);
                if (bIsJingLian)
                {
                    ResetJingLianInfo();
                }
            }

        }

        /// <物品更新回调>  
        private void UpdataEquipment(Item kNewItem, Item kOldItem)
        {
            if (kNewItem.GetAttribute("itemtype").AttributeValue.AsUInt() == (uint)ItemSort.ITEM_EQUIP)
            {
                if (gameObject.activeInHierarchy)
                {
                    ShowEquipmentIcon(m_StrengthenMgr.m_eRefiningTabs);
                    if (m_StrengthenMgr.m_uItemGuid != 0)
                    {
                        QiangHuaInfo(m_StrengthenMgr.m_uItemGuid);
                        XiLianInfo(m_StrengthenMgr.m_uItemGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Waits half a second, destroys the placed character model and clones a new one through
        /// the same finish callback.
        /// </summary>
        private IEnumerator LoadPlayerGameObject()
        {
            yield return new WaitForSeconds(0.5f);
            Destroy(m_kPanelDi.FindChild("GameObject_Renwuzhuangbei/Model").gameObject);
            LoadSelfPlayerGameObject(OnLoadSelfPlayerFinished);
        }

        /// <summary>
        /// Money changes recolour the strengthen cost and refresh the currency labels; gold and
        /// silver changes only refresh the labels.
        /// </summary>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "money":
                    OnRershMoney();
                    SetPlayerResource();
                    break;
                case "gold":
                case "silver":
                    SetPlayerResource();
                    break;
            }

        }

        /// <summary>
        /// Writes money, gold and silver into their labels using
        /// MiscUtils.ProduceLargeNumberString.
        /// </summary>
        private void SetPlayerResource()
        {
            UILabel kPlayerMoney = m_kPanelDi.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            UILabel kPlayerGold = m_kPanelDi.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            UILabel kPlayerSilver = m_kPanelDi.FindChild("GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();

            ulong uMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsULong();
            kPlayerMoney.text = MiscUtils.ProduceLargeNumberString(uMoney);

            ulong uGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
            kPlayerGold.text = MiscUtils.ProduceLargeNumberString(uGold);

            ulong uSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
            kPlayerSilver.text = MiscUtils.ProduceLargeNumberString(uSilver);
        }

        /// <创建带碰撞盒模型屏蔽框>
        private BoxCollider CreateBackgroundBox(GameObject coverObject, Vector3 boxSize)
        {
            GameObject kBackBoxPanel = NGUITools.AddChild(coverObject.transform.parent.gameObject);
            kBackBoxPanel.name = "BackgroundBoxPanel";
            UIPanel panel = kBackBoxPanel.AddComponent<UIPanel>();
            panel.depth = coverObject.GetComponent<UIPanel>().depth + 230;
            GameObject kBoxCollider = NGUITools.AddChild(kBackBoxPanel);
            kBoxCollider.name = "BoxCollider";
            UISprite kBackSprite = kBoxCollider.AddComponent<UISprite>();
            kBackSprite.atlas =Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
            kBackSprite.spriteName = "ZW_touming";
            BoxCollider box = kBoxCollider.AddComponent<BoxCollider>();
            box.center = new Vector3(340, 0, 0);
            box.size = boxSize;
            return box;
        }

        /// <summary>
        /// Each value plus one is the number in a tab's "Toggle" name, and Max sizes the tab array.
        /// </summary>
        public enum QiangHuaPageType
        {
            QiangHua,
            XiLian,
            JingLian,
            Max,
        }

        /// <summary>
        /// Starts the effect loads if needed, sends the one-key request and enables the click mask
        /// until the success handling disables it.
        /// </summary>
        private void SendOneKeyQiangHuaMsg()
        {
            LoadQiangHuaEffect();
            m_StrengthenMgr.SendOneKeyStrenthenEquipmentMsg(m_StrengthenMgr.m_uItemGuid);
            m_ButtonMask.enabled = true;
        }

        private void SendQiangHuaMsg()
        {
            LoadQiangHuaEffect();
            m_StrengthenMgr.SendStrenthenEquipmentMsg(m_StrengthenMgr.m_uItemGuid);
        }

        /// <summary>
        /// Each effect is loaded on first use. Because loading is asynchronous, a reply that
        /// arrives before a load finishes gets no effect, since PlayEffect checks both fields.
        /// </summary>
        private void LoadQiangHuaEffect()
        {
            if (m_kShuaXin == null)
            {
                LoadEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_kPanelQiangHua.FindChild("Effect_UI_QiangHua_Root_001").gameObject, delegate(GameObject go)
                {
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                    m_kShuaXin = go.animation;
                });
            }
            if (m_kQiangHua == null)
            {
                LoadEffect(GameConfig.EFFECT_XILIANTEXIAO, m_kPanelQiangHua.FindChild("Effect_ShuZhiBianHua/Effect_UI_xiliantexiao_Root_001").gameObject, delegate(GameObject go)
                {
                    go.SetActive(true);
                    m_kQiangHua = go.animation;
                });
            }
        }

        //一键强化
        private void OnOneKeyQiangHuabuttonClicked(GameObject btn)
        {
            //新手指引
            if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 21)
            {
                SendOneKeyQiangHuaMsg();
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("");
            }
            else
            {
                if (m_StrengthenMgr.m_uItemGuid != 0)
                {
                    if (GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsFloat() >= m_StrengthenMoney)
                    {
                        Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(m_StrengthenMgr.m_uItemGuid);
                        // For example, an item at strengthen level 9 may go up while the player is
                        // level 10, but one at level 10 is refused. Items of any other target type
                        // send nothing.
                        if (item.GetAttribute("itemtargettype").AttributeValue.AsInt() == (int)(ItemTargetType.MAN))
                        {
                            if (item.GetAttribute("itemstrenlv").AttributeValue.AsInt() + 1 <= GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt())
                            {
                                SendOneKeyQiangHuaMsg();
                            }
                            else
                            {
                                UIMgr.instance.ShowToast(m_StrTable.GetString("STRENGTHEN_EQUIPMENT_LEVEL_NOT_ENOUGH"));
                            }
                        }
                        else if (item.GetAttribute("itemtargettype").AttributeValue.AsInt() == (int)(ItemTargetType.GOD))
                        {
                            if (item.GetAttribute("itemstrenlv").AttributeValue.AsInt() + 1 <=
                                GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel").AttributeValue.AsUInt())
                            {
                                SendOneKeyQiangHuaMsg();
                            }
                            else
                            {
                                UIMgr.instance.ShowToast(m_StrTable.GetString("STRENGTHEN_EQUIPMENT_LEVEL_NOT_ENOUGH"));
                            }
                        }
                    }
                    else
                    {
                        QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                    }
                }
                else
                {
                    UIMgr.instance.ShowToast(m_StrTable.GetString("SELECT_EQUIPMENT"));
                }
            }
        }

        /// <summary>
        /// Same checks as the one-key button, plus the debounce, before one strengthen request is
        /// sent.
        /// </summary>
        private void OnQiangHuabuttonClicked(GameObject btn)
        {
            if (m_StrengthenMgr.m_uItemGuid != 0)
            {
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsFloat() >= m_StrengthenMoney)
                {
                    Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(m_StrengthenMgr.m_uItemGuid);
                    if (item.GetAttribute("itemtargettype").AttributeValue.AsInt() == (int)(ItemTargetType.MAN))
                    {
                        if (item.GetAttribute("itemstrenlv").AttributeValue.AsInt() + 1 <= GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt())
                        {
                            if (!m_bIsCanClicked)
                            {
                                m_bIsCanClicked = true;
                                SendQiangHuaMsg();
                            }
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StrTable.GetString("STRENGTHEN_EQUIPMENT_LEVEL_NOT_ENOUGH"));
                        }
                    }
                    else if (item.GetAttribute("itemtargettype").AttributeValue.AsInt() == (int)(ItemTargetType.GOD))
                    {
                        if (item.GetAttribute("itemstrenlv").AttributeValue.AsInt() + 1 <=
                            GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel").AttributeValue.AsUInt())
                        {
                            if (!m_bIsCanClicked)
                            {
                                m_bIsCanClicked = true;
                                SendQiangHuaMsg();
                            }
                        }
                        else
                        {
                            UIMgr.instance.ShowToast(m_StrTable.GetString("STRENGTHEN_EQUIPMENT_LEVEL_NOT_ENOUGH"));
                        }
                    }
                }
                else
                {
                    QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                }
            }
            else
            {
                UIMgr.instance.ShowToast(m_StrTable.GetString("SELECT_EQUIPMENT"));
            }
        }

        /// <summary>
        /// Both objects are deactivated, stopped and reactivated before playing, so each call
        /// restarts the animations from the beginning and plays them once.
        /// </summary>
        private void PlayEffect()
        {
            if (m_kQiangHua != null && m_kShuaXin != null)
            {
                m_kQiangHua.gameObject.SetActive(false);
                m_kShuaXin.gameObject.SetActive(false);

                m_kShuaXin.Stop("Effect_ShuaXin");
                m_kQiangHua.Stop("Effect_zhungbeiqianghua");

                m_kShuaXin.gameObject.SetActive(true);
                m_kShuaXin.Play("Effect_ShuaXin");
                m_kShuaXin.wrapMode = WrapMode.Once;

                m_kQiangHua.gameObject.SetActive(true);
                m_kQiangHua.Play("Effect_zhungbeiqianghua");
                m_kQiangHua.wrapMode = WrapMode.Once;
            }
        }

        /// <summary>
        /// Feedback for a single strengthen: sound and effect only.
        /// </summary>
        public void StrengthenSuccess()
        {
            SoundManager.instance.PlaySoundEffect("StrengthenSound");
            PlayEffect();
        }

        /// <summary>
        /// Compares the level reached with the first level computed by QiangHuaInfo. A gain of more
        /// than one level plays the effects step by step in a coroutine. Otherwise it plays once
        /// and releases the mask and the one-key flag immediately.
        /// </summary>
        public void OneStrengthenSuccess()
        {
            if (m_kStrengLevel > m_kStrengBeforeLv)
            {
                // The gap between steps shrinks with the number of levels gained. For example, 5
                // to 6 waits 0.5 / 1 seconds, 5 to 7 waits 0.25 seconds, and any gap above 5 uses
                // 0.1 seconds.
                float waitTime = (m_kStrengLevel - m_kStrengBeforeLv > 5) ? 0.1f : (0.5f / (m_kStrengLevel - m_kStrengBeforeLv));
                StartCoroutine(DelayPlayOneStrengthenSuccessEffect(waitTime));
            }
            else
            {
                SoundManager.instance.PlaySoundEffect("StrengthenSound");
                PlayEffect();
                m_ButtonMask.enabled = false;
                GameClient.Instance.SelfPlayer.PlayerStrengthenMgr.m_bIsOneKeyQiangHua = false;
                GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.OneKeyQiangHua = true;
            }

            if (m_kStrengLevel >= m_kStrengBeforeLv)
            {
                // The event carries the number of levels from the first to the last inclusive; for
                // example, 5 to 7 reports 3.
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.StrengthenEquipment, (int)(m_kStrengLevel - (m_kStrengBeforeLv - 1)), 0);
            }

        }

        /// <summary>
        /// Result of a precise refine: a success or failure toast with its matching sound.
        /// </summary>
        public void ItemRefineRespond(bool bIsSuccess)
        {
            if (bIsSuccess)
            {
                SoundManager.instance.PlaySoundEffect("Xilian");
                UIMgr.instance.ShowToast("精炼成功。");
            }
            else
            {
                UIMgr.instance.ShowToast("精炼失败。");
                SoundManager.instance.PlaySoundEffect("XinFaXiuLian");
            }
        }

        /// <summary>
        /// Plays one effect per level and shows each level on the label. At most the last six are
        /// played: a gap over 5 starts at level - 5, otherwise at the first level. For example, 5
        /// to 15 shows 10 through 15 at 0.1 seconds each. Afterwards it shows the real level and
        /// releases the mask and flags.
        /// </summary>
        private IEnumerator DelayPlayOneStrengthenSuccessEffect(float fDelayTime)
        {
            int count = (m_kStrengLevel - m_kStrengBeforeLv > 5) ? (int)(m_kStrengLevel - 5) : (int)m_kStrengBeforeLv;
            for (int i = count; i <= m_kStrengLevel; i++)
            {
                SoundManager.instance.PlaySoundEffect("StrengthenSound");
                PlayEffect();
                m_kEquipLv.text = m_StrTable.GetItemStrLvl(i);
                yield return new WaitForSeconds(fDelayTime);
            }
            // Shows the level read from the item, because QiangHuaInfo keeps the label at the
            // starting level while the one-key flag is set.
            m_kEquipLv.text = m_StrTable.GetItemStrLvl(m_nStrengLv);
            m_ButtonMask.enabled = false;
            GameClient.Instance.SelfPlayer.PlayerStrengthenMgr.m_bIsOneKeyQiangHua = false;
            GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.OneKeyQiangHua = true;
        }

        /// <summary>
        /// Shows the selected item's tooltip anchored to the clicked frame. Nothing happens without
        /// a selection.
        /// </summary>
        private void OnQiangHuaTipsShow(GameObject go)
        {
            if (m_StrengthenMgr.m_uItemGuid != 0)
            {
                Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(m_StrengthenMgr.m_uItemGuid);
                TipsMgr.instance.ShowTips(item, go.transform);
            }
        }

        /// <summary>
        /// Empties the strengthen panel and caches its widgets on first use. QiangHuaInfo relies on
        /// it for those cached references.
        /// </summary>
        private void ResetQiangHuaInfo()
        {
            if (m_kFrame == null)
            {
                m_kFrame = m_kQiangHuaToggle.transform.FindChild("Sprite_DI").GetComponent<UISprite>();
            }
            m_kFrame.gameObject.SetActive(false);
            m_kQiangHuaToggle.GetComponent<BoxCollider>().enabled = false;
            if (m_kBack == null)
            {
                m_kBack = m_kQiangHuaToggle.transform.FindChild("Background").GetComponent<UISprite>();
            }
            m_kBack.spriteName = WUPIN_KUANG;
            m_kQiangHuaToggle.transform.FindChild("Sprite_Zhuangbei").gameObject.SetActive(false);
            if (m_kEquipName == null)
            {
                m_kEquipName = m_kPanelQiangHua.FindChild("Label_Zhuangbeimingcheng").GetComponent<UILabel>();
            }
            m_kEquipName.text = string.Empty;
            if (m_kEquipLv == null)
            {
                m_kEquipLv = m_kPanelQiangHua.FindChild("Label_Zhuangbeidengji1").GetComponent<UILabel>();
            }
            m_kEquipLv.text = string.Empty;
            if (m_kEquipAttributeNameOne == null)
            {
                m_kEquipAttributeNameOne = m_kPanelQiangHua.FindChild("Sprite_Dikuang1/Label_Shanbi").GetComponent<UILabel>();
            }
            m_kEquipAttributeNameOne.text = string.Empty;
            if (m_kEquipAttributeOne == null)
            {
                m_kEquipAttributeOne = m_kPanelQiangHua.FindChild("Sprite_Dikuang1/Label_Shanbi1").GetComponent<UILabel>();
            }
            m_kEquipAttributeOne.text = string.Empty;
            if (m_kEquipAttributeNameTwo == null)
            {
                m_kEquipAttributeNameTwo = m_kPanelQiangHua.FindChild("Sprite_Dikuang1/Label_Renxing").GetComponent<UILabel>();
            }
            m_kEquipAttributeNameTwo.text = string.Empty;
            if (m_kEquipAttributeTwo == null)
            {
                m_kEquipAttributeTwo = m_kPanelQiangHua.FindChild("Sprite_Dikuang1/Label_Renxing1").GetComponent<UILabel>();
            }
            m_kEquipAttributeTwo.text = string.Empty;
            m_kPanelQiangHua.FindChild("QiangHuaCost").gameObject.SetActive(false);
        }

        //<强化信息>
        private void QiangHuaInfo(ulong uItemguid)
        {
            string strGuid = uItemguid.ToString();
            Transform kAttributeToggle = GetNodeInUniqueLeafNodeName(strGuid);
            kAttributeToggle.gameObject.GetComponent<UIToggle>().value = true;
            ResetQiangHuaInfo();
            //强化装备
            m_kQiangHuaToggle.GetComponent<BoxCollider>().enabled = true;
            Item mItem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(uItemguid);
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(m_kFrame, m_kBack, mItem);
            m_kFrame.gameObject.SetActive(true);
            m_kQiangHuaToggle.transform.FindChild("Sprite_Zhuangbei").gameObject.SetActive(false);

            //名字
            LabelColor eLabelColor = (LabelColor)mItem.GetAttribute("itemcolor").AttributeValue.AsInt();
            string color = LabelColorType.GetLabelColorValue(eLabelColor);
            m_kEquipName.text = color + mItem.GetAttribute("name").AttributeValue.AsString();
            m_kEquipName.effectColor = LabelEffectColorType.GetLabelEffectColorValue(eLabelColor);

            //装备级别            
            int nStrengLv = mItem.GetAttribute("itemstrenlv").AttributeValue.AsInt();
            m_nStrengLv = nStrengLv;
            // During a one-key strengthen the label keeps the starting level, so the coroutine can
            // count upwards from it.
            if (!GameClient.Instance.SelfPlayer.PlayerStrengthenMgr.m_bIsOneKeyQiangHua)
            {
                m_kEquipLv.text = m_StrTable.GetItemStrLvl(nStrengLv);
            }
            else
            {
                m_kEquipLv.text = m_StrTable.GetItemStrLvl((int)m_kStrengBeforeLv);
            }

            //装备属性One Two
            int num = 0;
            for (int i = 0; i < ads.Length; i++)
            {
                if (mItem.GetAttribute(ads[i]) != null)
                {
                    num++;
                    if (num == 1)
                    {
                        m_kEquipAttributeNameOne.text = StringTable.instance.GetString(ads[i]);
                        m_kEquipAttributeOne.text = "+" + mItem.GetAttribute(ads[i]).AttributeValue.AsString();
                    }
                    else if (num == 2)
                    {
                        m_kEquipAttributeNameTwo.text = StringTable.instance.GetString(ads[i]);
                        m_kEquipAttributeTwo.text = "+" + mItem.GetAttribute(ads[i]).AttributeValue.AsString();
                    }
                }
            }

            m_kOneKeyStrengMoney = 0;

            EQUIP_SUBSORT eEquipType = (EQUIP_SUBSORT)(int)mItem.GetAttribute("itemsubtype").AttributeValue.AsUInt();
            // Costs are looked up for the level the item would reach, one above its current
            // strengthen level.
            int aStrengthLev = (int)mItem.GetAttribute("itemstrenlv").AttributeValue.AsUInt() + 1;
            m_kStrengBeforeLv = aStrengthLev;
            m_StrengthenMoney = m_StrengthenConsumeTable.GetStrengthenConsumeMoney((uint)(int)eEquipType, (uint)aStrengthLev);

            UILabel kExpend = m_kPanelQiangHua.FindChild("QiangHuaCost/Label_Feiyongshuliang").GetComponent<UILabel>();
            float fPlayerMonry = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsFloat();
            int selfLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            int maxLevel = selfLevel;
            // Strengthening is capped at the player's level, or at godlevel for GOD items once the
            // demon system is open.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
            {
                int GodArmLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel").AttributeValue.AsInt();
                ItemTargetType itemtargettype = (ItemTargetType)mItem.GetAttribute("itemtargettype").AttributeValue.AsInt();
                maxLevel = itemtargettype == ItemTargetType.GOD ? GodArmLevel : selfLevel;
            }
            // Adds up the per-level costs while money covers the running total. For example, at
            // level 4 with cap 7, money 250 and cost 100 per level, levels 5 and 6 are taken and
            // level 7 (300) stops the loop. That gives m_kStrengLevel 6 and a total of 200.
            for (int step = aStrengthLev; step <= maxLevel; step++)
            {
                float money = m_StrengthenConsumeTable.GetStrengthenConsumeMoney((uint)(int)eEquipType, (uint)step);
                if (fPlayerMonry < m_kOneKeyStrengMoney + money)
                {
                    break;
                }
                m_kOneKeyStrengMoney += m_StrengthenConsumeTable.GetStrengthenConsumeMoney((uint)(int)eEquipType, (uint)step);
                m_kStrengLevel = step;
            }

            if (m_StrengthenMoney > fPlayerMonry)
            {
                kExpend.color = Color.red;
            }
            else
            {
                kExpend.color = Color.white;
            }
            kExpend.text = m_StrengthenMoney.ToString();
            m_kPanelQiangHua.FindChild("QiangHuaCost").gameObject.SetActive(true);
        }

        /// <summary>
        /// Recolours only the strengthen cost when money changes. The price itself is left
        /// unchanged.
        /// </summary>
        private void OnRershMoney()
        {
            UILabel kExpend = m_kPanelQiangHua.FindChild("QiangHuaCost/Label_Feiyongshuliang").GetComponent<UILabel>();
            float fPlayerMonry = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsFloat();
            if (m_StrengthenMoney > fPlayerMonry)
            {
                kExpend.color = Color.red;
            }
            else
            {
                kExpend.color = Color.white;
            }
        }

        /// <summary>
        /// Model-load callback for the demon. The Unity null check returns once the window is
        /// destroyed. Otherwise the model for the demon's mgmonsterhag is placed under the demon
        /// group, set to loop idle, moved to the panel's layer, and given the glow for the current
        /// godrank.
        /// </summary>
        private void OnLoadEntityFinished(List<string> entityNameList)
        {
            if (this == null)
            {
                return;
            }
            EntityTemplateTable tableteml = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            DemonMgr playerDemonMgr = GameClient.Instance.SelfPlayer.PlayerDemonMgr;
            Item iteminfo = playerDemonMgr.CurrentDemon;
            string strMGName = iteminfo.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            GameObject MGToDemon = Singleton<UIModelHelper>.Instance.GetEntityGameObject(strMGName);

            // An unknown template is logged and the method returns before the model is placed.
            EntityTemplate entityTemplate = tableteml.GetEntityTemplate(strMGName);
            if (entityTemplate == null)
            {
                DebugConsole.LogError("not found EntityTemplate Name:" + strMGName);
                return;
            }
            MGToDemon.name = "MGToDemonName";
            MGToDemon.transform.parent = m_kPanelDi.FindChild("GameObject_Huamozhuangbei");
            MGToDemon.transform.localPosition = new Vector3(-275, -200, 0);
            MGToDemon.transform.localScale = new Vector3(130, 130, 130);
            Animation idle = MGToDemon.transform.GetChild(0).animation;
            idle["idle"].wrapMode = WrapMode.Loop;
            idle.Play("idle");
            //特效图层调整
            Transform MGToDemonEffect = TransformHelper.GetNode(MGToDemon.transform, "Particle System");
            if (null != MGToDemonEffect)
            {
                ParticleSystem tParticleSystem = MGToDemonEffect.GetComponent<ParticleSystem>();
                Shader tShader = Shader.Find("Character");
                tParticleSystem.renderer.material.shader = tShader;
            }
            ParticleScaler particleScaler = MGToDemon.AddComponent<ParticleScaler>();
            particleScaler.particleScale = 130.0f * GameConfig.UIScale * 1.02f; //增加一点缩放，容纳特效
            // The model and its children take the panel's layer so the UI camera renders them.
            TransformHelper.ChangeLayersRecursively(MGToDemon.transform, m_kPanelDi.gameObject.layer);
            uint GodPinJieNum = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            GodRankInfo godRankInfoEntity = m_GodTable.GetGodRankInfo(GodPinJieNum);
            SetGodForEffect(MGToDemon, godRankInfoEntity);
        }

        /// <summary>
        /// 设置进阶特效
        /// </summary>
        public void SetGodForEffect(GameObject playerGameObject, GodRankInfo info)
        {
            if (info.mIsShowOut)
            {
                OutGolw[] arrayOutEffect = playerGameObject.GetComponentsInChildren<OutGolw>(true);
                foreach (OutGolw effect in arrayOutEffect)
                {
                    effect.SetGodForEffect(info.mOutColor);
                    effect.gameObject.SetActive(info.mIsShowOut);
                    effect.gameObject.AddComponent<UIRenderQueue>();
                }
            }
        }

        ///<更新化魔模型>
        private void UpdateHuaMoModel()
        {
            Item iteminfo = GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon;
            LoadHuaMoModel(iteminfo);
        }

        ///<加载化魔模型>
        private void LoadHuaMoModel(Item item)
        {
            if (item != null)
            {
                string strMGName = item.GetAttribute("mgmonsterhag").AttributeValue.AsString();

                List<string> entityNamelist = new List<string>();

                entityNamelist.Add(strMGName);
                Singleton<UIModelHelper>.Instance.LoadEntityModel(entityNamelist, OnLoadEntityFinished);
            }
        }

        /// <summary>
        /// Keeps a loaded demon model hidden for 0.1 seconds, then WaitSecondsForGod places it and
        /// applies the rank rim colour.
        /// </summary>
        private void OnLoadPlayerFinished(GameObject go)
        {
            ProcessGameObject(go);
            if (null == go)
            {
                Debug.LogError("Load Entity Failed ");
                return;
            }
            go.SetActive(false);

            StartCoroutine(WaitSecondsForGod(go));
        }

        private IEnumerator WaitSecondsForGod(GameObject go)
        {
            yield return new WaitForSeconds(0.1f);
            SetGodEntityInfo(go);
            //进阶颜色
            uint GodPinJieNum = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
            Color color = m_GodTable.GetGodRankInfo(GodPinJieNum).mColor;
            ChangeModelColor(color);
        }

        /// <summary>
        /// Places a demon model on layer 15 under the demon group. It is positioned per player
        /// type, given a looping idle, hidden helper nodes are switched off, and an X-Ray rim
        /// shader is applied when supported.
        /// </summary>
        private void SetGodEntityInfo(GameObject go)
        {
            go.SetActive(true);
            NGUITools.SetLayer(go, 15);
            go.name = "GodModel";
            go.transform.parent = m_kPanelDi.FindChild("GameObject_Huamozhuangbei");
            go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 60f, 0f));
            Transform modelTf = go.transform.GetChild(0);
            Animation idle = modelTf.animation;
            PlayerType playerType = GameClient.Instance.SelfPlayer.p_ePlayerType;
            Transform chiBang = TransformHelper.GetNode(go.transform, "ChiBang");
            if (chiBang != null)
            {
                chiBang.gameObject.SetActive(false);
            }

            // Player types other than these three keep the default position and play no idle
            // animation.
            switch (playerType)
            {
                case PlayerType.ALCHEMIST:
                    go.transform.localPosition = new Vector3(0f, 340f, 0f);
                    modelTf.localRotation = Quaternion.Euler(new Vector3(0, 80, 0));
                    idle["idle_s"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_s");
                    break;
                case PlayerType.ASSASSIN:
                    go.transform.localPosition = new Vector3(0f, 340f, 0f);
                    modelTf.localRotation = Quaternion.Euler(new Vector3(0, 160, 0));
                    idle["idle_c"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_c");
                    Transform node = TransformHelper.GetNode(go.transform, "Hand_L");
                    if (null != node)
                    {
                        node.gameObject.SetActive(false);
                    }
                    node = TransformHelper.GetNode(go.transform, "Hand_R");
                    if (null != node)
                    {
                        node.gameObject.SetActive(false);
                    }
                    break;
                case PlayerType.FENCER:
                    go.transform.localPosition = new Vector3(0f, 340f, 0f);
                    idle["idle_c"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_c");
                    break;
            }

            go.transform.localScale = new Vector3(1000, 1000, 1000);
            for (int i = 1; i <= 2; i++)
            {
                Transform node = TransformHelper.GetNode(go.transform, "Dummy0" + i);
                if (null != node)
                {
                    node.gameObject.SetActive(false);
                }
            }

            // The renderers are kept so ChangeModelColor can later set their rim colour.
            m_Renderers.Clear();
            TransformHelper.GetComponentsInChildren<Renderer>(go.transform, ref m_Renderers);
            Transform tempTransform = go.transform.FindChild("Effect_Role_JiaoDi_001(Clone)(Clone)");
            tempTransform.gameObject.SetActive(false);
            Shader tShader = Shader.Find("X-Ray");
            // Without X-Ray support the model moves to this window's layer and no separate camera
            // is made.
            if (!tShader.isSupported)
            {
                TransformHelper.ChangeLayersRecursively(go.transform, this.gameObject.layer);
                return;
            }
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                m_Renderers[i].material.shader = tShader;
                m_Renderers[i].material.SetFloat("_RimPower", 1.5f);
            }
            // The camera coroutine runs on GameClient.Instance, so it keeps running after this
            // window is destroyed, and it is started only while no camera exists.
            if (null == m_roleCamera)
            {
                GameClient.Instance.StartCoroutine(DelayRender(modelTf.gameObject));
            }
        }

        /// <summary>
        /// After 0.2 seconds, creates an orthographic camera that sees only layer 15 and renders
        /// into a 512x512 RenderTexture shown by m_ModelTexture.
        /// </summary>
        private IEnumerator DelayRender(GameObject gObject)
        {
            yield return new WaitForSeconds(0.2f);

            GameObject cameraGo = new GameObject("XRayCamera");
            cameraGo.transform.parent = gObject.transform.parent.parent;
            cameraGo.transform.localPosition = new Vector3(0, 1179.7f, -360.5f);
            cameraGo.transform.localEulerAngles = new Vector3(0, 0, 0);
            cameraGo.transform.localScale = new Vector3(1, 1, 1);
            m_roleCamera = cameraGo.AddComponent<Camera>();
            m_roleCamera.orthographic = true;
            m_roleCamera.cullingMask = 1 << 15;
            m_roleCamera.orthographicSize = 3;
            m_roleCamera.gameObject.SetActive(true);

            m_ModelTexture.width = 512;
            m_ModelTexture.height = 512;
            m_ModelTexture.uvRect = new Rect(0f, 0f, 1f, 1f);
            RenderTexture rt = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
            rt.antiAliasing = 2;
            m_roleCamera.targetTexture = rt;
            m_ModelTexture.mainTexture = rt;
            PlayGodAnim();
        }

        /// <summary>
        /// Sets the rim colour only on materials whose shader is X-Ray, so the fallback path has no
        /// effect here.
        /// </summary>
        private void ChangeModelColor(Color color)
        {
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                if (m_Renderers[i].material.shader.name == "X-Ray")
                {
                    m_Renderers[i].material.SetColor("_RimColor", color);
                }
            }
        }

        private void PlayGodAnim()
        {

        }

        /// <summary>
        /// Clones the self player's model and passes the result to the callback.
        /// </summary>
        private void LoadSelfPlayerGameObject(Action<GameObject> callback)
        {
            GameClient.Instance.SelfPlayer.CloneGameObject(callback);
        }

        /// <summary>
        /// If the window is already gone the clone is destroyed, so it does not remain in the
        /// scene. Otherwise it is stored for OnDestroy to remove, its camera behaviours are
        /// stripped and it is placed.
        /// </summary>
        private void OnLoadSelfPlayerFinished(GameObject kGameObject)
        {
            if (this == null)
            {
                Destroy(kGameObject);
                return;
            }
            m_SelfModelGO = kGameObject;
            ProcessGameObject(kGameObject);
            if (null == kGameObject)
            {
                Debug.LogError("Load Entity Failed ");
                return;
            }
            kGameObject.SetActive(false);
            SetEquipedMGEntityInfo(kGameObject);
        }

        /// <summary>
        /// Waits 0.1 seconds before placing the character model.
        /// </summary>
        private IEnumerator WaitSeconds(GameObject kGameObject)
        {
            yield return new WaitForSeconds(0.1f);
            SetEquipedMGEntityInfo(kGameObject);
        }

        /// <summary>
        /// Places the character model under the player group on this window's layer. Position,
        /// rotation and idle animation depend on player type, and the scale is 205.
        /// </summary>
        private void SetEquipedMGEntityInfo(GameObject go)
        {
            go.SetActive(true);
            go.name = "Model";
            go.transform.parent = m_kPanelDi.FindChild("GameObject_Renwuzhuangbei");
            TransformHelper.ChangeLayersRecursively(go.transform, gameObject.layer);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 60f, 0f));
            Animation idle = go.transform.GetChild(0).animation;
            PlayerType playerType = GameClient.Instance.SelfPlayer.p_ePlayerType;
            switch (playerType)
            {
                case PlayerType.ALCHEMIST:
                    go.transform.localPosition = new Vector3(-290, -200, -100);
                    go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                    idle["idle_s"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_s");
                    break;
                case PlayerType.ASSASSIN:
                    go.transform.localPosition = new Vector3(-320, -200, -100);
                    idle["idle_c"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_c");
                    break;
                case PlayerType.FENCER:
                    go.transform.localPosition = new Vector3(-310, -200, -100);
                    idle["idle_c"].wrapMode = WrapMode.Loop;
                    idle.Play("idle_c");
                    break;
            }
            go.transform.localScale = new Vector3(205, 205f, 205f);
        }

        /// <summary>
        /// Destroys every Behaviour on the Camera node under the model's first child. A Camera is a
        /// Behaviour, so the clone's own camera stops rendering.
        /// </summary>
        private void ProcessGameObject(GameObject kGameObject)
        {
            if (null != kGameObject)
            {
                Transform tf = kGameObject.transform.GetChild(0).FindChild("Camera");
                if (tf != null)
                {
                    Behaviour[] arrayComponent = tf.GetComponents<Behaviour>();
                    for (int i = arrayComponent.Length - 1; i >= 0; --i)
                        DestroyImmediate(arrayComponent[i]);
                }
            }
        }
        /// <summary>
        /// Public way to open a tab by page type. The work is done in a coroutine so the window can
        /// finish setting up first.
        /// </summary>
        public void OpenXiLianTab(QiangHuaPageType qhPage)
        {
            StartCoroutine(OpenXiLianTabLater(qhPage));
        }
        IEnumerator OpenXiLianTabLater(QiangHuaPageType qhPage)
        {
            // Yielding a plain value waits one frame. The matching toggle is then switched on and
            // handled as a normal tab click.
            yield return 2;
            Transform tf = m_kPanelYeQian.FindChild("GameObject_Yeqian/Toggle" + ((int)qhPage + 1));
            if (tf != null)
            {
                tf.GetComponent<UIToggle>().value = true;
                OnYeQianClick(tf.gameObject);
            }
        }
    }
}
