/*
 * Static helpers: compact display text for large counts, and a same-day test against BtDateTime's
 * current time.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 杂项工具函数
    /// </summary>
    public static class MiscUtils
    {
        private const ulong TEN_THOUSAND = 10000;
        private const ulong HUNDRED_MILLION = 100000000;

        /// <summary>
        /// 大数字的显示字符串：十万以上以“万”为单位，十亿以上以“亿”为单位
        /// </summary>
        public static string ProduceLargeNumberString(ulong ulNumber)
        {
            // The thresholds are 10^9 and 10^5, and integer division truncates. Examples: 123456
            // gives 12万, 99999 gives 99999, and 1500000000 gives 15亿.
            if (ulNumber >= HUNDRED_MILLION * 10)
            {
                return (ulNumber / HUNDRED_MILLION) + "亿";
            }
            if (ulNumber >= TEN_THOUSAND * 10)
            {
                return (ulNumber / TEN_THOUSAND) + "万";
            }
            return ulNumber.ToString();
        }

        /// <summary>
        /// time_t 时间是否是（服务器时间的）今天
        /// </summary>
        public static bool IsToday(ulong ulTime_t)
        {
            // Only the date parts are compared, so any two times on the same calendar day match.
            return BtDateTime.Time_tToDateTime(ulTime_t).Date == BtDateTime.GetNowDateTime().Date;
        }
    }
}
