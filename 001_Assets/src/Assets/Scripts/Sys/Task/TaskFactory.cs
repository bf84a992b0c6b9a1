/*
 * Creates task objects by id, either through a pluggable creator or by cloning a task template
 * registered at startup. When Creator is set, it handles every CreateTask call and the template
 * dictionary is not consulted. Otherwise the template for the id is cloned. A missing template is
 * logged and yields null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace AssemblyCSharp
{
    //任务创建器接口
    public interface ITaskCreator
    {
	    //根据任务模板Id创建任务
	    Task CreateTask(uint taskTempletId);
    }


    /// <summary>
    /// 任务工厂
    /// </summary>
    public class TaskFactory : Singleton<TaskFactory>
    {
        private ITaskCreator m_creator;
        private Dictionary<uint, TaskTemplet> m_taskTempletDict = new Dictionary<uint, TaskTemplet>();

        public TaskFactory()
        {
        }

        public Dictionary<uint, TaskTemplet> TaskTempletDict
        {
            get { return m_taskTempletDict; }
        }

		/**     
		* @功能： 添加任务模板(游戏启动时由GameTableManager调用)
		* @参数： tasktemplet 任务模板
		* @返回值： 无
		* 
		*/
        public void AddTaskTemplet(TaskTemplet tasktemplet)
        {
            if (m_taskTempletDict.Keys.Contains(tasktemplet.TaskId))
            {
                // Templates are keyed by their TaskId, and a second template with the same id
                // throws.
                throw new Exception("任务模板：" + tasktemplet.TaskId + "已存在，添加任务模板异常");
            }
            m_taskTempletDict.Add(tasktemplet.TaskId,tasktemplet);
        }

		/**     
		* @功能： 获取任务模板
		* @参数： taskTempletId 任务模板id
		* @返回值： 任务模板
		* 
		*/
        public TaskTemplet GetTaskTemplet(uint taskTempletId)
        {
            if (!m_taskTempletDict.ContainsKey(taskTempletId))
            {
                // A missing id is logged and null is returned, which CreateTask passes on to its
                // caller.
                DebugConsole.LogError("任务模板：" + taskTempletId + "不存在，获取任务信息异常");
			    return null; 
            }
            return m_taskTempletDict[taskTempletId];
        }

        //根据任务模板id创建任务，并返回出去
        public Task CreateTask(uint taskId)
        {
            Task task = null;
            if (m_creator != null)
            { 
                // The creator's result is returned as is, null included.
                task = m_creator.CreateTask(taskId);  
                return task;
            }
            else
            {
	            TaskTemplet taskTemplet = GetTaskTemplet(taskId);
	            if (taskTemplet != null)
	            {
		            // The new task's conditions come from this template, so each created task
		            // starts from the template's condition state.
		            task = taskTemplet.Clone();	
	            }
                return task;
            }
        }


        /// <summary>
        /// 任务创建器
        /// </summary>
        public ITaskCreator Creator
        {
            get { return m_creator; }
            set { m_creator = value; }
        }
    }
}
