namespace AssemblyCSharp
{
    /// <summary>
    /// 改变阵营的操作（配置表中的名字）
    /// </summary>
    public enum AllianceTypeOperate
    {
        TURN = 0,
    }
}
