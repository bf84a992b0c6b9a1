/*
 * Names backpack pages by copying KitBagePageDefine values, so casting between the two enums keeps
 * the integer; LingBao, for instance, is fifteen.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 物品所在背包页（itempgid），与 KitBagePageDefine 同值
    /// </summary>
    public enum PackageType
    {
        ZhuangBei = (int)KitBagePageDefine.COMMON_KITBAG,
        BaoShi = (int)KitBagePageDefine.GEM_KITBAG,
        PT_MAGIC_GHOST = (int)KitBagePageDefine.MOHUN_KITBAG,
        YuanLing = (int)KitBagePageDefine.YUANLING_KITBAG,
        HuaMo = (int)KitBagePageDefine.HUAMO_PART_KITBAG,
        LingBao = (int)KitBagePageDefine.ORNAMENT_KITBAG,
    }
}
