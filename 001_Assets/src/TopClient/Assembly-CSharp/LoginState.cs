/*
 * Client state for the login screen that also manages a separate connection to the global login
 * server. Begin drops the game connection, clears mail and UI, and shows the login window one
 * frame after LoadZheDangTiao completes. ConnectGlobalLogin creates that connection once and
 * reconnects it; on CONNECTED the login request goes out, and LoginHandleMessage handles the
 * reply. Tick pumps the connection and enforces a 10-second connect timeout and a 20-second login
 * timeout, each of which alerts and returns to state 0.
 */
using System.Collections;
using TorteVia_Mobile_NETLIB;
using vallerel;
using UnityEngine;
namespace AssemblyCSharp
{
	public class LoginState : ClientStateBase
	{
		private CNetWorkGlobal m_kNetWorkLogin;

		private bool m_bLogining;

		private bool m_bConnecting;

		private float m_waitConnectingTime;

		private float m_fWaitLoginTime;

		public LoginState()
		{
			this.m_messageHandler = new LoginHandleMessage();
		}

		/// <summary>
		/// Clears both waiting flags and their timers, so neither timeout alert can fire.
		/// </summary>
		public void ResetState()
		{
			this.m_bLogining = false;
			this.m_bConnecting = false;
			this.m_waitConnectingTime = 0f;
			this.m_fWaitLoginTime = 0f;
		}

		public bool IsLogining
		{
			get
			{
				return this.m_bLogining;
			}
			set
			{
				// Clearing the flag also zeroes the login wait timer, so a later login starts its
				// 20-second count from zero.
				this.m_bLogining = value;
				if (!this.m_bLogining)
				{
					this.m_fWaitLoginTime = 0f;
				}
			}
		}

		public void ConnectGlobalLogin()
		{
			DebugConsole.Log("ConnectGlobalLogin");
			if (this.m_kNetWorkLogin == null)
			{
				// Created and registered only once. Later calls reuse the connection, so the
				// handler and listener are not registered twice.
				this.m_kNetWorkLogin = new CNetWorkGlobal(false);
				this.m_kNetWorkLogin.RegisterHandleMessageClient(this.m_messageHandler);
				this.m_kNetWorkLogin.RegisterNetWorkStateLister(new dNetWorkStateCallBack(this.ClientLoginNetWorkStateHandle));
			}
			this.InitLoginingState();
		}

		public void InitLoginingState()
		{
			// Needs m_kNetWorkLogin to exist, so it must run after ConnectGlobalLogin has created
			// it. The connect timer restarts, and an existing connection is dropped before
			// reconnecting.
			this.m_waitConnectingTime = 0f;
			this.IsLogining = false;
			this.m_bConnecting = true;
			if (this.m_kNetWorkLogin.IsConnected())
			{
				this.m_kNetWorkLogin.DisConnect();
			}
			DebugConsole.Log(SelectServerState.m_GlobalLoginServerIP + SelectServerState.m_GlobalLoginServerPort);
			this.m_kNetWorkLogin.Connect(SelectServerState.m_GlobalLoginServerIP, (ushort)SelectServerState.m_GlobalLoginServerPort);
		}

		private void ClientLoginNetWorkStateHandle(EClientNetWorkState state, string ip, ushort port)
		{
			// Only CONNECTED is acted on. Other states are ignored, which leaves the 10-second
			// connect timeout to catch failures.
			if (state == EClientNetWorkState.CONNECTED)
			{
				this.OnConnectSuccess();
			}
		}

		private void OnConnectSuccess()
		{
			this.m_bConnecting = false;
			C2GLS_Login c2GLS_Login = new C2GLS_Login();
			// The finger value is sent only when GameInfo holds one. Otherwise that field is left
			// unset.
			if (Singleton<GameInfo>.Instance.NorvarioFingerResult.ContainsKey("finger"))
			{
				c2GLS_Login.sGyyxlf = Singleton<GameInfo>.Instance.NorvarioFingerResult["finger"];
			}
			c2GLS_Login.sClientId = "YOUR_CLIENT_ID";
			c2GLS_Login.sToken = Singleton<GameInfo>.Instance.SDKMsg;
			// The request is not sent if the connection has already closed.
			if (this.m_kNetWorkLogin.IsConnected())
			{
				this.m_kNetWorkLogin.SendNetMessage<C2GLS_Login>(c2GLS_Login);
			}
		}

