/*
 * Keeps one task award object per award type, registered at startup and looked up by type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace AssemblyCSharp
{
    // 任务奖励工厂类
    public class TaskAwardFactory : Singleton<TaskAwardFactory>
    {

        private Dictionary<uint, TaskAward> m_taskAwardDict = new Dictionary<uint, TaskAward>();

        public TaskAwardFactory()
        {
        }

        /// <summary>
        /// 添加任务奖励(游戏启动时由GameTableManager调用)
        /// </summary>
        /// <param name="taskAward"></param>
        public void AddTaskAward(TaskAward taskAward)
        {
            if (m_taskAwardDict.Keys.Contains(taskAward.AwardType))
            {
                // Registering an award type twice throws, leaving the first entry in place.
                throw new Exception("任务奖励类型：" + taskAward + "已存在");
            }
            m_taskAwardDict.Add(taskAward.AwardType,taskAward);
        }

        /// <summary>
        /// 根据任务奖励类型索引任务奖励
        /// </summary>
        /// <param name="taskAwardType"></param>
        /// <returns></returns>
        public TaskAward GetTaskAwardByTaskAwardType(uint taskAwardType)
        {
            // An unregistered type throws KeyNotFoundException; the registered instance itself is
            // returned, so every caller shares it.
            return m_taskAwardDict[taskAwardType];
        }
    }
}
