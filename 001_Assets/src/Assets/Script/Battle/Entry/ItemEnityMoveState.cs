/*
 * GOLD_OVERGROUND is 0 and GOLD_MISS follows as 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 掉落金币的运动状态
    /// </summary>
    public enum ItemEnityMoveState
    {
        GOLD_OVERGROUND = 0,
        GOLD_MISS,
    }
}
