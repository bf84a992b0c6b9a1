/*
 * Walks an ActivityMonster to its p_kTargetPos and issues a new move whenever that position
 * changes; for any other actor type it does nothing. Commands other than AIC_TOPLACE send the FSM
 * back to decision and are passed on through the controller.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIToPlaceState : AIStateBase
    {
        /// <summary>
        /// The last target sent to the controller; Tick compares against it so that a move is
        /// reissued only when the target changes.
        /// </summary>
        Vector3 m_vTargetPos = Vector3.zero;
        public AIToPlaceState()
        {

        }
        ~AIToPlaceState()
        {

        }
        public override void Begin(int nPreState)
        {
            ActivityMonster m = AI_PROXY.ACTOR as ActivityMonster;
            if (m != null)
            {
                m_vTargetPos = m.p_kTargetPos;
                // The first move uses MoveToPlaceTermless, while later changes in Tick use
                // MoveToPlace.
                AI_PROXY.ACTOR.p_kPerformerController.MoveToPlaceTermless(m_vTargetPos);
            }
        }
        public override void Tick(float fElaps)
        {
            ActivityMonster m = AI_PROXY.ACTOR as ActivityMonster;
            if (m != null)
            {
                // Equals compares components exactly, so any change, however small, reissues the
                // move.
                if (!m.p_kTargetPos.Equals(m_vTargetPos))
                {
                    m_vTargetPos = m.p_kTargetPos;
                    AI_PROXY.ACTOR.p_kPerformerController.MoveToPlace(m_vTargetPos);
                }
            }
        }
        public override void End(int nNextState)
        {

        }
        public override void HandleAICommand(AICommand kAiCommand)
        {
            if (kAiCommand.TYPE == AICommandType.AIC_TOPLACE)
                return;
            GotoDecisioinState();
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }

        public void GotoDecisioinState()
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
        }
        public override string ToString()
        {
            return "移动到目标点";   
        }
    }
}
