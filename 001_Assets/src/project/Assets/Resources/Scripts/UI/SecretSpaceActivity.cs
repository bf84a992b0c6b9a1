/*
 * Decides whether the secret-space activity shows a red dot. The activity must be Closed or
 * Opening and the player must be at or above the open level. The dot then shows if dungeon runs
 * remain under the table maximum or any reward record is pending.
 */
using vallerel;
using TorteVia_Mobile_NETLIB;
using Data;

namespace AssemblyCSharp
{
	public class SecretSpaceActivity:Activity
	{
		public SecretSpaceActivity():base(ActivityID.SecretSpace)
		{
		}

		public bool IsShowRedPoint()
		{
			if(ActivityState.Closed != State
			   && ActivityState.Opening != State) {
				return false;
			}

			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.MiJing.SystemOpenLvl)
			{
				return false;
			}

			// For example, MaxTimes 3 with 3 runs used gives 0, which fails the first test. The
			// dot still shows if RewardList holds entries.
			bool bIsShowRedPoint = SecretSpaceTable.instance.MaxTimes - GameClient.Instance.SelfPlayer.Data.GetAttribute(PlayerAttributeType.SECRET_DUNGEON_TIMES).AttributeValue.AsInt() > 0
			                        || SecretRecord.instance.RewardList.Count != 0;
			return bIsShowRedPoint;
		}
	}
}
