// The game server's plain stand-in: dungeons. The client runs the fight; this opens the dungeon's world, takes the
// client's reports of the entities that died and answers the dungeon's end.
using System;
using System.Collections.Generic;
using vallerel;

namespace GameServerStandIn
{
    internal partial class ChannelServer
    {
        private const uint DUNGEON_STARS = 3;               // S2C_DungeonFinsh.SourceOfDungeon: the stars of a clear run
        private const uint DUNGEON_MONEY_PER_KILL = 10;

        // per session in a dungeon: the entities reported dead in its last scene
        private readonly Dictionary<Session, HashSet<uint>> m_kDungeonKills = new Dictionary<Session, HashSet<uint>>();

        /// <summary>Into the dungeon's world, when GlobalTable names it a dungeon; anything else is refused.</summary>
        private void C2S_EnterDungeon(Session s, C2S_EnterDungeon msg)
        {
            WorldInfo kWorld = m_kServer.m_kData.GetWorld(msg.dungeon_id);
            if (s.m_kRole == null || kWorld == null || kWorld.p_bTown)
            {
                Console.Error.WriteLine("GameServer game: no dungeon " + msg.dungeon_id + "; enter refused");
                return;
            }
            EnterWorld(s, msg.dungeon_id);
            m_kDungeonKills[s] = new HashSet<uint>();
        }

        /// <summary>
        /// An entity the client's fight killed; when every entity its last scene places has died, the dungeon is won:
        /// its money goes to the role and S2C_DungeonFinsh tells the client.
        /// </summary>
        private void C2S_EntityDie(Session s, C2S_EntityDie msg)
        {
            HashSet<uint> kKills;
            if (s.m_kWorld == null || s.m_kWorld.p_bTown || !m_kDungeonKills.TryGetValue(s, out kKills)
                || s.m_nSceneId != s.m_kWorld.m_nEndSceneId || !kKills.Add(msg.entity_id))
            {
                return;
            }
            if (kKills.Count < m_kServer.m_kData.GetSceneEntityCount(s.m_kWorld, s.m_nSceneId))
            {
                return;
            }
            m_kDungeonKills.Remove(s);
            S2C_TerminateEnemy kLast = new S2C_TerminateEnemy();   // the last enemy: the client's world turns to the dungeon's end
            kLast.entity_id = msg.entity_id;
            s.Send(kLast);
            S2C_DungeonFinsh kFinish = new S2C_DungeonFinsh();
            kFinish.SourceOfDungeon = DUNGEON_STARS;
            kFinish.DungeonMoney = DUNGEON_MONEY_PER_KILL * (uint)kKills.Count;
            kFinish.be_prize_exist = true;
            s.m_kRole.m_uMoney += kFinish.DungeonMoney;
            s.Send(kFinish);
        }
    }
}
