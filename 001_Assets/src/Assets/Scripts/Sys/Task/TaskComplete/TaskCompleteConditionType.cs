/*
 * Both values are cast from MainTaskCompleteConditions, so renumbering that enum renumbers these
 * too.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 完成任务条件类型（与 MainTaskCompleteConditions 同值）
    /// </summary>
    public enum TaskCompleteConditionType
    {
        TASK_COMPLETE_DELIVERY = (int)MainTaskCompleteConditions.Clientitem,
        TASK_COMPLETE_KILL = (int)MainTaskCompleteConditions.Clientkillmonster,
    }
}
