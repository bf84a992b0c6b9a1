/*
 * Four behaviors for a hit target, numbered 0 to 3, with NONE first.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 被击者的行为（配置表中的名字）
    /// </summary>
    public enum BeatenerBehaveType
    {
        NONE = 0,
        NORMAL,
        LIE,
        FROZEN,
    }
}
