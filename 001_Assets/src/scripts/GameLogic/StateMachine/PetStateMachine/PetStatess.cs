/*
 * Defines a pet state that plays a looping animation, faces the pet the way its owner faces, and
 * eases it toward its target position. Begin cross-fades to the "idle_HM" clip on the pet's first
 * child. Tick flips the x scale when its sign disagrees with the owner's direction, and lerps the
 * position. Within 0.05 of the target, Tick switches the pet FSM to PET_STATE_IDLE and adds a
 * ping-pong bob tween. USER_DATA must hold a Pet.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class PetMoveState : SimpleFSMStateBase
    {
        private string m_AnimName = "idle_HM";
        public PetMoveState()
        {

        }

        public override void Begin(Int32 nPreState)
        {
            base.Begin(nPreState);
            Animation anim = ((Pet)USER_DATA).gameObject.transform.GetChild(0).gameObject.animation;
            AnimationState animState = anim[m_AnimName];
            animState.wrapMode = WrapMode.Loop;
            anim.CrossFade(m_AnimName, 0.5f);

        }
        public override void End(Int32 nNextState)
        {
            base.End(nNextState);
        }

        public override void Tick(Single fElaps)
        {
            base.Tick(fElaps);

            Vector3 localscalepet = ((Pet)USER_DATA).gameObject.transform.localScale;
            // A negative x scale means facing left; the sign flips only on disagreement, so
            // repeated ticks do not toggle it.
            if (((Pet)USER_DATA).OwnPlayer.p_kEntityObject.p_eDirection == Direction.LEFT)
            {
                if (localscalepet.x > 0)
                {
                    ((Pet)USER_DATA).Directions = Pet.PetDirections.Left;
                    localscalepet.x *= -1;
                }
            }
            else
            {
                if (localscalepet.x < 0)
                {
                    ((Pet)USER_DATA).Directions = Pet.PetDirections.Right;
                    localscalepet.x *= -1;                    
                }
            }
            ((Pet)USER_DATA).gameObject.transform.localScale = new Vector3(localscalepet.x, localscalepet.y, localscalepet.z);

            // Closes fElaps * 5 of the remaining gap per tick; at fElaps 0.02 that is 10%. Lerp
            // clamps t above 1, which snaps to the target.
            Vector3 point = Vector3.Lerp(((Pet)USER_DATA).gameObject.transform.position, ((Pet)USER_DATA).GetTargetPosition(), fElaps*5.0f);
            ((Pet)USER_DATA).gameObject.transform.position = point;
            // Arrival switches to idle and starts the bob from the current position, up by
            // IdleAnimatHeightOffset over IdleAnimatDuration.
            if (Vector3.Distance(((Pet)USER_DATA).gameObject.transform.position, ((Pet)USER_DATA).GetTargetPosition()) < 0.05)
            {
                ((Pet)USER_DATA).IPetFSM.GotoState((int)PetStateStype.PET_STATE_IDLE);
                Vector3 localposMG = ((Pet)USER_DATA).gameObject.transform.position;
                TweenPosition tweenpos = ((Pet)USER_DATA).gameObject.transform.gameObject.AddComponent<TweenPosition>();
                tweenpos.from = new Vector3(localposMG.x, localposMG.y, localposMG.z);
                tweenpos.to = new Vector3(localposMG.x, localposMG.y + ((Pet)USER_DATA).IdleAnimatHeightOffset, localposMG.z);
                tweenpos.duration = ((Pet)USER_DATA).IdleAnimatDuration;
                tweenpos.style = UITweener.Style.PingPong;
            }
        }
    }
}
