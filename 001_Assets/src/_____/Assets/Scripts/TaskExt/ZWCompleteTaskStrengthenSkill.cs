
/*
 * Counts StrengthenSkill events toward a configured target, as a task completion condition. The
 * target comes from the enhanceskillcount key in SetAttribute, and DeSerialize restores the earned
 * count. IsConditionComplete compares the two counters, and the value getters report them for
 * progress display. Unlike most conditions here, both counters have public setters.
 */
namespace AssemblyCSharp
{
	public class ZWCompleteTaskStrengthenSkill: CompleteTaskCondition
	{
		private uint m_uEnhanceCount;
		private uint m_uCurEnhanceCount;
		
		public ZWCompleteTaskStrengthenSkill(uint completeTaskType)
        {
			m_taskCompleteConditionType = completeTaskType;
		}
		
		public uint EnhanceCount
        {
			set
			{
				m_uEnhanceCount = value;
			}
			get
			{
				return m_uEnhanceCount;
			}
		}
		
		public uint CurEnhanceCount
        {
			set
			{
				m_uCurEnhanceCount = value;
			}
			get
			{
				return m_uCurEnhanceCount;
			}
		}
		
		/// <summary>
		/// A target left at 0 reports complete immediately.
		/// </summary>
		public override bool IsConditionComplete(ref int errorCode)
        {
			return m_uCurEnhanceCount >= m_uEnhanceCount;
		}
		
		public override void SetAttribute(string attributeName, string attributeValue)
        {
			// enhanceskillcount is consumed here and never reaches the base; all other keys are
			// forwarded to the base.
			if(attributeName == "enhanceskillcount")
            {
				m_uEnhanceCount = uint.Parse(attributeValue);
			}
			else
				base.SetAttribute(attributeName, attributeValue);
		}
		
		
		public override void DeSerialize(MemoryArchive memoryArchive)
        {
			m_uCurEnhanceCount = memoryArchive.GetUInt();
		}
		
		public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskStrengthenSkill(m_taskCompleteConditionType);
		}
		
		public override CompleteTaskCondition Clone()
		{
			// The factory entry for this condition type must build this class, or the cast yields
			// null.
			ZWCompleteTaskStrengthenSkill retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskStrengthenSkill;
			retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.EnhanceCount = EnhanceCount;
			retVal.CurEnhanceCount = CurEnhanceCount;
			return retVal;
		}
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			// No event arguments are read; each StrengthenSkill event adds one.
			if(logicEvent.Type == LogicEventType.StrengthenSkill)
            {
				CurEnhanceCount += 1;
				return true;
			}
			return false;
		}
		
		/// <summary>
        /// 得到完成条件的当前值
        /// </summary>
        /// <returns></returns>
        public override uint GetCompleteConditionCurrentValue()
        {
            return CurEnhanceCount;
        }
         /// <summary>
        /// 得到完成条件的目标值
        /// </summary>
        /// <returns></returns>
        public override uint GetCompleteConditionTargetValue()
        {
            return EnhanceCount;
        }
	}
}
