namespace AssemblyCSharp
{
    /// <summary>
    /// 特效受的力（配置表中的名字）
    /// </summary>
    public enum ForceType
    {
        NONE = 0,
        GRAVITY,
    }
}
