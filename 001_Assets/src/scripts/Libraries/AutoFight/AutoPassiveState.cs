/*
 * The auto-fight state while the actor is being hit. It returns to decision once the actor may
 * move again or its ActionEnd event fires. While paused, it only records that the action ended and
 * goes to decision on Resume. A further hit command is ignored; any other command sends the FSM to
 * decision and is passed on to the controller again.
 */
namespace AssemblyCSharp
{
    public class AutoPassiveState : AutoStateBase
    {
        bool mInPause = false;
        bool mActionEnd = false;

        public AutoPassiveState()
        {
        }

        public override void Begin(int nPreState)
        {
            mInPause = false;
            mActionEnd = false;
            // Begin subscribes and End unsubscribes, so OnActionEnd is hooked to the actor only
            // between entering and leaving this state.
            Auto_PROXY.ACTOR.ActionEnd += OnActionEnd;
        }

        public override void Tick(float fElaps)
        {
            //被击动作已结束(可以移动)则重新决策
            if (Auto_PROXY.ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
            {
                // Going through OnActionEnd means this check also waits while the state is paused.
                OnActionEnd();
            }
        }

        public override void End(int nNextState)
        {
            Auto_PROXY.ACTOR.ActionEnd -= OnActionEnd;
        }

        public override void HandleAutoCommand(AutoCommand kAutoCommand)
        {
            if (kAutoCommand.TYPE == AutoCommandType.AUTOC_BEATEN)
            {
                return;
            }
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            Auto_PROXY.HandleAutoCommand(kAutoCommand);
        }

        void OnActionEnd()
        {
            mActionEnd = true;
            if (mInPause)
            {
                return;
            }
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
        }

        public override void Pause()
        {
            mInPause = true;
        }

        public override void Resume()
        {
            mInPause = false;
            if (mActionEnd)
            {
                Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
            }
        }

        public override string ToString()
        {
            return "被击";
        }
    }
}
