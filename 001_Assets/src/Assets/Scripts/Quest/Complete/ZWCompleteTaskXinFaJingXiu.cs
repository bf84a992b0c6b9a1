/*
 * Quest completion condition met when the number of XinFaJingXiu logic events reaches a target.
 * SetAttribute takes the target from "XinFaJingXiuCount", DeSerialize loads the count so far, and
 * OnLogicEvent adds one per matching event. Clone asks the factory for the prototype of this
 * condition type, creates a new object from it, and copies the brief, the count and the target.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ZWCompleteTaskXinFaJingXiu : CompleteTaskCondition {
		uint m_uMaxCount;
		uint m_uCurCount;
		
		public ZWCompleteTaskXinFaJingXiu(uint completeTaskType) {
			m_taskCompleteConditionType = completeTaskType;
		}
		
		public uint CurCount {
			get {
				return m_uCurCount;
			}
			set {
				m_uCurCount = value;
			}
		}
		
		public uint MaxCount {
			get {
				return m_uMaxCount;
			}
		}
		
		public override bool IsConditionComplete(ref int errorCode) {
			// Completion is a plain comparison, so a count of 3 against a target of 3 already
			// counts as done.
			return m_uCurCount >= m_uMaxCount;
		}
		
		public override void SetAttribute (string attributeName, string attributeValue) {
			base.SetAttribute(attributeName, attributeValue);
			if ("XinFaJingXiuCount" == attributeName) {
				m_uMaxCount = uint.Parse(attributeValue);
			}
		}
		
		public override void DeSerialize (MemoryArchive memoryArchive) {
			m_uCurCount = memoryArchive.GetUInt();
		}
		
		public override CompleteTaskCondition CreateObject () {
			return new ZWCompleteTaskXinFaJingXiu(m_taskCompleteConditionType);
		}
		
		public override CompleteTaskCondition Clone()
		{
			ZWCompleteTaskXinFaJingXiu cloneObject = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskXinFaJingXiu;
			cloneObject.CompleteConditionBrief = CompleteConditionBrief;
			cloneObject.m_uCurCount = m_uCurCount;
			cloneObject.m_uMaxCount = m_uMaxCount;
			return cloneObject;
		}
		
		public override bool OnLogicEvent (LogicEvent logicEvent) {
			if (logicEvent.Type == LogicEventType.XinFaJingXiu) {
				// There is no cap, so the count keeps growing after the target and true is still
				// returned.
				CurCount = CurCount + 1;
				return true;
			}
			
			return false;
		}
		
		public override uint GetCompleteConditionCurrentValue()
		{
			return m_uCurCount;
		}
		
		public override uint GetCompleteConditionTargetValue(){
			return m_uMaxCount;
		}
	}
}
