/*
 * Client side of the four-phase turn-card activity. Its methods build the card-flip, exchange and
 * sell-all requests and send them to the server through NetWorkMgr, each carrying at most one uint
 * parameter. A red-dot check shows the hint only while the activity is Closed or Opening, the
 * player's level meets the open level, and the "fourphasetimes" attribute is zero.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;

namespace AssemblyCSharp
{
	public class ActivityFourPhaseTurnCard : Activity
	{
		/// <summary>
		/// Starts in None and active. ActivityMgr.Init later sets it to Opening, and server syncs
		/// then overwrite that.
		/// </summary>
		public  ActivityFourPhaseTurnCard() : base(ActivityID.FourPhaseTurnCard)
		{
			State = ActivityState.None;
			SetActive(true);
		}
		
		private void Update()
		{
		}
		
		public void SendTurnCardRequest(uint uCardIndex)
		{
			C2S_FourPhase_TurnUpCard_Request kMessage = new C2S_FourPhase_TurnUpCard_Request();
			kMessage.CardIndex = uCardIndex;
			NetWorkMgr.NetWork.SendNetMessage<C2S_FourPhase_TurnUpCard_Request>(kMessage);
		}
		
		public void SendExchangeRequest(uint uExchangeType)
		{
			C2S_FourPhase_Exchange_Request kMessage = new C2S_FourPhase_Exchange_Request();
			kMessage.ExchangeType = uExchangeType;
			NetWorkMgr.NetWork.SendNetMessage<C2S_FourPhase_Exchange_Request>(kMessage);
		}
		
		public void SendSellAllRequest()
		{
			C2S_FourPhase_SellAll_Request kMessage = new C2S_FourPhase_SellAll_Request();
			NetWorkMgr.NetWork.SendNetMessage<C2S_FourPhase_SellAll_Request>(kMessage);
		}

		public bool IsShowRedPoint()
		{
			if(ActivityState.Closed != State
			   && ActivityState.Opening != State) {
				return false;
			}
		
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.ActivityOpenInfo.SystemOpenLvl)
			{
				return false;
			}

			// For example, a player who already has one play counted gets 1 here, so the dot stays
			// hidden.
			bool bIsShowRedPoint = GameClient.Instance.SelfPlayer.Data.GetAttribute("fourphasetimes").AttributeValue.AsUInt() == 0;
			return bIsShowRedPoint;
		}
	}
}
