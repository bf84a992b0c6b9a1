/*
 * Failure reasons for an MG dungeon challenge, numbered from TimeOver at zero.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 挑战魔魂副本失败的原因
    /// </summary>
    public enum ChallengeMGDungeonFailedType
    {
        TimeOver = 0,
        DontRelive,
        ForceReturnTown,
        FailedByUserChoice,
    }
}
