/*
 * Attaches a bottle ornament to a player. Init registers idle and move states on the inherited
 * state machine, then finds or builds the "FengMoPing" object under the client's "Effect"
 * transform. It places that object at the owner's mount point and sets up its point light from the
 * local player's light values. If the object is still found by name on a later Init, it is reused.
 * Update ticks the current state each frame, and Release destroys the object immediately.
 */
using System;
using UnityEngine;
namespace AssemblyCSharp
{
	public class MagicBottleOrnament : Ornament
	{
		private float m_fVelocity;

		/// <summary>
		/// Stays null until Init finds the light, so the three setters below do nothing before
		/// then.
		/// </summary>
		private Light m_kActorLight;
		public Color ActorPointLightColor
		{
			set
			{
				if (this.m_kActorLight)
				{
					this.m_kActorLight.color = value;
				}
			}
		}
		public int ActorPointLightRange
		{
			set
			{
				if (this.m_kActorLight)
				{
					this.m_kActorLight.range = (float)value;
				}
			}
		}
		public float ActorPointLightIntensity
		{
			set
			{
				if (this.m_kActorLight)
				{
					this.m_kActorLight.intensity = value;
				}
			}
		}
		public float Velocity
		{
			get
			{
				return this.m_fVelocity;
			}
			set
			{
				this.m_fVelocity = value;
			}
		}
		public override void Init(Player player)
		{
			base.Init(player);
			// IDs 0 and 1 match the Idle and Move values of OrnamentState, and GotoState(0) at the
			// end starts in idle.
			base.IOrnamentFSM.AddState(0, new OrnamentIdleState(), this);
			base.IOrnamentFSM.AddState(1, new OrnamentMoveState(), this);
			// Must run before GetMountPointPosition below, which reads MountPoint.
			this.RefreshMountPoint();
			GameObject gameObject = null;
			Transform transform = GameClient.Instance.transform.Find("Effect");
			Transform transform2 = transform.FindChild("FengMoPing");
			GameObject gameObject2 = null;
			// On first use the object is built from the manager, hidden and parked at z -200 while
			// the effect is hung under its Bip01 node.
			if (transform2 == null)
			{
				gameObject2 = this.OwnPlayer.IOrnamentMgr.GetFengMoPingGameObject();
				gameObject2.name = "FengMoPing";
				gameObject2.SetActive(false);
				gameObject2.transform.position = new Vector3(0f, 0f, -200f);
				gameObject2.transform.parent = transform;
				Transform node = TransformHelper.GetNode(gameObject2.transform, "Bip01");
				gameObject = this.OwnPlayer.IOrnamentMgr.GetFengMoPingEffectGameObject();
				gameObject.name = "FengMoPingEffect";
				gameObject.SetActive(true);
				TransformHelper.GetNode(gameObject.transform, "Quad").localPosition = Vector3.zero;
				gameObject.transform.parent = node;
			}
			else
			{
				gameObject2 = transform2.gameObject;
			}
			base.gameObject = gameObject2;
			base.gameObject.transform.parent = transform;
			Vector3 mountPointPosition = this.GetMountPointPosition();
			base.gameObject.transform.position = new Vector3(mountPointPosition.x, mountPointPosition.y, mountPointPosition.z);
			Transform node2 = TransformHelper.GetNode(base.gameObject.transform, "FengMoPingEffect");
			node2.localPosition = new Vector3(0f, 0f, 0f);
			base.gameObject.SetActive(true);
			this.m_kActorLight = base.gameObject.transform.FindChild("Effect_FengHunPing_RotateNode/Bip01/Player_Light").GetComponent<Light>();
			if (this.m_kActorLight)
			{
				this.m_kActorLight.type = LightType.Point;
				this.m_kActorLight.color = Color.white;
				this.m_kActorLight.renderMode = LightRenderMode.ForceVertex;
				// These defaults are overwritten just below with the local player's light values,
				// even when the ornament belongs to another player.
				this.m_kActorLight.range = 16f;
				this.m_kActorLight.intensity = 1.2f;
				this.m_kActorLight.cullingMask = 1024;
				this.m_kActorLight.cullingMask |= 1;
				this.ActorPointLightColor = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightColor;
				this.ActorPointLightRange = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightRange;
				this.ActorPointLightIntensity = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightIntensity;
				// With the system light setting off, the light object is hidden but keeps its
				// settings.
				if (!Singleton<GameSetting>.Instance.SysLight)
				{
					this.m_kActorLight.gameObject.SetActive(false);
				}
			}
			base.IOrnamentFSM.GotoState(0);
		}
		public override void RefreshMountPoint()
		{
			// Falls back to the owner's root transform when the owner has no node with this name.
			Transform transform = base.OwnPlayer.p_kEntityObject.GetNode("FengMoPing");
			if (null == transform)
			{
				transform = base.OwnPlayer.p_kEntityObject.gameObject().transform;
			}
			base.MountPoint = transform;
		}
		public override void Update()
		{
			base.Update();
			base.IOrnamentFSM.CUR_STATE.Tick(BtDateTime.DeltaTime);
		}
		public override void Release()
		{
			base.Release();
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}
	}
}
