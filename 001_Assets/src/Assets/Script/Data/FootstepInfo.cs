/*
 * Plain data holder; nothing here checks or relates its three values.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 脚步声：一个步伐周期的时长与左右脚落地的时刻
    /// </summary>
    public class FootstepInfo
    {
        public float Duration;
        public float Left;
        public float Right;
    }
}
