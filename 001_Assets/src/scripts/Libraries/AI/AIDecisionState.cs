/*
 * Runs the monster AI's decision logic each tick while it holds no command, and switches the FSM
 * to the state that matches a command once one arrives. HandleAICommand only stores the latest
 * command, so the switch happens on the next Tick rather than at once. Each dispatch changes the
 * FSM state first and then hands the same command back through the controller. Several other AI
 * states return here with commands they do not handle, which makes this state the dispatch point.
 * End clears the stored command, so a later return here starts deciding again.
 */
using UnityEngine;
namespace AssemblyCSharp
{
    public class AIDecisionState : AIStateBase
    {
        AICommand m_curAiCommand=null;
        public AIDecisionState()
        {
        }
        ~AIDecisionState()
        {

        }

        public override void Begin(int nPreState)
        {
        }
        public override void Tick(float fElaps)
        {
            // A held command takes priority: it is dispatched by TYPE and the method returns, so
            // Decision does not run in the same tick. A TYPE that matches no branch stays stored
            // and keeps Decision from running until End or a newer command replaces it.
            if (m_curAiCommand != null)
            {
                // Each cast depends on TYPE matching the command's subclass; a mismatch throws
                // InvalidCastException.
                if (m_curAiCommand.TYPE == AICommandType.AIC_AROUND)
                {
                    HandleAroundCommand((AIAroundCommand)m_curAiCommand); 
                }else if(m_curAiCommand.TYPE == AICommandType.AIC_FOLLOW)
                {
                    HandleFollowCommand((AIFollowCommand)m_curAiCommand);

                }else if (m_curAiCommand.TYPE == AICommandType.AIC_STAND)
                {
                    HandleStandCommand((AIStandCommand)m_curAiCommand);
                }else if(m_curAiCommand.TYPE == AICommandType.AIC_BEATEN)
                {
                    HandleBeatenCommand((AIBeatenCommand)m_curAiCommand);
                }else if(m_curAiCommand.TYPE == AICommandType.AIC_CHASE)
                {
                    HandleChaseCommand((AIChaseCommand)m_curAiCommand);
                }
                else if (m_curAiCommand.TYPE == AICommandType.AIC_SKILL)
                {
                    HandleSkillCommand((AISkillCommand)m_curAiCommand);
                }
                else if (m_curAiCommand.TYPE == AICommandType.AIC_TOPLACE)
                {
                    HandleToPlaceCommand((AIToPlaceCommand)m_curAiCommand);
                }
                else if (m_curAiCommand.TYPE == AICommandType.AIC_STUN)
                {
                    HandleStunCommand((AIStunCommand)m_curAiCommand);
                }
                return;
            }
            Decision(fElaps);
        }
        public override void End(int nNextState)
        {
            // Clearing on exit means the command that caused the switch is not dispatched again
            // when the FSM later comes back here.
            m_curAiCommand = null;

        }
        public override void HandleAICommand(AICommand kAiCommand)
        {
            // Only remembers the command; if several arrive before the next Tick, only the last is
            // dispatched.
            m_curAiCommand = kAiCommand;
        }
        public void Decision(float fElaps)
        {
            // DecisionLogic runs only while the controller reports OnActive.
            if (AI_PROXY.OnActive == true)
            {
            AI_PROXY.DecisionLogic();
            }
            return;
        }

        //转化为站立状态
        public void HandleStandCommand(AIStandCommand kAiCommnad)
        {
            // The state is switched before the command is passed on, so the target state can read
            // the command's data once it is current; AIStunState, for example, takes its start
            // time and duration from AIC_STUN.
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_STAND);
            AI_PROXY.HandleAICommand(kAiCommnad);
            return;

        }

        public void HandleAroundCommand(AIAroundCommand kAiCommnad)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_AROUND);
            AI_PROXY.HandleAICommand(kAiCommnad);
            return;
        }

        public void HandleFollowCommand(AIFollowCommand kAiCommnad)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_FOLLOW);
            AI_PROXY.HandleAICommand(kAiCommnad);
            return;
        }
        
        public void HandleBeatenCommand(AIBeatenCommand kAiCommnad)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_BEATEN);
            AI_PROXY.HandleAICommand(kAiCommnad);
            return;
        }
        public void HandleChaseCommand(AIChaseCommand kAiCommand)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_CHASE);
            AI_PROXY.HandleAICommand(kAiCommand);
            return;

        }
        public void HandleSkillCommand(AISkillCommand kAiCommand)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_SKILL);
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }
        public void HandleToPlaceCommand(AIToPlaceCommand kAiCommand)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_TOPLACE);
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }
        public void HandleStunCommand(AIStunCommand kAiCommand)
        {
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_STUN);
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }

        public override string ToString()
        {
            // Display label for this state.
            return "决策";   
        }
    }
}
