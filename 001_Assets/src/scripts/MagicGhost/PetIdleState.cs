/*
 * Idle state for a pet. On entry it cross-fades over 0.5 s into the looping "idle_HM" clip on the
 * model's first child. Each tick it switches to Move when the pet is more than 1 unit from its
 * target position.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class PetIdleState : SimpleFSMStateBase
    {
        string m_AnimName = "idle_HM";

        public PetIdleState()
        {
        }

        public override void Begin(int nPreState)
        {
            base.Begin(nPreState);

            Animation anim = (((Pet)USER_DATA).gameObject.transform.GetChild(0)).gameObject.animation;
            AnimationState animState = anim[m_AnimName];
            animState.wrapMode = WrapMode.Loop;
            anim.CrossFade(m_AnimName, 0.5f);
        }

        public override void End(int nNextState)
        {
            base.End(nNextState);
        }

        public override void Tick(float fElaps)
        {
            base.Tick(fElaps);

            if (Vector3.Distance(((Pet)USER_DATA).gameObject.transform.position, ((Pet)USER_DATA).GetTargetPosition()) > 1.0f &&
                ((Pet)USER_DATA).IPetFSM.CUR_STATE.STATE == (int)Pet.PetState.Idle)
            {
                ((Pet)USER_DATA).IPetFSM.GotoState((int)Pet.PetState.Move);

                // After entering Move, any TweenPosition on the pet's root object is disabled and
                // destroyed; when none is attached this is skipped.
                TweenPosition tween=((Pet)USER_DATA).gameObject.transform.GetComponent<TweenPosition>();
                Vector3 position = ((Pet)USER_DATA).gameObject.transform.localPosition;

                if (tween != null)
                {
                    tween.enabled=false;
                    GameObject.Destroy(tween);
                }
            }
        }
    }
}
