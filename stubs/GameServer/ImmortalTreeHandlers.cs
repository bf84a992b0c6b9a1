// The game server's plain stand-in: the immortal tree (gold island, ImmortalTreeMgr): its profit, collected; its growth; an opponent found; revenge.
using System;
using System.Collections.Generic;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// A role's tree (open from title level 1, the role's titlelv) grows profit from its last collection: every
    /// checkInterval seconds the title's unitProfit, up to its maxProfit (ImmortalTreeConfig.zwres); a new tree was last
    /// collected at 0, so its first harvest is ripe. Collecting gives the profit to the role's money. Finding an
    /// opponent costs refreshOpponentCost money: another role on the server with an open tree, else a robot of the
    /// role's level or the nearest below it that RebotsTable has (the client builds it with RebotDataFactory); the
    /// money to plunder is a fifth of its tree's profit. Revenge is open on a record of being plundered that was not
    /// avenged yet.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string ITREE_CONFIG = "DataTable/GameLogic/Global/ImmortalTreeConfig.zwres";
        private const string REBOTS_TABLE = "DataTable/GameLogic/Client/RebotsTable.zwres";
        private const uint ITREE_FREE_PLUNDERS = 3;     // free plunders a day
        private const uint ITREE_BUY_PLUNDERS = 5;      // plunders that can be bought a day
        private const uint ITREE_CHALLENGE_PLUNDER = 1;     // ImmortalTreeRecord.uChallengeType: plundered one
        private const uint ITREE_CHALLENGE_PLUNDERED = 2;   // was plundered
        private const uint ITREE_CHALLENGE_REVENGE = 3;     // took revenge
        private const uint ITREE_CHALLENGE_DUNGEON = 40000; // GlobalVars.ITREE_CHALLENGE_DUNGEON_ID
        private static readonly uint[] ROBOT_SCHOOLS = { 0x65, 0x66, 0x67 };   // fencer, alchemist, assassin

        private class ImmortalTree
        {
            public uint m_uMoney;                   // banked profit (a plunder takes from it)
            public ulong m_uLastTime;               // the last collection
            public ulong m_uProtectTime;            // protected until
            public uint m_uFreeCount = ITREE_FREE_PLUNDERS;
            public uint m_uBuyCount = ITREE_BUY_PLUNDERS;
            public uint m_uSearches;                // opponents found (the robots' levels and schools turn with it)
            public List<ImmortalTreeRecord> m_aRecords = new List<ImmortalTreeRecord>();
            public Role m_kOpponent;                // the opponent found (or to revenge on); a robot is no account's role
            public bool m_bRobot;
            public bool m_bRevenge;                 // the opponent is one to revenge on
        }

        private readonly Dictionary<ulong, ImmortalTree> m_kTrees = new Dictionary<ulong, ImmortalTree>();

        private ImmortalTree Tree(Role kRole)
        {
            ImmortalTree kTree;
            if (!m_kTrees.TryGetValue(kRole.m_uGuid, out kTree))
            {
                m_kTrees[kRole.m_uGuid] = kTree = new ImmortalTree();
            }
            return kTree;
        }

        private static ulong Now()
        {
            return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The tree's state at login (S2C_SyncImmortalTreeData).</summary>
        private void SendImmortalTree(Session s)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            ImmortalTree kTree = Tree(s.m_kRole);
            S2C_SyncImmortalTreeData kData = new S2C_SyncImmortalTreeData();
            kData.ImmortalTreeLock = false;
            kData.ImmortalTreeMoney = kTree.m_uMoney;
            kData.ImmortalTreeLastTime = kTree.m_uLastTime;
            kData.ImmortalTreeProtectTime = kTree.m_uProtectTime;
            kData.record = true;
            kData.ImmortalTreeRecordList.AddRange(kTree.m_aRecords);
            kData.ImmortalTreeFreeCount = kTree.m_uFreeCount;
            kData.ImmortalTreeBuyCount = kTree.m_uBuyCount;
            s.Send(kData);
        }

        /// <summary>The profit the tree holds now, as ImmortalTreeMgr.GetCurrentProfit counts it.</summary>
        private uint TreeProfit(Role kRole, ImmortalTree kTree, ulong uNow)
        {
            XmlDocument kConfig = m_kServer.m_kData.Load(ITREE_CONFIG);
            XmlElement kGlobal = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Global");
            XmlElement kTitle = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Title[@level='" + Value(kRole, "titlelv") + "']");
            if (kGlobal == null || kTitle == null)
            {
                return 0;
            }
            ulong uPeriods = (Math.Max(uNow, kTree.m_uLastTime) - kTree.m_uLastTime) / Math.Max(1u, UInt(kGlobal, "checkInterval"));
            return (uint)Math.Min(kTree.m_uMoney + uPeriods * UInt(kTitle, "unitProfit"), UInt(kTitle, "maxProfit"));
        }

        private void C2S_GetImmortalTreeMoney(Session s, C2S_GetImmortalTreeMoney msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null || Value(kRole, "titlelv") == 0)
            {
                return;
            }
            ImmortalTree kTree = Tree(kRole);
            ulong uNow = Now();
            uint uProfit = TreeProfit(kRole, kTree, uNow);
            kTree.m_uMoney = 0;
            kTree.m_uLastTime = uNow;
            S2C_GetImmortalTreeMoney kResult = new S2C_GetImmortalTreeMoney();
            kResult.success = uProfit > 0;
            kResult.ImmortalTreeMoney = kTree.m_uMoney;
            kResult.ImmortalTreeLastTime = kTree.m_uLastTime;
            s.Send(kResult);
            kRole.m_uMoney += uProfit;
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
        }

        /// <summary>
        /// The tree grows a level (ImmortalTreeMgr.UpgradeTree): the upgradeSkillPoint of its level (ImmortalTreeConfig's
        /// Tree) is taken from the role's skill points; refused on a closed tree, the last Tree row, a tree level the
        /// title level does not pass, or too few points. The changes, then the result.
        /// </summary>
        private void C2S_GrowImmortalTree(Session s, C2S_GrowImmortalTree msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            uint uLevel = Value(kRole, "ImmortalTreeLevel");
            XmlDocument kConfig = m_kServer.m_kData.Load(ITREE_CONFIG);
            XmlElement kRow = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Tree[@level='" + uLevel + "']");
            uint uCost = kRow == null ? 0 : UInt(kRow, "upgradeSkillPoint");
            S2C_GrowImmortalTree kResult = new S2C_GrowImmortalTree();
            kResult.success = kRow != null && uLevel > 0 && kConfig.DocumentElement.SelectSingleNode("Tree[@level='" + (uLevel + 1) + "']") != null
                && Value(kRole, "titlelv") >= uLevel + 1 && Value(kRole, "skillpoint") >= uCost;
            if (!kResult.success)
            {
                Console.Error.WriteLine("GameServer game: immortal tree upgrade refused");
                s.Send(kResult);
                return;
            }
            kRole.m_kValues["skillpoint"] = Value(kRole, "skillpoint") - uCost;
            kRole.m_kValues["ImmortalTreeLevel"] = uLevel + 1;
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("skillpoint", kRole.m_kValues["skillpoint"]));
            aChanged.Add(new KeyValuePair<string, object>("ImmortalTreeLevel", kRole.m_kValues["ImmortalTreeLevel"]));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
            ImmortalTree kTree = Tree(kRole);
            kResult.ImmortalTreeMoney = kTree.m_uMoney;
            kResult.ImmortalTreeLastTime = kTree.m_uLastTime;
            s.Send(kResult);
        }

        /// <summary>An opponent: another role's open tree (the first not searched last), else a robot of about the role's level.</summary>
        private void C2S_RefreshImmortalTreeOpponent(Session s, C2S_RefreshImmortalTreeOpponent msg)
        {
            Role kRole = s.m_kRole;
            XmlDocument kConfig = m_kServer.m_kData.Load(ITREE_CONFIG);
            XmlElement kGlobal = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Global");
            if (kRole == null || kGlobal == null || kRole.m_uMoney < UInt(kGlobal, "refreshOpponentCost"))
            {
                Console.Error.WriteLine("GameServer game: immortal tree opponent refused");
                return;
            }
            ImmortalTree kTree = Tree(kRole);
            kTree.m_uSearches++;
            kTree.m_bRevenge = false;
            kRole.m_uMoney -= UInt(kGlobal, "refreshOpponentCost");
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());

            List<Role> aOthers = new List<Role>();
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                aOthers.AddRange(kAccount.m_aRoles.FindAll(kOther => kOther != kRole && Value(kOther, "titlelv") > 0));
            }
            S2C_RefreshImmortalTreeOpponent kOpponent = new S2C_RefreshImmortalTreeOpponent();
            ulong uNow = Now();
            if (aOthers.Count > 0)
            {
                Role kOther = aOthers[(int)(kTree.m_uSearches - 1) % aOthers.Count];
                kTree.m_kOpponent = kOther;
                kTree.m_bRobot = false;
                kOpponent.OpponentName = kOther.m_sName;
                kOpponent.OpponentLevel = kOther.m_uLevel;
                kOpponent.uSchoolType = kOther.m_uSchool;
                kOpponent.TitleLevel = Value(kOther, "titlelv");
                kOpponent.PlunderMoney = TreeProfit(kOther, Tree(kOther), uNow) / 5;
            }
            else
            {
                // a robot with a full tree of the role's title
                Role kRobot = new Role();
                kRobot.m_sName = "金岛守卫" + kTree.m_uSearches;
                kTree.m_kOpponent = kRobot;
                kTree.m_bRobot = true;
                kRobot.m_uSchool = ROBOT_SCHOOLS[kTree.m_uSearches % ROBOT_SCHOOLS.Length];
                kRobot.m_uLevel = RobotLevel(kRobot.m_uSchool, kRole.m_uLevel);
                kRobot.m_kValues["titlelv"] = Value(kRole, "titlelv");
                kOpponent.OpponentName = kRobot.m_sName;
                kOpponent.OpponentLevel = kRobot.m_uLevel;
                kOpponent.uSchoolType = kRobot.m_uSchool;
                kOpponent.TitleLevel = Value(kRobot, "titlelv");
                kOpponent.PlunderMoney = TreeProfit(kRobot, new ImmortalTree(), uNow) / 5;
            }
            s.Send(kOpponent);
        }

        /// <summary>
        /// A robot's level: the highest at or below the role's that RebotsTable holds a template of for the school, as
        /// the client builds a robot only from the template of its exact level (RebotDataFactory.GetRebotTemplet).
        /// </summary>
        private uint RobotLevel(uint uSchool, uint uRoleLevel)
        {
            uint uLevel = 0;
            foreach (XmlElement kTemplate in m_kServer.m_kData.Load(REBOTS_TABLE).DocumentElement.SelectNodes("RebotsAttributeTable/Rebot[@type='" + uSchool + "']/Level"))
            {
                uint uTemplate = UInt(kTemplate, "value");
                uLevel = uTemplate <= uRoleLevel ? Math.Max(uLevel, uTemplate) : uLevel;
            }
            return uLevel;
        }

        /// <summary>In the plunder's world, the opponent found: its tree's level and, for a role, its player value.</summary>
        private void SendGoldIslandOpponent(Session s)
        {
            ImmortalTree kTree = s.m_kRole == null ? null : Tree(s.m_kRole);
            if (kTree == null || kTree.m_kOpponent == null || s.m_kWorld.m_uId != ITREE_CHALLENGE_DUNGEON)
            {
                return;
            }
            Role kOther = kTree.m_kOpponent;
            S2C_GoldIslandOpponentData kData = new S2C_GoldIslandOpponentData();
            kData.ImmortalTreeLevel = Math.Max(1, Value(kOther, "ImmortalTreeLevel"));
            kData.IsRobot = kTree.m_bRobot;
            if (!kTree.m_bRobot)
            {
                kData.OpponentData = PlayerValue.Write(m_kServer.m_kData, kOther, kArchive => WriteRoleTasks(kArchive, kOther));
            }
            s.Send(kData);
        }

        /// <summary>
        /// The plunder's end: the opponent beaten is one star, its gold bird too three; a star takes a third of the
        /// opponent tree's profit to plunder (the first five of it), to the role's money and from a role's tree, and
        /// gives the star's award (ImmortalTreeConfig's Star) to the role's title exp; a free plunder is spent, else a
        /// bought one, paid its plunderCost as ImmortalTreeMgr.ConfirmBuyChallenge counted it (silver, then gold); both
        /// trees get their record (a revenge's own record is of type 3, as the client keeps it).
        /// </summary>
        private void C2S_GoldIslandfightResult(Session s, C2S_GoldIslandfightResult msg)
        {
            Role kRole = s.m_kRole;
            ImmortalTree kTree = kRole == null ? null : Tree(kRole);
            XmlDocument kConfig = m_kServer.m_kData.Load(ITREE_CONFIG);
            XmlElement kGlobal = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Global");
            uint uCost = kTree == null || kTree.m_uFreeCount > 0 || kGlobal == null ? 0 : UInt(kGlobal, "plunderCost");
            if (kTree == null || kTree.m_kOpponent == null || (kTree.m_uFreeCount == 0 && (kTree.m_uBuyCount == 0 || kRole.m_uSilver + Value(kRole, "gold") < uCost)))
            {
                return;
            }
            Role kOther = kTree.m_kOpponent;
            ImmortalTree kOtherTree = kTree.m_bRobot ? new ImmortalTree() : Tree(kOther);
            ulong uNow = Now();
            uint uStar = msg.BirdDie ? 3u : msg.OpponentDie ? 1u : 0u;
            uint uProfit = TreeProfit(kOther, kOtherTree, uNow);
            uint uMoney = uProfit / 5 * uStar / 3;
            if (kTree.m_uFreeCount > 0)
            {
                kTree.m_uFreeCount--;
            }
            else
            {
                kTree.m_uBuyCount--;
            }
            kTree.m_kOpponent = null;
            if (!kTree.m_bRobot && uStar > 0)
            {
                // the plundered tree keeps the rest of its profit, counted from now
                kOtherTree.m_uMoney = uProfit - uMoney;
                kOtherTree.m_uLastTime = uNow;
                kOtherTree.m_aRecords.Add(TreeRecord(kRole, uMoney, uStar, ITREE_CHALLENGE_PLUNDERED, uNow));
            }
            kTree.m_aRecords.Add(TreeRecord(kOther, uMoney, uStar, kTree.m_bRevenge ? ITREE_CHALLENGE_REVENGE : ITREE_CHALLENGE_PLUNDER, uNow));
            S2C_ImmortalTreePlunderResult kResult = new S2C_ImmortalTreePlunderResult();
            kResult.success = uStar > 0;
            kResult.star = uStar;
            kResult.PlunderMoney = uMoney;
            s.Send(kResult);
            kRole.m_uMoney += uMoney;
            XmlElement kStar = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Star[@star='" + uStar + "']");
            kRole.m_kValues["titleexp"] = Value(kRole, "titleexp") + (kStar == null ? 0 : UInt(kStar, "award"));
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            aChanged.Add(new KeyValuePair<string, object>("titleexp", kRole.m_kValues["titleexp"]));
            if (uCost > 0)
            {
                uint uFromSilver = Math.Min(kRole.m_uSilver, uCost);
                aChanged.Add(SetValue(kRole, "silver", kRole.m_uSilver - uFromSilver));
                if (uCost > uFromSilver)
                {
                    aChanged.Add(SetValue(kRole, "gold", Value(kRole, "gold") - (uCost - uFromSilver)));
                }
            }
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
            SendImmortalTree(s);
        }

        private static ImmortalTreeRecord TreeRecord(Role kOther, uint uMoney, uint uStar, uint uType, ulong uNow)
        {
            ImmortalTreeRecord kRecord = new ImmortalTreeRecord();
            kRecord.sName = kOther.m_sName;
            kRecord.uMoney = uMoney;
            kRecord.FightTime = uNow;
            kRecord.star = uStar;
            kRecord.uChallengeType = uType;
            kRecord.uTitleLevel = Value(kOther, "titlelv");
            kRecord.uSchoolType = kOther.m_uSchool;
            kRecord.uLevel = kOther.m_uLevel;
            return kRecord;
        }

        /// <summary>The protection ends now.</summary>
        private void C2S_CancelProtect(Session s, C2S_CancelProtect msg)
        {
            if (s.m_kRole != null)
            {
                Tree(s.m_kRole).m_uProtectTime = Now();
            }
        }

        /// <summary>The fight records are read.</summary>
        private void C2S_ReadFightRecord(Session s, C2S_ReadFightRecord msg)
        {
            if (s.m_kRole != null)
            {
                Tree(s.m_kRole).m_aRecords.ForEach(kRecord => kRecord.bRead = true);
            }
        }

        /// <summary>Revenge is open on a record of being plundered, not yet avenged.</summary>
        private void C2S_ImmortalTreeAvenge(Session s, C2S_ImmortalTreeAvenge msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            ImmortalTreeRecord kRecord = Tree(s.m_kRole).m_aRecords.Find(kOne => kOne.FightTime == msg.FightTime);
            S2C_ImmortalTreeAvenge kResult = new S2C_ImmortalTreeAvenge();
            kResult.CanbeChallenge = kRecord != null && kRecord.uChallengeType == ITREE_CHALLENGE_PLUNDERED && !kRecord.bAvenge;
            if (kResult.CanbeChallenge)
            {
                ImmortalTree kTree = Tree(s.m_kRole);
                kTree.m_bRobot = false;
                kTree.m_bRevenge = true;
                kTree.m_kOpponent = null;
                foreach (Account kAccount in m_kServer.m_kAccounts.Values)
                {
                    kTree.m_kOpponent = kTree.m_kOpponent ?? kAccount.m_aRoles.Find(kOther => kOther.m_sName == kRecord.sName);
                }
                kRecord.bAvenge = true;
            }
            s.Send(kResult);
        }
    }
}
