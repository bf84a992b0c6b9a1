/*
 * Moves a CharacterController either toward a point until it arrives, or by a given velocity on
 * each call. The model turns to yaw 180 when heading toward +x and to 0 otherwise, and the "Take
 * 001" clip plays while it moves. Start must run first, since it caches the transform and
 * controller that both movement paths use.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    [RequireComponent(typeof(CharacterController))]
    public class MoveController : MonoBehaviour
    {
        private Transform mTrans;
        private CharacterController m_charCtrl;
        public float speed = 1.5f;
        public Bounds bounds;

        private Vector3 m_target;
        private bool m_arrived;

        private Vector3 m_dir;

        // Use this for initialization
        void Start()
        {
            mTrans = transform;
            m_charCtrl = GetComponent<CharacterController>();
        }

        public void MoveToPoint(Vector3 target)
        {
            m_arrived = false;
            // The direction is fixed when this is called. If the target equals the current
            // position the direction is zero, and Update stops at once on the distance check.
            m_dir = (target - mTrans.localPosition).normalized;
            m_target = target;

            mTrans.localEulerAngles = new Vector3(0, m_target.x > mTrans.localPosition.x ? 180 : 0, 0);
            animation.CrossFade("Take 001");
        }

        // Update is called once per frame
        void Update()
        {
            if (m_arrived)
            {
                return;
            }

            // Arrival means being within 0.05, or the target falling behind the travel direction
            // (dot product at or below zero). A frame that overshoots therefore still snaps to the
            // target.
            if ((mTrans.localPosition - m_target).magnitude <= 0.05f
                || (m_dir != Vector3.zero && Vector3.Dot(m_target - mTrans.localPosition, m_dir) <= 0f))
            {
                m_arrived = true;
                mTrans.localPosition = m_target;
                animation.Stop();
                return;
            }

            m_charCtrl.Move(m_dir * speed * Time.deltaTime);
        }

        public void MoveAtVelocity(Vector3 velocity)
        {
            // Moves against the given velocity, e.g. velocity x of -1 moves toward +x and faces
            // yaw 180.
            m_charCtrl.Move(-velocity * speed * Time.deltaTime);

            mTrans.localEulerAngles = new Vector3(0, velocity.x < 0 ? 180 : 0, 0);

            if (!animation.isPlaying)
            {
                animation.CrossFade("Take 001");
            }
        }

        public void MoveEnd( Vector3 velocity)
        {
            animation.Stop();
        }
    }
}
