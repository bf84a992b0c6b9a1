namespace AssemblyCSharp
{
    /// <summary>
    /// 接任务条件类型
    /// </summary>
    public enum MainTaskAcceptConditions
    {
        Takelevellimit = 1,
        Takepretask,
        Takeopposedtask,
        Takeplayertype,
    }
}
