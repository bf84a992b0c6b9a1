/*
 * Indexes scene entities by their exact runtime type and answers lookups over that index.
 * AddEntity and RemoveEntity keep one list per type. Queries read these lists by exact type, by a
 * type and its subclasses, by template name, by unique name, or by alliance relative to a given
 * entity. Nearest-entity queries measure Vector3 distance to each entity object's p_kPlace and
 * consider only living entities. Side queries use the externally assigned m_dSideJudge when it is
 * set; otherwise they compare alliance types, flipped when the querying entity is confused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AssemblyCSharp
{
	public class EntityFinder
	{
		/// <summary>
		/// Predicate tested on each entity by GetEligibleEntity.
		/// </summary>
		private delegate bool BeEligibleDelegate(Entity kEntity);
		/// <summary>
		/// Keyed by GetType(), so a subclass instance is stored only under its own type and never
		/// in its base type's list.
		/// </summary>
		private Dictionary<System.Type, List<Entity>> m_kSceneTypeEntityTable = new Dictionary<System.Type, List<Entity>>();

		/// <summary>
		/// 此属性请处于外部设置
		/// </summary>
		public SideJudge m_dSideJudge;
		/// <summary>
		/// Called as m_dSideJudge(viewer, candidate); true puts the candidate on the other side.
		/// When assigned, it replaces the alliance and confusion rules in both side queries.
		/// </summary>
		public delegate bool SideJudge(Entity kEntity, Entity kEntity2);//kEntity1视角下

		public EntityFinder()
		{
		}

		/// <summary>
		/// Creates the type's list on first use; adding the same instance twice logs an error and
		/// keeps a single entry.
		/// </summary>
		public void AddEntity(Entity kEntity)
		{
			Type kType = kEntity.GetType();
			if (!m_kSceneTypeEntityTable.ContainsKey(kType))
			{
				m_kSceneTypeEntityTable.Add(kType, new List<Entity>());
			}
			List<Entity> kEntityList = m_kSceneTypeEntityTable[kType];
			if (kEntityList.Contains(kEntity))
			{
				uint uID = kEntity.p_uID;
				
				Debug.LogError(string.Format("EntityFinder{0:D}号实体重复添加",uID));
			}
			else
			{
				kEntityList.Add(kEntity);
			}
		}

		/// <summary>
		/// Logs and returns when the type or the instance is unknown; emptied lists stay in the
		/// table.
		/// </summary>
		public void RemoveEntity(Entity kEntity)
		{
			Type kType = kEntity.GetType();
			if (!m_kSceneTypeEntityTable.ContainsKey(kType))
			{
				Debug.LogError(string.Format("EntityFinder移除{0}类型实体异常",kType.ToString()));
				return;
			}
			List<Entity> kEntityList = m_kSceneTypeEntityTable[kType];
			if (!kEntityList.Contains(kEntity))
			{
				uint uID = kEntity.p_uID;
				
				Debug.LogError(string.Format("EntityFinder移除{0:D}号实体异常",uID));
				return;
			}
			kEntityList.Remove(kEntity);
		}

		/// <summary>
		/// Returns the stored list itself, not a copy, so a caller that modifies it changes the
		/// index; only an unknown type gets a fresh empty list.
		/// </summary>
		public List<Entity> QueryEntity(Type kType)
		{
			if (!m_kSceneTypeEntityTable.ContainsKey(kType))
			{
				return new List<Entity>();
			}
			List<Entity> kEntityList = m_kSceneTypeEntityTable[kType];
			return kEntityList;
		}

		/// <summary>
		/// Linear scan for the nearest living entity of exactly kType. The strict &lt; keeps the
		/// first of equal distances, and null is returned when none is alive. For example, living
		/// entities at distances 5 and 3 with a dead one at 1 give the one at 3.
		/// </summary>
		public Entity QueryNearestEntity(Type kType, Vector3 pos){
			List<Entity> kEntityList = QueryEntity(kType);
			if(kEntityList == null || kEntityList.Count == 0)
				return null;

			Entity kEntityResult = null;
			float fDistance = float.MaxValue;
			for(int i =0;i < kEntityList.Count;++i){
				Vector3 kPos = kEntityList[i].p_kEntityObject.p_kPlace;
				float fTmpDistance = Vector3.Distance(kPos,pos);

				if(fTmpDistance < fDistance && kEntityList[i].p_bAlive){
					fDistance = fTmpDistance;
					kEntityResult = kEntityList[i];
				}
			}			
			return kEntityResult;
		}
		
		/// <summary>
		/// Exact type only: asking for a base type misses entities stored under subclasses.
		/// </summary>
		public List<T> QueryEntityExact<T>() where T : Entity
		{
			Type kType = typeof(T);
			if (!m_kSceneTypeEntityTable.ContainsKey(kType))
			{
				return new List<T>();
			}
			List<Entity> kEntityList = m_kSceneTypeEntityTable[kType];
			List<T> kResult = new List<T>();
			for (int i = 0, icnt = kEntityList.Count; i < icnt; i++)
			{
				T kSubPlayer = kEntityList[i] as T;
				if (kSubPlayer != null)
				{
					kResult.Add(kSubPlayer);
				}
			}
			return kResult;
		}

		/// <summary>
		/// Walks every type key and accepts it when it equals T or derives from it, so
		/// QueryEntityIncludeDerive&lt;Entity&gt;() returns every indexed entity.
		/// </summary>
		public List<T> QueryEntityIncludeDerive<T>() where T : Entity
		{
			Type kType = typeof(T);
			List<T> kResult = new List<T>();
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				if ((kType.Equals(kIEnumerator.Current.Key) == false) && (kIEnumerator.Current.Key.IsSubclassOf(kType) == false))
				{
					continue;
				}
				List<Entity> kEntityList = m_kSceneTypeEntityTable[kIEnumerator.Current.Key];
				for (int i = 0; i < kEntityList.Count; i++)
				{
					T kTypeEntity = kEntityList[i] as T;
					if (kTypeEntity != null)
					{
						kResult.Add(kTypeEntity);
					}
				}
			}
			return kResult;
		}

		/// <summary>
		/// Same key filter as QueryEntityIncludeDerive, combined with the nearest-living scan over
		/// all matching lists; returns null if nothing qualifies.
		/// </summary>
		public Entity QueryNearestEntityIncludeDerive<T>(Vector3 pos) where T : Entity
		{
			Type kType = typeof(T);
			Entity kEntityResult = null;
			float fDistance = float.MaxValue;
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				if ((kType.Equals(kIEnumerator.Current.Key) == false) && (kIEnumerator.Current.Key.IsSubclassOf(kType) == false))
				{
					continue;
				}
				List<Entity> kEntityList = m_kSceneTypeEntityTable[kIEnumerator.Current.Key];
				for (int i = 0; i < kEntityList.Count; i++){

					Vector3 kPos = kEntityList[i].p_kEntityObject.p_kPlace;
					float fTmpDistance = Vector3.Distance(kPos,pos);
					if(fTmpDistance < fDistance && kEntityList[i].p_bAlive){
						fDistance = fTmpDistance;
						kEntityResult = kEntityList[i];
					}
				}
			}
			return kEntityResult;
		}
		
		/// <summary>
		/// Exact type T through QueryEntityExact, unlike QueryNearestEntityIncludeDerive.
		/// </summary>
		public T QueryNearestEntity<T>(Vector3 kPlace) where T : Entity
		{
			List<T>	kEntityList = QueryEntityExact<T> ();
			T kEntityResult = null;
			float fDistance = float.MaxValue;

			for (int i = 0; i < kEntityList.Count; ++i) {
				Entity kEntity = kEntityList [i];
				if (kEntity != null) {
					Vector3 kTargetPlace = kEntity.p_kEntityObject.p_kPlace;
					float fTmpDistance = Vector3.Distance (kPlace, kTargetPlace);
					if (fTmpDistance < fDistance && kEntity.p_bAlive) {
						fDistance = fTmpDistance;
						kEntityResult = kEntityList [i];
					}
				}
			}

			return kEntityResult ;

		}

		/// <summary>
		/// Maps the template to its entity type with the same case-insensitive lookup as
		/// Entity.GenerateEntity, then filters that type's list by template name; an unknown
		/// template logs an error and returns an empty list.
		/// </summary>
		public List<Entity> QueryEntity(string sEntityTemplate)
		{
			EntityTemplateTable kEntityTemplateTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
			EntityTemplate kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(sEntityTemplate);
			if (kEntityTemplate == null)
			{
				Debug.LogError(string.Format("指定实体模板{0}无法查询",sEntityTemplate));
				return new List<Entity>();
			}
			Type kType = System.Type.GetType("AssemblyCSharp." + kEntityTemplate.m_sEntityType, false, true);
			//of the same type
			List<Entity> kEntityList = QueryEntity(kType);
			List<Entity> kResult = new List<Entity>();

			for (int i = 0; i < kEntityList.Count; i++)
			{
				if (kEntityList[i].p_sEntityTemplate == sEntityTemplate)
				{
					kResult.Add(kEntityList[i]);
				}
			}
			return kResult;
		}

		public List<Entity> QueryEntity(IdentityType kIdentityType)
		{
			// A template name other than string.Empty takes precedence over m_kEntityType; when
			// neither is usable, an error is logged and an empty list is returned.
			if (kIdentityType.m_sEntityTemplate != string.Empty)
			{
				List<Entity> kEntityList = QueryEntity(kIdentityType.m_sEntityTemplate);
				return kEntityList;
			}
			else if (kIdentityType.m_kEntityType != null)
			{
				List<Entity> kEntityList = QueryEntity(kIdentityType.m_kEntityType);
				return kEntityList;
			}
			else
			{
				Debug.LogError(string.Format("获取实体异常"));
			}
			return new List<Entity>();
		}

		/// <summary>
		/// Like QueryEntity(string), but the type comes from T rather than from the template, so a
		/// template whose entities are stored under another type yields nothing.
		/// </summary>
		public List<Entity> QueryEntityEx<T>(string sEntityTemplate) where T : Entity
		{
			Type kType = typeof(T);
			//of the same type
			List<Entity> kEntityList = QueryEntity(kType);
			List<Entity> kResult = new List<Entity>();
			
			for (int i = 0; i < kEntityList.Count; i++)
			{
				if (kEntityList[i].p_sEntityTemplate == sEntityTemplate)
				{
					kResult.Add(kEntityList[i]);
				}
			}
			return kResult;
		}

		/// <summary>
		/// Returns the first entity with that unique name in dictionary order; when names repeat,
		/// this code does not define which one is found.
		/// </summary>
		public Entity QueryEntityInUniqueName(string sUniqueName)
		{
			Entity kEntity = GetEligibleEntity((kEntity2) => kEntity2.p_sUniqueName == sUniqueName);
			
			return kEntity;
		}

		private Entity GetEligibleEntity(BeEligibleDelegate dBeEligibleDelegate)
		{
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				for (int i = 0; i < kIEnumerator.Current.Value.Count; i++)
				{
					if (dBeEligibleDelegate(kIEnumerator.Current.Value[i]))
					{
						return kIEnumerator.Current.Value[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Visits only entities stored under exactly T; subclass lists are skipped.
		/// </summary>
		public void TraverseEntity<T>(System.Action<T> dEntity) where T : Entity
		{
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			while (kIEnumerator.MoveNext())
			{
				if (kIEnumerator.Current.Key == typeof(T))
				{
					for (int i = 0; i < kIEnumerator.Current.Value.Count; i++)
					{
						dEntity(kIEnumerator.Current.Value[i] as T);
					}
				}
			}
		}

		/// <summary>
		/// Neutral and dead candidates are always skipped. Without a judge, a confused viewer
		/// targets its own alliance and a normal viewer targets every other alliance; for example,
		/// a confused EVIL viewer gets the living EVIL entities.
		/// </summary>
		public List<Entity> QueryOtherSideEntity(Entity kEntity)
		{
			bool bIsConfused = kEntity.BeConfused();
			List<Entity> kResult = new List<Entity>();
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			//选取本征实体判断
			while (kIEnumerator.MoveNext())
			{
				for (int i = 0; i < kIEnumerator.Current.Value.Count; i++)
				{
					if((kIEnumerator.Current.Value[i].p_eAllianceType == AllianceType.NEUTRAL) || (kIEnumerator.Current.Value[i].p_bAlive == false))
						continue;

					if (m_dSideJudge != null)
					{
						bool bResult = m_dSideJudge(kEntity, kIEnumerator.Current.Value[i]);
						if (bResult)
						{
							kResult.Add(kIEnumerator.Current.Value[i]);
						}
					}
					else if (bIsConfused)
					{
						//我自己视角下的 队友判断	Confused状态下的敌人
						if (kEntity.p_eAllianceType == kIEnumerator.Current.Value[i].p_eAllianceType)
						{
							kResult.Add(kIEnumerator.Current.Value[i]);
						}
					}
					else
					{
						//我自己视角下的	1.敌人	2.混杂状态下的队友
						if (kEntity.p_eAllianceType != kIEnumerator.Current.Value[i].p_eAllianceType)
						{
							kResult.Add(kIEnumerator.Current.Value[i]);
						}
					}
				}
			}
			
			return kResult;
		}

		/// <summary>
		/// Same candidate rules as QueryOtherSideEntity, keeping the candidate nearest to kEntity's
		/// place; null when no candidate remains.
		/// </summary>
		public Entity QueryNearestOtherSideEntity(Entity kEntity)
		{
			bool bIsConfused = kEntity.BeConfused();
			Entity kEntityResult = null;
			float fDistance = float.MaxValue;

			Vector3 kPlace = kEntity.p_kEntityObject.p_kPlace;
			var kIEnumerator = m_kSceneTypeEntityTable.GetEnumerator();
			//选取本征实体判断
			while (kIEnumerator.MoveNext())
			{
				for (int i = 0; i < kIEnumerator.Current.Value.Count; i++)
				{
					if((kIEnumerator.Current.Value[i].p_eAllianceType == AllianceType.NEUTRAL) || (kIEnumerator.Current.Value[i].p_bAlive == false))
						continue;
					
					if (m_dSideJudge != null)
					{
						bool bResult = m_dSideJudge(kEntity, kIEnumerator.Current.Value[i]);
						if (bResult)
						{
							Vector3 kTargetPlace = kIEnumerator.Current.Value[i].p_kEntityObject.p_kPlace;
							float fTmpDistance = Vector3.Distance(kPlace, kTargetPlace);
							if (fTmpDistance < fDistance)
							{
								kEntityResult = kIEnumerator.Current.Value[i];
								fDistance = fTmpDistance;
							}
						}
					}
					else if (bIsConfused)
					{
						//我自己视角下的 队友判断	Confused状态下的敌人
						if (kEntity.p_eAllianceType == kIEnumerator.Current.Value[i].p_eAllianceType)
						{

							Vector3 kTargetPlace = kIEnumerator.Current.Value[i].p_kEntityObject.p_kPlace;
							float fTmpDistance = Vector3.Distance(kPlace, kTargetPlace);
							if (fTmpDistance < fDistance)
							{
								kEntityResult = kIEnumerator.Current.Value[i];
								fDistance = fTmpDistance;
							}
						}
					}
					else
					{
						//我自己视角下的	1.敌人	2.混杂状态下的队友
						if (kEntity.p_eAllianceType != kIEnumerator.Current.Value[i].p_eAllianceType)
						{

							Vector3 kTargetPlace = kIEnumerator.Current.Value[i].p_kEntityObject.p_kPlace;
							float fTmpDistance = Vector3.Distance(kPlace, kTargetPlace);
							if (fTmpDistance < fDistance)
							{
								kEntityResult = kIEnumerator.Current.Value[i];
								fDistance = fTmpDistance;
							}
						}
					}
				}
			}
			
			return kEntityResult;
		}
	}
}
