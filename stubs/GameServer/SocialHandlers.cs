// The game server's plain stand-in: friends, near players, mail and the ranking lists (jobs 10-12).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Friends are one-way (the adder's list) and are added only while the other player is on; near players are the
    /// others in the same scene; a new role gets the welcome mails, whose attachments go into its bag; a role's combat
    /// values (a friend's details, the ranking lists) are added up from what the server keeps for it as the client adds
    /// up its own.
    /// </summary>
    internal partial class ChannelServer
    {
        // FriendOper_Result
        private const uint FRIEND_SUCCESS = 0;
        private const uint FRIEND_FAILED = 1;
        private const uint FRIEND_NOT_ONLINE = 2;
        private const uint FRIEND_NOT_LIVE = 3;         // no such player
        private const uint FRIEND_IS_FRIEND = 4;
        private const uint FRIEND_COUNT_LIMIT = 5;
        private const int MAX_FRIENDS = 50;             // UIFriend's count label: n/50
        private const int RANKING_SIZE = 10;            // UIPaiHangBang shows ten rows
        private const string PLAYER_TABLE = "DataTable/DynamicProperties/players.zwres";
        private const string COMBAT_POWER_TABLE = "DataTable/GameLogic/Client/CombatPower.zwres";
        private const string RESONANCE_TABLE = "DataTable/GameLogic/Global/StoneResonanceMap.zwres";
        private const uint SKILL_CURSE = 5;             // SkillType.SKILL_Curse: adds to the values as a passive does
        private const uint SCHOOL_ALCHEMIST = 0x66;     // PlayerType.ALCHEMIST: its combat power counts magic attack

        private XmlDocument m_kPlayerTable;

        /// <summary>The new role's mails: a letter, and two with an item (items.zwres) to take, pills the bag's use gives experience for.</summary>
        private void SendWelcomeMails(Role kRole)
        {
            AddMail(kRole, "欢迎来到本服", "欢迎！这里是本机的游戏服务器替身。", 0, 0);
            AddMail(kRole, "新手礼包", "送上经验丹，请在附件中领取。", 110200101, 5);
            AddMail(kRole, "经验补给", "送上大经验丹，请在附件中领取。", 110200102, 2);
        }

        private void AddMail(Role kRole, string sTitle, string sContent, uint uItemId, uint uItemCount)
        {
            Mail_Info kMail = new Mail_Info();
            kMail.nMailID = m_kServer.NewGuid();
            kMail.sTitle = sTitle;
            kMail.sContent = sContent;
            kMail.nSendDataTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (ulong)kRole.m_aMails.Count;
            kMail.nItemID = uItemId;
            kMail.nItemCounts = uItemCount;
            kMail.eReadStatus = MailReadState.eMailState_Unread;
            kMail.eHasAttachment = uItemId == 0 ? IfHasAttachment.eIfHasAttachment_No : IfHasAttachment.eIfHasAttachment_Exist;
            kRole.m_aMails.Add(kMail);
            Session kOnline = FindRoleSession(kRole.m_uGuid);
            if (kOnline != null)
            {
                kOnline.Send("vallerel.S2C_New_Mail_Notify", new byte[0]);
            }
        }

        #region friends
        private void C2S_RequestFriendList(Session s, C2S_RequestFriendList msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_FriendList kList = new S2C_FriendList();
            foreach (ulong uFriendId in s.m_kRole.m_aFriends)
            {
                Role kFriend = FindRole(uFriendId);
                if (kFriend == null)
                {
                    continue;
                }
                FriendSimpleInfo kInfo = new FriendSimpleInfo();
                kInfo.friend_id = kFriend.m_uGuid;
                kInfo.friend_name = kFriend.m_sName;
                kInfo.level = kFriend.m_uLevel;
                kInfo.occupation = kFriend.m_uSchool;
                kInfo.party = string.Empty;
                kInfo.state = FindRoleSession(kFriend.m_uGuid) != null;
                kList.friend_simple_info.Add(kInfo);
            }
            s.Send(kList);
        }

        private void C2S_AddFriend(Session s, C2S_AddFriend msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_AddFriendResult kResult = new S2C_AddFriendResult();
            kResult.friend_name = msg.friend_name;
            Role kFriend = FindRole(msg.friend_name);
            if (kFriend == null)
            {
                kResult.result = FRIEND_NOT_LIVE;
            }
            else if (kFriend == s.m_kRole)
            {
                kResult.result = FRIEND_FAILED;
            }
            else if (s.m_kRole.m_aFriends.Contains(kFriend.m_uGuid))
            {
                kResult.result = FRIEND_IS_FRIEND;
            }
            else if (s.m_kRole.m_aFriends.Count >= MAX_FRIENDS)
            {
                kResult.result = FRIEND_COUNT_LIMIT;
            }
            else if (FindRoleSession(kFriend.m_uGuid) == null)
            {
                kResult.result = FRIEND_NOT_ONLINE;
            }
            else
            {
                s.m_kRole.m_aFriends.Add(kFriend.m_uGuid);
                kResult.result = FRIEND_SUCCESS;
            }
            s.Send(kResult);
        }

        private void C2S_DeleteFriend(Session s, C2S_DeleteFriend msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_DeleteFriendResult kResult = new S2C_DeleteFriendResult();
            kResult.result = s.m_kRole.m_aFriends.Remove(msg.friend_id) ? FRIEND_SUCCESS : FRIEND_FAILED;
            s.Send(kResult);
        }

        /// <summary>A player's details while it is on: its level, school and combat values.</summary>
        private void C2S_RequestFriendInfo(Session s, C2S_RequestFriendInfo msg)
        {
            S2C_FriendDetailInfo kResult = new S2C_FriendDetailInfo();
            Session kOther = FindRoleSession(msg.friend_id);
            kResult.friend_id = msg.friend_id;
            kResult.result = kOther != null;
            if (kOther != null)
            {
                Role kFriend = kOther.m_kRole;
                kResult.friend_detail_info = new FriendDetailInfo();
                kResult.friend_detail_info.level = kFriend.m_uLevel;
                kResult.friend_detail_info.occupation = kFriend.m_uSchool;
                kResult.friend_detail_info.physical_attack = CompoundValue(kFriend, "phyatk");
                kResult.friend_detail_info.magic_attack = CompoundValue(kFriend, "magatk");
                kResult.friend_detail_info.peerless_attack = CompoundValue(kFriend, "peeratk");
                kResult.friend_detail_info.erupt = CompoundValue(kFriend, "erupt");
                kResult.friend_detail_info.shield = CompoundValue(kFriend, "shield");
                kResult.friend_detail_info.physical_defend = CompoundValue(kFriend, "phydef");
                kResult.friend_detail_info.magic_defend = CompoundValue(kFriend, "magdef");
                kResult.friend_detail_info.peerless_defend = CompoundValue(kFriend, "peerdef");
                kResult.friend_detail_info.penetration = CompoundValue(kFriend, "penetration");
                kResult.friend_detail_info.tenacity = CompoundValue(kFriend, "tenacity");
                kResult.friend_detail_info.hit = CompoundValue(kFriend, "hit");
                kResult.friend_detail_info.jouk = CompoundValue(kFriend, "jouk");
            }
            s.Send(kResult);
        }

        /// <summary>
        /// A role's value as ZWPlayerData.GetCompoundAttribute adds it up: its own value; from the god's open level its
        /// god value and the god's pages (7, 14); its mental value ("men"); its worn pages (5, 11) with their baptized
        /// holes, then a worn magic ghost's percent of the sum; then its passive and curse skills. AttributeCompoundParamMap
        /// is empty, so no value depends on another (GetFinalCompoundAttribute adds nothing).
        /// </summary>
        private float CompoundValue(Role kRole, string sName)
        {
            float fValue = KeptValue(kRole, sName);
            if (kRole.m_uLevel >= GodOpenLevel())
            {
                fValue += KeptValue(kRole, "god" + sName) + PagesValue(kRole, sName, PAGE_DEMON_WORN, 14);
            }
            fValue += KeptValue(kRole, "men" + sName) + PagesValue(kRole, sName, PAGE_WORN, 11);
            BagItem kGhost = WornMagicGhost(kRole);
            if (kGhost != null)
            {
                fValue += ItemFloat(kGhost, "mgskill" + sName) * fValue / 100f;
            }
            foreach (RoleSkill kSkill in kRole.m_aSkills)
            {
                XmlElement kRow = SkillRow(kSkill.m_uId);
                if (SkillValue(kRow, "skilltype") == SKILL_PASSIVE || SkillValue(kRow, "skilltype") == SKILL_CURSE)
                {
                    fValue += SkillValue(kRow, sName);
                }
            }
            return fValue;
        }

        /// <summary>A role's attribute as the client holds it: what the server sends of it (PlayerValue), else its school's players.zwres row's.</summary>
        internal float KeptValue(Role kRole, string sName)
        {
            foreach (KeyValuePair<string, object> kPair in PlayerValue.RoleAttributes(kRole))
            {
                if (kPair.Key == sName)
                {
                    return Convert.ToSingle(kPair.Value, CultureInfo.InvariantCulture);
                }
            }
            m_kPlayerTable = m_kPlayerTable ?? m_kServer.m_kData.Load(PLAYER_TABLE);
            XmlElement kRow = m_kPlayerTable == null ? null : (XmlElement)m_kPlayerTable.DocumentElement.SelectSingleNode(
                "player[@id='" + kRole.m_uSchool + "']/property[@name='" + sName + "']");
            return kRow == null ? 0 : float.Parse(kRow.GetAttribute("value"), CultureInfo.InvariantCulture);
        }

        /// <summary>KitBag.AddPageCompoundAttribute: each item's value on the pages and its baptized holes' (Item.GetRefiningCompoundAttribute).</summary>
        private float PagesValue(Role kRole, string sName, params uint[] aPages)
        {
            float fValue = 0;
            foreach (BagItem kItem in kRole.m_aBag.FindAll(kOne => Array.IndexOf(aPages, kOne.m_uPage) >= 0))
            {
                fValue += ItemFloat(kItem, sName);
                for (int i = 1; i < 4; i++)
                {
                    object kHole;
                    string[] aHole = kItem.m_kAttributes.TryGetValue("baptizehole" + i, out kHole) ? Convert.ToString(kHole, CultureInfo.InvariantCulture).Split(',') : new string[0];
                    fValue += aHole.Length > 1 && aHole[0] == sName ? float.Parse(aHole[1], CultureInfo.InvariantCulture) : 0;
                }
            }
            return fValue;
        }

        /// <summary>An item's value: its own (the server's), else its template's; 0 for none.</summary>
        private float ItemFloat(BagItem kItem, string sName)
        {
            object kValue;
            string sValue;
            float fValue;
            sValue = kItem.m_kAttributes.TryGetValue(sName, out kValue) ? Convert.ToString(kValue, CultureInfo.InvariantCulture) : null;
            if (sValue == null && !ItemTable(kItem.m_uItemId).TryGetValue(sName, out sValue))
            {
                return 0;
            }
            return float.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : 0;
        }

        private uint GodOpenLevel()
        {
            XmlDocument kTable = LoadTownTable(OPEN_LEVEL_TABLE);
            XmlElement kRow = kTable == null ? null : kTable.SelectSingleNode("//System[@Name='YuanShenOpenInfo']") as XmlElement;
            return kRow == null ? uint.MaxValue : ParseUInt(kRow.GetAttribute("OpenLevel"));
        }

        private void C2S_NearPlayer(Session s, C2S_NearPlayer msg)
        {
            S2C_NearPlayer kResult = new S2C_NearPlayer();
            if (s.m_kWorld != null)
            {
                foreach (Session kOther in Neighbours(s))
                {
                    NearPlayer kNear = new NearPlayer();
                    kNear.guid = kOther.m_kRole.m_uGuid;
                    kNear.name = kOther.m_kRole.m_sName;
                    kNear.level = kOther.m_kRole.m_uLevel;
                    kNear.schooltype = kOther.m_kRole.m_uSchool;
                    kResult.NearPlayerList.Add(kNear);
                }
            }
            s.Send(kResult);
        }
        #endregion

        #region mail
        private void C2S_Get_Mail_List_Request(Session s, C2S_Get_Mail_List_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_Get_Mail_List_Respond kResult = new S2C_Get_Mail_List_Respond();
            kResult.mailList.AddRange(s.m_kRole.m_aMails);
            s.Send(kResult);
        }

        private void C2S_Read_Mail_Request(Session s, C2S_Read_Mail_Request msg)
        {
            Mail_Info kMail = s.m_kRole == null ? null : s.m_kRole.m_aMails.Find(kOne => kOne.nMailID == msg.nMailI);
            if (kMail != null)
            {
                kMail.eReadStatus = MailReadState.eMailState_Read;
            }
        }

        /// <summary>All the named mails go, or none: an unknown mail or one with an attachment still to take fails.</summary>
        private void C2S_Delete_Mail_Request(Session s, C2S_Delete_Mail_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_Delete_Mail_Respond kResult = new S2C_Delete_Mail_Respond();
            List<Mail_Info> aMails = FindMails(s.m_kRole, msg.nMailIDList);
            if (aMails == null || aMails.Exists(kMail => kMail.eHasAttachment == IfHasAttachment.eIfHasAttachment_Exist))
            {
                kResult.uRetCode = RESULT_FAILURE;
                s.Send(kResult);
                return;
            }
            foreach (Mail_Info kMail in aMails)
            {
                s.m_kRole.m_aMails.Remove(kMail);
                kResult.mailIDList.Add(kMail.nMailID);
            }
            kResult.uRetCode = RESULT_SUCCESS;
            s.Send(kResult);
        }

        /// <summary>The attachments go into the bag (S2C_SyncPlayerInfo adds them on the client), then the reply.</summary>
        private void C2S_Get_Mail_Attach_Request(Session s, C2S_Get_Mail_Attach_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            S2C_Get_Mail_Attach_Respond kResult = new S2C_Get_Mail_Attach_Respond();
            List<Mail_Info> aMails = FindMails(s.m_kRole, msg.nMailIDList);
            if (aMails == null || aMails.Exists(kMail => kMail.eHasAttachment != IfHasAttachment.eIfHasAttachment_Exist))
            {
                kResult.uRetCode = RESULT_FAILURE;
                s.Send(kResult);
                return;
            }
            List<BagItem> aNewItems = new List<BagItem>();
            foreach (Mail_Info kMail in aMails)
            {
                BagItem kItem = new BagItem();
                kItem.m_uItemId = kMail.nItemID;
                kItem.m_uGuid = m_kServer.NewGuid();
                kItem.m_uCount = kMail.nItemCounts;
                s.m_kRole.m_aBag.Add(kItem);
                aNewItems.Add(kItem);
                kMail.eReadStatus = MailReadState.eMailState_Read;
                kMail.eHasAttachment = IfHasAttachment.eIfHasAttachment_Get;
                kResult.mailIDList.Add(kMail.nMailID);
            }
            S2C_SyncPlayerInfo kSync = new S2C_SyncPlayerInfo();
            kSync.playerinfo = NewItemsInfo(aNewItems);
            s.Send(kSync);
            kResult.uRetCode = RESULT_SUCCESS;
            s.Send(kResult);
        }

        private static List<Mail_Info> FindMails(Role kRole, List<ulong> aMailIds)
        {
            List<Mail_Info> aMails = new List<Mail_Info>();
            foreach (ulong uMailId in aMailIds)
            {
                Mail_Info kMail = kRole.m_aMails.Find(kOne => kOne.nMailID == uMailId);
                if (kMail == null)
                {
                    return null;
                }
                aMails.Add(kMail);
            }
            return aMails.Count == 0 ? null : aMails;
        }

        /// <summary>PlayerData.SyncData: no attribute change, the new items (no page), no skills, no daily tasks.</summary>
        private byte[] NewItemsInfo(List<BagItem> aItems)
        {
            MemoryArchive kArchive = new MemoryArchive();
            kArchive.SetUInt(0);
            kArchive.SetUInt(0);
            kArchive.SetUInt((uint)aItems.Count);
            foreach (BagItem kItem in aItems)
            {
                kArchive.SetByte(ITEM_ADD);
                kArchive.SetUInt(kItem.m_uItemId);
                kArchive.SetULong(kItem.m_uGuid);
                List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
                aAttributes.Add(new KeyValuePair<string, object>("itemcurcount", kItem.m_uCount));
                PlayerValue.WriteAttributes(kArchive, m_kServer.m_kData, aAttributes);
            }
            kArchive.SetUInt(0);
            kArchive.SetUInt(0);
            return kArchive.ToArray();
        }
        #endregion

        #region ranking
        /// <summary>The ten roles of every account highest in the list's value, and the asker's place (0: not among them).</summary>
        private void C2S_Refresh_RankingList_Request(Session s, C2S_Refresh_RankingList_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            List<Role> aRoles = new List<Role>();
            Dictionary<Role, uint> kValues = new Dictionary<Role, uint>();
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                aRoles.AddRange(kAccount.m_aRoles);
                kAccount.m_aRoles.ForEach(kRole => kValues[kRole] = RankingValue(kRole, msg.uRankingID));
            }
            aRoles.Sort((kA, kB) => kValues[kA] != kValues[kB] ? kValues[kB].CompareTo(kValues[kA]) : kA.m_uGuid.CompareTo(kB.m_uGuid));
            S2C_Refresh_RankingList_Respond kResult = new S2C_Refresh_RankingList_Respond();
            kResult.uRequesterID = msg.uRequesterID;
            kResult.uRetCode = RESULT_SUCCESS;
            kResult.uRankingID = msg.uRankingID;
            for (int i = 0; i < aRoles.Count && i < RANKING_SIZE; i++)
            {
                RankingRole kRanked = new RankingRole();
                kRanked.uNumber = (uint)(i + 1);
                kRanked.sRoleName = aRoles[i].m_sName;
                kRanked.uRankingProp = kValues[aRoles[i]];
                kRanked.uSchoolType = aRoles[i].m_uSchool;
                kResult.RankingRoles.Add(kRanked);
                if (aRoles[i] == s.m_kRole)
                {
                    kResult.uNumber = (uint)(i + 1);
                }
            }
            s.Send(kResult);
        }

        /// <summary>The value a list ranks by, as UIPaiHangBang.GetSelfAttribute shows the role's own.</summary>
        private uint RankingValue(Role kRole, RankingType eKind)
        {
            switch (eKind)
            {
                case RankingType.RANK_COMBATPOWER:
                    return CombatPower(kRole);
                case RankingType.RANK_FAME:
                    return (uint)KeptValue(kRole, "titleexp");
                case RankingType.RANK_ATTACK:
                    return FloorSum(kRole, "phyatk", "peeratk", "magatk");
                case RankingType.RANK_DEFENCE:
                    return FloorSum(kRole, "phydef", "peerdef", "magdef");
                case RankingType.RANK_HPMAX:
                    return FloorSum(kRole, "hpmax");
                case RankingType.RANK_GOD:
                    return kRole.m_uLevel >= GodOpenLevel() ? FloorSum(kRole, "godpeerless", "godstrength", "godintellect") : 0;
                default:
                    return kRole.m_uLevel;
            }
        }

        private uint FloorSum(Role kRole, params string[] aNames)
        {
            double dSum = 0;
            foreach (string sName in aNames)
            {
                dSum += Math.Floor(CompoundValue(kRole, sName));
            }
            return (uint)dSum;
        }

        /// <summary>CombatPowerSystemMgr.ComputePlayerCombatPower for a role.</summary>
        private uint CombatPower(Role kRole)
        {
            float fAtk = CompoundValue(kRole, kRole.m_uSchool == SCHOOL_ALCHEMIST ? "magatk" : "phyatk");
            float fPeerDef = CompoundValue(kRole, "peerdef");
            float fSkillPower = 0f;
            foreach (RoleSkill kSkill in kRole.m_aSkills.FindAll(kOne => kOne.m_uPos > 0))
            {
                XmlElement kRow = SkillRow(kSkill.m_uId);
                fSkillPower += kSkill.m_uLevel * (SkillValue(kRow, "skillpeeratk_per") / 100f) * SkillValue(kRow, "skillcd") * SkillValue(kRow, "attacknumber");
            }
            XmlDocument kResonance = m_kServer.m_kData.Load(RESONANCE_TABLE);
            float fResonance = 0f;
            foreach (string sLevel in new string[] { "roleresonancelevel", "huamoresonancelevel" })
            {
                XmlElement kRow = kResonance == null ? null : kResonance.SelectSingleNode("//AddHarmValueTable/Resonance[@nLevel='" + KeptValue(kRole, sLevel) + "']") as XmlElement;
                fResonance += kRow == null ? 0f : float.Parse(kRow.GetAttribute("AddCoefficient"), CultureInfo.InvariantCulture);
            }
            XmlDocument kTable = m_kServer.m_kData.Load(COMBAT_POWER_TABLE);
            XmlElement kGroup = kTable == null ? null : kTable.SelectSingleNode("//Group") as XmlElement;
            uint uCoefficient = kGroup == null ? 0 : ParseUInt(kGroup.GetAttribute("CombatPowerCoefficient"));
            float fCombatPower = (CompoundValue(kRole, "hpmax") / 6f + fAtk / 2f + (fPeerDef + CompoundValue(kRole, "phydef")) * 3f / 4f
                + CompoundValue(kRole, "peeratk") + CompoundValue(kRole, "magdef") + fPeerDef / 3f
                + (CompoundValue(kRole, "erupt") + CompoundValue(kRole, "penetration") + CompoundValue(kRole, "hit") + CompoundValue(kRole, "jouk")) / 1.66f
                + (CompoundValue(kRole, "tenacity") + CompoundValue(kRole, "shield")) / 3.66f + fResonance * 1417f + fSkillPower) * uCoefficient;
            return (uint)Math.Floor((double)fCombatPower);
        }
        #endregion

        internal bool IsInSameScene(ulong uRoleId, ulong uOtherRoleId)
        {
            Session kSession = FindRoleSession(uRoleId);
            Session kOther = FindRoleSession(uOtherRoleId);
            return kSession != null && kOther != null && kSession.m_kWorld != null && kSession.m_kWorld == kOther.m_kWorld
                && kSession.m_nSceneId == kOther.m_nSceneId;
        }

        /// <summary>The connection a role is logged in on (null: the role is not on).</summary>
        private Session FindRoleSession(ulong uRoleId)
        {
            return m_aSessions.Find(kSession => kSession.m_kRole != null && kSession.m_kRole.m_uGuid == uRoleId && !kSession.p_bClosed);
        }

        internal Role FindRole(string sName)
        {
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                Role kRole = kAccount.m_aRoles.Find(kOne => kOne.m_sName == sName);
                if (kRole != null)
                {
                    return kRole;
                }
            }
            return null;
        }
    }
}
