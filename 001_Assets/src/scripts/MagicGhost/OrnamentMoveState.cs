/*
 * Move state for an ornament. It loops the "walk" clip and turns the model to match the owner
 * entity's facing. Each tick it eases the ornament toward its mount point and returns to Idle once
 * within 0.05 units.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class OrnamentMoveState : SimpleFSMStateBase
    {
        string m_AnimName = "walk";

        public OrnamentMoveState ()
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

            // flip sprite
            Vector3 scale = ((Ornament)USER_DATA).gameObject.transform.localScale;
            // localScale.x is negated only when its sign disagrees with the owner's direction.
            // Directions is updated alongside it so that GetMountPointPosition puts the offset on
            // the matching side.
            if (((Ornament)USER_DATA).OwnPlayer.p_kEntityObject.p_eDirection == Direction.LEFT)
            {
                if (scale.x > 0)
                {
                    ((Ornament)USER_DATA).Directions = Ornament.OrnamentDirections.Left;
                    scale.x *= -1;
                }
            }
            else
            {
                if (scale.x < 0)
                {
                    ((Ornament)USER_DATA).Directions = Ornament.OrnamentDirections.Right;
                    scale.x *= -1;
                }
            }
            ((Ornament)USER_DATA).gameObject.transform.localScale = new Vector3 (scale.x, scale.y, scale.z);

            // Covers fElaps * 5 of the remaining distance, so with fElaps 0.02 it moves 10% per
            // tick and slows as it nears the point. Vector3.Lerp clamps the factor, so a frame of
            // 0.2 s or more snaps straight onto the mount point.
            Vector3 targetPos =
                Vector3.Lerp (((Ornament)USER_DATA).gameObject.transform.position, ((Ornament)USER_DATA).GetMountPointPosition (),
                    fElaps * 5);
            ((Ornament)USER_DATA).gameObject.transform.position = targetPos;

            if (Vector3.Distance (((Ornament)USER_DATA).gameObject.transform.position, ((Ornament)USER_DATA).GetMountPointPosition ()) < 0.05)
            {
                ((Ornament)USER_DATA).IOrnamentFSM.GotoState ((int)OrnamentFSM.OrnamentState.Idle);
            }
        }
    }
}
