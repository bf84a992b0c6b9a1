/*
 * Two ways to adjust sequence time: none (0) or by animation time.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 序列时间的调整方式（配置表中的名字）
    /// </summary>
    public enum AdjustSequenceTimeType
    {
        NONE = 0,
        ANIMATE_TIME,
    }
}
