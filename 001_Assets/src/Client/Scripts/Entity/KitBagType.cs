/*
 * Bag page IDs are taken from ItemBagType values, so they match those entries exactly.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 背包页ID：装备显示页（角色装备页）、化魔装备页
    /// </summary>
    public enum KitBagType
    {
        EQUIP_DISPLAY = (int)ItemBagType.ROLE_EQUIP,
        ALL = (int)ItemBagType.MAHUN_EQUIP,
    }
}
