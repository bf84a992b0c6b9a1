/*
 * Keeps the scene's entities by ID and drives their per-frame and physics updates. It also hands
 * out client-side IDs counting down from uint.MaxValue; any ID at or above the lowest one issued
 * counts as a client entity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class EntityManager
	{
		private Dictionary<uint, Entity> m_kSceneEntityTable = new Dictionary<uint, Entity>();
		/// <summary>
		/// Lowest client ID issued so far; it starts at uint.MaxValue, so the first GetIdleClientID
		/// call returns uint.MaxValue - 1.
		/// </summary>
		private uint m_uID = uint.MaxValue;

		public EntityManager()
		{
		}

		public void AddEntity(Entity kEntity)
		{
			uint uID = kEntity.p_uID;
			if (m_kSceneEntityTable.ContainsKey(uID))
			{
				Debug.LogError(string.Format("EntityManager{0:D}号实体重复添加", uID));
			}
			// A duplicate ID is logged but still replaces the earlier entity.
			m_kSceneEntityTable[uID] = kEntity;
		}

		public bool BeEntityExist(uint uEntityID)
		{
			bool bResult = m_kSceneEntityTable.ContainsKey(uEntityID);
			return bResult;
		}

		public void RemoveEntity(Entity kEntity)
		{
			uint uID = kEntity.p_uID;
			if (!m_kSceneEntityTable.ContainsKey(uID))
			{
				Debug.LogError(string.Format("EntityManager{0:D}号实体移除异常", uID));
				return;
			}
			m_kSceneEntityTable.Remove(uID);
		}

		public Entity GetEntity(uint uEntityID)
		{
			if (m_kSceneEntityTable.ContainsKey(uEntityID))
			{
				Entity kEntity = m_kSceneEntityTable[uEntityID];
				return kEntity;
			}
			return null;
		}

		public void FixedUpdate()
		{
			// Enumerates the table directly, so entities must not be added or removed during
			// FixedUpdate.
			var kIEnumerator = m_kSceneEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				kIEnumerator.Current.Value.FixedUpdate();
			}
		}

		public void Update(float fDeltaTime)
		{
			// The entities are copied first, so an Update may add or remove entities without
			// breaking the loop; entities added meanwhile wait until the next frame.
			List<Entity> kEntityList = new List<Entity>(m_kSceneEntityTable.Values);
			for (int i = 0; i < kEntityList.Count; i++)
			{
				kEntityList[i].Update(fDeltaTime);
			}
		}

		public void ClearEntity()
		{
			var kIEnumerator = m_kSceneEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				// The local player's entity is removed from the table but not disposed.
				if (kIEnumerator.Current.Value != GameClient.Instance.SelfPlayer)
				{
					kIEnumerator.Current.Value.Dispose();
				}
			}
			m_kSceneEntityTable.Clear();
		}
		
		public uint GetIdleClientID()
		{
			// Decrements before returning: the first call gives 4294967294 and the next gives
			// 4294967293.
			m_uID--;
			return m_uID;
		}

		public bool BeClientEntity(uint uEntityID)
		{
			// Before any ID is issued, m_uID is uint.MaxValue, so only that value counts as a
			// client ID.
			bool bResult = uEntityID >= m_uID;
			return bResult;
		}

		/// <summary>
		/// Alters the entity I.
		/// 此函数一般用于replace过程中，kEntity,kEntity2都必须是本地实体，不能是GS服务器实体
		/// </summary>
		/// <param name="kEntity">Entity.</param>
		/// <param name="kEntity2">Entity 2.</param>
		public void AlterEntityID(Entity kEntity, Entity kEntity2)
		{
			uint uEntityID = kEntity.p_uID;
			kEntity.p_uID = kEntity2.p_uID;
			kEntity2.p_uID = uEntityID;

			// Each ID key is rewritten to point at the entity that now carries it.
			m_kSceneEntityTable[kEntity.p_uID] = kEntity;
			m_kSceneEntityTable[kEntity2.p_uID] = kEntity2;
		}
	}
}
