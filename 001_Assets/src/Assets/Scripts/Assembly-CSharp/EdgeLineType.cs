/*
 * Scene boundary sides; INVALID and NONE share the value zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 场景的边界线（配置表中的名字）
    /// </summary>
    public enum EdgeLineType
    {
        NONE = 0,
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
        INVALID = NONE,
    }
}