		public override void Tick(float fElaps)
		{
			if (this.m_bConnecting)
			{
				// This timer uses Time.deltaTime rather than fElaps, while the login timer below
				// uses BtDateTime.DeltaTime. Example: at 60 frames per second, the alert fires
				// after about 600 frames.
				this.m_waitConnectingTime += Time.deltaTime;
				if (this.m_waitConnectingTime >= 10f)
				{
					// Clearing the flag first means the alert is raised once. Accepting it turns
					// on auto login and returns to state 0.
					this.m_bConnecting = false;
					UIMgr.instance.CallAlertWindow(Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("LOGIN_TIMEOUT"), delegate
					{
						Singleton<GameInfo>.Instance.ZiDongDengLu = true;
						GameClient.Instance.ClientFSM.GotoState(0);
					}, true);
				}
			}
			if (this.m_kNetWorkLogin != null)
			{
				this.m_kNetWorkLogin.Update();
			}
			if (this.IsLogining)
			{
				this.m_fWaitLoginTime += BtDateTime.DeltaTime;
				// The test is strictly greater than 20, so exactly 20 seconds does not yet time
				// out.
				if ((double)this.m_fWaitLoginTime > 20.0)
				{
					this.IsLogining = false;
					UIMgr.instance.CallAlertWindow(Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("LOGIN_TIMEOUT"), delegate
					{
						Singleton<GameInfo>.Instance.ZiDongDengLu = true;
						GameClient.Instance.ClientFSM.GotoState(0);
					}, true);
				}
			}
		}

		/// <summary>
		/// Assumes ConnectGlobalLogin has already created the connection.
		/// </summary>
		public void DisConnectGlobalLoginServer()
		{
			if (this.m_kNetWorkLogin.IsConnected())
			{
				this.m_kNetWorkLogin.DisConnect();
			}
		}

		public override void End(int nNextState)
		{
			// The null check lets the state end even when no global login connection was ever
			// created.
			if (this.m_kNetWorkLogin != null && this.m_kNetWorkLogin.IsConnected())
			{
				this.m_kNetWorkLogin.DisConnect();
			}
			base.End(nNextState);
		}

		public override void Begin(int nPreState)
		{
			UIMgr.instance.IsMyControl = false;
			UIMgr.instance.SetCenterFlower(false);
			if (NetWorkMgr.NetWork.IsConnected())
			{
				NetWorkMgr.NetWork.DisConnect();
			}
			Singleton<MailboxMgr>.Instance.HasNewMail = MailboxMgr.MailState.MailState_Hide;
			Singleton<MailboxMgr>.Instance.MailList.Clear();
			UIMgr.instance.CloseAll();
			UIMgr.instance.CloseUi<UISystemNotice>();
			UIMgr.instance.CloseUi<UICombatPower>();
			UIMgr.instance.LoadZheDangTiao(delegate
			{
				GameClient.Instance.StartCoroutine(this.ShowLoginWindow());
			}, false);
		}

		private IEnumerator ShowLoginWindow()
		{
			// Waits one frame before showing the login UI.
			yield return null;
			UIMgr.instance.ShowUi<UILogin>();
			// Auto SDK login runs only if the flag was set on entry. The flag is then set to true
			// for later entries, and both timeout alerts set it as well.
			if (Singleton<GameInfo>.Instance.ZiDongDengLu)
			{
				ZwSdkFunc.Login4SDK();
			}
			Singleton<GameInfo>.Instance.ZiDongDengLu = true;
			yield break;
		}

		public void Login(string username, string password)
		{
			// The login type and credentials are kept in GameInfo for use after the switch to
			// state 4.
			Singleton<GameInfo>.Instance.m_LoginType = GameInfo.LoginType.AccountNameLogin;
			Singleton<GameInfo>.Instance.Account = username;
			Singleton<GameInfo>.Instance.Password = password;
			GameClient.Instance.ClientFSM.GotoState(4);
		}

		public void SdkLogin()
		{
			Singleton<GameInfo>.Instance.m_LoginType = GameInfo.LoginType.SDKLogin;
			GameClient.Instance.ClientFSM.GotoState(4);
		}

		public void QuickLogin()
		{
			Singleton<GameInfo>.Instance.m_LoginType = GameInfo.LoginType.QuickLogin;
			GameClient.Instance.ClientFSM.GotoState(4);
		}

		public void Register(string username, string password)
		{
		}
	}
}
