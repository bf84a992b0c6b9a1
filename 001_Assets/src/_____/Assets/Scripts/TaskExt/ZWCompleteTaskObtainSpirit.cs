
/*
 * Counts gains of soul-type items toward a configured target, as a task completion condition. The
 * target comes from the ObtainSpiritCount key in SetAttribute, and DeSerialize restores the earned
 * count. Each item-add event whose item type matches raises the count by one. IsConditionComplete
 * compares the two counters, and the value getters expose them for progress display.
 */
namespace AssemblyCSharp
{
	public class ZWCompleteTaskObtainSpirit: CompleteTaskCondition
	{
		private uint m_uMaxCount;
		private uint m_uCurCount;
		public ZWCompleteTaskObtainSpirit(uint completeTaskType)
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
			// The base class receives every key first, including ObtainSpiritCount; uint.Parse
			// throws on non-numeric or negative text.
			base.SetAttribute(attributeName, attributeValue);
			if("ObtainSpiritCount" == attributeName)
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
            return new ZWCompleteTaskObtainSpirit(m_taskCompleteConditionType);
		}
		
		public override CompleteTaskCondition Clone()
		{
			// Fields are copied directly because MaxCount has no setter. The factory entry must
			// build this class, or the cast yields null.
			ZWCompleteTaskObtainSpirit retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskObtainSpirit;
			retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.m_uMaxCount = m_uMaxCount;
			retVal.m_uCurCount = m_uCurCount;
			return retVal;
		}
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			// Removals and other operations in Args[1] are ignored; only an added item in Args[0]
			// is examined.
			if(logicEvent.Type == LogicEventType.ItemChganged && (int)logicEvent.Args[1] == (int)ItemOpType.ADD)
			{
				Item item = logicEvent.Args[0] as Item;
                int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
				if(itemType == (int)ItemType.ITEM_SOUL)
                {
					// One per event, however many units the addition carried.
					m_uCurCount += 1;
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
