/*
 * Client state for the role selection screen. It registers CChannelConnectedHandleMessage on the
 * shared network, shows the select-role UI and plays the intro music. DeleteRole records the
 * pending ID before sending, and the handler reads it back when the result arrives. Kick reasons
 * set by the handler decide the disconnect alert text.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;
namespace AssemblyCSharp
{
	public class CChannelConnectedState : ClientStateBase
	{
		private ulong m_uSelectRoleID;

		private ulong m_uDeleteRoleID;

		public KickReason m_eKickReason;

		public ulong SelectRoleID
		{
			get
			{
				return this.m_uSelectRoleID;
			}
			set
			{
				this.m_uSelectRoleID = value;
			}
		}

		public ulong DeleteRoleID
		{
			get
			{
				return this.m_uDeleteRoleID;
			}
		}

		public CChannelConnectedState()
		{
			this.m_messageHandler = new CChannelConnectedHandleMessage();
		}

		public override void Begin(int nPreState)
		{
			UIMgr.instance.SetCenterFlower(true);
			UIMgr.instance.IsMyControl = true;
			UIMgr.instance.CloseUi<UISystemNotice>();
			NetWorkMgr.NetWork.RegisterHandleMessageClient(this.m_messageHandler);
			// The select-role UI is shown only once the login atlas exists, and the atlas is
			// loaded first if it is missing.
			if (Singleton<FontAndAtlasMgr>.Instance.m_LoginAtlas == null)
			{
				Singleton<FontAndAtlasMgr>.Instance.InitLoginAtlas(delegate
				{
					UIMgr.instance.ShowUi<UISelectRole>();
				});
			}
			else
			{
				UIMgr.instance.ShowUi<UISelectRole>();
			}
			SoundEffectTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);
			string soundPosition = dataTable.GetSoundPosition("IntroBGM");
			string text = SoundManager.ReplaceSoundNameOnPC(soundPosition);
			// Comparing by name means re-entering this state does not restart music that is
			// already playing.
			if (text != SoundManager.instance.GetBackgroundMusicName())
			{
				SoundManager.instance.PlayBackgroundMusic(text);
			}
		}

		public override void End(int nNextState)
		{
			base.End(nNextState);
		}

		public override void OnDisconnected()
		{
			string text = StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED);
			if (this.m_eKickReason == KickReason.KR_RELOGIN)
			{
				text = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
			}
			// After the alert is dismissed, the select UI is closed and the FSM returns to state
			// 0.
			UIMgr.instance.CallAlertWindow(text, delegate
			{
				UIMgr.instance.CloseUi<UISelectRole>();
				((GameClient)this.USER_DATA).ClientFSM.GotoState(0);
			}, true);
		}

		public override void OnConnected(bool isSuccessed)
		{
			if (!isSuccessed)
			{
				this.OnDisconnected();
			}
		}

		public void DeleteRole(ulong roleId)
		{
			// Set before sending so the delete result handler can look the ID up. A second request
			// made before the reply replaces it, and the result is then applied to the newer ID.
			this.m_uDeleteRoleID = roleId;
			C2S_CtrlRoleDelete c2S_CtrlRoleDelete = new C2S_CtrlRoleDelete();
			c2S_CtrlRoleDelete.uRoleID = roleId;
			if (NetWorkMgr.NetWork.IsConnected())
			{
				NetWorkMgr.NetWork.SendNetMessage<C2S_CtrlRoleDelete>(c2S_CtrlRoleDelete);
			}
			else
			{
				// With no connection, nothing is sent and the disconnect alert shows at once.
				this.OnDisconnected();
			}
		}

		public void CreateRole()
		{
			((GameClient)this.USER_DATA).ClientFSM.GotoState(5);
		}

		public void RoleLogin(ulong roleId)
		{
			((GameClient)this.USER_DATA).ClientFSM.GotoState(7);
			Singleton<GameInfo>.Instance.CurrentRoleId = roleId;
			Singleton<GameInfo>.Instance.LastRoleId = roleId;
			// The cast expects GotoState(7) to have made a RoleLoginingState current. The role IDs
			// are stored in GameInfo before its RoleLogin runs.
			RoleLoginingState roleLoginingState = GameClient.Instance.ClientFSM.CUR_STATE as RoleLoginingState;
			roleLoginingState.RoleLogin(roleId);
		}
	}
}
