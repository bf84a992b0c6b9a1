/*
 * Difficulty codes: NORMAL 0 (the default value), EASY 1, ELITE 2.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 副本难度
    /// </summary>
    public enum DungeonLevelType
    {
        NORMAL = 0,
        EASY,
        ELITE,
    }
}
