/*
 * Handling of a precached resource after use; NOTHING is zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 预加载资源用完后的处理
    /// </summary>
    public enum AfterPrecacheOperateType
    {
        NOTHING = 0,
        RESERVE,
        DELETE,
        INSTANCE_BEFORE_DELETE,
    }
}
