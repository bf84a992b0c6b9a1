/*
 * Dungeon kind flag; COMMON is an alias sharing GuChen's value, zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 当前副本的类型（孤城逆袭活动副本或其他副本）
    /// </summary>
    public enum FuBenType
    {
        GuChen = 0,
        Others,
        COMMON = GuChen,
    }
}
