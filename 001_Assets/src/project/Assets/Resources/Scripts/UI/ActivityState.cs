namespace AssemblyCSharp
{
    /// <summary>
    /// 活动状态
    /// </summary>
    public enum ActivityState
    {
        None = 0,
        Begin,
        Open,
        Opening,
        Closed,
    }
}
