/*
 * Runs the character-creation scene for three player types. Start calls Init, which picks an
 * entity template per type and passes every resource those templates and the show-config events
 * need, plus the scene mesh and a GameConfig effect, to ResMgr as one bundle list. Its callback,
 * OnInitFinished, builds the scene, unloads that list, loads the random-name table and opens
 * UICreateRole. ShowScene activates the built objects and selects the fencer. Tick turns mouse
 * drags into swipes around a three-role ring, and OnSelectRole handles every selection change,
 * whether from a swipe or from a role's OnPickRole.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class DirectCreateRole
{
    // resources/Maps/BJ 目录下 CJ_01.zwres 文件
    public const string SCENEMESH = "Maps/BJ/CJ_01.zwres";
    #region  自定义场景中的角色
    /// <summary>
    /// Selectable roles by type, filled by InitCreateRoleScene and emptied by Release. Every lookup
    /// from a SelectRole back to its type scans this map, so a role not in it resolves to FENCER or
    /// uint.MaxValue, depending on the caller.
    /// </summary>
    private Dictionary<PlayerType, SelectRole> m_mapRole = new Dictionary<PlayerType, SelectRole>();
    /// <summary>
    /// One choose-screen template per type. Init adds each only once, and InitCreateRoleScene needs
    /// an entry for every type in the show config.
    /// </summary>
    private Dictionary<PlayerType, EntityTemplate> m_RoleEntityTemplateList = new Dictionary<PlayerType, EntityTemplate>();
    /// <summary>
    /// Bundle names requested by LoadRoleRes, kept so OnInitFinished can unload exactly that list
    /// once the scene is built.
    /// </summary>
    private List<string> m_listResource = new List<string>();
    #endregion
    public event Action<int> OnPickRole;
    public Dictionary<PlayerType, SelectRole> MapRole
    {
        get { return m_mapRole; }
    }
    #region 初始化与释放
    private SelectRole m_CurSelectedRole = null; //当前选中的SelectRole
    private SceneShowConfig m_ShowConfig;
    private GameObject m_RoleCamera;
    /// <summary>
    /// Mouse position at the last left-button press; Tick compares it with the release position to
    /// detect a drag.
    /// </summary>
    private Vector3 m_vDownPos;
    /// <summary>
    /// Only reads the create-role show config; nothing loads until Start.
    /// </summary>
    public DirectCreateRole()
    {
        RoleShowTable tRoleShowTable = Singleton<DataTableMgr>.Instance.GetDataTable<RoleShowTable>(DataTableName.ROLE_SHOW_TABLE);
        m_ShowConfig = tRoleShowTable.m_CreateRoleConfig;
    }

    /// <summary>
    /// The ContainsKey guards make a repeated call skip an Add that would throw for an existing
    /// key, so only the resource load repeats.
    /// </summary>
    private void Init()
    {

        EntityTemplateTable roleEntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

        if (!m_RoleEntityTemplateList.ContainsKey(PlayerType.ALCHEMIST))
        {
            m_RoleEntityTemplateList.Add(PlayerType.ALCHEMIST, roleEntityTemplateTable.GetEntityTemplate("Alchemist_Choose"));
        }
        if (!m_RoleEntityTemplateList.ContainsKey(PlayerType.ASSASSIN))
        {
            m_RoleEntityTemplateList.Add(PlayerType.ASSASSIN, roleEntityTemplateTable.GetEntityTemplate("Assassin_Choose"));
        }
        if (!m_RoleEntityTemplateList.ContainsKey(PlayerType.FENCER))
        {
            m_RoleEntityTemplateList.Add(PlayerType.FENCER, roleEntityTemplateTable.GetEntityTemplate("Fencer_Choose"));
        }

        LoadRoleRes();
    }

    /// <summary>
    /// Only horizontal movement beyond 50 pixels counts. A drag from x 300 to x 220 gives an offset
    /// of 80 with start greater than end, so OnToLeft runs; a drag of 30 pixels or a purely
    /// vertical one is ignored. Nothing happens until a role is selected.
    /// </summary>
    public void OnSlide(Vector3 vStartPos, Vector3 vEndPos)
    {
        if (null == m_CurSelectedRole)
        {
            return;
        }
        float xOffSet = vStartPos.x - vEndPos.x;
        if (Math.Abs(xOffSet) > 50)
        {
            if (vStartPos.x > vEndPos.x)
            {
                OnToLeft();
            }
            else
            {
                OnToRight();
            }
        }
    }

    /// <summary>
    /// Finds the current role's type by scanning the map, falling back to FENCER if it is absent,
    /// then selects its GetNextKey neighbour. OnToRight does the same with GetLastKey.
    /// </summary>
    private void OnToLeft() 
    {     
        PlayerType curType = PlayerType.FENCER;
        foreach (var item in m_mapRole)
        {
            if (item.Value == m_CurSelectedRole)
            {
                curType = item.Key;
                break;
            }
        }

        PlayerType nextType = GetNextKey(curType);        
        OnSelectRole(m_mapRole[nextType]);
    }

    private void OnToRight() 
    {
        PlayerType curType = PlayerType.FENCER;
        foreach (var item in m_mapRole)
        {
            if (item.Value == m_CurSelectedRole)
            {
                curType = item.Key;
                break;
            }
        }

        PlayerType lastType = GetLastKey(curType);
        OnSelectRole(m_mapRole[lastType]);
    }



    /// <summary>
    /// The forward ring runs FENCER to ASSASSIN to ALCHEMIST and back to FENCER; GetLastKey walks
    /// the same ring backwards. Any other type maps to itself.
    /// </summary>
    PlayerType GetNextKey(PlayerType playerType) 
    {
        if (playerType == PlayerType.ASSASSIN)
        {
            return PlayerType.ALCHEMIST;
        }
        else if (playerType == PlayerType.FENCER)
        {
            return PlayerType.ASSASSIN;
        }
        else if (playerType == PlayerType.ALCHEMIST)
        {
            return PlayerType.FENCER;
        }

        return playerType;
    }

    PlayerType GetLastKey(PlayerType playerType)
    {
        if (playerType == PlayerType.ASSASSIN)
        {
            return PlayerType.FENCER;
        }
        else if (playerType == PlayerType.FENCER)
        {
            return PlayerType.ALCHEMIST;
        }
        else if (playerType == PlayerType.ALCHEMIST)
        {
            return PlayerType.ASSASSIN;
        }

        return playerType;
    }

    /// <summary>
    /// Runs as the bundle-list callback. InitCreateRoleScene runs before the unload because it
    /// fetches the scene mesh bundle from ResMgr. The list is copied and cleared first, so
    /// m_listResource is empty afterwards.
    /// </summary>
    public void OnInitFinished()
    {
        InitCreateRoleScene();

        string[] res = new string[m_listResource.Count];
        m_listResource.CopyTo(res, 0);
        m_listResource.Clear();
        ResMgr.instance.UnLoadBundleList(res, false);

        Singleton<DataTableMgr>.Instance.InitDynamicTable<RandomNameTable>(DataTableName.RANDOM_NAME_TABLE, "DataTable/GameLogic/Client/RandomNameTable.zwres");
        UIMgr.instance.ShowUi<UICreateRole>();
    }
    public void Start()
    {
        Init();
    }

    /// <summary>
    /// A release counts as a swipe only when it differs from the press position and a ray from the
    /// UI camera hits nothing in layer-mask bit 8 within 100 units.
    /// </summary>
    public void Tick(float fElaps)
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_vDownPos = Input.mousePosition;
        }
        else if ( Input.GetMouseButtonUp(0) && !object.Equals(m_vDownPos, Input.mousePosition))
        {
            Ray ray = CameraMgr.instance.uiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit tRayhit;
            //射线与UI重合的时候 返回false
            if (!Physics.Raycast(ray, out tRayhit, 100, (1 << 8)))
            {
                OnSlide(m_vDownPos, Input.mousePosition);
            }
        }
    }

    public void Close()
    {
        Release();
    }

    /// <summary>
    /// Object.Destroy is deferred to the end of the frame, so childCount stays constant and the
    /// forward loops below reach every child. Roles are released and the map cleared first, so a
    /// later InitCreateRoleScene can add the same types again.
    /// </summary>
    private void Release()
    {
        foreach (var kv in m_mapRole)
        {
            kv.Value.Release();
        }
        m_mapRole.Clear();
        m_CurSelectedRole = null;

        //摄像机
        UnityEngine.Object.Destroy(m_RoleCamera);
        m_RoleCamera = null;
        
        Transform tPlayerTransform = GameClient.Transform.FindChild("Player");
        for (int i = 0; i < tPlayerTransform.childCount; i++)
        {
            UnityEngine.Object.Destroy(tPlayerTransform.GetChild(i).gameObject);
        }

        Transform tSceneTransform = GameClient.Transform.FindChild("Scene");
        for (int i = 0; i < tSceneTransform.childCount; i++)
        {
            Transform tTransform =tSceneTransform.GetChild(i);
            UnityEngine.Object.Destroy(tTransform.gameObject);
        }
                
    }
    //加载所需资源
    private void LoadRoleRes()
    {
        // Names are gathered as dictionary keys, so each appears at most once in the list built
        // below.
        Dictionary<string, AfterPrecacheOperateType> tempRes = new Dictionary<string, AfterPrecacheOperateType>();

        foreach (KeyValuePair<PlayerType, EntityTemplate> v in m_RoleEntityTemplateList)
        {
            v.Value.GetPrecacheResource(tempRes);
        }

        //读取动画表情舞台表演表 用于加载动画
        foreach (KeyValuePair<PlayerType, RoleShowConfig> v in m_ShowConfig.MapRoleShowConfig)
        {
            foreach (KeyValuePair<RoleShowState, ShowStateConfig> o in v.Value.MapRoleConfig)
            {
                foreach (KeyValuePair<float, List<SelectRole.RoleShowEvent>> s in o.Value.MapEvent)
                {
                    for(int i = 0; i < s.Value.Count;++i)
                    {
                        s.Value[i].GetResource(tempRes);
                    }
                }
            }
        }

        //角色选择场景所需资源
        string[] res = new string[tempRes.Keys.Count + 2];
        tempRes.Keys.CopyTo(res, 0);
        // The two fixed entries take the last slots: with 10 distinct names the array has 12
        // entries, the scene mesh at index 10 and the effect at index 11.
        res[res.Length - 2] = SCENEMESH;
        res[res.Length - 1] = GameConfig.EFFECT_JIAODI;
        m_listResource.AddRange(res);
        // ResMgr calls OnInitFinished once the list has loaded; m_listResource already holds the
        // same names for the later unload.
        ResMgr.instance.StartLoadBundleList(res, OnInitFinished);
    }

    /// <summary>
    /// Must follow InitCreateRoleScene, which leaves every object inactive and sets
    /// defaultSelectRole. When no role is selected yet, OnSelectRole takes its first-selection
    /// branch for the fencer.
    /// </summary>
    public void ShowScene()
    {
        for (int i = 0; i < SceneGO.Count; ++i)
        {
            SceneGO[i].gameObject.SetActive(true);
            if (SceneGO[i].GetComponent<SelectRole>())
            {
                SceneGO[i].GetComponent<SelectRole>().InitRoleData();
            }
        }

        OnSelectRole(defaultSelectRole);
    }

    /// <summary>
    /// Every object created for the scene (the scene instance, the role camera and each role
    /// model), deactivated together at the end of InitCreateRoleScene and activated by ShowScene.
    /// </summary>
    List<GameObject> SceneGO = new List<GameObject>();

    /// <summary>
    /// The FENCER role that ShowScene selects; it stays null if the show config has no FENCER
    /// entry.
    /// </summary>
    private SelectRole defaultSelectRole = null;
    /// <summary>
    /// Clearing SceneGO first keeps ShowScene from touching objects of an earlier build. Both
    /// directional lights are limited to culling-mask bit 9, the layer later given to every role
    /// model.
    /// </summary>
    private void InitCreateRoleScene()
    {
        SceneGO.Clear();

        GameObject Scene = UnityEngine.Object.Instantiate(ResMgr.instance.GetBundle(SCENEMESH).mainAsset) as GameObject;
        Transform tSceneNode = GameClient.Transform.FindChild("Scene");
        Scene.transform.parent = tSceneNode;
        SceneGO.Add(Scene);

        Transform LightTransform = TransformHelper.GetNode(Scene.transform, "Directional light_1");
        Light LightComponent =LightTransform.GetComponent<Light>();
        LightComponent.cullingMask = 1 << 9;
        LightComponent.color = new Color(0.086f, 0.211f, 0.964f);
        LightComponent.cullingMask = 1 << 9;
        LightTransform.localEulerAngles = new Vector3(39.2229f, 16.665f, 117.909f);
        LightTransform.localPosition = new Vector3(-4.984f, 2.243f, -0.7442f);
        Transform LightTransform2 = TransformHelper.GetNode(Scene.transform, "Directional light_2");
        Light LightComponent2 = LightTransform2.GetComponent<Light>();
        LightComponent2.cullingMask = 1 << 9;
        Scene.transform.localPosition = new Vector3(-0.95f, 0f, 1.5f);

        //召唤光效
        EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_JIAODI, false);

        Transform tCameraTransform = TransformHelper.GetNode(Scene.transform, "Camera");
        Camera tOriCamera = tCameraTransform.GetComponent<Camera>();

        m_RoleCamera = new GameObject("RoleCamera");
        Transform tParent = GameClient.Transform.FindChild("Camera");

        // The new camera only clears depth, and its depth is one below the UI camera's, so it
        // renders first and the UI draws over the role view. Its field of view is copied from the
        // camera inside the scene asset before DeleteCamera strips that camera's behaviours.
        var camera = m_RoleCamera.AddComponent<Camera>();
        camera.clearFlags = CameraClearFlags.Depth;
        camera.depth = CameraMgr.instance.uiCamera.depth - 1;
        camera.transform.parent = tParent;
        Vector3 oriLocalPosition = tCameraTransform.position;
        Vector3 oriLocalEulerAngles = tCameraTransform.eulerAngles;
        camera.transform.localPosition = new Vector3(-0.58f, 1.5f, -6);
        camera.transform.localEulerAngles = new Vector3(5, 0, 0);

        camera.fieldOfView = tOriCamera.fieldOfView;
        m_RoleCamera.gameObject.SetActive(false);
        SceneGO.Add(m_RoleCamera);
        DeleteCamera(tCameraTransform);
        Transform tPlayerNode = GameClient.Transform.FindChild("Player");
        // Builds one role per show-config type. A type without a template from Init makes the
        // indexer throw, and MapRole.Add throws if the type is already present, so Release must
        // run before a rebuild.
        foreach (KeyValuePair<PlayerType, RoleShowConfig> v in m_ShowConfig.MapRoleShowConfig)
        {
            foreach (KeyValuePair<RoleShowState, ShowStateConfig> o in v.Value.MapRoleConfig)
            {
                foreach (KeyValuePair<float, List<SelectRole.RoleShowEvent>> s in o.Value.MapEvent)
                {
                    for (int i = 0; i < s.Value.Count; ++i)
                    {
                        s.Value[i].InitResource();
                    }
                }
            }
            GameObject roleGameObject = null;
           
            AvatarDataTable avatarDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            EntityTemplate roleEntityTemplate = m_RoleEntityTemplateList[v.Key];
            List<uint> tRoleStyleIDList = roleEntityTemplate.m_aStyleComponentID;
            if (tRoleStyleIDList.Count > 0)
            {
                StyleGenerator tStyleGerneator = new StyleGenerator();
                roleGameObject = tStyleGerneator.GenerateStyleGameObject(roleEntityTemplate.m_sModelFile, tRoleStyleIDList);

            }

            SceneGO.Add(roleGameObject);
            roleGameObject.transform.parent = tPlayerNode;
            roleGameObject.transform.localPosition = Vector3.zero;
            roleGameObject.transform.localScale = Vector3.one;
            // NGUITools.SetLayer moves the whole model hierarchy to layer 9, matching the lights'
            // culling mask. Any camera inside the model is then stripped, so only the role camera
            // renders it.
            NGUITools.SetLayer(roleGameObject, 9);
            Transform tRoleCameraTransform = TransformHelper.GetNode(roleGameObject.transform, "Camera");
            DeleteCamera(tRoleCameraTransform);
            // A role picked through its OnPickRole event goes straight into OnSelectRole.
            SelectRole test = roleGameObject.AddComponent<SelectRole>();
            test.SetEntityTemplate(m_RoleEntityTemplateList[v.Key]);
            test.SetPlayerType(v.Key);
            test.SetShowConfig(m_ShowConfig.MapRoleShowConfig[v.Key]);
            test.OnPickRole += OnSelectRole;

            if (v.Key == PlayerType.FENCER)
            {
                defaultSelectRole = test;
            }

            MapRole.Add(v.Key, test);
        }
        // Everything stays hidden until ShowScene.
        for (int i = 0; i < SceneGO.Count; ++i)
        {
            SceneGO[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys every Behaviour on the transform, the Camera included, from last to first and
    /// immediately rather than at frame end. A null transform is ignored.
    /// </summary>
    void DeleteCamera(Transform camera)
    {
        if (camera != null)
        {
            Behaviour[] tCameraBehaviour = camera.GetComponents<Behaviour>();
            for (int i = tCameraBehaviour.Length - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(tCameraBehaviour[i]);
            }
        }
    }

    public void OnClick()
    {

    }

    /// <summary>
    /// True only when every role reports that it is selectable; an empty map gives true.
    /// </summary>
    public bool IsSelectable()
    {
        foreach (var kv in m_mapRole)
        {
            if (!kv.Value.IsSelectable())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The guard lets the first selection through even while some role is busy, but later changes
    /// wait until all roles are selectable. Reselecting the current role does nothing.
    /// </summary>
    public void OnSelectRole(SelectRole role)
    {
        if (!IsSelectable() && null != m_CurSelectedRole)
        {
            return;
        }
        if (m_CurSelectedRole == role)
        {
            return;
        }

        // TurnRounds runs before m_CurSelectedRole changes because it needs the old role to choose
        // the rotation direction.
        if (m_CurSelectedRole != null)
        {
            TurnRounds(role, m_CurSelectedRole);
        }

        // On the first selection there is no Unselect and no change sound.
        if (m_CurSelectedRole == null)
        {
            m_CurSelectedRole = role;
            m_CurSelectedRole.Select();
            //预发走上场的渐显开始的命令
            m_CurSelectedRole.OnTurnEnd(RoleShowState.Selecting);
        }
        else if (m_CurSelectedRole != null && role != m_CurSelectedRole)
        {
            m_CurSelectedRole.Unselect();
            m_CurSelectedRole = role;
            m_CurSelectedRole.Select();
            //转换角色声音
            SoundManager.instance.PlaySoundEffect("ChangeRole");
        }



        // The UI receives the type name; a role missing from MapRole falls back to FENCER.
        PlayerType roleType = PlayerType.FENCER;
        foreach (var item in MapRole)
        {
            if (item.Value == role)
            {
                roleType = item.Key;
                break;
            }
        }

        if (UIMgr.instance.IsOpen<UICreateRole>())
        {
            UIMgr.instance.SendMessage<UICreateRole, string>("BindRoleUI", roleType.ToString());
        }
    }

    /// <summary>
    /// Each role is sent to the current position of its ring neighbour. Going from FENCER to
    /// ALCHEMIST, GetNextOrLast is true, so ALCHEMIST takes FENCER's spot, FENCER takes ASSASSIN's
    /// and ASSASSIN takes ALCHEMIST's. This brings the new role to where the old one stood.
    /// </summary>
    public void TurnRounds(SelectRole curRole, SelectRole oldRole)
    {
        PlayerType curType = (PlayerType)(int)GetRoleTypeBySelectRole(curRole);
        PlayerType oldType = (PlayerType)(int)GetRoleTypeBySelectRole(oldRole);
        bool isNext = GetNextOrLast(curType, oldType);    
      
        foreach (var item in MapRole)
        {
            PlayerType type = isNext ? GetNextKey(item.Key) : GetLastKey(item.Key);
            var nextRolePos = MapRole[type].transform.localPosition;
            Vector3 turnRound = new Vector3(nextRolePos.x, nextRolePos.y, nextRolePos.z);
            item.Value.SetTurnData(turnRound);
        }
    }

    /// <summary>
    /// True when the new type is the GetLastKey neighbour of the old one (FENCER to ALCHEMIST,
    /// ALCHEMIST to ASSASSIN, ASSASSIN to FENCER), otherwise false. An old type outside the three
    /// gives true.
    /// </summary>
    public bool GetNextOrLast(PlayerType curType, PlayerType oldType) 
    {
        if (oldType == PlayerType.FENCER)
        {
            if (curType == PlayerType.ALCHEMIST)
            {
                return true;
            }
            return false;
        }
        else if (oldType == PlayerType.ALCHEMIST)
        {
            if (curType == PlayerType.ASSASSIN)
            {
                return true;
            }
            return false;
        }
        else if (oldType == PlayerType.ASSASSIN)
        {
            if (curType == PlayerType.FENCER)
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns uint.MaxValue when no role is selected.
    /// </summary>
    public uint GetCurSelectRoleType()
    {
        return GetRoleTypeBySelectRole(m_CurSelectedRole);
    }

    /// <summary>
    /// Scans MapRole linearly; uint.MaxValue means the role is not in the map.
    /// </summary>
    public uint GetRoleTypeBySelectRole(SelectRole selectRole)
    {
        foreach (var item in MapRole)
        {
            if (item.Value == selectRole)
            {
                return (uint)item.Key;
            }
        }
        return uint.MaxValue;
    }

    public void OnRoleShowStateChange(SelectRole selectRole, RoleShowState preRoleShowState, RoleShowState roleShowState)
    {
    }


    /// <summary>
    /// Requires m_RoleCamera, which exists from InitCreateRoleScene until Release. The CameraTrack
    /// component is reused between calls and cleared before new track data is set.
    /// </summary>
    public void PlayCameraAnim(uint uID)
    {
        CameraTrackTable cameraTrackTable = Singleton<DataTableMgr>.Instance.GetDataTable<CameraTrackTable>(DataTableName.CAMERA_TRACK_TABLE);
        CameraTrackData cameraTrackData = cameraTrackTable.GetCameraTrackData(uID);
        CameraTrack tCameraTrack = m_RoleCamera.GetComponent<CameraTrack>();
        if (tCameraTrack == null)
        {
            tCameraTrack = m_RoleCamera.AddComponent<CameraTrack>();
        }
        tCameraTrack.ClearData();
        tCameraTrack.SetCameraTrackData(cameraTrackData);
        tCameraTrack.OnPlayerFinished = OnPlayCameraTrackFinished;
    }

    /// <summary>
    /// Detaches the callback and clears the track, so the component is ready for the next
    /// PlayCameraAnim. Nothing happens if the camera has no CameraTrack.
    /// </summary>
    public void OnPlayCameraTrackFinished()
    {
        CameraTrack tCameraTrack = m_RoleCamera.GetComponent<CameraTrack>();
        if (null != tCameraTrack)
        {
            tCameraTrack.OnPlayerFinished = null;
            tCameraTrack.ClearData();
        }
    }
    #endregion
}
