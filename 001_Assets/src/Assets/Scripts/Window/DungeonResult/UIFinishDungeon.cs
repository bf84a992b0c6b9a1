/*
 * Drives the dungeon result screen. Public entry points such as DungeonFinish, DungeonFaild,
 * Reborn, ImmortalTreeChallengeResult, the magic ghost, secret space, escort, zombie counter, nine
 * sword and guild boss handlers fill one result panel, start the shared overlay effect, and gate
 * the buttons with delayed coroutines. On a standard clear, Update grows the experience bar while
 * m_bIsShowPass is set. OnGoNext then switches to the card-flip stage: the reward request goes
 * out, the reply reaches HandleRewardInfo, a countdown auto-flips the first free card, and
 * OnTurnUpCard lets the player flip one free and one paid card. The result and star effect prefabs
 * are parented under fixed roots. PlayEffect reuses the first loaded result effect, and
 * OnReturnTown, OnReborn and OnClickTryAgainButton leave the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using vallerel;
using UnityEngine;
namespace AssemblyCSharp
{
	//副本结果界面
	internal class UIFinishDungeon : UILogicBase
	{
		/// <summary>
		/// Resource path of this window's prefab. It is static, so it can be read before any
		/// instance exists.
		/// </summary>
		public static string assetUrl = "UI/UIFanpai.zwres";

        //翻牌按钮进度
		enum CARDPROGRESS
		{
			/// <summary>
			/// FIRST means no card has been flipped. OnTurnUpCard moves to SECOND after a free-row
			/// card and to THIRD after a paid one. At THIRD every further click is ignored.
			/// </summary>
			FIRST,
			SECOND,
            THIRD
		}

		/// <summary>
		/// Chooses which child of the shared result effect LoadEffectAndPlay switches on. NONE is
		/// the reset case: it hides the effect, its banners, the star nodes and the chain.
		/// </summary>
		enum DUNGEON_EFFECT_TYPE   //特效类型
		{
			EFFECT_PASS,   //通关
			EFFECT_FAILED,      //失败
			EFFECT_SUCCESS,        //成功
			EFFECT_REWARD,      //奖励
			EFFECT_START_1,     //星星1
			EFFECT_START_2,     //星星2
			EFFECT_START_3,     //星星3
			EFFECT_PASSTIME,    //通关时间
            EFFECT_SHENGLI,     //胜利 九剑神录
			NONE,               //重置
		};


        /// <summary>
        /// The result effect prefab, parented under m_EffectRoot. Its children shibai, tongguan and
        /// tongguan_01 to tongguan_04 are the banners the effect types switch on and off.
        /// </summary>
        const string EFFECT_DABANG_PATH = "Effects/UI/UIFanpai/Effect_UI_DaBang_001.zwres";
        /// <summary>
        /// The star effect prefab, parented under m_EffectXingXing by ShowStarEffect. Its
        /// XingXing_001 to XingXing_003 nodes show one, two or three stars.
        /// </summary>
        const string EFFECT_XINGXING_PATH = "Effects/UI/UIFanpai/Effect_UI_Xingxing_Root_001.zwres"; 


		/// <summary>
		/// Selects the branch ShowDungeonStatetPanel takes. DUNGEON_GU_CHEN and DUNGEON_ACTIVITY
		/// load the shared effect with their own vertical offsets instead of toggling a panel node.
		/// </summary>
		enum DUNGEON_RESULT_TYPE
		{
			DUNGEON_STARNARD,             //标准的星星和通关
			DUNGEON_MAGIC_GOHOST,         //神魔挑战
		    DUNGEON_DEMON,                //魔界试练
			DUNGEON_IMMORTAL_TREE,          //仙树挑战
			DUNGEON_GU_CHEN,
            DUNGEON_ACTIVITY    //活动副本特殊界面
		};
		
		/// <summary>
		/// Together with the result type, decides which node ShowDungeonStatetPanel shows or hides.
		/// SUCCESS and FAILED also play the win or failure sound before any panel change. NONE
		/// forces the panels of that type off whatever isShow says.
		/// </summary>
		enum DUNGEON_STATE
		{
			SUCCESS,         //成功
			FAILED,          //失败
			REBORN,          //复活
			NONE
		};

		/// <summary>
		/// Local x of the first reward slot for one to four visible slots. SetRewardCenterPosition
		/// spaces slots 135 apart, so these values roughly center the row. For three slots the
		/// positions become -132.5, 2.5 and 137.5.
		/// </summary>
		struct DUNGEON_REWARDE_CENTER
		{
			public const float REWARD_NUM_ONE = 0f;
			public const float REWARD_NUM_TWO = -65f;
			public const float REWARD_NUM_THREE = -132.5f;
			public const float REWARD_NUM_FOUR = -200f;
		}

        /// <summary>
        /// Minimum of silver plus gold that OnReborn needs before it sends a relive request. Below
        /// it the player gets an alert and stays on this screen.
        /// </summary>
        static int RELIVE_SILVER_COUNT = 10;


		/// <summary>
		/// String table fetched once in Awake. It supplies the localized alert, weakness and label
		/// formats used throughout.
		/// </summary>
		StringTable m_sStringTable;

		/// <summary>
		/// Root "Camera/Anchor/Panel". Most result nodes are found by fixed paths below it, so
		/// renaming a node in the prefab makes the matching FindChild return null.
		/// </summary>
		private GameObject m_kUIGameResult;         //副本结果界面
        private GameObject m_kPanelBackToTowm;      //副本结果返回主城按钮
        private Transform m_kBtnReborn;             //副本复活界面复活按钮
		private Transform m_kDungeonPanel;          //副本结算界面
		private Transform m_kSuccessPanel;          //副本结算==>成功界面
        private Transform m_kPanelTips;             //提示框
        private Transform m_kPanelTips2;            //提示框
		private UIToggle m_kToggle;                 //第一排卡牌的Toggle;
        private GameObject m_kGoNext;                //通关后下一关按钮
        private GameObject m_kRebornTown;            //翻牌界面返回主城按钮
        private GameObject m_kZaiCiButton;          //翻牌界面再次挑战按钮
        private GameObject m_FanPaiFanHuiButton;     //翻牌界面返回按钮               
		private GameObject[] m_kDungeonToggle;      //通关测翻牌的toggle 八张牌的正反
		private GameObject[] m_kFanPaiToggle;       //翻牌界面中 不能翻牌的toggle
		private Transform m_kBtnMGReborn;           //神魔挑战复活按钮
        private Transform m_curCardItem;            //当前正在翻牌对象
        private GameObject m_kFanPai;               //翻牌界面
        private GameObject m_turnCollider;          //翻牌碰撞器

		private Transform m_cardMiddle; //卡牌摆放中
		private Transform m_cardRight;
		private Transform m_cardLeft;

        /// <summary>
        /// Parent of the loaded result effect. PlayEffect loads the prefab only when this has no
        /// children, and otherwise reuses child 0.
        /// </summary>
        private Transform m_EffectRoot;

        /// <summary>
        /// Parent for the star effect, under the top anchor. LoadEffectAndPlay's NONE case hides
        /// the star nodes of its first child.
        /// </summary>
        private Transform m_EffectXingXing;
        /// <summary>
        /// Chain overlay that ShowChain turns on while stars or a failure are on screen and off
        /// when leaving the pass stage.
        /// </summary>
        private Transform m_EffectSuoLian;

        /// <summary>
        /// Panel of the three bottom buttons. ShowFunButtonLater shows either the middle button
        /// alone or the left and right pair.
        /// </summary>
        private Transform m_ButtonPanel;
        private Transform m_LeftButton;
        private Transform m_MiddleButton;
        private Transform m_RightButton;
        /// <summary>
        /// Countdown label on the flip panel. It is hidden in Awake, shown by RefreshCountDownLabel
        /// and hidden again by StopCountDown.
        /// </summary>
        private UILabel m_lblCountDown;


        /// <summary>
        /// Full pixel width of the experience bar. Every bar width is a fraction of experience
        /// times this value.
        /// </summary>
        const int EXPSTRIP_LENGHT = 435;
        /// <summary>
        /// Full pixel width of the three attribute bars on the revive panel. Reborn caps each bar
        /// at this width.
        /// </summary>
        const int HP_AKT_DEF_LENGHT = 377;

        /// <summary>
        /// Stars earned, set by DungeonFinish or ImmortalTreeChallengeResult. LoadStarEffectFinish
        /// reads it to pick the star node and the number of star sounds.
        /// </summary>
        uint m_StarNum;         //获得的星
        /// <summary>
        /// Time.time when the standard clear panel appeared. Update waits one second from here
        /// before growing the bar.
        /// </summary>
        float m_delay;          //进度条延时
        /// <summary>
        /// Clear time in seconds from the finish event. The EFFECT_PASSTIME case turns it into four
        /// minute and second digits.
        /// </summary>
        float m_FinishedTime = 0f;  //通关时间

		/// <summary>
		/// While true, Update animates the experience bar. OnGoNext clears it to leave the pass
		/// stage.
		/// </summary>
		private bool m_bIsShowPass = false;
		/// <summary>
		/// One-shot trigger. When the pass flag is off, the next Update sends the flip request,
		/// starts ShowFanPai and clears this flag.
		/// </summary>
		private bool m_bIsShowFanPai = false;
        /// <summary>
        /// Set by Update once 1.5 seconds have passed since m_delay.
        /// </summary>
        private bool m_bIsJingying = false;                 //是否播放精英字样
        /// <summary>
        /// True only when the player is below the level cap. UpdateExpBarWidth does nothing while
        /// it is false.
        /// </summary>
        private bool m_bIsGrowEXP = false;
        /// <summary>
        /// When true, Update skips RequestFanPai on entering the flip stage but still shows the
        /// flip panel.
        /// </summary>
        private bool m_IsResDungeon = false;
        private bool m_bIsPlayCoundDownSound = false;

		/// <summary>
		/// Current flip stage, checked by OnTurnUpCard to accept a click and by SetShowReward to
		/// pick the row to reveal.
		/// </summary>
		private UIFinishDungeon.CARDPROGRESS m_cardProgress    = UIFinishDungeon.CARDPROGRESS.FIRST;  //翻牌按钮进度
		/// <summary>
		/// Reward sprite "Background_2/Sp_BG_item" of each of the eight cards. Indices 0 to 3 are
		/// the free row and 4 to 7 the paid row, in the same order as m_cardToggleList.
		/// </summary>
		private List<Transform> m_cardItems = new List<Transform> ();	//8张翻牌道具
         
        private uint m_uPlayerNowLevel;     //玩家当前等级
		/// <summary>
		/// Experience already earned inside the entry level before this run's gain, which is where
		/// the bar animation starts.
		/// </summary>
		private uint m_uExp; //当前经验
        /// <summary>
        /// Experience needed for the level after the entry level. It is the denominator of every
        /// bar width.
        /// </summary>
        private uint m_uLevelUpExp;     //总经验
        /// <summary>
        /// Experience gained in this run, from the first reward value of the finish event.
        /// </summary>
        private int m_nAddExp;              //+经验
        private int m_nTempExp;             //临时经验变量
        private float m_fAddExpNum;

        /// <summary>
        /// Foreground sprite of the experience bar. Its width is rewritten every animation frame.
        /// </summary>
        private UISprite m_kExpBar;      //经验条控件
        /// <summary>
        /// Bar width shown so far during the animation, clamped to EXPSTRIP_LENGHT.
        /// </summary>
        private int m_nExpWidth;  //经验条当前宽度
        private int m_nAddBarWidth;      //增加的经验条宽度
        /// <summary>
        /// Width still to be added. The animation stops once this reaches zero.
        /// </summary>
        private int m_nTempBarWidth;     //临时经验条宽度
        /// <summary>
        /// Pixels added per frame. The gain is spread over about 60 frames, with at least one pixel
        /// per step.
        /// </summary>
        private float m_fAddExpBar;

        private uint m_uFanPaiSound;        //翻牌音效
        /// <summary>
        /// Handle of the countdown sound, stopped when a flip message is sent.
        /// </summary>
        private uint m_uCoundDownSound;     //倒计时音效

        /// <summary>
        /// The eight clickable card transforms, free row first then paid row. Their colliders gate
        /// which cards can be flipped.
        /// </summary>
        private List<Transform> m_cardToggleList = new List<Transform>();  //8个toggle
        private RewardInfo m_ResReward = new RewardInfo();  //翻牌奖励信息
        /// <summary>
        /// Server rewards for the flips, kept as received. GetClickRewardInfo removes entries from
        /// the front, one per accepted flip.
        /// </summary>
        private List<RewardInfo> m_cardItemList;    //翻牌奖励信息列表

        /// <summary>
        /// Item id to count pairs from the finish event. A Dictionary, so a repeated item id makes
        /// Add throw.
        /// </summary>
        private Dictionary<uint, uint> m_kItems = new Dictionary<uint, uint>();

        //仙树挑战结算
        private ulong mImmortalTreeMoney;
        /// <summary>
        /// Money value shown so far in the immortal tree count-up. It climbs to mImmortalTreeMoney.
        /// </summary>
        private ulong mCountingTreeMoney;
        /// <summary>
        /// Money added per frame during the count-up. A mouse click raises it to the whole total.
        /// </summary>
        private ulong mImmortalTreeMoneyCountSpeed;
        /// <summary>
        /// Title experience reward looked up from the star count.
        /// </summary>
        private uint mImmortalTreeReward;
        private uint mCountingTreeReward;
        /// <summary>
        /// Title experience added per frame, one by default. A mouse click raises it to the whole
        /// reward.
        /// </summary>
        private uint mImmortalTreeRewardCountSpeed = 1;
        /// <summary>
        /// Title level shown during the count-up. It can rise while the reward is added.
        /// </summary>
        private int mTitleLevel;
        /// <summary>
        /// Running title experience, compared with the next level's threshold every frame.
        /// </summary>
        private uint mTitleExp;
        private UILabel mLblTreeMoney;

		/// <summary>
		/// Unsubscribes the press-screen handler that Awake added. Otherwise the event center would
		/// keep calling OnPressScreen on a destroyed window. It also closes any alert this window
		/// opened.
		/// </summary>
		private void OnDestroy()
		{
			UIMgr.instance.CloseUi<UIAlertWindow>();
			EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
		}

		/// <summary>
		/// Shared by the middle and right buttons, the flip panel's return button, the town button
		/// and AutoReturnTown, which passes null. Only the right button inside the secret space
		/// with waves left continues the activity. Every other call goes back to town.
		/// </summary>
		private void OnReturnTown(GameObject button)
		{
			bool bSecretSpaceGoOn = false;
			// A null button from AutoReturnTown fails this comparison, so a timed return always
			// takes the town path.
			if (button == m_RightButton.gameObject && GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
			{
				SecretSpaceActivity activity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
				if (activity.m_nWaveTimes > 0)
				{
					bSecretSpaceGoOn = true;
				}
			}

			if (!bSecretSpaceGoOn)
			{
				// The town request is sent before the window closes, so the request is not lost
				// with the window.
				GameClient.Instance.RequestEnterTown();
				UIMgr.instance.CloseUi<UIFinishDungeon>();
				//是否为新手引导步骤
				if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
				{
					Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
				}
			}
			else
			{
				// The secret space continues: the window closes and the activity decides what
				// happens next, without leaving the dungeon.
				UIMgr.instance.CloseUi<UIFinishDungeon>();
				SecretSpaceActivity activity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
				activity.DungeonOver();
			}
		}

		/// <summary>
		/// Leaves the pass summary for the flip stage. It hides the tip, stars, chain and result
		/// panels, grays the town and retry buttons until a card is flipped, and hides itself. It
		/// sets the flags that make the next Update start ShowFanPai. Removing its own click
		/// handler keeps a second click from running this again.
		/// </summary>
		private void OnGoNext(GameObject button)
		{
			transform.FindChild("Camera/Anchor/Panel/Panel_Tips").gameObject.SetActive(false);
			UIEventListener.Get(button).onClick -= OnGoNext;
			m_EffectXingXing.gameObject.SetActive(false);
			ShowChain(false);
			StartCoroutine(SetButtonState2(0f, m_kRebornTown, "Background", false));
			StartCoroutine(SetButtonState2(0f, m_kZaiCiButton, "Background", false));
			button.gameObject.SetActive(false);
			// NONE hides all three standard sub-panels: success, failure and revive.
			ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_STARNARD, DUNGEON_STATE.NONE, false);
			PlayEffect(DUNGEON_EFFECT_TYPE.NONE);
			// The pass flag must be cleared for Update to reach the branch that reads
			// m_bIsShowFanPai.
			m_bIsShowPass = false;
			m_bIsShowFanPai = true;
			//是否为新手引导步骤
			if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
			{
				Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
			}
		}

		/// <summary>
		/// Relive requires silver plus gold of at least RELIVE_SILVER_COUNT. For example, 4 silver
		/// and 5 gold make 9, so the alert shows and the window stays. Otherwise the window closes,
		/// the relive request is sent and the revive count in the dungeon record goes up by one.
		/// </summary>
		private void OnReborn(GameObject button)
		{
			int nSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();
			int nGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();
			int nTotal = nSilver + nGold;
			if (nTotal < RELIVE_SILVER_COUNT)
			{
				// The enough-silver flag on the player records the outcome of this check in both
				// branches.
				GameClient.Instance.SelfPlayer.m_bIsSilverEnough = false;
				UIMgr.instance.CallAlertWindow(m_sStringTable.GetString("FD_SLIVER_NOT_ENOUGH_RETURN_TO_TOWN"));
				return;
			}
			GameClient.Instance.SelfPlayer.m_bIsSilverEnough = true;
			CloseUI();
			GameClient.Instance.RequestRelive();

			//记录复活次数
			BehaviourRecordDungeon dungeonRecord = Singleton<PlayerBehaviourRecordMgr>.Instance.GetDungeonRecordObject();
			dungeonRecord.SetRecordData.uReviveTimes++;
		}

		private void OnClickTryAgainButton(GameObject button)
		{
			// Retry needs at least 10 of the "tire" attribute, else a toast explains there is not
			// enough stamina.
			if (GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsUInt() < 10)
			{
				UIMgr.instance.ShowToast("体力不足，不能再次挑战副本！");
			}
			else
			{
				// The dungeon behaviour record is stopped before re-entering. All UI closes and
				// the same world id is requested again as a dungeon-to-dungeon entry.
				Singleton<PlayerBehaviourRecordMgr>.Instance.StopBehaviourRecord(BehaviourRecordType.BR_DUNGEON);
				UIMgr.instance.CloseAll();
				uint uDungeonId = GameClient.Instance.p_kWorld.p_uWorldID;
				GameClient.Instance.RequestEnterDungeon(uDungeonId, GameClient.RequestEnterDungeonType.DUNGEON_TO_DUNGEON);
			}
		}

		/// <summary>
		/// Enables or disables the tweeners of the six border panels together. The paths are fixed
		/// under the window's camera.
		/// </summary>
		private void SetTweener(bool bIsTween)
		{
			transform.FindChild("Camera/bottom/Panel_border_bottom").gameObject.GetComponent<UITweener>().enabled = bIsTween;
			transform.FindChild("Camera/bottomleft/Panel_border_bottomleft").GetComponent<UITweener>().enabled = bIsTween;
			transform.FindChild("Camera/bottomright/Panel_border_bottomright").GetComponent<UITweener>().enabled = bIsTween;
			transform.FindChild("Camera/topleft/Panel_border_topleft").GetComponent<UITweener>().enabled = bIsTween;
			transform.FindChild("Camera/topright/Panel_border_topright").GetComponent<UITweener>().enabled = bIsTween;
			transform.FindChild("Camera/top/Panel_border_top").GetComponent<UITweener>().enabled = bIsTween;
		}

		/// <summary>
		/// Hides the chain overlay before closing, because the chain sits under a separate anchor.
		/// </summary>
		private void CloseUI()
		{
			ShowChain(false);
			UIMgr.instance.CloseUi<UIFinishDungeon>();
		}

		/// <summary>
		/// Standard clear. The boxed slots of source are unboxed, so each slot must hold exactly
		/// the cast type. [0] holds the stars, [1] to [3] three reward values, [4] the bonus
		/// multiplier and [5] the clear time as a float. [6] to [11] hold up to three item id and
		/// count pairs.
		/// </summary>
		public void DungeonFinish(object[] source)
		{
				// The pass banner plays at once. The time digits follow 0.3 s later, slightly
				// lowered.
				PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS);
                StartCoroutine(PlayEffectLater(0.3f, DUNGEON_EFFECT_TYPE.EFFECT_PASSTIME, -0.06f));
                // The next button is visible but gray and unclickable. Three seconds later it is
                // enabled and its click handler is attached.
                StartCoroutine(SetButtonState2(0, m_kGoNext, "Background", false));
                m_kGoNext.gameObject.SetActive(true);
		        ((Transform)m_kUIGameResult.transform.FindChild((("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo")))).gameObject.SetActive(false);

		        Transform Node = m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1")) as Transform;

				// Label2 nodes hold the "+n" bonus and Label1 nodes the base values. GameObject3
				// pairs with Reward[0], GameObject1 with Reward[1] and GameObject2 with Reward[2].
				UILabel tLabel3 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject1/Label2"))))).GetComponent<UILabel>() as UILabel;
				UILabel tLabel2 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject2/Label2"))))).GetComponent<UILabel>() as UILabel;
				UILabel tLabel1 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject3/Label2"))))).GetComponent<UILabel>() as UILabel;

                UILabel tClubLabel3 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject1/Label1"))))).GetComponent<UILabel>() as UILabel;
                UILabel tClubLabel2 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject2/Label1"))))).GetComponent<UILabel>() as UILabel;
                UILabel tClubLabel1 = (((Transform)Node.transform.FindChild((("Sprite_ChengGong/GameObject3/Label1"))))).GetComponent<UILabel>() as UILabel;
			
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_STARNARD, DUNGEON_STATE.SUCCESS, true);

                //解析副本结算事件传进来的数据
				m_StarNum = (uint)source[0];
				uint []Reward = new uint[3];
				Reward[0] = (uint)source[1];
				Reward[1] = (uint)source[2];
				Reward[2] = (uint)source[3];
                m_FinishedTime = (float)source[5];

                //请求经验
                LevelUpExperienceTable expTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelUpExperienceTable>(DataTableName.LEVELUP_CONFIG_TABLE);
                uint playerLv = GameClient.Instance.SelfPlayer.Data.GetAttribute(GlobalVars.ATTR_LEVEL).AttributeValue.AsUInt();
                // Below the level cap the bar animates the gain. At the cap it is drawn full and
                // stays still.
                if (playerLv < expTable.GetPlayerMaxLV())
                {
                    // The target is the level after the one held on entering the dungeon. The bar
                    // therefore shows progress within the entry level even if the player levelled
                    // during the run.
                    uint lvlExpTemp = expTable.GetLevelUpExperience(RecordDungeonInfo.instance.EnterDungeonLvl + 1);
                    m_uLevelUpExp = lvlExpTemp;

                    //+经验(动态慢慢加)
                    m_nAddExp = (int)Reward[0];
                    uint exp = GameClient.Instance.SelfPlayer.Data.GetAttribute(GlobalVars.ATTR_EXP).AttributeValue.AsUInt();
                    // Total experience minus the cumulative amount for the entry level minus this
                    // run's gain. For example, 1300 total, 1000 for the level and a gain of 200
                    // leave 100 as the start.
                    m_uExp = exp - expTable.GetLvlExperience(RecordDungeonInfo.instance.EnterDungeonLvl) - (uint)m_nAddExp;
                    // With 100 of 400 needed, the start width is 100 / 400 * 435 = 108 pixels.
                    m_kExpBar.width = (int)(((float)m_uExp / m_uLevelUpExp) * EXPSTRIP_LENGHT);

                    m_nExpWidth = (int)(((float)m_uExp / m_uLevelUpExp) * EXPSTRIP_LENGHT);
                    // A gain of 200 of 400 adds 217 pixels in total.
                    m_nAddBarWidth = (int)((m_nAddExp / (float)m_uLevelUpExp) * EXPSTRIP_LENGHT);
                    m_nTempBarWidth = m_nAddBarWidth;
                    // Wide gains are split into about 60 steps: 217 / 60 gives 3.62 pixels per
                    // frame. Gains of 60 pixels or less use one pixel per frame.
                    m_fAddExpBar = m_nTempBarWidth > 60 ? m_nTempBarWidth / 60f : 1;

                    m_bIsGrowEXP = true;
                }
                else
                {
                    m_kExpBar.width = EXPSTRIP_LENGHT;

                    m_bIsGrowEXP = false;
                }

                //显示奖励道具
                for (int i = 0; i < 3; ++i)
                {
                    // Pairs sit at 6/7, 8/9 and 10/11. A null count skips the pair, and the id
                    // slot is not read.
                    if (source[i * 2 + 7] != null)
                    {
                        m_kItems.Add((uint)source[i * 2 + 6], (uint)source[i * 2 + 7]);
                    }
                }

				//显示奖励数值
				uint HavePresent = (uint)source[4];
				if (HavePresent == 0)
				{
					tLabel1.gameObject.SetActive(false);
					tLabel2.gameObject.SetActive(false);
					tLabel3.gameObject.SetActive(false);
					tClubLabel1.text = System.Convert.ToString(Reward[0]);
					tClubLabel3.text = System.Convert.ToString(Reward[1]);
					tClubLabel2.text = System.Convert.ToString(Reward[2]);
				}
				else
				{
                    tClubLabel1.text = System.Convert.ToString(Reward[0]);
					tClubLabel3.text = System.Convert.ToString(Reward[1]);
					tClubLabel2.text = System.Convert.ToString(Reward[2]);
					tLabel1.text = "+" + ((uint)(Reward[0] * HavePresent * 0.5)).ToString();
					tLabel2.text = "+" + ((uint)(Reward[2] * HavePresent * 0.5)).ToString();
					tLabel3.text = "+" + ((uint)(Reward[1] * HavePresent * 0.5)).ToString();
				}

                // The panel is shown only after every label is filled, so no default text appears.
                m_kDungeonPanel.gameObject.SetActive(true);
                
                // Chain now, star effect two seconds later.
                ShowStar();

                //三秒后显示返回主城按钮
                StartCoroutine(SetButtonState(3f, m_MiddleButton.gameObject, "Background", true));

                //三秒后开放下一关按钮
                StartCoroutine(SetButtonState2(3f, m_kGoNext, "Background", true));
                // The click handler is attached only after the delay. The assignment replaces any
                // handler left on the button.
                StartCoroutine(SetGoNextButton(3f));

                // Reads m_kItems, so it must follow the loop that fills it.
                ShowRewardInfo();

                // Starts the exp timing and the pass stage that Update reads each frame.
                m_delay = Time.time;
                m_bIsShowPass = true;

                // Marks the dungeon record as passed, with the current time and the star count as
                // the result.
                BehaviourRecordDungeon dungeonRecord = Singleton<PlayerBehaviourRecordMgr>.Instance.GetDungeonRecordObject();
                dungeonRecord.SetRecordData.bPass = true;
                dungeonRecord.SetRecordData.uRecorddate = (ulong)BtDateTime.GetNowTime_t();
                dungeonRecord.SetRecordData.uResult = m_StarNum;
		}

        /// <summary>
        /// Attaches OnGoNext after the delay. OnGoNext removes itself again when clicked.
        /// </summary>
        private IEnumerator SetGoNextButton(float fTime)
        {
            yield return new WaitForSeconds(fTime);

            UIEventListener.Get(m_kGoNext).onClick = OnGoNext;
        }

        /// <summary>
        /// Fills up to three item slots Object_1 to Object_3 from m_kItems in enumeration order,
        /// then puts picked magic ghosts in the slot after the last item. Each slot is hidden, gets
        /// a toggle and a tip handler, and is renamed to the item id, which is the name
        /// ShowRewardTips parses. Drawing-type items are also collected into the dungeon's drawing
        /// list. The filled slots are centered and revealed one by one.
        /// </summary>
        private void ShowRewardInfo()
        {
            List<GameObject> itemList = new List<GameObject>();

            Transform[] Node = new Transform[3];
            for (int i = 0; i < 3; ++i)
            {
                Node[i] = m_kSuccessPanel.FindChild("Object_" + (i + 1));
                Node[i].gameObject.SetActive(false);
                Node[i].gameObject.AddComponent<UIToggle>();
                UIEventListener.Get(Node[i].gameObject).onClick += ShowRewardTips;
            }

            // Object_4 is prepared the same way and kept hidden. It is only used when the ghost
            // slot index reaches it.
            Transform GoldNode = m_kSuccessPanel.FindChild("Object_4");
            GoldNode.gameObject.AddComponent<UIToggle>();
            UIEventListener.Get(GoldNode.gameObject).onClick += ShowRewardTips;
            GoldNode.gameObject.SetActive(false);
            int i1 = 0;
            foreach (var item in m_kItems)
            {
                UISprite kSprite = Node[i1].FindChild("Sprite_Kuang/Sprite_Wupin").GetComponent<UISprite>();

                UISprite kSprite2 = Node[i1].FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel kNum = Node[i1].FindChild("Sprite_Kuang/Label").GetComponent<UILabel>();
                Item itemTemplet = Singleton<ItemFactory>.Instance.GetItemTemplet(item.Key);
                if (itemTemplet.GetAttribute(GlobalVars.AttributeNmae_item_type).AttributeValue.AsInt() == (int)DrawingConstNumberTable.DrawingType.DRAWING)
                {
                    //收集图纸数量
                    RecordDungeonInfo.instance.DrawingList.Add(itemTemplet);
                }
                // Renaming to the numeric id is what ShowRewardTips checks. Slots still named
                // "Object_..." show no tip.
                Node[i1].gameObject.name = itemTemplet.ID.ToString();
                Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(kSprite, kSprite2, itemTemplet);
                uint nItemNum = item.Value;

                kNum.text = MiscUtils.ProduceLargeNumberString(nItemNum);

                itemList.Add(Node[i1].gameObject);
                ++i1;
            }

            //拾取的魔灵
            Transform kMGNode = m_kSuccessPanel.FindChild("Object_" + (i1 + 1));
            Dictionary<uint, int> pickedMGList = GameClient.Instance.SelfPlayer.IMagicGhostMgr.PickedMGList;
            foreach (var mg in pickedMGList)
            {
                UISprite kIcon = kMGNode.FindChild("Sprite_Kuang/Sprite_Wupin").GetComponent<UISprite>();
                UISprite kBox = kMGNode.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                UILabel kCount = kMGNode.FindChild("Sprite_Kuang/Label").GetComponent<UILabel>();
                Item mgItem = Singleton<ItemFactory>.Instance.CreateItem(mg.Key);
                kMGNode.gameObject.name = mgItem.ID.ToString();
                // Ghosts use their head icon from the actor profile table and a box colour from
                // their quality, not the item icon path.
                string sHeadIcon = mgItem.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                ActorProfileTable profileTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
                profileTable.SetNormalSprite(kIcon, sHeadIcon);
                int nQuality = mgItem.GetAttribute("mgquality").AttributeValue.AsInt();
                kBox.color = Singleton<UIAuxiliaryFunction>.Instance.GetBoxNameByMGQuality(nQuality);
                kCount.text = "1";
                itemList.Add(kMGNode.gameObject);
            }

            // Positions come first, while every slot is still hidden, and PlayRewardEffect reveals
            // them afterwards.
            SetRewardCenterPosition(itemList, false);
            StartCoroutine(PlayRewardEffect(itemList));
		}


        /// <summary>
        /// Lays out slots left to right. One to four slots pick the start x from
        /// DUNGEON_REWARDE_CENTER and any other count keeps -200. Slot j is placed at x + 135j,
        /// keeping its y and z. In perfect mode the row shifts 17.5 left, and a trailing
        /// "Sprite_Wupindi4" is moved 150 right of its neighbour. For example, three slots give
        /// -150, -15 and 120, then the last moves to 135.
        /// </summary>
        private void SetRewardCenterPosition(List<GameObject> itemList, bool bIsPerfect = false)
        {

            int count = itemList.Count;

            float x = -200f;

         
            switch (count)
            {
                case 1: x = DUNGEON_REWARDE_CENTER.REWARD_NUM_ONE; break;
                case 2: x = DUNGEON_REWARDE_CENTER.REWARD_NUM_TWO; break;
                case 3: x = DUNGEON_REWARDE_CENTER.REWARD_NUM_THREE; break;
                case 4: x = DUNGEON_REWARDE_CENTER.REWARD_NUM_FOUR; break;
            }

            if (bIsPerfect)
            {
                x -= 17.5f;
            }

            List<GameObject>.Enumerator itor = itemList.GetEnumerator();
            int j = 0;
            while (itor.MoveNext())
            {
                Vector3 kPos = itor.Current.transform.localPosition;
                itor.Current.transform.localPosition = new Vector3(x + j * 135, kPos.y, kPos.z);
                ++j;
            }

            if (!bIsPerfect) return;

            // The gold slot named Sprite_Wupindi4 is appended last by ZombieCounterAttackResult,
            // and this gap sets it apart from the item slots.
            if (itemList[itemList.Count - 1].name == "Sprite_Wupindi4")
            {
                if (itemList.Count - 2 >= 0)
                {
                    float lastX = itemList[itemList.Count - 2].transform.localPosition.x;
                    Vector3 kPosition = itemList[itemList.Count - 1].transform.localPosition;
                    itemList[itemList.Count - 1].transform.localPosition = new Vector3(lastX + 150f, kPosition.y, kPosition.z);
                }
            }
        }

        /// <summary>
        /// Acts as a toggle for the shared tip. The clicked slot's toggle is cleared first. Only
        /// slots renamed to an item id set the toggle back, move the tip 28 left and 20 up of the
        /// slot, fill its texts and show it. For any other slot the toggle stays false and the tip
        /// is hidden.
        /// </summary>
        private void ShowRewardTips(GameObject go)
        {
            GameObject goTip = transform.FindChild("Camera/Anchor/Panel/Panel_Tips").gameObject;
            go.GetComponent<UIToggle>().value = false;
            if (!go.name.Contains("Object_"))
            {
                goTip.transform.localPosition = new Vector3(go.transform.localPosition.x - 28f, go.transform.localPosition.y + 20f, go.transform.localPosition.z);
                // The slot name is parsed as an unsigned id, which holds only for slots
                // ShowRewardInfo renamed.
                Item tItem = Singleton<ItemFactory>.Instance.GetItemTemplet(uint.Parse(go.name));
                goTip.transform.FindChild("Label_Name").GetComponent<UILabel>().text = tItem.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();
                goTip.transform.FindChild("Label_Tips").GetComponent<UILabel>().text = tItem.GetAttribute(GlobalVars.ATTR_ITEMTIPS1).AttributeValue.AsString();
                if (tItem.GetAttribute(GlobalVars.ATTR_ITEMTIPS2) != null)
                {
                    // The second tip line is added under the item name label, not the tips label.
                    var label = goTip.transform.FindChild("Label_Name").GetComponent<UILabel>();
                    label.text += "\n" + tItem.GetAttribute(GlobalVars.ATTR_ITEMTIPS2).AttributeValue.AsString();
                }
                go.GetComponent<UIToggle>().value = true;
                goTip.SetActive(true);
            }
            
            if (!go.GetComponent<UIToggle>().value)
            {
                goTip.SetActive(false);
            }
        }

        /// <summary>
        /// Waits two seconds, then reveals one slot every half second and plays its frame
        /// animation, so three slots finish at 3.5 s. During a novice guide step it disables the
        /// slot colliders so taps cannot open tips, and then completes the step for this panel's
        /// path.
        /// </summary>
        private IEnumerator PlayRewardEffect(List<GameObject> golist)
        {
            yield return new WaitForSeconds(2);
            for (int i = 0; i < golist.Count; ++i)
            {
                yield return new WaitForSeconds(0.5f);
                golist[i].SetActive(true);
                golist[i].transform.FindChild("Sprite_Kuang").GetComponent<Animation>().Play();
            }

            //是否为新手引导步骤
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
            {
                //关闭奖励物品的碰撞
                for (int i = 0; i < golist.Count; ++i)
                {
                    golist[i].GetComponent<BoxCollider>().enabled = false;
                }
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIFinishDungeon/Camera/Anchor/Panel");
            }
        }
		
		/// <summary>
		/// Runs once per frame from Update after the one-second delay. Each frame adds the
		/// truncated step to the width and subtracts it from the remaining width. With a 3.62 step,
		/// 217 pixels take about 72 frames. When the width reaches full it is clamped to 435, and
		/// the next frame restarts it from zero plus one step, which shows a level rollover. When
		/// the remainder is no larger than the step it is set to zero and the animation stops on
		/// the next call.
		/// </summary>
		private void UpdateExpBarWidth()
		{
            if (m_bIsGrowEXP)
            {
                if (m_nTempBarWidth <= 0) return;
                int newAddBarWidth = (int)Mathf.Floor(m_fAddExpBar);
                if (m_nTempBarWidth <= m_fAddExpBar)
                {
                    newAddBarWidth = m_nTempBarWidth;
                    m_nTempBarWidth = 0;
                }
                //递增Exp和临时变量
                if (m_nExpWidth >= EXPSTRIP_LENGHT) { 
                    m_nExpWidth = 0; m_nExpWidth += (int)m_fAddExpBar; 
                }
                else {
                    m_nExpWidth += (int)m_fAddExpBar;
                }
                
                if (m_nExpWidth >= EXPSTRIP_LENGHT) { 
                    m_nExpWidth = EXPSTRIP_LENGHT; 
                }

                if (m_nTempBarWidth != 0)
                {
                    m_nTempBarWidth -= (int)m_fAddExpBar;
                }
                //更改显示效果
                m_kExpBar.width = m_nExpWidth;
            }
		}
		
		/// <summary>
		/// Shows the chain now and loads the star effect two seconds later. The two-second wait
		/// matches the delay before the reward slots appear.
		/// </summary>
		private void ShowStar()
		{
			ShowChain(true);
			StartCoroutine(ShowStarEffect(2f, m_StarNum));
		}
		
		/// <summary>
		/// Caches nodes by fixed hierarchy paths, wires every button, subscribes to screen presses
		/// and builds the eight cards. These must run before BeginUi, because the entry point
		/// methods use the cached fields.
		/// </summary>
		private void Awake()
		{
            m_sStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			m_kUIGameResult = transform.Find("Camera/Anchor/Panel").gameObject;

            var GameDuBook = transform.Find("Camera/Anchor_Shang");
            var TipsAnchor = transform.Find("Camera/Anchor_Youshang");


			m_kDungeonPanel = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben");
            m_kSuccessPanel = m_kDungeonPanel.FindChild("GameObject1/Sprite_ChengGong");

            m_kExpBar = m_kDungeonPanel.transform.FindChild("GameObject1/Sprite_ChengGong/GameObject3/Progress Bar/Foreground").GetComponent<UISprite>();

            m_kFanPai = transform.FindChild("Camera/Anchor/Panel_Fanpai").gameObject;
            
            //初始化特效Root
            m_EffectRoot = m_kUIGameResult.transform.FindChild("Panel_Dabang/Effect_UI_DaBang_Root_001");

            //初始化特效组件  星星
            m_EffectXingXing = GameDuBook.FindChild("Effect_UI_Xingxing_Root_001");
            m_EffectSuoLian = GameDuBook.FindChild("Panel_SuoLian");


            m_ButtonPanel = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_AnNiu");
            m_MiddleButton = m_ButtonPanel.FindChild("Button_Zhong");
            m_LeftButton = m_ButtonPanel.FindChild("Button_Zuo");
            m_RightButton = m_ButtonPanel.FindChild("Button_You");

            //获取副本成功后的返回主城按钮
            m_kRebornTown = TipsAnchor.FindChild("Panel_Anniu/Button_Huicheng").gameObject;
            // Background depth 6 on the two top-right buttons sets their draw order against the
            // other widgets.
            m_kRebornTown.transform.FindChild("Background").GetComponent<UISprite>().depth = 6;
            m_kGoNext = TipsAnchor.FindChild("Panel_Anniu/Button_Fanhui").gameObject;
            m_kGoNext.transform.FindChild("Background").GetComponent<UISprite>().depth = 6;

            //翻牌副本失败后重新挑战按钮
            m_kZaiCiButton = transform.FindChild("Camera/Anchor/Panel_Fanpai/Button_Zaici").gameObject;
            // The retry button exists only on the flip panel and is hidden below until code
            // elsewhere shows it.
            UIEventListener.Get(m_kZaiCiButton).onClick = OnClickTryAgainButton;

            //翻牌返回按钮赋值方法
            m_FanPaiFanHuiButton = transform.FindChild("Camera/Anchor/Panel_Fanpai/Button").gameObject;

            m_lblCountDown = m_kFanPai.transform.FindChild("Label").GetComponent<UILabel>();
            m_lblCountDown.gameObject.SetActive(false);

            //绑定事件
            UIEventListener.Get(m_kRebornTown).onClick = OnReturnTown;
            m_kPanelBackToTowm = m_MiddleButton.gameObject;
            UIEventListener.Get(m_kPanelBackToTowm).onClick = OnReturnTown;
            UIEventListener.Get(m_RightButton.gameObject).onClick = OnReturnTown;
            UIEventListener.Get(m_LeftButton.gameObject).onClick = OnReborn;
            UIEventListener.Get(m_FanPaiFanHuiButton).onClick = OnReturnTown;

            // The flip panel's return button cannot be clicked until SetShowReward finishes the
            // free row.
            m_FanPaiFanHuiButton.collider.enabled = false;


            // Paired with the removal in OnDestroy.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            // Both tip panels are found by unique leaf name, so OnPressScreen can hide them from
            // any press.
            m_kPanelTips = GetNodeInUniqueLeafNodeName("Panel_Tips");
            m_kPanelTips2 = GetNodeInUniqueLeafNodeName("Panel_Tips2");

            m_kZaiCiButton.gameObject.SetActive(false);

            // Needs m_kFanPai, which is cached above.
            InitAllCard();

            BeginUi(gameObject);
		}


        /// <summary>
        /// Hides the clear-time label every time the window is shown, because the time is shown by
        /// the effect digits instead.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            Transform kResultNode = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1");
            UILabel kTimer = kResultNode.transform.FindChild("Sprite_ChengGong/Label_Time").GetComponent<UILabel>();
            kTimer.gameObject.SetActive(false);

        }
		
		/// <summary>
		/// Runs the pass stage while m_bIsShowPass is set. Otherwise it starts the flip stage once,
		/// when m_bIsShowFanPai is set. Inside the immortal tree dungeon it also advances that
		/// count-up on every frame, whatever stage is active.
		/// </summary>
		private void Update()
		{
			if(m_bIsShowPass == true)
			{
				//延时一秒显示进度条
                if (Time.time - m_delay > 1)
				{
					UpdateExpBarWidth();
				}
                if (!m_bIsJingying && Time.time - m_delay > 1.5f)
                {
                    m_bIsJingying = true;
                }
				if(m_bIsJingying == true && Time.time - m_delay > 2 + 1.5f)
				{
				}
			}
			else if(m_bIsShowFanPai == true)
			{
                if (!m_IsResDungeon)
                {
                    RequestFanPai();
                }
                // Started by name. The flags are cleared right after, so this runs once per
                // OnGoNext.
                StartCoroutine("ShowFanPai");
                m_bIsShowFanPai = false;
			}

			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
			{
				SetTitleAndExp();
			}
        }

        /// <summary>
        /// Standard failure. It plays the failure sound, shows the chain, plays the failure banner
        /// after 0.5 s and shows the single middle button after 0.2 s. The button is gray at once
        /// and usable after two seconds. Only the failure sub-panel is left visible, and the scene
        /// id is stored in the dungeon record as the death position.
        /// </summary>
        public void DungeonFaild()
        {
            SoundManager.instance.PlaySoundEffect("FuBenshibai");
            ShowChain(true);
            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));
            ShowFunButton(0.2f, true);
            StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));

            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false) ;
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
            m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai")).gameObject.SetActive(true);
            //两秒后开放返回按钮
            StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));



            //记录死亡地点
            BehaviourRecordDungeon dungeonRecord = Singleton<PlayerBehaviourRecordMgr>.Instance.GetDungeonRecordObject();
            dungeonRecord.SetRecordData.uDiePosition = (uint)GameClient.Instance.p_kWorld.p_kScene.m_nID;
        }

        // 复活
        public void Reborn(object[] source)
        {
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);

            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));

            ShowChain(true);
            ShowFunButton(0.0f, false);
            StartCoroutine(SetButtonState(0f, m_LeftButton.gameObject, "Background", false));
            StartCoroutine(SetButtonState(0f, m_RightButton.gameObject, "Background", false));

            StartCoroutine(SetButtonState(2f, m_LeftButton.gameObject, "Background", true));
            StartCoroutine(SetButtonState(2f, m_RightButton.gameObject, "Background", true));

			Transform Node = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo");
            Node.gameObject.SetActive(true);

            UISprite[]  uiNode = new UISprite[3];

            uiNode[0] = Node.transform.FindChild("GameObject1/Progress Bar/Foreground").GetComponent<UISprite>() as UISprite;
			uiNode[1] = Node.transform.FindChild("GameObject2/Progress Bar/Foreground").GetComponent<UISprite>() as UISprite;
			uiNode[2] = Node.transform.FindChild("GameObject3/Progress Bar/Foreground").GetComponent<UISprite>() as UISprite;

			Transform tBackNode = Node.transform.FindChild("Label");
			UILabel[] uiBackNode = new UILabel[3];
			uiBackNode[0] = Node.transform.FindChild("GameObject1/Label").GetComponent<UILabel>() as UILabel;
			uiBackNode[1] = Node.transform.FindChild("GameObject2/Label").GetComponent<UILabel>() as UILabel;
			uiBackNode[2] = Node.transform.FindChild("GameObject3/Label").GetComponent<UILabel>() as UILabel;


			//副本推荐的属性值
			uint[] tPlayerMax = new uint[3];
			tPlayerMax[0] = (uint)source[0];
			tPlayerMax[1] = (uint)source[1];
			tPlayerMax[2] = (uint)source[2];

			//获取副本结算时玩家的状态
			uint[] tPlayerCur = new uint[3];
            ZWPlayerData data = GameClient.Instance.SelfPlayer.Data as ZWPlayerData;


            // Attack and defense each sum the physical, peer and magic parts of the final
            // attributes. HP uses the compound maximum HP.
            uint curPhyAktValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.phyatk).AsUInt();
            uint curPeerAktValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.peeratk).AsUInt();
            uint curMagAktValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.magatk).AsUInt();
            uint curPhyDefValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.phydef).AsUInt();
            uint curPeerDefValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.peerdef).AsUInt();
            uint curMagDefValue = data.GetFinalCompoundAttribute(ZwPlayerCompoudAttribute.magdef).AsUInt();

            tPlayerCur[0] = data.GetCompoundAttribute(ZwPlayerCompoudAttribute.hpmax).AsUInt();
            tPlayerCur[1] = (uint)(curPhyAktValue + curPeerAktValue + curMagAktValue);
            tPlayerCur[2] = (uint)(curPhyDefValue + curPeerDefValue + curMagDefValue);
		    float[] fResult = new float[3];

			for (int i = 0; i < 3; ++i)
			{
				// Ratio of the player's value to the recommendation. At 0.2 or below it reads
				// weak, at 0.8 or above strong, in between center. For example, 3000 HP against
				// 5000 gives 0.6, so center.
				fResult[i] = (float)tPlayerCur[i] / (float)tPlayerMax[i];
				if (fResult[i] <= 0.2)
				{
                    uiBackNode[i].text = m_sStringTable.GetString("FD_WEAK");
				}
				else if (fResult[i] >= 0.8)
				{
					uiBackNode[i].text = m_sStringTable.GetString("FD_STRONG");
				}
				else
				{
					uiBackNode[i].text = m_sStringTable.GetString("FD_CENTER");
				}
			}

            for (int i = 0; i < 3; ++i)
            {
                // Ratios of 1 or more fill the bar. Otherwise width is ratio times 377, and 0.6
                // gives 226 pixels.
                if (fResult[i] >= 1)
                {
                    uiNode[i].width = HP_AKT_DEF_LENGHT;
                }
                else
                {
                    uiNode[i].width = (int)(fResult[i] * HP_AKT_DEF_LENGHT);
                }
            }

            // When every value meets its recommendation, the advice asks for better play instead
            // of a stat.
            if (fResult[0] >= 1 && fResult[1] >= 1 && fResult[2] >= 1)
            {
                tBackNode.GetComponent<UILabel>().text = "请提高操作能力";
            }
            else
            {
                // Index 0, 1 or 2 maps to HP, attack or defense advice.
                int nIndex = GetBackIndex(fResult);
                switch (nIndex)
                {
                    case 0: tBackNode.GetComponent<UILabel>().text = "请提高生命力"; break;
                    case 1: tBackNode.GetComponent<UILabel>().text = "请提高攻击力"; break;
                    case 2: tBackNode.GetComponent<UILabel>().text = "请提高防御力"; break;
                    
                }
            }
         }


        /// <summary>
        ///  获取最小属性比值的下标
        /// </summary>
        /// <param name="fValue">属性数组</param>
        /// <returns>返回最小值的下标</returns>
        private int GetBackIndex(float[] fValue)
        {
            int nIndex = 0;       //标记，下标
            float fTemp = fValue[0];   //临时变量
            for (int i = 0; i < 3; ++i)
            {
                //找出属性比值较小的那个属性
                if (fTemp > fValue[i])
                {
                    fTemp = fValue[i];
                    nIndex = i;
                }
            }
            //返回最小的比值下标
            return nIndex;
        }

        /// <summary>
        /// After half a second it shows the flip panel and swaps the return button for the town
        /// button. It plays the pass and reward banners raised by 0.7, and completes a pending
        /// novice guide step.
        /// </summary>
        private IEnumerator ShowFanPai()
        {
            yield return new WaitForSeconds(0.5f);
            m_kFanPai.SetActive(true);
            
            m_FanPaiFanHuiButton.SetActive(false);
            m_kRebornTown.SetActive(true);

            PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS, 0.7f);
            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_REWARD,0.7f));

            //是否为新手引导步骤
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        /// <summary>
        /// 请求翻牌
        /// </summary>
        private void RequestFanPai()
        {
            UIMgr.instance.SetCenterFlower(true);
            NetWorkMgr.NetWork.SendNetMessage<C2S_TurnUpAward>(new C2S_TurnUpAward());
        }

        /// <summary>
        /// 显示翻牌奖励
        /// </summary>
        /// <param name="list">翻牌奖励信息列表</param>
        public void HandleRewardInfo(List<RewardInfo> list)
        {
            UIMgr.instance.SetCenterFlower(false);
            m_cardItemList = list;
            StartCountDown(COUND_DOWN_TIME);
        }

		/// <summary>
		/// Sets a renderer texture by reward type. The four currency types load a fixed icon. ITEM
		/// treats the reward value as an item template id and loads that item's icon. Other types
		/// leave the texture unchanged.
		/// </summary>
		private void SetCardItemIcon(ref Transform transform, RewardInfo info)
		{
		 	Renderer itemRenderer = transform.GetComponent<Renderer>();
            switch((RewardType)info.RewardType)
            {
                case RewardType.MONEY:
                    itemRenderer.material.mainTexture = Resources.Load("ItemIcon/ZW_icon_goldcoin", typeof(Texture)) as Texture;
                    break;
                case RewardType.EXP:
                    itemRenderer.material.mainTexture = Resources.Load("ItemIcon/EXP", typeof(Texture)) as Texture;
                    break;
                case RewardType.SKILLPOINT:
				    itemRenderer.material.mainTexture = Resources.Load("ItemIcon/ZW_icon_xiuwei", typeof(Texture)) as Texture;
                    break;
                case RewardType.SILVER:
                    itemRenderer.material.mainTexture = Resources.Load("ItemIcon/ZW_icon_ingot", typeof(Texture)) as Texture;
                    break;
                case RewardType.ITEM:
                    {
                        // 根据物品ID获取物品icon
                        Item item = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)info.Value);
                        string itemIconName = item.GetAttribute(GlobalVars.ATTR_ICO).AttributeValue.AsString();
                        itemRenderer.material.mainTexture = Resources.Load("ItemIcon/" + itemIconName, typeof(Texture)) as Texture;
                    }
                    break;
            }
		}

        /// <summary>
        /// 发送翻牌请求
        /// </summary>
        private void SentTurnCardMsg()
        {
            SoundManager.instance.StopSound(m_uCoundDownSound);
            NetWorkMgr.NetWork.SendNetMessage<C2S_TurnUpCard>(new C2S_TurnUpCard());
            
        }

        /// <summary>
        /// 翻牌失败提示
        /// </summary>
        public void TurnCardFaild()
        {
            UIMgr.instance.CallAlertWindow(m_sStringTable.GetString("FD_SLIVER_NOT_ENOUGH"));
        }
		
		/// <summary>
		/// Handles a card click or the countdown timeout. At FIRST it locks the free row and takes
		/// a reward. At SECOND it takes a reward only if the player's money covers the table cost,
		/// then locks the paid row. At THIRD it ignores the click. An accepted click plays the
		/// flip, shows a toast, draws the card face, reveals the other cards and messages the
		/// server.
		/// </summary>
		private void OnTurnUpCard(GameObject go)
		{
            
            //翻牌时停止倒数
            StopCountDown();
            StartCoroutine("AutoReturnTown");

			// Card names are "Object_PaiN". The first ten characters are dropped, so "Object_Pai3"
			// gives 3, the column in either row.
			int nClickedIndex = int.Parse(go.transform.name.Substring(10));
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
			//点击的第一张牌
            if (m_cardProgress == CARDPROGRESS.FIRST)
			{
                //关掉点击事件
				for(int i = 0; i < 4; ++i)
				{
					UIEventListener.Get(m_cardToggleList[i].gameObject).onClick = null;
                    m_cardToggleList[i].gameObject.collider.enabled = false;
				}

                //进度增加
                m_cardProgress = m_cardProgress + 1;
			}
			else if(m_cardProgress == CARDPROGRESS.SECOND)
			{
                //获取副本索引
                DungeonRewardTable dungeonRewardTable = Singleton<DataTableMgr>.Instance.GetDataTable<DungeonRewardTable>(DataTableName.DUNGEON_REWARD_TABLE);
                TurnUpCardAwardTabel turnTable = Singleton<DataTableMgr>.Instance.GetDataTable<TurnUpCardAwardTabel>(DataTableName.TURN_UPCARD_AWARD_TABLE);

                uint nDungeonID = GameClient.Instance.p_kWorld.p_uWorldID;

                // The cost comes from the dungeon's level in the flip award table. It is the same
                // figure InitAllCard printed on the paid cards.
                uint nDungeonLevel = dungeonRewardTable.GetDungeonLevel(nDungeonID);

                //获取玩家银元宝
                int temp = GameClient.Instance.SelfPlayer.Data.GetAttribute(GlobalVars.ATTR_MONEY).AttributeValue.AsInt();

                int nCost = turnTable.GetTurnUpCardConsume(nDungeonLevel);

                if (temp >= nCost)
                {
                    //关掉点击事件
                    for (int i = 4; i < 8; ++i)
                    {
                        UIEventListener.Get(m_cardToggleList[i].gameObject).onClick = null;
                        m_cardToggleList[i].gameObject.collider.enabled = false;
                    }

                    //进度增加
                    m_cardProgress = m_cardProgress + 1;

                    // Price tags and their backing sprite are hidden once the paid flip is
                    // accepted.
                    for (int i = 0; i < 4; ++i)
                    {
                        m_kFanPai.transform.FindChild("GameObject_JinBinPai/Sprite" + (i + 1)).gameObject.SetActive(false);
                    }
                    m_kFanPai.transform.FindChild("GameObject_JinBinPai/Sprite_Bantoudi").gameObject.SetActive(false);

                }
                else
                {
                    //弹出消费不足的提示框
                    UIMgr.instance.ShowToast(m_sStringTable.GetString(LocalStringIndex.MONEY_NOTENOUGH));
                    // A failed payment returns before the stage or reward queue changes, so the
                    // player can try again.
                    return;
                }
            }
            else    //点击的第三张牌 翻牌结束
            {
                return;
            }


            // The next server reward is consumed only after the click was accepted. When the queue
            // is empty, a warning is logged and no animation runs.
            RewardInfo rewardInfo = GetClickRewardInfo();
            
            if (rewardInfo == null)
            {
                DebugConsole.LogWarning("翻牌奖励信息获取失败！");
                return;
            }

            StartCoroutine(StartRotationEffect(go, true));
            StartCoroutine(ShowToastLater(0.3f, rewardInfo));
            UISprite itemSprite = go.transform.FindChild("Background_2/Sp_BG_item").GetComponent<UISprite>();
            UILabel label = go.transform.FindChild("Background_2/Label").GetComponent<UILabel>();
            SetRewardTypeICO(itemSprite, label, rewardInfo);

            // The other cards of the row turn half a second later, once this card's 0.2 s rotation
            // has finished.
            StartCoroutine(SetShowReward(0.5f, go));

            SentTurnCardMsg();
		}

        /// <summary>
        /// Turns the card in two 0.1 s halves: the back rotates 0 to 90 degrees and is hidden, then
        /// the front rotates 90 to 0. A new TweenRotation component is added on every call. The
        /// clicked card also gets a sound and the ShuaXin_01 effect. The town and retry buttons are
        /// enabled 0.1 s after each turn.
        /// </summary>
        private IEnumerator StartRotationEffect(GameObject go, bool flag)
        {
            var bg1 = go.transform.FindChild("Background_1").gameObject;
            var bg2 = go.transform.FindChild("Background_2").gameObject;

            TweenRotation tween1 = bg1.AddComponent<TweenRotation>();
            tween1.from = new Vector3(0, 0, 0);
            tween1.to = new Vector3(0, 90, 0);
            tween1.duration = 0.1f;
            tween1.PlayForward();

            yield return new WaitForSeconds(0.1f);

            bg1.SetActive(false);

            TweenRotation tween2 = bg2.AddComponent<TweenRotation>();
            tween2.from = new Vector3(0, 90, 0);
            tween2.to = new Vector3(0, 0, 0);
            tween2.duration = 0.1f;
            tween2.PlayForward();

            yield return new WaitForSeconds(0.1f);


            if (flag)
            {
                SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");
                go.transform.FindChild("ShuaXin_01").gameObject.SetActive(true);
            }

            StartCoroutine(SetButtonState2(0.1f, m_kRebornTown, "Background", true));
            StartCoroutine(SetButtonState2(0.1f, m_kZaiCiButton, "Background", true));
        }

        /// <summary>
        /// Draws a reward on a card face. The four currency types use the material atlas with a
        /// fixed icon and name, so the label reads like "金币x500". For any other type the type
        /// number itself is the item template id, which supplies the icon, name and atlas. A
        /// missing template logs a warning and returns before the sprite is set or shown.
        /// </summary>
        private void SetRewardTypeICO(UISprite itemSprite, UILabel countlab, RewardInfo nReward)
        {
            string szIconName = null;
            string szRewardName = null;
            itemSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
            switch((RewardType)nReward.RewardType)
            {
                case RewardType.MONEY:
                    szIconName = IconName.Money;
                    szRewardName = "金币";
                    break;
                case RewardType.SILVER:
                    szIconName = IconName.GraySilver;
                    szRewardName = "银元宝";
                    break;
                case RewardType.SKILLPOINT:
                    szIconName = IconName.SkillPoint;
                    szRewardName = "修为";
                    break;
                case RewardType.EXP:
                    szIconName = IconName.Exp;
                    szRewardName = "经验";
                    break;
            }
            if (szIconName != null && countlab != null)
            {
                countlab.text = szRewardName + "x" + nReward.Value;
            }

            // Only non-currency rewards reach this branch, so szIconName is still null here.
            if (szIconName == null)
            {
                Item rewardItem = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)nReward.RewardType);
                if(rewardItem == null)
                {
                    Debug.LogWarning("获取翻牌奖励物品出错 ID:" + (uint)nReward.RewardType);
                    return;
                }

                szIconName = rewardItem.GetAttribute(GlobalVars.ATTR_ICO).AttributeValue.AsString();
                szRewardName = rewardItem.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();

                countlab.text = szRewardName + "x" + nReward.Value;

                itemSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(rewardItem.GetAttribute(GlobalVars.ATTR_ATLAS).AttributeValue.AsString());
            }

            itemSprite.spriteName = szIconName;
            itemSprite.gameObject.SetActive(true);
        }

        //取出下一个翻牌奖励
        private RewardInfo GetClickRewardInfo()
        {
            if (m_cardItemList.Count <= 0) return null;
            RewardInfo info = m_cardItemList[0];
            m_cardItemList.RemoveAt(0);
            return info;
        }

        /// <summary>
        /// After the delay, reveals the cards the player did not pick in the row just resolved.
        /// Each one shows a random entry from the table's display list, and every displayed entry
        /// is removed so no two cards repeat it. Resolving the free row also enables the four paid
        /// cards and the return button. The stage flag is read after the wait, so it reflects the
        /// row handled by the triggering click.
        /// </summary>
        IEnumerator SetShowReward(float waitTime, GameObject go)
        {
            yield return new WaitForSeconds(waitTime);

            int nClickedIndex = int.Parse(go.transform.name.Substring(10));

            //获取副本索引
            DungeonRewardTable tbDungeonRewardTable = Singleton<DataTableMgr>.Instance.GetDataTable<DungeonRewardTable>(DataTableName.DUNGEON_REWARD_TABLE);
            TurnUpCardAwardTabel tbTurnUpCardAwardTable = Singleton<DataTableMgr>.Instance.GetDataTable<TurnUpCardAwardTabel>(DataTableName.TURN_UPCARD_AWARD_TABLE);
            uint uDungeonId = GameClient.Instance.p_kWorld.p_uWorldID;
            uint uDungeonLevel = tbDungeonRewardTable.GetDungeonLevel(uDungeonId);

            //需要翻牌的奖励列表
            List<TurnUpCardAwardInfo> reward = tbTurnUpCardAwardTable.GetTurnUpCardShowRewards(uDungeonLevel, m_cardProgress == CARDPROGRESS.SECOND);
            // A missing display list logs a warning. The other cards then stay face down.
            if (reward == null)
            {
                DebugConsole.LogWarning("翻牌配置表错误");
            }
            else if (m_cardProgress == CARDPROGRESS.SECOND)
            {
                // Walks columns 1 to 4 of the free row and skips the clicked column. It stops
                // early once the display list runs out.
                for (int i = 1; i < 5; i++)
                {
                    if (i == nClickedIndex) continue;

                    //随机获得显示奖励
                    if (reward.Count <= 0) break;
                    // The generator is reseeded from the list's hash code before each pick.
                    UnityEngine.Random.seed = reward.GetHashCode();
                    // The integer overload excludes its upper bound, so the index runs from 0 to
                    // Count - 2, and is 0 when a single entry remains.
                    int nRandom = UnityEngine.Random.Range(0, reward.Count - 1);

                    //设置显示奖励精灵
                    UISprite itemspr = m_cardItems[i - 1].GetComponent<UISprite>();
                    UILabel countlab = m_cardItems[i - 1].parent.FindChild("Label").GetComponent<UILabel>();
                    RewardInfo info = new RewardInfo();
                    info.RewardType = reward[nRandom].AwardType;
                    info.Value = UnityEngine.Random.Range(reward[nRandom].MinCount, reward[nRandom].MaxCount);
                    SetRewardTypeICO(itemspr, countlab, info);

                    //设置自身翻牌状态
                    m_cardToggleList[i - 1].collider.enabled = false;
                    m_cardToggleList[i - 1].transform.FindChild("Sprite_Zhedang").gameObject.SetActive(true);
                    reward.RemoveAt(nRandom);

                    // Index i + 3 is the paid card in the same column, so each revealed free
                    // column opens the card below it.
                    m_cardToggleList[i + 3].gameObject.collider.enabled = true;

                    StartCoroutine(StartRotationEffect(m_cardToggleList[i - 1].gameObject, false));
                }


                // The clicked column is handled here because the loop skipped it: its free card
                // stays locked and its paid card opens.
                m_cardToggleList[nClickedIndex - 1].gameObject.collider.enabled = false;
                m_cardToggleList[nClickedIndex + 3].gameObject.collider.enabled = true;

                //第一排翻牌完成 开启返回按钮
                m_FanPaiFanHuiButton.collider.enabled = true;

            }
            else
            {
                // Paid row: list indices 4 to 7, skipping the clicked column plus four. Nothing is
                // enabled afterwards, which ends flipping.
                for (int i = 5; i < 9; i++)
                {
                    if (i == nClickedIndex + 4) continue;

                    //随机获得显示奖励
                    if (reward.Count <= 0) break;
                    UnityEngine.Random.seed = reward.GetHashCode();
                    int nRandom = UnityEngine.Random.Range(0, reward.Count - 1);

                    //设置显示奖励精灵
                    UISprite itemspr = m_cardItems[i - 1].GetComponent<UISprite>();
                    UILabel countlab = m_cardItems[i - 1].parent.FindChild("Label").GetComponent<UILabel>();
                    RewardInfo info = new RewardInfo();
                    info.RewardType = reward[nRandom].AwardType;
                    info.Value = UnityEngine.Random.Range(reward[nRandom].MinCount, reward[nRandom].MaxCount);
                    SetRewardTypeICO(itemspr, countlab, info);

                    //设置自身翻牌状态
                    m_cardToggleList[i - 1].collider.enabled = false;
                    m_cardToggleList[i - 1].transform.FindChild("Sprite_Zhedang").gameObject.SetActive(true);
                    reward.RemoveAt(nRandom);

                    StartCoroutine(StartRotationEffect(m_cardToggleList[i - 1].gameObject, false ));
                }
            }

        }

        /// <summary>
        /// Shows the gain toast after the delay. Currency types take a localized name. Any other
        /// type is read as an item template id and uses the item's name. An unknown id only logs,
        /// and no toast appears.
        /// </summary>
        IEnumerator ShowToastLater(float fWaitTime, RewardInfo rInfo)
        {
            yield return new WaitForSeconds(fWaitTime);

            //弹出显示奖励
            int nRewardType = rInfo.RewardType;
            StringTable st = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            string sRewardTypeName = null;
            switch (nRewardType)
            {
                case (int)RewardType.MONEY:
                    sRewardTypeName = st.GetString(LocalStringIndex.STR_GLOBAL_COIN);
                    break;
                case (int)RewardType.SILVER:
                    sRewardTypeName = st.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
                    break;
                case (int)RewardType.SKILLPOINT:
                    sRewardTypeName = st.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
                    break;
                case (int)RewardType.EXP:
                    sRewardTypeName = st.GetString(LocalStringIndex.STR_GLOBAL_EXP);
                    break;

            }
            if (sRewardTypeName == null)
            {
                Item item = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)nRewardType);
                if (item == null)
                {
                    Debug.LogWarning("获取翻牌奖励物品出错 ID:" + (uint)nRewardType);
                }
                else
                {
                    sRewardTypeName = item.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();
                }
            }
            if (sRewardTypeName != null)
            {

                UIMgr.instance.ShowToast(string.Format(st.GetString(LocalStringIndex.GAIN_NOTICE_FORMAT), sRewardTypeName, rInfo.Value));
            }
        }

        /// <summary>
        /// Used twice: as the seconds before the countdown appears, and as the number it counts
        /// down from.
        /// </summary>
        private int COUND_DOWN_TIME = 5;

        /// <summary>
        /// 开始倒计时协程
        /// </summary>
        /// <param name="fStartTime">延迟开始的秒数</param>
        private void StartCountDown(float fStartTime)
        {
            StartCoroutine("RefreshCountDownLabel", fStartTime);
        }
        

        //终止倒计时协程
        private void StopCountDown()
        {
            StopCoroutine("RefreshCountDownLabel");
            m_lblCountDown.gameObject.SetActive(false);
        }

        //显示倒计时协程
        private IEnumerator RefreshCountDownLabel(float fStartTime)
        {
            yield return new WaitForSeconds(fStartTime);
            m_lblCountDown.text = COUND_DOWN_TIME.ToString();
            m_lblCountDown.gameObject.SetActive(true);

            int nCout = COUND_DOWN_TIME;
            while (nCout >= 0)
            {
                m_lblCountDown.text = nCout.ToString();
                yield return new WaitForSeconds(1f);
                nCout--;
            }
            Transform TurnCollider = m_kFanPai.transform.Find(string.Format("GameObject_MianFeiPai/Object_Pai1"));
            OnTurnUpCard(TurnCollider.gameObject);
	    }



        /// <summary>
        /// Started by every card click. After ten seconds it takes the town path of OnReturnTown.
        /// </summary>
        private IEnumerator AutoReturnTown()
        {
            yield return new WaitForSeconds(10f);
            OnReturnTown(null);
        }

		/// <summary>
		/// Immortal tree clear. param[1] holds the stars, [2] the money as UInt64, [4] the title
		/// level as int and [5] the title experience as uint. It prepares the values that
		/// SetTitleAndExp counts up from zero each frame, shows the current title icon and step,
		/// and shows the single middle button, usable after two seconds.
		/// </summary>
		public void ImmortalTreeChallengeResult(object[] param)
		{
			m_kSuccessPanel.gameObject.SetActive(false);

			Transform Node = m_kUIGameResult.transform.Find("Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong");

			Node.transform.Find("GameObject1/Label1").gameObject.SetActive(false);
			Node.transform.Find("GameObject2/Label1").gameObject.SetActive(false);
			
			mLblTreeMoney = Node.transform.Find("GameObject2/Label2").GetComponent<UILabel>();
			mLblTreeMoney.text = "+0";
			mImmortalTreeMoney = (UInt64)param[2];
			// Money counts at one three-hundredth per frame, with a floor of 1000. 900000 counts
			// 3000 per frame over 300 frames, and 120000 counts at the 1000 floor over 120 frames.
			mImmortalTreeMoneyCountSpeed = mImmortalTreeMoney / 300;
			mImmortalTreeMoneyCountSpeed = mImmortalTreeMoneyCountSpeed > 1000 ? mImmortalTreeMoneyCountSpeed : 1000;
			mCountingTreeMoney = 0;

			m_StarNum = (uint)param[1];
			ImmortalTreeDataTable tbImmortalTreeData = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
			// The title experience reward comes from the star count via the immortal tree table.
			mImmortalTreeReward = tbImmortalTreeData.GetAwardUponStar(Convert.ToInt32(param[1]));
			var lblGoldCoin = Node.transform.Find("GameObject1/Label2").GetComponent<UILabel>();
			lblGoldCoin.text = "+0";
			mCountingTreeReward = 0;
			lblGoldCoin.gameObject.SetActive(true);

			mTitleLevel = (int)param[4];
			mTitleExp = (uint)param[5];

			PlayerTitleTable playerTitleTable = Singleton<DataTableMgr>.Instance.GetDataTable<PlayerTitleTable>(DataTableName.PLAYER_TITLE_TABLE);
			PlayerTitle playerTitle = playerTitleTable.GetTitleByLevel((uint)mTitleLevel);
			var uiSprite = Node.transform.Find("GameObject1/Sprite_Di").GetComponent<UISprite>();
			uiSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			uiSprite.spriteName = playerTitle.Icon;
			uiSprite.transform.Find("Label").GetComponent<UILabel>().text = playerTitle.Step;

			PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS);

			ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_IMMORTAL_TREE, DUNGEON_STATE.SUCCESS, true);
			StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_REWARD));

			ShowFunButton(0.2f, true);
			StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));

			ShowStar();

			//两秒后开放返回主城按钮
			StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));
		}

		/// <summary>
		/// Called every frame in the immortal tree dungeon. It adds one step of title experience
		/// and one step of money until both reach their totals, then enables the middle button. A
		/// mouse press raises both steps to the full totals, so the next frame finishes the count.
		/// </summary>
		private void SetTitleAndExp()
		{
			if (mCountingTreeReward >= mImmortalTreeReward && mCountingTreeMoney >= mImmortalTreeMoney)
			{
				StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", true));
				return;
			}

			if (Input.GetMouseButtonDown(0))
			{
				mImmortalTreeMoneyCountSpeed = mImmortalTreeMoney;
				mImmortalTreeRewardCountSpeed = mImmortalTreeReward;
			}

			if (mCountingTreeReward < mImmortalTreeReward)
			{
				Transform tNode = m_kUIGameResult.transform.Find("Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong");
				

				PlayerTitleTable playerTitleTable = Singleton<DataTableMgr>.Instance.GetDataTable<PlayerTitleTable>(DataTableName.PLAYER_TITLE_TABLE);
				PlayerTitle playerTitle = playerTitleTable.GetTitleByLevel((uint)mTitleLevel);

				// The step is the remaining reward or the speed, whichever is smaller, so the
				// count never passes the total.
				var reward = (uint)Mathf.Min((int)(mImmortalTreeReward - mCountingTreeReward), (int)mImmortalTreeRewardCountSpeed);
				mTitleExp += reward;
				mCountingTreeReward += reward;
				mCountingTreeReward = mCountingTreeReward < mImmortalTreeReward ? mCountingTreeReward : mImmortalTreeReward;

				// At the top title level, experience is held at that level's threshold and the bar
				// below is drawn full.
				if (mTitleLevel == playerTitleTable.GetMaxLevel())
				{
					mTitleExp = playerTitle.ReputationExp;
				}
				else if (mTitleExp >= playerTitleTable.GetTitleByLevel((uint)(mTitleLevel + 1)).ReputationExp)
				{
					++mTitleLevel;
					playerTitle = playerTitleTable.GetTitleByLevel((uint)mTitleLevel);

					PlayerTitleTable playerTitleTable2 = Singleton<DataTableMgr>.Instance.GetDataTable<PlayerTitleTable>(DataTableName.PLAYER_TITLE_TABLE);
					PlayerTitle playerTitle2 = playerTitleTable2.GetTitleByLevel((uint)mTitleLevel);
					var uiSprite = tNode.transform.Find("GameObject1/Sprite_Di").GetComponent<UISprite>();
					uiSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
					uiSprite.spriteName = playerTitle2.Icon;
					uiSprite.transform.Find("Label").GetComponent<UILabel>().text = playerTitle2.Step;
				}

				tNode.transform.Find("GameObject1/Label2").GetComponent<UILabel>().text = "+" + mCountingTreeReward;
			
				if (mTitleLevel == playerTitleTable.GetMaxLevel())
				{
					tNode.transform.Find("GameObject1/Progress Bar").GetComponent<UISlider>().value = 1;
				}
				else
				{
					// Progress within the level: thresholds 1000 and 2000 with 1500 experience
					// give 0.5.
					tNode.transform.Find("GameObject1/Progress Bar").GetComponent<UISlider>().value = ((float)mTitleExp - (float)playerTitle.ReputationExp) /
					                                                                                  (float)(playerTitleTable.GetTitleByLevel((uint)(mTitleLevel + 1)).ReputationExp - playerTitle.ReputationExp);
				}
			}

			if (mCountingTreeMoney < mImmortalTreeMoney)
			{
				// Once the money total is reached, the value is clamped to it.
				mCountingTreeMoney += mImmortalTreeMoneyCountSpeed;

				mCountingTreeMoney = mCountingTreeMoney < mImmortalTreeMoney ? mCountingTreeMoney : mImmortalTreeMoney;

				mLblTreeMoney.text = "+" + mCountingTreeMoney;
			}
		}

        // 显示失败挑战魔神按钮
        public void FailedChallengeMagicGhost()
        {
			GodTable tbGod = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			PlayEffect(DUNGEON_EFFECT_TYPE.NONE);
			m_kDungeonPanel.gameObject.SetActive(false);

			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
			{
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED, 0.2f));
				ShowFunButton(0.5f, true);
				SoundManager.instance.PlaySoundEffect("FuBenshibai");
			}
			else if (GameClient.Instance.p_kWorld.p_uWorldID == tbGod.ChallengeDungeonID)
			{
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.NONE, false);
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED, 0.2f));
				ShowFunButton(0.5f, true);
				// The demon branch has no FAILED case, so this call only plays the failure sound.
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.FAILED, true);
			}

			//2秒后显示魔界单个按钮
			StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));
        }

        // 显示通关魔神按钮
		public void WonChallengeMagicGhost(S2C_DungeonFinsh kDungeonFinishMsg)
		{
            GodTable tbGod = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			PlayEffect(DUNGEON_EFFECT_TYPE.NONE);
			m_kDungeonPanel.gameObject.SetActive(false);

			Transform NodeItem = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Tiaozhan/GameObject1");

			UISprite kItemBackground = NodeItem.FindChild("GameObject1/Sprite_Kuang").GetComponent<UISprite>();
			UISprite kItemIcon = NodeItem.FindChild("GameObject1/Sprite_Touxiang").GetComponent<UISprite>();
			UILabel kItemName = NodeItem.FindChild("GameObject1/Label_Name").GetComponent<UILabel>();
			UILabel kFragmentNum = NodeItem.FindChild("Sprite_Di/Label2").GetComponent<UILabel>();
            
            UISprite[] uiSprites = NodeItem.FindChild("GameObject1").GetComponentsInChildren<UISprite>(true);

            UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            for (int i = 0; i < uiSprites.Length; ++i)
            {
                uiSprites[i].atlas = atlas;
            }

            NodeItem.FindChild("GameObject1/Label_Lv").gameObject.SetActive(false);
            NodeItem.FindChild("GameObject1/Sprite_Dengjidi").gameObject.SetActive(false);

			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
			{
				Item kItem = null;
				// When the item list is empty or the template is unknown, no card is shown, but
				// the banners still play.
				if (kDungeonFinishMsg.itemlist.Count > 0)
				{
					kItem = Singleton<ItemFactory>.Instance.GetItemTemplet(kDungeonFinishMsg.itemlist[0].ID);
				}

				if (kItem != null)
				{
					Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(kItemIcon, kItemBackground, kItem);
					kItemName.text = kItem.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();
					NodeItem.FindChild("Sprite_Di/Label1").gameObject.SetActive(false);
					kFragmentNum.text = string.Empty;
					NodeItem.gameObject.SetActive(true);

					SoundManager.instance.PlaySoundEffect("Win");
				}

				PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS, 0.2f);
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_SUCCESS, 0.2f));
				ShowFunButton(0f, true);
			}
			else if (GameClient.Instance.p_kWorld.p_uWorldID == tbGod.ChallengeDungeonID)
			{
				Item kFragment = null;
				uint uFragmentID = 0;
				uint uFragmentNum = 1;
				// The first known item sets the fragment id. Later entries with the same id
				// overwrite the count, so the last such entry's count is shown.
				for (int i = 0; i < kDungeonFinishMsg.itemlist.Count; ++i)
				{
					Item kItem = Singleton<ItemFactory>.Instance.GetItemTemplet(kDungeonFinishMsg.itemlist[i].ID);
					if (kItem == null) continue;

					if (uFragmentID == 0 || uFragmentID == kItem.ID)
					{
						uFragmentID = kItem.ID;
						kFragment = kItem;
						uFragmentNum = kDungeonFinishMsg.itemlist[i].Count;
					}
				}

                // 显示奖励      
                uint uFragID = 0;
				// Finds the fragment-table key whose fragment id matches. That key is the item
				// created for the icon and name, and it stays 0 if nothing matches.
				foreach (var item in tbGod.FragmentList)
				{
					if (item.Value.mFragmentID == kFragment.ID)
					{
						uFragID = item.Key;
						break;
					}
				}
				Item kItemDemon = Singleton<ItemFactory>.Instance.CreateItem(uFragID);
				kItemBackground.spriteName = "zw_jl_wupinkuang_6";
				
				Singleton<UIAuxiliaryFunction>.Instance.SetDemonCardIconAndQualityBox(kItemIcon, kItemBackground, kItemDemon);
				kItemName.text = kItemDemon.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();
				kFragmentNum.text = "X" + uFragmentNum;
				// The challenge node is hidden first and shown by the SUCCESS call below, which
				// also plays the win sound.
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.NONE, false);

				PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS, 0.2f);
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_SUCCESS, 0.2f));
				ShowFunButton(0f, true);
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.SUCCESS, true);
			}

			StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));
		}

		// 活动中复活
		public void RebornInActivity()
		{
			m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
			m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
			m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").gameObject.SetActive(true);
			m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai/Label").gameObject.GetComponent<UILabel>().text = string.Format(m_sStringTable.GetString("EXTRACT_LIFE_TIMES"), GameClient.Instance.p_kWorld.uReborn);
			m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").localPosition = new Vector3(0, -80, 0);
			m_kDungeonPanel.gameObject.SetActive(true);

			ShowFunButton(0.5f, false);
			StartCoroutine(SetButtonState(0f, m_LeftButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(0f, m_RightButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(2f, m_LeftButton.gameObject, "Background", true));
			StartCoroutine(SetButtonState(2f, m_RightButton.gameObject, "Background", true));
			GameClient.Instance.p_kWorld.uReborn--;
		}

		// 魔界复活
		public void RebornInChallengeMagicGhost()
		{
            GodTable tbGod = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			m_kDungeonPanel.gameObject.SetActive(false);

			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
			{
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));
				ShowFunButton(0.5f, false);
			}
			else if (GameClient.Instance.p_kWorld.p_uWorldID == tbGod.ChallengeDungeonID)
			{
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.NONE, false);
				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));
				ShowFunButton(0.5f, false);
				// The demon branch has no REBORN case, so this call changes no panel.
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.REBORN, true);
			}

			StartCoroutine(SetButtonState(0f, m_LeftButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(0f, m_RightButton.gameObject, "Background", false));
			StartCoroutine(SetButtonState(2f, m_LeftButton.gameObject, "Background", true));
			StartCoroutine(SetButtonState(2f, m_RightButton.gameObject, "Background", true));
		}

        /// <summary>
        /// The first call loads the result prefab under m_EffectRoot. The load callback hides every
        /// child of the new effect before applying deType, so no banner starts on. Later calls
        /// apply deType to the existing child 0.
        /// </summary>
        private void PlayEffect(DUNGEON_EFFECT_TYPE deType, float fHeightOffset = 0f)
        {
            if (m_EffectRoot.childCount <= 0)
            {
                LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
                {
                    
                    for (int i = 0; i < go.transform.childCount; ++i)
                    {
                        go.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    LoadEffectAndPlay(deType, go, fHeightOffset);
                });
            }
            else
            {
                LoadEffectAndPlay(deType, m_EffectRoot.GetChild(0).gameObject, fHeightOffset);
            }

        }

        /// <summary>
        /// Sets the effect's local y to fHeightOffset, replacing the previous value, activates it
        /// and switches on the banner for deType. Banners from earlier calls stay on until a NONE
        /// call.
        /// </summary>
        private void LoadEffectAndPlay(DUNGEON_EFFECT_TYPE deType, GameObject go, float fHeightOffset)
        {
            Vector3 vPos = go.transform.localPosition;
            go.transform.localPosition = new Vector3(vPos.x, fHeightOffset, vPos.z);
            go.SetActive(true);
            switch (deType)
            {

                case DUNGEON_EFFECT_TYPE.EFFECT_FAILED:
                    go.transform.FindChild("shibai").gameObject.SetActive(true);
                    break;
                case DUNGEON_EFFECT_TYPE.EFFECT_PASS:
                    go.transform.FindChild("tongguan").gameObject.SetActive(true);
                    break;
                case DUNGEON_EFFECT_TYPE.EFFECT_SUCCESS:
                    go.transform.FindChild("tongguan_01").gameObject.SetActive(true);
                    break;
                case DUNGEON_EFFECT_TYPE.EFFECT_SHENGLI:
                    go.transform.FindChild("tongguan_03").gameObject.SetActive(true);
                    break;
                case DUNGEON_EFFECT_TYPE.EFFECT_REWARD:
                    go.transform.FindChild("tongguan_02").gameObject.SetActive(true);
                    break;
                case DUNGEON_EFFECT_TYPE.EFFECT_PASSTIME:
                    {
                        
                        // Whole seconds split into minutes and seconds. 125.7 s gives 2:05, drawn
                        // as the digits 0, 2, 0, 5.
                        uint timeTotal = (uint)m_FinishedTime;
                        uint tMinute = timeTotal / 60;      //获取通关分钟
                        uint tSecond = timeTotal % 60;      //获取通关秒

                        go.transform.FindChild("tongguan_04/ShuZi_01").GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", GetPassTimeOffset(tMinute / 10));
                        go.transform.FindChild("tongguan_04/ShuZi_02").GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", GetPassTimeOffset(tMinute % 10));
                        go.transform.FindChild("tongguan_04/ShuZi_03").GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", GetPassTimeOffset(tSecond / 10));
                        go.transform.FindChild("tongguan_04/ShuZi_04").GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", GetPassTimeOffset(tSecond % 10));

                        go.transform.FindChild("tongguan_04").gameObject.SetActive(true);
                    }
                    break;
            }

            // Deactivating every child of the root also hides this effect. The named banners are
            // switched off so the next activation starts blank. Star nodes and the chain are
            // hidden too.
            if (deType == DUNGEON_EFFECT_TYPE.NONE)
            {
                for (int i = 0; i < m_EffectRoot.childCount; ++i)
                {
                    m_EffectRoot.GetChild(i).gameObject.SetActive(false);
                }
                go.transform.FindChild("shibai").gameObject.SetActive(false);
                go.transform.FindChild("tongguan").gameObject.SetActive(false);
                go.transform.FindChild("tongguan_01").gameObject.SetActive(false);
                go.transform.FindChild("tongguan_02").gameObject.SetActive(false);
                go.transform.FindChild("tongguan_04").gameObject.SetActive(false);


                if (m_EffectXingXing.childCount > 0)
                {
                    Transform trNor = m_EffectXingXing.GetChild(0);
                    trNor.FindChild("XingXing_001").gameObject.SetActive(false);
                    trNor.FindChild("XingXing_002").gameObject.SetActive(false);
                    trNor.FindChild("XingXing_003").gameObject.SetActive(false);
                }

                ShowChain(false);
            }
        }

        /// <summary>
        /// Maps a digit to a texture offset on a sheet of five columns, each 0.2 wide. Digits 0 to
        /// 4 use v 0.5 and 5 to 9 use v 0. Digit 7 gives (0.4, 0).
        /// </summary>
        private Vector2 GetPassTimeOffset(uint uNum)
        {
            if (uNum < 5)
            {
                return new Vector2(uNum * 0.2f, 0.5f);
            }
            else
            {
                return new Vector2(uNum % 5 * 0.2f, 0.0f);
            }
        }

        /// <summary>
        /// Waits, then calls PlayEffect with the same arguments.
        /// </summary>
        private IEnumerator PlayEffectLater(float fWaitTime, DUNGEON_EFFECT_TYPE deType, float fHeightOffset = 0f)
        {
            yield return new WaitForSeconds(fWaitTime);
            PlayEffect(deType, fHeightOffset);
        }

        /// <summary>
        /// Loads the star prefab under its parent after the delay. LoadStarEffectFinish receives
        /// the loaded object.
        /// </summary>
        private IEnumerator ShowStarEffect(float fWaitTime, uint nStarNum)
        {
            yield return new WaitForSeconds(fWaitTime);
            LoadEffect(EFFECT_XINGXING_PATH, m_EffectXingXing.gameObject, this.LoadStarEffectFinish);
        }

        /// <summary>
        /// Shows only the star node that matches m_StarNum, so 0 stars show none. It plays one star
        /// sound per star 0.4 s apart: three stars sound at 0, 0.4 and 0.8 s.
        /// </summary>
        private void LoadStarEffectFinish(GameObject go)
        {
            go.transform.localScale = Vector3.one;
            go.SetActive(true);

            go.transform.FindChild("XingXing_001").gameObject.SetActive(m_StarNum == 1);
            go.transform.FindChild("XingXing_002").gameObject.SetActive(m_StarNum == 2);
            go.transform.FindChild("XingXing_003").gameObject.SetActive(m_StarNum == 3);

            for (int i = 0; i < m_StarNum; ++i)
            {
                StartCoroutine(DelayPlaySoundEffect(i * 0.4f, "AwardStarSound" + (i + 1)));
            }
        }

        private IEnumerator DelayPlaySoundEffect(float fWaitTime, string strSoundName)
        {
            yield return new WaitForSeconds(fWaitTime);
            SoundManager.instance.PlaySoundEffect(strSoundName);
        }

        //按钮显示，单个还是全部
        private void ShowFunButton(float fWaitTime,bool isSingleButton)
        {
            StartCoroutine(ShowFunButtonLater(fWaitTime,isSingleButton));
        }

        private IEnumerator ShowFunButtonLater(float fWaitTime, bool isSingleButton)
        {
            yield return new WaitForSeconds(fWaitTime);
            m_MiddleButton.gameObject.SetActive(isSingleButton);
            m_LeftButton.gameObject.SetActive(!isSingleButton);
            m_RightButton.gameObject.SetActive(!isSingleButton);
        }

        //锁链开关
        private void ShowChain(bool isShow)
        {
            m_EffectSuoLian.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Plays the win or failure sound for SUCCESS or FAILED first. It then toggles the node
        /// that belongs to drType and dState. The zombie counter and activity types do not toggle a
        /// node: they load the result effect and raise it by their own offset, 0.3, 0.2 or 0.4.
        /// </summary>
        private void ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE drType, DUNGEON_STATE dState, bool isShow)
        {

            if (dState == DUNGEON_STATE.SUCCESS)
            {
                SoundManager.instance.PlaySoundEffect("Win");
            }
            else if (dState == DUNGEON_STATE.FAILED)
            {
                SoundManager.instance.PlaySoundEffect("FuBenshibai");
            }

            //设置点亮状态
            if (drType == DUNGEON_RESULT_TYPE.DUNGEON_STARNARD)
            {
                if (dState == DUNGEON_STATE.SUCCESS)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(isShow);
                }
                else if (dState == DUNGEON_STATE.FAILED)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").gameObject.SetActive(isShow);
                }
                else if (dState == DUNGEON_STATE.REBORN)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(isShow);
                }
                else if (dState == DUNGEON_STATE.NONE)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").gameObject.SetActive(false);
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
                }
            }
            else if (drType == DUNGEON_RESULT_TYPE.DUNGEON_MAGIC_GOHOST)
            {
            }
            else if (drType == DUNGEON_RESULT_TYPE.DUNGEON_DEMON)
            {
                if (dState == DUNGEON_STATE.SUCCESS)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Tiaozhan/GameObject1").gameObject.SetActive(isShow);
                }
                else if (dState == DUNGEON_STATE.NONE)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Tiaozhan/GameObject1").gameObject.SetActive(false);
                }
            }
            else if (drType == DUNGEON_RESULT_TYPE.DUNGEON_IMMORTAL_TREE)
            {
                if (dState == DUNGEON_STATE.SUCCESS)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong").gameObject.SetActive(isShow);
                }
                else if (dState == DUNGEON_STATE.NONE)
                {
                    m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
                }
            }
            else if (drType == DUNGEON_RESULT_TYPE.DUNGEON_GU_CHEN)
            {
                if (dState == DUNGEON_STATE.SUCCESS)
                {
                    LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
                    {
								go.SetActive(true);
								Vector3 vPos = go.transform.localPosition;
								go.transform.localPosition = new Vector3(vPos.x, vPos.y + 0.3f, vPos.z);
								go.transform.FindChild("tongguan").gameObject.SetActive(true);
								go.transform.FindChild("tongguan_02").gameObject.SetActive(true);
                    });
                }
                else if (dState == DUNGEON_STATE.FAILED)
                {
                    LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
                    {
                        go.SetActive(true);
                        Vector3 vPos = go.transform.localPosition;
                        go.transform.localPosition = new Vector3(vPos.x, vPos.y + 0.2f, vPos.z);
                        go.transform.FindChild("shibai").gameObject.SetActive(true);
                    });
                }
            }
            else if (drType == DUNGEON_RESULT_TYPE.DUNGEON_ACTIVITY)
            {
                if (dState == DUNGEON_STATE.SUCCESS)
                {
                    LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
                    {
                        go.SetActive(true);
                        Vector3 vPos = go.transform.localPosition;
                        go.transform.localPosition = new Vector3(vPos.x, vPos.y + 0.4f, vPos.z);
                        go.transform.FindChild("tongguan").gameObject.SetActive(true);
                        go.transform.FindChild("tongguan_02").gameObject.SetActive(true);
                    });
                }
                else if (dState == DUNGEON_STATE.FAILED)
                {
                    LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
                    {
                        go.SetActive(true);
                        go.transform.FindChild("shibai").gameObject.SetActive(true);
                        go.transform.FindChild("tongguan").gameObject.SetActive(false);
                    });
                    // An activity failure also hides the standard panel and shows the middle
                    // button directly, without a delay.
                    m_kDungeonPanel.gameObject.SetActive(false);
                    m_MiddleButton.gameObject.SetActive(true);
                }
            }
        }




        //副本结算按键
        private IEnumerator SetButtonState(float fWaitTime, GameObject button, string backGroundName, bool isActive)
        {
            yield return new WaitForSeconds(fWaitTime);
            //获取按键精灵
            UISprite sprite = null;
            if (!string.IsNullOrEmpty(backGroundName))
            {
                sprite = button.transform.FindChild(backGroundName).GetComponent<UISprite>();
            }
            if (sprite != null)
            {
                button.collider.enabled = isActive;
                if (isActive)
                {
                    sprite.color = ButtonBackgroundColor.DeepBlue;
                }
                else
                {
                    sprite.color = ButtonBackgroundColor.Gray;
                }
            }
        }

        //设置按钮状态
        private IEnumerator SetButtonState2(float fWaitTime, GameObject button, string backGroundName, bool isActive)
        {
            yield return new WaitForSeconds(fWaitTime);
            //获取按键精灵
            UISprite sprite = null;
            if (!string.IsNullOrEmpty(backGroundName))
            {
                sprite = button.transform.FindChild(backGroundName).GetComponent<UISprite>();
            }
            if (sprite != null)
            {
                button.collider.enabled = isActive;
                if (isActive)
                {
                    sprite.color = Color.white;
                }
                else
                {
                    sprite.color = Color.gray;
                }
            }
        }

        /// <summary>
        /// Item tip for activity reward slots whose names were set to the item id. The secret
        /// space, escort and zombie counter dungeons use Panel_Tips2 placed to the slot's right, at
        /// width minus 14. Other worlds use Panel_Tips placed 160 above. The name is wrapped in the
        /// quality colour tag and closed with "[-]". The tip is reparented under the slot's parent.
        /// </summary>
        private void OnClickItem(GameObject go)
        {
			Transform goTip = null;
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID
				|| GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID
                || GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID)
			{
				goTip = GetNodeInUniqueLeafNodeName("Panel_Tips2");
			}
			else
			{
				goTip = GetNodeInUniqueLeafNodeName("Panel_Tips");
			}

			goTip.gameObject.SetActive(true);

			uint uItemID = uint.Parse(go.name);
			Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(uItemID);
			string strItemName = item.GetAttribute(GlobalVars.ATTR_NAME).AttributeValue.AsString();
			string strItemDetail = item.GetAttribute(GlobalVars.ATTR_ITEMTIPS1).AttributeValue.AsString();
			uint uQuality = item.GetAttribute(GlobalVars.ATTR_ITEMCOLOR).AttributeValue.AsUInt();
			// The item's colour attribute is cast to LabelColor to get the tag string.
			string sQualityColor = LabelColorType.GetLabelColorValue((LabelColor)uQuality);
			strItemName = sQualityColor + strItemName + "[-]";

			if (item.GetAttribute(GlobalVars.ATTR_ITEMTIPS2) != null)
			{
				strItemDetail += "\n" + item.GetAttribute(GlobalVars.ATTR_ITEMTIPS2).AttributeValue.AsString();
			}

			GetNodeInUniqueLeafNodeName(goTip, "Label_Name").GetComponent<UILabel>().text = strItemName;
			GetNodeInUniqueLeafNodeName(goTip, "Label_Tips").GetComponent<UILabel>().text = strItemDetail;



			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID
				|| GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID
                || GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID)
			{
				Vector3 vOrginalPos = go.transform.localPosition;
                var uiWidget = go.GetComponent<UISprite>();
				goTip.localPosition = new Vector3(vOrginalPos.x + uiWidget.width-14, vOrginalPos.y, 0);
				goTip.parent = go.transform.parent;
			}
			else
			{
				Vector3 vOrginalPos = go.transform.localPosition;
				goTip.localPosition = new Vector3(vOrginalPos.x, vOrginalPos.y + 160, 0);
				goTip.parent = go.transform.parent;
			}
        }

        //点击屏幕其它位置时关闭提示框
        private void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && transform != null)
            {
                bool bIsChild = kGameObject.transform.IsChildOf(m_kPanelTips);
                bool bIsSelf = kGameObject == m_kPanelTips.gameObject;
                if (!bIsChild && !bIsSelf)
                {
                    m_kPanelTips.gameObject.SetActive(false);
                    Transform tips = transform.FindChild("Camera/Anchor/Panel/Panel_Tips");
                    if (tips != null)
                    {
                        tips.gameObject.SetActive(false);
                    }
                }

                bIsChild = kGameObject.transform.IsChildOf(m_kPanelTips2);
                bIsSelf = kGameObject == m_kPanelTips2.gameObject;
                if (!bIsChild && !bIsSelf)
                {
                    m_kPanelTips2.gameObject.SetActive(false);
                    Transform tips2 = transform.FindChild("Camera/Anchor/Panel/Panel_Tips2");
                    if (tips2 != null)
                    {
                        tips2.gameObject.SetActive(false);
                    }
                }
            }
        }


		/// <summary>
		/// Secret space result. param is a flat list of id and count pairs. It shows the single
		/// button and the wave progress as "n/5", then centers the first param.Length / 2 of four
		/// slots. Id 1 draws the coin icon and id 4 the exp icon. Any other id is an item template
		/// and becomes a clickable slot. For {1, 500, 4, 200} the slots show the coin with 500 and
		/// the exp icon with 200.
		/// </summary>
		public void SecretSpaceResult(object[] param)
		{
			Transform NodeMiddelBtn = GetNodeInUniqueLeafNodeName("Button_Zhong");
			NodeMiddelBtn.gameObject.SetActive(true);

			m_kDungeonPanel.gameObject.SetActive(false);

			Transform Node = GetNodeInUniqueLeafNodeName("Panel_MiJing/GameObject1");
			Node.gameObject.SetActive(true);
			
			ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_ACTIVITY, DUNGEON_STATE.SUCCESS, true);

			Transform NodeLabel = GetNodeInUniqueLeafNodeName(Node, "Label_Jindu");
			UILabel label = NodeLabel.GetComponent<UILabel>();

            SecretSpaceActivity activity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
			label.text = string.Format("{0:D}/5", activity.m_nWaveTimes);

			for (int i = 1; i <= 4; ++i)
			{
				Transform tmpNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", i));
				tmpNode.gameObject.SetActive(false);
			}

			List<GameObject> itemList = new List<GameObject>();

			for (int i = 1; i <= 4; ++i)
			{
				Transform tmpNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", i));

				if (i <= param.Length / 2)
				{
					itemList.Add(tmpNode.gameObject);
				}
			}
			SetRewardCenterPosition(itemList);


			int j = 1;
			// j advances in the loop header, so a skipped unknown item still uses up its slot,
			// which stays hidden.
			for (int i = 0; i < param.Length; i += 2, ++j)
			{
				Transform ItemNode = null;
				uint Id = (uint)param[i];

                string sItemIcon = string.Empty;

				ItemNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", j));

                UISprite itemBackGround = ItemNode.FindChild("Sprite_Kuang").GetComponent<UISprite>() as UISprite;
			    // Every slot starts with the white quality box. Items then replace it with their
			    // own quality box.
			    itemBackGround.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                if (Id == 1)
                {
                    ItemNode.GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    sItemIcon = IconName.Money;
				}
				else if (Id == 4)
				{
					ItemNode.GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
					sItemIcon = IconName.Exp;
				}
				else
				{
					Item getItems = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)param[i]);
					if (getItems == null)
						continue;
					ItemNode.GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(getItems.GetAttribute(GlobalVars.ATTR_ATLAS).AttributeValue.AsString());

					if (ItemNode == null)
					{
						Debug.Log(string.Format("获取奖励节点异常"));
						continue;
					}

					ItemNode.name = getItems.ID.ToString();

                    sItemIcon = getItems.GetAttribute(GlobalVars.ATTR_ICO).AttributeValue.AsString();
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(ItemNode.GetComponent<UISprite>(), itemBackGround, getItems);
					UIEventListener.Get(ItemNode.gameObject).onClick = OnClickItem;
				}

				ItemNode.gameObject.SetActive(true);
                UISprite uiTexture = ItemNode.GetComponent<UISprite>() as UISprite;
                uiTexture.spriteName = sItemIcon;

                UILabel Num = GetNodeInUniqueLeafNodeName(ItemNode, "Label").GetComponent<UILabel>();
                uint uNum = (uint)param[i + 1];
                Num.text = MiscUtils.ProduceLargeNumberString(uNum);
			}
		}



        public void LoseActivity()
        {
            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_ACTIVITY, DUNGEON_STATE.FAILED, true);

            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));

            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
            m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai")).gameObject.SetActive(true);
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").localPosition = new Vector3(0, -80, 0);
            m_kDungeonPanel.gameObject.SetActive(true);
        }

		/// <summary>
		/// Escort result, decided by the activity's success flag. On success, reward pairs fill up
		/// to four clickable slots as in the secret space, and the cart's remaining HP is shown. On
		/// failure, the standard failure panel appears at y = -80 after the failure sound, with the
		/// banner half a second later.
		/// </summary>
		public void EscortResult(object[] param)
		{
			Transform NodeMiddelBtn = GetNodeInUniqueLeafNodeName("Button_Zhong");
			NodeMiddelBtn.gameObject.SetActive(true);

			m_kDungeonPanel.gameObject.SetActive(false);

			EscortActivity activity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.Escort) as EscortActivity;
			bool bSuccess = activity.m_bSuccess;

			if (bSuccess)
			{
				Transform Node = GetNodeInUniqueLeafNodeName("Panel_Yabiao/GameObject1");
				Node.gameObject.SetActive(true);
				
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_ACTIVITY, DUNGEON_STATE.SUCCESS, true);

				for (int i = 1; i <= 4; ++i)
				{
					Transform tmpNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", i));
					tmpNode.gameObject.SetActive(false);

					UIEventListener.Get(tmpNode.gameObject).onClick = OnClickItem;
				}

				List<GameObject> itemList = new List<GameObject>();

				for (int i = 1; i <= 4; ++i)
				{
					Transform tmpNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", i));

					if (i <= param.Length / 2)
					{
						itemList.Add(tmpNode.gameObject);
					}
				}
                SetRewardCenterPosition(itemList);

				int j = 1;
				for (int i = 0; i < param.Length; i += 2)
				{
					Item getItems = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)param[i]);
					Transform ItemNode = null;

					ItemNode = GetNodeInUniqueLeafNodeName(Node, string.Format("Sprite_Wupindi{0:D}", j));
					++j;

					if (ItemNode == null)
					{
						Debug.Log(string.Format("获取奖励节点异常"));
						continue;
					}

					ItemNode.gameObject.SetActive(true);
					ItemNode.name = getItems.ID.ToString();

					UISprite uiTexture = ItemNode.GetComponent<UISprite>() as UISprite;
					UISprite itemBackGround = GetNodeInUniqueLeafNodeName(ItemNode, "Sprite_Kuang").GetComponent<UISprite>() as UISprite;

                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(uiTexture, itemBackGround, getItems);

					UILabel Num = GetNodeInUniqueLeafNodeName(ItemNode, "Label").GetComponent<UILabel>();
					uint uNum = (uint)param[i + 1];
					Num.text = MiscUtils.ProduceLargeNumberString(uNum);
				}

				Transform NodeBiaoChe = GetNodeInUniqueLeafNodeName(Node, "Label_Biaoche ");
				NodeBiaoChe.gameObject.SetActive(true);

				ActivityMonster mMonster = activity.m_kCargoEntity as ActivityMonster;
				// HP is shown as a whole percent, truncated. 37.5 % shows 37, and anything under 1
				// % is raised to 1.
				uint uPercent = (uint)((mMonster.m_fHP / mMonster.p_fMaxHP) * 100);
				if (uPercent == 0)
				{
					uPercent = 1;
				}
				NodeBiaoChe.GetComponent<UILabel>().text = string.Format("镖车剩余血量:{0:D}%", uPercent);
			}
			else
			{
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_ACTIVITY, DUNGEON_STATE.FAILED, true);

				StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));

				m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
				m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
				m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai")).gameObject.SetActive(true);
				m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").localPosition = new Vector3(0, -80, 0);
				m_kDungeonPanel.gameObject.SetActive(true);
			}
		}

        /// <summary>
        /// Zombie counter loss: the single button and the failure effect, without the standard
        /// panel.
        /// </summary>
        public void ZombieCounterLoseResult()
        {
            Transform NodeMiddelBtn = GetNodeInUniqueLeafNodeName("Button_Zhong");
            NodeMiddelBtn.gameObject.SetActive(true);

            m_kDungeonPanel.gameObject.SetActive(false);

            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_GU_CHEN, DUNGEON_STATE.FAILED, true);
        }

        /// <summary>
        /// Zombie counter result. It counts as a win when fewer zombies survive than the activity's
        /// loss threshold. param is a flat list of triples (id, count, type): type 1 fills item
        /// slots from 1 upward, type 2 fills the gold slot starting at 4, and other types are
        /// logged and skipped. Kills are total zombies minus survivors, shown with the survivors
        /// and the score.
        /// </summary>
        public void ZombieCounterAttackResult(object[] param)
        {
            Transform NodeMiddelBtn = GetNodeInUniqueLeafNodeName("Button_Zhong");
            NodeMiddelBtn.gameObject.SetActive(true);

            m_kDungeonPanel.gameObject.SetActive(false);

            ActivityGuChenNiXi activity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
            bool bSuccess = activity.m_nSurviveZombieSize < ActivityGuChenNiXi.LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE;

            if (bSuccess)
            {
                Transform Node = GetNodeInUniqueLeafNodeName("Panel_Guchen/GameObject1");
                Node.gameObject.SetActive(true);
                ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_GU_CHEN, DUNGEON_STATE.SUCCESS, true);

                //设置击杀蛊尸数量
                NodeMiddelBtn = GetNodeInUniqueLeafNodeName(Node, "Sprite_Di/Label1/Sprite/Label");
                int nTotalKillCount = activity.m_nZombieSize - activity.m_nSurviveZombieSize;
                NodeMiddelBtn.GetComponent<UILabel>().text = nTotalKillCount.ToString();

                //设置存活蛊尸数量
                NodeMiddelBtn = GetNodeInUniqueLeafNodeName(Node, "Sprite_Di/Label2/Sprite/Label");
                int nCount = activity.m_nSurviveZombieSize;
                NodeMiddelBtn.GetComponent<UILabel>().text = nCount.ToString();

                //设置积分
                NodeMiddelBtn = GetNodeInUniqueLeafNodeName(Node, "Label_Huode/Label");
                int nTotalScore = activity.m_nTotalScore;
                NodeMiddelBtn.GetComponent<UILabel>().text = nTotalScore.ToString();

				for (int i = 1; i <= 4; ++i)
				{
					Transform tmpNode = GetNodeInUniqueLeafNodeName(string.Format("Sprite_Wupindi{0:D}", i));
					tmpNode.gameObject.SetActive(false);
					UIEventListener.Get(tmpNode.gameObject).onClick = OnClickItem;
				}

				List<GameObject> itemList = new List<GameObject>();
                bool bHasGold = false;
				for (int i = 0; i < 4; ++i)
				{
					// One slot per triple, at most four.
					if (i < param.Length / 3)
					{
						Transform tmpNode = GetNodeInUniqueLeafNodeName(string.Format("Sprite_Wupindi{0:D}", i + 1));
                        uint uTypeID = (uint)param[i * 3 + 2];
                        if (uTypeID == 2)
                        {
                            bHasGold = true;
                        }

						itemList.Add(tmpNode.gameObject);
					}
				}

                // When gold is present the last listed slot is swapped for slot 4 and perfect
                // layout is used. With two items and gold the positions are -150, -15 and 135.
                if (bHasGold)
                {
                    itemList.RemoveAt(itemList.Count - 1);
                    itemList.Add(GetNodeInUniqueLeafNodeName(string.Format("Sprite_Wupindi{0:D}", 4)).gameObject);
                }

				SetRewardCenterPosition(itemList, bHasGold);

                int nItemIndex = 1;
                int nGoldIndex = 4;
				for (int i = 0; i < param.Length; i += 3)
				{
					Item getItems = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)param[i]);
					Transform ItemNode = null;

                    uint uTypeID = (uint)param[i + 2];
                    if (uTypeID == 1)
                    {
                        ItemNode = GetNodeInUniqueLeafNodeName(string.Format("Sprite_Wupindi{0:D}", nItemIndex));
                        ++nItemIndex;
                    }
                    else if (uTypeID == 2)
                    {
                        ItemNode = GetNodeInUniqueLeafNodeName(string.Format("Sprite_Wupindi{0:D}", nGoldIndex));
                        ++nGoldIndex;
                    }
                    else
                    {
                        Debug.Log(string.Format("获取奖励类型异常{0:D}", uTypeID));
                        continue;
                    }

					if (ItemNode == null)
					{
                        Debug.Log(string.Format("获取奖励节点异常"));
						continue;
					}

					ItemNode.gameObject.SetActive(true);
					ItemNode.name = getItems.ID.ToString();

					UISprite uiTexture = ItemNode.GetComponent<UISprite>() as UISprite;
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(uiTexture, uiTexture.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>(), getItems);
					
					UILabel Num = GetNodeInUniqueLeafNodeName(ItemNode, "Label").GetComponent<UILabel>();
					uint uNum = (uint)param[i + 1];
					Num.text = MiscUtils.ProduceLargeNumberString(uNum);
				}
			}
			else
			{
				ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_GU_CHEN, DUNGEON_STATE.FAILED, true);
			}
        }

        /// <summary>
        /// 挑战成功
        /// </summary>
        public void WonNineSword()
        {
            NineSwordTable tbNineSwordTable = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);

            m_kDungeonPanel.gameObject.SetActive(true);

            m_kDungeonPanel.FindChild("GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
            m_kDungeonPanel.FindChild("GameObject1/Sprite_ShiBai").gameObject.SetActive(true);
            m_kDungeonPanel.FindChild("GameObject1/Sprite_ShiBai/Label").GetComponent<UILabel>().text = "积分+" + tbNineSwordTable.WinScore;

            Transform kFinishNode = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Tiaozhan");
            kFinishNode.gameObject.SetActive(false);

            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.NONE, false);

            PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_PASS);
            PlayEffect(DUNGEON_EFFECT_TYPE.EFFECT_SHENGLI);
            ShowFunButton(0f, true);

            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.SUCCESS, true);
            //2秒后显示魔界单个按钮
            StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));
            StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));
        }

        /// <summary>
        /// 挑战失败
        /// </summary>
        public void FailedNineSword()
        {
            PlayEffect(DUNGEON_EFFECT_TYPE.NONE);

            NineSwordTable tbNineSwordTable = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);

            m_kDungeonPanel.gameObject.SetActive(true);

            m_kDungeonPanel.FindChild("GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
            m_kDungeonPanel.FindChild("GameObject1/Sprite_ShiBai").gameObject.SetActive(true);
            m_kDungeonPanel.FindChild("GameObject1/Sprite_ShiBai/Label").GetComponent<UILabel>().text = "积分+" + tbNineSwordTable.LostScore;

            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.NONE, false);
            
            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));
            ShowFunButton(0.5f, true);
            ShowDungeonStatetPanel(DUNGEON_RESULT_TYPE.DUNGEON_DEMON, DUNGEON_STATE.FAILED, true);
            //2秒后显示魔界单个按钮
            StartCoroutine(SetButtonState(0f, m_MiddleButton.gameObject, "Background", false));
            StartCoroutine(SetButtonState(2f, m_MiddleButton.gameObject, "Background", true));
        }


        /// <summary>
        /// 挑战公会BOSS失败
        /// </summary>
        public void GuildBossFail()
        {
            StartCoroutine(PlayEffectLater(0.5f, DUNGEON_EFFECT_TYPE.EFFECT_FAILED));

            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong").gameObject.SetActive(false);
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_FuHuo").gameObject.SetActive(false);
            m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai")).gameObject.SetActive(true);
            m_kUIGameResult.transform.FindChild(("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai/Label")).gameObject.GetComponent<UILabel>().text = string.Format(m_sStringTable.GetString("EXTRACT_LIFE_TIMES"), GameClient.Instance.p_kWorld.uReborn);
            m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ShiBai").localPosition = new Vector3(0, -80, 0);
            
            m_kDungeonPanel.gameObject.SetActive(true);
            
            m_LeftButton.gameObject.SetActive(true);
            m_RightButton.FindChild("Label").GetComponent<UILabel>().text = "取消";
            m_RightButton.gameObject.SetActive(true);
            UIEventListener.Get(m_RightButton.gameObject).onClick = SendResuldMessage;
            GameClient.Instance.p_kWorld.uReborn--;

        }

        /// <summary>
        /// 发送Boss挑战结果
        /// </summary>
        /// <param name="go">点击的按钮</param>
        public void SendResuldMessage(GameObject go)
        {
            m_LeftButton.gameObject.SetActive(false);
            m_RightButton.gameObject.SetActive(false);
            m_kDungeonPanel.gameObject.SetActive(false);
            // The effect is found by Unity's "(Clone)" suffix for instantiated prefabs.
            if (m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)") !=  null && m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)/shibai") != null)
                m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)/shibai").gameObject.SetActive(false);

            GameClient.Instance.SelfPlayer.IGuildMgr.GuildSys.SendChallengeResult(GameClient.Instance.SelfPlayer.IGuildMgr.PlayerDamage);
        }

        /// <summary>
        /// 挑战公会Boss结果
        /// </summary>
        /// <param name="source">获得贡献度，名次</param>
        public void GuildBossResult(object[] source)
        {
            if (m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)") !=  null && m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)/shibai") != null)
                m_EffectRoot.FindChild("Effect_UI_DaBang_001(Clone)/shibai").gameObject.SetActive(false);
            LoadEffect(EFFECT_DABANG_PATH, m_EffectRoot.gameObject, delegate(GameObject go)
            {
                go.SetActive(true);
                Vector3 vPos = go.transform.localPosition;
                go.transform.localPosition = new Vector3(vPos.x, vPos.y + 0.2f, vPos.z);
                go.transform.FindChild("tongguan").gameObject.SetActive(true);
                go.transform.FindChild("tongguan_02").gameObject.SetActive(true);
            });
            m_kDungeonPanel.gameObject.SetActive(false);

            Transform bossFinish = m_kUIGameResult.transform.FindChild("Panel_Dabang/Panel_Boss");
            UILabel playDamageLab = bossFinish.FindChild("Sprite_ChengGong/GameObject1/Label1").GetComponent<UILabel>();
            playDamageLab.text = string.Format(m_sStringTable.GetString("DAMAGE_TO_BOSS"), GameClient.Instance.SelfPlayer.IGuildMgr.PlayerDamageTemp);

            uint uRanking = (uint)source[1];
            UILabel nRankingLab = bossFinish.FindChild("Sprite_ChengGong/GameObject2/Label1").GetComponent<UILabel>();
            nRankingLab.text = string.Format(m_sStringTable.GetString("GUILD_BOSS_RANKING"), uRanking);

            uint uContributionValue = (uint)source[0];
            UILabel getContributioValueLab = bossFinish.FindChild("Sprite_ChengGong/GameObject3/Label1").GetComponent<UILabel>();

            getContributioValueLab.text = string.Format(m_sStringTable.GetString("GUILD_BOSS_REWARD"), uContributionValue);
            m_MiddleButton.gameObject.SetActive(true);
            GameClient.Instance.SelfPlayer.IGuildMgr.PlayerDamage = 0;

            bossFinish.gameObject.SetActive(true);
        }

        /// <summary>
        /// Builds the eight cards. Cards 1 to 4 are the free row, Object_Pai1 to 4. Cards 5 to 8
        /// are the paid row under the same names, with colliders off and the table cost printed on
        /// each price tag. Every card gets OnTurnUpCard, and every reward sprite is hidden until
        /// SetRewardTypeICO shows it. Because both rows share names, the parsed index is a column,
        /// which SetShowReward maps back to list positions.
        /// </summary>
        private void InitAllCard()
        {
            DungeonRewardTable tbDungeonRewardTable = Singleton<DataTableMgr>.Instance.GetDataTable<DungeonRewardTable>(DataTableName.DUNGEON_REWARD_TABLE);
            TurnUpCardAwardTabel tbTurnUpCardAwardTable = Singleton<DataTableMgr>.Instance.GetDataTable<TurnUpCardAwardTabel>(DataTableName.TURN_UPCARD_AWARD_TABLE);

            uint uDungeonId = GameClient.Instance.p_kWorld.p_uWorldID;

            uint uDungeonLevel = tbDungeonRewardTable.GetDungeonLevel(uDungeonId);
            int uFanpaiCost = tbTurnUpCardAwardTable.GetTurnUpCardConsume(uDungeonLevel);

            for (int i = 1; i < 9; ++i)
            {
                Transform kTransform = null;
                if(i < 5)
                {
                    kTransform = m_kFanPai.transform.Find(string.Format("GameObject_MianFeiPai/Object_Pai{0}", i));
                }
                else
                {
                    kTransform = m_kFanPai.transform.Find(string.Format("GameObject_JinBinPai/Object_Pai{0}", i - 4));
                    kTransform.gameObject.collider.enabled = false;
                    m_kFanPai.transform.Find(string.Format("GameObject_JinBinPai/Sprite{0}/Label", i - 4)).GetComponent<UILabel>().text = uFanpaiCost.ToString(); 
                }

                m_cardItems.Add(kTransform.FindChild("Background_2/Sp_BG_item"));
                m_cardToggleList.Add(kTransform);
                UIEventListener.Get(kTransform.gameObject).onClick = OnTurnUpCard;
            }

            foreach (var item in m_cardItems)
            {
                item.gameObject.SetActive(false);
            }

            // Resets the stage, since the cards are built fresh in Awake.
            m_cardProgress = UIFinishDungeon.CARDPROGRESS.FIRST;

        }

        
    }
}
