/*
 * Handles the role-login step on the shared NetWorkMgr connection. Begin registers
 * RoleLoginingHandleMessage on it, and RoleLogin sends the chosen role id together with the stored
 * cookie. Any disconnect or failed connect shows an alert and returns to the Login state.
 */
using UnityEngine;
using vallerel;


namespace AssemblyCSharp
{
    public class RoleLoginingState : ClientStateBase
    {
        public RoleLoginingState()
        {
            m_messageHandler = new RoleLoginingHandleMessage();
        }

        public override void Begin(int nPreState)
        {
            NetWorkMgr.NetWork.RegisterHandleMessageClient(m_messageHandler);
        }

        public override void End(int nNextState)
        {
        }

        public override void OnDisconnected()
        {
            StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            UIMgr.instance.CallAlertWindow(table.GetString("CONNECTION_FAILED"), () =>
            {
                ((GameClient)USER_DATA).ClientFSM.GotoState((int)ClientState.Login);
            }, true);
        }

        public override void OnConnected(bool isSuccessed)
        {
            if (isSuccessed == false)
            {
                OnDisconnected();
            }
        }

        /// <summary>
        /// 请求角色登入
        /// </summary>
        /// <param name="roleId"></param>
        public void RoleLogin(ulong roleId)
        {
            // 记录该角色
            ZwSdkFunc.SendNorvario4PostInfo(roleId);

            // The role id is reported to the SDK before this request is built; the server's reply
            // is handled in RoleLoginingHandleMessage.PlayerLoginResultHandle.
            C2S_CtrlRoleLogin request = new C2S_CtrlRoleLogin();
            request.uRoleID = roleId;
            request.cookieID = Singleton<GameInfo>.Instance.Cookie;
            
            NetWorkMgr.NetWork.SendNetMessage<C2S_CtrlRoleLogin>(request);
        }
    }
}
