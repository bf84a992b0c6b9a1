/*
 * Global client entry point, kept on a single MonoBehaviour whose instance is published through
 * the static Instance property in Awake. Awake also fixes number parsing to the invariant culture
 * and picks graphics quality from device memory. Start defers the real setup by one second to
 * waitforLogo, and until that runs Update does nothing. Setup builds the client state machine,
 * which receives network connection events, and it hooks entity position updates for throttled
 * position sync. The class also holds the current World and the self Player, sends town, dungeon,
 * relive and role requests to the server, and drives the UI when the player or monsters die and
 * when a dungeon is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;
using vallerel;
using TorteVia_Mobile_NETLIB;


/// <summary>
/// 从游戏客户端全局入口引导
/// </summary>
public class GameClient : MonoBehaviour
{
    public Dictionary<RelativeToCameraRegionType, List<Entity>> m_kEntityRelativeToCameraRegionTypeTable = new Dictionary<RelativeToCameraRegionType, List<Entity>>();
    /// <summary>
    /// Stays true until waitforLogo runs one second after Start; while it is true Update returns at
    /// once, so no ticking happens.
    /// </summary>
    public bool isLogoing = true;
    /// <summary>
    /// 世界ID发生变化的距离阀值
    /// </summary>
    private const float MIN_SYNC_PLACE_DISTANCE = 1.0f;
    /// <summary>
    /// Minimum seconds between two self-player position syncs, compared with Time.time in
    /// OnEntityPlaceUpdate; the constant above is the minimum distance moved for that same check.
    /// </summary>
    private const float SYNC_SELF_PLAYER_PLACE_PERIOD = 10.0f;
    /// <summary>
    /// Set in Awake; the static Transform property dereferences it, so it fails if read before
    /// Awake has run.
    /// </summary>
    private static GameClient _instance;

    private ulong m_ulTickCount = 0;
    private Player m_selfPlayer = null;
    /// <summary>
    /// The current world. GenerateWorld replaces it, OnClientStateDeactive disposes and clears it
    /// when ST_GAME is left, and OnReturnSelectRole clears it.
    /// </summary>
    private World m_kAfterWorld = null;
    public FuBenType m_kFuBenType;
    private ClientFSM m_fsm = null;
    private SceneSentence[] m_aCitySceneSentence = null;
    public RequestEnterDungeonType m_eRequestEnterDungeonType = RequestEnterDungeonType.TOWN_TO_DUNGEON;		//请求进入副本类型
    private Vector3 m_kSelfPlayerBeforeSyncPlace = Vector3.zero;	//上次自己玩家主角的位置同步到服务器的时候的位置
    private float m_fSyncSelfPlayerPlaceTime = 0f;		//上次自己玩家主角的位置同步到服务器的时间


    public World p_kWorld
    {
        get
        {
            return m_kAfterWorld;
        }
    }

    public SceneSentence[] p_aCitySceneSentence
    {
        get
        {
            return m_aCitySceneSentence;
        }
        set
        {
            m_aCitySceneSentence = value;
        }
    }

    //获得游戏编年时间
    public ulong TickCount
    {
        get
        {
            // Counts Update calls made after the logo wait, one per frame.
            return m_ulTickCount;
        }
    }

	/// <summary>
	/// 根据玩家模板创建主角玩家
	/// </summary>
	public void GenerateSelfPlayer(string sTemplate)
	{
		// Most gameplay methods below read SelfPlayer without a null check, so this must run
		// before they are used; OnClientStateDeactive disposes and clears the player when ST_GAME
		// is left.
		m_selfPlayer = new Player(sTemplate);
		m_selfPlayer.p_eAllianceType = AllianceType.JUSTICE;
		m_selfPlayer.InitManagers();
		Singleton<HintUpgradeCombatMgr>.Instance.Init(m_selfPlayer);
	}

    private void Awake()
    {
        _instance = this;
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;  //表格中的小数一律以"."解析，不随设备的区域设置
        SetupQuality();
    }

    /// <summary>
    /// 设置画面质量信息
    /// </summary>
    private void SetupQuality()
    {
        // SystemInfo.systemMemorySize is in megabytes. For example, 768 selects level 0, 1200
        // selects level 4 with masterTextureLimit 1 (half-resolution textures), and 1600 or 4096
        // select level 4 at full texture resolution.
        int Mem512 = 512;
        int Mem1024 = 512*2;
        int Mem1536 = 512*3;
        int Mem2048 = 512*4;    
        if (SystemInfo.systemMemorySize < Mem1024)
        {
            QualitySettings.SetQualityLevel(0);
            QualitySettings.masterTextureLimit = 1;

        }else if(SystemInfo.systemMemorySize >= Mem1024 && SystemInfo.systemMemorySize < Mem1536)
        {            
            QualitySettings.SetQualityLevel(4);
            QualitySettings.masterTextureLimit = 1;
        }else if (SystemInfo.systemMemorySize >= Mem1536 && SystemInfo.systemMemorySize < Mem2048)
        {
            QualitySettings.SetQualityLevel(4);
        }
        else
        {
            QualitySettings.SetQualityLevel(4);    
        }
    }

    public static GameClient Instance
    {
        get { return _instance; }
    }

    public static Transform Transform
    {
        get { return _instance.gameObject.transform; }
    }

    public ClientFSM ClientFSM
    {
        get { return m_fsm;  }
    }
    /// <summary>
    /// Called only by name through Invoke in Start. It clears isLogoing first, so Update starts
    /// working on the next frame. It calls OnEnable to reset the pause and focus flags, then
    /// subscribes position updates and builds the state machine.
    /// </summary>
    void waitforLogo(){
        isLogoing = false;
        OnEnable();
        ClientVersion.Init();              //读取客户端资源版本信息
        BtDateTime.Init();

        GameSetting.Instance.SysLight = false;//关闭阴影
        Application.targetFrameRate = GameConfig.SCREEN_REFRESH_RATE;
        EventCenter.Instance.m_dEntityPlaceUpdateEvent += OnEntityPlaceUpdate;
        InitClientFSM();
        ActivityMgr.Instance.Init();			//活动管理器初始化
        HeadBoardManager.Instance.Init();		// 初始化头顶板

    }

    void Start()
    {
        // The method is passed as a string, so renaming waitforLogo breaks this call without a
        // compile error.
        Invoke("waitforLogo", 1.0f);
    }

    public void OperateInTime(float fTimeLength, Action dOperate)
    {
        // The coroutine belongs to this MonoBehaviour, so the delayed action does not run if this
        // GameObject is deactivated or destroyed first. A null action is skipped after the wait.
        StartCoroutine(RealizeOperateInTime(fTimeLength, dOperate));
    }

    private IEnumerator RealizeOperateInTime(float fTimeLength, Action dOperate)
    {
        yield return new WaitForSeconds(fTimeLength);
        if (dOperate != null)
        {
            dOperate();
        }
    }

    void OnApplicationQuit()
    {
        
    }

    /// <summary>
    /// 网络返回
    /// </summary>
    /// <param name="a_eState"></param>
    public void OnNetWorkState(EClientNetWorkState a_eState, string ip, ushort port)
    {
        // 客户端连接状态变更, 通知状态机处理...
        if (a_eState == EClientNetWorkState.eClient_Connected) // 连接OK
        {
			// m_fsm is only created in InitClientFSM, so a network callback that arrives before
			// that would dereference null. States other than the three handled here are ignored.
			m_fsm.CUR_STATE.OnConnected(true);
        }
        else if (a_eState == EClientNetWorkState.eClient_FailConnected) // 连接失败
        {
			m_fsm.CUR_STATE.OnConnected(false);

        }
        else if (a_eState == EClientNetWorkState.eClient_Disconnected) // 断开
        {
			m_fsm.CUR_STATE.OnDisconnected();
        }
    }

    /// <summary>
    /// 初始化数据表
    /// </summary>
    void InitDataTables()
    {
        // Removes itself from UILoading.LoadingFinish so a later loading-finished event does not
        // start table loading again.
        UILoading.LoadingFinish -= InitDataTables;
        DataTableMgr.Instance.OnLoadComplete += OnDataTableLoaded;
        DataTableMgr.Instance.InitAllDataTable();
    }

    /// <summary>
    /// 读取了DataTable数据
    /// </summary>
    void OnDataTableLoaded()
    {
        //检查是否存在错误
        DataTableMgr.Instance.CheckErrorAllDataTable();
        // Unsubscribes so a later load completion does not run this setup a second time.
        DataTableMgr.Instance.OnLoadComplete -= OnDataTableLoaded;

        AtlasMgr.Instance.InitAtlas();
        MonsterBubbleMng.Instance.Initialize();
        
		// This path subscribes the position handler and builds a new state machine, the same as
		// waitforLogo does.
		EventCenter.Instance.m_dEntityPlaceUpdateEvent += OnEntityPlaceUpdate;
        InitClientFSM();

        ActivityMgr.Instance.Init();			//活动管理器初始化

    }

	void InitClientFSM()
	{
		// 客户端状态机
		m_fsm = new ClientFSM();
		// State
		m_fsm.AddState((int)ClientState.ST_LOGIN, new LoginState(), this);
		// Each state is keyed by its ClientState value cast to int and receives this GameClient as
		// owner. GotoState and the Update check on ST_GAME rely on these same keys.
		m_fsm.AddState((int)ClientState.ST_LOGINSERVERING, new LoginingState(), this);
		m_fsm.AddState((int)ClientState.ST_SEL_CHANNEL, new SelectChannelState(), this);
		m_fsm.AddState((int)ClientState.ST_CREATE_ROLE, new CreateRoleState(), this);

        m_fsm.AddState((int)ClientState.ST_ROLE_LOGINING, new RoleLoginingState(), this);

        m_fsm.AddState((int)ClientState.ST_CHANNEL_CONNECTED, new CChannelConnectedState(), this);
        m_fsm.AddState((int)ClientState.ST_GAME, new CGameState(), this);
		// Each call creates a fresh ClientFSM, so the handler is attached to the new machine only.
		m_fsm.OnStateDeactive += OnClientStateDeactive;
	}

    /// <summary>
    /// 客户端状态机状态反激活事件处理函数
    /// </summary>
    private void OnClientStateDeactive(int nState)
    {
        // Leaving ST_GAME tears down play. Input and UI are shut first, then the world and the
        // self player are disposed and set to null. Both must exist at this point, since neither
        // is checked for null, and any later code that reads SelfPlayer needs GenerateSelfPlayer
        // to run again.
        if (nState == (int)ClientState.ST_GAME)
        {
            InputMgr.Instance.Disable();
            UIMgr.instance.CloseAll();

            ActivityMgr.Instance.OnExitGameState();
			m_kAfterWorld.Dispose();
			m_kAfterWorld = null;
            CameraMgr.instance.DeactivateSceneCamera();
			m_selfPlayer.Dispose();
			m_selfPlayer = null;
            UIModelHelper.Instance.Release();
            SoundManager.instance.StopBackgroundMusic();
            RecordDungeonInfo.instance.ResetInfo();
        }
    }

    public void GotoState(ClientState state)
    {
        m_fsm.GotoState((int)state);
    }
	/// <summary>
	/// 值针回调
	/// </summary>
	void Update()
    {
        if (isLogoing == true)
        {
            return;
        }
        // Per-frame order: date time, world, state machine, novice guide, logic events,
        // activities. Key handling runs last and only while the current state is ST_GAME.
        m_ulTickCount++;
        //游戏世界Tick
        BtDateTime.Tick(Time.deltaTime);

		if (m_kAfterWorld != null)
		{
			m_kAfterWorld.Update(Time.deltaTime);
		}
        
        if (m_fsm != null)
        {
            m_fsm.Tick(Time.deltaTime);
        }
        ZwNoviceGuideMng.Instance.Tick( Time.deltaTime );
        LogicEventSystem.Instance.Update();

        //延迟请求
        ActivityMgr.Instance.Update();
        
        //副本内地面点击hook
        if (ClientFSM != null && ClientFSM.CUR_STATE != null) 
        {
            ClientStateBase state = ClientFSM.CUR_STATE;
            if (state.STATE == (long)ClientState.ST_GAME)
            {
                KeyController.Instance.Update(Time.deltaTime);
            }
        }
    }

	/// <summary>
	/// 固定更新
	/// </summary>
	void FixedUpdate()
	{
		// Also guarded only by the world being present, not by isLogoing; no world exists before
		// setup.
		if (m_kAfterWorld != null)
		{
			m_kAfterWorld.FixedUpdate();
		}
	}

	/// <summary>
	/// OnGUI
	/// </summary>
	void OnGUI()
	{
	}

	/// <summary>
	/// 请求更换世界
	/// </summary>
	/// <param name="nWorldID">世界ID</param>
	public void RequestChangeWorld(uint nWorldID)
    {
		//骑士姐姐换场景要变为人类
		if (p_eWorldType == WorldType.TOWN && SelfPlayer != null && SelfPlayer.Data != null && SelfPlayer.Data.Demon)
		{
			// p_eWorldType logs an error and reports DUNGEON when no world exists, so with no
			// world this conversion is skipped.
			SelfPlayer.IDemonStateMgr.ForceToHuman();
		}

        C2S_ChangeWorld kMsg = new C2S_ChangeWorld();
        kMsg.uWorldID = nWorldID;
		NetWorkMgr.NetWork.SendNetMessage<C2S_ChangeWorld>(kMsg);
	}

    /// <summary>
    /// 请求进入地城
    /// </summary>
    public void RequestGoToDungeon(uint uDungeonID)
    {
        C2S_GoToDungeon kMsg = new C2S_GoToDungeon();
        kMsg.to_dungeon_id = uDungeonID;
        NetWorkMgr.NetWork.SendNetMessage<C2S_GoToDungeon>(kMsg);
    }




	/// <summary>
	/// 根据世界模板生成世界
	/// </summary>
	/// <param name="uWorldID">世界ID</param>
	public void GenerateWorld(uint uWorldID)
    {
		// The old world is disposed before the new one is generated, so only one world is live at
		// a time.
		if (m_kAfterWorld != null)
		{
			m_kAfterWorld.Dispose();
		}
		m_kAfterWorld = new World();
		m_kAfterWorld.Generate(uWorldID);
	}

	public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
	{
		Player kSelfPlayer = Instance.SelfPlayer;
		// Needs a self player. The list of entity template names is passed only to ActivityMgr;
		// the player adds its own entries to the same table.
		kSelfPlayer.GetPrecacheResource(kPrecacheResourceTable);
        ActivityMgr.Instance.GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
	}



    /// <summary>
    /// 改变场景.
    /// </summary>
    /// <param name="sectorId">Sector identifier.</param>
    public void ChangeSector(uint sectorId)
    {
    }

    /// <summary>
    /// 登出
    /// </summary>
    public void Logout()
    {
    }
    /// <summary>
    /// 返回选择角色界面
    /// </summary>
    public void ReturnSelectRole()
    {
        // Only acts while in CGameState. The center indicator shown here is hidden again in
        // OnReturnSelectRole when the server answers.
        if (!(m_fsm.CUR_STATE is CGameState))
        {
            return;
        }
        UIMgr.instance.SetCenterFlower(true);
        NetWorkMgr.NetWork.SendNetMessage<C2S_ReturnSelectRoleState>(new C2S_ReturnSelectRoleState());
    }
    /// <summary>
    /// 处理收到的返回选择角色消息
    /// </summary>
    public void OnReturnSelectRole()
    {

        UIMgr.instance.SetCenterFlower(false);
        // The state change comes before the world reference is cleared; afterwards p_kWorld is
        // null until GenerateWorld runs.
        m_fsm.GotoState((int)ClientState.ST_CHANNEL_CONNECTED);
		m_kAfterWorld = null;


    }
    /// <summary>
    /// 请求进入副本
    /// </summary>
    /// <param name="uDungeonID"></param>
    public void RequestEnterDungeon(uint uDungeonID, RequestEnterDungeonType eRequestEnterDungeonType = RequestEnterDungeonType.TOWN_TO_DUNGEON)
    {
		// The request type is stored before the demon checks, so it is updated even when the
		// request is dropped below.
		m_eRequestEnterDungeonType = eRequestEnterDungeonType;
        if (p_eWorldType == WorldType.TOWN && SelfPlayer != null && SelfPlayer.Data != null 
            && SelfPlayer.IDemonStateMgr.DemonState == DemonStateMgr.EDemonState.Demon)
        {
            SelfPlayer.IDemonStateMgr.ForceToHuman();
        }

        // In town, demon form is converted to human first. Any non-human state that remains, for
        // example demon form outside town, drops the request without sending anything.
        if (SelfPlayer.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.Human)
        {
            return;
        }
        C2S_EnterDungeon kMsg = new C2S_EnterDungeon();
        kMsg.dungeon_id = uDungeonID;
		kMsg.player_guid_set.Add(SelfPlayer.p_kGUID);
        NetWorkMgr.NetWork.SendNetMessage<C2S_EnterDungeon>(kMsg); //进入副本

        //得到进入副本前角色等级
        if (p_eWorldType == WorldType.TOWN)
        {
        // The level before entry is recorded only when leaving from town, so the value from the
        // first dungeon is kept for dungeon-to-dungeon moves.
        RecordDungeonInfo.instance.PlayerBeforeLvl = Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
        }
        SoundManager.instance.StopBackgroundMusic();
        UIMgr.instance.SetCenterFlower(true);

        // This behaviour record is stopped and sent in RequestEnterTown.
        PlayerBehaviourRecordMgr.Instance.StartBehaviourRecord(BehaviourRecordType.BR_DUNGEON);
        BehaviourRecordDungeon dungeonRecord = PlayerBehaviourRecordMgr.Instance.GetDungeonRecordObject();
        dungeonRecord.SetRecordData.uDungeonID = uDungeonID;

    }

    /// <summary>
    /// 游戏世界状态发生变化
    /// </summary>
    /// <param name="eBeforeStateType">之前的状态</param>
    /// <param name="eAfterStateType">之后的状态</param>
    public void OnGameWorldStateChange(GameStateType eBeforeStateType, GameStateType eAfterStateType)
    {
        // Input, UI and EventCenter are notified before the teleport gates change. The PEACE and
        // BATTLE branches need a world.
        InputMgr.Instance.OnGameWorldStateChange(eBeforeStateType, eAfterStateType);
        UIMgr.instance.OnGameWorldStateChange(eBeforeStateType, eAfterStateType);
        EventCenter.Instance.OnGameWorldStateChange(eBeforeStateType, eAfterStateType);
        
        if (eAfterStateType == GameStateType.PEACE)//切换到和平状态时
        {
            List<Entity> entities = p_kWorld.p_kEntityFinder.QueryEntity(typeof(TeleGate));
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].p_kEntityObject.gameObject().SetActive(true);
            }
        }
        else//战斗状态时隐藏传送门
        {
            if (GameStateType.BATTLE == eAfterStateType)
            {
                List<Entity> entities = p_kWorld.p_kEntityFinder.QueryEntity(typeof(TeleGate));
                for (int i = 0; i < entities.Count; i++)
                {
                    entities[i].p_kEntityObject.gameObject().SetActive(false);
                }
            }
            else if (GameStateType.NONE == eAfterStateType)
            {
                DamageManager.Instance.ClearBeatingExplodeEffect();
            }
        }
        // This check is separate from the chain above. NONE clears beating effects, and
        // GENERATING_SCENE additionally switches off the scene camera and starts the progress
        // scene.
        if (GameStateType.GENERATING_SCENE == eAfterStateType)
        {
            CameraMgr.instance.DeactivateSceneCamera();
            ProgressScene.INSTANCE.Begin();
        }
    }

    /// <summary>
    /// 地城摧毁
    /// </summary>
    public void LoseDungeon(S2C_LoseDungeon.LoseDungeonReason eLoseDungeonReason)
    {
        Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Fail);
        Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.DungoneFailed, null, null);
		GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>( DataTableName.GOD_TABLE );
		// Challenge dungeons only fire a failure event and return, skipping the normal lose sound
		// and UI. The god-table challenge fires ChallengeToDemonFailed. The other fires
		// ChallengeMGFailed with TimeOver when time ran out and ForceReturnTown for any other
		// reason.
		if(GlobalVars.MG_CHALLENGE_DUNGEON_ID == p_kWorld.p_uWorldID || godTable.ChallengeDungeonID == p_kWorld.p_uWorldID)
		{
            ChallengeMGDungeonFailedType challengeMGDungeonFailedType = ChallengeMGDungeonFailedType.ForceReturnTown;
            if (eLoseDungeonReason == S2C_LoseDungeon.LoseDungeonReason.LDR_TIME_OVER)
            {
			    challengeMGDungeonFailedType = ChallengeMGDungeonFailedType.TimeOver;
            }
			if(godTable.ChallengeDungeonID == p_kWorld.p_uWorldID)
				Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ChallengeToDemonFailed, null, null);
			else
				Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ChallengeMGFailed, (int)challengeMGDungeonFailedType, 0);

			return;
		}
        SoundManager.instance.PlayCategorySoundEffect("Lose", null);

        UIMgr.instance.CloseUi<UISkillButton>();
        UIMgr.instance.CloseUi<UIFinishDungeon>();

        // On time-out the combat UI is hidden, the world is told the dungeon is lost, auto combat
        // is switched off, and the fail window is shown: after a short delay when it is open at
        // this point, otherwise at once. Any other reason leaves the dungeon through
        // RequestEnterTown.
        if (eLoseDungeonReason == S2C_LoseDungeon.LoseDungeonReason.LDR_TIME_OVER)
        {
            //倒计时时间到了，隐藏UI
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");

            if (UIMgr.instance.IsOpen<UIFinishDungeon>())
            {
                UIMgr.instance.CloseUi<UIFinishDungeon>();
                p_kWorld.LoseDungeon(eLoseDungeonReason);
                SelfPlayer.IsAutoCombat = false;
                StartCoroutine(DelayDungeonFaild());
            }
            else
            {
                //并未弹出失败窗口,弹出失败窗口
                p_kWorld.LoseDungeon(eLoseDungeonReason);
                SelfPlayer.IsAutoCombat = false;
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("DungeonFaild");
            }
        }
        else
        {
            if (Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
            {
                SecretSpaceActivity secretSpaceActivity = Singleton<ActivityMgr>.Instance.GetActivity( ActivityID.SecretSpace ) as SecretSpaceActivity;
                // In the secret space the first loss only marks the activity over; a loss after
                // that goes back to town.
                if( secretSpaceActivity.m_bDungeonOver )
                    RequestEnterTown();
                else
                    secretSpaceActivity.DungeonOver();
            }
            else
            {
                RequestEnterTown();
            }
        }
    }

    /// <summary>
    /// 延迟通知逻辑地城结束
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayDungeonFaild()
    {
        //一定时间后再继续游戏流程
        yield return new WaitForSeconds(0.1f);
        // The 0.1 second wait puts the reopening of the fail window in a later frame than the
        // close above.
        UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("DungeonFaild");
    }
    /// <summary>
    /// 请求复活
    /// </summary>
    public void RequestRelive()
    {
       
        //银币足够
        if (Instance.SelfPlayer.m_bIsSilverEnough)
        {
            //出现血条
            UIMgr.instance.SendMessage<UIDungeonCombat>("ShowUIofPart");
            // UI and input are restored only when silver suffices. The death handle goes back to
            // BOSS_FIRST_DEAD or NONE depending on whether the boss has died. The relive message
            // is sent in either case.
            UISkillButton.p_bSkillButtonVisible = true;
            UIDungeonCombat.p_bbIsHiteMonsterHP = false;
            InputMgr.Instance.Enable();

            if (p_kWorld.m_bIsBossDead)
            {
                p_kWorld.p_eDeathHandle = DeathHandle.DEATH_HANDLE_BOSS_FIRST_DEAD;
            }
            else
            {
                p_kWorld.p_eDeathHandle = DeathHandle.DEATH_HANDLE_NONE;
            }
        }
        C2S_RequestRelive kMsg = new C2S_RequestRelive();
        NetWorkMgr.NetWork.SendNetMessage<C2S_RequestRelive>(kMsg);
       
    }
    /// <summary>
    /// 请求进入城镇
    /// </summary>
    public void RequestEnterTown()
    {

        // Guide step 46 is finished here when it is active and the UIDungeonCombat button check
        // passes.
        if (ZwNoviceGuideMng.Instance.ChaosCuiGuideID == 46 &&
            ZwNoviceGuideMng.Instance.m_bIsNoviceGuide == true && ZwNoviceGuideMng.Instance.OnButtonCheck("UIDungeonCombat"))
        {
            ZwNoviceGuideMng.Instance.OnTaskOver(string.Empty);
        }
		LogicEventSystem.Instance.PostLogicEvent(LogicEventType.ExitDungeon);
        C2S_EnterTown kMsg = new C2S_EnterTown();
        NetWorkMgr.NetWork.SendNetMessage<C2S_EnterTown>(kMsg);
        SoundManager.instance.StopBackgroundMusic();

		// Ends the dungeon behaviour record started in RequestEnterDungeon and sends it.
		PlayerBehaviourRecordMgr.Instance.StopBehaviourRecord(BehaviourRecordType.BR_DUNGEON);
        PlayerBehaviourRecordMgr.Instance.SendDungeonRecordMsg();

    }
   


    /// <summary>
    /// 地城结束
    /// </summary>
    public void OnDungeonFinish(S2C_DungeonFinsh kDungeonFinishMsg)
    {
        m_kAfterWorld.NotifyDungeonOver(kDungeonFinishMsg);
        Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState( DungoneState.Success );
    }

    /// <summary>
    /// 场景就绪
    /// </summary>
    /// <param name="bBeginScene">true:瞬间出现场景 false:正常切换</param>
    public void OnSceneReady(bool bBeginScene)
    {
		//通知各个模块场景就绪

		if (bBeginScene)
		{
			// On a sudden scene start into a dungeon, every per-dungeon value is reset: entry
			// level, kill counts, skill cooldowns, the no-cooldown flag, the over flag, the guide
			// UI flag, the death handle and the boss flag. Any other world type instead refreshes
			// the top menus of every player. The event and notifications below run in both cases.
			if (p_kWorld.p_eWorldType == WorldType.DUNGEON)
			{
                RecordDungeonInfo.instance.EnterDungeonLvl = Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();

                RecordDungeonInfo.instance.CurrentDungeonKillMonsterIds.Clear();

				Instance.SelfPlayer.CDManager.ClearCdSkills();
				Instance.SelfPlayer.m_bSkillNoCd = false;

                p_kWorld.m_bIsDungeonOver = false;
                ZwNoviceGuideMng.Instance.m_bIsCreateUIFinish = false;
                
				p_kWorld.p_eDeathHandle = DeathHandle.DEATH_HANDLE_NONE;
				p_kWorld.m_bIsBossDead = false;
			}
            else
            {
                List<Entity> kPlayers = Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(Player));
                for (int i = 0; i < kPlayers.Count; i++)
                {
                    Player player = kPlayers[i] as Player;
                    player.ResetTopMenu();
                    player.UpdateTopMenu();
                }
            }
		}
        

        LogicEventSystem.Instance.PostLogicEvent(LogicEventType.ReadyEnterWorld);
        UIMgr.instance.OnSceneReady(bBeginScene);
        EventCenter.Instance.OnSceneReady(bBeginScene);
    }

    /// <summary>
    /// 获得当前世界类型
    /// </summary>
    public WorldType p_eWorldType
    {
        get
        {
            // The DUNGEON fallback means a check for TOWN returns false when no world exists.
            if (m_kAfterWorld != null)
                return m_kAfterWorld.p_eWorldType;
            else
            {
                Debug.LogError("获取世界类型异常");
                return WorldType.DUNGEON;
            }
        }
    }
    
    /// <summary>
	/// 实体位置发生变化时的处理函数
	/// </summary>
	/// <param name="kEntity">位置变化的实体</param>
	public void OnEntityPlaceUpdate(Entity kEntity)
	{
		//是自己, 并且在城镇, 并且需要更新，则同步给服务器；
        // 不判定副本，否则跳跃中死亡会无法再跳了。
		if (kEntity == m_selfPlayer && Instance.p_kWorld.p_eWorldType == WorldType.TOWN 
			&& (Time.time - m_fSyncSelfPlayerPlaceTime) >= SYNC_SELF_PLAYER_PLACE_PERIOD)	//位置变化所需时间大于等于最小同步间隔
		{
			// Throttled on two conditions: at least 10 seconds since the last send, and a move of
			// at least 1.0 unit. For example, with the last sync at t=5 at (0,0,0), a report at
			// t=16 at (0.6,0,0.6) is about 0.85 away and sends nothing, leaving the timer
			// unchanged. A report at (3,0,4) is 5 away, so it sends and records t=16.
			Vector3 kPlace = kEntity.p_kEntityObject.p_kPlace;
			Vector3 kDeltaVector = kPlace - m_kSelfPlayerBeforeSyncPlace;
			float fDistance = kDeltaVector.magnitude;
			if (fDistance >= MIN_SYNC_PLACE_DISTANCE)
			{
				m_fSyncSelfPlayerPlaceTime = Time.time;
				m_kSelfPlayerBeforeSyncPlace = kPlace;
				SyncPlayerPlaceToServer(kPlace);
			}
		}
	}

	/// <summary>
	/// 发送消息到服务器，同步当前主角的玩家位置
	/// </summary>
	void SyncPlayerPlaceToServer(Vector3 kPlace)
	{
		// Only the horizontal x and z coordinates are sent; height is not.
		C2S_PlayerPlace kMessage = new C2S_PlayerPlace();
		kMessage.x = kPlace.x;
		kMessage.z = kPlace.z;
		NetWorkMgr.NetWork.SendNetMessage<C2S_PlayerPlace>(kMessage);
	}


	/// <summary>
	/// 实体死亡处理函数
	/// </summary>
	/// <param name="kEntity">死掉的实体</param>
	public void OnEntityDie(Entity kEntity)
	{
		// The guild boss, tree and nine-sword challenge dungeons hand every death to their own
		// manager and return, so the player-death and kill-count logic below is skipped there.
		if (p_kWorld.p_uWorldID == GlobalVars.GUILD_BOSS_DUNGEON_ID)
		{
			SelfPlayer.IGuildMgr.OnEntityDieInChallenge(kEntity);
			return;
		}

        if (p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
        {
            SelfPlayer.ITreeMgr.OnEntityDieInChallenge(kEntity);
            return;
        }

		NineSwordTable nineSwordTable = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);
		if (p_kWorld.p_uWorldID == nineSwordTable.NineSwordDungeonID)
		{
			SelfPlayer.INineSwordMgr.OnEntityDieInChallenge(kEntity);
			return;
		}
		
		//处理主角死亡、BOSS首先死后玩家接着死亡的情况
		//如果是BOSS死掉的情况
		//如果主角死了的话
        if (kEntity == SelfPlayer && p_kWorld.p_eDeathHandle != DeathHandle.DEATH_HANDLE_BOSS_FIRST_DEAD)
		{
			// PLAYER_FIRST_DEAD is set only from NONE. This block is skipped entirely when the
			// boss died first. The MG challenge, the god challenge, and a world already in
			// DUNGEON_OVER return before any UI change.
			if (p_kWorld.p_eDeathHandle == DeathHandle.DEATH_HANDLE_NONE)
			{
				//设置主角首先死亡，这时复活则继续怪物去死去吧
				p_kWorld.p_eDeathHandle = DeathHandle.DEATH_HANDLE_PLAYER_FIRST_DEAD;
			}
			if (Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
            {
                return;
            }

			GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>( DataTableName.GOD_TABLE );
			if(Instance.p_kWorld.p_uWorldID == godTable.ChallengeDungeonID)
            {
                return;
            }

            if (Instance.p_kWorld.p_eGameStateType == GameStateType.DUNGEON_OVER)
            {
                return;
            }
            //有死亡特效, 需要隐藏UI
            UISkillButton.p_bSkillButtonVisible = false;

            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
            InputMgr.Instance.Disable();
			UIDungeonCombat.p_bbIsHiteMonsterHP = true;

            //判断是否有复活次数
            if (Instance.p_kWorld.uReborn > 0)
            {
                if (Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
                {
                    SecretSpaceActivity secretSpaceActivity = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
                    if( secretSpaceActivity.m_bDungeonOver == false )
                        UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("RebornInActivity");
                }
                else
                {
                    //有复活次数
                    object[] kParameter = new object[3];
                    DungeonTable dungeonTable = Singleton<DataTableMgr>.Instance.GetDataTable<DungeonTable>(DataTableName.DUNGEON_TABLE);

                    // Row 1 of the current dungeon's data supplies the HP, attack and defence
                    // values shown in the Reborn window.
                    kParameter[0] = dungeonTable.GetDungeonData(Instance.p_kWorld.p_uWorldID, 1).HpPower;
                    kParameter[1] = dungeonTable.GetDungeonData(Instance.p_kWorld.p_uWorldID, 1).AtkPower;
                    kParameter[2] = dungeonTable.GetDungeonData(Instance.p_kWorld.p_uWorldID, 1).DefPower;

                    UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("Reborn", kParameter);
                    Instance.p_kWorld.uReborn--;
                }
            }
            else
            {
                if (Instance.p_kWorld.p_uWorldID == GlobalVars.SECRET_SPACE_ID)
                {
                    SecretSpaceActivity activity = Singleton<ActivityMgr>.Instance.GetActivity( ActivityID.SecretSpace ) as SecretSpaceActivity;
                    activity.DungeonOver();
                }
                else
                {
                    //没有复活次数
                    UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("DungeonFaild");
                }
            }
		}


		if (kEntity is Monster)
		{
			// Only EVIL monsters count. Kills are tallied per template property-set ID: the first
			// kill of an ID adds 0 and then increments it to 1.
			if (kEntity.p_eAllianceType == AllianceType.EVIL)
			{
				//封装怪物死亡逻辑事件
                UIMgr.instance.SendMessage<UIDungeonCombat>("UpdateKillCountLabel");
                Monster monster = kEntity as Monster;

                LogicEvent kMonsterDiedEvent = new LogicEvent();
                kMonsterDiedEvent.Type = LogicEventType.MonsterDied;
                kMonsterDiedEvent.PushArg(monster);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(kMonsterDiedEvent);

                uint monsterID = (uint)monster.p_kEntityTemplate.m_nPropertySetID;
                Dictionary<uint, uint> kKillMonster = RecordDungeonInfo.instance.CurrentDungeonKillMonsterIds;
                if (kKillMonster.ContainsKey(monsterID) == false)
                {
                    kKillMonster.Add(monsterID, 0);
                }
                kKillMonster[monsterID] += 1;
			}
		}
		else if (kEntity is MGMonster)
		{
		}
	}
  
    /// <summary>
    /// 收到玩家数据后的一些必要的初始化操作
    /// </summary>
    public void OnSelfPlayerDataInitialized()
    {
        // Needs the self player. The managers are initialized in this order, then ranking, combat
        // power, chat and activities; the mail list request is sent last.
        SelfPlayer.PlayerGemMgr.InitResonInfo();
        SelfPlayer.IMagicGhostMgr.OnPlayerDataInitialized();
        //家族
        SelfPlayer.IGuildMgr.OnPlayerDataInitialized();
         SelfPlayer.IDailyRewardMgr.OnPlayerDataInitialized();
        SelfPlayer.IOrnamentMgr.OnPlayerDataInitialized();
        SelfPlayer.PlayerDemonMgr.OnPlayerDataInitialized();
        SelfPlayer.IGainNoticeHelper.OnPlayerDataInitialized();
        SelfPlayer.IGodMgr.OnPlayerDataInitialized();
        
		RankingTitle.instance.Initialize();
        
        SelfPlayer.ICombatPowerSystemMgr.OnPlayerDataInitialized();

        ChatMgr.Instance.InitPlayerInfo();
        // 活动管理器
        ActivityMgr.Instance.OnSelfPlayerInitialized();
        MailboxMgr.Instance.SendMailListMsg();
    }
    /// <summary>
    /// 拾取
    /// </summary>
    /// <param name="entity"></param>
    public void OnPickItem(ItemEntity entity)
    {
        // The pickup sound plays for every item; only magic-ghost items are forwarded further.
        SoundManager.instance.PlayCategorySoundEffect("PickUp", null);

		if (entity.ItemEntityType == ItemEnityType.IET_MG)
		{
			SelfPlayer.IMagicGhostMgr.OnPickMG(entity);
		}
    }

    /// <summary>
    /// 返回主角玩家对象
    /// </summary>
    public Player SelfPlayer
    {
        get { return m_selfPlayer; }
    }

    #region Toolbar接口
    /// <summary>
    /// 重设游戏世界中的数据.
    /// </summary>
    public void ResetGameWorld(string name)
    {
        try
        {
            // Unused assets are freed, then Atlas, this object, Debug Console and ResourceManager
            // are marked to survive the level load. Any exception in these steps is caught and
            // logged only as a warning.
            Resources.UnloadUnusedAssets();

            DontDestroyOnLoad(GameObject.Find("Atlas"));
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(GameObject.Find("Debug Console"));
            DontDestroyOnLoad(GameObject.Find("ResourceManager"));

            Application.LoadLevel(name);
        }
        catch 
        {
            Debug.LogWarning("ResetGameWorld Warning");
        }
    }
    #endregion
    void OnEnable()
    {
        // Also called directly from waitforLogo to reset these flags.
        isInPause = false;
        isInFocus = false;
        isKeyInput = false;
    }
    private bool isInPause = false;
    private bool isInFocus = false;
    private bool isKeyInput = false;
    private int HomeCount;
    void OnApplicationPause()
    {
        // Pause and focus are handled only in CGameState. Whichever of the two events arrives
        // first sets its own flag. The next arrival of the other event clears all the flags and
        // returns, so in that case no further home-key handling runs.
        if (m_fsm == null || !(m_fsm.CUR_STATE is CGameState) )
        {
            return;
        }

        if (isInFocus)
        {
            isInPause = false;
            isInFocus = false;
            isKeyInput = false;

            return;
        }
        isInPause = true;
        // Records whether the on-screen keyboard was visible at pause time.
        isKeyInput = TouchScreenKeyboard.visible;

        HomeKeyMgr.Instance.RecordPauseTime();
        HomeKeyMgr.Instance.SetHomeKeyType(HomeKeyType.Pause);
        DebugConsole.Log("===========暂停游戏。" + TouchScreenKeyboard.visible);
    }
    void OnApplicationFocus()
    {
        if (m_fsm == null || !(m_fsm.CUR_STATE is CGameState))
        {
            return;
        }
        if (isInPause)
        {
            isInPause = false;
            isInFocus = false;
            isKeyInput = false;

            return;
        }

        isInFocus = true;
        DebugConsole.Log("===========恢复游戏。" + TouchScreenKeyboard.visible);
        // 切换回来的时候处理
        HomeKeyMgr.Instance.CheckHomeKeyType();
    }

    // 请求进入副本的原因是从主城进入副本还是从副本进入副本
    public enum RequestEnterDungeonType
    {
        TOWN_TO_DUNGEON     = 0,            // 从主城进入副本
        DUNGEON_TO_DUNGEON  = 1,            // 从副本进入副本
    }
}
