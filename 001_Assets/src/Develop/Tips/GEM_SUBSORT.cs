/*
 * Gem item subtypes numbered from 1, each member one higher, so ITEM_LONGRANGEDEFENSE is 7.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 宝石种类（物品的 itemsubtype）
    /// </summary>
    public enum GEM_SUBSORT
    {
        ITEM_HP = 1,
        ITEM_PHYSICAL,
        ITEM_MAGIC,
        ITEM_LONGRANGE,
        ITEM_PHYSICALDEFENSE,
        ITEM_MAGICDEFENSE,
        ITEM_LONGRANGEDEFENSE,
    }
}
