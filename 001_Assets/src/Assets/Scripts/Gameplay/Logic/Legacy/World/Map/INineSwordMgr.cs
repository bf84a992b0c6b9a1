/*
 * Runs the client side of a ranked challenge mode: fetching and showing three candidate opponents,
 * then staging a one-on-one fight against the chosen one inside a dungeon. A refresh request leads
 * to OnRefreshJiuTianLunJianOpponentResult, which stores the opponent list and builds preview
 * models through CreatRobotPlayerModel or CreatPlayerModel; each loads asset bundles first and
 * then passes the finished model and its screen position to the UINineSword window. Choosing an
 * opponent sends the choice to the server and enters the dungeon, and the server's opponent data
 * is then turned into a hostile Player entity. HandleEnterChallenge and HandleChallengeStart must
 * run after that entity exists, and OnEntityDieInChallenge settles the fight once, on the first
 * death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using vallerel;
using UnityEngine;

namespace AssemblyCSharp
{
    public class NineSwordMgr
    {
        /// <summary>
        /// Counts the challenge wins recorded in the self player's "jiutianwinrecord" attribute as
        /// the number of ';'-separated pieces. A missing attribute or empty string gives 0, and
        /// "a;b;c" gives 3. Split keeps empty pieces, so "a;b;" also gives 3.
        /// </summary>
        public uint m_ChallengeSuccessCount
        {
            get
            {
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute("jiutianwinrecord") == null)
                {
                    return 0;
                }

                string rebordStr = GameClient.Instance.SelfPlayer.Data.GetAttribute("jiutianwinrecord").AttributeValue.AsString();
                if (string.IsNullOrEmpty(rebordStr))
                {
                    return 0;
                }
                else
                {
                    string[] strArry = rebordStr.Split(';');
                    return (uint)strArry.Length;
                }
            }
        }
        #region member
        /// <summary>
        /// Mode settings such as the dungeon id, the opponent spawn position and the free challenge
        /// limit; loaded once in the constructor.
        /// </summary>
        private NineSwordTable INineSwordTable;
        /// <summary>
        /// Supplies the level-based HP multiplier that ScalePlayerHp applies to both fighters.
        /// </summary>
        private ImmortalTreeDataTable mITreeDT;
        /// <summary>
        /// Root of the effect played on the self player when a challenge begins; kept so
        /// OnSceneReady can destroy it after returning to town.
        /// </summary>
        private GameObject m_EffectGameObject = null;
        /// <summary>
        /// Guard for the refresh request: false while a refresh is awaiting its server reply, so
        /// repeated clicks send nothing until OnRefreshJiuTianLunJianOpponentResult sets it back to
        /// true.
        /// </summary>
        public bool m_CheckRefresh = true;
        /// <summary>
        /// Latest opponents from the server; the list index is used as the display slot (0, 1 or 2)
        /// when positioning preview models.
        /// </summary>
        private List<JiuTianLunJianOpponent> OpponentList = new List<JiuTianLunJianOpponent>();

        /// <summary>
        /// While true, the next LoadOpponentsInfo leaves the countdown untouched; LoadOpponentsInfo
        /// then clears it, so it skips only one reset.
        /// </summary>
        public bool m_IsFirst = false;
        /// <summary>
        /// Remaining countdown in seconds, set to LIMIT_TIME by LoadOpponentsInfo and lowered by
        /// Update each frame; it can end a little below zero.
        /// </summary>
        public float m_LimitTime = 0;
        public float LIMIT_TIME = 30;

        /// <summary>
        /// Opponent picked by SendChooseOpponentMsg; the opponent-data handler reads its school
        /// type, level, number and name, so a choice must be sent before that data arrives.
        /// </summary>
        private JiuTianLunJianOpponent m_ChooseOpponent;
        private bool mOpponentPlayerDead = false;
        private Player mOpponentPlayer;
        /// <summary>
        /// Set by the first death in a fight so that later deaths in the same fight are ignored;
        /// cleared when new opponent data arrives.
        /// </summary>
        private bool IsOver = false;
        /// <summary>
        /// When false, LoadOpponentsInfo postpones building preview models by 1.2 seconds;
        /// DelayLoadOpponentsInfo sets it back to true afterwards.
        /// </summary>
        public bool m_IsCanShow = true;
        /// <summary>
        /// Preview models handed to the UI, kept so DestroyOpponentModels can remove them before
        /// the next refresh.
        /// </summary>
        private List<GameObject> kPlayerGoList = new List<GameObject>();
        /// <summary>
        /// One resource map per preview model that is loading, so StopCreatPlayer can cancel every
        /// bundle still pending.
        /// </summary>
        private List<Dictionary<string, AfterPrecacheOperateType>> m_PrecacheResList = new List<Dictionary<string, AfterPrecacheOperateType>>();
        /// <summary>
        /// Robot templates picked for preview, keyed by opponent number, so the fight uses the same
        /// robot data that the preview showed.
        /// </summary>
        private Dictionary<uint, RebotData> m_RebotDataDic = new Dictionary<uint, RebotData>();
        #endregion //member

        #region functions
        /// <summary>
        /// Subscribes to scene-ready events and caches the mode table and the HP-scaling table;
        /// every later member assumes both tables were found.
        /// </summary>
        public NineSwordMgr()
        {
            EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;
            INineSwordTable = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);
            mITreeDT = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
            LIMIT_TIME = 30;
        }

        /// <summary>
        /// On entering a town scene, destroys the challenge effect that was left on the player so
        /// it does not carry over.
        /// </summary>
        private void OnSceneReady(bool bBeginScene)
        {
            if (bBeginScene && GameClient.Instance.p_kWorld.p_eWorldType == WorldType.WORLD_TOWN)
            {
                if (m_EffectGameObject != null)
                {
                    GameObject.DestroyImmediate(m_EffectGameObject);
                    m_EffectGameObject = null;
                }
            }
        }

        #region challenge
        /// <summary>
        /// Counts the countdown down by scaled frame time; once it reaches zero or below it stays
        /// there until the next reset.
        /// </summary>
        public void Update()
        {
            if (m_LimitTime > 0)
            {
                m_LimitTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Dungeon that SendChooseOpponentMsg asks to enter; read from the mode table.
        /// </summary>
        public uint DungeonID
        {
            get { return INineSwordTable.NineSwordDungeonID; }
        }
        // 太虚幻境排行型战斗点击刷新
        public void SendRefreshOpponentMsg()
        {
            // Drops the click while an earlier refresh has not been answered.
            if (!m_CheckRefresh)
            {
                return;
            }
            // Old preview models are removed before the request goes out, so they never sit beside
            // the new ones.
            DestroyOpponentModels();
            C2S_RefreshJiuTianLunJianOpponent msg = new vallerel.C2S_RefreshJiuTianLunJianOpponent();
            NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshJiuTianLunJianOpponent>(msg);
            m_CheckRefresh = false;
        }

        public List<JiuTianLunJianOpponent> RefreshOpponentList
        {
            get { return OpponentList; }
        }
        /// <summary>
        /// Re-enables refreshing, replaces the opponent list with the server's and rebuilds the
        /// previews.
        /// </summary>
        public void OnRefreshJiuTianLunJianOpponentResult(S2C_RefreshJiuTianLunJianOpponent result)
        {
            m_CheckRefresh = true;
            OpponentList = result.JiuTianLunJianOpponentList;

            LoadOpponentsInfo();
        }

        /// <summary>
        /// Resets the countdown, asks the window to refresh its opponent text a frame later, and
        /// builds preview models now, or after a delay when m_IsCanShow is false.
        /// </summary>
        public void LoadOpponentsInfo()
        {
            if (!m_IsFirst)
            {
                m_LimitTime = LIMIT_TIME;
            }
            m_IsFirst = false;
            GameClient.Instance.StartCoroutine(DelaySetOpponentsInfo());

            if (m_IsCanShow)
            {
                CreatPlayerGameObject();
            }
            else
            {
                GameClient.Instance.StartCoroutine(DelayLoadOpponentsInfo());
            }
        }

        /// <summary>
        /// Waits 1.2 scaled seconds, builds the previews only if the window is still open, and
        /// always restores m_IsCanShow so the next load builds them at once.
        /// </summary>
        IEnumerator DelayLoadOpponentsInfo()
        {
            yield return new WaitForSeconds(1.2f);
            if (UIMgr.instance.IsOpen<UINineSword>())
            {
                CreatPlayerGameObject();
            }
            m_IsCanShow = true;
        }

        IEnumerator DelaySetOpponentsInfo()
        {
            // Unity treats a yielded plain value as "wait one frame", so the window gets its
            // message on the next frame.
            yield return 1;
            if (UIMgr.instance.IsOpen<UINineSword>())
            {
                UIMgr.instance.SendMessage<UINineSword>("SetOpponentsInfo");
            }
        }
        /// <summary>
        /// 生成对手模型
        /// </summary>
        private void CreatPlayerGameObject()
        {
            // Both caches are rebuilt per load; clearing them here keeps entries from an earlier
            // opponent set from being cancelled or reused by mistake.
            m_PrecacheResList.Clear();
            m_RebotDataDic.Clear();
            // The loop index becomes the slot number that decides where each model is placed on
            // screen.
            for (int i = 0; i < OpponentList.Count; i++)
            {
                JiuTianLunJianOpponent v = OpponentList[i];
                if (v.bRobot)
                {
                    CreatRobotPlayerModel(v, i);
                }
                else
                {
                    CreatPlayerModel(v, i);
                }
            }
        }

        /// <summary>
        /// Cancels every bundle load still recorded for preview models and forgets them; robot
        /// templates in m_RebotDataDic are kept.
        /// </summary>
        public void StopCreatPlayer()
        {
            foreach (Dictionary<string, AfterPrecacheOperateType> res in m_PrecacheResList)
            {
                foreach (string resPath in res.Keys)
                {
                    ResMgr.instance.CancelLoadBundle(resPath);
                }
            }
            m_PrecacheResList.Clear();
        }

        /// <summary>
        /// Destroys each preview model that still exists (Unity defers Destroy to the end of the
        /// frame) and empties the list; entries already destroyed elsewhere show as null and are
        /// skipped.
        /// </summary>
        public void DestroyOpponentModels()
        {
            if (kPlayerGoList != null)
            {
                foreach (var v in kPlayerGoList)
                {
                    if (v != null)
                    {
                        GameObject.Destroy(v);
                    }
                }
            }
            kPlayerGoList.Clear();
        }
        // 挑战战斗
        public void SendChooseOpponentMsg(JiuTianLunJianOpponent ChooseOpponent)
        {
            // Stored before anything else because the later opponent-data handler builds the enemy
            // from this record.
            m_ChooseOpponent = ChooseOpponent;
            C2S_ChooseJiuTianLunJianOpponent msg = new vallerel.C2S_ChooseJiuTianLunJianOpponent();
            msg.uNumber = m_ChooseOpponent.uNumber;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ChooseJiuTianLunJianOpponent>(msg);

            // Dungeon entry is requested right after the choice is sent, without waiting for a
            // server reply in this method.
            GameClient.Instance.RequestEnterDungeon(INineSwordTable.NineSwordDungeonID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
        }

        /// <summary>
        /// Builds the enemy Player for the chosen opponent from the server reply: robots get stats
        /// from a robot template, real players get their data deserialized from
        /// result.OpponentData.
        /// </summary>
        public void OnJiuTianLunJianOpponentDataResult(S2C_JiuTianLunJianOpponentData result)
        {
            // A new fight starts, so the end-of-fight flags from any earlier fight are cleared
            // here.
            mOpponentPlayerDead = false;
            IsOver = false;

            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

            // The opponent's school type is cast to PlayerType to pick the entity template that
            // the enemy is spawned from.
            PlayerType opponentClassType = (PlayerType)m_ChooseOpponent.uSchoolType;
            EntityTemplate roleTemplate = entityTemplateTable.p_kPlayerTemplateTable[opponentClassType];

            // The first callback fills in the entity's data and looks; the second places it in the
            // arena and uses mOpponentPlayer as set by the first.
            GameClient.Instance.p_kWorld.GenerateClientEntity(
                roleTemplate.m_sName, string.Empty, GenerateGameObjectMode.UNIQUE, null,
                      (kEntity) =>
                      {
                          mOpponentPlayer = kEntity as Player;
                          PlayerData data = mOpponentPlayer.Data;
                          data.GetAttribute("name").AttributeValue.Value = m_ChooseOpponent.sOpponentName;
                          if (result.IsRobot)
                          {
                              mOpponentPlayer.IsRobot = true;
                              // When this robot was previewed, its cached template is reused so
                              // the fight matches what the player saw; otherwise a template is
                              // chosen by school type and level.
                              if (m_RebotDataDic.ContainsKey(m_ChooseOpponent.uNumber))
                              {
                                  RebotData rData = m_RebotDataDic[m_ChooseOpponent.uNumber];
                                  Singleton<RebotDataFactory>.Instance.CreateRebotData(mOpponentPlayer, rData);
                                  // Every robot equipment id is passed with value 1 to set the
                                  // enemy's look.
                                  Dictionary<uint, int> equipsDic = new Dictionary<uint, int>();
                                  foreach (uint itemId in rData.RebotEquipments)
                                  {
                                      equipsDic.Add(itemId, 1);
                                  }
                                  mOpponentPlayer.SetStyleComponentWithLevel(equipsDic);
                                  //改变共鸣特效
                                  uint roleResonanceLevel = mOpponentPlayer.Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();//你的角色的特效等级
                                  uint MagicResonanceLevel = mOpponentPlayer.Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();//你的幻魔的特效等级
                                  //取两个特效等级中较小的一个
                                  uint curResonanceLevel = roleResonanceLevel > MagicResonanceLevel ? MagicResonanceLevel : roleResonanceLevel;//选两个最小的
                                  //设置一个等级共鸣数据
                                  mOpponentPlayer.SetResonStyle(curResonanceLevel);
                              }
                              else
                              {
                                  RebotData rData = Singleton<RebotDataFactory>.Instance.GetRebotTemplet(m_ChooseOpponent.uSchoolType, m_ChooseOpponent.uOpponentLevel);
                                  Singleton<RebotDataFactory>.Instance.CreateRebotData(mOpponentPlayer, rData);
                                  Dictionary<uint, int> equipsDic = new Dictionary<uint, int>();
                                  foreach (uint itemId in rData.RebotEquipments)
                                  {
                                      equipsDic.Add(itemId, 1);
                                  }
                                  mOpponentPlayer.SetStyleComponentWithLevel(equipsDic);
                                  //改变共鸣特效
                                  uint roleResonanceLevel = mOpponentPlayer.Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();//你的角色的特效等级
                                  uint MagicResonanceLevel = mOpponentPlayer.Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();//你的幻魔的特效等级
                                  //取两个特效等级中较小的一个
                                  uint curResonanceLevel = roleResonanceLevel > MagicResonanceLevel ? MagicResonanceLevel : roleResonanceLevel;//选两个最小的
                                  //设置一个等级共鸣数据
                                  mOpponentPlayer.SetResonStyle(curResonanceLevel);
                              }
                              // The name is written again at the end of the robot branch, after
                              // the robot template has been applied to this data.
                              data.GetAttribute("name").AttributeValue.Value = m_ChooseOpponent.sOpponentName;
                          }
                          else
                          {
                              mOpponentPlayer.IsRobot = false;
                              // A real player's snapshot is read from the server bytes, and the
                              // bag, skill and task systems are built from the same archive right
                              // after the base data.
                              MemoryArchive ar = new MemoryArchive(result.OpponentData);
                              data.DeSerialize(ar);

                              data.KitBagSys = new KitBag(data, ar);
                              data.SkillSys = new SkillSystem(data, ar);
                              data.TaskSystem = new TaskSystem(data, ar);
                          }

                          // Initializes the data with actor info for the opponent's school type;
                          // both branches reach this step.
                          data.Init(Singleton<DataTableMgr>.Instance.GetDataTable<ActorDataTable>(DataTableName.ACTOR_DATA_TABLE).GetActorInfo(m_ChooseOpponent.uSchoolType));
                      },
                      (kEntity) =>
                      {
                          // The enemy is placed at the table's opponent position facing left, and
                          // its managers are initialized before it enters the scene.
                          kEntity.p_kEntityObject.p_kPlace = INineSwordTable.OpponentPosition;
                          kEntity.p_kEntityObject.p_eDirection = Direction.LEFT;
                          mOpponentPlayer.InitManagers();
                          mOpponentPlayer.OnChangeWorld();
                          
                          mOpponentPlayer.OnEnterScene();
                          mOpponentPlayer.IsRobot = true;
                          // The EVIL alliance makes the enemy count as hostile to the self player.
                          mOpponentPlayer.p_eAllianceType = AllianceType.EVIL;
                      }
                  );

        }

        /// <summary>
        /// Settles the fight on the first death only: the self player's death is a loss shown at
        /// once, and any other entity's death is a win shown after a slow-motion pause.
        /// </summary>
        public void OnEntityDieInChallenge(Entity entity)
        {
            if (IsOver)
            {
                return;
            }
            IsOver = true;
            // Part of the combat UI is hidden in both outcomes, before the branch.
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");   
            if (entity == GameClient.Instance.SelfPlayer)
            {

                // On a loss the result is reported to the server and the failure screen opens
                // straight away.
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Fail);
                //自己死亡后表现挑战失败
                SendJiuTianLunJianFightResult(false);
                HandleChallengeResult(false);
            }
            else
            {

                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                mOpponentPlayerDead = true;
                // Auto combat is switched off for the beaten enemy before the slow-motion win
                // sequence.
                mOpponentPlayer.IsAutoCombat = false;

                //对手死亡后表现挑战成功
                Time.timeScale = 0.15f;
                SoundManager.instance.PlaySoundEffect("Jishamanjing");
                // Time.timeScale is 0.15 and WaitForSeconds counts scaled time, so the 0.3 seconds
                // below last about 0.3 / 0.15 = 2 real seconds.
                float realTime = 0.3f;

                GameClient.Instance.StartCoroutine(RecoverTimeScale(Time.timeScale, realTime));//确保进度完全前进 此处为效果表现

                // The win is reported to the server now; the win screen opens only when the
                // coroutine finishes.
                SendJiuTianLunJianFightResult(true);
            }


            // Sent for both outcomes after the branch.
            UIMgr.instance.SendMessage<UIDungeonCombat>("ExitImmortalTree");

        }

        /// <summary>
        /// Waits out the slow motion, restores normal speed, fires the mode's result event, plays
        /// the win pose, then after 2 more seconds opens the win screen and runs the dungeon-clear
        /// handling.
        /// </summary>
        IEnumerator RecoverTimeScale(float timeScale, float realTime)
        {
            yield return new WaitForSeconds(realTime);
            Time.timeScale = 1;
            
            Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.NineSwordResult, null, null);
            // 太虚幻境挑战胜利结果表现
            GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
            yield return new WaitForSeconds(2);
            HandleChallengeResult(true);
            // 太虚幻境战斗完成后处理方式
            EventCenter.Instance.AfterClearDungeonEffect();
        }
        /// <summary>
        /// Prepares the arena before the fight: player input and skill buttons are locked, name
        /// displays are shown, the effect loads, and both fighters' HP is scaled. Needs the enemy
        /// from the opponent-data handler to exist.
        /// </summary>
        public void HandleEnterChallenge()
        {
            // 按钮可见性处理
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat, bool>("HideHuaMoFunc", false);
            InputMgr.Instance.Disable();

            GameClient.Instance.SelfPlayer.ShowHeadBoard(true);
            GameClient.Instance.SelfPlayer.ShowName(true);
            GameClient.Instance.SelfPlayer.ShowTitle(true);

            CreatEffect();
            ScalePlayerHp(GameClient.Instance.SelfPlayer);
            ScalePlayerHp(mOpponentPlayer);

            // When the combat UI is open, the enemy's HP bar is pushed a full-HP update so it
            // shows before any damage.
            if (UIMgr.instance.IsOpen<UIDungeonCombat>())
            {
                GameObject UIDungeonCombat = UIMgr.instance.GetUi<UIDungeonCombat>();
                UIDungeonCombat kScript = UIDungeonCombat.GetComponent<UIDungeonCombat>();
                kScript.OnEntityHPChanged(mOpponentPlayer, mOpponentPlayer.p_fMaxHP, mOpponentPlayer.p_fMaxHP, mOpponentPlayer.p_fMaxHP);
            }
        }

        /// <summary>
        /// Looks up a multiplier for the player's level and passes max HP times that multiplier to
        /// SetHandleDamageSelf; max HP 1000 with a multiplier of 2.5 gives 2500.
        /// </summary>
        private void ScalePlayerHp(Player kPlayer)
        {
            double hpScaler = mITreeDT.CalcHpScaler(kPlayer.Data.GetAttribute("level").AttributeValue.AsInt());
            kPlayer.SetHandleDamageSelf(kPlayer.p_fMaxHP * (float)hpScaler);
        }

        /// <summary>
        /// Ends the pre-fight lock started by HandleEnterChallenge: buttons and input return and
        /// the enemy starts fighting by itself.
        /// </summary>
        public void HandleChallengeStart()
        {
            // 开启战斗按键
            UISkillButton.p_bSkillButtonVisible = true;
            InputMgr.Instance.Enable();
            mOpponentPlayer.IsAutoCombat = true;
        }

        /// <summary>
        /// Freezes the fight (self player idle, world AI paused, combat buttons off) before opening
        /// the finish window with the win or loss message.
        /// </summary>
        public void HandleChallengeResult(bool result)
        {
            GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            GameClient.Instance.p_kWorld.PauseAI();
            // The enemy's performer controller can be null, so its trigger request is cleared only
            // when it exists.
            if (mOpponentPlayer.p_kPerformerController != null)
            {
                mOpponentPlayer.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            }
            InputMgr.Instance.DisableCombatButtons();
            if (result)
            {
                
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("WonNineSword");
            }
            else
            { 
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("FailedNineSword");
            }
        }

        /// <summary>
        /// Loads the effect bundle without waiting; the effect is played in OnEffectLoaded once the
        /// bundle arrives.
        /// </summary>
        private void CreatEffect()
        {
            Player player = GameClient.Instance.SelfPlayer;
            ResMgr.instance.StartLoadBundle(GameConfig.EFFECT_HUAMO, OnEffectLoaded);
        }

        /// <summary>
        /// Plays the loaded effect looping on the self player, attached to the camera target node,
        /// and keeps its root so OnSceneReady can destroy it.
        /// </summary>
        private void OnEffectLoaded()
        {
            Player player = GameClient.Instance.SelfPlayer;
            uint effectID = EffectManager.instance.PlayEffect(player.p_uID, GameConfig.EFFECT_HUAMO, true, -1f, false,1.2f, Vector3.zero, EffectManager.EffectMode.EM_NODE, player.p_kEntityObject.p_kCameraTarget.name, new Vector3(0, 0, 0), false, EffectManager.EffectType.ET_DEFAULT, 1);
            m_EffectGameObject = EffectManager.instance.GetEffect(effectID).effectRoot;

        }

        private void UnLoadEffect()
        {
            ResMgr.instance.UnLoadBundle(GameConfig.EFFECT_HUAMO, false);
        }
        //通知服务器战斗结果
        public void SendJiuTianLunJianFightResult(bool result)
        {
            C2S_JiuTianLunJianFightResult msg = new vallerel.C2S_JiuTianLunJianFightResult();
            msg.bWin = result;
            NetWorkMgr.NetWork.SendNetMessage<C2S_JiuTianLunJianFightResult>(msg);
        }
        //兑换物品
        public void SendJiuTianLunJianExchangeItem(uint location)
        {
            C2S_JiuTianLunJianExchangeItem msg = new vallerel.C2S_JiuTianLunJianExchangeItem();
            msg.uLocation = location;
            NetWorkMgr.NetWork.SendNetMessage<C2S_JiuTianLunJianExchangeItem>(msg);
        }

        /// <summary>
        /// Asks the server for the win-streak reward; the message has no fields.
        /// </summary>
        public void SendGetAllKillRewardMsg()
        {
            C2S_JiuTianLunJianLianZhanReward msg = new vallerel.C2S_JiuTianLunJianLianZhanReward();
            NetWorkMgr.NetWork.SendNetMessage<C2S_JiuTianLunJianLianZhanReward>(msg);
        }

        /// <summary>
        /// True while free challenges remain or the reward state attribute is 1; with a free limit
        /// of 5 and a used count of 3 it returns true.
        /// </summary>
        public bool IsShowRedPoint()
        {
            return INineSwordTable.FreeChallengeCountMax > GameClient.Instance.SelfPlayer.Data.GetAttribute("jiutiancount").AttributeValue.AsInt() || GameClient.Instance.SelfPlayer.Data.GetAttribute("jiutianrewardstate").AttributeValue.AsUInt() == 1u;
        }

        /// <summary>
        /// Builds a robot opponent's preview model: works out every bundle it needs, loads them,
        /// then in the load callback assembles the model and passes it to the window for the given
        /// slot.
        /// </summary>
        public void CreatRobotPlayerModel(JiuTianLunJianOpponent v, int count)
        {
            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            Dictionary<string, AfterPrecacheOperateType> kPrecacheRes = new Dictionary<string, AfterPrecacheOperateType>();
            PlayerType opponentClassType = (PlayerType)v.uSchoolType;
            EntityTemplate roleTemplet = entityTemplateTable.GetPlayerTemplate(opponentClassType);
            roleTemplet.GetPrecacheResource(kPrecacheRes);
            AvatarDataTable kAvatarDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            GemResonTable gemresonDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
            PlayerData tempData = new PlayerData();

            // The robot template is picked by school type and level and cached by opponent number,
            // so a later fight against this opponent reuses it.
            RebotData rdata = Singleton<RebotDataFactory>.Instance.GetRebotTemplet(v.uSchoolType, v.uOpponentLevel);
            m_RebotDataDic[v.uNumber] = rdata;

            List<GearType> rebotGearTypeList = new List<GearType>();
            // Collects the bundle files for each equipment piece that has a gear id and records
            // which gear types those pieces cover.
            foreach (uint itemTemplateId in rdata.RebotEquipments)
            {
                Item item = Singleton<ItemFactory>.Instance.CreateItem(itemTemplateId);
                DynamicAttribute gearDynAttribute = item.GetAttribute("itemgearid");
                if (gearDynAttribute != null)
                {
                    uint itemGearId = gearDynAttribute.AttributeValue.AsUInt();
                    List<string> assets = kAvatarDataTable.GetGearAssets(itemGearId);
                    if (assets == null) continue;
                    foreach (string asset in assets)
                    {
                        kPrecacheRes[asset] = AfterPrecacheOperateType.DELETE;
                        AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(itemGearId);
                        if (!rebotGearTypeList.Contains(gearInfo.GearType))
                        {
                            rebotGearTypeList.Add(gearInfo.GearType);
                        }
                    }
                }
            }
            // Default gear bundles are added only for gear types that the equipment does not
            // cover, and only when fewer types were covered than the template's default part
            // count.
            if (rebotGearTypeList.Count < roleTemplet.m_aStyleComponentID.Count)
            {
                foreach (uint defaultGear in roleTemplet.m_aStyleComponentID)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(defaultGear);
                    if (!rebotGearTypeList.Contains(gearInfo.GearType))
                    {
                        List<string> assets = kAvatarDataTable.GetGearAssets(defaultGear);
                        if (assets == null) continue;
                        foreach (string asset in assets)
                        {
                            kPrecacheRes[asset] = AfterPrecacheOperateType.DELETE;
                        }
                    }
                }
            }

            uint rCurResonanceLevel = rdata.AttriSet.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
            uint MCurResonanceLevel = rdata.AttriSet.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
            // The resonance level is the lower of the role and huamo levels; an avatar id of 0
            // from the resonance table means no resonance effect files to load.
            uint curResonanceLevel = rCurResonanceLevel > MCurResonanceLevel ? MCurResonanceLevel : rCurResonanceLevel;
            uint effAvatarId = gemresonDataTable.GetAvatarID(curResonanceLevel);
            if (effAvatarId != 0)
            {
                AvatarGearInfo info = kAvatarDataTable.GetGearInfo(effAvatarId);
                for (int i = 0; i < info.EffectList.Count; i++)
                {
                    if (!kPrecacheRes.ContainsKey(info.EffectList[i].File))
                    {
                        kPrecacheRes.Add(info.EffectList[i].File, AfterPrecacheOperateType.DELETE);
                    }
                }
            }

            // A snapshot of the file list is loaded, and the map is recorded so StopCreatPlayer
            // can cancel it while it loads.
            string[] resources = new string[kPrecacheRes.Keys.Count];
            kPrecacheRes.Keys.CopyTo(resources, 0);
            m_PrecacheResList.Add(kPrecacheRes);
            ResMgr.instance.StartLoadBundleList(resources, () =>
            {
                GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
                // One entry per gear type: defaults are added first with value 0, equipment
                // replaces them with value 1, and the resonance avatar with value -1. If default
                // gear 10 and equipment gear 55 share a type, only 55 is kept.
                Dictionary<GearType, KeyValuePair<uint, int>> gearDic = new Dictionary<GearType, KeyValuePair<uint, int>>();
                foreach (uint defaultGear in roleTemplet.m_aStyleComponentID)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(defaultGear);
                    gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(defaultGear, 0);
                }
                foreach (uint itemTemplateId in rdata.RebotEquipments)
                {
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(itemTemplateId);
                    DynamicAttribute gearDynAttribute = item.GetAttribute("itemgearid");
                    if (gearDynAttribute != null)
                    {
                        uint itemGearId = gearDynAttribute.AttributeValue.AsUInt();
                        AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(itemGearId);
                        gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(itemGearId, 1);
                    }
                }
                if (effAvatarId != 0)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(effAvatarId);
                    gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(effAvatarId, -1);
                }
                // A god rank of 0 or uint.MaxValue leaves the model without the glow set by
                // SetGodForEffect.
                uint godrank = rdata.AttriSet.GetAttribute("godrank").AttributeValue.AsUInt();

                Dictionary<uint, int> equipsSet = new Dictionary<uint, int>();
                foreach (KeyValuePair<uint, int> gear in gearDic.Values)
                {
                    equipsSet[gear.Key] = gear.Value;
                }

                StyleGenerator kStyleGenerator = new StyleGenerator();
                GameObject playerGameObject = null;
                // The model is built only while the opponent window is still open, since the
                // window may have closed while bundles loaded.
                if(UIMgr.instance.IsOpen<UINineSword>())
                {
                playerGameObject = kStyleGenerator.GenerateStyleGameObject(roleTemplet.m_sModelFile, equipsSet);
               if(godrank != 0 && godrank != uint.MaxValue)
                {
                    GodRankInfo info = godTable.GetGodRankInfo(godrank);
                 SetGodForEffect(playerGameObject, info);
                }
               // Kept inactive on UI layer 8 with particles scaled to the UI, and tracked so
               // DestroyOpponentModels can remove it.
               playerGameObject.SetActive(false);
              NGUITools.SetLayer(playerGameObject, 8);
               ParticleScaler kParticleScaler = playerGameObject.AddComponent<ParticleScaler>();
              kParticleScaler.particleScale = 150f * GameConfig.UIScale;
                    
                   kPlayerGoList.Add(playerGameObject);
                   }
                if (!UIMgr.instance.IsOpen<UINineSword>() && playerGameObject != null)
                {
                    GameObject.DestroyImmediate(playerGameObject);
                }
                if (UIMgr.instance.IsOpen<UINineSword>() && playerGameObject != null)
                {
                    // Arguments for the window: model, school type, position and slot. For school
                    // types 101, 102 and 103 the slot picks x: slot 0 gets -480, slot 1 gets -200
                    // and slot 2 gets 75, all at y -145 and z -100; any other case keeps
                    // Vector3.zero.
                    object[] arr = { playerGameObject, v.uSchoolType, Vector3.zero, count };
                    switch (count)
                    {
                        case 0:  //战士，法师，牧师
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            break;
                        case 1:
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            break;
                        case 2:
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            break;
                    }

                    UIMgr.instance.SendMessage<UINineSword, object[]>("SetEntityInfo", arr);
                }
                // Bundles are unloaded with false once the model is built, whether or not a model
                // was made.
                ResMgr.instance.UnLoadBundleList(resources, false);
            });
        }

        /// <summary>
        /// Same build as CreatRobotPlayerModel, but the look comes from the real opponent's worn
        /// equipment, reported resonance level and god rank instead of a robot template, and
        /// nothing is cached for the fight.
        /// </summary>
        public void CreatPlayerModel(JiuTianLunJianOpponent v, int count)
        {
            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            Dictionary<string, AfterPrecacheOperateType> kPrecacheRes = new Dictionary<string, AfterPrecacheOperateType>();
            PlayerType opponentClassType = (PlayerType)v.uSchoolType;
            EntityTemplate roleTemplet = entityTemplateTable.GetPlayerTemplate(opponentClassType);
            roleTemplet.GetPrecacheResource(kPrecacheRes);
            AvatarDataTable kAvatarDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            GemResonTable gemresonDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);

            List<GearType> rebotGearTypeList = new List<GearType>();
            // Each worn item's template id gives its gear id; items without one add no bundles and
            // do not count as a covered gear type.
            foreach (EquipmentStrengthLv euipStr in v.WearingEuipment)
            {
                Item item = Singleton<ItemFactory>.Instance.CreateItem(euipStr.ItemID);
                DynamicAttribute gearDynAttribute = item.GetAttribute("itemgearid");
                if (gearDynAttribute != null)
                {
                    uint itemGearId = gearDynAttribute.AttributeValue.AsUInt();
                    List<string> assets = kAvatarDataTable.GetGearAssets(itemGearId);
                    if (assets == null) continue;
                    foreach (string asset in assets)
                    {
                        kPrecacheRes[asset] = AfterPrecacheOperateType.DELETE;
                        AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(itemGearId);
                        if (!rebotGearTypeList.Contains(gearInfo.GearType))
                        {
                            rebotGearTypeList.Add(gearInfo.GearType);
                        }
                    }
                }
            }
            // As for robots, default parts fill only gear types the worn items leave empty.
            if (rebotGearTypeList.Count < roleTemplet.m_aStyleComponentID.Count)
            {
                foreach (uint defaultGear in roleTemplet.m_aStyleComponentID)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(defaultGear);
                    if (!rebotGearTypeList.Contains(gearInfo.GearType))
                    {
                        List<string> assets = kAvatarDataTable.GetGearAssets(defaultGear);
                        if (assets == null) continue;
                        foreach (string asset in assets)
                        {
                            kPrecacheRes[asset] = AfterPrecacheOperateType.DELETE;
                        }
                    }
                }
            }

            // The server gives this player's resonance level directly, unlike robots where it is
            // the lower of two attribute levels.
            uint curResonanceLevel =  v.uStoneResonanceLevel;
            uint effAvatarId = gemresonDataTable.GetAvatarID(curResonanceLevel);   
            if (effAvatarId != 0)
            {
                AvatarGearInfo info = kAvatarDataTable.GetGearInfo(effAvatarId);
                for (int i = 0; i < info.EffectList.Count; i++)
                {
                    if (!kPrecacheRes.ContainsKey(info.EffectList[i].File))
                    {
                        kPrecacheRes.Add(info.EffectList[i].File, AfterPrecacheOperateType.DELETE);
                    }
                }
            }

            string[] resources = new string[kPrecacheRes.Keys.Count];
            kPrecacheRes.Keys.CopyTo(resources, 0);
            m_PrecacheResList.Add(kPrecacheRes);
            ResMgr.instance.StartLoadBundleList(resources, () =>
            {
                GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
                // Defaults are overwritten by worn gear of the same type, and the resonance avatar
                // replaces its own type with value -1.
                Dictionary<GearType, KeyValuePair<uint, int>> gearDic = new Dictionary<GearType, KeyValuePair<uint, int>>();
                foreach (uint defaultGear in roleTemplet.m_aStyleComponentID)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(defaultGear);
                    gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(defaultGear, 0);
                }
                foreach (EquipmentStrengthLv euipStr in v.WearingEuipment)
                {
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(euipStr.ItemID);
                    DynamicAttribute gearDynAttribute = item.GetAttribute("itemgearid");
                    if (gearDynAttribute != null)
                    {
                        uint itemGearId = gearDynAttribute.AttributeValue.AsUInt();
                        AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(itemGearId);
                        gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(itemGearId, 1);
                    }
                }
                if (effAvatarId != 0)
                {
                    AvatarGearInfo gearInfo = kAvatarDataTable.GetGearInfo(effAvatarId);
                    gearDic[gearInfo.GearType] = new KeyValuePair<uint, int>(effAvatarId, -1);
                }
                // A god rank of 0 or uint.MaxValue skips the glow.
                uint godrank = v.uGodRank;

                Dictionary<uint, int> equipsSet = new Dictionary<uint, int>();
                foreach (KeyValuePair<uint, int> gear in gearDic.Values)
                {
                    equipsSet[gear.Key] = gear.Value;
                }

                StyleGenerator kStyleGenerator = new StyleGenerator();
                GameObject playerGameObject = null;
                // Built only if the window is still open once loading ends; an open window gets
                // the model and its slot position.
                if(UIMgr.instance.IsOpen<UINineSword>())
                {
                playerGameObject = kStyleGenerator.GenerateStyleGameObject(roleTemplet.m_sModelFile, equipsSet);
                if(godrank != 0 && godrank != uint.MaxValue)
                {
                    GodRankInfo info = godTable.GetGodRankInfo(godrank);
                    SetGodForEffect(playerGameObject, info);
                }
                playerGameObject.SetActive(false);
                NGUITools.SetLayer(playerGameObject, 8);
                ParticleScaler kParticleScaler = playerGameObject.AddComponent<ParticleScaler>();
                kParticleScaler.particleScale = 150f * GameConfig.UIScale;
                     
                    kPlayerGoList.Add(playerGameObject);
                }
                if (!UIMgr.instance.IsOpen<UINineSword>() && playerGameObject != null)
                {
                    GameObject.DestroyImmediate(playerGameObject);
                }
                if (UIMgr.instance.IsOpen<UINineSword>() && playerGameObject != null)
                {
                    object[] arr = { playerGameObject, v.uSchoolType, Vector3.zero,count};
                    // Slot position as in the robot case: x is -480, -200 or 75 for slots 0, 1 and
                    // 2 with school types 101 to 103, and otherwise zero.
                    switch (count)
                    {
                        case 0:  //战士，法师，牧师
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(-480F, -145F, -100f);
                            }
                            break;
                        case 1:
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(-200F, -145F, -100f);
                            }
                            break;
                        case 2:
                            if (v.uSchoolType == 102)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            if (v.uSchoolType == 103)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            if (v.uSchoolType == 101)
                            {
                                arr[2] = new Vector3(75F, -145F, -100f);
                            }
                            break;
                    }
                    UIMgr.instance.SendMessage<UINineSword, object[]>("SetEntityInfo",arr);
                }
                // The bundles loaded for this model are released once the callback has run.
                ResMgr.instance.UnLoadBundleList(resources, false);
            });
        }
        #endregion //challenge

        #region roleEffect
        /// <summary>
        /// Gives the model's "AvatarRoot" child an outline glow based on the god rank, reusing an
        /// existing OutGolw component or adding one, and copies the outline width into every
        /// material that has an "_OutLineMaxWidth" property.
        /// </summary>
        public void SetGodForEffect(GameObject playerGameObject, GodRankInfo info)
        {
         OutGolw[] outGlow = playerGameObject.transform.FindChild("AvatarRoot").GetComponents<OutGolw>();
            OutGolw OutGlowComp;
            if (outGlow == null || outGlow.Length <= 0)
            {
             OutGlowComp = playerGameObject.transform.FindChild("AvatarRoot").gameObject.AddComponent<OutGolw>();
            }
            else
            {
                OutGlowComp = outGlow[0];
            }
            // Every glow setting is copied from the rank info, and the component is enabled in
            // case an existing one was off.
            OutGlowComp.outlineColor = info.Color;
            OutGlowComp.LightStrength = info.Light;
            OutGlowComp.LightNum = info.LightNum;
            OutGlowComp.BloomStrength = info.Bloom;
            OutGlowComp.OutLineWidth = info.OutLine;
            OutGlowComp.MaxDis = info.DIS;
            OutGlowComp.enabled = true;

            // Only renderers on AvatarRoot itself are changed, not those on its children.
            Renderer[] rs = playerGameObject.transform.FindChild("AvatarRoot").GetComponents<Renderer>(); 
         if(rs != null && rs.Length > 0)
         {
          foreach(Renderer v in rs)
          {
          // In Unity, Renderer.materials gives this renderer its own material instances, so the
          // width change stays on this model.
          foreach (Material material in v.materials)
            {
              if (material.HasProperty("_OutLineMaxWidth"))
              {
              material.SetFloat("_OutLineMaxWidth", info.OutLine);
              }
           }
         }
        }
      }
        #endregion
        #endregion //function
    }
}
