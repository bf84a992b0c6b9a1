/*
 * Explicit backpack page IDs with gaps, for example none from five to seven; MOCHONG_PART_KITBAG
 * aliases COMMONGOODS_KITBAG, so both are twelve and ToString of twelve may yield either name.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 背包页ID（物品的 itempgid）
    /// </summary>
    public enum KitBagePageDefine
    {
        COMMON_KITBAG = 1,
        GEM_KITBAG = 2,
        MOHUN_KITBAG = 3,
        YUANLING_KITBAG = 4,
        EQUIP_KITBAG = 8,
        CACHE_KITBAG = 9,
        HUAMO_PART_KITBAG = 10,
        EQUIPMENT_KITBAG = 11,
        COMMONGOODS_KITBAG = 12,
        MOCHONG_PART_KITBAG = COMMONGOODS_KITBAG,
        MAGIC_GHOST_EQUIPMENT_KITBAG = 13,
        GODEQUIPMENT_KITBAG = 14,
        ORNAMENT_KITBAG = 15,
    }
}
