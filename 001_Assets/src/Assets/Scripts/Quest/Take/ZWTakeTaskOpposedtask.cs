/*
 * Take condition that refuses a task once the player has completed the configured opposed task.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ZWTakeTaskOpposedtask : TakeTaskCondition {
		uint m_opposedTaskId;
		
		public ZWTakeTaskOpposedtask(uint takeTaskType) {
			m_takeTaskType = takeTaskType;
		}
		
		public override void SetAttribute (string attributeName, string attributeValue) {
			if (attributeName == "opposedtask") {
				m_opposedTaskId = uint.Parse(attributeValue);
			}
		}
		
		public override bool IsCanTake (PlayerData playerData, ref int errorCode) {
			TaskSet taskSet = playerData.TaskSystem.TaskSet;
			// The check is against completed tasks only, so the opposed task being in progress
			// does not block taking.
			if (taskSet.IsTaskCompleted(m_opposedTaskId)) {
				return false;
			}
			
			return true;
		}
		
		public override TakeTaskCondition CreateObject () {
			return new ZWTakeTaskOpposedtask(m_takeTaskType);
		}
	}
}
