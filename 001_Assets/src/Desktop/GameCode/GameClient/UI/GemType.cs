/*
 * Gem kinds for the UI. Each member takes the integer value of the matching GEM_SUBSORT member, so
 * casting between the two enums keeps the same gem kind.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 宝石种类（与 GEM_SUBSORT 同值）
    /// </summary>
    public enum GemType
    {
        GEM_HP = (int)GEM_SUBSORT.ITEM_HP,
        GEM_PHY_ATTACK = (int)GEM_SUBSORT.ITEM_PHYSICAL,
        GEM_MAG_ATTACK = (int)GEM_SUBSORT.ITEM_MAGIC,
        GEM_PEER_ATTACK = (int)GEM_SUBSORT.ITEM_LONGRANGE,
        GEM_PHY_DEF = (int)GEM_SUBSORT.ITEM_PHYSICALDEFENSE,
        GEM_MAG_DEF = (int)GEM_SUBSORT.ITEM_MAGICDEFENSE,
        GEM_PEER_DEF = (int)GEM_SUBSORT.ITEM_LONGRANGEDEFENSE,
    }
}
