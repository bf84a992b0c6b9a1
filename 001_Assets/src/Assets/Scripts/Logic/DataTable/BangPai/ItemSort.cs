/*
 * Values of an item's "itemtype" attribute, compared after a cast; UIGem tests only for
 * ITEM_EQUIP.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 物品类型（物品的 itemtype）
    /// </summary>
    public enum ItemSort
    {
        NONE = 0,
        ITEM_EQUIP = 1,
        ITEM_DRAWING = 2,
        ITEM_XUANJING = 3,
        ITEM_WINGS = 4,
        ITEM_HUAMO = 5,
        ITEM_HUAMOPART = 6,
        ITEM_GEM = 9,
        ITEM_YUANLING = 11,
        ITEM_MAGICGHOST = 17,
    }
}
