/*
 * Holds one row of entity template settings as public fields and works out what must be loaded
 * before the entity is used. GetPrecacheResource adds three kinds of resource to a table shared
 * across callers, each marked DELETE: the model file, every gear asset the avatar table lists for
 * the style component IDs, and the resources of each precache sequence. GetGenerateEntityTemplate
 * collects the template names that those same sequences will create. Both methods get their
 * sequences from GetPrecacheSequenceValue, which resolves the sequence names against the entity's
 * runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 实体模板(EntityTemplateTable的一行)
	/// </summary>
	public class EntityTemplate
	{
		public string m_sName = string.Empty;
		public string m_sEntityType = string.Empty;
		public int m_nPropertySetID = 0;
		public string m_sModelFile = string.Empty;
		/// <summary>
		/// Each style component ID is looked up in the avatar data table to get its gear asset
		/// names, and an ID with no asset list is skipped.
		/// </summary>
		public List<uint> m_aStyleComponentID = new List<uint>();
		public Vector3 m_kColliderSize = Vector3.one;
		public Vector3 m_kColliderOffset = Vector3.zero;
		public string m_sDescribe = string.Empty;
		public string m_sAiName = string.Empty;
		public float m_fShadowScale = 1.0f;
		public float m_fScale = 1.0f;
		public float m_fNormalFactor = 1.0f;
		public float m_fmgOffsetX = 0f;
		public float m_fmgOffsetY = 0f;
		public float m_fHeadBoardOffsetX = 0f;
		public float m_fHeadBoardOffsetY = 0f;
		public float m_fBubbleHeight = 0f;
		public float m_fNPCTaskOffsetX = 0f;
		public float m_fNPCTaskOffsetY = 0f;
		public bool m_IgnoreSceneColor = false;
		public float m_fMGFogScale = 1.0f;
		public List<string> m_aPrecacheSequence = new List<string>();
		public List<Type> m_aImpenetrableEntityType = new List<Type>();
		public ShakeAbleType m_eShakeAbleType;
		public List<uint> m_uBuffIDList = new List<uint>();
		public string m_sCard = string.Empty;
		public string m_sPortrait = string.Empty;
		public MPost m_ePost;
		public FixedType m_eFixedType = FixedType.NONE;
		public List<Damage_Type> m_aDamageExplodeType = new List<Damage_Type>();
		public float m_fPetScale = 1.0f;
		public float m_fPetHeight = 0f;
		public float m_fCloudScale = 1.0f;
		public float m_fCloudOffset = 0f;
		public float m_fCloudHeight = 0f;

		/// <summary>
		/// 预加载资源: 模型、装备部件与预加载的Sequence
		/// </summary>
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			if (!string.IsNullOrEmpty(m_sModelFile))
			{
				// The indexer is used instead of Add, so a path that another template already put
				// in the table is overwritten rather than throwing on the duplicate key.
				kPrecacheResourceTable[m_sModelFile] = AfterPrecacheOperateType.DELETE;
			}

			if (m_aStyleComponentID.Count > 0)
			{
				AvatarDataTable kAvatarDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
				for (int i = 0; i < m_aStyleComponentID.Count; i++)
				{
					List<string> aGearAsset = kAvatarDataTable.GetGearAssets(m_aStyleComponentID[i]);
					if (aGearAsset == null)
					{
						continue;
					}
					for (int j = 0; j < aGearAsset.Count; j++)
					{
						kPrecacheResourceTable[aGearAsset[j]] = AfterPrecacheOperateType.DELETE;
					}
				}
			}

			List<SequenceValue> aSequenceValue = GetPrecacheSequenceValue();
			for (int i = 0; i < aSequenceValue.Count; i++)
			{
				aSequenceValue[i].GetPrecacheResource(kPrecacheResourceTable);
			}
		}

		/// <summary>
		/// 预加载的Sequence中会生成的实体模板
		/// </summary>
		public List<string> GetGenerateEntityTemplate()
		{
			List<string> aEntityTemplate = new List<string>();
			List<SequenceValue> aSequenceValue = GetPrecacheSequenceValue();
			for (int i = 0; i < aSequenceValue.Count; i++)
			{
				aEntityTemplate.AddRange(aSequenceValue[i].GetGenerateEntityTemplate());
			}
			return aEntityTemplate;
		}

		private List<SequenceValue> GetPrecacheSequenceValue()
		{
			List<SequenceValue> aSequenceValue = new List<SequenceValue>();
			// With no sequence names, an empty list is returned without resolving the type or
			// touching the sequence table.
			if (m_aPrecacheSequence.Count == 0)
			{
				return aSequenceValue;
			}

			// Looks the type up by name inside the AssemblyCSharp namespace, ignoring case and
			// without throwing; an unknown or empty name falls back to Entity.
			Type kEntityType = Type.GetType("AssemblyCSharp." + m_sEntityType, false, true);
			if (kEntityType == null)
			{
				kEntityType = typeof(Entity);
			}
			SequenceTable kSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
			for (int i = 0; i < m_aPrecacheSequence.Count; i++)
			{
				// A name the sequence table cannot resolve for this type returns null and is
				// dropped, so the result can be shorter than the name list.
				SequenceValue kSequenceValue = kSequenceTable.GetSequenceValue(m_aPrecacheSequence[i], null, kEntityType);
				if (kSequenceValue != null)
				{
					aSequenceValue.Add(kSequenceValue);
				}
			}
			return aSequenceValue;
		}
	}
}
