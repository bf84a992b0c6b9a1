namespace AssemblyCSharp
{
    /// <summary>
    /// 图纸物品的常量
    /// </summary>
    public static class DrawingConstNumberTable
    {
        /// <summary>
        /// 图纸的物品类型
        /// </summary>
        public const int DrawingType = (int)ItemSort.ITEM_DRAWING;
    }
}
