/*
 * Holds the AI stunned until the actor's stun flag clears or the duration from an AIC_STUN command
 * runs out, then returns to deciding. All other commands are ignored.
 */
using UnityEngine;
namespace AssemblyCSharp
{
	public class AIStunState: AIStateBase
	{
        float m_startTime;
        float m_duration;
		public AIStunState()
		{

		}
		//进入状态
		public override void Begin(int nPreState)
		{


		}

		//状态逻辑
		public override void Tick(float fElaps)
		{

            if(!AI_PROXY.ACTOR.m_bInStunState)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            }
            // For example, a stun received at 5.0 with duration 2 ends once Time.time passes 7.0.
            float fTime = Time.time - m_startTime;
            if (fTime > m_duration)
            {
                AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
            }
		}

		//状态退出
		public override void End(int nNextState)
		{
	
		}

		//处理AI指令
		public override void HandleAICommand(AICommand kAiCommand)
		{
            if(kAiCommand.TYPE == AICommandType.AIC_STUN)
            {
                // A repeated AIC_STUN restarts the timer with the new duration.
                m_startTime = Time.time;
                m_duration = ((AIStunCommand)kAiCommand).duration;
            }
		}

		public override string ToString()
		{
			return "眩晕";
		}

	}
}
