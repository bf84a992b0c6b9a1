/*
 * Data holders for per-activity UI settings: an activity ID, a challenge limit, a title image and
 * per-level entries with battle power, item IDs and a description, filled by ActivityTables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class ActivityUISetting
    {
        public ActivityID m_eID = ActivityID.Escort;
        public int m_nMaxChallengeTimes;
        public string m_sTitleImage = string.Empty;
        public List<ActivityUISettingLevel> m_aActivityUISettingLevel = new List<ActivityUISettingLevel>();
    }
    public class ActivityUISettingLevel
    {
        public int m_nLevel;
        public int m_nBattlePower;
        public List<uint> m_aItemID = new List<uint>();
        public string m_sDescribe = string.Empty;
    }
}
