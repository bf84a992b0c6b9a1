/*
 * Self is 0 and the default value; Sender is 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// Buff事件属性值的来源（配置表中的名字）
    /// </summary>
    public enum BEAttributeSource
    {
        Self = 0,
        Sender,
    }
}
