/*
 * Records a finished task's id together with a flag marking whether that entry has changed.
 */
namespace AssemblyCSharp
{
	public class CompletedTask
	{ 	
		//构造函数
        public CompletedTask(uint taskId)
        {
			m_taskId = taskId;
        }

		//得到调用对象的副本
		public CompletedTask Clone()
		{
			// The copy keeps both the id and the change flag.
			CompletedTask task = new CompletedTask(m_taskId);
			task.m_change = this.m_change;
			return task;
		}

		//任务Id
		public uint TaskId
        {
            get { return m_taskId; }
			set{ m_taskId = value; }
        }

		//任务是否改变
        public bool Change
        {
            get { return m_change; }
            set { m_change = value; }
        }

		private uint m_taskId;
		private bool m_change;
	}

}
