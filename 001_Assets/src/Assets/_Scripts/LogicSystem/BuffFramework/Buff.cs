/*
 * Defines timed buffs whose effects are driven by a per-buff timeline of events.
 * BuffEventTable.Init parses XML, builds a SortedDictionary from trigger time to event lists, and
 * attaches it to a template that BuffFactory already holds. CreateBuff clones that template:
 * attributes are deep-copied, but the event table is shared by reference. Begin fires the events
 * at time 0, and Update advances the buff's age and fires events whose time falls inside the
 * elapsed window, plus periodic repeats. End destroys what the buff spawned, removes buffs it
 * spread to other entities, takes back its speed changes and restores alpha. The performer must be
 * assigned before Begin, Update or End, because most effect branches use it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// An attribute set tagged with a LogicObjType; the parameterless constructor leaves the type
    /// at the enum's default value.
    /// </summary>
    public class LogicObj : AttributeSet
    {
        private LogicObjType m_logicType;
        public LogicObj()
        {
        }

        public LogicObj(LogicObjType logicType)
        {
            this.m_logicType = logicType;
        }

        public LogicObjType LogicType
        {
            get
            {
                return this.m_logicType;
            }
        }
    }

    /// <summary>
    /// A single buff instance: attributes inherited from AttributeSet, a lifetime, an age, and a
    /// timeline of events applied to its performer.
    /// </summary>
    public class Buff : LogicObj
    {
        /// <summary>
        /// Key that Begin fires. Update's first branch only fires keys strictly greater than the
        /// previous age, and the age starts at 0, so a key of 0 is never reached there and needs
        /// Begin.
        /// </summary>
        private const float BEGIN_BUFF_EVENT_TIME = 0;
        /// <summary>
        /// Entity ID looked up in HandleBuffEvent when an AddAttribute event takes its value from
        /// the Sender.
        /// </summary>
        public uint m_uSenderID;
        /// <summary>
        /// Copied by Clone, so every instance made from a template carries the template's value.
        /// </summary>
        public bool m_bScenarioRemoveSelf;
        /// <summary>
        /// Set together with m_bAbsorbHP in Initialize, and only when the "damageabsorbrate"
        /// attribute exists.
        /// </summary>
        private float m_fAbsorbHPRate;
        public bool m_bAbsorbHP;
        /// <summary>
        /// These two states are overwritten by every handled event. The last event fired decides
        /// them, even when that event had no element setting them.
        /// </summary>
        private BuffControlState m_eBuffControlState;
        private VisibleInEntityViewState m_eVisibleInEntityViewState;
        /// <summary>
        /// Set to true by an event whose alliance operation is TURN; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool m_bConfused;
        private uint m_uID;
        /// <summary>
        /// Total duration. Update stops advancing m_fExistTime once it reaches this value.
        /// </summary>
        private float m_fLifeTime;
        /// <summary>
        /// Accumulated age in seconds. It starts at 0, and the last Update step can push it past
        /// m_fLifeTime.
        /// </summary>
        private float m_fExistTime;
        /// <summary>
        /// Damage scale keyed by school type, merged from handled events. A later event overwrites
        /// a key an earlier event set.
        /// </summary>
        public Dictionary<string, float> m_kDamageScaleTable = new Dictionary<string, float>();
        /// <summary>
        /// Maps trigger time to the events fired at that time, in ascending key order. Clone shares
        /// this same instance, and BuffEventTable.Init replaces it on the template, so clones made
        /// before Init keep the older table.
        /// </summary>
        public SortedDictionary<float, List<BuffEvent>> m_kBuffEventTable = new SortedDictionary<float, List<BuffEvent>>();
        /// <summary>
        /// Probability threshold used by GetAbsorbHPRate. The default of 1 makes absorption apply
        /// on every roll.
        /// </summary>
        private float m_fRate = 1.0f;
        /// <summary>
        /// Current transparency. It starts at 1 and End resets it to 1 if an event lowered it.
        /// </summary>
        private float m_fAlpha = 1.0f;
        public BuffState m_kBuffState = new BuffState();
        /// <summary>
        /// Entity the buff acts on. It is cast to Beatener, Monster or MovableEntity depending on
        /// the effect.
        /// </summary>
        private Performer m_kPerformer;
        /// <summary>
        /// An empty list means GetAbsorbHPRate accepts any school type.
        /// </summary>
        private List<string> m_aSchoolType = new List<string>();
        /// <summary>
        /// IDs of entities spawned by events; End destroys them.
        /// </summary>
        private List<uint> m_aGenerateEntityID = new List<uint>();
        /// <summary>
        /// Game objects spawned by events and registered through RegisterGameObject; End destroys
        /// them.
        /// </summary>
        private List<GameObject> m_aGameObject = new List<GameObject>();

        /// <summary>
        /// The age starts at 0. Attributes are added afterwards, and Initialize has to run after
        /// that to read them.
        /// </summary>
        public Buff(uint uBuffID, float fLifeTime)
        {
            this.m_uID = uBuffID;
            this.m_fLifeTime = fLifeTime;
        }

        /// <summary>
        /// Copies three optional attributes into fields; a missing attribute leaves its field's
        /// default. The "schooltype" value is split on commas without trimming, so "Fire,Ice" gives
        /// two entries, while "Fire, Ice" stores " Ice" with its leading space.
        /// </summary>
        public void Initialize()
        {
            DynamicAttribute kDynamicAttribute = this.GetAttribute("damageabsorbrate");
            if (kDynamicAttribute != null)
            {
                this.m_fAbsorbHPRate = kDynamicAttribute.AttributeValue.AsFloat();
                this.m_bAbsorbHP = true;
            }

            kDynamicAttribute = this.GetAttribute("buffrate");
            if (kDynamicAttribute != null)
            {
                this.m_fRate = kDynamicAttribute.AttributeValue.AsFloat();
            }

            kDynamicAttribute = this.GetAttribute("schooltype");
            if (kDynamicAttribute != null)
            {
                string sSchoolType = kDynamicAttribute.AttributeValue.AsString();
                string[] aSchoolType = sSchoolType.Split(new char[] { ',' });
                this.m_aSchoolType = new List<string>(aSchoolType);
            }
        }

        /// <summary>
        /// Returns 0 when a school filter exists and excludes the given school. Otherwise it rolls
        /// a number in [0,1] and returns the absorb rate when the roll does not exceed m_fRate. For
        /// example, with rate 0.3 and absorb 0.5, a roll of 0.2 returns 0.5 and a roll of 0.7
        /// returns 0.
        /// </summary>
        public float GetAbsorbHPRate(string sSchoolType)
        {
            if (this.m_aSchoolType.Count > 0)
            {
                if (!this.m_aSchoolType.Contains(sSchoolType))
                {
                    return 0;
                }
            }

            float fRand = UnityEngine.Random.Range(0.0f, 1.0f);
            if (fRand > this.m_fRate)
            {
                return 0.0f;
            }
            else
            {
                return this.m_fAbsorbHPRate;
            }
        }

        public BuffControlState p_eBuffControlState
        {
            get
            {
                return this.m_eBuffControlState;
            }
        }

        public VisibleInEntityViewState p_eVisibleInEntityViewState
        {
            get
            {
                return this.m_eVisibleInEntityViewState;
            }
        }

        public float p_fAlpha
        {
            get
            {
                return this.m_fAlpha;
            }
        }

        public uint p_uID
        {
            get
            {
                return this.m_uID;
            }
            set
            {
                this.m_uID = value;
            }
        }

        public float p_fLifeTime
        {
            get
            {
                return this.m_fLifeTime;
            }
        }

        public Performer p_kPerformer
        {
            get
            {
                return this.m_kPerformer;
            }
            set
            {
                this.m_kPerformer = value;
            }
        }

        /// <summary>
        /// True once the age reaches the lifetime, so a lifetime of 0 is over before any Update.
        /// </summary>
        public bool BeTimeOver()
        {
            if (this.m_fExistTime >= this.m_fLifeTime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each attribute is copied through its own Clone, while the event table reference is
        /// shared with the template. The age, performer, sender, spawned lists and the fields
        /// filled by Initialize are not copied. They start at their defaults on the new buff until
        /// Initialize runs and the performer is set.
        /// </summary>
        public Buff Clone()
        {
            Buff kNewBuff = new Buff(this.m_uID, this.m_fLifeTime);
            Dictionary<string, DynamicAttribute>.Enumerator it = this.AttributeDict.GetEnumerator();
            while (it.MoveNext())
            {
                kNewBuff.AddAttribute(it.Current.Value.Clone());
            }

            kNewBuff.m_kBuffEventTable = this.m_kBuffEventTable;
            kNewBuff.m_bScenarioRemoveSelf = this.m_bScenarioRemoveSelf;
            return kNewBuff;
        }

        /// <summary>
        /// Looks up the key 0 exactly and handles its events in list order, which is XML document
        /// order.
        /// </summary>
        public void Begin()
        {
            if (this.m_kBuffEventTable.ContainsKey(BEGIN_BUFF_EVENT_TIME))
            {
                List<BuffEvent> aBuffEvent = this.m_kBuffEventTable[BEGIN_BUFF_EVENT_TIME];
                for (int i = 0; i < aBuffEvent.Count; ++i)
                {
                    this.HandleBuffEvent(aBuffEvent[i]);
                }
            }
        }

        /// <summary>
        /// Applies each part of one event that is present, in a fixed order. The null check on the
        /// performer guards only the spawning of objects and entities. The damage, HP, max-HP,
        /// attribute, speed and alpha branches use the performer directly.
        /// </summary>
        private void HandleBuffEvent(BuffEvent kBuffEvent)
        {
            if (this.m_kPerformer != null)
            {
                for (int i = 0; i < kBuffEvent.m_aGameObjectDefine.Count; i++)
                {
                    // RegisterGameObject is passed as the callback, so every object spawned here
                    // is tracked and later destroyed by End.
                    m_kPerformer.p_kPerformerObject.GenerateGameObject(kBuffEvent.m_aGameObjectDefine[i], null, RegisterGameObject);
                }

                if (kBuffEvent.m_aGenerateEntityValue.Count > 0)
                {
                    // Entities are generated by a coroutine on GameClient, and their IDs are
                    // recorded only when the callback runs. End therefore only sees entities
                    // created before it is called.
                    GameClient.Instance.StartCoroutine(m_kPerformer.p_kPerformerObject.GenerateEntityNextFrame(kBuffEvent.m_aGenerateEntityValue
                        , delegate(Entity kEntity)
                        {
                            this.m_aGenerateEntityID.Add(kEntity.p_uID);
                        }));
                }
            }

            if (kBuffEvent.m_kBuffDamage != null)
            {
                // Total damage is the buff's "buffdamage" attribute plus the event's flat value;
                // for example, 10 from the attribute and 5 from the event deal 15.
                float fDamage = 0;
                DynamicAttribute kDynamicAttribute = this.GetAttribute("buffdamage");
                if (kDynamicAttribute != null)
                {
                    fDamage += kDynamicAttribute.AttributeValue.AsFloat();
                }

                fDamage += kBuffEvent.m_kBuffDamage.m_fDamage;
                DamageManager.Instance.DamageEntity(this.m_kPerformer as Beatener, fDamage);
            }

            if (kBuffEvent.m_kRecoverHP != null)
            {
                Beatener kBeatener = this.m_kPerformer as Beatener;
                // A negative rate is passed unchanged to ReduceHPRateInDose; a rate of zero or
                // more goes to RecoverHPRateInDose.
                if (kBuffEvent.m_kRecoverHP.m_fRecoverHPRate < 0)
                {
                    kBeatener.ReduceHPRateInDose(kBuffEvent.m_kRecoverHP.m_fRecoverHPRate);
                }
                else
                {
                    kBeatener.RecoverHPRateInDose(kBuffEvent.m_kRecoverHP.m_fRecoverHPRate);
                }
            }

            if (kBuffEvent.m_kAddMaxHP != null)
            {
                Beatener kBeatener = this.m_kPerformer as Beatener;
                kBeatener.AddMaxHP(kBuffEvent.m_kAddMaxHP.m_fAddMaxHPRate);
            }

            // An empty template name means no transfer. A monster whose m_bTransfer is already set
            // is not transferred again.
            if (kBuffEvent.m_sTransferEntityTemplate != string.Empty)
            {
                Monster kMonster = this.m_kPerformer as Monster;
                if (kMonster != null && !kMonster.m_bTransfer)
                {
                    kMonster.Transfer(kBuffEvent.m_sTransferEntityTemplate);
                }
            }

            if (kBuffEvent.m_eAllianceTypeOperate == AllianceTypeOperate.TURN)
            {
                this.m_bConfused = true;
            }

            if (kBuffEvent.m_kAddAttribute != null)
            {
                // Chooses where the attribute value comes from: the performer's own data, or the
                // sender entity found by m_uSenderID in the current world. If neither gives
                // ActorData, nothing is added.
                ActorData kActorData = null;
                if (kBuffEvent.m_kAddAttribute.m_kAttributeSource == BEAttributeSource.Self)
                {
                    kActorData = this.m_kPerformer.Data as ActorData;
                }
                else if (kBuffEvent.m_kAddAttribute.m_kAttributeSource == BEAttributeSource.Sender)
                {
                    if (GameClient.Instance.p_kWorld != null)
                    {
                        Entity kSender = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(m_uSenderID);
                        if (kSender != null)
                        {
                            kActorData = kSender.Data as ActorData;
                        }
                    }
                }

                // This loop runs at most once and every path ends in break, so it acts as a block
                // with early exits. It skips the step if the buff already has an attribute under
                // the configured name. It then strips "buffneeded" from the name, so
                // "buffneededattack" looks up "attack". It reads the source's final value, creates
                // an attribute of that name, assigns a clone of the value, and adds it before
                // recomputing formula attributes.
                while (kActorData != null)
                {
                    if (this.GetAttribute(kBuffEvent.m_kAddAttribute.m_strAttributeName) != null)
                    {
                        break;
                    }

                    string sAttributeName = kBuffEvent.m_kAddAttribute.m_strAttributeName.Replace("buffneeded", string.Empty);
                    Variable kVariable = kActorData.GetFinalCompoundAttribute(sAttributeName);
                    if (kVariable == null)
                    {
                        break;
                    }

                    DynamicAttribute kDynamicAttribute = Singleton<AttributeFactory>.Instance.CreateAttribute(sAttributeName);
                    if (kDynamicAttribute == null)
                    {
                        break;
                    }

                    kDynamicAttribute.AttributeValue = kVariable.Clone();
                    this.AddAttribute(kDynamicAttribute);
                    this.ComputeFomulaAttributeResult();
                    break;
                }
            }

            if (kBuffEvent.m_kEffectSpeed != null)
            {
                // Adds the original move speed times the rate to the effect speed; for example,
                // original 5 and rate -0.4 add -2. End subtracts the same product once for each
                // speed event in the table.
                MovableEntity kMoveable = m_kPerformer as MovableEntity;
                float fNewSpeed = kMoveable.p_fOriginalMoveSpeed * kBuffEvent.m_kEffectSpeed.m_fRate;
                kMoveable.p_fEffectSpeed += fNewSpeed;
            }

            this.m_eBuffControlState = kBuffEvent.m_eBuffControlState;
            this.m_eVisibleInEntityViewState = kBuffEvent.m_eVisibleInEntityState;
            // Because an event without a VisibleState element keeps its default alpha of 1, such
            // an event restores full alpha. The event center is notified only when the value
            // actually changes.
            if (this.m_fAlpha != kBuffEvent.m_fAlpha)
            {
                this.m_fAlpha = kBuffEvent.m_fAlpha;
                this.m_kPerformer.p_kEventCenter.OnBuffAlphaChange();
            }

            if (kBuffEvent.m_kAddOtherBuff != null)
            {
                // Each entry spreads, or removes, another buff on entities of its target type
                // around the performer.
                for (int i = 0; i < kBuffEvent.m_kAddOtherBuff.m_AddOtherBuffList.Count; ++i)
                {
                    kBuffEvent.m_kAddOtherBuff.m_AddOtherBuffList[i].HandleEvent(this, kBuffEvent);
                }
            }

            if (kBuffEvent.m_kDamageScaleTable.Count > 0)
            {
                Dictionary<string, float>.Enumerator it = kBuffEvent.m_kDamageScaleTable.GetEnumerator();
                while (it.MoveNext())
                {
                    this.m_kDamageScaleTable[it.Current.Key] = it.Current.Value;
                }
            }

            // Replaced by the reference held by the event just handled, so it reflects the last
            // event fired.
            this.m_kBuffState = kBuffEvent.m_kBuffState;
        }

        /// <summary>
        /// Callback for spawned objects. An object with a WeaponProcessor takes the "buffdamage"
        /// attribute as its damage, when that attribute exists, and is marked as caused by a buff.
        /// Every object is tracked for End whether or not it has a WeaponProcessor.
        /// </summary>
        public void RegisterGameObject(GameObject kGameObject, GameObjectDefine kGameObjectDefine)
        {
            WeaponProcessor kProcessor = kGameObject.GetComponent<WeaponProcessor>();
            if (kProcessor != null)
            {
                DynamicAttribute kDynamicAttribute = this.GetAttribute("buffdamage");
                if (kDynamicAttribute != null)
                {
                    kProcessor.m_fDamage = kDynamicAttribute.AttributeValue.AsFloat();
                }

                kProcessor.m_eWeaponReason = WeaponReason.BUFF;
            }

            this.m_aGameObject.Add(kGameObject);
        }

        /// <summary>
        /// Undoes the buff's effects. A destroyed object shows as null and is skipped.
        /// </summary>
        public void End()
        {
            for (int i = 0; i < this.m_aGameObject.Count; i++)
            {
                if (this.m_aGameObject[i] != null)
                {
                    GameObject.Destroy(this.m_aGameObject[i]);
                }
            }

            for (int i = 0; i < this.m_aGenerateEntityID.Count; i++)
            {
                Entity kEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(this.m_aGenerateEntityID[i]);
                if (kEntity != null)
                {
                    // The entity is marked not alive at once, while its destruction is deferred to
                    // the next frame by the world.
                    kEntity.p_bAlive = false;
                    GameClient.Instance.p_kWorld.DestroyEntityNextFrame(kEntity.p_uID);
                }
            }

            // Walks every event in the table, not only those already fired. Every AddOtherBuff
            // entry's buff ID is removed from matching performers, and every speed effect is
            // subtracted, even if its event never ran.
            SortedDictionary<float, List<BuffEvent>>.Enumerator it = this.m_kBuffEventTable.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Value == null)
                {
                    continue;
                }

                for (int i = 0; i < it.Current.Value.Count; i++)
                {
                    if (it.Current.Value[i].m_kAddOtherBuff != null)
                    {
                        List<BEAddOtherBuff.AddOtherBuff> aAddOtherBuff = it.Current.Value[i].m_kAddOtherBuff.m_AddOtherBuffList;
                        for (int j = 0; j < aAddOtherBuff.Count; j++)
                        {
                            // The type name is resolved inside the AssemblyCSharp namespace,
                            // case-insensitively and without throwing on failure.
                            Type kType = Type.GetType("AssemblyCSharp." + aAddOtherBuff[j].m_strTargetType, false, true);
                            List<Entity> aEntity = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(kType);
                            if (aEntity == null || aEntity.Count <= 0)
                            {
                                continue;
                            }

                            for (int k = 0; k < aEntity.Count; k++)
                            {
                                Performer kPerformer = aEntity[k] as Performer;
                                if (kPerformer == null)
                                {
                                    continue;
                                }

                                // Monster targets are filtered by subtype. An explicit subtype
                                // must equal the monster type's name. With no subtype, only
                                // monsters whose type is "NORMAL" are affected, so an empty
                                // subtype skips a monster of any other type.
                                if (kType == typeof(Monster))
                                {
                                    Monster kMonster = aEntity[k] as Monster;
                                    if (!string.IsNullOrEmpty(aAddOtherBuff[j].m_strTargetSubType) && kMonster.p_eMonsterType.ToString() != aAddOtherBuff[j].m_strTargetSubType)
                                    {
                                        continue;
                                    }

                                    string sTargetSubType = aAddOtherBuff[j].m_strTargetSubType;
                                    if (string.IsNullOrEmpty(sTargetSubType))
                                    {
                                        sTargetSubType = "NORMAL";
                                    }

                                    if (kMonster.p_eMonsterType.ToString() != sTargetSubType)
                                    {
                                        continue;
                                    }
                                }

                                kPerformer.RemoveBuff(aAddOtherBuff[j].m_uAddBuffID);
                            }
                        }
                    }

                    if (it.Current.Value[i].m_kEffectSpeed != null)
                    {
                        MovableEntity kMoveable = m_kPerformer as MovableEntity;
                        float fNewSpeed = kMoveable.p_fOriginalMoveSpeed * it.Current.Value[i].m_kEffectSpeed.m_fRate;
                        kMoveable.p_fEffectSpeed -= fNewSpeed;
                    }
                }
            }

            // Only alpha values below 1 are reset; a value above 1 is left unchanged.
            if (this.m_fAlpha < 1.0f)
            {
                this.m_fAlpha = 1.0f;
                this.m_kPerformer.p_kEventCenter.OnBuffAlphaChange();
            }
        }

        /// <summary>
        /// Collects precache entries from every event in the table, including the templates of
        /// buffs these events spread.
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            SortedDictionary<float, List<BuffEvent>>.Enumerator it = this.m_kBuffEventTable.GetEnumerator();
            while (it.MoveNext())
            {
                for (int i = 0; i < it.Current.Value.Count; i++)
                {
                    it.Current.Value[i].GetPrecacheResource(kPrecacheResourceTable);
                }
            }
        }

        /// <summary>
        /// Each step fires the events whose time lies in the window (previous age, new age]. For
        /// example, an age going from 0.9 to 1.1 fires the key 1.0. Events already passed and
        /// having a period fire again when the step crosses a period boundary. A key exactly equal
        /// to the previous age matches neither branch in that step.
        /// </summary>
        public void Update(float fTimeElapse)
        {
            if (this.m_fExistTime < this.m_fLifeTime)
            {
                float fPreTime = this.m_fExistTime;
                this.m_fExistTime += fTimeElapse;
                SortedDictionary<float, List<BuffEvent>>.Enumerator it = this.m_kBuffEventTable.GetEnumerator();
                while (it.MoveNext())
                {
                    float fTime = it.Current.Key;
                    List<BuffEvent> aBuffEvent = it.Current.Value;
                    if (fTime > fPreTime && fTime <= this.m_fExistTime)
                    {
                        for (int i = 0; i < aBuffEvent.Count; ++i)
                        {
                            this.HandleBuffEvent(aBuffEvent[i]);
                        }
                    }
                    else if (fTime < fPreTime)
                    {
                        for (int i = 0; i < aBuffEvent.Count; i++)
                        {
                            if (aBuffEvent[i].m_fPeriod > 0)
                            {
                                // Counts completed periods before and after the step. With key
                                // 1.0, period 0.5, and an age going from 1.1 to 1.6, the counts
                                // are int(0.2)=0 and int(1.2)=1, so the event fires. Crossing
                                // several boundaries in one step still fires the event only once.
                                float fPreTimeExistRatio = (this.m_fExistTime - fTime) / aBuffEvent[i].m_fPeriod;
                                int iCurrentExistCount = (int)fPreTimeExistRatio;
                                float fTimeExistRatio = (fPreTime - fTime) / aBuffEvent[i].m_fPeriod;
                                int iExistCount = (int)fTimeExistRatio;
                                if (iCurrentExistCount > iExistCount)
                                {
                                    this.HandleBuffEvent(aBuffEvent[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flat damage added to the buff's "buffdamage" attribute when the event fires.
    /// </summary>
    public class BEBuffDamage
    {
        public float m_fDamage;

        public BEBuffDamage()
        {
        }
    }

    /// <summary>
    /// Its sign decides whether HP is reduced (negative) or recovered (zero or positive).
    /// </summary>
    public class BERecoverHP
    {
        public float m_fRecoverHPRate;

        public BERecoverHP()
        {
        }
    }

	/// <summary>
	/// Holds the spread entries of one event; the parser appends one entry per AddOtherBuff
	/// element.
	/// </summary>
	public class BEAddOtherBuff
    {
        public List<AddOtherBuff> m_AddOtherBuffList;

        public BEAddOtherBuff()
        {
            this.m_AddOtherBuffList = new List<AddOtherBuff>();
        }

        public class AddBuffTarget
        {
            public AddBuffTarget()
            {
            }
        }

        /// <summary>
        /// Spreads one buff ID to entities of a named type. The constructor leaves the ID at
        /// uint.MaxValue until parsing sets it, and a range of 0 means no distance limit.
        /// </summary>
        public class AddOtherBuff
        {
            public uint m_uAddBuffID;
            public float m_fEffectRange;
            public string m_strResource;
            public string m_strTargetType;
            public string m_strTargetSubType;
            /// <summary>
            /// Passed to AddBuff to say how a buff the target already has is treated; Replace when
            /// the XML omits it.
            /// </summary>
            public BERepeatAddOperate m_kRepeatAddOperate = BERepeatAddOperate.Replace;
            public AddOtherBuff()
            {
                this.m_uAddBuffID = uint.MaxValue;
                this.m_fEffectRange = 0;
                this.m_strResource = string.Empty;
                this.m_strTargetType = string.Empty;
                this.m_strTargetSubType = string.Empty;
            }

            /// <summary>
            /// Runs each time its event fires, so a periodic event refreshes the spread. A matching
            /// performer that is dead, or farther than a positive range from the buff owner, loses
            /// the buff, and any other matching performer receives it. For example, with range 5, a
            /// target at distance 6 loses the buff and a target at distance 4 gets it.
            /// </summary>
            public void HandleEvent(Buff kBuff, BuffEvent kBuffEvent)
            {
                World kWorld = GameClient.Instance.p_kWorld;
                if (kWorld == null)
                {
                    return;
                }

                List<Entity> aEntity = new List<Entity>();
                Type kType = Type.GetType("AssemblyCSharp." + this.m_strTargetType, false, true);
                List<Entity> aEntityInWorld = kWorld.p_kEntityFinder.QueryEntity(kType);
                if (aEntityInWorld.Count <= 0)
                {
                    return;
                }

                // The loop iterates its own copy, so changes made to the query's list while buffs
                // are added or removed do not affect it.
                aEntity.AddRange(aEntityInWorld);
                // The distance check is centred on the position of the buff's own performer.
                Vector3 vecPosition = kBuff.p_kPerformer.p_kEntityObject.p_kPlace;
                for (int i = 0; i < aEntity.Count; i++)
                {
                    Performer kPerformer = aEntity[i] as Performer;
                    // Same subtype rule as in End: an empty subtype selects only monsters of type
                    // "NORMAL".
                    if (kType == typeof(Monster))
                    {
                        Monster kMonster = kPerformer as Monster;
                        string sTargetSubType = this.m_strTargetSubType;
                        if (string.IsNullOrEmpty(this.m_strTargetSubType))
                        {
                            sTargetSubType = "NORMAL";
                        }

                        if (kMonster.p_eMonsterType.ToString() != sTargetSubType)
                        {
                            continue;
                        }
                    }

                    if (kPerformer.p_bAlive == false)
                    {
                        kPerformer.RemoveBuff(this.m_uAddBuffID);
                    }
                    else
                    {
                        if (m_fEffectRange > 0 && Vector3.Distance(kPerformer.p_kEntityObject.p_kPlace, vecPosition) > m_fEffectRange)
                        {
                            kPerformer.RemoveBuff(m_uAddBuffID);
                        }
                        else
                        {
                            kPerformer.AddBuff(this.m_uAddBuffID, kBuff.p_kPerformer,this.m_kRepeatAddOperate);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rate passed to the Beatener's AddMaxHP when the event fires.
    /// </summary>
    public class BEAddMaxHP
    {
        public float m_fAddMaxHPRate;

        public BEAddMaxHP()
        {
        }
    }

    /// <summary>
    /// The attribute name may contain "buffneeded", which HandleBuffEvent strips before looking the
    /// value up on the source.
    /// </summary>
    public class BEAddAttribute
    {
        public string m_strAttributeName;
        public BEAttributeSource m_kAttributeSource;
        public BEAddAttribute()
        {
        }
    }

    /// <summary>
    /// Fraction of the performer's original move speed that is added to its effect speed.
    /// </summary>
    public class BEEffectSpeed
    {
        public float m_fRate;
        public BEEffectSpeed()
        {
        }
    }

    public class BuffState
    {
        public BuffState()
        {
        }
    }

    /// <summary>
    /// One timed bundle of effects; any part left null, empty or at its default is skipped by
    /// HandleBuffEvent.
    /// </summary>
    public class BuffEvent
    {
        public BEBuffDamage m_kBuffDamage;
        public BERecoverHP m_kRecoverHP;
        public BEAddOtherBuff m_kAddOtherBuff;
        public BEAddMaxHP m_kAddMaxHP;
        public BEAddAttribute m_kAddAttribute;
        public BEEffectSpeed m_kEffectSpeed;
        public BuffControlState m_eBuffControlState;
        public VisibleInEntityViewState m_eVisibleInEntityState;
        /// <summary>
        /// A value above 0 makes Update fire the event again every period after its first time; 0
        /// means it fires once.
        /// </summary>
        public float m_fPeriod;
        public List<GameObjectDefine> m_aGameObjectDefine = new List<GameObjectDefine>();
        public Dictionary<string, float> m_kDamageScaleTable = new Dictionary<string, float>();
        public List<GenerateEntityValue> m_aGenerateEntityValue = new List<GenerateEntityValue>();
        /// <summary>
        /// Defaults to 1, so handling an event without an Alpha attribute brings the buff back to
        /// full opacity.
        /// </summary>
        public float m_fAlpha = 1.0f;
        public string m_sTransferEntityTemplate = string.Empty;
        public BuffState m_kBuffState;
        public AllianceTypeOperate m_eAllianceTypeOperate;

        /// <summary>
        /// Marks every non-empty GameObject resource as INSTANCE_BEFORE_DELETE and lets each define
        /// add its own entries. It then pulls in, through the factory, the resources of every buff
        /// that this event spreads.
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            for (int i = 0; i < m_aGameObjectDefine.Count; i++)
            {
                if (m_aGameObjectDefine[i].m_sResource != string.Empty)
                {
                    kPrecacheResourceTable[m_aGameObjectDefine[i].m_sResource] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
                }

                m_aGameObjectDefine[i].GetPrecacheResource(kPrecacheResourceTable);
            }

            if (this.m_kAddOtherBuff != null)
            {
                for (int i = 0; i < this.m_kAddOtherBuff.m_AddOtherBuffList.Count; i++)
                {
                    Buff kBuff = Singleton<BuffFactory>.Instance.GetBuffTemplet(this.m_kAddOtherBuff.m_AddOtherBuffList[i].m_uAddBuffID);
                    kBuff.GetPrecacheResource(kPrecacheResourceTable);
                }
            }
        }
    }

    /// <summary>
    /// Loads the buff timelines from XML into templates already held by BuffFactory.
    /// </summary>
    public class BuffEventTable : SequenceTable
    {
        public BuffEventTable()
        {
        }

        public override void Init(string sFileName)
        {
            // Setting the resolver to null stops external DTDs and entities from being fetched.
            // LoadXml parses the argument as XML text, not as a file path.
            System.Xml.XmlDocument kXMLDoc = new System.Xml.XmlDocument();
            kXMLDoc.XmlResolver = null;
            kXMLDoc.LoadXml(sFileName);
            System.Xml.XmlElement kXMLRoot = kXMLDoc.DocumentElement;
            // Each element under the root is one buff. Comments and text nodes fail the cast and
            // are skipped.
            for (int i = 0; i < kXMLRoot.ChildNodes.Count; i++)
            {
                SequenceSenderValue kSenderValue = new SequenceSenderValue();
                System.Xml.XmlElement kBuffNode = kXMLRoot.ChildNodes[i] as System.Xml.XmlElement;
                if (kBuffNode == null)
                {
                    continue;
                }

                string sBuffID = kBuffNode.GetAttribute("BuffID");
                // uint.Parse throws when BuffID is missing or not a number, which aborts the rest
                // of the load.
                uint uBuffID = uint.Parse(sBuffID);
                // The template must be registered in BuffFactory before Init runs; otherwise an
                // error is logged and the node is skipped.
                Buff kBuff = Singleton<BuffFactory>.Instance.GetBuffTemplet(uBuffID);
                if (kBuff == null)
                {
                    UnityEngine.Debug.LogError(string.Format("Buff{0:D}未配置在Buffs表中", uBuffID));
                    continue;
                }

                // A fresh table replaces the template's table. Instances cloned earlier keep the
                // table they already share.
                SortedDictionary<float, List<BuffEvent>> kDict = new SortedDictionary<float, List<BuffEvent>>();
                kBuff.m_kBuffEventTable = kDict;
                
                for (int j = 0; j < kBuffNode.ChildNodes.Count; j++)
                {
                    SequenceEvent kEvent = new SequenceEvent();
                    System.Xml.XmlElement kBuffEventNode = kBuffNode.ChildNodes[j] as System.Xml.XmlElement;
                    if (kBuffEventNode == null)
                    {
                        continue;
                    }
                    string sTime = kBuffEventNode.GetAttribute("Time");
                    // Parsed with the invariant culture, so "0.5" reads the same on every locale.
                    // Events with equal times share one list in document order.
                    float fTime = float.Parse(sTime, CultureInfo.InvariantCulture);
                    if (!kDict.ContainsKey(fTime))
                    {
                        kDict[fTime] = new List<BuffEvent>();
                    }

                    List<BuffEvent> aBuffEvent = kDict[fTime];
                    BuffEvent kBuffEvent = new BuffEvent();
                    aBuffEvent.Add(kBuffEvent);
                    if (kBuffEventNode.HasAttribute("Period"))
                    {
                        string sPeriod = kBuffEventNode.GetAttribute("Period");
                        kBuffEvent.m_fPeriod = float.Parse(sPeriod, CultureInfo.InvariantCulture);
                    }

                    // Entity generation settings for the event are read from the event node itself
                    // before its child elements.
                    ReadGenerateEntityXMLElement(kBuffEvent.m_aGenerateEntityValue, kBuffEventNode);
                    // Child elements are matched by name, and unknown names are ignored.
                    // GameObject, SelfDamageScale and AddOtherBuff accumulate across repeated
                    // elements, while the other element names overwrite a single field, so the
                    // last one wins.
                    for (int t = 0; t < kBuffEventNode.ChildNodes.Count; t++)
                    {
                        System.Xml.XmlElement kSubEvent = kBuffEventNode.ChildNodes[t] as System.Xml.XmlElement;
                        if (kSubEvent == null)
                        {
                            continue;
                        }

                        if (kSubEvent.Name == "GameObject")
                        {
                            GameObjectDefine kGameObject = ParseGameObjectValue(kSubEvent);
                            kBuffEvent.m_aGameObjectDefine.Add(kGameObject);
                        }
                        else if (kSubEvent.Name == "SelfDamageScale")
                        {
                            // A scale without a SchoolType is stored under "Generic".
                            string sType = "Generic";
                            if (kSubEvent.HasAttribute("SchoolType"))
                            {
                                sType = kSubEvent.GetAttribute("SchoolType");
                            }

                            string sScale = kSubEvent.GetAttribute("Scale");
                            float fScale = float.Parse(sScale, CultureInfo.InvariantCulture);
                            kBuffEvent.m_kDamageScaleTable[sType] = fScale;
                        }
                        else if (kSubEvent.Name == "Transfer")
                        {
                            kBuffEvent.m_sTransferEntityTemplate = kSubEvent.GetAttribute("EntityTemplate");
                        }
                        else if (kSubEvent.Name == "BuffControlState")
                        {
                            string sState = kSubEvent.GetAttribute("State");
                            // Enum.Parse is case-sensitive here and throws on an unknown name, as
                            // do the other enum fields read below.
                            kBuffEvent.m_eBuffControlState = (BuffControlState)Enum.Parse(typeof(BuffControlState), sState);
                        }
                        else if (kSubEvent.Name == "AllianceTypeOperate")
                        {
                            string sOperate = kSubEvent.GetAttribute("Operate");
                            kBuffEvent.m_eAllianceTypeOperate = (AllianceTypeOperate)Enum.Parse(typeof(AllianceTypeOperate), sOperate);
                        }
                        else if (kSubEvent.Name == "Damage")
                        {
                            // A Damage element without Value leaves the flat damage at 0, so only
                            // the "buffdamage" attribute counts.
                            kBuffEvent.m_kBuffDamage = new BEBuffDamage();
                            if (kSubEvent.HasAttribute("Value"))
                            {
                                string sDamage = kSubEvent.GetAttribute("Value");
                                kBuffEvent.m_kBuffDamage.m_fDamage = float.Parse(sDamage, CultureInfo.InvariantCulture);
                            }
                        }
                        else if (kSubEvent.Name == "RecoverHP")
                        {
                            string sRecoverHPRate = kSubEvent.GetAttribute("Rate");
                            kBuffEvent.m_kRecoverHP = new BERecoverHP();
                            kBuffEvent.m_kRecoverHP.m_fRecoverHPRate = float.Parse(sRecoverHPRate, CultureInfo.InvariantCulture);
                        }
                        else if (kSubEvent.Name == "AddMaxHP")
                        {
                            string sAddMaxHPRate = kSubEvent.GetAttribute("Rate");
                            kBuffEvent.m_kAddMaxHP = new BEAddMaxHP();
                            kBuffEvent.m_kAddMaxHP.m_fAddMaxHPRate = float.Parse(sAddMaxHPRate, CultureInfo.InvariantCulture);
                        }
                        else if (kSubEvent.Name == "VisibleState")
                        {
                            string sVisibleInViewState = kSubEvent.GetAttribute("InEntityViewState");
                            kBuffEvent.m_eVisibleInEntityState = (VisibleInEntityViewState)Enum.Parse(typeof(VisibleInEntityViewState), sVisibleInViewState);
                            if (kSubEvent.HasAttribute("Alpha"))
                            {
                                string sAlpha = kSubEvent.GetAttribute("Alpha");
                                kBuffEvent.m_fAlpha = float.Parse(sAlpha, CultureInfo.InvariantCulture);
                            }
                        }
                        else if (kSubEvent.Name == "AddOtherBuff")
                        {
                            string sOtherBuffID = kSubEvent.GetAttribute("BuffID");
                            // Multiple AddOtherBuff elements in one event share one container and
                            // each appends an entry.
                            if (kBuffEvent.m_kAddOtherBuff == null)
                            {
                                kBuffEvent.m_kAddOtherBuff = new BEAddOtherBuff();
                            }
                            
                            BEAddOtherBuff.AddOtherBuff kAddOtherBuff = new BEAddOtherBuff.AddOtherBuff();
                            kAddOtherBuff.m_uAddBuffID = uint.Parse(sOtherBuffID);
                            string sTargetType = kSubEvent.GetAttribute("TargetType");
                            kAddOtherBuff.m_strTargetType = sTargetType;
                            if (kSubEvent.HasAttribute("TargetSubType"))
                            {
                                kAddOtherBuff.m_strTargetSubType = kSubEvent.GetAttribute("TargetSubType");
                            }

                            if (kSubEvent.HasAttribute("Resource"))
                            {
                                kAddOtherBuff.m_strResource = kSubEvent.GetAttribute("Resource");
                            }

							if (kSubEvent.HasAttribute("RepeatAddOperate"))
							{
								string sOperate = kSubEvent.GetAttribute("RepeatAddOperate");
								kAddOtherBuff.m_kRepeatAddOperate = (BERepeatAddOperate)Enum.Parse(typeof(BERepeatAddOperate), sOperate);
							}

							if (kSubEvent.HasAttribute("EffectRange"))
                            {
								string sEffectRange = kSubEvent.GetAttribute("EffectRange");
                                kAddOtherBuff.m_fEffectRange = float.Parse(sEffectRange, CultureInfo.InvariantCulture);
                            }

                            kBuffEvent.m_kAddOtherBuff.m_AddOtherBuffList.Add(kAddOtherBuff);
                        }
                        else if (kSubEvent.Name == "AddAttribute")
                        {
                            kBuffEvent.m_kAddAttribute = new BEAddAttribute();
                            kBuffEvent.m_kAddAttribute.m_strAttributeName = kSubEvent.GetAttribute("AttributeName");
                            string strSource = kSubEvent.GetAttribute("Source");
                            kBuffEvent.m_kAddAttribute.m_kAttributeSource = (BEAttributeSource)Enum.Parse(typeof(BEAttributeSource), strSource);
                        }
                        else if (kSubEvent.Name == "EffectSpeed")
                        {
                            kBuffEvent.m_kEffectSpeed = new BEEffectSpeed();
                            kBuffEvent.m_kEffectSpeed.m_fRate = float.Parse(kSubEvent.GetAttribute("Rate"), CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registry of buff templates keyed by ID.
    /// </summary>
    public class BuffFactory : Singleton<BuffFactory>
    {
        private Dictionary<uint, Buff> m_kBuffTempletTable = new Dictionary<uint, Buff>();

        public BuffFactory()
        {
        }

        /// <summary>
        /// The first template registered for an ID wins; later ones with the same ID are ignored
        /// without notice.
        /// </summary>
        public void AddTemplet(Buff kBuffTemplet)
        {
            if (!this.m_kBuffTempletTable.ContainsKey(kBuffTemplet.p_uID))
            {
                this.m_kBuffTempletTable.Add(kBuffTemplet.p_uID, kBuffTemplet);
            }
        }

        /// <summary>
        /// Returns the shared template itself, or null when the ID is unknown.
        /// </summary>
        public Buff GetBuffTemplet(uint uBuffID)
        {
            if (this.m_kBuffTempletTable.ContainsKey(uBuffID))
            {
                Buff kBuffTemp = this.m_kBuffTempletTable[uBuffID];
                return kBuffTemp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gives callers an independent copy of the attributes, while the event table remains
        /// shared with the template. A missing template logs an error and returns null.
        /// </summary>
        public Buff CreateBuff(uint uBuffID)
        {
            Buff kBuffTemp = this.GetBuffTemplet(uBuffID);
            if (kBuffTemp == null)
            {
                UnityEngine.Debug.LogError("BUFF" + uBuffID + "不存在,创建BUFF失败");
                return null;
            }

            return kBuffTemp.Clone();
        }
    }
}
