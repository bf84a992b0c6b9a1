/*
 * Config names of behave states, running from IDLE at zero to DIE.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 行为状态类型（配置表中的名字）
    /// </summary>
    public enum BehaveStateType
    {
        IDLE = 0,
        MOVE,
        BEAT,
        BEATEN,
        OFFSET,
        DIE,
    }
}
