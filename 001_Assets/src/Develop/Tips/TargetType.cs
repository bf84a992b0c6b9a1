namespace AssemblyCSharp
{
    /// <summary>
    /// 物品的作用目标
    /// </summary>
    public enum TargetType
    {
        TT_ENEMY = 3,
    }
}
