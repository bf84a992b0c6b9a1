/*
 * Tracks one pending request: elapsed and maximum time, its event id, and the CareEventData
 * conditions it waits for.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ToggleNetworkEventData
    {
        //已过经过时间
        public float m_flyTime;
        //最大经过时间
        public float m_maxTime = 3.0f;
        //事件id
        public MGNetEventID m_netEventID;
        //关心的事件
        public List<CareEventData> m_careEvent = new List<CareEventData>();
    }
}
