// The game server's plain stand-in: the activities (ActivityMgr's switches, Sleepy Dudu's hunts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// The activity switches a role gets at login (S2C_SyncActivitySwitch, from ActivityMap.zwres: open="1" is open to
    /// join, anything else closed) and Sleepy Dudu's hunt: a hunt spends its cost (silver first, then gold), takes its
    /// time (ActivityTables.zwres SleepyDudu/HuntTable, ConsumeTime in seconds) and its reward is taken once it is over.
    /// The hunt's state is the role's attributes sleepduduhunttype, sleepduduhunttime and sleepduduhuntreward
    /// ("reward type;award type:count"), sent back as S2C_SyncPlayerInfo.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string ACTIVITY_MAP = "DataTable/GameLogic/Global/ActivityMap.zwres";
        private const string ACTIVITY_TABLES = "DataTable/GameLogic/Global/ActivityTables.zwres";
        private const uint ACTIVITY_OPENING = 3;            // Activity.ActivityState.Opening
        private const uint ACTIVITY_CLOSED = 4;             // Activity.ActivityState.Closed
        private const uint DUDU_REWARD_TYPE = 1;            // the HuntType's RewardType Number its describe is read under
        private static readonly string[] AWARD_ATTRIBUTES = { null, "money", "silver", "skillpoint", "tire" };  // PacketAwardType 1-4

        /// <summary>Each activity of the activity map and whether it is open.</summary>
        private void SendActivitySwitch(Session s)
        {
            SendImmortalTree(s);
            XmlDocument kMap = m_kServer.m_kData.Load(ACTIVITY_MAP);
            if (kMap == null)
            {
                return;
            }
            S2C_SyncActivitySwitch kSwitch = new S2C_SyncActivitySwitch();
            foreach (XmlNode kNode in kMap.DocumentElement.SelectNodes("Activity"))
            {
                XmlElement kRow = (XmlElement)kNode;
                ActivitySwitchInfo kInfo = new ActivitySwitchInfo();
                kInfo.ActivityID = UInt(kRow, "id");
                kInfo.ActivityState = kRow.GetAttribute("open") == "1" ? ACTIVITY_OPENING : ACTIVITY_CLOSED;
                kSwitch.ActivityList.Add(kInfo);
            }
            s.Send(kSwitch);
        }

        /// <summary>A hunt of a known type, when none is going on or waiting to be taken and the role can pay for it.</summary>
        private void C2S_SleepDudu_Hunt_Request(Session s, C2S_SleepDudu_Hunt_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kHunt = kRole == null ? null : DuduHunt(msg.HuntType);
            if (kHunt == null || DuduReward(kRole).Length > 0)
            {
                Console.Error.WriteLine("GameServer game: Sleepy Dudu hunt " + msg.HuntType + " refused");
                return;
            }
            uint uCost = UInt(kHunt, "Cost");
            uint uGold = Value(kRole, "gold");
            if (kRole.m_uSilver + uGold < uCost)
            {
                Console.Error.WriteLine("GameServer game: Sleepy Dudu hunt " + msg.HuntType + " refused: it costs " + uCost);
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            if (uCost > 0)
            {
                uint uFromSilver = Math.Min(kRole.m_uSilver, uCost);
                kRole.m_uSilver -= uFromSilver;
                aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
                if (uCost > uFromSilver)
                {
                    aChanged.Add(SetValue(kRole, "gold", uGold - (uCost - uFromSilver)));
                }
            }
            aChanged.Add(SetValue(kRole, "sleepduduhunttype", msg.HuntType));
            aChanged.Add(SetValue(kRole, "sleepduduhunttime", (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
            string sReward = string.Format(CultureInfo.InvariantCulture, "{0};{1}:{2}", DUDU_REWARD_TYPE, UInt(kHunt, "NecessaryRewardType"), UInt(kHunt, "Count"));
            aChanged.Add(SetValue(kRole, "sleepduduhuntreward", sReward));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
        }

        /// <summary>The reward of a hunt that is over goes to the role; Dudu is then free for the next hunt.</summary>
        private void C2S_SleepDudu_ReceiveReward_Request(Session s, C2S_SleepDudu_ReceiveReward_Request msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            string sReward = DuduReward(kRole);
            XmlElement kHunt = sReward.Length == 0 ? null : DuduHunt(Value(kRole, "sleepduduhunttype"));
            object kStart;
            kRole.m_kValues.TryGetValue("sleepduduhunttime", out kStart);
            ulong uNow = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (kHunt == null || uNow < Convert.ToUInt64(kStart, CultureInfo.InvariantCulture) + UInt(kHunt, "ConsumeTime"))
            {
                Console.Error.WriteLine("GameServer game: Sleepy Dudu has no reward to take yet");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            foreach (string sAward in sReward.Split(';')[1].Split(','))
            {
                string[] aAward = sAward.Split(':');
                uint uType = uint.Parse(aAward[0], CultureInfo.InvariantCulture);
                uint uCount = uint.Parse(aAward[1], CultureInfo.InvariantCulture);
                if (uType == 1)
                {
                    kRole.m_uMoney += uCount;
                    aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
                }
                else if (uType == 2)
                {
                    kRole.m_uSilver += uCount;
                    aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
                }
                else if (uType == 4)
                {
                    kRole.m_uTire += uCount;
                    aChanged.Add(new KeyValuePair<string, object>("tire", kRole.m_uTire));
                }
                else if (uType < AWARD_ATTRIBUTES.Length)
                {
                    aChanged.Add(SetValue(kRole, AWARD_ATTRIBUTES[uType], Value(kRole, AWARD_ATTRIBUTES[uType]) + uCount));
                }
            }
            aChanged.Add(SetValue(kRole, "sleepduduhuntreward", string.Empty));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
        }

        private static string DuduReward(Role kRole)
        {
            object kReward;
            return kRole.m_kValues.TryGetValue("sleepduduhuntreward", out kReward) && kReward != null ? (string)kReward : string.Empty;
        }

        /// <summary>ActivityTables' SleepyDudu/HuntTable/HuntType row of a hunt type; null when there is none.</summary>
        private XmlElement DuduHunt(uint uType)
        {
            XmlDocument kTables = m_kServer.m_kData.Load(ACTIVITY_TABLES);
            if (kTables == null)
            {
                return null;
            }
            foreach (XmlNode kNode in kTables.DocumentElement.SelectNodes("SleepyDudu/HuntTable/HuntType"))
            {
                if (UInt((XmlElement)kNode, "Value") == uType)
                {
                    return (XmlElement)kNode;
                }
            }
            return null;
        }

        /// <summary>
        /// The zombie counter-attack won (ActivityGuChenNiXi sends its level and the score of the zombies killed): the level's
        /// rewardtable (ActivityTables guchengnixi) gives its prize items when the score is within one of its score rows;
        /// the role's guchendungeontimes counts the run.
        /// </summary>
        private void C2S_Guchen_Clearance_Request(Session s, C2S_Guchen_Clearance_Request msg)
        {
            XmlDocument kTables = m_kServer.m_kData.Load(ACTIVITY_TABLES);
            XmlElement kLevel = s.m_kRole == null || kTables == null ? null
                : (XmlElement)kTables.DocumentElement.SelectSingleNode("guchengnixi/level[@value='" + msg.uLevel + "']");
            if (kLevel == null)
            {
                Console.Error.WriteLine("GameServer game: no zombie counter-attack level " + msg.uLevel);
                return;
            }
            S2C_Guchen_Clearance_Respond kReply = new S2C_Guchen_Clearance_Respond();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            bool bInRange = false;
            foreach (XmlNode kNode in kLevel.SelectNodes("rewardtable/*"))
            {
                XmlElement kRow = (XmlElement)kNode;
                if (kRow.Name == "score")
                {
                    bInRange = msg.uScore >= UInt(kRow, "min") && msg.uScore <= UInt(kRow, "max");
                    continue;
                }
                foreach (XmlNode kItem in bInRange ? kRow.SelectNodes("item") : kRow.SelectNodes("none"))
                {
                    GuchenRewardInfo kInfo = new GuchenRewardInfo();
                    kInfo.ItemID = UInt((XmlElement)kItem, "itemid");
                    kInfo.Count = UInt((XmlElement)kItem, "count");
                    kInfo.RewardType = 1;       // an item (2: gold)
                    kReply.GuchenRewardList.Add(kInfo);
                    aItems.Add(AddToStack(s.m_kRole, kInfo.ItemID, kInfo.Count, 1));
                }
            }
            SendSync(s, new List<KeyValuePair<string, object>> { SetValue(s.m_kRole, "guchendungeontimes", Value(s.m_kRole, "guchendungeontimes") + 1) }, aItems);
            s.Send(kReply);
        }

        /// <summary>
        /// The secret space left with some waves cleared (SecretSpaceActivity sends its level and the waves finished): the
        /// level's Reward row (ActivityTables SecretSpaceActivity) gives its item, CountPerWave for each wave cleared (no more
        /// than the level's groups); the role's mijingdungeontimes counts the run.
        /// </summary>
        private void C2S_SecretSpace_Clearance_Request(Session s, C2S_SecretSpace_Clearance_Request msg)
        {
            XmlDocument kTables = m_kServer.m_kData.Load(ACTIVITY_TABLES);
            XmlNode kSpace = kTables == null ? null : kTables.DocumentElement.SelectSingleNode("SecretSpaceActivity");
            XmlElement kReward = s.m_kRole == null || kSpace == null ? null : (XmlElement)kSpace.SelectSingleNode("Reward[@Level='" + msg.uLevel + "']");
            if (kReward == null)
            {
                Console.Error.WriteLine("GameServer game: no secret space level " + msg.uLevel);
                return;
            }
            uint uWaves = Math.Min(msg.uFinishCount, (uint)kSpace.SelectNodes("SceneGeneration/Level[@Value='" + msg.uLevel + "']/Group").Count);
            S2C_SecretSpace_Clearance_Respond kReply = new S2C_SecretSpace_Clearance_Respond();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            if (uWaves > 0)
            {
                SecretSpaceRewardInfo kInfo = new SecretSpaceRewardInfo();
                kInfo.ItemID = UInt(kReward, "ItemID");
                kInfo.Count = UInt(kReward, "CountPerWave") * uWaves;
                kReply.SecretSpaceRewardList.Add(kInfo);
                aItems.Add(AddToStack(s.m_kRole, kInfo.ItemID, kInfo.Count, 1));
            }
            SendSync(s, new List<KeyValuePair<string, object>> { SetValue(s.m_kRole, "mijingdungeontimes", Value(s.m_kRole, "mijingdungeontimes") + 1) }, aItems);
            s.Send(kReply);
        }

        /// <summary>
        /// The cargo escorted to its end (EscortActivity sends its level and the cargo's HP left, in percent): the level's
        /// YabiaoReward row (ActivityTables YabiaoActivity) gives its item, one for each tenth of the HP left (at least one);
        /// the role's yabiaodungeontimes counts the run.
        /// </summary>
        private void C2S_Yabiao_Clearance_Request(Session s, C2S_Yabiao_Clearance_Request msg)
        {
            XmlDocument kTables = m_kServer.m_kData.Load(ACTIVITY_TABLES);
            XmlElement kReward = s.m_kRole == null || kTables == null ? null
                : (XmlElement)kTables.DocumentElement.SelectSingleNode("YabiaoActivity/YabiaoReward/Level[@Value='" + msg.uLevel + "']");
            if (kReward == null)
            {
                Console.Error.WriteLine("GameServer game: no escort level " + msg.uLevel);
                return;
            }
            YabiaoRewardInfo kInfo = new YabiaoRewardInfo();
            kInfo.ItemID = UInt(kReward, "ItemID");
            kInfo.Count = Math.Max(1, Math.Min(msg.uRemainHp, 100) / 10);
            S2C_Yabiao_Clearance_Respond kReply = new S2C_Yabiao_Clearance_Respond();
            kReply.YabiaoRewardList.Add(kInfo);
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>> { AddToStack(s.m_kRole, kInfo.ItemID, kInfo.Count, 1) };
            SendSync(s, new List<KeyValuePair<string, object>> { SetValue(s.m_kRole, "yabiaodungeontimes", Value(s.m_kRole, "yabiaodungeontimes") + 1) }, aItems);
            s.Send(kReply);
        }
    }
}
