/*
 * Drives the main city screen. Awake looks up the panels and buttons under the "Camera" child,
 * ties each system button to its open level and red-dot sprite, and subscribes to player
 * attribute, item, skill, combat power and activity events. Start and the level branch of
 * AttributeChanged decide which buttons show, highlight newly opened ones with a cloned effect,
 * and run a coroutine that flies each newly unlocked button into place. While that coroutine runs,
 * isCanShow is false, so item and skill windows wait in m_GetItem and m_UnLockSkillid until
 * OpenEffectFinish or CityStartFunc shows them. Update animates the combat power label, polls two
 * red dots once a second and ticks the activity countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Unity calls Awake, Start, Update and OnDestroy on this component, while OnShow is an
	/// override reached through UILogicBase.
	/// </summary>
	internal class UICity : UILogicBase
	{		
		/// <summary>
		/// Asset path for this screen; it is static, so callers can read it without an instance.
		/// </summary>
		public static string assetUrl = "UI/UICity.zwres";
		
		/// <summary>
		/// UpdateNaviBtn passes this as the icon for dungeon navigation, but ShowNaviButton applies
		/// an icon only in NPC mode.
		/// </summary>
		private const string DUNGEON_ICON = "ZW_renwuxiangdao_fuben";

		private Transform m_mainPanel;
		
		private Transform m_TopLeftPanel;
		
		private Transform m_BottomLeftPanel;
		
		private Transform m_ColliderPanel;
		
		private Transform m_topRightButtons;
		
		private Transform m_bottomLeftButtons;
		
		private Transform m_bottomGNToggles;

		private Transform m_GNButton;

		private Transform m_XiTong;

		private Transform m_JueSe;
		
		private Transform m_YuanShen;
		
		private Transform m_RenWu;
		
		private Transform m_HaoYou;
		
		private Transform m_PaiHangBang;
		
		private Transform m_JiNeng;
		
		private Transform m_QiangHua;
		
		private Transform m_FengMo;
		
		private Transform m_BangPai;
		
		private Transform m_BaoShi;
		
		private Transform m_XinFa;
		
		private Transform m_YuanLing;
		
		private Transform m_Vip;
		
		private Transform m_ShouChong;
		
		private Transform m_Recharge;
		
		private Transform m_XianShu;
		
		private Transform m_HuaMo;
		
		private Transform m_TouXiang;
		
		private UISprite m_SpritePortrait;
		
		private UILabel m_VipLvlLab;
		
		private UILabel m_LvlLab;
		
		private UILabel m_TireLab;
		
		private UILabel m_MoneyLab;
		
		private Transform m_DuiHuan;
		
		private Transform m_Shop;
		
		private Transform m_HuoDong;
		
		private Transform m_JiangLi;
		
		private Transform m_SleepyDudu;
		
		private Transform m_LiaoTian;
		
		private Transform m_Mail;

		private Transform m_LunJian;

		/// <summary>
		/// Level cached in Awake and refreshed by RecatchLV. The level gates in SetRedPoint and
		/// OnHuaMoClick read this copy, not the live attribute.
		/// </summary>
		private uint m_PlayerLevel;
		
		/// <summary>
		/// Number of stamina purchases. OnBuyTireClick and the buytiretimes case of
		/// AttributeChanged reload it from the attribute, and a confirmed purchase raises it by
		/// one.
		/// </summary>
		private uint m_TireBuyTimes;
		
		/// <summary>
		/// Equipment item held back while isCanShow is false. ObtainNewItem overwrites it, so only
		/// the latest one waits; CityStartFunc or OpenEffectFinish shows it and sets it back to
		/// null.
		/// </summary>
		private Item m_GetItem;
		
		/// <summary>
		/// Skill id unlocked by the last level change, set in OnLevelChanged. Zero means nothing is
		/// pending; both finish paths show it and reset it to zero.
		/// </summary>
		private uint m_UnLockSkillid;
		
		// Town旁系统按钮Dictionary
		private Dictionary<UnityEngine.Transform, SystemOpenInfo> m_CityButtonOpenLvlDic = new Dictionary<UnityEngine.Transform, SystemOpenInfo>();
		
		/// <summary>
		/// Guide button that walks to a task NPC. ShowNaviButton shows either this button or
		/// m_naviPortal, never both.
		/// </summary>
		private Transform m_naviNpc;
		
		/// <summary>
		/// Guide button that leads to a dungeon; its Label child shows the dungeon name.
		/// </summary>
		private Transform m_naviPortal;
		
		/// <summary>
		/// String table fetched once in Awake for the level-lock toasts.
		/// </summary>
		private StringTable m_StrTable;
		
		/// <summary>
		/// Red-dot sprite for each system, filled in Awake. SetRedPoint ignores any type that is
		/// missing here or whose sprite is null.
		/// </summary>
		private Dictionary<SystemType, GameObject> m_RedPointDic = new Dictionary<SystemType, GameObject>();

		/// <summary>
		/// Has room for five entries, but Awake fills only slots 0 to 2; OnDestroy walks all five
		/// with a null check.
		/// </summary>
		private Transform[] m_DuduStateTog;

		/// <summary>
		/// Maps each activity state that has a button to one of the three state buttons. States not
		/// in this map leave the buttons as they are.
		/// </summary>
		private Dictionary<ActivitySleepyDudu.DuduState, Transform> m_StatePanelDic = new Dictionary<ActivitySleepyDudu.DuduState, Transform>();

		/// <summary>
		/// Countdown label of the state button that is shown now, picked in SetDuduState. It keeps
		/// its previous target if the new button has no Label child.
		/// </summary>
		private UILabel m_RemainTimeLab;
		
		/// <summary>
		/// Last known activity state, copied in Awake and again in OnDuduStateChanged.
		/// </summary>
		private ActivitySleepyDudu.DuduState m_kDuduState;

		private ActivitySleepyDudu m_DuduActivity;

		private ActivityGuChenNiXi m_GuChenNiXiActivity;
		
		/// <summary>
		/// Indexed by the sleepduduhunttype attribute minus one, so values 1 to 3 select entries 0
		/// to 2.
		/// </summary>
		private static string[] m_DuduHuntTypeIco = new string[]{"zw_hd_dd_jinjiao","zw_hd_dd_dong","zw_hd_dd_haiyu"};

		/// <summary>
		/// Seconds since the last red-dot poll in Update.
		/// </summary>
		private float m_tikTime = 0.0f;

		private Dictionary<string, Vector3> PositionDictionary = new Dictionary<string, Vector3>();

		private bool ShowButton = true;
		
		//躲红点
		private List<SystemType> m_CheckRedPointList = new List<SystemType>();

		/// <summary>
		/// Tutorial effect loaded once and shared by BIsShowGesture, UnActivedNoviceWigter and
		/// PlayRenWuDaoHangEffect.
		/// </summary>
		private GameObject m_Effect_UI_Common_XinShou_003;

		//功能按钮开放出来时候需要的特效
		private GameObject m_BtnOpenEffect;

		/// <summary>
		/// Large effect shown while a button flies in, loaded on first use by SetGNOpenEffect.
		/// </summary>
		private GameObject m_GongNengKaiFangEffect;

		/// <summary>
		/// Reward effect that SetDuduState shows only in the Opening_Return state.
		/// </summary>
		private GameObject m_DuDuRewardEffect;

		/// <summary>
		/// Only OnShow assigns this label. OnCombatPowerAnim and UpdateCombatPower write to it, so
		/// OnShow must run before they do.
		/// </summary>
		private UILabel m_CombatPowerLabel;

		/// <summary>
		/// Whole amount the animation moves per frame; UpdateCombatPower floors it before use.
		/// </summary>
		private float m_fEveryFrameChange = 0.0f;

		/// <summary>
		/// Part of the combat power difference not yet animated; zero or less ends the animation.
		/// </summary>
		private int m_nCombatPowerDif = 0;

		/// <summary>
		/// Combat power value shown on the label during the animation.
		/// </summary>
		private int m_nCombatPowerText = 0;

		/// <summary>
		/// True counts the label up, false counts it down.
		/// </summary>
		private bool m_bIsAddOrCutDown = false;
		
		/// <summary>
		/// Set by OnPlayerCombatPower. UpdateCombatPower clears it once the label shows the real
		/// total.
		/// </summary>
		private bool m_bIsCombatPowerChanged = false;

		/// <summary>
		/// False while the unlock coroutine runs. ObtainNewItem then queues the item in m_GetItem
		/// instead of opening a window.
		/// </summary>
		private bool isCanShow = true;

		/// <summary>
		/// Makes ShowDrawingUI run only once, on whichever finish path is reached first.
		/// </summary>
		private bool isFirst = true;

		/// <summary>
		/// Maps each NPC to the overhead marker node that RefreshNPCOverHeadLabel picked for it;
		/// each refresh clears and rebuilds it.
		/// </summary>
		private Dictionary<NPC, GameObject> m_kNPCSignTable = new Dictionary<NPC, GameObject>();

		/// <summary>
		/// Clone of the tutorial hand effect, made only while the level is below 3.
		/// </summary>
		private GameObject m_kGesture;

		/// <summary>
		/// Each FindChild below depends on the prefab hierarchy. Unity returns null for a missing
		/// child, so a renamed node fails at its first member access.
		/// </summary>
		private void Awake()
		{
			// Cached for the level-lock toasts in the click handlers.
			m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			// Every anchor below hangs off this node, so this lookup must succeed first.
			m_mainPanel = transform.FindChild("Camera");
			//获取等级
			m_PlayerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();

			// The top-left panel holds the portrait, currency labels, recharge, shop, reward and
			// mail buttons.
			m_TopLeftPanel = m_mainPanel.FindChild("Anchor_Renwutouxiang/Panel");
			m_BottomLeftPanel = m_mainPanel.FindChild("Anchor_Liaotian/Panel");
			m_ColliderPanel = m_mainPanel.FindChild("Anchor_Zhongxin");
			m_topRightButtons = m_mainPanel.FindChild("Anchor_Youshang/Panel");
			m_bottomGNToggles = m_mainPanel.FindChild("Anchor_Youxia");

			// 去掉缩放APP功能 预存以便回退
			m_topRightButtons.FindChild("Image Button_1").gameObject.SetActive(false);
			// 去掉首冲功能 预存以便回退
			m_topRightButtons.FindChild("Image Button_4").gameObject.SetActive(false);
			// The chat panel is switched on here explicitly; SetButtonEffect later changes its
			// render order.
			m_BottomLeftPanel.gameObject.SetActive(true);
			// The function toggle; ShowGNOpenEffect uses its position and parent as the landing
			// point for unlocked bottom buttons.
			m_GNButton = m_bottomGNToggles.FindChild("panel/Image Button");
			//下部功能按钮
			m_XiTong = m_bottomGNToggles.FindChild("Panel_Left/Panel_Left/Image Button_You1");
			m_JueSe = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo1");
			m_YuanShen = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Center/Image Button_Zhong4");
			// This one lives under the top-right panel, not the bottom toggles, so
			// ShowGNOpenEffect flies it to the top right.
			m_RenWu = m_topRightButtons.FindChild("Image Button_Zuo4");
			m_HaoYou = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Center/Image Button_Zhong2");
			m_PaiHangBang = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Center/Image Button_Zhong3");
			m_JiNeng = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo2");
			m_QiangHua = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo3");
			m_FengMo = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Center/Image Button_Zhong5");
			m_BangPai = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Center/Image Button_Zhong1");
			m_BaoShi = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo5");
			m_XinFa = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo6");
			m_YuanLing = m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom/Image Button_Zuo4");
            
			//顶部功能按键
			m_ShouChong = m_TopLeftPanel.FindChild("Image Button_Shouchong");
			// The button stays wired below but starts hidden.
			m_ShouChong.gameObject.SetActive(false);//去掉首冲功能，预存以便回退
			m_Recharge = m_TopLeftPanel.FindChild("Image Button_Chongzhi");			
			m_XianShu = m_topRightButtons.FindChild("Image Button_Xianshu");
			m_HuaMo = m_topRightButtons.FindChild("Image Button_Huamo");
			m_TouXiang = m_TopLeftPanel.FindChild("Image Button_Touxiang");

			m_VipLvlLab = m_TouXiang.FindChild("Image Button_Vip/Background/Label").GetComponent<UILabel>();
			// These labels are filled once here from the attributes; AttributeChanged keeps them
			// current afterwards.
			m_VipLvlLab.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsString();
			m_LvlLab = m_TopLeftPanel.FindChild("Image Button_Touxiang/Background/Sprite_Di/Label").GetComponent<UILabel>();
			m_LvlLab.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsString();
			m_TireLab = m_TopLeftPanel.FindChild("GameObject_Tili/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
			// Stamina shows as current over maximum, for example "45/120".
			m_TireLab.text = m_TireLab.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsString() + "/" + GameClient.Instance.SelfPlayer.Data.GetAttribute("tiremax").AttributeValue.AsString();
			m_MoneyLab = m_TopLeftPanel.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
			// The money value is read as ulong and formatted by ProduceLargeNumberString.
			m_MoneyLab.text = MiscUtils.ProduceLargeNumberString(GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsULong());

			m_DuiHuan = m_topRightButtons.FindChild("Image Button_4");
			m_Shop = m_TopLeftPanel.FindChild("Image Button_6");
			m_HuoDong = m_topRightButtons.FindChild("Image Button_3");
			m_JiangLi = m_TopLeftPanel.FindChild("Image Button_5");
			// Button1 is also slot 0 of m_DuduStateTog below, so this is the Opening_Waiting state
			// button, and SetDuduState shows or hides it.
			m_SleepyDudu = m_topRightButtons.FindChild("Button1");
			m_LiaoTian = m_BottomLeftPanel.FindChild("Image Button");
			m_SpritePortrait = m_TouXiang.FindChild("Background/Sprite_Touxiang").GetComponent<UISprite>();
			m_Mail = m_TopLeftPanel.FindChild("Image Button_Youjian");
			m_LunJian = m_topRightButtons.FindChild("Image Button_Lunjian");

			// Dictionary.Add throws on a null or repeated key, so each button found above must
			// exist and appear only once. Only the buttons registered here take part in level
			// gating and in the open-effect highlight.
			m_CityButtonOpenLvlDic.Add(m_YuanShen,SystemOpenLevelTable.instance.YuanShenOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_QiangHua,SystemOpenLevelTable.instance.QiangHuaOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_FengMo,SystemOpenLevelTable.instance.FengMoOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_BangPai,SystemOpenLevelTable.instance.BangPaiOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_BaoShi,SystemOpenLevelTable.instance.BaoShiOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_XinFa,SystemOpenLevelTable.instance.XinFaOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_YuanLing,SystemOpenLevelTable.instance.YuanLingOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_PaiHangBang,SystemOpenLevelTable.instance.PaiHangBangOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_HaoYou,SystemOpenLevelTable.instance.HaoYouOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_JiNeng,SystemOpenLevelTable.instance.JiNengOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_XianShu,SystemOpenLevelTable.instance.XianShuOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_RenWu,SystemOpenLevelTable.instance.RenWuOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_HuaMo,SystemOpenLevelTable.instance.HuaMoOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_SleepyDudu,SystemOpenLevelTable.instance.SleepyDuduOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_HuoDong,SystemOpenLevelTable.instance.ActivityOpenInfo);
			m_CityButtonOpenLvlDic.Add(m_LunJian,SystemOpenLevelTable.instance.JiuTianLunJian);
			//红点
			m_RedPointDic.Add(SystemType.FengMo,m_FengMo.FindChild("Sprite_Dian").gameObject);
			// Every red-dot key needs a Sprite_Dian child on its button, or the gameObject access
			// throws.
			m_RedPointDic.Add(SystemType.HuaMo,m_HuaMo.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.HuoDong,m_HuoDong.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.JiangLi,m_JiangLi.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.LiaoTian,m_LiaoTian.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.RenWu,m_RenWu.FindChild("Sprite_Dian").gameObject);
			// The Vip dot sits on the recharge button.
			m_RedPointDic.Add(SystemType.Vip,m_Recharge.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.XianShu,m_XianShu.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.JiNeng,m_JiNeng.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add(SystemType.Shop,m_Shop.FindChild("Sprite_Dian").gameObject);
			m_RedPointDic.Add (SystemType.MailBox, m_Mail.FindChild ("Sprite_Dian").gameObject);
			m_RedPointDic.Add (SystemType.NineSword, m_LunJian.FindChild ("Sprite_Dian").gameObject);
			//红点检测
			m_CheckRedPointList.Add(SystemType.XianShu);
			// Together with XianShu, this type is polled every second by Update. InitRedPoint does
			// not set it.
			m_CheckRedPointList.Add(SystemType.JiangLi);

			// Must run after m_RedPointDic is filled and after m_PlayerLevel is read, because
			// SetRedPoint needs both.
			InitRedPoint();

			// The function toggle's handler is empty.
			UIEventListener.Get (m_GNButton.gameObject).onClick += OnGNButtonClick;
			UIEventListener.Get (m_JueSe.gameObject).onClick += OnCharacterClick;
			UIEventListener.Get (m_YuanShen.gameObject).onClick += OnYuanShenClick;
			UIEventListener.Get (m_RenWu.gameObject).onClick += OnQuestClick;
			UIEventListener.Get (m_HaoYou.gameObject).onClick += OnFriendClick;
			UIEventListener.Get (m_JiNeng.gameObject).onClick += OnSkillButtonClick;
			UIEventListener.Get (m_QiangHua.gameObject).onClick += OnQiangHuaButtonClick;
			UIEventListener.Get (m_FengMo.gameObject).onClick += OnFengMoClick;
			UIEventListener.Get (m_BangPai.gameObject).onClick += OnBangPaiClick;
			UIEventListener.Get (m_BaoShi.gameObject).onClick += OnGemClick;
			UIEventListener.Get (m_XinFa.gameObject).onClick += OnXinFaButtonClick;
			UIEventListener.Get (m_YuanLing.gameObject).onClick += OnYuanLingClick;
			UIEventListener.Get (m_PaiHangBang.gameObject).onClick += OnPaiHangBangClick;
			UIEventListener.Get (m_XiTong.gameObject).onClick += OnSystemConfigClick;
			
			UIEventListener.Get (m_ShouChong.gameObject).onClick += OnShouChongClick;
			UIEventListener.Get (m_Recharge.gameObject).onClick += OnRechargeClick;
			UIEventListener.Get (m_XianShu.gameObject).onClick += OnXianShuClick;
			UIEventListener.Get (m_HuaMo.gameObject).onClick += OnHuaMoClick;
			UIEventListener.Get (m_Mail.gameObject).onClick += OnMailClick;
			UIEventListener.Get (m_LunJian.gameObject).onClick += OnLunJianClick;
			
			// The two buy buttons are found by path and not kept in fields.
			UIEventListener.Get (m_TopLeftPanel.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnBuyMoneyClick;
			UIEventListener.Get (m_TopLeftPanel.FindChild("GameObject_Tili/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnBuyTireClick;
			
			UIEventListener.Get (m_Shop.gameObject).onClick += ShopClick;
			UIEventListener.Get (m_DuiHuan.gameObject).onClick += OnExchangeClick;
			UIEventListener.Get (m_HuoDong.gameObject).onClick += OnActivityClick;
			UIEventListener.Get (m_JiangLi.gameObject).onClick += RewardClick;
			// Sends OpenQuickDailyTaskPanel to UIQuest; it does not toggle a window.
			UIEventListener.Get (m_topRightButtons.FindChild("Image Button_2").gameObject).onClick += OnClickQuickDailyTask;
			//左下角聊天备用按钮
			UIEventListener.Get (m_LiaoTian.gameObject).onClick += ChatClick;
			UIEventListener.Get (m_TouXiang.gameObject).onClick += OnPortraitClick;
			
			// The two guide buttons are kept for ShowNaviButton and OnInProcessDemon.
			m_naviNpc = m_topRightButtons.FindChild("Btn_DialogueNpc");
			m_naviPortal = m_topRightButtons.FindChild("Btn_FuBen");
			UIEventListener.Get (m_naviNpc.gameObject).onClick += OnNavigationNPC;
			UIEventListener.Get (m_naviPortal.gameObject).onClick += OnNavigationPortal;

			// Player events. These handlers update labels, queue item and skill windows, and feed
			// the combat power animation.
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
			GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += ObtainNewItem;
			GameClient.Instance.SelfPlayer.Data.SkillSys.OnSkillAdded += OnNewSkillAdded;
			// OnCombatPowerAnim supplies the animation numbers, and OnPlayerCombatPower only marks
			// that a change arrived.
			GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dCombatPowerAnim += OnCombatPowerAnim;
			GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower += OnPlayerCombatPower;
			// Demon-state events turn the guide buttons' colliders on or off.
			EventCenter.Instance.m_dInProcessDemonEvent += OnInProcessDemon;
			// A direct cast, so ActivityMgr must return an ActivityGuChenNiXi here, or
			// InvalidCastException is thrown.
			m_GuChenNiXiActivity = (ActivityGuChenNiXi)Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi);
			
			m_DuduActivity = (ActivitySleepyDudu)Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SleepyDudu);
			// The state is copied now; later changes arrive through m_OnDuduStateChange.
			m_kDuduState = m_DuduActivity.GetDuduState();
			m_DuduActivity.m_OnDuduStateChange += OnDuduStateChanged;
			// Buttons 1 to 3 start hidden and share one click handler; SetDuduState later shows
			// the one that matches the state.
			m_DuduStateTog = new Transform[5];
			for(int i=0;i<3;++i)
			{
				m_DuduStateTog[i] = m_topRightButtons.FindChild("Button" + (i+1));
				m_DuduStateTog[i].gameObject.SetActive(false);
				UIEventListener.Get (m_DuduStateTog[i].gameObject).onClick += OnSleepyDuduClick;
			}
			// Slot 2 (Button3) is Hunting, slot 1 (Button2) is Opening_Return and slot 0 (Button1)
			// is Opening_Waiting.
			m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Hunting,m_DuduStateTog[2]);
			m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Opening_Return,m_DuduStateTog[1]);
			m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Opening_Waiting,m_DuduStateTog[0]);
		}
		
		/// <summary>
		/// Both guide buttons accept clicks only while the flag is true.
		/// </summary>
		private void OnInProcessDemon(bool bIsInProcessDemon)
		{
			m_naviNpc.gameObject.GetComponent<BoxCollider>().enabled = bIsInProcessDemon;
			m_naviPortal.gameObject.GetComponent<BoxCollider>().enabled = bIsInProcessDemon;
		}
		
		/// <summary>
		/// Only raises the flag; the numbers come from OnCombatPowerAnim.
		/// </summary>
		private void OnPlayerCombatPower(uint uPlayerCombatPowerNow)
		{
			m_bIsCombatPowerChanged = true;
		}
		
		/// <summary>
		/// Stores the start value, the total difference, the per-frame step and the direction, and
		/// shows the start value at once.
		/// </summary>
		private void OnCombatPowerAnim(uint uBeforeCombatPower,int nCombatPowerDif,float fEveryFrameChange,bool bIsAddOrCutDown)
		{
			m_fEveryFrameChange = fEveryFrameChange;
			m_nCombatPowerDif = nCombatPowerDif;
			m_nCombatPowerText = (int)uBeforeCombatPower;
			m_bIsAddOrCutDown = bIsAddOrCutDown;
			m_CombatPowerLabel.text = uBeforeCombatPower.ToString();
		}
		
		/// <summary>
		/// Called every frame from Update. Example: start 1000, difference 25, step 10, counting
		/// up. Frames show 1010, 1020 and then 1025, where the last step is clipped to the 5 left.
		/// On the next frame the difference is zero, so the label shows NowPlayerCombatPower and
		/// the flag clears.
		/// </summary>
		private void UpdateCombatPower()
		{
			// When a player data load has finished, the current total is shown directly. The
			// manager's flag is cleared so this happens once per load.
			if(GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_bIsPlayerDataFinish)
			{
				GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_bIsPlayerDataFinish = false;
				m_CombatPowerLabel.text = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower.ToString();
			}
			if(!m_bIsCombatPowerChanged)
			{
				return;
			}
			// Nothing left to move, so show the real total and stop animating.
			if(m_nCombatPowerDif <= 0)
			{
				m_CombatPowerLabel.text = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower.ToString();
				m_bIsCombatPowerChanged = false;
				return;
			}
			// Whole-number step for this frame.
			int nCombatPowerDif = (int)Mathf.Floor(m_fEveryFrameChange);
			// On the last step the remainder is used instead, and the difference drops to zero so
			// the next frame ends the animation.
			if(m_nCombatPowerDif <= m_fEveryFrameChange)
			{
				nCombatPowerDif = m_nCombatPowerDif;
				m_nCombatPowerDif = 0;
			}
			if(m_bIsAddOrCutDown)
			{
				m_nCombatPowerText = m_nCombatPowerText + nCombatPowerDif;
			}
			else
			{
				m_nCombatPowerText = m_nCombatPowerText - nCombatPowerDif;
			}
			// Skipped after the clipped last step, so the remainder never goes below zero through
			// this line.
			if(m_nCombatPowerDif != 0)
			{
				m_nCombatPowerDif = m_nCombatPowerDif - (int)m_fEveryFrameChange;
			}
			m_CombatPowerLabel.text = m_nCombatPowerText.ToString();
		}

		protected override void OnShow()
		{
			base.OnShow();
			// This is the only place the label is assigned.
			m_CombatPowerLabel = transform.FindChild("Camera/Anchor_Renwutouxiang/Panel/Label_Zhali").GetComponent<UILabel>();
			uint uPlayerNow = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.ComputePlayerCombatPower();
			// The computed total is broadcast as a CombatPowerCount logic event with the value
			// cast to int.
			Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.CombatPowerCount,(int)uPlayerNow,0);
		}

		/// <summary>
		/// Order matters here. RecatchLV refreshes m_PlayerLevel before SetBottomButton uses the
		/// live level, and the button layout is settled before BeginUi runs on this object.
		/// </summary>
		private void Start()
		{
			Singleton<RedPointEvent>.Instance.InitEvent ();
			// The activity buttons are set up only once the cached level reaches the activity's
			// open level; below that they stay hidden from Awake.
			if(m_PlayerLevel >= SystemOpenLevelTable.instance.SleepyDuduOpenInfo.SystemOpenLvl)
			{
				SetDuduState();
			}
			// Picks the guide button and its icon or dungeon name from the current task.
			UpdateNaviBtn();
			//红点及功能开放的小手放了
			RecatchLV();
			SetBottomButton();//主界面功能按钮更新
			SetPlayerTypeIco();
			BIsShowGesture();
			BeginUi(gameObject);
			InitLeftBottomChatButton();
		}
		/// <summary>
		/// Shows the tutorial hand only while the level is below 3; UnActivedNoviceWigter hides it
		/// once the level reaches 3.
		/// </summary>
		private void BIsShowGesture(){
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() < 3)
			{//播放主城等级小手
				// The template under Panel_Effect is cloned so the template stays where it is. The
				// clone is moved under the top-right effect root and reset to zero position and
				// unit scale.
				GameObject kGestureOrigin = transform.FindChild("Camera/Panel_Effect/Effect_Common_XinShou_001").gameObject;
				m_kGesture = GameObject.Instantiate(kGestureOrigin) as GameObject;
				m_kGesture.transform.parent = m_topRightButtons.FindChild("Effect_UI_Common_XinShou_Root_001");
				m_kGesture.transform.localPosition = Vector3.zero;
				m_kGesture.transform.localScale = Vector3.one;
				Animation animation = m_kGesture.transform.FindChild("Effect_Common_XinShou_001").gameObject.animation;
				
				string name = "Effect_Common_XinShou_001";
				// The animation is set to loop only when the child has an Animation component.
				if(animation != null)
				{
					animation[name].wrapMode = WrapMode.Loop;
					animation.Play("Effect_Common_XinShou_001");                
				}
				m_kGesture.SetActive(true);
				// Loaded at most once; later calls reuse the object in
				// m_Effect_UI_Common_XinShou_003.
				if(null == m_Effect_UI_Common_XinShou_003)
				{
					LoadEffect(GameConfig.EFFECT_COMMON_XINSHOU_003, m_topRightButtons.FindChild("Effect_UI_Common_XinShou_Root_001").gameObject, delegate (GameObject go) 
					           {
						m_Effect_UI_Common_XinShou_003 = go;
						m_Effect_UI_Common_XinShou_003.SetActive(true);
					});
				}
			}
		}

		/// <summary>
		/// Called on each level change. At level 3 or above it hides whichever tutorial objects
		/// already exist.
		/// </summary>
		private void UnActivedNoviceWigter(){
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() >= 3)
			{
				if(m_kGesture != null)
					m_kGesture.SetActive(false);
				if(m_Effect_UI_Common_XinShou_003 != null)
					m_Effect_UI_Common_XinShou_003.SetActive(false);
			}
		}
		//主城开启快捷功能处理流程
		public void CityStartFunc()
		{
			// Public entry point. If the level stored in RecordDungeonInfo differs from the
			// current one, it runs the level-up flow. Otherwise it shows the pending drawing, item
			// and skill windows at once.
			uint nowlvl = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			// A stored level of zero counts as no record. For example, stored 0 and current 8
			// takes the else branch, while stored 7 and current 8 runs the level-up flow.
			if(RecordDungeonInfo.instance.PlayerBeforeLvl != nowlvl && RecordDungeonInfo.instance.PlayerBeforeLvl != 0)//玩家主城等级发生变化
			{
				OnLevelChanged(RecordDungeonInfo.instance.PlayerBeforeLvl,nowlvl);
				SetAfterLvlUpBottomButton(RecordDungeonInfo.instance.PlayerBeforeLvl,nowlvl);
			}
			else
			{
				// ShowDrawingUI runs only on the first pass through either finish path.
				if(isFirst)
				{
					ShowDrawingUI ();
					isFirst = false;
				}
				
				//一次只显示一个UIGetItemWindow，其它在列表中等待，等这个界面被关闭后显示
				if(m_GetItem != null)
				{
					// The item's style is applied to the player before its window opens.
					GameClient.Instance.SelfPlayer.ChangeStyle(m_GetItem);
					UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, Item>("ShowGetItem", m_GetItem);
					m_GetItem = null;
				}
				// Unlike OpenEffectFinish, this path plays no sound before the unlock window.
				if(m_UnLockSkillid != 0)
				{
					UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, uint>("ShowUnlockSkill", m_UnLockSkillid);
					m_UnLockSkillid = 0;
				}
				// Later items open windows at once again. The collider panel shown by
				// SetAfterLvlUpBottomButton is hidden.
				isCanShow = true;
				m_ColliderPanel.gameObject.SetActive(false);
			}
		}

		private void SetPlayerTypeIco()
		{
			m_SpritePortrait.spriteName = GameClient.Instance.SelfPlayer.p_kEntityTemplate.m_sPortrait;
		}
		
		/// <summary>
		/// Goes through every registered button against the live level. Locked buttons are hidden.
		/// Unlocked buttons whose SystemID is not yet recorded get the open highlight, and the
		/// three grids are then laid out again.
		/// </summary>
		private void SetBottomButton()
		{
			List<Transform> OpenButtonList = new List<Transform>();
			uint playerlvl = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			foreach(KeyValuePair<UnityEngine.Transform, SystemOpenInfo> kv in m_CityButtonOpenLvlDic)
			{
				if(kv.Value.SystemOpenLvl <= playerlvl)
				{
					// DestroyEffect reports ids through SendRecordSysInfoRequest, and ids found in
					// GetSysOpenInfo get no highlight here. The list is fetched again for each
					// unlocked entry.
					List<uint> sysOpenInfoList = RecordDungeonInfo.instance.GetSysOpenInfo();
					if(!sysOpenInfoList.Contains(kv.Value.SystemID))
					{
						OpenButtonList.Add(kv.Key);	
					}
				}
				else
				{
					// Unlocked buttons are not activated here; they keep whatever active state the
					// prefab or an earlier call left them in.
					kv.Key.gameObject.SetActive(false);
				}
			}
			// An empty list returns before any effect is loaded.
			AddEffect(OpenButtonList);
			// The grids must be repositioned after visibility changes, or hidden buttons leave
			// gaps; SetDirty makes the two parent panels redraw.
			m_bottomGNToggles.FindChild ("Panel_Left/Panel_Left").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Center").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Bottom").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Left").GetComponent<UIPanel> ().SetDirty ();
			m_bottomGNToggles.FindChild ("Panel_Bottom").GetComponent<UIPanel> ().SetDirty ();
		}
		
		/// <summary>
		/// Collects the buttons whose open level lies in the range from above beforelvl up to
		/// nowlvl. For 9 to 12, a button opening at 10 or 12 qualifies, but not one at 9 or 13.
		/// </summary>
		private void SetAfterLvlUpBottomButton(uint beforelvl,uint nowlvl)
		{
			List<Transform> OpenButtonList = new List<Transform>();
			foreach(KeyValuePair<UnityEngine.Transform, SystemOpenInfo> kv in m_CityButtonOpenLvlDic)
			{
				if(kv.Value.SystemOpenLvl <= nowlvl && kv.Value.SystemOpenLvl > beforelvl)
				{
					OpenButtonList.Add(kv.Key);
				}
			}
			// With nothing newly opened, the pending windows are shown right away through
			// OpenEffectFinish.
			if(OpenButtonList.Count > 0)
			{
				// Shown for the whole animation; ShowGNOpenEffect hides it only when no opened
				// button is in its guide list.
				m_ColliderPanel.gameObject.SetActive(true);
				// Passing false retracts the bottom panel before buttons fly in.
				SetBottomBtnPosition(false);
				
				// An open NPC dialogue is closed so it does not cover the animation.
				if(UIMgr.instance.IsOpen<UINpcDialogue>()){
					UIMgr.instance.CloseUi<UINpcDialogue>();
				}
				// Holds back item windows until OpenEffectFinish sets this back to true.
				isCanShow = false;
				StartCoroutine(ShowGNOpenEffect(OpenButtonList));
			}
			else
			{
				OpenEffectFinish();
			}
		}
		
		/// <summary>
		/// The local x of Panel_Bottom/Panel_Bottom tells the two states apart. Showing plays the
		/// tweens only when x is not 0, and hiding plays them only when x is 0, so a call that
		/// matches the current state does nothing.
		/// </summary>
		private void SetBottomBtnPosition(bool isShow)
		{
			// Every UIPlayTween on the toggle is played forward in both cases.
			UIPlayTween[] tweenpos = m_GNButton.GetComponents<UIPlayTween>();
			if(isShow)
			{
				if(m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom").localPosition.x != 0)
				{
					foreach(UIPlayTween tween in tweenpos)
					{
						tween.Play(true);
					}
				}
			}
			else
			{
				if(m_bottomGNToggles.FindChild("Panel_Bottom/Panel_Bottom").localPosition.x == 0)
				{
					foreach(UIPlayTween tween in tweenpos)
					{
						tween.Play(true);
					}
				}
			}
		}

		/// <summary>
		/// Each button takes about two seconds: a clone appears at (-580,380), flies for one second
		/// and shrinks to 0.3 scale for one second, and then the real button is switched on. After
		/// the last button, the grids are laid out, the panel opens and the pending windows are
		/// shown.
		/// </summary>
		private IEnumerator ShowGNOpenEffect(List<Transform> OpenButtonList)
		{
			for(int i = 0;i < OpenButtonList.Count;i++)
			{
				// Tells the novice guide that a system opening is in progress; OpenEffectFinish
				// sets it back to true.
				Singleton<ZwNoviceGuideMng>.Instance.m_bIsSystemOpenFinish = false;
				GameObject openBtn = GameObject.Instantiate(OpenButtonList[i].gameObject) as GameObject;
				openBtn.transform.parent =  m_GNButton.parent;
				openBtn.transform.localScale = new Vector3(1,1,1);
				// Fixed start point in the parent's local space for every flying clone.
				openBtn.transform.localPosition = new Vector3(-580,380,0);
				openBtn.SetActive(true);
				// The large effect stays on during the flight; SetGNOpenEffect(false) below turns
				// it off.
				SetGNOpenEffect(true);
				yield return new WaitForSeconds(1.0f);
				// These buttons sit under the top-right panel, so the clone is moved there and
				// flies to the button's own world position.
				if(OpenButtonList[i] == m_RenWu || OpenButtonList[i] == m_HuaMo || OpenButtonList[i] == m_XianShu 
				   || OpenButtonList[i] == m_HuoDong || OpenButtonList[i] == m_LunJian)
				{
					// In a Unity coroutine, yielding a plain value like 1 waits one frame before
					// the reparenting.
					yield return 1;
					openBtn.transform.parent = m_topRightButtons;
					iTween.MoveTo(openBtn,iTween.Hash("time",1f,"position",OpenButtonList[i].position,"easetype","easeInCubic"));
				}
				else if(OpenButtonList[i] == m_SleepyDudu)
				{
					yield return 1;
					// The activity button is reached through its own parent rather than
					// m_topRightButtons.
					openBtn.transform.parent = m_SleepyDudu.parent;
					iTween.MoveTo(openBtn,iTween.Hash("time",1f,"position",m_SleepyDudu.position,"easetype","easeInCubic"));
				}
				else
				{
					// Bottom-grid buttons fly to the function toggle, since their own slot may be
					// folded away.
					iTween.MoveTo(openBtn,iTween.Hash("time",1f,"position",m_GNButton.position,"easetype","easeInCubic"));
				}
				
				// The shrink runs alongside the one-second MoveTo.
				TweenScale.Begin(openBtn,1,new Vector3(0.3f,0.3f,0.3f));
				yield return new WaitForSeconds(1.0f);
				// The real button appears only after the clone has arrived; the clone is destroyed
				// right after.
				OpenButtonList[i].gameObject.SetActive(true);
				AddEffect(OpenButtonList[i]);
				if(OpenButtonList[i] == m_SleepyDudu)
				{
					// The activity button also needs its state button chosen.
					SetDuduState();
				}
				GameObject.Destroy(openBtn);
				SetGNOpenEffect(false);
				// The layout and finish steps run only once, after the last button.
				if(i == OpenButtonList.Count - 1)
				{
					m_bottomGNToggles.FindChild ("Panel_Left/Panel_Left").GetComponent<UICityGrid> ().Reposition ();
					m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Center").GetComponent<UICityGrid> ().Reposition ();
					m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Bottom").GetComponent<UICityGrid> ().Reposition ();
					m_bottomGNToggles.FindChild ("Panel_Left").GetComponent<UIPanel> ().SetDirty ();
					m_bottomGNToggles.FindChild ("Panel_Bottom").GetComponent<UIPanel> ().SetDirty ();
					// Opens the bottom panel again after the earlier retract.
					SetBottomBtnPosition(true);						
					yield return new WaitForSeconds(0.2f);

					// Releases the queued windows and the novice guide flag.
					OpenEffectFinish();
					// The collider panel stays for three more seconds.
					yield return new WaitForSeconds(3f);
					// If any opened button is in this list, the collider panel is left on.
					List<Transform> YinDaoTransform = new List<Transform>(){m_BaoShi,m_XianShu,m_HuaMo,m_FengMo,m_RenWu,m_JiNeng,m_QiangHua,m_XinFa};
					bool Mark = true;
					for(int loop = 0;loop < OpenButtonList.Count;loop++)
					{
						if(YinDaoTransform.Contains(OpenButtonList[loop]))
						{
							Mark = false;
						}
					}
					if(Mark)
					{
						m_ColliderPanel.gameObject.SetActive(false);
					}
				}
			}
		}
		
		/// <summary>
		/// Adds one highlight to a button. A child named "effect" means it already has one, so
		/// nothing is added. The template is loaded on first use and then cloned under the button.
		/// </summary>
		private void AddEffect(Transform btn)
		{			
			if(btn.transform.FindChild("effect") != null)
			{
				return;
			}
			// The first call loads the template through the callback; later calls clone
			// m_BtnOpenEffect directly.
			if(m_BtnOpenEffect == null){
				LoadEffect(GameConfig.EFFECT_UI_ICON_001, m_bottomGNToggles.FindChild ("Panel_Effect").gameObject, delegate (GameObject ob) {
					m_BtnOpenEffect = ob;
					GameObject effect = GameObject.Instantiate(m_BtnOpenEffect) as GameObject;
					// The name "effect" is what the early return above and DestroyEffect search
					// for.
					effect.name = "effect";
					effect.transform.parent = btn;
					// Scale 260 in the button's local space; the position is then set to the
					// button's world position.
					effect.transform.localScale = new Vector3(260,260,260);
					effect.transform.position = btn.position;
					effect.SetActive(true);
				});
			}
			else {
				GameObject effect = GameObject.Instantiate(m_BtnOpenEffect) as GameObject;
				effect.name = "effect";
				effect.transform.parent = btn;
				effect.transform.localScale = new Vector3(260,260,260);
				effect.transform.position = btn.position;	
				effect.SetActive(true);
			}
		}
		
		/// <summary>
		/// List version of AddEffect. It skips buttons that already carry an "effect" child and
		/// loads the template at most once per call.
		/// </summary>
		private void AddEffect(List<Transform> btns)
		{
			// An empty list returns before any load starts.
			if(btns.Count == 0)
			{
				return;
			}
			if(m_BtnOpenEffect == null){
				LoadEffect(GameConfig.EFFECT_UI_ICON_001, m_bottomGNToggles.FindChild ("Panel_Effect").gameObject, delegate (GameObject ob) {
					m_BtnOpenEffect = ob;
					// Inside the callback the list is walked after loading, so every button gets
					// its clone once the template exists.
					foreach(Transform btn in btns)
					{			
						if(btn.transform.FindChild("effect") != null)
						{
						}
						else
						{
							GameObject effect = GameObject.Instantiate(m_BtnOpenEffect) as GameObject;
							effect.name = "effect";
							effect.transform.parent = btn;
							effect.transform.localScale = new Vector3(260,260,260);
							effect.transform.position = btn.position;	
							effect.SetActive(true);
						}
					}
				});
			}
			else {
				foreach(Transform btn in btns)
				{			
					if(btn.transform.FindChild("effect") != null)
					{
					}
					else
					{
						GameObject effect = GameObject.Instantiate(m_BtnOpenEffect) as GameObject;
						effect.name = "effect";
						effect.transform.parent = btn;
						effect.transform.localScale = new Vector3(260,260,260);
						effect.transform.position = btn.position;	
						effect.SetActive(true);
					}
				}
			}
		}
		
		/// <summary>
		/// Removes a button's highlight and reports its SystemID through RecordDungeonInfo. Buttons
		/// without an "effect" child or not registered in m_CityButtonOpenLvlDic are left alone.
		/// </summary>
		private void DestroyEffect(GameObject btn)
		{
			if(btn.transform.FindChild("effect") != null)
			{
				if(m_CityButtonOpenLvlDic.ContainsKey(btn.transform))
				{
					// The report comes before the destroy; SetBottomButton skips ids that
					// GetSysOpenInfo already lists.
					RecordDungeonInfo.instance.SendRecordSysInfoRequest(m_CityButtonOpenLvlDic[btn.transform].SystemID);
					GameObject.Destroy(btn.transform.FindChild("effect").gameObject);
				}
			}
		}
		
		/// <summary>
		/// Shows or hides the large open effect and loads it on first use.
		/// </summary>
		private void SetGNOpenEffect(bool isShow)
		{
			if(m_GongNengKaiFangEffect == null)
			{
				LoadEffect(GameConfig.EFFECT_GONGNENGKAIFANG, m_bottomGNToggles.FindChild ("Effect_UI_GongNengKaiFang_Root_001").gameObject, delegate (GameObject go) 
				           {
					m_GongNengKaiFangEffect = go;
					// The callback uses the isShow captured at call time, so the state asked for
					// when the load started is applied when it ends.
					m_GongNengKaiFangEffect.SetActive(isShow);
				});
			}
			else
			{
				m_GongNengKaiFangEffect.SetActive(isShow);
			}
		}
		
		/// <summary>
		/// Ends an unlock sequence. It shows the first-time drawing window, the queued item and the
		/// queued skill unlock, then turns item windows back on and marks the system opening as
		/// finished.
		/// </summary>
		private void OpenEffectFinish()
		{
			if(isFirst)
			{
				ShowDrawingUI ();
				isFirst = false;
			}
			
			//一次只显示一个UIGetItemWindow，其它在列表中等待，等这个界面被关闭后显示
			if(m_GetItem != null)
			{
				// The queued item's style is applied first, as in ObtainNewItem.
				GameClient.Instance.SelfPlayer.ChangeStyle(m_GetItem);
				UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, Item>("ShowGetItem", m_GetItem);
				m_GetItem = null;
			}
			if(m_UnLockSkillid != 0)
			{
				// A success sound plays before the skill unlock window.
				SoundManager.instance.PlaySoundEffect("HeCheng_Success");
				UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, uint>("ShowUnlockSkill", m_UnLockSkillid);	
				m_UnLockSkillid = 0;
			}
			isCanShow = true;
			// Pairs with the false set at the start of each button in ShowGNOpenEffect.
			Singleton<ZwNoviceGuideMng>.Instance.m_bIsSystemOpenFinish = true;
		}
		
		/// <summary>
		/// Sets the dots once at start-up. JiangLi and XianShu are left out because Update polls
		/// them every second.
		/// </summary>
		private void InitRedPoint()
		{
			SetRedPoint(SystemType.FengMo);
			SetRedPoint(SystemType.RenWu);
			SetRedPoint(SystemType.HuoDong);
			SetRedPoint(SystemType.Shop);
			SetRedPoint(SystemType.MailBox);
			SetRedPoint(SystemType.NineSword);
			SetRedPoint(SystemType.JiNeng);
			SetRedPoint(SystemType.LiaoTian);
			SetRedPoint(SystemType.Vip);
			SetRedPoint(SystemType.HuaMo);
		}
		
		/// <summary>
		/// Each case asks its manager whether there is something new. Cases with a level gate
		/// return early while locked, so the dot keeps its current state.
		/// </summary>
		private void SetRedPoint(SystemType type)
		{
			// Unregistered types or null sprites are ignored.
			if(!m_RedPointDic.ContainsKey(type) || m_RedPointDic[type] == null)
				return;
			
			bool tag = false;
			switch(type)
			{
			case SystemType.FengMo:
				// Uses the cached m_PlayerLevel, so a level gain takes effect only after RecatchLV
				// runs.
				if(m_PlayerLevel < SystemOpenLevelTable.instance.FengMoOpenInfo.SystemOpenLvl)
				{
					return;
				}
				//当不满足条件时检查魔灵红点数据
				tag = GameClient.Instance.SelfPlayer.IMagicGhostMgr.IsShowRedPoint();
				break;
			case SystemType.HuaMo:
				if(m_PlayerLevel < 10)//化魔没有做数据判断,以后创角色有等级可能需要再加
				{
					return;
				}
				tag = GameClient.Instance.SelfPlayer.PlayerDemonMgr.IsShowRedPoint();
				break;
			case SystemType.HuoDong://粗糙的判断
				tag = Singleton<ActivityMgr>.Instance.IsShowRedPoint();
				break;
			case SystemType.JiangLi:
				//检查是否存在未领取的奖品
				tag = GameClient.Instance.SelfPlayer.IDailyRewardMgr.IsShowRedPoint();
				break;
			case SystemType.LiaoTian:
				//检查是否存在未读的回话
				tag = Singleton<ChatMgr>.Instance.IsShowRedPoint();
				break;
			case SystemType.RenWu:
				//检查是否有可完成的或可接的任务
				tag = GameClient.Instance.SelfPlayer.Data.TaskSystem.IsShowRedPoint();
				break;
			case SystemType.Vip:
				//检查是否可以领取VIP礼包
				tag = Singleton<VipMgr>.Instance.HasMessage();
				break;
			case SystemType.XianShu:
				if(m_PlayerLevel < SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl)
				{
					return;
				}
				//检查是否有需要收获的东西
				tag = GameClient.Instance.SelfPlayer.mImmortalTreeMgr.HasMessage();
				break;
			case SystemType.JiNeng:
				//检查是否有新技能开放
				tag = GameClient.Instance.SelfPlayer.PlayerSkillMgr.IsShowRedPoint;
				break;
			case SystemType.Shop://商店红点的话，需要确保赊购清单属性修改时有响应
				tag = GameClient.Instance.SelfPlayer.PlayerShopMgr.IsShowRedPoint();
				break;
			case SystemType.MailBox:
				// Mail also switches the mail button itself. HasNew shows the button and its dot,
				// Show shows the button only, and Hide removes it. Any other state leaves the
				// button as it is and clears the dot.
				MailboxMgr.MailState mailState = Singleton<MailboxMgr>.Instance.HasNewMail;
				if(mailState == MailboxMgr.MailState.MailState_HasNew)
				{
					m_Mail.gameObject.SetActive(true);
					tag = true;
				}
				else if(mailState == MailboxMgr.MailState.MailState_Show)
				{
					m_Mail.gameObject.SetActive(true);
					tag = false;
				}
				else if(mailState == MailboxMgr.MailState.MailState_Hide)
				{
					m_Mail.gameObject.SetActive(false);
					tag = false;
				}
				break;
			case SystemType.NineSword:
				if(m_PlayerLevel < SystemOpenLevelTable.instance.JiuTianLunJian.SystemOpenLvl )
				{
					return;
				}
				tag = GameClient.Instance.SelfPlayer.INineSwordMgr.IsShowRedPoint();
				break;
			}
			
			// tag starts false, so a case that finds nothing new hides the dot.
			m_RedPointDic[type].SetActive(tag);
		}
		
		/// <summary>
		/// Variant that takes a ready-made result. info[0] must hold a boxed SystemType and info[1]
		/// a boxed bool; anything else throws InvalidCastException.
		/// </summary>
		private void SetRedPoint(object[] info)
		{
			SystemType type = (SystemType)info[0];
			bool tag = (bool)info[1];
			if(!m_RedPointDic.ContainsKey(type) || m_RedPointDic[type] == null)
				return;
			m_RedPointDic[type].SetActive(tag);
		}

		/// <summary>
		/// Picks the atlas by the Demon flag, the town atlas normally and the dungeon atlas when it
		/// is set, then sets the portrait sprite from the entity template.
		/// </summary>
		private void UpdatePlayerPortrait()
		{
			EntityTemplate entityTpl = GameClient.Instance.SelfPlayer.GetEntityTemplate ();

			UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;
			if(GameClient.Instance.SelfPlayer.Data.Demon)
			{
				atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.DungeonAtlas);
			}
			
			// The atlas is set before the sprite name so the name is looked up in the right atlas.
			m_SpritePortrait.atlas = atlas;
			m_SpritePortrait.spriteName = entityTpl.m_sPortrait;
			
		}


		/// <summary>
		/// Refreshes the matching label or runs the level-up chain for the attribute that changed;
		/// names not listed are ignored.
		/// </summary>
		private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{		
			switch (attribute.GetAttributeName())
			{
				case "viplevel":
				{	
					uint vipLvl = Singleton<VipMgr>.Instance.GetVipLevel();
					m_VipLvlLab.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsString();
				}
					break;
				//can only be set by player self
				case "buytiretimes":
				{
					// Keeps the purchase count current for OnBuyTireClick's limit check.
					m_TireBuyTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("buytiretimes").AttributeValue.AsUInt();
				}
					break;
				case "level":
				{
					// Hides the tutorial objects once the level reaches 3.
					UnActivedNoviceWigter();
					// Refreshes m_PlayerLevel before anything below relies on it.
					RecatchLV();
					uint index = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
					m_LvlLab.text = index.ToString();
					uint tempIndex = preVariable.AsUInt();
					// Must come before SetAfterLvlUpBottomButton. When no button opens, that call
					// goes straight to OpenEffectFinish, which shows m_UnLockSkillid.
					OnLevelChanged(tempIndex, index);
					PlayLevelUpEffect();
					SetAfterLvlUpBottomButton(tempIndex,index);
					// The guide button may change after a level-up, because new tasks can become
					// available.
					UpdateNaviBtn();
				}
					break;
				case "tire":
				{
					// Rebuilt from both attributes, so a change to either value is shown.
					m_TireLab.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsString() + "/" + GameClient.Instance.SelfPlayer.Data.GetAttribute("tiremax").AttributeValue.AsString();
				}
					break;
				case "money":
				{
					// The sound plays only when money goes up; the values are compared as floats.
					if(attribute.AttributeValue.AsFloat () > preVariable.AsFloat ()) {
						SoundManager.instance.PlayCategorySoundEffect("GetMoneyInCity", null);
					}
					m_MoneyLab.text = MiscUtils.ProduceLargeNumberString(GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsULong());
				}
					break;
			}
		}
		
		/// <summary>
		/// Stores the new state first, since SetDuduState reads m_kDuduState.
		/// </summary>
		private void OnDuduStateChanged(ActivitySleepyDudu.DuduState dudustate)
		{
			m_kDuduState = dudustate;
			SetDuduState();
		}
		
		/// <summary>
		/// Does nothing for states outside m_StatePanelDic. Otherwise it sets the hunt icon or the
		/// reward effect, shows only the matching state button, and points m_RemainTimeLab at that
		/// button's label.
		/// </summary>
		private void SetDuduState()
		{
			if(m_StatePanelDic.ContainsKey(m_kDuduState))
			{
				if(m_kDuduState == ActivitySleepyDudu.DuduState.Hunting)
				{
					// The icon is set a frame later by SetHuntIco.
					StartCoroutine(SetHuntIco());
				}
				if(m_kDuduState == ActivitySleepyDudu.DuduState.Opening_Return)
				{
					if(m_DuDuRewardEffect == null)
					{
						// Loaded once and reused afterwards.
						LoadEffect(GameConfig.Effect_UI_LiBao_Root_001, m_topRightButtons.FindChild("Effect_UI_LiBao_Root_001").gameObject,delegate (GameObject go) {
							m_DuDuRewardEffect = go;
							m_DuDuRewardEffect.SetActive(true);
						});
					}
					else
					{
						m_DuDuRewardEffect.SetActive(true);
					}
				}
				// Any other state hides the reward effect if it exists.
				if(m_kDuduState != ActivitySleepyDudu.DuduState.Opening_Return && m_DuDuRewardEffect != null)
				{
					m_DuDuRewardEffect.SetActive(false);
				}
				foreach(KeyValuePair<ActivitySleepyDudu.DuduState,Transform> kv in m_StatePanelDic)
				{
					if(kv.Key != m_kDuduState)
					{
						kv.Value.gameObject.SetActive(false);
					}
					else
					{
						kv.Value.gameObject.SetActive(true);
						// A button without a Label child keeps the previous countdown target.
						if(kv.Value.FindChild("Label") != null)
						{
							m_RemainTimeLab = kv.Value.FindChild("Label").GetComponent<UILabel>();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Waits one frame, then picks the icon from the hunt type. Example: hunt type 2 selects
		/// m_DuduHuntTypeIco[1].
		/// </summary>
		private IEnumerator SetHuntIco()
		{
			yield return 1;
			int hunttype = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttype").AttributeValue.AsInt();
			m_StatePanelDic[m_kDuduState].FindChild("Background/Sprite_Dudu").GetComponent<UISprite>().spriteName = m_DuduHuntTypeIco[hunttype-1];
		}
		
		/// <summary>
		/// Runs every frame while Hunting and writes RemainTime to the current countdown label.
		/// </summary>
		private void SetRemainTimeLab()
		{
			// Adding RemainTime seconds to a midnight base and formatting HH:mm:ss shows only the
			// time of day. For example, 3725 seconds shows as 01:02:05, and whole days do not
			// appear.
			DateTime remaintime = new DateTime(2014,12,12,0,0,0);
			remaintime = remaintime.AddSeconds(m_DuduActivity.RemainTime);
			if(m_RemainTimeLab != null)
			{
				m_RemainTimeLab.gameObject.SetActive(true);
				m_RemainTimeLab.text = remaintime.ToString("HH:mm:ss");
			}
		}
		
		/// <summary>
		/// Plays a sound for every item, but reacts further only to equipment. It records the guid,
		/// applies the style, and either opens the get-item window or queues the item while the
		/// unlock coroutine runs.
		/// </summary>
		private void ObtainNewItem(Item newitem)
		{	
			SoundManager.instance.PlayCategorySoundEffect("GetItemInCity", null);
			ItemSort itemsort = (ItemSort)newitem.GetAttribute ("itemtype").AttributeValue.AsUInt ();
			if (itemsort == ItemSort.ITEM_EQUIP) {
				// The guid is kept in RecordDungeonInfo before any window decision.
				RecordDungeonInfo.instance.m_lItemGuid = newitem.ItemGuid;
				GameClient.Instance.SelfPlayer.ChangeStyle (newitem);
				if(isCanShow)
				{
					// While PlayerKitBagMgr.IsBuild is set, no window opens and the flag is
					// cleared, so only the first item after it is skipped.
					if (!GameClient.Instance.SelfPlayer.PlayerKitBagMgr.IsBuild) 
					{
						UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, Item> ("ShowGetItem", newitem);
					}
					else 
					{
						GameClient.Instance.SelfPlayer.PlayerKitBagMgr.IsBuild = false;
					}
				}
				else
				{
					// Replaces any item already waiting; OpenEffectFinish or CityStartFunc shows
					// it later.
					m_GetItem = newitem;
				}
			}
		}
		
		/// <summary>
		/// Sets the skill manager's flag before SetRedPoint reads it, so the skill dot turns on.
		/// </summary>
		private void OnNewSkillAdded(uint uNewSkillID)
		{
			GameClient.Instance.SelfPlayer.PlayerSkillMgr.IsShowRedPoint = true;
			SetRedPoint(SystemType.JiNeng);
		}
		
		/// <summary>
		/// Asks the skill table for a skill unlocked between the two levels for this school type
		/// and stores it for the finish paths. The ornament manager is also told about the
		/// level-up.
		/// </summary>
		private void OnLevelChanged(uint prelevel ,uint nowlevel)
		{
			SkillConfigTable skillTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillConfigTable>(DataTableName.SKILL_CONFIG_TABLE);
			uint index = nowlevel;
			uint tempIndex = prelevel;
			PlayerType playertype = (PlayerType)GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsInt();
			// Overwrites any skill id still pending.
			m_UnLockSkillid = skillTable.GetUnlockSkillID(playertype,tempIndex,index);
			GameClient.Instance.SelfPlayer.IOrnamentMgr.OnLevelUp();
		}
		
		/// <summary>
		/// Picks which guide button to show. With no guided task it uses the next task that can be
		/// taken and its Take NPC. Otherwise it picks the Take NPC, the dungeon of a kill or
		/// delivery condition, or the Complete NPC.
		/// </summary>
		private void UpdateNaviBtn()
		{
			SkillSystem skillSys = GameClient.Instance.SelfPlayer.Data.SkillSys;
			TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
			Task naviTask = taskSys.GetNaviTask();
			
			DialogueTable tDialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
			TaskDialogue tTaskDialogue = null;
			NPCInfo naviNPC = null;
			
			// No guided task: fall back to the next inactive task.
			if(naviTask == null)
			{
				TaskTemplet acceptableTask = taskSys.GetNextInactiveTask();
				if(acceptableTask == null)
				{
					// With no task at all, both guide buttons are left as they were.
					Debug.LogWarning("获取任务失败");
					return;
				}
				tTaskDialogue = tDialogueTable.GetDialogueByTaskID(acceptableTask.TaskId);
				// Needs a Take dialogue entry for the task; a missing key makes the dictionary
				// lookup throw.
				naviNPC = Singleton<DataTableMgr>.Instance.GetDataTable<NPCTable>(DataTableName.NPC_TABLE).GetNPC(tTaskDialogue.TaskDigMap[TaskDialogueType.Take].Name);
				ShowNaviButton(true,naviNPC.ICON,acceptableTask.Name);
				return;
			}
			//得到任务对应NPC名称
			tTaskDialogue = tDialogueTable.GetDialogueByTaskID(naviTask.TaskId);
			naviNPC = null;
			bool take = taskSys.BeAbleTakeTask(naviTask.TaskId);
			// A task that can be taken sends the player to its Take NPC.
			if(take)
			{
				naviNPC = Singleton<DataTableMgr>.Instance.GetDataTable<NPCTable>(DataTableName.NPC_TABLE).GetNPC(tTaskDialogue.TaskDigMap[TaskDialogueType.Take].Name);
				ShowNaviButton(true,naviNPC.ICON,naviTask.TaskTemplet.Name);
			}
			else if(!taskSys.IsCanComplete(naviTask.TaskId))
			{
				// Goes through the completion conditions in order. The first kill or delivery
				// condition switches to the dungeon portal and stops. Each earlier condition shows
				// the Complete NPC, so the last call made decides the button.
				for(int i = 0; i < naviTask.GetCompleteTaskConditionCount(); ++i)
				{
					CompleteTaskCondition tCompleteTaskCondition = naviTask.GetCompleteTaskConditionByIndex(i);
					if(tCompleteTaskCondition.TaskCompleteConditionType == (uint)TaskCompleteConditionType.TASK_COMPLETE_KILL
					    || tCompleteTaskCondition.TaskCompleteConditionType == (uint)TaskCompleteConditionType.TASK_COMPLETE_DELIVERY)
					{
						// Navi to dungeon
						GlobalTable globalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
						// The dungeon name comes from the global table's world value for the
						// task's dungeon id.
						WorldValue worldValue = globalTable.GetWorldValue(naviTask.TaskTemplet.p_uDungeonID);
						ShowNaviButton(false,UICity.DUNGEON_ICON,worldValue.m_sName);
						break;
					}
					naviNPC = Singleton<DataTableMgr>.Instance.GetDataTable<NPCTable>(DataTableName.NPC_TABLE).GetNPC(tTaskDialogue.TaskDigMap[TaskDialogueType.Complete].Name);	
					ShowNaviButton(true,naviNPC.ICON,naviTask.TaskTemplet.Name);
				}
			}
			else if(taskSys.IsCanComplete(naviTask.TaskId))
			{
				// A task that can be completed sends the player to its Complete NPC.
				naviNPC = Singleton<DataTableMgr>.Instance.GetDataTable<NPCTable>(DataTableName.NPC_TABLE).GetNPC(tTaskDialogue.TaskDigMap[TaskDialogueType.Complete].Name);
				ShowNaviButton(true,naviNPC.ICON,naviTask.TaskTemplet.Name);
			}	
		}

		/// <summary>
		/// Shows or hides the shared tutorial effect and loads it only when asked to show it.
		/// Hiding does nothing until it exists.
		/// </summary>
		private void PlayRenWuDaoHangEffect(bool flag)
		{
			if(flag)
			{
				if(null == m_Effect_UI_Common_XinShou_003)
				{
					LoadEffect (GameConfig.EFFECT_COMMON_XINSHOU_003, m_topRightButtons.FindChild ("Effect_UI_Common_XinShou_Root_001").gameObject, delegate (GameObject go) 
					            {
						m_Effect_UI_Common_XinShou_003 = go;
						// The captured flag is applied when the load ends.
						m_Effect_UI_Common_XinShou_003.SetActive(flag);
					});
				}
				else
				{
					m_Effect_UI_Common_XinShou_003.SetActive(flag);
				}
			}
			else
			{
				if(m_Effect_UI_Common_XinShou_003 != null)
				{
					m_Effect_UI_Common_XinShou_003.SetActive(flag);
				}
			}
		}
		
		/// <summary>
		/// With a guided task, walks to its NPC. Otherwise it only explains why the next task
		/// cannot be taken yet.
		/// </summary>
		private void OnNavigationNPC(GameObject btn)
		{
			Task naviTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetNaviTask();
			
			if(naviTask != null)
			{
				MoveToTaskNpcAndOpenDialog(naviTask.TaskId);
			}
			else
			{
				TaskTemplet acceptableTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetNextInactiveTask();
				if(acceptableTask != null)
				{						
					// Each level-limit condition shows its own toast, so two such conditions show
					// two toasts.
					int num = acceptableTask.GetTakeConditionCount();
					for(int i = 0;i < num;i++)
					{				
						TakeTaskCondition takeCondition = acceptableTask.GetTaskConditionByIndex(i);
						if(takeCondition.TakeTaskType == (uint)ZhTakeTaskConditionType.ZHTAKE_TASK_LEVEL_LIMIT)
						{
							ZWTakeTaskLevellimit levellimit= takeCondition as ZWTakeTaskLevellimit;
							StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
							string notenough = stringTable.GetString(LocalStringIndex.TAKE_TASK_CONDITION_NOTENOUGH);
							// Built as the NOTENOUGH string, then the level number, then
							// LEVEL_STRING; a limit of 15 puts "15" between the two strings.
							notenough = notenough + levellimit.LimitLevel + stringTable.GetString(LocalStringIndex.LEVEL_STRING);
							UIMgr.instance.ShowToast(notenough);
						}						
					}
				}
			}
		}
		
		/// <summary>
		/// Acts only when a guided task exists.
		/// </summary>
		private void OnNavigationPortal(GameObject btn)
		{
			Task naviTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetNaviTask();
			
			if(naviTask != null)
			{
				MoveToTaskDungeon(naviTask.TaskId);
			}
		}
		
		/// <summary>
		/// Exactly one of the two guide buttons ends up active. NPC mode sets the icon from the
		/// town atlas, and portal mode sets the label text, so each mode ignores the other
		/// argument.
		/// </summary>
		private void ShowNaviButton(bool isNpcNavi, string naviICON, string naviText)
		{
			UISprite iconSprite = m_naviNpc.Find("Sprite_TouXiang").GetComponent<UISprite>();
			UILabel portalButtonText = m_naviPortal.FindChild("Label").GetComponent<UILabel>();
			// The atlas is reset on every call, so an icon from another atlas is not kept.
			iconSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			if(isNpcNavi)
			{	
				m_naviNpc.gameObject.SetActive(true);
				m_naviPortal.gameObject.SetActive(false);
				iconSprite.spriteName = naviICON;
			}
			else
			{
				m_naviNpc.gameObject.SetActive(false);
				m_naviPortal.gameObject.SetActive(true);
				portalButtonText.text = naviText;
			}
		}
		
		/// <summary>
		/// Either opens dungeon selection or walks to the "UITeleGate" entity.
		/// </summary>
		private void MoveToTaskDungeon(uint taskId)
		{			
			// When the scene id is 2 and the player's x is above 11.5, the dungeon selection panel
			// opens instead of walking. BeUILoading stops a second open while that panel loads.
			if(GameClient.Instance.p_kWorld.p_nSceneID == 2)
			{
				if(GameClient.Instance.SelfPlayer.p_kEntityObject.gameObject().transform.position.x > 11.5f)
				{
					if(UIMgr.instance.BeUILoading<UISelectDungeonPanel>()){
						return;
					}
					UIMgr.instance.ShowUi<UISelectDungeonPanel>();
					return;
				}
			}			
			// Task related
			GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity("UITeleGate",null,2);
		}
		
		/// <summary>
		/// Walks to the Take NPC if the task can be taken, or to the Complete NPC if not. On
		/// arrival it sends that NPC's template name to UINpcDialogue.
		/// </summary>
		private void MoveToTaskNpcAndOpenDialog(uint taskId)
		{			
			DialogueTable tDialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
			TaskDialogue dialogue = tDialogueTable.GetDialogueByTaskID(taskId);
			
			// The Take entry is read first, so the task needs a Take dialogue entry even when the
			// Complete NPC is the target.
			string strNpcHag = dialogue.TaskDigMap[TaskDialogueType.Take].Hag;
			if(!GameClient.Instance.SelfPlayer.Data.TaskSystem.BeAbleTakeTask(taskId))
			{
				strNpcHag = dialogue.TaskDigMap[TaskDialogueType.Complete].Hag;
			}
			
			// The callback captures strNpcHag, so the dialogue opens for the NPC that was walked
			// to.
			GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity(strNpcHag,delegate() {	
				UIMgr.instance.CreateAndSendMessage<UINpcDialogue,string>("SetNPCEntityTemplate", strNpcHag);
			});
		}
		
		/// <summary>
		/// Scans every NPC. The last one whose template matches wins, and a zero vector comes back
		/// when none match.
		/// </summary>
		private Vector3 GetNPCPosition(string strHag)
		{
			List<Entity> tNpcList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(NPC));
			Vector3 npcPos = new Vector3();
			for (int i = 0; i < tNpcList.Count; i++)
			{
				NPC npc = tNpcList[i] as NPC;
				if (npc.p_sEntityTemplate == strHag)
				{
					npcPos = npc.p_kEntityObject.p_kPlace;
				}
			}		
			return npcPos;
		}
		
		/// <summary>
		/// Redraws the task marker over every NPC in the world. It first hides all markers, then
		/// picks at most one per NPC, with Complete above Take and Take above Progress.
		/// </summary>
		public void RefreshNPCOverHeadLabel()
		{
			// Without a task system nothing is changed.
			if(GameClient.Instance.SelfPlayer.Data.TaskSystem == null)
			{
				return;
			}
			// refresh NPC icon
			List<Entity> tList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(NPC));

			foreach (Entity tEntity in tList)
			{
				NPC tNPC = tEntity as NPC;
				// Every NPC must carry this node, or t is null and childCount throws.
				Transform t = tNPC.p_kEntityObject.GetNode("Effect_RenWu(Clone)(Clone)");
				for(int i = 0; i < t.childCount; ++i)
				{
					t.GetChild(i).gameObject.SetActive(false);
				}
			}
			// Rebuilt below with only the NPCs that get a marker.
			m_kNPCSignTable.Clear();
			// 刷NPC头顶任务显
			DialogueTable dialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
			// Fetched once and searched for each Take entry.
			List<Task> takableTaskList = GameClient.Instance.SelfPlayer.Data.TaskSystem.TakableTaskList();
			foreach (Entity tEntity in tList)
			{
				NPC tNPC = tEntity as NPC;
				// Max means no marker yet. Example: an NPC with one running task and one task that
				// can be taken ends with Take, and one that can be completed anywhere in its list
				// ends with Complete.
				TaskDialogueType type = TaskDialogueType.Max;
				string npcName = tEntity.p_sEntityTemplate;
				// NPCs without dialogue data get no marker.
				if(!dialogueTable.NPCDialogueDic.ContainsKey(npcName))
				{
					continue;
				}
				NPCDialogue npcDialogue = dialogueTable.NPCDialogueDic[npcName];		
				foreach(TaskDialogueForNPC taskInfo in npcDialogue.TaskList)
				{
					if(taskInfo.DialogueMap.ContainsKey(TaskDialogueType.Progress))
					{
						if(GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet.ProcessTaskList.ContainsKey(taskInfo.TaskID))
						{
							// Progress only fills an empty slot and never replaces Take.
							if(type == TaskDialogueType.Max)
							{
								type = TaskDialogueType.Progress;
							}
						}
					}
					
					if(taskInfo.DialogueMap.ContainsKey(TaskDialogueType.Take))
					{
						bool takeable = false;
						foreach(Task item in takableTaskList)
						{
							if (item.TaskId == taskInfo.TaskID)
							{
								takeable = true;
							}
						}
						if(takeable)
						{
							// Take can replace an empty slot or Progress.
							if(type == TaskDialogueType.Max || type == TaskDialogueType.Progress)
							{
								type = TaskDialogueType.Take;
							}
						}
					}
					
					if(taskInfo.DialogueMap.ContainsKey(TaskDialogueType.Complete))
					{
						if(GameClient.Instance.SelfPlayer.Data.TaskSystem.IsCanComplete(taskInfo.TaskID))
						{
							// Complete is the highest rank, so the remaining tasks of this NPC are
							// skipped.
							type = TaskDialogueType.Complete;
							break;
						}
					}
				}
				
				if(type != TaskDialogueType.Max)
				{
					GameObject npcOverHeadLabel = tNPC.p_kEntityObject.GetNode ("Effect_RenWu(Clone)(Clone)").gameObject;
					if(type == TaskDialogueType.Progress)
					{												
						npcOverHeadLabel.transform.FindChild("Effect_WenHao01").gameObject.SetActive(true);
					}
					else if(type == TaskDialogueType.Take)
					{						
						npcOverHeadLabel.transform.FindChild("Effect_TanHao").gameObject.SetActive(true);
					}
					else if(type == TaskDialogueType.Complete)
					{						
						npcOverHeadLabel.transform.FindChild("Effect_WenHao02").gameObject.SetActive(true);
					}
					// The indexer assignment replaces any earlier entry for the same NPC instead
					// of throwing.
					m_kNPCSignTable[tNPC] = npcOverHeadLabel;
				}
			}
		}
		
		/// <summary>
		/// Three jobs run each frame: the activity countdown while hunting, one combat power
		/// animation step, and a red-dot poll about once a second.
		/// </summary>
		void Update()
		{
			if(m_kDuduState == ActivitySleepyDudu.DuduState.Hunting)
			{
				SetRemainTimeLab();
			}
			UpdateCombatPower();
			m_tikTime += Time.deltaTime;
			// The counter is reset to 0 rather than reduced by one second, so any time beyond the
			// second is dropped.
			if(m_tikTime > 1.0f)
			{
				m_tikTime = 0;
				for(int i=0;i<m_CheckRedPointList.Count;++i)
				{
					SetRedPoint(m_CheckRedPointList[i]);
				}
			}
		}
		
		/// <summary>
		/// Removes the event subscriptions and button handlers added earlier, turns off UI-only
		/// sound and shuts down the red-dot events.
		/// </summary>
		private void OnDestroy()
		{
			SoundManager.instance.IsOnlyUISound = false;
			// Player subscriptions are removed only while the player and its data still exist.
			if(GameClient.Instance.SelfPlayer != null)
			{
				if(GameClient.Instance.SelfPlayer.Data != null)
				{
					GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
					GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= ObtainNewItem;
					GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dCombatPowerAnim -= OnCombatPowerAnim;
					GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dPlayerCombatPower -= OnPlayerCombatPower;
				}
			}
			// Activity and demon-state handlers are removed in any case.
			m_DuduActivity.m_OnDuduStateChange -= OnDuduStateChanged;
			EventCenter.Instance.m_dInProcessDemonEvent -= OnInProcessDemon;
			
			if(m_JueSe != null)
			{
				UIEventListener.Get (m_JueSe.gameObject).onClick -= OnCharacterClick;
			}
			if(m_YuanShen != null)
			{
				UIEventListener.Get (m_YuanShen.gameObject).onClick -= OnYuanShenClick;
			}
			if(m_RenWu != null)
			{
				UIEventListener.Get (m_RenWu.gameObject).onClick -= OnQuestClick;
			}
			if(m_HaoYou != null)
			{
				UIEventListener.Get (m_HaoYou.gameObject).onClick -= OnFriendClick;
			}
			if(m_JiNeng != null)
			{
				UIEventListener.Get (m_JiNeng.gameObject).onClick -= OnSkillButtonClick;
			}
			if(m_QiangHua != null)
			{
				UIEventListener.Get (m_QiangHua.gameObject).onClick -= OnQiangHuaButtonClick;
			}
			if(m_FengMo != null)
			{
				UIEventListener.Get (m_FengMo.gameObject).onClick -= OnFengMoClick;
			}
			if(m_BangPai != null)
			{
				UIEventListener.Get (m_BangPai.gameObject).onClick -= OnBangPaiClick;
			}
			if(m_BaoShi != null)
			{
				UIEventListener.Get (m_BaoShi.gameObject).onClick -= OnGemClick;
			}
			if(m_XinFa != null)
			{
				UIEventListener.Get (m_XinFa.gameObject).onClick -= OnXinFaButtonClick;
			}
			if(m_YuanLing != null)
			{
				UIEventListener.Get (m_YuanLing.gameObject).onClick -= OnYuanLingClick;
			}
			if(m_PaiHangBang != null)
			{
				UIEventListener.Get (m_PaiHangBang.gameObject).onClick -= OnPaiHangBangClick;
			}
			if(m_XiTong != null)
			{
				UIEventListener.Get (m_XiTong.gameObject).onClick -= OnSystemConfigClick;
			}
			
			if(m_HuaMo != null)
			{
				UIEventListener.Get (m_HuaMo.gameObject).onClick -= OnHuaMoClick;
			}
			if(m_LunJian != null)
			{
				UIEventListener.Get (m_LunJian.gameObject).onClick -= OnLunJianClick;
			}

			// Runs over all five slots; the null check skips the two unused ones.
			for(int i=0;i<5;++i)
			{
				if(m_DuduStateTog[i] != null)
				{
					UIEventListener.Get (m_DuduStateTog[i].gameObject).onClick -= OnSleepyDuduClick;
				}
			}
			// Pairs with InitEvent in Start.
			Singleton<RedPointEvent>.Instance.DestroyEvent ();
		}
		
		/// <summary>
		/// Shows or hides the main panel. Hiding also limits sound to UI sounds and turns off the
		/// large open effect; showing turns all sound back on. The grids are then laid out again.
		/// </summary>
		public void SetCityBottomPanel(bool flag)
		{
			if(flag)
			{
				SoundManager.instance.IsOnlyUISound = false;
			}
			else
			{
				SoundManager.instance.IsOnlyUISound = true;
				if(m_GongNengKaiFangEffect != null)
				{
					m_GongNengKaiFangEffect.SetActive(false);
				}
			}
			// The grids are repositioned after the visibility change, as in SetBottomButton.
			m_mainPanel.gameObject.SetActive (flag);
			m_bottomGNToggles.FindChild ("Panel_Left/Panel_Left").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Center").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Bottom/Panel_Bottom").GetComponent<UICityGrid> ().Reposition ();
			m_bottomGNToggles.FindChild ("Panel_Left").GetComponent<UIPanel> ().SetDirty ();
			m_bottomGNToggles.FindChild ("Panel_Bottom").GetComponent<UIPanel> ().SetDirty ();
		}

		private void OnGNButtonClick(GameObject btn)
		{
		}
		
		private void OnSystemConfigClick(GameObject button)
		{			
			DestroyEffect(button);
			if(!UIMgr.instance.IsOpen<UISystemConfig>())
			{
				UIMgr.instance.ShowUi<UISystemConfig>();
			}
			else
			{
				UIMgr.instance.CloseUi<UISystemConfig>();
			}
		}
		
		/// <summary>
		/// Like most handlers below, it clears the button's highlight and then toggles its window:
		/// it opens the window when closed and closes it when open.
		/// </summary>
		private void OnCharacterClick (GameObject btnCharacter)
		{		
			DestroyEffect(btnCharacter);
			if(!UIMgr.instance.IsOpen<UICharacter>())
			{
				UIMgr.instance.ShowUi<UICharacter>();
			}
			else
			{
				UIMgr.instance.CloseUi<UICharacter>();
			}
		}
		
		private void OnYuanShenClick (GameObject btnKitbag)
		{
			DestroyEffect(btnKitbag);
			// Locked clicks show a toast and leave the window closed.
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
			{
				UIMgr.instance.ShowToast (m_StrTable.GetString(LocalStringIndex.GODSYS_OPEN_LVL));
				return;
			}
			if (!UIMgr.instance.IsOpen<UIGod> ()) 
			{
				UIMgr.instance.ShowUi<UIGod>();
			} 
			else 
			{
				UIMgr.instance.CloseUi<UIGod>();
			}
		}

		private void OnSkillButtonClick(GameObject btnSkillButton)
		{
			DestroyEffect(btnSkillButton);
			if(!UIMgr.instance.IsOpen<UISkill>())
			{
				UIMgr.instance.ShowUi<UISkill>();
			}
			else
			{
				UIMgr.instance.CloseUi<UISkill>();
			}
		}
		
		private void OnGemClick(GameObject btn)
		{
			// Locked clicks show a toast, call DestroyUIGuard on the "UI" node and ChangeUi with
			// UIToast, and keep the highlight.
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.BaoShiOpenInfo.SystemOpenLvl)
			{
				UIMgr.instance.ShowToast (m_StrTable.GetString(LocalStringIndex.GEMSYS_OPEN_LVL));
				UIMgr.instance.DestroyUIGuard(GameClient.Transform.FindChild("UI").gameObject);
				ChangeUi(typeof(UIToast));
				return;
			}
			DestroyEffect(btn);
			if(!UIMgr.instance.IsOpen<UIGem>())
			{
				UIMgr.instance.ShowUi<UIGem>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIGem>();
			}
		}
		
		private void OnXinFaButtonClick(GameObject toggle)
		{
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.XinFaOpenInfo.SystemOpenLvl)
			{
				UIMgr.instance.ShowToast (m_StrTable.GetString(LocalStringIndex.XINFASYS_OPEN_LVL));
				UIMgr.instance.DestroyUIGuard(GameClient.Transform.FindChild("UI").gameObject);
				ChangeUi(typeof(UIToast));
				return;
			}
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UIXinFa>())
			{
				UIMgr.instance.ShowUi<UIXinFa>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIXinFa>();
			}
		}
		
		private void OnYuanLingClick(GameObject toggle)
		{
			int level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
			// The level is compared as int here, while most other checks use uint.
			if( level < (int)SystemOpenLevelTable.instance.YuanLingOpenInfo.SystemOpenLvl)
			{
				StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
				string DengJiNotice = strTable.GetString(LocalStringIndex.SPIRIT_LEVEL_LIMIT_NOTICE);
				UIMgr.instance.ShowToast(DengJiNotice);
				return;
			}
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UIYuanLing>())
			{
				UIMgr.instance.ShowUi<UIYuanLing>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIYuanLing>();
			}
		}
		
		private void OnLianMoClick(GameObject btn)
		{			
		}
		
		private void OnQiangHuaButtonClick(GameObject btn)
		{
			// Same locked path as the gem button, with its own toast string.
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.QiangHuaOpenInfo.SystemOpenLvl)
			{
				UIMgr.instance.ShowToast (m_StrTable.GetString(LocalStringIndex.STRENGTHSYS_OPEN_LVL));
				UIMgr.instance.DestroyUIGuard(GameClient.Transform.FindChild("UI").gameObject);
				ChangeUi(typeof(UIToast));
				return;
			}
			DestroyEffect(btn);
			if(!UIMgr.instance.IsOpen<UIQiangHua>())
			{
				
				UIMgr.instance.ShowUi<UIQiangHua>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIQiangHua>();
				
			}
		}		
		
		private void OnQuestClick(GameObject button)
		{
			DestroyEffect(button);
			if(!UIMgr.instance.IsOpen<UIQuest>())
			{
				UIMgr.instance.ShowUi<UIQuest>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIQuest>();
			}
		}

		private void OnMailClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UIMailbox>())
			{
				UIMgr.instance.ShowUi<UIMailbox>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIMailbox>();
			}
		}

		private void OnLunJianClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UINineSword>())
			{
				UIMgr.instance.ShowUi<UINineSword>();
			}
			else
			{
				UIMgr.instance.CloseUi<UINineSword>();
			}
		}
		
		
		private void OnFriendClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UIFriend>())
			{
				UIMgr.instance.ShowUi<UIFriend>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIFriend>();
			}
		}
		
		private void OnFengMoClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			// This button has no window toggle here; the magic ghost manager handles it.
			GameClient.Instance.SelfPlayer.IMagicGhostMgr.ToggleMagicGhost();
		}
		
		private void OnBangPaiClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			// The guild manager opens or closes its own window.
			GameClient.Instance.SelfPlayer.IGuildMgr.ToggleWindow();
		}
		
		/// <summary>
		/// Plays two sounds and starts loading the level-up effect bundle; the effect plays only
		/// once loading finishes.
		/// </summary>
		public void PlayLevelUpEffect()
		{		
			SoundManager.instance.PlaySoundEffect("LevelUpSound");
			SoundManager.instance.PlayCategorySoundEffect("LevelUp", null);
			ResMgr.instance.StartLoadBundle(GameConfig.EFFECT_UI_LEVELUP, OnLevelUpEffectLoaded);			
		}		
		
		private void OnLevelUpEffectLoaded()
		{
			Player player = GameClient.Instance.SelfPlayer;
			
			// UnLoadEffect is passed as the last argument, so the bundle is released through it.
			EffectManager.instance.PlayEffect(player.p_uID, GameConfig.EFFECT_UI_LEVELUP, false, 0.5f,true ,0.43f, new Vector3(0, 0.55f, 0), EffectManager.EffectMode.EM_UI, "UIEffectSet", Vector3.zero,true,EffectManager.EffectType.ET_DEFAULT,3.0f,UnLoadEffect);
		}
		
		private void UnLoadEffect()
		{
			ResMgr.instance.UnLoadBundle(GameConfig.EFFECT_UI_LEVELUP);
		}

		private void OnPaiHangBangClick(GameObject toggle)
		{
			DestroyEffect(toggle);
			if(!UIMgr.instance.IsOpen<UIPaiHangBang>())
			{
				UIMgr.instance.ShowUi<UIPaiHangBang>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIPaiHangBang>();
			}
		}
		
		/// <summary>
		/// Opening the shop also calls ChangeUi with its type. The highlight is not touched, since
		/// m_Shop is not a registered button.
		/// </summary>
		private void ShopClick(GameObject button)
		{	
			if(!UIMgr.instance.IsOpen<UIShop>())
			{
				UIMgr.instance.ShowUi<UIShop>();
				ChangeUi(typeof(UIShop));
			}
			else 
			{
				UIMgr.instance.CloseUi<UIShop>();
			}
		}
		
		/// <summary>
		/// Shared by all three activity state buttons wired in Awake.
		/// </summary>
		private void OnSleepyDuduClick(GameObject button)
		{
			DestroyEffect(button);
			if(!UIMgr.instance.IsOpen<UISleepyDudu>())
			{
				UIMgr.instance.ShowUi<UISleepyDudu>();
			}
			else
			{
				UIMgr.instance.CloseUi<UISleepyDudu>();
			}
		}
		
		private void RewardClick(GameObject button)
		{			
			if(!UIMgr.instance.IsOpen<UIJiangLi>())
			{
				UIMgr.instance.ShowUi<UIJiangLi>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIJiangLi>();
			}
		}

		private void OnClickQuickDailyTask(GameObject button)
		{
			UIMgr.instance.CreateAndSendMessage<UIQuest>("OpenQuickDailyTaskPanel");
		}
		
		private void OnActivityClick(GameObject btn)
		{
			DestroyEffect(btn);
			if(!UIMgr.instance.IsOpen<UIActivity>())
			{
				UIMgr.instance.ShowUi<UIActivity>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIActivity>();
			}
		}
		
		private void OnExchangeClick(GameObject btn)
		{
			if(!UIMgr.instance.IsOpen<UIExchange>())
			{
				UIMgr.instance.ShowUi<UIExchange>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIExchange>();
			}			
		}
		
		private void OnQuickBuyClick(GameObject btn)
		{
			if(!UIMgr.instance.IsOpen<UIQuickBuy>())
			{
				UIMgr.instance.ShowUi<UIQuickBuy>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIQuickBuy>();
			}			
		}
		
		private void OnXianShuClick(GameObject btn)
		{			
			// While BeUnderAttack reports true, an alert opens instead of the tree window and the
			// highlight stays.
			if(GameClient.Instance.SelfPlayer.ITreeMgr.BeUnderAttack())
			{
				UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.ITREE_UNDER_ATTACK));
				return;
			}
			DestroyEffect(btn);
			if(!UIMgr.instance.IsOpen<UIImmortalTree>())
			{
				UIMgr.instance.ShowUi<UIImmortalTree>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIImmortalTree>();
			}			
		}
		
		private void OnHuaMoClick(GameObject btn)
		{
			// Uses the cached m_PlayerLevel and the same fixed level 10 as the HuaMo red dot.
			if(m_PlayerLevel < 10)
			{
				UIMgr.instance.ShowToast("该系统10级开放!");
				return;					  
			}
			DestroyEffect(btn);
			if(!UIMgr.instance.IsOpen<UIHuaMo>())
			{
				UIMgr.instance.ShowUi<UIHuaMo>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIHuaMo>();
			}			
		}
		
		private void ChatClick(GameObject button)
		{
			if(!UIMgr.instance.IsOpen<UIChat>())
			{
				UIMgr.instance.ShowUi<UIChat>();
			}
			else
			{
				UIMgr.instance.CloseUi<UIChat>();
			}			
		}
		
		private void OnPortraitClick(GameObject button)
		{
			// The portrait button switches the auto-demon helper instead of opening a window.
			GameClient.Instance.SelfPlayer.IAutoToDemonHelper.SelfSwitch();
		}
		
		private void OnBuyMoneyClick(GameObject button)
		{
			QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, true);
		}
		
		/// <summary>
		/// Refuses once the purchase count reaches the VIP limit. Otherwise it asks for
		/// confirmation and sends the buy request if silver plus gold covers the cost from
		/// NPCStoreTable for this count.
		/// </summary>
		private void OnBuyTireClick(GameObject button)
		{
			uint playerSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
			uint playerGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
			uint consumeSilver = uint.MaxValue;
			m_TireBuyTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("buytiretimes").AttributeValue.AsUInt();
			NPCStoreTable npcStoreTable = Singleton<DataTableMgr>.Instance.GetDataTable<NPCStoreTable>(DataTableName.NPC_STORE_TABLE);
			StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			// The cost depends on how many purchases were already made.
			consumeSilver = npcStoreTable.GetBuyTireConsume(m_TireBuyTimes);
			
			string content = string.Format(stringTable.GetString(LocalStringIndex.TIRE_NOTICE), consumeSilver);
			// Example: with a limit of 3 and 3 purchases made, the max-count alert shows and no
			// dialog opens.
			if(m_TireBuyTimes >= Singleton<VipMgr>.Instance.GetBuyTireLimit())
			{
				UIMgr.instance.CallAlertWindow(stringTable.GetString(LocalStringIndex.TIRE_FAILED_MAX_COUNT));
				return;
			}
			UIMgr.instance.CallAlertWindow(content,delegate {
				// Silver and gold are read before the dialog opens, so the check uses the values
				// from click time. 30 silver plus 50 gold covers a cost of 60.
				if(playerSilver + playerGold >= consumeSilver)
				{
					vallerel.C2S_BuyTire_Request request = new vallerel.C2S_BuyTire_Request();
					NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_BuyTire_Request>(request);
					
					UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.TIRE_BUY_SUCCESS));
					// Raised locally right after sending; the buytiretimes attribute change later
					// reloads it.
					m_TireBuyTimes++;
				}
				else
				{
					UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.TIRE_FAILED_NO_SILVER));
				}
				
			}, null);			
		}
		
		private void RefreshTireBuyInfo()
		{
		}
		
		private void OnBuyIngotClick(GameObject btn)
		{
			// Open-only: a click while the window is open does nothing.
			if( !UIMgr.instance.IsOpen<UIVip>() )
			{
				UIMgr.instance.ShowUi<UIVip>();
			}
		}
		
		private void OnShouChongClick(GameObject btn)
		{
			if( !UIMgr.instance.IsOpen<UIShouChong>() )
			{
				UIMgr.instance.ShowUi<UIShouChong>();
			}
		}
		
		/// <summary>
		/// Open-only, like the two handlers above it.
		/// </summary>
		private void OnRechargeClick(GameObject btn)
		{
			if(!UIMgr.instance.IsOpen<UIRecharge>())
			{
				UIMgr.instance.ShowUi<UIRecharge>();
			}
		}

		/// <summary>
		/// Refreshes m_PlayerLevel from the live attribute. From level 10 on, it hides the loaded
		/// highlight template; clones already attached to buttons are separate objects.
		/// </summary>
		private void RecatchLV()
		{
			m_PlayerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			if(m_PlayerLevel >= 10&&m_BtnOpenEffect != null)
			{
				m_BtnOpenEffect.SetActive(false);
			}
		}
		
		/// <summary>
		/// Handles drawing items collected in RecordDungeonInfo. It opens a get-item window for at
		/// most one drawing whose equipment the player does not have yet, then clears the list in
		/// every case.
		/// </summary>
		public void ShowDrawingUI()
		{
			List<Item> list = RecordDungeonInfo.instance.DrawingList;
			// Drawings are counted on bag page 1.
			KitBagPage bagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1);
			for(int i = 0; i < list.Count; i++)
			{
				Item temItem = list[i];
				uint num = bagPage.GetItemCountByItemId(temItem.ID);
				// If any drawing is no longer in the bag, the whole list is dropped with no
				// window.
				if(num <= 0)
				{
					RecordDungeonInfo.instance.DrawingList.Clear();
					return;
				}
			}
			if(list.Count != 0)
			{
				BuildEquipmentTable buidTable = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
				for(int i = 0; i < list.Count; i++)
				{
					Item temItem = list[i];
					// Each drawing maps to an equipment id through the build table. A temporary
					// item is made only to learn which bag page that equipment uses.
					uint equipID = buidTable.GetBuildEquipID(temItem.ID);
					Item equipItem = Singleton<ItemFactory>.Instance.CreateItem(equipID);
					uint eqPageID = equipItem.GetAttribute ("itempgid").AttributeValue.AsUInt ();
					KitBagPage eqPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(eqPageID);
					uint num = eqPage.GetItemCountByItemId(equipID);
					// The first drawing whose equipment has a count of zero gets the window, and
					// the loop stops.
					if( num <= 0)
					{
						UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, Item> ("ShowGetItem", temItem);
						break;
					}
				}
			}
			RecordDungeonInfo.instance.DrawingList.Clear();
		}

		/// <summary>
		/// True lets the two panels use automatic render order and turns five button colliders on.
		/// False gives them fixed start queues of 2900 and 2400 and turns those colliders off.
		/// </summary>
		public void SetButtonEffect(bool flag)
		{
			if(flag)
			{
				m_topRightButtons.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Automatic;
				m_BottomLeftPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Automatic;
			}
			else
			{
				m_topRightButtons.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
				m_topRightButtons.GetComponent<UIPanel>().startingRenderQueue = 2900;
				m_BottomLeftPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
				m_BottomLeftPanel.GetComponent<UIPanel>().startingRenderQueue = 2400;
			}
			// These colliders are switched by path, including two buttons that Awake hid.
			m_topRightButtons.FindChild("Image Button_1").GetComponent<BoxCollider>().enabled = flag;
			m_topRightButtons.FindChild("Image Button_2").GetComponent<BoxCollider>().enabled = flag;
			m_topRightButtons.FindChild("Image Button_3").GetComponent<BoxCollider>().enabled = flag;
			m_topRightButtons.FindChild("Image Button_4").GetComponent<BoxCollider>().enabled = flag;
			m_BottomLeftPanel.FindChild("Image Button").GetComponent<BoxCollider>().enabled = flag;
		}

		/// <summary>
		/// A null list leaves the label unchanged. Otherwise each word is put on its own line, so
		/// ["a", "b"] gives "a\nb\n", with a trailing line break.
		/// </summary>
		public void SetChatButtonLabel(List<string> messageWords)
		{
			UILabel messageWordsLabel = m_BottomLeftPanel.FindChild("Label").GetComponent<UILabel>();
			if (messageWords != null) 
			{
				messageWordsLabel.text = string.Empty;
				foreach (string word in messageWords) {
					messageWordsLabel.text = messageWordsLabel.text + word + '\n';
				}
			}
		}
		
		//初始化左下角聊天备用按钮
		void InitLeftBottomChatButton(){
		}
	}
}
