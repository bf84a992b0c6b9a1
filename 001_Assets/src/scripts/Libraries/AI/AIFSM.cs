/*
 * Specializes SimpleFSM for the AI: GotoState always returns true whatever the base does, and
 * CUR_STATE casts the current state to AIStateBase.
 */
using UnityEngine;
namespace AssemblyCSharp
{
    public class AIFSM:SimpleFSM
    {
        public AIFSM()
        {

        }
        ~AIFSM()
        {

        }
        public override bool GotoState(int nState)
        {
            base.GotoState(nState);
            return true;


        }

        public new AIStateBase CUR_STATE
        {
            get
            {
                return (AIStateBase)base.CUR_STATE;
            }
        }
    }
}
