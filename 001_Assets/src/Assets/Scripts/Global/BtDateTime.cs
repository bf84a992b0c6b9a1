/*
 * Gives game time as local UTC seconds since 1970 plus an offset learned from the server, and the
 * frame delta passed in through Tick. SetSyncDateTime stores server minus local seconds, and
 * GetNowTime_t adds that offset back, so before the first sync, or after Init, it returns plain
 * local time.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 游戏时间：与服务器同步的当前时间（time_t，秒）和每帧的时间间隔
    /// </summary>
    public static class BtDateTime
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 服务器时间与本地时间之差（秒）
        /// </summary>
        private static long s_lServerOffset;
        private static float s_fDeltaTime;

        public static void Init()
        {
            s_lServerOffset = 0;
            s_fDeltaTime = 0f;
        }

        public static void Tick(float fDeltaTime)
        {
            s_fDeltaTime = fDeltaTime;
        }

        /// <summary>
        /// 本帧的时间间隔
        /// </summary>
        public static float DeltaTime
        {
            get { return s_fDeltaTime; }
        }

        /// <summary>
        /// 用服务器下发的时间（time_t）校准当前时间
        /// </summary>
        public static void SetSyncDateTime(long lServerTime_t)
        {
            // Example: server sends 1000 while local reads 990, so the offset is 10; when local
            // later reads 1005, GetNowTime_t gives 1015.
            s_lServerOffset = lServerTime_t - LocalTime_t();
        }

        public static long GetNowTime_t()
        {
            return LocalTime_t() + s_lServerOffset;
        }

        public static DateTime GetNowDateTime()
        {
            return Time_tToDateTime(GetNowTime_t());
        }

        public static DateTime Time_tToDateTime(long lTime_t)
        {
            // The seconds count is UTC-based; only the returned DateTime is converted to the
            // device's time zone.
            return EPOCH.AddSeconds(lTime_t).ToLocalTime();
        }

        public static DateTime Time_tToDateTime(ulong ulTime_t)
        {
            return Time_tToDateTime((long)ulTime_t);
        }

        private static long LocalTime_t()
        {
            // Fractional seconds are dropped by the cast.
            return (long)(DateTime.UtcNow - EPOCH).TotalSeconds;
        }
    }
}
