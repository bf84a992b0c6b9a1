/*
 * Describes one animation sequence (clip name, resource, wrap mode, speed, timing) with three
 * optional single events for begin, end and time-over, plus a list of further events. Both
 * gatherers walk the same order: the sequence's own resource first (precache only), then begin,
 * end, time-over and each listed event. The events' own gatherers decide what each one
 * contributes, and the results are merged into one table or list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
    public class SequenceValue
    {
        public string m_sAnimation = string.Empty;
        public string m_sResource = string.Empty;
        public WrapMode m_eMode = WrapMode.Once;
        public float m_fSpeed = 1.0f;
        public float m_fTimeLineScale = 1.0f;
        public float m_fFadeTimeLength;
        public bool m_bIsMoveSkill;
        public SequenceEvent m_kBeginSequenceEvent;
        public SequenceEvent m_kEndSequenceEvent;
        public SequenceEvent m_kTimeOverSequenceEvent;
		public List<SequenceEvent> m_aSequenceEvent = new List<SequenceEvent>();
		public float m_fLifeTimeLength;
		public AdjustSequenceTimeType m_eAdjustSequenceTimeType;

        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            if (m_sResource != string.Empty)
            {
                // The indexer overwrites instead of adding, so a resource already recorded by
                // another sequence or event raises no duplicate-key error and ends up marked
                // DELETE.
                kPrecacheResourceTable[m_sResource] = AfterPrecacheOperateType.DELETE;
            }

            if (m_kBeginSequenceEvent != null)
            {
                m_kBeginSequenceEvent.GetPrecacheResource(kPrecacheResourceTable);
            }

            if (m_kEndSequenceEvent != null)
            {
                m_kEndSequenceEvent.GetPrecacheResource(kPrecacheResourceTable);
            }

			if (m_kTimeOverSequenceEvent != null) {
				m_kTimeOverSequenceEvent.GetPrecacheResource(kPrecacheResourceTable);
			}

            for (int i = 0; i < m_aSequenceEvent.Count; i++)
            {
                m_aSequenceEvent[i].GetPrecacheResource(kPrecacheResourceTable);
            }
        }

        /// <summary>
        /// Concatenates every event's template list without removing duplicates, so a template
        /// named by two events appears twice. An empty list comes back when all single events are
        /// null and the list is empty.
        /// </summary>
        public List<String> GetGenerateEntityTemplate() {
            List<String> tmp = new List<String>();

            if(m_kBeginSequenceEvent != null) {
                List<String> m_kBeginSequenceEventTemplates = m_kBeginSequenceEvent.GetGenerateEntityTemplate();
                tmp.AddRange(m_kBeginSequenceEventTemplates);
            }

            if (m_kEndSequenceEvent != null) {
                List<String> m_kEndSequenceEventTemplates = m_kEndSequenceEvent.GetGenerateEntityTemplate();
                tmp.AddRange(m_kEndSequenceEventTemplates);
            }

            if (m_kTimeOverSequenceEvent != null) {
                List<String> m_kTimeOverSequenceTemplates = m_kTimeOverSequenceEvent.GetGenerateEntityTemplate();
                tmp.AddRange(m_kTimeOverSequenceTemplates);
            }

            for (int i = 0; i < m_aSequenceEvent.Count; i++) {
                List<String> m_kSequenceEventTemplates = m_aSequenceEvent[i].GetGenerateEntityTemplate();
                tmp.AddRange(m_kSequenceEventTemplates);
            }

            return tmp;
        }
    }
}
