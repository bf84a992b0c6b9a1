// The game server's plain stand-in: friends, near players, mail and the ranking lists (jobs 10-12).
using System;
using System.Collections.Generic;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Friends are one-way (the adder's list) and are added only while the other player is on; near players are the
    /// others in the same scene; a new role gets the welcome mails, whose attachments go into its bag; the stand-in
    /// keeps no combat values, so every ranking list ranks the roles by level.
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

        /// <summary>The new role's mails: a letter, and two with an item (items.zwres) to take.</summary>
        private void SendWelcomeMails(Role kRole)
        {
            AddMail(kRole, "欢迎来到本服", "欢迎！这里是本机的游戏服务器替身。", 0, 0);
            AddMail(kRole, "新手礼包", "送上回春丹，请在附件中领取。", 30001, 5);
            AddMail(kRole, "体力补给", "送上体力丹，请在附件中领取。", 30002, 2);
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

        /// <summary>A player's details while it is on: its level and school (the stand-in computes no combat values).</summary>
        private void C2S_RequestFriendInfo(Session s, C2S_RequestFriendInfo msg)
        {
            S2C_FriendDetailInfo kResult = new S2C_FriendDetailInfo();
            Session kOther = FindRoleSession(msg.friend_id);
            kResult.friend_id = msg.friend_id;
            kResult.result = kOther != null;
            if (kOther != null)
            {
                kResult.friend_detail_info = new FriendDetailInfo();
                kResult.friend_detail_info.level = kOther.m_kRole.m_uLevel;
                kResult.friend_detail_info.occupation = kOther.m_kRole.m_uSchool;
            }
            s.Send(kResult);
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
        /// <summary>The ten highest roles of every account, and the asker's place (0: not among them).</summary>
        private void C2S_Refresh_RankingList_Request(Session s, C2S_Refresh_RankingList_Request msg)
        {
            if (s.m_kRole == null)
            {
                return;
            }
            List<Role> aRoles = new List<Role>();
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                aRoles.AddRange(kAccount.m_aRoles);
            }
            aRoles.Sort((kA, kB) => kA.m_uLevel != kB.m_uLevel ? kB.m_uLevel.CompareTo(kA.m_uLevel) : kA.m_uGuid.CompareTo(kB.m_uGuid));
            S2C_Refresh_RankingList_Respond kResult = new S2C_Refresh_RankingList_Respond();
            kResult.uRequesterID = msg.uRequesterID;
            kResult.uRetCode = RESULT_SUCCESS;
            kResult.uRankingID = msg.uRankingID;
            for (int i = 0; i < aRoles.Count && i < RANKING_SIZE; i++)
            {
                RankingRole kRanked = new RankingRole();
                kRanked.uNumber = (uint)(i + 1);
                kRanked.sRoleName = aRoles[i].m_sName;
                kRanked.uRankingProp = aRoles[i].m_uLevel;
                kRanked.uSchoolType = aRoles[i].m_uSchool;
                kResult.RankingRoles.Add(kRanked);
                if (aRoles[i] == s.m_kRole)
                {
                    kResult.uNumber = (uint)(i + 1);
                }
            }
            s.Send(kResult);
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
