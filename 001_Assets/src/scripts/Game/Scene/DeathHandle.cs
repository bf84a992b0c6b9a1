/*
 * Implicit values run from zero to two, so a default-initialized field reads DEATH_HANDLE_NONE.
 */
namespace AssemblyCSharp
{
    // 副本中BOSS与主角死亡先后的处理
    public enum DeathHandle
    {
        DEATH_HANDLE_NONE,                  // 都没有死亡
        DEATH_HANDLE_BOSS_FIRST_DEAD,       // BOSS先死亡
        DEATH_HANDLE_PLAYER_FIRST_DEAD,     // 主角先死亡
    }
}
