/*
 * Drives the on-screen performer of an entity: it plays named sequences through one current
 * Sequence2e and carries out the events those sequences fire, such as sounds, spawned effect
 * objects, buffs, damage sharing, target search, spawned entities and afterimages. It also handles
 * the renderers around that playback, doing alpha fades by swapping between opaque and transparent
 * character shaders and setting lightmap-based illumination. The scene shadow is attached through
 * EffectManager. InitializeGameObject must run before the renderer, illumination and shader-name
 * helpers are used, because it fills m_illuminDict, m_strShaders and the bone root.
 * PerformSequence replaces the current sequence, and FixedUpdate steps it each fixed tick unless
 * StopSequence is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AssemblyCSharp
{
    public class PerformerObject : EntityObject
    {
        /// <summary>
        /// Copied from the scene effect setting and not read anywhere else in this class.
        /// </summary>
        protected bool m_bUseLightMap;
        /// <summary>
        /// ID of the ground shadow effect from EffectManager; 0 means no shadow has been created
        /// yet, so SetEntitySceneEffectSetting creates it only once.
        /// </summary>
        protected uint m_shadowID;
        /// <summary>
        /// Original illumination per renderer name, recorded only for renderers using the
        /// "Character" or "CharacterEx" shaders; RestoreIllumin and ComputeActorShadowColor read it
        /// back as the baseline.
        /// </summary>
        protected Dictionary<string, Illumin> m_illuminDict;
        /// <summary>
        /// The "Bip01" child found at initialization; used to place the shadow and, on other
        /// performers, to find their collider position for targeting.
        /// </summary>
        protected Transform m_boneRoot;
        /// <summary>
        /// Cached transform of the shadow effect root, refreshed only by GetShadowRoot; the
        /// ShadowRoot property returns this cache as it stands.
        /// </summary>
        Transform m_shadowRoot;
        protected BoxCollider m_charCtrl;
        /// <summary>
        /// Shader names captured in the same order as Renderers, so entry i belongs to renderer i;
        /// CheckChangeAlphaTimeout restores shaders from it by index after a fade.
        /// </summary>
        protected string[] m_strShaders;
        /// <summary>
        /// Multiplier applied to the lightmap gray value when scaling _IlluminFactor; overwritten
        /// by the scene effect setting.
        /// </summary>
        protected float m_fLightMaptIntensity = 2.0f;
        /// <summary>
        /// Callbacks that release entities paused during a target search; they run once in
        /// ResumePauseEntity or ProcessSequenceTargetOperate and are then cleared.
        /// </summary>
        public event Action m_dResumePauseEntity;
        /// <summary>
        /// Name of the current sequence, or an empty string while none has been played.
        /// </summary>
        public string p_sCurrentSequenceName
        {
            get
            {
                if (m_kSequence != null)
                {
                    return m_kSequence.p_sName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// The parent of the ANIMATE_TARGET node, which InitializeGameObject uses as the host for
        /// the AudioSource; null with a log message when that node is missing.
        /// </summary>
        public GameObject p_kPerformerGameObject
        {
            get
            {
                Transform kNode = GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
                if (kNode != null)
                {
                    return kNode.parent.gameObject;
                }
                Debug.Log("获取实体异常");
                return null;
            }
        }

        /// <summary>
        /// The base setting is applied first, then the null check; on null only the error is logged
        /// and no shadow or colors are set up.
        /// </summary>
        public override void SetEntitySceneEffectSetting(EntitySceneEffectSetting kEntitySceneEffectSetting)
        {
            base.SetEntitySceneEffectSetting(kEntitySceneEffectSetting);
            if (kEntitySceneEffectSetting == null)
            {
                Debug.LogError(string.Format("{0}设置场景特效异常",
                                             m_kEntity.p_sEntityTemplate));
                return;
            }
            m_bUseLightMap = kEntitySceneEffectSetting.m_bUseLightMap;
            m_fLightMaptIntensity = kEntitySceneEffectSetting.m_fLightMaptIntensity;
            // Templates flagged m_IgnoreSceneColor keep their own material colors instead of the
            // scene's light color.
            if (!m_kEntity.p_kEntityTemplate.m_IgnoreSceneColor)
            {
                SetSceneActorColor(kEntitySceneEffectSetting.m_kSelfLightColor);
            }
            // The shadow is created only on the first call; later calls keep the existing effect
            // and just refresh light settings and colors.
            if (m_shadowID == 0u)
            {
                // The effect is played in node mode under this object's GameObject name, with the
                // template shadow scale and a flat scale vector, so it lies almost flat on the
                // ground.
                m_shadowID = EffectManager.instance.PlayEffect(m_kEntity.p_uID, GameConfig.EFFECT_JIAODI,
                                                               true, -1f, false, m_kEntity.p_kEntityTemplate.m_fShadowScale, new Vector3(5f, 0.015f, 5f), EffectManager.EffectMode.EM_NODE, GetGameObject().name);
                // GetShadowRoot refreshes the cached root from the effect that was just played;
                // without a root nothing more can be positioned.
                if (GetShadowRoot() == null)
                    return;
                if (BONEROOT() != null)
                {
                    if (ShadowRoot == null)
                        return;
                    // The shadow keeps its own height but takes the bone root's local x and z plus
                    // the template collider offset, so it sits under the model's body, not under
                    // the pivot.
                    ShadowRoot.localPosition = new Vector3(BONEROOT().localPosition.x, ShadowRoot.localPosition.y, BONEROOT().localPosition.z) + m_kEntity.p_kEntityTemplate.m_kColliderOffset;
                }
                if (p_kCameraTarget != null)
                {
                    // Reparenting to the camera target makes the shadow follow the entity's
                    // movement.
                    ShadowRoot.parent = p_kCameraTarget;
                }
                ShadowRoot.gameObject.SetActive(true);
            }
        }
        public void OffsetGameObject(Vector3 kOffset)
        {
            if (m_kSequence != null)
            {
                m_kSequence.OffsetGameObject(kOffset);
            }
        }

        /// <summary>
        /// Sets up the performer after the base object: audio source, collision layer, collider
        /// handle, the illumination baseline, bone root and shader-name list. It then subscribes to
        /// buff alpha changes, which Dispose removes.
        /// </summary>
        protected override void InitializeGameObject()
        {
            base.InitializeGameObject();
            p_kPerformerGameObject.AddComponent<AudioSource>();
            // Entities whose template lists no impenetrable entity types are moved, with their
            // children, onto layer 9.
            if (m_kEntity.p_kEntityTemplate.m_aImpenetrableEntityType.Count == 0)
            {
                NGUITools.SetLayer(gameObject(), 9);
            }
            m_charCtrl = GetNode(EntityGameObjectNodeType.COLLIDER).gameObject.GetComponent<BoxCollider>();
            m_illuminDict = new Dictionary<string, Illumin>();
            // Only the first renderer seen per name is recorded, so renderers sharing a name share
            // one baseline entry.
            for (int i = 0, imax = Renderers.Length; i < imax; i++)
            {
                if (!m_illuminDict.ContainsKey(Renderers[i].name))
                {
                    // only save valid character illumin renderer color on loading time
                    if (Renderers[i].material.shader.name != "Character" && Renderers[i].material.shader.name != "CharacterEx")
                        continue;
                    Illumin il;
                    il.color = Renderers[i].material.GetColor("_IlluminColor");
                    // The factor stored here is already scaled by the lightmap under the entity
                    // when one is found (see GetComputIlluminFactor), so it is not always the raw
                    // material value.
                    il.factor = GetComputIlluminFactor(Renderers[i]);
                    m_illuminDict.Add(Renderers[i].name, il);
                }
            }
            m_boneRoot = TransformHelper.GetChild(gameObject().transform, "Bip01");

            // Captured before any alpha fade swaps shaders, so these names are the opaque
            // originals that the fade later restores.
            m_strShaders = new string[Renderers.Length];
            for (int i = 0, imax = Renderers.Length; i < imax; i++)
            {
                m_strShaders[i] = Renderers[i].material.shader.name;
            }
            // Each buff alpha change goes to OnBuffAlphaChange until Dispose removes the handler.
            m_kEntity.p_kEventCenter.m_dBuffAlphaChange += OnBuffAlphaChange;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; callers that change it change the baseline
        /// RestoreIllumin uses.
        /// </summary>
        public virtual Dictionary<string, Illumin> GetIlluminDict()
        {
            return m_illuminDict;
        }

        /// <summary>
        /// Returns the live array, which ResetRenderers replaces with a new array when the avatar
        /// changes.
        /// </summary>
        public virtual string[] GetShaderNameList()
        {
            return m_strShaders;
        }

        /// <summary>
        /// Clears the objects the current sequence spawned and removes the buff alpha handler added
        /// in InitializeGameObject.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (m_kSequence != null)
            {
                m_kSequence.ClearGameObject();
            }
            m_kEntity.p_kEventCenter.m_dBuffAlphaChange -= OnBuffAlphaChange;
        }

        /// <summary>
        /// Only entities whose data is ActorData carry a buff system; for others the event is
        /// ignored.
        /// </summary>
        public void OnBuffAlphaChange()
        {
            ActorData actor_data = m_kEntity.Data as ActorData;
            if (actor_data != null)
            {
                float alpha = actor_data.p_kBuffSystem.GetAlpha();
                SetAlpha(alpha);
            }
        }

        /// <summary>
        /// Below 1, opaque character shaders become their transparent variants and the material
        /// alpha is set. At 1 or above they switch back and alpha is forced to 1. Particle
        /// renderers are skipped in both cases. If either shader of the target pair is unsupported,
        /// nothing changes.
        /// </summary>
        public void SetAlpha(float fAlpha)
        {
            if (fAlpha < 1)
            {
                Shader transparent = Shader.Find("Transparent/Character");
                Shader transparentEx = Shader.Find("Transparent/CharacterEx");
                if (transparent.isSupported == false || !transparentEx.isSupported)
                {
                    return;
                }
                foreach (Renderer current in Renderers)
                {
                    if (current is ParticleSystemRenderer)
                    {
                        continue;
                    }
                    // Renderers with other shaders are not swapped but still get the new alpha on
                    // their main color.
                    if (current.material.shader.name.Equals("Character"))
                    {
                        current.material.shader = transparent;
                    }
                    else if (current.material.shader.name.Equals("CharacterEx"))
                    {
                        current.material.shader = transparentEx;
                    }
                    // Color is a struct, so it is copied, changed and assigned back for the
                    // material to see the new alpha.
                    var ce = current.material.color;
                    ce.a = fAlpha;
                    current.material.color = ce;
                }
            }
            else
            {
                Shader character = Shader.Find("Character");
                Shader characterEx = Shader.Find("CharacterEx");
                if (character.isSupported == false || !characterEx.isSupported)
                {
                    return;
                }
                foreach (Renderer current in Renderers)
                {
                    if (current is ParticleSystemRenderer)
                    {
                        continue;
                    }
                    if (current.material.shader.name.Equals("Transparent/Character"))
                    {
                        current.material.shader = character;
                    }
                    else if (current.material.shader.name.Equals("Transparent/CharacterEx"))
                    {
                        current.material.shader = characterEx;
                    }
                    var ce = current.material.color;
                    ce.a = 1;
                    current.material.color = ce;
                }
            }
        }

        /// <summary>
        /// Only one sequence is current at a time: the old one is deactivated before the new one
        /// starts at fBeginTimeRate, and the entity's event center is told the sequence name.
        /// </summary>
        public Sequence2e PerformSequence(string sSequenceName, float fBeginTimeRate = 0)
        {
            if (m_kSequence != null)
            {
                m_kSequence.Deactive();
            }
            m_kSequence = new Sequence2e(this, sSequenceName);
            m_kSequence.Active(fBeginTimeRate);
            m_kEntity.p_kEventCenter.OnPerformSequence(sSequenceName);
            return m_kSequence;
        }

        /// <summary>
        /// The sequence that FixedUpdate steps and that most queries in this class forward to; null
        /// until PerformSequence is first called.
        /// </summary>
        Sequence2e m_kSequence;

        /// <summary>
        /// Passes the request on to the current sequence; TriggerSequence later reads it back
        /// through p_bRequestedTriggerAfterSequence for IF_REQUESTED triggers.
        /// </summary>
        public void RequestTriggerAfterSequence()
        {
            if (m_kSequence != null)
            {
                m_kSequence.RequestTriggerAfterSequence();
            }
        }

        /// <summary>
        /// Wrap mode of the last Animate call; Animate compares it with the new mode to choose a
        /// blended or a hard animation switch.
        /// </summary>
        public WrapMode m_eWrapMode = WrapMode.Default;

        /// <summary>
        /// Checked by IF_REQUESTED triggers in addition to the current sequence's own request flag,
        /// so setting either one selects the main sequence list.
        /// </summary>
        bool m_bRequestingTriggerAfterSequence = false;

        public bool p_bRequestingTriggerAfterSequence
        {
            get
            {
                return m_bRequestingTriggerAfterSequence;
            }
            set
            {
                m_bRequestingTriggerAfterSequence = value;
            }
        }

        /// <summary>
        /// When false, OnDeactiveSequence leaves the animation offset and the entity place
        /// untouched.
        /// </summary>
        bool m_bProcessAnimatePlaceOffset = true;

        public bool p_bProcessAnimatePlaceOffset
        {
            set
            {
                m_bProcessAnimatePlaceOffset = value;
            }
        }

        /// <summary>
        /// Builds a container holding a primitive plane whose mesh collider is removed and which is
        /// turned -90 degrees about x, so its face normal points along -Z. The PlaneRenderProcessor
        /// added to the plane sets it up from the template, scale and direction. The container is
        /// returned so callers can position and scale it as a unit.
        /// </summary>
        GameObject GeneratePlaneEffect(GameObject kTemplateEffect, Vector3 kScale, Direction eDirection)
        {
            GameObject kContainer = new GameObject("SequenceGameObject");
            GameObject kPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            MeshCollider _collider = kPlane.GetComponent<MeshCollider>();
            GameObject.DestroyImmediate(_collider);
            kPlane.transform.parent = kContainer.transform;
            kPlane.transform.eulerAngles = new Vector3(-90, 0, 0);
            PlaneRenderProcessor processor = kPlane.AddComponent<PlaneRenderProcessor>();
            processor.Initialize(kTemplateEffect, kScale, eDirection);
            return kContainer;
        }

        /// <summary>
        /// Carries out one sequence event in a fixed order. The event is skipped when its
        /// entity-type filter does not contain this entity's type. Then come sound, voice,
        /// behave-state set, target operation, sequence trigger, spawned objects, model changes,
        /// camera shake, a reflected method call, damage sharing, buffs, deferred entity spawning
        /// and afterimage. Because TriggerSequence can replace m_kSequence, the steps after it,
        /// such as the speed read in GenerateGameObject, see the new sequence.
        /// </summary>
        public void HandleSequenceEvent(SequenceEvent kSequenceEvent,
                                        GameObject kReferenceGameObject,
                                        Action<GameObject, GameObjectDefine> dRegisterGameObject)
        {
            if (kSequenceEvent == null)
            {
                return;
            }

            if (kSequenceEvent.m_aEntityType != null)
            {
                Type kEntityType = this.m_kEntity.GetType();
                if (!kSequenceEvent.m_aEntityType.Contains(kEntityType))
                {
                    return;
                }
            }

            PerformWave(kSequenceEvent.m_kWaveTable);

            PerformVoice(kSequenceEvent.m_kVoiceTable);

            if (kSequenceEvent.m_kAbleBehaveStateSet != null)
            {
                // This goes to the current sequence; if an earlier event in the same call had
                // switched sequences, it would land on the new one.
                m_kSequence.SetAbleBehaveStateSet(kSequenceEvent.m_kAbleBehaveStateSet);
            }

            if (kSequenceEvent.m_kSequenceTargetOperateValue != null)
            {
                ProcessSequenceTargetOperate(kSequenceEvent.m_kSequenceTargetOperateValue);
            }

            if (kSequenceEvent.m_kTriggerSequenceValue != null)
            {
                TriggerSequence(kSequenceEvent.m_kTriggerSequenceValue);
            }

            // The reference object and register callback are passed on, so spawned objects can
            // inherit direction and skill from the object that fired the event.
            foreach (GameObjectDefine kGameObjectDefine in kSequenceEvent.m_aGameObjectDefine)
            {
                GenerateGameObject(kGameObjectDefine, kReferenceGameObject, dRegisterGameObject);
            }

            if (kSequenceEvent.m_kModelOperateValue != null)
            {
                ModelOperate(kSequenceEvent.m_kModelOperateValue);
            }

            PerformEffect(kSequenceEvent.m_aSequenceEffectValue);

            if (!string.IsNullOrEmpty(kSequenceEvent.FunctionName))
            {
                // The class name is resolved inside the AssemblyCSharp namespace, and the public
                // method with that name is invoked on the owning entity, not on this object, with
                // the event's parameter array.
                Type kClassType = Type.GetType("AssemblyCSharp." + kSequenceEvent.ClassName);
                System.Reflection.MethodInfo method = kClassType.GetMethod(kSequenceEvent.FunctionName);
                method.Invoke(m_kEntity, kSequenceEvent.Params);
            }

            if (kSequenceEvent.m_kShareDamageValue != null)
            {
                ProcessShareDamage(kSequenceEvent.m_kShareDamageValue);
            }

            ProcessBuff(kSequenceEvent);

            if (kSequenceEvent.m_aGenerateEntityValue.Count > 0)
            {
                // Spawning is deferred one frame through a coroutine on GameClient, with no
                // follow-up callback.
                GameClient.Instance.StartCoroutine(GenerateEntityNextFrame(kSequenceEvent.m_aGenerateEntityValue, null));
            }

            if (kSequenceEvent.m_kMirageValue != null)
            {
                Mirage(kSequenceEvent.m_kMirageValue);
            }
        }

        /// <summary>
        /// yield return with a plain non-null value resumes the coroutine on the next frame, so
        /// entity creation runs one frame after the event.
        /// </summary>
        public IEnumerator GenerateEntityNextFrame(List<GenerateEntityValue> aGenerateEntityValue,
            Action<Entity> dAfterGenerateEntity)
        {
            yield return 1;
            GenerateEntity(aGenerateEntityValue, dAfterGenerateEntity);
        }

        /// <summary>
        /// Requests one client entity per value, cloned from its template. The setup runs in the
        /// callback GenerateClientEntity receives. Monsters get HP and lifetime from skill
        /// expressions, an optional subtype, a place offset mirrored for facing, an opening
        /// sequence, this entity's alliance and, with AI, this entity as supervisor.
        /// dAfterGenerateEntity then runs for every created entity, monster or not.
        /// </summary>
        private void GenerateEntity(List<GenerateEntityValue> aGenerateEntityValue,
                                    Action<Entity> dAfterGenerateEntity)
        {
            foreach (GenerateEntityValue kGenerateEntityValue in aGenerateEntityValue)
            {
                // The local copy pins the current element for the callback, whenever
                // GenerateClientEntity invokes it.
                GenerateEntityValue _kGenerateEntityValue = kGenerateEntityValue;
                GameClient.Instance.p_kWorld.GenerateClientEntity(kGenerateEntityValue.m_sEntityTemplate, string.Empty,
                    GenerateGameObjectMode.CLONE, null, null, delegate(Entity kEntity)
                    {
                        Monster kMonster = kEntity as Monster;
                        if (kMonster != null)
                        {
                            // An empty expression string means the value is left as the monster
                            // already has it; the expressions are only evaluated when this entity
                            // is an Attacker.
                            if (_kGenerateEntityValue.m_sHPExpression != string.Empty)
                            {
                                Attacker kAttacker = m_kEntity as Attacker;
                                if (kAttacker != null)
                                {
                                    float fRelativeValue = kAttacker.
                                        GetSkillRelativeValue(_kGenerateEntityValue.m_sHPExpression);
                                    kMonster.SetHandleDamageSelf(fRelativeValue);
                                }
                            }

                            if (_kGenerateEntityValue.m_sLifeTimeExpression != string.Empty)
                            {
                                Attacker kAttacker = m_kEntity as Attacker;
                                if (kAttacker != null)
                                {
                                    kMonster.p_fLifeTime = kAttacker.
                                        GetSkillRelativeValue(_kGenerateEntityValue.m_sLifeTimeExpression);
                                }
                            }

                            if (_kGenerateEntityValue.m_kGenerateSubType != string.Empty)
                            {
                                try
                                {
                                    // A subtype name that is not a MonsterType member throws, and
                                    // the exception is caught and logged, so the monster keeps its
                                    // current type.
                                    kMonster.p_eMonsterType = (MonsterType) Enum.Parse(typeof (MonsterType),
                                        _kGenerateEntityValue.m_kGenerateSubType);
                                }
                                catch
                                {
                                    DebugConsole.LogError("MonsterType Error EntityTemplate:" +
                                                          _kGenerateEntityValue.m_sEntityTemplate + " ErrorMonsterType: " +
                                                          _kGenerateEntityValue.m_kGenerateSubType);
                                }
                            }

                            // Offset x is mirrored when facing LEFT: place (3,0,0) with offset
                            // (2,0,1) facing LEFT gives (1,0,1), and facing right gives (5,0,1).
                            Vector3 kPlace = p_kPlace;
                            Vector3 kOffset = _kGenerateEntityValue.m_kPlace;
                            if (p_eDirection == Direction.LEFT)
                                kOffset.x = -kOffset.x;
                            kPlace += kOffset;

                            kMonster.p_kEntityObject.p_kPlace = kPlace;
                            if (_kGenerateEntityValue.m_sBeginSequence != string.Empty)
                            {
                                kMonster.p_kPerformerController.PerformSequence(_kGenerateEntityValue.m_sBeginSequence);
                            }
                            kMonster.p_eAllianceType = m_kEntity.p_eAllianceType;
                            if (kMonster.AICONTROLLER != null)
                            {
                                kMonster.AICONTROLLER.Supervisor = m_kEntity;
                            }
                        }
                        if (dAfterGenerateEntity != null)
                        {
                            dAfterGenerateEntity(kEntity);
                        }
                    });
            }
        }

        /// <summary>
        /// Adds every buff in m_aBuffID to this entity. Each entry of m_kToOtherBuffIDTable then
        /// adds its buff to all entities matching that template name. Replace mode is used
        /// throughout, and entities without ActorData are skipped.
        /// </summary>
        private void ProcessBuff(SequenceEvent kSequenceEvent)
        {
            foreach (uint nBuffID in kSequenceEvent.m_aBuffID)
            {
                ActorData kData = m_kEntity.Data as ActorData;
                if (kData != null)
                {
                    kData.p_kBuffSystem.p_kBuffSet.AddBuff(nBuffID, m_kEntity as Performer, m_kEntity,
                                                           BERepeatAddOperate.Replace);
                }
            }
            foreach (KeyValuePair<string, uint> kValue in kSequenceEvent.m_kToOtherBuffIDTable)
            {
                string sEntityTemplate = kValue.Key;
                uint nBuffID = kValue.Value;
                List<Entity> kEntityList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(sEntityTemplate);
                foreach (Entity kEntity in kEntityList)
                {
                    ActorData kData = kEntity.Data as ActorData;
                    if (kData != null)
                    {
                        kData.p_kBuffSystem.p_kBuffSet.AddBuff(nBuffID, kEntity as Performer, kEntity,
                                                              BERepeatAddOperate.Replace);
                    }
                }
            }
        }

        /// <summary>
        /// Fills or empties the damage share table of other Beatener entities for this sender.
        /// Targets are gathered by template name and by type name, without duplicates. The sender
        /// itself is skipped, and entities that are not Beatener are ignored. Nothing happens
        /// unless this entity is an Attacker.
        /// </summary>
        private void ProcessShareDamage(ShareDamageValue kShareDamageValue)
        {
            uint uSenderID = m_kEntity.p_uID;
            Attacker kAttacker = m_kEntity as Attacker;
            if (kAttacker == null)
            {
                return;
            }
            List<Entity> kTargetedEntityList = new List<Entity>();
            foreach (string sEntityTemplate in kShareDamageValue.m_aShareDamageEntityTemplate)
            {
                List<Entity> kEntityList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(sEntityTemplate);
                foreach (Entity kTargetEntity in kEntityList)
                {
                    if (!kTargetedEntityList.Contains(kTargetEntity))
                    {
                        kTargetedEntityList.Add(kTargetEntity);
                    }
                }
            }

            foreach (string sEntityType in kShareDamageValue.m_aShareDamageEntityType)
            {
                // The type name is looked up in the AssemblyCSharp namespace with throwOnError
                // false and ignoreCase true, so a name differing only in letter case still
                // resolves.
                Type kType = Type.GetType("AssemblyCSharp." + sEntityType, false, true);
                List<Entity> kEntityList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(kType);
                foreach (Entity kTargetEntity in kEntityList)
                {
                    if (!kTargetedEntityList.Contains(kTargetEntity))
                    {
                        kTargetedEntityList.Add(kTargetEntity);
                    }
                }
            }

            foreach (Entity kTargetEntity in kTargetedEntityList)
            {
                if (kTargetEntity == m_kEntity)
                {
                    continue;
                }
                if (kTargetEntity is Beatener)
                {
                    if (kShareDamageValue.m_eOperateType == ShareDamageOperateType.ADD)
                    {
                        // The rate string is evaluated as a formula with "level" bound to the
                        // attacker's current skill level, so the same entry can scale with skill
                        // level.
                        Formula kDamageFormula = new Formula(kShareDamageValue.m_sDamageRate);
                        uint nLevel = kAttacker.GetCurrentSkillLevel();
                        kDamageFormula.SetParamValue("level", nLevel);
                        double damageRate = kDamageFormula.CalculateExpression();

                        Beatener kBeatener = kTargetEntity as Beatener;
                        // Keyed by sender ID, so a second ADD from the same sender overwrites the
                        // rate, and several senders can share into one target at once.
                        kBeatener.m_kDamageShareTable[uSenderID] = (float)damageRate;
                    }
                    else if (kShareDamageValue.m_eOperateType == ShareDamageOperateType.REMOVE)
                    {
                        Beatener kBeatener = kTargetEntity as Beatener;
                        if (kBeatener.m_kDamageShareTable.ContainsKey(uSenderID))
                        {
                            kBeatener.m_kDamageShareTable.Remove(uSenderID);
                        }
                    }
                }
            }
        }

        #region 沙阵
        /// <summary>
        /// Entities already visited during the current target search; GetNextTarget prefers others,
        /// and the list is cleared by ResumePauseEntity and by SEARCH_TARGET.
        /// </summary>
        List<Entity> m_aTargetedEntiy = new List<Entity>();

        /// <summary>
        /// Target chosen by the last IF_TARGET_EXIST trigger; MOVE_TO_TARGET moves to it.
        /// </summary>
        Entity mShaZhenTarget;

        void MoveToNextTarget()
        {
            if (mShaZhenTarget != null)
            {
                NearToEntity(mShaZhenTarget);
            }
        }

        /// <summary>
        /// Records the target as visited and teleports beside it. The stand point is the target's
        /// bone root plus its collider offset, mirrored by its facing, with y set to 0, shifted by
        /// m_fNearTargetDistance toward the side this entity came from. The facing then turns
        /// toward the target. Example: target at x=10, self at x=4, distance 2: sign 1, new x 12,
        /// facing 1. If 12 lies outside the scene region, sign flips and x becomes 8, facing -1.
        /// </summary>
        void NearToEntity(Entity kEntity)
        {
            m_aTargetedEntiy.Add(kEntity);
            Vector3 end = ((PerformerObject)kEntity.p_kEntityObject).BONEROOT().position
            + kEntity.p_kEntityTemplate.m_kColliderOffset * (int)kEntity.p_kEntityObject.p_eDirection;
            end.y = 0;
            // When both x values are equal, Math.Sign gives 0, so the entity lands on the target
            // point and the facing becomes -1.
            float sign = System.Math.Sign(end.x - p_kPlace.x);
            p_kPlace = end + new Vector3(m_kSequenceTargetOperateValue.m_fNearTargetDistance * sign, 0f, 0f);
            if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(p_kPlace))
            {
                sign *= -1;
                p_kPlace = end + new Vector3(m_kSequenceTargetOperateValue.m_fNearTargetDistance * sign, 0f, 0f);
            }
            p_eDirection = (Direction)(sign > 0 ? 1 : -1);
        }

        /// <summary>
        /// Computes the same stand point as NearToEntity, including the flip to the other side when
        /// outside the region, but without moving, turning or marking the target visited;
        /// GetNextTarget uses it to test reachability.
        /// </summary>
        Vector3 GetNearTargetPlace(Entity kEntity)
        {
            Vector3 end = ((PerformerObject)kEntity.p_kEntityObject).BONEROOT().position
            + kEntity.p_kEntityTemplate.m_kColliderOffset * (int)kEntity.p_kEntityObject.p_eDirection;
            end.y = 0;
            float sign = System.Math.Sign(end.x - p_kPlace.x);
            Vector3 nextPlace = end + new Vector3(m_kSequenceTargetOperateValue.m_fNearTargetDistance * sign, 0f, 0f);
            if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(nextPlace))
            {
                nextPlace = end + new Vector3(m_kSequenceTargetOperateValue.m_fNearTargetDistance * -sign, 0f, 0f);
            }
            return nextPlace;
        }

        /// <summary>
        /// Picks the next enemy for the search. The first active, not-yet-visited enemy within
        /// m_fSearchRadius whose stand point is inside the scene region and which is not
        /// speed-paused is taken at once. In the ITREE challenge dungeon the ImmortalTreeDungeon
        /// entity is tried the same way when nothing was found. Otherwise a random entry from the
        /// ignore list, holding visited or paused enemies, is returned, or null if that list is
        /// empty.
        /// </summary>
        Entity GetNextTarget()
        {
            Entity kTargetEntity = null;
            List<Entity> kEnemyList = GameClient.Instance.p_kWorld.p_kEntityFinder.
                QueryOtherSideEntity(m_kEntity);
            List<Entity> kIgnoreEntityList = new List<Entity>();
            // Each entry returned for the other side is cast to Beatener by the foreach.
            foreach (Beatener kEnemy in kEnemyList)
            {
                if (!kEnemy.p_kEntityObject.gameObject().activeInHierarchy)
                    continue;
                if (m_aTargetedEntiy.Contains(kEnemy))
                {
                    kIgnoreEntityList.Add(kEnemy);
                    continue;
                }
                Vector3 kColliderPlace = ((PerformerObject)kEnemy.p_kEntityObject).BONEROOT().position
                                         + kEnemy.p_kEntityTemplate.m_kColliderOffset *
                                         (int)kEnemy.p_kEntityObject.p_eDirection;
                Vector3 kSelfColliderPlace = p_kPlace;
                // Distance is full 3D, from the enemy's collider point to this entity's place.
                float fDistance = Vector3.Distance(kColliderPlace, kSelfColliderPlace);
                if (fDistance <= m_kSequenceTargetOperateValue.m_fSearchRadius)
                {
                    Vector3 nextPlace = GetNearTargetPlace(kEnemy);
                    if (GameClient.Instance.p_kWorld.p_kScene.BeInRegion(nextPlace))
                    {
                        if (!kEnemy.p_bInSequenceSpeedTargetPauseState)
                        {
                            kTargetEntity = kEnemy;
                            break;
                        }
                        // A reachable enemy in pause state is kept as a fallback instead of a
                        // first choice.
                        kIgnoreEntityList.Add(kEnemy);
                    }
                }
            }
            if (kTargetEntity == null && GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID)
            {
                ImmortalTreeDungeon kEnemy = GameClient.Instance.p_kWorld.p_kEntityFinder.
                    QueryEntity(typeof(ImmortalTreeDungeon)).Find(e => true) as ImmortalTreeDungeon;
                if (kEnemy != null && kEnemy.p_kEntityObject.gameObject().activeInHierarchy)
                {
                    if (m_aTargetedEntiy.Contains(kEnemy))
                    {
                        kIgnoreEntityList.Add(kEnemy);
                    }
                    else
                    {
                        Vector3 kColliderPlace = ((PerformerObject)kEnemy.p_kEntityObject).BONEROOT().position
                        + kEnemy.p_kEntityTemplate.m_kColliderOffset * (int)kEnemy.p_kEntityObject.p_eDirection;
                        Vector3 kSelfColliderPlace = p_kPlace;
                        float fDistance = Vector3.Distance(kColliderPlace, kSelfColliderPlace);
                        if (fDistance <= m_kSequenceTargetOperateValue.m_fSearchRadius)
                        {
                            Vector3 nextPlace = GetNearTargetPlace(kEnemy);
                            if (GameClient.Instance.p_kWorld.p_kScene.BeInRegion(nextPlace))
                            {
                                if (!kEnemy.p_bInSequenceSpeedTargetPauseState)
                                {
                                    kTargetEntity = kEnemy;
                                }
                                else
                                {
                                    kIgnoreEntityList.Add(kEnemy);
                                }
                            }
                        }
                    }
                }
            }
            if (kTargetEntity == null && kIgnoreEntityList.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so any index of the
                // ignore list can be drawn.
                int nIndex = UnityEngine.Random.Range(0, kIgnoreEntityList.Count);
                kTargetEntity = kIgnoreEntityList[nIndex];
            }
            return kTargetEntity;
        }

        /// <summary>
        /// Set to this entity's place when SEARCH_TARGET starts.
        /// </summary>
        Vector3 m_kBeginSearchTargetPlace = Vector3.zero;

        /// <summary>
        /// Runs every pending resume callback once, drops them, and forgets the visited targets so
        /// the next search starts fresh.
        /// </summary>
        public void ResumePauseEntity()
        {
            if (m_dResumePauseEntity != null)
            {
                m_dResumePauseEntity();
            }
            m_dResumePauseEntity = null;
            m_aTargetedEntiy.Clear();
        }


        #endregion 沙阵

        /// <summary>
        /// Holds search radius and approach distance from the last SEARCH_TARGET operation; until
        /// one arrives, the defaults of a new SequenceTargetOperateValue are used.
        /// </summary>
        SequenceTargetOperateValue m_kSequenceTargetOperateValue = new SequenceTargetOperateValue();

        /// <summary>
        /// SEARCH_TARGET starts a new search, storing its start place and parameters. Callbacks
        /// left over from an earlier search are run and an error is logged, and the visited list is
        /// reset. MOVE_TO_TARGET jumps to the target chosen by the last IF_TARGET_EXIST trigger.
        /// TERMINATE runs pending callbacks but keeps the visited list.
        /// </summary>
        private void ProcessSequenceTargetOperate(SequenceTargetOperateValue kSequenceTargetOperateValue)
        {
            if (kSequenceTargetOperateValue.m_eSequenceTargetOperateType == SequenceTargetOperateType.SEARCH_TARGET)
            {
                m_kBeginSearchTargetPlace = p_kPlace;
                m_kSequenceTargetOperateValue = kSequenceTargetOperateValue;
                if (m_dResumePauseEntity != null)
                {
                    m_dResumePauseEntity();
                    Debug.LogError(string.Format("目标追踪回掉异常"));
                }
                m_dResumePauseEntity = null;
                m_aTargetedEntiy.Clear();
            }
            else if (kSequenceTargetOperateValue.m_eSequenceTargetOperateType == SequenceTargetOperateType.MOVE_TO_TARGET)
            {
                MoveToNextTarget();
            }
            else if (kSequenceTargetOperateValue.m_eSequenceTargetOperateType == SequenceTargetOperateType.TERMINATE)
            {
                if (m_dResumePauseEntity != null)
                {
                    m_dResumePauseEntity();
                    m_dResumePauseEntity = null;
                }
            }
        }

        /// <summary>
        /// Only camera shake is handled here, and only when this object is a MovableEntityObject;
        /// entries with zero or negative shake times are ignored.
        /// </summary>
        private void PerformEffect(List<SequenceEffectValue> aSequenceEffectValue)
        {
            foreach (SequenceEffectValue kSequenceEffectValue in aSequenceEffectValue)
            {
                if (kSequenceEffectValue.m_nShakeCameraTimes > 0)
                {
                    int nTimes = kSequenceEffectValue.m_nShakeCameraTimes;
                    if (this is MovableEntityObject)
                    {
                        (this as MovableEntityObject).ShakeCamera(kSequenceEffectValue.m_fShakeCameraAmplitude, (uint)nTimes);
                    }
                }
            }
        }

        /// <summary>
        /// Hides listed nodes, then shows listed nodes, so a node in both lists ends up visible. It
        /// moves the entity relative to itself or to the scene, and tints the Character-shader
        /// renderers under the listed nodes. Node names that GetNode cannot find are skipped.
        /// </summary>
        private void ModelOperate(ModelOperateValue kModelOperateValue)
        {
            foreach (string sInvisibleNode in kModelOperateValue.m_aInvisibleNode)
            {
                Transform kNode = GetNode(sInvisibleNode);
                if (kNode != null)
                {
                    kNode.gameObject.SetActive(false);
                }
            }
            foreach (string sVisibleNode in kModelOperateValue.m_aVisibleNode)
            {
                Transform kNode = GetNode(sVisibleNode);
                if (kNode != null)
                {
                    kNode.gameObject.SetActive(true);
                }
            }
            if (kModelOperateValue.m_eSpaceTranslateReferenceType != SpaceTranslateReferenceType.NONE)
            {
                if (kModelOperateValue.m_eSpaceTranslateReferenceType == SpaceTranslateReferenceType.SELF)
                {
                    Vector3 kPlace = p_kPlace;
                    Vector3 kOffset = kModelOperateValue.m_kSpaceTranslateOffset;
                    // SELF offsets are mirrored by facing: offset x 2 moves to +2 facing 1 and to
                    // -2 facing -1; SCENE instead sets the place to the offset outright.
                    kOffset.x *= (int)p_eDirection;
                    kPlace += kOffset;
                    p_kPlace = kPlace;
                }
                else if (kModelOperateValue.m_eSpaceTranslateReferenceType == SpaceTranslateReferenceType.SCENE)
                {
                    p_kPlace = kModelOperateValue.m_kSpaceTranslateOffset;
                }
            }
            foreach (KeyValuePair<string, Color> kValue in kModelOperateValue.m_kNodeColorTable)
            {
                string sNode = kValue.Key;
                Transform kNode = GetNode(sNode);
                if (kNode != null)
                {
                    Color kColor = kValue.Value;
                    Renderer[] kRenderers = kNode.GetComponentsInChildren<Renderer>();
                    foreach (Renderer _kRenderer in kRenderers)
                    {
                        // The exact name match leaves renderers already switched to transparent
                        // shaders by a fade untinted.
                        if (_kRenderer.material.shader.name == "Character" || _kRenderer.material.shader.name == "CharacterEx")
                        {
                            _kRenderer.material.SetColor("_IlluminColor", kColor);
                            _kRenderer.material.SetFloat("_IlluminFactor", 1.0f);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// While true, FixedUpdate skips both the base update and the sequence step, freezing the
        /// sequence.
        /// </summary>
        public bool StopSequence = false;
        public override void FixedUpdate()
        {
            if (StopSequence)
            {
                return;
            }
            base.FixedUpdate();
            if (m_kSequence != null)
            {
                m_kSequence.FixedUpdate();
            }
        }

        /// <summary>
        /// True while an alpha fade started by ChangeAlpha is running; Update steps the fade only
        /// while it is set.
        /// </summary>
        protected bool m_onChangeAlpha = false;
        /// <summary>
        /// Target alpha of the running fade.
        /// </summary>
        protected float m_alpha = 0;
        /// <summary>
        /// Alpha change applied per Update call, set once when the fade starts; positive for fading
        /// out, negative for fading in.
        /// </summary>
        protected float m_alphaFadeSpeed;

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (m_onChangeAlpha)
            {
                CheckChangeAlphaTimeout();
            }
        }
        /// <summary>
        /// Chooses which list of sequence names to switch to. FORCE always uses the main list.
        /// IF_REQUESTED uses the main list when the current sequence or this object has a pending
        /// trigger request. IF_ALIVE uses it when the entity is alive, judged by HP above 0 for a
        /// Beatener. IF_TARGET_EXIST uses it when GetNextTarget finds a target, stored in
        /// mShaZhenTarget. Otherwise the else list is used, but only when it is non-empty.
        /// </summary>
        void TriggerSequence(TriggerSequenceValue kTriggerSequenceValue)
        {
            if (kTriggerSequenceValue.m_eTriggerSequenceType == TriggerSequenceType.FORCE)
            {
                List<string> _kSequenceNameList = kTriggerSequenceValue.m_aSequenceName;
                AlterSequence(_kSequenceNameList);
                return;
            }
            if (kTriggerSequenceValue.m_eTriggerSequenceType == TriggerSequenceType.IF_REQUESTED)
            {
                // Reads the current sequence directly, so IF_REQUESTED is only meaningful while a
                // sequence is playing.
                if (m_kSequence.p_bRequestedTriggerAfterSequence || m_bRequestingTriggerAfterSequence)
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aSequenceName;
                    AlterSequence(_kSequenceNameList);
                }
                else
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aElseSequenceName;
                    if (_kSequenceNameList.Count > 0)
                    {
                        AlterSequence(_kSequenceNameList);
                    }
                }
                return;
            }

            if (kTriggerSequenceValue.m_eTriggerSequenceType == TriggerSequenceType.IF_ALIVE)
            {
                bool bAlive = m_kEntity.p_bAlive;
                Beatener kBeatener = m_kEntity as Beatener;
                if (kBeatener != null)
                {
                    bAlive = kBeatener.p_fHP > 0;
                }
                if (bAlive)
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aSequenceName;
                    AlterSequence(_kSequenceNameList);
                }
                else
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aElseSequenceName;
                    if (_kSequenceNameList.Count > 0)
                    {
                        AlterSequence(_kSequenceNameList);
                    }
                }
                return;
            }

            if (kTriggerSequenceValue.m_eTriggerSequenceType == TriggerSequenceType.IF_TARGET_EXIST)
            {
                mShaZhenTarget = GetNextTarget();
                if (mShaZhenTarget != null)
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aSequenceName;
                    AlterSequence(_kSequenceNameList);
                }
                else
                {
                    List<string> _kSequenceNameList = kTriggerSequenceValue.m_aElseSequenceName;
                    if (_kSequenceNameList.Count > 0)
                    {
                        AlterSequence(_kSequenceNameList);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Picks the sound for the entity's "schooltype" attribute string, falling back to the
        /// "%GENERIC_WAVE_KEY%" entry; when neither key is present, no sound is played.
        /// </summary>
        void PerformWave(Dictionary<string, string> kWaveTable)
        {
            if (kWaveTable == null)
            {
                return;
            }

            string schoolType = string.Empty;
            if (m_kEntity.Data != null)
            {
                DynamicAttribute dat = m_kEntity.Data.GetAttribute("schooltype");
                if (dat != null)
                {
                    schoolType = dat.AttributeValue.AsString();
                }
            }
            if (kWaveTable.ContainsKey(schoolType))
            {
                string key = kWaveTable[schoolType];
                PerformWave(key);
            }
            else if (kWaveTable.ContainsKey("%GENERIC_WAVE_KEY%"))
            {
                string sWave = kWaveTable["%GENERIC_WAVE_KEY%"];
                PerformWave(sWave);
            }
        }

        /// <summary>
        /// Uses the same school-type lookup and fallback key as PerformWave, but plays a category
        /// sound tied to this entity instead of a plain sound effect.
        /// </summary>
        void PerformVoice(Dictionary<string, string> kVoiceTable)
        {
            if (kVoiceTable == null)
            {
                return;
            }

            string schoolType = string.Empty;
            if (m_kEntity.Data != null)
            {
                DynamicAttribute kDynamicAttribute = m_kEntity.Data.GetAttribute("schooltype");
                if (kDynamicAttribute != null)
                {
                    schoolType = kDynamicAttribute.AttributeValue.AsString();
                }
            }
            if (kVoiceTable.ContainsKey(schoolType))
            {
                string key = kVoiceTable[schoolType];
                SoundManager.instance.PlayCategorySoundEffect(key, m_kEntity);
            }
            else if (kVoiceTable.ContainsKey("%GENERIC_WAVE_KEY%"))
            {
                string key = kVoiceTable["%GENERIC_WAVE_KEY%"];
                SoundManager.instance.PlayCategorySoundEffect(key, m_kEntity);
            }
        }

        /// <summary>
        /// The name passes through SoundManager.ReplaceSoundNameOnPC before playing, so the sound
        /// actually played can differ from the configured name.
        /// </summary>
        void PerformWave(string sWave)
        {
            string _sWave = SoundManager.ReplaceSoundNameOnPC(sWave);
            SoundManager.instance.PlaySoundEffect(_sWave, false);
        }

        /// <summary>
        /// Picks one name uniformly at random from the list. The "%Next%" entry, matched
        /// case-insensitively, advances to the performer's next sequence after the current one; any
        /// other name is played directly. The owning entity must be a Performer.
        /// </summary>
        void AlterSequence(List<string> aSequenceName)
        {
            int randomSeed = UnityEngine.Random.Range(0, aSequenceName.Count);
            string sRandomSequenceName = aSequenceName[randomSeed];
            Performer _kEntity = m_kEntity as Performer;
            if (sRandomSequenceName.ToLower() == "%Next%".ToLower())
            {
                _kEntity.TriggerNextSequence(p_sCurrentSequenceName);
            }
            else
            {
                _kEntity.p_kPerformerObject.PerformSequence(sRandomSequenceName);
            }
        }

        public void ClearAllSequenceGameObject()
        {
            if (m_kSequence != null)
            {
                m_kSequence.ClearAllGameObject();
            }
        }

        /// <summary>
        /// Creates one sequence object from its definition and sets up direction, appearance, hit
        /// box, physics, placement, scale, light and particles. It then either hands the object to
        /// dRegisterGameObject or schedules its destruction after m_fLifeTime. Direction comes from
        /// the reference object's WeaponProcessor or GameObjectProcessor when present, so
        /// projectiles spawned by projectiles keep their parent's direction.
        /// </summary>
        public void GenerateGameObject(GameObjectDefine kGameObjectDefine,
                                       GameObject kReferenceGameObject,
                                       Action<GameObject, GameObjectDefine> dRegisterGameObject)
        {
            GameObject _kGameObject = null;
            Direction eDirection = p_eDirection;
            if (kReferenceGameObject != null)
            {
                WeaponProcessor kProcessor = kReferenceGameObject.GetComponent<WeaponProcessor>();
                if (kProcessor != null)
                {
                    eDirection = kProcessor.m_eDirection;
                }
                else
                {
                    GameObjectProcessor kGameObjectProcessor = kReferenceGameObject.GetComponent<GameObjectProcessor>();
                    if (kGameObjectProcessor != null)
                    {
                        eDirection = kGameObjectProcessor.m_eDirection;
                    }
                }
            }
            // An empty resource yields an empty GameObject that still gets processors, physics and
            // placement.
            if (kGameObjectDefine.m_sResource != string.Empty)
            {
                Transform kGameObjectTemplateRoot =
                    GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
                // Template children are looked up with backslash-separated names, so forward
                // slashes in the resource path are converted first.
                string sGameObjectResource = kGameObjectDefine.m_sResource.Replace("/", "\\");
                Transform _kGameObject_ = kGameObjectTemplateRoot.Find(sGameObjectResource);
                // Templates must already exist under GenericTemplateSet; a missing one is logged
                // and nothing is created or registered.
                if (_kGameObject_ == null)
                {
                    Debug.LogError(string.Format("SequenceGameObject{0}未预加载", sGameObjectResource));
                    return;
                }
                if (kGameObjectDefine.m_eReflectType == ReflectType.PLANE)
                {
                    _kGameObject = GeneratePlaneEffect(_kGameObject_.gameObject,
                                                       kGameObjectDefine.m_kScale, eDirection);
                }
                else
                {
                    _kGameObject = UnityEngine.Object.Instantiate(_kGameObject_.gameObject) as GameObject;
                }
            }
            else
            {
                _kGameObject = new GameObject("SequenceGameObject");
            }

            // Combined speed is the definition's speed times the current sequence speed: 1.5 times
            // 2 gives 3. Exactly 1 leaves the object's animation speed unchanged.
            float fSpeed = kGameObjectDefine.m_fSpeed * (m_kSequence == null ? 1f : m_kSequence.p_fSpeed);
            if (fSpeed != 1f)
            {
                GameObjectHelper.SetGameObjectAnimateSpeed(_kGameObject, fSpeed);
            }

            // A non-zero collider size makes the object a weapon: a trigger box plus
            // WeaponProcessor. Otherwise it gets a GameObjectProcessor with no hit box.
            if (kGameObjectDefine.m_kColliderSize != Vector3.zero)
            {
                Vector3 kBoxSize = kGameObjectDefine.m_kColliderSize;
                if (kGameObjectDefine.m_eReflectType == ReflectType.PLANE)
                {
                    // Plane effects are scaled by their processor instead of by localScale, so the
                    // box size is multiplied by the scale here: size (1,2,1) with scale (3,1,1)
                    // gives (3,2,1).
                    kBoxSize = new Vector3(kBoxSize.x * kGameObjectDefine.m_kScale.x,
                                           kBoxSize.y * kGameObjectDefine.m_kScale.y,
                                           kBoxSize.z * kGameObjectDefine.m_kScale.z);
                }

                // Debug mode adds a translucent green cube of the same size, without its own
                // collider, to show the hit box.
                if (DebugConsole.Instance.bDebugCollid)
                {
                    GameObject kDebugCollider = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    kDebugCollider.transform.parent = _kGameObject.transform;
                    kDebugCollider.transform.localPosition = Vector3.zero;
                    kDebugCollider.transform.localScale = kBoxSize;
                    Renderer kDebugRenderer = kDebugCollider.GetComponent<Renderer>();
                    kDebugRenderer.material.shader = Shader.Find("Particles/Additive");
                    kDebugRenderer.material.SetColor("_TintColor", new Color(0f, 0.3f, 0f, 0.1f));
                    GameObject.DestroyImmediate(kDebugCollider.GetComponent<BoxCollider>());
                }

                BoxCollider _kBoxCollider = _kGameObject.AddComponent<BoxCollider>();
                _kBoxCollider.isTrigger = true;
                _kBoxCollider.size = kBoxSize;
                _kBoxCollider.center = Vector3.zero;
                WeaponProcessor kWeaponProcessor = _kGameObject.AddComponent<WeaponProcessor>();
                kWeaponProcessor.m_kGameObjectDefine = kGameObjectDefine;
                kWeaponProcessor.m_nDestroyAfterCollideTimes = kGameObjectDefine.m_nDestroyAfterCollideTimes;
                kWeaponProcessor.m_eDirection = eDirection;
                // Skill ID is inherited from the reference weapon first; only when that leaves it
                // 0 does the attacker's current skill ID fill it in.
                if (kReferenceGameObject != null)
                {
                    WeaponProcessor kProcessor = kReferenceGameObject.GetComponent<WeaponProcessor>();
                    if (kProcessor != null)
                    {
                        kWeaponProcessor.m_uSkillID = kProcessor.m_uSkillID;
                    }
                }
                if (m_kEntity is Attacker)
                {
                    Attacker kAttacker = m_kEntity as Attacker;
                    kWeaponProcessor.m_kSender = kAttacker;
                    if (kWeaponProcessor.m_uSkillID == 0)
                    {
                        kWeaponProcessor.m_uSkillID = kAttacker.p_uSkillID;
                    }
                }
            }
            else
            {
                GameObjectProcessor kProcessor = _kGameObject.AddComponent<GameObjectProcessor>();
                kProcessor.m_kGameObjectDefine = kGameObjectDefine;
                kProcessor.m_eDirection = eDirection;
                if (m_kEntity is Attacker)
                {
                    Attacker kAttacker = m_kEntity as Attacker;
                    kProcessor.m_kSender = kAttacker;
                }
            }

            Rigidbody _kRigidbody = _kGameObject.GetComponent<Rigidbody>();
            if (_kRigidbody == null)
            {
                _kRigidbody = _kGameObject.AddComponent<Rigidbody>();
            }
            if (kGameObjectDefine.m_eForceType == ForceType.GRAVITY)
            {
                _kRigidbody.useGravity = true;
            }
            else
            {
                _kRigidbody.useGravity = false;
            }
            Vector3 kVelocity = kGameObjectDefine.m_kVelocity;
            Transform kMeshTransform = GetNode(EntityGameObjectNodeType.ENTITY);
            //如果速度为0 则设置对象不被其他刚体移动 否则物体会因为速度为0产生位移！
            if (kVelocity == Vector3.zero)
            {
                _kRigidbody.isKinematic = true;
            }
            else
            {
                // Velocity x is mirrored by direction, so a configured (5,1,0) fired facing -1
                // moves at (-5,1,0).
                kVelocity.x = kVelocity.x * (int)eDirection;
                _kRigidbody.velocity = kVelocity;
            }

            Vector3 kTargetScale = kGameObjectDefine.m_kScale;

            // NONE places the object free in the world under SequenceGameObjectSet. SENDER,
            // SENDER_UP and SENDER_HEAD parent it to a node of this entity, and other bind types
            // leave it where it was created.
            if (kGameObjectDefine.m_eBindNodeType == BindNodeType.NONE)
            {
                _kGameObject.transform.parent = GameClient.Transform.Find("SequenceGameObjectSet");
                Vector3 kPlace = p_kPlace;
                // Spawning from a reference object starts at that object's position flattened to y
                // 0 instead of this entity's place.
                if (kReferenceGameObject != null)
                {
                    kPlace = kReferenceGameObject.transform.position;
                    kPlace.y = 0f;
                }
                Vector3 kOffsetPlace = kGameObjectDefine.m_kOffset;
                kOffsetPlace.x = kOffsetPlace.x * (int)eDirection;
                kPlace += kOffsetPlace;
                _kGameObject.transform.position = kPlace;

                // Scale follows the model mesh, with x forced to the facing sign. Scale (2,1,1),
                // mesh scale (-1.2,1.2,1.2) and facing LEFT give (-2.4,1.2,1.2); facing right
                // gives (2.4,1.2,1.2).
                kTargetScale.x *= kMeshTransform.localScale.x;
                if (eDirection == Direction.LEFT)
                {
                    kTargetScale.x = -Mathf.Abs(kTargetScale.x);
                }
                else
                {
                    kTargetScale.x = Mathf.Abs(kTargetScale.x);
                }
                kTargetScale.y *= kMeshTransform.localScale.y;
                kTargetScale.z *= Mathf.Abs(kMeshTransform.localScale.z);
                if (kGameObjectDefine.m_eReflectType != ReflectType.PLANE)
                {
                    // The window is below the smallest float step, so in effect only a scale x of
                    // exactly 1 skips adding a ParticleScaler.
                    if (kGameObjectDefine.m_kScale.x - 1f >= -1e-45f &&
                        kGameObjectDefine.m_kScale.x - 1f <= float.Epsilon)
                    {
                        //do nothing...
                    }
                    else
                    {
                        ParticleScaler _ParticleScaler = null;
                        _ParticleScaler = _kGameObject.AddComponent<ParticleScaler>();
                        if (_ParticleScaler != null)
                        {
                            // SCALE_DIRECTION keeps the sign of scale x for the particle scale,
                            // SCALE uses its magnitude; neither also rescales the GameObject,
                            // since localScale is set below.
                            if (kGameObjectDefine.m_eParticleScaleType == ParticleScaleType.SCALE_DIRECTION)
                            {
                                _ParticleScaler.particleScale = kGameObjectDefine.m_kScale.x;
                                _ParticleScaler.alsoScaleGameobject = false;
                            }
                            else if (kGameObjectDefine.m_eParticleScaleType == ParticleScaleType.SCALE)
                            {
                                _ParticleScaler.particleScale = Mathf.Abs(kGameObjectDefine.m_kScale.x);
                                _ParticleScaler.alsoScaleGameobject = false;
                            }
                        }
                    }
                }

                if (kGameObjectDefine.m_eReflectType == ReflectType.ANGLE)
                {
                    // The first child is reset to the container's origin so the rotations below
                    // pivot around the object's position; ANGLE objects need at least one child.
                    _kGameObject.transform.GetChild(0).transform.localPosition = Vector3.zero;

                    if (eDirection == Direction.RIGHT)
                    {
                        _kGameObject.transform.RotateAround(_kGameObject.transform.position, Vector3.up, kGameObjectDefine.m_kAngle.y);
                        _kGameObject.transform.RotateAround(_kGameObject.transform.position, Vector3.forward, kGameObjectDefine.m_kAngle.z);
                    }
                    else
                    {
                        Vector3 _kAngle = kGameObjectDefine.m_kAngle;

                        _kGameObject.transform.RotateAround(_kGameObject.transform.position, Vector3.up, kGameObjectDefine.m_kAngle.y);
                        // Facing left mirrors the z angle as 180 minus the angle, so 30 degrees
                        // becomes 150, while the y rotation is applied unchanged.
                        _kGameObject.transform.RotateAround(_kGameObject.transform.position, Vector3.forward, 180 - _kAngle.z);
                    }
                }
                else if (kGameObjectDefine.m_eReflectType == ReflectType.VELOCITY && kVelocity != Vector3.zero)
                {
                    // Rotates the object so its +X axis points along the already mirrored
                    // velocity. The rotation axis is the cross product and the angle is between +X
                    // and the velocity. Parallel vectors give a zero cross, so the up axis is used
                    // with 0 or 180 degrees depending on the dot product.
                    Vector3 kNormal_ = Vector3.right;
                    Vector3 kTarget_ = kVelocity;

                    Vector3 kCross = Vector3.Cross(kNormal_, kTarget_);
                    float fRotationAngle = Vector3.Angle(kNormal_, kTarget_);
                    if (kCross == Vector3.zero)
                    {
                        float fDot = Vector3.Dot(kNormal_, kTarget_);
                        if (fDot < 0f)
                        {
                            kCross = Vector3.up;
                            fRotationAngle = 180;
                        }
                        else
                        {
                            kCross = Vector3.up;
                            fRotationAngle = 0;
                        }
                    }
                    _kGameObject.transform.Rotate(kCross, fRotationAngle);
                    // Mirroring is done by the rotation here, so all scale components are made
                    // positive first.
                    kTargetScale.x = Math.Abs(kTargetScale.x);
                    kTargetScale.y = Math.Abs(kTargetScale.y);
                    kTargetScale.z = Math.Abs(kTargetScale.z);

                    var q = Quaternion.AngleAxis(fRotationAngle, kCross);
                    var localDirection = Vector3.forward;
                    var worldDirection = q * localDirection;
                    // When the rotation turns local forward to negative z, the z scale is flipped.
                    // Velocity (-5,0,0) takes the 180-degree branch, forward becomes (0,0,-1), and
                    // z scale becomes negative.
                    if (worldDirection.z < 0)
                    {
                        kTargetScale.z = -kTargetScale.z;
                    }
                }
                else if (kGameObjectDefine.m_eReflectType != ReflectType.PLANE)
                {
                    // PARTICLE objects are only mirrored when they hold a ParticleSystem, while
                    // ROTATEY and ROTATEZ always are. Mirroring uses a 180-degree rotation instead
                    // of a negative x scale.
                    bool bCheck = false;
                    if (kGameObjectDefine.m_eReflectType == ReflectType.PARTICLE)
                    {
                        ParticleSystem kParticleSystem = _kGameObject.GetComponentInChildren<ParticleSystem>();
                        if (kParticleSystem != null)
                        {
                            bCheck = true;
                        }
                    }
                    else if (kGameObjectDefine.m_eReflectType == ReflectType.ROTATEY ||
                             kGameObjectDefine.m_eReflectType == ReflectType.ROTATEZ)
                    {
                        bCheck = true;
                    }
                    if (bCheck)
                    {
                        kTargetScale.x = Math.Abs(kTargetScale.x);
                        if (eDirection == Direction.LEFT)
                        {
                            if (kGameObjectDefine.m_eReflectType == ReflectType.ROTATEZ)
                            {
                                _kGameObject.transform.eulerAngles = new Vector3(0f, 0f, 180f);
                            }
                            else
                            {
                                _kGameObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                                kTargetScale.z = -Mathf.Abs(kTargetScale.z);
                            }
                        }
                    }
                }
            }
            else if (kGameObjectDefine.m_eBindNodeType == BindNodeType.SENDER)
            {
                // SENDER prefers a "Follow Camera" node when the model has one, otherwise the
                // ENTITY node, and turns the object 180 degrees about y in that node's space.
                Transform kBindTransform;
                if (GetNode("Follow Camera") != null)
                {
                    kBindTransform = GetNode("Follow Camera");
                }
                else
                {
                    kBindTransform = GetNode(EntityGameObjectNodeType.ENTITY);

                }
                _kGameObject.transform.parent = kBindTransform;
                _kGameObject.transform.localPosition = kGameObjectDefine.m_kOffset;
                _kGameObject.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            }
            else if (kGameObjectDefine.m_eBindNodeType == BindNodeType.SENDER_UP)
            {
                Transform kBindTransform = GetNode(EntityGameObjectNodeType.ENTITY);
                _kGameObject.transform.parent = kBindTransform;
                float fHeight = m_kEntity.p_kEntityTemplate.m_kColliderSize.y;
                // SENDER_UP places the object above the model by the template collider height plus
                // the offset.
                _kGameObject.transform.localPosition = kGameObjectDefine.m_kOffset + Vector3.up * fHeight;
            }
            else if (kGameObjectDefine.m_eBindNodeType == BindNodeType.SENDER_HEAD)
            {
                Transform kBindTransform = GetNode("Bip01 HeadNub");
                // Without a head node, the object is destroyed at once and never registered.
                if (kBindTransform == null)
                {
                    GameObject.Destroy(_kGameObject);
                    return;
                }
                _kGameObject.transform.parent = kBindTransform;
                _kGameObject.transform.localPosition = kGameObjectDefine.m_kOffset;
                _kGameObject.transform.localEulerAngles = new Vector3(0f, 0f, 300f);
            }
            // For bound objects kTargetScale is still the raw m_kScale, since the mesh-based
            // adjustment above only runs for NONE; plane effects keep the scale set by their
            // processor.
            if (kGameObjectDefine.m_eReflectType != ReflectType.PLANE)
            {
                _kGameObject.transform.localScale = kTargetScale;
            }
            if (kGameObjectDefine.m_eLightType == GameObjectLightType.NODE)
            {
                Light light = _kGameObject.AddComponent<Light>();
                light.type = LightType.Point;
                light.color = kGameObjectDefine.m_kLightColor;
                light.intensity = kGameObjectDefine.m_fLightIntensity;
                // ForceVertex makes the point light render per vertex only.
                light.renderMode = LightRenderMode.ForceVertex;
            }

            if (kGameObjectDefine.m_kParticleList != null)
            {
                foreach (ParticleDefine it in kGameObjectDefine.m_kParticleList)
                {
                    // Each particle definition names a child node; a positive rate replaces that
                    // particle system's emission rate, while zero or less keeps the template rate.
                    ParticleSystem pri = TransformHelper.GetNode(_kGameObject.transform, it.Name).particleSystem;
                    if (it.EmissionRate > 0f)
                    {
                        pri.emissionRate = it.EmissionRate;
                    }
                }
            }
            // A register callback takes over the object's lifetime; only without one is the
            // lifetime applied, and a lifetime of 0 or less with no callback leaves the object
            // alive.
            if (dRegisterGameObject != null)
            {
                dRegisterGameObject(_kGameObject, kGameObjectDefine);
            }
            else if (kGameObjectDefine.m_fLifeTime > 0f)
            {
                GameObject.Destroy(_kGameObject, kGameObjectDefine.m_fLifeTime);
            }
        }

        /// <summary>
        /// With no sequence playing every behave state is allowed; otherwise the current sequence
        /// decides.
        /// </summary>
        public bool BeAbleBehave(BehaveStateType eAbleBehaveStateType)
        {
            if (m_kSequence == null)
            {
                return true;
            }
            bool bAble = m_kSequence.BeAbleBehave(eAbleBehaveStateType);
            return bAble;
        }

        /// <summary>
        /// With no sequence playing every beat operation is allowed.
        /// </summary>
        public bool BeAbleBeat(BeatOperateType eBeatOperateType)
        {
            if (m_kSequence == null)
            {
                return true;
            }
            bool bAble = m_kSequence.BeAbleBeat(eBeatOperateType);
            return bAble;
        }

        /// <summary>
        /// Forwards a timed speed change to the current sequence; without one the call does
        /// nothing.
        /// </summary>
        public void SetSequenceSpeedInTimeLength(SequenceSpeedChannel eSequenceSpeedChannel, float fSpeed, float fTimeLength)
        {
            if (m_kSequence != null)
            {
                m_kSequence.BeginSetSequenceSpeedInTimeLength(eSequenceSpeedChannel, fSpeed, fTimeLength);
            }
        }

        public void SetSequenceSpeed(SequenceSpeedChannel eSequenceSpeedChannel, float fSpeed)
        {
            if (m_kSequence != null)
            {
                m_kSequence.SetSequenceSpeed(eSequenceSpeedChannel, fSpeed);
            }
        }

        /// <summary>
        /// Forwards to the owning entity, which must be a Performer.
        /// </summary>
        public void OnAbleBehaveStateChange(string sSequenceName)
        {
            Performer _kEntity = m_kEntity as Performer;
            _kEntity.OnAbleBehaveStateChange(sSequenceName);
        }

        /// <summary>
        /// Folds the animation's horizontal root offset into the entity's place when a sequence
        /// ends, so the model does not snap back. The multiplier sx is the product of the parents'
        /// x scales, or z scales when the reflect type is not SCALE, from the animate target up to
        /// the ENTITY node. It is the facing value when those nodes are the same. Skipped on server
        /// worlds and when p_bProcessAnimatePlaceOffset is false.
        /// </summary>
        public void OnDeactiveSequence()
        {
            if (!m_bProcessAnimatePlaceOffset)
                return;
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.SERVER)
            {
                return;
            }
            Transform kAnimateTarget = GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
            var offsetX = kAnimateTarget.localPosition.x;
            var offsetZ = kAnimateTarget.localPosition.z;
            float sx = 1;

            Transform trans = GetNode(EntityGameObjectNodeType.ENTITY);
            Transform AnimateTarget = kAnimateTarget;
            if (trans != kAnimateTarget)
            {
                // The walk stops at the ENTITY node or at the top of the hierarchy, whichever
                // comes first.
                do
                {
                    AnimateTarget = AnimateTarget.parent;
                    if (null == AnimateTarget) { break; }

                    if (p_eGameObjectReflectType == GameObjectReflectType.SCALE)
                    {
                        sx *= AnimateTarget.localScale.x;
                    }
                    else
                    {
                        sx *= AnimateTarget.localScale.z;
                    }
                } while (AnimateTarget != trans);
            }
            else
            {
                sx = (int)p_eDirection;
            }

            // Example: local x 1.5 with one parent scaled -1 gives sx -1, so offsetX is -1.5 and
            // the place moves +1.5 in x. The z offset uses the magnitude of sx only.
            offsetX *= sx;
            offsetZ *= System.Math.Abs(sx);

            Vector3 localPosition = kAnimateTarget.localPosition;
            // Only x on the animate target is zeroed; its z offset is subtracted from the place
            // but left on the node.
            localPosition.x = 0;
            kAnimateTarget.localPosition = localPosition;

            Vector3 kPlace = p_kPlace;
            kPlace.x -= offsetX;
            kPlace.z -= offsetZ;
            p_kPlace = kPlace;

            // Movable objects get their shadow back and leave the skill-movement state once the
            // sequence ends.
            if (this is MovableEntityObject)
            {
                (this as MovableEntityObject).SetShadow(true);
                (this as MovableEntityObject).IsMove4Skill = false;
            }
        }

        /// <summary>
        /// Builds a new list on every read. It is empty unless the entity may currently be beaten
        /// and the current sequence's behave state set has result types; each missing piece is
        /// logged.
        /// </summary>
        public List<BeatenResultType> p_aBeatenResultType
        {
            get
            {
                List<BeatenResultType> aBeatenResultType = new List<BeatenResultType>();
                bool bAble = this.BeAbleBehave(BehaveStateType.BEATEN);
                if (bAble)
                {
                    if (this.m_kSequence != null)
                    {
                        if (this.m_kSequence.p_kAbleBehaveStateSet != null)
                        {
                            if (this.m_kSequence.p_kAbleBehaveStateSet.m_aBeatenResultType != null)
                            {
                                aBeatenResultType.AddRange(this.m_kSequence.p_kAbleBehaveStateSet.m_aBeatenResultType);
                            }
                            else
                            {
                                Debug.Log(string.Format("{0}m_aBeatenResultType为空", m_kGameObject.name));
                            }
                        }
                        else
                        {
                            Debug.Log(string.Format("{0}p_kAbleBehaveStateSet为空", m_kGameObject.name));
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("{0}m_kSequence为空", m_kGameObject.name));
                    }
                }
                return aBeatenResultType;
            }
        }

        /// <summary>
        /// Without a sequence this reports false, not over.
        /// </summary>
        public bool BeSequenceOverAnimateTime()
        {
            if (m_kSequence != null)
            {
                return m_kSequence.BeOverAnimateTime();
            }
            return false;
        }

        /// <summary>
        /// Last requested animation name, even when Animate fell back to "idle"; an empty string
        /// marks that Animate has not run yet.
        /// </summary>
        string m_sAnimation = string.Empty;

        public string AnimationName
        {
            get
            {
                return m_sAnimation;
            }
        }

        /// <summary>
        /// Plays an animation on the ANIMATE_SET node's Animation, or on the animate target's
        /// parent when that node has none, falling back to "idle" for unknown clips. The first call
        /// plays directly. A loop following a loop, and every call on a server world, cross-fades
        /// over fFadeTimeLength. Any other change stops the clip if playing and restarts it with no
        /// fade. fBeginTimeRate is a fraction of the clip length: 0.25 of a 2 s clip starts at 0.5
        /// s.
        /// </summary>
        public AnimationState Animate(string sAnimation, float fSpeed, WrapMode eMode, float fFadeTimeLength, float fBeginTimeRate = 0)
        {
            bool bFirstTime = m_sAnimation == string.Empty;
            m_sAnimation = sAnimation;

            Transform kAnimateSetTransform = GetNode(EntityGameObjectNodeType.ANIMATE_SET);
            Animation kAnimation = kAnimateSetTransform.animation;
            if (kAnimation == null)
            {
                Transform kAnimateTarget = GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
                kAnimateSetTransform = kAnimateTarget.parent;
                kAnimation = kAnimateSetTransform.animation;
            }

            var anim = kAnimation[sAnimation];
            if (anim == null)
            {
                sAnimation = "idle";
                anim = kAnimation[sAnimation];
            }
            anim.speed = fSpeed;
            kAnimation.wrapMode = eMode;
            if (fBeginTimeRate > 0f)
            {
                float fAnimateTime = anim.length * fBeginTimeRate;
                anim.time = fAnimateTime;
            }
            if (bFirstTime)
            {
                kAnimation.Play(sAnimation);
            }
            else if ((m_eWrapMode == WrapMode.Loop && eMode == WrapMode.Loop) || GameClient.Instance.p_kWorld.p_eWorldType == WorldType.SERVER)
            {
                kAnimation.CrossFade(sAnimation, fFadeTimeLength);
            }
            else
            {
                if (kAnimation.IsPlaying(sAnimation))
                {
                    kAnimation.Stop(sAnimation);
                }
                kAnimation.CrossFade(sAnimation, 0);
            }
            // Stored after the switch so the next call compares against this call's mode.
            m_eWrapMode = eMode;
            Transform kAnimateTarget_ = GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
            Vector3 localPosition = kAnimateTarget_.localPosition;
            // Root motion in x is discarded at every animation start; OnDeactiveSequence does the
            // same after first moving the entity by the offset.
            localPosition.x = 0;
            kAnimateTarget_.localPosition = localPosition;
            return anim;
        }

        /// <summary>
        /// Gear IDs whose style change is still in progress; a repeated request for the same ID is
        /// logged and dropped until the style generator's callback removes it.
        /// </summary>
        protected List<uint> m_aChangingGearID = new List<uint>();

        public void ChangeStyle(uint styleComponentID, int level = -1)
        {
            if (m_aChangingGearID.Contains(styleComponentID))
            {
                Debug.LogError("重复更换武器");
                return;
            }
            m_aChangingGearID.Add(styleComponentID);
            // The callback clears the pending ID and rebuilds the renderer caches, since the new
            // gear brings new renderers.
            m_kStyleGenerator.ChangeGear(styleComponentID, level, delegate(AvatarMgr am)
            {
                if (m_aChangingGearID.Contains(styleComponentID))
                {
                    m_aChangingGearID.Remove(styleComponentID);
                }
                ResetRenderers(am);
            });
        }

        /// <summary>
        /// Reads the item's "itemgearid" attribute and applies it at level 1; items without that
        /// attribute are ignored.
        /// </summary>
        public void ChangeStyle(Item kItem)
        {
            DynamicAttribute atr = kItem.GetAttribute("itemgearid");
            if (atr != null)
            {
                UInt32 uStyleId = atr.AttributeValue.AsUInt();
                ChangeStyle(uStyleId, 1);
            }
        }

        public void ShowOrHiteGear(GearType eGearType, bool bIsShowOrHite)
        {
            if (bIsShowOrHite)
            {
                m_kStyleGenerator.ShowGear(eGearType);
                return;
            }
            m_kStyleGenerator.HideGear(eGearType);
        }

        /// <summary>
        /// ID 0 is ignored; any other ID uses the default level of -1.
        /// </summary>
        public void ChangeAvatarStyle(uint avatarID)
        {
            if (avatarID != 0)
                ChangeStyle(avatarID);
        }

        /// <summary>
        /// Ignores callbacks from a style generator other than the current one. Otherwise it
        /// rebuilds the renderer list from the first child and the shader-name list in the same
        /// order. New Character renderers get illumination entries using their raw factor; existing
        /// entries are kept as they were.
        /// </summary>
        void ResetRenderers(AvatarMgr am)
        {
            if (am != m_kStyleGenerator)
                return;
            if (gameObject())
            {
                m_renderers = gameObject().transform.GetChild(0).GetComponentsInChildren<Renderer>();

                m_strShaders = new string[Renderers.Length];
                for (int i = 0, imax = Renderers.Length; i < imax; i++)
                {
                    m_strShaders[i] = Renderers[i].material.shader.name;

                    if (!m_illuminDict.ContainsKey(Renderers[i].name))
                    {
                        if (Renderers[i].material.shader.name != "Character" && Renderers[i].material.shader.name != "CharacterEx")
                            continue;
                        Illumin il;
                        il.color = Renderers[i].material.GetColor("_IlluminColor");
                        il.factor = Renderers[i].material.GetFloat("_IlluminFactor");
                        m_illuminDict.Add(Renderers[i].name, il);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the main color only on opaque "Character" and "CharacterEx" renderers, skipping
        /// destroyed ones; the color's alpha also becomes the material alpha.
        /// </summary>
        public void SetSceneActorColor(Color color)
        {
            var count = Renderers.Length;

            for (int i = 0; i < count; ++i)
            {
                if (Renderers[i] == null)
                    continue;
                if ((Renderers[i].material.shader.name != "Character" && Renderers[i].material.shader.name != "CharacterEx"))
                    continue;
                Renderers[i].material.color = color;
            }
        }

        /// <summary>
        /// Samples the scene lightmap under the entity. A ray is cast from 2 units above the place
        /// straight down for up to 100 units with layer mask 1024, the second UV set at the hit is
        /// read, and the matching pixel of the hit material's _LightMap is returned. Every failure
        /// returns the all-zero Color, which callers treat as "no sample".
        /// </summary>
        protected Color GetLightMapColor()
        {
            if (this.gameObject() == null)
            {
                return new Color();
            }
            RaycastHit hit;
            if (!Physics.Raycast(p_kPlace + new Vector3(0f, 2f, 0f), new Vector3(0f, -1f, 0f), out hit, 100f, 1024))
            {
                return new Color();
            }
            MeshRenderer meshRenderer = hit.transform.GetComponent<MeshRenderer>();
            if (meshRenderer == null || meshRenderer.material == null)
            {
                return new Color();
            }
            Vector2 uv = hit.textureCoord2;
            if (!meshRenderer.material.HasProperty("_LightMap"))
            {
                return new Color();
            }
            var IIlluminTex = meshRenderer.material.GetTexture("_LightMap") as Texture2D;
            if (IIlluminTex != null)
            {
                var s = meshRenderer.material.GetTextureScale("_LightMap");
                var o = meshRenderer.material.GetTextureOffset("_LightMap");
                // Pixel = uv times texture size times tiling, plus texture size times offset: uv.x
                // 0.5 on a 256-wide map with tiling 1 and offset 0 reads column 128.
                int x = (int)(uv.x * (IIlluminTex.width * s.x) + (IIlluminTex.width * o.x));
                int y = (int)(uv.y * (IIlluminTex.height * s.y) + (IIlluminTex.height * o.y));
                Color c = IIlluminTex.GetPixel(x, y);
                return c;
            }


            return new Color();
        }

        /// <summary>
        /// Puts back the recorded illumination color and factor on every character renderer, opaque
        /// or transparent since the match is by name ending, writing only values that differ;
        /// renderers without a record are left as they are.
        /// </summary>
        public virtual void RestoreIllumin()
        {
            var count = Renderers.Length;

            for (int i = 0; i < count; ++i)
            {
                if (Renderers[i] == null)
                    continue;
                if (!Renderers[i].material.shader.name.EndsWith("Character") && !Renderers[i].material.shader.name.EndsWith("CharacterEx"))
                    continue;
                string name = Renderers[i].name;
                if (m_illuminDict.ContainsKey(name))
                {
                    if (Renderers[i].material.GetColor("_IlluminColor") != m_illuminDict[name].color)
                    {
                        Renderers[i].material.SetColor("_IlluminColor", m_illuminDict[name].color);
                    }

                    if (Renderers[i].material.GetFloat("_IlluminFactor") != m_illuminDict[name].factor)
                    {
                        Renderers[i].material.SetFloat("_IlluminFactor", m_illuminDict[name].factor);
                    }
                }
            }
        }
        /// <summary>
        /// Unknown renderer names get a neutral record: zero color and factor 1, so scaling by it
        /// leaves the lightmap value unchanged.
        /// </summary>
        public Illumin GetIlluminInfo(string name)
        {
            if (!m_illuminDict.ContainsKey(name))
            {
                Illumin info;
                info.color = new Color();
                info.factor = 1.0f;
                return info;
            }
            return m_illuminDict[name];
        }

        /// <summary>
        /// Applies one illumination color and factor to all opaque character renderers;
        /// RestoreIllumin undoes it from the recorded baseline.
        /// </summary>
        public void ChangeIllumin(Color color, float factor)
        {
            var count = Renderers.Length;

            for (int i = 0; i < count; ++i)
            {
                if (Renderers[i].material.shader.name != "Character" && Renderers[i].material.shader.name != "CharacterEx")
                    continue;
                Renderers[i].material.SetColor("_IlluminColor", color);
                Renderers[i].material.SetFloat("_IlluminFactor", factor);
            }
        }

        /// <summary>
        /// Place used for the last lightmap sample; moves under 0.01 units reuse the previous
        /// result.
        /// </summary>
        protected Vector3 mPrevShadowLoc = Vector3.zero;
        /// <summary>
        /// Last applied gray value; starting at -1 ensures the first real sample differs by more
        /// than the 0.01 threshold.
        /// </summary>
        protected float mShadowGrayScale = -1;

        /// <summary>
        /// Darkens or brightens the model by the lightmap under it. The sample's gray value,
        /// weighted 0.299/0.587/0.114 over red, green and blue, multiplies each renderer's recorded
        /// factor and m_fLightMaptIntensity. Example: factor 1, gray 0.5, intensity 2 give an
        /// _IlluminFactor of 1. Updates are skipped for small moves, missing samples and gray
        /// changes under 0.01.
        /// </summary>
        public virtual void ComputeActorShadowColor()
        {
            if (Vector3.Distance(mPrevShadowLoc, p_kPlace) < 0.01f)
            {
                return;
            }

            mPrevShadowLoc = p_kPlace;

            Color shadowLightMapColor = GetLightMapColor();
            if (shadowLightMapColor == new Color())
            {
                return;
            }

            float grayScale = shadowLightMapColor.r * 0.299f + shadowLightMapColor.g * 0.587f + shadowLightMapColor.b * 0.114f;
            if (Mathf.Abs(grayScale - mShadowGrayScale) < 0.01f)
            {
                // 量化色差，大于某值渐变更新渲染上的颜色值
                return;
            }

            mShadowGrayScale = grayScale;

            Renderer[] renderers = GetRenderer();

            for (int i = 0, imax = renderers.Length; i < imax; i++)
            {
                if (renderers[i] == null)
                    continue;
                if (renderers[i].material.HasProperty("_IlluminFactor"))
                {
                    Illumin info = GetIlluminInfo(renderers[i].name);
                    renderers[i].material.SetFloat("_IlluminFactor", info.factor * grayScale * m_fLightMaptIntensity);
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can supply a different bone root; NearToEntity and GetNextTarget
        /// call it on other performers to find where they stand.
        /// </summary>
        public virtual Transform BONEROOT()
        {
            return m_boneRoot;
        }
        public Transform ShadowRoot
        {
            get
            {
                return m_shadowRoot;
            }
        }
        /// <summary>
        /// Refreshes the cached shadow root from the effect registered under m_shadowID. The cache
        /// keeps its previous value when the effect or its root is gone.
        /// </summary>
        public Transform GetShadowRoot()
        {
            EffectManager.effectObj m_shadow = EffectManager.instance.GetEffect(m_shadowID);
            if (m_shadow != null && m_shadow.effectRoot != null)
            {
                m_shadowRoot = m_shadow.effectRoot.transform;
            }
            return m_shadowRoot;
        }

        /// <summary>
        /// Changes nothing until both the cached shadow root and the bone root exist.
        /// </summary>
        public void SetShadow(bool isShow)
        {
            if (ShadowRoot == null)
                return;
            if (BONEROOT() == null)
                return;
            ShadowRoot.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Fades from fully opaque to the given alpha.
        /// </summary>
        public void ChangeAlpha(float alpha, float fadeTime)
        {
            ChangeAlpha(1f, alpha, fadeTime);
        }

        /// <summary>
        /// Starts a fade. Renderers get the start alpha after their shaders switch: particles to
        /// the alpha-blended particle shader through _TintColor, character shaders to their
        /// transparent variants, and others through _TintColor when present. The per-Update step is
        /// (from - to) / fadeTime times the current frame time: 1 to 0 over 0.5 s at 0.02 s frames
        /// gives 0.04 per Update, about 25 updates. If any needed shader is unsupported, nothing
        /// starts.
        /// </summary>
        public void ChangeAlpha(float from, float to, float fadeTime)
        {
            var transparent = Shader.Find("Transparent/Character");
            var transparentEx = Shader.Find("Transparent/CharacterEx");
            var particle = Shader.Find("Particles/Alpha Blended");
            if (transparent.isSupported == false || !transparentEx.isSupported || !particle.isSupported)
            {
                return;
            }
            for (int i = 0, imax = Renderers.Length; i < imax; i++)
            {
                if (Renderers[i] is ParticleSystemRenderer)
                {
                    Renderers[i].material.shader = particle;
                    Renderers[i].material.SetColor("_TintColor", new Color(1f, 1f, 1f, from));
                }
                else if (Renderers[i].material.shader.name.StartsWith("Character"))
                {
                    if (Renderers[i].material.shader.name.Equals("Character"))
                    {
                        Renderers[i].material.shader = transparent;
                    }
                    else
                    {
                        Renderers[i].material.shader = transparentEx;
                    }
                    Renderers[i].material.color = new Color(Renderers[i].material.color.r, Renderers[i].material.color.g, Renderers[i].material.color.b, from);
                }
                else if (Renderers[i].material.HasProperty("_TintColor"))
                {
                    Color color = Renderers[i].material.GetColor("_TintColor");
                    color.a = from;
                    Renderers[i].material.SetColor("_TintColor", color);
                }
            }
            m_alpha = to;
            // The step uses this frame's delta time once, so the actual duration depends on later
            // frame times.
            m_alphaFadeSpeed = (from - to) / fadeTime * Time.deltaTime;
            m_onChangeAlpha = true;
        }

        /// <summary>
        /// Advances the fade by one step on every renderer. The fade ends as soon as any main-color
        /// renderer not named "CubeCollider" reaches or passes the target in the fade's direction.
        /// At target 0 the shadow is hidden and OnChangeAlphaFinished runs. With a target above 0
        /// every renderer gets its original shader back from m_strShaders by index.
        /// </summary>
        private void CheckChangeAlphaTimeout()
        {
            for (int i = 0, imax = Renderers.Length; i < imax; i++)
            {
                if (Renderers[i].material.HasProperty("_TintColor"))
                {
                    // SelfLight using _TintColor
                    Color color = Renderers[i].material.GetColor("_TintColor");
                    color.a -= m_alphaFadeSpeed;
                    Renderers[i].material.SetColor("_TintColor", color);
                }
                else
                {
                    // shader = character
                    Renderers[i].material.color = new Color(Renderers[i].material.color.r, Renderers[i].material.color.g, Renderers[i].material.color.b, Renderers[i].material.color.a - m_alphaFadeSpeed);

                    // The direction checks keep a fade-out from stopping on a renderer already
                    // below the target at its start, and likewise for a fade-in.
                    if (Renderers[i].material.color.a <= m_alpha && !Renderers[i].name.Equals("CubeCollider") && m_alphaFadeSpeed > 0f)
                    {
                        m_onChangeAlpha = false;
                    }
                    else if (Renderers[i].material.color.a >= m_alpha && !Renderers[i].name.Equals("CubeCollider") && m_alphaFadeSpeed < 0f)
                    {
                        m_onChangeAlpha = false;
                    }
                }
            }
            // if alpha change to zero, set shadow inactive
            if (ShadowRoot && !m_onChangeAlpha && m_alpha == 0)
            {
                ShadowRoot.gameObject.SetActive(false);
                OnChangeAlphaFinished();
            }
            //else restore alpha transparent to original shaders
            else if (!m_onChangeAlpha && m_alpha > 0)
            {
                // Relies on m_strShaders still matching Renderers index for index, which
                // ResetRenderers keeps by rebuilding both together.
                for (int i = 0, imax = Renderers.Length; i < imax; i++)
                {
                    Renderers[i].material.shader = Shader.Find(m_strShaders[i]);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called once a fade to alpha 0 has finished and the shadow was
        /// hidden.
        /// </summary>
        protected virtual void OnChangeAlphaFinished()
        {

        }

        /// <summary>
        /// Length of the "sq_die" sequence's animation divided by its speed: a 1.2 s clip at speed
        /// 2 lasts 0.6 s. A missing clip is logged and 0.5 s is returned.
        /// </summary>
        public float GetDieSequenceTimeLength()
        {
            SequenceTable kSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            SequenceValue kSequenceValue = kSequenceTable.GetSequenceValue("sq_die", p_kEntity);
            Transform kAnimateSetTransform = GetNode(EntityGameObjectNodeType.ANIMATE_SET);
            Animation kAnimation = kAnimateSetTransform.animation;
            AnimationState kAnimationState = kAnimation[kSequenceValue.m_sAnimation];
            if (kAnimationState == null)
            {
                Debug.LogError(string.Format("can't find animation"));
                return 0.5f;
            }
            float fTimeLength = kAnimationState.length / kSequenceValue.m_fSpeed;
            return fTimeLength;
        }

        /// <summary>
        /// Without a sequence this reports false, not over.
        /// </summary>
        public bool BeSequenceOver()
        {
            if (m_kSequence != null)
            {
                return m_kSequence.BeOver();
            }
            return false;
        }

        /// <summary>
        /// Spawns an afterimage. The model is cloned, weapon and effect objects under the clone are
        /// removed, and the clone goes under SequenceGameObjectSet. Its animation is frozen to the
        /// current clip at the sequence's current time and handed to a GameObjectEffectProcessor
        /// set from kMirageValue. The clone is added to the sequence's afterimage list.
        /// </summary>
        public void Mirage(MirageValue kMirageValue)
        {
            // Removing the iTween component first keeps the clone from copying a running tween.
            iTween itween = m_kGameObject.GetComponent<iTween>();
            if (itween != null)
            {
                GameObject.DestroyImmediate(itween);
            }

            GameObject kMirageGameObject = UnityEngine.Object.Instantiate(m_kGameObject) as GameObject;
            WeaponProcessor[] kWeaponProcessorList = kMirageGameObject.GetComponentsInChildren<WeaponProcessor>();
            foreach (WeaponProcessor kWeaponProcessor in kWeaponProcessorList)
            {
                UnityEngine.Object.Destroy(kWeaponProcessor.gameObject);
            }
            GameObjectProcessor[] kGameObjectProcessorList = kMirageGameObject.GetComponentsInChildren<GameObjectProcessor>();
            foreach (GameObjectProcessor kGameObjectProcessor in kGameObjectProcessorList)
            {
                UnityEngine.Object.Destroy(kGameObjectProcessor.gameObject);
            }
            Transform kContainerTransform = GameClient.Transform.Find("SequenceGameObjectSet");
            kMirageGameObject.transform.parent = kContainerTransform;
            Transform kModelTransform = kMirageGameObject.transform.GetChild(0);
            Animation kModelAnimation = kModelTransform.animation;
            Transform kAnimateSetTransform = GetNode(EntityGameObjectNodeType.ANIMATE_SET);
            Animation kAnimation = kAnimateSetTransform.animation;
            AnimationState sourceAnimationState = kModelAnimation[m_sAnimation];
            // When the clone has no clip named like the current animation, it is destroyed and no
            // afterimage is made.
            if (sourceAnimationState == null)
            {
                UnityEngine.Object.Destroy(kMirageGameObject);
                return;
            }
            AnimationState animationState = kAnimation[m_sAnimation];
            sourceAnimationState.time = m_kSequence.p_fTime;
            kModelAnimation.Play(m_sAnimation);
            GameObjectEffectProcessor kEffectProcessor = kMirageGameObject.AddComponent<GameObjectEffectProcessor>();
            kEffectProcessor.Initialize(kMirageValue);
            kEffectProcessor.m_fAnimateTime = m_kSequence.p_fTime;
            kEffectProcessor.m_sAnimation = m_sAnimation;
            if (m_kSequence != null)
            {
                m_kSequence.p_aMirageGameObject.Add(kMirageGameObject);
            }
        }

        /// <summary>
        /// Used at initialization to set a renderer's baseline factor. Without a lightmap sample,
        /// or when the gray value is within 0.01 of the last applied one, the material factor is
        /// returned unchanged. Otherwise it is scaled by gray and intensity: factor 1, gray 0.4 and
        /// intensity 2 give 0.8.
        /// </summary>
        float GetComputIlluminFactor(Renderer renderer)
        {
            Color shadowLightMapColor = GetLightMapColor();
            if (shadowLightMapColor == new Color())
            {
                return renderer.material.GetFloat("_IlluminFactor");
            }

            float grayScale = shadowLightMapColor.r * 0.299f + shadowLightMapColor.g * 0.587f + shadowLightMapColor.b * 0.114f;
            if (Mathf.Abs(grayScale - mShadowGrayScale) < 0.01f)
            {
                // 量化色差，大于某值渐变更新渲染上的颜色值
                return renderer.material.GetFloat("_IlluminFactor");
            }
            Illumin info = GetIlluminInfo(renderer.name);
            return renderer.material.GetFloat("_IlluminFactor") * grayScale * m_fLightMaptIntensity;
        }

    }
}
