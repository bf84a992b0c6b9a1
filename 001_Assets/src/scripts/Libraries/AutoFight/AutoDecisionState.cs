/*
 * The auto-fight decision state. HandleAutoCommand only stores a command, and the next Tick routes
 * it to the matching state. When no command is waiting, Tick calls AutoAttackLogic on the
 * controller instead. A command is handed on in two steps: the FSM switches state first, then the
 * same command goes to the controller's HandleAutoCommand. End clears the stored command, so it
 * does not outlive a stay in this state.
 */
namespace AssemblyCSharp
{
    public class AutoDecisionState : AutoStateBase
    {
        /// <summary>
        /// Only the last command given since the previous Tick is kept, because each
        /// HandleAutoCommand call overwrites it.
        /// </summary>
        AutoCommand m_curAutoCommand = null;

        public AutoDecisionState()
        {
        }

        public override void Begin(int nPreState)
        {
        }

        public override void Tick(float fElaps)
        {
            if (m_curAutoCommand != null)
            {
                AutoCommand kAutoCommand = m_curAutoCommand;
                if (kAutoCommand.TYPE == AutoCommandType.AUTOC_SKILL)
                {
                    GotoState(AUTO_STATE_ID.AUTO_STATE_ATTACK, kAutoCommand);
                }
                else if (kAutoCommand.TYPE == AutoCommandType.AUTOC_CHASE)
                {
                    GotoState(AUTO_STATE_ID.AUTO_STATE_CHASE, kAutoCommand);
                }
                else if (kAutoCommand.TYPE == AutoCommandType.AUTOC_WALK)
                {
                    GotoState(AUTO_STATE_ID.AUTO_STATE_WALK, kAutoCommand);
                }
                else if (kAutoCommand.TYPE == AutoCommandType.AUTOC_BEATEN)
                {
                    GotoState(AUTO_STATE_ID.AUTO_STATE_PASSIVE, kAutoCommand);
                }
                else if (kAutoCommand.TYPE == AutoCommandType.AUTOC_STUN)
                {
                    GotoState(AUTO_STATE_ID.AUTO_STATE_STUN, kAutoCommand);
                }
                else
                {
                    //其他指令在决策中不处理
                    m_curAutoCommand = null;
                }
                // This return keeps AutoAttackLogic from running on a tick that dealt with a
                // command, even one that was dropped.
                return;
            }
            Auto_PROXY.AutoAttackLogic();
        }

        public override void End(int nNextState)
        {
            m_curAutoCommand = null;
        }

        public override void HandleAutoCommand(AutoCommand kAutoCommand)
        {
            m_curAutoCommand = kAutoCommand;
        }

        //转入指令对应的状态并交给它处理
        void GotoState(int nState, AutoCommand kAutoCommand)
        {
            Auto_PROXY.FSM.GotoState(nState);
            Auto_PROXY.HandleAutoCommand(kAutoCommand);
        }

        public override string ToString()
        {
            return "决策";
        }
    }
}
