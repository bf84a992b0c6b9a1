/*
 * Tracks a condition that is met once the player's "godrank" attribute reaches a target.
 * SetAttribute reads the target from the "HuaMoPinJie" key, and DeSerialize restores the saved
 * current value. OnLogicEvent reads the rank from the PlayerData carried by a DemonQualityState
 * event. When the rank reaches the target, the current value is set to the target, so
 * IsConditionComplete and the two progress getters report the condition as done. Clone makes a
 * fresh instance through the factory's prototype and copies the brief, current and target values
 * onto it.
 */
using System;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskDemonQualityState : CompleteTaskCondition
    {
        uint m_uCurCount;
        uint m_uMaxCount;

        public ZWCompleteTaskDemonQualityState(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public uint CurCount
        {
            get { return m_uCurCount; }
        }

        public uint MaxCount
        {
            get { return m_uMaxCount; }
        }


        /// <summary>
        /// Both counts start at zero, so if no target is configured and nothing is deserialized, 0
        /// &gt;= 0 makes the condition complete at once.
        /// </summary>
        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_uCurCount >= m_uMaxCount;
        }


        public override void SetAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "HuaMoPinJie")
            {
                this.m_uMaxCount = UInt32.Parse(attributeValue);
            }
            else
            {
                base.SetAttribute(attributeName, attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            this.m_uCurCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskDemonQualityState(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskDemonQualityState compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskDemonQualityState;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskDemonQualityState特殊属性
            compleTaskCondition.m_uCurCount = this.m_uCurCount;
            compleTaskCondition.m_uMaxCount = this.m_uMaxCount;

            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.DemonQualityState)
            {
                PlayerData selfPlayerData = logicEvent.Args[0] as PlayerData;
                // Args[0] must be a PlayerData. A rank below the target is never stored, so
                // progress keeps its old value. Example: with a target of 5, a rank of 3 returns
                // false and leaves the current value unchanged.
                UInt32 curCount = (selfPlayerData.GetAttribute("godrank").AttributeValue).AsUInt();

                if (curCount >= this.m_uMaxCount)
                {
                    // Clamping to the target keeps the current value from ever exceeding it. A
                    // rank of 7 against a target of 5 records 5, not 7.
                    m_uCurCount = m_uMaxCount;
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
