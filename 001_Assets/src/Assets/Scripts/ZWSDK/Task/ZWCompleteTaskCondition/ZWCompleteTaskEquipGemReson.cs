/*
 * Tracks a one-shot condition: an EquipGemReson event for the configured equipment target, at or
 * above an optional minimum level, sets a flag that marks the condition complete. SetAttribute
 * fills the target from "EquipTarget" and the level from "GemResonLevel". DeSerialize restores the
 * flag from a saved uint. Clone copies the flag and both settings onto a fresh instance made by
 * the factory.
 */
using System;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskEquipGemReson : CompleteTaskCondition
    {
         bool m_bGemReson = false;
         /// <summary>
         /// Defaults to 0 when "EquipTarget" is not configured, so only events whose target is 0
         /// can then complete the condition.
         /// </summary>
         UInt32 m_uEquipTarget = 0;
         /// <summary>
         /// UInt32.MaxValue means there is no level requirement; any configured "GemResonLevel"
         /// replaces it.
         /// </summary>
         UInt32 m_uGemResonLevel = UInt32.MaxValue;

        public ZWCompleteTaskEquipGemReson(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_bGemReson;
        }


        public override void SetAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "EquipTarget")
            {
                this.m_uEquipTarget = UInt32.Parse(attributeValue);
            }
            else if (attributeName == "GemResonLevel")
            {
                this.m_uGemResonLevel = UInt32.Parse(attributeValue);
            }
            else
            {
                base.SetAttribute(attributeName, attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            // Any nonzero saved value restores the condition as complete; 0 restores it as not
            // complete.
            this.m_bGemReson = memoryArchive.GetUInt() > 0 ? true : false ;
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskEquipGemReson(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskEquipGemReson compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskEquipGemReson;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskEquipGemReson特殊属性
            compleTaskCondition.m_bGemReson = this.m_bGemReson;
            compleTaskCondition.m_uEquipTarget = this.m_uEquipTarget;
            compleTaskCondition.m_uGemResonLevel = this.m_uGemResonLevel;
           
            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.EquipGemReson)
            {
                UInt32 uEquipTarget = (UInt32)logicEvent.Args[0];
                // Args[0] and Args[1] must be boxed UInt32 values, because unboxing any other
                // numeric type throws InvalidCastException.
                UInt32 uResonLevel = (UInt32)logicEvent.Args[1];
                // 共鸣等级大于原来的等级也能完成条件
                if (m_uGemResonLevel != UInt32.MaxValue && m_uGemResonLevel > uResonLevel)
                {
                    // Example: with a required level of 3, an event at level 2 returns here, while
                    // level 3 or 5 goes on to the target check.
                    return false;
                }
                if (uEquipTarget == m_uEquipTarget)
                {
                    // The flag is only ever set to true, so once this instance is complete it
                    // stays complete.
                    m_bGemReson = true;
                    return m_bGemReson;
                }
            }
            return false;
        }
    }

}
