/*
 * Plain data holders for daily task rewards; both multipliers default to 1 when not set.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 日常任务按玩家等级的奖励
    /// </summary>
    public class DailyTaskAward
    {
        public int Money;
        public int Exp;
    }

    /// <summary>
    /// 日常任务星级的奖励倍数
    /// </summary>
    public class AwradStarmultiple
    {
        public float expmultiple = 1f;
        public float moneymultiple = 1f;
    }
}
