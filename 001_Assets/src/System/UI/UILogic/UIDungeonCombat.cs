/*
 * Drives the in-dungeon combat HUD. Start looks up each widget by hierarchy path, clones pooled
 * damage labels and trailing HP bars, subscribes to EventCenter combat events, and configures
 * panels by world ID and by the dungeon's end condition. Event handlers store targets such as HP
 * ratios, damage text and combo counts in fields. Update then advances the countdown, the trailing
 * HP bars, the energy bar, queued combo numbers and the floating HP bar of a registered entity
 * each frame. OnDestroy removes the EventCenter handlers, so a new subscription in Start needs a
 * matching removal there. Public methods pause, extend, hide and restore parts of the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
	class UIDungeonCombat : UILogicBase
	{
		public static string assetUrl = "UI/UIDungeonCombat.zwres";
		/// <summary>
		/// Size of each damage-label pool. Start clones this many labels, named "1" to "15", under
		/// the player-damage parent and the money parent. The show methods cycle an index through
		/// them and wrap from 16 back to 1, so the sixteenth popup reuses label "1" even if its
		/// animation is still playing.
		/// </summary>
		private const int DamageLabelCount = 15;
	/// <summary>
	/// Number of frames a trailing HP bar takes to catch up. A drop is divided by 20 to get the
	/// per-frame step, so a 0.3 drop moves 0.015 per frame.
	/// </summary>
	private const int MAX_SIZE = 20;
	/// <summary>
	/// Floor for the per-frame step, so small drops still finish quickly. A 0.01 drop gives 0.0005
	/// per frame, which is raised to 0.002 and finishes in about 5 frames instead of 20.
	/// </summary>
	private const double EVERYCUTHP = 0.002f;
	
		/// <summary>
		/// Seconds left on the countdown. SetDungeonType replaces the 120 default for timed
		/// dungeons, and Update counts it down once the client-ready message has been sent.
		/// </summary>
		private float m_timeLimit = 120.0f;
		/// <summary>
		/// Monster HP bars. Indices 0 to 3 are the four tube sprites from the prefab. Indices 4 to
		/// 7 are translucent clones drawn one depth below each tube and used as the trailing bar
		/// that UpdateMonsterHp animates.
		/// </summary>
		private UISprite[] m_kMonsterHp;
		private UISprite m_kPlayerHP;
		private UISprite m_kPlayerHpSprite;
		private UISprite m_kMonsterTriggerTime;
		private UISprite m_kTreeHP;
		private UILabel  mLblTreeHp;
		
		private UILabel m_kMonsterLevel;
		private UILabel m_kMonsterName;

		private Transform m_kAutoPrompt;
		
		private Transform m_kTimeTrial;
		private UILabel	 m_lblTimeLeftMin;
		private UILabel	 m_lblTimeLeftSec;
		
		private Transform m_kSurvive;
		private UILabel m_lblKillCount;
		private UILabel m_lblKillMax;
		/// <summary>
		/// Kill target for elimination dungeons, read from the world's end-condition value.
		/// m_enemyLeft counts down from it in UpdateKillCountLabel.
		/// </summary>
		private int m_uMaxEnemySize = 15;
		private int m_enemyLeft = 0;
		
		private Transform m_playerHead;
		private Transform m_monsterHead;
		private Transform m_monsterLeftTime;
		private UISprite  m_HuaMoLeftTime;
		private Transform m_currentHead;
		Transform m_toDemonEffect;
		
		private Transform m_DamagePanel;
		private Transform m_DemoningImage;
		private Transform m_kHPBar;
		private GameObject m_kMonsterDamage;
		private GameObject m_kPlayerDamage;
		private Vector3 m_kPlusNodeOriginalPlace = Vector3.zero;
		
		public GameObject m_kPanelMiss;
		public GameObject m_kPanelCrit;
		public GameObject m_kPanelExposearmor;
		
		private GameObject m_kAutoCombat;
		private GameObject m_kTopRightPanel;
		private GameObject m_kTopLeftPanel;
		private GameObject m_kMonsterHpPanel;
		private GameObject m_kComboPanel;
		private GameObject m_kGoGo;
		private GameObject m_kLianJi;
		private UILabel m_kComboNum;
		private GameObject m_kLianJiPanel;
		private GameObject m_kLianJiPos;
		private GameObject m_kLianJiZero;
		private GameObject m_btnExitDungone;
		private GameObject m_kJiSha;
		
		/// <summary>
		/// Combo counts received since the last frame. Update shows only the last one and clears
		/// the list, so several hits in one frame animate once.
		/// </summary>
		private List<uint> m_kCombolNumList = new List<uint>();
		private uint m_uGoSoundID;
		private DungeonOverTerm m_eDungeonOverTerm;
		
		private Animation m_comboNumAnimation;
		
		private UILabel m_kPlusNode;
		
		private Transform m_kSecretSpaceNode;
		private GameObject[] m_kSecretSpaceNodeObject;
		private Transform m_kSecretSpaceNode2;
		
		private Transform m_kSecretSpaceNode3;
		private UISlider m_kEscortProgressSlider;
		
		private bool m_bIsAuto = false;

		private UISprite mMonsterPortraitSprite;
		
		private Vector3 m_vFirstPos ;
		private Vector3 m_vSecondPos;

		/// <summary>
		/// Static, so every instance shares this flag. While it is true, OnEntityHPChanged ignores
		/// monster HP events. BossDead and the property setter set it, and Start resets it to
		/// false.
		/// </summary>
		private static bool m_bIsHiteMonsterHP = false;

		public static bool p_bbIsHiteMonsterHP
		{
			set
			{
				m_bIsHiteMonsterHP = value;
			}
		}

		/// <summary>
		/// Set true by OnSceneReady. Until then UpdateEnergyBar does not show the lock sprite when
		/// the energy runs out.
		/// </summary>
		private bool m_bBegined = false;
		
		private GameObject m_kShuaXinRoot;
		private GameObject m_HuaMoTiaoEffect;
		
		private GameObject m_kDieCha;
		
		public GameObject Money;
		public GameObject PlayerPuTong;
		private GameObject m_kMoney;
		/// <summary>
		/// Next money-pool label to use, counting 1 to 15. Gold pickups and HP-recovery popups
		/// share it.
		/// </summary>
		private int m_nMoneyIndex = 1;
		/// <summary>
		/// Next player-damage label to use, counting 1 to 15 independently of the money index.
		/// </summary>
		private int m_nDamageIndex = 1;

		//------------------------Hp Bar
		private bool m_bTimeLeft = false; 
		/// <summary>
		/// Callback supplied by SetTimeLeft. Update calls it when the timer first reaches zero.
		/// </summary>
		private System.Action m_dTimeOver = null;
		/// <summary>
		/// Guards the time-over callback so it fires only on the first frame the timer is at or
		/// below zero.
		/// </summary>
		public bool IsAlreadyOver;

		/// <summary>
		/// Per-frame step shared by both trailing bars. Each HP event recomputes it, so the most
		/// recent player or monster event sets the pace for both UpdatePlayerHp and
		/// UpdateMonsterHp.
		/// </summary>
		private double m_fEveryFrameCutHp = 0.005f;    //怪物每帧
		/// <summary>
		/// Becomes true on the first self-player HP event. Until then UpdatePlayerHp keeps the
		/// trailing bar full instead of showing m_fCurHp, which starts at zero.
		/// </summary>
		private bool m_bIsPlayerBeHited = false;
		
		/// <summary>
		/// Player trailing-bar state as fractions of max HP: where the trail currently is, how much
		/// it still has to fall, and its target.
		/// </summary>
		private double m_fBeforeHp = 0;
		private double m_fDropHp = 0;
		private double m_fCurHp = 0;
		
		/// <summary>
		/// The same state for the monster trail, measured within the current tube, so 1.0 means a
		/// full tube rather than full HP.
		/// </summary>
		private double m_fMonsterBeforeHp = 0;
		private double m_fMonsterDropHp = 0;
		private double m_fMonsterCurHp = 0;
		
		/// <summary>
		/// The trailing sprite currently animated. OnEntityHPChanged points it at the clone of the
		/// active tube.
		/// </summary>
		private UISprite m_kMonsterTempHp;
		/// <summary>
		/// HP held by one tube; for bosses this is a quarter of max HP.
		/// </summary>
		private float m_fEveryTubeHp = 0.0f;
		/// <summary>
		/// Last known self-player HP. AutoCombatClick ignores clicks while it is about zero.
		/// </summary>
		private float m_fPlayerCurHp = 0.0f;

		/// <summary>
		/// Entity whose floating HP bar Update repositions each frame. RegisterHPEntity sets it,
		/// and Update clears it when the entity dies or loses its object.
		/// </summary>
		private Beatener m_kHPEntity = null;
		/// <summary>
		/// Set by HideGoGo when the effect has not loaded yet, so Update hides it on the first
		/// frame it exists.
		/// </summary>
		private bool m_bIsNeedHiteGoGo = false;

		private UILabel m_kTimeCounterLabel;
		private Vector3 m_kOldScale;
		private Transform m_kGo;

		public UIDungeonCombat()
		{

		}
		
		/// <summary>
		/// Loads the bar effect hidden when the player's level reaches the open level or the world
		/// is the novice dungeon. In other cases nothing is loaded here.
		/// </summary>
		private void Awake()
		{
			if( GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl || GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
			{
				SetHuoMoTiaoEffect(false);
			}
		}

		// Use this for initialization
		private void Start () 
		{
			// Escort and secret-space worlds load an extra effect under Sprite_Go and activate it
			// once it arrives.
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID ||
			    GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
			{
				LoadEffect(GameConfig.EFFECT_PVP_GO,
				           this.GetNodeInUniqueLeafNodeName("Sprite_Go/Effect_UI_ZiTi_Root_002").gameObject,
				           delegate (GameObject go) 
				{
					go.SetActive(true);
				}
				);
			}
			// Seeds the cached player HP with max HP so AutoCombatClick works before any HP event
			// arrives.
			m_fPlayerCurHp =  GameClient.Instance.SelfPlayer.Data.GetAttribute("hpmax").AttributeValue.AsFloat();
			GameClient.Instance.SelfPlayer.IDemonStateMgr.PauseDemonStateTime = true;
			
			m_DamagePanel = transform.FindChild("Camera/Anchor_BottomLeft/Panel_Damage");
			m_kMonsterDamage = transform.FindChild("Camera/Anchor_BottomLeft/Panel_Damage/MonsterDamageNum").gameObject; 
			m_kPlayerDamage = transform.FindChild("Camera/Anchor_BottomLeft/Panel_Damage/PlayerDamageNum").gameObject;
			
			// Template popups for miss, crit and armor text, which SetObjectPosition clones. Each
			// template gets DamageNumScript here, so every clone carries it.
			m_kPanelMiss = m_DamagePanel.transform.FindChild("Sprite_Miss").gameObject;
			m_kPanelMiss.AddComponent<DamageNumScript>();
			
			m_kPanelCrit = m_DamagePanel.transform.FindChild("Sprite_BaoJi").gameObject;
			m_kPanelCrit.AddComponent<DamageNumScript>();
			
			m_kPanelExposearmor = m_DamagePanel.transform.FindChild("Sprite_PoJia").gameObject;
			m_kPanelExposearmor.AddComponent<DamageNumScript>();
			// Each subscription made in Start is removed again in OnDestroy.
			EventCenter.Instance.m_dPickDropGold += ShowPickDropGoldNum;
			EventCenter.Instance.m_dRecoverHPInDose += RecoverHPInDose;
			EventCenter.Instance.m_dOnDamage += ShowDamageNum;
			EventCenter.Instance.m_dEntityHPChangeEvent += OnEntityHPChanged;

			// Resets the static flag, which a previous dungeon's BossDead may have left true.
			m_bIsHiteMonsterHP = false;
			EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;

			m_kTopLeftPanel = transform.FindChild("Camera/Anchor_TopLeft").gameObject;
			m_kTopRightPanel = transform.FindChild("Camera/Anchor_TopRight").gameObject;
			// The four tubes get rising depths 12, 14, 16 and 18. Each clone sits one depth below
			// its tube, so the solid bar is drawn over its trail.
			m_kMonsterHp = new UISprite[8];
			m_kMonsterHp[0] = transform.FindChild("Camera/Anchor_TopRight/Panel_Monster/Sprite_Xue_hong").GetComponent<UISprite>();
			m_kMonsterHp[0].depth = 12;
			m_kMonsterHp[1] = transform.FindChild("Camera/Anchor_TopRight/Panel_Monster/Sprite_Xue_huang").GetComponent<UISprite>();
			m_kMonsterHp[1].depth = 14;
			m_kMonsterHp[2] = transform.FindChild("Camera/Anchor_TopRight/Panel_Monster/Sprite_Xue_lan").GetComponent<UISprite>();
			m_kMonsterHp[2].depth = 16;
			m_kMonsterHp[3] = transform.FindChild("Camera/Anchor_TopRight/Panel_Monster/Sprite_Xue_zi").GetComponent<UISprite>();
			m_kMonsterHp[3].depth = 18;
			
			m_kMonsterHp[4] = CloneHp(m_kMonsterHp[0].gameObject).GetComponent<UISprite>();
			m_kMonsterHp[4].depth = 11;
			m_kMonsterHp[5] = CloneHp(m_kMonsterHp[1].gameObject).GetComponent<UISprite>();
			m_kMonsterHp[5].depth = 13;
			m_kMonsterHp[6] = CloneHp(m_kMonsterHp[2].gameObject).GetComponent<UISprite>();
			m_kMonsterHp[6].depth = 15;
			m_kMonsterHp[7] = CloneHp(m_kMonsterHp[3].gameObject).GetComponent<UISprite>();
			m_kMonsterHp[7].depth = 17;

			// Only the clones at indices 4 to 7 are made two-thirds transparent.
			for (int i = 0; i < m_kMonsterHp.Length; ++i)
			{
				if (i > 3)
				{
					m_kMonsterHp[i].color = new Color(1.0f, 1.0f, 1.0f, 0.6666667f);
				}
			}
			// Default trail target until the first monster HP event picks a tube.
			m_kMonsterTempHp = m_kMonsterHp[0];
			m_kMonsterHpPanel = transform.FindChild("Camera/Anchor_TopRight/Panel_Monster").gameObject;

			m_kDieCha = m_kMonsterHpPanel.transform.FindChild("Sprite_Cha").gameObject;
			m_kMonsterLevel = m_kMonsterHpPanel.transform.FindChild("Sprite_Dengjikuang/Label_level").GetComponent<UILabel>();
			m_kMonsterName = m_kMonsterHpPanel.transform.FindChild("Label_name").GetComponent<UILabel>();
			m_kMonsterHpPanel.SetActive(false);
			this.mMonsterPortraitSprite = m_kMonsterHpPanel.transform.FindChild("Texture").GetComponent<UISprite>();
			this.mMonsterPortraitSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.m_DungeonAtlas;

			uint _iLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Dengjikuang/Label_level").GetComponent<UILabel>().text = _iLevel.ToString();
			string _sName = GameClient.Instance.SelfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
			transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Label_name").GetComponent<UILabel>().text = _sName;
			m_kPlayerHP = transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Xue").GetComponent<UISprite>();
			// Player trail: a translucent clone one depth below the real bar, animated by
			// UpdatePlayerHp.
			m_kPlayerHpSprite = CloneHp(m_kPlayerHP.gameObject).GetComponent<UISprite>();
			m_kPlayerHpSprite.depth = m_kPlayerHP.depth - 1;
			m_kPlayerHpSprite.color = new Color(1.0f,1.0f,1.0f,0.6666667f);
			m_kPlayerHP.fillAmount = 1.0f;

			m_kComboPanel = transform.FindChild("Camera/Anchor_Right/Panel_UICombo").gameObject;
			m_kLianJiPos = m_kComboPanel.transform.FindChild("LianJiPos").gameObject;
			m_kLianJiZero = m_kComboPanel.transform.FindChild("LianJiZero").gameObject;
			m_kLianJiPanel = m_kComboPanel.transform.FindChild("LianJiPanel").gameObject;
			m_kComboNum = m_kLianJiPanel.transform.Find("Label_ComboNum").GetComponent<UILabel>();
			m_kLianJiPanel.transform.Find("Sprite_LianJi").gameObject.SetActive(true);
			// The combo panel starts hidden. ShowPlayerCombo shows it and CloseCombo hides it
			// again.
			m_comboNumAnimation = m_kComboNum.gameObject.animation;
			EventCenter.Instance.m_dPlayerDoubleHit += ShowPlayerCombo;
			m_kLianJi = m_kLianJiPanel.transform.FindChild("Sprite_LianJi").gameObject;
			m_kLianJi.gameObject.animation.enabled = false;
			m_kComboPanel.SetActive(false);
			
			m_kAutoCombat = transform.FindChild("Camera/Anchor_Left/Panel_TuoGuan/Toggle").gameObject;

	
			// The auto-combat toggle is hidden in the escort, counterattack, novice and
			// tree-challenge worlds.
			if ((GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID) || 
			    (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID) || 
			    (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID) ||
				(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID) )
			{
				m_kAutoCombat.gameObject.SetActive(false);
			}

			UIEventListener.Get(m_kAutoCombat).onClick += AutoCombatClick;
			m_kAutoPrompt = transform.FindChild("Camera/Anchor_Left/Panel_TuoGuan/Label_ZiDong");

			m_kTimeTrial = transform.FindChild("Camera/Anchor_Center/Panel/Panel_Time");
			m_lblTimeLeftMin = m_kTimeTrial.FindChild("Label_1").GetComponent<UILabel>();
			m_lblTimeLeftSec = m_kTimeTrial.FindChild("Label_3").GetComponent<UILabel>();
			m_kPlusNode = m_kTimeTrial.FindChild("Label_Jia").GetComponent<UILabel>();
			m_kPlusNodeOriginalPlace = m_kPlusNode.transform.localPosition;

			// The four wave sprites are looked up as Sprite1 to Sprite4 and stored at indices 0 to
			// 3. NextWave changes the sprite at index 1.
			m_kSecretSpaceNode = GetNodeInUniqueLeafNodeName("Panel_Tianshi");
			m_kSecretSpaceNodeObject = new GameObject[4];
			for (int i = 0; i < 4; ++i)
			{
				m_kSecretSpaceNodeObject[i] = m_kSecretSpaceNode.FindChild("Sprite" + (i + 1)).gameObject;
			}
			m_kSecretSpaceNode.gameObject.SetActive(false);
			m_kSecretSpaceNode2 = GetNodeInUniqueLeafNodeName("Panel_Tianshi2");
			m_kSecretSpaceNode2.gameObject.SetActive(false);
			m_kSecretSpaceNode3 = GetNodeInUniqueLeafNodeName("Panel_Hunshi");
			m_kSecretSpaceNode3.gameObject.SetActive(false);
			m_kEscortProgressSlider = m_kSecretSpaceNode3.Find("Slider").GetComponent<UISlider>();

			m_kSurvive = transform.FindChild("Camera/Anchor_Center/Panel/Panel_JiSha");
			m_lblKillCount = m_kSurvive.FindChild("Label_JiSha1").GetComponent<UILabel>();
			
			// Reparents the refresh effect root under the head button so the effect moves with it.
			m_monsterHead = transform.FindChild("Camera/Anchor_Right/Button_HuaMo");
         	m_kShuaXinRoot = transform.FindChild("Camera/Anchor_Right/Effect_UI_ShuaXin_Root_001").gameObject;
			m_kShuaXinRoot.transform.parent = m_monsterHead;
			
			m_playerHead = transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Button_JueSe");
			m_btnExitDungone = transform.FindChild("Camera/Anchor_TopRight/Button_TuiChu").gameObject;
			m_btnExitDungone.AddComponent<PlaySoundEffect>();
			
            m_monsterLeftTime = transform.FindChild("Camera/Anchor_Right/Button_HuaMo/Label");
            m_HuaMoLeftTime = transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Qi").GetComponent<UISprite>();
		 	// Full width of the energy sprite, recorded before UpdateEnergyBar starts shrinking
		 	// it.
		 	HuoMoSprLength = m_HuaMoLeftTime.width;

			// Below the open level, the head is covered by Sprite_Dang and cannot be clicked. The
			// novice dungeon hides that cover but also disables the click.
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
			{
				transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Dang").gameObject.SetActive(true);
				m_playerHead.gameObject.collider.enabled = false;
			}
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
			{
				transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Dang").gameObject.SetActive(false);
				m_playerHead.gameObject.collider.enabled = false;
			}

            m_vFirstPos = m_playerHead.transform.localPosition;   
			m_vSecondPos = m_monsterHead .transform.localPosition;          
             	  
			m_DemoningImage = m_monsterHead.Find("Sprite");
			m_monsterHead.FindChild("Sprite_locked").gameObject.SetActive(false);

			GodTable _tableGod = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
			
			if ((GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID))
			{
				m_btnExitDungone.SetActive(false);	
			}
			else
			{
				m_btnExitDungone.SetActive(true);
			}

			// The head click is disabled here in every case. OnSceneReady enables it when the
			// player has a current demon outside the novice dungeon.
			m_playerHead.gameObject.collider.enabled = false;
            UISprite _portrait = m_playerHead.FindChild("Background").GetComponent<UISprite>();
            _portrait.atlas = Singleton<FontAndAtlasMgr>.Instance.m_DungeonAtlas;
            _portrait.spriteName = GameClient.Instance.SelfPlayer.p_kEntityTemplate.m_sPortrait;

			// Both head buttons share the OnMonsterTrigger handler.
			UIEventListener.Get(m_playerHead.gameObject).onClick += OnMonsterTrigger;
            UIEventListener.Get(m_monsterHead.gameObject).onClick += OnMonsterTrigger;
			UIEventListener.Get(m_btnExitDungone).onClick += OnExitChallengeMGDungeon;

			// SetDungeonType must run after m_kTimeTrial and m_kSurvive are looked up, because it
			// toggles them.
			SetDungeonType();
			base.OnShow();

			this.m_kMoney = transform.FindChild("Camera/Anchor_BottomLeft/Panel_Damage/Money").gameObject; 
			
			this.PlayerPuTong = this.m_kPlayerDamage.transform.FindChild("Label_PuTong").gameObject;
			PlayerPuTong.AddComponent<DamageNumScript>();
			
			this.Money = this.transform.FindChild("Camera/Anchor_BottomLeft/Panel_Damage/Money/Label_Money").gameObject;
			Money.AddComponent<DamageNumScript>();

			// Builds both pools of 15 numbered labels. These names are what ShowDamageNum and the
			// money methods look up with FindChild.
			for(int i = 1; i <= DamageLabelCount; ++i)
			{
				this.CloneGameObject(this.PlayerPuTong, this.m_kPlayerDamage, i);
				this.CloneGameObject(this.Money, this.m_kMoney, i);
			}
			
			BeginUi(this.gameObject);

			this.m_monsterLeftTime.gameObject.SetActive(false);

			EventCenter.Instance.m_dDemonSucceedEvent += OnDemonSucceedEvent;
			EventCenter.Instance.m_dInProcessDemonEvent += OnInProcessDemonEvent;

			// Guild-boss worlds hide the head button and add their own component. The
			// tree-challenge world and the nine-sword world add UIImmortalTreeDungeon.
			if(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.GUILD_BOSS_DUNGEON_ID)
			{
                this.m_monsterHead.gameObject.SetActive(false);
                this.gameObject.AddComponent<UIBangPaiBossDungeon>();
			}

			if(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
			{
				this.gameObject.AddComponent<UIImmortalTreeDungeon>();
			}
			NineSwordTable table = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);
			if(GameClient.Instance.p_kWorld.p_uWorldID == table.NineSwordDungeonID)
			{
				this.gameObject.AddComponent<UIImmortalTreeDungeon>();
			}
			// World 999998 listens for activity activation and adds UIZombieRevange later. Every
			// other world resets the camera-region lists and, except the novice dungeon, adds
			// UIZombieRevange now.
			if (GameClient.Instance.p_kWorld.p_uWorldID == 999998)
			{
				EventCenter.Instance.m_dActivityActiveEvent += this.HandleActivityActiveEvent;
				GameClient.Instance.m_kFuBenType = FuBenType.GuChen;
			}
			else
			{
				GameClient.Instance.m_kFuBenType = FuBenType.Others;
				this.ClearEntityRelativeToCameraRegionTypeTable();
			  	if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			 	{
					this.gameObject.AddComponent<UIZombieRevange>();
				}
			}

			// Lock sprite that UpdateEnergyBar shows once the energy is out and the scene has
			// begun.
			m_LockSpr = m_monsterHead.FindChild("Sprite_locked").gameObject;
			m_kHPBar = transform.FindChild("Camera/Anchor_Center/Progress Bar_Xuetiao");
		}

        /// <summary>
        /// Makes one inactive pool copy under the given parent. Local position, rotation and scale
        /// are copied after reparenting, because setting transform.parent keeps the world
        /// transform. The numeric name is the key the show methods use with FindChild.
        /// </summary>
        private void CloneGameObject(GameObject kGameObject , GameObject kGameObjectParent, int nName)
        {
            GameObject _kTempGameObject = Instantiate(kGameObject) as GameObject;
            _kTempGameObject.transform.parent = kGameObjectParent.transform;
            _kTempGameObject.transform.localPosition = kGameObject.transform.localPosition;
            _kTempGameObject.transform.localRotation = kGameObject.transform.localRotation;
            _kTempGameObject.transform.localScale = kGameObject.transform.localScale;
            _kTempGameObject.name = nName.ToString();
            _kTempGameObject.SetActive(false);
        }
		
		/// <summary>
		/// Shows a heal popup over kPlace. The world point is raised 1.3 and shifted left 0.25,
		/// projected to screen with the scene camera, then turned into a UI-camera world point at z
		/// 0. fHP is truncated, so 37.9 shows as 37.
		/// </summary>
		private void RecoverHPInDose(float fHP, Vector3 kPlace, Beatener kBeatener)
		{		
			kPlace.y +=1.3f;
			kPlace.x -=0.25f;
			Vector3 _damagePosition = kPlace;
			Vector3 _uiDamagePosition = CameraMgr.instance.SceneCamera.WorldToScreenPoint (_damagePosition);			
			Vector3 _uiPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint (new Vector3 (
				_uiDamagePosition.x, _uiDamagePosition.y, 0)
			);
			uint _uiMoneyNum = (uint)fHP;
			// Wraps the shared money index before use, so the popup after label 15 takes label 1.
			if ((this.m_nMoneyIndex) > DamageLabelCount)
			{
				this.m_nMoneyIndex = 1;
			}
			
			GameObject kGameObject = this.m_kMoney.transform.FindChild((this.m_nMoneyIndex).ToString()).gameObject;
			kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mHp;
			
			this.SetDamageType(kGameObject, _uiMoneyNum.ToString(), _uiPos, DamageInfoType.Damage_Hp);
			
			++this.m_nMoneyIndex;
		}

		/// <summary>
		/// Gold popup anchored on the player's Bip01 node with the same offsets as the heal popup.
		/// It shares the money pool and index with RecoverHPInDose.
		/// </summary>
		private void ShowPickDropGoldNum(uint uDropGoldCount)
		{
			Vector3 _damagePosition = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position; 

			_damagePosition.y +=1.3f;
			_damagePosition.x -=0.25f;//向左偏移以好看些
			Vector3 _uiDamagePosition = CameraMgr.instance.SceneCamera.WorldToScreenPoint (_damagePosition);			
			Vector3 _uiPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint (new Vector3 (
				_uiDamagePosition.x, _uiDamagePosition.y, 0)
			);
			
			if ((this.m_nMoneyIndex) > DamageLabelCount)
			{
				this.m_nMoneyIndex = 1;
			}
			
			GameObject kGameObject = this.m_kMoney.transform.FindChild((this.m_nMoneyIndex).ToString()).gameObject;
			kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mGold;
		
			this.SetDamageType(kGameObject, uDropGoldCount.ToString(), _uiPos, DamageInfoType.Damage_Gold);

			++this.m_nMoneyIndex;
		}

		/// <summary>
		/// Shows the damage number for one hit. When an attacker is given, it also shows the text
		/// popups from SetObjectPosition. Misses get no number, and neither does damage within
		/// float.Epsilon of zero.
		/// </summary>
		public void ShowDamageNum(DamageInfo damageInfo, Vector3 hitPoint, Beatener beanter, Attacker kAttacker)
		{
			Vector3 _damagePosition = hitPoint;
			Vector3 _uiDamagePosition = CameraMgr.instance.SceneCamera.WorldToScreenPoint (_damagePosition);			
			Vector3 _uiPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint (new Vector3 (
					_uiDamagePosition.x, _uiDamagePosition.y, 0)
				);

			if (damageInfo.DamageType != Damage_Type.MISS)
			{
				if (!((damageInfo.FinalDamage >= -float.Epsilon) && (damageInfo.FinalDamage <= float.Epsilon)))
				{
					//只能算个hack，因为只有支持最大数量的玩家同时出现一样的伤害类型时才会第二次使用文字显示
					if ((this.m_nDamageIndex) > DamageLabelCount)
					{
						this.m_nDamageIndex = 1;
					}

					// The colour depends on who was hit. Hits on the self player use one colour.
					// Other hits use the crit, expose-armor or normal colour. All four branches
					// draw from the same label pool and advance the same index.
					if (beanter == GameClient.Instance.SelfPlayer)
					{
						
						GameObject kGameObject = this.m_kPlayerDamage.transform.FindChild((this.m_nDamageIndex).ToString()).gameObject;
						kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mPlayerPuTong;
						
						this.SetDamageType(kGameObject, damageInfo, _uiPos);
					}
					else if ((damageInfo.DamageType == Damage_Type.CRIT) || (damageInfo.DamageType == Damage_Type.EXPOSEARMORANDCRIT))
					{
						GameObject kGameObject = this.m_kPlayerDamage.transform.FindChild((this.m_nDamageIndex).ToString()).gameObject;
						kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mMonsterBaoJi;
						
						this.SetDamageType(kGameObject, damageInfo, _uiPos);
					}
					else if (damageInfo.DamageType == Damage_Type.EXPOSEARMOR)
					{
						GameObject kGameObject = this.m_kPlayerDamage.transform.FindChild((this.m_nDamageIndex).ToString()).gameObject;
						kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mMonsterPoJia;
						
						this.SetDamageType(kGameObject, damageInfo, _uiPos);
					}
					else
					{
						GameObject kGameObject = this.m_kPlayerDamage.transform.FindChild((this.m_nDamageIndex).ToString()).gameObject;
						kGameObject.GetComponent<UILabel>().color = Singleton<DamageNumLabelColor>.Instance.mMonsterPuTong;
						
						this.SetDamageType(kGameObject, damageInfo, _uiPos);
					}
					
					++this.m_nDamageIndex;
				}
			}
			
			if (null != kAttacker)
			{
				this.SetObjectPosition(damageInfo, kAttacker, beanter);
			}
		}

		/// <summary>
		/// Returns the characters in reverse order, so "1234" becomes "4321". Every number shown by
		/// the SetDamageType overloads passes through it.
		/// </summary>
		private string StringReverse(string sDamageInfo)
		{
			char[] _kChars = sDamageInfo.ToCharArray();
			
			Array.Reverse(_kChars);
			
			return new string(_kChars);
		}
		
		/// <summary>
		/// 伤害类型
		/// </summary>
		private void SetDamageType(GameObject kGameObject, string sMoneyNum, Vector3 uiPos, DamageInfoType eDamageInfoType)
		{
			// The text is built from the reversed digits. A gold count of 150 becomes "G051+", and
			// an HP value of 37 becomes "73+".
			kGameObject.transform.position = uiPos;
			
			string _sMoneyNum = this.StringReverse(sMoneyNum);
			if(eDamageInfoType == DamageInfoType.Damage_Gold)
			{
				kGameObject.GetComponent<UILabel>().text = "G" + _sMoneyNum + "+";
			}
			else
			{
				kGameObject.GetComponent<UILabel>().text = _sMoneyNum + "+";
			}

			kGameObject.GetComponent<UILabel>().alpha = 1.0f;
			// The animation type is Damage_Gold for both gold and HP popups.
			kGameObject.GetComponent<DamageNumScript>().PlaySmallToBig(DamageInfoType.Damage_Gold);
		}
		
		/// <summary>
		/// Writes the truncated, reversed damage onto a pooled label at full alpha, so 1234.7 shows
		/// "4321". Crit and expose-armor-plus-crit play the crit variant; every other type plays
		/// the plain one.
		/// </summary>
		private void SetDamageType(GameObject kGameObject, DamageInfo damageInfo, Vector3 uiPos)
		{
			kGameObject.transform.position = uiPos;
			

			string _sDamageInfo = this.StringReverse (((uint)damageInfo.FinalDamage).ToString ());

			kGameObject.GetComponent<UILabel>().text = _sDamageInfo;
			kGameObject.GetComponent<UILabel>().alpha = 1.0f;
			if ((damageInfo.DamageType == Damage_Type.CRIT) || (damageInfo.DamageType == Damage_Type.EXPOSEARMORANDCRIT))
			{
				kGameObject.GetComponent<DamageNumScript>().PlaySmallToBig(DamageInfoType.Damage_BaoJi);
			}
			else
			{
				kGameObject.GetComponent<DamageNumScript>().PlaySmallToBig(DamageInfoType.Damage_None);
			}
		}

		/// <summary>
		/// Positions the text popups. Crit and expose-armor text sit at the attacker's place,
		/// raised by its collider height, or above the self player's Bip01 node when the self
		/// player attacked. Miss text is placed over the beaten entity instead. Each popup is a
		/// fresh clone of a template.
		/// </summary>
		private void SetObjectPosition(DamageInfo damageInfo, Attacker kAttacker, Beatener beanter)
		{
			Vector3 _DamagePosition = kAttacker.p_kEntityObject.p_kPlace + new Vector3(0, kAttacker.p_kEntityTemplate.m_kColliderSize.y, 0);
			if (kAttacker == GameClient.Instance.SelfPlayer)
			{
				Vector3 _PlayerDamagePosition = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;	
				
				_PlayerDamagePosition.y +=1.3f;
				_PlayerDamagePosition.x -=0.25f;//向左偏移以好看些
				_DamagePosition = _PlayerDamagePosition;	
			}
			Vector3 _uiDamagePosition = CameraMgr.instance.SceneCamera.WorldToScreenPoint (_DamagePosition);			
			Vector3 _uiPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint (new Vector3 (
					_uiDamagePosition.x, _uiDamagePosition.y, 0)
				);

			switch (damageInfo.DamageType)
			{
			case Damage_Type.MISS:
				{
					Vector3 _damagePosition = beanter.p_kEntityObject.p_kPlace + new Vector3(0, kAttacker.p_kEntityTemplate.m_kColliderSize.y, 0);
					if (beanter == GameClient.Instance.SelfPlayer)
					{
						Vector3 _playerDamagePosition = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;	
						
						_playerDamagePosition.y +=1.3f;
						_playerDamagePosition.x -=0.25f;//向左偏移以好看些
						_damagePosition = _playerDamagePosition;	
					}

					Vector3 _uiDamagePosition2 = CameraMgr.instance.SceneCamera.WorldToScreenPoint (_damagePosition);			
					Vector3 _uiPos2 = CameraMgr.instance.uiCamera.ScreenToWorldPoint (new Vector3 (
							_uiDamagePosition2.x, _uiDamagePosition2.y, 0)
						);


					GameObject _kMissPanel = CloneGameObject(m_kPanelMiss);
					
					_kMissPanel.transform.position = new Vector3(_uiPos2.x, _uiPos2.y, 0);
					_kMissPanel.GetComponent<DamageNumScript>().PlayWenZiDisappear(DamageInfoType.Damage_None);
					
				}
				break;
			case Damage_Type.EXPOSEARMOR:
			{
				// The text appears only while the DamageInfo's m_bExposeAmor flag is false.
				if (!damageInfo.m_bExposeAmor)
				{		
					GameObject _kPojiaPanel = CloneGameObject(m_kPanelExposearmor);
					
					_kPojiaPanel.transform.position = new Vector3(_uiPos.x, _uiPos.y, 0);
					_kPojiaPanel.GetComponent<DamageNumScript>().PlayWenZiDisappear(DamageInfoType.Damage_WenZiPoJia);
				}
			}
			break;
			case Damage_Type.CRIT:
			{
				if (!damageInfo.m_bCrited)
				{
					GameObject _kCritPanel = CloneGameObject(m_kPanelCrit);
					
					_kCritPanel.transform.position = new Vector3(_uiPos.x, _uiPos.y, 0);
					_kCritPanel.GetComponent<DamageNumScript>().PlayWenZiDisappear(DamageInfoType.Damage_WenZiBaoJi);
				}
			}
			break;
			// Both popups can appear at the same point, each gated by its own flag.
			case Damage_Type.EXPOSEARMORANDCRIT:
			{
				if (!damageInfo.m_bCrited)
				{
					GameObject _kCritPanel = CloneGameObject(m_kPanelCrit);
					
					_kCritPanel.transform.position = new Vector3(_uiPos.x, _uiPos.y, 0);
					_kCritPanel.GetComponent<DamageNumScript>().PlayWenZiDisappear(DamageInfoType.Damage_WenZiBaoJi);
				}
				
				if (!damageInfo.m_bExposeAmor)
				{
					GameObject _kPojiaPanel = CloneGameObject(m_kPanelExposearmor);
					
					_kPojiaPanel.transform.position = new Vector3(_uiPos.x, _uiPos.y, 0);
					_kPojiaPanel.GetComponent<DamageNumScript>().PlayWenZiDisappear(DamageInfoType.Damage_WenZiPoJia);
				}
			}
			break;
			default:
				break;
			}
		}

		/// <summary>
		/// Clones a popup template under the damage panel and resets its transform. The caller sets
		/// the world position afterwards.
		/// </summary>
		private GameObject CloneGameObject(GameObject Object)
		{
			GameObject _tempObject = Instantiate(Object) as GameObject;
			_tempObject.transform.parent = m_DamagePanel.transform;
			TransformHelper.ResetTransform(_tempObject.transform);
			return _tempObject;
		}

		/// <summary>
		/// Clones an HP sprite as a sibling with the same local transform. Callers then set its
		/// depth.
		/// </summary>
		private GameObject CloneHp(GameObject Object)
		{
			GameObject _tempObject = Instantiate(Object) as GameObject;
			_tempObject.transform.parent = Object.transform.parent;
			_tempObject.transform.localPosition = Object.transform.localPosition;
			_tempObject.transform.localRotation = Object.transform.localRotation;
			_tempObject.transform.localScale = Object.transform.localScale;
			return _tempObject;
		}

		/// <summary>
		/// Assigns three new empty lists instead of clearing the old ones, so lists handed out
		/// earlier keep their contents.
		/// </summary>
		private void ClearEntityRelativeToCameraRegionTypeTable()
		{
			GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT] = new List<Entity>();
			GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.IN] = new List<Entity>();
			GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT] = new List<Entity>();
		}

		/// <summary>
		/// Rebuilds the region lists from scratch. Each monster's ANIMATE_TARGET node is projected
		/// to viewport space and sorted by x: below 0 goes to LEFT, above 1 to RIGHT, anything else
		/// to IN. So x = -0.2 is LEFT, 0.5 is IN and 1.3 is RIGHT. Update calls this every frame in
		/// Others-type worlds other than the novice dungeon.
		/// </summary>
		private void UpdateZombieInCameraRegionRelation()
		{
			this.ClearEntityRelativeToCameraRegionTypeTable();
			GameClient.Instance.p_kWorld.p_kScene.p_kEntityFinder.TraverseEntity< Monster >(delegate (Monster kActivityMonster) 
			{
				Vector3 _kMonsterPlace = kActivityMonster.p_kPerformerObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET).transform.position;
				Vector3 _kMonsterViewportPoint = CameraMgr.instance.SceneCamera.WorldToViewportPoint(_kMonsterPlace);
				if (_kMonsterViewportPoint.x < 0.0f)
				{
					GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT].Add(kActivityMonster);
					return;
				}
				else if (_kMonsterViewportPoint.x > 1.0f)
				{
					GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT].Add(kActivityMonster);
				}
				else
				{
					GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.IN].Add(kActivityMonster);
				}
			});
		}

		/// <summary>
		/// Reads the world's end condition and shows the matching panel. IN_TIME shows the timer
		/// and takes its seconds from m_fDungeonOverTermValue. ELIMINATE_ENEMY_SIZE shows the kill
		/// counter, uses that value truncated to int as the target (15.0 becomes 15), and starts
		/// the count at 0.
		/// </summary>
		public void SetDungeonType()
		{
			WorldValue _sWorld = GameClient.Instance.p_kWorld.p_kWorldValue;    
			m_eDungeonOverTerm = _sWorld.m_eDungeonOverTerm;
			if (m_eDungeonOverTerm == DungeonOverTerm.IN_TIME)
			{
				m_kTimeTrial.gameObject.SetActive(true);
				this.m_timeLimit = _sWorld.m_fDungeonOverTermValue;
			}
			else
			{
				m_kTimeTrial.gameObject.SetActive(false);
			}

			if (m_eDungeonOverTerm == DungeonOverTerm.ELIMINATE_ENEMY_SIZE)
			{
				m_kSurvive.gameObject.SetActive(true);
				m_uMaxEnemySize = (int)_sWorld.m_fDungeonOverTermValue;
				m_kSurvive.FindChild("Label_JiSha2").GetComponent<UILabel>().text = m_uMaxEnemySize.ToString();
				m_enemyLeft = m_uMaxEnemySize;
				this.m_lblKillCount.text = 0.ToString();
			}
			else
			{
				m_kSurvive.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Records one kill. m_enemyLeft falls by one but never below 0, and the label shows target
		/// minus remaining. With a target of 15, three calls show "3", and calls past the fifteenth
		/// keep showing "15".
		/// </summary>
		private void UpdateKillCountLabel()
		{
			if (m_eDungeonOverTerm == DungeonOverTerm.ELIMINATE_ENEMY_SIZE)
			{
				m_enemyLeft--;
				if (m_enemyLeft < 0)
				{
					m_enemyLeft = 0;
				}
				this.m_lblKillCount.text = (m_uMaxEnemySize - m_enemyLeft).ToString();
			}
		}
		
		/// <summary>
		/// Only clears m_bTimeLeft. In an IN_TIME dungeon Update keeps counting, because that
		/// condition alone also enables the timer.
		/// </summary>
		public void PauseTime()
		{
			m_bTimeLeft = false;
		}
		/// <summary>
		/// Sets the flag so that dungeons without IN_TIME also count down, and shows the timer.
		/// </summary>
		public void ResumeTime()
		{
			m_bTimeLeft = true;
			m_kTimeTrial.gameObject.SetActive(true);
		}
		public void HideTime()
		{
			m_kTimeTrial.gameObject.SetActive(false);
		}
		/// <summary>
		/// Sets the remaining time to zero, so the next counting Update reaches the time-over
		/// check.
		/// </summary>
		public void ClearTime()
		{
			m_timeLimit = 0.0f;
		}
		public void SetLimitTime(float limittime)
		{
			m_timeLimit	 = limittime;
		}

		/// <summary>
		/// Shows the wave banner. The sprite at index 1 is named from the wave number, so wave 3
		/// gives "zw_hd_gc_wenzi3". Each of the four sprites gets a fresh alpha tween that holds
		/// full opacity for 2 seconds and then fades over 0.4 seconds.
		/// </summary>
		public void NextWave(int nWave)
		{
            string sName = string.Format("zw_hd_gc_wenzi{0:D}", nWave);

            this.m_kSecretSpaceNodeObject[1].GetComponent<UISprite>().spriteName = sName;
			this.m_kSecretSpaceNode.gameObject.SetActive(true);

			for (int i = 0; i < 4; ++i)
			{
				TweenAlpha _kTweenAlpha = this.m_kSecretSpaceNodeObject[i].GetComponent<TweenAlpha>();
				// The old tween is removed before a new one is added, so a repeated call restarts
				// the fade from full opacity.
				if (null != _kTweenAlpha)
				{
					GameObject.Destroy(_kTweenAlpha);
				}

				_kTweenAlpha = this.m_kSecretSpaceNodeObject[i].AddComponent<TweenAlpha>();
				_kTweenAlpha.value = 1.0f;
				_kTweenAlpha.from = 1.0f;
				_kTweenAlpha.to = 0.0f;
				_kTweenAlpha.delay = 2.0f;
				_kTweenAlpha.duration = 0.4f;
				_kTweenAlpha.onFinished.Add(new EventDelegate(delegate()
				{
					this.m_kSecretSpaceNode2.gameObject.SetActive(false);
				}));
			}
		}

		/// <summary>
		/// aArgument[0] must be a boxed float, because the unboxing cast throws for any other type,
		/// including a boxed double. aArgument[1] becomes the time-over callback, or null if it is
		/// not an Action. The seconds are added to the remaining time, and counting starts even
		/// outside IN_TIME dungeons.
		/// </summary>
		public void SetTimeLeft(object[] aArgument)
		{
			float _fTime = (float)aArgument[0];
			
			m_dTimeOver = aArgument[1] as System.Action;
			m_bTimeLeft = true;
			m_kTimeTrial.gameObject.SetActive(true);
			m_timeLimit += _fTime;
		}

		/// <summary>
		/// Animates a time bonus. The label shows it as minutes and seconds, so 90 seconds gives
		/// "+01:30". After a 0.6 second delay it drifts up 20 units and fades over 0.6 seconds,
		/// while RollingTime steps the clock labels toward the new total. This method changes only
		/// labels; m_timeLimit itself is left as it is.
		/// </summary>
		public void ShowPlusTime(float fTime)
		{
			string _sMin = ((uint)(fTime / 60f)).ToString("D2");
			string _sSec = ((uint)(fTime % 60f)).ToString("D2");
			string _sText = string.Format("+{0}:{1}", _sMin, _sSec);
			
			m_kPlusNode.text = _sText;
			m_kPlusNode.gameObject.SetActive(true);

			TweenPosition _kTweenPosition = m_kPlusNode.gameObject.GetComponent<TweenPosition>();
			if (null != _kTweenPosition)
			{
				GameObject.Destroy(_kTweenPosition);
			}

			_kTweenPosition = m_kPlusNode.gameObject.AddComponent<TweenPosition>();
			_kTweenPosition.value = m_kPlusNodeOriginalPlace;
			_kTweenPosition.from = m_kPlusNodeOriginalPlace;
			_kTweenPosition.to = m_kPlusNodeOriginalPlace + new Vector3(0.0f, 20.0f, 0.0f);
			_kTweenPosition.delay = 0.6f;
			_kTweenPosition.duration = 0.6f;
			_kTweenPosition.onFinished.Add(new EventDelegate(delegate()
			{
				this.m_kPlusNode.gameObject.SetActive(false);
			}));

			TweenAlpha _kTweenAlpha = m_kPlusNode.gameObject.GetComponent<TweenAlpha>();
			if (null != _kTweenAlpha)
			{
				GameObject.Destroy(_kTweenAlpha);
			}

			_kTweenAlpha = m_kPlusNode.gameObject.AddComponent<TweenAlpha>();
			_kTweenAlpha.value = 1.0f;
			_kTweenAlpha.from = 1.0f;
			_kTweenAlpha.to = 0.0f;
			_kTweenAlpha.delay = 0.6f;
			_kTweenAlpha.duration = 0.6f;

			// Seven steps of one seventh each. Starting from 90 seconds with a 30 second bonus,
			// the labels rise about 4.29 every 0.1 seconds and end on 120, shown as 02:00.
			float _fDeltaTime = fTime / 7.0f;
			float _fAfterTime = m_timeLimit + fTime;

            StartCoroutine(RollingTime(7, 0.1f, m_timeLimit, _fDeltaTime, _fAfterTime));
			SoundManager.instance.PlaySoundEffect("shuzigundong");
		}
		
		/// <summary>
		/// Each call waits fDuration, adds one step to the shown value and starts the next call
		/// until nTimes reaches 0. The last call writes fAfterTime exactly, so rounding in the
		/// steps never shows in the final label.
		/// </summary>
		private IEnumerator RollingTime(int nTimes, float fDuration, float fTime, float fDeltaTime, float fAfterTime)
		{
			yield return new WaitForSeconds(fDuration);
			
			fTime += fDeltaTime;
			// Minutes and seconds are truncated and padded to two digits, so 125.7 shows 02 and
			// 05.
			m_lblTimeLeftMin.text = ((uint)(fTime / 60f)).ToString("D2");
			m_lblTimeLeftSec.text = ((uint)(fTime % 60f)).ToString("D2");
			
			nTimes--;
			if (nTimes > 0)
			{
				StartCoroutine(RollingTime(nTimes, fDuration, fTime, fDeltaTime, fAfterTime));
			}
			else
			{
				m_lblTimeLeftMin.text = ((uint)(fAfterTime / 60f)).ToString("D2");
				m_lblTimeLeftSec.text = ((uint)(fAfterTime % 60f)).ToString("D2");
			}
		}

		private void Update()
		{
			
			// The timer runs in IN_TIME dungeons, or when SetTimeLeft or ResumeTime has set
			// m_bTimeLeft. It never runs in the tree-challenge world.
			if (m_eDungeonOverTerm == DungeonOverTerm.IN_TIME || m_bTimeLeft)
			{
				if(m_lblTimeLeftMin != null && GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
				{
					// When the secret-space activity reports the dungeon over, the timer is hidden
					// and one frame's time is added back. This cancels the subtraction below, so
					// the value stays frozen.
					if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
					{
						SecretSpaceActivity _kActivity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
						if (_kActivity.m_bDungeonOver)
						{
							m_bTimeLeft = false;
							m_kTimeTrial.gameObject.SetActive(false);
							m_timeLimit += Time.deltaTime;
						}
					}

					// Time only runs after the client-ready message has been sent.
					if (GameClient.Instance.p_kWorld.p_bSentClientReadyMessage)
					{
						m_timeLimit -= Time.deltaTime;
						// IsAlreadyOver makes the callback fire once; after that m_timeLimit keeps
						// falling below zero.
						if (m_timeLimit <= 0.0f && !IsAlreadyOver)
						{
							if (m_dTimeOver != null)
							{
								m_dTimeOver();
							}
							IsAlreadyOver = true;
						}
					}

					m_lblTimeLeftMin.text = ((uint)(m_timeLimit/60f)).ToString("D2");
					m_lblTimeLeftSec.text = ((uint)(m_timeLimit%60f)).ToString("D2");
				}
			}
               
			if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			{
		        UpdateEnergyBar();
			}    
			  
			
			// Shows only the newest queued combo count and replays its scale animation.
			if(m_kCombolNumList.Count > 0)
			{
				m_kComboNum.text =  m_kCombolNumList[m_kCombolNumList.Count -1].ToString();
				PlayCombolAnimation();
				m_kCombolNumList.Clear();	
			}
			
			UpdatePlayerHp();
			UpdateMonsterHp();

			if (GameClient.Instance.m_kFuBenType == FuBenType.Others && GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			{	
				this.UpdateZombieInCameraRegionRelation();
			}

			// Hides the effect that HideGoGo could not hide before it had loaded.
			if (m_bIsNeedHiteGoGo && m_kGoGo != null)
			{
				m_bIsNeedHiteGoGo = false;
				m_kGoGo.SetActive(false);
			}

			// Drops the floating bar when the registered entity dies or loses its object;
			// otherwise the bar follows the entity.
			if (null != this.m_kHPEntity)
			{
				if ((this.m_kHPEntity.p_kEntityObject == null) || (!m_kHPEntity.p_bAlive))
				{
					this.m_kHPEntity = null;
					this.m_kHPBar.gameObject.SetActive(false);
				}
				else
				{
					this.RefreshHPBar(this.m_kHPEntity);
				}
			}

			// In escort worlds the slider mirrors the activity's progress every frame.
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID)
			{
				EscortActivity _kEscortActivity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.Escort) as EscortActivity;
				this.m_kEscortProgressSlider.value = _kEscortActivity.m_fProgress;
			}
		}
		
		private GameObject m_LockSpr;
		private int HuoMoSprLength;
		/// <summary>
		/// Shows the remaining state time as a number and as a bar. The bar width is DemonStateTime
		/// over MONSTER_TRIGGER_TIME times the full width, capped at the full width: a ratio of 0.5
		/// on a 200-wide sprite gives 100, and a ratio above 1 stays at 200. At zero or below, the
		/// bar, label and effect are hidden, and after OnSceneReady the lock sprite appears.
		/// </summary>
		private void UpdateEnergyBar()
		{
			float _fRemainTimeRatio = GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonStateTime/ GlobalVars.MONSTER_TRIGGER_TIME;				
			
			UILabel _nTimeLabel = m_monsterLeftTime.GetComponent<UILabel>();
			
			_nTimeLabel.text = ((int)GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonStateTime).ToString();
			
			m_HuaMoLeftTime.width = Math.Min((int)(_fRemainTimeRatio * HuoMoSprLength),HuoMoSprLength) ;
			
		
			if (GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonStateTime <= 0)
			{
				this.m_HuaMoLeftTime.gameObject.SetActive(false);
				_nTimeLabel.gameObject.SetActive(false);
				if (m_toDemonEffect != null)
				{
					m_toDemonEffect.gameObject.SetActive(false);
				}
				if(m_bBegined)
				{
					m_LockSpr.SetActive(true);
				}
			}
			else
			{
				this.m_HuaMoLeftTime.gameObject.SetActive(true);
				m_LockSpr.SetActive(false);
			}
			
		}
		
		/// <summary>
		/// Loads the effect on first use and applies isShow in the load callback. After that it
		/// only toggles the stored object.
		/// </summary>
		private void SetHuoMoTiaoEffect(bool isShow)
		{
			if(m_HuaMoTiaoEffect == null)
			{
				LoadEffect(GameConfig.EFFECT_UI_XUETIAOSHUAIJIAN,transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Effect_UI_XueTiaoShuaiJian_Root_001").gameObject,delegate(GameObject go) 
				{
					m_HuaMoTiaoEffect = go;
					go.SetActive(isShow);
				}
				);
			}
			else
			{
				m_HuaMoTiaoEffect.SetActive(isShow);
			}
		}
		
		
		/// <summary>
		/// Moves the player trail one step per frame from m_fBeforeHp down toward the new HP. For a
		/// drop from 800 to 600 out of 1000, the trail starts at 0.8, has 0.2 to fall and steps
		/// 0.01, so it reaches about 0.6 after 20 frames. Once m_fDropHp is spent, the trail snaps
		/// to m_fCurHp.
		/// </summary>
		private void UpdatePlayerHp()
		{
			if(m_fDropHp <= 0)
			{
				m_kPlayerHpSprite.fillAmount = m_bIsPlayerBeHited ? (float)m_fCurHp : 1.0f; 
				return;
			}
			
			// The last step zeroes the remaining drop instead of letting it go negative, but the
			// trail still moves one more step this frame.
			if (m_fDropHp <= m_fEveryFrameCutHp)
			{
				m_fDropHp = 0;
			}
			if (m_fDropHp != 0)
				m_fDropHp -= m_fEveryFrameCutHp;
			
			
			m_fBeforeHp -=  m_fEveryFrameCutHp;
			
			m_kPlayerHpSprite.fillAmount = (float)m_fBeforeHp;
		}
		
		/// <summary>
		/// Same stepping for the monster trail inside the current tube. With nothing left to drop,
		/// the trail sits on m_fMonsterCurHp.
		/// </summary>
		private void UpdateMonsterHp()
		{
			if (m_fMonsterDropHp <= 0)
			{
				m_kMonsterTempHp.fillAmount = (float)this.m_fMonsterCurHp;
				return;
			}
			
			if (m_fMonsterDropHp <= m_fEveryFrameCutHp)
			{
				this.m_fMonsterDropHp = 0;
			}
			if (this.m_fMonsterDropHp != 0)
				this.m_fMonsterDropHp -= this.m_fEveryFrameCutHp;
			
			
			this.m_fMonsterBeforeHp -=  this.m_fEveryFrameCutHp;
			
			m_kMonsterTempHp.fillAmount =(float) m_fMonsterBeforeHp;
			
		}

		/// <summary>
		/// Turns an HP change into bar targets. Monsters update the monster panel unless the static
		/// hide flag is set, and cargo monsters are ignored. The self player updates the player bar
		/// and its trail. Any other player is shown in the monster panel as a single bar with a
		/// mirrored portrait.
		/// </summary>
		public void OnEntityHPChanged(Entity kEntity, float fCurrentHP, float fBeforeHP, float fMaxHP)
		{
			// when entity is a monster
			if (kEntity is Monster)
			{
				if (!m_bIsHiteMonsterHP)
				{
					Monster _kMonster = kEntity as Monster;
					if (_kMonster.p_eMonsterType == MonsterType.CARGO)
					{
						return;
					}
					// Bosses split their HP into four tubes of a quarter each. In the guild-boss
					// world the max HP comes from the guild's boss data instead of the event.
					if (_kMonster.p_eMonsterType == MonsterType.BOSS)
					{
						if(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.GUILD_BOSS_DUNGEON_ID)
						{
							GuildBoss kBoss = GameClient.Instance.SelfPlayer.IGuildMgr.GuildSys.IGuild.GuildBossData;
							fMaxHP = (float)kBoss.BossMaxHp;
						}
					if (fCurrentHP > 0.0f)
					{

						m_fEveryTubeHp = fMaxHP / 4.0f;
						
						
						// The tube index is how many full quarters remain, clamped to 0..3. With
						// max 1000 and current 620, a tube holds 250 and floor(2.48) = 2, so tubes
						// 0 to 2 show. At full HP, floor(4) is clamped to 3.
						int nHPCount = (int)Math.Floor(fCurrentHP / this.m_fEveryTubeHp);
						nHPCount = Mathf.Clamp(nHPCount, 0, 3);
							
						for (int i = 0; i < 4; ++i)
						{
							m_kMonsterHp[i].fillAmount =  1;
							m_kMonsterHp[i + 4].fillAmount =  1;
							
							m_kMonsterHp[i].gameObject.SetActive(i <= nHPCount);
							m_kMonsterHp[i + 4].gameObject.SetActive(i <= nHPCount);
						}
							
							
						// Trail values are relative to the active tube. With a previous HP of 700,
						// the trail starts at (700-500)/250 = 0.8, the target is 0.48, the drop is
						// 0.32, and each frame moves 0.32/20 = 0.016.
						m_kMonsterTempHp = m_kMonsterHp[nHPCount + 4];
						this.m_fMonsterBeforeHp = (fBeforeHP - nHPCount * this.m_fEveryTubeHp) / this.m_fEveryTubeHp;
						this.m_fMonsterCurHp = (fCurrentHP - nHPCount * this.m_fEveryTubeHp) / this.m_fEveryTubeHp;
						this.m_fMonsterDropHp = this.m_fMonsterBeforeHp - m_fMonsterCurHp;

						m_kMonsterHp[nHPCount].fillAmount = (fCurrentHP - nHPCount * this.m_fEveryTubeHp) / this.m_fEveryTubeHp;

						m_fEveryFrameCutHp = this.m_fMonsterDropHp / MAX_SIZE;
						m_fEveryFrameCutHp = System.Math.Round(m_fEveryFrameCutHp, 5);

						if (m_fEveryFrameCutHp < EVERYCUTHP)
						{
							m_fEveryFrameCutHp = EVERYCUTHP;
						}
					}
					else
					{
						// At zero HP all eight tube sprites are hidden.
						for (int i = 0; i < 4; ++i)
						{
							m_kMonsterHp[i].gameObject.SetActive(false);
							m_kMonsterHp[i + 4].gameObject.SetActive(false);
						}
					}
					}
					else
					{
						// Non-boss monsters use a single bar. Tubes 1 to 3 and their clones are
						// hidden, tube 0 gets the fraction of max HP, and its clone at index 4
						// trails it.
						for (int i = 3; i > 0; --i)
						{
							m_kMonsterHp[i].gameObject.SetActive(false);
							m_kMonsterHp[i + 4].gameObject.SetActive(false);
						}
						m_kMonsterTempHp = m_kMonsterHp[4];
						m_fMonsterBeforeHp = fBeforeHP/ fMaxHP;
						m_fMonsterCurHp = fCurrentHP / fMaxHP;
						m_fMonsterDropHp = m_fMonsterBeforeHp - m_fMonsterCurHp;
						
						m_kMonsterHp[0].fillAmount = fCurrentHP / fMaxHP;


						this.m_fEveryFrameCutHp = this.m_fMonsterDropHp / MAX_SIZE;
						this.m_fEveryFrameCutHp = System.Math.Round(this.m_fEveryFrameCutHp, 5);

						if (m_fEveryFrameCutHp < EVERYCUTHP)
						{
							this.m_fEveryFrameCutHp = EVERYCUTHP;
						}
					}
					
					this.m_kMonsterHpPanel.SetActive(true);
					this.mMonsterPortraitSprite.spriteName = kEntity.p_kEntityTemplate.m_sPortrait;
					this.mMonsterPortraitSprite.transform.localScale = Vector3.one;
					int _iLevel = _kMonster.Data.GetAttribute("level").AttributeValue.AsInt();
					// In the MG challenge world, levels of 60 and above show as "?".
					if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
					{
						this.m_kMonsterLevel.text = _iLevel >= 60 ? "?" : _iLevel.ToString();
					}
					else
					{
						this.m_kMonsterLevel.text = _iLevel.ToString();
					}
					this.m_kMonsterName.text = _kMonster.Data.GetAttribute("name").AttributeValue.AsString();

					// A kill shows the cross and starts Hide, which closes the panel after 2
					// seconds; a later event with HP above zero stops it. Hide is started by name
					// because only the named form lets StopCoroutine cancel it by name.
					if (fCurrentHP <= 0.0f)
					{
						m_kDieCha.SetActive(true);
						StartCoroutine("Hide");
					}
					else
					{
						m_kDieCha.SetActive(false);
						StopCoroutine("Hide");
					}

				}
			}
			else //when entity is a player
			if (kEntity == GameClient.Instance.SelfPlayer)
			{
				// For the self player the bar jumps to the new fraction at once, while the trail
				// is set to fall from the old one.
				m_bIsPlayerBeHited = true;
				Player _kPlayer = kEntity as Player;

				this.m_fBeforeHp = fBeforeHP / fMaxHP ;
				this.m_fDropHp =  (fBeforeHP - fCurrentHP ) / fMaxHP;
				this.m_fCurHp = fCurrentHP / fMaxHP;

				this.m_fEveryFrameCutHp = this.m_fDropHp / MAX_SIZE;
				this.m_kPlayerHP.fillAmount =  fCurrentHP / fMaxHP;
				this.m_fEveryFrameCutHp = System.Math.Round (this.m_fEveryFrameCutHp, 5);

				this.m_fPlayerCurHp = fCurrentHP;
				
				if (m_fEveryFrameCutHp < EVERYCUTHP)
				{
					this.m_fEveryFrameCutHp = EVERYCUTHP;
				}
			}
			else if (kEntity is Player)
			{
					// Another player is drawn like a non-boss monster, on tube 0 with the trail at
					// index 4.
					for (int i = 3; i > 0; --i)
					{
						m_kMonsterHp[i].gameObject.SetActive(false);
						m_kMonsterHp[i + 4].gameObject.SetActive(false);
					}
					m_kMonsterTempHp = m_kMonsterHp[4];
					m_fMonsterBeforeHp = fBeforeHP/ fMaxHP;
					m_fMonsterCurHp = fCurrentHP / fMaxHP;
					m_fMonsterDropHp = m_fMonsterBeforeHp - m_fMonsterCurHp;
					
					m_kMonsterHp[0].fillAmount = fCurrentHP / fMaxHP;
					
					

					this.m_fEveryFrameCutHp = this.m_fMonsterDropHp / MAX_SIZE;
					this.m_fEveryFrameCutHp = System.Math.Round(this.m_fEveryFrameCutHp, 5);

					if (m_fEveryFrameCutHp < EVERYCUTHP)
					{
						this.m_fEveryFrameCutHp = EVERYCUTHP;
					}

				Player _kMonster = kEntity as Player;
					
					this.m_kMonsterHpPanel.SetActive(true);
					mMonsterPortraitSprite.spriteName = kEntity.p_kEntityTemplate.m_sPortrait;
					// A negative x scale mirrors the portrait for players.
					mMonsterPortraitSprite.transform.localScale = new Vector3(-1,1,1);
					m_kMonsterLevel.text = _kMonster.Data.GetAttribute("level").AttributeValue.AsUInt().ToString();
					m_kMonsterName.text = _kMonster.Data.GetAttribute("name").AttributeValue.AsString();
					
					if (fCurrentHP <= 0.0f)
					{
						m_kDieCha.SetActive(true);
						StartCoroutine("Hide");
					}
					else
					{
						m_kDieCha.SetActive(false);
						StopCoroutine("Hide");
					}
			}	
			
		}

		/// <summary>
		/// Starts the floating HP bar for this entity. Update refreshes or hides it every frame.
		/// </summary>
		public void RegisterHPEntity(Beatener kBeatener)
		{
			m_kHPEntity = kBeatener;
		}

		/// <summary>
		/// Sets the slider to current over max HP. Then it moves the bar to the entity's place plus
		/// the template's head-board offsets, projected to screen through the scene camera and back
		/// through the UI camera, with local z forced to 0. Without a UI camera it returns after
		/// updating the slider, leaving position and visibility unchanged.
		/// </summary>
		public void RefreshHPBar(Beatener kBeatener)
		{		
			float _fHP = kBeatener.m_fHP / kBeatener.p_fMaxHP;
			UISlider _kSlide = this.m_kHPBar.GetComponent<UISlider>();
			_kSlide.value = _fHP;
			
			Vector3 _kVector3 = kBeatener.p_kEntityObject.p_kPlace;
			
			_kVector3.x += kBeatener.p_kEntityTemplate.m_fHeadBoardOffsetX;
			_kVector3.y += kBeatener.p_kEntityTemplate.m_fHeadBoardOffsetY;
			
			if (null == CameraMgr.instance.uiCamera)
			{
				return;
			}
			
			Vector2 _kScreenPosition = CameraMgr.instance.SceneCamera.WorldToScreenPoint(_kVector3);
			Vector3 _kUniverPosition = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(_kScreenPosition.x, _kScreenPosition.y, 0));
			this.m_kHPBar.position = _kUniverPosition;
			this.m_kHPBar.localPosition = new Vector3(this.m_kHPBar.localPosition.x, this.m_kHPBar.localPosition.y, 0);
			
			this.m_kHPBar.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Ends the monster display. The static flag stops further monster HP updates, the panel
		/// and exit button hide, and the state UI is reset as for a failed switch. The kill effect
		/// loads on first use. HideKillEffect removes its own subscription when the after-clear
		/// event fires.
		/// </summary>
		public void BossDead()
		{
			m_bIsHiteMonsterHP = true;
			m_kMonsterHpPanel.SetActive(false);
			m_btnExitDungone.SetActive(false);
			
			OnDemonSucceedEvent(false);
			
			if(m_kJiSha == null)
			{
				LoadEffect(
				           GameConfig.EFFECT_COMMOM_JISHA,
				           transform.FindChild("Camera/Anchor_Center/Panel/Panel_Effect_JiSha/Effect_UI_Common_JiSha_Roo1_001").gameObject , 
				           delegate(GameObject go) { 
					           go.SetActive(true);
					           m_kJiSha = go;
				           }
				           );
			}
			
			EventCenter.Instance.m_dAfterClearDungeonEffect += HideKillEffect;
		}
		
		private void HideKillEffect()
		{
			if(m_kJiSha != null)
				m_kJiSha.SetActive(false);
			
			EventCenter.Instance.m_dAfterClearDungeonEffect -= HideKillEffect;
		}

		/// <summary>
		/// Started by name so that OnEntityHPChanged can cancel it.
		/// </summary>
		private IEnumerator Hide()
		{
			yield return new WaitForSeconds(2f);
			m_kMonsterHpPanel.SetActive(false);
		}

		/// <summary>
		/// A combo of 2 shows the panel and slides it to LianJiPos over 0.4 seconds, playing the
		/// number animation on arrival. Higher counts are queued for Update, and 6 or more also
		/// plays a sound. While the panel is visible, a pending CloseCombo is stopped first, and a
		/// new 2 second close is started for counts of 2 or more.
		/// </summary>
		private void ShowPlayerCombo(uint combpNum)
		{
			if(m_kComboPanel.activeSelf)
			{
				StopCoroutine("CloseCombo");
			}
			if(combpNum == 2)
			{
				m_kComboNum.text = combpNum.ToString();
				m_kComboPanel.SetActive(true);	
				Vector3 _uiTargetPos = WorldToUIPOsiton(m_kLianJiPos);
				iTween.MoveTo(m_kLianJiPanel,iTween.Hash("time",0.4f,"position",_uiTargetPos,"easetype","easeInCubic","onComplete","PlayCombolAnimation","onCompleteTarget",gameObject));
				
				StartCoroutine("CloseCombo");
			}
			else if(combpNum > 2)
			{
				if(combpNum >= 6)
				{
					SoundManager.instance.PlayCategorySoundEffect("Combo", null);
				}
				m_kComboPanel.SetActive(true);
				m_kCombolNumList.Add(combpNum);
				StartCoroutine("CloseCombo");
			}
		}
		
		/// <summary>
		/// Converts a UI object's position to screen space and back through the UI camera with z 0.
		/// The result serves as the iTween target and as the reset position.
		/// </summary>
		private Vector3 WorldToUIPOsiton(GameObject kGameObject)
		{
			Vector3 _target = kGameObject.transform.position;
			
			
			Vector3 _uiTargetPos = CameraMgr.instance.uiCamera.WorldToScreenPoint(_target);
			Vector3 _uiTargetInLeft = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(_uiTargetPos.x,_uiTargetPos.y,0));
			
			return _uiTargetInLeft;
		}
		
		/// <summary>
		/// Rewinds the clip to 0 before playing, so rapid counts restart the scale from the
		/// beginning.
		/// </summary>
		private void PlayCombolAnimation()
		{
			
			m_comboNumAnimation["ComboNum_Scale"].time = 0;
			m_comboNumAnimation.Play("ComboNum_Scale");
			m_comboNumAnimation.wrapMode = WrapMode.Once;
		}
		
		/// <summary>
		/// After 2 seconds, hides the panel and moves it back to LianJiZero with local z 0, so the
		/// next combo of 2 slides in again. It also drops any queued counts.
		/// </summary>
		private IEnumerator CloseCombo()
		{
			yield return new WaitForSeconds(2f);
			m_kComboPanel.SetActive(false);

			
			Vector3 kStartPos = WorldToUIPOsiton(m_kLianJiZero);
			this.m_kLianJiPanel.transform.position = kStartPos;
			
			m_kLianJiPanel.transform.localPosition = new Vector3(m_kLianJiPanel.transform.localPosition.x, m_kLianJiPanel.transform.localPosition.y, 0);
			
			m_kCombolNumList.Clear();
		}

		/// <summary>
		/// 仙界副本
		/// </summary>
		private void ShowActivityRule(System.Action dDone)
		{
			// Shows the rule panel and fades it out over 1 second after a 1.5 second delay, then
			// hides it and calls dDone if one was given.
			this.m_kSecretSpaceNode2.gameObject.SetActive(true);
			TweenAlpha _kTweenAlpha = this.m_kSecretSpaceNode2.gameObject.AddComponent<TweenAlpha>();
			_kTweenAlpha.delay = 1.5f;
			_kTweenAlpha.from = 1.0f;
			_kTweenAlpha.to = 0.0f;
			_kTweenAlpha.duration = 1.0f;
			_kTweenAlpha.onFinished.Add(new EventDelegate(delegate()
			{
				this.m_kSecretSpaceNode2.gameObject.SetActive(false);
				if (null != dDone)
				{
					dDone();
				}
			}));
		}
		
		/// <summary>
		/// 押运副本
		/// </summary>
		private void ShowEscortActivity(System.Action dDone)
		{
			// Same fade, applied only to the Sprite_Shouhu child. The parent panel stays active
			// with the progress slider that Update drives in escort worlds.
			this.m_kSecretSpaceNode3.gameObject.SetActive(true);
			Transform _kNode = this.m_kSecretSpaceNode3.Find("Sprite_Shouhu");
			TweenAlpha _kTweenAlpha = _kNode.gameObject.AddComponent<TweenAlpha>();
			_kTweenAlpha.delay = 1.5f;
			_kTweenAlpha.from = 1.0f;
			_kTweenAlpha.to = 0.0f;
			_kTweenAlpha.duration = 1.0f;
			_kTweenAlpha.onFinished.Add(new EventDelegate(delegate()
			{
				_kNode.gameObject.SetActive(false);
				if (null != dDone)
				{
					dDone();
				}
			}));
		}
               

		public void ShowGuildBossTime()
		{

			m_kTimeTrial.gameObject.SetActive(true);

		}

		/// <summary>
		/// Hides the combat HUD, resets both player bars to full and sets the cached HP to max.
		/// Setting the exit button's onClick to null removes all its listeners, and ShowUIofPart
		/// assigns the handler back.
		/// </summary>
		public void HiteUIofPart()
		{
			m_kTopRightPanel.gameObject.SetActive(false);

			m_bIsPlayerBeHited = false;
			m_kTopLeftPanel.SetActive(false);
			m_kPlayerHP.fillAmount = 1.0f;
			m_kPlayerHpSprite.fillAmount = 1.0f;
			m_kMonsterHpPanel.SetActive(false);
			m_kAutoCombat.SetActive(false);
			m_kTimeTrial.gameObject.SetActive(false);
			m_kSurvive.gameObject.SetActive(false);
			m_kAutoPrompt.gameObject.SetActive(false);
			m_fPlayerCurHp = GameClient.Instance.SelfPlayer.Data.GetAttribute("hpmax").AttributeValue.AsFloat();
			if (m_kGoGo != null)
			{
				m_kGoGo.SetActive(false);
			}
			m_monsterHead.gameObject.SetActive(false);
			if (m_toDemonEffect != null)
			{
				m_toDemonEffect.gameObject.SetActive(false);
			}
			m_btnExitDungone.SetActive(false);
			UIEventListener.Get(m_btnExitDungone).onClick = null;
			m_kSecretSpaceNode3.gameObject.SetActive(false);

			if (transform.FindChild("Camera/Panel_Effect") != null)
			{
				transform.FindChild("Camera/Panel_Effect").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Restores the HUD. The timer or kill panel reappears only for the matching end condition,
		/// and the auto prompt only if auto combat was on. Assigning onClick instead of adding to
		/// it leaves exactly one exit handler.
		/// </summary>
		public void ShowUIofPart()
		{
			m_bIsPlayerBeHited = false;
			if (m_eDungeonOverTerm == DungeonOverTerm.IN_TIME)
			{
				m_kTimeTrial.gameObject.SetActive(true);
			}
			if (m_eDungeonOverTerm == DungeonOverTerm.ELIMINATE_ENEMY_SIZE)
			{
				m_kSurvive.gameObject.SetActive(true);
			}
			if (m_bIsAuto)
			{
				m_kAutoPrompt.gameObject.SetActive(true);
			}
			
			m_fPlayerCurHp =  GameClient.Instance.SelfPlayer.Data.GetAttribute("hpmax").AttributeValue.AsFloat();
			m_btnExitDungone.SetActive(true);
			UIEventListener.Get(m_btnExitDungone).onClick = OnExitChallengeMGDungeon;
			m_kPlayerHP.fillAmount = 1.0f;
			m_kPlayerHpSprite.fillAmount = 1.0f;
			m_kTopLeftPanel.SetActive(true);
			m_kTopRightPanel.SetActive(true);
			m_kAutoCombat.SetActive(true);
			if (m_kGoGo != null && m_kGoGo.activeInHierarchy)
			{
				m_kGoGo.SetActive(true);
			}
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
			{
				m_monsterHead.gameObject.SetActive(false);
				m_playerHead.gameObject.collider.enabled = false;
			}
			m_DemoningImage.gameObject.SetActive(false);
			m_monsterLeftTime.gameObject.SetActive(false);
			if (transform.FindChild("Camera/Panel_Effect") != null)
			{
				transform.FindChild("Camera/Panel_Effect").gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Starts the looping sound. On the first call it loads the effect with a looping
		/// animation; later calls reactivate the loaded effect.
		/// </summary>
		public void ShowGoGo()
		{
			m_uGoSoundID = SoundManager.instance.LoopPlaySoundEffect("GOGuideSound", true);
			if (m_kGoGo == null)
			{ 
				LoadEffect(GameConfig.EFFECT_UI_ZITI, transform.FindChild("Camera/Anchor_Right/Panel_Effect/Effect_UI_ZiTi_Root_001").gameObject, delegate(GameObject go) {
					go.SetActive(true);
					m_kGoGo = go;
					m_kGoGo.animation.wrapMode = WrapMode.Loop;
				}
				);
			}
			if (m_kGoGo != null)
			{
				m_kGoGo.SetActive(true);
				m_kGoGo.animation.wrapMode = WrapMode.Loop;
			}
		}



		/// <summary>
		/// Stops the sound after 0.3 seconds. If the effect has not loaded yet, the flag lets
		/// Update hide it later.
		/// </summary>
		public void HideGoGo()
		{
			StartCoroutine(this.DelayStopSound());
			if (m_kGoGo != null)
			{
				m_kGoGo.SetActive(false);
			}
			else
			{
				m_bIsNeedHiteGoGo = true;
			}

		}
		private IEnumerator DelayStopSound()
		{
			yield return new WaitForSeconds(0.3f);
			SoundManager.instance.StopSound(m_uGoSoundID);
			m_uGoSoundID = 0;
		}

		
		/// <summary>
		/// Toggles the player's auto-combat flag and the prompt, but not while the cached HP is
		/// within float.Epsilon of zero.
		/// </summary>
		private void AutoCombatClick(GameObject button)
		{
			if (!((m_fPlayerCurHp >= -float.Epsilon) && (m_fPlayerCurHp <= float.Epsilon)))
			{
				GameClient.Instance.SelfPlayer.IsAutoCombat = !GameClient.Instance.SelfPlayer.IsAutoCombat;
				SetAutoCombot(GameClient.Instance.SelfPlayer.IsAutoCombat);
			}
		}

		private void SetAutoCombot(bool auto)
		{
			if (auto)
			{
				m_bIsAuto = true;
				m_kAutoPrompt.gameObject.SetActive(true);
			}
			else
			{
				m_bIsAuto = false;
				m_kAutoPrompt.gameObject.SetActive(false);
			}
		}

		private void HideAutoComatAndHuamo()
		{
			EnableAutoCombat(false);
		}
		
		private void ShowAutoComatAndHuamo()
		{
			EnableAutoCombat(true);
		}

		/// <summary>
		/// Applies only when there is a current demon outside the novice dungeon. In that case the
		/// head click and the Camera/Panel_Effect node follow bEnable.
		/// </summary>
		public void EnableHuaMoButton(bool bEnable)
		{
			if (null != GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon &&
			    GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			{
				m_playerHead.gameObject.collider.enabled = bEnable;
				if (transform.FindChild("Camera/Panel_Effect") != null)
				{
					transform.FindChild("Camera/Panel_Effect").gameObject.SetActive(bEnable);
				}
			}
		}

		/// <summary>
		/// Below the open level the head stays covered and unclickable whatever bEnable is. At or
		/// above it, with a current demon outside the novice dungeon, the cover shows when bEnable
		/// is false and the click follows bEnable.
		/// </summary>
		public void HideHuaMoFunc(bool bEnable)
		{
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
			{
				transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Dang").gameObject.SetActive(true);
				m_playerHead.gameObject.collider.enabled = false;
			}
			else
			{
				if (null != GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon &&
				    GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
				{
					transform.FindChild("Camera/Anchor_TopLeft/Panel_JueSe/Sprite_Dang").gameObject.SetActive(!bEnable);
					m_playerHead.gameObject.collider.enabled = bEnable;
				}
			}
		}
		
		/// <summary>
		/// Escort worlds and an active GuChenNiXi activity leave the toggle untouched. Otherwise
		/// disabling always hides the toggle, and enabling shows it in every world except the
		/// novice dungeon.
		/// </summary>
		public void EnableAutoCombat(bool bEnable)
		{
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID)
			{
				return;
			}

			Activity _kGuChenNiXiActivity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi);
			if (_kGuChenNiXiActivity.IsActive())
			{
				return;
			}
			
			if (null != m_kAutoCombat)
			{
				if (!bEnable || GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
				{
					m_kAutoCombat.SetActive(bEnable);
				}
			}
		}

		/// <summary>
		/// Head click. Loads the refresh effect on first use. Then, outside the novice dungeon and
		/// only if a state manager exists, it disables both heads and the exit button until
		/// OnDemonSucceedEvent re-enables them, asks the state manager to switch, and counts the
		/// use in the dungeon behaviour record.
		/// </summary>
		private void OnMonsterTrigger(GameObject btn)
		{
            
            if (m_toDemonEffect == null)
            {
                LoadEffect(GameConfig.EFFECT_SHUAXIN, m_kShuaXinRoot, delegate(GameObject go) {
                    m_toDemonEffect = go.transform;
                });
            }

            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
			{
				return;
			}
			if(GameClient.Instance.SelfPlayer.IDemonStateMgr == null)
			{
				return;
			}

			m_monsterHead.gameObject.collider.enabled = false;
			m_playerHead.gameObject.collider.enabled = false;
			m_btnExitDungone.collider.enabled = false;
			
			if (GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState == DemonStateMgr.EDemonState.Human)
			{
				GameClient.Instance.SelfPlayer.IDemonStateMgr.Switch();
				
				// Completes the novice guide task when the guide's check on this object's name
				// passes.
				if(Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
				{
					Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
				}
			}
			if (GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState == DemonStateMgr.EDemonState.Demon)
			{
				GameClient.Instance.SelfPlayer.IDemonStateMgr.Switch();
			}
			{
				BehaviourRecordDungeon _kRecordDungeon = Singleton<PlayerBehaviourRecordMgr>.Instance.GetDungeonRecordObject();
				_kRecordDungeon.SetRecordData.uHuaMoTimes++;
			}
		}
		
		/// <summary>
		/// Shows the bar effect while the player data's Demon flag is set, and swaps the portrait
		/// to the current template's.
		/// </summary>
		private void UpdatePlayerPortrait()
		{
			EntityTemplate _kTemplate = GameClient.Instance.SelfPlayer.GetEntityTemplate();
			if (GameClient.Instance.SelfPlayer.Data.Demon) 
			{
				SetHuoMoTiaoEffect(true);
			}
			else 
			{
				SetHuoMoTiaoEffect(false);
			}
			m_playerHead.FindChild("Background").GetComponent<UISprite>().spriteName = _kTemplate.m_sPortrait;
			
		}
		
		/// <summary>
		/// The exit button's collider is enabled exactly when the flag is true.
		/// </summary>
		private void OnInProcessDemonEvent(bool bIsInProcessDemon)
		{
			m_btnExitDungone.GetComponent<BoxCollider>().enabled = bIsInProcessDemon;
		}
		
		/// <summary>
		/// Outside the novice dungeon, shows or hides the time label, the refresh effect and the
		/// head image to match the result, and plays the effect on success. It also re-enables the
		/// clicks that OnMonsterTrigger disabled.
		/// </summary>
		private void OnDemonSucceedEvent(bool bIsSucceed)
		{			
			if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			{
				if (bIsSucceed)
					PlayToDemonEffect();
				
				m_monsterLeftTime.GetComponent<UILabel>().gameObject.SetActive(bIsSucceed);
				if (null != m_toDemonEffect)
				{
					m_toDemonEffect.gameObject.SetActive(bIsSucceed);
				}
				m_DemoningImage.gameObject.SetActive(bIsSucceed);
				m_monsterHead.gameObject.collider.enabled = true;
				m_playerHead.gameObject.collider.enabled = true;
			}
		}
		
		/// <summary>
		/// Sets the clip to play once, activates the effect and plays it.
		/// </summary>
		private void PlayToDemonEffect()
		{
			if (null != m_toDemonEffect)
			{
				Animation _kAnimationCompoent = m_toDemonEffect.animation;
				_kAnimationCompoent["Effect_ShuaXin"].wrapMode = WrapMode.Once;
				_kAnimationCompoent["Effect_ShuaXin"].clip.wrapMode = WrapMode.Once;
				m_toDemonEffect.gameObject.SetActive(true);
				_kAnimationCompoent.Play();
			}
		}

		/// <summary>
		/// If the MG challenge is already won, it only shows the notice from the string table.
		/// Otherwise it disables input and shows an alert with EnterTown and Cancel as its
		/// callbacks; Cancel re-enables input.
		/// </summary>
		private void OnExitChallengeMGDungeon(GameObject btn)
		{

			if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.MGChallengeState == ChallengeState.Won)
			{
				StringTable _kTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
				string kNotice = _kTable.GetString("MG_EXIT_NOTICE");
				UIMgr.instance.CallAlertWindow(kNotice);
				return;
			}
			InputMgr.Instance.Disable();
			UIMgr.instance.CallAlertWindow("确定要退出副本吗？", EnterTown, Cancel);
		}

		private void Cancel()
		{
			InputMgr.Instance.Enable();
		}

		/// <summary>
		/// Requests the town and closes this HUD through UIMgr.
		/// </summary>
		private void EnterTown()
		{		
			GameClient.Instance.RequestEnterTown();
			UIMgr.instance.CloseUi<UIDungeonCombat>();
		}

		private void HideExitChallengeMGDungeonBtn()
		{
			m_btnExitDungone.SetActive(false);
		}
		private void ExitImmortalTree()
		{
			GameObject.Destroy(this.GetComponent<UIImmortalTreeDungeon>());
		}
		private void ExitGuildBossDungeon()
		{
            GameObject.Destroy(this.GetComponent<UIBangPaiBossDungeon>());
		}
		/// <summary>
		/// Stops the GO sound if it is still playing and removes each EventCenter handler. Removing
		/// a handler that was never added, such as the activity handler outside world 999998,
		/// leaves the delegate unchanged.
		/// </summary>
		private void OnDestroy()
		{
			if (m_uGoSoundID != 0)
			{
				SoundManager.instance.StopSound(m_uGoSoundID);
			}

			EventCenter.Instance.m_dOnDamage -= ShowDamageNum;
			EventCenter.Instance.m_dEntityHPChangeEvent -= OnEntityHPChanged;
			EventCenter.Instance.m_dPlayerDoubleHit -= ShowPlayerCombo;
			EventCenter.Instance.m_dPickDropGold -= ShowPickDropGoldNum;
			EventCenter.Instance.m_dSceneReadyEvent -= OnSceneReady;
			EventCenter.Instance.m_dAfterClearDungeonEffect -= HideKillEffect;
			EventCenter.Instance.m_dActivityActiveEvent -= this.HandleActivityActiveEvent;
			EventCenter.Instance.m_dRecoverHPInDose -= RecoverHPInDose;
			EventCenter.Instance.m_dDemonSucceedEvent -= OnDemonSucceedEvent;
			EventCenter.Instance.m_dInProcessDemonEvent -= OnInProcessDemonEvent;
		}

		/// <summary>
		/// Puts the parent panels of the auto-combat toggle and the player head at render queue
		/// 2900.
		/// </summary>
		public void SetBtnRenderQ()
		{
			this.m_kAutoCombat.transform.parent.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
			this.m_kAutoCombat.transform.parent.GetComponent<UIPanel>().startingRenderQueue = 2900;
			this.m_playerHead.transform.parent.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
			this.m_playerHead.transform.parent.GetComponent<UIPanel>().startingRenderQueue = 2900;
		}

		/// <summary>
		/// Runs when the scene is ready. It forces auto combat on in the demon-challenge world. It
		/// unlocks the head when the player has a current demon outside the novice dungeon, and
		/// hides the head button otherwise. It notifies the activity manager in secret-space,
		/// escort and counterattack worlds, and finally sets m_bBegined.
		/// </summary>
		public void OnSceneReady(bool bFirst)
		{
			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.DEMON_CHALLENGE_DUNGEON_ID)
			{
				GameClient.Instance.SelfPlayer.IsAutoCombat = true;
				SetAutoCombot(GameClient.Instance.SelfPlayer.IsAutoCombat);
				this.m_kAutoCombat.GetComponent<UIToggle>().value = true;
			}

			if ((null != GameClient.Instance.SelfPlayer.PlayerDemonMgr.CurrentDemon) &&
				GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
			{

				m_monsterHead.FindChild("Sprite_locked").gameObject.SetActive(false);
				m_playerHead.gameObject.collider.enabled = true;
			}
			else
			{
				m_monsterHead.gameObject.SetActive(false);
				m_playerHead.gameObject.collider.enabled = false;
			}

			if ((GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID) ||
				(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID) ||
			    (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID))
			{
				Singleton<ActivityMgr>.Instance.HandleEnterChallenge();

			}
			this.m_bBegined = true;
		}

		/// <summary>
		/// Adds the component at most once per object.
		/// </summary>
		private void AddUIZombieRevange()
		{
			if (null == this.gameObject.GetComponent<UIZombieRevange>())
			{
				this.gameObject.AddComponent<UIZombieRevange>();
			}
		}

		private void HandleActivityActiveEvent(ActivityID eActivityID, bool bActive)
		{
			if ((eActivityID == ActivityID.GuChenNiXi) && bActive)
			{
				this.AddUIZombieRevange();
			}
		}
		
		private void HideAutoAI()
		{
			transform.FindChild("Camera/Anchor_Left/Panel_TuoGuan/Toggle").gameObject.SetActive(false);
		}

		/// <summary>
		/// Counts 3, 2, 1 in one-second steps before showing Go.
		/// </summary>
		private void BeginCountDown(System.Action dAfterCountDown)
		{
			this.m_kTimeCounterLabel = GetNodeInUniqueLeafNodeName("Label_Daojishi").GetComponent<UILabel>();
			this.m_kTimeCounterLabel.alpha = 1.0f;
			this.m_kOldScale = Vector3.one * 2.0f;
			this.m_kGo = GetNodeInUniqueLeafNodeName("Sprite_Go");
			StartCoroutine(this.CountDown(3, 1.0f, dAfterCountDown));
		}


		/// <summary>
		/// Each step plays a sound and runs a fresh scale-and-fade tween on the number, then waits
		/// and starts the next step with nNumber - 1. At 0 it hides the number, shows Go, calls
		/// dAfterCountDown, tells the activity manager the challenge started, and hides Go one
		/// interval later. Negative numbers do nothing.
		/// </summary>
		private IEnumerator CountDown(int nNumber, float fInterval, System.Action dAfterCountDown)
		{
			if (nNumber == 0)
			{
				this.m_kTimeCounterLabel.gameObject.SetActive(false);
				SoundManager.instance.PlaySoundEffect("GOGuideSound");
				this.m_kGo.gameObject.SetActive(true);
				if (null != dAfterCountDown)
				{
					dAfterCountDown();
				}
				Singleton<ActivityMgr>.Instance.HandleChallengeStart();
				yield return new WaitForSeconds(fInterval);
				this.m_kGo.gameObject.SetActive(false);
			}
			else if (nNumber > 0)
			{
				SoundManager.instance.PlaySoundEffect("Daojishi");
				this.m_kTimeCounterLabel.gameObject.SetActive(true);
				this.m_kGo.gameObject.SetActive(false);
				this.m_kTimeCounterLabel.text = nNumber.ToString();
				TweenScale _kTween = this.m_kTimeCounterLabel.gameObject.GetComponent<TweenScale>();
				if (null != _kTween)
				{
					GameObject.Destroy(_kTween);
				}
				_kTween = this.m_kTimeCounterLabel.gameObject.AddComponent<TweenScale>();
				_kTween.from = Vector3.zero;
				_kTween.to = this.m_kOldScale;
				_kTween.duration = 0.3f;
				TweenAlpha _kTweenAlpha = this.m_kTimeCounterLabel.gameObject.GetComponent<TweenAlpha>();
				if (null != _kTweenAlpha)
				{
					GameObject.Destroy(_kTweenAlpha);
				}
				_kTweenAlpha = this.m_kTimeCounterLabel.gameObject.AddComponent<TweenAlpha>();
				_kTweenAlpha.value = 1.0f;
				// When the scale-in ends, a second pair of tweens shrinks and fades the number out
				// over 0.4 seconds, after a 0.2 second delay.
				_kTween.onFinished.Add(new EventDelegate(delegate() 
				{
					TweenScale _kIn = this.m_kTimeCounterLabel.gameObject.GetComponent<TweenScale>();
					if (null != _kIn)
					{
						GameObject.Destroy(_kIn);
					}
					_kIn = this.m_kTimeCounterLabel.gameObject.AddComponent<TweenScale>();
					_kIn.from = this.m_kOldScale;
					_kIn.to = Vector3.zero;
					_kIn.delay = 0.2f;
					_kIn.duration = 0.4f;
					TweenAlpha _kInTween = this.m_kTimeCounterLabel.gameObject.GetComponent<TweenAlpha>();
					if (null != _kInTween)
					{
						GameObject.Destroy(_kInTween);
					}
					_kInTween = this.m_kTimeCounterLabel.gameObject.AddComponent<TweenAlpha>();
					_kInTween.value = 1.0f;
					_kInTween.from = 1.0f;
					_kInTween.to = 0.0f;
					_kInTween.delay = 0.2f;
					_kInTween.duration = 0.4f;
				}));
				yield return new WaitForSeconds(fInterval);
				StartCoroutine(this.CountDown(nNumber - 1, fInterval, dAfterCountDown));
			}
		}

		/// <summary>
		/// Forwards the time reduction to the guild-boss component only when it is attached. The
		/// bool cast uses Unity's object existence check.
		/// </summary>
		public void CutDownBangPaiBossDungeonTime(float backtime)
		{

			if((bool)this.gameObject.GetComponent<UIBangPaiBossDungeon>())
			{
				UIBangPaiBossDungeon uibangpaibossdungeon = this.gameObject.GetComponent<UIBangPaiBossDungeon>();
				uibangpaibossdungeon.CutDownTime(backtime);
			}
		}
	}
}
