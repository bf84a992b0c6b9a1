/*
 * Runs as a Unity trigger callback on an entity's object and pushes overlapping entities of the
 * listed types out of its bounds on the x-z plane. The push goes along the axis with the larger
 * overlap ratio and is applied only to movable entity objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class SceneObstacleProcesser : MonoBehaviour
	{
		public List<Type> m_aImpenetrateObjectType = new List<Type>();

		/// <summary>
		/// Requires a GameObjectValue with an entity on this object. The other object needs a
		/// GameObjectValue and an entity, or it is ignored.
		/// </summary>
		private void OnTriggerStay(Collider kOtherCollider)
		{
			GameObjectValue kGameObjectValue = this.gameObject.GetComponent<GameObjectValue>();
			Entity kEntity = kGameObjectValue.m_kEntity;
			if (kEntity.p_bAlive == false)
			{
				return;
			}

			GameObjectValue kColliderGameObjectValue = kOtherCollider.gameObject.GetComponent<GameObjectValue>();
			if (kColliderGameObjectValue == null)
			{
				return;
			}

			Entity kColliderEntity = kColliderGameObjectValue.m_kEntity;
			if (kColliderEntity == null)
			{
				return;
			}

			// The match is on the exact runtime type, so a subclass of a listed type is not
			// pushed.
			if (m_aImpenetrateObjectType.Contains(kColliderEntity.GetType()))
			{
				Bounds kOtherColliderBounds = kOtherCollider.bounds;
				Collider kBoundSelfCollider = this.gameObject.GetComponent<Collider>();
				Bounds kSelfColliderBounds = kBoundSelfCollider.bounds;
				Vector3 k3DPlace2 = kOtherColliderBounds.center - kSelfColliderBounds.center;
				Vector3 k3DSemiSize = (kSelfColliderBounds.size + kOtherColliderBounds.size) / 2;
				if (Math.Abs(k3DPlace2.x) < k3DSemiSize.x
					&& Math.Abs(k3DPlace2.z) < k3DSemiSize.z)
				{
					// Self at x,z (0,0) size 2x2 and other at (1.5,0.5) size 2x2 give ratios 0.75
					// and 0.25, so the other is pushed +0.5 in x and ends just touching. When the
					// centers coincide, Math.Sign returns 0 and no push is applied.
					float fRatioX = Math.Abs(k3DPlace2.x) / k3DSemiSize.x;
					float fRatioZ = Math.Abs(k3DPlace2.z) / k3DSemiSize.z;

					Vector3 k3DOffset = Vector3.zero;
					if(fRatioX > fRatioZ)
					{
						k3DOffset.x = k3DSemiSize.x - Math.Abs(k3DPlace2.x);
						k3DOffset.x *= Math.Sign(k3DPlace2.x);
					}
					else
					{
						k3DOffset.z = k3DSemiSize.z - Math.Abs(k3DPlace2.z);
						k3DOffset.z *= Math.Sign(k3DPlace2.z);
					}
					
					MovableEntityObject kColliderMovableEntityObject = kColliderEntity.p_kEntityObject as MovableEntityObject;
					if(kColliderMovableEntityObject != null)
					{
						kColliderMovableEntityObject.OffsetEntityObject(k3DOffset);
					}
				}
			}
		}
	}
}
