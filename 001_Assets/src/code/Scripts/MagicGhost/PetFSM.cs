/*
 * State machine for pets; GotoState only forwards to SimpleFSM and adds nothing.
 */
namespace AssemblyCSharp
{
    public class PetFSM : SimpleFSM
    {
        public PetFSM ()
        {
        }

        public override bool GotoState (int nState)
        {
            return base.GotoState (nState);
        }
    }
}
