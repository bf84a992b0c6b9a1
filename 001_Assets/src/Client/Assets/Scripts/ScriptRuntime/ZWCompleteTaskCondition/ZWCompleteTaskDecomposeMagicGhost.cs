/*
 * Tracks DecomposeMagicGhost logic events as a running count and compares it with a target from
 * the DecomposeMagicSoulCount attribute. Progress enters either through DeSerialize, which reads
 * one saved uint, or through OnLogicEvent, which adds one per matching event.
 * GetCompleteConditionCurrentValue and GetCompleteConditionTargetValue expose the two numbers, and
 * Clone copies them into a factory-built instance.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskDecomposeMagicGhost : CompleteTaskCondition
    {
        public ZWCompleteTaskDecomposeMagicGhost(uint completeTaskType)
        {
            m_taskCompleteConditionType = completeTaskType;
        }

        private uint m_uMaxCount;

        private uint m_uCurCount;
        public uint CurCount
        {
            set { m_uCurCount = value; }
            get { return m_uCurCount; }
        }

        public uint MaxCount
        {
            get { return m_uMaxCount; }
        }

        /// <summary>
        /// Met when the count is at least the target: with a target of 2, a count of 2 is complete
        /// and a count of 1 is not.
        /// </summary>
        public override bool IsConditionComplete(ref int errorCode)
        {
            if (m_uCurCount >= m_uMaxCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public override void SetAttribute(string attributeName, string attributeValue)
        {
            base.SetAttribute(attributeName, attributeValue);

            if ("DecomposeMagicSoulCount" == attributeName)
            {
                // uint.Parse throws on text that is not a non-negative whole number.
                m_uMaxCount = uint.Parse(attributeValue);
            }

        }
        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            m_uCurCount = memoryArchive.GetUInt();
        }
        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskDecomposeMagicGhost(m_taskCompleteConditionType);
        }
        public override CompleteTaskCondition Clone()
        {
            // The factory's object for this type must be this class, or the as cast gives null and
            // the following assignment throws.
            ZWCompleteTaskDecomposeMagicGhost condition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskDecomposeMagicGhost;
            condition.CompleteConditionBrief = CompleteConditionBrief;
            condition.m_uMaxCount = m_uMaxCount;
            condition.m_uCurCount = m_uCurCount;
            return condition;
        }
        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.DecomposeMagicGhost)
            {
                // Each matching event adds exactly one, whatever its arguments.
                CurCount = CurCount + 1;
                return true;
            }
            return false;
        }
        public override uint GetCompleteConditionCurrentValue()
        {
            return CurCount;
        }
        public override uint GetCompleteConditionTargetValue()
        {
            return MaxCount;
        }
    }
}
