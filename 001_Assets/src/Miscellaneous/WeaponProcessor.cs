/*
 * Unity component on a weapon object that turns trigger contacts into hits on Beatener entities.
 * OnTriggerEnter hits unless the same entity left less than a second ago, and OnTriggerStay
 * re-hits on a per-entity timer for PERIOD collide types. InjureOther applies skill damage or buff
 * effects and destroys the object after its allowed number of consuming hits. Update destroys it
 * on landing after firing LANDING sequence events.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class WeaponProcessor : GameObjectProcessor
    {
        //敌我之间碰撞，如果上一次碰撞的_秒钟内发生过碰撞，则忽略
        private const float MIN_INJURE_TIME_INTERVAL = 1.0f;

        //记录两个实体是否在碰撞状态，两个实体发生碰撞后，刚体会到达稳定平衡，此后不会再发生碰撞
        //为了避免这种情况，需要记录两者之间的碰撞状态，如果在_秒内不再碰撞，则认为已经离开
        public Dictionary<Entity, float> m_kInCollideTimeTable = new Dictionary<Entity, float>();

        //记录两个实体多久没有碰撞
        Dictionary<Entity, float> m_kEntityLeaveCollideTimeTable = new Dictionary<Entity, float>();

        public WeaponReason m_eWeaponReason;

        public float m_fDamage;
        public uint m_uSkillID;
        public bool m_bCrited;
        public bool m_bExposeAmor;

        /// <summary>
        /// Remaining consuming hits before destruction; int.MaxValue leaves the object effectively
        /// unlimited unless it is lowered.
        /// </summary>
        public int m_nDestroyAfterCollideTimes = int.MaxValue;

        public WeaponProcessor()
            : base()
        {

        }

        /// <summary>
        /// Resolves the entity behind a collider through its GameObjectValue. Colliders without
        /// one, and the sender itself, give null, so every trigger handler ignores them.
        /// </summary>
        private Entity GetOtherEntity(Collider kOtherCollider)
        {
            GameObjectValue kGameObjectValue = kOtherCollider.gameObject.GetComponent<GameObjectValue>();
            if (kGameObjectValue == null)
            {
                return null;
            }

            Entity kOtherEntity = kGameObjectValue.m_kEntity;

            //不处理自己和自己碰撞的情况
            if (kOtherEntity == m_kSender)
            {
                return null;
            }

            return kOtherEntity;
        }

        /// <summary>
        /// Only exit timestamps are stored here; the periodic accumulator in m_kInCollideTimeTable
        /// is left unchanged.
        /// </summary>
        void OnTriggerExit(Collider kOtherCollider)
        {
            Entity kOtherEntity = GetOtherEntity(kOtherCollider);
            if (kOtherEntity == null)
            {
                return;
            }

            ///记录离开碰撞的时间戳
            m_kEntityLeaveCollideTimeTable[kOtherEntity] = Time.time;
        }

        void OnTriggerEnter(Collider kOtherCollider)
        {
           
            Entity kOtherEntity = GetOtherEntity(kOtherCollider);
            if (kOtherEntity == null)
            {
                return;
            }

            ///是否需要在碰撞间隙过滤
            if (m_kEntityLeaveCollideTimeTable.ContainsKey(kOtherEntity))
            {
                //小于最小受伤时间间隔的忽略掉
                //大于则不需要过滤了
                float fBeginTime = m_kEntityLeaveCollideTimeTable[kOtherEntity];
                // Example: leaving at 5.0 s and re-entering at 5.6 s gives 0.6 < 1.0, so there is
                // no hit; re-entering at 6.2 s hits. An entity with no recorded exit is hit at
                // once.
                float fEndTime = Time.time;
                float fTimeSpan = fEndTime - fBeginTime;
                if (fTimeSpan < MIN_INJURE_TIME_INTERVAL)
                {
                    return;
                }
            }
            InjureOther(kOtherEntity);
        }

        /// <summary>
        /// Only Beatener targets are processed; anything else neither takes damage nor uses up a
        /// hit.
        /// </summary>
        private void InjureOther(Entity kOtherEntity)
        {
            if (kOtherEntity is Beatener)
            {
                Beatener kBeatenEntity = kOtherEntity as Beatener;
                // The effect point is the nearest point on this weapon's collider bounds to the
                // target, raised by half the bounds height; with a height of 2 it moves up by 1.
                Vector3 kEffectPlace = kBeatenEntity.p_kEntityObject.p_kPlace;
                Vector3 kClosestPoint = collider.ClosestPointOnBounds(kEffectPlace);
                Vector3 kOffset = new Vector3(0, collider.bounds.size.y / 2, 0);
                kClosestPoint = kClosestPoint + kOffset;

                // Defaults to true, so BUFF and other reasons always count toward destruction;
                // only the skill path lets DamageManager decide.
                bool bNeedDestory = true;

                switch (m_eWeaponReason)
                {
                    case WeaponReason.SKILL_BEHAVE:
                        {
                            bNeedDestory = DamageManager.Instance.HandleBeatingHappen(m_uSkillID, m_kSender, kBeatenEntity, this.m_kGameObjectDefine.m_kBeatingBehaveValue, kClosestPoint, this);
                            break;
                        }
                    case WeaponReason.BUFF:
                        {
                            // A positive m_fDamage is dealt as NORMAL damage. Otherwise the
                            // define's buffs are added with Replace, but only to targets whose
                            // Data is ActorData.
                            if (m_fDamage > 0)
                            {
                                DamageInfo kDamageInfo = new DamageInfo();
                                kDamageInfo.FinalDamage = m_fDamage;
                                kDamageInfo.DamageType = Damage_Type.NORMAL;
                                DamageManager.Instance.HandleBeatingHappen2(kDamageInfo, kBeatenEntity, m_kGameObjectDefine.m_kBeatingBehaveValue, m_kSender, kClosestPoint);
                            }
                            else if (m_kGameObjectDefine.m_kBeatingBehaveValue.m_aBuffID.Count > 0)
                            {
                                ActorData kActorData = kBeatenEntity.Data as ActorData;
                                if (kActorData != null)
                                {
                                    foreach (uint uBuffID in m_kGameObjectDefine.m_kBeatingBehaveValue.m_aBuffID)
                                    {
                                        kActorData.p_kBuffSystem.p_kBuffSet.AddBuff(uBuffID, kBeatenEntity, m_kSender, BERepeatAddOperate.Replace);
                                    }
                                }
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Resetting the per-entity accumulator makes OnTriggerStay wait a full period
                // after any hit, including one from OnTriggerEnter.
                m_kInCollideTimeTable[kOtherEntity] = 0.0f;

                if (bNeedDestory)
                {
                    m_nDestroyAfterCollideTimes--;

                    if (m_nDestroyAfterCollideTimes <= 0)
                    {
                        // Destroy takes effect at the end of the frame.
                        Destroy(gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Runs each physics step while the objects overlap. In physics callbacks Time.deltaTime
        /// reports the fixed timestep, so with 0.02 s steps and a 0.5 s period a target is hit
        /// every 25 steps, counted separately for each entity.
        /// </summary>
        void OnTriggerStay(Collider kOtherCollider)
        {
            if (m_kGameObjectDefine == null)
            {
                Debug.LogError(string.Format("碰撞快{0}异常", transform.name));
                return;
            }

            if (m_kGameObjectDefine.m_eGameObjectCollideType == GameObjectCollideType.PERIOD)
            {
                Entity kOtherEntity = GetOtherEntity(kOtherCollider);
                if (kOtherEntity == null)
                {
                    return;
                }

                //累积时间达到周期时间则造成伤害并清除累积时间
                float fPassTime = 0.0f;
                if (m_kInCollideTimeTable.ContainsKey(kOtherEntity))
                {
                    fPassTime = m_kInCollideTimeTable[kOtherEntity];
                }
                fPassTime = fPassTime + Time.deltaTime;
                m_kInCollideTimeTable[kOtherEntity] = fPassTime;
                if (fPassTime >= m_kGameObjectDefine.m_fCollidePeriod)
                {
                    InjureOther(kOtherEntity);
                }
            }
        }

        /// <summary>
        /// When the object is at or below y = 0, moving down, and its define has LANDING events,
        /// each event is handed to the sender's performer (when it has one) and the object is
        /// destroyed. With an empty event list the object stays.
        /// </summary>
        void Update()
        {
            if (gameObject.transform.position.y <= 0)
            {
                if (gameObject.rigidbody.velocity.y < 0 && m_kGameObjectDefine.m_kTimingSequenceEventTable.ContainsKey(SequenceEventTiming.LANDING))
                {
                    List<SequenceEvent> aSequenceEvent = m_kGameObjectDefine.m_kTimingSequenceEventTable[SequenceEventTiming.LANDING];
                    foreach (SequenceEvent kSequenceEvent in aSequenceEvent)
                    {
                        if (m_kSender.p_kPerformerObject != null)
                            m_kSender.p_kPerformerObject.HandleSequenceEvent(kSequenceEvent, gameObject, null);
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
