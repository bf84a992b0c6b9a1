/*
 * Client state for the role creation screen. The constructor builds the creation message handler
 * and a DirectCreateRole once. Begin registers the handler and starts the DirectCreateRole, Tick
 * forwards time to it, and End closes it. CreateRole sends the request, the handler's reply moves
 * the client on, and disconnects return to state 0 through an alert.
 */
using vallerel;
using TorteVia_Mobile_NETLIB;
namespace AssemblyCSharp
{
	public class CreateRoleState : ClientStateBase
	{
		private DirectCreateRole m_CreateRoleDirect;

		public KickReason m_eKickReason;

		public DirectCreateRole IDirectCreateRole
		{
			get
			{
				return this.m_CreateRoleDirect;
			}
		}

		public CreateRoleState()
		{
			this.m_messageHandler = new CreateRoleHandleMessage();
			this.m_CreateRoleDirect = new DirectCreateRole();
		}

		public override void Begin(int nPreState)
		{
			UIMgr.instance.SetCenterFlower(true);
			UIMgr.instance.IsMyControl = true;
			NetWorkMgr.NetWork.RegisterHandleMessageClient(this.m_messageHandler);
			this.m_CreateRoleDirect.Start();
		}

		public override void Tick(float fElaps)
		{
			base.Tick(fElaps);
			this.m_CreateRoleDirect.Tick(fElaps);
		}

		public override void End(int nNextState)
		{
			this.m_CreateRoleDirect.Close();
			base.End(nNextState);
		}

		public void CreateRole(string roleName, uint roleOccupation)
		{
			C2S_CtrlRoleCreate c2S_CtrlRoleCreate = new C2S_CtrlRoleCreate();
			c2S_CtrlRoleCreate.strRoleName = roleName;
			c2S_CtrlRoleCreate.uOccupation = roleOccupation;
			// Sent without a connection check, unlike CChannelConnectedState.DeleteRole.
			NetWorkMgr.NetWork.SendNetMessage<C2S_CtrlRoleCreate>(c2S_CtrlRoleCreate);
		}

		public override void OnDisconnected()
		{
			Singleton<ZwNoviceGuideMng>.Instance.Close();
			string text = StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED);
			// m_eKickReason is set by CreateRoleHandleMessage and is not cleared here.
			if (this.m_eKickReason == KickReason.KR_RELOGIN)
			{
				text = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
			}
			UIMgr.instance.CallAlertWindow(text, delegate
			{
				UIMgr.instance.CloseUi<UICreateRole>();
				// The login atlas is loaded first if it is missing, so ReturnToLogin runs only
				// once the atlas exists.
				if (Singleton<FontAndAtlasMgr>.Instance.m_LoginAtlas == null)
				{
					Singleton<FontAndAtlasMgr>.Instance.InitLoginAtlas(delegate
					{
						this.ReturnToLogin();
					});
				}
				else
				{
					this.ReturnToLogin();
				}
			}, true);
		}

		public override void OnConnected(bool isSuccessed)
		{
			if (!isSuccessed)
			{
				this.OnDisconnected();
			}
		}

		public void ReturnToLogin()
		{
			GameClient.Instance.ClientFSM.GotoState(0);
		}
	}
}
