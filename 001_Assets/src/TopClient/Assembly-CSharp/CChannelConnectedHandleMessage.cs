/*
 * Handles server messages received while the client is on the role selection screen: role deletion
 * results, new-connection results and kick notices. The constructor maps protocol type names to
 * handler methods in the inherited table. Deletion results read the pending role ID kept by
 * CChannelConnectedState, update the shared role list in GameInfo, and then either refresh the
 * selection UI or move to role creation. Kick notices record their reason on that same state so
 * its disconnect handling can pick the alert text, then log out through the SDK.
 */
using System;
using TorteVia_Mobile_NETLIB;
using vallerel;
namespace AssemblyCSharp
{
	public class CChannelConnectedHandleMessage : CClientHandleMessage
	{
		public CChannelConnectedHandleMessage()
		{
			base.m_MsgHandleMap.Add("vallerel.S2C_CtrlRoleDeleteResult", new OnHandleOneMessage(this.OnRoleDeletedHandleMessage));
			base.m_MsgHandleMap.Add("vallerel.S2C_CtrlNewConnectResult", new OnHandleOneMessage(this.OnNewConnectResult));
			base.m_MsgHandleMap.Add("vallerel.S2C_CtrlKickedNotify", new OnHandleOneMessage(this.OnCtrlKicked));
		}

		private void OnRoleDeletedHandleMessage(CNetRecvMsg msg)
		{
			S2C_CtrlRoleDeleteResult s2C_CtrlRoleDeleteResult = msg.DeSerializeProtocol<S2C_CtrlRoleDeleteResult>();
			uint uRetCode = s2C_CtrlRoleDeleteResult.uRetCode;
			// Return code 0 is success. Code 6 gets its own alert text, and any other non-zero
			// code gets a generic failure alert.
			if (uRetCode != 0u)
			{
				if (uRetCode != 6u)
				{
					UIMgr.instance.CallAlertWindow("删除角色失败");
				}
				else
				{
					UIMgr.instance.CallAlertWindow("提示玩家仙树被锁定，不能删除角色");
				}
			}
			else
			{
				// Stays 0 if the current state is no longer CChannelConnectedState, so the lookup
				// below then matches only a role whose ID is 0.
				ulong deleteRoleId = 0uL;
				CChannelConnectedState cChannelConnectedState = GameClient.Instance.ClientFSM.CUR_STATE as CChannelConnectedState;
				if (cChannelConnectedState != null)
				{
					deleteRoleId = cChannelConnectedState.DeleteRoleID;
				}
				Predicate<BaseRoleInfo> match = delegate(BaseRoleInfo role)
				{
					return role.uRoleID == deleteRoleId;
				};
				// Only the first role in the shared list with the pending ID is removed.
				BaseRoleInfo item = Singleton<GameInfo>.Instance.RoleList.Find(match);
				Singleton<GameInfo>.Instance.RoleList.Remove(item);
				// Deleting the last role leaves nothing to select, so the select screen closes and
				// the client moves to role creation. Otherwise the UI is told which ID to drop
				// from its list.
				if (Singleton<GameInfo>.Instance.RoleList.Count == 0)
				{
					UIMgr.instance.CloseUi<UISelectRole>();
					GameClient.Instance.GotoState(ClientState.CreateRole);
				}
				else
				{
					UIMgr.instance.SendMessage<UISelectRole, ulong>("DeleteRoleFromUI", deleteRoleId);
				}
			}
		}

		private void OnNewConnectResult(CNetRecvMsg msg)
		{
		}

		private void OnCtrlKicked(CNetRecvMsg msg)
		{
			S2C_CtrlKickedNotify s2C_CtrlKickedNotify = msg.DeSerializeProtocol<S2C_CtrlKickedNotify>();
			// The numeric reason is cast directly. A value with no case below leaves reasonText
			// null, and the text is used only for the debug log.
			KickReason kickReason = (KickReason)s2C_CtrlKickedNotify.uReason;
			string reasonText = null;
			switch (kickReason)
			{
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
			// Storing the reason lets CChannelConnectedState.OnDisconnected show the relogin text
			// instead of the generic connection-failed text.
			CChannelConnectedState cChannelConnectedState = GameClient.Instance.ClientFSM.CUR_STATE as CChannelConnectedState;
			if (cChannelConnectedState != null)
			{
				cChannelConnectedState.m_eKickReason = kickReason;
			}
			// This picks the same text as the state's disconnect alert: KR_RELOGIN gets its own
			// message, and every other reason gets the connection-failed message. For example, a
			// KR_TIMEOUT notice logs out with the connection-failed text.
			string logoutMsg = StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED);
			if (kickReason == KickReason.KR_RELOGIN)
			{
				logoutMsg = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
			}
			ZwSdkFunc.Logout4SDK(logoutMsg);
		}
	}
}
