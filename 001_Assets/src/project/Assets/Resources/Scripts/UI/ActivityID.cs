/*
 * Numbers the activities from one, each member one higher than the last.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 活动ID
    /// </summary>
    public enum ActivityID
    {
        GuChenNiXi = 1,
        SleepyDudu,
        FourPhaseTurnCard,
        Escort,
        SecretSpace,
    }
}
