/*
 * Keeps one take-task condition per take type, registered at startup and looked up by type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace AssemblyCSharp
{
    public class TakeTaskConditionFactory : Singleton<TakeTaskConditionFactory>
    {
        private Dictionary<uint, TakeTaskCondition> m_takeTaskConditionDict = new Dictionary<uint, TakeTaskCondition>();

        public TakeTaskConditionFactory()
        {
        }

        /// <summary>
        /// 添加任务接条件（游戏启动时由GameTableManager调用）
        /// </summary>
        /// <param name="takeTaskCondition"></param>
        public void AddTakeTaskCondition(TakeTaskCondition takeTaskCondition)
        {
            // Adding an existing take type throws, leaving the first entry in place.
            if (m_takeTaskConditionDict.Keys.Contains(takeTaskCondition.TakeTaskType))
            {
                throw new Exception("接任务条件：" + takeTaskCondition.TakeTaskType + "已存在");
            }
            m_takeTaskConditionDict.Add(takeTaskCondition.TakeTaskType,takeTaskCondition);
        }

        /// <summary>
        /// 根据任务类型索引接任条件
        /// </summary>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public TakeTaskCondition GetTakeTaskConditionByTakeTaskType(uint taskType)
        {
            if (m_takeTaskConditionDict.Keys.Contains(taskType))
            {
                // The stored instance itself is returned, so every caller shares the same
                // condition object; an unknown type returns null.
                return m_takeTaskConditionDict[taskType];
            }
            return null;
        }
    }
}
