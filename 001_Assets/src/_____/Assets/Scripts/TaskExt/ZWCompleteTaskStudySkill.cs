/*
 * Checks whether the player owns enough skills matching an optional type and minimum level, as a
 * task completion condition. SetAttribute supplies the required count and the optional filters. On
 * each StudySkill event, OnLogicEvent recounts the player's whole skill set rather than adding one
 * per event. Progress jumps straight to the target once the count is reached and stays unchanged
 * otherwise. DeSerialize restores only the earned count.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class ZWCompleteTaskStudySkill: CompleteTaskCondition
	{
		private uint m_uMaxCount;
		private uint m_uCurCount;
        /// <summary>
        /// uint.MaxValue means no filter on skill type; the same sentinel disables the level filter
        /// below.
        /// </summary>
        private uint m_uSkillType = uint.MaxValue;
        private uint m_uSkillLevel = uint.MaxValue;
		
		public ZWCompleteTaskStudySkill(uint completeTaskType)
        {
			m_taskCompleteConditionType = completeTaskType;
		}

		public uint CurCount
        {
			set
            {
				m_uCurCount = value;
			}
			get
            {
				return m_uCurCount;
			}
		}
		
		public uint MaxCount
        {
			get
            {
				return m_uMaxCount;
			}
		}
		
		public override bool IsConditionComplete(ref int errorCode)
        {
            // A target left at 0 reports complete immediately.
            return m_uCurCount >= m_uMaxCount;
		}
		
		public override void SetAttribute(string attributeName, string attributeValue)
        {
			// The base class receives every key first, including the three handled here.
			base.SetAttribute(attributeName, attributeValue);
			if("StudySkillCount" == attributeName)
            {
				m_uMaxCount = uint.Parse(attributeValue);
			}
            else if (attributeName == "SkillType")
            {
                m_uSkillType = uint.Parse(attributeValue);
            }
            else if (attributeName == "SkillLevel")
            {
                m_uSkillLevel = uint.Parse(attributeValue);
            }
		}
		public override void DeSerialize(MemoryArchive memoryArchive)
        {
			m_uCurCount = memoryArchive.GetUInt();
		}

        public override CompleteTaskCondition CreateObject()
		{
            return new ZWCompleteTaskStudySkill(m_taskCompleteConditionType);
		}

        public override CompleteTaskCondition Clone()
		{
			// All four fields are copied, including both filters, so a clone keeps the same
			// matching rules.
			ZWCompleteTaskStudySkill retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskStudySkill;
			retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.m_uMaxCount = m_uMaxCount;
			retVal.m_uCurCount = m_uCurCount;
            retVal.m_uSkillType = m_uSkillType;
            retVal.m_uSkillLevel = m_uSkillLevel;
			return retVal;
		}
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			if(logicEvent.Type == LogicEventType.StudySkill)
			{
				uint infoSetId = (uint)logicEvent.Args[0];
				// Args[1] must be a PlayerData whose skill dictionary is recounted in full.
				PlayerData playerData = logicEvent.Args[1] as PlayerData;
			    uint localSkillNum = 0;
                foreach (KeyValuePair<uint, Skill> skillKeyVal in playerData.SkillSys.SkillSet.SkillDict)
                {
                    uint curSkillType = skillKeyVal.Value.GetAttribute("skilltype").AttributeValue.AsUInt();
                    uint curSkillLevel = skillKeyVal.Value.GetAttribute("level").AttributeValue.AsUInt();
                    // The type must match exactly, while the level only needs to reach the
                    // minimum.
                    if (m_uSkillType != uint.MaxValue && m_uSkillType != curSkillType)
                        continue;
                    if (m_uSkillLevel != uint.MaxValue && curSkillLevel < m_uSkillLevel)
                        continue;
                    localSkillNum += 1;
                }
                // Example: filters type 2 and level 3, target 2, and skills (type 2, level 5), (2,
                // 1), (1, 4) give a count of 1, so nothing changes and false is returned.
                if (localSkillNum >= m_uMaxCount)
                {
                    // Progress is set to the target rather than to the skill count, so the
                    // displayed value never exceeds the target.
                    m_uCurCount = m_uMaxCount;
                    return true;
                }
			}
			return false;
		}
		
		/// <summary>
        /// 得到完成条件的当前值
        /// </summary>
        /// <returns></returns>
        public override uint GetCompleteConditionCurrentValue()
        {
            return CurCount;
        }
         /// <summary>
        /// 得到完成条件的目标值
        /// </summary>
        /// <returns></returns>
        public override uint GetCompleteConditionTargetValue()
        {
            return MaxCount;
        }
	}
}
