/*
 * Keeps the actor idle and facing its target, gives the boss defend skill queue the first turn
 * each tick, and returns to deciding once AI_TEMPLATE.StandTime has passed.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIStandState : AIStateBase
    {
        float m_standTiming;
        public AIStandState()
        {

        }
        ~AIStandState()
        {

        }
        public override void Begin(int nPreState)
        {
            AI_PROXY.ACTOR.p_kPerformerController.Idle();
            // The entry time is the start mark; 0 is reserved to mean not timing.
            m_standTiming = Time.time;
        }
        public override void Tick(float fElaps)
        {
            // Without a target entity, the state neither turns nor times out.
            if (AI_PROXY.TargetPlayer == null || AI_PROXY.TargetPlayer.p_kEntityObject == null)
                return;
            AI_PROXY.ACTOR.FaceToTarget(AI_PROXY.TargetPlayer.p_kEntityObject.p_kModelPlace);
            //判断是否boss技能队列执行
            if (AI_PROXY.TickBossDefendSkill())
                return;

            //AI策略中站立时间超时则决策 m_standTiming = 0f表示没有开始计时
            if (m_standTiming != 0f && Time.time - m_standTiming >= AI_PROXY.AI_TEMPLATE.StandTime)
            {
                // For example, with StandTime 2 and entry at 10.0, the FSM returns to decision at
                // 12.0 or later, and the mark is cleared so this fires only once. Ticks in which
                // TickBossDefendSkill returned true skip this check.
                m_standTiming = 0f;
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            }
        }
        public override void End(int nNextState)
        {

        }
        public override void HandleAICommand(AICommand kAiCommand)
        {
            // A repeated AIC_STAND is ignored; any other command goes through the decision state.
            if (kAiCommand.TYPE == AICommandType.AIC_STAND)
                return;
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }

        public override string ToString()
        {
            return "站立";   
        }
    }
}
