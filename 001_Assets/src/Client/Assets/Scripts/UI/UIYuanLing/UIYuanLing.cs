/*
 * Drives an NGUI window for the player's yuan ling items, with three views: a Panel_4 view that
 * draws new items into a 12-cell cache and then sells or picks them, a fragment exchange list, and
 * a Panel_1 view with a 36-cell bag and three equipment bars. A cell's GameObject name carries its
 * state: an empty cell is named Toggle_N, and a filled cell is named with the decimal item GUID.
 * Click, drag, drop, lock, devour and equip handlers read the item back from that name and send
 * requests through the player's YuanLingMgr. Kit bag events and attribute changes, subscribed at
 * the end of Start, redraw the cells from the kit bag pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using vallerel;


namespace AssemblyCSharp 
{
    public class UIYuanLing : UILogicBase 
    {
        // 面板对象
        private Transform m_MainPanel;                      // 元灵的主面板
        private Transform m_JiangLingPanel;                 // 降灵的面板
        private Transform m_HuTiPanel;                      // 护体的面板
        private Transform m_SuiPianPanel;                   // 碎片兑换的面板
        /// <summary>
        /// Five draw slots. JiangLingPanelInit fills them in reverse, so index 0 is Sprite_Di_5 and
        /// index 4 is Sprite_Di_1.
        /// </summary>
        private Transform[] m_ShenShi;                      // 神识

        // 滑动组件
        private UIScrollView m_Scroll_Equipment;            // 装备栏的滑动界面
        private UICenterOnChild m_ViewCenter_Equipment;     // 装备栏的滑动组件
        private UIScrollView m_Scroll_Bag;                  // 背栏的滑动界面
        private UICenterOnChild m_ViewCenter_Bag;           // 背栏的滑动组件

        // 页签组件
        private UIToggle[] m_MainYeQian;                    // 元灵的主页签
        private UIToggle[] m_HuTiYeQian;                    // 护体的主页签
        private UIToggle[] m_EquipYeQian;                   // 装备栏的页签
        /// <summary>
        /// 36 bag cells: three pages (Object_1..Object_3) of twelve, stored page-major, so cell i
        /// of page j sits at j*12+i.
        /// </summary>
        private UIToggle[] m_YLBagCell;                     // 背栏格子
        /// <summary>
        /// Twelve cache cells in Panel_4. New draws land here before they are picked into the bag
        /// or sold.
        /// </summary>
        private UIToggle[] m_YLBagCacheCell;                // 背栏缓存格子
        private List<GameObject> m_SuiPianTable;            // 碎片的兑换表

        /// <summary>
        /// Placeholder copy of a pressed cell, made by SetSkillDragBackground and destroyed on
        /// release. OnBagCellOnDragged shows it at the origin while the real cell follows the
        /// pointer.
        /// </summary>
        private GameObject m_CloneObject;                   // 克隆的对象
        /// <summary>
        /// Transparent collider over the bag page. Update enables it while the page's SpringPanel
        /// is animating, and OnBagCellOnPressed enables it during a press.
        /// </summary>
        private BoxCollider m_BackgroundBox;                // 背景的箱体对象
        /// <summary>
        /// Transparent collider over Panel_4. JiangLingEnableButtons turns it on whenever the
        /// Panel_4 buttons are disabled, so clicks are swallowed during animations.
        /// </summary>
        private BoxCollider m_ButtonMask;

        // 玩家按钮模型的渲染
        private UITexture m_ModelTexture;
        private List<Renderer> m_Renderers = new List<Renderer>();
        private GameObject m_SelfPlayerModel = null;    // 玩家的模型


        // 护体的装备栏结构体
        private sealed class HuTiEquip
        {
            /// <summary>
            /// One equipment bar: its ten cells, how many of them are usable from the front, the
            /// kit bag page its items come from, the type sent with equip requests, and the level
            /// used to compute the unlock.
            /// </summary>
            public UIToggle[] EquipCell;                // 装备栏格子
            public int UnlockCount;                     // 解锁的数量
            public KitBagePageDefine KitbagPage;        // 背包的类型
            public EquipType EquipmentType;             // 装备栏的类型
            public int Level;                           // 元灵等级

            /// <summary>
            /// Only allocates the cell array. The UIToggle references are filled later in
            /// HuTiPanelInit.
            /// </summary>
            public HuTiEquip(int nCellCount, int nUnlockCount, KitBagePageDefine kitbagPage, EquipType et, int lv)
            {
                EquipCell = new UIToggle[nCellCount];
                UnlockCount = nUnlockCount;
                KitbagPage = kitbagPage;
                EquipmentType = et;
                Level = lv;
            }
        }

        //当前装备字段
        HuTiEquip m_CharacterEquip;                     // 角色装备
        HuTiEquip m_PetEquip;                           // 宠物装备
        HuTiEquip m_SealEquip;                          // 封印装备
        /// <summary>
        /// The bar shown in Panel_1. Equip, remove, devour and lookup code always act on this bar,
        /// and UpdateCurrentEquipCell switches it.
        /// </summary>
        HuTiEquip m_CurrentEquip;                       // 当前装备

        // 用于解锁背包的花销等级定义
        private int m_HuTiEquipUnlockCount = 0;         // 至此通过十个十个加
        /// <summary>
        /// Number of unlocked bag cells, counted from the first cell. Cells at or after this count
        /// show the lock sprite, and a click on them offers an unlock.
        /// </summary>
        private int m_YLBagUnlockCount = 0;             // 最小解锁的背包格子数
        /// <summary>
        /// Price computed by UnlockBagCellCondition and checked later by OnConfirmSilverCost once
        /// the alert is confirmed.
        /// </summary>
        private int m_SilverCostCount = 0;              // 消耗的银元宝数量
        /// <summary>
        /// Local position of the bag window when a press began. IsMovedBagWindow compares against
        /// it to tell a scroll from a drag.
        /// </summary>
        private Vector3 m_WindowOriginPos;              // 背包窗口的原始位置
        /// <summary>
        /// Number of items in the cache page, set by UpdateYLBagCache and
        /// GetAndUpdateCacheBagCount. It is checked against 12 before any draw.
        /// </summary>
        private int m_YLBagCacheCount = 0;              // 背包缓存的数量
        /// <summary>
        /// Local position of a pressed cell. It is restored on release and after a drop.
        /// </summary>
        private Vector3 m_YLBagItemOriginPos;           // 背包道具的原始位置
        /// <summary>
        /// 1-based bag index that a pending unlock would open up to.
        /// </summary>
        private int m_YLBagClickIndex = 0;              // 背包元灵点击的索引

        /// <summary>
        /// True while a one-key draw is running. OnObtainYuanLing and the spibutton handler then
        /// skip their redraws, so JiangLingAnimation controls what is shown.
        /// </summary>
        private bool m_isOnekeyJiangLing = false;       // 一键降灵的按钮状态
        /// <summary>
        /// Lock against repeat one-key presses. Update clears it 3.6 s after the press, and
        /// JiangLingAnimation clears it when its queue drains.
        /// </summary>
        private bool m_bOnekeyJiangLingButtonState = false;   // 一键降灵的按钮状态

        // 使用与吞噬的唯一标记
        private ulong m_DevourGuid_A = 0;
        /// <summary>
        /// Pair stored by ShowTips for OnConfirmDevour: A is the item kept and B is the item
        /// consumed.
        /// </summary>
        private ulong m_DevourGuid_B = 0;

        // 拖拽的元灵GUID信息
        private ulong m_currentClickGuid = 0;       // 当前按钮的GUID

        // 元灵的ID
        private uint m_ItemDropIndex = 0;
        /// <summary>
        /// Hidden sprite that holds the empty-cell icon. RetrievedToggle copies its atlas and
        /// sprite name into every cell it empties.
        /// </summary>
        private UISprite m_ToggleOriginICO;

        // 一些引用的对象
        private Player m_selfPlayer;                // 玩家对象的引用
        private YuanLingMgr m_selfYuanLingMgr;      // 元灵系统管理
        private StringTable m_StringTable;          // 文字表的对象
        /// <summary>
        /// Steps of a one-key draw, played one at a time by JiangLingAnimation.
        /// </summary>
        private Queue<JLAnimationData> m_JLAnimationQueue;   // 降灵动画的队列
        private List<UIToggle> m_BagCacheAnimationList;      // 背包缓存的动画队列
        private bool m_isOnekeySellClicked = false; // 是否一键售卖的点击
        private GameObject m_EquipPagePrevious;     // 装备栏页签往前
        private GameObject m_EquipPageAfterwards;   // 装备栏页签往后
        /// <summary>
        /// Filled in HuTiPanelInit with the character, seal and god bars in that order.
        /// </summary>
        private HuTiEquip[] m_EquipPanelList;       // 装备栏的页签数组
        /// <summary>
        /// Index of the shown bar, 0 to 2. UpdateCurrentEquipCell maps 0 to the character bar, 1 to
        /// m_PetEquip and 2 to m_SealEquip.
        /// </summary>
        private int m_CurEquipIndex;                // 当前装备栏界面的ID
        private Animation m_kEffect;               // 拾取元灵时发出的光的效果
        GameObject m_kShengJiEffect;                //元灵升级的动画特效
        /// <summary>
        /// Level-up effect template, loaded once by LoadShowEffect and then cloned by ShowEffect
        /// for each level-up.
        /// </summary>
        private GameObject m_LevelUpObject;
        private GameObject m_PickUpObject;

        // 音效的ID
        private uint m_uJiangLingSoundID = 0;
        /// <summary>
        /// IDs of the last draw and pickup sounds, kept so the previous one can be stopped before a
        /// new one starts.
        /// </summary>
        private uint m_uShiQuSoundID = 0;

        /// <summary>
        /// Bar unlock threshold. The god bar opens at this level and the seal bar at this level
        /// plus 25.
        /// </summary>
        private int MG_EQUIP_UNLOCK_LEVEL = 20;
        /// <summary>
        /// Time the bag spring has been running. -0.1 marks "not running"; Update resets it to that
        /// value.
        /// </summary>
        private float m_ColliderTime = -0.1f;

        private enum EquipType
        {
            CharacterEquip = 1,     // 角色装备
            PetEquip = 2,           // 宠物装备
            SealEquip = 3,          // 封印装备
        }

        /// <summary>
        /// Loaded god rank effects keyed by rank, so a rank is loaded once and later only re-shown.
        /// </summary>
        private Dictionary<int, GameObject> m_EffectGodPathDic;
        private readonly string EFFECT_PICKUP_PATH = "Effects/UI/UIYuanling/ShuaXin_Loop.zwres";

        public static string assetUrl = "UI/UIYuanLing.zwres";
        /// <summary>
        /// Only the Anchor_Center root is found here. Every other lookup in Start is relative to
        /// it.
        /// </summary>
        private void Awake()
        {
            m_MainPanel = transform.Find("Camera/Anchor_Center");
        }

        private void Start()
        {
            // When the novice guide is waiting on this window, opening it completes that guide
            // step.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIYuanLing/Camera/Anchor_Center");
            }

            ChangeUi(typeof(UIYuanLing));

            
            m_JiangLingPanel = m_MainPanel.Find("Panel_4");
            m_SuiPianPanel = m_MainPanel.Find("YuanLingDuiHuan");
            m_HuTiPanel = m_MainPanel.Find("Panel_1");

            // 界面的刷新
            m_JiangLingPanel.gameObject.SetActive(true);
            // The window opens on Panel_4. Panel_1 stays hidden until its tab is clicked.
            m_HuTiPanel.gameObject.SetActive(false);
            m_MainYeQian = new UIToggle[2];
            m_HuTiYeQian = new UIToggle[3];
            m_EquipYeQian = new UIToggle[3];
            m_YLBagCell = new UIToggle[36];
            m_YLBagCacheCell = new UIToggle[12];
            m_ShenShi = new Transform[5];
            m_SuiPianTable = new List<GameObject>();
            m_JLAnimationQueue = new Queue<JLAnimationData>();
            m_BagCacheAnimationList = new List<UIToggle>();

            // 初始化Toggle元灵的ICO
            GameObject ico = new GameObject();
            // Must be set up before any redraw below, because RetrievedToggle reads this sprite to
            // reset every cell it empties.
            ico.name = "ToggleOriginICO";
            ico.transform.parent = gameObject.transform;
            ico.SetActive(false);
            m_ToggleOriginICO = ico.AddComponent<UISprite>();
            // The empty-cell look is copied from cache cell Toggle_1's Background as the prefab
            // ships it.
            UISprite uisprite = m_JiangLingPanel.Find("Panel_Bag/GameObject/GameObject1/Toggle_1/Background").GetComponent<UISprite>();
            m_ToggleOriginICO.atlas = uisprite.atlas;
            m_ToggleOriginICO.spriteName = uisprite.spriteName;

            // 获取玩家的对象
            m_selfPlayer = GameClient.Instance.SelfPlayer;
            m_selfYuanLingMgr = GameClient.Instance.SelfPlayer.PlayerYuanLingMgr;
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            // The unlocked bag cell count is read once here and then kept current by the
            // spicellcount attribute handler.
            m_YLBagUnlockCount = m_selfPlayer.Data.GetAttribute(PlayerAttributes.spicellcount).AttributeValue.AsInt();
            m_YLBagCacheCount = 0;

            //主界面的页签
            m_MainYeQian[0] = m_MainPanel.Find("Panel_Yeqain/GameObject/Toggle_1").GetComponent<UIToggle>();
            m_MainYeQian[1] = m_MainPanel.Find("Panel_Yeqain/GameObject/Toggle_2").GetComponent<UIToggle>();

            m_kEffect = null;

            // 初始化元灵升级的动画特效
            m_kShengJiEffect = m_MainPanel.FindChild("Panel_Texiao").gameObject;

            // 初始化护体界面的模型
            GameObject ModelObject = m_HuTiPanel.FindChild("Texture").gameObject;
            // Receives the render texture created in DelayRender. OnDestroy releases that texture
            // through this component.
            m_ModelTexture = ModelObject.AddComponent<UITexture>();
            m_ModelTexture.depth = 2;

            // 初始化装备栏的页签
            m_EquipPagePrevious = m_HuTiPanel.FindChild("Image Button_YuoFan").gameObject;
            // The Previous arrow moves to a higher bar index and the Afterwards arrow to a lower
            // one. The lower-index arrow starts hidden because bar 0 is shown first.
            m_EquipPageAfterwards = m_HuTiPanel.FindChild("Image Button_ZuoFan").gameObject;
            UIEventListener.Get(m_EquipPagePrevious).onClick += OnPagePreviousBtnClicked;
            UIEventListener.Get(m_EquipPageAfterwards).onClick += OnPageAfterwardsBtnClicked;
            m_EquipPageAfterwards.SetActive(false);

            //关闭按钮点击注册
            UIEventListener.Get(m_MainPanel.Find("Panel_Di/Image Button").gameObject).onClick += this.OnYuanLingClose;
            // Both close buttons go to OnYuanLingClose, which tells them apart by comparing the
            // clicked object.
            UIEventListener.Get(m_SuiPianPanel.Find("Panel_YuanLingDuiHuan/Image Button").gameObject).onClick += this.OnYuanLingClose;

            // 页签切换时显示信息
            UIEventListener.Get(m_MainYeQian[0].gameObject).onClick += OnOpenJiangLingPanel;
            UIEventListener.Get(m_MainYeQian[1].gameObject).onClick += OnOpenHuTiPanel;

            //元灵降灵（第一阶)材质介绍
            UIEventListener.Get(m_MainPanel.Find("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick = (GameObject go) =>
            {
                // The help panel is opened and closed by plain assignment to onClick, which
                // replaces any earlier handler on those two objects.
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
            };

            UIEventListener.Get(m_MainPanel.FindChild("Panel_Bangzhu/Button").gameObject).onClick = (GameObject go) =>
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
            };

            // 元灵外包装
            m_MainPanel.FindChild("Panel_Beibaodou").gameObject.SetActive(false);

            // 当前灵魂碎片的数量
            int getSpiritNum = m_selfPlayer.Data.GetAttribute(PlayerAttributes.fragment).AttributeValue.AsInt();
            // Panel_4's fragment count. AttributeChanged keeps it current afterwards.
            UILabel LabelComponent = m_MainPanel.Find("Panel_4/Label_Num").GetComponent<UILabel>();
            LabelComponent.text = getSpiritNum.ToString();

            // 药神训练界面初始化
            JiangLingPanelInit();

            // 碎片界面初始化	
            SuiPianPanelInit();

            // 护体界面初始化
            HuTiPanelInit();

            // 更新元灵的缓存格子
            UpdateYLBagCache();

            // 更新背包界面的内容
            UpdateYLBag();

            // 刷新所有的装绑栏内容
            UpdateYLEquipCell(m_CurrentEquip);

            // 监听属性的变化
            m_selfPlayer.Data.OnAttributeChanged += OnYuanLingChanged;
            // Subscriptions come after all panels, cell arrays and m_CurrentEquip exist, since the
            // handlers index them directly. HuTiPanelInit must also run before
            // UpdateYLEquipCell(m_CurrentEquip), because it assigns m_CurrentEquip.
            m_selfPlayer.Data.KitBagSys.OnObtainItem += OnObtainYuanLing;
            m_selfPlayer.Data.KitBagSys.OnUpdateItem += OnUpdateYuanLing;
            m_selfPlayer.Data.KitBagSys.OnRemovedItem += OnRemovedYuanLing;

            // A second handler on the same event. AttributeChanged updates the currency labels and
            // Panel_4's fragment label, while OnYuanLingChanged handles unlock counts, light-up
            // and the exchange panel's label.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            SetPlayerResource();
            
            BeginUi(base.gameObject);
            TransformHelper.ChangeLayersRecursively(m_MainPanel, 8);
        }


		/// <summary>
		/// 属性变化
		/// </summary>
		/// <param name="attribute"></param>
		/// <param name="preVariable"></param>
		private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			// money, silver and gold all redraw the three labels together. fragment rereads the
			// current value from the player rather than using preVariable.
			switch(attribute.GetAttributeName())
			{
                case PlayerAttributes.money:
                case PlayerAttributes.silver :
                case PlayerAttributes.gold :
				{
					SetPlayerResource();
					break ;
				}
                case PlayerAttributes.fragment:
                    {
                        int getSpiritNum = m_selfPlayer.Data.GetAttribute(PlayerAttributes.fragment).AttributeValue.AsInt();
                        UILabel LabelComponent = m_MainPanel.Find("Panel_4/Label_Num").GetComponent<UILabel>();
                        LabelComponent.text = getSpiritNum.ToString();
                        break;
                    }
			}
		}

        
        /// <summary>
        /// The gold attribute fills the Jinyuanbao label and money fills the Jinbi label. Each
        /// value is read as ulong and shortened by ProduceLargeNumberString.
        /// </summary>
        private void SetPlayerResource()
        {
            UILabel labelGold = m_MainPanel.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            UILabel labelIngot = m_MainPanel.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Jinyuanbao_Di/Label").GetComponent<UILabel>();
            UILabel labelSilver = m_MainPanel.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label").GetComponent<UILabel>();

            ulong money = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.money).AttributeValue.AsULong();
            labelGold.text = MiscUtils.ProduceLargeNumberString(money);
            ulong ingot = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.gold).AttributeValue.AsULong();
            labelIngot.text = MiscUtils.ProduceLargeNumberString(ingot);
            ulong silver = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.silver).AttributeValue.AsULong();
            labelSilver.text = MiscUtils.ProduceLargeNumberString(silver);
        }

        /// <summary>
        ///显示角色信息
        /// </summary>
        private void ShowPlayerInfo()
        {
            // The bar shows how much of the current level's span is earned: (exp - exp at the
            // start of this level) / exp needed for the next level. For example, 1200 exp with a
            // level start of 1000 and 500 to the next level shows 0.4. At or above the table's
            // maximum level the bar is 0.
            UISlider myScroll = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_1/Sprite/Progress Bar").GetComponent<UISlider>();
            UILabel playerName = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_1/Label_Wanjiamingcheng").GetComponent<UILabel>();
            UILabel playerLevel = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_1/Sprite/Label2").GetComponent<UILabel>();
            LevelUpExperienceTable m_pLevelUpConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            uint level = (uint)GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsInt();
            if (level >= m_pLevelUpConfigTable.GetPlayerMaxLV())
            {
                myScroll.value = 0;
            }
            else
            {
                double dwNextLevelUpExperience = m_pLevelUpConfigTable.GetLevelUpExperience(level + 1);
                uint dwCurLvlBaseExperience = m_pLevelUpConfigTable.GetLvlExperience(level);
                double dCurrentExperience = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.exp).AttributeValue.AsDouble();
                double dGetExperience = (dCurrentExperience - dwCurLvlBaseExperience) / dwNextLevelUpExperience;
                myScroll.value = (float)dGetExperience;
            }
            playerLevel.text = level.ToString();
            playerName.text = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.name).AttributeValue.AsString();
        }

        /// <summary>
        ///显示元神信息
        /// </summary>
        private void ShowGodInfo()
        {
            UISlider m_EuiGodExpScroll = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_2/Sprite/Progress Bar").GetComponent<UISlider>();
            UILabel m_EuiGodlvlLabel = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_2/Sprite/Label2").GetComponent<UILabel>();
            LevelUpExperienceTable m_pLevelUpConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            uint god_level = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.godlevel).AttributeValue.AsUInt();
            uint godrank = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.godrank).AttributeValue.AsUInt();
            // Same fraction as ShowPlayerInfo, using godlevel and godexp, capped by the same
            // player maximum level from the table.
            if (god_level >= m_pLevelUpConfigTable.GetPlayerMaxLV())
            {
                m_EuiGodExpScroll.value = 0.0f;
            }
            else
            {
                double NextLevelUpExperience = m_pLevelUpConfigTable.GetLevelUpExperience(god_level + 1);
                double CurLvlBaseExperience = m_pLevelUpConfigTable.GetLvlExperience(god_level);
                double CurrentExperience = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.godexp).AttributeValue.AsDouble();
                double _dGetExperience = (CurrentExperience - CurLvlBaseExperience) / NextLevelUpExperience;
                m_EuiGodExpScroll.value = (float)(_dGetExperience);
            }

            m_EuiGodlvlLabel.text = god_level.ToString();

            // The name label shows the god rank converted by ChangeToBigNumber, followed by a
            // fixed suffix.
            string godFontColor = StringTable.instance.ChangeToBigNumber(godrank) + "阶元神";
            m_EuiGodlvlLabel.text = god_level.ToString();

            UILabel godNmae = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_2/Label_Wanjiamingcheng").GetComponent<UILabel>();
            godNmae.text = godFontColor;
        }

        /// <summary>
        ///显示护体信息
        /// </summary>
        private void ShowMGInfo(Item mg)
        {
            UISlider myScroll = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_3/Sprite/Progress Bar").GetComponent<UISlider>();
            UILabel level = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_3/Sprite/Label2").GetComponent<UILabel>();
            LevelUpExperienceTable m_pLevelUpConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
            // Same fraction as ShowPlayerInfo, using the given item's own level and itemexp
            // attributes. Callers pass the equipped item only when it is not null.
            uint mg_level = mg.GetAttribute(HeroAttributes.level).AttributeValue.AsUInt();
            if (mg_level >= m_pLevelUpConfigTable.GetPlayerMaxLV())
            {
                myScroll.value = 0;
            }
            else
            {
                uint dwNextLevelUpExperience = m_pLevelUpConfigTable.GetLevelUpExperience(mg_level + 1);
                uint dwCurLvlBaseExperience = m_pLevelUpConfigTable.GetLvlExperience(mg_level);
                double dCurrentExperience = mg.GetAttribute(HeroAttributes.itemexp).AttributeValue.AsDouble();
                double dGetExperience = (dCurrentExperience - dwCurLvlBaseExperience) / dwNextLevelUpExperience;
                myScroll.value = (float)dGetExperience;
            }
            level.text = mg_level.ToString();

            UILabel name = m_HuTiPanel.FindChild("Panel_Bag2/Object/Object_3/Label_Wanjiamingcheng").GetComponent<UILabel>();
            name.text = mg.GetAttribute(HeroAttributes.name).AttributeValue.AsString();
        }

        /// <summary>
        /// 增加金锭
        /// </summary>
        /// <param name="kGameObject"></param>
        private void OnAddGold(GameObject kGameObject)
        {
            // Opens the recharge window only when it is not already open, so repeated clicks do
            // not stack it.
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }

        /// <summary>
        /// 增加银元宝
        /// </summary>
        /// <param name="kGameObject"></param>
        private void OnAddMoney(GameObject kGameObject)
        {
            // Opens quick buy for money. The false argument is passed through unchanged.
            QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
        }

        /// <summary>
        /// RealTime.time of the last accepted one-key press. Update measures the 3.6 s lock from
        /// it.
        /// </summary>
        private float m_PressTime = 0;
        void Update()
        {
            // Clears the one-key lock 3.6 s after the press, unless JiangLingAnimation has already
            // cleared it.
            if (m_bOnekeyJiangLingButtonState && m_PressTime + 3.6f < RealTime.time)
            {
                m_bOnekeyJiangLingButtonState = false;
            }
            // Once the spring has run for a second, both the spring and the blocking box are
            // switched off and the counter returns to -0.1.
            if (m_ColliderTime >= 1f)
            {
                m_BackgroundBox.enabled = false;
                m_HuTiPanel.FindChild("Panel_Bag").GetComponent<SpringPanel>().enabled = false;
                m_ColliderTime = -0.1f;
            }

            // While the spring animates the bag page, the box is enabled on the first frame
            // (counter still ≤0) and the counter grows by the frame time. Starting from -0.1, it
            // passes 1.0 after about 1.1 s of frames. With no spring running, the box is off and
            // the counter is reset.
            if(m_HuTiPanel.FindChild("Panel_Bag").GetComponent<SpringPanel>() != null && m_HuTiPanel.FindChild("Panel_Bag").GetComponent<SpringPanel>().enabled)
            {
                if (m_ColliderTime <= 0f)
                {
                    m_BackgroundBox.enabled = true;
                }
                m_ColliderTime += Time.deltaTime;
            }
            else
            {
                m_BackgroundBox.enabled = false;
                m_ColliderTime = -0.1f;
            }
        }


        private bool isInitPlayerModel = false;
        /// <summary>
        /// Runs its body once per window. The flag is set after the loads are requested, not when
        /// they finish.
        /// </summary>
        private void InitPlayerModel()
        {
            if (!isInitPlayerModel)
            {
                // The player model loads asynchronously. OnLoadSelfPlayerFinished strips and
                // places it when it arrives.
                Singleton<UIAuxiliaryFunction>.Instance.CreatSelfPlayerModel(160f, m_HuTiPanel, OnLoadSelfPlayerFinished);
                ShowPlayerInfo();
                // The god model and info are shown only once the player level reaches the system's
                // open level, matching the check HuTiPanelInit uses for the god bar.
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
                {
                    int nGodRank = m_selfPlayer.Data.GetAttribute(PlayerAttributes.godrank).AttributeValue.AsInt();
                    ShowGodModel(nGodRank);
                    ShowGodInfo();
                }
                // The DefenderMG model and its info panel appear only while an item is equipped.
                if (m_selfPlayer.IMagicGhostMgr.CurrentEquipMG != null)
                {
                    LoadDefenderMGEntity();
                    ShowMGInfo(m_selfPlayer.IMagicGhostMgr.CurrentEquipMG);
                }

                isInitPlayerModel = true;
            }
        }

        /// <summary>
        /// Makes sure the guide's slot 0 draw request is sent at most once per window.
        /// </summary>
        private bool m_bIsYuanLingOnce = false;
        private bool m_bIsOnce = false;
        /// <summary>
        /// Makes sure the guide branch of OnBagCellOnClicked runs only once.
        /// </summary>
        private bool m_bIsOnceClicked = false;

        /// <summary>
        /// Set after a confirmed one-key blend. The next UpdateYLBag uses it to move the bag back
        /// to page Object_1.
        /// </summary>
        private bool m_bIsOnekeyBlendSuccess = false;

        /// <summary>
        /// Unsubscribes only while SelfPlayer still exists. Four handlers are removed through the
        /// cached m_selfPlayer and one through the live SelfPlayer.
        /// </summary>
        private void OnDestroy()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                m_selfPlayer.Data.OnAttributeChanged -= OnYuanLingChanged;
                m_selfPlayer.Data.KitBagSys.OnObtainItem -= OnObtainYuanLing;
                m_selfPlayer.Data.KitBagSys.OnUpdateItem -= OnUpdateYuanLing;
                m_selfPlayer.Data.KitBagSys.OnRemovedItem -= OnRemovedYuanLing;

                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            }

            if (null != m_SelfPlayerModel)
            {
                GameObject.DestroyImmediate(m_SelfPlayerModel);
            }

            // The render texture created by DelayRender is released, its contents discarded and
            // the object destroyed here.
            if (null != m_ModelTexture.mainTexture)
            {
                RenderTexture rTexture = m_ModelTexture.mainTexture as RenderTexture;
                rTexture.Release();
                rTexture.DiscardContents();
                Destroy(rTexture);
            }
        }


        //=====================================药师训练界面  START=====================================//

        /// <summary>
        ///药师训练界面关闭按钮
        /// </summary>
        /// <param name="btn"></param>
        private void OnYuanLingClose(GameObject btn)
        {
            // The exchange panel's close button only hides that panel and re-enables Panel_4's
            // buttons. Any other button closes the whole window through UIMgr.
            if (btn.Equals(m_SuiPianPanel.Find("Panel_YuanLingDuiHuan/Image Button").gameObject))
            {
                m_SuiPianPanel.gameObject.SetActive(false);
                JiangLingEnableButtons(true);
                return;
            }
            UIMgr.instance.CloseUi<UIYuanLing>();
        }

        /// <summary>
        /// 药师训练界面初始化（左侧）
        /// </summary>
        public void JiangLingPanelInit()
        {
            // Data Init
            for (int i = 0; i < 5; i++)
            {
                // Reverse fill: index 0 is Sprite_Di_5. OnJiangLingClicked switches on these
                // parent names while JiangLingLightup works by index, so both orders must stay
                // matched.
                m_ShenShi[i] = m_JiangLingPanel.Find("Sprite_Di_" + (5 - i));
            }
            // Slot 3 (Sprite_Di_2) starts with its price and ingot icon hidden. JiangLingLightup
            // swaps them with the Sprite_BiaoQian tag once that slot is lit.
            m_ShenShi[3].FindChild("Label_Qian").gameObject.SetActive(false);
            m_ShenShi[3].FindChild("Sprite_JinYuanBao").gameObject.SetActive(false);

            // Button Event
            UIEventListener.Get(m_JiangLingPanel.Find("Panel_3/Image Button_3").gameObject).onClick += this.OnOnekeyJiangLing;
            // The tag on Sprite_Di_2 opens the ingot star dialog, and the four Panel_3 buttons
            // open exchange, one-key draw, sell and pick.
            UIEventListener.Get(m_JiangLingPanel.Find("Panel_3/Image Button").gameObject).onClick += this.OnOnekeySell;
            UIEventListener.Get(m_JiangLingPanel.Find("Panel_3/Image Button_2").gameObject).onClick += this.OnOnekeyPick;
            UIEventListener.Get(m_JiangLingPanel.Find("Sprite_Di_2/Sprite_BiaoQian").gameObject).onClick += this.OnJinYuanDingXing;
            UIEventListener.Get(m_JiangLingPanel.Find("Panel_3/Image Button_1").gameObject).onClick += this.OnOpenExchangePanel;
            // Plain assignment here replaces any earlier click handler on the Jinbi button. The
            // Jinyuanbao button appends instead.
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject).onClick = this.OnAddMoney;
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Di/GameObject_Jinyuanbao/Sprite_Jinyuanbao_Di/Image Button").gameObject).onClick += this.OnAddGold;
            for (int i = 0; i < 12; i++)
            {
                // Cache cells are looked up as Toggle_1..Toggle_12 and start unselected. Each
                // click goes to OnYuanLingClicked, which ignores cells that are still empty.
                m_YLBagCacheCell[i] = m_JiangLingPanel.Find("Panel_Bag/GameObject/GameObject1/Toggle_" + (i + 1)).GetComponent<UIToggle>();
                m_YLBagCacheCell[i].value = false;
                UIEventListener.Get(m_YLBagCacheCell[i].gameObject).onClick += this.OnYuanLingClicked;
                m_YLBagCacheCell[i].gameObject.AddComponent<PlaySoundEffect>();
            }

            // 新手引导的功能
            Singleton<ZwNoviceGuideMng>.Instance.m_kFirstBagYuanLingObject = m_YLBagCacheCell[0].gameObject;

            for (int i = 0; i < 5; i++)
            {
                UIEventListener.Get(m_ShenShi[i].Find("Toggle").gameObject).onClick += this.OnJiangLingClicked;
                // Group 0 keeps the five slot toggles out of any NGUI radio group, so each keeps
                // its own on/off value.
                m_ShenShi[i].Find("Toggle").GetComponent<UIToggle>().group = 0;
            }

            //设置套为false
            m_ShenShi[4].Find("Toggle").GetComponent<UIToggle>().value = false;

            // Spirit Level Label Value
            SpiritMapTable spiritMapTable = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE);
            // Slot i's price label shows the table's consume value for level i+1; slot 0 reads
            // GetArriveSpiritConsume(1).
            for (uint i = 0; i < 5; i++)
            {
                uint lvEnouch = spiritMapTable.GetArriveSpiritConsume(i + 1);
                m_ShenShi[i].Find("Label_Qian").GetComponent<UILabel>().text = lvEnouch.ToString();
            }

            // Initial light-up comes from the spibutton bit mask, decoded in JiangLingLightup.
            JiangLingLightup(m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt());

            // The ingot star price is written on slot 3's tag label. OnJinYuanDingXing and
            // OnConfirmIngotStar read it back with Convert.ToInt32, so it must stay a plain
            // integer.
            m_ShenShi[3].Find("Sprite_BiaoQian/Label").GetComponent<UILabel>().text = "200";
            m_isOnekeyJiangLing = false;
            m_bOnekeyJiangLingButtonState = false;

            // A 2400×900 mask over Panel_4, lowered 190 units. It stays off until
            // JiangLingEnableButtons(false) turns it on.
            m_ButtonMask = CreateBackgroundBox(m_JiangLingPanel.gameObject, new Vector3(2400, 900, 0));
            m_ButtonMask.transform.localPosition = new Vector3(0, -190, 0);
            m_ButtonMask.enabled = false;
        }

        /// <summary>
        /// 打开药神训练界面
        /// </summary>
        /// <param name="jlPanel"></param>
        public void OnOpenJiangLingPanel(GameObject jlPanel)
        {
            // The cache is redrawn from the kit bag before showing, because OnUpdateYuanLing only
            // redraws it while Panel_4 is active.
            UpdateYLBagCache();
            m_JiangLingPanel.gameObject.SetActive(true);
            m_HuTiPanel.gameObject.SetActive(false);
            m_MainPanel.FindChild("Panel_Beibaodou").gameObject.SetActive(false);
        }

        /// <summary>
        /// 一键降灵
        /// </summary>
        /// <param name="go"></param>
        public void OnOnekeyJiangLing(GameObject go)
        {
            // Presses during the 3.6 s lock window are ignored.
            if (m_bOnekeyJiangLingButtonState)
            {
                return;
            }
            m_PressTime = RealTime.time;
            m_bOnekeyJiangLingButtonState = true;
            UpdateYLBagCache();
            // Draws only when the kit bag cache page holds fewer than 12 items. The one-key flag
            // then holds back item and spibutton redraws until JiangLingAnimation clears it.
            if (m_YLBagCacheCount < m_YLBagCacheCell.Length)
            {
                m_isOnekeyJiangLing = true;
                m_selfYuanLingMgr.OperationKoureiAction(go, true);
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("ONEKEY_SPIRIT_FAILURE_BAG_FULL"));
            }
        }

        /// <summary>
        /// 一键售卖
        /// </summary>
        /// <param name="go"></param>
        public void OnOnekeySell(GameObject go)
        {
            // Selling needs at least one white item in the cache page. Otherwise a toast is shown
            // and nothing moves.
            if (!CouldOnekeySell())
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("SELL_SPIRIT_FAILURE"));
                return;
            }
            UpdateYLBagCache();
            m_isOnekeySellClicked = true;
            // BagCacheAnimation clears the white cells one by one and then sends the sell request.
            StartBagCacheAnimation();
        }

        /// <summary>
        /// 一键拾取
        /// </summary>
        /// <param name="go"></param>
        public void OnOnekeyPick(GameObject go)
        {
            // Picking needs a non-white item in the cache and at least one free unlocked bag cell.
            // GetYLBagValidCount redraws the bag before counting.
            if (!CouldOnekeyPick())
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("PICK_SPIRIT_FAILURE"));
                return;
            }
            if (GetYLBagValidCount() <= 0)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("SPIRIT_BAG_FULL"));
                return;
            }
            UpdateYLBagCache();
            // The same coroutine as selling; the flag makes it move non-white items to the bag
            // instead.
            m_isOnekeySellClicked = false;
            StartBagCacheAnimation();
        }

        /// <summary>
        /// 打开交换界面
        /// </summary>
        /// <param name="go"></param>
        public void OnOpenExchangePanel(GameObject go)
        {
            // The exchange list is rebuilt every time before it is shown, so fragment balance and
            // rows are current.
            UpdateYLSuiPianTable();
            m_SuiPianPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// 金元定星
        /// </summary> 
        public void OnJinYuanDingXing(GameObject go)
        {
            int goldCount = m_selfPlayer.Data.GetAttribute(PlayerAttributes.gold).AttributeValue.AsInt();
            uint spiritLightup = m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt();

            // The price comes from the tag label set in JiangLingPanelInit. The balance and
            // light-up checks wait until OnConfirmIngotStar runs after confirmation.
            int lightupSilver = System.Convert.ToInt32(m_JiangLingPanel.Find("Sprite_Di_2/Sprite_BiaoQian/Label").GetComponent<UILabel>().text);
            string str = m_StringTable.GetString(LocalStringIndex.INGOT_STAR_CONSUME);
            UIMgr.instance.CallAlertWindow(string.Format(str, lightupSilver), OnConfirmIngotStar, false);
        }


        /// <summary>
        /// 点击背包的色子处理
        /// </summary>
        /// <param name="go"></param>
        public void OnYuanLingClicked(GameObject go)
        {
            // Only cells named with a GUID hold an item. Empty Toggle_N cells do nothing, and a
            // GUID no longer in the kit bag also returns early.
            if (IsYuanLingObject(go))
            {
                Item item = m_selfPlayer.Data.KitBagSys.GetItem(System.Convert.ToUInt64(go.name));
                if (null == item)
                {
                    return;
                }
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                // The color picks the outcome. White items are sold on click. Fragment items fly
                // to the Panel_1 tab without needing bag space. Any other color needs a free
                // unlocked bag cell, and with none the request is not sent.
                ItemColor yuanLingColor = (ItemColor)item.GetAttribute(global::HeroAttributes.itemcolor).AttributeValue.AsInt();
                int yuanLingIndex = item.GetAttribute(global::HeroAttributes.itemindex).AttributeValue.AsInt();
                if (yuanLingColor == ItemColor.WHITE)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SINGLE_SELL));
                    SoundManager.instance.PlaySoundEffect("CoinDropSound");
                }
                else if (yuanLingColor == ItemColor.SPIRIT_FRAGMENT)
                {
                    // The pickup glow starts after the 0.6 s flight and is stopped again 0.8 s
                    // after the click.
                    StartCoroutine(DelayPlayEffect());
                    MoveToAnimation(go, m_MainYeQian[1].gameObject.transform.position);
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SINGLE_SPIRIT_FRAGMENT));
                    StartCoroutine(DelayOneStopEffect());
                }
                else if (GetYLBagValidCount() > 0)
                {
                    StartCoroutine(DelayPlayEffect());
                    MoveToAnimation(go, m_MainYeQian[1].gameObject.transform.position);
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SINGLE_PICK));
                    StartCoroutine(DelayOneStopEffect());
                }
                else
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.ONEKEY_SPIRIT_FAILURE_BAG_FULL));
                    return;
                }
                // Every accepted case sends the same single-click request; the server decides the
                // effect from the item.
                m_selfYuanLingMgr.SendSingleClickSpiritMsg(item.ItemGuid);
            }
        }

        /// <summary>
        /// 点击灵根
        /// </summary>
        /// <param name="go"></param>
        public void OnJiangLingClicked(GameObject go)
        {
            // Recounts occupied cache cells from the cell names before the full-cache checks
            // below.
            GetAndUpdateCacheBagCount();
            switch (go.transform.parent.name)
            {
                // Sprite_Di_5 is slot 0. During guide step 77 it sends exactly one draw request
                // with argument 1, finishes the guide task and skips the full-cache check. Outside
                // that step it draws like the other slots when the cache has room.
                case "Sprite_Di_5":
                    if ((Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide) && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 77)
                    {
                        if (!m_bIsYuanLingOnce)
                        {
                            m_bIsYuanLingOnce = true;
                            m_selfYuanLingMgr.SendJiangLingMsg(1u);
                            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                            {
                                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                            }
                        }
                    }

                    else
                    {
                        if (m_YLBagCacheCount >= m_YLBagCacheCell.Length)
                        {
                            UIMgr.instance.ShowToast(m_StringTable.GetString("ONEKEY_SPIRIT_FAILURE_BAG_FULL"));
                        }
                        else
                        {
                            m_selfYuanLingMgr.OperationKoureiAction(go, false);
                        }
                    }
                    break;
                case "Sprite_Di_4":
                case "Sprite_Di_3":
                case "Sprite_Di_2":
                case "Sprite_Di_1":
                    // Other slots draw only if the cache has room. Afterwards slot 0's toggle is
                    // forced on.
                    if (m_YLBagCacheCount >= m_YLBagCacheCell.Length)
                    {
                        UIMgr.instance.ShowToast(m_StringTable.GetString("ONEKEY_SPIRIT_FAILURE_BAG_FULL"));
                    }
                    else
                    {
                        m_selfYuanLingMgr.OperationKoureiAction(go, false);
                        m_ShenShi[0].Find("Toggle").GetComponent<UIToggle>().value = true;
                    }
                    break;
            }
            // The draw sound plays on every click, including when the full-cache toast was shown
            // instead.
            SoundManager.instance.PlaySoundEffect("YiJianJianLing");

        }

        /// <summary>
        /// 药师训练界面点亮（左侧）
        /// </summary>
        /// <param name="lightup"></param>
        public void JiangLingLightup(uint lightup)
        {
            // Masks for slots 1 to 4. Slot 0's entry is 0 because the loop always treats slot 0 as
            // lit.
            uint[] spiritBits = new uint[5]{ 
                0u,
                1u,
                2u,
                4u,
                8u
            };

            bool isActive = false;
            for (int i = 0; i < 5; i++)
            {
                // Example, lightup 5 (bits 1 and 4): slots 0, 1 and 3 are lit, with colliders on
                // and white backgrounds. Slots 2 and 4 are unset, greyed and have their colliders
                // off.
                if ((lightup & spiritBits[i]) != 0 || i == 0)
                {
                    isActive = true;
                }
                else
                {
                    isActive = false;
                }
                m_ShenShi[i].Find("Toggle").GetComponent<UIToggle>().value = isActive;
                EnableButton(m_ShenShi[i].Find("Toggle").gameObject, isActive);
                SetGreyBackground(m_ShenShi[i].Find("Toggle/Background"), isActive);

                // Re-evaluated on each pass. The final state follows slot 3's own toggle once the
                // loop has set it.
                if (m_ShenShi[3].Find("Toggle").GetComponent<UIToggle>().value)
                {
                    m_ShenShi[3].FindChild("Label_Qian").gameObject.SetActive(true);
                    m_ShenShi[3].FindChild("Sprite_JinYuanBao").gameObject.SetActive(true);
                    m_ShenShi[3].FindChild("Sprite_BiaoQian").gameObject.SetActive(false);
                }
                else
                {
                    m_ShenShi[3].FindChild("Label_Qian").gameObject.SetActive(false);
                    m_ShenShi[3].FindChild("Sprite_JinYuanBao").gameObject.SetActive(false);
                    m_ShenShi[3].FindChild("Sprite_BiaoQian").gameObject.SetActive(true);
                }

                // Clears every slot's Sprite marker so that only one is shown after the next loop.
                SetActiveObject(m_ShenShi[i], "Sprite", false);
            }

            // Scanning from the top, the highest lit slot gets the marker. With lightup 5 that is
            // slot 3; with lightup 0 the loop falls through to slot 0.
            for (int i = 4; i >= 0; --i)
            {
                if ((lightup & spiritBits[i]) != 0 || i == 0)
                {
                    SetActiveObject(m_ShenShi[i], "Sprite", true);
                    break;
                }
            }
        }

        /// <summary>
        /// 药师训练界面点击按钮
        /// </summary>
        /// <param name="isEnable"></param>
        private void JiangLingEnableButtons(bool isEnable)
        {
            // The mask is the inverse of the enable flag: it blocks Panel_4 while the buttons are
            // off.
            m_ButtonMask.enabled = !isEnable;
            string[] componentName = new string[5] { 
                "Image Button_1", 
                "Image Button_3", 
                "Image Button",
                "Image Button_2",
                "Sprite_Di_2/Sprite_BiaoQian"
            };

            EnableButton(m_MainPanel.Find("Panel_Di/Image Button").gameObject, isEnable);
            EnableButtons(m_JiangLingPanel, componentName, isEnable);
            // Re-enabling goes through JiangLingLightup, so slot colliders return only for lit
            // slots. Disabling turns off all five slot colliders in the loop below.
            if (isEnable)
            {
                JiangLingLightup(m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt());
            }
            for (int i = 0; i < m_YLBagCacheCell.Length; i++)
            {
                EnableButton(m_YLBagCacheCell[i].gameObject, isEnable);
                // The loop runs over the 12 cache cells and reuses its first five indices to reach
                // the five slot toggles.
                if (i < 5 && !isEnable)  //四个灵珠和灵橖
                {
                    EnableButton(m_ShenShi[i].Find("Toggle").gameObject, isEnable);
                }
            }
        }

        /// <summary>
        /// 设置药神训练界面中灵根的后台色
        /// </summary>
        /// <param name="obj">灵根背景Sprite，有点亮底材料</param>
        /// <param name="isSetGrey">是否已点亮</param>
        private void SetGreyBackground(Transform obj, bool isSetGrey)
        {
            // true leaves the sprite white (lit) and false tints it grey. Objects without a
            // UISprite are left as they are.
            UISprite uisprite = obj.GetComponent<UISprite>();
            if (uisprite == null)
            {
                return;
            }
            if (isSetGrey)
            {
                uisprite.color = Color.white;
            }
            else
            {
                uisprite.color = Color.grey;

            }
        }

        /// <summary>
        /// 获取并更新暂存格子中的元灵数量
        /// </summary>
        /// <returns></returns>
        private int GetAndUpdateCacheBagCount()
        {
            // Counts cells whose name does not begin with Toggle, which are the cells holding a
            // GUID. With 4 of 12 filled it stores and returns 4.
            m_YLBagCacheCount = 0;
            foreach (UIToggle bagCacheCell in m_YLBagCacheCell)
            {
                if (bagCacheCell.name.Substring(0, 6) != "Toggle") m_YLBagCacheCount++;
            }
            return m_YLBagCacheCount;
        }

        /// <summary>
        /// 是否可以一键售卖或拾取
        /// </summary>
        /// <returns></returns>
        private bool CouldOnekeySellOrPick(bool isOnekeySell)
        {
            // Reads the CACHE_KITBAG page, not the cells. A missing page or no match gives false;
            // the first matching item returns true.
            KitBagPage kitBag = m_selfPlayer.Data.KitBagSys.GetPage((uint)KitBagePageDefine.CACHE_KITBAG);
            if (null == kitBag)
            {
                return false;
            }
            List<Item> bag = kitBag.GetPageItems();
            for (int i = 0; i < bag.Count; i++)
            {
                ItemColor itemColor = (ItemColor)bag[i].GetAttribute(HeroAttributes.itemcolor).AttributeValue.AsInt();
                // Sell needs any white item; pick needs any item of another color.
                if (isOnekeySell)
                {
                    if (itemColor == ItemColor.WHITE)
                    {
                        return true;
                    }
                }
                else if (itemColor != ItemColor.WHITE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否可以一键售卖
        /// </summary>
        /// <returns></returns>
        private bool CouldOnekeySell()
        {
            return CouldOnekeySellOrPick(true);
        }

        /// <summary>
        /// 是否可以一键拾取
        /// </summary>
        /// <returns></returns>
        private bool CouldOnekeyPick()
        {
            return CouldOnekeySellOrPick(false);
        }

        /// <summary>
        /// 碎片兑换界面初始化
        /// </summary>
        private void SuiPianPanelInit()
        {
            for (int i = 0; i < 4; i++)
            {
                m_SuiPianTable.Add(m_SuiPianPanel.Find("Panel_ChaKanKuang/Object_Fan/Object_1/Toggle_" + (i + 1)).gameObject);
            }

            // The four prefab rows stay hidden until UpdateYLSuiPianTable fills them and names
            // each row with its item id.
            for (int i = 0; i < 4; i++)
            {
                UIEventListener.Get(m_SuiPianTable[i].transform.Find("Button").gameObject).onClick += this.OnSuiPianExchange;
                m_SuiPianTable[i].gameObject.SetActive(false);
            }
            // Keeps the list inside its panel and turns off dragging while all rows fit.
            m_SuiPianPanel.Find("Panel_ChaKanKuang").GetComponent<UIScrollView>().restrictWithinPanel = true;
            m_SuiPianPanel.Find("Panel_ChaKanKuang").GetComponent<UIScrollView>().disableDragIfFits = true;
        }

		/// <summary>
		/// 碎片的兑换按钮点击
		/// </summary>
		/// <param name="go"></param>
        public void OnSuiPianExchange(GameObject go)
        {
            // A row is renamed to its item id once filled. A row still named Toggle_N has no
            // entry, so its click is ignored.
            if (go.transform.parent.name.Substring(0, 6) == "Toggle")
            {
                return;
            }
            uint id = System.Convert.ToUInt32(go.transform.parent.name);

            uint nSoulFragment = m_selfPlayer.Data.GetAttribute(PlayerAttributes.fragment).AttributeValue.AsUInt();


            uint exchangeSoul = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetExchangeSpiritConsume(id);

            // The exchange is sent only if the fragment balance covers this id's table cost and an
            // unlocked bag cell is free. The success toast and sound follow the request without
            // waiting for a reply.
            if (nSoulFragment >= exchangeSoul && GetYLBagValidCount() > 0)
            {
                m_selfYuanLingMgr.SendExchangeMsg(id);
                UIMgr.instance.ShowToast(m_StringTable.GetString("EXCHANGE_SPIRIT_SUCCESS"));
                SoundManager.instance.PlaySoundEffect("jiangli");
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("EXCHANGE_SPIRIT_FAILURE"));
            }
        }

        /// <summary>
        /// 更新碎片的兑换表
        /// </summary>
        private void UpdateYLSuiPianTable()
        {
            // Fills one row per FragmentDict entry, in the dictionary's enumeration order, cloning
            // extra rows as needed.
            Dictionary<uint, FragmentTableInfo> FragmentDict = null;
            FragmentDict = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).FragmentDict;
            int nSoulFragment = m_selfPlayer.Data.GetAttribute(PlayerAttributes.fragment).AttributeValue.AsInt();
            UILabel soulNumLabel = m_SuiPianPanel.Find("Panel_YuanLingDuiHuan/Label_Num").GetComponent<UILabel>();
            soulNumLabel.text = nSoulFragment.ToString();

            //更新兑换表格
            int ordinal = 0;
            foreach (KeyValuePair<uint, FragmentTableInfo> entry in FragmentDict)
            {
                if(ordinal >= m_SuiPianTable.Count)
                {
                    // The step dY is the gap between rows 0 and 1, so at least two rows must
                    // exist. Each clone of the last row is shifted one more step.
                    float dY = m_SuiPianTable[1].transform.localPosition.y - m_SuiPianTable[0].transform.localPosition.y;
                    GameObject obj = CloneObject(m_SuiPianTable[m_SuiPianTable.Count - 1]);
                    // Clones get their own click handler, because the listener lives on the
                    // clone's new Button child.
                    UIEventListener.Get(obj.transform.Find("Button").gameObject).onClick += this.OnSuiPianExchange;
                    obj.transform.localPosition += new Vector3(0, dY, 0);
                    m_SuiPianTable.Add(obj);
                }
                uint itemId = entry.Value.ft_itemID;
                uint consumeNum = entry.Value.ft_consumeFragment;
                Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemId);
                // An entry whose item template is missing is skipped without advancing ordinal, so
                // the next entry fills the same row.
                if(item == null)
                {
                    continue;
                }
                UISprite objSprite = m_SuiPianTable[ordinal].transform.Find("Sprite_TuBiao").GetComponent<UISprite>();
                SetActiveObject(objSprite, true);
                UILabel objNameLabel = m_SuiPianTable[ordinal].transform.Find("Label_Name").GetComponent<UILabel>();
                UILabel objDetailLabel = m_SuiPianTable[ordinal].transform.Find("Label_XiangXi").GetComponent<UILabel>();
                UILabel objNumLabel = m_SuiPianTable[ordinal].transform.Find("Label_Num").GetComponent<UILabel>();

                objSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute(HeroAttributes.atlas).AttributeValue.AsString());
                objSprite.spriteName = item.GetAttribute(HeroAttributes.ico).AttributeValue.AsString();
                objNameLabel.text = item.GetAttribute(HeroAttributes.name).AttributeValue.AsString();
                objDetailLabel.text = item.GetAttribute(HeroAttributes.itemtips1).AttributeValue.AsString();
                objNumLabel.text = consumeNum.ToString();
				
                // OnSuiPianExchange parses this name back as the id to exchange.
                m_SuiPianTable[ordinal].name = itemId.ToString();
                m_SuiPianTable[ordinal].gameObject.SetActive(true);

                ordinal++;
            }
            //更新箱体大小
            BoxCollider obj1 = m_SuiPianPanel.Find("Panel_ChaKanKuang/Object_Fan/Object_1").GetComponent<BoxCollider>();
            // The collider is 75 units high per row, counting hidden rows. The center moves down
            // by half of the growth over its current height: 6 rows on a 300-high collider give
            // height 450 and center y -75.
            float newSize = m_SuiPianTable.Count * 75;
            obj1.center = new Vector3(obj1.center.x, -(newSize - obj1.size.y) / 2, 0);
            obj1.size = new Vector3(obj1.size.x, newSize, 0);
        }

        //=====================================药师训练界面  END=====================================//



        //===================================== 加载身体 START =====================================//

        /// <summary>
        /// 技父界面初始化
        /// </summary>
        private void HuTiPanelInit()
        {
            m_EquipPanelList = new HuTiEquip[3];

            int nPlayerLevel = m_selfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsInt();
            // The character bar opens one cell per ten player levels: level 35 gives 3 usable
            // cells.
            int nPlayerRank = nPlayerLevel / 10;
            m_CharacterEquip = new HuTiEquip(10, nPlayerRank, KitBagePageDefine.EQUIPMENT_KITBAG, EquipType.CharacterEquip, nPlayerLevel);
            m_EquipPanelList[0] = m_CharacterEquip;

            // 初始化附神装备栏
            int nMGLevel = 0;
            if (m_selfPlayer.IMagicGhostMgr.CurrentEquipMG != null)
            {
                nMGLevel = m_selfPlayer.IMagicGhostMgr.CurrentEquipMG.GetAttribute(HeroAttributes.level).AttributeValue.AsInt();
                // The seal bar has no cells until the equipped item reaches MG_EQUIP_UNLOCK_LEVEL
                // + 25 (45), then one per ten levels, so level 52 gives 5. With nothing equipped
                // it stays at 0 and its level stays 0.
                nPlayerRank = nMGLevel >= (MG_EQUIP_UNLOCK_LEVEL + 25) ? nMGLevel / 10 : 0;
            }
            else
            {
                nPlayerRank = 0;
            }
            m_SealEquip = new HuTiEquip(10, nPlayerRank, KitBagePageDefine.MAGIC_GHOST_EQUIPMENT_KITBAG, EquipType.SealEquip, nMGLevel);
            m_EquipPanelList[1] = m_SealEquip;

            // 初始化元神装备栏
            int nGodLevel = 0;
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
            {
                nGodLevel = m_selfPlayer.Data.GetAttribute(PlayerAttributes.godlevel).AttributeValue.AsInt();
                // The god bar opens at godlevel 20, then one cell per ten levels: godlevel 27
                // gives 2. Below the system open level it stays at 0.
                nPlayerRank = nGodLevel >= MG_EQUIP_UNLOCK_LEVEL ? nGodLevel / 10 : 0;
            }
            else
            {
                nPlayerRank = 0;
            }
            m_PetEquip = new HuTiEquip(10, nPlayerRank, KitBagePageDefine.GODEQUIPMENT_KITBAG, EquipType.PetEquip, nGodLevel);
            m_EquipPanelList[2] = m_PetEquip;

            // Bar 0 is current at start. The page arrows and bar tabs change m_CurEquipIndex, and
            // UpdateEquipPanel then maps it to a bar.
            m_CurEquipIndex = 0;        // 页签的索引
            m_CurrentEquip = m_CharacterEquip;

            m_Scroll_Bag = m_HuTiPanel.Find("Panel_Bag").GetComponent<UIScrollView>();
            m_ViewCenter_Bag = m_HuTiPanel.Find("Panel_Bag/Object").GetComponent<UICenterOnChild>();
            // 背包扩充按钮的注册事件
            UIEventListener.Get(m_HuTiPanel.Find("Image Button_Zuo").gameObject).onClick += this.OnOnekeyBlend;
            // Image Button_Zuo requests a one-key blend and Image Button_You asks the server to
            // tidy the bag.
            UIEventListener.Get(m_HuTiPanel.Find("Image Button_You").gameObject).onClick += this.OnYuanLingClearup;

            // 初始化背包的页签
            for (int i = 0; i < 3; i++)
            {
                // Bag page tabs Toggle1..Toggle3 share radio group 19. YeQianOnClicked reads the
                // digit after Toggle as the page number.
                m_HuTiYeQian[i] = m_MainPanel.Find("Panel_Beibaodou/Toggle" + (i + 1)).GetComponent<UIToggle>();
                m_HuTiYeQian[i].GetComponent<UIToggle>().group = 19;
                UIEventListener.Get(m_HuTiYeQian[i].gameObject).onClick += YeQianOnClicked;
            }

            //初始化装备栏的页签
            for (int i = 0; i < 3; i++)
            {
                m_EquipYeQian[i] = m_HuTiPanel.Find("Toggle" + (i + 1)).GetComponent<UIToggle>();
                BoxCollider bc = m_EquipYeQian[i].gameObject.GetComponent<BoxCollider>();
                // Each bar tab's collider is reset to a 20×26 box at its center. Only tab 0 starts
                // active.
                bc.center = new Vector3(0, 0, 0);
                bc.size = new Vector3(20, 26, 0);
                m_EquipYeQian[i].startsActive = false;
                UIEventListener.Get(m_EquipYeQian[i].gameObject).onClick += EquipYeQianOnClicked;
            }
            m_EquipYeQian[0].value = true;
            m_EquipYeQian[0].startsActive = true;
            // 装备栏添加点击事件
            for (int i = 0; i < 10; i++)
            {
                // The cells of all three bars get the same click, drag, drop and press handlers as
                // the bag cells, so a drag can start in a bar and drop on the bag, or the reverse.
                m_CharacterEquip.EquipCell[i] = m_HuTiPanel.Find("Panel_Bag2/Object/Object_1/Toggle_" + (i + 1)).GetComponent<UIToggle>();
                m_CharacterEquip.EquipCell[i].optionCanBeNone = true;
				m_CharacterEquip.EquipCell[i].value = false;
				
                m_PetEquip.EquipCell[i] = m_HuTiPanel.Find("Panel_Bag2/Object/Object_2/Toggle_" + (i + 1)).GetComponent<UIToggle>();
                m_PetEquip.EquipCell[i].optionCanBeNone = true;
				m_PetEquip.EquipCell[i].value = false;
				
                m_SealEquip.EquipCell[i] = m_HuTiPanel.Find("Panel_Bag2/Object/Object_3/Toggle_" + (i + 1)).GetComponent<UIToggle>();
                m_SealEquip.EquipCell[i].value = false;

                UIEventListener.Get(m_CharacterEquip.EquipCell[i].gameObject).onClick += EquipmentCellOnClicked;
                UIEventListener.Get(m_PetEquip.EquipCell[i].gameObject).onClick += EquipmentCellOnClicked;
                UIEventListener.Get(m_SealEquip.EquipCell[i].gameObject).onClick += EquipmentCellOnClicked;

                UIEventListener.Get(m_CharacterEquip.EquipCell[i].gameObject).onDrag = OnBagCellOnDragged;
                UIEventListener.Get(m_PetEquip.EquipCell[i].gameObject).onDrag += OnBagCellOnDragged;
                UIEventListener.Get(m_SealEquip.EquipCell[i].gameObject).onDrag += OnBagCellOnDragged;

                UIEventListener.Get(m_CharacterEquip.EquipCell[i].gameObject).onDrop += OnBagCellOnDropped;
                UIEventListener.Get(m_PetEquip.EquipCell[i].gameObject).onDrop += OnBagCellOnDropped;
                UIEventListener.Get(m_SealEquip.EquipCell[i].gameObject).onDrop += OnBagCellOnDropped;

                UIEventListener.Get(m_CharacterEquip.EquipCell[i].gameObject).onPress = OnBagCellOnPressed;
                UIEventListener.Get(m_PetEquip.EquipCell[i].gameObject).onPress += OnBagCellOnPressed;
                UIEventListener.Get(m_SealEquip.EquipCell[i].gameObject).onPress += OnBagCellOnPressed;

                // Every bar cell carries a UIDragDropItem. IsYuanLingObject later turns it on or
                // off depending on whether the cell holds an item.
                m_CharacterEquip.EquipCell[i].gameObject.AddComponent<UIDragDropItem>();
                m_PetEquip.EquipCell[i].gameObject.AddComponent<UIDragDropItem>();
                m_SealEquip.EquipCell[i].gameObject.AddComponent<UIDragDropItem>();
            }


            // 对背包格子注册点击事件
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    // Page-major index: page j (Object_j+1), cell i (Toggle_i+1) goes to slot
                    // j*12+i, so page 2 cell 1 is index 12.
                    m_YLBagCell[j * 12 + i] = m_HuTiPanel.Find("Panel_Bag/Object/Object_" + (j + 1) + "/Toggle_" + (i + 1)).GetComponent<UIToggle>();
                    m_YLBagCell[j * 12 + i].optionCanBeNone = true;
					m_YLBagCell[j * 12 + i].value = false;
					
                    // The lock icon is drawn at depth 7, above the item icon. The Background stays
                    // hidden until an item fills the cell.
                    m_YLBagCell[j * 12 + i].gameObject.transform.FindChild("SuoDing").GetComponent<UISprite>().depth = 7;
                    m_YLBagCell[j * 12 + i].gameObject.transform.FindChild("Background").gameObject.SetActive(false);
                    UIEventListener.Get(m_YLBagCell[j * 12 + i].gameObject).onClick += this.OnBagCellOnClicked;
                    UIEventListener.Get(m_YLBagCell[j * 12 + i].gameObject).onDrag += this.OnBagCellOnDragged;
                    UIEventListener.Get(m_YLBagCell[j * 12 + i].gameObject).onDrop += this.OnBagCellOnDropped;
                    UIEventListener.Get(m_YLBagCell[j * 12 + i].gameObject).onPress += this.OnBagCellOnPressed;
                    UIDragDropItem uiDragDropItem = m_YLBagCell[j * 12 + i].gameObject.AddComponent<UIDragDropItem>();
                    // PressAndHold starts a drag only after a hold, so a quick swipe scrolls the
                    // bag page instead.
                    uiDragDropItem.restriction = UIDragDropItem.Restriction.PressAndHold;

                    // add sfx
                    PlaySoundEffect script = m_YLBagCell[j * 12 + i].gameObject.AddComponent<PlaySoundEffect>();
                    // The click sound stays off on empty cells. AddItemToBag and
                    // SetToggleForItemGuid enable it when they fill the cell.
                    if ( null != script )
                    {
                        script.enabled = false;
                    }
                }
            }

            // 新手引导的功能
            Singleton<ZwNoviceGuideMng>.Instance.m_kFirstYuanLingObject = m_YLBagCell[0].gameObject;


            // 默认不可操作
            SetComponentEnableds<UIDragDropItem>(m_YLBagCell, false);



            // 当没有触发LockCell时，需要设置BoxCollider可用
            m_HuTiPanel.Find("Panel_Bag/Object/Object_1").GetComponent<BoxCollider>().enabled = true;
            m_HuTiPanel.Find("Panel_Bag/Object/Object_2").GetComponent<BoxCollider>().enabled = true;
            // When centering finishes, OnDragPanelFinished syncs the bag tabs with the centered
            // page.
            m_ViewCenter_Bag.onFinished = OnDragPanelFinished;


            // 拖拽的根节点
            m_HuTiPanel.FindChild("Panel_Bag2/Object").GetComponent<UIDragDropRoot>();
            // Adds the drag-drop root to the bars' container only if the prefab has none.
            if (m_HuTiPanel.FindChild("Panel_Bag2/Object").GetComponent<UIDragDropRoot>() == null)
            {
                m_HuTiPanel.FindChild("Panel_Bag2/Object").gameObject.AddComponent<UIDragDropRoot>();
            }
            // 更新背包中的数据（必要）
            UpdateYLEquipCell(m_CharacterEquip);
            // All three bars are drawn before LockCell, because UpdateYLEquipCell only touches
            // cells below each bar's unlock count.
            UpdateYLEquipCell(m_PetEquip);
            UpdateYLEquipCell(m_SealEquip);

            // 锁住格子和背景（初始化）
            LockCell(m_CharacterEquip.EquipCell, m_CharacterEquip.UnlockCount, true);
            // The seal and god bars pass themselves to LockCell, so a zero count shows the bar's
            // own threshold level instead of 10.
            LockCell(m_PetEquip, null, m_PetEquip.UnlockCount, true);
            LockCell(m_SealEquip, null, m_SealEquip.UnlockCount, true);
            LockCell(m_YLBagCell, m_YLBagUnlockCount);

            // Must exist before InitPlayerModel, because ShowGodModel reads and fills this
            // dictionary.
            m_EffectGodPathDic = new Dictionary<int, GameObject>();


            // Init Player Model  同时加载元神的等级
            InitPlayerModel();


            // A 1200×900 blocker over the bag, enabled by Update while the bag springs and by
            // presses on filled cells.
            m_BackgroundBox = CreateBackgroundBox(m_HuTiPanel.Find("Panel_Bag").gameObject, new Vector3(1200, 900, 0));
        }

        /// <summary>
        /// 技父界面打开
        /// </summary>
        /// <param name="go"></param>
        public void OnOpenHuTiPanel(GameObject go)
        {
            // The first opening of Panel_1 in this window can complete a guide step.
            if (!m_bIsOnce)
            {
                m_bIsOnce = true;
                if(Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
            }

            
            m_MainPanel.FindChild("Panel_Beibaodou").gameObject.SetActive(true);
            // Panel_1 always reopens on bar 0. UpdateEquipPanel then sets m_CurrentEquip to match.
            m_CurEquipIndex = 0;
            ShowEquipYuanLingModel();
            UpdateYLBag();
            UpdateYLEquipCell(m_CharacterEquip);
            UpdateShowYLTotal(m_CharacterEquip);
            UpdateEquipPanel();
            m_JiangLingPanel.gameObject.SetActive(false);
            m_HuTiPanel.gameObject.SetActive(true);

            // Any leftover spring on the bag is stopped on opening, so the page does not drift and
            // Update turns the blocker off.
            SpringPanel springpanel = m_HuTiPanel.Find("Panel_Bag").GetComponent<SpringPanel>();

            if (null != springpanel)
            {
                // 开启的时候关闭，不能拖动
                springpanel.enabled = false;
            }

            // If the player model is already placed, its idle loop starts at once. Otherwise it
            // starts after one second, giving the asynchronous load time to finish.
            if (null != m_HuTiPanel.Find("PlayerModel") && null != m_HuTiPanel.Find("PlayerModel").GetChild(0))
            {
                StartCoroutine(SetPlayerModelState(0f));
            }
            else
            {
                StartCoroutine(SetPlayerModelState(1f));
            }
        }

        // 播放玩家模型的待机动画
        private IEnumerator SetPlayerModelState(float fTime)
        {
            // Loops idle_c on the model's first child. It expects PlayerModel to exist under
            // Panel_1 by the time the wait ends.
            yield return new WaitForSeconds(fTime);
            Animation animation = m_HuTiPanel.Find("PlayerModel").GetChild(0).animation;
            animation["idle_c"].wrapMode = WrapMode.Loop;
            animation.Play("idle_c");
        }
    
        /// <summary>
        /// 翻页键切换
        /// </summary>
        /// <param name="btn"></param>
        public void OnPagePreviousBtnClicked(GameObject btn)
        {
            // Moves toward a higher bar index, stopping at 2.
            if (m_CurEquipIndex < 2)
            {
                m_CurEquipIndex++;
                UpdateEquipPanel();
            }
        }

        /// <summary>
        /// 翻页键切换
        /// </summary>
        /// <param name="btn"></param>
        public void OnPageAfterwardsBtnClicked(GameObject btn)
        {
            // Moves toward a lower bar index, stopping at 0.
            if (m_CurEquipIndex > 0)
            {
                m_CurEquipIndex--;
                UpdateEquipPanel();
            }
        }

        /// <summary>
        /// 更新装备栏的信息
        /// </summary>
        public void UpdateEquipPanel()
        {
            // m_CurrentEquip is switched first, so the following steps read the new bar.
            UpdateCurrentEquipCell((uint)m_CurEquipIndex);
            UpdateShowYLTotal(m_CurrentEquip);
            // Re-enables the colliders on every bag cell and on the new bar's cells.
            EnableButtons(m_YLBagCell, true);
            EnableButtons(m_CurrentEquip.EquipCell, true);
            ShowEquipYuanLingModel((uint)m_CurEquipIndex);

            // Each arrow is shown only while a move in its direction is possible: index 0 hides
            // Afterwards and index 2 hides Previous.
            m_EquipPagePrevious.SetActive((m_CurEquipIndex < 2));
            m_EquipPageAfterwards.SetActive((m_CurEquipIndex > 0));
            // Selecting the tab keeps the bar tabs in step when the arrows changed the index.
            m_EquipYeQian[m_CurEquipIndex].value = true;
        }

        /// <summary>
        /// 装备栏格子点击事件
        /// </summary>
        /// <param name="go"></param>
        public void EquipmentCellOnClicked(GameObject go)
        {
            // Empty bar cells are unselected and ignored. For a filled cell the tip offers
            // removal. Its callback OnYuanLingTear acts on m_currentClickGuid, which
            // OnBagCellOnPressed set from this cell when the press began.
            if (!IsYuanLingObject(go))
            {
                go.GetComponent<UIToggle>().value = false;
                return;
            }
            go.GetComponent<UIToggle>().value = true;
            Item item = m_selfPlayer.Data.KitBagSys.GetItem(ulong.Parse(go.name));

            TipsMgr.instance.ShowTips(TipsType.SpriteDown, item, go.transform, OnYuanLingTear);
        }

        /// <summary>
        /// 背包格子点击事件
        /// </summary>
        public void OnBagCellOnClicked(GameObject go)
        {

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                // During guide step 77 the first click opens the tip for the clicked cell. When
                // the guide is checking but this step does not match, the click does nothing.
                if (!m_bIsOnceClicked && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 77 && Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide)
                {
                    m_bIsOnceClicked = true;
                    // The first bag cell's capsule collider is turned off while the guide tip is
                    // open. OnYuanLingEquip turns it back on.
                    m_YLBagCell[0].gameObject.GetComponent<CapsuleCollider>().enabled = false;

                    go.GetComponent<UIToggle>().value = true;
                    Item item = m_selfPlayer.Data.KitBagSys.GetItem(ulong.Parse(go.name));


                    TipsMgr.instance.ShowTips(TipsType.SpriteLock, item, go.transform, OnYuanLingEquip, OnYuanLingLock, OnYuanLingSell);

                }
            }
            else
            {
                if (!IsYuanLingObject(go))
                {
                    go.GetComponent<UIToggle>().value = false;
                    // An empty cell past the unlock count offers to unlock up to it. Empty
                    // unlocked cells fall through without a prompt.
                    UnlockBagCellCondition(go);
                    return;
                }
                go.GetComponent<UIToggle>().value = true;
                Item item = m_selfPlayer.Data.KitBagSys.GetItem(ulong.Parse(go.name));

                // The tip variant follows the item's lock state. Both variants use the same equip,
                // lock and sell callbacks, all acting on m_currentClickGuid.
                if (IsLockYuanLing(ulong.Parse(go.name)))
                {
                    TipsMgr.instance.ShowTips(TipsType.SpriteUnlock, item, go.transform, OnYuanLingEquip, OnYuanLingLock, OnYuanLingSell);
                }
                else
                {
                    TipsMgr.instance.ShowTips(TipsType.SpriteLock, item, go.transform, OnYuanLingEquip, OnYuanLingLock, OnYuanLingSell);
                }
            }
        }

        /// <summary>
        /// 背包道具拖拽到装备栏和吞噬
        /// </summary>
        /// <param name="coveredObject">被覆盖物体</param>
        /// <param name="draggedObject">被拖拽物体</param>
        public void OnBagCellOnDropped(GameObject coveredObject, GameObject draggedObject)
        {
            ulong value;
            // Only a cell that holds an item can be dragged.
            if (!ulong.TryParse(draggedObject.name, out value))
            {
                return;
            }
            // The target must hold an item or be an empty cell whose name starts with Tog. The
            // placeholder named clone fails both tests.
            if (!ulong.TryParse(coveredObject.name, out value) && coveredObject.name.Substring(0, 3) != "Tog")
            {
                return;
            }

            // A locked item can neither be moved nor be devoured, whether it is on the dragged
            // side or the target side.
            if (IsYuanLingObject(draggedObject) && IsLockYuanLing(draggedObject))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_LOCK_STATE));
                return;
            }
            if (IsYuanLingObject(coveredObject) && IsLockYuanLing(coveredObject))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_LOCK_STATE));
                return;
            }
            // 1-based index of the target among the bag cells, or 0 when the target is a bar cell.
            // Tear-down requests use it as the destination bag slot.
            m_ItemDropIndex = FindIndexAtComponents(m_YLBagCell, coveredObject);
            // A drop across containers onto an empty cell is handled as equip or removal, and the
            // dragged cell is not moved back here.
            if (DropEquip(coveredObject, draggedObject) == true)
            {
                return;
            }
            // If the bag page scrolled during the gesture, the drop counts as a scroll and is
            // ignored.
            if (IsMovedBagWindow())
            {
                return;
            }
            // Within a container, a drop onto an item starts the devour prompt; a drop onto an
            // empty cell does nothing. Either way the dragged cell returns to its origin.
            DropDevour(coveredObject, draggedObject);
            draggedObject.transform.localPosition = m_YLBagItemOriginPos;
        }

        /// <summary>
        /// 背包道具在拖拽时触发
        /// </summary>
        /// <param name="go"></param>
        public void OnBagCellOnDragged(GameObject go, Vector2 delta)
        {
            if(!IsYuanLingObject(go))
            {
                return;
            }

            // Once the page has scrolled, dragging is switched off for this cell. The release
            // handler turns it back on.
            if (IsMovedBagWindow())
            {
                SetComponentEnabled<UIDragDropItem>(go.GetComponent<UIDragDropItem>(), false);
                return;
            }
            else
            {
                // On the first drag frame the placeholder clone appears at the origin and the
                // dragged cell's Sprite_Di frame is hidden.
                if (!m_CloneObject.activeInHierarchy)
                {
                    m_CloneObject.SetActive(true);
                    SetActiveObject(go.transform, "Sprite_Di", false);
                }
            }
            EnableButton(go, true);
        }


        /// <summary>
        /// 点击背包道具时触发被选中
        /// </summary>
        /// <param name="draggedObject"></param>
        /// <param name="state"></param>
        public void OnBagCellOnPressed(GameObject draggedObject, bool state)
        {
            if (!IsYuanLingObject(draggedObject))
            {
                return;
            }
            if (state)
            {
                // On press, other input is blocked and the cell's and the bag window's positions
                // are remembered. The GUID recorded here is what the equip, lock, sell and remove
                // callbacks act on.
                m_BackgroundBox.enabled = true;
                m_YLBagItemOriginPos = draggedObject.transform.localPosition;
                Transform winTransform = m_HuTiPanel.Find("Panel_Bag");
                if (winTransform == null)
                {
                    // Falls back to a Panel_Bag under Panel_1's parent when Panel_1 has none.
                    winTransform = m_HuTiPanel.parent.Find("Panel_Bag");
                }
                m_WindowOriginPos = winTransform.localPosition;
                m_currentClickGuid = ulong.Parse(draggedObject.name);
                SetSkillDragBackground(draggedObject, true);
                // The placeholder is created hidden and only revealed once a drag actually moves.
                m_CloneObject.SetActive(false);
            }
            else
            {
                Transform winTransform = m_HuTiPanel.Find("Panel_Bag");
                // On release, a cell that ended up under Panel_2 is moved back under the bag's
                // first page before its position is restored.
                if (draggedObject.transform.parent.Equals(m_MainPanel.Find("Panel_2")))
                {
                    if (winTransform == null)
                    {
                        winTransform = m_HuTiPanel.parent.Find("Panel_Bag");
                    }
                    draggedObject.transform.parent = winTransform.Find("Object/Object_1");
                }
                draggedObject.transform.localPosition = m_YLBagItemOriginPos;
                SetSkillDragBackground(draggedObject, false);
                // Releases restore drag ability that a scroll may have turned off in
                // OnBagCellOnDragged.
                SetComponentEnabled<UIDragDropItem>(draggedObject.GetComponent<UIDragDropItem>(), true);
                EnableButton(draggedObject, true);
                m_BackgroundBox.enabled = false;
            }
            EnableButton(draggedObject, true);
        }

        /// <summary>
        /// 背包页签的监听响应
        /// </summary>
        /// <param name="go"></param>
        public void YeQianOnClicked(GameObject go)
        {
            // Tabs are named ToggleN, and the text after the sixth character picks page Object_N:
            // Toggle2 centers Object_2.
            int i = System.Convert.ToInt32(go.name.Substring(6));
            Transform to = m_HuTiPanel.Find("Panel_Bag/Object/Object_" + i);
            m_ViewCenter_Bag.CenterOn(to);
        }

        /// <summary>
        /// 装备栏页签的监听响应
        /// </summary>
        /// <param name="btn"></param>
        public void EquipYeQianOnClicked(GameObject btn)
        {
            // Toggle3 gives bar index 2. Only that bar's Object_N under Panel_Bag2 stays active.
            int nInex = int.Parse(btn.name.Substring(6)) - 1;
            m_CurEquipIndex = nInex;
            for (int i = 0; i < 3; ++i)
            {
                m_HuTiPanel.Find("Panel_Bag2/Object/Object_" + (i + 1)).gameObject.SetActive(m_CurEquipIndex == i);
            }
            UpdateEquipPanel();
        }

        /// <summary>
        /// 背包拖拽完成时
        /// </summary>
        public void OnDragPanelFinished()
        {
            // Centered pages are named Object_N, and N-1 is the tab to select: Object_3 turns on
            // tab index 2 and turns the others off.
            uint i = System.Convert.ToUInt32(m_ViewCenter_Bag.centeredObject.name.Substring(7)) - 1;
            UpdateShowYLTotal(m_CurrentEquip);
            for (int j = 0; j < 3; j++)
            {
                m_HuTiYeQian[j].value = j == i ? true : false;
            }
            EnableButtons(m_YLBagCell, true);
            EnableButtons(m_CurrentEquip.EquipCell, true);
        }

        /// <summary>
        /// 一键融合
        /// </summary>
        /// <param name="go"></param>
        public void OnOnekeyBlend(GameObject go)
        {
            // OperationOnekeyBlend decides whether there is anything to blend. The server request
            // waits for the confirm dialog.
            if (m_selfYuanLingMgr.OperationOnekeyBlend())
            {
                string content = m_StringTable.GetString(LocalStringIndex.ONEKEY_BLEND_CONFIRM);
                UIMgr.instance.CallAlertWindow(content, OnConFirmOnekeyBlend, false);
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.ONEKEY_BLEND_FAILURE));
            }
        }

        public void OnYuanLingClearup(GameObject go)
        { 
            // Tidying is done by the server. The cells redraw when the resulting kit bag updates
            // arrive.
            m_selfYuanLingMgr.SendTidySpiritKitbagMsg();
        }

        /// <summary>
        /// 装备的字段
        /// </summary>
        /// <param name="hte">装备栏结构体</param>
        /// <param name="cells">格子数组</param>
        /// <param name="unLockCount">可解锁数量</param>
        /// <param name="isEquipCell">是否为装备栏</param>
        private void LockCell(HuTiEquip hte, UIToggle[] cells, int unLockCount, bool isEquipCell)
        {
            // When a bar is given, its own cells are used and the cells argument is ignored. With
            // neither there is nothing to lock.
            if (hte != null)
            {
                cells = hte.EquipCell;

            }
            else
            {
                if (cells == null)
                {
                    return;
                }
            }
            string lockComponent = "Sprite";
            
            // All lock sprites are cleared first, so the loop below decides the final set.
            SetActiveObjects(cells, lockComponent, false);
            
            if (isEquipCell)  // 0 < unLockCount 时 代表可以解锁 =0则是特殊情况
            {
                // The first locked cell's label shows the level that opens it, unlock count × 10 +
                // 10. With 3 unlocked cells it reads 40 followed by the level and unlock strings.
                string unlockDesc = (unLockCount * 10 + 10).ToString();

                // A zero count on a given bar shows that bar's own threshold instead: 45 for the
                // seal bar, 20 for the others.
                if (unLockCount == 0 && hte != null)
                {
                    if (hte.EquipmentType == EquipType.SealEquip)
                        unlockDesc = (MG_EQUIP_UNLOCK_LEVEL + 25).ToString();
                    else
                        unlockDesc = MG_EQUIP_UNLOCK_LEVEL.ToString();
                }
                unlockDesc += m_StringTable.GetString(LocalStringIndex.LEVEL_STRING);
                unlockDesc += m_StringTable.GetString(LocalStringIndex.UNLOCK_STRING);

                // cells[unLockCount] is the first locked cell, so this expects fewer unlocked
                // cells than the bar holds.
                cells[unLockCount].transform.Find("Label").GetComponent<UILabel>().text = unlockDesc;
                SetActiveObjects(cells, lockComponent, false);
            }
            // Locks every cell from index unLockCount to the end: with 36 bag cells and 20
            // unlocked, cells 20 to 35 show the lock.
            for (int i = unLockCount; i <= cells.Length - 1; i++)
            {
                SetActiveObject(cells[i], lockComponent, true);
            }
        }

        private void LockCell(UIToggle[] cells, int unLockCount, bool isEquipCell)
        {
            LockCell(null, cells, unLockCount, isEquipCell);
        }

        
        /// <summary>
        /// Bag form: only lock sprites, with no level label.
        /// </summary>
        private void LockCell(UIToggle[] cells, int unLockCount)
        {
             LockCell(cells, unLockCount, false);
        }

        /// <summary>
        /// 得到背包中元灵的有效个数
        /// </summary>
        /// <returns></returns>
        private int GetYLBagValidCount()
        {
            // Redraws the bag from the kit bag first, so the count reflects the current cell
            // names.
            UpdateYLBag();
            return GetToggleCount(m_YLBagCell, m_YLBagUnlockCount);
        }

        /// <summary>
        /// 得到Toggle的个数
        /// </summary>
        /// <param name="coms"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private int GetToggleCount(Component[] coms, int maxLength)
        {
            // Counts empty Toggle-named cells among the first maxLength, stopping at the array
            // end: 20 unlocked with 15 filled gives 5. A null array gives 0.
            if (coms == null)
            {
                return 0;
            }
            int number = 0;
            int arrayLen = coms.Length;
            for (int i = 0; i < maxLength; i++ )
            {
                if (i >= arrayLen)
                {
                    break;
                }
                if (coms[i].name.Substring(0, 6) == "Toggle")
                {
                    number++;
                }
            }
            return number;
        }

        /// <summary>
        /// 更新 护体界面 输出值数量和对应文本
        /// </summary>
        /// <param name="equipCell"></param>
        private void UpdateShowYLTotal(HuTiEquip equipCell)
        {

        }

        /// <summary>
        /// 显示吞噬界面
        /// </summary>
        /// <param name="ylGuid_A">主保留元灵GUID</param>
        /// <param name="ylGuid_B">被吞噬元灵GUID</param>
        private void ShowTips(ulong ylGuid_A, ulong ylGuid_B)
        {
            // Stores the pair for OnConfirmDevour, which runs later from the alert window.
            m_DevourGuid_A = ylGuid_A;
            m_DevourGuid_B = ylGuid_B;
            Item main = m_selfPlayer.Data.KitBagSys.GetItem(ylGuid_A);
            Item devour = m_selfPlayer.Data.KitBagSys.GetItem(ylGuid_B);
            string mainName = main.GetAttribute(global::HeroAttributes.name).AttributeValue.AsString();
            string devourName = devour.GetAttribute(global::HeroAttributes.name).AttributeValue.AsString();
            int addExp = devour.GetAttribute(global::HeroAttributes.itemexp).AttributeValue.AsInt();
            int devourColor = devour.GetAttribute(global::HeroAttributes.itemcolor).AttributeValue.AsInt();
            // The shown experience is the devoured item's own itemexp plus the table bonus for its
            // color.
            addExp += Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetDevourAddExp(devourColor);
            string firstLine = m_StringTable.GetString(LocalStringIndex.DEVOUR_HINT);
            string secondLine = m_StringTable.GetString(LocalStringIndex.OBTAIN_EXP);
            firstLine = string.Format(firstLine, mainName, devourName) + "\n";
            secondLine = string.Format(secondLine, addExp);
            string content = firstLine + secondLine;
            UIMgr.instance.CallAlertWindow(content, OnConfirmDevour, false);
        }

        /// <summary>
        /// 吞噬显示的内容
        /// </summary>
        private void OnConfirmDevour()
        {
            // Both items in the current bar: devour. Only the pressed item is in the bar and it is
            // one of the pair: it is torn down to the drop slot instead, if that slot is within
            // the unlocked count. Any other case: devour.
            if (IsContainYuanLing(m_CurrentEquip.EquipCell, m_DevourGuid_A) && IsContainYuanLing(m_CurrentEquip.EquipCell, m_DevourGuid_B))
            {
                m_selfYuanLingMgr.SendDevourMsg(m_DevourGuid_A, m_DevourGuid_B);
            }
            else if (IsContainYuanLing(m_CurrentEquip.EquipCell, m_currentClickGuid))
            {
                if (m_currentClickGuid == m_DevourGuid_A || m_currentClickGuid == m_DevourGuid_B)
                {
                    if (m_ItemDropIndex <= m_YLBagUnlockCount)
                    {
                        m_selfYuanLingMgr.SendTearDownSpiritMsg(m_currentClickGuid, m_ItemDropIndex);
                    }
                }
            }
            else
            {
                m_selfYuanLingMgr.SendDevourMsg(m_DevourGuid_A, m_DevourGuid_B);
            }
            SoundManager.instance.PlaySoundEffect("window_popup");
        }

        /// <summary>
        /// 装备元灵
        /// </summary>
        /// <param name="go"></param>
        private void OnYuanLingEquip(GameObject go)
        {
            // When the guide is checking, equipping finishes its task and re-enables the first bag
            // cell's collider.
            if(Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
               Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                m_YLBagCell[0].gameObject.GetComponent<CapsuleCollider>().enabled = true;
            }
            // Index 0 lets EquipYuanLing choose the first free unlocked cell of the current bar.
            EquipYuanLing(0);
        }

        /// <summary>
        /// 卸下元灵
        /// </summary>
        /// <param name="go"></param>
        private void OnYuanLingTear(GameObject go)
        {
            // Removes the item whose press started the tip, from the bar shown now.
            RemoveYLFromEquipCell(m_CurrentEquip.EquipCell, m_currentClickGuid);
        }

        /// <summary>
        /// 锁定元灵
        /// </summary>
        /// <param name="go"></param>
        private void OnYuanLingLock(GameObject go)
        {
            // Toggles the lock on the server. OnUpdateYuanLing redraws the lock icon when the
            // change comes back.
            m_selfYuanLingMgr.SendChangeLockStateMsg(m_currentClickGuid);
        }

        /// <summary>
        /// 药神机械出售
        /// </summary>
        /// <param name="go"></param>
        private void OnYuanLingSell(GameObject go)
        {
            string content = m_StringTable.GetString(LocalStringIndex.SPIRIT_SELL_NOTICE);
            Item item = m_selfPlayer.Data.KitBagSys.GetItem(m_currentClickGuid);
            string name = item.GetAttribute(global::HeroAttributes.name).AttributeValue.AsString();
            // The dialog shows the item's itemprice. The lock check waits until confirmation.
            int moneyCount = item.GetAttribute(global::HeroAttributes.itemprice).AttributeValue.AsInt();
            UIMgr.instance.CallAlertWindow(string.Format(content, name, moneyCount), OnConFirmSellSpirit, false);
        }

        /// <summary>
        /// 购买祥纹买点
        /// </summary>
        private void OnConfirmIngotStar()
        {
            
            // Gold and silver together must cover the price on the tag label.
            int goldCount = m_selfPlayer.Data.GetAttribute(PlayerAttributes.gold).AttributeValue.AsInt();
            int silver = m_selfPlayer.Data.GetAttribute(PlayerAttributes.silver).AttributeValue.AsInt();
            uint spiritLightup = m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt();

            int lightupSilver = System.Convert.ToInt32(m_ShenShi[3].Find("Sprite_BiaoQian/Label").GetComponent<UILabel>().text);
            if (goldCount + silver < lightupSilver)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                return;
            }
            // Refused when bit 4 of spibutton is already set, which JiangLingLightup shows as slot
            // 3 being lit.
            if ((spiritLightup & 4u) != 0)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.XIANWENG_ALREADY_EXIST));
                return;
            }
            m_selfYuanLingMgr.SendIngotStarMsg();

            SoundManager.instance.PlaySoundEffect("JinYuanDingXing");
        }

        /// <summary>
        /// 药师机械出售
        /// </summary>
        private void OnConFirmSellSpirit()
        {
            // The lock is checked at confirmation time, so an item locked after the dialog opened
            // is not sold.
            if (IsLockYuanLing(m_currentClickGuid))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_LOCK_STATE));
                return;
            }
            m_selfYuanLingMgr.SendSellSpiritMsg(m_currentClickGuid);
            SoundManager.instance.PlaySoundEffect("CoinDropSound");
        }

        /// <summary>
        /// 一键融合释放技能返回
        /// </summary>
        private void OnConFirmOnekeyBlend()
        {
            // Makes the next UpdateYLBag move the bag back to page Object_1.
            m_bIsOnekeyBlendSuccess = true;
            m_selfYuanLingMgr.SendOnekeyFuseMsg();
            SoundManager.instance.PlaySoundEffect("window_popup");
            UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.ONEKEY_BLEND_SUCCESS));
        }

        /// <summary>
        /// 添加元灵到装备栏
        /// </summary>
        /// <param name="equipCells">装备栏格子</param>
        /// <param name="equipValidCount">有效装备格子数</param>
        /// <param name="itemGuid">元灵的GUID</param>
        private void AddYLToEquipCell(UIToggle[] equipCells, int equipValidCount, ulong itemGuid)
        {
            // Fills the first empty cell among the unlocked ones locally, ahead of the server
            // update, and shows one toast. With no empty cell it does nothing.
            for (int i = 0; i < equipValidCount; i++)
            {
                if (equipCells[i].name.Substring(0, 6) == "Toggle")
                {
                    SetToggleForItemGuid(equipCells[i], itemGuid);
                    UIMgr.instance.ShowToast(m_StringTable.GetString("EQUIP_SPIRIT_SUCCESS"));
                    return;
                }
            }
        }

        /// <summary>
        /// 将元灵从装备栏中移除  这个不能用的，因为UI显示是基于排序的
        /// </summary>
        /// <param name="equipCells">装备栏格子</param>
        /// <param name="itemGuid">元灵GUID</param>
        private void RemoveYLFromEquipCell(UIToggle[] equipCells, ulong itemGuid)
        {
            // Removal needs a free unlocked bag cell. Otherwise a full-bag toast is shown and
            // nothing is sent.
            if (GetYLBagValidCount() > 0)
            {
                m_selfYuanLingMgr.SendTearDownSpiritMsg(itemGuid);
                for (int i = 0; i < equipCells.Length; i++)
                {
                    if (equipCells[i].name.Substring(0, 6) != "Toggle")
                    {
                        ulong guid = System.Convert.ToUInt64(equipCells[i].name);
                        if (guid == itemGuid)
                        {
                            // The matching cell is emptied and renamed by its position, so the
                            // fifth cell becomes Toggle_5.
                            RetrievedToggle(equipCells[i], "Toggle_" + (i + 1));
                            UpdateShowYLTotal(m_CurrentEquip);
                        }
                    }
                }
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("SPIRIT_BAG_FULL"));
            }
        }

        /// <summary>
        /// 用GUID设置Toggle
        /// </summary>
        /// <param name="itemToggle"></param>
        /// <param name="itemGuid"></param>
        private void SetToggleForItemGuid(UIToggle itemToggle, ulong itemGuid)
        {
            // Renaming the cell to the GUID is what marks it as filled for IsYuanLingObject,
            // GetToggleCount and the drop tests.
            Item item = m_selfPlayer.Data.KitBagSys.GetItem(itemGuid);
            UISprite uiSprite = itemToggle.transform.Find("Background").GetComponent<UISprite>();
            uiSprite.gameObject.SetActive(true);
            UILabel sLabel = null;
            if (itemToggle.transform.Find("Label") != null)
            {
                sLabel = itemToggle.transform.Find("Label").GetComponent<UILabel>();
                sLabel.text = item.GetAttribute(HeroAttributes.name).AttributeValue.AsString();
            }
            uiSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute(HeroAttributes.atlas).AttributeValue.AsString());
            uiSprite.spriteName = item.GetAttribute(HeroAttributes.ico).AttributeValue.AsString();
            itemToggle.name = itemGuid.ToString();
            PlaySoundEffect playSoundEffect = itemToggle.GetComponent<PlaySoundEffect>();
            if (null != playSoundEffect)
            {
                playSoundEffect.enabled = true;
            }
        }

        /// <summary>
        /// 解锁背包格子条件
        /// </summary>
        /// <param name="toggle">解锁格子</param>
        private void UnlockBagCellCondition(GameObject toggle)
        {
            // FindIndexAtComponents gives a 1-based index. An empty unlocked cell has index ≤ the
            // unlock count and gets no prompt.
            uint unlockIndex = FindIndexAtComponents(m_YLBagCell, toggle);
            if (unlockIndex > m_YLBagUnlockCount)
            {
                m_YLBagClickIndex = (int)unlockIndex;
                m_SilverCostCount = 0;
                for (int i = m_YLBagUnlockCount + 1; i <= unlockIndex; i++)
                {
                    // Cell i costs (i - 8) × 2, summed over each newly opened cell: from 10
                    // unlocked, clicking cell 12 costs 6 + 8 = 14.
                    m_SilverCostCount += (i - 8) * 2;
                }
                string str = StringTable.instance.GetString(LocalStringIndex.UNLOCK_BAG);
                UIMgr.instance.CallAlertWindow(string.Format(str, m_SilverCostCount), OnConfirmSilverCost, false);
            }
        }

        /// <summary>
        /// 解锁背包银元宝确认
        /// </summary>
        private void OnConfirmSilverCost()
        {
            int silverHaveCount = m_selfPlayer.Data.GetAttribute(PlayerAttributes.silver).AttributeValue.AsInt();
            // Silver and gold are pooled to cover the unlock price.
            silverHaveCount += m_selfPlayer.Data.GetAttribute(PlayerAttributes.gold).AttributeValue.AsInt();
            if (silverHaveCount >= m_SilverCostCount)
            {
                m_selfYuanLingMgr.SendExpandKitbagMsg((uint)m_YLBagClickIndex);
                // The count and lock sprites update right away. The spicellcount change handled in
                // OnYuanLingChanged later sets the count from the server.
                m_YLBagUnlockCount = m_YLBagClickIndex;
                LockCell(m_YLBagCell, m_YLBagUnlockCount);
            }
            else
            {
                string str = m_StringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH);
                UIMgr.instance.ShowToast(str);
            }
        }

        /// <summary>
        /// 是否移动了背包窗口
        /// </summary>
        /// <returns></returns>
        private bool IsMovedBagWindow()
        {
            Transform winTransform = m_HuTiPanel.Find("Panel_Bag");
            if (winTransform == null)
            {
                winTransform = m_HuTiPanel.parent.Find("Panel_Bag");
            }
            Vector3 winCurPosition = winTransform.localPosition;
            // Vector3.Equals compares components exactly, so any change since the press counts as
            // moved.
            if (m_WindowOriginPos.Equals(winCurPosition))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 元灵是否处于锁定状态
        /// </summary>
        /// <param name="itemGuid">元灵GUID</param>
        /// <returns></returns>
        private bool IsLockYuanLing(ulong itemGuid)
        {
            // Reads itemlockstate from the kit bag item with this GUID.
            Item item = m_selfPlayer.Data.KitBagSys.GetItem(itemGuid);
            bool isLock = item.GetAttribute(HeroAttributes.itemlockstate).AttributeValue.AsBool();
            return isLock;
        }

        /// <summary>
        /// 元灵是否处于锁定状态
        /// </summary>
        /// <param name="go">元灵游戏对象</param>
        /// <returns></returns>
        private bool IsLockYuanLing(GameObject go)
        {
            return IsLockYuanLing(ulong.Parse(go.name));
        }

        /// <summary>
        /// 根据名字得到对应的Component组件中的值
        /// </summary>
        /// <param name="coms">组件</param>
        /// <param name="go">对应的gameObject</param>
        /// <returns></returns>
        private uint FindIndexAtComponents(Component[] coms, GameObject go)
        {
            for (uint i = 0; i < coms.Length; i++)
            {
                // Matches by name and parent name, because each bag page reuses
                // Toggle_1..Toggle_12. Toggle_2 under Object_2 gives 14.
                if (coms[i].name == go.name && coms[i].transform.parent.name == go.transform.parent.name)
                {
                    // Positions are 1-based so that 0 can mean "not found".
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 吞噬操作
        /// </summary>
        /// <param name="coveredObject"></param>
        /// <param name="draggedObject"></param>
        private void DropDevour(GameObject coveredObject, GameObject draggedObject)
        {
            // Devour applies only when the target holds an item.
            if (!IsYuanLingObject(coveredObject))
            {
                return;
            }

            ulong mainSpiritGuid = System.Convert.ToUInt64(draggedObject.name);
            ulong devourGuid = System.Convert.ToUInt64(coveredObject.name);
            // OperationDevour decides which item survives. 1 keeps the dragged item, 2 keeps the
            // target, 3 means the types do not match, and any other value does nothing.
            int spiritExist = m_selfPlayer.PlayerYuanLingMgr.OperationDevour(mainSpiritGuid, devourGuid);
            switch (spiritExist)
            {
                case 1: //弹出窗口提示吞噬
                    ShowTips(mainSpiritGuid, devourGuid);
                    break;
                case 2: //弹出窗口提示吞噬
                    ShowTips(devourGuid, mainSpiritGuid);
                    break;
                case 3: //提示元灵类型不符
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.DEVOUR_FAILURE));
                    break;
            }
        }

        /// <summary>
        /// 元灵装备
        /// </summary>
        /// <param name="coveredObject"></param>
        /// <param name="draggedObject"></param>
        private bool DropEquip(GameObject coveredObject, GameObject draggedObject)
        {
            // Returns true when the drop was handled as an equip or removal. The caller then skips
            // devour and leaves the dragged cell where it is.
            if (!IsYuanLingObject(coveredObject))
            {
                // Target and dragged cell under the same parent (same page or same bar) is not an
                // equip move.
                if (coveredObject.transform.parent.Equals(draggedObject.transform.parent))   // 相同UI范围内
                {
                    return false;
                }
                else
                {
                    // Dragging an item out of the current bar onto an empty cell elsewhere removes
                    // it, provided the drop index does not exceed the bag's unlock count.
                    if (IsContainYuanLing(m_CurrentEquip.EquipCell, ulong.Parse(draggedObject.name)))
                    {
                        if (m_ItemDropIndex <= m_YLBagUnlockCount)
                        {
                            // Sends the tear-down with the drop slot, then RemoveYLFromEquipCell
                            // empties the bar cell locally for the pressed GUID.
                            m_selfYuanLingMgr.SendTearDownSpiritMsg(ulong.Parse(draggedObject.name), m_ItemDropIndex);    // 卸下
                            RemoveYLFromEquipCell(m_CurrentEquip.EquipCell, m_currentClickGuid);
                        }
                    }
                    else
                    {
                        if (draggedObject.transform.parent.Equals(coveredObject.transform.parent) == false)  // 当不是相同的格子内
                        {
                            int nSpiritEquipIndex = 0;
                            // A target named Toggle_4 gives equip index 4. A name with no part
                            // after an underscore leaves 0, which EquipYuanLing treats as "first
                            // free cell".
                            string[] digitWords = coveredObject.name.Split('_');
                            if (digitWords.Length >= 2)
                            {
                                int.TryParse(digitWords[1], out nSpiritEquipIndex);
                            }
                            EquipYuanLing(nSpiritEquipIndex);
                            UpdateShowYLTotal(m_CurrentEquip);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 装备元灵
        /// </summary>
        /// <param name="nSpiritEquipIndex">装备栏索引</param>
        /// <returns></returns>
        private bool EquipYuanLing(int nSpiritEquipIndex)
        {
            //  检测角色是否已经装备镇魔环
            if (m_CurrentEquip.EquipmentType == EquipType.SealEquip && m_selfPlayer.IMagicGhostMgr.CurrentEquipMG == null)
            {
                // The seal bar needs an item equipped.
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_EQUIP_MG_FAILED));
                return false;
            }
            
            // 额外判断宠物灵是否能装备
            if (m_CurrentEquip.EquipmentType == EquipType.PetEquip)
            {
                int nPlayerLevel = m_selfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsInt();
                // The pet bar refuses silently below player level 20, with no toast.
                if (nPlayerLevel < 20)
                {
                    return false;
                }
            }
            
            
            if (IsLockYuanLing(m_currentClickGuid))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_LOCK_STATE));
                return false;
            }

            // With no index given, picks the first free unlocked cell as a 1-based index. A bar
            // with 3 unlocked cells and cell 1 filled gives 2.
            if (nSpiritEquipIndex <= 0)
            {
                for (int i = 0; i < m_CurrentEquip.UnlockCount; ++i)
                {
                    if (m_CurrentEquip.EquipCell[i].name.Substring(0, 3) == "Tog")
                    {
                        nSpiritEquipIndex = i + 1;
                        break;
                    }
                }
            }
            // Still 0 means no unlocked cell is free, or none is unlocked. A warning is logged and
            // nothing is sent.
            if (nSpiritEquipIndex <= 0)
            {
                DebugConsole.LogWarning("元灵装备索引错误SpiritIndex: " + nSpiritEquipIndex);
                return false;
            } 

            // Number of free cells among the unlocked ones. Zero gives the bar-full toast.
            int tearDown = GetToggleCount(m_CurrentEquip.EquipCell, m_CurrentEquip.UnlockCount);
            if (tearDown != 0)
            {
                bool opGuidExist = m_selfYuanLingMgr.OperationYuanLingEquip(m_currentClickGuid, m_CurrentEquip.EquipCell);   
                // 非空才能装备
                if (opGuidExist)
                {
                    // Sends the bar type as its enum value (1 to 3) and the 1-based cell index,
                    // then mirrors the change locally.
                    m_selfYuanLingMgr.SendEquipmentSpiritMsg(m_currentClickGuid, (uint)m_CurrentEquip.EquipmentType, nSpiritEquipIndex);

                    SoundManager.instance.PlaySoundEffect("HuanHuaShou");
                    AddYLToEquipCell(m_CurrentEquip.EquipCell, m_CurrentEquip.UnlockCount, m_currentClickGuid);
                    UpdateShowYLTotal(m_CurrentEquip);
                    return true;
                }
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SPIRIT_EQUIP_CELL_FULL));
            }
            return false;
        }

        /// <summary>
        /// 展示装备栏的模型
        /// </summary>
        /// <param name="modelIndex">内容索引</param>
        private void ShowEquipYuanLingModel(uint modelIndex = 0)
        {
            // Index 0 shows the player model, 1 GodModel and 2 DefenderMG, each with its matching
            // bar panel. Models not loaded yet are skipped through SetActiveObject's null check.
            bool[] active = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                active[i] = i == modelIndex ? true : false;
            }

            // 显示玩家的信息
            if (active[0])
            {
                // Re-applies the player model's placement, scale and layer whenever bar 0 is
                // shown.
                Transform Tplayer = m_HuTiPanel.Find("PlayerModel");
                if (Tplayer != null) SetPlayerPanelInfo(Tplayer.gameObject);
            }

            for (int i = 0; i < 3; i++)
            {
                m_HuTiPanel.Find("Panel_Bag2/Object/Object_" + (i + 1)).gameObject.SetActive(modelIndex == i);
            }

            SetActiveObject(m_HuTiPanel.Find("PlayerModel"), active[0]);
            SetActiveObject(m_HuTiPanel.Find("GodModel"), active[1]);
            SetActiveObject(m_HuTiPanel.Find("DefenderMG"), active[2]);
            PlayGodAnim();
        }

        /// <summary>
        /// 创建背品箱体
        /// </summary>
        /// <param name="coverObject"></param>
        /// <param name="boxSize"></param>
        private BoxCollider CreateBackgroundBox(GameObject coverObject, Vector3 boxSize)
        {
            // The box lives on a new panel beside coverObject, 230 depth steps above it, so it
            // catches input over that panel's widgets.
            GameObject go = NGUITools.AddChild(coverObject.transform.parent.gameObject);
            go.name = "BackgroundBoxPanel";
            UIPanel panel = go.AddComponent<UIPanel>();
            panel.depth = coverObject.GetComponent<UIPanel>().depth + 230;
            GameObject boxObj = NGUITools.AddChild(go);
            boxObj.name = "BoxCollider";
            UISprite sprite = boxObj.AddComponent<UISprite>();
            sprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
            // The sprite gives the collider a widget to sit on; the box itself, offset 340 units
            // in x, does the blocking.
            sprite.spriteName = "ZW_touming";

            BoxCollider boxCollider = boxObj.AddComponent<BoxCollider>();
            boxCollider.center = new Vector3(340, 0, 0);
            boxCollider.size = boxSize;
            return boxCollider;
        }

        /// <summary>
        /// 设置背品箱体可以拖拽背包
        /// </summary>
        /// <param name="panelObject">背包对象</param>
        private void SetBackgroundBox(GameObject panelObject)
        {
            // Enables the blocker only while the given panel's SpringPanel exists and is enabled.
            SpringPanel spPanel = panelObject.GetComponent<SpringPanel>();
            if (null != spPanel && spPanel.enabled)
            {
                m_BackgroundBox.enabled = true;
            }
            else
            {
                m_BackgroundBox.enabled = false;
            }
        }

        #region 人物属性发生变化
        /// <summary>
        /// 属性值发生变化时的处理函数
        /// </summary>
        /// <param name="attribute">属性</param>
        /// <param name="preVariable">旧值</param>
        private void OnYuanLingChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case PlayerAttributes.level:
                    // A level change sets all three bars' unlock counts to level / 10 (level 47
                    // gives 4). The cells are not relocked here.
                    int playLevel = m_selfPlayer.Data.GetAttribute(PlayerAttributes.level).AttributeValue.AsInt() / 10;
                    m_CharacterEquip.UnlockCount = playLevel;
                    m_PetEquip.UnlockCount = playLevel;
                    m_SealEquip.UnlockCount = playLevel;
                    break;
                case PlayerAttributes.spibutton:
                    {
                        // During a one-key draw the light-up is left to JiangLingAnimation, which
                        // replays each step's mask and rereads spibutton at the end.
                        if (!m_isOnekeyJiangLing)
                        {
                            JiangLingLightup(m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt());
                        }
                        break;
                    }
                case PlayerAttributes.spicellcount:
                    {
                        // The server's bag unlock count overwrites any value set by
                        // OnConfirmSilverCost.
                        m_YLBagUnlockCount = m_selfPlayer.Data.GetAttribute(PlayerAttributes.spicellcount).AttributeValue.AsInt();
                        break;
                    }
                case PlayerAttributes.fragment:
                    {
                        // This label is on the exchange panel. AttributeChanged updates Panel_4's
                        // count separately.
                        int getSpiritNum = m_selfPlayer.Data.GetAttribute(PlayerAttributes.fragment).AttributeValue.AsInt();
                        UILabel LabelComponent = m_SuiPianPanel.Find("Panel_YuanLingDuiHuan/Label_Num").GetComponent<UILabel>();
                        LabelComponent.text = getSpiritNum.ToString();
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion 人物属性发生变化

        #region 背包元灵处理

        /// <summary>
        /// 当获得新元灵
        /// </summary>
        /// <param name="item">获得的元灵对象</param>
        private void OnObtainYuanLing(Item item)
        {
            ItemSort itemSort = (ItemSort)(int)item.GetAttribute(HeroAttributes.itemtype).AttributeValue.AsUInt();
            // New items are drawn immediately, except during a one-key draw, when
            // JiangLingAnimation adds them to the cache step by step.
            if (itemSort == ItemSort.ITEM_YUANLING && !m_isOnekeyJiangLing)
            {
                UpdateYLBag();
                UpdateYLBagCache();
            }
        }

        /// <summary>
        /// 当元灵发生了改变
        /// </summary>
        /// <param name="item">元灵对象</param>
        /// <param name="oldItem"></param>
        private void OnUpdateYuanLing(Item item, Item oldItem)
        {
            ItemSort itemSort = (ItemSort)(int)item.GetAttribute(HeroAttributes.itemtype).AttributeValue.AsInt();
            if (itemSort == ItemSort.ITEM_YUANLING)
            {
                int index = item.GetAttribute(HeroAttributes.itemindex).AttributeValue.AsInt();
                bool nSpiritLock = item.GetAttribute(HeroAttributes.itemlockstate).AttributeValue.AsBool();
                // Every unlocked bag cell is emptied and renamed. Cells from index 12 on have 12
                // subtracted, so index 13 becomes Toggle_2.
                for (int i = 0; i < m_YLBagUnlockCount; i++)
                {
                    if (i >= 12)
                    {
                        RetrievedToggle(m_YLBagCell[i], "Toggle_" + (i + 1 - 12));
                    }
                    else
                    {
                        RetrievedToggle(m_YLBagCell[i], "Toggle_" + (i + 1));
                    }
                }
                // Only the visible view is redrawn from the kit bag. The other is redrawn when its
                // tab is opened.
                if (m_JiangLingPanel.gameObject.activeInHierarchy)
                {
                    UpdateYLBagCache();
                }
                if (m_HuTiPanel.gameObject.activeInHierarchy)
                {
                    UpdateYLBag();
                    UpdateYLEquipCell(m_CurrentEquip);
                }
                // On a level change the bag centers on the page holding the item, and the level-up
                // effect plays on its cell.
                if (item.GetAttribute(HeroAttributes.level).AttributeValue.AsUInt() != oldItem.GetAttribute(HeroAttributes.level).AttributeValue.AsUInt())
                {
                    if (null != FindLvUpYuanLing(item))
                    {
                        GameObject lvUpYuanLing = FindLvUpYuanLing(item);
                        m_ViewCenter_Bag.CenterOn(lvUpYuanLing.transform.parent);
                        StartCoroutine(LoadShowEffect(lvUpYuanLing));
                    }
                    
                }
            }
        }

        /// <summary>
        /// 寻找升级描述的元灵
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private GameObject FindLvUpYuanLing(Item item)
        {
            // Searches the bag first, then the current bar. An item elsewhere returns null and
            // gets no effect.
            UIToggle[] bagCell = m_YLBagCell;
            for (int j = 0; j < bagCell.Length; j++)
            {
                if (bagCell[j].gameObject.name == item.ItemGuid.ToString())
                {
                    return bagCell[j].gameObject;
                }
            }
            UIToggle[] equipCell = m_CurrentEquip.EquipCell;

            for (int j = 0; j < equipCell.Length; j++)
            {
                if (equipCell[j].gameObject.name == item.ItemGuid.ToString())
                {
                    return equipCell[j].gameObject;
                }
            }
            return null;
        }


        /// <summary>
        /// 加载显示的特效
        /// </summary>
        /// <param name="kShengJi"></param>
        /// <returns></returns>
        private IEnumerator LoadShowEffect(GameObject kShengJi)
        {

            // Waits 0.3 s so the centering can settle before the effect is placed.
            yield return new WaitForSeconds(0.3f);

            // The template is loaded into the Panel_Texiao root only once. Later level-ups reuse
            // it.
            if (m_LevelUpObject == null)
            {
                LoadEffect(GameConfig.EFFECT_SHUAXIN_YUANLING, m_kShengJiEffect.transform.FindChild("Effect_UI_ShuaXin_Root_001").gameObject, (GameObject go) =>
                {
                    m_LevelUpObject = go;

                    m_LevelUpObject.transform.localScale = new Vector3(1f, 1f, 1f);

                    ShowEffect(kShengJi);
                });
            }
            else
            {
                ShowEffect(kShengJi);
            }
        }

        public void ShowEffect(GameObject kShengJi)
        {
            // The template is moved to the cell's position with its local z zeroed, then copied.
            Vector3 pos = WorldToUIPOsiton(kShengJi);

            m_kShengJiEffect.transform.position = pos;

            Vector3 localPos = m_kShengJiEffect.transform.localPosition;

            m_kShengJiEffect.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);

            GameObject objTemp = Instantiate(m_kShengJiEffect) as GameObject;

            objTemp.transform.localPosition = m_kShengJiEffect.transform.localPosition;

            objTemp.transform.localScale = m_kShengJiEffect.transform.localScale;

            // The copy is parented to the cell and reset to local position (1,1,1) and unit scale,
            // so it follows the cell.
            objTemp.transform.parent = kShengJi.transform;

            objTemp.transform.localPosition = Vector3.one;

            objTemp.transform.localScale = Vector3.one;

            // Plays the template's ShuaXin_04(Clone) child clip once; the copy is destroyed 0.5 s
            // later.
            Animation kAnimation = objTemp.transform.FindChild("Effect_UI_ShuaXin_Root_001/ShuaXin_04(Clone)").gameObject.animation;

            kAnimation.gameObject.SetActive(true);

            kAnimation["Effect_ShuaXin02"].wrapMode = WrapMode.Once;

            kAnimation.Play("Effect_ShuaXin02");

            objTemp.SetActive(true);

            StartCoroutine(DelayEffectFalse(objTemp));
        }

        private IEnumerator DelayEffectFalse(GameObject go)
        {
            yield return new WaitForSeconds(0.5f);

            Destroy(go);
        }




        public Vector3 WorldToUIPOsiton(GameObject go)
        {
            Vector3 pos = go.transform.position;

            // Round-trips through screen space with the UI camera. The result has the same screen
            // x and y at screen depth 0.
            Vector3 uiPos = CameraMgr.instance.uiCamera.WorldToScreenPoint(pos);

            Vector3 pos2 = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(uiPos.x, uiPos.y, 0));

            return pos2;
        }
        

        /// <summary>
        /// 当元灵被移除
        /// </summary>
        /// <param name="item">元灵对象</param>
        private void OnRemovedYuanLing(Item item)
        {
            // Tries the cache cells, then the bag, then the current bar, stopping at the first
            // cell named with the removed GUID.
            ItemSort itemSort = (ItemSort)(int)item.GetAttribute(HeroAttributes.itemtype).AttributeValue.AsInt();
            if (itemSort == ItemSort.ITEM_YUANLING)
            {
                int index = (int)item.GetAttribute(HeroAttributes.itemindex).AttributeValue.AsInt();
                if (ItemRemoveWhere(m_YLBagCacheCell, item, index))
                {
                    return;
                }
                else if (ItemRemoveWhere(m_YLBagCell, item, index))
                {
                    return;
                }
                else if (ItemRemoveWhere(m_CurrentEquip.EquipCell, item, index))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 道具删除的处理
        /// </summary>
        /// <param name="itemCell">格子</param>
        /// <param name="changedItem">需要改变的道具</param>
        /// <param name="itemIndex">序列号</param>
        /// <returns></returns>
        private bool ItemRemoveWhere(UIToggle[] itemCell, Item changedItem, int itemIndex)
        {
            foreach (UIToggle toggle in itemCell)
            {
                if (toggle.name.Substring(0, 6) != "Toggle")
                {

                    if (toggle.name == changedItem.ItemGuid.ToString())
                    {
                        // An itemindex outside 1..array length falls back to the cell's found
                        // position.
                        if (itemIndex <= 0 || itemIndex > itemCell.Length)
                        {
                            itemIndex = (int)FindIndexAtComponents(itemCell, toggle.gameObject);
                        }
                        // Resets the cell at the 1-based index and names it Toggle_ plus that
                        // number.
                        RetrievedToggle(itemCell[itemIndex - 1], "Toggle_" + itemIndex);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 更新大的背包
        /// </summary>
        private void UpdateYLBag()
        {
            // 当一键融合时，会将到第一页
            if (m_bIsOnekeyBlendSuccess)
            {
                // After a blend, the bag moves to Object_1 unless Object_2 is centered. The flag
                // is cleared only when the move happens.
                if (System.Convert.ToUInt32(m_ViewCenter_Bag.centeredObject.name.Substring(7)) - 1 != 1)
                {
                    Transform t = m_HuTiPanel.Find("Panel_Bag/Object/Object_1");
                    m_ViewCenter_Bag.CenterOn(t);
                    m_bIsOnekeyBlendSuccess = false;
                }
            }

            // 检测物品信息
            KitBagPage KB = m_selfPlayer.Data.KitBagSys.GetPage((uint)KitBagePageDefine.YUANLING_KITBAG);

            // 将所有的加锁的图案去掉后重画
            for (int i = 0; i < m_YLBagCell.Length; i++)
            {
                // All 36 lock icons are cleared first, then re-shown only for locked items.
                m_YLBagCell[i].gameObject.transform.FindChild("SuoDing").gameObject.SetActive(false);
            }

            if (KB != null)
            {
                List<Item> bag = KB.GetPageItems();

                for (int i = 0; i < bag.Count; i++)
                {
                    Item item = bag[i];
                    // Items are placed by their 1-based itemindex. Cells of items no longer in the
                    // page keep their old content until a reset elsewhere empties them.
                    AddItemToBag(item, m_YLBagCell);

                    // 是否显示加锁
                    bool nSpiritLock = item.GetAttribute(HeroAttributes.itemlockstate).AttributeValue.AsBool();
                    int index = item.GetAttribute(HeroAttributes.itemindex).AttributeValue.AsInt();
                    // The lock icon is set at index itemindex - 1.
                    m_YLBagCell[index - 1].transform.Find("SuoDing").gameObject.SetActive(nSpiritLock);
                }
            }
        }

        /// <summary>
        /// 更新缓存背包
        /// </summary>
        private void UpdateYLBagCache()
        {
            // Counts every item in the cache page, including any whose itemindex is outside 1..12
            // and so is not drawn.
            m_YLBagCacheCount = 0;
            KitBagPage kitBagCache = m_selfPlayer.Data.KitBagSys.GetPage((uint)KitBagePageDefine.CACHE_KITBAG);
            if (kitBagCache != null)
            {
                List<Item> bagCache = kitBagCache.GetPageItems();
                // The cells are emptied only when the page exists. With no page, the cells keep
                // their content and the count stays 0.
                for (int j = 0; j < m_YLBagCacheCell.Length; j++)
                {
                    RetrievedToggle(m_YLBagCacheCell[j], "Toggle_" + (j + 1));
                }
                for (int i = 0; i < bagCache.Count; i++)
                {
                    Item item = bagCache[i];
                    AddItemToBag(item, m_YLBagCacheCell);
                    m_YLBagCacheCount++;
                }
            }
        }

        /// <summary>
        /// 更新装备栏
        /// </summary>
        /// <param name="curEquipCell">当前装备</param>
        private void UpdateYLEquipCell(HuTiEquip curEquipCell)
        {
            UIToggle[] equipCell = curEquipCell.EquipCell;
            KitBagPage kitBagCache = m_selfPlayer.Data.KitBagSys.GetPage((uint)curEquipCell.KitbagPage);
            Queue<Item> ylSpirit = new Queue<Item>();
            if (kitBagCache != null)
            {
                List<Item> bagCache = kitBagCache.GetPageItems();
                // Only cells below the unlock count are emptied; locked cells keep their content.
                for (int i = 0; i < curEquipCell.UnlockCount; i++)
                {
                    RetrievedToggle(equipCell[i], "Toggle_" + (i + 1));
                }
                foreach (Item item in bagCache)
                {
                    int itemType = item.GetAttribute(HeroAttributes.itemtype).AttributeValue.AsInt();
                    // Only kit bag entries whose itemtype is 11 are drawn in the bar.
                    if (itemType == 11)
                    {
                        int nSpiritEquipPos = item.GetAttribute(PlayerAttributes.spiritindex).AttributeValue.AsInt();
                        // The stored spiritindex must be 1 to 10 and within the unlock count:
                        // index 4 with 3 unlocked cells is skipped.
                        if (nSpiritEquipPos <= 0 || nSpiritEquipPos > 10 || nSpiritEquipPos > curEquipCell.UnlockCount)
                        {
                            continue;
                        }
                        SetToggleForItemGuid(equipCell[nSpiritEquipPos - 1], item.ItemGuid);
                    }
                }
            }
        }

        /// <summary>
        /// 更新元灵拖拽状态 
        /// </summary>
        private void UpdateYLDragDropState()
        {
            // Drag is on for filled bag cells and off for empty ones. IsYuanLingObject already
            // sets the same state as a side effect.
            for (int i = 0; i < m_YLBagCell.Length; i++)
            {
                if (IsYuanLingObject(m_YLBagCell[i].gameObject))
                {
                    SetComponentEnabled<UIDragDropItem>(m_YLBagCell[i], true);
                }
                else
                {
                    SetComponentEnabled<UIDragDropItem>(m_YLBagCell[i], false);
                }
            }
        }

        /// <summary>
        /// 更新当前装备栏格子
        /// </summary>
        /// <param name="choice">选择</param>
        private void UpdateCurrentEquipCell(uint choice)
        {
            // Index 1 is the god (pet) bar and index 2 the seal bar, matching Object_2 and
            // Object_3 under Panel_Bag2 and the GodModel and DefenderMG shown by
            // ShowEquipYuanLingModel.
            switch (choice)
            {
                case 0:
                    m_CurrentEquip = m_CharacterEquip;
                    break;
                case 1:
                    m_CurrentEquip = m_PetEquip;
                    break;
                case 2:
                    m_CurrentEquip = m_SealEquip;
                    break;
            }
        }

        /// <summary>
        /// 往页面上添加元灵
        /// </summary>
        /// <param name="obtainItem">获得添加的元灵</param>
        /// <param name="bag">背包</param>
        private void AddItemToBag(Item obtainItem, UIToggle[] bag)
        {
            // itemindex is 1-based. Values outside 1..bag length draw nothing.
            int itemEquipIndex = obtainItem.GetAttribute(HeroAttributes.itemindex).AttributeValue.AsInt();
            if (itemEquipIndex <= 0 || itemEquipIndex > bag.Length)
            {
                return;
            }
            UISprite child = bag[itemEquipIndex - 1].transform.Find("Background").GetComponent<UISprite>();
            UILabel sLabel = bag[itemEquipIndex - 1].transform.Find("Label").GetComponent<UILabel>();
            child.gameObject.SetActive(true);
            child.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(obtainItem.GetAttribute(HeroAttributes.atlas).AttributeValue.AsString());
            child.spriteName = obtainItem.GetAttribute(HeroAttributes.ico).AttributeValue.AsString();
            sLabel.text = obtainItem.GetAttribute(HeroAttributes.name).AttributeValue.AsString();
            // Renaming the cell to the GUID marks it as filled for every name-based check.
            bag[itemEquipIndex - 1].name = obtainItem.ItemGuid.ToString();
            PlaySoundEffect playSoundEffect = bag[itemEquipIndex - 1].GetComponent<PlaySoundEffect>();
            if (null != playSoundEffect)
            {
                playSoundEffect.enabled = true;
            }
        }
        #endregion 背包元灵处理

        #region 降灵逻辑
        /// <summary>
        /// 降灵动画的协程处理
        /// </summary>
        /// <returns></returns>
        public IEnumerator JiangLingAnimation(float waitTime)
        {
            // Plays one queued step per waitTime until the queue is empty.
            while (m_JLAnimationQueue.Count != 0)
            {
                yield return new WaitForSeconds(waitTime);
                // The previous draw sound is stopped so that sounds do not overlap.
                if (m_uJiangLingSoundID != 0)
                {
                    SoundManager.instance.StopSound(m_uJiangLingSoundID);
                }
                m_uJiangLingSoundID = SoundManager.instance.PlaySoundEffect("YiJianJianLing");
                JLAnimationData jlData = m_JLAnimationQueue.Dequeue();
                AddItemToBag(m_selfPlayer.Data.KitBagSys.GetItem(jlData.YuanLingItemGUID), m_YLBagCacheCell);
                // Each step's message type is applied as a light-up mask, showing which slots that
                // draw reached.
                JiangLingLightup(jlData.MessagerType);
            }
            // When the queue is empty, buttons and the one-key flag are restored and the real
            // spibutton mask is shown again.
            JiangLingEnableButtons(true);
            m_isOnekeyJiangLing = false;
            JiangLingLightup(m_selfPlayer.Data.GetAttribute(PlayerAttributes.spibutton).AttributeValue.AsUInt());

            //恢复灵根设置为enable true 并设置为true
            EnableButton(m_ShenShi[0].Find("Toggle").gameObject, true);
            // Slot 0 ends enabled and toggled on, and the one-key lock is released early.
            m_ShenShi[0].Find("Toggle").GetComponent<UIToggle>().value = true;
            m_bOnekeyJiangLingButtonState = false;
        }

        /// <summary>
        /// 开始降灵动画
        /// </summary>
        private void StartJLAnimation()
        {
            // Buttons are locked before the first step, so nothing can start while the queue
            // plays.
            JiangLingEnableButtons(false);
            StartCoroutine(JiangLingAnimation(0.3f));
        }

        /// <summary>
        /// 将要降灵道具加入队列
        /// </summary>
        /// <param name="si">SpiritInfo</param>
        private void AddAnimationDataToQueue(SpiritInfo si)
        {
            // Only the light-up mask and the GUID are kept. The item itself is looked up again
            // when its step plays.
            JLAnimationData jlAnimationData = new JLAnimationData();

            jlAnimationData.MessagerType = si.MessagerType;
            jlAnimationData.YuanLingItemGUID = si.SpiritGuid;
            m_JLAnimationQueue.Enqueue(jlAnimationData);
        }
        #endregion 降灵逻辑

        #region 批量拾取/售卖
        /// <summary>
        /// 背包缓冲的动画
        /// </summary>
        /// <param name="waitTime">等待时间</param>
        /// <returns></returns>
        private IEnumerator BagCacheAnimation(float waitTime)
        {
            // Free unlocked bag cells are counted once at the start; pick mode stops when this
            // budget runs out.
            int validCount = GetYLBagValidCount();
            for (int i = 0; i < m_YLBagCacheCell.Length; i++)
            {
                if (!IsYuanLingObject(m_YLBagCacheCell[i].gameObject))
                {
                    continue;
                }
                Item item = m_selfPlayer.Data.KitBagSys.GetItem(ulong.Parse(m_YLBagCacheCell[i].name));
                ItemColor ylColor = (ItemColor)(item.GetAttribute(HeroAttributes.itemcolor).AttributeValue.AsInt());
                // Sell mode empties each white cell with a coin sound and a pause. Non-white cells
                // are skipped.
                if (m_isOnekeySellClicked)
                {
                    if (ylColor == ItemColor.WHITE)
                    {
                        if (m_uShiQuSoundID != 0)
                        {
                            SoundManager.instance.StopSound(m_uShiQuSoundID);
                        }
                        m_uShiQuSoundID = SoundManager.instance.PlaySoundEffect("CoinDropSound");
                        MoveBagCacheCellOneStep(i);
                        // The decrement makes the next pass look at the same index, which the
                        // reset has just made empty.
                        i--;
                        yield return new WaitForSeconds(waitTime);
                    }
                }
                else
                {
                    // Pick mode stops at the budget: with 3 free cells and 5 non-white items, 3
                    // fly and the rest stay in the cache.
                    if (validCount <= 0)
                    {
                        break;
                    }
                    if (ylColor != ItemColor.WHITE)
                    {
                        StartCoroutine(DelayPlayEffect());
                        MoveToAnimation(m_YLBagCacheCell[i].gameObject, m_MainYeQian[1].gameObject.transform.position);
                        MoveBagCacheCellOneStep(i);
                        i--;
                        validCount--;
                        yield return new WaitForSeconds(waitTime);
                    }
                }
            }
            // The cells only animate locally. The sell or pick request sent after the loop does
            // the actual move on the server.
            StartCoroutine(DelayStopEffect());  // 关闭动画

            if (m_isOnekeySellClicked)
            {
                m_selfYuanLingMgr.SendOnekeySellMsg();
            }
            else
            {
                m_selfYuanLingMgr.SendOnekeyPickMsg();
            }
            JiangLingEnableButtons(true);
        }

        /// <summary>
        /// 开始背包缓存区的动画处理
        /// </summary>
        private void StartBagCacheAnimation()
        {
            // The coroutine runs its first step right away, up to its first wait, and the buttons
            // are locked after that.
            StartCoroutine(BagCacheAnimation(0.1f));
            JiangLingEnableButtons(false);
        }

        /// <summary>
        /// 背包缓存格子移动一步
        /// </summary>
        /// <param name="movedIndex">移动的索引值</param>
        private void MoveBagCacheCellOneStep(int movedIndex)
        {
            // The cell is emptied and renamed to its position name.
            RetrievedToggle(m_YLBagCacheCell[movedIndex], "Toggle_" + (movedIndex + 1));
        }
        #endregion 批量拾取/售卖相关

        /// <summary>
        /// 移动到动画效果
        /// </summary>
        /// <param name="go"></param>
        /// <param name="targetPos"></param>
        private void MoveToAnimation(GameObject go, Vector3 targetPos)
        {
            // A copy of the cell is made in place and then moved onto the BackgroundBoxPanel over
            // Panel_4, so it draws above the other widgets while it flies.
            GameObject obj = NGUITools.AddChild(go.transform.parent.gameObject, go);
            obj.transform.localPosition = go.transform.localPosition;
            obj.transform.localRotation = go.transform.localRotation;
            obj.transform.localScale = go.transform.localScale;
            obj.transform.parent = m_MainPanel.FindChild("BackgroundBoxPanel").transform;
            SetActiveObject(obj.transform, "Sprite_Di", false);
            // Marks Panel_4's draw calls dirty so the moved copy's widgets are rebuilt.
            m_JiangLingPanel.GetComponent<UIPanel>().SetDirty();
            // The copy moves to the target world position over 0.6 s with easeInCubic.
            // onAnimationUpdate runs each frame with the copy, and DestroyGameObject removes it at
            // the end.
            iTween.MoveTo(obj, iTween.Hash("time", 0.6f, "position", targetPos, "easetype", "easeInCubic", "onupdate", "onAnimationUpdate", "onstarttarget", this.gameObject, "onupdatetarget", this.gameObject, "onupdateparams", obj, "oncomplete", "DestroyGameObject", "oncompletetarget", this.gameObject, "oncompleteparams", obj));
        }

        /// <summary>
        /// 能过协程延时播放特效
        /// </summary>
        /// <returns></returns>
        private IEnumerator DelayPlayEffect()
        {
            // Starts the effect load early. The 0.6 s wait matches the flight time of
            // MoveToAnimation.
            LoadPickupEffect(false);

            yield return new WaitForSeconds(0.6f);

            if (m_uShiQuSoundID != 0)
            {
                SoundManager.instance.StopSound(m_uShiQuSoundID);
            }
            m_uShiQuSoundID = SoundManager.instance.PlaySoundEffect("Yijianshiqu");

            if (null != m_kEffect)
            {
                m_kEffect.gameObject.SetActive(true);
                m_kEffect.Play("Effect_ShuaXin02");
                m_kEffect.wrapMode = WrapMode.Loop;
            }
            else
            {
                // If the effect has not loaded yet, it is played from the load callback instead.
                LoadPickupEffect(true, true);
            }
        }

        /// <summary>
        /// 单独拾取一个改色就关闭
        /// </summary>
        /// <returns></returns>

        private IEnumerator DelayOneStopEffect()
        {
            // Stops the glow 0.8 s after a single pick and may complete a guide step.
            LoadPickupEffect(false);
            yield return new WaitForSeconds(0.8f);

            if (null != m_kEffect)
            {
                m_kEffect.Stop("Effect_ShuaXin02");
                m_kEffect.gameObject.SetActive(false);
            }
            else
            {
                LoadPickupEffect(true);
            }

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        /// <summary>
        /// Stops the glow 0.6 s after a batch pick or sell.
        /// </summary>
        private IEnumerator DelayStopEffect()
        {
            LoadPickupEffect(false);
            yield return new WaitForSeconds(0.6f);
            if (null != m_kEffect)
            {
                m_kEffect.Stop("Effect_ShuaXin02");

                m_kEffect.gameObject.SetActive(false);
            }
            else
            {
                LoadPickupEffect(true);
            }
        }

        private void LoadPickupEffect(bool bIsEnableAnim, bool bIsPlayAnim = false)
        {
            // Loads the effect under Panel_Yeqain when none is held yet. The callback stores its
            // animation and, if asked, plays or stops it.
            if (null == m_kEffect)
            {
                m_kEffect = new Animation();

                LoadEffect(EFFECT_PICKUP_PATH, m_MainPanel.Find("Panel_Yeqain/GameObject/Effect_UI_ShuaXin_Loop_Root_001").gameObject,

                    (GameObject go) =>
                    {
                        m_kEffect = go.animation;
                        if (bIsEnableAnim)
                        {
                            if (bIsPlayAnim)
                            {
                                PlayPickupEffect();
                            }
                            else
                            {
                                StopPickupEffect();
                            }
                        }
                    }
                );
            }
            else
            {
                if (bIsEnableAnim)
                {
                    if (bIsPlayAnim)
                    {
                        PlayPickupEffect();
                    }
                    else
                    {
                        StopPickupEffect();
                    }
                }
            }
        }

        /// <summary>
        /// Loops Effect_ShuaXin02 on the pickup effect.
        /// </summary>
        private void PlayPickupEffect()
        {
            m_kEffect.gameObject.SetActive(true);
            m_kEffect.Play("Effect_ShuaXin02");
            m_kEffect.wrapMode = WrapMode.Loop;
        }

        private void StopPickupEffect()
        {
            m_kEffect.Stop("Effect_ShuaXin02");
            m_kEffect.gameObject.SetActive(false);
        }

        private void onAnimationUpdate(GameObject clone) // 当TweenPosition播放完毕后销毁当前clone对象
        {
            // Distances are measured in local coordinates against tab 0's local position. Within
            // 0.01 the copy is hidden.
            if (Vector3.Distance(clone.transform.localPosition, m_MainYeQian[0].gameObject.transform.localPosition) < 0.01f)
            {
                clone.SetActive(false);
            }

            // Within 500 units the copy starts shrinking to 0.1 scale over 0.25 s.
            if (Vector3.Distance(clone.transform.localPosition, m_MainYeQian[0].gameObject.transform.localPosition) < 500f)
            {
                TweenScale.Begin(clone, 0.25f, new Vector3(0.1f, 0.1f, 0.1f));
            }
        }

        #region 公共方法
        /// <summary>
        /// 启用或禁用按钮
        /// </summary>
        /// <param name="panelObj">对象面板</param>
        /// <param name="componentName">组件名合集</param>
        /// <param name="isEnable">启用或禁用</param>
        private void EnableButtons(Transform panelObj, string[] componentName, bool isEnable)
        {
            // Names that are not found under the panel are skipped.
            foreach (string para in componentName)
            {
                Transform t = panelObj.Find(para);
                if (t != null)
                {
                    EnableButton(panelObj.Find(para).gameObject, isEnable);
                }
            }
        }


        /// <summary>
        /// 启用或禁用按钮
        /// </summary>
        /// <param name="coms">对象集</param>
        /// <param name="isEnable">启用或禁用</param>
        private void EnableButtons(Component[] coms, bool isEnable)
        {
            // A null array is ignored.
            if (coms == null)
            {
                return;
            }
            foreach (Component com in coms)
            {
                EnableButton(com.gameObject, isEnable);
            }
        }


        /// <summary>
        /// 启用或禁用按钮
        /// </summary>
        /// <param name="button">游戏对象</param>
        /// <param name="isEnable">启用或禁用</param>
        private void EnableButton(GameObject button, bool isEnable)
        {
            // Enabling only switches the BoxCollider. Objects without one are not affected.
            BoxCollider component = button.GetComponent<BoxCollider>();
            if (component != null)
            {
                if (button.GetComponent<BoxCollider>().enabled != isEnable)
                {
                    button.GetComponent<BoxCollider>().enabled = isEnable;
                }
            }
        }

        /// <summary>
        /// 设置多个元灵格子状态
        /// </summary>
        /// <param name="comObjects">格子集</param>
        /// <param name="componentName">组件名</param>
        /// <param name="isActive">是否激活</param>
        private void SetActiveObjects(Component[] comObjects, string componentName, bool isActive)
        {
            // Sets the named child's active state on each cell.
            foreach (Component com in comObjects)
            {
                SetActiveObject(com, componentName, isActive);
            }
        }

        /// <summary>
        /// 设置指定的元灵格子状态
        /// </summary>
        /// <param name="comObject">格子对象</param>
        /// <param name="comName">组件名</param>
        /// <param name="isActive">激活状态</param>
        private void SetActiveObject(Component comObject, string comName, bool isActive)
        {
            // A null name switches the object itself, and a null object is ignored. Otherwise the
            // named child is switched, and a missing child is skipped.
            if (comName == null)
            {
                if (null != comObject)
                {
                    comObject.gameObject.SetActive(isActive);
                }
                return;
            }

            Transform spriteTrans = comObject.transform.Find(comName);
            if (spriteTrans != null)
            {
                spriteTrans.gameObject.SetActive(isActive);
            }
        }

        private void SetActiveObject(Component comObject, bool isActive)
        {
            SetActiveObject(comObject, null, isActive);
        }

        /// <summary>
        /// 设置多个组件的状态
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="comObjects">组件数组</param>
        /// <param name="isEnabled">是否激活</param>
        private void SetComponentEnableds<T>(Component[] comObjects, bool isEnabled) where T : Behaviour
        {
            // A null array is ignored. Each element's T component, if present, is set.
            if (comObjects == null)
            {
                return;
            }
            foreach (Component com in comObjects)
            {
                SetComponentEnabled<T>(com, isEnabled);
            }
        }

        /// <summary>
        /// 设置指定组件的状态
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="comObject">组件</param>
        /// <param name="isEnabled">是否激活</param>
        private void SetComponentEnabled<T>(Component comObject, bool isEnabled) where T : Behaviour
        {
            if (comObject == null)
            {
                return;
            }
            // A null component or a missing T is skipped.
            T com = comObject.GetComponent<T>();
            if (com != null)
            {
                com.enabled = isEnabled;
            }
        }

        /// <summary>
        /// 设置拖动技能时的背景
        /// </summary>
        /// <param name="draggedSkillObj"></param>
        /// <param name="isShow"></param>
        private void SetSkillDragBackground(GameObject draggedSkillObj, bool isShow)
        {
            if (isShow)
            {
                // The copy is made as a sibling at the same local transform and emptied to a plain
                // cell.
                m_CloneObject = NGUITools.AddChild(draggedSkillObj.transform.parent.gameObject, draggedSkillObj);
                m_CloneObject.transform.localPosition = draggedSkillObj.transform.localPosition;
                m_CloneObject.transform.localRotation = draggedSkillObj.transform.localRotation;
                m_CloneObject.transform.localScale = draggedSkillObj.transform.localScale;
                // Naming the copy clone makes the drop handler reject it as a target.
                RetrievedToggle(m_CloneObject.GetComponent<UIToggle>(), "clone");
                SetActiveObject(m_CloneObject.transform, "SuoDing", false);
            }
            else
            {
                // On release the copy is destroyed and the real cell's Sprite_Di frame is shown
                // again.
                NGUITools.Destroy(m_CloneObject);
                m_CloneObject = null;
                SetActiveObject(draggedSkillObj.transform, "Sprite_Di", true);
            }
        }

        /// <summary>
        /// 在下面在过来处理设定clone对象
        /// </summary>
        /// <param name="cloneObj"></param>
        /// <param name="referToObjectPosition"></param>
        /// <returns></returns>
        private GameObject CloneObject(GameObject cloneObj, Transform referToObjectPosition)
        {
            // Clones as a sibling under the same parent. A null reference copies the local
            // transform of the cloned object itself.
            GameObject objTemp = NGUITools.AddChild(cloneObj.transform.parent.gameObject, cloneObj);
            if (referToObjectPosition == null)
            {
                referToObjectPosition = cloneObj.transform;
            }
            // 克隆或设置为正确的位置
            objTemp.transform.localPosition = referToObjectPosition.localPosition;
            objTemp.transform.localRotation = referToObjectPosition.localRotation;
            objTemp.transform.localScale = referToObjectPosition.localScale;
            return objTemp;
        }

        /// <summary>
        /// 在下面在过来处理设定clone对象
        /// </summary>
        /// <param name="cloneObj"></param>
        /// <returns></returns>
        private GameObject CloneObject(GameObject cloneObj)
        {
            return CloneObject(cloneObj, null);
        }

        /// <summary>
        /// 破坏对象
        /// </summary>
        /// <param name="go">游戏对象</param>
        private void DestroyGameObject(GameObject go)
        {
            // Called by iTween when a flying copy reaches its target.
            if (null != go)
            {
                NGUITools.Destroy(go);
                go = null;
            }
        }

        /// <summary>
        /// 格子赋空，使得格子像初始化那样
        /// </summary>
        /// <param name="tog"></param>
        /// <param name="togName"></param>
        private void RetrievedToggle(UIToggle tog, string togName)
        {
            // Returns a cell to its empty look: label cleared, Sprite hidden, icon reset from
            // m_ToggleOriginICO, and the name set to togName.
            UISprite childSprite = tog.transform.Find("Background").GetComponent<UISprite>();
            UILabel childLabel = null;

            if (tog.transform.Find("Label") != null)
            {
                childLabel = tog.transform.Find("Label").GetComponent<UILabel>();
                childLabel.text = string.Empty;
            }
            if (tog.transform.Find("Sprite") != null)
            {
                tog.transform.Find("Sprite").gameObject.SetActive(false);
            }
            childSprite.atlas = m_ToggleOriginICO.atlas;
            childSprite.spriteName = m_ToggleOriginICO.spriteName;
            tog.name = togName;

            // Cells with a Sprite_Di or Sprite_Yuanling child hide their Background entirely when
            // empty.
            if (tog.transform.Find("Sprite_Di") != null)
            {
                childSprite.gameObject.SetActive(false);
            }

            if (tog.transform.Find("Sprite_Yuanling") != null)
            {
                childSprite.gameObject.SetActive(false);
            }

            if (tog.GetComponent<PlaySoundEffect>() != null)
            {
                tog.GetComponent<PlaySoundEffect>().enabled = false;
            }

            // Every emptied cell gets a UIDragScrollView, so dragging over it scrolls its panel.
            if (tog.GetComponent<UIDragScrollView>() == null)
            {
                tog.gameObject.AddComponent<UIDragScrollView>();
            }
        }

        /// <summary>
        /// 判断是否为元灵游戏对象
        /// </summary>
        /// <param name="go">游戏对象</param>
        /// <returns></returns>
        private bool IsYuanLingObject(GameObject go)
        {
            // Side effect: drag is switched on for cells named with a GUID and off for all others,
            // so every call also updates drag ability.
            ulong value;
            if (ulong.TryParse(go.name, out value))
            {
                SetComponentEnabled<UIDragDropItem>(go.GetComponent<UIToggle>(), true);
                return true;
            }
            else
            {
                SetComponentEnabled<UIDragDropItem>(go.GetComponent<UIToggle>(), false);
            }
            return false;
        }

        /// <summary>
        /// 判断是否包含某元灵GUID
        /// </summary>
        /// <param name="coms">组件</param>
        /// <param name="ylGuid">元灵GUID</param>
        /// <returns></returns>
        private bool IsContainYuanLing(Component[] coms, ulong ylGuid)
        {
            // True when any element's name equals the GUID's decimal text.
            foreach (Component com in coms)
            {
                if (com.name == ylGuid.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Toggle to Toggle 的拷贝
        /// </summary>
        /// <param name="origin_tog">原来的格子</param>
        /// <param name="target_tog">目标的格子</param>
        private void CopyTogToTog(UIToggle origin_tog, UIToggle target_tog)
        {
            UISprite originChildSprite = origin_tog.transform.Find("Background").GetComponent<UISprite>();
            UILabel originChildLabel = origin_tog.transform.Find("Label").GetComponent<UILabel>();
            UISprite targetChildSprite = target_tog.transform.Find("Background").GetComponent<UISprite>();
            UILabel targetChildLabel = target_tog.transform.Find("Label").GetComponent<UILabel>();
            // Copies icon, label and name from one cell to another. For a filled source the
            // target's atlas is the TuzhiAtlas instead of the source's.
            if (IsYuanLingObject(origin_tog.gameObject))
            {
                targetChildSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.TuzhiAtlas);
            }
            else
            {
                targetChildSprite.atlas = originChildSprite.atlas;
            }
            targetChildSprite.spriteName = originChildSprite.spriteName;
            targetChildLabel.text = originChildLabel.text;
            target_tog.name = origin_tog.name;
        }

        /// <summary>
        /// 销毁拖拽脚本信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coms">组件集</param>
        private void DestroyComponents<T>(Component[] coms) where T : Component
        {
            // Destroys the T component on each element that has one.
            foreach (Component com in coms)
            {
                DestroyComponent<T>(com);
            }
        }

        /// <summary>
        /// 销毁拖拽脚本信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="com"></param>
        private void DestroyComponent<T>(Component com) where T : Component
        {
            if (com != null)
            {
                T mycom = com.GetComponent<T>();
                if (mycom != null)
                {
                    Destroy(mycom);
                    mycom = null;
                }
            }
        }

        public void LoadSelfPlayerGameObject(System.Action<GameObject> callback)
        {
            // Hands the callback to SelfPlayer.CloneGameObject.
            GameClient.Instance.SelfPlayer.CloneGameObject(callback);
        }

        public void OnLoadSelfPlayerFinished(GameObject go)
        {
            // Unity's overloaded == reports a destroyed window as null. If the window closed
            // before loading finished, the model is destroyed instead of being placed.
            if (null == this)
            {
                GameObject.Destroy(go);
                return;
            }
            m_SelfPlayerModel = go;
            // The camera scripts are stripped and the model hidden before SetPlayerPanelInfo shows
            // it in the panel.
            ProcessGameObject(go);
            go.SetActive(false);
            if (null == go)
            {
                UnityEngine.Debug.LogError("Load Entity Failed ");
                return;
            }
            // SetPlayerPanelInfo shows the model again.
            SetPlayerPanelInfo(go);
        }

        /// <summary>
        /// Places the model under Panel_1 as PlayerModel at (-310,-230,-75), scaled 160 and turned
        /// 60° about y, on this window's layer.
        /// </summary>
        public void SetPlayerPanelInfo(GameObject go)
        {
            go.SetActive(true);
            go.name = "PlayerModel";
            go.transform.parent = m_HuTiPanel;
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, 60, 0));
            go.transform.localPosition = new Vector3(-310, -230, -75);
            go.transform.localScale = new Vector3(160f, 160f, 160f);
            TransformHelper.ChangeLayersRecursively(go.transform, gameObject.layer);
            StartCoroutine(WaitSeconds(go));
        }


        IEnumerator WaitSeconds(GameObject go)
        {
            // Waits one frame before touching the animation.
            yield return null;
            Animation animation = go.transform.GetChild(0).animation;
            animation["idle_c"].wrapMode = WrapMode.Loop;
            animation.Play("idle_c");

            // Alchemist models face forward and loop idle_s instead of idle_c.
            PlayerType type = GameClient.Instance.SelfPlayer.p_ePlayerType;
            switch (type)
            {
                case PlayerType.ALCHEMIST:
                    {
                        go.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        animation["idle_s"].wrapMode = WrapMode.Loop;
                        animation.Play("idle_s");
                        break;
                    }
            }
        }

        /// <summary>
        /// 移除模型下摄像机节点上的所有脚本组件
        /// </summary>
        /// <param name="kGameObject"></param>
        private void ProcessGameObject(GameObject kGameObject)
        {
            if (null != kGameObject)
            {
                // Looks for a Camera node under the model's first child. Its Behaviours are
                // destroyed in reverse order.
                Transform defaultCamera = kGameObject.transform.GetChild(0).FindChild("Camera");

                if (null != defaultCamera)
                {
                    Behaviour[] components = defaultCamera.GetComponents<Behaviour>();

                    for (int Index = components.Length - 1; Index >= 0; --Index)
                    {
                        DestroyImmediate(components[Index]);
                    }
                }
            }
        }




        /// <summary>
        /// Shows the effect for nGodRank and hides the one for the rank below it.
        /// </summary>
        private void ShowGodModel(int nGodRank)
        {
            // 读取模型资料

            GodTable tabl = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);

            string effectName = tabl.GetGodRankInfo((uint)nGodRank).mGodEffectPath;

            if (m_EffectGodPathDic.ContainsKey(nGodRank - 1))
                m_EffectGodPathDic[nGodRank - 1].SetActive(false);

            // A rank not seen before gets a new GodModel holder at (-300,-260) and loads its
            // effect. The dictionary entry is added in the callback, once loading finishes.
            if (!m_EffectGodPathDic.ContainsKey(nGodRank))
            {
                GameObject god = NGUITools.AddChild(m_HuTiPanel.gameObject);
                god.name = "GodModel";
                god.transform.localPosition = new Vector3(-300, -260, 0);
                LoadEffect(effectName, god, (GameObject go) =>
                {
                    // 从新设置玩家节点的大小和方向
                    go.transform.localScale = new Vector3(1f, 1f, 1f);

                    if (!m_EffectGodPathDic.ContainsKey(nGodRank))
                        m_EffectGodPathDic.Add(nGodRank, go);
                    go.SetActive(true);
                });
            }
            else if (m_EffectGodPathDic.ContainsKey(nGodRank))
            {
                // An already loaded rank is only shown again.
                m_EffectGodPathDic[nGodRank].SetActive(true);
            }
        }

        private void OnLoadPlayerFinished(GameObject go)
        {
            // Strips camera scripts and hides the model, then sets up the god entity after 0.1 s.
            ProcessGameObject(go);
            go.SetActive(false);
            if (null == go)
            {
                UnityEngine.Debug.LogError("Load Entity Failed ");
                return;
            }

            StartCoroutine(WaitSecondsForGod(go));
        }

        IEnumerator WaitSecondsForGod(GameObject go)
        {
            yield return new WaitForSeconds(0.1f);
            SetGodEntityInfo(go);
         
            GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            uint GodPinJieNum = GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributes.godrank).AttributeValue.AsUInt();
            // The rim color comes from the god table entry for the current godrank.
            Color color = godTable.GetGodRankInfo(GodPinJieNum).mColor;
            ChangeModelColor(color);
        }

        private void SetGodEntityInfo(GameObject go)
        {
            go.SetActive(true);
            // Layer 15 is the layer DelayRender's camera culls, so only this model appears in the
            // render texture.
            NGUITools.SetLayer(go, 15);
            go.name = "GodModel";
            go.transform.parent = m_HuTiPanel;
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, 60, 0));
            Transform anchor = go.transform.GetChild(0);
            Animation animation = anchor.animation;

            PlayerType type = GameClient.Instance.SelfPlayer.p_ePlayerType;

            // 设置各种to0 的节点
            Transform tempT = TransformHelper.GetNode(go.transform, "ChiBang");
            // A ChiBang node, if the model has one, is hidden.
            if (null != tempT)
            {
                tempT.gameObject.SetActive(false);
            }

            // The class picks the facing and idle clip. An ASSASSIN also hides its Hand_L and
            // Hand_R nodes.
            switch (type)
            {
                case PlayerType.ALCHEMIST:
                    {
                        anchor.localRotation = Quaternion.Euler(new Vector3(0, 80, 0));
                        animation["idle_s"].wrapMode = WrapMode.Loop;
                        animation.Play("idle_s");

                        break;
                    }
                case PlayerType.ASSASSIN:
                    {
                        anchor.localRotation = Quaternion.Euler(new Vector3(0, 160, 0));
                        animation["idle_c"].wrapMode = WrapMode.Loop;
                        animation.Play("idle_c");

                        Transform trans = TransformHelper.GetNode(go.transform, "Hand_L");
                        if (null != trans)
                        {
                            trans.gameObject.SetActive(false);
                        }
                        trans = TransformHelper.GetNode(go.transform, "Hand_R");
                        if (null != trans)
                        {
                            trans.gameObject.SetActive(false);
                        }
                        break;
                    }
                case PlayerType.FENCER:
                    {
                        animation["idle_c"].wrapMode = WrapMode.Loop;
                        animation.Play("idle_c");
                        break;
                    }
            }
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(800f, 800f, 800f);


            // Dummy01 and Dummy02 nodes, if present, are hidden.
            for (int i = 1; i <= 2; ++i)
            {
                Transform tran = TransformHelper.GetNode(go.transform, "Dummy0" + i);
                if (null != tran)
                {
                    tran.gameObject.SetActive(false);
                }
            }

            // Collects the model's renderers; ChangeModelColor later tints them.
            m_Renderers.Clear();
            TransformHelper.GetComponentsInChildren<Renderer>(go.transform, ref m_Renderers);

            // 隐藏元神体上面的脚底上的光效
            Transform godSpecialEffect = go.transform.FindChild("Effect_Role_JiaoDi_001(Clone)(Clone)");

            // Expects the foot effect child to be present on the god model.
            godSpecialEffect.gameObject.SetActive(false);
            Shader shader = Shader.Find("X-Ray");
            // Without X-Ray support the model moves to this window's layer and keeps its own
            // shaders.
            if (!shader.isSupported)
            {
                TransformHelper.ChangeLayersRecursively(go.transform, gameObject.layer);
                return;
            }

            // Each renderer's material gets the X-Ray shader with rim power 1.5.
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                m_Renderers[i].material.shader = shader;
                m_Renderers[i].material.SetFloat("_RimPower", 1.5f);
            }

            if (null == m_roleCamera)
            {
                // The camera is made once, started on GameClient's coroutine runner after a 0.2 s
                // delay.
                GameClient.Instance.StartCoroutine(DelayRender(anchor.gameObject));
            }
        }

        private Camera m_roleCamera;
        private IEnumerator DelayRender(GameObject gObject)
        {
            yield return new WaitForSeconds(0.2f);

            GameObject cameraGo = new GameObject("XRayCamera");
            // The camera sits under the anchor's grandparent and renders layer 15 only,
            // orthographic, into a 512×512 render texture.
            cameraGo.transform.parent = gObject.transform.parent.parent;
            cameraGo.transform.localPosition = new Vector3(0, 950.7f, -879.5f);
            cameraGo.transform.localEulerAngles = new Vector3(0, 0, 0);
            cameraGo.transform.localScale = new Vector3(1, 1, 1);
            m_roleCamera = cameraGo.AddComponent<Camera>();

            m_roleCamera.orthographic = true;
            m_roleCamera.cullingMask = (1 << 15);
            m_roleCamera.orthographicSize = 3;
            m_roleCamera.gameObject.SetActive(true);

            m_ModelTexture.width = 512;

            m_ModelTexture.height = 512;

            m_ModelTexture.uvRect = new Rect(0f, 0f, 1, 1);

            RenderTexture rt = new RenderTexture(512, 512, 24, RenderTextureFormat.Default);
            rt.antiAliasing = 2;
            m_roleCamera.targetTexture = rt;

            // The texture is shown through m_ModelTexture, and OnDestroy frees it.
            m_ModelTexture.mainTexture = rt;

            PlayGodAnim();
        }

        private void ChangeModelColor(Color color)
        {
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                // Only materials that ended up on X-Ray get the rim color.
                if (m_Renderers[i].material.shader.name == "X-Ray")
                {
                    m_Renderers[i].material.SetColor("_RimColor", color);
                }
            }
        }

        /// <summary>
        /// 显示动画特效手部元灵
        /// </summary>
        private void PlayGodAnim()
        {

        }

        public void LoadToDemonMGEntity()
        {
            // Loads the current demon's model by its mgmonsterhag entity name and places it as
            // DemonMG.
            string strEntityName = m_selfPlayer.PlayerDemonMgr.CurrentDemon.GetAttribute(GhostAttributes.mgmonsterhag).AttributeValue.AsString();
            List<string> fileList = new List<string>();
            fileList.Add(strEntityName);
            Singleton<UIModelHelper>.Instance.LoadEntityModel(fileList, (List<string> entityNameList) =>
            {
                SetEquipedMGEntityInfo("DemonMG", strEntityName);
            });
        }

        public void LoadDefenderMGEntity()
        {
            // Loads the equipped item's model by its mgmonsterhag entity name, then places it as
            // DefenderMG.
            string strEntityName = m_selfPlayer.IMagicGhostMgr.CurrentEquipMG.GetAttribute(GhostAttributes.mgmonsterhag).AttributeValue.AsString();

            List<string> fileList = new List<string>();
            fileList.Add(strEntityName);
            Singleton<UIModelHelper>.Instance.LoadEntityModel(fileList, (List<string> entityNameList) =>
            {
                SetEquipedMGEntityInfo("DefenderMG", strEntityName);
            });
        }
        public void SetEquipedMGEntityInfo(string magicGhostName, string strEntityName)
        {
            // Gives up with a logged error when the entity or its template is missing.
            GameObject go = Singleton<UIModelHelper>.Instance.GetEntityGameObject(strEntityName);
            if (null == go)
            {
                UnityEngine.Debug.LogError("Load Entity Failed m_LoadedEntityName:" + strEntityName);
                return;
            }
            EntityTemplateTable EntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate entityTemplateObj = EntityTemplateTable.GetEntityTemplate(strEntityName);
            if (entityTemplateObj == null)
            {
                DebugConsole.LogError("not found EntityTemplate Name:" + strEntityName);
                return;
            }
            go.name = magicGhostName;
            go.transform.parent = m_HuTiPanel;
            // Offsets from the template shift the model from the base point (-310,-230). Scale is
            // 210 times the template factor: 0.8 gives 168.
            go.transform.localPosition = new Vector3(-310 + entityTemplateObj.m_fmgOffsetX, -230 + entityTemplateObj.m_fmgOffsetY, -75);
            go.transform.localScale = new Vector3(210 * entityTemplateObj.m_fNormalFactor, 210 * entityTemplateObj.m_fNormalFactor, 1);



            Animation animation = go.transform.GetChild(0).animation;
            animation["idle"].wrapMode = WrapMode.Loop;
            animation.Play("idle");

            //显示自己召唤的兽的宝石
            Transform tempT = TransformHelper.GetNode(go.transform, "Particle System");
            // A Particle System node, if present, is switched to the Character shader.
            if (null != tempT)
            {
                // 设置shader
                ParticleSystem particleSystem = tempT.GetComponent<ParticleSystem>();
                Shader shader = Shader.Find("Character");
                particleSystem.renderer.material.shader = shader;
            }

            // The model moves to this window's layer so the UI camera draws it.
            TransformHelper.ChangeLayersRecursively(go.transform, gameObject.layer);   // 需要添加层级的设置
        }

        /// <summary>
        /// 药师机械请求处理结构体
        /// </summary>
        private class JLAnimationData
        {
            /// <summary>
            /// One one-key draw step: the light-up mask to show and the GUID of the item added to
            /// the cache.
            /// </summary>
            public uint MessagerType;
            public ulong YuanLingItemGUID;
        }
        #endregion 公共方法
    }
}
