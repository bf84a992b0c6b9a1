/*
 * Four corner placements, numbered 0 to 3 from TopLeft to BottomRight.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 列表提示框相对点击位置的方向
    /// </summary>
    public enum ListTipsAnchor
    {
        TopLeft = 0,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
