/*
 * NEUTRAL is 0, the default value; JUSTICE is 1 and EVIL is 2.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 阵营（配置表中的名字）
    /// </summary>
    public enum AllianceType
    {
        NEUTRAL = 0,
        JUSTICE,
        EVIL,
    }
}
