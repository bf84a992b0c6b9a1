/*
 * The auto-fight walk state. A walk command turns the actor toward its point and starts
 * MoveToPlace with Arrive as the callback. Arriving, or leaving peace mode, returns the FSM to
 * decision. Any other command goes to decision and is passed on again. Resume restarts the walk to
 * the stored point.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AutoWalkState : AutoStateBase
    {
        private Vector3 m_targetPoint;
        private bool m_bHasTarget = false;

        public AutoWalkState()
        {
        }

        public override void Begin(int nPreState)
        {
            // Clearing the flag drops a target from an earlier visit, so Resume does not restart
            // an old walk.
            m_bHasTarget = false;
        }

        public override void Tick(float fElaps)
        {
            //出现敌人(进入战斗)则重新决策
            if (GameClient.Instance.p_kWorld.p_eGameStateType != GameStateType.PEACE)
            {
                Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            }
        }

        public override void End(int nNextState)
        {
            m_bHasTarget = false;
        }

        public override void HandleAutoCommand(AutoCommand kAutoCommand)
        {
            if (kAutoCommand.TYPE == AutoCommandType.AUTOC_WALK)
            {
                m_targetPoint = ((AutoWalkCommand)kAutoCommand).TargetPoint;
                m_bHasTarget = true;
                Walk();
                return;
            }
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            Auto_PROXY.HandleAutoCommand(kAutoCommand);
        }

        void Walk()
        {
            Auto_PROXY.ACTOR.FaceToTarget(m_targetPoint);
            Auto_PROXY.ACTOR.p_kPerformerController.MoveToPlace(m_targetPoint, Arrive);
        }

        //走到目标点后重新决策
        void Arrive()
        {
            // The move can finish after the FSM has left this state; this check keeps a late
            // arrival from forcing another state into decision.
            if (Auto_PROXY.FSM.CUR_STATE != this)
            {
                return;
            }
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
        }

        public override void Resume()
        {
            if (m_bHasTarget)
            {
                Walk();
            }
        }

        public override string ToString()
        {
            return "行走";
        }
    }
}
