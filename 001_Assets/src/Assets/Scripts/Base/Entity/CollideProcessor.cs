/*
 * Passes Unity trigger entries on to the entity behind this GameObject. Colliders whose object has
 * no GameObjectValue are ignored, and the owning entity must be a CollideDetector, which gets the
 * other entity through OnEnter.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class CollideProcessor : MonoBehaviour
	{
		private void OnTriggerEnter(Collider kOtherCollider)
		{
			GameObjectValue kCollideDetectorGameObjectValue = gameObject.GetComponent<GameObjectValue>();
			GameObjectValue kOtherGameObjectValue = kOtherCollider.gameObject.GetComponent<GameObjectValue>();
			if (kOtherGameObjectValue == null)
			{
				return;
			}
			
			CollideDetector kCollideDetector = kCollideDetectorGameObjectValue.m_kEntity as CollideDetector;
			Entity kOtherEntity = kOtherGameObjectValue.m_kEntity;
			if (kCollideDetector != null)
			{
				kCollideDetector.OnEnter(kOtherEntity);
			}
			else
			{
				Debug.LogError("碰撞检测游戏对象对应实体类型异常");
			}
		}
	}
}
