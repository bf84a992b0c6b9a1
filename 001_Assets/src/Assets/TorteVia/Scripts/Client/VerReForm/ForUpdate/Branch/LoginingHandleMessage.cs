/*
 * Handles the login server's three kinds of login reply (plain, quick and SDK) while the client is
 * in LoginingState. The constructor maps each protocol type name to a handler. Each handler first
 * checks that the FSM's current state is a LoginingState and drops the message if it is not, then
 * unwraps the LS2CLoginResult and passes it to LoginResultRespond. That method clears the state's
 * IsLogining flag and branches on the numeric result code. Success stores the channel list and
 * cookie and moves on to channel selection, code 1 retries after a delay, and the other handled
 * codes show an alert or sign out of the SDK.
 */
using System.Collections;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    public class LoginingHandleMessage : CClientHandleMessage
    {
        public LoginingHandleMessage()
        {
            m_MsgHandleMap.Add("vallerel.LS2CLoginResult", new OnHandleOneMessage(HandleLoginResultMsg));
            m_MsgHandleMap.Add("vallerel.LS2C_Quick_Login_Respond", new OnHandleOneMessage(HandleQuickLoginResultMsg));
            m_MsgHandleMap.Add("vallerel.LS2C_GlobalLoginSrv_Login_Respond", new OnHandleOneMessage(HandleSdkLoginResultMsg));
        }

        /// <summary>
        /// 快速登入
        /// </summary>
        /// <param name="msg"></param>
		private void HandleQuickLoginResultMsg(TorteVia_Mobile_NETLIB.CNetRecvMsg msg)
        {
            LoginingState state = GameClient.Instance.ClientFSM.CUR_STATE as LoginingState;
            if (state == null)
            {
                return;
            }
            LS2C_Quick_Login_Respond response = msg.DeSerializeProtocol<LS2C_Quick_Login_Respond>();
            LS2CLoginResult loginResult = response.loginResult;
            string guid = response.nAccountGuid.ToString();
            // The server-assigned account GUID is kept in GameInfo, where
            // SelectChannelState.AccountLogin sends it as the account name. It is also saved in
            // PlayerPrefs under quickloginguid, which LoginingState.Login reads back on the next
            // quick login; when that value is empty, Login sends 0 instead.
            Singleton<GameInfo>.Instance.QuickLoginGuid = guid;

            PlayerPrefs.SetString("quickloginguid",guid);
            this.LoginResultRespond(loginResult);
        }

        private void HandleSdkLoginResultMsg(TorteVia_Mobile_NETLIB.CNetRecvMsg msg)
        {
            LoginingState state = GameClient.Instance.ClientFSM.CUR_STATE as LoginingState;
            if (state == null)
            {
                return;
            }
            LS2CLoginResult loginResult = msg.DeSerializeProtocol<LS2C_GlobalLoginSrv_Login_Respond>().loginResult;
            this.LoginResultRespond(loginResult);
        }

        private void HandleLoginResultMsg(TorteVia_Mobile_NETLIB.CNetRecvMsg msg)
        {
            LoginingState state = GameClient.Instance.ClientFSM.CUR_STATE as LoginingState;
            if (state == null)
            {
                return;
            }
            LS2CLoginResult loginResult = msg.DeSerializeProtocol<LS2CLoginResult>();
            this.LoginResultRespond(loginResult);
        }

        /// <summary>
        /// Every reply path ends here, and it re-checks the state because it can also be reached
        /// after the handler's own check.
        /// </summary>
        private void LoginResultRespond(LS2CLoginResult loginResult)
        {
            LoginingState state = GameClient.Instance.ClientFSM.CUR_STATE as LoginingState;
            if (state == null)
            {
                return;
            }
            StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            string str = string.Empty;
            // Cleared before branching so that LoginingState.Tick stops counting toward its
            // 20-second reply timeout; the setter also resets that counter to 0. A code with no
            // branch below, such as 6 or 8, therefore leaves the client in LoginingState with no
            // alert and no timeout running.
            state.IsLogining = false;
            if (loginResult.result == 7)
            {   // 登录失败,账号不存在Or密码错误
                str = table.GetString("LOGIN_FAILURE");
                // Codes 7, 2, 4 and 3 all follow this pattern: show the string-table text for the
                // code, with a callback that sends the FSM back to the Login state.
                UIMgr.instance.CallAlertWindow(str, () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
            }
            else if (loginResult.result == 2)
            {  // 登录失败,账号名错误
                str = table.GetString("NO_ACCOUNT");
                UIMgr.instance.CallAlertWindow(str, () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
            }
            else if (loginResult.result == 4)
            {// 客户端程序版本不匹配
                str = table.GetString("VERSION_ERROR");
                UIMgr.instance.CallAlertWindow(str, () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
            }
            else if (loginResult.result == 3)
            {// 账号密码错误
                str = table.GetString("LOGIN_ERROR_PASSWORD");
                UIMgr.instance.CallAlertWindow(str, () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
            }
            else if (loginResult.result == 1)
            {// 重复登录
                // Duplicate login: the SDK login is invoked again, and 3 seconds later Relogining
                // reconnects and resends the login request if the client is still in
                // LoginingState.
                ZwSdkFunc.Login4SDK();
                GameClient.Instance.StartCoroutine(Relogining());
            }
            else if (loginResult.result == 0)
            {
                // Success: SelectChannelState.GetChannel later picks from this channel list, and
                // the cookie is sent with the account login and role login requests.
                Singleton<GameInfo>.Instance.ChannelList = loginResult.serverInfos;
                Singleton<GameInfo>.Instance.Cookie = loginResult.cookieID;
                
                GameClient.Instance.ClientFSM.GotoState((int)ClientState.SelectChannel);
            }// 服务器错误
            else if (loginResult.result == 5)
            {
                // Unlike the other failure codes, this alert text is a literal and is not taken
                // from the string table.
                UIMgr.instance.CallAlertWindow("服务器错误", () =>
                {
                    GameClient.Instance.ClientFSM.GotoState((int)ClientState.Login);
                }, true);
            }
            else if (loginResult.result == 9)
            {
                // Code 9 clears the stored SDK message and signs out of the SDK rather than going
                // straight back to the Login state.
                Singleton<GameInfo>.Instance.SDKMsg = null;
                ZwSdkFunc.Logout4SDK("账号验证失败,请重新登录！");
            }
        }

        /// <summary>
        /// Started on GameClient rather than on the state object. After the 3-second wait it checks
        /// the current state again, so that a state change made during the wait is not followed by
        /// a reconnect.
        /// </summary>
        IEnumerator Relogining()
        {
            yield return new WaitForSeconds(3);
            LoginingState state = GameClient.Instance.ClientFSM.CUR_STATE as LoginingState;
            if (state != null)
            {
                state.InitLoginingState();
            }
        }
    }
}
