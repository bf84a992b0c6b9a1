/*
 * Runs one named, timed sequence for a performer. Active looks up the sequence's row in the
 * sequence table, handles its begin event and starts its animation, then files its timed events by
 * fire time. Each FixedUpdate advances m_fTime by the fixed step scaled by all speed channels. It
 * then destroys spawned objects whose expiry has passed, fires due events, re-files periodic ones
 * and raises a time-over notice at the sequence length. Objects created while events are handled
 * come back through RegisterGameObject into an expiry-keyed table shared by the update, speed,
 * offset and clear methods. FixedUpdate reads the sequence value that only a successful Active
 * stores, and Deactive ends the sequence and stops further event handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class Sequence2e
    {
        /// <summary>
        /// Only stores the performer and the name; the sequence table is not read until Active.
        /// </summary>
        public Sequence2e(PerformerObject kPerformerObject,string sName)
        {
            m_kPerformerObject = kPerformerObject;
            m_sName = sName;
        }

        /// <summary>
        /// Starts as an empty set and is replaced only by a non-null set passed to
        /// SetAbleBehaveStateSet.
        /// </summary>
        public AbleBehaveStateSet p_kAbleBehaveStateSet
        {
            get
            {
                return m_kAbleBehaveStateSet;
            }
        }

        public bool p_bRequestedTriggerAfterSequence
        {
            get
            {
                return m_bRequestedTriggerAfterSequence;
            }
            set
            {
                m_bRequestedTriggerAfterSequence = value;
            }
        }

        public List<GameObject> p_aMirageGameObject
        {
            get
            {
                return m_aMirageGameObject;
            }
            set
            {
                m_aMirageGameObject = value;
            }
        }

        public float p_fSpeed
        {
            get
            {
                return m_fSpeed;
            }
        }

        /// <summary>
        /// Combined speed is the product of every channel coefficient, so an empty table gives 1.
        /// For example, a time-line scale of 0.5 and another channel at 3 give 1.5.
        /// </summary>
        float m_fSpeed
        {
            get
            {
                float fSpeed = 1.0f;
                Dictionary<SequenceSpeedChannel, float>.Enumerator kIter = m_kSpeedCoefficientTable.GetEnumerator();

                while (kIter.MoveNext())
                {
                    fSpeed *= kIter.Current.Value;
                }

                return fSpeed;
            }
        }

        public string p_sName
        {
            get
            {
                return m_sName;
            }
        }

        public float p_fTime
        {
            get
            {
                return m_fTime;
            }
        }

        private const float MIN_ANIMATE_ADJUSTING_TIME = 0.1f;

        /// <summary>
        /// fBeginTimeRate is handed to Animate unchanged. An early return leaves the timing fields
        /// as they were, so m_fTime is not reset on those paths.
        /// </summary>
        public void Active( float fBeginTimeRate )
        {
            SequenceTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            SequenceValue kSequenceValue = kTable.GetSequenceValue( m_sName, m_kPerformerObject.p_kEntity );
            // A missing row leaves m_kSequenceValue unset, and FixedUpdate then dereferences that
            // field.
            if (kSequenceValue == null)
            {
                Debug.LogError(string.Format("can't find sequence:{0}", m_sName));
                return;
            }

            m_kSequenceValue = kSequenceValue;

            // When the begin event carries no able-behave set of its own, the performer is told
            // about the state change here.
            if (kSequenceValue.m_kBeginSequenceEvent == null || kSequenceValue.m_kBeginSequenceEvent.m_kAbleBehaveStateSet == null)
            {
                m_kPerformerObject.OnAbleBehaveStateChange(m_sName);
            }

            // Only a non-unity scale is stored, so the default case adds nothing to the product.
            // It is stored before Animate so that the animation speed already includes it.
            if (kSequenceValue.m_fTimeLineScale != 1.0f)
            {
                m_kSpeedCoefficientTable[SequenceSpeedChannel.TIME_LINE_SCALE] = kSequenceValue.m_fTimeLineScale;
            }

            // The begin event is handled before the timeline is built. If that handling leads to
            // Deactive, m_bEnable is false and no animation or timed events are set up.
            m_kPerformerObject.HandleSequenceEvent(kSequenceValue.m_kBeginSequenceEvent, null, RegisterGameObject);

            if ( false == m_bEnable )
                return;

            AnimationState kState = null;

            // Playback speed is the row's animation speed times the combined sequence speed.
            if (false == string.IsNullOrEmpty(kSequenceValue.m_sAnimation))
            {
                //kSequenceValue.m_fSpeed ---动画播放速度  m_fSpeed ---->技能播放速度
                kState = m_kPerformerObject.Animate(kSequenceValue.m_sAnimation, kSequenceValue.m_fSpeed * m_fSpeed, kSequenceValue.m_eMode, kSequenceValue.m_fFadeTimeLength, fBeginTimeRate);

                // If no animation state comes back, no timed events are filed, and the length
                // stays at its previous value.
                if (null == kState)
                    return;

                m_kAnimationState = kState;
            }

            // Events sharing the same fire time go into one list, in row order.
            for( int i=0; i<kSequenceValue.m_aSequenceEvent.Count; i++ )
            {
                float fTime = kSequenceValue.m_aSequenceEvent[i].m_fTime;

                RegisterSequenceEvent(kSequenceValue.m_aSequenceEvent[i], fTime, m_kTimeSequenceEventSetTable);
            }

            // Only Once mode gets a finite length; other modes keep m_fTimeLength at 0, which
            // FixedUpdate treats as endless. With no life time, the clip length is divided by the
            // row speed only. For example, a 2 s clip at speed 2 gives 1 s. With neither value,
            // the length stays 0 and the time-over event is filed at time 0.
            if (kSequenceValue.m_eMode == WrapMode.Once)
            {
                if (kSequenceValue.m_fLifeTimeLength > 0.0f)
                {
                    m_fTimeLength = kSequenceValue.m_fLifeTimeLength;
                }

                else if (kState != null)
                {
                    m_fTimeLength = kState.length / kSequenceValue.m_fSpeed;
                }

                RegisterSequenceEvent(kSequenceValue.m_kTimeOverSequenceEvent, m_fTimeLength, m_kTimeSequenceEventSetTable);
            }

            // This is the unscaled clip duration on the sequence timeline and is what
            // BeOverAnimateTime compares against; with no animation it stays at its previous
            // value.
            if (kState != null)
            {
                m_fAnimateTimeLength = kState.length / kSequenceValue.m_fSpeed; 
            }

            // Movable performers get the row's move-skill flag for the whole sequence.
            if (m_kPerformerObject is MovableEntityObject)
            {
                (m_kPerformerObject as MovableEntityObject).IsMove4Skill = kSequenceValue.m_bIsMoveSkill;              
            }

            m_fTime = 0;
        }

        /// <summary>
        /// True as soon as m_fTime reaches the clip length divided by row speed, which can be
        /// before the sequence length when a life time is set.
        /// </summary>
        public bool BeOverAnimateTime()
        {
            return m_fTime >= m_fAnimateTimeLength;
        }

        /// <summary>
        /// Shared by events and game objects. Keys are floats matched exactly, so two times
        /// differing only by rounding get separate lists.
        /// </summary>
        void RegisterSequenceEvent<T>( T kSequenceEvent, float fTime ,SortedDictionary<float, List<T>> kTimeSequenceEventSetTable)
        {
            if (!kTimeSequenceEventSetTable.ContainsKey(fTime))
            {
                kTimeSequenceEventSetTable.Add(fTime, new List<T>());
            }

            List<T> kSequenceEventSet = kTimeSequenceEventSetTable[fTime];

            kSequenceEventSet.Add(kSequenceEvent);
        }

        public void FixedUpdate()
        {
            // A length of 0 means no end, so the update keeps running with no time-over notice.
            if (m_fTime < m_fTimeLength || m_fTimeLength == 0)
            {
                // For example, a fixed step of 0.02 s at combined speed 1.5 advances the timeline
                // by 0.03.
                float fStepTime = Time.fixedDeltaTime * m_fSpeed;

                m_fTime += fStepTime;

                // For a player whose Once clip has passed half the sequence length, the timeline
                // is pulled toward the clip's actual playback so the two do not fall apart.
                if (m_kSequenceValue.m_eAdjustSequenceTimeType == AdjustSequenceTimeType.ANIMATE_TIME && m_kAnimationState != null && m_kAnimationState.wrapMode == WrapMode.Once && m_kPerformerObject is PlayerObject && m_fTime > m_fTimeLength / 2)
                {
                    if (m_kAnimationState.time == 0.0f)
                    {
                        // A clip time of 0 past the halfway point is taken as the clip having
                        // finished and wrapped, so the sequence jumps to its end.
                        m_fTime = m_fTimeLength;
                    }
                    
                    else
                    {
                        // Clip time is converted to sequence time by dividing by row speed, and
                        // the timeline only moves forward. For example, clip time 1.2 at speed 2
                        // gives 0.6, which replaces an m_fTime of 0.5 but not one of 0.7.
                        float fReduceAnimationTimeLength = m_kAnimationState.time / m_kSequenceValue.m_fSpeed;

                        if (fReduceAnimationTimeLength > m_fTime)
                        {
                            m_fTime = fReduceAnimationTimeLength;
                        }
                    }  
                }

                // Expired objects are destroyed before events fire, so an event at this time can
                // spawn new objects without them being removed in the same tick.
                UpdateGameObject();
                UpdateSequenceEvent();

                // Once the length is reached, the outer check fails on later ticks, so for a
                // non-zero length this notice is raised once.
                if (m_fTime >= m_fTimeLength && m_fTimeLength != 0)
                {
                    EventCenter.Instance.OnSequenceTimeOver(m_kPerformerObject.p_kEntity, m_sName);
                }
            }
        }

        void UpdateSequenceEvent()
        {
            // Due events are fired in ascending time order. Their keys are removed only after
            // enumeration, because a SortedDictionary cannot change while enumerated, and repeats
            // are staged in a separate table and merged back at the end.
            m_aExperiencedTimeUpdateSequenceEvent.Clear();

            m_kCycleTimeSequenceEventSetTable.Clear();

            SortedDictionary<float, List<SequenceEvent>>.Enumerator kIter = m_kTimeSequenceEventSetTable.GetEnumerator();

            while (kIter.MoveNext())
            {
                if (kIter.Current.Key <= m_fTime)
                {
                    List<SequenceEvent> kSequenceEventSet = m_kTimeSequenceEventSetTable[kIter.Current.Key];
                    for (int i = 0; i < kSequenceEventSet.Count; i++)
                    {
                        m_kPerformerObject.HandleSequenceEvent(kSequenceEventSet[i], null, RegisterGameObject);

                        // If handling led to Deactive, the method returns at once and the table
                        // keeps its remaining entries.
                        if (false == m_bEnable)
                        {
                            return;
                        }

                        if (kSequenceEventSet[i].m_fPeriod > 0)
                        {
                            // A positive count caps the repeats: the last firing is at m_fTime +
                            // (times − 1) × period. For example, time 1, period 0.5 and 3 times
                            // give an end of 2. The event is re-filed while the current time is
                            // below 2, so it fires at about 1, 1.5 and 2.
                            if (kSequenceEventSet[i].m_nTimes > 0)
                            {
                                float fEndTime = kSequenceEventSet[i].m_fTime + (kSequenceEventSet[i].m_nTimes - 1) * kSequenceEventSet[i].m_fPeriod;
                                if (m_fTime < fEndTime)
                                {
                                    // The next time is built from the scheduled key, not from
                                    // m_fTime, so step size does not make the repeats drift.
                                    float fCycleTime = kIter.Current.Key + kSequenceEventSet[i].m_fPeriod;

                                    RegisterSequenceEvent(kSequenceEventSet[i], fCycleTime, m_kCycleTimeSequenceEventSetTable);
                                }
                            }
                            else
                            {
                                // A count of zero or less with a positive period repeats until the
                                // sequence ends.
                                float fCycleTime = kIter.Current.Key + kSequenceEventSet[i].m_fPeriod;

                                RegisterSequenceEvent(kSequenceEventSet[i], fCycleTime, m_kCycleTimeSequenceEventSetTable);
                            }
                        }
                    }

                    m_aExperiencedTimeUpdateSequenceEvent.Add(kIter.Current.Key);
                }

                else
                {
                    // Keys are sorted ascending, so the first future key ends the scan.
                    break;
                }
            }

            for (int i = 0; i < m_aExperiencedTimeUpdateSequenceEvent.Count; i++)
            {
                m_kTimeSequenceEventSetTable.Remove(m_aExperiencedTimeUpdateSequenceEvent[i]);
            }

            SortedDictionary<float, List<SequenceEvent>>.Enumerator kCycleIter = m_kCycleTimeSequenceEventSetTable.GetEnumerator();

            while (kCycleIter.MoveNext())
            {
                List<SequenceEvent> kSequenceEventSet = m_kCycleTimeSequenceEventSetTable[kCycleIter.Current.Key];

                for (int i = 0; i < kSequenceEventSet.Count; i++)
                {
                    // A repeat whose next time is already at or below m_fTime, because the period
                    // is shorter than a step, fires on the next update, so such an event fires at
                    // most once per update.
                    RegisterSequenceEvent(kSequenceEventSet[i], kCycleIter.Current.Key, m_kTimeSequenceEventSetTable);
                }
            }
        }

        //清除序列内的游戏对象
        void UpdateGameObject()
        {
            // Keys are expiry times on the sequence timeline. Keys at or below zero are skipped
            // and never expire here; they go only through the clear methods.
            m_aExperiencedTimeUpdateGameObject.Clear();

            SortedDictionary<float, List<GameObject>>.Enumerator kIter = m_kGameObjectTable.GetEnumerator();

            while (kIter.MoveNext())
            {
                if (kIter.Current.Key <= 0)
                {
                    continue;
                }

                if (m_fTime >= kIter.Current.Key)
                {
                    m_aExperiencedTimeUpdateGameObject.Add(kIter.Current.Key);                    
                }

                else
                {
                    // The first key still in the future ends the scan, since later keys are
                    // larger.
                    break;
                }
            }

            for (int i = 0; i < m_aExperiencedTimeUpdateGameObject.Count; i++)
            {
                List<GameObject> kGameObjectSet = m_kGameObjectTable[m_aExperiencedTimeUpdateGameObject[i]];
                for (int j = 0; j < kGameObjectSet.Count; j++)
                {
                    // Entries already destroyed elsewhere compare equal to null under Unity and
                    // are skipped.
                    if (kGameObjectSet[j] != null)
                    {
                        GameObject.Destroy(kGameObjectSet[j]);
                    }
                }

                m_kGameObjectTable.Remove(m_aExperiencedTimeUpdateGameObject[i]);
            }
        }

        public void BeginSetSequenceSpeedInTimeLength(SequenceSpeedChannel eSequenceSpeedChannel, float fSpeed, float fTimeLength)
        {
            // A channel already holding a value other than 1 is left alone, so a running timed
            // change is not stacked. The coroutine runs on GameClient because this class has no
            // MonoBehaviour of its own.
            if (m_kSpeedCoefficientTable.ContainsKey(eSequenceSpeedChannel))
            {
                float fTempSpeed = m_kSpeedCoefficientTable[eSequenceSpeedChannel];

                if (fTempSpeed != 1.0f)
                {
                    return;
                }
            }

            GameClient.Instance.StartCoroutine( SetSequenceSpeedInTimeLength( eSequenceSpeedChannel, fSpeed, fTimeLength ) );
        }

        public void SetSequenceSpeed( SequenceSpeedChannel eSequenceSpeedChannel, float fSpeed )
        {
            // The coefficient is stored before any early return, so the FixedUpdate step uses it
            // even when the performer has no game object or animation.
            m_kSpeedCoefficientTable[eSequenceSpeedChannel] = fSpeed;

            if (m_kPerformerObject.gameObject() == null)
            {
                return;
            }

            SequenceTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            // The row is looked up again here instead of using the value stored by Active.
            SequenceValue kSequenceValue = kTable.GetSequenceValue(m_sName, m_kPerformerObject.p_kEntity);

            Transform kAnimateNode = m_kPerformerObject.GetNode(EntityGameObjectNodeType.ANIMATE_SET);
            if (kAnimateNode == null)
            {
                return;
            }

            Animation kAnimation = kAnimateNode.animation;
            if (kAnimation == null)
            {
                return;
            }

            AnimationState kAnimState = kAnimation[kSequenceValue.m_sAnimation];
            if (kAnimState == null)
            {
                Debug.LogError(string.Format("动画{0}不存在", kSequenceValue.m_sAnimation));
                return;
            }

            //特效的动画速度也加倍
            kAnimState.speed = m_fSpeed * kSequenceValue.m_fSpeed;               

            // Each spawned object's speed is its definition's own speed times the combined speed;
            // the parameter fSpeed is reused as the working value.
            SortedDictionary<float, List<GameObject>>.Enumerator kIter = m_kGameObjectTable.GetEnumerator();

            while (kIter.MoveNext())
            {
                List<GameObject> kGameObjectSet = kIter.Current.Value;
                
                for (int i = 0; i < kGameObjectSet.Count; i++)
                {
                    if (kGameObjectSet[i] != null)
                    {
                        GameObjectValue kGameObjectValue = kGameObjectSet[i].GetComponent<GameObjectValue>();
                        if (kGameObjectValue == null)
                        {
                            Debug.LogError( "SequenceGameObjectValue获取异常" );
                            continue;
                        }

                        GameObjectDefine kGameObjectDefine = kGameObjectValue.m_kGameObjectDefine;
                        if (kGameObjectDefine == null)
                        {
                            Debug.LogError("SequenceGameObjectDefine获取异常");
                            continue;
                        }

                        fSpeed = kGameObjectDefine.m_fSpeed * m_fSpeed;
                        GameObjectHelper.SetGameObjectAnimateSpeed(kGameObjectSet[i], fSpeed);
                    }
                }
            }
        }

        IEnumerator SetSequenceSpeedInTimeLength( SequenceSpeedChannel eSequenceSpeedChannel,float fSpeed,float fTimeLength )
        {
            // Sets the coefficient, waits fTimeLength seconds of scaled game time, then puts the
            // channel back to 1 unless the performer reference is gone.
            SetSequenceSpeed(eSequenceSpeedChannel, fSpeed);

            yield return new WaitForSeconds(fTimeLength);

            if (m_kPerformerObject == null)
            {
                yield break;
            }

            SetSequenceSpeed(eSequenceSpeedChannel, 1.0f);
        }

        public void SetAbleBehaveStateSet( AbleBehaveStateSet kAbleBehaveStateSet )
        {
            // After Deactive, new able-behave sets are ignored; a null set is also ignored and the
            // current one kept.
            if (false == m_bEnable)
            {
                return;
            }

            if (kAbleBehaveStateSet != null)
            {
                m_kAbleBehaveStateSet = kAbleBehaveStateSet;

                m_kPerformerObject.OnAbleBehaveStateChange(m_sName);
            }
        }

        public void RequestTriggerAfterSequence()
        {
            m_bRequestedTriggerAfterSequence = true;
        }

        public void RegisterGameObject( GameObject kGameObject, GameObjectDefine kGameObjectDefine )
        {
            // The expiry key is the current sequence time plus the object's life time. For
            // example, m_fTime 0.4 with life time 1.5 gives 1.9. The added GameObjectValue lets
            // later passes read the definition back from the object itself.
            float fTime = m_fTime + kGameObjectDefine.m_fLifeTime;

            GameObjectValue kGameObjectValue = kGameObject.AddComponent<GameObjectValue>();
            kGameObjectValue.m_kGameObjectDefine = kGameObjectDefine;

            RegisterSequenceEvent(kGameObject, fTime, m_kGameObjectTable);
        } 

        //kGameObject检查是否可以删除,实例后清除
        public void Deactive()
        {
            // The performer is notified and the current objects are cleared first. Objects that
            // the end event then spawns are registered after the clear and stay in the table.
            // m_bEnable is cleared last, so the end event is still handled normally.
            m_kPerformerObject.OnDeactiveSequence();

            ClearGameObject();

            SequenceTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            SequenceValue kSequenceValue = kTable.GetSequenceValue(m_sName, m_kPerformerObject.p_kEntity);

            m_kPerformerObject.HandleSequenceEvent(kSequenceValue.m_kEndSequenceEvent, null, RegisterGameObject);

            EventCenter.Instance.OnSequenceDeactive(m_kPerformerObject.p_kEntity, m_sName);

            m_bEnable = false;
        }

        //UI退出时快速清除序列的gameobject，不能保证序列状态转换，只能在UI界面退出时候用下，否则会出错
        public void ClearAllGameObject()
        {
            // Every tracked object is destroyed at once, whatever its life-time type, and the
            // table is then emptied.
            SortedDictionary<float, List<GameObject>>.Enumerator iter = m_kGameObjectTable.GetEnumerator();

            while (iter.MoveNext())
            {
                float fLifeTime = iter.Current.Key;
                List<GameObject> kGameObjectSet = iter.Current.Value;
                for (int i = 0; i < kGameObjectSet.Count; ++i)
                {
                    if (kGameObjectSet[i] == null)
                    {
                        continue;
                    }

                    GameObjectValue kGameObjectValue = kGameObjectSet[i].GetComponent<GameObjectValue>();
                    if (kGameObjectValue == null)
                    {
                        Debug.LogError("SequenceGameObjectValue获取异常");
                        continue;
                    }

                    GameObjectDefine kGameObjectDefine = kGameObjectValue.m_kGameObjectDefine;
                    if (kGameObjectDefine == null)
                    {
                        Debug.LogError("SequenceGameObjectDefine获取异常");
                        continue;
                    }

                    GameObject.Destroy(kGameObjectSet[i]);
                }
            }

            m_kGameObjectTable.Clear();
        }
            
        public void ClearGameObject()
        {
            // Objects of the by-time type are destroyed at once. Others are destroyed after the
            // time left until their key, or at once when none is left. For example, key 2.0 at
            // m_fTime 1.4 gives a delay of 0.6 s.
            SortedDictionary<float, List<GameObject>>.Enumerator iter = m_kGameObjectTable.GetEnumerator();

            while (iter.MoveNext())
            {
                float fLifeTime = iter.Current.Key;
                List<GameObject> kGameObjectSet = iter.Current.Value;
                for (int i = 0; i < kGameObjectSet.Count; ++i)
                {
                    if (kGameObjectSet[i] == null)
                    {
                        continue;
                    }

                    GameObjectValue kGameObjectValue = kGameObjectSet[i].GetComponent<GameObjectValue>();
                    if (kGameObjectValue == null)
                    {
                        Debug.LogError("SequenceGameObjectValue获取异常");
                        continue;
                    }

                    GameObjectDefine kGameObjectDefine = kGameObjectValue.m_kGameObjectDefine;
                    if (kGameObjectDefine == null)
                    {
                        Debug.LogError("SequenceGameObjectDefine获取异常");
                        continue;
                    }

                    if (kGameObjectDefine.m_eGameObjectLifeTimeLenthType == GameObjectLifeTimeLenthType.BY_TIME)
                    {
                        GameObject.Destroy(kGameObjectSet[i]   );
                    }

                    else
                    {
                        float fTime = fLifeTime - m_fTime;
                        if (fTime > 0)
                        {
                            GameObject.Destroy(kGameObjectSet[i], fTime);
                        }

                        else
                        {
                            GameObject.Destroy(kGameObjectSet[i]);
                        }
                    }
                }
            }

            m_kGameObjectTable.Clear();
        }

        public bool BeAbleBehave(BehaveStateType eBehaveStateType)
        {
            // A null set is logged and answers false rather than throwing.
            if (m_kAbleBehaveStateSet == null)
            {
                Debug.LogError("m_kAbleBehaveStateSet为空");
                return false;
            }

            bool bRet = m_kAbleBehaveStateSet.m_aAbleBehaveStateType.Contains(eBehaveStateType);

            return bRet;
        }

        public bool BeAbleBeat(BeatOperateType eBeatOperateType)
        {
            // Answers whether the current set lists this beat operation.
            bool bRet = m_kAbleBehaveStateSet.m_aBeatOperateType.Contains(eBeatOperateType);

            return bRet;
        }

        public bool BeOver()
        {
            // With a length of 0, which non-Once sequences keep, this is true from the start
            // because m_fTime never goes below 0.
            return m_fTime >= m_fTimeLength;
        }

        public void OffsetGameObject(UnityEngine.Vector3 kOffset)
        {
            // Only objects that check region, are not bound to the sender and have zero x velocity
            // are shifted; all others keep their position.
            SortedDictionary<float, List<GameObject>>.Enumerator iter = m_kGameObjectTable.GetEnumerator();

            while (iter.MoveNext())
            {
                for (int i = 0; i < iter.Current.Value.Count; ++i)
                {
                    if (iter.Current.Value[i] == null)
                    {
                        continue;
                    }

                    GameObjectValue kGameObjectValue = iter.Current.Value[i].GetComponent<GameObjectValue>();
                    if (kGameObjectValue == null)
                    {
                        Debug.LogError("SequenceGameObjectValue获取异常");
                        continue;
                    }

                    if (kGameObjectValue.m_kGameObjectDefine == null)
                    {
                        continue;
                    }

                    if (kGameObjectValue.m_kGameObjectDefine.m_bCheckRegion == false)
                    {
                        continue;
                    }

                    if (kGameObjectValue.m_kGameObjectDefine.m_eBindNodeType == BindNodeType.SENDER)
                    {
                        continue;
                    }

                    if (kGameObjectValue.m_kGameObjectDefine.m_kVelocity.x != 0)
                    {
                        continue;
                    }

                    UnityEngine.Vector3 kPosition = iter.Current.Value[i].transform.position;
                    kPosition += kOffset;

                    iter.Current.Value[i].transform.position = kPosition;
                }
            }
        }

        /// <summary>
        /// Cleared only by Deactive and checked after each event is handled.
        /// </summary>
        bool m_bEnable = true;

        AbleBehaveStateSet m_kAbleBehaveStateSet = new AbleBehaveStateSet();

        bool m_bRequestedTriggerAfterSequence;

        /// <summary>
        /// Zero means the sequence has no end.
        /// </summary>
        float m_fTimeLength;

        PerformerObject m_kPerformerObject;

        List<GameObject> m_aMirageGameObject = new List<GameObject>();

        /// <summary>
        /// Spawned objects keyed by expiry time on the sequence timeline.
        /// </summary>
        SortedDictionary<float, List<GameObject>> m_kGameObjectTable = new SortedDictionary<float, List<GameObject>>();

        /// <summary>
        /// Pending events keyed by fire time; fired keys are removed each update.
        /// </summary>
        SortedDictionary<float, List<SequenceEvent>> m_kTimeSequenceEventSetTable = new SortedDictionary<float, List<SequenceEvent>>();

        /// <summary>
        /// One coefficient per channel; their product is the sequence speed.
        /// </summary>
        Dictionary<SequenceSpeedChannel, float> m_kSpeedCoefficientTable = new Dictionary<SequenceSpeedChannel, float>();

        AnimationState m_kAnimationState = null;

        SequenceValue m_kSequenceValue;

        float m_fTime = 0.000000f;

        float m_fAnimateTimeLength;

        string m_sName = string.Empty;

        /// <summary>
        /// Scratch lists and tables kept as fields and cleared at the start of each update.
        /// </summary>
        List<float> m_aExperiencedTimeUpdateSequenceEvent = new List<float>();

        SortedDictionary<float, List<SequenceEvent>> m_kCycleTimeSequenceEventSetTable = new SortedDictionary<float, List<SequenceEvent>>();

        List<float> m_aExperiencedTimeUpdateGameObject = new List<float>();
    }
}
