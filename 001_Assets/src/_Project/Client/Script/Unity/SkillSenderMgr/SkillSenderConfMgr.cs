/*
 * Holds a sequence name-and-order pair and the string keys for box size, offset, interrupt and
 * cooldown skill data.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class SeqInfo
    {
        public string m_seqName;
        public uint m_seqOrder;
    }

    public class SkillDataDefine
    {
        public const string BOX_X = "Box_Size_X";
        public const string BOX_Z = "Box_Size_Z";
        public const string OFFSET_X = "Offset_X";
        public const string OFFSET_Z = "Offset_Z";
        public const string INTERRUPT = "Interrupt";
        public const string CDTIME = "CdTime";
    }
}
