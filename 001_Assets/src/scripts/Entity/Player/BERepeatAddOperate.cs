/*
 * Config names for handling a buff added again, starting at zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 重复添加Buff时的处理（配置表中的名字）
    /// </summary>
    public enum BERepeatAddOperate
    {
        Replace = 0,
        Refuse,
        Ignore,
    }
}
