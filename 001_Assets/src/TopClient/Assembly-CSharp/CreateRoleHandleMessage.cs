/*
 * Handles server messages while the client is on the role creation screen: the creation result and
 * kick notices. A successful result stores the new role as both current and last role in GameInfo,
 * moves the client to role login and closes the creation UI. A name clash shows an alert. Kick
 * notices write their reason onto CreateRoleState so its disconnect alert can choose the right
 * text, then log out through the SDK.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;
namespace AssemblyCSharp
{
	public class CreateRoleHandleMessage : CClientHandleMessage
	{
		public CreateRoleHandleMessage()
		{
			base.m_MsgHandleMap.Add("vallerel.S2C_CtrlRoleCreateResult", new OnHandleOneMessage(this.CreateRoleResultHandle));
			base.m_MsgHandleMap.Add("vallerel.S2C_CtrlKickedNotify", new OnHandleOneMessage(this.OnCtrlKicked));
		}

		private void CreateRoleResultHandle(CNetRecvMsg msg)
		{
			S2C_CtrlRoleCreateResult s2C_CtrlRoleCreateResult = msg.DeSerializeProtocol<S2C_CtrlRoleCreateResult>();
			// Code 0 is success and code 1 means the name is taken. Any other code is ignored and
			// no alert is shown.
			if (s2C_CtrlRoleCreateResult.uRetCode == 0u)
			{
				BaseRoleInfo item = new BaseRoleInfo();
				item.uRoleID = s2C_CtrlRoleCreateResult.uRoleID;
				Singleton<GameInfo>.Instance.CurrentRoleId = s2C_CtrlRoleCreateResult.uRoleID;
				Singleton<GameInfo>.Instance.LastRoleId = s2C_CtrlRoleCreateResult.uRoleID;
				GameClient.Instance.GotoState(ClientState.RoleLogining);
				UIMgr.instance.CloseUi<UICreateRole>();
			}
			else if (s2C_CtrlRoleCreateResult.uRetCode == 1u)
			{
				// This alert text is looked up by key in the data table, not through
				// StringTable.instance by index as the kick texts are.
				StringTable dataTable2 = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
				UIMgr.instance.CallAlertWindow(dataTable2.GetString("ROLENAME_EXISTED"));
			}
		}

		private void OnCtrlKicked(CNetRecvMsg msg)
		{
			S2C_CtrlKickedNotify s2C_CtrlKickedNotify = msg.DeSerializeProtocol<S2C_CtrlKickedNotify>();
			// Reasons outside the listed cases leave reasonText null. The text is only logged.
			KickReason kickReason = (KickReason)s2C_CtrlKickedNotify.uReason;
			string reasonText = null;
			switch (kickReason)
			{
			// Each case maps a reason to the LocalStringIndex entry of the same name.
			case KickReason.KR_UNKNOWN:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_UNKNOWN);
				break;
			case KickReason.KR_TIMEOUT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_TIMEOUT);
				break;
			case KickReason.KR_RELOGIN:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
				break;
			case KickReason.KR_CHEAT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_CHEAT);
				break;
			case KickReason.KR_SERVER_FAIL:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FAIL);
				break;
			case KickReason.KR_HEART_BEAT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_HEART_BEAT);
				break;
			case KickReason.KR_GMTOOL:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_GMTOOL);
				break;
			case KickReason.KR_SERVER_FULL:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FULL);
				break;
			case KickReason.KR_GM_FREEZE:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_GM_FREEZE);
				break;
			case KickReason.KR_TAKE_OVER_ACCOUNT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_TAKE_OVER_ACCOUNT);
				break;
			case KickReason.KR_DELETE_ROLE:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_DELETE_ROLE);
				break;
			case KickReason.KR_HEART_SPEED_ABNORMAL:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_HEART_SPEED_ABNORMAL);
				break;
			case KickReason.KR_SERVER_CLOSE:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_CLOSE);
				break;
			case KickReason.KR_CHANGE_SCENE_ERROR:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_CHANGE_SCENE_ERROR);
				break;
			case KickReason.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT);
				break;
			case KickReason.KR_ILLEGALITY_DESTROY_SWSRPLAYER:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_ILLEGALITY_DESTROY_SWSRPLAYER);
				break;
			case KickReason.KR_ORDER_CHECK_WRONG:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_ORDER_CHECK_WRONG);
				break;
			case KickReason.KR_CONNECTED_STATE_TIMEOUT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_CONNECTED_STATE_TIMEOUT);
				break;
			case KickReason.KR_ACCOUNT_NORMAL_STATE_TIMEOUT:
				reasonText = StringTable.instance.GetString(LocalStringIndex.KR_ACCOUNT_NORMAL_STATE_TIMEOUT);
				break;
			}
			UnityEngine.Debug.Log(reasonText);
			// The reason is recorded only when role creation is the current state. Otherwise it is
			// dropped, and the SDK logout still happens.
			CreateRoleState createRoleState = GameClient.Instance.ClientFSM.CUR_STATE as CreateRoleState;
			if (createRoleState != null)
			{
				createRoleState.m_eKickReason = kickReason;
			}
			// KR_RELOGIN logs out with its own text. All other reasons use the connection-failed
			// text.
			string logoutMsg = StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED);
			if (kickReason == KickReason.KR_RELOGIN)
			{
				logoutMsg = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
			}
			ZwSdkFunc.Logout4SDK(logoutMsg);
		}
	}
}
