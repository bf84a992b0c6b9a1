/*
 * Take condition that allows a task only for players whose "schooltype" attribute equals the
 * configured "playertype" value.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ZWTakeTaskPlayertype : TakeTaskCondition {
		uint m_playerType;
		
		public ZWTakeTaskPlayertype(uint takeTaskType) {
			m_takeTaskType = takeTaskType;
		}

		public override void SetAttribute (string attributeName, string attributeValue) {
			if (attributeName == "playertype") {
				m_playerType = uint.Parse(attributeValue);
			}
		}
		
		public override bool IsCanTake (PlayerData playerData, ref int errorCode) {
			// The check is an exact match, so a player of any other type is refused.
			return playerData.GetAttribute("schooltype").AttributeValue.AsUInt() == m_playerType;
		}
		
		public override TakeTaskCondition CreateObject () {
			return new ZWTakeTaskPlayertype(m_takeTaskType);
		}
	}
}
