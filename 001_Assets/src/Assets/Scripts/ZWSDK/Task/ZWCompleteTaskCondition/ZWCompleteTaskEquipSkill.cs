/*
 * Counts how many of the local player's equipped skills match an optional skill type and an
 * optional minimum level. The condition is complete once that count reaches the "EquipSkillCount"
 * target. Each EquipSkillCount event recounts the whole equip list, read from GameClient rather
 * than from the event arguments. DeSerialize restores the saved current count, and Clone copies
 * all four fields onto a fresh instance made by the factory. Once the condition is complete,
 * further events are ignored.
 */
using System;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskEquipSkill : CompleteTaskCondition
    {
        uint m_uMaxCount;
        uint m_uCurCount;
        /// <summary>
        /// UInt32.MaxValue in the type or level field disables that filter; SetAttribute replaces
        /// it when "SkillType" or "SkillLevel" is configured.
        /// </summary>
        uint m_uSkillType = UInt32.MaxValue;
        uint m_uSkillLevel = UInt32.MaxValue;

        public ZWCompleteTaskEquipSkill(uint completeTaskType)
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
            // The base class receives every key first, including the three handled below.
            base.SetAttribute(attributeName, attributeValue);
            if ("EquipSkillCount" == attributeName)
            {
                m_uMaxCount = UInt32.Parse(attributeValue);
            }
            else if ("SkillType" == attributeName)
            {
                m_uSkillType = UInt32.Parse(attributeValue);
            }
            else if ("SkillLevel" == attributeName)
            {
                m_uSkillLevel = UInt32.Parse(attributeValue);
            }
        }
         
        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            this.m_uCurCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskEquipSkill(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskEquipSkill compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskEquipSkill;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskEquipSkill特殊属性
            compleTaskCondition.m_uMaxCount = this.m_uMaxCount;
            compleTaskCondition.m_uCurCount = this.m_uCurCount;
            compleTaskCondition.m_uSkillType = this.m_uSkillType;
            compleTaskCondition.m_uSkillLevel = this.m_uSkillLevel;

            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            int errorCode = 0;
            // Returning early keeps a finished condition from being reported as updated again.
            if (IsConditionComplete(ref errorCode))
            {
                return false;
            }
            if (logicEvent.Type == LogicEventType.EquipSkillCount)
            {


                PlayerData curPlayerData = GameClient.Instance.SelfPlayer.Data;
                // The count is rebuilt from zero on each event, so it reflects the current equip
                // list rather than a running total.
                UInt32 count = 0;
                foreach (var skillPair in curPlayerData.SkillSys.EquipSkillList)
                {
                    Skill skill = skillPair.Value;
                    uint skillType = skill.GetAttribute("skilltype").AttributeValue.AsUInt();
                    uint skillLevel = skill.GetAttribute("level").AttributeValue.AsUInt();

                    if (m_uSkillType != UInt32.MaxValue && m_uSkillType != skillType)
                    {
                        continue;
                    }
                    // The level is a minimum: with a "SkillLevel" of 3, skills at level 3 or
                    // higher are counted.
                    if (m_uSkillLevel != UInt32.MaxValue && m_uSkillLevel > skillLevel)
                    {
                        continue;
                    }
                    count++; 
                }

                // Example: with a target of 2 and a type filter of 1, equipped skills of types 1,
                // 1 and 2 give a count of 2, so the current value becomes 2 and the method returns
                // true. Below the target nothing is stored, so progress shows the last saved
                // value.
                if (count >= m_uMaxCount)
                {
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
