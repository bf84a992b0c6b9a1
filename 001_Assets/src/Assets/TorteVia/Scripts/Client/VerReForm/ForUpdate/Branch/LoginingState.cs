/*
 * Drives the login-server step of the client FSM over its own CNetWorkGlobal instance, distinct
 * from the NetWorkMgr connection that later states use. Begin creates that connection once and
 * registers LoginingHandleMessage and a connection-state listener on it. InitLoginingState then
 * connects to the server chosen in GameInfo.SelectServer. When the connection comes up,
 * OnConnectSuccess sends one login request whose form depends on GameInfo.m_LoginType, and
 * IsLogining stays true until LoginingHandleMessage reports the result. Tick pumps the connection
 * and enforces two timeouts, 10 seconds to connect and 20 seconds for a reply, either of which
 * shows an alert that returns to Login.
 */
using UnityEngine;
using AssemblyCSharp;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
    public class LoginingState : ClientStateBase
    {
        /// <summary>
        /// True from the moment a login request is built until a reply, a failure or a timeout
        /// clears it; Login checks it so that only one request is outstanding at a time.
        /// </summary>
        private bool m_bLogining = false;
        /// <summary>
        /// True only while waiting for the connection to open, which is the only window in which
        /// Tick advances m_waitConnectingTime.
        /// </summary>
        private bool m_bConnecting = false;
        private float m_waitConnectingTime = 0f;

        // 等待登录的时间
        private float m_fWaitLoginTime = 0;

        /// <summary>
        /// Created on the first Begin and reused on every later entry; End disconnects it but keeps
        /// the object.
        /// </summary>
        private CNetWorkGlobal m_kNetWorkLogin;

        public LoginingState()
        {
            m_messageHandler = new LoginingHandleMessage();
        }

        /// <summary>
        /// Setting this to false also zeroes m_fWaitLoginTime, so each new request gets the full 20
        /// seconds.
        /// </summary>
        public bool IsLogining
        {
            get
            {
                return m_bLogining;
            }
            set
            {
                m_bLogining = value;
                if (!m_bLogining)
                {
                    m_fWaitLoginTime = 0;
                }
            }
        }

        /// <summary>
        /// Because of the null check, the handler and the state listener are registered only once,
        /// on the first entry.
        /// </summary>
        public override void Begin(int nPreState)
        {
            if (this.m_kNetWorkLogin == null)
            {
                this.m_kNetWorkLogin = new CNetWorkGlobal(false);
                this.m_kNetWorkLogin.RegisterHandleMessageClient(this.m_messageHandler);
                this.m_kNetWorkLogin.RegisterNetWorkStateLister(new dNetWorkStateCallBack(this.ClientLoginNetWorkStateHandle));
            }
            UIMgr.instance.SetCenterFlower(true);
            UIMgr.instance.IsMyControl = true;
            InitLoginingState();
        }

        /// <summary>
        /// Closes the login connection on leaving this state; the next Begin reopens it through
        /// InitLoginingState.
        /// </summary>
        public override void End(int nNextState)
        {
            if (this.m_kNetWorkLogin.IsConnected())
            {
                this.m_kNetWorkLogin.DisConnect();
            }
            base.End(nNextState);
        }

        /// <summary>
        /// Called from Begin and from the Relogining retry. It resets the flags and the connect
        /// timer, drops any open connection and connects again; the request itself is sent only
        /// after the connection reports success.
        /// </summary>
        public void InitLoginingState()
        {
            m_waitConnectingTime = 0f;
            IsLogining = false;
            m_bConnecting = true;
            if (this.m_kNetWorkLogin.IsConnected())
            {
                this.m_kNetWorkLogin.DisConnect();
            }
            ServerInfo server = Singleton<GameInfo>.Instance.SelectServer;
            this.m_kNetWorkLogin.Connect(server.ServerIp, (ushort)server.ServerPort);
        }

        private bool IsConnected(string serverIp, uint serverPort)
        {
            return NetWorkMgr.NetWork.IsConnected();
        }

        /// <summary>
        /// Reached from OnConnected(true) and from the listener on ENWS_CONNECT_OK. If both fire,
        /// the IsLogining check in Login stops a second request from being sent.
        /// </summary>
        private void OnConnectSuccess()
        {
            UIMgr.instance.CloseUi<UIAlertWindow>();
            m_bConnecting = false;
            this.Login();
        }

        private void Login()
        {
            // 当前正在登录
            if (IsLogining == true)
            {
                return;
            }
            // Set before sending. If the connection has dropped, none of the branches below sends
            // anything, the flag stays true, and Tick's 20-second timeout reports the failure.
            IsLogining = true;

            // 快速登录
            if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.QuickLogin)
            {
                // Reads the GUID saved by HandleQuickLoginResultMsg. An empty value sends 0, and a
                // non-numeric value makes ulong.Parse throw.
                string quickLoginGuid = PlayerPrefs.GetString("quickloginguid");
                C2LS_Quick_Login_Request request = new C2LS_Quick_Login_Request();
                if (string.IsNullOrEmpty(quickLoginGuid))
                {
                    request.nAccountGuid = 0;
                }
                else
                {
                    request.nAccountGuid = ulong.Parse(quickLoginGuid);
                }
                request.Version = ClientVersion.GetVersion();
                if (m_kNetWorkLogin.IsConnected())
                {
                    m_kNetWorkLogin.SendNetMessage<C2LS_Quick_Login_Request>(request);
                }
            }
            
            // 高级登录
            if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.AccountNameLogin)
            {
                string accountName = Singleton<GameInfo>.Instance.Account;
                string accountPassword = Singleton<GameInfo>.Instance.Password;
                C2LSLogin request = new C2LSLogin();
                request.AccountName = accountName;
                request.AccountPassword = accountPassword;
                request.Version = ClientVersion.GetVersion();
                if (m_kNetWorkLogin.IsConnected())
                {
                    m_kNetWorkLogin.SendNetMessage<C2LSLogin>(request);
                }
            }

            // sdk登录
            if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.SDKLogin)
            {
                // SDK login sends the SDK cookie and user id in place of an account password.
                C2LS_GlobalLoginSrv_Login_Request request = new C2LS_GlobalLoginSrv_Login_Request();
                request.sVersion = ClientVersion.GetVersion();
                request.sCookie = Singleton<GameInfo>.Instance.GyCookie;
                request.sNorvarioUserId = Singleton<GameInfo>.Instance.UserID;
                if (m_kNetWorkLogin.IsConnected())
                {
                    m_kNetWorkLogin.SendNetMessage<C2LS_GlobalLoginSrv_Login_Request>(request);
                }
            }
        }

        void LoginSuccessed()
        {
            GameClient.Instance.ClientFSM.GotoState((int)ClientState.SelectChannel);

            UIMgr.instance.CloseUi<UIAlertWindow>();
        }

        public override void Tick(float fElaps)
        {
            if (m_bConnecting)
            {
                // Connect timeout measured in frame time; at 60 frames per second it fires after
                // about 600 Ticks unless OnConnectSuccess has cleared m_bConnecting first.
                m_waitConnectingTime += Time.deltaTime;
                if (m_waitConnectingTime >= 10.0f)
                {
                    m_bConnecting = false;
                    UIMgr.instance.CallAlertWindow(Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("LOGIN_TIMEOUT"), () =>
                    {
                        GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                    }, true);
                }
            }
            if (m_kNetWorkLogin != null)
            {
                m_kNetWorkLogin.Update();
            }
            if (IsLogining)
            {
                // The reply timeout uses BtDateTime.DeltaTime. For example, a reply that arrives
                // after 15 seconds clears IsLogining, which resets the counter, so the next
                // request starts again from 0.
                m_fWaitLoginTime += BtDateTime.DeltaTime;
                if (m_fWaitLoginTime > 20)
                {
                    IsLogining = false;
                    UIMgr.instance.CallAlertWindow(Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("LOGIN_TIMEOUT"), () =>
                    {
                        GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                    }, true);
                }
            }
        }

        /// <summary>
        /// A failed connect alerts only when a request is outstanding. Before OnConnectSuccess,
        /// IsLogining is false, so a failed first connect is left to the 10-second connect timeout.
        /// </summary>
        public override void OnConnected(bool isSuccessed)
        {
            if (isSuccessed == false)
            {
                if (IsLogining == true)
                {
                    IsLogining = false;
                    UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED), () =>
                    {
                        GameClient.Instance.GotoState(ClientState.Login);
                    }, true);
                }
            }
            else
            {
                this.OnConnectSuccess();
            }
        }

        /// <summary>
        /// A drop while waiting for a reply shows an alert and returns to Login; a drop at any
        /// other time only runs the base handling.
        /// </summary>
        public override void OnDisconnected()
        {
            base.OnDisconnected();
            if (IsLogining == true)
            {
                IsLogining = false;
                UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED), () =>
                {
                    GameClient.Instance.GotoState(ClientState.Login);
                }, true);
            }
        }

        /// <summary>
        /// Only the connect-OK event is acted on; other states reported for the login connection
        /// are ignored here.
        /// </summary>
        private void ClientLoginNetWorkStateHandle(EClientNetWorkState state, string ip, ushort port)
        {
            if (state == EClientNetWorkState.ENWS_CONNECT_OK)
            {
                this.OnConnectSuccess();
            }
        }
    }
}
