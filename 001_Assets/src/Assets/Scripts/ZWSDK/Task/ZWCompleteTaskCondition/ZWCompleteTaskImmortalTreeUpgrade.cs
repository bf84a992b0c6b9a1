/*
 * Tracks the level carried by ImmortalTreeUpgrade events against the "ImmortalTreeLevel" target.
 * Every such event stores the reported level as the current value, so progress follows each event.
 * A level at or above the target completes the condition. DeSerialize restores the current level,
 * and Clone copies the target and current values onto a fresh instance made by the factory.
 */
using System;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskImmortalTreeUpgrade : CompleteTaskCondition
    {
        uint m_uMaxCount;
        uint m_uCurCount;

        public ZWCompleteTaskImmortalTreeUpgrade(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public uint CurCount
        {
            get { return m_uCurCount; }
            set { m_uCurCount = value; }
        }

        public uint MaxCount
        {
            get { return m_uMaxCount; }
        }


        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_uCurCount >= m_uMaxCount;
        }


        public override void SetAttribute(string attributeName, string attributeValue)
        {
            base.SetAttribute(attributeName, attributeValue);
            if ("ImmortalTreeLevel" == attributeName)
            {
                m_uMaxCount = UInt32.Parse(attributeValue);
               
            }

        }
         
        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            this.m_uCurCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskImmortalTreeUpgrade(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskImmortalTreeUpgrade compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskImmortalTreeUpgrade;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskImmortalTreeUpgrade特殊属性
            compleTaskCondition.m_uMaxCount = this.m_uMaxCount;
            compleTaskCondition.m_uCurCount = this.m_uCurCount;
           
            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.ImmortalTreeUpgrade)
            {
                // Args[0] must be a boxed int. A negative level cast to uint becomes a value near
                // UInt32.MaxValue.
                int level = (int)logicEvent.Args[0];

                m_uCurCount = (uint)level;
                // The comparison is done in long, so the signed level and the unsigned target are
                // compared by value.
                if (level >= (long)m_uMaxCount)
                {
                    // The target is raised to the level reached, so the current and target values
                    // match. Example: a target of 5 and a level of 8 report 8/8.
                    m_uMaxCount = (uint)level;
                    return true;
                }
                
                

            }
            return false;
        }


        public override UInt32 GetCompleteConditionCurrentValue()
        {
            return CurCount;
        }

        
        public override UInt32 GetCompleteConditionTargetValue()
        {
            return MaxCount;
        }
    }

}
