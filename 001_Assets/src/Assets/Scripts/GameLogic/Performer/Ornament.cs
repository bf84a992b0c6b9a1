/*
 * Base class for objects that follow a player. It holds the owner, a mount point transform, the
 * scene object and a state machine, and subclasses override Init, RefreshMountPoint, Update and
 * Release.
 */
using UnityEngine;
namespace AssemblyCSharp
{
	public class Ornament
	{
		public enum OrnamentState
		{
			Idle,
			Move
		}
		public enum OrnamentDirections
		{
			Left,
			Right
		}
		private OrnamentFSM m_OrnamentFSM;
		private GameObject m_GameObject;
		private Vector3 m_vPosition;
		private Player m_OwnPlayer;
		private string m_strResName;
		private Transform m_MountPoint;
		private Ornament.OrnamentDirections m_Directions;
		public OrnamentFSM IOrnamentFSM
		{
			get
			{
				return this.m_OrnamentFSM;
			}
		}
		public Player OwnPlayer
		{
			get
			{
				return this.m_OwnPlayer;
			}
			set
			{
				this.m_OwnPlayer = value;
			}
		}
		public string ResName
		{
			get
			{
				return this.m_strResName;
			}
			set
			{
				this.m_strResName = value;
			}
		}
		public GameObject gameObject
		{
			get
			{
				return this.m_GameObject;
			}
			set
			{
				this.m_GameObject = value;
			}
		}
		public Vector3 Position
		{
			get
			{
				return this.m_vPosition;
			}
			set
			{
				this.m_vPosition = value;
			}
		}
		public Transform MountPoint
		{
			get
			{
				return this.m_MountPoint;
			}
			set
			{
				this.m_MountPoint = value;
			}
		}
		public Ornament.OrnamentDirections Directions
		{
			get
			{
				return this.m_Directions;
			}
			set
			{
				this.m_Directions = value;
			}
		}
		public Ornament()
		{
			this.gameObject = null;
			this.ResName = null;
			this.Position = Vector3.one;
			// Created here so subclasses can add states in Init as soon as base.Init returns.
			this.m_OrnamentFSM = new OrnamentFSM();
			this.OwnPlayer = null;
		}
		public virtual Vector3 GetMountPointPosition()
		{
			// Needs MountPoint set first, which subclasses do in RefreshMountPoint.
			return this.MountPoint.position;
		}
		public virtual void RefreshMountPoint()
		{
		}
		public virtual void Init(Player player)
		{
			// Overrides call this first, so OwnPlayer is set before they use it.
			this.OwnPlayer = player;
		}
		public virtual void Update()
		{
		}
		public virtual void Release()
		{
		}
	}
}
