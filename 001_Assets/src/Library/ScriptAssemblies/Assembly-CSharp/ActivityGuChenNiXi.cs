/*
 * Runs a wave-based defense activity: configured monster groups spawn on a timer at a start X and
 * walk toward an end X, where each one is either killed for points or reaches the end and counts
 * as a survivor. Start totals the level's monster counts and activates the activity. Update then
 * walks the level's spawn list, releasing one entry each time its delay since the previous spawn
 * has passed, and sorts live monsters by which side of the camera view they are on. SpawnEntity
 * records each spawned monster's config by entity ID so OnEntityDie can award its reward points.
 * OnMoveToTarget and OnEntityDie both lower the remaining count and can call DungeonOver, which
 * chooses win or lose from the survivor count. CurLevel must be set before Start, which refuses to
 * run while the level is the uint.MaxValue sentinel.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class ActivityGuChenNiXi : Activity
    {
        /// <summary>
        /// Number of survivors that loses the dungeon. The constructor overwrites this static with
        /// the table value, so all instances share whichever value was loaded last.
        /// </summary>
        public static int LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE = 40;
        private float m_fCurTime;
        private float m_fLastSpawnTime;
        private uint m_uCurLevel;
        private uint m_uCurSpawnTimes;
        /// <summary>
        /// Config of the current level, filled by the CurLevel setter; null while no level is
        /// selected.
        /// </summary>
        private GuChenNiXiConfig.LevelData m_kLevelData;
        private GuChenNiXiConfig m_kTable;
        /// <summary>
        /// Maps each spawned monster's entity ID to the config entry it came from, so OnEntityDie
        /// can read its reward points.
        /// </summary>
        private Dictionary<uint, GuChenNiXiConfig.EntityData> m_kSpawnEntityData;
        /// <summary>
        /// FIFO of config entries, one per monster requested by SpawnEntity; each creation callback
        /// takes the head, so entries pair with callbacks in the order the callbacks run.
        /// </summary>
        private List<GuChenNiXiConfig.EntityData> m_kEntityDataCacheList;
        public int m_nTotalScore;
        /// <summary>
        /// Monsters that reached the end position; DungeonOver compares this against
        /// LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE.
        /// </summary>
        public int m_nSurviveZombieSize;
        public int m_nZombieSize;
        public System.Action m_dZombieSurvive;
        public System.Action<bool> m_dNextWave;
        public System.Action m_dKillZombie;
        public System.Action m_dDungeonOver;
        /// <summary>
        /// Set to the level's total by Start and lowered both when a monster survives and when one
        /// is killed; reaching 0 ends the dungeon.
        /// </summary>
        public int m_nLeftZombieSize;
        private uint m_uWorldID = 0xf423e;
        /// <summary>
        /// Monsters grouped by which side of the camera viewport they are on; the groups are
        /// rebuilt on every active frame.
        /// </summary>
        public Dictionary<RelativeToCameraRegionType, List<Entity>> m_kEntityRelativeToCameraRegionTypeTable = new Dictionary<RelativeToCameraRegionType, List<Entity>>();

        public ActivityGuChenNiXi() : base(ActivityID.GuChenNiXi)
        {
            ActivityTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            this.m_kTable = dataTable.GuChenNiXiCfg;
            this.m_kSpawnEntityData = new Dictionary<uint, GuChenNiXiConfig.EntityData>();
            this.m_kEntityDataCacheList = new List<GuChenNiXiConfig.EntityData>();
            // uint.MaxValue means no level is selected; Start returns false until CurLevel is
            // given another value.
            this.m_uCurLevel = uint.MaxValue;
            this.m_kLevelData = null;
            this.m_fCurTime = 0f;
            this.m_uCurSpawnTimes = 0;
            this.m_fLastSpawnTime = 0f;
            this.m_nTotalScore = 0;
            base.SetActive(false);
            this.ClearEntityRelativeToCameraRegionTypeTable();
            LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE = this.m_kTable.LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE;
        }

        private void ClearEntityRelativeToCameraRegionTypeTable()
        {
            // Assigns new lists instead of clearing the old ones, so a list a caller kept from an
            // earlier frame keeps its old contents.
            this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT] = new List<Entity>();
            this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.IN] = new List<Entity>();
            this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT] = new List<Entity>();
        }

        public uint CurLevel
        {
            get
            {
                return this.m_uCurLevel;
            }
            set
            {
                this.m_uCurLevel = value;
                // Setting the sentinel drops the level data; any other value loads that level's
                // config from the table.
                if (this.m_uCurLevel != uint.MaxValue)
                {
                    this.m_kLevelData = this.m_kTable.GetLevelData(this.CurLevel);
                }
                else
                {
                    this.m_kLevelData = null;
                }
            }
        }

        private void Reset()
        {
            this.m_fCurTime = 0f;
            this.m_uCurSpawnTimes = 0;
            this.m_fLastSpawnTime = 0f;
            this.m_kEntityDataCacheList.Clear();
            this.m_kSpawnEntityData.Clear();
            this.m_nTotalScore = 0;
            // Reset also removes every subscriber to the public delegates, so listeners must
            // attach after Start, which calls Reset.
            this.m_dZombieSurvive = null;
            this.m_dNextWave = null;
            this.m_dKillZombie = null;
            this.m_dDungeonOver = null;
        }

        public override void Init()
        {
            this.Reset();
            // These handlers are removed in Close with new delegate instances; the removal still
            // works because delegate equality compares target and method.
            EventCenter.Instance.m_dEnterScene += new System.Action<int>(OnEnterScene);
            EventCenter.Instance.m_dGameWorldStateChange += new System.Action<GameStateType, GameStateType>(OnGameWorldStateChange);
        }

        public override void Update()
        {
            if (GameClient.Instance.p_kWorld == null)
            {
                return;
            }
            if (base.IsActive())
            {
                this.m_fCurTime += BtDateTime.DeltaTime;
                // Each entry's delay is measured from the previous spawn, not from the start. With
                // delays 2 and 3, the first entry spawns once more than 2s have passed and the
                // second more than 3s after that. At most one entry is released per frame.
                if (this.m_uCurSpawnTimes < this.m_kLevelData.m_SpawnList.Count)
                {
                    GuChenNiXiConfig.SpawnData data = null;
                    data = this.m_kLevelData.m_SpawnList[(int) this.m_uCurSpawnTimes];
                    float num = this.m_fCurTime - this.m_fLastSpawnTime;
                    if (num > data.m_fDelayTime)
                    {
                        this.m_uCurSpawnTimes++;
                        if ((data.m_eWaveType != GuChenNiXiConfig.WaveType.NONE) && (this.m_dNextWave != null))
                        {
                            // Listeners get true for a boss wave and false for other non-NONE
                            // waves.
                            this.m_dNextWave(data.m_eWaveType == GuChenNiXiConfig.WaveType.BOSS);
                        }
                        this.SpawnEntity(data);
                        this.m_fLastSpawnTime = this.m_fCurTime;
                    }
                }
                else
                {
                    // Reached only after every spawn entry has been released.
                    this.CheckFinish();
                }
                this.UpdateZombieInCameraRegionRelation();
            }
        }

        private void UpdateZombieInCameraRegionRelation()
        {
            this.ClearEntityRelativeToCameraRegionTypeTable();
            GameClient.Instance.p_kWorld.p_kScene.p_kEntityFinder.TraverseEntity<ActivityMonster>(delegate (ActivityMonster kActivityMonster) {
                Vector3 position = kActivityMonster.p_kPerformerObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET).transform.position;
                Vector3 vector2 = CameraMgr.instance.SceneCamera.WorldToViewportPoint(position);
                // A viewport x below 0 is left of the view and above 1 is right of it; anything
                // from 0 to 1 inclusive counts as inside.
                if (vector2.x < 0f)
                {
                    this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT].Add(kActivityMonster);
                }
                else if (vector2.x > 1f)
                {
                    this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT].Add(kActivityMonster);
                }
                else
                {
                    this.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.IN].Add(kActivityMonster);
                }
            });
        }

        public void SpawnEntity(GuChenNiXiConfig.SpawnData kSpawnData)
        {
            for (int i = 0; i < kSpawnData.m_EntityDataList.Count; i++)
            {
                string entityTemplateName = kSpawnData.m_EntityDataList[i].m_strEntityTemplate;
                // Each entry is spawned m_uCount times, and one cache item is queued per copy.
                for (int j = 0; j < kSpawnData.m_EntityDataList[i].m_uCount; j++)
                {
                    this.m_kEntityDataCacheList.Add(kSpawnData.m_EntityDataList[i]);
                    // The callback does not capture the entry; it dequeues the next one from
                    // m_kEntityDataCacheList.
                    GameClient.Instance.p_kWorld.GenerateClientEntity(entityTemplateName, "ActivityMonster", GenerateGameObjectMode.CLONE, null, null, delegate (Entity kEntity) {
                        GuChenNiXiConfig.EntityData data = null;
                        // If the cache is already empty, data stays null and null is what gets
                        // recorded for this monster.
                        if (this.m_kEntityDataCacheList.Count > 0)
                        {
                            data = this.m_kEntityDataCacheList[0];
                            this.m_kEntityDataCacheList.RemoveAt(0);
                        }
                        ActivityMonster monster = kEntity as ActivityMonster;
                        // Random lane z in [-2.4, 3.5]; the target z is scaled by 0.9, so a
                        // monster starting at z 3 heads to 2.7 and one at -2 heads to -1.8, both
                        // drifting slightly toward z 0.
                        float z = UnityEngine.Random.Range(-2.4f, 3.5f);
                        monster.p_kTargetPos = new Vector3(this.m_kTable.m_fEndX, 0f, z * 0.9f);
                        Vector3 vector = new Vector3(this.m_kTable.m_fBeginX, 0f, z);
                        monster.p_kEntityObject.p_kPlace = vector;
                        // Lets the monster be placed at m_fBeginX even when that lies outside the
                        // scene region.
                        monster.p_kEntityObject.p_bIgnoreSceneRegion = true;
                        monster.p_kEventCenter.m_dMoveToTarget += new System.Action<uint>(this.OnMoveToTarget);
                        monster.p_kEventCenter.m_dOnDie += new System.Action<Entity>(this.OnEntityDie);
                        // Adds 0 to 0.1 to each monster's effect speed so monsters in the same
                        // batch do not move in lockstep.
                        monster.p_fEffectSpeed += UnityEngine.Random.Range((float) 0f, (float) 0.1f);
                        // Dictionary.Add throws if the same entity ID is registered twice.
                        this.m_kSpawnEntityData.Add(monster.p_uID, data);
                        if (kSpawnData.m_eWaveType == GuChenNiXiConfig.WaveType.BOSS)
                        {
                            monster.SetBeatenReactState(false);
                        }
                    });
                }
            }
        }

        public void CheckFinish()
        {
        }

        /// <summary>
        /// Win or lose depends only on the survivor count. With a threshold of 40, ending on 39
        /// survivors is a win and ending on 40 is a loss.
        /// </summary>
        private void DungeonOver()
        {
            if (this.m_dDungeonOver != null)
            {
                this.m_dDungeonOver();
            }
            GameClient.Instance.p_kWorld.p_eGameStateType = GameStateType.DUNGEON_OVER;
            InputMgr.Instance.DisableCombatButtons();
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
            if (this.m_nSurviveZombieSize < LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerObject.ClearAllSequenceGameObject();
                GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                // The coroutines are hosted on GameClient.Instance, and each one acts after its
                // delay.
                GameClient.Instance.StartCoroutine(this.SendMessageInTime());
            }
            else
            {
                GameClient.Instance.SelfPlayer.p_kPerformerObject.ClearAllSequenceGameObject();
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Fail);
                GameClient.Instance.StartCoroutine(this.ShowLoseDungeonPanelInTime());
            }
            // Deactivating stops Update from spawning or checking any further.
            base.SetActive(false);
            this.OnActivityDungeonOver();
        }

        private IEnumerator SendMessageInTime()
        {
            yield return new WaitForSeconds(1.5f);
            vallerel.C2S_Guchen_Clearance_Request message = new vallerel.C2S_Guchen_Clearance_Request();
            // Reports the cleared level and the accumulated score 1.5s after the win pose starts.
            message.uLevel = this.m_uCurLevel;
            message.uScore = (uint) this.m_nTotalScore;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Guchen_Clearance_Request>(message);
        }

        private IEnumerator ShowLoseDungeonPanelInTime()
        {
            yield return new WaitForSeconds(0.5f);
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("ZombieCounterLoseResult");
        }

        public void OnMoveToTarget(uint uID)
        {
            // A monster that reaches its target is removed on the next frame and counted as a
            // survivor rather than a kill.
            GameClient.Instance.p_kWorld.DestroyEntityNextFrame(uID);
            this.m_nSurviveZombieSize++;
            this.m_nLeftZombieSize--;
            if (this.m_dZombieSurvive != null)
            {
                this.m_dZombieSurvive();
            }
            // Either condition ends the run. With the threshold at 40, the 40th survivor ends it
            // at once, even if monsters remain.
            if ((this.m_nLeftZombieSize <= 0) || (this.m_nSurviveZombieSize == LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE))
            {
                this.DungeonOver();
            }
        }

        public void OnEntityDie(Entity kEntity)
        {
            // Only monsters registered by SpawnEntity add score and lower the remaining count.
            if (this.m_kSpawnEntityData.ContainsKey(kEntity.p_uID))
            {
                this.m_nTotalScore += this.m_kSpawnEntityData[kEntity.p_uID].m_nRewardPoint;
                this.m_nLeftZombieSize--;
                if (this.m_dKillZombie != null)
                {
                    this.m_dKillZombie();
                }
                uint objId = kEntity.p_uID;
                // Three seconds after the death, if the world is still that dungeon and the entity
                // still exists, it is destroyed explicitly.
                GameClient.Instance.OperateInTime(3f, delegate {
                    if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID)
                    {
                        bool exist = GameClient.Instance.p_kWorld.p_kEntityManager.BeEntityExist(objId);

                        if (exist) { 
                            Debug.Log("实体销毁异常");
                            GameClient.Instance.p_kWorld.DestroyEntityNextFrame(objId);
                        }
                    }
                });
                // When the last monster dies, the game world is notified of that entity before the
                // dungeon is finished.
                if (this.m_nLeftZombieSize <= 0)
                {
                    GameClient.Instance.p_kWorld.OnTerminateEnemy(kEntity.p_uID);
                    this.DungeonOver();
                }
            }
        }

        public override bool Start()
        {
            // Start refuses when the activity is not Opening, is already running, or has no level
            // selected.
            if (base.State != Activity.ActivityState.Opening)
            {
                return false;
            }
            if (base.IsActive())
            {
                return false;
            }
            if (this.m_uCurLevel == uint.MaxValue)
            {
                return false;
            }
            this.Reset();
            this.m_nSurviveZombieSize = 0;
            this.m_nLeftZombieSize = 0;
            // Sums the counts of every entity entry across all spawn entries. For example, entries
            // with counts 5 and 3 plus one entry with 10 give 18 monsters to clear.
            for (int i = 0; i < this.m_kLevelData.m_SpawnList.Count; i++)
            {
                for (int j = 0; j < this.m_kLevelData.m_SpawnList[i].m_EntityDataList.Count; j++)
                {
                    string text = this.m_kLevelData.m_SpawnList[i].m_EntityDataList[j].m_strEntityTemplate;
                    this.m_nLeftZombieSize += (int) this.m_kLevelData.m_SpawnList[i].m_EntityDataList[j].m_uCount;
                }
            }
            // Keeps the starting total, because m_nLeftZombieSize is lowered during play.
            this.m_nZombieSize = this.m_nLeftZombieSize;
            base.SetActive(true);
            return true;
        }

        public override void Close()
        {
            EventCenter.Instance.m_dEnterScene -= new System.Action<int>(OnEnterScene);
            EventCenter.Instance.m_dGameWorldStateChange -= new System.Action<GameStateType, GameStateType>(OnGameWorldStateChange);
            // Close rewinds the spawn position but keeps the time and score; Start's Reset clears
            // those.
            this.m_uCurSpawnTimes = 0;
            this.m_fLastSpawnTime = 0f;
            base.SetActive(false);
        }

        public override void Release()
        {
        }

        public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
        {
            // Precaching happens only in this activity's world and only once a level is selected.
            if (GameClient.Instance.p_kWorld.p_uWorldID == this.m_uWorldID)
            {
                if (this.m_kLevelData != null)
                {
                    EntityTemplateTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    for (int i = 0; i < this.m_kLevelData.m_SpawnList.Count; i++)
                    {
                        for (int j = 0; j < this.m_kLevelData.m_SpawnList[i].m_EntityDataList.Count; j++)
                        {
                            EntityTemplate entityTemplate = dataTable.GetEntityTemplate(this.m_kLevelData.m_SpawnList[i].m_EntityDataList[j].m_strEntityTemplate);
                            entityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                            // Adds each template name only once, even when several entries share
                            // it.
                            if (!aEntityTemplateNameInTheWorld.Contains(this.m_kLevelData.m_SpawnList[i].m_EntityDataList[j].m_strEntityTemplate))
                            {
                                aEntityTemplateNameInTheWorld.Add(this.m_kLevelData.m_SpawnList[i].m_EntityDataList[j].m_strEntityTemplate);
                            }
                        }
                    }
                }
            }
        }

        public void OnEnterScene(int nSceneID)
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID == this.m_uWorldID)
            {
                // Entering the matching world starts the run; Start's guards make a repeat entry
                // do nothing while a run is active.
                this.Start();
            }
        }

        private void OnGameWorldStateChange(GameStateType eBeforeGameStateType, GameStateType eAfterGameStateType)
        {
            if (eAfterGameStateType == GameStateType.CLOSE)
            {
                // Closing the world only deactivates the activity; the counters are left for Start
                // to reset.
                base.SetActive(false);
            }
        }

        public bool IsShowRedPoint()
        {
            // The red point appears only while the activity is Begin or Opening and the player
            // meets the open level.
            if ((this.State != Activity.ActivityState.Begin) && (this.State != Activity.ActivityState.Opening))
            {
                return false;
            }
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.GuChenNiXiOpenInfo.SystemOpenLvl)
            {
                return false;
            }
            // True whenever the guchendungeontimes attribute is anything other than 2.
            bool flag = (2 - GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsUInt()) != 0;
            return flag;
        }
    }
}
