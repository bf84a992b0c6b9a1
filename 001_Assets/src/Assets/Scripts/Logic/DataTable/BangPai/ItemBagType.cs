/*
 * Kit bag page IDs of the role and huamo equipment pages.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 装备页ID：角色装备页、化魔装备页
    /// </summary>
    public enum ItemBagType
    {
        ROLE_EQUIP = 5,
        MAHUN_EQUIP = 7,
    }
}
