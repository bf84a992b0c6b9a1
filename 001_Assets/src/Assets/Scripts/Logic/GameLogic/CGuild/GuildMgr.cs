/*
 * Client-side guild controller: it checks each guild request against the player's level, money and
 * post and against the guild tables, records what it is waiting for, and passes the request on to
 * GuildSystem. Server replies come back through OnGuildOptRet and the other On...Ret/Respond
 * methods, which update the local guild model held by GuildSystem, clear the pending markers and
 * send refresh messages to the UIBangPai window. Kicks, post changes, applications, notice edits
 * and skill upgrades are tracked with sentinel values (ulong.MaxValue, uint.MaxValue,
 * "@NoMessage@"), so a second request of the same kind is refused until its reply resets the
 * marker. A guild boss section spawns the boss, sums the player's damage and reports the win or
 * loss. The constructor runs Init, which registers the instance with LogicEventSystem; Release
 * undoes that registration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AssemblyCSharp
{
    public class GuildMgr : ILogicEventListener
    {
        /// <summary>
        /// The player whose level, money, GUID and dynamic attributes gate requests such as
        /// creating, joining, posting and skill upgrades; set once by the constructor.
        /// </summary>
        private Player              m_Player;
        private GuildSystem         m_GuildSys;
        private StringTable         m_StringTable;
        private GuildTables         m_GuildTable;
        private List<ulong>         m_WasApplyGuildList;        //玩家已申请的帮派列表
        private List<ulong>         m_ProcessedApplyList;       //已发送请求处理玩家被申请列表
        private string              m_strChangedNotice;
        /// <summary>
        /// Post the pending change should give to m_BeChangedPostID; OnChangePostRet reads it, and
        /// the value Leader also triggers the local leader handover.
        /// </summary>
        private GuildPost           m_TargetPost;
        /// <summary>
        /// GUID of the member whose post change is in flight, or ulong.MaxValue when idle; demote,
        /// promote and hand-over all share this one slot, so only one of them can be pending at a
        /// time.
        /// </summary>
        private ulong               m_BeChangedPostID;
        /// <summary>
        /// GUID of the member being kicked, or ulong.MaxValue when idle; OnKickMemberRet removes
        /// this member locally on success and resets the slot whatever the result.
        /// </summary>
        private ulong               m_BtKickMemberID;
        private ulong               m_BeChuanWeiID;
        /// <summary>
        /// Guild being applied to, or ulong.MaxValue when idle; OnApplyRet adds it to
        /// m_WasApplyGuildList on success and then resets it.
        /// </summary>
        private ulong               m_ApplyGuildID;
        /// <summary>
        /// Set only on the accept path of the upgrade dialog after the treasury check passes, reset
        /// by the cancel path, and subtracted from the local treasury when the upgrade reply
        /// succeeds.
        /// </summary>
        int                         m_GuildUpgradeTreasure;     //等待帮派升级消耗的帮派资金
        int                         m_GuildMGUpgradeTreasure;   //等待创造卡牌升级消耗的帮派资金
        /// <summary>
        /// Holds the contribution cost of a skill upgrade in flight; uint.MaxValue means none is
        /// pending, and OnGuildMGSkillUpgradeRet subtracts it from CurContribute on success before
        /// resetting it.
        /// </summary>
        uint                        m_GuildMGSkillContribute;   //等待创造卡牌技能升级消耗的帮派资金
        private bool                m_bMGFought;                //创造卡牌本次战斗是否已结束，一次战斗后置true
        public bool                   m_bIsUpLevelEffect;
        private uint m_uPlayerDamage;//玩家的伤害
        private uint m_uPlayerDamageTemp;
        /// <summary>
        /// Set by SendChallengeResult and reset by OnSceneReady; OnEntityDieInChallenge checks it
        /// so the player's own death after a win does not send a second result.
        /// </summary>
        private bool m_bIsGuildBossDungeonWon;
        /// <summary>
        /// Set to true on entering the boss dungeon and afterwards mirrors the player's alive state
        /// through SetPlayerLifeState.
        /// </summary>
        private bool m_bIsPauseGuildBossTime;
        /// <summary>
        /// Remaining boss HP as sent by the server on dungeon entry; the spawned boss uses this as
        /// its max HP.
        /// </summary>
        private uint m_uGuildBossRemainHp = 0;//Boss剩余血量

        private bool m_bPassed; //是否同意加入帮派

        /// <summary>
        /// Set to true by OpenGuildBossDungeon before the request goes out; nothing in this class
        /// clears it.
        /// </summary>
        public bool m_bIsOpenGuildBoss=false;

        /// <summary>
        /// False once the boss entity is requested on dungeon entry, true once SendChallengeResult
        /// reports an outcome.
        /// </summary>
        public bool IsDungeonFinish;

        /// <summary>
        /// Damage the player has dealt in the current boss run, summed by
        /// CalculateHitBossDamageOneTime and sent to the server on a win.
        /// </summary>
        public uint PlayerDamage
        {
            get { return m_uPlayerDamage;}
            set { m_uPlayerDamage = value;}
        }
        public uint PlayerDamageTemp
        {
            get { return m_uPlayerDamageTemp; }
            set { m_uPlayerDamageTemp = value; }
        }

        public bool GuildBossDungeonWon
        {
            get { return m_bIsGuildBossDungeonWon; }
        }
        public bool PauseGuildBossTime
        {
            get { return m_bIsPauseGuildBossTime; }
        }
        public uint GuildBossRemainHp
        {
            get { return m_uGuildBossRemainHp; }
        }


        /// <summary>
        /// Returns the live list, not a copy, so callers see later changes and can change it.
        /// </summary>
        public List<ulong> ApplyedGuildList
        {
            get { return m_WasApplyGuildList; }
        }

        public GuildTables GuildTable
        {
            get { return m_GuildTable; }
        }

        public GuildSystem GuildSys
        {
            get { return m_GuildSys; } 
        }

        /// <summary>
        /// Init runs here, so the manager is already listening for logic events once construction
        /// returns.
        /// </summary>
        public GuildMgr(Player player)
        {
            m_Player = player;
            Init();
        }

        /// <summary>
        /// Loads the string and guild tables, creates a fresh GuildSystem and resets every pending
        /// marker to its idle sentinel; calling it again replaces the GuildSystem and lists.
        /// </summary>
        public void Init()
        {
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_GuildTable = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>(DataTableName.GUILD_TABLE);
            m_GuildSys = new GuildSystem();
            m_WasApplyGuildList = new List<ulong>();
            m_ProcessedApplyList = new List<ulong>();
            // ulong.MaxValue is the "nothing pending" value that QueryApply, the post-change
            // methods and QueryKickMember test before sending.
            m_ApplyGuildID = ulong.MaxValue;
            m_BtKickMemberID = ulong.MaxValue;
            m_BeChangedPostID = ulong.MaxValue;
            m_BeChuanWeiID = ulong.MaxValue;
            m_strChangedNotice = "@NoMessage@";
            m_GuildMGUpgradeTreasure = 0;
            m_GuildUpgradeTreasure = 0;
            m_uPlayerDamage = 0;
            // uint.MaxValue marks no skill upgrade pending; QueryMGSkillUpgrade also treats it as
            // "no skill selected" for its skillID argument.
            m_GuildMGSkillContribute = uint.MaxValue;//无效值
            m_bMGFought = true;

            // GuildSystem is initialised before the manager registers for logic events, so a
            // handler never reaches an uninitialised system.
            m_GuildSys.Init();
            Singleton<LogicEventSystem>.Instance.RegistEventProcess(this);
        }

        public void Update()
        {
            if (m_GuildSys != null)
            {
                m_GuildSys.Update();
            }
        }

        /// <summary>
        /// Undoes the registration made in Init; the attribute, skill and scene-ready subscriptions
        /// added in OnPlayerDataInitialized are not removed here.
        /// </summary>
        public void Release()
        {
            Singleton<LogicEventSystem>.Instance.UnRegistEventProcess(this);
            if (m_GuildSys != null)
            {
                m_GuildSys.Release();
            }
        }

        #region 帮派开关/启闭事件
        /// <summary>
        /// Below the system-open level only a toast is shown; for example at level 14 with an open
        /// level of 15 the window stays closed.
        /// </summary>
        public void ToggleWindow()
        {
            if (m_Player.Data.GetAttribute("level").AttributeValue.AsInt() < SystemOpenLevelTable.instance.BangPaiOpenInfo.SystemOpenLvl)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPEN_LEVEL_LIMIT));
                return;
            }

            OpenWindow();
        }

        public void OpenWindow()
        {
            UIMgr.instance.ShowUi<UIBangPai>();
        }

        public void CloseWindow()
        {
            UIMgr.instance.CloseUi<UIBangPai>();
        }

        /// <summary>
        /// Asks the server for fresh guild data whenever the window opens; OnQueryGuildInfoRet
        /// later switches the page and refreshes it.
        /// </summary>
        public void OnOpenWindow()
        {
            QueryGuildInfo();
        }

        public void OnCloseWindow()
        {

        }

        //帮派BOSS开启协议返回
        public void OnGuildBossOpenRet(GuildRetCode eRetCode)
        {
            // These boss-state handlers all leave the boss data untouched on any code other than
            // RET_SUCCESS; each success sets one GroupBossState, and OnGuildOptRet picks the
            // handler by operation type.
            if (eRetCode != GuildRetCode.RET_SUCCESS)
            {
               
                return;
            }
            
                // Opening the boss also restarts the run timer at 1800 in whatever unit
                // RemainRunTime is counted.
                m_GuildSys.IGuild.GuildBossData.GroupBossState = vallerel.GroupInfo.GroupBossState.STATE_ING;
            m_GuildSys.IGuild.GuildBossData.RemainRunTime = 1800.0f;
            

        }

        //帮派BOSS挑战--死亡协议返回
        public void OnGuildBossDieRet(GuildRetCode eRetCode)
        {
            if (eRetCode != GuildRetCode.RET_SUCCESS)
            {
                return;
            }
            
                m_GuildSys.IGuild.GuildBossData.GroupBossState = vallerel.GroupInfo.GroupBossState.STATE_FINISHED;
            
        }
        //帮派BOSS挑战-逃脱协议返回
        public void OnGuildBossExcapeRet(GuildRetCode eRetCode)
        {
            if (eRetCode != GuildRetCode.RET_SUCCESS)
            {
                return;
            }
            
            // An escape also clears the cooldown so the boss can be opened again at once.
            m_GuildSys.IGuild.GuildBossData.GroupBossState = vallerel.GroupInfo.GroupBossState.STATE_TIMEOUT;
            m_GuildSys.IGuild.GuildBossData.CoolingTime = 0f;
            
        }
        //帮派BOSS未开启返回
        public void OnGuildBossNotStartRet(GuildRetCode eRetCode)
        {
            if (eRetCode != GuildRetCode.RET_SUCCESS)
            {
                return;
            }
            
            // The server's "not started" reply is stored as STATE_DEAD.
            m_GuildSys.IGuild.GuildBossData.GroupBossState = vallerel.GroupInfo.GroupBossState.STATE_DEAD;
           
        }

        //帮派BOSS计算伤害
        public void OnGuildBossCalculatingRet(GuildRetCode eRetCode)
        {
            if (eRetCode != GuildRetCode.RET_SUCCESS)
            {
                return;
            }
            
            // The remaining-HP query goes out before the state changes to calculation and the run
            // timer is zeroed; its answer arrives later in OnGetGroupBossRemainHp.
            GroupBossRemainHp();

            m_GuildSys.IGuild.GuildBossData.GroupBossState = vallerel.GroupInfo.GroupBossState.STATE_CALCULATION;
            m_GuildSys.IGuild.GuildBossData.RemainRunTime = 0f;
           
        }
        //清除帮派BOSS CD响应
        public void OnClearGroupBossCDRespond()
        {
            // Guards both levels of the model, so a cooldown reply that arrives after leaving the
            // guild or before boss data exists is ignored.
            if (m_GuildSys.IGuild == null)
            {
                return;
            }

            if (m_GuildSys.IGuild.GuildBossData == null)
            {
                return;
            }

            m_GuildSys.IGuild.GuildBossData.CoolingTime = 0f;
        }

        //公会BOSS攻击力排行榜响应请求
        public void OnGroupBossHarmInfoRespond(string sKillBossName, uint uMyRank, uint uMyHarm, List<vallerel.GroupBossHarmInfo> kHarmList)
        {



            // The server's ranking list is stored by reference, not copied, and the window is then
            // told to redraw the damage list.
            m_GuildSys.IGuild.GuildBossData.KillBossName = sKillBossName;
            m_GuildSys.IGuild.GuildBossData.MyRank = uMyRank;
            m_GuildSys.IGuild.GuildBossData.MyHarm = uMyHarm;
            m_GuildSys.IGuild.GuildBossData.HarmInfo = kHarmList; 

            UIMgr.instance.SendMessage<UIBangPai>("RefreshDamageList");


        }
        //获取BOSS剩余血量
        public void OnGetGroupBossRemainHp(uint uRemainHp)
        {
           // Stores the HP reply on the boss data and redraws the guild window; this HP is
           // separate from m_uGuildBossRemainHp, which is set only on dungeon entry.
           m_GuildSys.IGuild.GuildBossData.BossRemainHp = uRemainHp;

            UIMgr.instance.SendMessage<UIBangPai>("Refresh");
        }



        //进入公会战斗响应
        public void OnEnterGroupBossDungeonRespond(uint uRemainHp)
        {
            // The HP from the server is both kept here and used to size the boss, so a boss
            // already worn down by other members starts with only what is left.
            m_uGuildBossRemainHp = uRemainHp;
            // Spawns the boss from the template named in the boss data, by cloning; the first
            // callback does nothing and the second configures the spawned entity.
            GameClient.Instance.p_kWorld.GenerateClientEntity(GuildSys.IGuild.GuildBossData.BossEntityTempateName, string.Empty, GenerateGameObjectMode.CLONE, null,
                (kEntity) =>
                {
                    return;
                },
                (kEntity) =>
                {
                    // Places the boss at (10, 0, 2.5) facing left and clears its fixed type so it
                    // can be moved and positioned.
                    kEntity.p_kEntityTemplate.m_eFixedType = FixedType.NONE;

                    kEntity.p_kEntityObject.p_kPlace = new UnityEngine.Vector3(10, 0, 2.5f);
                    kEntity.p_kEntityObject.p_eDirection = Direction.LEFT;

                    Monster monster = kEntity as Monster;
                    MonsterData monsterData = monster.Data as MonsterData;
                    
                    monster.p_eMonsterType = MonsterType.BOSS;
                    // Level and max HP are written first and then ComputeFomulaAttributeResult
                    // recomputes derived attributes; SetHandleDamageSelf is then given the same
                    // remaining HP.
                    monsterData.GetAttribute("level").AttributeValue.Value = GuildSys.IGuild.GuildBossData.BoosLevel;
                    monsterData.GetAttribute("hpmax").AttributeValue.Value= uRemainHp;
                    monsterData.ComputeFomulaAttributeResult();
                    monster.SetHandleDamageSelf(uRemainHp);

                    // The boss AI stays inactive after spawning; HandleChallengeStart resumes
                    // world AI when the fight begins.
                    monster.AICONTROLLER.OnActive = false ;
                   
                }
            );
            // Cleared here, before the spawn callbacks have necessarily run, so a new run starts
            // as unfinished.
            IsDungeonFinish = false;

        }
        public void GroupBossRemainHp()
        {
            GuildSys.GroupBossRemainHp();
        }
        public void OpenGuildBossDungeon()
        {
           
                // The flag is set before the request is sent and stays set whether or not the
                // server accepts.
                m_bIsOpenGuildBoss = true;
    
            GuildSys.OpenGuildBossDungeon();
        }

        public void EnterGuildBossDungeon()
        {
            // The timer is paused before the form checks, so it stays paused even when entry is
            // refused below.
            m_bIsPauseGuildBossTime = true;
            // Only in a PVE world is the player forced back to human form; in other worlds a
            // non-human form stays as it is.
            if (GameClient.Instance.p_eWorldType == WorldType.PVE && GameClient.Instance.SelfPlayer != null && GameClient.Instance.SelfPlayer.Data != null && GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.Human)
                GameClient.Instance.SelfPlayer.IDemonStateMgr.ForceToHuman();

            // Entry is abandoned silently if the player is still not human, for example outside
            // PVE or if ForceToHuman did not take effect.
            if (GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.Human) return;

            GuildSys.EnterGuildBossDungeon();
        }

        public void ClearCD()
        {
            GuildSys.ClearCD();
        }

        public void RequestGuildBossDamageList()
        {
            GuildSys.RequestGuildBossDamageList();
        }

        public void CalculateHitBossDamageOneTime(DamageInfo kDamageInfo, Attacker kAttacker, Beatener kBeatener)
        {
            // Damage is counted only inside the guild boss dungeon and only for hits made by this
            // manager's player; everything else returns at once.
            if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.GUILD_BOSS_DUNGEON_ID)
                return;

            if (kAttacker != (Attacker)m_Player)
                return;

            // FinalDamage is cast to uint before summing, so for example hits of 120 and 80 leave
            // m_uPlayerDamage at 200.
            m_uPlayerDamage += (uint)kDamageInfo.FinalDamage;
           
        }

        public void SetPlayerLifeState(Entity kEntity, bool bAlive)
        {
            // The cast yields null for non-player entities, which then fail the self-player
            // comparison below.
            Player targetPlayer = kEntity as Player;

            if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.GUILD_BOSS_DUNGEON_ID)
                return;

            if (targetPlayer != GameClient.Instance.SelfPlayer)
                return;

            // The flag follows the alive state; on revival world AI resumes and the combat UI is
            // told to show the boss timer again, while a death changes only the flag.
            m_bIsPauseGuildBossTime = bAlive;

            if (bAlive)
            {
                GameClient.Instance.p_kWorld.ResumeAI();
                UIMgr.instance.SendMessage<UIDungeonCombat>("ShowGuildBossTime");
            }
        }

        private void OnSceneReady(bool bIsReady)
        {
            // Every PVE scene load clears the damage total and the win flag so a new boss run
            // starts from zero; other world types keep both.
            if (GameClient.Instance.p_eWorldType != WorldType.PVE)
                return;

            m_uPlayerDamage = 0;
            m_bIsGuildBossDungeonWon = false;
        }

        public void OnFnishGroupBossDungeonRespond(uint uHonor, uint uRank)
        {
            // The result screen is delayed through a coroutine on GameClient, since this class is
            // not a MonoBehaviour.
            GameClient.Instance.StartCoroutine(OverDungeon(uHonor, uRank));
        }

        private IEnumerator OverDungeon(uint uHonor,uint uRank)
        {
            // One second passes, the player strikes a winning pose only if still alive, and after
            // one more second the result window opens with honor and rank.
            yield return new WaitForSeconds(1f);

            if(GameClient.Instance.SelfPlayer.p_bAlive)  GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();

            yield return new WaitForSeconds(1f);
            object[] param =
            {                
                uHonor,
                uRank,
            };
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("GuildBossResult", param);
        }

        public void SendChallengeResult(bool bIsSuccess)
        {
            // Marks the run finished and stores the outcome first, then hides combat UI, disables
            // combat buttons, idles the player and pauses AI for both outcomes.
            IsDungeonFinish = true;
            m_bIsGuildBossDungeonWon = bIsSuccess;
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
            InputMgr.Instance.DisableCombatButtons();
            GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            GameClient.Instance.p_kWorld.PauseAI();
            if (bIsSuccess)
            {
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                UISkillButton.p_bSkillButtonVisible = false;

                UIMgr.instance.SendMessage<UIDungeonCombat>("ExitGuildBossDungeon");

                // On a win the damage total goes to the server only if the result window is not
                // already open, so a second call does not report twice; the result screen comes
                // from OnFnishGroupBossDungeonRespond.
                if(!UIMgr.instance.IsOpen<UIFinishDungeon>()) GuildSys.SendChallengeResult(m_uPlayerDamage);
            }
            else
            {
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Fail);
                // A loss shows the fail window locally and sends nothing to the server.
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("GuildBossFail");
            }
        }

        public void HandleEnterChallenge()
        {
            // Freezes the fight before it starts: skill buttons hidden, auto combat off, input
            // disabled and AI paused; HandleChallengeStart reverses each of these.
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableAutoCombat", false);
            InputMgr.Instance.Disable();

            GameClient.Instance.p_kWorld.PauseAI();
        }

        public void HandleChallengeStart()
        {
            UISkillButton.p_bSkillButtonVisible = true;
            UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableAutoCombat", true);
            InputMgr.Instance.Enable();

            GameClient.Instance.p_kWorld.ResumeAI();
        }

        public void OnEntityDieInChallenge(Entity entity)
        {
            // Only two cases are told apart: the player's own death, or the death of any other
            // entity, which is treated as the boss falling.
            if (entity == GameClient.Instance.SelfPlayer)
            {
                // After a win the player's own death is ignored; otherwise the result is success
                // only when the world's uReborn is zero.
                if (!m_bIsGuildBossDungeonWon)  SendChallengeResult(GameClient.Instance.p_kWorld.uReborn == 0);
            }
            else
            {
                m_Player.IsAutoCombat = false;
                InputMgr.Instance.DisableCombatButtons();
                GameClient.Instance.p_kWorld.PauseAI();
                UIMgr.instance.SendMessage<UIDungeonCombat>("ExitGuildBossDungeon");

                SoundManager.instance.PlaySoundEffect("Jishamanjing");

                // Slow motion at a time scale of 0.15 for the kill.
                Time.timeScale = 0.15f;

                float fTurnOnTime = 0.3f;

                // WaitForSeconds runs on scaled time, so the 0.3 seconds wait lasts about 2 real
                // seconds at scale 0.15 (0.3 / 0.15) before RecoverTimeScale restores normal
                // speed.
                GameClient.Instance.StartCoroutine(RecoverTimeScale(Time.timeScale, fTurnOnTime));

                SendChallengeResult(true);
            }
        }

        /// <summary>
        /// Restores a time scale of 1 after the wait, then waits 2 more seconds before telling
        /// EventCenter to play the after-clear effect.
        /// </summary>
        private IEnumerator RecoverTimeScale(float timeScale,float realTime)
        {
            yield return new WaitForSeconds(realTime);
            Time.timeScale = 1;

            yield return new WaitForSeconds(2f);
            EventCenter.Instance.AfterClearDungeonEffect();
        }

        #endregion

        #region 帮派创造卡牌烹饪事件

        public void OnLogicEvent(LogicEvent logicEvent)
        {
            // The HP-change handler is added only when the start event fires inside the ITREE
            // challenge dungeon, and m_bMGFought is cleared at the same point.
            if (logicEvent.Type == LogicEventType.ImmortalTreeStart)
            {
                if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
                {
                    m_bMGFought = false;
                    EventCenter.Instance.m_dEntityHPChangeEvent += OnEntityHPChanged;
                }
            }
            else if (logicEvent.Type == LogicEventType.ImmortalTreeResult)
            {
                // The result event removes the handler in any world; removing a handler that was
                // never added leaves the delegate unchanged.
                EventCenter.Instance.m_dEntityHPChangeEvent -= OnEntityHPChanged;
            }
        }

        void OnEntityHPChanged(Entity kEntity, float fCurrentHP, float fBeforeHP, float fMaxHP)
        {

        }

        #endregion     

        #region 帮派相关接口事件

        //创建
        public bool Create(string strName)
        {
            // Returns true only when the create request has been sent, not when the guild exists;
            // OnCreateGuildRespond reports the outcome. A player already in a guild gets false
            // with no toast.
            if (GuildSys.IGuild != null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(strName))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_SEARCH_ENTERNAME));
                return false;
            }

            // Names of 2 to 10 characters pass; for example "A" (1) and an 11-character name are
            // both refused.
            if (strName.Length < 2 || strName.Length > 10)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_CREATE_NAME_NOT));
                return false;
            }

            string strInput = m_StringTable.GetString(LocalStringIndex.GUILD_CREATE_NONAME_NOTICE);
            // A name equal to the localized placeholder prompt is refused, and that prompt text is
            // shown as the toast.
            if (strName == strInput)
            {
                UIMgr.instance.ShowToast(strInput);
                return false;
            }


            uint uMoney = m_Player.Data.GetAttribute("money").AttributeValue.AsUInt();

            // Too little money opens the quick-buy money window instead of a toast; for example
            // 900 money against a cost of 1000 stops here.
            if ((long)uMoney < m_GuildTable.GuildConstVarCfg.CreateCost)
            {
                QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);

                return false;
            }

            GuildSys.Create(strName);

            return true;
        }

        //申請加入
        public void QueryApply(ulong uGuid)
        {
            // Below the join level, or when already in a guild, the request is dropped with no
            // message.
            int nLevel = m_Player.Data.GetAttribute("level").AttributeValue.AsInt();
            if (nLevel < m_GuildTable.GuildConstVarCfg.JionLevel)
            {
                return;
            }

            if (GuildSys.IGuild != null)
            {
                return;
            }

            if (WasApply(uGuid))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_APPLY_RESIBMIT_NOTICE));
                return;
            }

            // Only one application may be in flight; a second one is dropped silently until
            // OnApplyRet resets m_ApplyGuildID.
            if (m_ApplyGuildID != ulong.MaxValue)
            {
                return;
            }

            m_ApplyGuildID = uGuid;
            GuildSys.QueryApply(uGuid);
        }

        public void QueryDealApply(bool bPassed, List<ulong> ulGuidList)
        {
            // Needs a current guild, since IGuild is used for the capacity check; an empty
            // selection only shows a toast.
            if (0 >= ulGuidList.Count)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPT_NOSELECTED_NOTICE));
                return;
            }

            GuildLevelConfig levelConfig = GuildTable.GetGuildLevelConfig(GuildSys.IGuild.Level);
            int nCount = GuildSys.IGuild.MemberList.Count;
            // Capacity is checked only when approving; for example 18 members plus 3 approvals
            // against a limit of 20 gives 21 and is refused, while rejecting the same 3 goes
            // ahead.
            if ((nCount + ulGuidList.Count > levelConfig.MemberCount) && bPassed)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_MEMBER_COUNT_FULL));
                return;
            }

            // One flag covers the whole batch, so OnDealApplyRet treats every processed applicant
            // as approved or every one as rejected.
            m_bPassed = bPassed;

            for (int i = 0; i < ulGuidList.Count ; i++)
            {
                GuildSys.QueryDealApply(bPassed, ulGuidList[i]);

                // One request per applicant is sent, and each GUID is remembered once even if it
                // repeats, so the reply can match it to ApplyList.
                if (!m_ProcessedApplyList.Contains(ulGuidList[i]))
                {
                    m_ProcessedApplyList.Add(ulGuidList[i]);
                }
            }
        }
        #endregion

        //降职帮众
        public void QueryJiangZhiMemberPost(ulong uGuid)
        {
            // Demotion turns an assistant back into a normal member; the player cannot target
            // themself, and only the leader may do it.
            if (uGuid == m_Player.p_kGUID)
            {
                return;
            }

            // GetPost reports Normal for a GUID missing from the member list, so an unknown target
            // gets the "already normal" toast.
            GuildPost eLKPost = GetPost(uGuid);
            GuildPost eSelfPost = GetPost(m_Player.p_kGUID);
            if (eLKPost == GuildPost.Normal)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPT_NONOMAIL_NOTICE));
                return;
            }
            else if (eLKPost == GuildPost.Leader)
            {
                return;
            }

            if (eSelfPost != GuildPost.Leader)
            {
                return;
            }

            // Shares the single post-change slot with promotion and hand-over, so any of the three
            // pending blocks the others.
            if (m_BeChangedPostID != ulong.MaxValue)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_PROCESSING_WAIT));
                return;
            }

            m_BeChangedPostID = uGuid;
            m_TargetPost = GuildPost.Normal;
            GuildSys.QueryChangeMemberPost(uGuid, m_TargetPost);
        }

        //升职帮众
        public void QueryShengZhiMemberPost(ulong uGuid)
        {
            if (uGuid == m_Player.p_kGUID)
            {
                return;
            }

            GuildPost eLKPost = GetPost(uGuid);
            GuildPost eSelfPost = GetPost(m_Player.p_kGUID);
            // Only normal members can be promoted, and the assistant cap is checked before the
            // leader check, so a non-leader may still see the cap toast.
            if (eLKPost != GuildPost.Normal)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPT_NEEDNOMAIL_NOTICE));
                return;
            }

            // The toast formats the cap into the message; with a cap of 2 and 2 assistants, no
            // promotion is sent.
            if (GuildSys.IGuild.GetAssistantCount() >= m_GuildTable.GuildConstVarCfg.AssistantMaxCount)
            {
                UIMgr.instance.ShowToast(string.Format(m_StringTable.GetString(LocalStringIndex.GUILD_OPT_ASSISTANT_COUNT_LIMIT), m_GuildTable.GuildConstVarCfg.AssistantMaxCount));
                return;
            }

            if (eSelfPost != GuildPost.Leader)
            {
                return;
            }

            if (m_BeChangedPostID != ulong.MaxValue)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_PROCESSING_WAIT));
                return;
            }

            m_BeChangedPostID = uGuid;
            m_TargetPost = GuildPost.AssistantLeader;
            GuildSys.QueryChangeMemberPost(uGuid, m_TargetPost);
        }

        #region 帮派操作相关
        //帮主传位
        public void QueryChuanWeiPost(ulong uGuid)
        {
            // Only the leader may hand over, never to themself, and not while another post change
            // is pending.
            if (m_Player.p_kGUID != GuildSys.IGuild.LeaderID)
            {
                return;
            }

            if (uGuid == m_Player.p_kGUID)
            {
                return;
            }

            if (m_BeChangedPostID != ulong.MaxValue)
            {
                return;
            }

            // The slot is filled before the dialog so the accept callback reads it; the cancel
            // callback frees it again, and a sent request is freed by OnChangePostRet.
            m_TargetPost = GuildPost.Leader;
            m_BeChangedPostID = uGuid;

            GuildMember guildMember = GuildSys.IGuild.GetMember(uGuid);
            string strInput = m_StringTable.GetString(LocalStringIndex.GUILD_CHANGE_LEADER_NOTICE);
            //格式化
            strInput = string.Format(strInput, guildMember.Name);
            // The dialog text is formatted with the target's name, so the target must be in the
            // local member list.
            UIMgr.instance.CallAlertWindow(strInput,
                () =>{
                  GuildSys.QueryChangeMemberPost(m_BeChangedPostID, m_TargetPost);
                },
                () =>{
                   m_BeChangedPostID = ulong.MaxValue;
                }
                );
        }

        //踢除帮众
        public void QueryKickMember(ulong uGuid)
        {
            // One kick at a time; while m_BtKickMemberID holds a GUID, further kicks only show the
            // "processing" toast.
            if (m_BtKickMemberID != ulong.MaxValue)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_PROCESSING_WAIT));
                return;
            }

            if (m_Player.p_kGUID == uGuid)
            {
                return;
            }

            // Leaders and assistants cannot be kicked, and a caller whose own post is Normal,
            // including one missing from the member list, is silently refused.
            GuildPost eTharget = GetPost(uGuid);
            GuildPost eSelfPost = GetPost(m_Player.p_kGUID);

            if (eTharget == GuildPost.Leader)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPT_KICK_LEADER_ERROR));
                return;
            }
            else if (eTharget == GuildPost.AssistantLeader)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_KICKMEMBER_ERROR_LEADER_ASSISTANT));
                return;
            }

            if (eSelfPost == GuildPost.Normal)
            {
                return;
            }

            m_BtKickMemberID = uGuid;

            GuildSys.QueryKickMember(uGuid);
        }

        //升级
        public void QueryUpgrade()
        {
            // Stops at the table's maximum guild level, and also when the current level has no
            // config row.
            if (GuildSys.IGuild.Level >= m_GuildTable.GuildConstVarCfg.GuildMaxLevel)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_UPGRADE_MAXLEVEL));
                return;
            }

            GuildLevelConfig levelConfig = m_GuildTable.GetGuildLevelConfig(GuildSys.IGuild.Level);
            if (levelConfig == null)
            {
                return;
            }
            
            string strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_UPGRADE_TREASURE_NOT);
            // The dialog shows the cost of the current level; the treasury check runs only when
            // the player accepts, using the guild's treasure at that moment.
            UIMgr.instance.CallAlertWindow(string.Format(strNotice, levelConfig.Treasure), 
                ()=>
                {
                    //判断资金是是否足够
                    GuildLevelConfig tempGuildLevelConfig = m_GuildTable.GetGuildLevelConfig(GuildSys.IGuild.Level);
                    if (levelConfig == null)
                    {
                        return;
                    }

                    // For example a treasury of 2500 against a cost of 3000 shows "not enough" and
                    // nothing is sent or stored.
                    if (GuildSys.IGuild.Treasure < levelConfig.Treasure)
                    {
                        UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_TREASURE_NOTENOUGH));
                        return;
                    }

                    m_GuildUpgradeTreasure = levelConfig.Treasure;
                    GuildSys.QueryUpgrade();
                },
                ()=>
                {
                    // Cancel resets the stored cost so a later success reply cannot subtract a
                    // stale amount.
                    m_GuildUpgradeTreasure = 0;
                });
        }

        //创造卡牌升级
        public void QueryMGUpgrade()
        {
            //判断是否还可升级
            GuildLevelConfig tempGuildLevelConfig = m_GuildTable.GetGuildLevelConfig(GuildSys.IGuild.Level);
            // The card's level cap comes from the guild's own level config, so a higher guild
            // level allows a higher card level.
            if(GuildSys.IGuild.GuildMagicGhost.Level >= tempGuildLevelConfig.MGMaxLevel)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_UPGRADEMG_MAXLEVEL));
                return;
            }

            GuildMGLevelConfig mgLevelConfig = m_GuildTable.GetGuildMGLevelConfig(GuildSys.IGuild.GuildMagicGhost.Level);
            if (mgLevelConfig == null)
            {
                return;
            }

            //判断帮派金库是是否充足
            if (GuildSys.IGuild.Treasure < mgLevelConfig.Treasure)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_TREASURE_NOTENOUGH));
                return;
            }

            // Unlike QueryUpgrade, the cost is stored and the treasury is checked before the
            // dialog opens; cancel resets it to 0.
            m_GuildMGUpgradeTreasure = mgLevelConfig.Treasure;
            string strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_MGUPGRADE_TREASURE_NOT);
            UIMgr.instance.CallAlertWindow(string.Format(strNotice, m_GuildMGUpgradeTreasure),
                () =>
                {GuildSys.QueryMGUpgrade();},
                () =>
                {m_GuildMGUpgradeTreasure = 0;});
        }

        //创造卡牌技能升级
        public void QueryMGSkillUpgrade(uint skillID)
        {
            // uint.MaxValue is the "no skill selected" value from the caller.
            if (skillID == uint.MaxValue)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_NOSELECTED_SKILL));
                return;
            }

            //计算技能当前技能等级
            int skillLevel = 0;
            Skill skill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skillID);
            if (skill != null)
            {
                skillLevel = skill.GetAttribute("level").AttributeValue.AsInt();
            }

            // A missing cost row for the current level is read as the skill being at its global
            // maximum.
            GuildMGSkillLevelConfig guildMGSkillLevelConfig = m_GuildTable.GetGuildMGSkillLevelConfig(skillLevel);
            if (guildMGSkillLevelConfig == null)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_MAXLEVEL_SKILL));
                return;
            }

            //检查技能是否已达到公会卡牌等级允许最大值
            GuildMGLevelConfig guildMGLevelConfig = m_GuildTable.GetGuildMGLevelConfig(GuildSys.IGuild.GuildMagicGhost.Level);
            GuildLevelConfig guildLevelConfig = m_GuildTable.GetGuildLevelConfig(GuildSys.IGuild.Level);
            // The guild-side cap applies only to skills listed for the card's current level; a
            // skill not listed passes this check.
            for (int i = 0; i < guildMGLevelConfig.MGSkillList.Count; ++i)
            {
                if(guildMGLevelConfig.MGSkillList[i].ID == skillID)
                {
                    if(skillLevel >= guildMGLevelConfig.MGSkillList[i].MaxLevel)
                    {
                        UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_SKILLMAXLEVEL_FORGUILD));
                        return;
                    }
                }
            }

            //金币是否足够
            uint uMoney = m_Player.Data.GetAttribute("money").AttributeValue.AsUInt();
            // Checks run in order money, then contribution, then pending state; lack of money
            // opens quick-buy rather than a toast.
            if (guildMGSkillLevelConfig.Money > uMoney)
            {
                QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);

                return;
            }

            //判断玩家贡献是否足够
            if(guildMGSkillLevelConfig.Contribute > GuildSys.CurContribute)
            {
                string strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_MGSKILLUPGRADE_CONTRIBUTE_NOT);
                UIMgr.instance.ShowToast(strNotice);
                return;
            }

            // A skill upgrade already in flight makes this call return without any message.
            if (m_GuildMGSkillContribute != uint.MaxValue)
            {
                return;
            }

            // The contribution cost is remembered so OnGuildMGSkillUpgradeRet can deduct it
            // locally when the server confirms.
            m_GuildMGSkillContribute = (uint)guildMGSkillLevelConfig.Contribute;
            GuildSys.QueryMGSkillUpgrade(skillID);
        }

        //解散
        public void QueryDisband()
        {
            // No local checks; the server's reply is handled in OnDisbandRet.
            GuildSys.QueryDisband();
        }

        //退出帮派
        public void QueryLeave()
        {
            // The leader is refused with a toast; other members must confirm, and the cancel
            // callback does nothing.
            if (m_Player.p_kGUID == GuildSys.IGuild.LeaderID)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_LEAVE_LEADER_NO));
                return;
            }

            string strInput = m_StringTable.GetString(LocalStringIndex.GUILD_LEAVE_NOTICE);
            UIMgr.instance.CallAlertWindow(strInput,
                () => { GuildSys.QueryLeave(); },
                () => { }
                );
        }

        //祈福
        public void QueryPray()
        {
            // IsPrayed reads the player's last pray date, so a second pray on the same day only
            // shows a toast; the sound plays as soon as the request is sent.
            if (IsPrayed())
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_REPRAY_TODAY));
                return;
            }

            
            GuildSys.QueryPray();
            SoundManager.instance.PlaySoundEffect("BangPaiQiFu");
        }

        public void QueryPrayList()
        {
            GuildSys.QueryPrayList();
        }

        public void QueryGuildList(int nPageFrom, int nPageTo, int nPageSize)
        {
            GuildSys.QueryGuildList(nPageFrom, nPageTo, nPageSize);
        }

        //获取帮派信息
        public void QueryGuildInfo()
        {
            GuildSys.QueryGuildInfo();
        }

        //申请列表
        public void QueryApplyList()
        {
            GuildSys.QueryApplyList();
        }

        public void QueryGuildMemberList()
        {
            GuildSys.QueryGuildMemberList();
        }

        public void ChangeGuildNotice(string strContent)
        {
            // An unchanged notice is not sent, and a second edit while one is pending is dropped
            // silently.
            if (strContent == GuildSys.IGuild.Notice)
            {
                return;
            }

            if (m_strChangedNotice != "@NoMessage@")
            {
                return;
            }

            m_strChangedNotice = strContent;
            GuildSys.ChangeGuildNotice(strContent);
        }

        //查询帮派
        public bool QuerySearchGuild(string strGuildName)
        {
            // Returns false only for an empty name; true means the search was sent, and
            // OnSearchGuildRet shows the result or a "not found" toast.
            if (string.IsNullOrEmpty(strGuildName))
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_SEARCH_ENTERNAME));
                return false;
            }

            GuildSys.SearchGuild(strGuildName);
            return true;
        }
        #endregion

        public void QueryApplyedGuildList()
        {
            GuildSys.QueryApplyedGuildList();
        }

        public void OnCreateGuildRespond(GuildRetCode eRetCode, string strName, uint uGuid)
        {
            // On success the reply is passed to GuildSystem; on failure the create window is
            // reopened with the error text. Both paths re-query guild info and show a toast.
            string strInput = string.Empty;
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                strInput = m_StringTable.GetString(LocalStringIndex.GUILD_CREATE_SUCCEED);
                GuildSys.OnCreateGuildRespond(eRetCode, strName, uGuid);
            }
            else
            {
                strInput = GetErrorCodeString(eRetCode);
                UIMgr.instance.SendMessage<UIBangPai>("ShowCreateGuildWindow");
            }

            QueryGuildInfo();
            UIMgr.instance.ShowToast(strInput);
        }

        public void OnGuildMemberOptRetNotice(string strNotice)
        {
            GuildSys.OnGuildMemberOptRetNotice(strNotice);

            // The re-query goes through the self player's guild manager and needs a live world;
            // the toast is shown only in PVE worlds.
            if (GameClient.Instance.p_kWorld != null)
            {
                GameClient.Instance.SelfPlayer.IGuildMgr.QueryGuildInfo();
                if (GameClient.Instance.p_eWorldType == WorldType.PVE)
                {
                   UIMgr.instance.ShowToast(strNotice);
                }
            }
        }

        public void OnGuildOptRet(vallerel.S2C_Group_Opt_Respond.OPTYPE eType, GuildRetCode eRetCode)
        {
            // GuildSystem always sees the reply first; the chain below then runs the matching
            // local handler, and operation types it does not list reach only GuildSystem.
            GuildSys.OnGuildOptRet(eType, eRetCode);
            if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_APPLY_IN)
            {
                OnApplyRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_AGREE_IN)
            {
                OnDealApplyRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_CHANGE_POST)
            {
                OnChangePostRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_KICK_MEMBER)
            {
                OnKickMemberRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_UPGRADE)
            {
                OnUpgradeRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_UPGRADE_MAGICCARD)
            {
                OnMGUpgradeRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_DISBAND)
            {
                OnDisbandRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_LEAVE)
            {
                OnLeaveRet(eRetCode);
            }
            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_CHANGE_NOTICE)
            {
                OnChangeNoticeRet(eRetCode);
            }

            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_OPEN)//开启帮派BOSS挑战
            {
                OnGuildBossOpenRet(eRetCode);
            }

            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_DIE)//帮派BOSS挑战-死亡
            {
                OnGuildBossDieRet(eRetCode);
            }

            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_ESCAPE)//帮派BOSS挑战-逃脱
            {
                OnGuildBossExcapeRet(eRetCode);
            }

            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_NOT_STARTED)//帮派BOSS挑战-未开启
            {
                OnGuildBossNotStartRet(eRetCode);
            }

            else if (eType == vallerel.S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_CALCULATING)//帮派BOSS挑战-计算伤害
            {
                OnGuildBossCalculatingRet(eRetCode);
            }
        }

        public void OnApplyRet(GuildRetCode eRetCode)
        {
            string strInput = string.Empty;
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                strInput = m_StringTable.GetString(LocalStringIndex.GUILD_APPLY_SUBMITTED);
                // Only a successful application is remembered, so WasApply blocks a repeat to this
                // guild.
                m_WasApplyGuildList.Add(m_ApplyGuildID);
            }
            else
            {
                strInput = GetErrorCodeString(eRetCode);
            }

            // The slot is freed on every result, so a failed application can be retried at once.
            m_ApplyGuildID = ulong.MaxValue;
            UIMgr.instance.SendMessage<UIBangPai>("RefreshApplyedFlag");
            UIMgr.instance.ShowToast(strInput);
        }

        public void OnDealApplyRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // Matches processed GUIDs against ApplyList by MemGuid; a match is moved into temp
                // and removed from both lists, and the inner search stops at the first match.
                List<GuildMember> temp = new List<GuildMember>();
                for (int i = 0; i < m_ProcessedApplyList.Count; i++)
                {
                    for (int j = 0; j < m_GuildSys.ApplyList.Count;j++ )
                    {
                        if (m_GuildSys.ApplyList[j].MemGuid == m_ProcessedApplyList[i])
                        {
                            temp.Add(m_GuildSys.ApplyList[j]);
                            m_GuildSys.ApplyList.RemoveAt(j);
                            m_ProcessedApplyList.RemoveAt(i);
                            break;
                        }
                    }
                }
                // Applicants move into the member list as normal members only when the batch was
                // an approval.
                if (m_bPassed)
                {
                    for (int i = 0; i < temp.Count; i++)
                    {
                        temp[i].Post = GuildPost.Normal;
                        m_GuildSys.IGuild.AddMember(temp[i]);
                    }
                }
            }
            else if (eRetCode == GuildRetCode.GROUP_ROLE_HAS_TEAM || eRetCode == GuildRetCode.RET_FAILURE
                || eRetCode == GuildRetCode.GROUP_ROLE_NOT_HAVE_RIGHT || eRetCode == GuildRetCode.GROUP_ROLE_NOT_EXIST)
            {
                // For "no right" the processed list is emptied before matching, so the loop below
                // removes nothing and the applicants stay listed.
                if (eRetCode == GuildRetCode.GROUP_ROLE_NOT_HAVE_RIGHT)
                {
                    m_ProcessedApplyList.Clear();
                }
                UIMgr.instance.ShowToast(GetErrorCodeString(eRetCode));

                for (int i = 0; i < m_ProcessedApplyList.Count; i++)
                {
                    for (int j = 0; j < m_GuildSys.ApplyList.Count; j++)
                    {
                        if (m_GuildSys.ApplyList[j].MemGuid == m_ProcessedApplyList[i])
                        {
                            m_GuildSys.ApplyList.RemoveAt(j);
                            m_ProcessedApplyList.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            else if (eRetCode == GuildRetCode.GROUP_MEMBER_LIMITE)
            {
                // When the guild is full the reply shows a fixed text instead of
                // GetErrorCodeString, then drops the processed applicants from the apply list.
                UIMgr.instance.ShowToast("拒绝成功。");

                for (int i = 0; i < m_ProcessedApplyList.Count; i++)
                {
                    for (int j = 0; j < m_GuildSys.ApplyList.Count; j++)
                    {
                        if (m_GuildSys.ApplyList[j].MemGuid == m_ProcessedApplyList[i])
                        {
                            m_GuildSys.ApplyList.RemoveAt(j);
                            m_ProcessedApplyList.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            UIMgr.instance.SendMessage<UIBangPai>("Refresh");
            UIMgr.instance.SendMessage<UIBangPai>("RefreshApplyList");
        }

        public void OnChangePostRet(GuildRetCode eRetCode)
        {
            if(eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // The new post comes from m_TargetPost; on a hand-over the old leader, this
                // player, is also set to Normal and the leader ID and name move to the target.
                GuildSys.IGuild.ChangeMemberPost(m_BeChangedPostID, m_TargetPost);
                //帮主传位
                if(m_TargetPost == GuildPost.Leader)
                {
                    GuildMember guildMember = GuildSys.IGuild.GetMember(m_BeChangedPostID);
                    GuildSys.IGuild.ChangeMemberPost(m_Player.p_kGUID, GuildPost.Normal);
                    GuildSys.IGuild.LeaderID = m_BeChangedPostID;
                    GuildSys.IGuild.LeaderName = guildMember.Name;
                }
            }

            // The pending slot is freed and guild info re-queried on every result, so the server's
            // state replaces the local guess either way.
            m_BeChangedPostID = ulong.MaxValue;

            GameClient.Instance.SelfPlayer.IGuildMgr.QueryGuildInfo();
            RefreshUI();
        }

        public void OnKickMemberRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // Only a success removes the member locally; the protection code gets its own
                // toast and other failures are silent.
                GuildSys.IGuild.KickMember(m_BtKickMemberID);
            }
            else if (eRetCode == GuildRetCode.GROUP_IN_PROTECT)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_KICK_MEMBER_PROTECT));
            }

            m_BtKickMemberID = ulong.MaxValue;

            GameClient.Instance.SelfPlayer.IGuildMgr.QueryGuildInfo();
            RefreshUI();
        }

        public void OnUpgradeRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                GuildSys.IGuild.Upgrade();
                // The local treasury drops by the cost stored at confirm time, for example 5000 -
                // 3000 = 2000, before the re-query brings the server's figure.
                GuildSys.IGuild.Treasure = GuildSys.IGuild.Treasure - m_GuildUpgradeTreasure;
                //发送获取公会信息
                QueryGuildInfo();

                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    UIMgr.instance.SendMessage<UIBangPai>("Refresh");
                    UIMgr.instance.SendMessage<UIBangPai, int>("PlayEffect", 0);
                }
            }
            else if (eRetCode == GuildRetCode.RET_FAILURE)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_TREASURE_NOTENOUGH));
            }     
        }

        public void OnMGUpgradeRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                GuildSys.IGuild.MGUpgrade();
                // As with the guild upgrade, the stored cost is taken off locally; here no
                // guild-info re-query follows.
                GuildSys.IGuild.Treasure = GuildSys.IGuild.Treasure - m_GuildMGUpgradeTreasure;

                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    UIMgr.instance.SendMessage<UIBangPai>("Refresh");
                    UIMgr.instance.SendMessage<UIBangPai,int>("PlayEffect",1);
                }
                
            }
            else if (eRetCode == GuildRetCode.RET_FAILURE)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_TREASURE_NOTENOUGH));
            } 
        }

        public void OnDisbandRet(GuildRetCode eRetCode)
        {

            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {

                // On success the window closes first, then the local guild is dropped and guild
                // chat info updated.
                UIMgr.instance.CloseUi<UIBangPai>();
                GuildSys.Disband();
                Singleton<ChatMgr>.Instance.SetGuildChatInfo();
            }
            else
            {
                UIMgr.instance.ShowToast(GetErrorCodeString(eRetCode));
            }
        }

        public void OnLeaveRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // After leaving, the window is switched to the guild list page and its page
                // buttons redrawn.
                GuildSys.Leave();
                UIMgr.instance.SendMessage<UIBangPai>("OpenOtherGuildList");
                UIMgr.instance.SendMessage<UIBangPai, int>("ChangePage", (int)PAGETYPE.TYPE_GUILD_LIST);
                UIMgr.instance.SendMessage<UIBangPai>("Refresh");
                UIMgr.instance.SendMessage<UIBangPai>("RefreshPageBtn");
                Singleton<ChatMgr>.Instance.SetGuildChatInfo();
                return;
            }
            else
            {
                UIMgr.instance.ShowToast(GetErrorCodeString(eRetCode));
                return;
            }
        }

        public void OnChangeNoticeRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                GuildSys.SetNotice(m_strChangedNotice);
                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    UIMgr.instance.SendMessage<UIBangPai>("RefreshNotice");
                }
            }
            else
            {
                UIMgr.instance.ShowToast(GetErrorCodeString(eRetCode));
            }

            m_strChangedNotice = "@NoMessage@";
        }

        public void OnGuildBroadcastNotice(string strNotice)
        {
            GuildSys.OnGuildBroadcastNotice(strNotice);
            
            if (UIMgr.instance.IsOpen<UIBangPai>())            
            {
                UIMgr.instance.SendMessage<UIBangPai>("RefreshNotice");
            }           
        }

        public void OnQueryGuildListRet(GuildRetCode eRetCode, uint uPageCount, List<vallerel.GroupInfo> guildList)
        {
            if (UIMgr.instance.IsOpen<UIBangPai>())
            {
                // Builds list entries only while the window is open; otherwise the reply is
                // discarded.
                List<Guild> lstGuild = new List<Guild>();
                for (int i = 0; i < guildList.Count; ++i)
                {
                    Guild guild = new Guild(guildList[i], null);
                    lstGuild.Add(guild);
                }

                UIMgr.instance.SendMessage<UIBangPai,object>("AddGuildListData", lstGuild);
            }
        }

        public void OnQueryGuildInfoRet(GuildRetCode eRetCode, vallerel.GroupInfo guildInfo, uint nCurHonor, ulong uBossCd, List<vallerel.GropuMember> memberList)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // On success the model is updated before the window is switched to the member page
                // and refreshed.
                GuildSys.OnQueryGuildInfoRet(eRetCode, guildInfo, nCurHonor, uBossCd, memberList);
                UIMgr.instance.SendMessage<UIBangPai, int>("SwitchToPage",(int)PAGETYPE.TYPE_MEMBER);
                UIMgr.instance.SendMessage<UIBangPai>("Refresh");

                if (GuildSys.IGuild != null)
                {
                    // The apply list is cleared and, for any post above Normal, requested again,
                    // so officers see current applications.
                    GuildPost eSelfPost = GetPost(m_Player.p_kGUID);
                    GuildSys.ApplyList.Clear();
                    if (eSelfPost != GuildPost.Normal)
                    {
                        QueryApplyList();
                    }
                }

                // A successful info reply also empties the applied-guild list.
                m_WasApplyGuildList.Clear();
                
            }
            else if (eRetCode == GuildRetCode.GROUP_NOT_EXIST)
            {
                // The server says the guild is gone, so the local guild is dropped; with the
                // window open the applied list is fetched and the guild list page shown.
                GuildSys.Leave();

                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    QueryApplyedGuildList();
                    UIMgr.instance.SendMessage<UIBangPai, int>("ChangePage", (int)PAGETYPE.TYPE_GUILD_LIST);
                    UIMgr.instance.SendMessage<UIBangPai>("Refresh");
                    UIMgr.instance.SendMessage<UIBangPai>("RefreshPageBtn");
                }
            }
            
            // Guild chat info is updated after every info reply, whatever its code.
            Singleton<ChatMgr>.Instance.SetGuildChatInfo();
        }

        public void OnQueryApplyListRet(GuildRetCode eRetCode, List<vallerel.GropuMember> memberList)
        {
            // GuildSystem gets the reply even on failure; the window only refreshes when open.
            GuildSys.OnQueryApplyListRet(eRetCode, memberList);
            if (UIMgr.instance.IsOpen<UIBangPai>())
            {
                UIMgr.instance.SendMessage<UIBangPai>("RefreshApplyList");
                UIMgr.instance.SendMessage<UIBangPai>("UpdateApplyNotice");
            }
        }

        public void OnQueryMemberListRet(GuildRetCode eRetCode, List<vallerel.GropuMember> memberList)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                GuildSys.OnQueryMemberListRet(eRetCode, memberList);
                RefreshUI();
            }
        }

        public void OnGuildPrayRet(GuildRetCode eRetCode)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                // Prayer rewards are added locally: the treasury by PrayTreasure, and, if this
                // player is found in the member list, both current and total contribution by
                // PrayContribute.
                GuildSys.IGuild.Treasure = GuildSys.IGuild.Treasure + m_GuildTable.GuildConstVarCfg.PrayTreasure;
                GuildMember guildMember = GuildSys.IGuild.GetMember(m_Player.p_kGUID);
                if (guildMember != null)
                {
                    GuildSys.CurContribute = GuildSys.CurContribute + (uint)m_GuildTable.GuildConstVarCfg.PrayContribute;
                    guildMember.TotalContribute = guildMember.TotalContribute + m_GuildTable.GuildConstVarCfg.PrayContribute;
                }

                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    UIMgr.instance.SendMessage<UIBangPai,int>("PlayEffect",3);
                }

                QueryPrayList();
            }
            else
            {
                // Any failure code is shown as the "already prayed today" message.
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_REPRAY_TODAY));
            }
        }

        public void OnSearchGuildRet(GuildRetCode eRetCode, vallerel.GroupInfo guildInfo)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    // A found guild replaces the list contents with that single guild, which needs
                    // the window open.
                    UIMgr.instance.SendMessage<UIBangPai>("ClearGuildListData");
                    List<Guild> lstGuild = new List<Guild>();
                    Guild guild = new Guild(guildInfo, null);
                    lstGuild.Add(guild);
                    UIMgr.instance.SendMessage<UIBangPai,object>("AddGuildListData", lstGuild);
                }
            }
            else
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_SEARCH_NOTExIST));
            }
        }

        public void OnPrayListRet(GuildRetCode eRetCode, List<vallerel.S2C_Group_Pray_List_Respond.PrayInfo> paryList)
        {
            if (eRetCode == GuildRetCode.RET_SUCCESS)
            {
                GuildSys.OnPrayListRet(eRetCode, paryList);
                RefreshUI();
            }
        }

        public void OnApplyedGuildListRet(GuildRetCode eRetCode, List<ulong> guildList)
        {
            m_WasApplyGuildList.Clear();

            // Clearing and then inserting at index 0 replaces the whole list with the server's
            // copy; the return code is not checked.
            m_WasApplyGuildList.InsertRange(0, guildList);
            if (UIMgr.instance.IsOpen<UIBangPai>())
            {
                UIMgr.instance.SendMessage<UIBangPai>("RefreshApplyedFlag");
            }
        }

        public void OnGuildMGSkillUpgradeRet(bool bResult)
        {
            if (bResult)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_UPGRADE_MGSKILL_SUCCEED));

                // Deducts the contribution stored by QueryMGSkillUpgrade, for example 500 - 120 =
                // 380.
                GuildSys.CurContribute = GuildSys.CurContribute - m_GuildMGSkillContribute;

                if (UIMgr.instance.IsOpen<UIBangPai>())
                {
                    UIMgr.instance.SendMessage<UIBangPai>("Refresh");
                }

                UIMgr.instance.SendMessage<UIBangPai, int>("PlayEffect", 2);
            }

            // Reset on every result so a failed upgrade can be tried again.
            m_GuildMGSkillContribute = uint.MaxValue;
        }

        public void OnPlayerDataInitialized()
        {
            // Hooks attribute, skill and scene-ready events once the player data exists; calling
            // this twice would add each handler twice.
            m_Player.Data.OnAttributeChanged += OnPlayerAttributeChanged;
            m_Player.Data.OnAttributeAdded += OnAttributeAdded;
            GameClient.Instance.SelfPlayer.Data.SkillSys.OnSkillAdded += OnSkillAdded;
            GameClient.Instance.SelfPlayer.Data.SkillSys.OnSkillChanged += OnSkillStateChanged;
            EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;

            // A player whose BeFreshPlayer attribute is true does not ask for guild info here.
            bool bIsFreshPlayer = m_Player.Data.GetAttribute("BeFreshPlayer").AttributeValue.AsBool();
            if (!bIsFreshPlayer)
                QueryGuildInfo();
        }

        public void OnAttributeAdded(DynamicAttribute attribute)
        {

        }

        private void OnSkillStateChanged(uint uSkillID, Skill preSkill, Skill curSkill)
        {
            // A change to one of the guild card's skills redraws the guild window; other skills
            // are ignored.
            if (IsGuildMGSkill(uSkillID))
            {
                RefreshUI();
            }
        }

        private void OnSkillAdded(uint uSkillID)
        {
            if (IsGuildMGSkill(uSkillID))
            {
                RefreshUI();
            }
        }

        public void OnAttributeRemoving(DynamicAttribute attribute)
        {

        }

        public void OnPlayerAttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {

        }

        public void ShowOpenGuildSucceedNotice()
        {
            UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.GUILD_OPEN_SUCCEED));
        }

        public void RefreshUI()
        {
            if (UIMgr.instance.IsOpen<UIBangPai>())
            {
                UIMgr.instance.SendMessage<UIBangPai>("Refresh");
            }
        }

        private bool IsGuildMGSkill(uint uSkillID)
        {
            // Not in a guild means no card skills; otherwise the skill list of the card's current
            // level is searched.
            if (GuildSys.IGuild != null)
            {
                GuildMGLevelConfig guildMGLevelConfig = m_GuildTable.GetGuildMGLevelConfig(GuildSys.IGuild.GuildMagicGhost.Level);
                for (int i = 0; i < guildMGLevelConfig.MGSkillList.Count; ++i)
                {
                    if (guildMGLevelConfig.MGSkillList[i].ID == uSkillID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public GuildPost GetPost(ulong uGuid)
        {
            // Needs a current guild; IGuild is used without a null check.
            GuildMember member = GuildSys.IGuild.GetMember(uGuid);
            if (member != null)
            {
                return member.Post;
            }

            // Unknown GUIDs count as Normal, the lowest post, so callers refuse officer actions
            // for them.
            return GuildPost.Normal;
        }

        //是否已申请加入帮派
        public bool WasApply(ulong uGuildGuid)
        {
            // Linear scan over the applied guilds.
            for (int i = 0; i < m_WasApplyGuildList.Count; ++i)
            {
                if (uGuildGuid == m_WasApplyGuildList[i])
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPrayed()
        {
            // With no lastpraydate attribute the player counts as not having prayed; otherwise
            // MiscUtils.IsToday decides.
            DynamicAttribute attribute = m_Player.Data.GetAttribute("lastpraydate");
            if (attribute != null)
            {
                ulong uLastPrayDate = attribute.AttributeValue.AsULong();
                return MiscUtils.IsToday(uLastPrayDate);
            }

            return false;
        }

        public string GetErrorCodeString(GuildRetCode eRetCode)
        {
            string strNotice = string.Empty;
            // Maps a return code to display text; codes with an empty case or no case return an
            // empty string. RET_FAILURE looks up a string key, and RET_SUCCESS returns a fixed
            // literal.
            switch (eRetCode)
            {
                case GuildRetCode.RET_FAILURE:
                    {
                        strNotice = m_StringTable.GetString("STR_GLOBAL_OPERATE_FAILURE");
                    }
                    break;
                case GuildRetCode.RET_SUCCESS:
                    {
                        strNotice = "操作成功";
                    }
                    break;
                case GuildRetCode.GROUP_IN_PROTECT:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_OPERATE_PORTECTED);
                    }
                    break;
                case GuildRetCode.GROUP_NAME_EXIST:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_CREATE_RENAME);
                    }
                    break;
                // No text for this code, so the caller's toast is empty.
                case GuildRetCode.GROUP_ROLE_LEVEL_LIMITE:
                    break;
                case GuildRetCode.GROUP_NAME_NOT_EXIST:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_SEARCH_NOTExIST);
                    }
                    break;
                case GuildRetCode.GROUP_FAIL_PASS:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_APPLY_DEFEND);
                    }
                    break;
                case GuildRetCode.GROUP_ROLE_HAS_TEAM:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_APPLY_INGUILD);
                    }
                    break;
                case GuildRetCode.GROUP_MEMBER_LIMITE:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_HEADCOUNT_FULL);
                    }
                    break;
                case GuildRetCode.GROUP_ROLE_NOT_EXIST:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_APPLY_NOROLE);
                    }
                    break;
                case GuildRetCode.GROUP_ROLE_NOT_HAVE_RIGHT:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_OPERATE_NOT_HAVE_RIGHT);
                    }
                    break;
                case GuildRetCode.GROUP_ROLE_IS_LEADER:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_LEAVE_LEADER_NO);
                    }
                    break;
                case GuildRetCode.GROUP_NOT_EXIST:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_SEARCH_NOTExIST);
                    }
                    break;
                case GuildRetCode.GROUP_REPEAT_APPLY:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_JOIN_SUBMITEDAPPLY);
                    }
                    break;
                case GuildRetCode.GROUP_REPEAT_SIGN:
                    {
                        strNotice = m_StringTable.GetString(LocalStringIndex.GUILD_SIGN_REPEAT);
                    }
                    break;
                case GuildRetCode.GROUP_DEL_ROLE:
                    break;
                case GuildRetCode.LIST_IS_EMPTY:
                    break;
                default:
                    break;
            }

            return strNotice;
        }
    }
}
