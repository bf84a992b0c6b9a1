/*
 * The auto-fight stun state goes back to decision when the actor's stun flag clears or when the
 * time since the last stun command passes that command's duration. Begin sets the duration to 0,
 * so if no stun command arrives, the first Tick after time has moved on leaves this state.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AutoStunState : AutoStateBase
    {
        float m_startTime;
        float m_duration;

        public AutoStunState()
        {
        }

        public override void Begin(int nPreState)
        {
            m_startTime = Time.time;
            m_duration = 0f;
        }

        public override void Tick(float fElaps)
        {
            //眩晕解除或超时则重新决策
            if (!Auto_PROXY.ACTOR.m_bInStunState || Time.time - m_startTime > m_duration)
            {
                Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            }
        }

        public override void HandleAutoCommand(AutoCommand kAutoCommand)
        {
            //眩晕中只接受新的眩晕
            if (kAutoCommand.TYPE == AutoCommandType.AUTOC_STUN)
            {
                m_startTime = Time.time;
                m_duration = ((AutoStunCommand)kAutoCommand).duration;
            }
        }

        public override string ToString()
        {
            return "眩晕";
        }
    }
}
