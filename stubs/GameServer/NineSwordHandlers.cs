// The game server's plain stand-in: the nine-sword arena (NineSwordMgr): opponents, a fight's result, the streak reward, the exchange.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Three opponents a refresh: the other roles on the server nearest the role's level, then robots of the role's
    /// level (the client builds those with RebotDataFactory). A fight's result (the client runs the fight) counts a
    /// challenge (jiutiancount) and gives the score of JiuTianLunJianConfig.zwres Reward/Win or Lost; a win is added to
    /// jiutianwinrecord ("opponent;opponent..."), and three wins make the streak reward ready (jiutianrewardstate 1),
    /// taken once: the AllKillReward of the role's level. The score (kept by the server) buys the ExchangeItem rewards.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string NINE_SWORD_CONFIG = "DataTable/GameLogic/Global/JiuTianLunJianConfig.zwres";
        private const int NINE_SWORD_OPPONENTS = 3;
        private const int NINE_SWORD_STREAK = 3;            // wins that make the streak reward ready

        private class NineSword
        {
            public uint m_uScore;
            public uint m_uRefreshes;
            public List<JiuTianLunJianOpponent> m_aOpponents = new List<JiuTianLunJianOpponent>();
            public JiuTianLunJianOpponent m_kChosen;
        }

        private readonly Dictionary<ulong, NineSword> m_kNineSwords = new Dictionary<ulong, NineSword>();

        private NineSword Arena(Role kRole)
        {
            NineSword kArena;
            if (!m_kNineSwords.TryGetValue(kRole.m_uGuid, out kArena))
            {
                m_kNineSwords[kRole.m_uGuid] = kArena = new NineSword();
            }
            return kArena;
        }

        private XmlElement NineSwordRow(string sPath)
        {
            XmlDocument kConfig = m_kServer.m_kData.Load(NINE_SWORD_CONFIG);
            return kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode(sPath);
        }

        private void C2S_RefreshJiuTianLunJianOpponent(Session s, C2S_RefreshJiuTianLunJianOpponent msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            NineSword kArena = Arena(kRole);
            kArena.m_uRefreshes++;
            List<Role> aOthers = new List<Role>();
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                aOthers.AddRange(kAccount.m_aRoles.FindAll(kOther => kOther != kRole));
            }
            aOthers.Sort((a, b) => Math.Abs((int)a.m_uLevel - (int)kRole.m_uLevel).CompareTo(Math.Abs((int)b.m_uLevel - (int)kRole.m_uLevel)));
            kArena.m_aOpponents.Clear();
            for (int i = 0; i < NINE_SWORD_OPPONENTS; i++)
            {
                JiuTianLunJianOpponent kOpponent = new JiuTianLunJianOpponent();
                kOpponent.uNumber = (uint)i + 1;
                kOpponent.bRobot = i >= aOthers.Count;
                if (!kOpponent.bRobot)
                {
                    kOpponent.sOpponentName = aOthers[i].m_sName;
                    kOpponent.uOpponentLevel = aOthers[i].m_uLevel;
                    kOpponent.uSchoolType = aOthers[i].m_uSchool;
                }
                else
                {
                    kOpponent.sOpponentName = "论剑客" + ((kArena.m_uRefreshes - 1) * NINE_SWORD_OPPONENTS + kOpponent.uNumber);
                    kOpponent.uSchoolType = ROBOT_SCHOOLS[(kArena.m_uRefreshes + i) % ROBOT_SCHOOLS.Length];
                    kOpponent.uOpponentLevel = RobotLevel(kOpponent.uSchoolType, kRole.m_uLevel);
                }
                kArena.m_aOpponents.Add(kOpponent);
            }
            S2C_RefreshJiuTianLunJianOpponent kResult = new S2C_RefreshJiuTianLunJianOpponent();
            kResult.JiuTianLunJianOpponentList.AddRange(kArena.m_aOpponents);
            s.Send(kResult);
        }

        private void C2S_ChooseJiuTianLunJianOpponent(Session s, C2S_ChooseJiuTianLunJianOpponent msg)
        {
            if (s.m_kRole != null)
            {
                NineSword kArena = Arena(s.m_kRole);
                kArena.m_kChosen = kArena.m_aOpponents.Find(kOpponent => kOpponent.uNumber == msg.uNumber);
            }
        }

        /// <summary>In the arena's world, the chosen opponent (S2C_JiuTianLunJianOpponentData): a role's player value, or a robot.</summary>
        private void SendArenaOpponent(Session s)
        {
            SendGoldIslandOpponent(s);
            XmlElement kArenaId = NineSwordRow("DungeonID/ArenaID");
            NineSword kArena = s.m_kRole == null ? null : Arena(s.m_kRole);
            if (kArenaId == null || kArena == null || kArena.m_kChosen == null || s.m_kWorld.m_uId != UInt(kArenaId, "value"))
            {
                return;
            }
            S2C_JiuTianLunJianOpponentData kData = new S2C_JiuTianLunJianOpponentData();
            kData.IsRobot = kArena.m_kChosen.bRobot;
            Role kOther = null;
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                kOther = kOther ?? kAccount.m_aRoles.Find(kRole => kRole.m_sName == kArena.m_kChosen.sOpponentName);
            }
            if (!kData.IsRobot && kOther != null)
            {
                kData.OpponentData = PlayerValue.Write(m_kServer.m_kData, kOther, kArchive => WriteRoleTasks(kArchive, kOther));
            }
            s.Send(kData);
        }

        private void C2S_JiuTianLunJianFightResult(Session s, C2S_JiuTianLunJianFightResult msg)
        {
            Role kRole = s.m_kRole;
            NineSword kArena = kRole == null ? null : Arena(kRole);
            XmlElement kFree = NineSwordRow("FreeChallengeCountMax");
            if (kArena == null || kArena.m_kChosen == null || kFree == null || Value(kRole, "jiutiancount") >= UInt(kFree, "value"))
            {
                Console.Error.WriteLine("GameServer game: nine-sword fight result refused");
                return;
            }
            XmlElement kScore = NineSwordRow(msg.bWin ? "Reward/Win" : "Reward/Lost");
            kArena.m_uScore += kScore == null ? 0 : UInt(kScore, "score");
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "jiutiancount", Value(kRole, "jiutiancount") + 1));
            if (msg.bWin)
            {
                object kRecord;
                string sRecord = kRole.m_kValues.TryGetValue("jiutianwinrecord", out kRecord) && kRecord != null ? (string)kRecord : string.Empty;
                sRecord = sRecord.Length == 0 ? kArena.m_kChosen.sOpponentName : sRecord + ";" + kArena.m_kChosen.sOpponentName;
                aChanged.Add(SetValue(kRole, "jiutianwinrecord", sRecord));
                if (sRecord.Split(';').Length >= NINE_SWORD_STREAK && Value(kRole, "jiutianrewardstate") == 0)
                {
                    aChanged.Add(SetValue(kRole, "jiutianrewardstate", 1u));
                }
            }
            kArena.m_kChosen = null;
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
        }

        /// <summary>The streak reward, once ready: the AllKillReward rows of the role's level; the streak starts anew.</summary>
        private void C2S_JiuTianLunJianLianZhanReward(Session s, C2S_JiuTianLunJianLianZhanReward msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kLevel = kRole == null ? null : NineSwordRow("AllKillReward/Level[@value='" + kRole.m_uLevel + "']");
            if (kLevel == null || Value(kRole, "jiutianrewardstate") != 1)
            {
                Console.Error.WriteLine("GameServer game: nine-sword streak reward refused");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            foreach (XmlNode kNode in kLevel.SelectNodes("Reward"))
            {
                GiveItem(kRole, UInt((XmlElement)kNode, "RewardType"), UInt((XmlElement)kNode, "RewardCount"), aItems, aChanges);
            }
            aChanged.Add(SetValue(kRole, "jiutianrewardstate", 0u));
            aChanged.Add(SetValue(kRole, "jiutianwinrecord", string.Empty));
            SyncPlayer(s, aChanged, aItems, aChanges);
        }

        /// <summary>An exchange item for its score, when the role's score holds it.</summary>
        private void C2S_JiuTianLunJianExchangeItem(Session s, C2S_JiuTianLunJianExchangeItem msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kReward = kRole == null ? null
                : NineSwordRow("ExchangeItem/Reward[@Location='" + msg.uLocation.ToString(CultureInfo.InvariantCulture) + "']");
            NineSword kArena = kRole == null ? null : Arena(kRole);
            if (kReward == null || kArena.m_uScore < UInt(kReward, "NeedScore"))
            {
                Console.Error.WriteLine("GameServer game: nine-sword exchange " + msg.uLocation + " refused (score "
                    + (kArena == null ? 0 : kArena.m_uScore) + ")");
                return;
            }
            kArena.m_uScore -= UInt(kReward, "NeedScore");
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            GiveItem(kRole, UInt(kReward, "RewardType"), UInt(kReward, "RewardCount"), aItems, aChanges);
            SyncPlayer(s, new List<KeyValuePair<string, object>>(), aItems, aChanges);
        }
    }
}
