/*
 * Three values, numbered 0 to 2 in the order they are declared.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 被击结果类型（配置表中的名字）
    /// </summary>
    public enum BeatenResultType
    {
        DAMAGE = 0,
        BEHAVE,
        EFFECT,
    }
}
