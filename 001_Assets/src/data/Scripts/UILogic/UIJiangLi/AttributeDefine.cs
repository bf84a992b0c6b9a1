/*
 * Groups player attribute names as compile-time constants so that the reward code shares one
 * spelling of each key instead of repeating the raw strings.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 奖励界面用到的玩家属性名
    /// </summary>
    public static class AttributeDefine
    {
        public const string MONEY = "money";
        public const string SILVER = "silver";
        public const string SKILLPOINT = "skillpoint";
        /// <summary>
        /// 连续登录天数
        /// </summary>
        public const string CONSECUTIVELOGINCOUNT = "consecutivelogincount";
        /// <summary>
        /// 本周签到次数
        /// </summary>
        public const string WEEK_SIG_IN_TIMES = "weeksigntimes";
        /// <summary>
        /// 上次签到时间
        /// </summary>
        public const string WEEK_SIGN_LAST_TIME = "weeksignlasttime";
    }
}
