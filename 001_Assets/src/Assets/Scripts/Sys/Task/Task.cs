/*
 * Represents one player task built from a template, with its own list of completion conditions.
 * Conditions are added from outside or copied from the template by Clone. DeSerialize updates them
 * from an archive, and IsCanComplete checks them together. The task id always comes from the
 * template.
 */
using System;
using System.Collections.Generic;
namespace AssemblyCSharp
{
    // 代表玩家的一个任务
    public class Task
    {
        public Task(TaskTemplet taskTemplet)
        {
            m_taskTemplet = taskTemplet;
        }


		/**     
		* @功能： 反序列化
		* @参数： memoryArchive 内存流
		* @返回值： 无
		* 
		*/
        public void DeSerialize(MemoryArchive memoryArchive)
        {
            uint completeConditionNum = memoryArchive.GetUInt();

            // Each record starts with a condition type; every condition in the list with that type
            // reads from the archive in turn, and if none matches, nothing further is read for
            // that record.
            for (int i = 0; i < completeConditionNum; i++)
            {
                // 获取完成条件的类型
                uint type = memoryArchive.GetUInt();

                // 向后遍历所有任务完成条件
                for (int j = 0; j < m_completeTaskConditionList.Count; j++)
                {
                    // 如果类型匹配，则对该条件调用自身的反序列化
                    if (m_completeTaskConditionList[j].TaskCompleteConditionType == type)
                    {
                        m_completeTaskConditionList[j].DeSerialize(memoryArchive);
                    }
                }
            }
        }

		/**     
		* @功能： 添加任务完成条件
		* @参数： completeCondition 任务完成条件
		* @返回值： 无
		* 
		*/
        public void AddCompleteTaskCondition(CompleteTaskCondition completeCondition)
        {
            m_completeTaskConditionList.Add(completeCondition);
        }

		/**     
		* @功能： 获取完成条件个数
		* @参数： 无
		* @返回值： 完成条件个数
		* 
		*/
        public int GetCompleteTaskConditionCount()
        {
            return m_completeTaskConditionList.Count;
        }

		/**     
		* @功能： 根据序号获取任务完成条件
		* @参数： nIndex 序号
		* @返回值： 完成条件
		* 
		*/
        public CompleteTaskCondition GetCompleteTaskConditionByIndex(int nIndex)
        {
            // Out-of-range indexes, including any index on an empty list, return null instead of
            // throwing.
            if (nIndex < 0 || nIndex >= m_completeTaskConditionList.Count)
            {
                return null;
            }
            return m_completeTaskConditionList[nIndex];
        }

		/**     
		* @功能： 克隆本身，包括父类
		* @参数： 无
		* @返回值： 任务
		* 
		*/
        public Task Clone()
        {
	        // Conditions are cloned from the template, not from this task's list, so progress held
	        // in this task's conditions is not carried into the copy.
	        Task task = new Task(m_taskTemplet);
	        // 以模板的任务完成条件集大小，克隆任务条件与压入任务条件集
	        for (int i = 0; i < m_taskTemplet.GetCompleteTaskConditionCount() ; ++i)
	        {
		        task.m_completeTaskConditionList.Add(m_taskTemplet.GetCompleteConditionByIndex(i).Clone());
	        }
	        return task;
        }

		//任务完成条件列表 暂时保存任务完成情况
		private List<CompleteTaskCondition> m_completeTaskConditionList = new List<CompleteTaskCondition>();

        public TaskTemplet TaskTemplet
        {
            get { return m_taskTemplet; }
            set { m_taskTemplet = value; }
        }

        public EChangedType TaskChangedType
        {
            get { return m_taskChangedType; }
            set { m_taskChangedType = value; }
        }

        public uint TaskId
        {
            get { return m_taskTemplet.TaskId; }
        }

        public bool IsCanComplete()
        {
	        int errCode = 0;
	        // Stops at the first unmet condition; a task with no conditions counts as completable,
	        // and the error code is not passed back.
	        for (int i = 0; i < m_completeTaskConditionList.Count; ++i )
            {
		        if( ! m_completeTaskConditionList[i].IsConditionComplete(ref errCode) ){
			        return false;
		        }
            }
            return true;
        }

		//任务模版(对于某任务的属性）
        private TaskTemplet m_taskTemplet;
		//任务变更类型
        private EChangedType m_taskChangedType;
		//任务Id
		private uint m_taskId;
    }
}
