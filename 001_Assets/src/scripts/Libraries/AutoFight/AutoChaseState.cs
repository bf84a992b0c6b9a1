/*
 * Moves the player to a spot from which the selected skill can reach the target. Each Tick checks
 * whether the last chosen point is still in range. If it is not and the actor may move, the state
 * picks a point on one x side of the target, at a pad distance and a random z near the target, and
 * pulls it to the region edge if it lies outside. It then calls MoveToPlace with Attack as the
 * callback. Attack sends an AUTOC_SKILL for the controller's SkillID through this state, which
 * leaves for decision and forwards it.
 */
using UnityEngine;
namespace AssemblyCSharp
{
    public class AutoChaseState : AutoStateBase
    {
        /// <summary>
        /// The last destination. It starts at the actor's own position, so the first Tick tests
        /// range from where the actor stands.
        /// </summary>
        private Vector3 m_targetPoint;

        public AutoChaseState()
        {
        }
        ~AutoChaseState()
        {
        }

        public override void Begin(int nPreState)
        {
            m_targetPoint = Auto_PROXY.ACTOR.p_kEntityObject.p_kPlace;
        }

        public override void Tick(float fElaps)
        {
            //目标是否已经消失或死亡
            if (Auto_PROXY.TARGETMONSTER == null || !Auto_PROXY.TARGETMONSTER.p_bAlive)
            {
                Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
                return;
            }
            /**
             * 需要追击目标或者使用技能已超攻击范围
             */ 
            if (AIHelp.IsNeedChase(m_targetPoint, 
                Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace, 
                Auto_PROXY.SKILLRANGE))
            {
                //判断是否允许移动
                if (Auto_PROXY.ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
                {
                    //获得追击目标攻击范围外的一点
                    bool nextRight = Auto_PROXY.ACTOR.p_kEntityObject.p_kPlace.x < Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.x;
                    // The actor approaches from the side it is on, but switches sides when that
                    // spot would fall past the region edge. For example, with the target at x 5,
                    // SKILLRANGE.x 2 and xMin 4, 5−2 < 4, so the actor goes to the target's right.
                    if (nextRight)
                    {
                        if (Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.x - Auto_PROXY.SKILLRANGE.x 
                            < GameClient.Instance.p_kWorld.p_kScene.m_kRegion.xMin)
                            nextRight = false;
                    }
                    else
                    {
                        if (Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.x + Auto_PROXY.SKILLRANGE.x
                            > GameClient.Instance.p_kWorld.p_kScene.m_kRegion.xMax)
                            nextRight = true;
                    }
                    // pad is 0.8 of the maximum x range when that still exceeds the minimum,
                    // otherwise the full maximum. For example, (1,3,1) gives 2.4 > 1, so pad is
                    // 2.4, while (2.5,3,1) gives 2.4 ≤ 2.5, so pad is 3.
                    float pad = 0.8f * Auto_PROXY.SKILLRANGE.y > Auto_PROXY.SKILLRANGE.x ?
                        0.8f * Auto_PROXY.SKILLRANGE.y : Auto_PROXY.SKILLRANGE.y;
                    float targetX = nextRight ?
                        Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.x - pad :
                        Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.x + pad;

                    // z is drawn within 80% of the z range on either side, which keeps it inside
                    // the z limit.
                    float targetZ = UnityEngine.Random.Range(
                        Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.z - .8f * Auto_PROXY.SKILLRANGE.z,
                        Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.z + .8f * Auto_PROXY.SKILLRANGE.z);
                    //如果目标地点不在区域中则获得玩家与目标的正确地点
                    if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(new Vector2(targetX, targetZ)))
                    {
                        Line l = new Line();
                        l.m_kNode = new Vector2(Auto_PROXY.ACTOR.p_kEntityObject.p_kPlace.x,
                            Auto_PROXY.ACTOR.p_kEntityObject.p_kPlace.z);
                        l.m_kNode2 = new Vector2(targetX, targetZ);
                        Vector2 kPoint = GameClient.Instance.p_kWorld.p_kScene.GetRegionEdgeXPlace(l);
                        targetX = kPoint.x;
                        targetZ = kPoint.y;
                    }
                    // Later range checks test this destination rather than the actor's live
                    // position, so no new move is issued while the actor heads to a point that is
                    // in range.
                    m_targetPoint = new Vector3(targetX, Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace.y, targetZ);
                    Auto_PROXY.ACTOR.p_kPerformerController.MoveToPlace(m_targetPoint, Attack);
                }
            }
        }

        public override void End(int nNextState)
        {

        }

        //处理AutoAI指令
        public override void HandleAutoCommand(AutoCommand kAutoCommand)
        {
            if (kAutoCommand.TYPE == AutoCommandType.AUTOC_CHASE)
            {
                // A repeated chase command runs a Tick at once instead of waiting for the next
                // frame.
                Tick(0f);
                return;
            }
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            Auto_PROXY.HandleAutoCommand(kAutoCommand);
            return;
        }

        void Attack()
        {
            AutoSkillCommand cmd = new AutoSkillCommand(Auto_PROXY.SkillID);
            HandleAutoCommand(cmd);
        }
        public override void Resume()
        {
            // Resume reissues the move to the last chosen point, with the same Attack callback.
            Auto_PROXY.ACTOR.p_kPerformerController.MoveToPlace(m_targetPoint, Attack);
        }

        //返回当前AI逻辑思维
        public override string ToString()
        {
            return "追击";
        }
    }
}
