/*
 * Connects the shared NetWorkMgr connection to a game-server channel picked from the list the
 * login server returned. The account login is sent once SelectChannelHandleMessage reports the
 * connection. Begin chooses the first channel that is not too full and connects, and Tick gives up
 * after 20 seconds and returns to Login. A disconnect or failed connect during that window pushes
 * the timer to its limit, so the alert appears on the next Tick.
 */
using UnityEngine;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
    public class SelectChannelState : ClientStateBase
    {
        /// <summary>
        /// Set by SelectChannel and cleared only by the timeout or by End; a successful connection
        /// does not clear it, so the 20-second limit keeps running until the state changes.
        /// </summary>
        bool m_isConnecting = false;
        float m_connectingTime = 0f;

        public SelectChannelState()
        {
            m_messageHandler = new SelectChannelHandleMessage();
        }

        public override void Begin(int nPreState)
        {
            m_isConnecting = false;
            NetWorkMgr.NetWork.RegisterHandleMessageClient(m_messageHandler);
            // ChannelList is set by a successful login result; if no channel qualifies, the player
            // sees a server-full alert and is sent back to Login.
            vallerel.ServerInfo channel = GetChannel(Singleton<GameInfo>.Instance.ChannelList);
            if (channel == null)
            {
                UIMgr.instance.CallAlertWindow("服务器已满，请稍后尝试！", () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
                return;
            }
            string ip = channel.svr_ip;
            int port = channel.svr_port;
            SelectChannel(ip, (ushort)port);
        }

        public override void End(int nNextState)
        {
            base.End(nNextState);
            m_isConnecting = false;
        }

        public override void Tick(float fElaps)
        {
            if (m_isConnecting)
            {
                m_connectingTime += Time.deltaTime;
                if (m_connectingTime >= 20.0f)
                {
                    m_isConnecting = false;
                    UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED), () =>
                    {
                        ReturnToLogin();
                    }, true);
                }
            }
        }

        /// <summary>
        /// 连接频道
        /// </summary>
        /// <param name="gameServerIp"></param>
        /// <param name="port"></param>
        public void SelectChannel(string gameServerIp, ushort port)
        {
            m_connectingTime = 0f;
            NetWorkMgr.NetWork.Connect(gameServerIp, port);
            m_isConnecting = true;
        }

        /// <summary>
        /// Makes two passes over the list in order: the first returns the first channel at or below
        /// 85% of capacity, the second the first channel at or below 95%. With loads 90/100 and
        /// 50/100 the first pass returns the second channel; with 90/100 and 97/100 the second pass
        /// returns the first; if every channel is above 95% it returns null. A channel whose
        /// svr_max_players is zero yields Infinity or NaN, which fails both tests and is skipped.
        /// </summary>
        private vallerel.ServerInfo GetChannel(System.Collections.Generic.List<vallerel.ServerInfo> channelList)
        {
            for (int i = 0; i < channelList.Count; ++i)
            {
                float heat = (float)(channelList[i].svr_cur_players) / (float)(channelList[i].svr_max_players);
                // 85%以下人数占有率的服
                if (heat <= 0.85f)
                {
                    return channelList[i];
                }
            }

            for (int i = 0; i < channelList.Count; ++i)
            {
                float heat = (float)(channelList[i].svr_cur_players) / (float)(channelList[i].svr_max_players);
                // 85% - 95%人数占有率的服
                if (heat <= 0.95f)
                {
                    return channelList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// 向服务器发送账号登陆
        /// </summary>
        public void AccountLogin()
        {
            // The request is sent only while the connection is up; otherwise nothing is sent and
            // Tick's still-running timeout eventually returns to Login.
            uint cookieID = Singleton<GameInfo>.Instance.Cookie;
            string userID = Singleton<GameInfo>.Instance.Account;

            string quickLoginGuid = Singleton<GameInfo>.Instance.QuickLoginGuid;

            if (NetWorkMgr.NetWork.IsConnected())
            {
                C2S_CtrlAccountLogin request = new C2S_CtrlAccountLogin();

                // The account name depends on the login type: the saved quick-login GUID, the
                // typed account name, or the SDK user id. The SDK branch also adds the finger
                // entry when it is present.
                if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.QuickLogin)
                {
                    request.AccountName = quickLoginGuid;
                }

                if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.AccountNameLogin)
                {
                    request.AccountName = userID;
                }

                // sdk
                if (Singleton<GameInfo>.Instance.m_LoginType == GameInfo.LoginType.SDKLogin)
                {
                    request.AccountName = Singleton<GameInfo>.Instance.UserID;
                    if (Singleton<GameInfo>.Instance.NorvarioFingerResult.ContainsKey("finger"))
                    {
                        request.sGyyxlf = Singleton<GameInfo>.Instance.NorvarioFingerResult["finger"];
                    }
                }

                request.CookieID = cookieID;
                NetWorkMgr.NetWork.SendNetMessage(request);
            }
        }

        /// <summary>
        /// Closes every UI before switching states, so no window from channel selection stays open
        /// over the Login screen.
        /// </summary>
        private void ReturnToLogin()
        {
            UIMgr.instance.CloseAll();
            GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
        }

        public override void OnDisconnected()
        {
            base.OnDisconnected();
            if (m_isConnecting)
            {
                // Setting the timer to the limit makes the next Tick show the connection-failed
                // alert instead of waiting out the rest of the 20 seconds.
                m_connectingTime = 20.0f;
            }
        }

        public override void OnConnected(bool isSuccessed)
        {
            base.OnConnected(isSuccessed);
            if (isSuccessed == false && m_isConnecting)
            {
                // Same shortcut as in OnDisconnected, applied to a connect attempt that reports
                // failure.
                m_connectingTime = 20.0f;
            }
        }
    }
}
