/*
 * Tracks a player's tasks in four collections: in-progress tasks keyed by template task id,
 * completed task records, deleted task ids and daily entries. DeSerialize reads completed ids,
 * then in-progress tasks, then daily entries. It creates through TaskFactory any in-progress task
 * not yet present. Reading daily entries can add more in-progress tasks for accepted ones. Clone
 * copies every collection, rebuilding in-progress tasks through AddTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    /// <summary>
    /// 任务集
    /// </summary>
    public class TaskSet
    {
        public Dictionary<uint, Task> ProcessTaskList
        {
            get { return m_onProcessTaskList; }
        }

        public List<CompletedTask> CompletedTaskList
        {
            get { return m_completedTaskList; }
        }

        public List<uint> DeletedTaskList
        {
            get { return m_deletedTaskList; }
        }

        public List<TaskDaily> TaskDailyList
        {
            get { return m_TaskDailyList; }
        }

        public void AddTask(Task task)
        {
            if (task == null)
            {
                throw new Exception("任务对象为空，添加任务到任务集异常");
            }
	        // A null task or an id already in progress throws; otherwise the task is marked
	        // ECT_ADD and stored under its template's TaskId.
	        if (GetTaskByTaskId(task.TaskTemplet.TaskId) != null)
	        {
                throw new Exception("任务对象：" + task.TaskTemplet.TaskId + "已存在,添加任务失败");
	        }
            task.TaskChangedType = EChangedType.ECT_ADD;
            m_onProcessTaskList.Add(task.TaskTemplet.TaskId, task);
        }

        public void RemoveTask(uint taskId)
        {
            // For a missing id SingleOrDefault yields the default pair, whose Value is null, so
            // nothing is removed.
            Task task = m_onProcessTaskList.SingleOrDefault(pair => pair.Key == taskId).Value;
            if (task != null)
            {
                m_onProcessTaskList.Remove(taskId);
            }
        }

        public Task GetTaskByTaskId(uint taskId)
        {
            // Linear scan over the dictionary; returns null when the id is not in progress.
            Dictionary<uint, Task>.Enumerator it = m_onProcessTaskList.GetEnumerator();
            while(it.MoveNext())
            {
                if(it.Current.Key == taskId)
                {
                    return it.Current.Value;
                }
            }
            return null;
        }

        public void DeSerialize(MemoryArchive memoryArchive)
        {
            // Completed ids are appended to the existing list without clearing it, and their
            // Change flag stays false.
            uint complateTaskNum = memoryArchive.GetUInt();
            for (int i = 0; i < complateTaskNum; i++)
            {
                uint iTaskID = memoryArchive.GetUInt();
                m_completedTaskList.Add(new CompletedTask(iTaskID));
            }

            uint taskNum = memoryArchive.GetUInt();
            for (int i = 0; i < taskNum; i++)
            {
                uint taskId = memoryArchive.GetUInt();
                
	            // A task already present is updated in place; otherwise one is created, and a null
	            // from TaskFactory makes AddTask throw.
	            Task task = GetTaskByTaskId(taskId);
	            //判断系统是否给玩家添加了该任务没有添加则根据taskId创建
	            if (task == null)
	            {
                    task = TaskFactory.Instance.CreateTask(taskId);	
		            this.AddTask(task);
	            }

                task.DeSerialize(memoryArchive);
            }
            DeserializeDailyTask(memoryArchive);
        }

        public void DeserializeDailyTask(MemoryArchive memoryArchive)
        {
            uint iDailyTaskNum = memoryArchive.GetUInt();
            // The list is cleared only when at least one entry follows, so a count of 0 keeps the
            // existing daily entries.
            if (iDailyTaskNum > 0)
            {
                m_TaskDailyList.Clear();
            }

            for (int i = 0; i < iDailyTaskNum; i++)
            {
                TaskDaily dt = new TaskDaily();         
                dt.DeSerialize(memoryArchive);
                this.AddTaskDaily(dt);

                // An accepted daily entry with no matching in-progress task gets one created; for
                // example, reading an entry with id 7 and state DTS_ACCEPT adds task 7 if absent.
                if (dt.State == (uint)DaliyTaskState.DTS_ACCEPT && GetTaskByTaskId(dt.TaskID) == null)
                {
                    Task task = TaskFactory.Instance.CreateTask(dt.TaskID);
                    this.AddTask(task);
                }
            }
        }

        public void AddCompletedTask(Task task)
        {
            // An id already completed is logged and ignored; new records get Change set to true.
            if (IsTaskCompleted(task.TaskId))
            {
                UnityEngine.Debug.LogError("任务：" + task.TaskId + "已完成");
                return;
            }
            CompletedTask completedTask = new CompletedTask(task.TaskId);
            completedTask.Change = true;
            m_completedTaskList.Add(completedTask);
        }

        public void AddDeletedTask(Task task)
        {
            // No duplicate check, so the same id can be recorded more than once.
            m_deletedTaskList.Add(task.TaskTemplet.TaskId);
        }

        public void AddTaskDaily(TaskDaily dtask)
        {
            m_TaskDailyList.Add(dtask);
        }

        public void RemoveDailtyTask(uint uTaskID)
        {
            // Only the first entry with the id is removed; an unknown id removes nothing.
            for (int i = 0; i < m_TaskDailyList.Count; i++)
            {
                if (m_TaskDailyList[i].TaskID == uTaskID)
                {
                    m_TaskDailyList.RemoveAt(i);
                    break;
                }
            }
        }

        public TaskDaily GetTaskDaily(uint uTaskID)
        {
            for (int i = 0; i < m_TaskDailyList.Count; i++)
            {
                if (m_TaskDailyList[i].TaskID == uTaskID)
                {
                    return m_TaskDailyList[i];
                }
            }
            return null;
        }

        public bool IsTaskCompleted(uint taskId)
        {
            CompletedTask ct = m_completedTaskList.Find(task=>task.TaskId == taskId);
            if (ct != null)
            { 
                return true;
            }
            return false;
        }

		//得到调用对象的副本
        public TaskSet Clone()
        {
            TaskSet taskSet = new TaskSet();

            /*************复制进行中任务列表***********/
            Dictionary<uint, Task>.Enumerator it = this.m_onProcessTaskList.GetEnumerator();
            while (it.MoveNext())
            {
                Task task = it.Current.Value;
                // AddTask marks every copied task ECT_ADD whatever the source task's change type,
                // and each copy's conditions come from its template.
                taskSet.AddTask(task.Clone());
            }

	        /*************完成任务列表*****************/
            for (int i = 0; i < this.m_completedTaskList.Count; ++i)
            {
                taskSet.m_completedTaskList.Add(this.m_completedTaskList[i].Clone());
	        }

	        /**************删除任务列表*****************/
	        for (int i = 0; i < this.m_deletedTaskList.Count; ++i)
            {
                taskSet.m_deletedTaskList.Add(this.m_deletedTaskList[i]);
	        }

            /**************每天任务列表*****************/
            for (int i = 0; i < this.m_TaskDailyList.Count; ++i)
            {
                taskSet.AddTaskDaily(this.m_TaskDailyList[i].Clone());
            }
            return taskSet;

        }

        public void ChangeDailyTaskState(uint uTaskID, DaliyTaskState dtState)
        {
            // Only the first entry with the id changes; an unknown id changes nothing.
            for (int i = 0; i < m_TaskDailyList.Count; i++)
            {
                if (m_TaskDailyList[i].TaskID == uTaskID)
                {
                    m_TaskDailyList[i].State = (uint)dtState;
                    break;
                }
            }
        }

        Dictionary<uint, Task> m_onProcessTaskList = new Dictionary<uint, Task>();	  //进行中的任务集合
        List<CompletedTask> m_completedTaskList = new List<CompletedTask>();	  //完成的任务集合
        List<uint> m_deletedTaskList = new List<uint>();	  //删除的任务集合
        List<TaskDaily> m_TaskDailyList = new List<TaskDaily>();      //每天任务集合
    }
}
