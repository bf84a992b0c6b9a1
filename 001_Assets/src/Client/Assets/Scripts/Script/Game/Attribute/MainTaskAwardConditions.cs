/*
 * Task award kinds, numbered from 1: experience, item, gold.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 任务奖励类型
    /// </summary>
    public enum MainTaskAwardConditions
    {
        Awardexperience = 1,
        Awarditem,
        Awardgold,
    }
}
