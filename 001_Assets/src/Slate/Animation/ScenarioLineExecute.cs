/*
 * Carries out scenario directives on one shared instance: moving, placing, spawning and removing
 * entities found by unique name, and steering the camera, UI, dialogue, novice-guide effects,
 * sound and time scale. It also registers waits on the scenario timeline. Directives that take a
 * DirectiveOverTimeKey callback call it once their action ends: after an estimated travel time, a
 * sequence or move event, a dialogue, or the placing of a spawned entity. GetEntity and GetPlace
 * resolve names and positions for most directives. The guide effects that SetGuideUI loads persist
 * in fields, so once a field is set, later calls toggle that object instead of loading it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{    
    public class ScenarioLineExecute
    {
        /// <summary>
        /// Every caller uses this instance, so the flag and cached effect fields below are shared
        /// across all scenarios.
        /// </summary>
        public static ScenarioLineExecute Instance = new ScenarioLineExecute();
        private const string END_SCENE_ID = "%EndSceneID%";
       
        /// <summary>
        /// Set to true by PauseAI and back to false by ResumeAI, alongside the world's own AI
        /// pause.
        /// </summary>
        public bool m_IsPlaying;
        /// <summary>
        /// Novice-guide effect objects loaded on demand by SetGuideUI and kept for reuse; null
        /// means not yet loaded.
        /// </summary>
        private GameObject m_kDungeonShou;
        private GameObject m_kSkillShou;
        private GameObject m_kSkillEffectOne;
        private GameObject m_kSkillEffectTwo;

        public void PauseAI()
        {
            m_IsPlaying = true;
            GameClient.Instance.p_kWorld.PauseAI();
        }

        public void ResumeAI()
        {
            m_IsPlaying = false;
            GameClient.Instance.p_kWorld.ResumeAI();
        }

        /// <summary>
        /// The controller gets an empty completion callback, so the end of the move is estimated as
        /// flat distance divided by move speed. For example, a walk from (0,?,0) to (3,?,4) at
        /// speed 2.5 covers a distance of 5 and fires the callback after 2 seconds. If the entity
        /// is missing or is not a Performer, nothing moves and the callback is never called.
        /// </summary>
        public void MoveEntityToPlace(string UniqueName, string ReferenceUniqueName, float X, float Z, System.Action DirectiveOverTimeKey)
        {
            Entity kEntity = GetEntity(UniqueName);
            Vector3 kTargetPlace = GetPlace(ReferenceUniqueName, X, Z);
            if (kEntity != null && kEntity is Performer)
            {
                Performer kPerformer = kEntity as Performer;
                kPerformer.p_kPerformerController.MoveToPlaceTermless(kTargetPlace, () => {});

                Vector3 kSrcPlace = kEntity.p_kEntityObject.p_kPlace;
                // Both points are flattened to y = 0 so height differences do not add to the
                // estimated travel time.
                kSrcPlace.y = 0;
                Vector3 kDeltaPlace = new Vector3(kTargetPlace.x, 0, kTargetPlace.z) - kSrcPlace;
                float fDistance = kDeltaPlace.magnitude;
                if (kEntity is MovableEntity)
                {
                    MovableEntity kMovableEntity = kEntity as MovableEntity;
                    float fTimeLength = fDistance / kMovableEntity.p_fMoveSpeed();
                    // The world ID is captured so that a callback arriving after a world change is
                    // dropped instead of advancing the wrong scenario.
                    uint uWorldID = GameClient.Instance.p_kWorld.p_uWorldID;
                    GameClient.Instance.OperateInTime(fTimeLength, () =>
                    {
                        if (uWorldID == GameClient.Instance.p_kWorld.p_uWorldID && DirectiveOverTimeKey != null)
                        {
                            DirectiveOverTimeKey();
                        }
                    });
                }
                else
                {
                    // A Performer that is not movable has no speed to time the walk with, so the
                    // callback fires at once.
                    Debug.LogError("实体类型异常");
                    if (DirectiveOverTimeKey != null)
                    {
                        DirectiveOverTimeKey();
                    }
                }
            }
        }

        /// <summary>
        /// Teleports the entity without any travel time or completion callback; an unknown name is
        /// ignored.
        /// </summary>
        public void SetEntityToPlace(string UniqueName, string ReferenceUniqueName, float X, float Z)
        {
            Entity kEntity = GetEntity(UniqueName);
            Vector3 kTargetPlace = GetPlace(ReferenceUniqueName, X, Z);
            if (kEntity != null)
            {
                kEntity.p_kEntityObject.p_kPlace = kTargetPlace;
            }
        }

        public void SetEntityAbleExitSceneRegion(string UniqueName, bool bAble)
        {
            Entity kEntity = GetEntity(UniqueName);
            if (kEntity != null)
            {
                // Passing true lets the entity leave the scene region; the flag is stored under
                // the ignore name.
                kEntity.p_kEntityObject.p_bIgnoreSceneRegion = bAble;
            }
        }

        /// <summary>
        /// The literal "SelfPlayer" maps to the local player; any other name goes through the
        /// world's entity finder and may yield null.
        /// </summary>
        private Entity GetEntity(string UniqueName)
        {
            Entity kEntity = null;
            if (UniqueName == "SelfPlayer")
            {
                kEntity = GameClient.Instance.SelfPlayer;
            }
            else
            {
                kEntity = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityInUniqueName(UniqueName);
            }
            return kEntity;
        }

        /// <summary>
        /// Adds the X/Z offset to the reference entity's position, keeping that entity's height.
        /// With an empty or unknown reference it adds to the world origin instead. For example, a
        /// reference at (10,2,5) with X=1 and Z=-2 gives (11,2,3).
        /// </summary>
        private Vector3 GetPlace(string ReferenceUniqueName, float X, float Z)
        {
            Vector3 kReferencePlace = Vector3.zero;
            if (ReferenceUniqueName != string.Empty)
            {
                Entity kReferenceEntity = GetEntity(ReferenceUniqueName);
                if (kReferenceEntity != null)
                {
                    kReferencePlace = kReferenceEntity.p_kEntityObject.p_kPlace;
                }
            }
            kReferencePlace += new Vector3(X, 0, Z);
            return kReferencePlace;
        }

        public void PopupNoviceGuidePanel(System.Action DirectiveOverTimeKey)
        {
            // The completion callback is handed to UINovice through its "SetAfterOperate" message,
            // so the panel decides when the directive ends.
            UIMgr.instance.CreateAndSendMessage<UINovice, System.Action>("SetAfterOperate", DirectiveOverTimeKey);
        }

        /// <summary>
        /// Dialogue is looked up for the current world. If the world has no dialogue, or the key
        /// has no sentences, the directive completes at once. Otherwise the sentences and the
        /// callback go to UISceneDialogue, which ends it.
        /// </summary>
        public void PopupSceneDialogue(string sSceneDialogueKey, System.Action DirectiveOverTimeKey)
        {
            DialogueTable kDialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
            SceneDialogue kSceneDialogue = kDialogueTable.GetSceneDialogue(GameClient.Instance.p_kWorld.p_uWorldID);
            if (kSceneDialogue != null)
            {
                SceneSentence[] aSceneSentence = kSceneDialogue.GetSentence(sSceneDialogueKey);
                if (aSceneSentence == null)
                {
                    DirectiveOverTimeKey();
                }
                else
                {
                    UIMgr.instance.SendMessage<UISceneDialogue, object[]>("BeginSlideSentence", new object[] { aSceneSentence, DirectiveOverTimeKey });
                }
            }
            else if (DirectiveOverTimeKey != null)
            {
                DirectiveOverTimeKey();
            }
        }        

        public void SetAbleGenerateEntity()
        {
            GameClient.Instance.p_kWorld.SetAbleGenerateEntity(true);
        }

        /// <summary>
        /// Y replaces the reference entity's height, so only X and Z act as offsets here.
        /// </summary>
        public void SetCameraTarget(string ReferenceUniqueName, float X, float Y,  float Z)
        {
            Vector3 kReferencePlace = GetPlace(ReferenceUniqueName, X, Z);
            kReferencePlace.y = Y;
            CameraFollow2D cameraFollow = CameraMgr.instance.camCtrl;
            cameraFollow.CameraLookAtPos(kReferencePlace);
        }

        public void SetCameraToPlayer()
        {
            CameraFollow2D cameraFollow = CameraMgr.instance.camCtrl;
            cameraFollow.RestoreCamera();
        }

        /// <summary>
        /// Looks for a direct child named UIName under the "UI" node of the client transform; a
        /// missing child is ignored.
        /// </summary>
        public void SetUIVisible(string UIName, bool Visible)
        {
            Transform kGameClientTransform = GameClient.Transform;
            Transform kUIRootTransform = kGameClientTransform.Find("UI");
            Transform kUITransform = kUIRootTransform.Find(UIName);
            if (kUITransform != null)
            {
                kUITransform.active = Visible;
            }
        }

        /// <summary>
        /// True hands control back to the player: auto-control factor on, input on, skill buttons
        /// shown, and the auto-combat and HuaMo UI shown and enabled. False reverses all of these
        /// and sets the player idle. Outside the novice dungeon, it first forces the player back to
        /// human form.
        /// </summary>
        public void SetAbleControlMove(bool Able)
        {
            if (Able)
            {

                GameClient.Instance.SelfPlayer.SetAutoControlFactor2(true);
                InputMgr.Instance.Enable();
                UISkillButton.p_bSkillButtonVisible = true;
                GameClient.Instance.SelfPlayer.IDemonStateMgr.PauseDemonStateTime = true;
                UIMgr.instance.SendMessage<UIDungeonCombat>("ShowAutoComatAndHuamo");
                UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableHuaMoButton", true);
            }
            else
            {
                if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID)
                {
                    ForceToHuman();    
                }

                GameClient.Instance.SelfPlayer.SetAutoControlFactor2(false);
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
                InputMgr.Instance.Disable();
                UISkillButton.p_bSkillButtonVisible = false;
                GameClient.Instance.SelfPlayer.IDemonStateMgr.PauseDemonStateTime = false;
                UIMgr.instance.SendMessage<UIDungeonCombat>("HideAutoComatAndHuamo");
                UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableHuaMoButton", false);
            }
        }

        /// <summary>
        /// Starts the return to human form only when CheckToHuman allows it; otherwise nothing
        /// happens.
        /// </summary>
        public void ForceToHuman()
        {
            if (GameClient.Instance.SelfPlayer.IDemonStateMgr.CheckToHuman())
            {
                GameClient.Instance.SelfPlayer.IDemonStateMgr.PreToHuman();
            }
        }

        /// <summary>
        /// Takes a semicolon-separated list in which the END_SCENE_ID token stands for the world's
        /// end scene. For example, "3;%EndSceneID%" with end scene 7 appends 3 and 7. Entries are
        /// appended without a duplicate check, and a non-numeric entry makes int.Parse throw
        /// partway through the list.
        /// </summary>
        public void SetDefaultCloseGenerateEntitySceneID(string SceneID)
        {
            string[] saSceneID = SceneID.Split(';');
            for (int i = 0; i < saSceneID.Length; i++)
            {
                int nSceneID = 0;
                if (saSceneID[i] == END_SCENE_ID)
                {
                    nSceneID = GameClient.Instance.p_kWorld.p_kWorldValue.m_nEndSceneID;
                }
                else
                {
                    nSceneID = int.Parse(saSceneID[i]);
                }
                GameClient.Instance.p_kWorld.m_aDefaultCloseGenerateEntitySceneID.Add(nSceneID);
            }
        }

        public void ClearAllSequenceGameObject(string UniqueName)
        {
            Entity kEntity = GetEntity(UniqueName);
            Performer kPerformer = kEntity as Performer;
            if (kPerformer != null)
            {
                kPerformer.p_kPerformerObject.ClearAllSequenceGameObject();
            }
        }

        /// <summary>
        /// Scenario-forbidden buffs are removed before the sequence starts. The callback then runs
        /// on the first m_dPerformSequence event, whatever sequence name it carries, and
        /// unsubscribes itself. An unknown or non-Performer entity gets no sequence and no
        /// callback.
        /// </summary>
        public void PerformSequence(string UniqueName, string SequenceName, System.Action DirectiveOverTimeKey)
        {
            Entity kEntity = GetEntity(UniqueName);
            Performer kPerformer = kEntity as Performer;
            if (kPerformer != null)
            {
                ActorData kActorData = kPerformer.Data as ActorData;
                if (kActorData != null)
                {
                    kActorData.p_kBuffSystem.p_kBuffSet.RemoveScenarioForbiddenBuff();
                }
                kPerformer.p_kPerformerController.PerformSequence(SequenceName);
                // Declared as null first so the lambda can refer to itself when removing its own
                // subscription.
                System.Action<string> kDelegate = null;
                kDelegate = (sSequenceName2) =>
                {
                    if (DirectiveOverTimeKey != null)
                    {
                        DirectiveOverTimeKey();
                    }
                    kPerformer.p_kEventCenter.m_dPerformSequence -= kDelegate;
                };
                kPerformer.p_kEventCenter.m_dPerformSequence += kDelegate;
            }
        }

        public void SetAbleDungeonOver(bool AbleDungeonOver)
        {
            GameClient.Instance.p_kWorld.p_bAbleDungeonOver = AbleDungeonOver;
        }

        /// <summary>
        /// Spawns a cloned client entity and handles it in two callbacks. One marks it as a
        /// scenario performer. The other names it, lets it leave the scene region, places it with
        /// GetPlace, signals completion, and then turns it toward the reference entity. For
        /// example, a reference at x=2 and a target at x=5 give a delta of -3, so the entity faces
        /// LEFT.
        /// </summary>
        public void GeneratePerformEntity(string UniqueName, string ReferenceUniqueName, string EntityTemplateName, float X, float Z, System.Action DirectiveOverTimeKey)
        {
            GameClient.Instance.p_kWorld.GenerateClientEntity(EntityTemplateName, "ScenarioPerformer", GenerateGameObjectMode.CLONE,
                null,
                (kEntity) =>
                {
                    if (kEntity != null)
                    {
                        Performer kPerformer = kEntity as Performer;
                        if (kPerformer != null)
                        {
                            kPerformer.p_bScenarioPerform = true;
                        }
                    }
                },
                (kEntity2) =>
                {
                    kEntity2.p_sUniqueName = UniqueName;
                    kEntity2.p_kEntityObject.p_bIgnoreSceneRegion = true;
                    Vector3 kTargetPlace = GetPlace(ReferenceUniqueName, X, Z);
                    kEntity2.p_kEntityObject.p_kPlace = kTargetPlace;
                    if (DirectiveOverTimeKey != null)
                    {
                        DirectiveOverTimeKey();
                    }
                    Entity kReferenceEntity = GetEntity(ReferenceUniqueName);
                    if (kReferenceEntity != null)
                    {
                        float fDeltaX = kReferenceEntity.p_kEntityObject.p_kPlace.x - kTargetPlace.x;
                        if (fDeltaX < 0)
                        {
                            kEntity2.p_kEntityObject.p_eDirection = Direction.LEFT;
                        }
                        else
                        {
                            kEntity2.p_kEntityObject.p_eDirection = Direction.RIGHT;
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Client-side entities are destroyed directly. Any other entity is killed through
        /// DamageManager with float.MaxValue damage, so it goes through the normal damage path.
        /// </summary>
        public void DestroyEntity(string UniqueName)
        {
            Entity kEntity = GetEntity(UniqueName);
            if (kEntity != null)
            {
                uint uEntityID = kEntity.p_uID;
                EntityManager p_kEntityManager = GameClient.Instance.p_kWorld.p_kEntityManager;
                if (p_kEntityManager.BeClientEntity(uEntityID))
                {
                    GameClient.Instance.p_kWorld.DestroyEntity(uEntityID);
                }
                else
                {
                    DamageManager.Instance.DamageEntity(kEntity as Beatener, float.MaxValue);
                }
            }
        }

        public void SetEntityDirection(string UniqueName, string EntityDirection)
        {
            Entity kEntity = GetEntity(UniqueName);
            if (kEntity != null)
            {
                // The text is upper-cased before Enum.Parse, so "left" matches LEFT; a name that
                // is not a Direction member throws.
                kEntity.p_kEntityObject.p_eDirection = (Direction)(System.Enum.Parse(typeof(Direction), EntityDirection.ToUpper()));
            }
        }

        public void RequestReturnTown()
        {
            GameClient.Instance.RequestEnterTown();
        }

        /// <summary>
        /// Takes the text after the last '/' and drops its last six characters. For example,
        /// "a/bcdefghij" gives nPos 1, start 2 and length 11-1-1-6 = 3, which is "bcd". With no
        /// '/', nPos is -1 and the text starts at 0.
        /// </summary>
        private string GetAssetName(string ResName)
        {
            int nPos = ResName.LastIndexOf('/');
            return ResName.Substring(nPos + 1, ResName.Length - nPos - 1 - 6);
        }

        /// <summary>
        /// Loads the bundle asynchronously, instantiates the asset named by GetAssetName, and
        /// attaches it under kNode. It then hands the object to the callback and finally unloads
        /// the bundle.
        /// </summary>
        protected void LoadEffect(string sEffectPath, GameObject kNode, System.Action<GameObject> OnLoadEffectFinished)
        {
            ResMgr.instance.StartLoadBundle(sEffectPath, () =>
            {
                UnityEngine.Object kObject = ResMgr.instance.LoadResourceFromBundle(sEffectPath, GetAssetName(sEffectPath), false, typeof(GameObject));

                // The object is created inactive so the callback decides when it shows.
                GameObject kGameObject = (GameObject.Instantiate(kObject) as GameObject);
                kGameObject.SetActive(false);
                // The prefab's local scale is read before parenting because assigning
                // transform.parent keeps world scale and so changes localScale; it is restored
                // after parenting.
                Vector3 vScale = kGameObject.transform.localScale;
                if (kGameObject == null || kNode == null)
                {
                    Debug.LogError("游戏对象被异常删除");
                    return;
                }
                kGameObject.transform.parent = kNode.transform;
                kGameObject.transform.localScale = vScale;
                kGameObject.transform.localPosition = Vector3.zero;
                NGUITools.SetLayer(kGameObject, 8);
                OnLoadEffectFinished(kGameObject);

                ResMgr.instance.UnLoadBundle(sEffectPath, false);
            });
        }

        /// <summary>
        /// DIALOGUE does nothing. MOVE_CONTROL and SKILL load a hand effect, and SKILL2 loads glows
        /// on both skill buttons and moves the SKILL hand onto button two. Loading is asynchronous,
        /// and each load callback uses the bVisible of the call that started the load. A hide
        /// request only acts on effects that have already finished loading.
        /// </summary>
        public void SetGuideUI(string GuideStepName, bool bVisible)
        {
            Debug.Log(string.Format("新手引导{0}:{1}", GuideStepName, bVisible));
            GuideStep eGuideStep = (GuideStep)(Enum.Parse(typeof(GuideStep), GuideStepName));
           
            GameObject kSkillButtonOne = ZwNoviceGuideMng.Instance.m_kOneSkillButton;
            GameObject kSkillButtonTwo = ZwNoviceGuideMng.Instance.m_kTwoSkillButton;
            GameObject kCommonSkill = ZwNoviceGuideMng.Instance.m_kCommonSkill;
            if (eGuideStep == GuideStep.DIALOGUE)
            {
            }
            else if (eGuideStep == GuideStep.MOVE_CONTROL)
            {
                // Loaded only once; later calls just show or hide the cached object through the
                // check below.
                if (m_kDungeonShou == null)
                {
                    LoadEffect(GameConfig.EFFECT_COMMON_XINSHOU, GameClient.Transform.FindChild("UI/UIDungeonCombat/Camera/Anchor_Center/Panel/Panel_Effect/Effect_UI_Common_XinShou_Root_001").gameObject,
                        (go) =>
                        {
                            this.m_kDungeonShou = go;
                            go.transform.localRotation = new Quaternion(0, 180, 0, 0);                            
                            if (bVisible)
                            {
                                m_kDungeonShou.SetActive(true);
                                Animation kDungeonShouAnimtaion = this.m_kDungeonShou.transform.FindChild("Effect_Common_XinShou_001").animation;
                                // Plays the looping clip with index 2, which is
                                // "Effect_Common_XinShou_002".
                                GameClient.Instance.StartCoroutine(AnimationPlay(kDungeonShouAnimtaion, 2));
                            }
                        });
                }
                if (bVisible == false && this.m_kDungeonShou != null)
                {
                    this.m_kDungeonShou.SetActive(false);
                }
            }
            else if (eGuideStep == GuideStep.SKILL)
            {
                if (m_kSkillShou == null)
                {
                    LoadEffect(GameConfig.EFFECT_COMMON_XINSHOU, kCommonSkill,
                        (go) =>
                        {
                            go.transform.localScale = new Vector3(100, 100, 0);
                            go.transform.localRotation = new Quaternion(0, 180, 0, 0);
                            go.SetActive(true);
                            // The cached field holds the inner hand child, not the loaded root, so
                            // SKILL2 later moves it via its grandparent.
                            this.m_kSkillShou = go.transform.FindChild("Effect_Common_XinShou_001").gameObject;
                            if (bVisible)
                            {
                                m_kSkillShou.SetActive(true);    
                                Animation kSkillShouAnimation = this.m_kSkillShou.animation;
                                GameClient.Instance.StartCoroutine(AnimationPlay(kSkillShouAnimation, 1));
                            }
                            
                        });
                }
                if (bVisible == false && this.m_kSkillShou != null)
                {
                    this.m_kSkillShou.SetActive(false);
                }
            }
            else if (eGuideStep == GuideStep.SKILL2)
            {
                if (m_kSkillEffectOne == null)
                {
                    LoadEffect(GameConfig.EFFECT_GAMEOBJECT, kSkillButtonOne,
                        (go) =>
                        {
                            if (bVisible)
                            {
                                go.SetActive(true);
                                go.transform.localScale = new Vector3(101, 101, 101);                                
                                m_kSkillEffectOne = go;
                                // The second glow is a copy of the first, moved under button two,
                                // with the same zero position and 101 scale.
                                m_kSkillEffectTwo = GameObject.Instantiate(m_kSkillEffectOne) as GameObject;
                                m_kSkillEffectTwo.transform.parent = kSkillButtonTwo.transform;
                                m_kSkillEffectTwo.transform.localPosition = Vector3.zero;
                                m_kSkillEffectTwo.transform.localScale = new Vector3(101, 101, 101);
                                // Relies on m_kSkillShou from the SKILL step already being loaded,
                                // so SKILL must have completed before SKILL2 shows.
                                m_kSkillShou.transform.parent.parent = kSkillButtonTwo.transform;

                                // The button position is projected to screen space through the UI
                                // camera and back at zero depth, and the hand's parent is placed
                                // at that point.
                                Vector3 kSkillButtonWorldPos = kSkillButtonTwo.transform.position;
                                Vector3 kSkillButtonNGUIScreenPos = CameraMgr.instance.uiCamera.WorldToScreenPoint(kSkillButtonWorldPos);
                                Vector3 kSkillButtonUnityWorldPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(kSkillButtonNGUIScreenPos.x, kSkillButtonNGUIScreenPos.y, 0));
                                m_kSkillShou.transform.parent.position = kSkillButtonUnityWorldPos;

                                Vector3 vPos = m_kSkillShou.transform.parent.localPosition;
                                m_kSkillShou.transform.parent.localPosition = new Vector3(vPos.x, vPos.y, vPos.z);

                                // Both glows hide themselves after one second, while the hand
                                // keeps looping until it is hidden.
                                GameClient.Instance.StartCoroutine(HideUIInTime(m_kSkillEffectOne, m_kSkillEffectTwo));
                                m_kSkillShou.SetActive(true);
                                Animation kSkillShouAnimation = this.m_kSkillShou.animation;
                                GameClient.Instance.StartCoroutine(AnimationPlay(kSkillShouAnimation, 1));
                            }

                        });
                }
                if (bVisible == false)
                {
                    if (this.m_kSkillShou != null)
                    {
                        this.m_kSkillShou.SetActive(false);
                    }
                    if (this.m_kSkillEffectOne != null)
                    {
                        this.m_kSkillEffectOne.SetActive(false);
                    }
                    if (this.m_kSkillEffectTwo != null)
                    {
                        this.m_kSkillEffectTwo.SetActive(false);
                    }
                }
            }            
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shortens this
        /// one-second delay.
        /// </summary>
        IEnumerator HideUIInTime(GameObject kGameObject, GameObject kGameObject2)
        {
            yield return new WaitForSeconds(1.0f);
            kGameObject.SetActive(false);
            kGameObject2.SetActive(false);
        }

        /// <summary>
        /// Waits one frame, then sets the clip "Effect_Common_XinShou_00" plus the index to loop
        /// and plays it. Index 1 gives "Effect_Common_XinShou_001", and only single-digit indices
        /// keep that pattern.
        /// </summary>
        IEnumerator AnimationPlay(Animation animation, int nAnimationIndex)
        {
            yield return null;
            string sAnimationName = "Effect_Common_XinShou_00" + nAnimationIndex;
            animation[sAnimationName].wrapMode = WrapMode.Loop;
            animation.Play("Effect_Common_XinShou_00" + nAnimationIndex);
        }

        /// <summary>
        /// Does nothing when the world has no scenario timeline.
        /// </summary>
        public void QueryUIExistTimeKey(string UIName, string TimeKey)
        {
            ScenarioTimeLine p_kScenarioTimeLine = GameClient.Instance.p_kWorld.p_kScenarioTimeLine;
            if (p_kScenarioTimeLine != null)
            {
                p_kScenarioTimeLine.RegisterGenerateUITimeKey(UIName, TimeKey);
            }
        }

        /// <summary>
        /// END_SCENE_ID is swapped for the world's end scene ID before parsing, so any other text
        /// must be a plain integer or int.Parse throws.
        /// </summary>
        public void QueryEnterSceneTimeKey(string SceneID, string TimeKey)
        {
            if (SceneID == END_SCENE_ID)
            {
                int nEndSceneID = GameClient.Instance.p_kWorld.p_kWorldValue.m_nEndSceneID;
                SceneID = nEndSceneID.ToString();
            }
            int nSceneID = int.Parse(SceneID);                       
            ScenarioTimeLine p_kScenarioTimeLine = GameClient.Instance.p_kWorld.p_kScenarioTimeLine;
            if (p_kScenarioTimeLine != null)
            {
                p_kScenarioTimeLine.RegisterEnterSceneTimeKey(nSceneID, TimeKey);
            }
        }

        /// <summary>
        /// The threshold is fixed at registration from the m_fHP value then read. For example, 800
        /// HP at rate 0.25 registers 200. Non-Beatener or unknown entities register nothing.
        /// </summary>
        public void QueryEntityHPBelowTimeKey(string EntityName, float HPRate, System.Action DirectiveOverTimeKey)
        {
            Entity kEntity = GetEntity(EntityName);
            Beatener kBeatener = kEntity as Beatener;
            if (kBeatener != null)
            {
                float fHPThreshold = kBeatener.m_fHP * HPRate;
                kBeatener.RegisterHPBelowTable(fHPThreshold, DirectiveOverTimeKey);
            }
        }

        /// <summary>
        /// A null value is stored under the processor's pure key, so this fires on that processor's
        /// next pure event.
        /// </summary>
        public void QueryAfterClearDungeonEffectTimeKey(string TimeKey)
        {
            ScenarioTimeLine p_kScenarioTimeLine = GameClient.Instance.p_kWorld.p_kScenarioTimeLine;
            if (p_kScenarioTimeLine != null)
            {
                p_kScenarioTimeLine.m_kAfterClearDungeonEventProcessor.RegisterEventTimeKey(null, TimeKey);
            }
        }

        /// <summary>
        /// The scene ID is stored as a boxed int, so the clear-scene processor's OnIntEventHappen
        /// with the same ID resolves it.
        /// </summary>
        public void QueryAfterClearSceneTimeKey(string SceneID, string TimeKey)
        {
            if (SceneID == END_SCENE_ID)
            {
                int nEndSceneID = GameClient.Instance.p_kWorld.p_kWorldValue.m_nEndSceneID;
                SceneID = nEndSceneID.ToString();
            }
            int nSceneID = int.Parse(SceneID);
            ScenarioTimeLine p_kScenarioTimeLine = GameClient.Instance.p_kWorld.p_kScenarioTimeLine;
            if (p_kScenarioTimeLine != null)
            {
                p_kScenarioTimeLine.m_kClearSceneEventProcessor.RegisterEventTimeKey(nSceneID, TimeKey);
            }
        }

        /// <summary>
        /// One-shot: the handler removes itself on the player's next move event before calling the
        /// callback.
        /// </summary>
        public void QueryPlayerNextMove(System.Action DirectiveOverTimeKey)
        {
            System.Action dMove = null;
            dMove = () =>
            {
                GameClient.Instance.SelfPlayer.p_kEventCenter.m_dMove -= dMove;

                if (DirectiveOverTimeKey != null)
                {
                    DirectiveOverTimeKey();
                }
            };
            GameClient.Instance.SelfPlayer.p_kEventCenter.m_dMove += dMove;
        }

        /// <summary>
        /// The handler stays subscribed through beats with unlisted skill IDs. For example, with
        /// "101;102", a beat with 5 is ignored, while a beat with 102 unsubscribes and fires the
        /// callback.
        /// </summary>
        public void QueryReleaseSkill(string SkillIDSet, System.Action DirectiveOverTimeKey)
        {
            System.Action<uint> dBeat = null;
            List<uint> aSkillID = ValueParser.ConvertStringToUInt(SkillIDSet, ';');
            dBeat = (uSkillID) =>
            {
                if (aSkillID.Contains(uSkillID))
                {
                    GameClient.Instance.SelfPlayer.m_dBeat -= dBeat;
                    if (DirectiveOverTimeKey != null)
                    {
                        DirectiveOverTimeKey();
                    }
                }
            };
            GameClient.Instance.SelfPlayer.m_dBeat += dBeat;
        }

        /// <summary>
        /// Returns the strings "True" or "False" rather than a bool; a world with no dialogue also
        /// yields "False".
        /// </summary>
        public string VerifySceneDialogueExist(string sDialogueKey)
        {
            DialogueTable kDialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
            SceneDialogue kSceneDialogue = kDialogueTable.GetSceneDialogue(GameClient.Instance.p_kWorld.p_uWorldID);
            if (kSceneDialogue != null)
            {
                if (kSceneDialogue.m_kSentenceTable.ContainsKey(sDialogueKey))
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
            return "False";
        }

        /// <summary>
        /// The duration is set right after AddComponent, so it is in place before the component's
        /// Start runs on a later frame.
        /// </summary>
        public void WhiteScreenEffect(float fTimeLength)
        {
            GameObject kGameObject = new GameObject();
            WhiteScreenEffect kWhiteScreenEffect = kGameObject.AddComponent<WhiteScreenEffect>();
            kWhiteScreenEffect.m_fTimeLength = fTimeLength;
        }

        public void ToDemon()
        {
            GameClient.Instance.SelfPlayer.IDemonStateMgr.Switch();        
        }

        /// <summary>
        /// The coroutine measures real time, so the restore is not stretched by the new scale. For
        /// example, speed 0.2 for 1 second returns to normal after 1 real second. It always
        /// restores to 1.0, not to the previous scale.
        /// </summary>
        public void TimeScale(float fTimeSpeed, float fTimeLength)
        {
            Time.timeScale = fTimeSpeed;
            GameClient.Instance.StartCoroutine(RecoverTimeScale(fTimeLength));
        }

        IEnumerator RecoverTimeScale(float realTime)
        {
            float fEndTime = Time.realtimeSinceStartup + realTime;
            while (Time.realtimeSinceStartup < fEndTime)
            {
                yield return null;
            }

            Time.timeScale = 1.0f;
        }

        public void ChangeZoom(float factor, float duration)
        {
            CameraMgr.instance.ChangeZoom(factor, duration);
        }

        /// <summary>
        /// The sound name first passes through ReplaceSoundNameOnPC, and the resulting name is the
        /// one played.
        /// </summary>
        public void Wave(string sWave)
        {
            string sSoundName = SoundManager.ReplaceSoundNameOnPC(sWave);

            SoundManager.instance.PlaySoundEffect(sSoundName, false);
        }
    }
}
