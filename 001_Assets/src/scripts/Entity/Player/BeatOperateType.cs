/*
 * Config names linking attacks to behave states, starting at zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 攻击与行为状态的关系（配置表中的名字）
    /// </summary>
    public enum BeatOperateType
    {
        INDEPENDENT = 0,
        CONTINUE,
        PERSIST,
    }
}
