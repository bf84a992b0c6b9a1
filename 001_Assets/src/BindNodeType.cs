/*
 * NONE is 0, the default value; SENDER, SENDER_UP and SENDER_HEAD follow as 1 to 3.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 特效绑定的节点（配置表中的名字）
    /// </summary>
    public enum BindNodeType
    {
        NONE = 0,
        SENDER,
        SENDER_UP,
        SENDER_HEAD,
    }
}
