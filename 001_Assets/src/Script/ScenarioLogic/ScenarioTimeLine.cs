/*
 * Turns game events into scenario time keys. RegisterEventTimeKey files time keys under an event
 * value; a null value is stored under PURE_KEY. When OnIntEventHappen or OnPureEventHappen fires
 * for that value, every key filed under it is passed to the timeline and the entry is dropped.
 * ScenarioTerm compares equal by world and task ID only, ignoring m_nLeftEnemySize.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ScenarioTerm
    {
        public ScenarioTerm()
        {
            m_nLeftEnemySize = 0;
        }

        public override bool Equals(object obj)
        {
            ScenarioTerm kTerm = (ScenarioTerm)obj;
            bool bEqual = kTerm.m_uWorldID == this.m_uWorldID &&
                kTerm.m_uTaskID == this.m_uTaskID;
            return bEqual; 
        }

        public int m_nLeftEnemySize;
        public uint m_uWorldID;
        public uint m_uTaskID;
    }

    public class ScenarioTimeLineEventProcessor
    {
        private const string PURE_KEY = "%PURE_KEY%";
        private ScenarioTimeLine m_kScenarioTimeLine;
        private Dictionary<Object, List<string>> m_kEventTimeKeyTable = new Dictionary<Object, List<string>>();
        
        public ScenarioTimeLineEventProcessor(ScenarioTimeLine kScenarioTimeLine)
        {
            m_kScenarioTimeLine = kScenarioTimeLine;
        }

        /// <summary>
        /// Keys build up per value, so registering 3 with "A" and then "B" stores both under the
        /// boxed int 3.
        /// </summary>
        public void RegisterEventTimeKey(object kValue, string sTimeKey)
        {
            if (kValue == null)
            {
                kValue = PURE_KEY;
            }
            if (!m_kEventTimeKeyTable.ContainsKey(kValue))
            {
                m_kEventTimeKeyTable[kValue] = new  List<string>();
            }
            List<string> kTimeKeyList = m_kEventTimeKeyTable[kValue];            
            kTimeKeyList.Add(sTimeKey);
        }

        public void OnIntEventHappen(int nValue)
        {
            this.OnEventHappen(nValue);
        }

        public void OnPureEventHappen()
        {
            this.OnEventHappen(PURE_KEY);
        }

        /// <summary>
        /// Boxed ints match by value, so OnIntEventHappen(3) finds keys registered with 3. It
        /// resolves "A" then "B" in order and removes the entry, so each registration fires at most
        /// once and a second event 3 does nothing.
        /// </summary>
        private void OnEventHappen(object kValue)
        {
            if (m_kEventTimeKeyTable.ContainsKey(kValue))
            {
                List<string> aTimeKey = m_kEventTimeKeyTable[kValue];
                for (int i = 0; i < aTimeKey.Count; i++)
                {
                    m_kScenarioTimeLine.DeterminateTimeKey(aTimeKey[i]);
                }
                m_kEventTimeKeyTable.Remove(kValue);
            }
        }
    }
}
