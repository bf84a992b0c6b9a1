namespace AssemblyCSharp
{
    /// <summary>
    /// 物品（装备）的使用对象
    /// </summary>
    public enum ItemTargetType
    {
        MAN = 1,
        GOD = 2,
    }
}
