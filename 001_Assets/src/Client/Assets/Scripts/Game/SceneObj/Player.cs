/*
 * Represents a player character in the scene: it owns a set of per-player feature managers, builds
 * its head board UI, chooses which avatar gear and skill effects to load, and switches its combat
 * and skills while in demon form. InitManagers creates the managers. Update ticks them each frame
 * and Dispose releases them; both null-check every one, so a player works without its managers.
 * Head board setup runs in InitHeadBoard, is refreshed by OnEnterScene and attribute-change
 * events, and is torn down in ReleaseHeadBoard. The gear shown and preloaded is merged in
 * GetStyleComponentWithLevel from base style, equipped or stored gear, and a resonance gear chosen
 * from the lower of two resonance levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Extends MovableEntity with player data, feature managers, automatic combat and avatar style
    /// selection; many hooks here are overrides that first call the base implementation and then
    /// add player-specific work.
    /// </summary>
    public class Player : MovableEntity
    {
        /// <summary>
        /// Scene time of the last hit this player landed on another entity; CheckComboCount
        /// compares against it to decide whether a combo continues.
        /// </summary>
        private float m_fLastHitTime = 0.0f;
        public bool m_bIsSilverEnough = false;   
        private DemonStateMgr m_DemonStateMgr;
        private OrnamentMgr m_OrnamentMgr;
        private YuanLingMgr m_YuanLingMgr;
        private SkillMgr    m_SkillMgr;
        private MagicGhostMgr m_MagicGhostMgr;
        private GuildMgr    m_GuildMgr;
        private DailyRewardMgr  m_DailyRewardMgr;
        public StrengthenMgr m_strengthenMgr; //装备强化
        public KitBagMgr m_KitBagMgr;           //背包
        public ShopMgr m_shopMgr;                   //商店
        public GemMgr m_gemMgr;             //宝石
        private RankingMgr m_RankingMgr;        //排行榜
        private DemonMgr m_DemonMgr;        //变身魔物相关
        private FriendMgr m_FriendMgr;
        private GainNoticeHelper m_GainNoticeHelper;
        private XinFaMgr   m_XinFaMgr;
        
        /// <summary>
        /// World type recorded at the end of OnEnterScene; it starts as TOWN and decides head board
        /// anchoring, range icon updates and title refreshes.
        /// </summary>
        private WorldType m_kWorldType = WorldType.TOWN;

        private RangeEffectIconHelper m_kRangeEffectIconHelper = null;

        private CombatPowerSystemMgr m_CombatPowerSystemMgr = null;

        private GodMgr m_GodMgr = null;

        private AutoToDemonHelper m_AutoToDemonHelper = null;

        /// <summary>
        /// Extra X shift added to the head board in UpdateHeadBoardPosition while the level is
        /// below the XianShu open level.
        /// </summary>
        private const float HEADBAORDOFFSETX = -0.1f;

        private PetMgr m_PetMgr = null;

        private NineSwordMgr m_NineSwordMgr = null;
        /// <summary>
        /// Head board top menu input: the key is a 1-based slot number and the value decides what
        /// UpdateTopMenu writes into that slot; keys must lie in 1..ValueNum, because key minus one
        /// is used as the array index.
        /// </summary>
        public Dictionary<uint, uint> TempHeadBoardData = new Dictionary<uint, uint>();
        public bool m_bLeaving = false;
        private ulong m_kGUID = (ulong)0;
        public ulong p_kGUID { get { return m_kGUID; } set { m_kGUID = value; } }
        public ImmortalTreeMgr mImmortalTreeMgr;
        /// <summary>
        /// Returns false in every case.
        /// </summary>
        public bool p_bMutate { get { return false; } }

        /// <summary>
        /// Style overrides keyed by gear slot, holding a gear ID and a level (-1 for resonance
        /// gear); filled by SetStyleComponentWithLevel and SetResonStyle and read by
        /// GetStyleComponentWithLevel for robots and for players without a kit bag system.
        /// </summary>
        private Dictionary<GearType, KeyValuePair<uint, int>> m_kStyleComponentTable = new Dictionary<GearType, KeyValuePair<uint, int>>();

        /// <summary>
        /// Looked up again from the entity template table on every read, so it follows m_sTemplate
        /// without caching.
        /// </summary>
        public PlayerType p_ePlayerType
        {
            get
            {
                EntityTemplateTable entitytbl = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                return entitytbl.GetPlayerType(m_sTemplate);
            }
        }

        /// <summary>
        /// Chooses RobotController instead of AutoController when automatic combat starts, and
        /// makes GetStyleComponentWithLevel use m_kStyleComponentTable instead of the kit bag.
        /// </summary>
        public bool IsRobot;
        private bool mAutomatic = false;
        private AutoController mAutoCtrl;
        /// <summary>
        /// Master switch for automatic combat; while false, the IsAutoCombat setter does nothing,
        /// so mAutomatic keeps its last value but has no controller.
        /// </summary>
        private bool m_bAutoControlFactor2 = true;

        /// <summary>
        /// Turning the switch off drops the controller and clears the pending sequence trigger
        /// request but leaves mAutomatic unchanged. Turning it back on replays mAutomatic through
        /// the setter, so a player that was automatic gets a fresh controller.
        /// </summary>
        public void SetAutoControlFactor2(bool bAuto)
        {
            m_bAutoControlFactor2 = bAuto;

            if (bAuto)    //开启
            {
                // The factor is already true at this point, so the setter guard lets this through.
                IsAutoCombat = mAutomatic;
            }
            else          //强行关闭
            {
                mAutoCtrl = null;
                p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            }
        }

        public bool IsAutoCombat
        {
            get { return mAutomatic; }
            // Starting creates a controller only when none exists, so setting true twice keeps the
            // same one. Stopping drops it and clears the trigger request so no queued sequence
            // trigger survives the switch.
            set
            {
                if(!m_bAutoControlFactor2)
                {
                    return;
                }

                mAutomatic = value;
                if (mAutomatic && mAutoCtrl == null)
                {
                    if (!IsRobot)
                        mAutoCtrl = new AutoController(this);
                    else
                        mAutoCtrl = new RobotController(this);
                }
                else if (!mAutomatic)
                {
                    mAutoCtrl = null;
                    p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
                }
            }
        }

        public AutoController AutoCtrl
        {
            get { return mAutoCtrl; }
        }

        /// <summary>
        /// Top menu slot values indexed by slot number minus one, sized to
        /// TopMenuValuesType.ValueNum in the constructor; m_bIsOneNum is created on first use in
        /// UpdateTopMenu.
        /// </summary>
        public uint[] m_TopMenuValues;
        public bool[] m_bIsOneNum;

        public Player(string sTemplate)
            : base(sTemplate)
        {
            // Requests sequence initialization for the performer and starts the player in town
            // mode.
            m_kPerformerController.p_bNeedInitializeSequence = true;
            m_kWorldType = WorldType.TOWN;
            m_TopMenuValues = new uint[(int)TopMenuValuesType.ValueNum];
        }
        
        //角色数据
        public PlayerData Data { get { return m_entityData as PlayerData; } set { m_entityData = value; } }

        public StrengthenMgr PlayerStrengthenMgr { get { return m_strengthenMgr; } set { m_strengthenMgr = value; } }

        public GemMgr PlayerGemMgr { get { return m_gemMgr; } set { m_gemMgr = value; } }

        public ShopMgr PlayerShopMgr { get { return m_shopMgr; } set { m_shopMgr = value; } }

        public SkillMgr PlayerSkillMgr { get { return m_SkillMgr; } set { m_SkillMgr = value; } }

        public YuanLingMgr PlayerYuanLingMgr { get { return m_YuanLingMgr; } set { m_YuanLingMgr = value; } }

        public KitBagMgr PlayerKitBagMgr { get { return m_KitBagMgr; } set { m_KitBagMgr = value; } }

        public DemonStateMgr IDemonStateMgr { get { return m_DemonStateMgr; } set { m_DemonStateMgr = value; } }
        
        public MagicGhostMgr IMagicGhostMgr { get { return m_MagicGhostMgr; } set { m_MagicGhostMgr = value; } }
        
        public OrnamentMgr IOrnamentMgr { get { return m_OrnamentMgr; } set { m_OrnamentMgr = value; } }

        public RankingMgr IRankingMgr { get { return m_RankingMgr; } set { m_RankingMgr = value; } }

        public DemonMgr PlayerDemonMgr { get { return m_DemonMgr; } set { m_DemonMgr = value; } }

        public FriendMgr PlayerFriendMgr { get { return m_FriendMgr; } set { m_FriendMgr = value; } }

        public GuildMgr IGuildMgr { get { return m_GuildMgr; } set { m_GuildMgr = value; } }

        public DailyRewardMgr IDailyRewardMgr { get { return m_DailyRewardMgr; } set { m_DailyRewardMgr = value; } }

        public GainNoticeHelper IGainNoticeHelper { get { return m_GainNoticeHelper; } set { m_GainNoticeHelper = value; } }

        public XinFaMgr PlayerXinFaMgr { get { return m_XinFaMgr; } set { m_XinFaMgr = value; } }
        
        public CombatPowerSystemMgr ICombatPowerSystemMgr { get { return m_CombatPowerSystemMgr; } set { m_CombatPowerSystemMgr = value; } }
        public GodMgr IGodMgr { get { return m_GodMgr; } set { m_GodMgr = value; } }

        public AutoToDemonHelper IAutoToDemonHelper { get { return m_AutoToDemonHelper; } set { m_AutoToDemonHelper = value; } }

        public PetMgr IPetMgr { get { return m_PetMgr; } set { m_PetMgr = value; } }

        public NineSwordMgr INineSwordMgr { get { return m_NineSwordMgr; } set { m_NineSwordMgr = value; } }

        public ImmortalTreeMgr ITreeMgr { get { return mImmortalTreeMgr; } set { mImmortalTreeMgr = value; } }
        
        /// <summary>
        /// Creates a fresh instance of every manager and overwrites any earlier ones without
        /// releasing them; managers built with this get a back-reference to the player.
        /// </summary>
        public void InitManagers()
        {
            //enhance管理类
            m_strengthenMgr = new StrengthenMgr();
            //gem管理类
            m_gemMgr = new GemMgr();
            //商店管理类
            m_shopMgr = new ShopMgr();
            mImmortalTreeMgr = new ImmortalTreeMgr();

            m_YuanLingMgr = new YuanLingMgr();
            m_SkillMgr = new SkillMgr();
            m_KitBagMgr = new KitBagMgr();
            m_MagicGhostMgr = new MagicGhostMgr(this);
            m_DemonStateMgr = new DemonStateMgr(this);
            m_OrnamentMgr = new OrnamentMgr(this);
            m_RankingMgr = new RankingMgr();
            m_GuildMgr = new GuildMgr(this);
            m_DailyRewardMgr = new DailyRewardMgr(this);
            m_DemonMgr = new DemonMgr(this);
            m_FriendMgr = new FriendMgr();
            m_GainNoticeHelper = new GainNoticeHelper(this);
            m_XinFaMgr = new XinFaMgr();
            m_CombatPowerSystemMgr = new CombatPowerSystemMgr(this);
            m_GodMgr = new GodMgr(this);
            m_AutoToDemonHelper = new AutoToDemonHelper(this);
            m_PetMgr = new PetMgr(this);
            m_NineSwordMgr = new NineSwordMgr();
        }

        /// <summary>
        /// In demon form the demon manager's speed replaces the normal move speed; if data or the
        /// demon manager is missing, the base speed is used.
        /// </summary>
        public override float p_fMoveSpeed()
        {
            if (Data != null && Data.Demon && (null != PlayerDemonMgr))
            {
                return PlayerDemonMgr.DemonSpeed;
            }
            return base.p_fMoveSpeed();
        }

        protected override void NewEntityObject()
        { m_kEntityObject = new PlayerObject(); }

        protected override void OnAfterGenerateEntityObject()
        { base.OnAfterGenerateEntityObject(); }

        //头部菜单重置
        public void ResetTopMenu()
        {
            uint[] vals = new uint[(int)TopMenuValuesType.ValueNum];
            for(int i = 0; i < vals.Length; i ++)
            {
                vals[i] = 0;
            }

            bool[] bFlag = new bool[(int)TopMenuValuesType.ValueNum];
            for (int i = 0; i < bFlag.Length; i++)
            {
                bFlag[i] = false;
            }

            m_headBoard.SetTopMenu(vals, bFlag);
            m_headBoard.ShowTopMenu(false);
        }

        /// <summary>
        /// Writes each TempHeadBoardData entry into its slot and shows the menu; slots not in the
        /// dictionary keep whatever the arrays held before. Example: {2:1} stores 2 in index 1 with
        /// flag true, while {3:15} stores 0 in index 2 because 15 is above 10.
        /// </summary>
        public void UpdateTopMenu()
        {
            if(m_headBoard == null)
            {
                return;
            }
            foreach (KeyValuePair<UInt32, UInt32> item in TempHeadBoardData)
            {
                if(m_TopMenuValues == null)
                {
                    m_TopMenuValues = new uint[(int)TopMenuValuesType.ValueNum];
                }
                if(m_bIsOneNum == null)
                {
                    m_bIsOneNum = new bool[(int)TopMenuValuesType.ValueNum];
                }
                m_TopMenuValues[item.Key - 1] = item.Value <= 10 ? item.Key : 0;               
                m_bIsOneNum[item.Key - 1] = item.Value == 1 ? true : false;                 
                // Runs once per entry, so the final call carries every slot written so far; with
                // an empty dictionary nothing is set or shown.
                m_headBoard.SetTopMenu(m_TopMenuValues,m_bIsOneNum);
                m_headBoard.ShowTopMenu(true);
            }
        }


        /// <summary>
        /// Counts consecutive hits only when the self player hits someone else. A hit within 2
        /// seconds of the last one, or any hit while the count is 0, adds one; a later hit resets
        /// the count to 0. Example: hits at 10.0 and 11.5 give 1 then 2, and a hit at 14.0 resets
        /// to 0. The time is stored and the event fires in both cases.
        /// </summary>
        public void CheckComboCount(float time, Beatener kBeatener, Attacker kAttacker)
        {
            if (kBeatener != GameClient.Instance.SelfPlayer && kAttacker == GameClient.Instance.SelfPlayer)
            {
                if (time - m_fLastHitTime <= 2f || Data.ComboCount == 0)
                {
                    Data.ComboCount += 1;
                }
                else if (time - m_fLastHitTime > 2f)
                {
                    Data.ComboCount = 0;
                }
                else
                {
                    Data.ComboCount = 1;
                }

                m_fLastHitTime = time;
                EventCenter.Instance.OnPlayerDoubleHit(Data.ComboCount);
            }
        }

        /// <summary>
        /// Builds the head board name as "Lv.", the level attribute, two spaces, then the player
        /// name.
        /// </summary>
        private string PlayerLvAndName()
        {
            string name = "Lv." + Data.GetAttribute("level").AttributeValue.AsString() + "  " + Data.Name;
            return name;
        }

        /// <summary>
        /// Anchors the head board above the player: in town at the entity's place, elsewhere at the
        /// camera target. The template offsets come from GetEntityTemplate, so demon form uses the
        /// demon template. Below the XianShu open level the X offset also gets HEADBAORDOFFSETX,
        /// e.g. a template offset of 0.2 becomes 0.1.
        /// </summary>
        public void UpdateHeadBoardPosition()
        {
            //英雄头顶
            if (m_headBoard != null)
            {
                EntityTemplate tpl = GetEntityTemplate();
                if (Data.GetAttribute("level").AttributeValue.AsUInt() >= (uint)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl)
                {
                    if (m_kWorldType == WorldType.TOWN)
                    {
                        m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kPlace.x + tpl.m_fHeadBoardOffsetX, p_kEntityObject.p_kPlace.y + tpl.m_fHeadBoardOffsetY, p_kEntityObject.p_kPlace.z), CameraMgr.instance.SceneCamera);
                    }
                    else
                    {
                        m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kCameraTarget.position.x + tpl.m_fHeadBoardOffsetX, p_kEntityObject.p_kCameraTarget.position.y + tpl.m_fHeadBoardOffsetY, p_kEntityObject.p_kCameraTarget.position.z), CameraMgr.instance.SceneCamera);
                    }
                }
                else
                {
                    if (m_kWorldType == WorldType.TOWN)
                    {
                        m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kPlace.x + tpl.m_fHeadBoardOffsetX + HEADBAORDOFFSETX, p_kEntityObject.p_kPlace.y + tpl.m_fHeadBoardOffsetY, p_kEntityObject.p_kPlace.z), CameraMgr.instance.SceneCamera);
                    }
                    else
                    {
                        m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kCameraTarget.position.x + tpl.m_fHeadBoardOffsetX + HEADBAORDOFFSETX, p_kEntityObject.p_kCameraTarget.position.y + tpl.m_fHeadBoardOffsetY, p_kEntityObject.p_kCameraTarget.position.z), CameraMgr.instance.SceneCamera);
                    }
                }
            }
        }

        /// <summary>
        /// In demon form returns the demon state manager's template, which needs IDemonStateMgr to
        /// exist; otherwise returns the entity's own template.
        /// </summary>
        public EntityTemplate GetEntityTemplate()
        {
            if (Data!=null && Data.Demon)
            {
                return IDemonStateMgr.p_DemonEntityTemplate;
            }
            return p_kEntityTemplate;
        }

        /// <summary>
        /// Builds the head board in a fixed order: name and title, title and top menu layout gated
        /// by the XianShu open level, ranking title gated by the PaiHangBang open level, VIP title,
        /// top menu content, then the range effect helper and the attribute subscription.
        /// </summary>
        protected override void InitHeadBoard()
        {
            base.InitHeadBoard();

            m_headBoard = UIMgr.instance.CreateHeadBoard(HeadBoardStyle.Player);
            uint titlelv = Data.GetAttribute("titlelv").AttributeValue.AsUInt();
            m_headBoard.SetName(PlayerLvAndName(), this == GameClient.Instance.SelfPlayer);
            m_headBoard.SetTitle(titlelv, this == GameClient.Instance.SelfPlayer);
            uint lv = Data.GetAttribute("level").AttributeValue.AsUInt();
            m_headBoard.ShowTitle(lv >= (uint)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl);
            m_headBoard.ShowName(true);      
            m_headBoard.SetTopMenuLocalPos(lv >= (uint)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl);

            //Title称号
            if (lv >= (uint)SystemOpenLevelTable.instance.PaiHangBangOpenInfo.SystemOpenLvl)
            {
                RankingTitle.instance.SetPlayerRankingTitle(this, Data.GetAttribute("name").AttributeValue.AsString());    
            }

            RankingTitle.instance.SetVipTitle(this);
            // An empty TempHeadBoardData clears the menu; otherwise the stored slots are applied.
            if(TempHeadBoardData.Count == 0)
            {
                ResetTopMenu();
            }
            else
            {
                UpdateTopMenu();
            }

            // ReleaseHeadBoard releases this helper, and UpdateHeadBoard ticks it outside town.
            m_kRangeEffectIconHelper = new RangeEffectIconHelper(this);

            // Dispose removes this subscription from the same self player data.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += this.AttributeChanged;
        }

        /// <summary>
        /// Refreshes the head board when a watched attribute changes: "level" rewrites the name
        /// line, and "titlelv" refreshes name, title and layout only for the self player in town.
        /// Other attribute names are ignored.
        /// </summary>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch(attribute.GetAttributeName())
            {
                case "level":
                    {
                        m_headBoard.SetName(PlayerLvAndName(), this == GameClient.Instance.SelfPlayer);
                    }
                    break;
                case "titlelv":
                    if ((GameClient.Instance.SelfPlayer == this && m_kWorldType == WorldType.TOWN))
                    {
                        uint titlelv = Data.GetAttribute("titlelv").AttributeValue.AsUInt();
                        m_headBoard.SetName(PlayerLvAndName(), true);
                        m_headBoard.SetTitle(titlelv, true);
                        uint lv = Data.GetAttribute("level").AttributeValue.AsUInt();
                        m_headBoard.ShowTitle(lv >= (uint)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl);
                        m_headBoard.SetTopMenuLocalPos(lv >= (uint)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl);
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Each frame the head board follows the player; range effect icons are updated only
        /// outside town, using BtDateTime.DeltaTime rather than the frame time given to Update.
        /// </summary>
        public override void UpdateHeadBoard()
        {
            base.UpdateHeadBoard();

            UpdateHeadBoardPosition();

            if(m_kWorldType != WorldType.TOWN)
            {
                m_kRangeEffectIconHelper.Update(BtDateTime.DeltaTime);
            }
        }

        /// <summary>
        /// The helper is released before the base release; the head board goes back to UIMgr only
        /// if it exists, and the field is cleared afterwards.
        /// </summary>
        protected override void ReleaseHeadBoard()
        {
            m_kRangeEffectIconHelper.Release();
            m_kRangeEffectIconHelper = null;

            base.ReleaseHeadBoard();

            if (m_headBoard != null)
            {
                UIMgr.instance.ReleaseHeadBoard(m_headBoard);
            }
            m_headBoard = null;
        }

        /// <summary>
        /// Hides title and name so the range effect icon shows in their place on the head board.
        /// </summary>
        public override void ShowRangeEffectIcon(uint kBuffID)
        {
            base.ShowRangeEffectIcon(kBuffID);

            m_headBoard.ShowTitle(false);
            m_headBoard.ShowName(false);
        }

        /// <summary>
        /// After the base update the auto controller ticks first, then each manager that exists,
        /// then the task system. Only the ranking and combat power managers receive the frame time.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            
            if (mAutoCtrl != null)
                mAutoCtrl.Tick(fDeltaTime);
            if (null != IDemonStateMgr)
                IDemonStateMgr.Update();
            if (null != IMagicGhostMgr)
                IMagicGhostMgr.Update();
            if (IOrnamentMgr != null)
                IOrnamentMgr.Update();
            if (null != IGuildMgr)
                IGuildMgr.Update();
            if (null != IDailyRewardMgr)
                IDailyRewardMgr.Update();
            if (null != IGainNoticeHelper)
                IGainNoticeHelper.Update();
            if (IRankingMgr != null)
                IRankingMgr.Update(fDeltaTime);
            if (ICombatPowerSystemMgr != null)
                ICombatPowerSystemMgr.Update(fDeltaTime);
            if (IGodMgr != null)
                IGodMgr.Update();
            if (IAutoToDemonHelper != null)
                IAutoToDemonHelper.Update();

            if (IPetMgr != null)
                IPetMgr.Update();
            
            if (INineSwordMgr != null)
                INineSwordMgr.Update();

            if (Data != null && Data.TaskSystem != null)
                Data.TaskSystem.Update();
        }

        /// <summary>
        /// Releases the managers that have Release, then drops the attribute subscription added in
        /// InitHeadBoard, then lets the base dispose the entity.
        /// </summary>
        public override void Dispose()
        {
            if (null != IDemonStateMgr)
             IDemonStateMgr.Release();
            if (null != IMagicGhostMgr)
             IMagicGhostMgr.Release();
            if (IOrnamentMgr != null)
             IOrnamentMgr.Release();
            if (IGuildMgr!=null)
             IGuildMgr.Release();
            if (IDailyRewardMgr!=null)
             IDailyRewardMgr.Release();
            if (IGainNoticeHelper!=null)
             IGainNoticeHelper.Release();
            if (null != ICombatPowerSystemMgr)
             ICombatPowerSystemMgr.Release();
            if (null != PlayerDemonMgr)
             PlayerDemonMgr.Release();
            if (null != IGodMgr)
             IGodMgr.Release();
            if (null != IAutoToDemonHelper)
             IAutoToDemonHelper.Release();
            if (null != IPetMgr)
             IPetMgr.Release();

            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= this.AttributeChanged;

            base.Dispose();
        }

        /// <summary>
        /// Outside the town world, merges the effect resources of every equipped skill and of the
        /// base attack; in all worlds, merges the two victory sequences.
        /// </summary>
        public override void MergeSequenceResource()
        {
            base.MergeSequenceResource();

            if (Data.SkillSys != null)
            {
                if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.TOWN_ID) //不是城镇,需要合并技能特效
                {
                    SkillInfoTable vSkillInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
                    Dictionary<uint,Skill> kEquipSkillList = Data.SkillSys.EquipSkillList;
                    foreach (KeyValuePair<uint, Skill> item in kEquipSkillList)           // 合并技能及技能动作特效
                    {
                        Skill kSkill = item.Value;
                        SkillInfo vSkillInfo = vSkillInfoTable.Find(kSkill.SkillId);

                        uint uLevel = kSkill.GetAttribute("level").AttributeValue.AsUInt();
                        
                        MergeSkillResource(vSkillInfo, uLevel);     // 合并技能
                    }


                    Skill kBaseSkill = Data.SkillSys.GetBaseSkill();                      // 合并普通攻击
                    SkillInfo kBaseSkillInfo = vSkillInfoTable.Find(kBaseSkill.SkillId);
                    DynamicAttribute kAttribute = kBaseSkill.GetAttribute("level");
                    // A missing level attribute on the base skill falls back to level 1.
                    uint uBaseSkillLevel = kAttribute == null ? 1 : kAttribute.AttributeValue.AsUInt();
                    MergeSkillResource(kBaseSkillInfo, uBaseSkillLevel);
                }
            }
            MergeSequenceAnimateResource("sq_win");             // 副本胜利
            MergeSequenceAnimateResource("sq_win_continue");    // 会战胜利
        }

        /// <summary>
        /// Takes a map from item template ID to level, resolves each item's gear ID and slot, and
        /// stores the pair in m_kStyleComponentTable. Items without "itemgearid" are skipped, and a
        /// later item for the same slot replaces an earlier one; slots not named keep their old
        /// entries.
        /// </summary>
        public void SetStyleComponentWithLevel(Dictionary<uint, int> kStyleComponentWithLevelTable)
        {
            AvatarDataTable dt = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            foreach (KeyValuePair<uint, int> item in kStyleComponentWithLevelTable)
            {
                Item vItem = Singleton<ItemFactory>.Instance.GetItemTemplet(item.Key);
                DynamicAttribute kGearIDAttribute = vItem.GetAttribute("itemgearid");
                if (kGearIDAttribute != null)
                {
                    uint gearID = kGearIDAttribute.AttributeValue.AsUInt();
                    AvatarGearInfo vAvatarGearInfo = dt.GetGearInfo(gearID);
                    m_kStyleComponentTable[vAvatarGearInfo.GearType] = new KeyValuePair<uint,int>(gearID, item.Value);
                }
            }
        }

        /// <summary>
        /// Stores the resonance gear for the given level with level -1; a gear ID of 0 from the map
        /// means no resonance gear, and the table is left as it was.
        /// </summary>
        public void SetResonStyle(uint resonlevel)
        {
            AvatarDataTable dt = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            GemResonTable mapTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
            uint resonGearID = mapTable.GetAvatarID(resonlevel);
            if (resonGearID != 0)
            {
                AvatarGearInfo vAvatarGearInfo = dt.GetGearInfo(resonGearID);
                m_kStyleComponentTable[vAvatarGearInfo.GearType] = new KeyValuePair<uint, int>(resonGearID, -1);
            }
        }

        /// <summary>
        /// Builds a map from gear slot to (gear ID, level) in layers, each replacing earlier
        /// entries for the same slot: base style parts at -1; then either the stored style table
        /// (robots, or players without a kit bag) or equipped items of sort ITEM_EQUIP at level 1;
        /// then the resonance gear at -1. The result is keyed by gear ID, so two slots must not
        /// hold the same gear ID, since Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<uint, int> GetStyleComponentWithLevel()
        {
            AvatarDataTable dt = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            GemResonTable mapTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
            Dictionary<GearType, KeyValuePair<uint, int>> gearDict = new Dictionary<GearType, KeyValuePair<uint, int>>();
            List<uint> gearList = base.GetStyleComponent();
            for (int i = 0; i < gearList.Count; i++)
            {
                AvatarGearInfo vAvatarGearInfo = dt.GetGearInfo(gearList[i]);
                gearDict[vAvatarGearInfo.GearType] = new KeyValuePair<uint, int>(gearList[i], -1);
            }
            if (IsRobot == true)
            {
                foreach (KeyValuePair<GearType, KeyValuePair<uint,int>> item in m_kStyleComponentTable)
                {
                    gearDict[item.Key] = item.Value;
                }
            }
            else if (Data.KitBagSys != null)
            {
                KitBagPage vKitBagPage = Data.KitBagSys.GetPage((uint)KitBagType.EQUIP_DISPLAY);
                if (vKitBagPage != null)
                {
                    List<Item> itemList = vKitBagPage.GetPageItems();
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        DynamicAttribute kGearIDAttribute = itemList[i].GetAttribute("itemgearid");
                        if (kGearIDAttribute != null)
                        {
                            uint gearID = kGearIDAttribute.AttributeValue.AsUInt();
                            ItemSort itemSort = (ItemSort)(int)itemList[i].GetAttribute("itemtype").AttributeValue.AsUInt();
                            if (itemSort == ItemSort.ITEM_EQUIP)
                            {
                                AvatarGearInfo vAvatarGearInfo = dt.GetGearInfo(gearID);
                                gearDict[vAvatarGearInfo.GearType] = new KeyValuePair<uint, int>(gearID, 1);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<GearType, KeyValuePair<uint, int>> item in m_kStyleComponentTable)
                {
                    gearDict[item.Key] = item.Value;
                }
            }
            uint roleresonancelevel = Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
            uint huamoresonancelevel = Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
            // The resonance level is the lower of the two levels, e.g. role 5 and huamo 3 give 3.
            uint resonlevel = roleresonancelevel > huamoresonancelevel ? huamoresonancelevel : roleresonancelevel;
            uint resonGearID = mapTable.GetAvatarID(resonlevel);
            if (resonGearID != 0)
            {
                AvatarGearInfo vAvatarGearInfo = dt.GetGearInfo(resonGearID);
                gearDict[vAvatarGearInfo.GearType] = new KeyValuePair<uint,int>(resonGearID,-1);
            }
            Dictionary<uint, int> gearDictReturn = new Dictionary<uint, int>();
            foreach (KeyValuePair<GearType, KeyValuePair<uint, int>> item in gearDict)
            {
                gearDictReturn.Add(item.Value.Key, item.Value.Value);
            }
            return gearDictReturn;
        }

        /// <summary>
        /// Adds every asset of the gear from GetStyleComponentWithLevel, marked DELETE after
        /// precaching, then skill effects outside town, the two victory sequences and the resources
        /// of four managers.
        /// </summary>
        public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            base.GetPrecacheResource(kPrecacheResourceTable);

            AvatarDataTable dt = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            Dictionary<uint, int> gearDict = this.GetStyleComponentWithLevel();
            foreach (KeyValuePair<uint, int> item in gearDict)
            {
                List<string> resultList = dt.GetGearAssets(item.Key);
                for (int i = 0; i < resultList.Count; i++)
                {
                    kPrecacheResourceTable[resultList[i]] = AfterPrecacheOperateType.DELETE;
                }
            }

            if (Data.SkillSys != null)
            {
                if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.TOWN_ID) //不是城镇,需要预加载技能特效
                {
                    Dictionary<uint, Skill> kEquipSkillList = Data.SkillSys.EquipSkillList;
                    foreach (KeyValuePair<uint, Skill> item in kEquipSkillList)           // 合并技能及技能动作特效
                    {
                        uint uLevel = item.Value.GetAttribute("level").AttributeValue.AsUInt();

                        GetSkillResource(kPrecacheResourceTable, item.Value.SkillId, uLevel);     // 合并技能
                    }

                    Skill kBaseSkill = Data.SkillSys.GetBaseSkill();                      // 合并普通攻击

                    // The base attack is always precached at level 1 here, while
                    // MergeSequenceResource uses its real level.
                    GetSkillResource(kPrecacheResourceTable, kBaseSkill.SkillId, 1);
                }
            }

            SequenceTable vSequenceTBL = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            SequenceValue vValue;
            //输赢
            vValue = vSequenceTBL.GetSequenceValue("sq_win", this);
            vValue.GetPrecacheResource(kPrecacheResourceTable);
            vValue = vSequenceTBL.GetSequenceValue("sq_win_continue", this);
            vValue.GetPrecacheResource(kPrecacheResourceTable);

            if (null != IMagicGhostMgr)
             IMagicGhostMgr.GetPrecacheResource(kPrecacheResourceTable);
            if (null != IDemonStateMgr)
             IDemonStateMgr.GetPrecacheResource(kPrecacheResourceTable);
            if (null != PlayerDemonMgr)
             PlayerDemonMgr.GetPrecacheResource(kPrecacheResourceTable);
            if (null != IGodMgr)
             IGodMgr.GetPrecacheResource(kPrecacheResourceTable);
        }

        /// <summary>
        /// An empty result from the base returns at once with no auto reaction; a null result is
        /// logged and replaced by an empty list. When automatic combat is on and the player is not
        /// stunned, the controller gets an AutoBeatenCommand.
        /// </summary>
        public override List<BeatenResultType> OnBeaten(DamageInfo kDamageInfo, BeatingBehaveValue kBeatingBehaveValue, Attacker kAttacker)
        {
            List<BeatenResultType> aBeatenResultType = base.OnBeaten(kDamageInfo, kBeatingBehaveValue, kAttacker);
            if (null != aBeatenResultType)
            {
                if (aBeatenResultType.Count == 0)
                {
                    return aBeatenResultType;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Player内aBeatenResultType为空");
                aBeatenResultType = new List<BeatenResultType>();
            }

            if (mAutomatic && m_bInStunState == false)
            {
                if (mAutoCtrl != null)
                {
                    AutoBeatenCommand oAutoBeatenCommand = new AutoBeatenCommand();
                    mAutoCtrl.HandleAutoCommand(oAutoBeatenCommand);
                }
                else
                {
                    UnityEngine.Debug.LogError("Player OnBeaten中mAutoCtrl为空");
                }
            }

            return aBeatenResultType;
        }

        /// <summary>
        /// Resets the player for a new scene: alive, automatic combat off, head board shown. In
        /// town, other players follow the HideOthers setting, play idle and get their god rank
        /// effect, and ChiBang visibility is refreshed. The self player's name and title are
        /// rewritten, and the top menu is cleared and, in town, refilled. The world type is stored
        /// last, and the steps above read the live world instead.
        /// </summary>
        public void OnEnterScene()
        {
            m_bAlive = true;
            IsAutoCombat = false;
            ShowHeadBoard(true);

            bool bIsTown = (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN);
            if (bIsTown && this != GameClient.Instance.SelfPlayer)
            {
                p_kEntityObject.p_bActive = !HideOthers.instance.IsHide;
                p_kPerformerController.PerformSequence("idle");
                p_kEntityObject.p_kEntity.ShowHeadBoard(!HideOthers.instance.IsHide);

                // Players without a "godrank" attribute skip the god rank effect.
                DynamicAttribute vDynamicAttribute = Data.GetAttribute("godrank");
                if (null != vDynamicAttribute)
                {
                    uint vRankType = vDynamicAttribute.AttributeValue.AsUInt();
                    GodTable vTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
                    GodRankInfo vInfo = vTable.GetGodRankInfo(vRankType);
                    PlayerObject vPO = p_kEntityObject as PlayerObject;
                    if (null != vPO)
                    {
                        vPO.SetGodForEffect(vInfo);

                        vPO.SetLookAtCamera(CameraMgr.instance.SceneCamera);
                    }
                }
            }

            if(bIsTown)
            {
                SetChiBangAppear(true);
            }

            if (this == GameClient.Instance.SelfPlayer && null != m_headBoard)
            {
                uint titlelv = Data.GetAttribute("titlelv").AttributeValue.AsUInt();
                m_headBoard.SetName(PlayerLvAndName(), true);
                m_headBoard.SetTitle(titlelv, true);
                m_headBoard.ShowTitle(bIsTown && Data.GetAttribute("level").AttributeValue.AsInt() >= (long)SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl);
                m_headBoard.ShowName(bIsTown);
            }
            
            if(m_headBoard != null)
            {
                ResetTopMenu();

                if(bIsTown && TempHeadBoardData.Count != 0)
                {
                    UpdateTopMenu();
                }
            }

            m_kWorldType = GameClient.Instance.p_kWorld.p_eWorldType;
  
        }

        /// <summary>
        /// On a world change, restores HP, turns the performer's shadow on and recomputes
        /// formula-based attributes.
        /// </summary>
        public void OnChangeWorld()
        {
            RecoverHP();
            p_kPerformerObject.SetShadow(true);
            PlayerData vPlayerData = this.Data as PlayerData;
            if (vPlayerData != null)
            {       
                vPlayerData.ComputeFomulaAttributeResult();
            }
        }

        /// <summary>
        /// In demon form, builds the current demon's monster data from its template and returns the
        /// first skill whose "skillpos" equals COMMON_SKILL_POSITION, in dictionary order, or
        /// uint.MaxValue if none matches. Otherwise returns the player data's common attack.
        /// </summary>
        public uint CommoAttack()
        {
            if (Data.Demon)
            {
                string strMonsterHag = PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplateTable entitytbl = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

                EntityTemplate entitytpl = (EntityTemplate)entitytbl.GetEntityTemplate(strMonsterHag);

                MonsterData vMonsterData = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)entitytpl.m_nPropertySetID);

                foreach (KeyValuePair<uint,Skill> skill in vMonsterData.SkillSet.SkillDict)
                {
                    DynamicAttribute skillPos = skill.Value.GetAttribute("skillpos");
                    if (skillPos != null)
                    {
                        if (GlobalVars.COMMON_SKILL_POSITION == skillPos.AttributeValue.AsInt())
                        {
                            return skill.Value.SkillId;
                        }
                    }
                }

                return uint.MaxValue;
            }

            return Data.CommonAttack;
        }

        /// <summary>
        /// In demon form, builds a new list from the demon's monster skills: the common-position
        /// skill goes under COMMON_SKILL_POSITION and the others under 1, 2, 3 in dictionary order.
        /// For example skills A (common), B, C give {COMMON: A, 1: B, 2: C}. Assignment by indexer
        /// means a later skill replaces an earlier one under the same key. Otherwise returns the
        /// skill system's equip list.
        /// </summary>
        public Dictionary<uint, Skill> EquipSkillList()
        {
            if (Data.Demon)
            {
                Dictionary<uint, Skill> kEquipSkillList = new Dictionary<uint, Skill>();

                string strMonsterHag = PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplateTable entitytbl = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

                EntityTemplate entitytpl = (EntityTemplate)entitytbl.GetEntityTemplate(strMonsterHag);

                MonsterData vMonsterData = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)entitytpl.m_nPropertySetID);


                uint index = 1;
                foreach (KeyValuePair<uint, Skill> skill in vMonsterData.SkillSet.SkillDict)
                {
                    DynamicAttribute skillPos = skill.Value.GetAttribute("skillpos");
                    if (skillPos != null)
                    {
                        if (GlobalVars.COMMON_SKILL_POSITION == skillPos.AttributeValue.AsInt())
                        {
                            kEquipSkillList[GlobalVars.COMMON_SKILL_POSITION] = skill.Value;
                            continue;
                        }
                    }
                    kEquipSkillList[index++] = skill.Value;
                }

                return kEquipSkillList;
            }

            return Data.SkillSys.EquipSkillList;
        }

        /// <summary>
        /// The player type from the template is cast to the ID the data factory uses; the
        /// back-reference to this entity is set before the base initialization runs.
        /// </summary>
        public override void InitData()
        {
            PlayerType vPlayerType = p_ePlayerType;
            UInt32 uiEntityTemplateID = (UInt32)vPlayerType;

            Data = Singleton<PlayerDataFactory>.Instance.CreatePlayerData(uiEntityTemplateID);
            Data.m_kEntity = this;
            base.InitData();
        }

        /// <summary>
        /// Passes the template list to the magic ghost, ornament and demon state managers, in that
        /// order, before templates are instantiated.
        /// </summary>
        public void OnInstanceEntityTemplateBefore(List<string> templateList)
        {
            if (null != IMagicGhostMgr)
             IMagicGhostMgr.OnInstanceEntityTemplateBefore(templateList);
            if (IOrnamentMgr != null)
             IOrnamentMgr.OnInstanceEntityTemplateBefore(templateList);
            if (null != IDemonStateMgr)
             IDemonStateMgr.OnInstanceEntityTemplateBefore(templateList);
        }

        /// <summary>
        /// Notifies the same three managers after instantiation, with the demon state manager
        /// before the ornament manager.
        /// </summary>
        public void OnInstanceEntityTemplateAfter()
        {
            if (null != IMagicGhostMgr)
             IMagicGhostMgr.OnInstanceEntityTemplateAfter();
            if (null != IDemonStateMgr)
             IDemonStateMgr.OnInstanceEntityTemplateAfter();
            if (IOrnamentMgr != null)
             IOrnamentMgr.OnInstanceEntityTemplateAfter();
        }

        public void ChangeStyle(Item kItem)
        {
            p_kPerformerObject.ChangeStyle(kItem);
        }

        public void ShowOrHiteGear(GearType eGearType, bool bIsShowOrHite)
        {
            p_kPerformerObject.ShowOrHiteGear(eGearType, bIsShowOrHite);
        }

        /// <summary>
        /// Finds the "ChiBang" node under the character; hiding applies whenever the node exists,
        /// while showing also needs a nonzero resonance gear ID for the lower of the two resonance
        /// levels, the same rule GetStyleComponentWithLevel uses.
        /// </summary>
        public void SetChiBangAppear(bool isshow)
        {
            GameObject character = p_kPerformerObject.GetGameObject();
            Transform mulitySword = TransformHelper.GetNode(character.transform, "ChiBang");
            if (isshow == false)
            {
                if (mulitySword != null)
                {
                    mulitySword.gameObject.SetActive(isshow);
                }
            }
            else
            {
                GemResonTable mapTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
                uint roleresonancelevel = Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
                uint huamoresonancelevel = Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
                uint resonlevel = roleresonancelevel > huamoresonancelevel ? huamoresonancelevel : roleresonancelevel;
                uint resonGearID = mapTable.GetAvatarID(resonlevel);
                if ((resonGearID != 0) && (mulitySword != null))
                {
                    mulitySword.gameObject.SetActive(isshow);
                }
            }
        }
    }
}
