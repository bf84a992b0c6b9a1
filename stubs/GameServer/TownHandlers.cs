// The game server's plain stand-in: the town's requests (quests, daily quests, stamina purchase), computed from the
// role's state and the tables the client also reads (tasksList.zwres, DaliyTaskRandomTable.zwres).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    internal class TaskInfo
    {
        public uint m_uId;
        public string m_sType;                                  // TT_MAIN, TT_BRANCH, TT_DAILY ...
        public uint m_uLevel;                                   // take: level limit (type 2)
        public uint m_uPretask;                                 // take: pre-task (type 1)
        public List<uint> m_aCompleteTypes = new List<uint>();  // complete conditions' types, in the table's order
        public List<uint> m_aCompleteDungeons = new List<uint>();   // each condition's dungeonid (0 for none), in the same order
        public List<uint> m_aCompleteCounts = new List<uint>();     // each condition's monstercount (0 for none), in the same order
        public uint m_uExp;                                     // award type 1
        public uint m_uMoney;                                   // award type 3
    }

    /// <summary>A daily quest of the role: DaliyTaskState 0 not taken, 1 taken, 2 done, 3 given up; its star (1-5).</summary>
    internal class DailyTask
    {
        public uint m_uTaskId;
        public uint m_uState;
        public uint m_uStar = 1;
    }

    /// <summary>Take, submit and give up quests, daily quest stars, and the stamina purchase.</summary>
    internal partial class ChannelServer
    {
        private const string TASK_TABLE = "DataTable/DynamicProperties/tasksList.zwres";
        private const string DAILY_TASK_TABLE = "DataTable/GameLogic/Global/DaliyTaskRandomTable.zwres";
        private const string OPEN_LEVEL_TABLE = "DataTable/GameLogic/Global/SystemOpenLevelTable.zwres";
        private const uint DAILY_NOT_TAKEN = 0, DAILY_TAKEN = 1, DAILY_DONE = 2, DAILY_GIVEN_UP = 3;
        private const string NPC_STORE_TABLE = "DataTable/GameLogic/Client/NPCStore.zwres";
        private const uint COMPLETE_CLIENT_TASK = 5;            // MainTaskCompleteConditions.ClientTask: met once taken
        private const uint COMPLETE_KILL_MONSTER = 2;           // ZWCompleteTaskKillMonster: met when its dungeon is cleared
        private const uint TIRE_PER_PURCHASE = 50;
        private const uint MAX_DAILY_STAR = 5;

        private Dictionary<uint, TaskInfo> m_kTasks;

        private void C2S_TakeTask(Session s, C2S_TakeTask msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            Role kRole = s.m_kRole;
            TaskInfo kTask = GetTask(msg.uTaskID);
            bool bTake = kTask != null && !kRole.m_aTakenTasks.Contains(kTask.m_uId) && !kRole.m_aDoneTasks.Contains(kTask.m_uId)
                && kRole.m_uLevel >= kTask.m_uLevel && (kTask.m_uPretask == 0 || kRole.m_aDoneTasks.Contains(kTask.m_uPretask));
            DailyTask kDaily = GetDaily(kRole, msg.uTaskID);
            if (kTask != null && kTask.m_sType == "TT_DAILY")
            {
                // one daily quest at a time, each once a day
                bTake = bTake && kDaily != null && kDaily.m_uState == DAILY_NOT_TAKEN
                    && DailyTasks(kRole).TrueForAll(kOther => kOther.m_uState != DAILY_TAKEN);
            }
            if (bTake)
            {
                kRole.m_aTakenTasks.Add(kTask.m_uId);
                kRole.m_kTaskTakenAt[kTask.m_uId] = kRole.m_aDungeonClears.Count;
                if (kDaily != null)
                {
                    kDaily.m_uState = DAILY_TAKEN;
                }
            }
            S2C_TakeTask kResult = new S2C_TakeTask();
            kResult.uTaskID = msg.uTaskID;
            kResult.bCanTake = bTake;
            s.Send(kResult);
        }

        /// <summary>A taken quest whose goals the server can see as met (talk quests) is handed in: exp, levels and money, then the result.</summary>
        private void C2S_SubmitTask(Session s, C2S_SubmitTask msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            Role kRole = s.m_kRole;
            TaskInfo kTask = GetTask(msg.uTaskID);
            DailyTask kDaily = GetDaily(kRole, msg.uTaskID);
            uint uSpeedCost = msg.bSpeedFinsh && kDaily != null ? DailyTaskCost("SpeedFinsh") : 0;
            bool bSubmit = kTask != null && kRole.m_aTakenTasks.Contains(kTask.m_uId) && kRole.m_uSilver >= uSpeedCost
                && (GoalsMet(kRole, kTask) || uSpeedCost > 0);
            S2C_SubmitTask kResult = new S2C_SubmitTask();
            kResult.uTaskID = msg.uTaskID;
            kResult.bSubmit = bSubmit;
            if (!bSubmit)
            {
                s.Send(kResult);
                return;
            }
            kRole.m_aTakenTasks.Remove(kTask.m_uId);
            uint uExp = kTask.m_uExp, uMoney = kTask.m_uMoney;
            if (kDaily != null)
            {
                // a daily quest: quick finish paid in silver; the award of the role's level times the star's multiple
                kDaily.m_uState = DAILY_DONE;
                kRole.m_uSilver -= uSpeedCost;
                DailyAward(kRole.m_uLevel, kDaily.m_uStar, out uExp, out uMoney);
            }
            else
            {
                kRole.m_aDoneTasks.Add(kTask.m_uId);
            }
            uint uLevelBefore = kRole.m_uLevel;
            List<KeyValuePair<byte, RoleSkill>> aSkills = new List<KeyValuePair<byte, RoleSkill>>();
            GainExperience(kRole, uExp, aSkills);
            kRole.m_uMoney += uMoney;
            SendRoleSync(s, "exp", kRole.m_uExp, "money", kRole.m_uMoney, "level", kRole.m_uLevel, "silver", kRole.m_uSilver);
            if (kRole.m_uLevel != uLevelBefore)
            {
                // the skills the new level opens
                SendSync(s, new List<KeyValuePair<string, object>>(), new List<KeyValuePair<byte, BagItem>>(), aSkills);
            }
            s.Send(kResult);                            // after the changes: the client refreshes the quest dot on it
        }

        /// <summary>
        /// Each goal met: a client goal once taken; a dungeon's kill goal once the role cleared that dungeon after taking the
        /// quest, as the client counts the kills of a taken quest (the stand-in counts no kills, and a won or swept dungeon
        /// had every monster of its last scene killed).
        /// </summary>
        private static bool GoalsMet(Role kRole, TaskInfo kTask)
        {
            for (int i = 0; i < kTask.m_aCompleteTypes.Count; i++)
            {
                if (!GoalMet(kRole, kTask, i))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool GoalMet(Role kRole, TaskInfo kTask, int i)
        {
            uint uDungeon = kTask.m_aCompleteDungeons[i];
            return kTask.m_aCompleteTypes[i] == COMPLETE_CLIENT_TASK || (kTask.m_aCompleteTypes[i] == COMPLETE_KILL_MONSTER
                && uDungeon != 0 && kRole.m_aDungeonClears.IndexOf(uDungeon, kRole.m_kTaskTakenAt[kTask.m_uId]) >= 0);
        }

        private void C2S_GiveupTask(Session s, C2S_GiveupTask msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_GiveupTask kResult = new S2C_GiveupTask();
            kResult.uTaskID = msg.uTaskID;
            kResult.bGiveup = s.m_kRole.m_aTakenTasks.Remove(msg.uTaskID);
            DailyTask kDaily = GetDaily(s.m_kRole, msg.uTaskID);
            if (kResult.bGiveup && kDaily != null)
            {
                kDaily.m_uState = DAILY_GIVEN_UP;
            }
            s.Send(kResult);
        }

        private void C2S_RefreshDaliyTaskStar(Session s, C2S_RefreshDaliyTaskStar msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            // a taken daily quest's star is drawn again for silver: one more star each time, up to five
            Role kRole = s.m_kRole;
            DailyTask kDaily = GetDaily(kRole, msg.uTaskID);
            uint uCost = DailyTaskCost("RefreshStar");
            S2C_RefreshDaliyTaskStar kResult = new S2C_RefreshDaliyTaskStar();
            if (kDaily == null || kDaily.m_uState != DAILY_TAKEN || kDaily.m_uStar >= MAX_DAILY_STAR || kRole.m_uSilver < uCost)
            {
                kResult.uStar = kDaily == null ? 0 : kDaily.m_uStar;
                s.Send(kResult);
                return;
            }
            kRole.m_uSilver -= uCost;
            kDaily.m_uStar++;
            kResult.uStar = kDaily.m_uStar;
            s.Send(kResult);
            SendRoleSync(s, "silver", kRole.m_uSilver);
        }

        /// <summary>
        /// Stamina for silver: the price of this purchase from the NPC store's BuyTireTable, within the VIP level's daily
        /// count; a refused purchase changes nothing.
        /// </summary>
        private void C2S_BuyTire_Request(Session s, C2S_BuyTire_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            Role kRole = s.m_kRole;
            uint uPrice = TirePrice(kRole.m_uBuyTireTimes);
            if (kRole.m_uBuyTireTimes >= BuyTireLimit() || uPrice == uint.MaxValue || kRole.m_uSilver < uPrice)
            {
                Console.Error.WriteLine("GameServer game: stamina purchase refused (" + kRole.m_uBuyTireTimes + " bought, " + kRole.m_uSilver + " silver)");
                return;
            }
            kRole.m_uSilver -= uPrice;
            kRole.m_uTire += TIRE_PER_PURCHASE;
            kRole.m_uBuyTireTimes++;
            SendRoleSync(s, "silver", kRole.m_uSilver, "tire", kRole.m_uTire, "buytiretimes", kRole.m_uBuyTireTimes);
        }

        /// <summary>
        /// S2C_SyncPlayerInfo as PlayerData.SyncData reads it: the changed attributes, then no bag pages or items, no
        /// skills, then the daily quests.
        /// </summary>
        private void SendRoleSync(Session s, params object[] aNamesAndValues)
        {
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            for (int i = 0; i + 1 < aNamesAndValues.Length; i += 2)
            {
                aAttributes.Add(new KeyValuePair<string, object>((string)aNamesAndValues[i], aNamesAndValues[i + 1]));
            }
            MemoryArchive kArchive = new MemoryArchive();
            PlayerValue.WriteAttributes(kArchive, m_kServer.m_kData, aAttributes);
            kArchive.SetUInt(0);
            kArchive.SetUInt(0);
            kArchive.SetUInt(0);
            WriteDailyTasks(kArchive, s.m_kRole);
            S2C_SyncPlayerInfo kSync = new S2C_SyncPlayerInfo();
            kSync.playerinfo = kArchive.ToArray();
            s.Send(kSync);
        }

        /// <summary>The role's quests as TaskSet.DeSerialize reads them (done, taken with each goal's state, daily).</summary>
        internal void WriteRoleTasks(MemoryArchive kArchive, Role kRole)
        {
            kArchive.SetUInt((uint)kRole.m_aDoneTasks.Count);
            foreach (uint uId in kRole.m_aDoneTasks)
            {
                kArchive.SetUInt(uId);
            }
            kArchive.SetUInt((uint)kRole.m_aTakenTasks.Count);
            foreach (uint uId in kRole.m_aTakenTasks)
            {
                TaskInfo kTask = GetTask(uId);
                kArchive.SetUInt(uId);
                kArchive.SetUInt((uint)kTask.m_aCompleteTypes.Count);
                for (int i = 0; i < kTask.m_aCompleteTypes.Count; i++)
                {
                    kArchive.SetUInt(kTask.m_aCompleteTypes[i]);
                    if (kTask.m_aCompleteTypes[i] != COMPLETE_CLIENT_TASK)
                    {
                        kArchive.SetUInt(GoalMet(kRole, kTask, i) ? kTask.m_aCompleteCounts[i] : 0);    // a counted goal: all once met
                    }
                }
            }
            WriteDailyTasks(kArchive, kRole);
        }

        /// <summary>TaskSet.DeserializeDailyTask: the count, then each daily quest's id, state and star.</summary>
        private void WriteDailyTasks(MemoryArchive kArchive, Role kRole)
        {
            List<DailyTask> aDaily = DailyTasks(kRole);
            kArchive.SetUInt((uint)aDaily.Count);
            foreach (DailyTask kDaily in aDaily)
            {
                kArchive.SetUInt(kDaily.m_uTaskId);
                kArchive.SetUInt(kDaily.m_uState);
                kArchive.SetUInt(kDaily.m_uStar);
            }
        }

        /// <summary>The role's daily quests: every TT_DAILY quest of the table once the role reaches MeiRiRenWuOpenInfo's level.</summary>
        private List<DailyTask> DailyTasks(Role kRole)
        {
            if (kRole.m_aDailyTasks.Count == 0)
            {
                XmlDocument kTable = LoadTownTable(OPEN_LEVEL_TABLE);
                XmlElement kRow = kTable == null ? null : kTable.SelectSingleNode("//System[@Name='MeiRiRenWuOpenInfo']") as XmlElement;
                if (kRow != null && kRole.m_uLevel >= ParseUInt(kRow.GetAttribute("OpenLevel")))
                {
                    GetTask(0);
                    foreach (TaskInfo kTask in m_kTasks.Values)
                    {
                        if (kTask.m_sType == "TT_DAILY")
                        {
                            DailyTask kDaily = new DailyTask();
                            kDaily.m_uTaskId = kTask.m_uId;
                            kRole.m_aDailyTasks.Add(kDaily);
                        }
                    }
                }
            }
            return kRole.m_aDailyTasks;
        }

        private DailyTask GetDaily(Role kRole, uint uTaskId)
        {
            return DailyTasks(kRole).Find(kDaily => kDaily.m_uTaskId == uTaskId);
        }

        /// <summary>DaliyTaskRandomTable: the silver a star refresh (RefreshStar) or a quick finish (SpeedFinsh) costs.</summary>
        private uint DailyTaskCost(string sName)
        {
            XmlDocument kTable = LoadTownTable(DAILY_TASK_TABLE);
            XmlElement kCost = kTable == null ? null : kTable.SelectSingleNode("/DaliyTaskRandomTable/" + sName + "/Cost") as XmlElement;
            return kCost == null ? uint.MaxValue : ParseUInt(kCost.GetAttribute("silver"));
        }

        /// <summary>DaliyTaskRandomTable: the level's daily award times the star's multiples.</summary>
        private void DailyAward(uint uLevel, uint uStar, out uint uExp, out uint uMoney)
        {
            uExp = 0;
            uMoney = 0;
            XmlDocument kTable = LoadTownTable(DAILY_TASK_TABLE);
            if (kTable == null)
            {
                return;
            }
            XmlElement kAward = kTable.SelectSingleNode("//DailyTaskAward/Award[@playerlv='" + uLevel + "']") as XmlElement;
            XmlElement kStar = kTable.SelectSingleNode("//AwardStarmultiple/AwardStar[@star='" + uStar + "']") as XmlElement;
            if (kAward == null || kStar == null)
            {
                return;
            }
            uExp = (uint)Math.Round(ParseUInt(kAward.GetAttribute("exp")) * double.Parse(kStar.GetAttribute("expmultiple"), CultureInfo.InvariantCulture));
            uMoney = (uint)Math.Round(ParseUInt(kAward.GetAttribute("money")) * double.Parse(kStar.GetAttribute("moneymultiple"), CultureInfo.InvariantCulture));
        }

        private TaskInfo GetTask(uint uId)
        {
            if (m_kTasks == null)
            {
                m_kTasks = new Dictionary<uint, TaskInfo>();
                XmlDocument kTable = LoadTownTable(TASK_TABLE);
                foreach (XmlNode kNode in kTable == null ? new List<XmlNode>() : ToList(kTable.DocumentElement.ChildNodes))
                {
                    XmlElement kElement = kNode as XmlElement;
                    if (kElement == null || kElement.Name != "task")
                    {
                        continue;
                    }
                    TaskInfo kTask = new TaskInfo();
                    kTask.m_uId = ParseUInt(kElement.GetAttribute("id"));
                    kTask.m_sType = kElement.GetAttribute("type");
                    foreach (XmlNode kChildNode in kElement.ChildNodes)
                    {
                        XmlElement kChild = kChildNode as XmlElement;
                        if (kChild == null)
                        {
                            continue;
                        }
                        uint uType = ParseUInt(kChild.GetAttribute("type"));
                        if (kChild.Name == "take" && uType == 2)
                        {
                            kTask.m_uLevel = ParseUInt(kChild.GetAttribute("level"));
                        }
                        else if (kChild.Name == "take" && uType == 1)
                        {
                            kTask.m_uPretask = ParseUInt(kChild.GetAttribute("pretask"));
                        }
                        else if (kChild.Name == "complete")
                        {
                            kTask.m_aCompleteTypes.Add(uType);
                            kTask.m_aCompleteDungeons.Add(kChild.HasAttribute("dungeonid") ? ParseUInt(kChild.GetAttribute("dungeonid")) : 0);
                            kTask.m_aCompleteCounts.Add(ParseUInt(kChild.GetAttribute("monstercount")));
                        }
                        else if (kChild.Name == "award" && uType == 1)
                        {
                            kTask.m_uExp += ParseUInt(kChild.GetAttribute("exp"));
                        }
                        else if (kChild.Name == "award" && uType == 3)
                        {
                            kTask.m_uMoney += ParseUInt(kChild.GetAttribute("money"));
                        }
                    }
                    m_kTasks[kTask.m_uId] = kTask;
                }
            }
            TaskInfo kFound;
            m_kTasks.TryGetValue(uId, out kFound);
            return kFound;
        }

        /// <summary>NPCStoreTable.GetBuyTireConsume: the first row whose BuyTimes is above the purchases made.</summary>
        private uint TirePrice(uint uBought)
        {
            XmlDocument kTable = LoadTownTable(NPC_STORE_TABLE);
            XmlNodeList aRows = kTable == null ? null : kTable.SelectNodes("/NPCStroe/BuyTireTable/Tire");
            if (aRows != null)
            {
                foreach (XmlElement kRow in aRows)
                {
                    if (uBought < ParseUInt(kRow.GetAttribute("BuyTimes")))
                    {
                        return ParseUInt(kRow.GetAttribute("Consume"));
                    }
                }
            }
            return uint.MaxValue;
        }

        /// <summary>VipTable.GetBuyHpLimit for VIP level 0 (the stand-in's roles never pay, so stay at 0).</summary>
        private uint BuyTireLimit()
        {
            XmlDocument kTable = LoadTownTable(VIP_TABLE);
            XmlElement kRow = kTable == null ? null : kTable.SelectSingleNode("/VIPconfig/Vip[@level='0']") as XmlElement;
            return kRow == null ? 0 : ParseUInt(kRow.GetAttribute("buyHp"));
        }

        private XmlDocument LoadTownTable(string sRelativePath)
        {
            string sFile = Path.Combine(m_kServer.m_kData.p_sPath, sRelativePath);
            if (!File.Exists(sFile))
            {
                Console.Error.WriteLine("GameServer: no data file " + sFile);
                return null;
            }
            XmlDocument kDocument = new XmlDocument();
            kDocument.XmlResolver = null;
            kDocument.Load(sFile);
            return kDocument;
        }

        private static List<XmlNode> ToList(XmlNodeList aNodes)
        {
            List<XmlNode> aList = new List<XmlNode>();
            foreach (XmlNode kNode in aNodes)
            {
                aList.Add(kNode);
            }
            return aList;
        }

        private static uint ParseUInt(string sValue)
        {
            return string.IsNullOrEmpty(sValue) ? 0 : uint.Parse(sValue, CultureInfo.InvariantCulture);
        }
    }
}
