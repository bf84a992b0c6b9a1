/*
 * Idle state for an ornament. On entry it cross-fades into a looping "idle" clip on the model's
 * first child. Each tick it switches to Move once the ornament is more than 1 unit from its mount
 * point.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class OrnamentIdleState : SimpleFSMStateBase
    {
        string m_AnimName = "idle";

        public OrnamentIdleState ()
        {
        }

        public override void Begin (int nPreState)
        {
            base.Begin (nPreState);

            Animation anim = (((Ornament)USER_DATA).gameObject.transform.GetChild (0)).gameObject.animation;
            AnimationState animState = anim [m_AnimName];
            animState.wrapMode = WrapMode.Loop;
            anim.CrossFade (m_AnimName, 0.5f);
        }

        public override void End (int nNextState)
        {
            base.End (nNextState);
        }

        public override void Tick (float fElaps)
        {
            base.Tick (fElaps);

            // The 1-unit start distance is far above Move's 0.05 stop distance, so small drift
            // leaves the ornament idle instead of flipping between states.
            if (Vector3.Distance (((Ornament)USER_DATA).gameObject.transform.position, ((Ornament)USER_DATA).GetMountPointPosition ()) > 1f &&
                ((Ornament)USER_DATA).IOrnamentFSM.CUR_STATE.STATE == (int)OrnamentFSM.OrnamentState.Idle)
            {
                ((Ornament)USER_DATA).IOrnamentFSM.GotoState ((int)OrnamentFSM.OrnamentState.Move);
            }
        }
    }
}
