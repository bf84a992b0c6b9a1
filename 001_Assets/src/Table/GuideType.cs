namespace AssemblyCSharp
{
    /// <summary>
    /// 新手引导类型（配置表中的数字）
    /// </summary>
    public enum GuideType
    {
        GT_NONE = 0,
    }
}
