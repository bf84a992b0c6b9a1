// The game server's plain stand-in: dungeons. The client runs the fight; this opens the dungeon's world (spending
// its stamina), takes the client's reports of the entities that died and answers the dungeon's end: its money and
// items into the bag, the stars into "dungeonevaluate", the two flip cards of the result screen, a revive for
// silver, the sweep of a cleared dungeon and a chapter's full-star chest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    internal partial class ChannelServer
    {
        private const uint DUNGEON_STARS = 3;               // S2C_DungeonFinsh.SourceOfDungeon: the stars of a clear run
        private const uint DUNGEON_MONEY_PER_KILL = 10;
        private const uint RELIVE_SILVER = 10;              // UIFinishDungeon.RELIVE_SILVER_COUNT
        private const uint SWEEP_TIRE = 10;                 // UISelectDungeonPanel.OnMopUpClicked asks for 10
        private const uint SWEEP_LEVEL = 10;                // SystemOpenLevelTable: SaoDang
        private const int REWARD_MONEY = 1;                 // RewardType.MONEY; other types: 4 silver, an item's id
        private const string GLOBAL_TABLE = "GameWorld/GlobalTable.zwres";
        private const string DUNGEON_REWARD_TABLE = "DataTable/GameLogic/Global/DungeonRewardTable.zwres";
        private const string TURN_UP_CARD_TABLE = "DataTable/GameLogic/Global/TurnUpCardAwardTabel.zwres";
        private const string FULL_STAR_TABLE = "DataTable/GameLogic/Global/FullStarAward.zwres";

        // per session in a dungeon: the entities reported dead in its last scene
        private readonly Dictionary<Session, HashSet<uint>> m_kDungeonKills = new Dictionary<Session, HashSet<uint>>();
        // per session after a won dungeon: the cards still to flip (the first free, the second for money) and their world
        private readonly Dictionary<Session, List<RewardInfo>> m_kDungeonCards = new Dictionary<Session, List<RewardInfo>>();
        private readonly Dictionary<Session, uint> m_kCardWorld = new Dictionary<Session, uint>();
        private readonly HashSet<Session> m_kDeadPlayers = new HashSet<Session>();

        /// <summary>Into the dungeon's world, when GlobalTable names it a dungeon and the role has its stamina; anything else is refused.</summary>
        private void C2S_EnterDungeon(Session s, C2S_EnterDungeon msg)
        {
            WorldInfo kWorld = m_kServer.m_kData.GetWorld(msg.dungeon_id);
            uint uTire = DungeonUInt(msg.dungeon_id, "ConsumeTire");
            if (s.m_kRole == null || kWorld == null || kWorld.p_bTown || s.m_kRole.m_uTire < uTire)
            {
                Console.Error.WriteLine("GameServer game: no dungeon " + msg.dungeon_id + " or too little stamina; enter refused");
                return;
            }
            s.m_kRole.m_uTire -= uTire;
            SendSync(s, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("tire", s.m_kRole.m_uTire) },
                new List<KeyValuePair<byte, BagItem>>());
            EnterWorld(s, msg.dungeon_id);
            m_kDungeonKills[s] = new HashSet<uint>();
            m_kDeadPlayers.Remove(s);
        }

        /// <summary>
        /// An entity the client's fight killed. The role's own player: its death is told back (the client then offers the
        /// revive). When every entity the last scene places has died, the dungeon is won: its money and items go to the role
        /// and S2C_DungeonFinsh tells the client.
        /// </summary>
        private void C2S_EntityDie(Session s, C2S_EntityDie msg)
        {
            HashSet<uint> kKills;
            if (s.m_kWorld == null || s.m_kWorld.p_bTown || !m_kDungeonKills.TryGetValue(s, out kKills))
            {
                return;
            }
            if (msg.entity_id == s.m_uEntityId)
            {
                m_kDeadPlayers.Add(s);
                S2C_LifeStateNotice kDead = new S2C_LifeStateNotice();
                kDead.entity_id = msg.entity_id;
                kDead.alive = false;
                s.Send(kDead);
                return;
            }
            if (s.m_nSceneId != s.m_kWorld.m_nEndSceneId || !kKills.Add(msg.entity_id))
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
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            List<KeyValuePair<string, object>> aChanged = DungeonGains(s.m_kRole, s.m_kWorld.m_uId, kFinish.DungeonMoney, kFinish.itemlist, aItems);
            aChanged.Add(SetValue(s.m_kRole, "dungeonevaluate", Evaluate(s.m_kRole, s.m_kWorld.m_uId, DUNGEON_STARS)));
            s.m_kRole.m_aDungeonClears.Add(s.m_kWorld.m_uId);
            SendSync(s, aChanged, aItems);
            DemonChallengeWon(s, kFinish);
            m_kDungeonCards[s] = Cards(s.m_kWorld.m_uId);
            m_kCardWorld[s] = s.m_kWorld.m_uId;
            s.Send(kFinish);
        }

        /// <summary>The won dungeon's money and its items (DungeonRewardTable's icons, one each) into the role and the bag.</summary>
        private List<KeyValuePair<string, object>> DungeonGains(Role kRole, uint uWorldId, uint uMoney, List<ItemInfo> aList, List<KeyValuePair<byte, BagItem>> aItems)
        {
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "money", kRole.m_uMoney + uMoney));
            XmlElement kWorld = DungeonReward(uWorldId);
            if (kWorld == null)
            {
                return aChanged;
            }
            foreach (XmlNode kIcon in kWorld.SelectNodes("ItemIconList/Icon"))
            {
                ItemInfo kInfo = new ItemInfo();
                kInfo.ID = uint.Parse(kIcon.InnerText.Trim(), CultureInfo.InvariantCulture);
                kInfo.Count = 1;
                aList.Add(kInfo);
                aItems.Add(AddToStack(kRole, kInfo.ID, kInfo.Count, 1));
            }
            return aChanged;
        }

        /// <summary>The flip cards' rewards after a won dungeon: one of each round of TurnUpCardAwardTabel at the dungeon's level.</summary>
        private void C2S_TurnUpAward(Session s, C2S_TurnUpAward msg)
        {
            List<RewardInfo> aCards;
            if (!m_kDungeonCards.TryGetValue(s, out aCards))
            {
                return;
            }
            S2C_TurnUpAward kAward = new S2C_TurnUpAward();
            kAward.RewardList.AddRange(aCards);
            s.Send(kAward);
        }

        /// <summary>A card flipped: the first is free, the second costs its level's consume in money; the reward goes to the role.</summary>
        private void C2S_TurnUpCard(Session s, C2S_TurnUpCard msg)
        {
            List<RewardInfo> aCards;
            if (s.m_kRole == null || !m_kDungeonCards.TryGetValue(s, out aCards) || aCards.Count == 0)
            {
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            if (aCards.Count == 1)
            {
                XmlElement kLevel = CardLevel(m_kCardWorld[s]);
                uint uCost = kLevel != null ? UInt(kLevel, "consume") : 0;
                if (s.m_kRole.m_uMoney < uCost)
                {
                    return;
                }
                aChanged.Add(SetValue(s.m_kRole, "money", s.m_kRole.m_uMoney - uCost));
            }
            RewardInfo kCard = aCards[0];
            aCards.RemoveAt(0);
            if (kCard.RewardType == REWARD_MONEY)
            {
                aChanged.Add(SetValue(s.m_kRole, "money", s.m_kRole.m_uMoney + (uint)kCard.Value));
            }
            else if (kCard.RewardType == 4)
            {
                aChanged.Add(SetValue(s.m_kRole, "silver", s.m_kRole.m_uSilver + (uint)kCard.Value));
            }
            else
            {
                aItems.Add(AddToStack(s.m_kRole, (uint)kCard.RewardType, (uint)kCard.Value, 1));
            }
            SendSync(s, aChanged, aItems);
        }

        /// <summary>The dead player revives for silver (the client asks only when silver and gold reach it).</summary>
        private void C2S_RequestRelive(Session s, C2S_RequestRelive msg)
        {
            if (s.m_kRole == null || !m_kDeadPlayers.Contains(s) || s.m_kRole.m_uSilver < RELIVE_SILVER)
            {
                return;
            }
            m_kDeadPlayers.Remove(s);
            SendSync(s, new List<KeyValuePair<string, object>> { SetValue(s.m_kRole, "silver", s.m_kRole.m_uSilver - RELIVE_SILVER) },
                new List<KeyValuePair<byte, BagItem>>());
            S2C_LifeStateNotice kAlive = new S2C_LifeStateNotice();
            kAlive.entity_id = s.m_uEntityId;
            kAlive.alive = true;
            s.Send(kAlive);
        }

        /// <summary>The sweep of a dungeon cleared with all its stars: its stamina, money and items without the fight.</summary>
        private void C2S_DungeonSweep_Request(Session s, C2S_DungeonSweep_Request msg)
        {
            int nStars;
            if (s.m_kRole == null || s.m_kRole.m_uLevel < SWEEP_LEVEL || s.m_kRole.m_uTire < SWEEP_TIRE
                || !ValueTable(s.m_kRole, "dungeonevaluate").TryGetValue((int)msg.uDungeonId, out nStars) || nStars < DUNGEON_STARS)
            {
                return;
            }
            S2C_DungeonSweep_Respond kSweep = new S2C_DungeonSweep_Respond();
            kSweep.DungeonMoney = DUNGEON_MONEY_PER_KILL * (uint)m_kServer.m_kData.GetSceneEntityCount(m_kServer.m_kData.GetWorld(msg.uDungeonId), m_kServer.m_kData.GetWorld(msg.uDungeonId).m_nEndSceneId);
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            List<KeyValuePair<string, object>> aChanged = DungeonGains(s.m_kRole, msg.uDungeonId, kSweep.DungeonMoney, kSweep.itemlist, aItems);
            s.m_kRole.m_uTire -= SWEEP_TIRE;
            s.m_kRole.m_aDungeonClears.Add(msg.uDungeonId);
            aChanged.Add(new KeyValuePair<string, object>("tire", s.m_kRole.m_uTire));
            SendSync(s, aChanged, aItems);
            s.Send(kSweep);
        }

        /// <summary>A chapter's full-star chest: once, when all its dungeons have all their stars; its awards go to the role.</summary>
        private void C2S_Receive_FullStar_Reward(Session s, C2S_Receive_FullStar_Reward msg)
        {
            S2C_Receive_FullStar_Respond kRespond = new S2C_Receive_FullStar_Respond();
            XmlNodeList aDungeons = m_kServer.m_kData.Load(GLOBAL_TABLE).SelectNodes("//Chapter[@Number='" + msg.uChapterID + "']/World");
            Dictionary<int, int> kStars = ValueTable(s.m_kRole, "dungeonevaluate");
            List<string> aTaken = new List<string>(ValueString(s.m_kRole, "awardrecord").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            int nStars = 0;
            int nMax = 0;
            foreach (XmlElement kDungeon in aDungeons)
            {
                int nDungeon = int.Parse(kDungeon.GetAttribute("ID"), CultureInfo.InvariantCulture);
                if (nDungeon / 1000 % 10 != 0)
                {
                    continue;   // the elite dungeons (21xxx) are not the chapter's stars
                }
                int nGot;
                nStars += kStars.TryGetValue(nDungeon, out nGot) ? nGot : 0;
                nMax += (int)DUNGEON_STARS;
            }
            if (nMax == 0 || nStars < nMax || aTaken.Contains(msg.uChapterID.ToString(CultureInfo.InvariantCulture)))
            {
                s.Send(kRespond);
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (XmlElement kAward in m_kServer.m_kData.Load(FULL_STAR_TABLE).SelectNodes("//Chapter[@ID='" + msg.uChapterID + "']/Award"))
            {
                uint uType = UInt(kAward, "Type");
                uint uCount = UInt(kAward, "Count");
                if (uType == REWARD_MONEY)
                {
                    aChanged.Add(SetValue(s.m_kRole, "money", s.m_kRole.m_uMoney + uCount));
                }
                else
                {
                    aItems.Add(AddToStack(s.m_kRole, uType, uCount, 1));
                }
            }
            aTaken.Add(msg.uChapterID.ToString(CultureInfo.InvariantCulture));
            aChanged.Add(SetValue(s.m_kRole, "awardrecord", string.Join(";", aTaken)));
            SendSync(s, aChanged, aItems);
            kRespond.uResult = 1;
            s.Send(kRespond);
        }

        /// <summary>The two flip rewards: the first and the second round's first award at the dungeon's level, at its least count.</summary>
        private List<RewardInfo> Cards(uint uWorldId)
        {
            List<RewardInfo> aCards = new List<RewardInfo>();
            XmlElement kLevel = CardLevel(uWorldId);
            foreach (string sRound in new string[] { "First/Award", "Second/Award" })
            {
                XmlElement kAward = kLevel != null ? kLevel.SelectSingleNode(sRound) as XmlElement : null;
                if (kAward != null)
                {
                    RewardInfo kCard = new RewardInfo();
                    kCard.RewardType = (int)UInt(kAward, "type");
                    kCard.Value = (int)UInt(kAward, "min");
                    aCards.Add(kCard);
                }
            }
            return aCards;
        }

        private XmlElement CardLevel(uint uWorldId)
        {
            XmlElement kWorld = DungeonReward(uWorldId);
            XmlNode kLevel = kWorld != null ? kWorld.SelectSingleNode("WorldLevel") : null;
            string sLevel = kLevel != null ? kLevel.InnerText.Trim() : "0";
            return m_kServer.m_kData.Load(TURN_UP_CARD_TABLE).SelectSingleNode("//Level[@level='" + sLevel + "']") as XmlElement;
        }

        private XmlElement DungeonReward(uint uWorldId)
        {
            return m_kServer.m_kData.Load(DUNGEON_REWARD_TABLE).SelectSingleNode("//World[@id='" + uWorldId + "']") as XmlElement;
        }

        private uint DungeonUInt(uint uWorldId, string sAttribute)
        {
            XmlElement kWorld = m_kServer.m_kData.Load(GLOBAL_TABLE).SelectSingleNode("//World[@ID='" + uWorldId + "']") as XmlElement;
            return kWorld != null ? UInt(kWorld, sAttribute) : 0;
        }

        /// <summary>"dungeonevaluate" with this dungeon's stars (ValueParser.ConvertStringToIntTable: "id:stars,id:stars").</summary>
        private static string Evaluate(Role kRole, uint uWorldId, uint uStars)
        {
            Dictionary<int, int> kStars = ValueTable(kRole, "dungeonevaluate");
            int nOld;
            kStars[(int)uWorldId] = Math.Max((int)uStars, kStars.TryGetValue((int)uWorldId, out nOld) ? nOld : 0);
            List<string> aParts = new List<string>();
            foreach (KeyValuePair<int, int> kPair in kStars)
            {
                aParts.Add(kPair.Key + ":" + kPair.Value);
            }
            return string.Join(",", aParts);
        }

        private static Dictionary<int, int> ValueTable(Role kRole, string sName)
        {
            Dictionary<int, int> kTable = new Dictionary<int, int>();
            foreach (string sPart in ValueString(kRole, sName).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] aToken = sPart.Split(':');
                kTable[int.Parse(aToken[0], CultureInfo.InvariantCulture)] = int.Parse(aToken[1], CultureInfo.InvariantCulture);
            }
            return kTable;
        }

        private static string ValueString(Role kRole, string sName)
        {
            object kValue;
            return kRole.m_kValues.TryGetValue(sName, out kValue) && kValue != null ? kValue.ToString() : "";
        }
    }
}
