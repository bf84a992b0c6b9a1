/*
 * Runs a timed wave-survival activity. Entering the configured world loads the groups for
 * m_nLevel, sets six spawn points beyond the scene's left and right edges, and starts the first
 * group once the rule screen calls back. GenerateEnemyGroup takes the next group, starts its
 * countdown (whose expiry ends the dungeon) and spawns up to ten queued templates. OnDestroyEntity
 * spawns one queued replacement for each monster death. When the queue, the live monsters and the
 * pending spawns all reach zero, it counts a completed wave and starts the next group or ends the
 * dungeon. While the player is dead, deaths are deferred into m_dAfterRelive and replayed on
 * revival. DungeonOver runs once per entry and reports the number of completed waves.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SecretSpaceActivity : Activity
    {
        private const int MAX_ENEMY_IN_SCENE_SIZE = 10;
        private SecretSpaceActivityTable m_kSecretSpaceActivityTable;
        /// <summary>
        /// Key into the group table; it must be set before the scene is entered.
        /// </summary>
        public int m_nLevel;
        private bool m_bInActivityDungeon;
        public int m_nWaveTimes;
        /// <summary>
        /// Deaths deferred while the player is dead; invoked and cleared when the player comes back
        /// to life.
        /// </summary>
        private System.Action m_dAfterRelive;
        /// <summary>
        /// Creations requested but whose callback has not run yet; they count as living monsters in
        /// the wave-complete check.
        /// </summary>
        private int m_nGeneratingEntitySize;
        public bool m_bDungeonOver;
        private List<SecretSpaceActivityGroup> m_aSecretSpaceActivityGroup = new List<SecretSpaceActivityGroup>();
        /// <summary>
        /// Templates waiting to spawn, drained from the front by GenerateEnemyGroup and by the
        /// replacement spawns.
        /// </summary>
        private List<string> m_aEntityTemplate = new List<string>();
        private List<Vector3> m_aGenerateEntityPlace = new List<Vector3>();

        public SecretSpaceActivity() : base(ActivityID.SecretSpace)
        {
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        public override void Init()
        {
            ActivityTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            this.m_kSecretSpaceActivityTable = dataTable.m_kSecretSpaceActivityTable;
            EventCenter.Instance.m_dEnterScene += new System.Action<int>(OnEnterScene);
            EventCenter.Instance.m_dGameWorldStateChange += new System.Action<GameStateType, GameStateType>(OnGameWorldStateChange);
        }

        public void OnEnterScene(int nSceneID)
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
            {
                this.m_aSecretSpaceActivityGroup.Clear();
                this.m_aEntityTemplate.Clear();
                this.m_aGenerateEntityPlace.Clear();
                this.m_bDungeonOver = false;
                this.m_bInActivityDungeon = true;
                this.m_nWaveTimes = 0;
                Scene p_kScene = GameClient.Instance.p_kWorld.p_kScene;
                // Spawn points sit 3 units past the region's x edges, at the low, middle and high
                // z. For a region with x 0..20 and y -2..4, the points are at x -3 and 23, each
                // with z -2, 1 and 4.
                float xMin = p_kScene.m_kRegion.xMin - 3f;
                float yMin = p_kScene.m_kRegion.yMin;
                float xMax = p_kScene.m_kRegion.xMax + 3f;
                float yMax = p_kScene.m_kRegion.yMax;
                float z = (yMax + yMin) / 2f;
                this.m_aGenerateEntityPlace.Add(new Vector3(xMin, 0f, yMin));
                this.m_aGenerateEntityPlace.Add(new Vector3(xMin, 0f, z));
                this.m_aGenerateEntityPlace.Add(new Vector3(xMin, 0f, yMax));
                this.m_aGenerateEntityPlace.Add(new Vector3(xMax, 0f, yMin));
                this.m_aGenerateEntityPlace.Add(new Vector3(xMax, 0f, z));
                this.m_aGenerateEntityPlace.Add(new Vector3(xMax, 0f, yMax));
                // The indexer throws when m_nLevel has no groups; GetPrecacheResource logs that
                // case instead.
                List<SecretSpaceActivityGroup> collection = this.m_kSecretSpaceActivityTable.m_kSecretSpaceActivityGroupTable[this.m_nLevel];
                this.m_aSecretSpaceActivityGroup.AddRange(collection);
                UIMgr.instance.SendMessage<UIDungeonCombat>("ClearTime");
                // Subscribed on each entry into this world and removed again when the world
                // closes.
                GameClient.Instance.SelfPlayer.p_kEventCenter.m_dOnDie += new System.Action<Entity>(this.HandlePlayerDie);
                GameClient.Instance.SelfPlayer.p_kEventCenter.m_dAlterLifeState += new System.Action<bool>(this.HandlePlayerLifeState);
                // The first group starts only when the rule UI calls this callback.
                UIMgr.instance.SendMessage<UIDungeonCombat, System.Action>("ShowActivityRule", (System.Action)(() => {
                    this.GenerateEnemyGroup();
                }));
            }
        }

        public void HandlePlayerLifeState(bool bAlive)
        {
            if (bAlive)
            {
                if (this.m_dAfterRelive != null)
                {
                    // The deferred deaths run once and are then dropped, so they cannot replay on
                    // a later revival.
                    this.m_dAfterRelive();
                    this.m_dAfterRelive = null;
                }
                UIMgr.instance.SendMessage<UIDungeonCombat>("ResumeTime");
            }
            else
            {
                UIMgr.instance.SendMessage<UIDungeonCombat>("PauseTime");
            }
        }

        public void HandlePlayerDie(Entity kEntity)
        {
        }

        private void GenerateEnemyGroup()
        {
            // The wave number shown is 1-based, so it shows 1 when m_nWaveTimes is 0.
            UIMgr.instance.SendMessage<UIDungeonCombat,int>("NextWave",(int) (this.m_nWaveTimes + 1));
            UIMgr.instance.SendMessage<UIDungeonCombat>("PauseTime");
            if (this.m_aSecretSpaceActivityGroup.Count == 0)
            {
                Debug.LogError("生成怪物异常");
            }
            else
            {
                SecretSpaceActivityGroup group = this.m_aSecretSpaceActivityGroup[0];
                this.m_aSecretSpaceActivityGroup.Remove(group);
                this.m_aEntityTemplate.AddRange(group.m_aEntityTemplate);
                // The extra-time display is sent only from the second group onward.
                if (this.m_nWaveTimes > 0)
                {
                    UIMgr.instance.SendMessage<UIDungeonCombat, float>("ShowPlusTime", group.m_fTimeLength);
                }
                // The timer and the spawning start only when the countdown UI invokes this
                // callback.
                UIMgr.instance.SendMessage<UIDungeonCombat,System.Action>("BeginCountDown", (System.Action)(() => {
                    object[] objArray1 = new object[2];
                    float num = group.m_fTimeLength;
                    objArray1[0] = (object) num;
                    System.Action action = ()=> {
                        // When the group's time runs out, the dungeon ends with however many waves
                        // were completed.
                        this.DungeonOver();
                    };
                    objArray1[1] = (object) action;
                    UIMgr.instance.SendMessage<UIDungeonCombat, object[]>("SetTimeLeft",objArray1);
                    int num2 = 0;
                    for (int i = 0; i < this.m_aEntityTemplate.Count; i++)
                    {
                        // At most 10 templates are spawned at once; the rest wait as replacements.
                        // With 14 queued, 10 spawn now and 4 remain.
                        if (num2 >= 10)
                        {
                            break;
                        }
                        this.m_nGeneratingEntitySize++;
                        GameClient.Instance.p_kWorld.GenerateClientEntity(this.m_aEntityTemplate[i], string.Empty, GenerateGameObjectMode.CLONE, null, null, delegate (Entity kEntity) {
                            int index = UnityEngine.Random.Range(0, this.m_aGenerateEntityPlace.Count);
                            kEntity.p_kEntityObject.p_kPlace = this.m_aGenerateEntityPlace[index];
                            kEntity.p_kEventCenter.m_dOnDie += new System.Action<Entity>(this.OnDestroyEntity);
                            this.m_nGeneratingEntitySize--;
                        });
                        num2++;
                    }
                    // Removes exactly the templates just requested from the front of the queue.
                    this.m_aEntityTemplate.RemoveRange(0, num2);
                }));
            }
        }

        public void OnDestroyEntity(Entity kEntity)
        {
            // While the player's HP is below 0, the death is queued and handled again after
            // revival with the same entity.
            if (GameClient.Instance.SelfPlayer.m_fHP < 0f)
            {
                this.m_dAfterRelive += delegate {
                    this.OnDestroyEntity(kEntity);
                };
            }
            else if (kEntity is Monster)
            {
                // Each monster death pulls one queued template, which keeps the number of monsters
                // on the field steady until the queue runs dry.
                if (this.m_aEntityTemplate.Count > 0)
                {
                    string entityTemplateName = this.m_aEntityTemplate[0];
                    this.m_aEntityTemplate.RemoveAt(0);
                    this.m_nGeneratingEntitySize++;
                    GameClient.Instance.p_kWorld.GenerateClientEntity(entityTemplateName, string.Empty, GenerateGameObjectMode.CLONE, null, null, delegate (Entity kNewEntity) {
                        int index = UnityEngine.Random.Range(0, this.m_aGenerateEntityPlace.Count);
                        kNewEntity.p_kEntityObject.p_kPlace = this.m_aGenerateEntityPlace[index];
                        kNewEntity.p_kEventCenter.m_dOnDie += new System.Action<Entity>(this.OnDestroyEntity);
                        this.m_nGeneratingEntitySize--;
                    });
                }
                else
                {
                    int nMonsterSize = 0;
                    GameClient.Instance.p_kWorld.p_kEntityFinder.TraverseEntity<Monster>(delegate (Monster kMonster) {
                        if (kMonster.p_bAlive)
                        {
                            nMonsterSize++;
                        }
                    });
                    // Pending creations count as alive, so a wave is not declared finished while
                    // spawns are still in flight.
                    nMonsterSize += this.m_nGeneratingEntitySize;
                    if (nMonsterSize == 0)
                    {
                        // With an empty queue, no living monster and nothing pending, the wave
                        // counts as completed; the next group starts, or the dungeon ends once
                        // there are no groups left.
                        this.m_nWaveTimes++;
                        if (this.m_aSecretSpaceActivityGroup.Count > 0)
                        {
                            this.GenerateEnemyGroup();
                        }
                        else
                        {
                            this.DungeonOver();
                        }
                    }
                }
            }
        }

        public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
            {
                // A missing level is only logged here, but OnEnterScene indexes the same table
                // without a check.
                if (!this.m_kSecretSpaceActivityTable.m_kSecretSpaceActivityGroupTable.ContainsKey(this.m_nLevel))
                {
                    Debug.LogError("副本等级异常");
                }
                else
                {
                    List<SecretSpaceActivityGroup> list = this.m_kSecretSpaceActivityTable.m_kSecretSpaceActivityGroupTable[this.m_nLevel];
                    EntityTemplateTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    for (int i = 0; i < list.Count; i++)
                    {
                        for (int j = 0; j < list[i].m_aEntityTemplate.Count; j++)
                        {
                            EntityTemplate entityTemplate = dataTable.GetEntityTemplate(list[i].m_aEntityTemplate[j]);
                            // Unknown templates are logged and skipped so the remaining templates
                            // still precache.
                            if (entityTemplate == null)
                            {
                                Debug.LogError(string.Format("实体模板{0}不存在", list[i].m_aEntityTemplate[j]));
                            }
                            else
                            {
                                entityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                                if (!aEntityTemplateNameInTheWorld.Contains(list[i].m_aEntityTemplate[j]))
                                {
                                    aEntityTemplateNameInTheWorld.Add(list[i].m_aEntityTemplate[j]);
                                }
                            }
                        }
                    }
                }
            }
        }

        private IEnumerator DungeonOverInTime()
        {
            yield return new WaitForSeconds(1f);
            // Any completed wave counts as clearance and is reported with its count; zero
            // completed waves shows the loss panel instead.
            if (this.m_nWaveTimes > 0)
            {
                vallerel.C2S_SecretSpace_Clearance_Request message = new vallerel.C2S_SecretSpace_Clearance_Request();
                message.uLevel = (uint) this.m_nLevel;
                message.uFinishCount = (uint) this.m_nWaveTimes;
                NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_SecretSpace_Clearance_Request>(message);
            }
            else
            {
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("LoseActivity");
            }
        }

        public void DungeonOver()
        {
            // The flag makes repeated calls from the timer and from wave completion do nothing
            // after the first; OnEnterScene resets it.
            if (!this.m_bDungeonOver)
            {
                this.m_bDungeonOver = true;
                GameClient.Instance.p_kWorld.p_eGameStateType = GameStateType.DUNGEON_OVER;
                UIMgr.instance.SendMessage<UIDungeonCombat>("HideTime");
                UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
                InputMgr.Instance.DisableCombatButtons();
                this.m_aSecretSpaceActivityGroup.Clear();
                this.m_aEntityTemplate.Clear();
                this.m_aGenerateEntityPlace.Clear();
                // Freezes AI so monsters stop acting once the result is decided.
                GameClient.Instance.p_kWorld.PauseAI();
                if (this.m_nWaveTimes > 0)
                {
                    // The winning pose plays only if the player is alive; the dungeon still counts
                    // as a success.
                    if (GameClient.Instance.SelfPlayer.p_bAlive)
                    {
                        GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
                    }
                    Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                }
                else
                {
                    GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
                    Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Fail);
                }
                GameClient.Instance.StartCoroutine(this.DungeonOverInTime());
                this.OnActivityDungeonOver();
            }
        }

        private void OnGameWorldStateChange(GameStateType eBeforeGameStateType, GameStateType eAfterGameStateType)
        {
            if (eAfterGameStateType == GameStateType.CLOSE)
            {
                // Closing the world undoes the player subscriptions and clears all wave state,
                // including the pending-spawn count.
                this.m_bInActivityDungeon = false;
                if (GameClient.Instance.SelfPlayer != null)
                {
                    GameClient.Instance.SelfPlayer.p_kEventCenter.m_dOnDie -= new System.Action<Entity>(this.HandlePlayerDie);
                    GameClient.Instance.SelfPlayer.p_kEventCenter.m_dAlterLifeState -= new System.Action<bool>(this.HandlePlayerLifeState);
                }
                this.m_aSecretSpaceActivityGroup.Clear();
                this.m_aEntityTemplate.Clear();
                this.m_aGenerateEntityPlace.Clear();
                this.m_nGeneratingEntitySize = 0;
            }
        }

        public int GetMinLevel()
        {
            ActivityTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            ActivityUISetting setting = dataTable.m_kActivityUISettingTable[ActivityID.SecretSpace];
            // The first entry of the level settings is taken as the activity's minimum level.
            int nLevel = setting.m_aActivityUISettingLevel[0].m_nLevel;
            return nLevel;
        }


        public bool IsShowRedPoint()
        {
            if ((this.State != Activity.ActivityState.Begin) && (this.State != Activity.ActivityState.Opening))
            {
                return false;
            }
            ActivityTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            ActivityUISetting setting = dataTable.m_kActivityUISettingTable[ActivityID.SecretSpace];
            int num = setting.m_aActivityUISettingLevel[0].m_nLevel;
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < num)
            {
                return false;
            }
            // Shows the point while challenges remain. For example, with a maximum of 3 and 1
            // used, 3 - 1 = 2 > 0 gives true.
            bool flag = (setting.m_nMaxChallengeTimes - GameClient.Instance.SelfPlayer.Data.GetAttribute("mijingdungeontimes").AttributeValue.AsInt()) > 0;
            return flag;
        }
    }
}
