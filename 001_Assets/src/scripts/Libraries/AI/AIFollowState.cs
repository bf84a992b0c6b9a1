/*
 * Keeps an AI actor near its supervisor. When the gap exceeds MinAroundRange, it walks to a random
 * point around the supervisor, pulled to the region edge if that point lies outside. It waits for
 * the actor's ActionEnd before picking another point. Any entity on the other side, or any command
 * other than AIC_FOLLOW, sends it back to the decision state.
 */
using UnityEngine;
namespace AssemblyCSharp
{
	public class AIFollowState:AIStateBase
    {
        /// <summary>
        /// True from the moment a move is issued until ActionEnd fires, so the actor is not
        /// redirected every tick.
        /// </summary>
        bool mMoving;
		public AIFollowState()
		{
		}
		public override void Begin(int nPreState)
        {
            mMoving = false;
            // Removed again in End, so MoveEnd only reacts while this state is current.
            AI_PROXY.ACTOR.ActionEnd += MoveEnd;
        }
        public override void Tick(float fElaps)
        {
            if (GameClient.Instance.p_kWorld.p_kEntityFinder.QueryOtherSideEntity(AI_PROXY.ACTOR).Count > 0)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
                return;
            }
            if (mMoving)
                return;

            Vector3 v = AI_PROXY.Supervisor.p_kEntityObject.p_kModelPlace - AI_PROXY.ACTOR.p_kEntityObject.p_kModelPlace;
            // The distances are compared squared, which avoids a square root; with MinAroundRange
            // 3 the actor moves only once it is farther than 3 (squared 9).
            if (v.sqrMagnitude > AI_PROXY.AI_TEMPLATE.MinAroundRange * AI_PROXY.AI_TEMPLATE.MinAroundRange)
            {
                Vector3 p = AI_PROXY.Supervisor.p_kEntityObject.p_kModelPlace;
                float randDist = Random.Range(1, AI_PROXY.AI_TEMPLATE.MinAroundRange);
                // Polar offset on the x/z ground plane: an angle between 0 and 2π and a distance
                // from 1 to MinAroundRange, while y keeps the supervisor's height.
                float randAngle = Random.Range(0, Mathf.PI * 2);
                p.x = p.x + (Mathf.Cos(randAngle)) * randDist;
                p.z = p.z + (Mathf.Sin(randAngle)) * randDist;
                //如果目标地点不在区域中则获得玩家与目标的正确地点
                if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion((new Vector2(p.x, p.z))))
                {
                    Line l = new Line();
                    l.m_kNode = new Vector2(AI_PROXY.ACTOR.p_kEntityObject.p_kModelPlace.x, AI_PROXY.ACTOR.p_kEntityObject.p_kModelPlace.z);
                    l.m_kNode2 = new Vector2(p.x, p.z);
                    // An out-of-region point is replaced by the point GetRegionEdgeXPlace returns
                    // for the segment from the actor to that point, at the actor's own height.
                    Vector2 kPoint = GameClient.Instance.p_kWorld.p_kScene.GetRegionEdgeXPlace(l);
                    p = new Vector3(kPoint.x, AI_PROXY.ACTOR.p_kEntityObject.p_kModelPlace.y, kPoint.y);
                }
                AI_PROXY.ACTOR.p_kPerformerController.MoveToPlace(p);
                AI_PROXY.ACTOR.FaceToTarget(AI_PROXY.Supervisor.p_kEntityObject.p_kModelPlace);
                mMoving = true;
            }
        }
        public override void HandleAICommand(AICommand kAiCommand)
        {
            if(kAiCommand.TYPE == AICommandType.AIC_FOLLOW)
            {
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            AI_PROXY.HandleAICommand(kAiCommand);
        }
        void MoveEnd()
        {
            mMoving = false;
        }
		public override void End(int nNextState)
        {
            AI_PROXY.ACTOR.ActionEnd -= MoveEnd;
        }

        public override string ToString()
        {
            return "跟随";
        }
	}
}
