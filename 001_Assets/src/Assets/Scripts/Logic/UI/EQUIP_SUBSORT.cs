/*
 * Equipment slot codes 1 to 6, weapon first; reordering members changes the values.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 装备部位（物品的 itemsubtype）
    /// </summary>
    public enum EQUIP_SUBSORT
    {
        ITEM_WEAPON = 1,
        ITEM_HELMET,
        ITEM_CLOTHES,
        ITEM_NECKLACE,
        ITEM_RING,
        ITEM_SHOE,
    }
}
