/*
 * Kit bag page IDs: one literal, one mirrored from KitBagePageDefine.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 化魔背包页ID
    /// </summary>
    public enum kitPageType
    {
        demonPage = 6,
        demonDebrisPage = (int)KitBagePageDefine.HUAMO_PART_KITBAG,
    }
}
