/*
 * Buff effect kinds: NONE is 0, and the rest count up from 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// Buff效果类型（配置表中的名字）
    /// </summary>
    public enum BUFFEffectType
    {
        NONE = 0,
        INVINCIBLE,
        CRIT,
        EXPOSEARMOR,
    }
}
