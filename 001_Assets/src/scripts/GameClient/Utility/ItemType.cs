/*
 * Item kinds for item-gain notices; the first four copy ItemSort values, and the last three are
 * fixed at 13 to 15.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 获得物品提示用的物品类型（与 ItemSort 同值）
    /// </summary>
    public enum ItemType
    {
        EQUIP = (int)ItemSort.ITEM_EQUIP,
        ITEM_JEWEL = (int)ItemSort.ITEM_GEM,
        ITEM_MAGIC = (int)ItemSort.ITEM_MAGICGHOST,
        ITEM_SOUL = (int)ItemSort.ITEM_YUANLING,
        MOUNT = 13,
        MINGGANG = 14,
        ITEM_YMGZ = 15,
    }
}
