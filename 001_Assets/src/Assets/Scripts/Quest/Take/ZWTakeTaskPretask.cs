/*
 * Take condition that allows a task only after the player has completed the configured
 * prerequisite task, whose id is exposed through PretaskId.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ZWTakeTaskPretask : TakeTaskCondition {
		uint m_pretaskId;
		
		public ZWTakeTaskPretask(uint takeTaskType) {
			m_takeTaskType = takeTaskType;
		}

		public uint PretaskId	{
			get	{
				return m_pretaskId;
			}
		}
		
		public override void SetAttribute (string attributeName, string attributeValue) {
			if (attributeName == "pretask") {
				// The id is read from the "pretask" attribute; uint.Parse throws on non-numeric
				// text.
				m_pretaskId = uint.Parse(attributeValue);
			}
		}
		
		public override bool IsCanTake (PlayerData playerData, ref int errorCode) {
			TaskSet taskSet = playerData.TaskSystem.TaskSet;
			// Completion alone decides the result, and an uncompleted prerequisite always yields
			// false.
			if (taskSet.IsTaskCompleted(m_pretaskId)) {
				return true;
			}
			
			return false;
		}
		
		public override TakeTaskCondition CreateObject () {
			return new ZWTakeTaskPretask(m_takeTaskType);
		}
	}
}
