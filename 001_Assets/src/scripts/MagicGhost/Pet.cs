/*
 * Base type for player pets. It holds the owner, model, entity template and a PetFSM built in the
 * constructor, so IPetFSM is never null. Subclasses override Init, Update, Release and
 * GetTargetPosition, and the default target is Vector3.zero.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class Pet
    {
        public PetFSM IPetFSM { get { return m_PetFSM; } }
        public Player OwnPlayer { get { return m_OwnPlayer; } set { m_OwnPlayer = value; } }
        public string ResName { get { return m_strResName; } set { m_strResName = value; } }
        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public Vector3 Position { get { return m_vPosition; } set { m_vPosition = value; } }
        public PetDirections Directions { get { return m_Directions; } set { m_Directions = value; } }
        public EntityTemplate PetEntityTemplate { get { return m_kEntityTemplate; } set { m_kEntityTemplate = value; } }
        public float IdleAnimatHeightOffset { get { return m_fPetIdleAnimatHeightOffset; } }
        public float IdleAnimatDuration { get { return m_fPetIdleAnimatDuration; } }

        float m_fPetIdleAnimatHeightOffset = 0.25f;
        float m_fPetIdleAnimatDuration = 1.5f;

        /// <summary>
        /// These integer values are the state ids passed to PetFSM.AddState and GotoState.
        /// </summary>
        public enum PetState
        {
            Idle = 0,
            Move = 1,
        }

        public enum PetDirections
        {
            Left = 0,
            Right = 1,
        }

        public Pet ()
        {
            gameObject = null;
            ResName = null;
            Position = Vector3.one;
            m_PetFSM = new PetFSM ();
            OwnPlayer = null;
        }

        /// <summary>
        /// Subclasses call this first so OwnPlayer is set before they use it.
        /// </summary>
        public virtual void Init (Player player)
        {
            OwnPlayer = player;
        }

        public virtual void Update ()
        {
        }

        public virtual void Release ()
        {
        }

        /// <summary>
        /// PetIdleState measures distance to this point, so a subclass keeping the default compares
        /// against the world origin.
        /// </summary>
        public virtual Vector3 GetTargetPosition ()
        {
            return Vector3.zero;
        }

        PetFSM m_PetFSM;
        GameObject m_GameObject;
        Vector3 m_vPosition;
        Player m_OwnPlayer;
        string m_strResName;
        EntityTemplate m_kEntityTemplate;
        PetDirections m_Directions;
    }

}
