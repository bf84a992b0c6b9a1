/*
 * Hook that builds a PlayerData object for a player ID.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 玩家数据创建者(PlayerDataFactory.Creator): 克隆玩家数据模板时创建项目自己的玩家数据类型
    /// </summary>
    public interface IPlayerCreator
    {
        PlayerData CreatePlayer(UInt32 playerId);
    }
}
