namespace AssemblyCSharp
{
    /// <summary>
    /// 头顶板显示项
    /// </summary>
    public enum HeadBoradType
    {
        VIP = 7,
    }
}
