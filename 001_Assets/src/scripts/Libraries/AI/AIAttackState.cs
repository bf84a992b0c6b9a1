/*
 * Attack state. A skill command makes the actor face its target and cast. On success it fires
 * MonsterBubble for monsters and waits for the actor's ActionEnd event to switch to standing. A
 * failed cast, or more than five seconds since the last cast, sends the next tick back to
 * decision. Begin subscribes the ActionEnd handler and End removes it, so each entry pairs one
 * subscription with one removal.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIAttackState : AIStateBase
    {
        //怪物发动攻击(怪物冒泡)
        public static event Action<Monster> MonsterBubble;

        //技能动作的最长时间, 超过则重新决策
        const float MAX_ATTACK_TIME = 5f;

        float m_fBeginTime;
        bool m_bBeat;

        public AIAttackState()
        {
        }

        public override void Begin(int nPreState)
        {
            m_fBeginTime = Time.time;
            // A fresh entry has no cast yet, so the first Tick returns to decision unless a skill
            // command has arrived first.
            m_bBeat = false;
            AI_PROXY.ACTOR.ActionEnd += OnActionEnd;
        }

        public override void Tick(float fElaps)
        {
            //技能没有发动或动作超时则重新决策
            if (!m_bBeat || Time.time - m_fBeginTime > MAX_ATTACK_TIME)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            }
        }

        public override void End(int nNextState)
        {
            AI_PROXY.ACTOR.ActionEnd -= OnActionEnd;
        }

        public override void HandleAICommand(AICommand kAiCommand)
        {
            if (kAiCommand.TYPE == AICommandType.AIC_SKILL)
            {
                uint uSkillID = ((AISkillCommand)kAiCommand).m_skill_id;
                Entity kTarget = AI_PROXY.TargetPlayer;
                if (kTarget != null && kTarget.p_kEntityObject != null)
                {
                    AI_PROXY.ACTOR.FaceToTarget(kTarget.p_kEntityObject.p_kPlace);
                }
                // The timeout restarts at each cast.
                m_fBeginTime = Time.time;
                bool bBeat = AI_PROXY.ACTOR.Beat(uSkillID, AI_PROXY.GetSkillLevel(uSkillID));
                // If the cast already moved the machine to another state, its result is not stored
                // here and no bubble fires.
                if (AI_PROXY.FSM.CUR_STATE != this)
                {
                    return;
                }
                m_bBeat = bBeat;
                if (m_bBeat && MonsterBubble != null && AI_PROXY.ACTOR is Monster)
                {
                    MonsterBubble(AI_PROXY.ACTOR as Monster);
                }
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            AI_PROXY.HandleAICommand(kAiCommand);
        }

        //技能动作结束后站立
        void OnActionEnd()
        {
            // Ignores action ends until a cast in this entry has succeeded.
            if (!m_bBeat)
            {
                return;
            }
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_STAND);
        }

        public override string ToString()
        {
            return "攻击";
        }
    }
}
