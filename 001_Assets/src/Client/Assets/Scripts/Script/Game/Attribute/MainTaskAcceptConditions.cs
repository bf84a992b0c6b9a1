namespace AssemblyCSharp
{
    /// <summary>
    /// 接任务条件类型
    /// </summary>
    public enum MainTaskAcceptConditions
    {
        Takepretask = 1,                // TaskSystem.GetNextInactiveTask reads type 1 as the pre-task
        Takelevellimit,
        Takeopposedtask,
        Takeplayertype,
    }
}
