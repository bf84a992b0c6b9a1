/*
 * Numbers thirteen text colors from GREY at 0 to LIGHTBLUE at 12, each one an index.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 文字颜色（LabelColorType 的下标）
    /// </summary>
    public enum LabelColor
    {
        GREY = 0,
        WHITE,
        GREEN,
        BLUE,
        PURPLE,
        ORANGE,
        YELLOW,
        PINK,
        GOLDEN,
        RED,
        LIGHTYELLOW,
        LIGHTGREEN,
        LIGHTBLUE,
    }
}
