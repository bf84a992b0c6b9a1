namespace AssemblyCSharp
{
    /// <summary>
    /// 图纸物品的常量
    /// </summary>
    public static class DrawingConstNumberTable
    {
        /// <summary>
        /// 图纸的物品类型（物品的 itemtype）
        /// </summary>
        public enum DrawingType
        {
            DRAWING = (int)ItemSort.ITEM_DRAWING,
        }
    }
}
