namespace AssemblyCSharp
{
    /// <summary>
    /// 物品类型（与 ItemSort 同值）
    /// </summary>
    public enum MyItemType
    {
        ITEM_SKILL = 12,
        ITEM_MAGICCHIP = (int)GlobalConst.ITEM_SORT_ENTRYWAY,
    }
}
