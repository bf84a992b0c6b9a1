namespace AssemblyCSharp
{
    /// <summary>
    /// 接任务条件类型（与 MainTaskAcceptConditions 同值）
    /// </summary>
    public enum ZhTakeTaskConditionType
    {
        ZHTAKE_TASK_LEVEL_LIMIT = (int)MainTaskAcceptConditions.Takelevellimit,
    }
}
