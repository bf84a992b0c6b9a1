/*
 * ENABLE is 0 and the default value; DISABLE is 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// Buff的控制状态（配置表中的名字）
    /// </summary>
    public enum BuffControlState
    {
        ENABLE = 0,
        DISABLE,
    }
}
