/*
 * Tracks progress toward killing a configured number of one kind of monster, as a task completion
 * condition. SetAttribute fills the monster id, the target count and the dungeon id from
 * configuration keys. DeSerialize restores the kill count already earned. OnLogicEvent adds kills
 * from single monster deaths and from mop-up results. IsConditionComplete and the two value
 * getters read the same pair of counters, so the progress display and the completion test stay
 * consistent. Clone builds a fresh instance through the condition factory, then copies the
 * configured and progress fields into it.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class ZWCompleteTaskKillMonster: CompleteTaskCondition
	{
	    //杀怪任务信息
	    private int m_monsterId;
	    private uint m_killCount;
	    private uint m_currentKillCount;
	    //当前副本杀怪计数
	    private uint m_InCurDungeonKillCount;
        //副本任务杀怪的副本Id
	    private uint m_dungeonId;
	    
	    public ZWCompleteTaskKillMonster(uint completeTaskType)
        {
			m_taskCompleteConditionType = completeTaskType;
		}

        public uint CurrentDungeonSkillCount { get { return m_InCurDungeonKillCount; } set { m_InCurDungeonKillCount = value; } }

        public int MonsterId { set { m_monsterId = value; } get { return m_monsterId; } }
        public uint KillCount { set { m_killCount = value; } get { return m_killCount; } }
        public uint CurrentKillCount { set { m_currentKillCount = value; } get { return m_currentKillCount; } }
        public uint DungeonId { set { m_dungeonId = value; } get { return m_dungeonId; } }

        /// <summary>
        /// A target that is never configured stays 0, so the condition reports complete from the
        /// start.
        /// </summary>
        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_currentKillCount >= m_killCount;
        }
		
		/// <summary>
		/// Own keys are matched before the base class is asked, so the base never sees monsterid,
		/// monstercount or dungeonid. int.Parse and uint.Parse throw on text that is not a number
		/// in range.
		/// </summary>
		public override void SetAttribute(string attributeName, string attributeValue)
        {
            if ("monsterid" == attributeName)
            {
                m_monsterId = int.Parse(attributeValue);
            }
            else if ("monstercount" == attributeName)
            {
                m_killCount = uint.Parse(attributeValue);
            }
            else if ("dungeonid" == attributeName)
            {
                m_dungeonId = uint.Parse(attributeValue);
            }
            else
            {
                base.SetAttribute(attributeName, attributeValue);
            }
        }
		
		
		/// <summary>
		/// Only the earned kill count is restored. The monster id and the target come from
		/// configuration, so SetAttribute must already have supplied them.
		/// </summary>
		public override void DeSerialize(MemoryArchive memoryArchive)
        {
            m_currentKillCount = memoryArchive.GetUInt();
        }

        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskKillMonster(m_taskCompleteConditionType);
        }

        public override CompleteTaskCondition Clone()
		{
			// The factory's entry for this condition type must produce this class; otherwise the
			// as cast yields null and the next line throws.
			ZWCompleteTaskKillMonster retVal = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskKillMonster;
			retVal.CompleteConditionBrief = CompleteConditionBrief;
			retVal.MonsterId = MonsterId;
			retVal.KillCount = KillCount;
			retVal.CurrentKillCount = CurrentKillCount;
			retVal.DungeonId = DungeonId;
            m_InCurDungeonKillCount = 0;
			return retVal;
		}
		
		public override bool OnLogicEvent(LogicEvent logicEvent)
		{
			if(logicEvent.Type == LogicEventType.MonsterDied)
			{
				Monster monster = logicEvent.Args[0] as Monster;
				// Matches on the monster's template property set id, so every monster spawned from
				// that template counts as one kill.
				if(m_monsterId == monster.p_kEntityTemplate.m_nPropertySetID)
                {
                    CurrentKillCount += 1;
					return true;
				}
			}
            if (logicEvent.Type == LogicEventType.MopupDungeon)
            {
                // The mop-up list holds one monster id per kill; the loop counts the entries equal
                // to this condition's monster id.
                List<uint> tmpvalue = logicEvent.Args[0] as List<uint>;
                uint tmpKillCount = 0;
                for (int i = 0; i < tmpvalue.Count; i++)
                {
                    if (this.m_monsterId == tmpvalue[i])
                        tmpKillCount += 1;
                }
                //因为副本杀怪计数的时候，也会发送怪物死亡消息，这里重复计数了
                //记录的时候已经判断过了当前怪物是不是需要计数的怪物，这里不需要重复判断
                if (RecordDungeonInfo.instance.CurrentDungeonKillMonsterIds.ContainsKey((uint)this.m_monsterId) && CurrentKillCount != 0)
                {
                    uint KilledCount = RecordDungeonInfo.instance.CurrentDungeonKillMonsterIds[(uint)this.m_monsterId];
                    if (tmpKillCount >= KilledCount)
                        tmpKillCount -= KilledCount;
                    else
                    {
                        // When the recorded count exceeds the list count, nothing is subtracted,
                        // so the whole list count is still added after this warning.
                        DebugConsole.LogWarning(string.Format("副本杀怪计数错误，怪物ID:{0} 杀怪数量:{1} 该怪物在副本中总数量:{2}", m_monsterId, KilledCount, tmpKillCount));
                    }
                }
                CurrentKillCount += tmpKillCount;
                // Returns true whenever the list is non-empty, even if none of its ids matched
                // this monster.
                if (tmpvalue.Count > 0)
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
            return m_currentKillCount;
        }
         /// <summary>
        /// 得到完成条件的目标值
        /// </summary>
        /// <returns></returns>
        public override uint GetCompleteConditionTargetValue()
        {
            return m_killCount;
        }
    }
}
