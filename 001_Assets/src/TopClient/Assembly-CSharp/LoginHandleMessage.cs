/*
 * Handles the global login server's result. When LoginState is current, it stores or clears the
 * user ID and cookie in GameInfo, releases the UI lock and spinner, and tells LoginState to drop
 * the global login connection.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;
namespace AssemblyCSharp
{
	public class LoginHandleMessage : CClientHandleMessage
	{
		public LoginHandleMessage()
		{
			base.m_MsgHandleMap.Add("vallerel.GLS2C_Login_Result", new OnHandleOneMessage(this.HandleLoginResultMsg));
		}

		private void HandleLoginResultMsg(CNetRecvMsg msg)
		{
			// Results that arrive while LoginState is not current are discarded before
			// deserializing.
			LoginState loginState = GameClient.Instance.ClientFSM.CUR_STATE as LoginState;
			if (loginState == null)
			{
				return;
			}
			GLS2C_Login_Result result = msg.DeSerializeProtocol<GLS2C_Login_Result>();
			this.LoginResultRespond(result);
		}

		private void LoginResultRespond(GLS2C_Login_Result result)
		{
			if (result.result == 0u)
			{
				Singleton<GameInfo>.Instance.UserID = result.sNorvarioUserId;
				Singleton<GameInfo>.Instance.GyCookie = result.sCookie;
			}
			else
			{
				Singleton<GameInfo>.Instance.UserID = null;
				Singleton<GameInfo>.Instance.GyCookie = null;
				UIMgr.instance.CallAlertWindow("登录失败，请稍后尝试！");
			}
			DebugConsole.Log("GLS2C_Login_Result" + result.result);
			// Both outcomes release the UI and close the global login connection.
			UIMgr.instance.IsMyControl = false;
			UIMgr.instance.SetCenterFlower(false);
			LoginState loginState = GameClient.Instance.ClientFSM.CUR_STATE as LoginState;
			if (loginState != null)
			{
				loginState.DisConnectGlobalLoginServer();
			}
		}
	}
}
