/*
 * Keeps one completion condition object per condition type, registered at startup and looked up by
 * type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace AssemblyCSharp
{
	//完成任务条件工厂类
	public class CompleteTaskConditionFactory : Singleton<CompleteTaskConditionFactory>
    {
		//程序启动时，添加任务完成条件
		//@备注：由GameTableManager调用
		public void AddCompleteTaskCondition(CompleteTaskCondition completeTaskCondtion)
        {
            if (m_completeTaskConditionDict.Keys.Contains(completeTaskCondtion.TaskCompleteConditionType))
            {
                // Registering a type twice throws, leaving the first entry in place.
                throw new Exception("完成任务对象：" + completeTaskCondtion.TaskCompleteConditionType + "已存在");
            }
            m_completeTaskConditionDict.Add(completeTaskCondtion.TaskCompleteConditionType,completeTaskCondtion);
        }

		/**     
		* @功能： 根据任务完成条件类型获取一个任务完成条件对象
		* @参数： completeTaskType 完成任务条件类型
		* @返回值： 任务完成条件
		* 
		*/
        public CompleteTaskCondition GetCompleteTaskConditionByCompleteTaskConditionType(uint completeTaskType)
        {
            // Unknown types return null rather than throwing; the stored instance itself is
            // returned, so callers share it unless they clone it.
            if (!m_completeTaskConditionDict.ContainsKey(completeTaskType))
            {
                return null;
            }
            return m_completeTaskConditionDict[completeTaskType];
        }

    	private Dictionary<uint, CompleteTaskCondition> m_completeTaskConditionDict = new Dictionary<uint, CompleteTaskCondition>();
    }
}
