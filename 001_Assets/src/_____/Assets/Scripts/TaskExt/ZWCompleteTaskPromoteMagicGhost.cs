
/*
 * Counts PromoteMagicGhost events toward a configured target, as a task completion condition. The
 * target comes from the PromoteMagicSoulCount key in SetAttribute, and DeSerialize restores the
 * earned count. IsConditionComplete compares the count with the target, and the value getters
 * report both. Clone copies both counters into a fresh factory-built instance.
 */
namespace AssemblyCSharp
{
	public class ZWCompleteTaskPromoteMagicGhost: CompleteTaskCondition
	{
		private uint m_uMaxCount;
		private uint m_uCurCount;
		
		public ZWCompleteTaskPromoteMagicGhost(uint completeTaskType)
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
		
		/// <summary>
		/// A target left at 0 reports complete immediately.
		/// </summary>
		public override bool IsConditionComplete(ref int errorCode)
        {
            return m_uCurCount >= m_uMaxCount;
		}
		
		public override void SetAttribute(string attributeName, string attributeValue)
        {
			// The base class receives every key first, including PromoteMagicSoulCount.
			base.SetAttribute(attributeName, attributeValue);
			if("PromoteMagicSoulCount" == attributeName)
            {
				m_uMaxCount = uint.Parse(attributeValue);
			}
		}
		public override void DeSerialize(MemoryArchive memoryArchive)
        {
			m_uCurCount = memoryArchive.GetUInt();
		}
		public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskPromoteMagicGhost(m_taskCompleteConditionType);
		}
		public override CompleteTaskCondition Clone()
		{
			// The factory entry for this condition type must build this class, or the cast yields
			// null.
			ZWCompleteTaskPromoteMagicGhost retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskPromoteMagicGhost;
			retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.m_uMaxCount = m_uMaxCount;
			retVal.m_uCurCount = m_uCurCount;
			return retVal;
		}
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			// No event arguments are read; each PromoteMagicGhost event adds one.
			if(logicEvent.Type == LogicEventType.PromoteMagicGhost)
			{
				CurCount += 1;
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
