/*
 * Attached to a spawned effect object to hold its definition and the Attacker that created it.
 * When the object is destroyed, each TIME_OVER sequence event of the definition is handed to the
 * attacker's performer object together with this GameObject. A coroutine helper delivers one event
 * the same way after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class GameObjectProcessor : MonoBehaviour
    {
        public GameObjectDefine m_kGameObjectDefine;

        public Attacker m_kSender;

        public Direction m_eDirection = Direction.RIGHT;

        // Use this for initialization
        void Start()
        {
        }

        private void OnDestroy()
        {
            // A processor without a definition does nothing on destroy.
            if (this.m_kGameObjectDefine == null)
            {
                return;
            }
            // 响应脚本序列
            if (this.m_kGameObjectDefine.m_kTimingSequenceEventTable.ContainsKey(SequenceEventTiming.TIME_OVER))
            {
                List<SequenceEvent> kTimeOverSequenceList = m_kGameObjectDefine.m_kTimingSequenceEventTable[SequenceEventTiming.TIME_OVER];

                foreach (SequenceEvent kSequenceEvent in kTimeOverSequenceList)
                {
                    // While the performer is null, the TIME_OVER events are skipped.
                    if (this.m_kSender.p_kPerformerObject != null)
                    {
                        this.m_kSender.p_kPerformerObject.HandleSequenceEvent(kSequenceEvent, this.gameObject, null);
                    }
                }
            }
        }

        protected IEnumerator SendSequenceEvent(SequenceEvent kSequenceEvent, float fInTime)
        {
            // Runs only when started with StartCoroutine; the wait uses scaled game time.
            yield return new WaitForSeconds(fInTime);
            this.m_kSender.p_kPerformerObject.HandleSequenceEvent(kSequenceEvent, this.gameObject, null);
        }
    }
}
