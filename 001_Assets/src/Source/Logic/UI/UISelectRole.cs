/*
 * Builds the character selection screen and forwards its button actions to the client state
 * machine. On Awake it collects the account's role occupations and loads bundles for each
 * template's default parts, each role's worn gear and gem resonance effects, a ground effect and a
 * background scene. The load callback builds three slots, one per role or an empty placeholder,
 * and sets m_isRoleResLoadFinish. Update then lays the slots out once and hands them to a PickRole
 * component on the role camera. Picking a slot updates onselectRoleId, the channel state's
 * selected id, the level and name labels and each model's light. Deleting a role rebuilds the
 * slots from hidden template models kept in m_kNameGameObjectTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using vallerel;
using Object = UnityEngine.Object;
using GameConfig = AssemblyCSharp.GameConfig;

namespace AssemblyCSharp
{
    public partial class UISelectRole:UILogicBase
    {
        /// <summary>
        /// Bundle path of the background scene. It is loaded with the role bundles but left out of
        /// the release list, so its instance in m_bgGameObject outlives the unload, and OnDestroy
        /// destroys that instance.
        /// </summary>
        public const string SCENEBACKGROUND = "Maps/BJ/CJ_01.zwres";
        /// <summary>
        /// Keys are the distinct occupations among the account's roles. LoadRoleInfo adds them with
        /// null values so each template is preloaded once, even when two roles share an occupation.
        /// The load callback then stores the last generated model for each occupation.
        /// </summary>
        private Dictionary<PlayerType, GameObject> m_roleGameObjectDict = new Dictionary<PlayerType, GameObject>();
        private Transform m_exitTransform;

		private Transform m_startGameTransform;

		private Transform m_mainRoleLevelTransform;

		private Transform m_mainRoleNameTransform;

		private Transform m_createRoleButtonTransform;

		private Transform m_deleteRoleButtonTransform;

        /// <summary>
        /// Maps role name to a hidden generated model that acts as a template. BindRoleMesh clones
        /// from here after a deletion, so a role must have been generated during loading before it
        /// can be rebuilt. Two roles with the same name share one entry, because the indexer
        /// overwrites.
        /// </summary>
        private Dictionary<string, GameObject> m_kNameGameObjectTable = new Dictionary<string, GameObject>();

        /// <summary>
        /// Maps role id to the visible clone in a slot. After loading it holds three entries: real
        /// roles keyed by uRoleID, and empty slots keyed by a random number with a GameObject named
        /// "EmptyRole". The foreach order over it is used as the slot order.
        /// </summary>
        private Dictionary<ulong, GameObject> m_playerRoles = new Dictionary<ulong,GameObject>();

        /// <summary>
        /// 玩家角色模型
        /// </summary>
        GameObject[] roleObjs;

        /// <summary>
        /// 显示背景ground、烟雾、光效等
        /// </summary>
        private GameObject m_bgGameObject;

        /// <summary>
        /// Id of the selected role, with 0 meaning nothing is selected yet. OnPickedRole skips the
        /// change sound on the first pick because of this, and login refuses to proceed while the
        /// id is 0.
        /// </summary>
        public ulong onselectRoleId=0;

		private string m_lastPlayedRelaxName = string.Empty;

		private bool m_firstPlayed = true;

		/// <summary>
		/// Set at the end of the bundle-load callback. Update polls this flag to run
		/// InitPlayerAllRole once the models exist.
		/// </summary>
		private bool m_isRoleResLoadFinish = false;

        public static string assetUrl ="UI/UIChooseRole.zwres";

		/// <summary>
		/// Ensures the one-time layout in Update runs only once, even though the load flag stays
		/// true.
		/// </summary>
		private bool m_isMeshInited = false;

        /// <summary>
        /// Index into roleObjs of the picked slot. OnRoleTurnRoundFinished uses it to decide which
        /// animation gets the timed idle restart.
        /// </summary>
        private int m_nSelectedIndex;

        /// <summary>
        /// Loading starts as soon as the component wakes; the models appear later through Update.
        /// </summary>
        public void Awake()
        {
            LoadRoleInfo();
        }

		/// <summary>
		/// A field initializer runs when the component is created, so the string table must already
		/// be registered in the data table manager by then.
		/// </summary>
		private StringTable m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

		/// <summary>
		/// Mirrors mMoving of the picked role's PickRoleEffect. While it is false, Update refreshes
		/// the unselected-role UI every frame.
		/// </summary>
		private bool m_isSpining = true;

		private uint m_playedIdleTimes = 0;

        /// <summary>
        /// Finds the buttons under Camera/Anchor/Panel and subscribes their click handlers, which
        /// OnDestroy removes again. The camera branch is hidden until the role models are ready.
        /// </summary>
        public void Start()
        {
			Transform tranButtons = transform.FindChild("Camera/Anchor/Panel");
			m_exitTransform = tranButtons.FindChild("Button_Fanhui");
			m_startGameTransform =tranButtons.FindChild("Button_Kaishi");
			m_mainRoleLevelTransform = tranButtons.FindChild("Sprite_Dengjidi");
			m_mainRoleNameTransform = tranButtons.FindChild("Sprite_Mingzidi");
			m_createRoleButtonTransform = tranButtons.FindChild("Button_Chuagjian");
			m_deleteRoleButtonTransform = tranButtons.FindChild ("Button_Shanchu");

			UIEventListener.Get (m_exitTransform.gameObject).onClick += OnExitButtonClick;
			UIEventListener.Get (m_startGameTransform.gameObject).onClick += OnRoleLoginButtonClient;
			UIEventListener.Get (m_createRoleButtonTransform.gameObject).onClick += OnCreateRoleButtonClick;
			UIEventListener.Get (m_deleteRoleButtonTransform.gameObject).onClick += OnDeleteRoleButtonClick;

			// The load callback shows this again once the models are built, so the UI never
			// appears over empty slots.
			transform.FindChild ("Camera").gameObject.SetActive (false);

			// With no roles there is nothing to start or delete, so only create and exit stay
			// visible.
			if (Singleton<GameInfo>.Instance.RoleList == null || Singleton<GameInfo>.Instance.RoleList.Count <= 0) {
				m_startGameTransform.gameObject.SetActive(false);
				m_deleteRoleButtonTransform.gameObject.SetActive(false);
			}
        }

        /// <summary>
        /// Registers each distinct occupation, then starts loading resources for them.
        /// </summary>
        private void LoadRoleInfo()
        {
            List<BaseRoleInfo> lstRoleInfo = Singleton<GameInfo>.Instance.RoleList;
            for (int i = 0; i < lstRoleInfo.Count; i++)
            {
                // Roles that share an occupation collapse to one key. For example, two fencers and
                // one assassin give two keys.
                if (!m_roleGameObjectDict.ContainsKey((PlayerType)lstRoleInfo[i].uOccupation))
                {
                    m_roleGameObjectDict.Add((PlayerType)lstRoleInfo[i].uOccupation, null);
                }
            }

            LoadRoleRes();
        }
        /// <summary>
        /// Collects every bundle path the screen needs as keys of precacheResDict (the values are
        /// not read here), loads them together with the ground effect and background, and builds
        /// the models in the completion callback.
        /// </summary>
        private void LoadRoleRes()
        {
            EntityTemplateTable kEntityDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            List<EntityTemplate> kEntityTemplate = new List<EntityTemplate>();
            Dictionary<string, AfterPrecacheOperateType> precacheResDict = new Dictionary<string, AfterPrecacheOperateType>();
            foreach (KeyValuePair<PlayerType, GameObject> keyValuePair in m_roleGameObjectDict)
            {
                EntityTemplate kEntity = kEntityDataTable.GetPlayerTemplate(keyValuePair.Key);
                // Each template adds its default resources. Because this is a dictionary keyed by
                // path, a path shared by two templates is listed once.
                kEntity.GetPrecacheResource(precacheResDict);
                kEntityTemplate.Add(kEntity);
            } 
            
            //实际角色资源覆盖默认的资源
            AvatarDataTable kAvatarDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            GemResonTable KGemResonTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
            // Second pass, per role: adds the asset files of the gear the role wears and the
            // defaults it still needs.
            for (int i = 0; i < Singleton<GameInfo>.Instance.RoleList.Count; i++)
            {
                PlayerType kPlayerType = (PlayerType)Singleton<GameInfo>.Instance.RoleList[i].uOccupation;
                EntityTemplate kEntity = kEntityDataTable.GetPlayerTemplate(kPlayerType);
                BaseRoleInfo kRoleInfo = Singleton<GameInfo>.Instance.RoleList[i];
                List<GearType> kUsedGearType = new List<GearType>();
                foreach (EquipmentStrengthLv kEquipment in kRoleInfo.WearingEuipment)
                {
                    Item kItem = Singleton<ItemFactory>.Instance.GetItemTemplet(kEquipment.ItemID);
                    // Only items carrying an itemgearid attribute change the model's look; other
                    // worn items are ignored.
                    DynamicAttribute kAttribute = kItem.GetAttribute("itemgearid");
                    if (kAttribute != null)
                    {
                        uint uAvatarID = kAttribute.AttributeValue.AsUInt();
                        List<String> kList = kAvatarDataTable.GetGearAssets(uAvatarID);
                        if (kList == null)
                            continue;
                        foreach (string str in kList)
                        {
                            AvatarGearInfo kAvatarInfo = kAvatarDataTable.GetGearInfo(uAvatarID);
                            if (!kUsedGearType.Contains(kAvatarInfo.GearType))
                            {
                                kUsedGearType.Add(kAvatarInfo.GearType);
                            }
                            // Indexer assignment instead of Add, so a path already listed does not
                            // throw.
                            precacheResDict[str] = AfterPrecacheOperateType.DELETE;
                        }
                    }
                }
                // Defaults are loaded for gear types the worn items do not cover. For example, a
                // template with 4 style parts and a role wearing gear of 2 types gives 2 < 4, so
                // the defaults for the 2 uncovered types are added. When worn types reach the part
                // count, no defaults are loaded for this role.
                if (kUsedGearType.Count < kEntity.m_aStyleComponentID.Count)
                {
                    foreach (uint uAvatarId in kEntity.m_aStyleComponentID)
                    {
                        AvatarGearInfo kAvatarInfo = kAvatarDataTable.GetGearInfo(uAvatarId);
                        if (!kUsedGearType.Contains(kAvatarInfo.GearType))
                        {
                            List<String> kList = kAvatarDataTable.GetGearAssets(uAvatarId);
                            if (kList == null)
                                continue;
                            foreach (string str in kList)
                            {
                                precacheResDict[str] = AfterPrecacheOperateType.DELETE;
                            }
                        }
                    }
                }

                //预加载宝石共鸣特效
                uint uGemResonAvatarID = KGemResonTable.GetAvatarID(kRoleInfo.uStoneResonanceLevel);
                // An avatar id of 0 means this resonance level has no effect. Otherwise each of
                // its effect files is added once; ContainsKey guards against the duplicate key
                // that Add would throw on.
                if (uGemResonAvatarID != 0)
                {
                    AvatarGearInfo avatarInfo = kAvatarDataTable.GetGearInfo(uGemResonAvatarID);
                    for (int j = 0; j < avatarInfo.EffectList.Count; j++)
                    {
                        if (!precacheResDict.ContainsKey(avatarInfo.EffectList[j].File))
                        {
                            precacheResDict.Add(avatarInfo.EffectList[j].File, AfterPrecacheOperateType.DELETE);
                        }
                    }
                }
            }

            // Two extra slots at the end hold the ground effect and the background. For example,
            // 10 unique paths give an array of 12.
            string[] resList = new string[precacheResDict.Keys.Count + 2];
            precacheResDict.Keys.CopyTo(resList, 0);
            resList[resList.Length - 2] = GameConfig.EFFECT_JIAODI;
            resList[resList.Length - 1] = SCENEBACKGROUND;
            
            // Everything in this lambda runs as the completion callback of the bundle load, so all
            // model parts are available when StyleGenerator runs.
            ResMgr.instance.StartLoadBundleList(resList, () =>
            {
                // The background prefab is instantiated from the loaded bundle. Its embedded
                // camera is stripped and its lights are retuned below.
                m_bgGameObject = Instantiate(ResMgr.instance.GetBundle(SCENEBACKGROUND).mainAsset) as GameObject;
                EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_JIAODI, false);
                Transform kSceneTransform = GameClient.Transform.FindChild("Scene");
                Transform cameraTransform = TransformHelper.GetChild(m_bgGameObject.transform, "Camera");
                // Removes the scene's own camera behaviours so only the UI and role cameras
                // render.
                DeleteCamera(cameraTransform);

                Transform light1 = TransformHelper.GetNode(m_bgGameObject.transform, "Directional light_1");
                Light light_1 = light1.GetComponent<Light>();
                light_1.color = new Color(0.086f, 0.211f, 0.964f);
                // 512 is 1 << 9, so this light affects only layer 9, the layer NGUITools.SetLayer
                // puts the role models on further down.
                light_1.cullingMask = 512;
                light1.localEulerAngles = new Vector3(39.2229f, 16.665f, 117.909f);
                light1.localPosition = new Vector3(-4.984577f, 2.243004f, -0.7442867f);
                Transform light2 = TransformHelper.GetNode(m_bgGameObject.transform, "Directional light_2");
                Light light_2 = light2.GetComponent<Light>();
                light_2.cullingMask = 512;

                m_bgGameObject.transform.parent = kSceneTransform;
                m_bgGameObject.transform.localPosition = new Vector3(-.95f, 0, 1.5f);
                // Rebuilt from scratch here, because the slot count and order come only from this
                // loop.
                m_playerRoles.Clear();
                GodTable kGodTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);

                // Exactly three slots are built: roles past index 2 are ignored and missing ones
                // become placeholders.
                for (int i = 0; i < 3; i++)
                {
                    if (Singleton<GameInfo>.Instance.RoleList.Count > i)
                    {
                        PlayerType kPlayerType = (PlayerType)Singleton<GameInfo>.Instance.RoleList[i].uOccupation;
                        EntityTemplate kEntity = kEntityDataTable.GetPlayerTemplate(kPlayerType);
                        // Holds one part per gear type as (avatar id, flag). Later writes for the
                        // same type replace earlier ones, so the order is defaults (0), then worn
                        // gear (1), then resonance (-1). For example, a default helmet part is
                        // replaced by a worn helmet's avatar.
                        Dictionary<GearType, KeyValuePair<uint, int>> kGearID = new Dictionary<GearType, KeyValuePair<uint, int>>();

                        foreach (uint uAvatarId in kEntity.m_aStyleComponentID)
                        {
                            AvatarGearInfo avatarGear = kAvatarDataTable.GetGearInfo(uAvatarId);
                            kGearID[avatarGear.GearType] = new KeyValuePair<uint, int>(uAvatarId, 0);
                        }

                        BaseRoleInfo kRoleInfo = Singleton<GameInfo>.Instance.RoleList[i];
                        foreach (EquipmentStrengthLv kStrengthLV in kRoleInfo.WearingEuipment)
                        {
                            Item kItem = Singleton<ItemFactory>.Instance.GetItemTemplet(kStrengthLV.ItemID);

                            DynamicAttribute kAttribute = kItem.GetAttribute("itemgearid");
                            if (null == kAttribute )
                            {
                                continue;
                            }
                            uint uAvatarID = kAttribute.AttributeValue.AsUInt();
                            AvatarGearInfo kAvatarInfo = kAvatarDataTable.GetGearInfo(uAvatarID);
                            kGearID[kAvatarInfo.GearType] = new KeyValuePair<uint, int>(uAvatarID, 1);
                        }

                        //宝石共鸣特效
                        uint uGemResonAvatarID = KGemResonTable.GetAvatarID(kRoleInfo.uStoneResonanceLevel);
                        if (uGemResonAvatarID != 0)
                        {
                            AvatarGearInfo kAvatarInfo = kAvatarDataTable.GetGearInfo(uGemResonAvatarID);
                            kGearID[kAvatarInfo.GearType] = new KeyValuePair<uint, int>(uGemResonAvatarID, -1);
                        }

                        ulong ulRoleID = Singleton<GameInfo>.Instance.RoleList[i].uRoleID;
                        uint godRank = Singleton<GameInfo>.Instance.RoleList[i].uGodRank;
                        // Flattens the parts to avatar id → flag for StyleGenerator. Two gear
                        // types that resolve to the same avatar id keep only one entry.
                        Dictionary<uint, int> partID = new Dictionary<uint, int>();
                        foreach (var p in kGearID.Values)
                        {
                            partID[p.Key] = p.Value;
                        }
                        StyleGenerator skin = new StyleGenerator();
                        GameObject roleGameObject = skin.GenerateStyleGameObject(kEntity.m_sModelFile, partID);
                        // Both 0 and UInt32.MaxValue are treated as having no god rank, so no god
                        // effect is attached.
                        if (godRank != 0 && godRank != UInt32.MaxValue)
                        {
                            GodRankInfo info = kGodTable.GetGodRankInfo(godRank);
                            SetGodForEffect(roleGameObject, info);
                        }
                        
                        // The generated model stays hidden as a template for BindRoleMesh. Only
                        // its clone goes into m_playerRoles to be shown.
                        roleGameObject.SetActive(false);
                        NGUITools.SetLayer(roleGameObject, 9);
                        m_roleGameObjectDict[kPlayerType] = roleGameObject;
                        m_kNameGameObjectTable[kRoleInfo.strRoleName] = roleGameObject; 
                        m_playerRoles.Add(ulRoleID, (GameObject)Object.Instantiate(roleGameObject));
                    }
                    else
                    {
                        // Placeholder key: a random float cast to ulong, used only to give the
                        // empty slot its own dictionary key. The name "EmptyRole" is how later
                        // code recognizes the slot.
                        float random = UnityEngine.Random.Range(0, UInt32.MaxValue);
                        m_playerRoles.Add((ulong)random, new GameObject("EmptyRole"));
                    }
                }
                // Showing the camera now reveals the panel only after the models are ready.
                transform.FindChild("Camera").gameObject.SetActive(true);
                m_isRoleResLoadFinish = true;
                // The release list is the preloaded paths plus the ground effect, without the
                // background.
                string[] releaseList = new string[precacheResDict.Keys.Count + 1];
                precacheResDict.Keys.CopyTo(releaseList, 0);
                releaseList[releaseList.Length - 1] = GameConfig.EFFECT_JIAODI;
                ResMgr.instance.UnLoadBundleList(releaseList, false);
            });
        }

        /// <summary>
        /// Removes every Behaviour (such as Camera) from the given transform, last to first, and
        /// leaves the GameObject itself. A null transform is ignored.
        /// </summary>
        private void DeleteCamera(Transform camera)
        {
            if (camera != null)
            {
                Behaviour[] components = camera.GetComponents<Behaviour>();
                for (int i = (components.Length - 1); i >= 0; i--)
                {
                    DestroyImmediate(components[i]);
                }
            }
        }

		/// <summary>
		/// The limit of 3 matches the three slots. Creation is only requested when the current FSM
		/// state is CChannelConnectedState, while the sound plays in every non-full case.
		/// </summary>
		private void OnCreateRoleButtonClick(GameObject btnCreateRole)
		{
			StringTable kStringTable=Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			if(Singleton<GameInfo>.Instance.RoleList.Count>=3)
			{
				UIMgr.instance.CallAlertWindow(kStringTable.GetString("ROLE_FULL"));
				return;
			}

			CChannelConnectedState kConnectedChannelState=GameClient.Instance.ClientFSM.CUR_STATE as CChannelConnectedState;
			if(kConnectedChannelState!=null)
			{
				kConnectedChannelState.CreateRole();
			}
            SoundManager.instance.PlaySoundEffect("IntoSound");
		}

        /// <summary>
        /// Plays a warning and asks for confirmation. Confirm deletes onselectRoleId through the
        /// channel state, and cancel only closes the alert.
        /// </summary>
        private void OnDeleteRoleButtonClick(GameObject btnDeleteRole)
        {
            SoundManager.instance.PlaySoundEffect("Warning");
            //弹窗口提示玩家是否真的要删除角色
            StringTable kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            UIMgr.instance.CallAlertWindow(kStringTable.GetString("COMFIRM_DELETE_ROLE"), new System.Action(() =>
            {
                // The id is read when confirm is pressed, not when the dialog opened.
                ulong selRole = onselectRoleId;
                CChannelConnectedState CurState = GameClient.Instance.ClientFSM.CUR_STATE as CChannelConnectedState;
                CurState.DeleteRole(selRole);
            }), new System.Action(() =>
            {
                UIMgr.instance.CloseUi<UIAlertWindow>();
            }));

        }

        /// <summary>
        /// 实例化所有角色
        /// </summary>
        private void InitPlayerAllRole()
        {
			// Runs once from Update after loading. m_playerRoles is filled by the load callback,
			// so an empty dictionary means there is nothing to lay out.
			if(m_playerRoles.Count<=0)
			{
				return;
			}

            GameObject rendererQuad = null;
            Camera cameraRoleTypeDot = null;
            // If a RoleCamera already exists it is reused, and cameraRoleTypeDot stays null;
            // SetLookAtCamera then gives the billboards a null camera.
            Transform roleCamera = GameClient.Transform.FindChild("Camera/RoleCamera");
            if (roleCamera != null)
            {
                rendererQuad = roleCamera.gameObject;
            }
            else
            {
                Transform cameraSelectRole = GameClient.Transform.FindChild("Camera");
                rendererQuad = new GameObject("RoleCamera");
                {
                    cameraRoleTypeDot = rendererQuad.AddComponent<Camera>();
                    cameraRoleTypeDot.clearFlags = CameraClearFlags.Depth;
                    // One step below the UI camera depth, so the role camera renders before the
                    // UI. Depth-only clearing keeps what is already drawn behind the models.
                    cameraRoleTypeDot.depth = CameraMgr.instance.uiCamera.depth - 1f;
                    cameraRoleTypeDot.fieldOfView = 30f;
                    cameraRoleTypeDot.transform.parent = cameraSelectRole;
                    cameraRoleTypeDot.transform.localPosition = new Vector3(-.58f, 1.5f, -6f);
                    cameraRoleTypeDot.transform.localEulerAngles = new Vector3(5f, 0f, 0f);
                }
            }

            roleObjs = new GameObject[m_playerRoles.Count];
            Transform playerSlot = GameClient.Transform.FindChild("Player");
            ulong uLastPlayerID = Singleton<GameInfo>.Instance.LastRoleId;

            //角色模型
            int iIndex = 0;
            // Slot layout: slot 0 keeps its position, and slots 1 and 2 get fixed offsets.
            // Assigning transform.parent afterwards keeps the world position, so these offsets
            // apply in the coordinates the clone has before it is reparented.
            foreach (KeyValuePair<ulong, GameObject> keyValue in m_playerRoles)
            {
                keyValue.Value.AddComponent<PickRoleEffect>();
                roleObjs[iIndex] = keyValue.Value;
                if (iIndex == 1)
                { 
                    keyValue.Value.transform.localPosition = new Vector3(-1, 0.08f, 1.35f);
                }
                else if (iIndex == 2)
                { 
                    keyValue.Value.transform.localPosition = new Vector3(1.7f, 0, 1.6f);
                }
                keyValue.Value.transform.parent = playerSlot;
				keyValue.Value.SetActive(true);
				// Placeholders get no animation, collider, effect or lighting.
				if(keyValue.Value.name != "EmptyRole")
				{
                    Animation kRoleAnimation = keyValue.Value.GetComponentInChildren<Animation>();
                    // Every real model's Animation must contain an "idle_s" clip, since the
                    // indexer result is used without a check.
                    kRoleAnimation["idle_s"].wrapMode = WrapMode.Loop;
                    kRoleAnimation.Play("idle_s");

                    EntityTemplate kTemplate = GetEntityTemplateByRoleID(keyValue.Key);
                    Transform tranBip01 = TransformHelper.GetNode(keyValue.Value.transform, "Bip01");
                    Vector3 kColliderSize = kTemplate.m_kColliderSize;
                    // An invisible trigger cube under Bip01, sized by the template's collider
                    // size, gives PickRole something to hit. Its renderer is disabled, so the
                    // tinted additive material shows only if rendering is turned back on.
                    GameObject objCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    objCube.name = "CubeCollider";
                    objCube.transform.parent = tranBip01;
                    objCube.transform.eulerAngles = Vector3.zero;
                    objCube.transform.localScale = kColliderSize;
                    objCube.transform.localPosition = new Vector3(0, 0, 0);
                    
                    Renderer kRenderer = objCube.GetComponent<Renderer>();
                    kRenderer.material.shader = Shader.Find("Particles/Additive");
                    kRenderer.material.SetColor("_TintColor", new Color(0.0f, 0.30f, 0.0f, 0.1f));
                    kRenderer.enabled = false;
                    objCube.AddComponent<Rigidbody>();
                    objCube.rigidbody.useGravity = false;
                    objCube.collider.isTrigger = true;

					// Attaches the looping ground effect to the model's first child node.
					EffectManager.instance.PlayEffect(keyValue.Value.transform.GetChild(0).gameObject, GameConfig.EFFECT_JIAODI, true, -1f, false, .5f, Vector3.zero, EffectManager.EffectMode.EM_NODE, keyValue.Value.transform.GetChild(0).name, Vector3.zero);

                    SetLookAtCamera(keyValue.Value, cameraRoleTypeDot);

                    Transform tranChild = tranBip01.parent;
					Renderer[] renderers=tranChild.GetComponentsInChildren<Renderer>();
					for(int i=0;i<renderers.Length;i++)
					{
						// Only materials that expose _IlluminFactor are brightened; the null check
						// skips renderers without a material.
						if (null != renderers [i].material && renderers [i].material.HasProperty("_IlluminFactor"))
						{
							renderers [i].material.SetFloat ("_IlluminFactor", 0.7f);
						}
					}
				}
                // The GameObject name becomes the dictionary key, so OnPickedRole can parse the
                // role id back with UInt64.Parse. This rename happens after the "EmptyRole" check,
                // so placeholders also end up with a numeric name.
                keyValue.Value.name = keyValue.Key.ToString();
                keyValue.Value.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                iIndex++;
            }

            // PickRole is added once and wired to the pick and turn callbacks. Slot 0 is then
            // selected and the idle animations are started.
            if (rendererQuad.GetComponent<PickRole>() == null)
            {
                PickRole pickRole = rendererQuad.AddComponent<PickRole>();
                pickRole.RoleObjs = roleObjs;
                pickRole.OnPickRole += OnPickedRole;
                pickRole.OnRoleTurnRoundFinished += OnRoleTurnRoundFinished;
            }
            OnPickedRole(0);
            OnRoleTurnRoundFinished();
        }

        /// <summary>
        /// Points every Billboard under the model at the given camera.
        /// </summary>
        public void SetLookAtCamera(GameObject playerGameObject, Camera camera)
        {
            Billboard[] bilBoards = playerGameObject.GetComponentsInChildren<Billboard>();
            foreach (Billboard billBoard in bilBoards)
            {
                billBoard.cameraToLookAt = camera;
            }
        }

        /// <summary>
        /// Linear search of RoleList by id. It returns null when no role matches, as with a
        /// placeholder key.
        /// </summary>
        private EntityTemplate GetEntityTemplateByRoleID(ulong uRoleID)
        {
            EntityTemplateTable kEntityDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate kTemplate = null;
            for (int i = 0; i < Singleton<GameInfo>.Instance.RoleList.Count;i++)
            {
                if (uRoleID == Singleton<GameInfo>.Instance.RoleList[i].uRoleID)
                {
                    PlayerType kPlayerType = (PlayerType)Singleton<GameInfo>.Instance.RoleList[i].uOccupation;
                    kTemplate = kEntityDataTable.GetPlayerTemplate(kPlayerType);
                    break;
                }
            }
            return kTemplate;
        }
        /// <summary>
        /// Marks the slot as picked and parses its name into a role id. Re-picking the current role
        /// returns after setting the flag, without updating anything else.
        /// </summary>
        private void OnPickedRole(int roleIndex)
        {
            string name = roleObjs[roleIndex].name;
            roleObjs[roleIndex].GetComponent<PickRoleEffect>().picked = true;
            ulong id = System.UInt64.Parse(name);
            if (onselectRoleId == id)
                return;
			// Only a change from an existing selection plays the sound; the first pick, from 0, is
			// silent.
			if(onselectRoleId!=0) {
                SoundManager.instance.PlaySoundEffect("ChangeRole");
			}
			onselectRoleId=id;
			CChannelConnectedState kState=GameClient.Instance.ClientFSM.CUR_STATE as CChannelConnectedState;
			if (kState != null)
			{
				kState.SelectRoleID = onselectRoleId;
			}

            m_nSelectedIndex = roleIndex;
            for (int i = 0; i < roleObjs.Length; i++)
            {
                // Only models with a child named "Light" take part. The picked slot's light is
                // switched on and all others off.
                if (roleObjs[i].transform.FindChild("Light") != null)
                {
                    Light objLigth = roleObjs[i].transform.FindChild("Light").GetComponent<Light>();
                    Animation kRoleAnimation = roleObjs[i].transform.GetComponentInChildren<Animation>();
                    objLigth.gameObject.SetActive(i == roleIndex);
                }
            }
			// Fills the level and name labels, then refreshes the unselected roles.
			BindRoleUI(onselectRoleId);
			BindUnSelectRoleUI();

        }

        /// <summary>
        /// The picked model queues its idle and arms a timer of one idle clip length, which Update
        /// uses to queue the idle again. Each other model waits in a coroutine until its current
        /// animation ends.
        /// </summary>
        public void OnRoleTurnRoundFinished()
        {
            for (int i = 0; i < roleObjs.Length; i++)
            {
                Animation roleAnimator = roleObjs[i].GetComponentInChildren<Animation>();
                if (null == roleAnimator)
                    continue;
                if (i == m_nSelectedIndex)
                {
                    roleAnimator["idle_s"].wrapMode = WrapMode.Loop;
                    roleAnimator.CrossFadeQueued("idle_s", 1.5f);
                    m_fWaitAnimTime = roleAnimator["idle_s"].length;
                    m_animPlayRelax = roleAnimator;
                }
                else
                {
                    StartCoroutine(PlayIdle(roleAnimator));
                }
            }
        }
        /// <summary>
        /// Checks once per frame until the animation stops playing or the component is destroyed,
        /// then crossfades into looping idle.
        /// </summary>
        private IEnumerator PlayIdle(Animation animationComponent)
        {
            while (animationComponent != null && animationComponent.isPlaying)
            {
                yield return 1;
            }
            
            if (animationComponent != null)
            {
                
                AnimationState animationState = animationComponent["idle_s"];
                
                animationState.wrapMode = WrapMode.Loop;
                animationComponent.CrossFadeQueued("idle_s", 1.5f);
            }
        }

        /// <summary>
        /// 删除模型之后重新绑定模型
        /// </summary>
        private void BindRoleMesh()
        {

            //实例化角色
            m_playerRoles.Clear();
            // Rebuilds all three slots from GameInfo.RoleList using the cached templates. This is
            // the path used after a deletion, so the list must already reflect the change.
            for (int i = 0; i < 3; i++)
            {
                if(Singleton<GameInfo>.Instance.RoleList.Count > i)
				{
					PlayerType kPlayerType=(PlayerType)Singleton<GameInfo>.Instance.RoleList[i].uOccupation;
					ulong ulRoleID=Singleton<GameInfo>.Instance.RoleList[i].uRoleID;
					// The role name must be a key from loading; a role generated later would throw
					// KeyNotFoundException here.
					GameObject roleGameObject=m_kNameGameObjectTable[Singleton<GameInfo>.Instance.RoleList[i].strRoleName];
					m_playerRoles.Add(ulRoleID , (GameObject)Object.Instantiate(roleGameObject));
				} else {
					float random = UnityEngine.Random.Range(0, UInt32.MaxValue);
					m_playerRoles.Add((ulong)random, new GameObject("EmptyRole"));
				}
            }

            roleObjs = new GameObject[m_playerRoles.Count];

            Transform playerSlot = GameClient.Transform.FindChild("Player");

            // Clears the old slot objects. Destroy is deferred until the end of the frame, so
            // childCount stays stable while this loop runs.
            for (int i = 0; i < playerSlot.childCount; i++)
            {
                Object.Destroy(playerSlot.GetChild(i).gameObject);
            }


            ulong uLastPlayerID = Singleton<GameInfo>.Instance.LastRoleId;

            //角色模型
            int iIndex = 0;
            foreach (KeyValuePair<ulong, GameObject> keyValue in m_playerRoles)
            {
                PickRoleEffect pre = keyValue.Value.AddComponent<PickRoleEffect>();
                pre.Picked = false;
                roleObjs[iIndex] = keyValue.Value;
                if (iIndex == 1)
                {
                    keyValue.Value.transform.localPosition = new Vector3(-1, 0.08f, 1.35f);
                }

                if (iIndex == 2)
                {
                    keyValue.Value.transform.localPosition = new Vector3(1.7f, 0, 1.6f);
                }

                keyValue.Value.transform.parent = playerSlot;
				keyValue.Value.SetActive(true);
				if(keyValue.Value.name != "EmptyRole")
				{
				    Animation roleAnimator = keyValue.Value.GetComponentInChildren<Animation>();
					// Runs on GameClient, so the coroutine does not depend on this UI's lifetime.
					GameClient.Instance.StartCoroutine(PlayerRelaxAnimation(roleAnimator, "idle_s", "idle_s"));
                    Transform tranBip01 = TransformHelper.GetNode(keyValue.Value.transform, "Bip01");
					EffectManager.instance.PlayEffect(keyValue.Value.transform.GetChild(0).gameObject, GameConfig.EFFECT_JIAODI, true, -1f, false, .5f, Vector3.zero, EffectManager.EffectMode.EM_NODE, keyValue.Value.transform.GetChild(0).name, Vector3.zero);
					
					Transform tranChild = tranBip01.parent;
					Renderer[] renderers=tranChild.GetComponentsInChildren<Renderer>();
					for(int i=0;i<renderers.Length;i++)
					{
						if (null != renderers [i].material && renderers [i].material.HasProperty("_IlluminFactor"))
						{
							renderers [i].material.SetFloat ("_IlluminFactor", 0.7f);
						}
					}	
				}
                keyValue.Value.name = keyValue.Key.ToString();
                keyValue.Value.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
                iIndex++;
            }

            // Reuses the PickRole created in InitPlayerAllRole, so the RoleCamera must already
            // exist. PickRole is given the new slot array.
            PickRole camera = GameClient.Transform.FindChild("Camera/RoleCamera").GetComponent<PickRole>();
            camera.RoleObjs = roleObjs;
            // Selects the first slot whose local x is exactly 0 and syncs PickRole's index with
            // it. If no slot matches, the selection is left as it was.
            for (int i = 0; i < 3; i++)
            {
                GameObject roleObj = roleObjs[i];

                if (roleObj.transform.localPosition.x == 0)
                {
                    OnPickedRole(i);
                    camera.mPickedRole = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Sets the loop clip to wrap and plays it immediately. A null animation ends the coroutine
        /// at once.
        /// </summary>
        private IEnumerator PlayerRelaxAnimation(Animation animationComponent, string strOnceName, String strLoopName)
        {
            if (null == animationComponent)
            {
                yield break;
            }

            animationComponent[strLoopName].wrapMode = WrapMode.Loop;
            
            animationComponent.Play(strLoopName);
        }

        /// <summary>
        /// Ignores ids that are not shown. The rebuild reads GameInfo.RoleList, not m_playerRoles,
        /// so the deleted role must already be gone from that list for it to disappear.
        /// </summary>
        public void DeleteRoleFromUI(ulong roleId)
        {
            if (m_playerRoles.ContainsKey(roleId))
            {
                m_playerRoles.Remove(roleId);
                BindRoleMesh();
                BindUnSelectRoleUI();
            }
        }

        /// <summary>
        /// 删除角色模型
        /// </summary>
        /// <param name="deletedRoleId"></param>
        public void DeleteRoleMesh(ulong deletedRoleId)
        {
            // Destroys the children of the slot's clone and keeps its empty root in place;
            // IsRoleGameobjectAvaliable then reports false for it.
            if (m_playerRoles.ContainsKey(deletedRoleId))
            {
                GameObject playerObj = m_playerRoles[deletedRoleId];
                for (int i = 0; i < playerObj.transform.childCount; i++)
                {
                        GameObject.Destroy(playerObj.transform.GetChild(i).gameObject);
                }
                BindUnSelectRoleUI();
            }
        }
        /// <summary>
        /// Seconds left before the picked role's idle is queued again; set from the clip length in
        /// OnRoleTurnRoundFinished.
        /// </summary>
        private float m_fWaitAnimTime = 0;
        private Animation m_animPlayRelax = null;
        public void Update()
        {
            // One-time setup once the models exist: lays out the slots, registers this UI with the
            // UI manager and turns off the manager's own control.
            if (m_isRoleResLoadFinish && !m_isMeshInited)
            {
                InitPlayerAllRole();
                ChangeUi(typeof(UISelectRole));
                BeginUi(gameObject);
                UIMgr.instance.IsMyControl = false;
                UIMgr.instance.SetCenterFlower(false);
                m_isMeshInited = true;
            }
            // Counts down with BtDateTime.DeltaTime and fires once when the timer crosses zero.
            // For example, a 2-second clip at about 60 frames per second fires after roughly 120
            // frames.
            if (m_fWaitAnimTime > 0f)
            {
                m_fWaitAnimTime -= BtDateTime.DeltaTime;
                if (m_fWaitAnimTime <= 0f && null != m_animPlayRelax)
                {
                    m_animPlayRelax["idle_s"].wrapMode = WrapMode.Loop;
                    m_animPlayRelax.CrossFadeQueued("idle_s", 1.5f);

                }

            }
            // Polled every frame: the picked slot index from PickRole selects the effect whose
            // mMoving flag drives m_isSpining.
            if (0 < Singleton<GameInfo>.Instance.RoleList.Count && null != GameClient.Transform.FindChild("Camera/RoleCamera"))
            {

                PickRole kPickRole = GameClient.Transform.FindChild("Camera/RoleCamera").GetComponent<PickRole>();
                PickRoleEffect kRoleEffect = roleObjs[kPickRole.mPickedRole].GetComponent<PickRoleEffect>();
                m_isSpining = kRoleEffect.mMoving;
            }
            // While the picked model is not turning, the unselected-role UI is refreshed each
            // frame.
            if (!m_isSpining)
            {
                BindUnSelectRoleUI();
            }
        }
        /// <summary>
        /// Writes the role's level and name into the label children. Ids with no matching role,
        /// such as placeholders, leave the labels unchanged.
        /// </summary>
        private void BindRoleUI(ulong roleId)
        {
			BaseRoleInfo kRoleInfo = Singleton<GameInfo>.Instance.RoleList.Find(role => { return role.uRoleID == roleId;});
			if (kRoleInfo != null) {
				UILabel lblLevel = m_mainRoleLevelTransform.FindChild("Label").GetComponent<UILabel>();
				lblLevel.text = kRoleInfo.uLevel.ToString();
				UILabel lblName = m_mainRoleNameTransform.FindChild("Label").GetComponent<UILabel>();
				lblName.text = kRoleInfo.strRoleName;
			}
        }
        /// <summary>
        /// For each slot other than the selected one, looks up its role and picks the localized
        /// occupation name. Placeholders and occupations outside the three cases give an empty
        /// string.
        /// </summary>
        private void BindUnSelectRoleUI()
        {
            StringTable stringTableDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            foreach (KeyValuePair<ulong, GameObject> pair in m_playerRoles)
            {
                if (pair.Key == onselectRoleId)
                    continue;
                BaseRoleInfo kRoleInfo = Singleton<GameInfo>.Instance.RoleList.Find(role => { return role.uRoleID == pair.Key; });
                if (kRoleInfo != null)
                {
                    string strRoleType = string.Empty;
                    switch ((PlayerType)kRoleInfo.uOccupation)
                    {

                        case PlayerType.ALCHEMIST:
                            strRoleType = stringTableDataTable.GetString(LocalStringIndex.STR_GLOBAL_OCCUPATION_SHUSHI);
                            break;
                        case PlayerType.ASSASSIN:
                            strRoleType = stringTableDataTable.GetString(LocalStringIndex.STR_GLOBAL_OCCUPATION_CIKE);
                            break;
                        case PlayerType.FENCER:
                            strRoleType = stringTableDataTable.GetString(LocalStringIndex.STR_GLOBAL_OCCUPATION_JIANSHI);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes this UI before returning the client to the login state.
        /// </summary>
        private void OnExitButtonClick(GameObject btnExit)
        {
            UIMgr.instance.CloseUi<UISelectRole>();
            GameClient.Instance.GotoState(ClientState.Login);
            SoundManager.instance.PlaySoundEffect("ReturnButtonSound");
        }

		/// <summary>
		/// Lets the login request be sent only once per instance. Every later click is ignored,
		/// including after a state error or an empty selection.
		/// </summary>
		private bool m_FirstTime=true;

        private void OnRoleLoginButtonClient(GameObject btnRoleLogin)
        {
            if (m_FirstTime)
            {
                m_FirstTime = false;
                var CurState = GameClient.Instance.ClientFSM.CUR_STATE;
                // Login is only valid in the Channel state; otherwise the user is alerted and sent
                // back to login.
                if (CurState.STATE != (long)ClientState.Channel)
                {
                    //State 状态错误
                    UIMgr.instance.CallAlertWindow(m_stringTable.GetString("CLIENTSTATEERROR"));
                    GameClient.Instance.GotoState(ClientState.Login);
                    return;
                }

                if (onselectRoleId == 0)
                {
                    Debug.LogWarning("无角色");
                    return;
                }
                var ConnectedState = CurState as CChannelConnectedState;

                ConnectedState.RoleLogin(onselectRoleId);
                SoundManager.instance.PlaySoundEffect("IntoSound");
            }
        }

        /// <summary>
        /// Returns true while the model still has children; DeleteRoleMesh empties them.
        /// </summary>
        private bool IsRoleGameobjectAvaliable(GameObject roleGameObject)
        {
            return roleGameObject.transform.childCount > 0;
        }

        /// <summary>
        /// Unsubscribes the buttons, then destroys the role camera (and its PickRole), the slot
        /// clones, the hidden templates and the background.
        /// </summary>
        public void OnDestroy()
        {
			UIEventListener.Get (m_exitTransform.gameObject).onClick -= OnExitButtonClick;
			UIEventListener.Get (m_startGameTransform.gameObject).onClick -= OnRoleLoginButtonClient;
			UIEventListener.Get (m_createRoleButtonTransform.gameObject).onClick -= OnCreateRoleButtonClick;
			UIEventListener.Get (m_deleteRoleButtonTransform.gameObject).onClick -= OnDeleteRoleButtonClick;

            Transform kTramform = GameClient.Transform.FindChild("Camera/RoleCamera");
            if (kTramform != null)
            {
                GameObject.Destroy(kTramform.gameObject);
            }
            for (int i = 0; i < roleObjs.Length; i++)
            {
                Destroy(roleObjs[i]);
            }

            foreach (KeyValuePair<string, GameObject> pair in m_kNameGameObjectTable)
            {
                Destroy(pair.Value);
            }
            Object.DestroyImmediate(m_bgGameObject);
            m_bgGameObject = null;

        }
    }
}
