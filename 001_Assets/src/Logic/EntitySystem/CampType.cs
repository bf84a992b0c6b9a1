namespace AssemblyCSharp
{
    /// <summary>
    /// 实体阵营
    /// </summary>
    public enum CampType
    {
        NONE = 0,
    }
}
