/*
 * Runs the client side of one world: the current Scene, its entities, scene bundles, the game
 * state machine and the dungeon-finish flow. Generate sets up the world, and TeleportToScene then
 * loads bundles, builds the scene and places the local player before it fires
 * m_dSceneBaseReadyEvent. Entity requests and the server-ready signal that arrive while the state
 * is GENERATING_SCENE are queued on that event. ProcessSceneReady starts the ready sequence in
 * SceneReadyInTime only when no generation token is pending. That sequence resumes AI, starts any
 * scenario timeline and sends C2S_ClientSceneReady. Update drives the timeline, the scene, a
 * deferred dungeon finish and queued entity destruction each frame, and Dispose tears down
 * templates and bundles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitSceneEdgeLineType = AssemblyCSharp.EdgeLineType;

namespace AssemblyCSharp
{
    public class World : WorldBase
    {
        /// <summary>
        /// Seconds SceneReadyInTime waits between GameClient.OnSceneReady and the switch to
        /// GS_SCENE_READY; WaitForSeconds counts scaled time, so the wait lasts longer in real time
        /// while Time.timeScale is below 1.
        /// </summary>
        const  float DELAY_CLOSE_LOADING_TIME      = 0.1f;

        /// <summary>
        /// Tracks how a boss death is handled: OnTerminateEnemy moves it from DEATH_HANDLE_NONE to
        /// DEATH_HANDLE_BOSS_FIRST_DEAD, and UpdateDungeonOver finishes the dungeon only in that
        /// state.
        /// </summary>
        private DeathHandle m_eDeathHandle;

        public Entity       SelectedEntity;


        // GameObjectTemplateSet/EntityGameObjectTemplateSet 目录下的实体引用数
        private int                                         m_nRequestResourceEntityReferenceSize = 0;
        /// <summary>
        /// Set by DelayPickItemsTime once the win pose has started on a dungeon finish that has
        /// prizes.
        /// </summary>
        public bool                                         m_bIsDungeonOver = false;

        /// <summary>
        /// One-shot callbacks that run at the end of ResumeAI and are then cleared; OnSceneReady
        /// adds the delayed enter-dungeon sound here when a scenario timeline table exists.
        /// </summary>
        public Action                                       m_dResumeAI = null;


        /// <summary>
        /// Current state; change it through p_eGameStateType so GameClient learns both the old and
        /// the new value. Leaving a scene and entering a gate only act in PEACE.
        /// </summary>
        private GameStateType                               m_eGameStateType = GameStateType.PEACE;
        /// <summary>
        /// Finish message that NotifyDungeonOver holds until UpdateDungeonOver can act on it; it is
        /// cleared once handled, so DungeonOver runs once per message.
        /// </summary>
        private vallerel.S2C_DungeonFinsh         m_kS2C_DungeonFinsh = null;

        /// <summary>
        /// Active scenario timeline, advanced each frame in Update; AlterScenarioTimeLine ends the
        /// old one before replacing it, and Dispose ends it.
        /// </summary>
        private ScenarioTimeLine        m_kScenarioTimeLine         = null;
        /// <summary>
        /// True once C2S_ClientSceneReady has been sent for the current scene; MoveToScene and
        /// TeleportToScene reset it.
        /// </summary>
        private bool                    m_bSentClientReadyMessage   = false; 
        /// <summary>
        /// Scene bundle names for this world; they are loaded on the first teleport and unloaded in
        /// Dispose.
        /// </summary>
        private List<String>            m_aSceneFile                = null;
        /// <summary>
        /// Holds the server's ready signal; while it is false, GenerateServerEntity issues a
        /// pending token for each request made without a reference.
        /// </summary>
        private bool                    m_bServerSceneReady         = false;
        // 世界id
        private uint                    m_uWorldID;
        /// <summary>
        /// Null until the first TeleportToScene; every later teleport replaces it with a new
        /// instance.
        /// </summary>
        private Scene                   m_kScene                    = null;
        //保留引用
        private List<string>            m_aReserveResource			= new List<string>();
        public uint uReborn = GlobalVars.PLAYER_REBORN_TIME;
        
        // 默认关闭生成实体的场景ID
        public List<int>        m_aDefaultCloseGenerateEntitySceneID = new List<int>();

        //服务器还没有ready时，先把一些可以获取引用等操作保存，从而加快服务器返回Ready的过程
        private List<System.Object>             m_aBeforeServerReadyRequestGenerateReference            = new List<System.Object>();

        //Boss模块
        public  Dictionary<uint, MonsterData>   m_kMonsterDataTable            = new Dictionary<uint, MonsterData>();
        /// <summary>
        /// PauseAI sets it and ResumeAI clears it; entities whose resources finish loading
        /// asynchronously while it is set are created with their AI or auto control already paused.
        /// </summary>
        private bool                            m_bPauseAI                     = false;
        /// <summary>
        /// Set when OnTerminateEnemy handles a Monster.
        /// </summary>
        public  bool                            m_bIsBossDead                  = false;

        //地下城是否可以认为通关
        private bool                            m_bAbleDungeonOver             = true;

        /// <summary>
        /// Read from the world table in Generate; it stays DUNGEON until then.
        /// </summary>
        private WorldType   m_eWorldType = WorldType.DUNGEON;
        public WorldType p_eWorldType
        {
            get { return m_eWorldType; }
        }

        /// <summary>
        /// Write-only switch; while it is false, UpdateDungeonOver keeps a stored finish message
        /// instead of acting on it.
        /// </summary>
        public bool p_bAbleDungeonOver
        {
            set { m_bAbleDungeonOver = value; }
        }

        // MoveToScene第一个场景场景会开始剧本
        private bool m_bBeginScene = true;

        /// <summary>
        /// Entity IDs queued by DestroyEntityNextFrame; they are destroyed at the end of Update,
        /// after the scene has updated.
        /// </summary>
        private List<uint> m_aNextFrameDestroyEntityID = new List<uint>();

        /// <summary>
        /// IDs whose resources are still loading in GenerateServerEntity; each ID is removed when
        /// its load callback runs, and BeEntityGenerating reads this list.
        /// </summary>
        private List<uint> m_aGeneratingEntityID = new List<uint>();

        public ScenarioTimeLine p_kScenarioTimeLine
        {
            get { return m_kScenarioTimeLine; }
        }

        public bool p_bSentClientReadyMessage
        {
            get { return m_bSentClientReadyMessage; }
        }

        /// <summary>
        /// base场景就绪
        /// </summary>
        private event Action<bool> m_dSceneBaseReadyEvent;

        /// <summary>
        /// entity 模板创建
        /// </summary>
        public event Action<string> EntityTemplateCreated;

        /// <summary>
        /// 服务器场景就绪
        /// </summary>
        public bool p_bServerSceneReady
        {
            // Setting true starts the ready sequence at once unless the base scene is still being
            // built. During GENERATING_SCENE the call is attached to m_dSceneBaseReadyEvent, so it
            // runs after TeleportToScene2 has placed the player. Setting false only stores the
            // flag.
            set
            {
                m_bServerSceneReady = value;
                if (m_bServerSceneReady)
                {
                    if (m_eGameStateType != GameStateType.GENERATING_SCENE)
                    {
                        ProcessSceneReady();
                    }
                    else
                    {
                        m_dSceneBaseReadyEvent += (bool bBeginScene) =>
                                    {
                                        ProcessSceneReady();
                                    };
                    }
                }
            }
        }

        public WorldValue p_kWorldValue
        {
            get
            {
                // Looked up from the global table on every read rather than cached.
                GlobalTable kGlobalTable = DataTableMgr.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
                WorldValue kWorldValue = kGlobalTable.GetWorldValue(m_uWorldID);

                return kWorldValue;
            }
        }

        public GameStateType p_eGameStateType
        {
            get { return m_eGameStateType; }
            set
            {
                // GameClient is notified before the field changes, so it receives both the old
                // state and the new one.
                GameClient.Instance.OnGameWorldStateChange(m_eGameStateType, value);
                m_eGameStateType = value;
            }
        }

        public DeathHandle p_eDeathHandle
        {
            get { return m_eDeathHandle; }
            set { m_eDeathHandle = value; }
        }

        public uint p_uWorldID
        {
            get { return m_uWorldID; }
        }


        /// <summary>
        /// 当前场景的ID
        /// </summary>
        public int p_nSceneID 
        {
            // Throws a NullReferenceException before the first teleport, because m_kScene is null
            // until TeleportToScene creates it.
            get { return m_kScene.m_nID; }
        }

        public Scene p_kScene
        {
            get { return m_kScene; }
        }


        public EntityManager p_kEntityManager
        {
            get 
            {
                // Logs and returns null when no scene exists yet.
                if (m_kScene == null)
                {
                    Debug.Log("获取world中p_kEntityManager异常");
                    return null;
                }
                return m_kScene.p_kEntityManager; 
            }
        }


        public EntityFinder p_kEntityFinder
        {
            get
            {
                if (m_kScene == null)
                {
                    Debug.Log("获取world中p_kEntityFinder异常");
                    return null;
                }
                return m_kScene.p_kEntityFinder;
            }
        }


        public void Dispose()
        {
            // Teardown runs in this order: camera, the local player's buffs and on-screen object,
            // the scene, the shared template and effect containers, and finally bundles.
            CameraMgr.instance.DeactivateSceneCamera();

            if (GameClient.Instance.SelfPlayer != null && GameClient.Instance.SelfPlayer.p_kEntityObject != null)
            {
                GameClient.Instance.SelfPlayer.Data.p_kBuffSystem.p_kBuffSet.ClearBuff();
                // The player object is not destroyed; TeleportToScene2 reuses it whenever it is
                // not null.
                GameClient.Instance.SelfPlayer.p_kEntityObject.PlaceOuterScreen();
            }


            if (m_kScene != null)
            {
                m_kScene.Dispose();
            }

            // 删除角色GameObject
            Transform kEntityGameObjectTemplateTransform = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
            // Looping by index over childCount works because Object.Destroy is deferred to the end
            // of the frame, so the children keep their positions while the loop runs.
            for (int child = 0; child < kEntityGameObjectTemplateTransform.childCount; child++)
            {
                Transform kTemplateTrans = kEntityGameObjectTemplateTransform.GetChild(child);
                UnityEngine.Object.Destroy(kTemplateTrans.gameObject);
            }

            // 删除Generic模板
            Transform kGenericTemplateTransform = GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
            for (int child = 0; child < kGenericTemplateTransform.childCount; child++)
            {
                Transform kTemplateTrans = kGenericTemplateTransform.GetChild(child);
                UnityEngine.Object.Destroy(kTemplateTrans.gameObject);
            }

            // 删除序列资源实例目录
            Transform kSequenceGameObjectTransform = GameClient.Transform.Find("SequenceGameObjectSet");
            for (int child = 0; child < kSequenceGameObjectTransform.childCount; child++)
            {
                Transform kTemplateTrans = kSequenceGameObjectTransform.GetChild(child);
                if (kTemplateTrans != null)
                {
                    UnityEngine.Object.Destroy(kTemplateTrans.gameObject);
                }
            }

            // 删除场景特效目录
            kSequenceGameObjectTransform = GameClient.Transform.Find("SceneEffectSet");
            for (int child = 0; child < kSequenceGameObjectTransform.childCount; child++)
            {
                Transform kTemplateTrans = kSequenceGameObjectTransform.GetChild(child);
                if (kTemplateTrans != null)
                {
                    UnityEngine.Object.Destroy(kTemplateTrans.gameObject);
                }
            }

            // Bundles that ProcessResource marked RESERVE are held for the life of the world and
            // released only here.
            for (int i = 0; i < m_aReserveResource.Count; i++)
            {
                ResMgr.instance.UnLoadBundle(m_aReserveResource[i], false);
            }

            if (m_kScenarioTimeLine != null)
            {
                m_kScenarioTimeLine.End();
                m_kScenarioTimeLine = null;
            }
            if (m_aSceneFile != null)
            {
                for (int i = 0; i < m_aSceneFile.Count; i++)
                {
                    ResMgr.instance.UnLoadBundle(m_aSceneFile[i], false);
                }
            }

            // Runs after every bundle release above, so assets that are no longer referenced are
            // freed in one pass.
            ResMgr.instance.UnLoadUnusedRes();
        }

        /// <summary>
        /// Prepares the world for the given ID before any scene exists. It reads the world type,
        /// enters GENERATING_GAME_WORLD, resets GameClient with the world's scene effect template,
        /// restores the camera and returns the local player to idle with scene-region limits on.
        /// TeleportToScene builds the scene itself later.
        /// </summary>
        public void Generate(uint uWorldID)
        {
            m_uWorldID = uWorldID;
            GlobalTable kGlobalTable = DataTableMgr.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue kWorldValue = kGlobalTable.GetWorldValue(m_uWorldID);

            m_eWorldType = kWorldValue.m_eWorldType;
            p_eGameStateType = GameStateType.GENERATING_GAME_WORLD;

            GameClient.Instance.ResetGameWorld(kWorldValue.m_sSceneEffectTemplate);

            CameraFollow2D camera = CameraMgr.instance.camCtrl;

            if (camera != null)
            {
                camera.RestoreCamera();
            }


            if (GameClient.Instance.SelfPlayer != null && 
                GameClient.Instance.SelfPlayer.p_kEntityObject != null)
            {
                GameClient.Instance.SelfPlayer.p_kEntityObject.p_bIgnoreSceneRegion = false;
                GameClient.Instance.SelfPlayer.p_kPerformerController.PerformSequence("idle");
                GameClient.Instance.SelfPlayer.SetAutoControlFactor2(true);
            }

            // Resets any slow motion left from earlier, such as the 0.15 scale that
            // OnTerminateEnemy sets.
            Time.timeScale = 1.0f;
        }

        public void FixedUpdate()
        {
            if (m_kScene != null)
            {
                m_kScene.FixedUpdate();
            }
        }


        /// <summary>
        /// The order matters. The timeline and scene update first, then a stored dungeon finish may
        /// run. Queued destroys come last, so entities marked during this frame's scene update are
        /// gone before the next frame.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            if (m_kScenarioTimeLine != null)
            {
                m_kScenarioTimeLine.Update(fDeltaTime);
            }

            if (m_kScene != null)
            {
                m_kScene.Update(fDeltaTime);
            }

            UpdateDungeonOver();
            ClearNextFrameDestroyEntity();
        }

        private void ClearNextFrameDestroyEntity()
        {
            for (int i = 0; i < m_aNextFrameDestroyEntityID.Count; i++)
            {
                DestroyEntity(m_aNextFrameDestroyEntityID[i]);
            }

            m_aNextFrameDestroyEntityID.Clear();
        }


        /// <summary>
        /// All three conditions must hold at once; if any fails, the message stays stored and the
        /// check repeats next frame. For example, a finish message that arrives before the boss
        /// dies waits until OnTerminateEnemy sets DEATH_HANDLE_BOSS_FIRST_DEAD.
        /// </summary>
        private void UpdateDungeonOver()
        {
            if (m_bAbleDungeonOver &&
                m_kS2C_DungeonFinsh != null &&
                p_eDeathHandle == DeathHandle.DEATH_HANDLE_BOSS_FIRST_DEAD)
            {
                DungeonOver(m_kS2C_DungeonFinsh);
                m_kS2C_DungeonFinsh = null;
            }
        }

        /// <summary>
        /// 场景逻辑，玩家离开
        /// </summary>
        public void OnSelfPlayerExitScene()
        {
            // The PEACE check together with the switch to REQUESTING_ALTER_SCENE stops a second
            // call from sending a duplicate request until something sets the state back.
            if (m_eGameStateType == GameStateType.PEACE)
            {
                UIMgr.instance.SendMessage<UIDungeonCombat>("HideGoGo");

                p_eGameStateType = GameStateType.REQUESTING_ALTER_SCENE;
                vallerel.C2S_RequestMoveToScene kMessage = new vallerel.C2S_RequestMoveToScene();
                kMessage.current_scene_id = (uint)(m_kScene.m_nID);

                NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_RequestMoveToScene>(kMessage);
            }
        }

        public void OnSelfPlayerEnterTeleGate(uint uGateEntityID)
        {
            // Uses the same guard as OnSelfPlayerExitScene. Input stays disabled and the music
            // stays stopped after the request; nothing in this method turns them back on.
            if (m_eGameStateType == GameStateType.PEACE)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
                p_eGameStateType = GameStateType.REQUESTING_ALTER_SCENE;

                // 发送消息给服务器
                vallerel.C2S_PlayerEnterTeleGate kMessage = new vallerel.C2S_PlayerEnterTeleGate();
                kMessage.gate_entity_id = uGateEntityID;
                NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_PlayerEnterTeleGate>(kMessage);

                GameClient.Instance.SelfPlayer.Data.Demon = false;
                SoundManager.instance.StopBackgroundMusic();
                InputMgr.Instance.Disable();
            }
        }

        /// <summary>
        /// Moves to another scene of the same world without a reload. The scene bundle that
        /// TeleportToScene already loaded is read as XML and combined with the server's archived
        /// scene state. Clearing m_bBeginScene keeps the world's opening scenario from running
        /// again.
        /// </summary>
        public void MoveToScene(vallerel.S2C_MoveToScene kMoveToSceneMessage)
        {
            m_bSentClientReadyMessage = false;
            int nNewSceneID = (int)kMoveToSceneMessage.scene_id;
            m_kScene.m_nID = nNewSceneID;
            m_bBeginScene = false;

            GlobalTable kGlobalTable = DataTableMgr.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue kWorldValue = kGlobalTable.GetWorldValue(m_uWorldID);

            string strSceneFileName = kWorldValue.GetSceneFile(nNewSceneID);
            AssetBundle kSceneBundle = ResMgr.instance.GetBundle(strSceneFileName);
            // The bundle's main asset is turned into text with ToString and parsed as XML, so
            // GetBundle must return the bundle loaded during the first teleport.
            string strSceneValue = kSceneBundle.mainAsset.ToString();

            System.Xml.XmlDocument kXmlDocument = new System.Xml.XmlDocument();
            kXmlDocument.LoadXml(strSceneValue);

            MemoryArchive kMemoryArchive = new MemoryArchive(kMoveToSceneMessage.scene_value);

            // Reset returns an edge line for the player's entry position, or the default Line when
            // there is none.
            Line pos = m_kScene.Reset(kXmlDocument, kMemoryArchive);
            //设置玩家位置
            if (!pos.Equals(default(Line)))
            {
                Vector3 place = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace;
                // Only the axis the line is fixed on is copied. A line from (5,0) to (5,10) sets
                // place.x to 5 and leaves z alone, while a line from (0,3) to (8,3) sets place.z
                // to 3. The line's y value becomes world z.
                if (pos.m_kNode.x == pos.m_kNode2.x)
                    place.x = pos.m_kNode.x;
                if (pos.m_kNode.y == pos.m_kNode2.y)
                    place.z = pos.m_kNode.y;
                GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace = place;
            }
          
            Player kSelfPlayer = GameClient.Instance.SelfPlayer;
            
            // MoveToScene skips a teleport's loading and ready sequence, so OnEnterScene is called
            // here directly; it sets BATTLE or PEACE and may send C2S_ClientSceneReady.
            OnEnterScene();

            CameraFollow2D camera = CameraMgr.instance.camCtrl;

            if (camera != null)
            {
                // The camera bounds follow the new scene's region.
                camera.SectorBound(m_kScene.m_kRegion);
            }
        }

        public void TeleportToScene(vallerel.S2C_TeleportToScene kTeleportToSceneMessage)
        {
             // Entering GENERATING_SCENE first makes GenerateServerEntity and the server-ready
             // setter defer their work to m_dSceneBaseReadyEvent until TeleportToScene2 finishes.
             p_eGameStateType = GameStateType.GENERATING_SCENE;

             m_bServerSceneReady = false;
             m_bSentClientReadyMessage = false;

             // Drops tokens left from a previous scene so they cannot hold back this scene's ready
             // sequence.
             m_aBeforeServerReadyRequestGenerateReference.Clear();

             // On the first teleport in a world, every scene bundle for the world is loaded and
             // the work continues asynchronously. Later teleports dispose the old scene and
             // continue at once with m_bBeginScene false, which skips world-level precaching and
             // the opening scenario.
             if (m_kScene == null)
             {
                 GlobalTable kGlobalTable = DataTableMgr.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
                 m_aSceneFile = kGlobalTable.GetSceneFile(m_uWorldID);
                 m_bBeginScene = true;
                 m_kScene = new Scene();

                 ResMgr.instance.StartLoadBundleList(m_aSceneFile.ToArray(), () =>
                                {                                    
                                    TeleportToScene2(kTeleportToSceneMessage);
                                });
             }
             else
             {
                 m_kScene.Dispose();
                 m_bBeginScene = false;
                 m_kScene = new Scene();
                 TeleportToScene2(kTeleportToSceneMessage);
             }
        }

        /// <summary>
        /// Builds the base scene. It gathers the bundles needed by GameClient and the scene, plus,
        /// for the first scene of a world, the world's own bundles, hit effects and entity
        /// templates. These load behind the loading screen; then entity templates, the player and
        /// the scene are created and m_dSceneBaseReadyEvent fires. The table maps each bundle name
        /// to what ProcessResource does with it after loading.
        /// </summary>
        public void TeleportToScene2(vallerel.S2C_TeleportToScene kTeleportToSceneMessage)
        {
            //加载Base资源
            Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable = new Dictionary<string, AfterPrecacheOperateType>();
            List<string> aEntityTemplateNameInTheWorld = new List<string>();

            EntityTemplateTable kEntityTemplateTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            Dictionary<PlayerType, EntityTemplate> kPlayerTemplateTable = kEntityTemplateTable.p_kPlayerTemplateTable;

            AvatarDataTable kAvatarDataTable = DataTableMgr.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);

            GlobalTable kGlobalTable = DataTableMgr.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue kWorldValue = kGlobalTable.GetWorldValue(m_uWorldID);

            GameClient.Instance.GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
            int nNewSceneID = (int)kTeleportToSceneMessage.scene_id;
            m_kScene.m_nID = nNewSceneID;
            m_kScene.GetPrecacheResource(kPrecacheResourceTable);


            // Outside the town the ghost effect bundle is marked DELETE, and ProcessResource
            // neither unloads nor reserves that type.
            if (m_uWorldID != GlobalVars.TOWN_ID)
            {
                kPrecacheResourceTable[GameConfig.EFFECT_GHOST] = AfterPrecacheOperateType.DELETE;
            }

            if (m_bBeginScene)
            {
                kWorldValue.GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);

                if (m_uWorldID != GlobalVars.TOWN_ID)
                {
                    BeatingExplodeEffectTable kBeatingExplodeEffectTable = DataTableMgr.Instance.GetDataTable<BeatingExplodeEffectTable>(DataTableName.BEATING_EXPLODE_EFFECT_TABLE);
                    kBeatingExplodeEffectTable.GetPrecacheResource(kPrecacheResourceTable);
                }

                kEntityTemplateTable.GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
            }

            // The table's keys become the load list, so each bundle is requested once even if
            // several sources asked for it.
            string[] strToLoadList = new string[kPrecacheResourceTable.Count];

            kPrecacheResourceTable.Keys.CopyTo(strToLoadList, 0);

            ResMgr.instance.StartLoadBundleListForLoading(strToLoadList,
                () =>
                {
                    // 生成玩家
                    Player kSelfPlayer = GameClient.Instance.SelfPlayer;
                    // Everything in this callback runs only after every bundle in the list has
                    // loaded.
                    List<string> aPrecacheEntityTempalteName = new List<string>();

                    //玩家切换场景前
                    kSelfPlayer.OnInstanceEntityTemplateBefore(aPrecacheEntityTempalteName);
                    // The player's own templates come first and the world's templates follow. A
                    // name may appear in both lists, but GenerateEntityGameObjectInstance skips
                    // names already under the template container, and template names that are not
                    // defined are logged and skipped.
                    aPrecacheEntityTempalteName.AddRange(aEntityTemplateNameInTheWorld);

                    for (int i = 0; i < aPrecacheEntityTempalteName.Count; i++)
                    {
                        EntityTemplate kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(aPrecacheEntityTempalteName[i]);
                        if (kEntityTemplate == null)
                        {
                            Debug.LogError(string.Format("{0}实体模板未定义", aPrecacheEntityTempalteName[i]));
                        }
                        else
                        {
                            GenerateEntityGameObjectInstance(kEntityTemplate);
                        }
                    }

                    kSelfPlayer.OnInstanceEntityTemplateAfter();

                    // Monster data is built once per property-set ID and kept in
                    // m_kMonsterDataTable across the world's scenes; the ContainsKey check skips
                    // IDs already present.
                    for (int i = 0; i < aEntityTemplateNameInTheWorld.Count; i++)
                    {
                        EntityTemplate kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(aEntityTemplateNameInTheWorld[i]);

                        if (kEntityTemplate != null && kEntityTemplate.m_sEntityType == "Monster")
                        {
                            if (!m_kMonsterDataTable.ContainsKey((uint)kEntityTemplate.m_nPropertySetID))
                            {
                                MonsterData kMonsterData = Monster.InitData((uint)kEntityTemplate.m_nPropertySetID);
                                m_kMonsterDataTable[(uint)kEntityTemplate.m_nPropertySetID] = kMonsterData;
                            }
                        }
                    }

                    // The server sends the spawn point as x and z; y is always 0.
                    Vector3 kPosition = new Vector3(kTeleportToSceneMessage.self_player_x, 0, kTeleportToSceneMessage.self_player_z);
                    // The player object is created only the first time and reused after that.
                    if (kSelfPlayer.p_kEntityObject == null)
                    {
                        kSelfPlayer.GenerateEntityObject(GenerateGameObjectMode.UNIQUE);
                    }
					kSelfPlayer.MergeSequenceResource();

                    // The player's OnEnterScene and OnChangeWorld run only for the first scene of
                    // a world.
                    if (m_bBeginScene)
                    {
                        kSelfPlayer.OnEnterScene();
                        kSelfPlayer.OnChangeWorld();
                    }
                    kSelfPlayer.p_kEntityObject.p_eDirection = Direction.RIGHT;

                    MemoryArchive kMemoryArchive = new MemoryArchive(kTeleportToSceneMessage.scene_value);
                    // The scene is generated from the server archive before the player is added,
                    // and the player's position is set after AddEntity.
                    m_kScene.Generate(kMemoryArchive);
                    (kSelfPlayer.p_kEntityObject as PlayerObject).ClearSomething();
                    m_kScene.AddEntity(kSelfPlayer);
                    kSelfPlayer.p_kEntityObject.p_kPlace = kPosition;
                    //update sub entity place
                    
                    Pet kGhost = kSelfPlayer.IPetMgr.GetPet(PetType.MagicGhost);
                    // The MagicGhost pet, if present, is placed 1.5 units above the player's spawn
                    // point.
                    if (kGhost != null)
                    {
                        kGhost.gameObject.transform.localPosition = new Vector3(kPosition.x, kPosition.y+1.5f, kPosition.z);
                    }

                    // Releases or reserves the loaded bundles now that templates and objects
                    // exist, then pauses all AI until SceneReadyInTime resumes it.
                    ProcessResource(kPrecacheResourceTable);
                    PauseAI();

                    // The state leaves GENERATING_SCENE before the event fires, because queued
                    // GenerateServerEntity handlers would otherwise queue themselves again. The
                    // event is cleared afterwards, so each handler runs once.
                    p_eGameStateType = GameStateType.AFTER_GENERATE_BASE_SCENE;
                    if (m_dSceneBaseReadyEvent != null)
                    {
                        m_dSceneBaseReadyEvent(m_bBeginScene);
                        m_dSceneBaseReadyEvent = null;
                    }

                    UIMgr.instance.SendMessage<UICity>("RefreshNPCOverHeadLabel");

					UIMgr.instance.DestroyUIGuard(GameClient.Transform.FindChild("UI").gameObject);
                });

            // Runs right after the load starts, before its callback. The UI precache list is
            // chosen by world type, and worlds that are neither TOWN nor DUNGEON end up with an
            // empty list.
            UIMgr.instance.ClearPrecacheUIList();
            if (p_eWorldType == WorldType.TOWN)
                UIMgr.instance.AddPrecacheUIList(1u);
            if (p_eWorldType == WorldType.DUNGEON)
                UIMgr.instance.AddPrecacheUIList(2u);
        }

        /// <summary>
        /// Returns the text after the last '/' with its final six characters removed. For
        /// "dir/abcdefghij", iLast is 3 and the result is "abcd". With no '/', iLast is -1 and the
        /// text starts at index 0. Fewer than six characters after the slash makes the length
        /// negative, and Substring then throws.
        /// </summary>
        private string GetAssetName( string ResName )
        {
            int iLast = ResName.LastIndexOf('/');

            return ResName.Substring(iLast + 1, ResName.Length - iLast - 7);
        }

        /// <summary>
        /// Applies each bundle's after-load rule. INSTANCE_BEFORE_DELETE bundles are instantiated
        /// once under GenericTemplateSet and then unloaded just like NOTHING bundles. RESERVE
        /// bundles are kept and listed for Dispose. Any other type, such as DELETE, is left
        /// untouched here.
        /// </summary>
        private void ProcessResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            // 生成GameObjectTemplates目录里没有的资源
            Transform GenericTemplateSetTransform = GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
            Dictionary<string, AfterPrecacheOperateType>.Enumerator kEnumerator = kPrecacheResourceTable.GetEnumerator();
            while (kEnumerator.MoveNext())
            {
                string strResourceFile = kEnumerator.Current.Key;
                AfterPrecacheOperateType eOperateType = kEnumerator.Current.Value;
                // 临时实例后销毁
                if (eOperateType == AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE)
                {
                    // Child names use backslashes where the bundle name has slashes, so fx/hit is
                    // stored as fx\hit; the lookup and the new name use the same form, so a later
                    // call finds the copy and does not instantiate it again.
                    string strTransformName = strResourceFile.Replace(@"/", @"\");
                    Transform kTransform = GenericTemplateSetTransform.FindChild(strTransformName);
                    if (null == kTransform)
                    {
                        UnityEngine.Object kGameObject = ResMgr.instance.LoadResourceFromBundle(strResourceFile, string.Empty, true, typeof(UnityEngine.Object));
                        if (kGameObject == null)
                        {
                            Debug.LogError(string.Format("资源{0}不存在", strResourceFile));
                        }
                        else
                        {
                            GameObject kTempGameObject = UnityEngine.Object.Instantiate(kGameObject) as GameObject;
                            kTempGameObject.transform.parent = GenericTemplateSetTransform;
                            kTempGameObject.name = strTransformName;
                        }
                    }
                }

                if ((eOperateType == AfterPrecacheOperateType.NOTHING)
                    || (eOperateType == AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE))
                {
                    // 场景不要存在引用计数，GameClient中删除
                    ResMgr.instance.UnLoadBundle(strResourceFile, false);
                }
                else if (eOperateType == AfterPrecacheOperateType.RESERVE)
                {
                    m_aReserveResource.Add(strResourceFile);
                }
            }

            ResMgr.instance.UnLoadUnusedRes();
        }
        /// <summary>
        /// 设置实体生命状态
        /// </summary>
        /// <param name="uEntityID"></param>
        /// <param name="bAlive"></param>
        public void SetEntityLifeState(uint uEntityID, bool bAlive)
        {
            // Unknown IDs are ignored. The alive flag is set and passed to the combat-hint and
            // guild managers. For the local player, a revival also restores the shadow and resets
            // auto control, while a death pauses auto control.
            Entity kEntity = p_kEntityManager.GetEntity(uEntityID);

            if (kEntity != null)
            {
                kEntity.p_bAlive = bAlive;
                Singleton<HintUpgradeCombatMgr>.Instance.SetPlayerLifeState(kEntity, bAlive);

                if (GameClient.Instance.SelfPlayer.IGuildMgr != null)
                {
                    GameClient.Instance.SelfPlayer.IGuildMgr.SetPlayerLifeState(kEntity, bAlive);
                }

                // 如果重生了，则显示影子，只对主角进行此操作
                if (bAlive && kEntity as Player == GameClient.Instance.SelfPlayer)
                {
                    GameClient.Instance.SelfPlayer.p_kPerformerObject.SetShadow(true);
                }



                if (kEntity as Player == GameClient.Instance.SelfPlayer)
                {
                    if (bAlive)
                    {
                        if (GameClient.Instance.SelfPlayer.AutoCtrl != null)
                        {
                            GameClient.Instance.SelfPlayer.AutoCtrl.Reset();
                        }
                    }
                    else
                    {
                        if (GameClient.Instance.SelfPlayer.AutoCtrl != null)
                        {
                            GameClient.Instance.SelfPlayer.AutoCtrl.Pause();
                        }
                    }
                }
            }
        }


        

        /// <summary>
        /// Creates the template GameObject for an entity template only once, named after the
        /// template under EntityGameObjectTemplateSet; POOL-mode generation later looks it up by
        /// that name. Templates with style components are assembled by StyleGenerator, and the rest
        /// instantiate the model bundle's main asset, which must already be loaded. The
        /// after-generate event fires in every case, even when the template already existed or
        /// creation failed.
        /// </summary>
        public void GenerateEntityGameObjectInstance(EntityTemplate kEntityTemplate)
        {
            Transform kEntityGameObjectTemplateTransform = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");

            Transform kTemplate = kEntityGameObjectTemplateTransform.FindChild(kEntityTemplate.m_sName);

            if (kTemplate == null)
            {
                GameObject kModel = null;
                List<uint> kStyleComponentID = kEntityTemplate.m_aStyleComponentID;
                if (kStyleComponentID.Count > 0)
                {
                    StyleGenerator kStyleGenerator = new StyleGenerator();
                    kModel = kStyleGenerator.GenerateStyleGameObject(kEntityTemplate.m_sModelFile, kStyleComponentID);
                }
                else
                {
                    AssetBundle kModelBundle = ResMgr.instance.GetBundle(kEntityTemplate.m_sModelFile);
                    if (kModelBundle != null)
                    {
                        kModel = UnityEngine.Object.Instantiate(kModelBundle.mainAsset) as GameObject;
                    }
                    else
                    {
                        Debug.LogError(string.Format("{0}实体生成模型异常", kEntityTemplate.m_sName));
                    }
                }

                string strEntityTemplateName = string.Format(@"{0}", kEntityTemplate.m_sName);
                
                if( kModel == null )
                {
                    Debug.LogError(string.Format("实体{0}模型创建异常", strEntityTemplateName));
                }
                else
                {
                    kModel.name = strEntityTemplateName;
                    kModel.transform.parent = kEntityGameObjectTemplateTransform;
                }
            }

            EventCenter.Instance.OnAfterGenerateEntityGameObjectInstance(kEntityTemplate.m_sName);
        }
        /// <summary>
        /// 下一帧销毁实体，适合死亡的时候销毁
        /// </summary>
        /// <param name="uEntityID"></param>
        public void DestroyEntityNextFrame(uint uEntityID)
        {
            // Queued IDs are destroyed at the end of Update; an ID queued twice makes
            // DestroyEntity run for it twice.
            m_aNextFrameDestroyEntityID.Add(uEntityID);
        }
        /// <summary>
        /// 销毁实体
        /// </summary>
        /// <param name="uEntityID"></param>
        public void DestroyEntity(uint uEntityID)
        {
            // Without a scene, the request is only logged.
            if (m_kScene != null)
            {
                m_kScene.DestroyEntity(uEntityID);
            }
            else
            {
                Debug.LogError(string.Format("销毁实体{0:D}时场景不存在", uEntityID));
            }
        }

        public void NotifyDungeonOver(vallerel.S2C_DungeonFinsh kDungeonFinishMsg)
        {
            // The state switches at once, but the finish itself waits in m_kS2C_DungeonFinsh until
            // UpdateDungeonOver handles it.
            p_eGameStateType = GameStateType.DUNGEON_OVER;
            m_kS2C_DungeonFinsh = kDungeonFinishMsg;
        }

        /// <summary>
        /// Stops the player, marks the dungeon a success and fires DungoneWon, then takes the first
        /// matching branch. The god table's challenge dungeon goes to the demon manager, and the MG
        /// challenge dungeon fires ChallengeMGWon. A finish without prizes returns to town;
        /// otherwise the win pose and prize page follow after a delay, with input off.
        /// </summary>
        private void DungeonOver(vallerel.S2C_DungeonFinsh kDungeonFinishMsg)
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            }
            Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
            int nWorldId = (int)p_uWorldID;
            UIMgr.instance.CloseUi<UISkillButton>();
            

            Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.DungoneWon, nWorldId);

            GodTable kGodTable = DataTableMgr.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            if (kGodTable.ChallengeDungeonID == m_uWorldID)
            {
                GameClient.Instance.SelfPlayer.PlayerDemonMgr.OnChallengeToDemonWon(kDungeonFinishMsg);
            }
            else if (m_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
            {
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ChallengeMGWon, (int)p_uWorldID);
            }
            else if (kDungeonFinishMsg.be_prize_exist == false)
            {
                GameClient.Instance.RequestEnterTown();
            }
            else
            {
                GameClient.Instance.StartCoroutine(DelayPickItemsTime(kDungeonFinishMsg));
                InputMgr.Instance.Disable();
            }
        }

        /// <summary>
        /// Waits one scaled second, then plays the win pose; the prize page opens only for dungeon
        /// worlds, two more seconds later through DelayWinPoseTime.
        /// </summary>
        private System.Collections.IEnumerator DelayPickItemsTime(vallerel.S2C_DungeonFinsh kDungeonFinishMsg)
        {
            yield return new WaitForSeconds(1);

            GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
            InputMgr.Instance.Disable();

            GameClient.Instance.p_kWorld.m_bIsDungeonOver  = true;
            if( m_eWorldType == WorldType.DUNGEON )
            {    
                PopupPrizePage(kDungeonFinishMsg);
            }
        }

        private System.Collections.IEnumerator DelayWinPoseTime(object[] source)
        {
            yield return new WaitForSeconds(2);
            
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("DungeonFinish", source);
            
        }

        private void PopupPrizePage( vallerel.S2C_DungeonFinsh kDungeonFinishMsg)
        {
            
            UIMgr.instance.CloseUi<UISkillButton>();
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");

            // Slots 0 to 5 hold the summary values, and each item takes two slots starting at
            // index 6; the array always has at least 20 entries. With 3 items that is max(20, 12)
            // = 20, leaving the last 8 null; with 10 items it is max(20, 26) = 26.
            object[] source = new object[Math.Max(20, 6 + kDungeonFinishMsg.itemlist.Count * 2)] ;

            source[0] = kDungeonFinishMsg.SourceOfDungeon;
            source[1] = kDungeonFinishMsg.DungeonEXP;
            source[2] = kDungeonFinishMsg.DungeonMoney;
            source[3] = kDungeonFinishMsg.DungeonSP;
            source[4] = kDungeonFinishMsg.relive_times;
            source[5] = kDungeonFinishMsg.dungeon_over_time_length;

            for (int i = 0; i < kDungeonFinishMsg.itemlist.Count; i++)
            {
                vallerel.ItemInfo info = kDungeonFinishMsg.itemlist[i];
                source[i * 2 + 6] = info.ID;
                source[i * 2 + 7] = info.Count;
            }

            // 延时2秒后弹出奖励菜单
            GameClient.Instance.StartCoroutine(DelayWinPoseTime(source));

            uint uDungeonId = GameClient.Instance.p_kWorld.p_uWorldID;
            var sceneTable = DataTableMgr.Instance.GetDataTable<SceneTable>(DataTableName.SCENE_TABLE);
            // Once the dungeon's scene info has loaded, all of its monster IDs are sent in a
            // MopupDungeon logic event.
            sceneTable.LoadDungeonSceneInfo(uDungeonId, delegate()
            {
                var ids = sceneTable.GetDungeonAllMonsterIDs(uDungeonId);
                LogicEvent kEvent = new LogicEvent();
                kEvent.Type = LogicEventType.MopupDungeon;
                kEvent.PushArg(ids);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(kEvent);
            });
            
        }

        public void OnClearNPEInScene(int nSceneID)
        {
            // A clear notice for any scene other than the current one is only logged. On a match,
            // the state returns to PEACE, so leaving the scene and entering gates work again. The
            // go prompt and the camera's go flag appear only when the scene has an exit edge.
            if (nSceneID == m_kScene.m_nID)
            {
                p_eGameStateType = GameStateType.PEACE;
                if (m_kScene.p_eExitSceneEdgeLineType != ExitSceneEdgeLineType.INVALID)
                {
                    UIMgr.instance.SendMessage<UIDungeonCombat>("ShowGoGo");
                    CameraFollow2D camera = CameraMgr.instance.camCtrl;

                    if (camera != null)
                    {
                        camera.SetGo(true);
                    }
                }
                EventCenter.Instance.OnClearScene(nSceneID);
            }
            else
            {
                Debug.LogError(string.Format("清空场景{0}异常", nSceneID));
            }
        }

        private void ProcessSceneReady()
        {
            // Starts the ready sequence only when no generation token is pending. Each resolved
            // token calls back here, so the last one to finish starts it; the server flag itself
            // is not checked here.
            if (m_aBeforeServerReadyRequestGenerateReference.Count == 0)
            {
                GameClient.Instance.StartCoroutine(SceneReadyInTime(DELAY_CLOSE_LOADING_TIME));
            }
        }

        /// <summary>
        /// 延迟一下，为了让进度条可以看到
        /// </summary>
        /// <param name="fAfterTime"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator SceneReadyInTime(float fAfterTime)
        {
            // GameClient is told first. After the delay, the state becomes GS_SCENE_READY and the
            // loading screen closes: always outside the town, and in the town only when the player
            // was kicked. AI resumes before OnSceneReady runs.
            GameClient.Instance.OnSceneReady(m_bBeginScene);
            yield return new WaitForSeconds(fAfterTime);
            p_eGameStateType = GameStateType.GS_SCENE_READY;
            Singleton<HintUpgradeCombatMgr>.Instance.OnSceneReady(m_bBeginScene);

            if (GameClient.Instance.p_eWorldType != WorldType.TOWN)
            {
                ProgressScene.INSTANCE.End();
            }
            if (GameClient.Instance.p_eWorldType == WorldType.TOWN && Singleton<GameInfo>.Instance.IsKicked)
            {
                ProgressScene.INSTANCE.End();
            
            }
            ResumeAI();

            OnSceneReady();
        }

        private void OnSceneReady()
        {            
            // The opening scenario and the enter-dungeon sound apply only to the first scene of a
            // world.
            if (m_bBeginScene)
            {
                //场景剧本
                ScenarioTerm kScenarioTerm = new ScenarioTerm();
                kScenarioTerm.m_uWorldID = p_uWorldID;

                bool hasScenarioTimeLine = false;

                if (GameClient.Instance.SelfPlayer != null && GameClient.Instance.SelfPlayer.Data != null)
                {
                    Task kTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetCurrentTask();
                    if (kTask != null)
                    {
                        kScenarioTerm.m_uTaskID = kTask.TaskId;
                    }

                    // hasScenarioTimeLine becomes true whenever the table exists, even if no
                    // eligible timeline is found. In that case the sound is not played now but
                    // waits in m_dResumeAI for the next ResumeAI call, and it is skipped if
                    // m_bBeginScene has been cleared by then.
                    ScenarioTimeLineTable kScenarioTimeLineTable = DataTableMgr.Instance.GetDataTable<ScenarioTimeLineTable>(DataTableName.SCENARIO_TIME_LINE_TABLE);
                    if (kScenarioTimeLineTable != null)
                    {
                        ScenarioTimeLine kScenarioTimeLine = kScenarioTimeLineTable.GetEligibleScenarioTimeLine(kScenarioTerm);
                        AlterScenarioTimeLine(kScenarioTimeLine);
                        hasScenarioTimeLine = true;
                    }
                }

                if (!hasScenarioTimeLine)
                {
					SoundManager.instance.PlayCategorySoundEffect("EnterDungeon");
                }
                else
                {
                    m_dResumeAI += () =>
                    {
                        if (m_bBeginScene)
                        {
                            SoundManager.instance.PlayCategorySoundEffect("EnterDungeon");
                        }
                    };
                }
            }
            // Runs for every scene, whether or not it is the first.
            OnEnterScene();

            EventCenter.Instance.OnDelaySceneReady();

           
        }

        private void OnEnterScene()
        {
            // Dungeon worlds enter BATTLE and all others enter PEACE. Scenes listed in
            // m_aDefaultCloseGenerateEntitySceneID skip SetAbleGenerateEntity, so
            // C2S_ClientSceneReady is not sent for them here.
            if (m_eWorldType == WorldType.DUNGEON)
            {
                p_eGameStateType = GameStateType.BATTLE;
            }
            else
            {
                p_eGameStateType = GameStateType.PEACE;
            }

            int nSceneID = m_kScene.m_nID;
            if (!m_aDefaultCloseGenerateEntitySceneID.Contains(nSceneID))
            {
                SetAbleGenerateEntity(true);
            }

            EventCenter.Instance.OnEnterScene(nSceneID);
        }

        /// <summary>
        /// Passing null ends the current timeline and leaves none active.
        /// </summary>
        private void AlterScenarioTimeLine(ScenarioTimeLine kScenarioTimeLine)
        {
            if (m_kScenarioTimeLine != null)
            {
                m_kScenarioTimeLine.End();
            }

            m_kScenarioTimeLine = kScenarioTimeLine;
            if (m_kScenarioTimeLine != null)
            {
                m_kScenarioTimeLine.Begin();
            }
        }

        /// <summary>
        /// Only true does anything: it marks the ready message as sent, sends C2S_ClientSceneReady,
        /// and for dungeons whose finish term is IN_TIME records the current time as the dungeon
        /// start. Passing false changes nothing.
        /// </summary>
        public void SetAbleGenerateEntity(bool bAble)
        {
            if (bAble)
            {
                m_bSentClientReadyMessage = true;
				vallerel.C2S_ClientSceneReady kC2S_ClientSceneReady = new vallerel.C2S_ClientSceneReady();
				
				NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_ClientSceneReady>(kC2S_ClientSceneReady);
				
				if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
				{
					DungeonOverTerm kDungeonOverTerm = p_kWorldValue.m_eDungeonOverTerm;
					
					if (( kDungeonOverTerm == DungeonOverTerm.IN_TIME))
					{
						Singleton<HomeKeyMgr>.Instance.m_EnterDungeonTime = BtDateTime.GetNowTime_t();
					}
				}
            }
        }

        /// <summary>
        /// Only tokens issued by GenerateServerEntity count; a caller's own reference, or a token
        /// already removed, is ignored.
        /// </summary>
        private void OnAfterGenerateEntityObject(System.Object kReference)
        {
            if (m_aBeforeServerReadyRequestGenerateReference.Contains(kReference))
            {
                m_aBeforeServerReadyRequestGenerateReference.Remove(kReference);
                ProcessSceneReady();
            }
        }


        /// <summary>
        /// 生成占服务器ID的客户端实体
        /// </summary>
        /// <param name="sTemplateName"></param>
        /// <param name="sEntityType"></param>
        /// <param name="eGenerateGameObjectMode"></param>
        /// <param name="kReference"></param>
        /// <returns></returns>
        public Entity GenerateClientEntity(string sTemplateName, 
                                    string sEntityType, 
                                    GenerateGameObjectMode eGenerateGameObjectMode, 
                                    object kReference,
                                    Action<Entity> dAfterInitData,
                                    Action<Entity> dOnAfterGenerateEntityObject)
        {
            // Takes an unused client-side ID from the entity manager and follows the same path as
            // a server entity, so it can also be deferred and return null while the scene is still
            // generating.
            uint uIdleID = p_kEntityManager.GetIdleClientID();
            Entity kEntity = GenerateServerEntity(sTemplateName, 
                                                    sEntityType, 
                                                    uIdleID, 
                                                    eGenerateGameObjectMode,
                                                    kReference,
                                                    dAfterInitData,
                                                    dOnAfterGenerateEntityObject);

            return kEntity;
        }

        /// <summary>
        /// True only while the resource load that GenerateServerEntity started for this ID has not
        /// yet called back.
        /// </summary>
        public bool BeEntityGenerating(uint uEntityID)
        {
            bool bResult = m_aGeneratingEntityID.Contains(uEntityID);

            return bResult;
        }
        /// <summary>
        /// 生成实体
        /// </summary>
        /// <param name="uEntityID"></param>
        /// <param name="sTemplateName"></param>
        /// <param name="sEntityType"></param>
        /// <param name="eGenerateGameObjectMode"></param>
        /// <param name="kReference"></param>
        /// <returns></returns>
        public Entity GenerateServerEntity(string sTemplateName, 
                                    string sEntityType,
                                    uint uEntityID,
                                    GenerateGameObjectMode eGenerateGameObjectMode,
                                    object kReference,
                                    Action<Entity> dAfterInitData,
                                    Action<Entity> dOnAfterGenerateEntityObject)
        {
            // Before the server is ready, a request without a reference gets a fresh token so the
            // ready sequence waits for it. The existing-entity, failure and completion paths below
            // resolve it through OnAfterGenerateEntityObject, and the GENERATING_SCENE deferral
            // passes it on to the replayed call.
            if (m_bServerSceneReady == false && kReference == null)
            {
                kReference = new System.Object();
                m_aBeforeServerReadyRequestGenerateReference.Add(kReference);
            }

            Entity kEntity = null;

            if (m_kScene != null)
            {
                // An ID already in the scene returns that entity, and no second entity is made.
                bool bExist = p_kEntityManager.BeEntityExist(uEntityID);
                if (bExist)
                {
                    kEntity = p_kEntityManager.GetEntity(uEntityID);

                    OnAfterGenerateEntityObject(kReference);
                    return kEntity;
                }
            }

            // While the base scene is being built, the whole call is replayed later from
            // m_dSceneBaseReadyEvent and null is returned now; both callbacks run during the
            // replay.
            if (m_eGameStateType == GameStateType.GENERATING_SCENE)
            {
                m_dSceneBaseReadyEvent += (bool bBeginScene) => 
                                        {
                                            GenerateServerEntity(sTemplateName,
                                                    sEntityType,
                                                    uEntityID,
                                                    eGenerateGameObjectMode,
                                                    kReference,
                                                    dAfterInitData,
                                                    dOnAfterGenerateEntityObject);
                                        };
                return null;
            }

            EntityTemplateTable kEntityTemplateTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(sTemplateName);
            if (kEntityTemplate == null)
            {
                Debug.LogError(string.Format("{0}实体模板未定义", sTemplateName));
                OnAfterGenerateEntityObject(kReference);
                return null;
            }

            // A non-empty type name picks the entity class by name; an empty one lets the template
            // decide.
            if (sEntityType != string.Empty)
            {
                kEntity = Entity.GenerateEntity(sEntityType, sTemplateName);
            }
            else
            {
                kEntity = Entity.GenerateEntity(kEntityTemplate);
            }
            if (kEntity == null)
            {
                Debug.LogError(string.Format("{0}实体{1}生成异常", sEntityType, sTemplateName));
                OnAfterGenerateEntityObject(kReference);
                return null;
            }

            // In town worlds, performers are flagged to initialize their sequences.
            if( m_eWorldType == WorldType.TOWN)
            {
                Performer kPerformer = kEntity as Performer;
                if (kPerformer != null)
                {
                    kPerformer.p_kPerformerController.p_bNeedInitializeSequence = true;
                }
            }

            // The ID is set before InitData, and dAfterInitData runs after it but before any
            // GameObject exists.
            kEntity.p_uID = uEntityID;
            kEntity.InitData();

            if (dAfterInitData != null)
            {
                dAfterInitData(kEntity);
            }

            // 禁止镇上场景实体生成对象池实体
            if( kEntity is ImmortalTreeTown )
            {
                eGenerateGameObjectMode = GenerateGameObjectMode.UNIQUE;
            }

            bool bInEntityGameObjectTemplateSet = false;

            // The synchronous path is taken only in POOL mode when a template object with this
            // name already exists; UNIQUE mode always goes through the resource load below.
            if (eGenerateGameObjectMode == GenerateGameObjectMode.POOL)
            {
                Transform trans = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
                Transform kEntityGameObjectTransform = trans.Find(sTemplateName);
                bInEntityGameObjectTemplateSet = (kEntityGameObjectTransform != null);
            }

            if( bInEntityGameObjectTemplateSet ) 
            {
                // On this path the object and the scene entry are made immediately, and the token
                // is resolved before the method returns.
                kEntity.GenerateEntityObject(eGenerateGameObjectMode);
                m_kScene.AddEntity(kEntity);

                if (dOnAfterGenerateEntityObject != null)
                {
                    dOnAfterGenerateEntityObject(kEntity);
                }

                OnAfterGenerateEntityObject(kReference);
            }
            else
            {
                // Collects bundles for the entity and for every template it can spawn, so those
                // templates can be pooled as well.
                Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable = new Dictionary<string, AfterPrecacheOperateType>();
                kEntity.GetPrecacheResource(kPrecacheResourceTable);
                List<string> aGenerateEntityTemplate = kEntity.p_kEntityTemplate.GetGenerateEntityTemplate();
                for (int i = 0; i < aGenerateEntityTemplate.Count; i++)
                {
                    EntityTemplate kGenerateEntityTemplate = kEntityTemplateTable.GetEntityTemplate(aGenerateEntityTemplate[i]);
                    kGenerateEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                }
                string[] strToLoadList = new string[kPrecacheResourceTable.Count];
                kPrecacheResourceTable.Keys.CopyTo(strToLoadList, 0);

                m_nRequestResourceEntityReferenceSize++;

                m_aGeneratingEntityID.Add(uEntityID);
                // nWorldID stores p_nSceneID at request time; the callback compares it with the
                // current scene to detect a scene change during loading.
                int nWorldID = p_nSceneID;
                ResMgr.instance.StartLoadBundleList(strToLoadList,
                    () =>
                    {
                        // Removed first, so BeEntityGenerating turns false even when the load is
                        // abandoned below.
                        if (m_aGeneratingEntityID.Contains(uEntityID))
                        {
                            m_aGeneratingEntityID.Remove(uEntityID);
                        }

                        // If the world was replaced or the scene changed while loading, the
                        // bundles are released and the entity is not added, so the kEntity already
                        // returned to the caller never gets an object.
                        if (GameClient.Instance.p_kWorld != this || nWorldID != p_nSceneID)
                        {
                            ProcessResource(kPrecacheResourceTable);
                            return;
                        }

                        // POOL mode first builds template objects for the entity and its spawnable
                        // templates, so GenerateEntityObject can draw from them.
                        if (eGenerateGameObjectMode == GenerateGameObjectMode.POOL)
                        {
                            GenerateEntityGameObjectInstance(kEntityTemplate);
                            for (int i = 0; i < aGenerateEntityTemplate.Count; i++)
                            {
                                EntityTemplate kGenerateEntityTemplate = kEntityTemplateTable.GetEntityTemplate(aGenerateEntityTemplate[i]);
                                GenerateEntityGameObjectInstance(kGenerateEntityTemplate);
                            }
                        }

                        kEntity.GenerateEntityObject(eGenerateGameObjectMode);
                        //添加boss主要是为了在资源异步加载后对boss动作做暂停
                        if (m_bPauseAI)
                        {
                            // While AI is paused, for example between the base-scene build and
                            // SceneReadyInTime or after a timeout loss, late-arriving monsters
                            // start inactive and players start with auto control paused, so
                            // ResumeAI wakes them together with the rest.
                            if (kEntity is Monster)
                            {
                                var monster = kEntity as Monster;
                                if (monster.AICONTROLLER != null)
                                {
                                    if (monster.AICONTROLLER.OnActive)
                                    {
                                        monster.AICONTROLLER.OnActive = false;
                                    }
                                }
                            }
                            else if (kEntity is Player)
                            {
                                var player = kEntity as Player;
                                if (player.AutoCtrl != null)
                                {
                                    player.AutoCtrl.Pause();
                                }
                            }
                        }
                        

                        m_kScene.AddEntity(kEntity);

                        if (dOnAfterGenerateEntityObject != null)
                        {
                            dOnAfterGenerateEntityObject(kEntity);
                        }

                        // Bundles are released only after the object has been built from them.
                        ProcessResource(kPrecacheResourceTable);


                        OnAfterGenerateEntityObject(kReference);
                    });
            }

            // On the asynchronous path, the entity is returned before its GameObject exists and
            // before it is in the scene.
            return kEntity;
        }

        /// <summary>
        /// 使当前场景里所有的怪物死亡
        /// </summary>
        public void AllEnemyDie()
        {
            // Applies float.MaxValue damage, credited to the local player, to every Monster in the
            // scene except the escort cargo entity.
            BeatingBehaveValue kBeatingBehaveValue = new BeatingBehaveValue();
            kBeatingBehaveValue.m_eBeatenBehaveType = BeatenerBehaveType.LIE;

            DamageInfo info = new DamageInfo();
            info.FinalDamage = float.MaxValue;
            List<Monster> enemyList = p_kEntityFinder.QueryEntityIncludeDerive<Monster>();
            for (int i = 0; i < enemyList.Count; ++i)
            {
                if (enemyList[i] != null)//for判断后Monster有可能被删除
                {
                    EscortActivity Escort = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.Escort) as EscortActivity;
                    if (Escort != null && enemyList[i] == Escort.m_kCargoEntity)
                    {
                        continue;
                    }
                
                    enemyList[i].HandleDamage(info.FinalDamage, GameClient.Instance.SelfPlayer.p_uID);
                }
            }
        }

        public void PauseAI()
        {
            // Stops monster AI, pauses player auto control and sets every movable entity to idle,
            // then raises m_bPauseAI so entities that finish loading later are paused as well.
            List<MovableEntity> entityList = p_kEntityFinder.QueryEntityIncludeDerive<MovableEntity>();
            for (int i = 0; i < entityList.Count; ++i)
            {
                if (entityList[i] is Monster && entityList[i].AICONTROLLER != null)
                {
                    entityList[i].AICONTROLLER.OnActive = false;
                }
                else if (entityList[i] is Player)
                {
                    if (((Player)entityList[i]).AutoCtrl != null)
                    {
                        ((Player)entityList[i]).AutoCtrl.Pause();
                    }
                }

                entityList[i].p_kPerformerController.Idle();

            }
            m_bPauseAI = true;
        }

        public void ResumeAI()
        {
            // Only monsters whose AI is inactive are restarted, each from AIState.IDLE, so an AI
            // that is already running keeps its state. Unlike PauseAI, entities are not forced to
            // idle. The one-shot m_dResumeAI callbacks run after the flag is cleared.
            List<MovableEntity> entityList = p_kEntityFinder.QueryEntityIncludeDerive<MovableEntity>();
            for (int i = 0; i < entityList.Count; ++i)
            {
                if (entityList[i] is Monster && entityList[i].AICONTROLLER != null)
                {
                    if (entityList[i].AICONTROLLER.OnActive == false)
                    {
                        entityList[i].AICONTROLLER.OnActive = true;
                        entityList[i].AICONTROLLER.FSM.GotoState(AIState.IDLE);
                    }
                }
                else if (entityList[i] is Player)
                {
                    if (((Player)entityList[i]).AutoCtrl != null)
                    {
                        ((Player)entityList[i]).AutoCtrl.Reset();
                    }   
                }
            }
            m_bPauseAI = false;

            if (m_dResumeAI != null)
            {
                m_dResumeAI();
                m_dResumeAI = null;
            }
        }

        public void OnEntityHPChange(uint uEntityID, float fCurrentHP, float fBeforeHP)
        {
            Entity kEntity = p_kEntityManager.GetEntity(uEntityID);

            if (kEntity == null)
            {
                Debug.LogError(string.Format("实体{0:D}血量变化时不存在", uEntityID));
                return;
            }

            // Max HP falls back to the current HP when no max attribute is found. ZWPlayerData
            // uses the compound hpmax; in GlobalVars.ITREE_CHALLENGE_DUNGEON_ID or
            // INineSwordMgr.DungeonID it is multiplied by the level-based scaler, so a scaler of
            // 1.5 turns 1000 into 1500.
            float fMaxHP = fCurrentHP;
            EntityData kData = kEntity.Data;

            if (kData as ZWPlayerData != null)
            {
                ZWPlayerData kZWPlayerData = kData as ZWPlayerData;
                Variable tempVariable = kZWPlayerData.GetCompoundAttribute("hpmax");

                if (tempVariable != null)
                {
                    fMaxHP = tempVariable.AsFloat();

                    if (p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID || p_uWorldID == GameClient.Instance.SelfPlayer.INineSwordMgr.DungeonID)
                    {
                        ImmortalTreeDataTable kImmortalTreeDataTable = DataTableMgr.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
                        fMaxHP = fMaxHP * (float)kImmortalTreeDataTable.CalcHpScaler( kZWPlayerData.GetAttribute("level").AttributeValue.AsInt() );
                    }
                }
            }
            else
            {
                DynamicAttribute kDynamicAttribute = kData.GetAttribute("hpmax");
                fMaxHP = fCurrentHP;

                if (kDynamicAttribute != null)
                {
                    fMaxHP = kDynamicAttribute.AttributeValue.AsFloat();
                }
                else
                {
                    Debug.LogError(string.Format("实体{0:D}血量变化时不存在总血量属性", uEntityID));
                }
            }

            EventCenter.Instance.OnEntityHPChange(kEntity, fCurrentHP, fBeforeHP, fMaxHP);
        }

        public void SetEntityCubeColliderVisible(bool bVisible)
        {
            // Applies to every entity in the scene, and each one must already have an entity
            // object.
            List<Entity> kEntityList = p_kEntityFinder.QueryEntityIncludeDerive<Entity>();
            
            for (int i = 0; i < kEntityList.Count; i++)
            {
                kEntityList[i].p_kEntityObject.p_bCubeColliderVisible = bVisible;
         
            }
        }
       /// <summary>
       /// 设置场景内其他角色的可见性
       /// </summary>
       /// <param name="key"></param>
       public void SetOtherPlayer(bool key)
        {
            // Shows or hides every other player's object and head board and returns them to idle;
            // the local player and players without an object are skipped.
            List<Entity> kEntityList = m_kScene.p_kEntityFinder.QueryEntity(typeof(Player));
            for (int i = 0; i < kEntityList.Count; i++)
            {
                if (kEntityList[i].p_kEntityObject != GameClient.Instance.SelfPlayer.p_kEntityObject && kEntityList[i].p_kEntityObject != null)
                {
                    kEntityList[i].p_kEntityObject.p_bActive = key;
                    Player kPlayer = kEntityList[i] as Player;
                    if (kPlayer != null)
                    {
                        kPlayer.p_kPerformerController.PerformSequence("idle");
                    }
                    kEntityList[i].p_kEntityObject.p_kEntity.ShowHeadBoard(key);
                }

            }
        }

        public void LoseDungeon(vallerel.S2C_LoseDungeon.LoseDungeonReason eLoseDungeonReason)
        {
            // Only a timeout loss is handled here. It writes the state field directly, so
            // GameClient.OnGameWorldStateChange is not called, and then it pauses AI and disables
            // input.
            if (eLoseDungeonReason == vallerel.S2C_LoseDungeon.LoseDungeonReason.LOSE_DUNGEON_TIMEOUT)
            {
                m_eGameStateType = GameStateType.DUNGEON_OVER;
                PauseAI();
                InputMgr.Instance.Disable();
            }
        }

        public void OnTerminateEnemy(uint uEntityID)
        {
            // Any Monster ID passed here is treated as the final kill. The monster is kept from
            // destruction, the boss-dead UI and flag are set, the death handle moves to
            // BOSS_FIRST_DEAD only from NONE, and the state becomes DUNGEON_OVER. Non-monsters and
            // unknown IDs are ignored.
            Entity kEntity = p_kEntityManager.GetEntity(uEntityID);
            if (kEntity is Monster)
            {
                Monster kMonster = kEntity as Monster;
                kMonster.AllowDestory = false;
                if (UIMgr.instance.IsOpen<UIDungeonCombat>())
                {
                    UIMgr.instance.SendMessage<UIDungeonCombat>("BossDead");
                }
                m_bIsBossDead = true;

                if (p_eDeathHandle == DeathHandle.DEATH_HANDLE_NONE) p_eDeathHandle = DeathHandle.DEATH_HANDLE_BOSS_FIRST_DEAD;

                p_eGameStateType = GameStateType.DUNGEON_OVER;

                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.LastMonsterDie, null, null);

                // Slow motion: WaitForSeconds counts scaled time, so the 0.3-second wait at scale
                // 0.15 lasts about 0.3 / 0.15 = 2 real seconds before RecoverTimeScale restores
                // normal speed.
                Time.timeScale = 0.15f;

                SoundManager.instance.PlaySoundEffect("Jishamanjing");

                float realTime = 0.3f;
                GameClient.Instance.StartCoroutine(RecoverTimeScale(Time.timeScale, realTime));
            }
        }


        /// <summary>
        /// Restores normal speed after the wait, then fires AfterClearDungeonEffect one more second
        /// later.
        /// </summary>
        private System.Collections.IEnumerator RecoverTimeScale(float timeScale, float realTime)
        {
            yield return new WaitForSeconds(realTime);
        
            Time.timeScale = 1;


            yield return new WaitForSeconds(1);
            EventCenter.Instance.AfterClearDungeonEffect();
        }

        /// <summary>
        /// Handler for m_dSequenceTimeOverEvent: when a monster finishes its sq_die sequence, it
        /// restores normal speed and unsubscribes itself, so it acts only once.
        /// </summary>
        private void RecoverTimeScale(Entity entity, string str)
        {
            if (entity is Monster && str == "sq_die")
            {
                Time.timeScale = 1;
                EventCenter.Instance.m_dSequenceTimeOverEvent -= RecoverTimeScale;
            }
        }

        public void AddBuffToTarget(uint uBuffID, string strType, float fRange, Entity kSender, BERepeatAddOperate eRepeatOperate)
        {
            // Buff IDs 0 and uint.MaxValue mean no buff and are ignored, as is an empty type name.
            if (uBuffID == 0 || uBuffID == uint.MaxValue)
            {
                return;
            }

            if (string.IsNullOrEmpty(strType))
            {
                return;
            }

            if (GameClient.Instance.p_kWorld == null)
            {
                return;
            }

            // The type name is resolved inside the AssemblyCSharp namespace, case-insensitively
            // and without throwing, so "monster" finds AssemblyCSharp.Monster. Only the Performer
            // entities among the matches receive the buff.
            Type kType = System.Type.GetType("AssemblyCSharp." + strType, false, true);
            List<Entity> aEntityList = p_kEntityFinder.QueryEntity(kType);

            if (aEntityList == null || aEntityList.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < aEntityList.Count; ++i)
            {
                Performer kPerformer = aEntityList[i] as Performer;
                if (kPerformer == null)
                {
                    continue;
                }

                kPerformer.AddBuff(uBuffID, kSender, eRepeatOperate);
            }
        }

        public void RemoveBuffFromTarget(uint uBuffID, string strType, Entity kSender)
        {
            if (uBuffID == 0 || uBuffID == uint.MaxValue)
            {
                return;
            }

            if (string.IsNullOrEmpty(strType))
            {
                return;
            }

            if (GameClient.Instance.p_kWorld == null)
            {
                return;
            }

            // Uses the same guards and type lookup as AddBuffToTarget, and removes the buff by ID
            // from every matching Performer.
            Type kType = System.Type.GetType("AssemblyCSharp." + strType, false, true);
            List<Entity> aEntityList = p_kEntityFinder.QueryEntity(kType);

            if (aEntityList == null || aEntityList.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < aEntityList.Count; ++i)
            {
                Performer kPerformer = aEntityList[i] as Performer;
                if (kPerformer == null)
                {
                    continue;
                }

                kPerformer.RemoveBuff(uBuffID);
            }
        }
    }
}
