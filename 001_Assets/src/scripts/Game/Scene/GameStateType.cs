/*
 * World states from NONE at zero, ordered from world generation through readiness and battle to
 * offline.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 游戏世界（场景）的状态
    /// </summary>
    public enum GameStateType
    {
        NONE = 0,
        GENERATING_GAME_WORLD,
        GENERATING_SCENE,
        AFTER_GENERATE_BASE_SCENE,
        GS_SCENE_READY,
        PEACE,
        BATTLE,
        REQUESTING_ALTER_SCENE,
        DUNGEON_OVER,
        CLOSE,
        GS_OFFLINE,
    }
}
