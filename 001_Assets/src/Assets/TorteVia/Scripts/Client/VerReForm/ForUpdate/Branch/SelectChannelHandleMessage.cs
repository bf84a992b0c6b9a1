/*
 * Handles game-server messages during channel selection on the shared NetWorkMgr connection. A
 * new-connection result triggers SelectChannelState.AccountLogin if that is still the current
 * state, and otherwise returns to Login. An account login result either stores the role list and
 * chat server address and moves to CreateRole or SelectRole, or returns to Login on a nonzero
 * code. A kick notification is turned into a localized message that is logged and passed to the
 * SDK logout.
 */
using UnityEngine;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
    public class SelectChannelHandleMessage : CClientHandleMessage
    {
        public SelectChannelHandleMessage()
        {
            m_MsgHandleMap.Add("vallerel.S2C_CtrlNewConnectResult", new OnHandleOneMessage(ConnectSucceed));
            m_MsgHandleMap.Add("vallerel.S2C_CtrlKickedNotify", new OnHandleOneMessage(LoginChannelNotify));
            m_MsgHandleMap.Add("vallerel.S2C_CtrlAccountLoginResult", new OnHandleOneMessage(AccountLoginResult));
        }

        /// <summary>
        /// 服务器消息:连接游戏服务器返回
        /// </summary>
        /// <param name="msg"></param>
        private void ConnectSucceed(CNetRecvMsg msg)
        {
            S2C_CtrlNewConnectResult response = msg.DeSerializeProtocol<S2C_CtrlNewConnectResult>();
            // If the connect result arrives after the FSM has left SelectChannelState, no account
            // login is sent and the client goes back to Login.
            if (GameClient.Instance.ClientFSM.CUR_STATE is SelectChannelState)
            {
                SelectChannelState selectChannelState = GameClient.Instance.ClientFSM.CUR_STATE as SelectChannelState;
                selectChannelState.AccountLogin();
            }
            else
            {
                Debug.LogError("客户端状态不正确");
                GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
            }
        }

        // 被踢掉线通知
        private void LoginChannelNotify(CNetRecvMsg msg)
        {
            S2C_CtrlKickedNotify response = msg.DeSerializeProtocol<S2C_CtrlKickedNotify>();
            // The numeric reason is cast through int to KickReason; each case below maps it to the
            // LocalStringIndex entry of the same name.
            KickReason reason = (KickReason)((int)response.uReason);

            string str = null;
            // A reason with no case here, including a number outside the enum, leaves str null,
            // and that null is still logged and passed to Logout4SDK.
            switch (reason)
            {
                case KickReason.KR_UNKNOWN:
                str = StringTable.instance.GetString(LocalStringIndex.KR_UNKNOWN);
                break;

                case KickReason.KR_TIMEOUT:
                str = StringTable.instance.GetString(LocalStringIndex.KR_TIMEOUT);
                break;

                case KickReason.KR_RELOGIN:
                str = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
                break;

                case KickReason.KR_CHEAT:
                str = StringTable.instance.GetString(LocalStringIndex.KR_CHEAT);
                break;

                case KickReason.KR_SERVER_FAIL:
                str = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FAIL);
                break;

                case KickReason.KR_HEART_BEAT:
                str = StringTable.instance.GetString(LocalStringIndex.KR_HEART_BEAT);
                break;

                case KickReason.KR_GMTOOL:
                str = StringTable.instance.GetString(LocalStringIndex.KR_GMTOOL);
                break;

                case KickReason.KR_SERVER_FULL:
                str = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FULL);
                break;

                case KickReason.KR_GM_FREEZE:
                str = StringTable.instance.GetString(LocalStringIndex.KR_GM_FREEZE);
                break;

                case KickReason.KR_TAKE_OVER_ACCOUNT:
                str = StringTable.instance.GetString(LocalStringIndex.KR_TAKE_OVER_ACCOUNT);
                break;

                case KickReason.KR_DELETE_ROLE:
                str = StringTable.instance.GetString(LocalStringIndex.KR_DELETE_ROLE);
                break;

                case KickReason.KR_HEART_SPEED_ABNORMAL:
                str = StringTable.instance.GetString(LocalStringIndex.KR_HEART_SPEED_ABNORMAL);
                break;

                case KickReason.KR_SERVER_CLOSE:
                str = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_CLOSE);
                break;

                case KickReason.KR_CHANGE_SCENE_ERROR:
                str = StringTable.instance.GetString(LocalStringIndex.KR_CHANGE_SCENE_ERROR);
                break;

                case KickReason.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT:
                str = StringTable.instance.GetString(LocalStringIndex.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT);
                break;

                case KickReason.KR_ILLEGALITY_DESTROY_SWSRPLAYER:
                str = StringTable.instance.GetString(LocalStringIndex.KR_ILLEGALITY_DESTROY_SWSRPLAYER);
                break;
                
                case KickReason.KR_ORDER_CHECK_WRONG:
                str = StringTable.instance.GetString(LocalStringIndex.KR_ORDER_CHECK_WRONG);
                break;
                case KickReason.KR_CONNECTED_STATE_TIMEOUT:
                    str = StringTable.instance.GetString(LocalStringIndex.KR_CONNECTED_STATE_TIMEOUT);
                    break;
                case KickReason.KR_ACCOUNT_NORMAL_STATE_TIMEOUT:
                    str = StringTable.instance.GetString(LocalStringIndex.KR_ACCOUNT_NORMAL_STATE_TIMEOUT);
                    break;
            }
            Debug.Log(str);
            // Every kick, whatever its reason, ends in an SDK logout carrying the message.
            ZwSdkFunc.Logout4SDK(str);
        }


        private void AccountLoginResult(CNetRecvMsg msg)
        {
            S2C_CtrlAccountLoginResult response = msg.DeSerializeProtocol<S2C_CtrlAccountLoginResult>();
            uint retCode = response.uRetCode;
            string retString = string.Empty;
            // 0 means success; any other code only writes a log line and returns to Login, with no
            // message shown to the player.
            if (retCode == 0)
            {
                Singleton<GameInfo>.Instance.RoleList = response.RoleList;
                // The chat server address is stored in ChatMgr at this point; the port is narrowed
                // to ushort.
                Singleton<ChatMgr>.Instance.SetChatIPAndPort(response.sChatServerIP, (ushort)response.uChatServerPort);
                // An account with no roles goes to role creation; an account with at least one
                // role goes to role selection.
                if (response.RoleList.Count == 0)
                {
                    GameClient.Instance.GotoState(ClientState.CreateRole);
                }
                else
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.SelectRole);
                }
            }
            else
            {
                Debug.Log("Account login failed !");
                GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
            }
        }
    }
}
