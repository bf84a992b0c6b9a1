/*
 * Holds one task's fixed definition: an id, name, type and description, plus three ordered lists
 * of take conditions, complete conditions and awards. A loader fills the lists through the Add
 * methods, and callers read them back by index and count. CanTake asks each take condition in turn
 * and stops at the first one that refuses. Clone builds a live Task from this template and gives
 * it the result of calling Clone on each complete condition. The template's own condition objects
 * are not handed to the task.
 */
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
	public class TaskTemplet
	{
		private uint m_taskId;
		private string m_name;
		private TaskType m_taskType;
		private string m_describe;
		
		/// <summary>
		/// The lists start empty and are filled only through the Add methods, which skip null, so
		/// the by-index getters never return a null added through them.
		/// </summary>
		private List<TakeTaskCondition> m_takeTaskConditionList = new List<TakeTaskCondition>();
		private List<CompleteTaskCondition> m_completeTaskConditionList = new List<CompleteTaskCondition>();
		private List<TaskAward> m_taskAwardList = new List<TaskAward>();
		
		//构造函数
		public TaskTemplet(uint taskTempletId)
		{
			m_taskId = taskTempletId;
		}

        /// <summary>
        /// Scans the complete conditions in list order and returns the DungeonId of the first
        /// pass-dungeon or kill-monster condition, or 0 if there is none. For example, conditions
        /// [other, kill-monster in dungeon 5, pass-dungeon in dungeon 7] give 5.
        /// </summary>
        public uint p_uDungeonID
        {
            get
            {
                for (int index = 0; index < m_completeTaskConditionList.Count; ++index)
                {
                    if (m_completeTaskConditionList[index] is ZWCompleteTaskPassDungeon)
                    {
                        ZWCompleteTaskPassDungeon passDungeonCondition = m_completeTaskConditionList[index] as ZWCompleteTaskPassDungeon;
                        uint dungeonID = passDungeonCondition.DungeonId;

                        return dungeonID;
                    }
                    else if (m_completeTaskConditionList[index] is ZWCompleteTaskKillMonster)
                    {
                        ZWCompleteTaskKillMonster passDungeonCondition = m_completeTaskConditionList[index] as ZWCompleteTaskKillMonster;
                        uint dungeonID = passDungeonCondition.DungeonId;

                        return dungeonID;
                    }
                }

                return 0;
            }
        }

		//判断是否满足全部接取条件
		public bool CanTake(PlayerData playerData, ref int errorCode)
		{
			// An empty list skips the loop, so a task with no take conditions can always be taken.
			// On failure, errorCode holds whatever the refusing condition left in it.
			int num = m_takeTaskConditionList.Count;
			for (int i = 0; i < num; ++i)
			{
				if (!m_takeTaskConditionList[i].IsCanTake(playerData, ref errorCode))
				{
					return false;
				}
			}
			return true;
		}

		//添加完成该任务可领取条件
		public void AddTakeTaskCondition(TakeTaskCondition taskCondition)
		{
			if (taskCondition != null)
			{
				m_takeTaskConditionList.Add(taskCondition);
			}
		}

		//根据索引返回任务接取条件
		public TakeTaskCondition GetTaskConditionByIndex(int conditionIndex)
		{
			// Throws ArgumentOutOfRangeException when the index is negative or not below
			// GetTakeConditionCount; the other by-index getters behave the same way.
			return m_takeTaskConditionList[conditionIndex];
		}

		//返回任务接受条件的个数
		public int GetTakeConditionCount()
		{ 
			return m_takeTaskConditionList.Count;
		}

		//清空任务接受条件列表
		public void ClearTakeTaskConditionList()
		{
			m_takeTaskConditionList.Clear();
		}

		//添加完成任务条件
		public void AddCompleteCondition(CompleteTaskCondition completeCondition)
		{
			if (completeCondition != null)
			{
				m_completeTaskConditionList.Add(completeCondition);
			}
		}

		//根据索引得到完成任务条件
		public CompleteTaskCondition GetCompleteConditionByIndex(int completeIndex)
		{
			return m_completeTaskConditionList[completeIndex];
		}
		
		public int GetCompleteTaskConditionCount()
		{
			return m_completeTaskConditionList.Count;
		}

		//清空完成任务条件列表
		public void ClearCompleteTaskConditionList()
		{
			m_completeTaskConditionList.Clear();
		}

		//添加任务奖励
		public void AddAward(TaskAward award)
		{
			if (award != null)
			{ 
				m_taskAwardList.Add(award); 
			}
		}

		//根据索引返回奖励
		public TaskAward GetTaskAwardByIndex(int index)
		{ 
			return m_taskAwardList[index];
		}

		//返回任务奖励的个数
		public int GetTaskAwardCount()
		{ 
			return m_taskAwardList.Count;
		}

		//清空任务奖励集合
		public void ClearTaskAwardList()
		{
			m_taskAwardList.Clear();
		}

		//克隆任务实例
		public Task Clone()
		{
			// Only complete conditions are copied into the new task; take conditions and awards
			// are not added here.
			Task task = new Task(this);
			for (int i = 0; i < m_completeTaskConditionList.Count; i++)
			{
				task.AddCompleteTaskCondition(m_completeTaskConditionList[i].Clone());
			}
			return task;
		}
		public uint TaskId
		{
			get
			{
				return m_taskId;
			}
			set
			{
				m_taskId = value;
			}
		}
		
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		
		public TaskType TaskType
		{
			get
			{
				return m_taskType;
			}
			set
			{
				m_taskType = value;
			}
		}
		
		public string Describe
		{
			get
			{
				return m_describe;
			}
			set
			{
				m_describe = value;
			}
		}
	}
}
