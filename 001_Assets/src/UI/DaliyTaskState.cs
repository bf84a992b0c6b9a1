/*
 * Daily task states; DTS_ACCEPT aliases DALIYTASK_TAKEN, sharing value one.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 日常任务状态
    /// </summary>
    public enum DaliyTaskState
    {
        DALIYTASK_NOTTAKE = 0,
        DALIYTASK_TAKEN,
        DALIYTASK_COMPLETED,
        DALIYTASK_GIVEUP,
        DTS_ACCEPT = DALIYTASK_TAKEN,
    }
}
