/*
 * Quality colours run from grey 0 to SPIRIT_FRAGMENT 9; ITEM_COLOR_PINK is an alias equal to PINK
 * (7).
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 物品品质颜色（QualityColorValue 的下标）
    /// </summary>
    public enum ItemColor
    {
        ITEM_COLOR_GREY = 0,
        WHITE,
        GREEN,
        BLUE,
        PURPLE,
        ORANGE,
        GOLDEN,
        PINK,
        RED,
        SPIRIT_FRAGMENT,
        ITEM_COLOR_PINK = PINK,
    }
}
