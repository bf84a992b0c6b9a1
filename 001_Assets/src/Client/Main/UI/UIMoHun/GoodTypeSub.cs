namespace AssemblyCSharp
{
    /// <summary>
    /// 物品类型（与 ItemSort 同值）
    /// </summary>
    public enum GoodTypeSub
    {
        GT_MAGIC_GHOST = (int)ItemSort.ITEM_MAGICGHOST,
    }
}
