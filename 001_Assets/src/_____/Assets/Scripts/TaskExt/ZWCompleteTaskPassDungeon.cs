
/*
 * Marks a task condition as met once a configured dungeon is won. The dungeon id comes from the
 * dungeonid key in SetAttribute. DeSerialize restores the passed flag, and OnLogicEvent sets it
 * when a matching win event arrives. Once set, the flag is never cleared by this class's own code,
 * so the condition stays complete.
 */
namespace AssemblyCSharp
{
	public class ZWCompleteTaskPassDungeon: CompleteTaskCondition
	{
		private uint m_dungeonId;
		private bool m_isPassDungeon;
		
		public ZWCompleteTaskPassDungeon(uint completeConditionType)
        {
			m_taskCompleteConditionType = completeConditionType;
		}
		
		public uint DungeonId
        {
			set
            {
				m_dungeonId = value;
			}
			get
            {
				return m_dungeonId;
			}
		}
		
		public bool IsPassDungeon
        {
			set
            {
				m_isPassDungeon = value;
			}
			get
            {
				return m_isPassDungeon;
			}
		}
		
		
		public override bool IsConditionComplete(ref int errorCode)
        {
			return m_isPassDungeon;
		}
		
		public override void SetAttribute(string attributeName, string attributeValue)
        {
			// dungeonid is handled here and never reaches the base; all other keys go to the base.
			if(attributeName == "dungeonid")
            {
				m_dungeonId = uint.Parse(attributeValue);
			}
			else
				base.SetAttribute(attributeName,attributeValue);
		}
		
		
		public override void DeSerialize(MemoryArchive memoryArchive)
        {
			// Any nonzero stored value counts as passed; for example, 2 gives true and 0 gives
			// false.
			m_isPassDungeon = (0 < memoryArchive.GetUInt()) ? true : false;
		}

        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskPassDungeon(m_taskCompleteConditionType);
        }

        public override CompleteTaskCondition Clone()
        {
            // The factory entry must build this class, or the cast yields null.
            ZWCompleteTaskPassDungeon retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskPassDungeon;
            retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.DungeonId = DungeonId;
			retVal.IsPassDungeon = IsPassDungeon;
            return retVal;
        }
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			if(logicEvent.Type == LogicEventType.DungoneWon)
			{
				// Args[0] is unboxed as int, and the configured uint id is cast to int for the
				// comparison.
				int dungneonId = (int)logicEvent.Args[0];
				if(dungneonId == (int) DungeonId)
                {
					IsPassDungeon = true;
					return true;
				}
			}
			return false;
		}
	}
}
