/*
 * Base monster entity: it loads its data from the world's cached table or the data factory,
 * creates an AI controller once its game object exists, counts down an optional lifetime, and
 * manages a head board with a range effect icon helper. Transfer replaces a monster with a freshly
 * generated one of another template, carrying over data, HP and position. It then plays a
 * transition between the two game objects and destroys the old one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	public class Monster : MovableEntity
	{
		private bool m_toggleChangeIllumin;

		private float m_keepIlluminTime;

		private RangeEffectIconHelper m_kRangeEffectIconHelper;

		private bool m_allowDestory = true;

		private MonsterType m_eMonsterType;

		/// <summary>
		/// Remaining lifetime in seconds; only positive values count down, so the default of -1
		/// means no limit.
		/// </summary>
		private float m_fLifeTime = -1f;

		/// <summary>
		/// Set when the monster takes part in a transfer, on both the old and the new entity.
		/// </summary>
		public bool m_bTransfer;

		public string m_sAIName = string.Empty;

		public float p_fLifeTime
		{
			set
			{
				m_fLifeTime = value;
			}
		}

		public MonsterType p_eMonsterType
		{
			get
			{
				return m_eMonsterType;
			}
			set
			{
				m_eMonsterType = value;
			}
		}

		public bool AllowDestory
		{
			get
			{
				return m_allowDestory;
			}
			set
			{
				m_allowDestory = value;
			}
		}

		public bool ToggleIllumin
		{
			set
			{
				m_toggleChangeIllumin = value;
			}
		}

		public Monster(string sTemplate)
			: base(sTemplate)
		{
		}

		protected override void NewEntityObject()
		{
			m_kEntityObject = new MonsterObject();
		}

		protected override void OnAfterGenerateEntityObject()
		{
			base.OnAfterGenerateEntityObject();
			// AI is built only when the template names one and the world type isn't NONE;
			// m_sAIName, when set, overrides the template's name.
			if (!string.IsNullOrEmpty(p_kEntityTemplate.m_sAiName) && GameClient.Instance.p_eWorldType != WorldType.NONE)
			{
				if (m_sAIName == string.Empty)
				{
					mAICtrl = new AIController(this, p_kEntityTemplate.m_sAiName);
				}
				else
				{
					mAICtrl = new AIController(this, m_sAIName);
				}
				// The controller starts inactive after the dungeon is over or during a scenario
				// performance.
				if (GameClient.Instance.p_kWorld.p_eGameStateType != GameStateType.DUNGEON_OVER && !m_bScenarioPerform)
				{
					mAICtrl.OnActive = true;
				}
				else
				{
					mAICtrl.OnActive = false;
				}
			}
		}

		public override void InitData()
		{
			// A cached entry for the template's property set is cloned; otherwise the data comes
			// from the factory. A null result logs an error, and RecoverHP still runs.
			if (GameClient.Instance.p_kWorld.m_kMonsterDataTable.ContainsKey((uint)p_kEntityTemplate.m_nPropertySetID))
			{
				MonsterData monsterData = GameClient.Instance.p_kWorld.m_kMonsterDataTable[(uint)p_kEntityTemplate.m_nPropertySetID];
				Data = monsterData.Clone(true);
			}
			else
			{
				Data = InitData((uint)p_kEntityTemplate.m_nPropertySetID);
			}
			if (Data != null)
			{
				Data.m_kEntity = this;
			}
			else
			{
				Debug.LogError(string.Format("怪物{0}数据初始化异常", p_kEntityTemplate.m_sName));
			}
			RecoverHP();
		}

		/// <summary>
		/// Formula attributes are computed only for non-null data returned by the factory.
		/// </summary>
		public static MonsterData InitData(uint uPropertySetID)
		{
			MonsterData monsterData = Singleton<MonsterDataFactory>.Instance.CreateMonsterData(uPropertySetID);
			if (monsterData != null)
			{
				monsterData.ComputeFomulaAttributeResult();
			}
			return monsterData;
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public override void MergeSequenceResource()
		{
			base.MergeSequenceResource();
			// GetSkillCount sizes the array for CopyTo, which throws if the dictionary holds more
			// keys than that count.
			uint skillCount = (Data as MonsterData).SkillSet.GetSkillCount();
			uint[] array = new uint[skillCount];
			(Data as MonsterData).SkillSet.SkillDict.Keys.CopyTo(array, 0);
			uint[] array2 = new uint[skillCount];
			SkillInfoTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
			// Each skill's resources are merged at the level stored in its level attribute.
			for (int i = 0; i < array.Length; i++)
			{
				SkillInfo skill = dataTable.Find(array[i]);
				uint attributeValue = (Data as MonsterData).SkillSet.SkillDict[array[i]].GetAttribute("level").AttributeValue.AsUInt();
				MergeSkillResource(skill, attributeValue);
			}
		}

		protected override void OnAlterLifeState(bool bAlive)
		{
			base.OnAlterLifeState(bAlive);
			// The AI controller is dropped on any life state change, alive or dead.
			mAICtrl = null;
		}

		public override void ReadSceneFile(XmlElement kXmlElement)
		{
			base.ReadSceneFile(kXmlElement);
			if (kXmlElement.HasAttribute("MonsterType"))
			{
				string attribute = kXmlElement.GetAttribute("MonsterType");
				// Overrides the type from the scene file; an unknown name makes Enum.Parse throw.
				p_eMonsterType = (MonsterType)Enum.Parse(typeof(MonsterType), attribute);
			}
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			UpdateLifeState(fDeltaTime);
		}

		private void UpdateLifeState(float fDeltaTime)
		{
			// Example: a lifetime of 2 with 0.5 s frames reaches 0 on the fourth update, which
			// starts Die once; afterwards the value is no longer positive, so Die isn't started
			// again.
			if (m_fLifeTime > 0f)
			{
				m_fLifeTime -= fDeltaTime;
				if (m_fLifeTime <= 0f)
				{
					GameClient.Instance.StartCoroutine(Die(m_uID));
				}
			}
		}

		protected override void InitHeadBoard()
		{
			// Does not call the base; the helper created here must exist for UpdateHeadBoard and
			// ReleaseHeadBoard, which use it without a null check.
			m_headBoard = UIMgr.instance.CreateHeadBoard(HeadBoardStyle.Monster);
			m_kRangeEffectIconHelper = new RangeEffectIconHelper(this);
		}

		public override void ShowName(bool bIsShow)
		{
		}

		public override void UpdateHeadBoard()
		{
			base.UpdateHeadBoard();
			if (m_headBoard != null)
			{
				float num = 0f;
				// The X offset is mirrored when facing left; the Y offset is always added.
				num = ((p_kEntityObject.p_eDirection != Direction.LEFT) ? p_kEntityTemplate.m_fHeadBoardOffsetX : (0f - p_kEntityTemplate.m_fHeadBoardOffsetX));
				if (m_headBoard != null)
				{
					m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kPlace.x + num, p_kEntityObject.p_kPlace.y + p_kEntityTemplate.m_fHeadBoardOffsetY, p_kEntityObject.p_kPlace.z), CameraMgr.instance.SceneCamera);
				}
			}
			m_kRangeEffectIconHelper.Update(BtDateTime.DeltaTime);
		}

		protected override void ReleaseHeadBoard()
		{
			// The helper is released and cleared first, so UpdateHeadBoard must not run after
			// this.
			m_kRangeEffectIconHelper.Release();
			m_kRangeEffectIconHelper = null;
			base.ReleaseHeadBoard();
			if (m_headBoard != null)
			{
				UIMgr.instance.ReleaseHeadBoard(m_headBoard);
			}
			m_headBoard = null;
		}

		public virtual void OnEnterScene()
		{
		}

		public virtual void Transfer(string sEntityTemplate)
		{
			// Both flags are set before the HP check, so they stay set even when a monster with
			// negative HP returns early.
			m_bTransfer = true;
			m_bAbleDamage = false;
			if (m_fHP < 0f)
			{
				return;
			}
			GameClient.Instance.p_kWorld.GenerateClientEntity(sEntityTemplate, string.Empty, GenerateGameObjectMode.CLONE, null, delegate(Entity kEntity)
			{
				// The new entity's school type, name and skill set are saved before its data is
				// replaced by a copy of this monster's, then written back, so it keeps its own
				// identity and skills but takes this monster's other attributes.
				DynamicAttribute attribute = kEntity.Data.GetAttribute("schooltype");
				DynamicAttribute attribute2 = kEntity.Data.GetAttribute("name");
				MonsterData monsterData = Data as MonsterData;
				MonsterData monsterData2 = kEntity.Data as MonsterData;
				if (monsterData != null && monsterData2 != null)
				{
					SkillSet skillSet = monsterData2.SkillSet;
					kEntity.Data = monsterData.Clone(false);
					DynamicAttribute attribute3 = kEntity.Data.GetAttribute("schooltype");
					if (attribute3 != null && attribute != null)
					{
						attribute3.AttributeValue = attribute.AttributeValue;
					}
					DynamicAttribute attribute4 = kEntity.Data.GetAttribute("name");
					if (attribute2 != null && attribute4 != null)
					{
						attribute4.AttributeValue = attribute2.AttributeValue;
					}
					MonsterData monsterData3 = kEntity.Data as MonsterData;
					if (monsterData3 != null)
					{
						monsterData3.SkillSet = skillSet;
					}
					Monster monster = kEntity as Monster;
					monster.RecoverHP();
				}
			}, delegate(Entity kEntity)
			{
				// HP is checked again here. If it is negative, the new entity is destroyed next
				// frame. Otherwise AlterEntityID is called with both entities, the new monster
				// takes this one's HP and place, and this monster is destroyed next frame once the
				// transition completes.
				if (m_fHP < 0f)
				{
					GameClient.Instance.p_kWorld.DestroyEntityNextFrame(kEntity.p_uID);
				}
				else
				{
					GameClient.Instance.p_kWorld.p_kEntityManager.AlterEntityID(this, kEntity);
					Monster monster = kEntity as Monster;
					monster.p_fHP = m_fHP;
					kEntity.p_kEntityObject.p_kPlace = p_kEntityObject.p_kPlace;
					monster.m_bTransfer = true;
					Transfer(kEntity, delegate
					{
						GameClient.Instance.p_kWorld.DestroyEntityNextFrame(p_uID);
					});
				}
			});
		}

		/// <summary>
		/// Builds a temporary object that drives the transition from this game object to
		/// kAfterEntity's, then destroys it and calls dOver when the processor reports that it is
		/// over.
		/// </summary>
		protected void Transfer(Entity kAfterEntity, Action dOver)
		{
			GameObject gameObject = p_kEntityObject.gameObject();
			GameObject gameObject2 = kAfterEntity.p_kEntityObject.gameObject();
			GameObject gameObject3 = new GameObject();
			TransferOrganizerProcessor transferOrganizerProcessor = gameObject3.AddComponent<TransferOrganizerProcessor>();
			transferOrganizerProcessor.m_kNode = gameObject.transform;
			transferOrganizerProcessor.m_kNode2 = gameObject2.transform;
			EffectValueTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EffectValueTable>(DataTableName.TRANSFER_EFFECT_TABLE);
			List<EffectValue> effectValue = dataTable.GetEffectValue(kAfterEntity.p_sEntityTemplate);
			int index = UnityEngine.Random.Range(0, effectValue.Count - 1);
			// The first effect value listed for the new template is used, so that list must not be
			// empty.
			EffectValue effectValue2 = effectValue[0];
			transferOrganizerProcessor.m_eShaderEffectMode = effectValue2.m_eShaderEffectMode;
			transferOrganizerProcessor.m_kEffectValue = effectValue2;
			// Both game objects need a GameObjectValue in their children whose entity template
			// selects the effect size.
			GameObjectValue componentInChildren = gameObject.GetComponentInChildren<GameObjectValue>();
			string p_sEntityTemplate = componentInChildren.m_kEntity.p_sEntityTemplate;
			transferOrganizerProcessor.m_kEffectSize = dataTable.GetEffectSize(p_sEntityTemplate);
			componentInChildren = gameObject2.GetComponentInChildren<GameObjectValue>();
			p_sEntityTemplate = componentInChildren.m_kEntity.p_sEntityTemplate;
			transferOrganizerProcessor.m_kEffectSize2 = dataTable.GetEffectSize(p_sEntityTemplate);
			transferOrganizerProcessor.Initialize();
			transferOrganizerProcessor.m_dOver += delegate
			{
				transferOrganizerProcessor.End();
				UnityEngine.Object.Destroy(gameObject3);
				if (dOver != null)
				{
					dOver();
				}
			};
		}
	}
}
