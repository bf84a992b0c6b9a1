/*
 * Take condition that allows a task only when the player's "level" attribute is at least the
 * configured limit.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ZWTakeTaskLevellimit : TakeTaskCondition {
		uint m_limitLevel;
		
		public ZWTakeTaskLevellimit(uint takeTaskType) {
			m_takeTaskType = takeTaskType;
		}

		public uint LimitLevel {
			get {
				return m_limitLevel;
			}
		}
		
		public override void SetAttribute (string attributeName, string attributeValue) {
			if (attributeName == "level") {
				// uint.Parse throws on malformed text. Without a "level" attribute the limit stays
				// 0 and every player passes.
				m_limitLevel = uint.Parse(attributeValue);
			}
		}
		
		public override bool IsCanTake (PlayerData playerData, ref int errorCode) {
			// Equality passes, so a level-10 player meets a limit of 10.
			return playerData.GetAttribute("level").AttributeValue.AsUInt() >= m_limitLevel;
		}

		public override TakeTaskCondition CreateObject() {
			return new ZWTakeTaskLevellimit(m_takeTaskType);
		}
	}
}
