/*
 * Dungeon end conditions; UIBangPaiBossDungeon checks IN_TIME to choose its timer length.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 副本结束条件（配置表中的名字）
    /// </summary>
    public enum DungeonOverTerm
    {
        IN_TIME = 0,
        ELIMINATE_ENEMY_SIZE,
        KILL_MONSTER_AREA,
    }
}
