/*
 * Task condition that is met from the start: IsConditionComplete always returns true, it keeps no
 * progress, and DeSerialize reads nothing from the archive. Clone only carries the brief over to a
 * factory-made instance.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskClientTask : CompleteTaskCondition
    {
        public ZWCompleteTaskClientTask(uint completeTaskType)
        {
            m_taskCompleteConditionType = completeTaskType;
        }
        public override bool IsConditionComplete(ref int errorCode)
        {
            return true;
        }

        public override void SetAttribute(string attributeName, string attributeValue)
        {
            base.SetAttribute(attributeName, attributeValue);

        }

        /// <summary>
        /// Consumes no bytes, so the archive position is left where the caller had it.
        /// </summary>
        public override void DeSerialize(MemoryArchive memoryArchive)
        {

        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskClientTask(m_taskCompleteConditionType);
        }

        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskClientTask condition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskClientTask;
            condition.CompleteConditionBrief = CompleteConditionBrief;
            return condition;
        }
    }
}
