/*
 * State machine for ornaments; the OrnamentState values are the integer ids used to add and enter
 * states.
 */
namespace AssemblyCSharp
{
    public class OrnamentFSM : SimpleFSM
    {
        public enum OrnamentState
        {
            Idle = 0,
            Move,
        }

        public OrnamentFSM ()
        {
        }

        public override bool GotoState (int nState)
        {
            return base.GotoState (nState);
        }
    }
}
