/*
 * Data for a sequence trigger: its type, a list of sequence names, a list of alternative (else)
 * names, and a constant marker name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class TriggerSequenceValue
    {
        public const string TRIGGER_NEXT_SEQUENCE_STRING = "%Next%";

        public TriggerSequenceType m_eTriggerSequenceType;

        public List<string> m_aSequenceName = new List<string>();
        public List<string> m_aElseSequenceName = new List<string>();
    }
}
