/*
 * In-game client state that runs the chat connection, the in-game message handler and a
 * client-side heartbeat. Begin creates a fresh CGameHandleMessage on each entry. Tick drives
 * UpdateHeartbeat, which sends a heartbeat every 30 seconds and treats 15 counted seconds without
 * a reset as a disconnect. OnDisconnected tears down chat, the guide and player motion, then sends
 * the player back to login after an alert.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;
using UnityEngine;
namespace AssemblyCSharp
{
	public class CGameState : ClientStateBase
	{
		private float m_fSendHeartMsgTime;

		private bool m_bBeginCalHeartResult;

		private float m_fReceiveHeartMsgTime;

		public KickReason m_eKickReason;

		public CGameState()
		{
		}

		public override void Begin(int nPreState)
		{
			ResMgr.instance.UnLoadBundle("Maps/BJ/CJ_01.zwres", true);
			this.m_fSendHeartMsgTime = 0f;
			this.m_fReceiveHeartMsgTime = 0f;
			this.m_bBeginCalHeartResult = false;
			// Unlike the other states shown, the handler is created on every entry rather than
			// once in the constructor.
			this.m_messageHandler = new CGameHandleMessage();
			NetWorkMgr.NetWork.RegisterHandleMessageClient(this.m_messageHandler);
			base.Begin(nPreState);
			Singleton<ChatMgr>.Instance.ConnectChat();
			SoundManager.instance.StopBackgroundMusic();
		}

		/// <summary>
		/// Connection results are ignored in this state.
		/// </summary>
		public override void OnConnected(bool bSuccessful)
		{
		}

		public override void OnDisconnected()
		{
			base.OnDisconnected();
			Singleton<ChatMgr>.Instance.DisconnectChat();
			Singleton<ZwNoviceGuideMng>.Instance.Close();
			if (GameClient.Instance.SelfPlayer != null)
			{
				GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
			}
			// The kick reason is cleared only after a relogin alert. Any other reason, including
			// KR_HEART_BEAT set by UpdateHeartbeat, gets the connection-failed alert.
			if (this.m_eKickReason == KickReason.KR_RELOGIN)
			{
				UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN), delegate
				{
					Singleton<FontAndAtlasMgr>.Instance.InitLoginAtlas(delegate
					{
						GameClient.Instance.GotoState(ClientState.Login);
					});
				}, true);
				this.m_eKickReason = KickReason.KR_UNKNOWN;
			}
			else
			{
				UIMgr.instance.CallAlertWindow(StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED), delegate
				{
					Singleton<FontAndAtlasMgr>.Instance.InitLoginAtlas(delegate
					{
						GameClient.Instance.GotoState(ClientState.Login);
					});
				}, true);
			}
		}

		public override void End(int nNextState)
		{
			Singleton<ChatMgr>.Instance.DisconnectChat();
		}

		public override void Tick(float fElaps)
		{
			this.UpdateHeartbeat(fElaps);
		}

		/// <summary>
		/// Stops and zeroes the timeout countdown. Until this is called after a send,
		/// UpdateHeartbeat keeps counting toward the 15-second limit.
		/// </summary>
		public void ResetReceiveHeartMsgTime()
		{
			this.m_bBeginCalHeartResult = false;
			this.m_fReceiveHeartMsgTime = 0f;
		}

		public void UpdateHeartbeat(float fElaps)
		{
			if (!NetWorkMgr.NetWork.IsConnected())
			{
				return;
			}
			this.m_fSendHeartMsgTime += fElaps;
			if (this.m_fSendHeartMsgTime >= 30f)
			{
				// Once set, the flag stays on across later sends, and sending does not restart the
				// receive timer.
				this.m_bBeginCalHeartResult = true;
				this.m_fSendHeartMsgTime = 0f;
				C2S_HeartBeat message = new C2S_HeartBeat();
				NetWorkMgr.NetWork.SendNetMessage<C2S_HeartBeat>(message);
			}
			// Frames of 1.5 seconds or more do not count toward the timeout, so a single long
			// stall cannot trip it. Example: after a send, 150 frames of 0.1 s with no reset reach
			// 15 s and trigger a disconnect, while a 2 s frame adds nothing.
			if (this.m_bBeginCalHeartResult && fElaps < 1.5f)
			{
				this.m_fReceiveHeartMsgTime += fElaps;
				if (this.m_fReceiveHeartMsgTime >= 15f)
				{
					this.m_eKickReason = KickReason.KR_HEART_BEAT;
					this.ResetReceiveHeartMsgTime();
					this.OnDisconnected();
				}
			}
		}
	}
}
