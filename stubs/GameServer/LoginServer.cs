// The game server's plain stand-in: the login server (also the global login server the server list names).
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Account login creates an account on first use; every login gives a cookie and the channel list (this game server).
    /// </summary>
    internal class LoginServer : MessageServer
    {
        // LS2CLoginResult.result as LoginingHandleMessage reads it
        private const int RESULT_SUCCESS = 0;
        private const int RESULT_NO_ACCOUNT = 2;            // NO_ACCOUNT: the account name is wrong
        private const int RESULT_WRONG_PASSWORD = 3;        // LOGIN_ERROR_PASSWORD
        private const int RESULT_CHECK_FAILED = 9;          // the SDK account's check failed
        private const uint MAX_PLAYERS = 1000;

        public LoginServer(GameServer kServer)
            : base(kServer, "login")
        {
        }

        private void C2LSLogin(Session s, C2LSLogin msg)
        {
            LS2CLoginResult kResult;
            Account kAccount = m_kServer.GetAccount(msg.AccountName);
            if (string.IsNullOrEmpty(msg.AccountName))
            {
                kResult = Result(RESULT_NO_ACCOUNT, null);
            }
            else if (kAccount == null)
            {
                kResult = Result(RESULT_SUCCESS, m_kServer.CreateAccount(msg.AccountName, msg.AccountPassword));
            }
            else if (kAccount.m_sPassword != msg.AccountPassword)
            {
                kResult = Result(RESULT_WRONG_PASSWORD, null);
            }
            else
            {
                kResult = Result(RESULT_SUCCESS, kAccount);
            }
            s.Send(kResult);
        }

        /// <summary>A guest account named by its guid; guid 0 (or another account's name) gets a new one.</summary>
        private void C2LS_Quick_Login_Request(Session s, C2LS_Quick_Login_Request msg)
        {
            ulong uGuid = msg.nAccountGuid;
            Account kAccount = m_kServer.GetAccount(uGuid.ToString());
            if (uGuid == 0 || (kAccount != null && kAccount.m_sPassword != null))
            {
                do
                {
                    uGuid = m_kServer.NewGuid();
                }
                while (m_kServer.GetAccount(uGuid.ToString()) != null);
                kAccount = null;
            }
            if (kAccount == null)
            {
                kAccount = m_kServer.CreateAccount(uGuid.ToString(), null);
            }
            LS2C_Quick_Login_Respond kRespond = new LS2C_Quick_Login_Respond();
            kRespond.loginResult = Result(RESULT_SUCCESS, kAccount);
            kRespond.nAccountGuid = uGuid;
            s.Send(kRespond);
        }

        /// <summary>The SDK login: the user id and cookie that C2GLS_Login gave.</summary>
        private void C2LS_GlobalLoginSrv_Login_Request(Session s, C2LS_GlobalLoginSrv_Login_Request msg)
        {
            string sCookie;
            LS2C_GlobalLoginSrv_Login_Respond kRespond = new LS2C_GlobalLoginSrv_Login_Respond();
            if (string.IsNullOrEmpty(msg.sNorvarioUserId) || !m_kServer.m_kSdkCookies.TryGetValue(msg.sNorvarioUserId, out sCookie)
                || sCookie != msg.sCookie)
            {
                kRespond.loginResult = Result(RESULT_CHECK_FAILED, null);
            }
            else
            {
                Account kAccount = m_kServer.GetAccount(msg.sNorvarioUserId);
                if (kAccount == null)
                {
                    kAccount = m_kServer.CreateAccount(msg.sNorvarioUserId, null);
                }
                kRespond.loginResult = Result(RESULT_SUCCESS, kAccount);
            }
            s.Send(kRespond);
        }

        /// <summary>The global login: the SDK's token names the user; an empty token (nobody signed in) fails.</summary>
        private void C2GLS_Login(Session s, C2GLS_Login msg)
        {
            GLS2C_Login_Result kResult = new GLS2C_Login_Result();
            if (string.IsNullOrEmpty(msg.sToken))
            {
                kResult.result = 1;
            }
            else
            {
                string sCookie = GameServer.NewCookie().ToString("x8");
                m_kServer.m_kSdkCookies[msg.sToken] = sCookie;
                kResult.result = 0;
                kResult.sNorvarioUserId = msg.sToken;
                kResult.sCookie = sCookie;
            }
            s.Send(kResult);
        }

        /// <summary>A login result; on success the account gets a new cookie and the reply the channel list.</summary>
        private LS2CLoginResult Result(int nResult, Account kAccount)
        {
            LS2CLoginResult kResult = new LS2CLoginResult();
            kResult.result = nResult;
            if (nResult == RESULT_SUCCESS)
            {
                kAccount.m_uCookie = GameServer.NewCookie();
                kResult.cookieID = kAccount.m_uCookie;
                ServerInfo kChannel = new ServerInfo();
                kChannel.svr_ip = GameServer.HOST;
                kChannel.svr_port = m_kServer.p_nGamePort;
                kChannel.svr_cur_players = m_kServer.p_uPlayerCount;
                kChannel.svr_max_players = MAX_PLAYERS;
                kResult.serverInfos.Add(kChannel);
            }
            return kResult;
        }
    }
}
