/*
 * Chase state. Each tick checks that the target still lives and attacks at once when in skill
 * range. Otherwise it moves the actor to a point beside the target on the actor's side, switching
 * sides when that side would leave the scene region. A new point is picked only once the target
 * leaves skill range of the previous point, so the actor does not re-path every frame. Reaching
 * the point, or being in range, produces a skill command with the controller's selected skill,
 * which goes through decision back to the controller.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIChaseState : AIStateBase
    {
        //怪物开始追击(怪物冒泡)
        public static event Action<Monster> MonsterBubble;

        private Vector3 m_targetPoint;

        public AIChaseState()
        {
        }

        public override void Begin(int nPreState)
        {
            // Starting at the actor's own position makes the first out-of-range tick pick a fresh
            // point, because that point is out of range too.
            m_targetPoint = AI_PROXY.ACTOR.p_kEntityObject.p_kPlace;
            if (MonsterBubble != null && AI_PROXY.ACTOR is Monster)
            {
                MonsterBubble(AI_PROXY.ACTOR as Monster);
            }
        }

        public override void Tick(float fElaps)
        {
            //目标是否已经消失或死亡
            Entity kTarget = AI_PROXY.TargetPlayer;
            if (kTarget == null || !kTarget.p_bAlive || kTarget.p_kEntityObject == null)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
                return;
            }
            Vector3 kTargetPlace = kTarget.p_kEntityObject.p_kPlace;
            Vector3 kSkillRange = AI_PROXY.SKILLRANGE;

            //已在攻击范围内
            if (!AIHelp.IsNeedChase(AI_PROXY.ACTOR.p_kEntityObject.p_kPlace, kTargetPlace, kSkillRange))
            {
                Attack();
                return;
            }

            //目标离开了追击点的攻击范围则重新选择追击点
            if (!AIHelp.IsNeedChase(m_targetPoint, kTargetPlace, kSkillRange))
            {
                // The current point still reaches the target, so the move already issued continues
                // unchanged.
                return;
            }
            //判断是否允许移动
            if (!AI_PROXY.ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
            {
                return;
            }

            //获得追击目标攻击范围外的一点
            Rect kRegion = GameClient.Instance.p_kWorld.p_kScene.m_kRegion;
            // An actor left of the target stops on the target's left, and one on the right stops
            // on its right; if the target sits within one minimum X range of the region edge on
            // that side, the other side is used.
            bool nextRight = AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.x < kTargetPlace.x;
            if (nextRight)
            {
                if (kTargetPlace.x - kSkillRange.x < kRegion.xMin)
                    nextRight = false;
            }
            else
            {
                if (kTargetPlace.x + kSkillRange.x > kRegion.xMax)
                    nextRight = true;
            }
            // SKILLRANGE holds min X, max X and Z; the pad is 80% of max X when that still exceeds
            // min X, else max X itself. Example: range (1, 3, 1) gives 2.4, and (2.5, 3, 1) gives
            // 3.
            float pad = 0.8f * kSkillRange.y > kSkillRange.x ? 0.8f * kSkillRange.y : kSkillRange.y;
            float targetX = nextRight ? kTargetPlace.x - pad : kTargetPlace.x + pad;
            // Z is random within 80% of the Z range around the target, for example within ±0.8 for
            // a Z range of 1.
            float targetZ = UnityEngine.Random.Range(kTargetPlace.z - .8f * kSkillRange.z, kTargetPlace.z + .8f * kSkillRange.z);

            //如果目标地点不在区域中则获得与目标的正确地点
            if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(new Vector2(targetX, targetZ)))
            {
                // An outside point is replaced by what GetRegionEdgeXPlace returns for the line
                // from the actor to it.
                Line l = new Line();
                l.m_kNode = new Vector2(AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.x, AI_PROXY.ACTOR.p_kEntityObject.p_kPlace.z);
                l.m_kNode2 = new Vector2(targetX, targetZ);
                Vector2 kPoint = GameClient.Instance.p_kWorld.p_kScene.GetRegionEdgeXPlace(l);
                targetX = kPoint.x;
                targetZ = kPoint.y;
            }
            m_targetPoint = new Vector3(targetX, kTargetPlace.y, targetZ);
            // Attack runs when the move finishes, and meanwhile later ticks skip re-pathing while
            // the target stays within range of this point.
            AI_PROXY.ACTOR.p_kPerformerController.MoveToPlace(m_targetPoint, Attack);
        }

        public override void End(int nNextState)
        {
        }

        public override void HandleAICommand(AICommand kAiCommand)
        {
            if (kAiCommand.TYPE == AICommandType.AIC_CHASE)
            {
                // A repeated chase command just runs one extra tick straight away.
                Tick(0f);
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            AI_PROXY.HandleAICommand(kAiCommand);
        }

        //到达攻击范围后发动技能
        void Attack()
        {
            // Ignores a move completion that arrives after the state has changed.
            if (AI_PROXY.FSM.CUR_STATE != this)
            {
                return;
            }
            // A skill command is not CHASE, so HandleAICommand switches to decision and has the
            // controller pass the command on to that state.
            HandleAICommand(new AISkillCommand(AI_PROXY.SkillID));
        }

        public override string ToString()
        {
            return "追击";
        }
    }
}
