/*
 * Challenge progress states, with None at zero and the others counting up in order.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 魔魂挑战状态
    /// </summary>
    public enum ChallengeState
    {
        None = 0,
        MGPickable,
        MGPicking,
        MGPicked,
        Challenging,
        Won,
        Failed,
    }
}
