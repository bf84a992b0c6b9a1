/*
 * Plain rows filled by HintUpgradeCombatSysTable from XML, one type keyed by world id and one by
 * open level.
 */
using System;

namespace AssemblyCSharp
{
    public class HintCurrentSysInfo
    {
        public uint uWorldID;
        public bool bIsAlwaysHint;
        public String sUIName;
    }

    public class HintCombatInfo
    {
        public int nOpenLv;
        public String sUIName;
        public String sIconName;
        public String sHintText;
        public String sButtonName;
    }
}
