// The game server's plain stand-in: the game server (a channel), no combat and no world simulation.
using System;
using System.Collections.Generic;
using System.Globalization;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Account login with the login server's cookie, role list, create, delete and login, the world and scene the
    /// client builds, the other players in town, heartbeat, return to role choice, and the kick when the same account
    /// logs in again.
    /// </summary>
    internal partial class ChannelServer : MessageServer
    {
        private const uint TOWN_ID = 10001;                 // GlobalVars.TOWN_ID
        private const uint KICK_RELOGIN = 2;                // KickReason.KR_RELOGIN
        private const uint RESULT_SUCCESS = 0;
        private const uint RESULT_FAILURE = 1;              // account login: bad cookie; role delete: no such role
        private const uint RESULT_NAME_EXISTS = 1;          // role create: ROLENAME_EXISTED
        private const uint RESULT_BAD_ROLE = 2;             // role create: empty name or unknown school
        private const uint FIRST_SCHOOL = 0x65;             // PlayerType.FENCER ... ASSASSIN
        private const uint LAST_SCHOOL = 0x67;

        public ChannelServer(GameServer kServer)
            : base(kServer, "game")
        {
        }

        /// <summary>Clients past the account login.</summary>
        internal uint p_uPlayerCount
        {
            get { return (uint)m_aSessions.FindAll(kSession => kSession.m_kAccount != null).Count; }
        }

        protected override void OnConnect(Session s)
        {
            s.Send(new S2C_CtrlNewConnectResult());
        }

        protected override void OnDisconnect(Session s)
        {
            LeaveWorld(s);
        }

        /// <summary>The account and the cookie its login gave; another connection of the account is kicked.</summary>
        private void C2S_CtrlAccountLogin(Session s, C2S_CtrlAccountLogin msg)
        {
            S2C_CtrlAccountLoginResult kResult = new S2C_CtrlAccountLoginResult();
            Account kAccount = m_kServer.GetAccount(msg.AccountName);
            if (kAccount == null || kAccount.m_uCookie == 0 || kAccount.m_uCookie != msg.CookieID)
            {
                kResult.uRetCode = RESULT_FAILURE;
                s.Send(kResult);
                return;
            }
            foreach (Session kOther in m_aSessions.ToArray())
            {
                if (kOther != s && kOther.m_kAccount == kAccount)
                {
                    S2C_CtrlKickedNotify kKick = new S2C_CtrlKickedNotify();
                    kKick.uReason = KICK_RELOGIN;
                    kOther.Send(kKick);
                    LeaveWorld(kOther);
                    kOther.m_kAccount = null;
                    kOther.Close();
                }
            }
            s.m_kAccount = kAccount;
            kResult.uRetCode = RESULT_SUCCESS;
            kResult.RoleList.AddRange(kAccount.GetRoleInfos());
            kResult.sChatServerIP = GameServer.HOST;
            kResult.uChatServerPort = (uint)m_kServer.p_nChatPort;
            s.Send(kResult);
        }

        /// <summary>A new role; the client then waits in role login, so the new role is logged in at once.</summary>
        private void C2S_CtrlRoleCreate(Session s, C2S_CtrlRoleCreate msg)
        {
            if (s.m_kAccount == null)
            {
                return;
            }
            S2C_CtrlRoleCreateResult kResult = new S2C_CtrlRoleCreateResult();
            string sName = msg.strRoleName == null ? string.Empty : msg.strRoleName.Trim();
            if (sName.Length == 0 || msg.uOccupation < FIRST_SCHOOL || msg.uOccupation > LAST_SCHOOL)
            {
                kResult.uRetCode = RESULT_BAD_ROLE;
                s.Send(kResult);
                return;
            }
            foreach (Account kAccount in m_kServer.m_kAccounts.Values)
            {
                if (kAccount.m_aRoles.Exists(kRole => kRole.m_sName == sName))
                {
                    kResult.uRetCode = RESULT_NAME_EXISTS;
                    s.Send(kResult);
                    return;
                }
            }
            Role kNewRole = new Role();
            kNewRole.m_uGuid = m_kServer.NewGuid();
            kNewRole.m_sName = sName;
            kNewRole.m_uSchool = msg.uOccupation;
            kNewRole.m_uLevel = m_kServer.p_uNewRoleLevel;
            if (m_kServer.p_uNewRoleTitle > 0)
            {
                kNewRole.m_kValues["titlelv"] = m_kServer.p_uNewRoleTitle;
                kNewRole.m_kValues["ImmortalTreeLevel"] = 1u;   // the tree opens at title level 1, at its level 1
            }
            Tree(kNewRole).m_uFreeCount = m_kServer.p_uNewRolePlunders;
            GiveFirstItems(kNewRole);
            s.m_kAccount.m_aRoles.Add(kNewRole);
            SendWelcomeMails(kNewRole);
            GiveFirstMagicGhosts(kNewRole);
            kResult.uRetCode = RESULT_SUCCESS;
            kResult.uRoleID = kNewRole.m_uGuid;
            s.Send(kResult);
            RoleLogin(s, kNewRole);
        }

        private void C2S_CtrlRoleDelete(Session s, C2S_CtrlRoleDelete msg)
        {
            if (s.m_kAccount == null)
            {
                return;
            }
            Role kRole = s.m_kAccount.GetRole(msg.uRoleID);
            S2C_CtrlRoleDeleteResult kResult = new S2C_CtrlRoleDeleteResult();
            kResult.uRetCode = kRole != null && s.m_kAccount.m_aRoles.Remove(kRole) ? RESULT_SUCCESS : RESULT_FAILURE;
            s.Send(kResult);
        }

        private void C2S_CtrlRoleLogin(Session s, C2S_CtrlRoleLogin msg)
        {
            Role kRole = s.m_kAccount == null ? null : s.m_kAccount.GetRole(msg.uRoleID);
            if (kRole == null || msg.cookieID != s.m_kAccount.m_uCookie)
            {
                Console.Error.WriteLine("GameServer game: role login refused (role " + msg.uRoleID + ")");
                return;
            }
            RoleLogin(s, kRole);
        }

        private void C2S_HeartBeat(Session s, C2S_HeartBeat msg)
        {
            s.Send("vallerel.S2C_HeartBeatResult", new byte[0]);
        }

        private void C2S_ChangeWorld(Session s, C2S_ChangeWorld msg)
        {
            if (s.m_kRole != null)
            {
                EnterWorld(s, msg.uWorldID);
            }
        }

        private void C2S_EnterTown(Session s, C2S_EnterTown msg)
        {
            if (s.m_kRole != null)
            {
                EnterWorld(s, TOWN_ID);
            }
        }

        /// <summary>The client finished the scene: in town it gets the players there, and they get it.</summary>
        private void C2S_ClientSceneReady(Session s, C2S_ClientSceneReady msg)
        {
            if (s.m_kWorld == null || s.m_bSceneReady)
            {
                return;
            }
            s.m_bSceneReady = true;
            if (!s.m_kWorld.p_bTown)
            {
                SendArenaOpponent(s);
                return;
            }
            S2C_SyncOtherPlayer kOthers = new S2C_SyncOtherPlayer();
            S2C_SyncOtherPlayer kSelf = new S2C_SyncOtherPlayer();
            kSelf.PlayerOtherInfoList.Add(OtherInfo(s));
            foreach (Session kOther in Neighbours(s))
            {
                kOthers.PlayerOtherInfoList.Add(OtherInfo(kOther));
                kOther.Send(kSelf);
            }
            s.Send(kOthers);
        }

        private void C2S_PlayerPlace(Session s, C2S_PlayerPlace msg)
        {
            s.m_fX = msg.x;
            s.m_fZ = msg.z;
            if (s.m_kWorld == null || !s.m_bSceneReady || !s.m_kWorld.p_bTown)
            {
                return;
            }
            S2C_SyncOtherPlayerPlace kPlace = new S2C_SyncOtherPlayerPlace();
            kPlace.player_id = s.m_uEntityId;
            kPlace.x = msg.x;
            kPlace.z = msg.z;
            foreach (Session kOther in Neighbours(s))
            {
                kOther.Send(kPlace);
            }
        }

        private void C2S_ReturnSelectRoleState(Session s, C2S_ReturnSelectRoleState msg)
        {
            if (s.m_kAccount == null)
            {
                return;
            }
            LeaveWorld(s);
            s.m_kRole = null;
            S2C_ReturnSelectRoleStateResult kResult = new S2C_ReturnSelectRoleStateResult();
            kResult.uRetCode = RESULT_SUCCESS;
            kResult.RoleList.AddRange(s.m_kAccount.GetRoleInfos());
            s.Send(kResult);
        }

        /// <summary>The self player's data, the server time, then the town (RoleLoginingHandleMessage, then CGameHandleMessage).</summary>
        private void RoleLogin(Session s, Role kRole)
        {
            LeaveWorld(s);
            s.m_kRole = kRole;
            GiveOpenSkills(kRole, true);
            WearFirstDemonCard(kRole);
            S2C_PlayerLoginGameResult kResult = new S2C_PlayerLoginGameResult();
            kResult.result = S2C_PlayerLoginGameResult.Type.SUCCESS;
            kResult.cookie_id = s.m_kAccount.m_uCookie;
            kResult.self_player_value = new S2C_PlayerValue();
            kResult.self_player_value.player_value = PlayerValue.Write(m_kServer.m_kData, kRole, kArchive => WriteRoleTasks(kArchive, kRole));
            kResult.self_player_value.player_type = kRole.m_uSchool;
            kResult.self_player_value.player_guid = kRole.m_uGuid;
            s.Send(kResult);
            S2C_SyncSrDataTime kTime = new S2C_SyncSrDataTime();
            // whole seconds rounded up: the client's clock (the local time plus this offset) never lags the server's, so a
            // timed state it reckons from a server stamp (Sleepy Dudu's hunt) is never seen as not begun yet
            kTime.lSrDataTime = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 999) / 1000;
            s.Send(kTime);
            s.Send(new S2C_SyncGameInfo());
            SendActivitySwitch(s);
            EnterWorld(s, TOWN_ID);
        }

        /// <summary>
        /// The world (S2C_GameWorldValue: the client generates it), its first scene with an entity id for each entity
        /// the scene file places (S2C_TeleportToScene), and S2C_ServerSceneReady.
        /// </summary>
        private void EnterWorld(Session s, uint uWorldId)
        {
            WorldInfo kWorld = m_kServer.m_kData.GetWorld(uWorldId);
            if (kWorld == null)
            {
                Console.Error.WriteLine("GameServer game: GlobalTable has no world " + uWorldId);
                return;
            }
            LeaveWorld(s);
            s.m_kWorld = kWorld;
            s.m_nSceneId = kWorld.m_nBeginSceneId;
            s.m_fX = kWorld.m_fBeginX;
            s.m_fZ = kWorld.m_fBeginZ;
            s.m_uEntityId = m_kServer.NewEntityId();
            S2C_GameWorldValue kWorldValue = new S2C_GameWorldValue();
            kWorldValue.world_id = kWorld.m_uId;
            kWorldValue.self_player_id = s.m_uEntityId;
            s.Send(kWorldValue);
            S2C_TeleportToScene kTeleport = new S2C_TeleportToScene();
            kTeleport.scene_id = (uint)s.m_nSceneId;
            kTeleport.self_player_x = s.m_fX;
            kTeleport.self_player_z = s.m_fZ;
            kTeleport.scene_value = SceneValue(kWorld, s.m_nSceneId);
            s.Send(kTeleport);
            s.Send("vallerel.S2C_ServerSceneReady", new byte[0]);
        }

        /// <summary>Out of its world: the players who saw it there are told it left.</summary>
        private void LeaveWorld(Session s)
        {
            if (s.m_kWorld != null && s.m_bSceneReady && s.m_kWorld.p_bTown)
            {
                S2C_OtherPlayerLeaveScene kLeave = new S2C_OtherPlayerLeaveScene();
                kLeave.player_id = s.m_uEntityId;
                foreach (Session kOther in Neighbours(s))
                {
                    kOther.Send(kLeave);
                }
            }
            s.m_kWorld = null;
            s.m_bSceneReady = false;
        }

        /// <summary>The other ready players in the same world and scene.</summary>
        private List<Session> Neighbours(Session s)
        {
            return m_aSessions.FindAll(kOther => kOther != s && kOther.m_bSceneReady && kOther.m_kWorld == s.m_kWorld
                && kOther.m_nSceneId == s.m_nSceneId && !kOther.p_bClosed);
        }

        private static PlayerOtherInfo OtherInfo(Session s)
        {
            PlayerOtherInfo kInfo = new PlayerOtherInfo();
            kInfo.uEntityID = s.m_uEntityId;
            kInfo.sRoleName = s.m_kRole.m_sName;
            kInfo.uPlayerType = s.m_kRole.m_uSchool;
            kInfo.fPosX = s.m_fX;
            kInfo.fPosZ = s.m_fZ;
            kInfo.uLevel = s.m_kRole.m_uLevel;
            return kInfo;
        }

        /// <summary>Scene.Reset's scene value: int count, then per placed entity its place id ("0", "1" ...) and entity id.</summary>
        private byte[] SceneValue(WorldInfo kWorld, int nSceneId)
        {
            int nCount = m_kServer.m_kData.GetSceneEntityCount(kWorld, nSceneId);
            MemoryArchive kArchive = new MemoryArchive();
            kArchive.SetInt(nCount);
            for (int i = 0; i < nCount; i++)
            {
                kArchive.SetString(i.ToString(CultureInfo.InvariantCulture));
                kArchive.SetUInt(m_kServer.NewEntityId());
            }
            return kArchive.ToArray();
        }
    }
}
