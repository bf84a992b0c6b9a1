// The game server's plain stand-in: the guilds (GuildMgr / GuildSystem's requests and the S2C_Group_* replies).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using TorteVia_Mobile_NETLIB;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Guilds in memory: list, search, create, apply and the applications, posts, kick, leave, disband, upgrade, pray
    /// and the prayer list, the notice, the boss (open, enter its dungeon: the client fights, the server adds up each
    /// member's reported harm) and its damage list. The rules' numbers
    /// (create level, member count and upgrade cost per level, pray gains) come from GuildTables.zwres.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string GUILD_TABLE = "DataTable/GameLogic/Global/GuildTables.zwres";
        // GuildRetCode
        private const uint GUILD_OK = 0;
        private const uint GUILD_FAILURE = 1;
        private const uint GUILD_NAME_EXIST = 3;
        private const uint GUILD_LEVEL_LIMIT = 4;
        private const uint GUILD_NAME_NOT_EXIST = 5;
        private const uint GUILD_HAS_TEAM = 7;
        private const uint GUILD_MEMBER_LIMIT = 8;
        private const uint GUILD_ROLE_NOT_EXIST = 9;
        private const uint GUILD_NO_RIGHT = 10;
        private const uint GUILD_IS_LEADER = 11;
        private const uint GUILD_NOT_EXIST = 12;
        private const uint GUILD_REPEAT_APPLY = 13;
        // GuildPost
        private const uint POST_LEADER = 1;
        private const uint POST_ASSISTANT = 2;
        private const uint POST_NORMAL = 3;
        private const ulong BOSS_OPEN_SECONDS = 1800;
        private const string BOSS_TABLE = "DataTable/GameLogic/Global/GroupBossTable.zwres";
        private const uint BOSS_DUNGEON_ID = 999994;            // GlobalVars.GUILD_BOSS_DUNGEON_ID

        private readonly List<GuildState> m_aGuilds = new List<GuildState>();
        private GuildRules m_kGuildRules;

        private void C2S_Group_Query_Info_Request(Session s, C2S_Group_Query_Info_Request msg)
        {
            S2C_Group_Query_Info_Respond kResult = new S2C_Group_Query_Info_Respond();
            GuildState kGuild = GuildOf(s);
            if (kGuild == null)
            {
                kResult.uRetCode = GUILD_NOT_EXIST;
                s.Send(kResult);
                return;
            }
            kResult.uRetCode = GUILD_OK;
            kResult.groupInfo = GroupInfo(kGuild);
            kResult.uCurHonor = kGuild.GetMember(s.m_kRole.m_uGuid).m_uHonor;
            kResult.memberList.AddRange(Members(kGuild.m_aMembers));
            s.Send(kResult);
        }

        private void C2S_Group_Query_Member_List_Request(Session s, C2S_Group_Query_Member_List_Request msg)
        {
            S2C_Group_Query_Member_List_Respond kResult = new S2C_Group_Query_Member_List_Respond();
            GuildState kGuild = GuildOf(s);
            kResult.uRetCode = kGuild == null ? GUILD_NOT_EXIST : GUILD_OK;
            if (kGuild != null)
            {
                kResult.memberList.AddRange(Members(kGuild.m_aMembers));
            }
            s.Send(kResult);
        }

        /// <summary>Pages uPageFrom .. uPageTo - 1 (the first page is 1) of uPageSize guilds, by rank (level, then fortune).</summary>
        private void C2S_Group_Query_List_Request(Session s, C2S_Group_Query_List_Request msg)
        {
            S2C_Group_Query_List_Respond kResult = new S2C_Group_Query_List_Respond();
            List<GuildState> aRanked = RankedGuilds();
            uint uSize = Math.Max(1u, msg.uPageSize);
            kResult.uRetCode = GUILD_OK;
            kResult.uPageCount = ((uint)aRanked.Count + uSize - 1) / uSize;
            long nFrom = ((long)Math.Max(1u, msg.uPageFrom) - 1) * uSize;
            long nTo = ((long)Math.Max(1u, msg.uPageTo) - 1) * uSize;
            for (int i = (int)nFrom; i < aRanked.Count && i < nTo; i++)
            {
                kResult.groupList.Add(GroupInfo(aRanked[i]));
            }
            s.Send(kResult);
        }

        private void C2S_Group_Search_Request(Session s, C2S_Group_Search_Request msg)
        {
            S2C_Group_Search_Respond kResult = new S2C_Group_Search_Respond();
            GuildState kGuild = m_aGuilds.Find(kOne => kOne.m_sName == msg.sGroupName);
            kResult.uRetCode = kGuild == null ? GUILD_NAME_NOT_EXIST : GUILD_OK;
            if (kGuild != null)
            {
                kResult.groupInfo = GroupInfo(kGuild);
            }
            s.Send(kResult);
        }

        private void C2S_Group_Create_Request(Session s, C2S_Group_Create_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_Group_Create_Respond kResult = new S2C_Group_Create_Respond();
            string sName = msg.sGroupName == null ? string.Empty : msg.sGroupName.Trim();
            kResult.sGroupName = sName;
            if (GuildOf(s) != null)
            {
                kResult.uRetCode = GUILD_HAS_TEAM;
            }
            else if (s.m_kRole.m_uLevel < Rules().m_uCreateLevel)
            {
                kResult.uRetCode = GUILD_LEVEL_LIMIT;
            }
            else if (sName.Length == 0 || m_aGuilds.Exists(kOne => kOne.m_sName == sName))
            {
                kResult.uRetCode = GUILD_NAME_EXIST;
            }
            else
            {
                GuildState kGuild = new GuildState();
                kGuild.m_uGuid = m_kServer.NewGuid();
                kGuild.m_sName = sName;
                kGuild.m_uLeaderId = s.m_kRole.m_uGuid;
                kGuild.m_aMembers.Add(NewMember(s.m_kRole.m_uGuid, POST_LEADER));
                m_aGuilds.Add(kGuild);
                foreach (GuildState kOther in m_aGuilds)
                {
                    kOther.m_aApplicants.RemoveAll(kApplicant => kApplicant.m_uRoleId == s.m_kRole.m_uGuid);
                }
                kResult.uRetCode = GUILD_OK;
                kResult.uGuid = kGuild.m_uGuid;
            }
            s.Send(kResult);
        }

        private void C2S_Group_Apply_Join_Request(Session s, C2S_Group_Apply_Join_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            GuildState kGuild = m_aGuilds.Find(kOne => kOne.m_uGuid == msg.uGuid);
            uint uRet = GUILD_OK;
            if (kGuild == null)
            {
                uRet = GUILD_NOT_EXIST;
            }
            else if (GuildOf(s) != null)
            {
                uRet = GUILD_HAS_TEAM;
            }
            else if (s.m_kRole.m_uLevel < Rules().m_uJoinLevel)
            {
                uRet = GUILD_LEVEL_LIMIT;
            }
            else if (kGuild.GetApplicant(s.m_kRole.m_uGuid) != null)
            {
                uRet = GUILD_REPEAT_APPLY;
            }
            else
            {
                kGuild.m_aApplicants.Add(NewMember(s.m_kRole.m_uGuid, POST_NORMAL));
            }
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_APPLY_IN, uRet);
        }

        private void C2S_Get_Apply_Group_List_Request(Session s, C2S_Get_Apply_Group_List_Request msg)
        {
            S2C_Get_Apply_Group_List_Respond kResult = new S2C_Get_Apply_Group_List_Respond();
            kResult.uRetCode = GUILD_OK;
            foreach (GuildState kGuild in m_aGuilds)
            {
                if (s.m_kRole != null && kGuild.GetApplicant(s.m_kRole.m_uGuid) != null)
                {
                    kResult.memberList.Add(kGuild.m_uGuid);
                }
            }
            s.Send(kResult);
        }

        private void C2S_Group_Query_Apply_List_Request(Session s, C2S_Group_Query_Apply_List_Request msg)
        {
            S2C_Group_Query_Apply_List_Respond kResult = new S2C_Group_Query_Apply_List_Respond();
            GuildState kGuild = GuildOf(s);
            kResult.uRetCode = kGuild == null ? GUILD_NOT_EXIST : GUILD_OK;
            if (kGuild != null)
            {
                kResult.memberList.AddRange(Members(kGuild.m_aApplicants));
            }
            s.Send(kResult);
        }

        /// <summary>The leader or an assistant takes in or turns away one applicant; a role taken in leaves its other applications.</summary>
        private void C2S_Group_Deal_With_Apply_Request(Session s, C2S_Group_Deal_With_Apply_Request msg)
        {
            GuildState kGuild = GuildOf(s);
            GuildMemberState kApplicant = kGuild == null ? null : kGuild.GetApplicant(msg.uGuid);
            uint uRet = GUILD_OK;
            if (kGuild == null || kGuild.GetMember(s.m_kRole.m_uGuid).m_uPost == POST_NORMAL)
            {
                uRet = GUILD_NO_RIGHT;
            }
            else if (kApplicant == null)
            {
                uRet = GUILD_ROLE_NOT_EXIST;
            }
            else if (!msg.bPassed)
            {
                kGuild.m_aApplicants.Remove(kApplicant);
            }
            else if (m_aGuilds.Exists(kOne => kOne.GetMember(msg.uGuid) != null))
            {
                kGuild.m_aApplicants.Remove(kApplicant);
                uRet = GUILD_HAS_TEAM;
            }
            else if (kGuild.m_aMembers.Count >= Rules().MemberCount(kGuild.m_uLevel))
            {
                uRet = GUILD_MEMBER_LIMIT;
            }
            else
            {
                foreach (GuildState kOther in m_aGuilds)
                {
                    kOther.m_aApplicants.RemoveAll(kOne => kOne.m_uRoleId == msg.uGuid);
                }
                kApplicant.m_uTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                kGuild.m_aMembers.Add(kApplicant);
                NotifyRole(msg.uGuid, kGuild.m_sName);
            }
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_AGREE_IN, uRet);
        }

        /// <summary>The leader names an assistant, makes one a member again, or hands the lead over (and becomes a member).</summary>
        private void C2S_Group_Change_Member_Position_Request(Session s, C2S_Group_Change_Member_Position_Request msg)
        {
            GuildState kGuild = GuildOf(s);
            GuildMemberState kTarget = kGuild == null ? null : kGuild.GetMember(msg.uGuid);
            uint uRet = GUILD_OK;
            if (kGuild == null || kGuild.m_uLeaderId != s.m_kRole.m_uGuid)
            {
                uRet = GUILD_NO_RIGHT;
            }
            else if (kTarget == null || kTarget.m_uRoleId == s.m_kRole.m_uGuid
                || msg.uPosition < POST_LEADER || msg.uPosition > POST_NORMAL)
            {
                uRet = GUILD_ROLE_NOT_EXIST;
            }
            else
            {
                kTarget.m_uPost = msg.uPosition;
                if (msg.uPosition == POST_LEADER)
                {
                    kGuild.GetMember(s.m_kRole.m_uGuid).m_uPost = POST_NORMAL;
                    kGuild.m_uLeaderId = kTarget.m_uRoleId;
                }
            }
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_CHANGE_POST, uRet);
        }

        /// <summary>The leader or an assistant puts out an ordinary member.</summary>
        private void C2S_Group_Kick_Out_Member_Request(Session s, C2S_Group_Kick_Out_Member_Request msg)
        {
            GuildState kGuild = GuildOf(s);
            GuildMemberState kTarget = kGuild == null ? null : kGuild.GetMember(msg.uGuid);
            uint uRet = GUILD_OK;
            if (kGuild == null || kGuild.GetMember(s.m_kRole.m_uGuid).m_uPost == POST_NORMAL)
            {
                uRet = GUILD_NO_RIGHT;
            }
            else if (kTarget == null)
            {
                uRet = GUILD_ROLE_NOT_EXIST;
            }
            else if (kTarget.m_uPost != POST_NORMAL)
            {
                uRet = GUILD_NO_RIGHT;
            }
            else
            {
                kGuild.m_aMembers.Remove(kTarget);
                NotifyRole(msg.uGuid, kGuild.m_sName);
            }
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_KICK_MEMBER, uRet);
        }

        /// <summary>Upgrade (the fortune pays the level's cost), disband (the leader), leave (not the leader).</summary>
        private void C2S_Group_Normal_Opt_Request(Session s, C2S_Group_Normal_Opt_Request msg)
        {
            GuildState kGuild = GuildOf(s);
            GuildMemberState kSelf = kGuild == null ? null : kGuild.GetMember(s.m_kRole.m_uGuid);
            switch (msg.uTYPE)
            {
                case vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_UPGRADE:
                    {
                        uint uRet = GUILD_OK;
                        uint uCost = Rules().UpgradeCost(kGuild == null ? 0 : kGuild.m_uLevel);
                        if (kSelf == null || kSelf.m_uPost == POST_NORMAL)
                        {
                            uRet = GUILD_NO_RIGHT;
                        }
                        else if (!Rules().HasLevel(kGuild.m_uLevel + 1) || kGuild.m_uFortune < uCost)
                        {
                            uRet = GUILD_FAILURE;
                        }
                        else
                        {
                            kGuild.m_uFortune -= uCost;
                            kGuild.m_uLevel++;
                        }
                        SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_UPGRADE, uRet);
                        break;
                    }
                case vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUPMAGIC_UPGRADE:
                    {
                        // the guild's magic ghost: up to its guild level's MGLevel, the fortune pays its level's cost
                        uint uRet = GUILD_OK;
                        uint uCost = kGuild == null ? uint.MaxValue : Rules().MGUpgradeCost(kGuild.m_uMGLevel);
                        if (kSelf == null || kSelf.m_uPost == POST_NORMAL)
                        {
                            uRet = GUILD_NO_RIGHT;
                        }
                        else if (kGuild.m_uMGLevel >= Rules().MGMaxLevel(kGuild.m_uLevel) || kGuild.m_uFortune < uCost)
                        {
                            uRet = GUILD_FAILURE;
                        }
                        else
                        {
                            kGuild.m_uFortune -= uCost;
                            kGuild.m_uMGLevel++;
                        }
                        SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_UPGRADE_MAGICCARD, uRet);
                        break;
                    }
                case vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_DISBAND:
                    if (kSelf == null || kSelf.m_uPost != POST_LEADER)
                    {
                        SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_DISBAND, GUILD_NO_RIGHT);
                        break;
                    }
                    m_aGuilds.Remove(kGuild);
                    SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_DISBAND, GUILD_OK);
                    foreach (GuildMemberState kMember in kGuild.m_aMembers)
                    {
                        if (kMember != kSelf)
                        {
                            NotifyRole(kMember.m_uRoleId, kGuild.m_sName);
                        }
                    }
                    break;
                case vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_LEAVE:
                    if (kSelf == null)
                    {
                        SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_LEAVE, GUILD_NOT_EXIST);
                        break;
                    }
                    if (kSelf.m_uPost == POST_LEADER)
                    {
                        SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_LEAVE, GUILD_IS_LEADER);
                        break;
                    }
                    kGuild.m_aMembers.Remove(kSelf);
                    SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_LEAVE, GUILD_OK);
                    break;
            }
        }

        /// <summary>Once a day: the guild's fortune and the member's contribution grow by the table's amounts.</summary>
        private void C2S_Group_Pray_Request(Session s, C2S_Group_Pray_Request msg)
        {
            S2C_Group_Pray_Respond kResult = new S2C_Group_Pray_Respond();
            GuildState kGuild = GuildOf(s);
            GuildMemberState kSelf = kGuild == null ? null : kGuild.GetMember(s.m_kRole.m_uGuid);
            DateTimeOffset kNow = DateTimeOffset.UtcNow;
            if (kSelf == null || (kSelf.m_uLastPray != 0
                && DateTimeOffset.FromUnixTimeSeconds((long)kSelf.m_uLastPray).ToLocalTime().Date == kNow.ToLocalTime().Date))
            {
                kResult.uRetCode = GUILD_FAILURE;
                s.Send(kResult);
                return;
            }
            kSelf.m_uLastPray = (ulong)kNow.ToUnixTimeSeconds();
            kSelf.m_uHonor += Rules().m_uPrayContribute;
            kGuild.m_uFortune += Rules().m_uPrayTreasure;
            kGuild.m_aPrayers.Add(new KeyValuePair<string, ulong>(s.m_kRole.m_sName, kSelf.m_uLastPray));
            kResult.uRetCode = GUILD_OK;
            s.Send(kResult);
        }

        private void C2S_Group_Pray_List_Request(Session s, C2S_Group_Pray_List_Request msg)
        {
            S2C_Group_Pray_List_Respond kResult = new S2C_Group_Pray_List_Respond();
            GuildState kGuild = GuildOf(s);
            kResult.uRetCode = kGuild == null ? GUILD_NOT_EXIST : GUILD_OK;
            if (kGuild != null)
            {
                foreach (KeyValuePair<string, ulong> kPrayer in kGuild.m_aPrayers)
                {
                    S2C_Group_Pray_List_Respond.PrayInfo kInfo = new S2C_Group_Pray_List_Respond.PrayInfo();
                    kInfo.sName = kPrayer.Key;
                    kInfo.uTime = kPrayer.Value;
                    kResult.prayList.Add(kInfo);
                }
            }
            s.Send(kResult);
        }

        /// <summary>The leader or an assistant sets the notice; the other members online see it.</summary>
        private void C2S_Group_Change_Declare(Session s, C2S_Group_Change_Declare msg)
        {
            GuildState kGuild = GuildOf(s);
            if (kGuild == null || kGuild.GetMember(s.m_kRole.m_uGuid).m_uPost == POST_NORMAL)
            {
                SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_CHANGE_NOTICE, GUILD_NO_RIGHT);
                return;
            }
            kGuild.m_sDeclare = msg.sDeclare == null ? string.Empty : msg.sDeclare;
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_CHANGE_NOTICE, GUILD_OK);
            S2C_Group_Broadcast_Notice kNotice = new S2C_Group_Broadcast_Notice();
            kNotice.sNotice = kGuild.m_sDeclare;
            foreach (Session kOther in m_aSessions.ToArray())
            {
                if (kOther != s && kOther.m_kRole != null && kGuild.GetMember(kOther.m_kRole.m_uGuid) != null)
                {
                    kOther.Send(kNotice);
                }
            }
        }

        /// <summary>The boss's damage list: each member's harm since the boss opened, most first; the role's rank and harm
        /// (0: none); the name of the member whose harm finished it.</summary>
        private void C2S_GroupBoss_HarmInfo_Request(Session s, C2S_GroupBoss_HarmInfo_Request msg)
        {
            S2C_GroupBoss_HarmInfo_Respond kResult = new S2C_GroupBoss_HarmInfo_Respond();
            GuildState kGuild = GuildOf(s);
            kResult.uKillBossName = kGuild == null ? string.Empty : kGuild.m_sBossKiller;
            if (kGuild != null)
            {
                List<KeyValuePair<ulong, uint>> aRanked = BossHarmRanking(kGuild);
                for (int i = 0; i < aRanked.Count; i++)
                {
                    Role kRole = FindRole(aRanked[i].Key);
                    GroupBossHarmInfo kHarm = new GroupBossHarmInfo();
                    kHarm.sName = kRole == null ? string.Empty : kRole.m_sName;
                    kHarm.uHarm = aRanked[i].Value;
                    kResult.kHarmList.Add(kHarm);
                    if (aRanked[i].Key == s.m_kRole.m_uGuid)
                    {
                        kResult.uMyRank = (uint)i + 1;
                        kResult.uMyHarm = aRanked[i].Value;
                    }
                }
            }
            s.Send(kResult);
        }

        /// <summary>A member goes into the boss's dungeon while the boss is open and alive; once the client has the dungeon's
        /// world, the boss's remaining life (the client generates the boss with it).</summary>
        private void C2S_Enter_GroupBoss_Dungeon(Session s, C2S_Enter_GroupBoss_Dungeon msg)
        {
            GuildState kGuild = GuildOf(s);
            if (kGuild == null || !BossOpen(kGuild) || BossRemainHp(kGuild) == 0)
            {
                SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_NOT_STARTED, GUILD_OK);
                return;
            }
            EnterWorld(s, BOSS_DUNGEON_ID);
            S2C_Enter_GroupBoss_Dungeon_Respond kResult = new S2C_Enter_GroupBoss_Dungeon_Respond();
            kResult.uRemainHp = BossRemainHp(kGuild);
            s.Send(kResult);
        }

        /// <summary>The client's report of its harm to the boss at the fight's end (at most the boss's remaining life): added
        /// to the member's harm; the harm that ends the boss's life names its killer. The reply: no contribution (no table
        /// gives one) and the member's rank.</summary>
        private void C2S_Finish_GroupBoss_Dungeon(Session s, C2S_Finish_GroupBoss_Dungeon msg)
        {
            GuildState kGuild = GuildOf(s);
            if (kGuild == null || s.m_kWorld == null || s.m_kWorld.m_uId != BOSS_DUNGEON_ID || kGuild.m_uBossOpenTime == 0)
            {
                return;
            }
            uint uRemain = BossRemainHp(kGuild);
            uint uHarm = Math.Min(msg.uHarm, uRemain);
            uint uOld;
            kGuild.m_kBossHarms.TryGetValue(s.m_kRole.m_uGuid, out uOld);
            kGuild.m_kBossHarms[s.m_kRole.m_uGuid] = uOld + uHarm;
            kGuild.m_uBossHarm += uHarm;
            if (uRemain > 0 && uHarm == uRemain)
            {
                kGuild.m_sBossKiller = s.m_kRole.m_sName;
            }
            S2C_Finish_GroupBoss_Dungeon_Respond kResult = new S2C_Finish_GroupBoss_Dungeon_Respond();
            kResult.uRank = (uint)BossHarmRanking(kGuild).FindIndex(kOne => kOne.Key == s.m_kRole.m_uGuid) + 1;
            s.Send(kResult);
        }

        // the members' harm to the boss, most first
        private static List<KeyValuePair<ulong, uint>> BossHarmRanking(GuildState kGuild)
        {
            List<KeyValuePair<ulong, uint>> aRanked = new List<KeyValuePair<ulong, uint>>(kGuild.m_kBossHarms);
            aRanked.RemoveAll(kOne => kOne.Value == 0);
            aRanked.Sort((kA, kB) => kA.Value != kB.Value ? kB.Value.CompareTo(kA.Value) : kA.Key.CompareTo(kB.Key));
            return aRanked;
        }

        /// <summary>The boss's remaining life (a frame the client registers by this name, read as S2C_Enter_GroupBoss_Dungeon_Respond).</summary>
        private void C2S_Get_GroupBoss_RemainHp(Session s, C2S_Get_GroupBoss_RemainHp msg)
        {
            GuildState kGuild = GuildOf(s);
            S2C_Enter_GroupBoss_Dungeon_Respond kResult = new S2C_Enter_GroupBoss_Dungeon_Respond();
            kResult.uRemainHp = kGuild == null ? 0 : BossRemainHp(kGuild);
            s.Send("vallerel.S2C_Get_GroupBoss_RemainHp_Respond", NetFrame.Serialize(kResult));
        }

        /// <summary>The leader opens the boss of a guild of level 2 or more, for 30 minutes, with its full life.</summary>
        private void C2S_Open_GroupBoss_Request(Session s, C2S_Open_GroupBoss_Request msg)
        {
            GuildState kGuild = GuildOf(s);
            uint uRet = GUILD_OK;
            if (kGuild == null || kGuild.m_uLeaderId != s.m_kRole.m_uGuid)
            {
                uRet = GUILD_NO_RIGHT;
            }
            else if (kGuild.m_uLevel < 2 || BossOpen(kGuild))
            {
                uRet = GUILD_FAILURE;
            }
            else
            {
                kGuild.m_uBossOpenTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                kGuild.m_uBossHarm = 0;
                kGuild.m_kBossHarms.Clear();
                kGuild.m_sBossKiller = string.Empty;
            }
            SendOpt(s, S2C_Group_Opt_Respond.OPTYPE.OPTYPE_GROUPBOSS_OPEN, uRet);
        }

        private static bool BossOpen(GuildState kGuild)
        {
            return kGuild.m_uBossOpenTime != 0 && (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() < kGuild.m_uBossOpenTime + BOSS_OPEN_SECONDS;
        }

        private uint BossRemainHp(GuildState kGuild)
        {
            uint uHp = Rules().BossHp(BossLevel(kGuild));
            return uHp > kGuild.m_uBossHarm ? uHp - kGuild.m_uBossHarm : 0;
        }

        // the boss's level: the guild's level less one (a level-1 guild has none)
        private static uint BossLevel(GuildState kGuild)
        {
            return kGuild.m_uLevel > 1 ? kGuild.m_uLevel - 1 : 0;
        }

        private void SendOpt(Session s, S2C_Group_Opt_Respond.OPTYPE eType, uint uRetCode)
        {
            S2C_Group_Opt_Respond kResult = new S2C_Group_Opt_Respond();
            kResult.uTYPE = eType;
            kResult.uRetCode = uRetCode;
            s.Send(kResult);
        }

        /// <summary>A role whose guild changed (taken in, put out, disbanded) hears of it if it is online.</summary>
        private void NotifyRole(ulong uRoleId, string sGuildName)
        {
            foreach (Session kOther in m_aSessions.ToArray())
            {
                if (kOther.m_kRole != null && kOther.m_kRole.m_uGuid == uRoleId)
                {
                    S2C_GroupMember_OptResult_Notice kNotice = new S2C_GroupMember_OptResult_Notice();
                    kNotice.sNotice = sGuildName;
                    kOther.Send(kNotice);
                }
            }
        }

        private GuildState GuildOf(Session s)
        {
            return s.m_kRole == null ? null : m_aGuilds.Find(kGuild => kGuild.GetMember(s.m_kRole.m_uGuid) != null);
        }

        private List<GuildState> RankedGuilds()
        {
            List<GuildState> aRanked = new List<GuildState>(m_aGuilds);
            aRanked.Sort((kA, kB) => kA.m_uLevel != kB.m_uLevel ? kB.m_uLevel.CompareTo(kA.m_uLevel)
                : kA.m_uFortune != kB.m_uFortune ? kB.m_uFortune.CompareTo(kA.m_uFortune) : kA.m_uGuid.CompareTo(kB.m_uGuid));
            return aRanked;
        }

        private GroupInfo GroupInfo(GuildState kGuild)
        {
            GroupInfo kInfo = new GroupInfo();
            kInfo.uGuid = kGuild.m_uGuid;
            kInfo.sName = kGuild.m_sName;
            kInfo.uLevel = kGuild.m_uLevel;
            kInfo.uFortune = kGuild.m_uFortune;
            kInfo.sDeclare = kGuild.m_sDeclare;
            Role kLeader = FindRole(kGuild.m_uLeaderId);
            kInfo.sLeaderName = kLeader == null ? string.Empty : kLeader.m_sName;
            kInfo.uLeaderId = kGuild.m_uLeaderId;
            kInfo.uCurMemberCount = (uint)kGuild.m_aMembers.Count;
            kInfo.uRank = (uint)RankedGuilds().IndexOf(kGuild) + 1;
            kInfo.uMonsterLevel = kGuild.m_uMGLevel;
            kInfo.uGroupBossLevel = BossLevel(kGuild);
            kInfo.uGroupBossRemainHp = BossRemainHp(kGuild);
            kInfo.uGroupBossState = BossOpen(kGuild) ? vallerel.GroupInfo.GroupBossState.STATE_ING : vallerel.GroupInfo.GroupBossState.STATE_DEAD;
            kInfo.tOpenGroupBossTime = kGuild.m_uBossOpenTime;
            return kInfo;
        }

        private List<GropuMember> Members(List<GuildMemberState> aMembers)
        {
            List<GropuMember> aList = new List<GropuMember>();
            foreach (GuildMemberState kMember in aMembers)
            {
                Role kRole = FindRole(kMember.m_uRoleId);
                if (kRole == null)
                {
                    continue;
                }
                GropuMember kInfo = new GropuMember();
                kInfo.sName = kRole.m_sName;
                kInfo.uGuid = kRole.m_uGuid;
                kInfo.uTime = kMember.m_uTime;
                // uState: seconds offline (0: online), since the guild last saw the member online
                ulong uNow = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (m_aSessions.Exists(kOne => kOne.m_kRole == kRole && !kOne.p_bClosed))
                {
                    kMember.m_uLastSeen = uNow;
                    kInfo.uState = 0;
                }
                else
                {
                    kInfo.uState = Math.Max(1, uNow - Math.Min(uNow, Math.Max(kMember.m_uLastSeen, kMember.m_uTime)));
                }
                kInfo.uLevel = kRole.m_uLevel;
                kInfo.uPosition = kMember.m_uPost;
                kInfo.uOccupation = kRole.m_uSchool;
                kInfo.uAllHonor = kMember.m_uHonor;
                aList.Add(kInfo);
            }
            return aList;
        }

        private Role FindRole(ulong uRoleId)
        {
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                Role kRole = kAccount.GetRole(uRoleId);
                if (kRole != null)
                {
                    return kRole;
                }
            }
            return null;
        }

        private static GuildMemberState NewMember(ulong uRoleId, uint uPost)
        {
            GuildMemberState kMember = new GuildMemberState();
            kMember.m_uRoleId = uRoleId;
            kMember.m_uPost = uPost;
            kMember.m_uTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return kMember;
        }

        private GuildRules Rules()
        {
            if (m_kGuildRules == null)
            {
                m_kGuildRules = new GuildRules(m_kServer.m_kData.Load(GUILD_TABLE), m_kServer.m_kData.Load(BOSS_TABLE));
            }
            return m_kGuildRules;
        }

        private class GuildState
        {
            public ulong m_uGuid;
            public string m_sName;
            public uint m_uLevel = 1;
            public uint m_uFortune;
            public string m_sDeclare = string.Empty;
            public ulong m_uLeaderId;
            public uint m_uMGLevel = 1;                 // the guild's magic ghost
            public ulong m_uBossOpenTime;               // unix seconds; 0: never opened
            public uint m_uBossHarm;                    // the harm done to the boss since it opened
            public Dictionary<ulong, uint> m_kBossHarms = new Dictionary<ulong, uint>();    // role: its harm since the boss opened
            public string m_sBossKiller = string.Empty; // the member whose harm ended the boss's life
            public List<GuildMemberState> m_aMembers = new List<GuildMemberState>();
            public List<GuildMemberState> m_aApplicants = new List<GuildMemberState>();
            public List<KeyValuePair<string, ulong>> m_aPrayers = new List<KeyValuePair<string, ulong>>();    // name, time

            public GuildMemberState GetMember(ulong uRoleId)
            {
                return m_aMembers.Find(kMember => kMember.m_uRoleId == uRoleId);
            }

            public GuildMemberState GetApplicant(ulong uRoleId)
            {
                return m_aApplicants.Find(kMember => kMember.m_uRoleId == uRoleId);
            }
        }

        private class GuildMemberState
        {
            public ulong m_uRoleId;
            public uint m_uPost;
            public ulong m_uTime;                   // joined (an applicant: applied)
            public uint m_uHonor;                   // contribution
            public ulong m_uLastPray;               // unix seconds; 0: never
            public ulong m_uLastSeen;               // unix seconds the member was last seen online
        }

        /// <summary>GuildTables.zwres: GuildConfigs (CreateLevel, JionLevel, PrayTreasure, PrayContribute), GuildLevels and
        /// MGLevelConfig; GroupBossTable.zwres: each boss level's BossHp.</summary>
        private class GuildRules
        {
            public uint m_uCreateLevel;
            public uint m_uJoinLevel;
            public uint m_uPrayTreasure;
            public uint m_uPrayContribute;
            private readonly Dictionary<uint, KeyValuePair<uint, uint>> m_kLevels = new Dictionary<uint, KeyValuePair<uint, uint>>();   // level: cost, members
            private readonly Dictionary<uint, uint> m_kMGMaxLevels = new Dictionary<uint, uint>();      // guild level: its magic ghost's top level
            private readonly Dictionary<uint, uint> m_kMGCosts = new Dictionary<uint, uint>();          // magic ghost level: upgrade cost
            private readonly Dictionary<uint, uint> m_kBossHps = new Dictionary<uint, uint>();          // boss level: life

            public GuildRules(XmlDocument kTable, XmlDocument kBossTable)
            {
                if (kBossTable != null && kBossTable.DocumentElement["GroupBossLevelTable"] != null)
                {
                    foreach (XmlNode kNode in kBossTable.DocumentElement["GroupBossLevelTable"].ChildNodes)
                    {
                        XmlElement kLevel = kNode as XmlElement;
                        if (kLevel != null && kLevel["BossHp"] != null)
                        {
                            m_kBossHps[uint.Parse(kLevel.GetAttribute("Level"), CultureInfo.InvariantCulture)] = Number(kLevel["BossHp"]);
                        }
                    }
                }
                XmlElement kMGLevels = kTable == null ? null : kTable.DocumentElement["MGLevelConfig"];
                if (kMGLevels != null)
                {
                    foreach (XmlNode kNode in kMGLevels.ChildNodes)
                    {
                        XmlElement kLevel = kNode as XmlElement;
                        if (kLevel != null && kLevel.Name == "property")
                        {
                            m_kMGCosts[uint.Parse(kLevel.GetAttribute("Level"), CultureInfo.InvariantCulture)] =
                                uint.Parse(kLevel.GetAttribute("Treasure"), CultureInfo.InvariantCulture);
                        }
                    }
                }
                if (kTable == null)
                {
                    return;
                }
                XmlElement kConfigs = kTable.DocumentElement["GuildConfigs"];
                if (kConfigs != null)
                {
                    m_uCreateLevel = Number(kConfigs["CreateLevel"]);
                    m_uJoinLevel = Number(kConfigs["JionLevel"]);
                    m_uPrayTreasure = Number(kConfigs["PrayTreasure"]);
                    m_uPrayContribute = Number(kConfigs["PrayContribute"]);
                }
                XmlElement kLevels = kTable.DocumentElement["GuildLevels"];
                if (kLevels != null)
                {
                    foreach (XmlNode kNode in kLevels.ChildNodes)
                    {
                        XmlElement kLevel = kNode as XmlElement;
                        if (kLevel != null && kLevel.Name == "property")
                        {
                            m_kMGMaxLevels[uint.Parse(kLevel.GetAttribute("Level"), CultureInfo.InvariantCulture)] =
                                uint.Parse(kLevel.GetAttribute("MGLevel"), CultureInfo.InvariantCulture);
                            m_kLevels[uint.Parse(kLevel.GetAttribute("Level"), CultureInfo.InvariantCulture)] = new KeyValuePair<uint, uint>(
                                uint.Parse(kLevel.GetAttribute("Treasure"), CultureInfo.InvariantCulture),
                                uint.Parse(kLevel.GetAttribute("MemberCount"), CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            public bool HasLevel(uint uLevel)
            {
                return m_kLevels.ContainsKey(uLevel);
            }

            public uint UpgradeCost(uint uLevel)
            {
                KeyValuePair<uint, uint> kLevel;
                return m_kLevels.TryGetValue(uLevel, out kLevel) ? kLevel.Key : uint.MaxValue;
            }

            public uint MGMaxLevel(uint uGuildLevel)
            {
                uint uMax;
                return m_kMGMaxLevels.TryGetValue(uGuildLevel, out uMax) ? uMax : 0;
            }

            public uint MGUpgradeCost(uint uMGLevel)
            {
                uint uCost;
                return m_kMGCosts.TryGetValue(uMGLevel, out uCost) ? uCost : uint.MaxValue;
            }

            public uint BossHp(uint uBossLevel)
            {
                uint uHp;
                return m_kBossHps.TryGetValue(uBossLevel, out uHp) ? uHp : 0;
            }

            public uint MemberCount(uint uLevel)
            {
                KeyValuePair<uint, uint> kLevel;
                return m_kLevels.TryGetValue(uLevel, out kLevel) ? kLevel.Value : 0;
            }

            private static uint Number(XmlElement kElement)
            {
                return kElement == null ? 0 : uint.Parse(kElement.InnerText.Trim(), CultureInfo.InvariantCulture);
            }
        }
    }
}
