/*
 * Waits out a hit reaction and returns to the decision state when the actor's current action ends,
 * or at once when any command other than AIC_BEATEN arrives.
 */
namespace AssemblyCSharp
{
    public class AIPassiveState:AIStateBase
    {
        public AIPassiveState()
        {

        }
        ~AIPassiveState()
        {

        }
        public override void Begin(int nPreState)
        {
            // GotoDecisioinState removes this handler before it switches, so the handler fires at
            // most once per subscription.
            AI_PROXY.ACTOR.ActionEnd += GotoDecisioinState;
        }
        public override void Tick(float fElaps)
        {

        }
        public override void End(int nNextState)
        {

        }
        public override void HandleAICommand(AICommand kAiCommand)
        {
            // A repeated hit keeps the state and its existing ActionEnd subscription.
            if (kAiCommand.TYPE == AICommandType.AIC_BEATEN)
                return;
            GotoDecisioinState();
            AI_PROXY.HandleAICommand(kAiCommand);
            return;
        }

        public void GotoDecisioinState()
        {
            AI_PROXY.ACTOR.ActionEnd -= GotoDecisioinState;
            AI_PROXY.FSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
        }
        public override string ToString()
        {
            return "被击";   
        }
    }
}
