
/*
 * Data holder linking a guide step to its trigger, recovery and next IDs.
 */
namespace AssemblyCSharp
{
    public class NoviceGuideInfo
    {

		//触发的主线任务ID
		public uint m_uMainTaskID; 
		
		//恢复状态的主线任务ID
		public uint m_uRecoverID;
		
		//下一引导的ID
		public uint m_uNextID;

    }
}
