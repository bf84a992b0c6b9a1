/*
 * Holds the operation types a sequence accepts, starting with idle, beaten and dead, and what is
 * triggered after the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SequenceOperateValue
    {
        /// <summary>
        /// Seeds the three default types; callers may add or remove entries afterwards.
        /// </summary>
        public SequenceOperateValue()
        {
            m_aSequenceOperateType.Add( SequenceOperateType.IDLE );
            m_aSequenceOperateType.Add( SequenceOperateType.BEATEN );
            m_aSequenceOperateType.Add( SequenceOperateType.DEAD );
        }

        public List<SequenceOperateType> m_aSequenceOperateType = new List<SequenceOperateType>();

        public TriggerAfterSequenceType m_eTriggerAfterSequenceType;
    }
}
