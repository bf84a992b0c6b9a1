/*
 * Wandering state for the monster AI. On the first tick where moving is allowed, it picks a random
 * point one to MinAroundRange units from the target, or from the actor when there is no target. A
 * point outside the scene region is moved to the region edge, and one move is issued. Arriving
 * switches to standing, while five seconds in the state or any command other than wander returns
 * control to decision.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIAroundState : AIStateBase
    {
        //游走的最长时间, 超过则重新决策
        const float MAX_AROUND_TIME = 5f;

        /// <summary>
        /// Set once the move is issued so later ticks don't pick a new point mid-walk; Begin and
        /// End clear it.
        /// </summary>
        bool mMoving;
        float m_fBeginTime;

        public AIAroundState()
        {
        }

        public override void Begin(int nPreState)
        {
            mMoving = false;
            m_fBeginTime = Time.time;
        }

        public override void Tick(float fElaps)
        {
            if (Time.time - m_fBeginTime > MAX_AROUND_TIME)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
                return;
            }
            if (mMoving)
            {
                return;
            }
            if (!AI_PROXY.ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
            {
                return;
            }

            //在目标(没有目标时为自己)周围随机选一点
            Vector3 p = AI_PROXY.ACTOR.p_kEntityObject.p_kPlace;
            Entity kTarget = AI_PROXY.TargetPlayer;
            if (kTarget != null && kTarget.p_kEntityObject != null)
            {
                p = kTarget.p_kEntityObject.p_kPlace;
            }
            // Max keeps the range at least one so Random.Range never gets a reversed interval; a
            // MinAroundRange of 0.5 yields exactly one unit.
            float fRange = Mathf.Max(1f, AI_PROXY.AI_TEMPLATE.MinAroundRange);
            float randDist = Random.Range(1f, fRange);
            float randAngle = Random.Range(0, Mathf.PI * 2);
            // A polar offset on the ground plane; y stays at the centre's height.
            p.x = p.x + (Mathf.Cos(randAngle)) * randDist;
            p.z = p.z + (Mathf.Sin(randAngle)) * randDist;
            //如果目标地点不在区域中则获得正确地点
            if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(new Vector2(p.x, p.z)))
            {
                Line l = new Line();
                l.m_kNode = new Vector2(AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.x, AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.z);
                l.m_kNode2 = new Vector2(p.x, p.z);
                // An outside point is replaced by what GetRegionEdgeXPlace returns for the line
                // from the actor to it, keeping the actor's own height.
                Vector2 kPoint = GameClient.Instance.p_kWorld.p_kScene.GetRegionEdgeXPlace(l);
                p = new Vector3(kPoint.x, AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.y, kPoint.y);
            }
            mMoving = true;
            AI_PROXY.ACTOR.p_kPerformerController.MoveToPlace(p, MoveEnd);
        }

        public override void End(int nNextState)
        {
            mMoving = false;
        }

        public override void HandleAICommand(AICommand kAiCommand)
        {
            if (kAiCommand.TYPE == AICommandType.AIC_AROUND)
            {
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            AI_PROXY.HandleAICommand(kAiCommand);
        }

        //走到后面向目标站立
        void MoveEnd()
        {
            // The move callback can arrive after the state has changed; this guard keeps a late
            // arrival from overriding the newer state.
            if (AI_PROXY.FSM.CUR_STATE != this)
            {
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_STAND);
        }

        public override string ToString()
        {
            return "游走";
        }
    }
}
