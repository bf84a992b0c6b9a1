/*
 * Watches reported combat power against a target and asks the player's task system to recheck a
 * task once that target is first reached. The target and task id come from attributes, and each
 * CombatPowerCount event overwrites the current value. Completion itself is never computed here;
 * it is only what SetCompleteState last stored. Clone copies target, value and task id but starts
 * the copy unsent and incomplete.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskCombatPower : CompleteTaskCondition
    {
        public ZWCompleteTaskCombatPower(uint completeTaskType)
        {
            m_taskCompleteConditionType = completeTaskType;
        }

        private uint m_uMaxCount;

        private uint m_uCurCount;

        private bool m_IsSendMsg = false;

        private bool m_IsComplete = false;

        /// <summary>
        /// uint.MaxValue means no id attribute was given; OnLogicEvent requests no recheck in that
        /// case.
        /// </summary>
        private uint m_uCurTaskId = uint.MaxValue;

        public uint CurCount
        {
            set { m_uCurCount = value; }
            get { return m_uCurCount; }
        }

        public uint MaxCount
        {
            get { return m_uMaxCount; }
        }

        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_IsComplete;
        }
        public override void SetAttribute(string attributeName, string attributeValue)
        {
            base.SetAttribute(attributeName, attributeValue);

            if ("ZhanDouLi" == attributeName)
            {
                m_uMaxCount = uint.Parse(attributeValue);
            }

            if("id" == attributeName)
            {
                m_uCurTaskId = uint.Parse(attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            m_uCurCount = memoryArchive.GetUInt();
        }

        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskCombatPower(m_taskCompleteConditionType);
        }

        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskCombatPower condition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskCombatPower;
            condition.CompleteConditionBrief = CompleteConditionBrief;
            condition.m_uMaxCount = m_uMaxCount;
            condition.m_uCurCount = m_uCurCount;
            condition.m_uCurTaskId = m_uCurTaskId;
            condition.m_IsSendMsg = false;
            condition.m_IsComplete = false;
            return condition;
        }

        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.CombatPowerCount)
            {
                // Args[0] must hold a boxed int, or the unboxing cast throws InvalidCastException.
                int combatPower = (int)logicEvent.Args[0];
                m_uCurCount = (uint)combatPower;
                // Fires once: with a target of 5000, a report of 4800 does nothing, 5200 triggers
                // the recheck, and a later 6000 is ignored because m_IsSendMsg is already set.
                if (m_uCurCount >= m_uMaxCount && !m_IsSendMsg)
                {
                    // Set before the id check, so even the warning path counts as the one attempt.
                    m_IsSendMsg = true;
                    if (m_uCurTaskId == uint.MaxValue)
                    {
                        DebugConsole.LogWarning(string.Format("完成任务条件任务ID：{0}错误", m_uCurTaskId));
                        return false;
                    }
                    GameClient.Instance.SelfPlayer.Data.TaskSystem.CheckTaskState(m_uCurTaskId);
                }
                return true;
            }
            return false;
        }

        public override uint GetCompleteConditionCurrentValue()
        {
            return CurCount;
        }

        public override uint GetCompleteConditionTargetValue()
        {
            return MaxCount;
        }

        /// <summary>
        /// Passing true also marks the recheck as sent, so no further requests follow; false
        /// re-arms the one-time recheck.
        /// </summary>
        public void SetCompleteState(bool bIsComplete)
        {
            m_IsComplete = bIsComplete;
            m_IsSendMsg = bIsComplete;
        }
    }
}
