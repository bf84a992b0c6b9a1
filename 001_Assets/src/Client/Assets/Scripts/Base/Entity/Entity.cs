/*
 * Defines the base game entity and its per-entity event hub. An entity is built from a template
 * name looked up in the entity template table. It then gets its scene object through
 * GenerateEntityObject, which must run before Update, FixedUpdate, ReadSceneFile or
 * CloneGameObject use that object. Position, facing and alliance come either from a scene XML
 * element or from a MemoryArchive, and the optional EntityData is ticked and deserialized
 * alongside the object. Death flows from the p_bAlive setter to the game client and then to
 * EntityEventCenter subscribers, while the head-board hooks stay empty here for subclasses to
 * fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Globalization;

namespace AssemblyCSharp
{
	public class Entity : IDisposable
	{
		/// <summary>
		/// Optional runtime data, reached through Data; Update and Deserialize skip it when it is
		/// null.
		/// </summary>
		protected EntityData m_entityData;
		/// <summary>
		/// Not assigned in this class; every Show and Hide method below does nothing while it is
		/// null.
		/// </summary>
		protected IHeadBoard m_headBoard;

		protected	EntityTemplate m_kEntityTemplate;

		/// <summary>
		/// Created by NewEntityObject during GenerateEntityObject and set back to null by Dispose.
		/// </summary>
		protected EntityObject m_kEntityObject;
		protected uint m_uID;

		private string m_sUniqueName = string.Empty;//唯一的名字,调试使用
		private EntityEventCenter m_kEventCenter = new EntityEventCenter();
		
		/// <summary>
		/// The name of the entity template.
		/// </summary>
		protected string m_sTemplate = string.Empty;

		/// <summary>
		/// Defaults to EVIL until a scene file or the setter changes it; EntityFinder compares it
		/// to split sides and skips NEUTRAL entities.
		/// </summary>
		private AllianceType m_eAllianceType = AllianceType.EVIL;

		protected bool m_bAlive = true;

		/// <summary>
		/// The template is looked up once here by name and kept. GenerateEntity relies on every
		/// subclass having a public constructor with this single string parameter.
		/// </summary>
		public Entity(string sTemplate)
		{
			m_sTemplate = sTemplate;

			EntityTemplateTable kEntityTemplateTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
			m_kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(m_sTemplate);
		}

		public string p_sUniqueName
		{
			get
			{	
				return m_sUniqueName;
			}
			set
			{
				m_sUniqueName = value;
			}
		}

		public EntityEventCenter p_kEventCenter
		{
			get
			{	
				return m_kEventCenter;
			}
			set
			{
				m_kEventCenter = value;
			}
		}

		public string p_sEntityTemplate
		{
			get
			{	
				return m_sTemplate;
			}
		}

		public EntityTemplate p_kEntityTemplate
		{
			get
			{	
				return m_kEntityTemplate;
			}
		}

		public EntityObject p_kEntityObject
		{
			get
			{	
				return m_kEntityObject;
			}
		}

		public uint p_uID
		{
			get
			{	
				return m_uID;
			}
			set
			{
				m_uID = value;
			}
		}

		public AllianceType p_eAllianceType
		{
			get
			{	
				return m_eAllianceType;
			}
			set
			{
				m_eAllianceType = value;
			}
		}

		public bool p_bAlive
		{
			get
			{	
				return m_bAlive;
			}
			set
			{
				// Every assignment runs OnAlterLifeState, even when the value does not change, so
				// setting false twice reports the death twice.
				m_bAlive = value;
				OnAlterLifeState(m_bAlive);
			}
		}

		/// <summary>
		/// Acts only when an object was generated; the object is nulled before ReleaseHeadBoard
		/// runs, so a second call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (m_kEntityObject != null)
			{
				m_kEntityObject.Dispose();
				m_kEntityObject = null;

				ReleaseHeadBoard();
			}
		}

		/// <summary>
		/// Only the change to dead does anything: the game client is told first, then the event
		/// center subscribers; setting true raises nothing here.
		/// </summary>
		protected virtual void OnAlterLifeState(bool bAlive)
		{
			if (m_bAlive == false)
			{
				GameClient.Instance.OnEntityDie(this);
				
				if (p_kEventCenter != null)
				{
					p_kEventCenter.OnDie(this);
				}
			}
		}

		/// <summary>
		/// Builds an entity by reflection: the type name is prefixed with the AssemblyCSharp
		/// namespace and matched case-insensitively, so "entity" resolves AssemblyCSharp.Entity. An
		/// unknown name gives a null Type, which CreateInstance rejects with an exception, and a
		/// type that is not an Entity comes back as null through the as cast.
		/// </summary>
		public static Entity GenerateEntity(string sEntityType, string sEntityTemplateName)
		{
			System.Type kType = Type.GetType("AssemblyCSharp." + sEntityType, false, true);
			object kObject = System.Activator.CreateInstance(kType, new object[] {sEntityTemplateName});
			Entity kResult = kObject as Entity;
			return kResult;
		}

		/// <summary>
		/// Uses the template's own entity type and name, so the new entity looks the same template
		/// up again in its constructor.
		/// </summary>
		public static Entity GenerateEntity(EntityTemplate kEntityTemplate)
		{
			Entity kEntity = GenerateEntity(kEntityTemplate.m_sEntityType, kEntityTemplate.m_sName);
			return kEntity;
		}

		/// <summary>
		/// The order matters: the object is created, then initialized with this entity, then the
		/// subclass hook (the head board by default) runs, and only then is the global EventCenter
		/// told, so listeners see a fully initialized object.
		/// </summary>
		public void GenerateEntityObject(GenerateGameObjectMode eGenerateGameObjectMode)
		{
			NewEntityObject();

			m_kEntityObject.Initialize(this, eGenerateGameObjectMode);

			OnAfterGenerateEntityObject();

			EventCenter.Instance.OnAfterGenerateEntityObject(this);
		}
		
		/// <summary>
		/// Override to supply a derived EntityObject; ReadSceneFile, for example, casts it to
		/// PerformerObject.
		/// </summary>
		protected virtual void NewEntityObject()
		{
			m_kEntityObject = new EntityObject();
		}

		protected virtual void OnAfterGenerateEntityObject()
		{
			InitHeadBoard();
		}

		/// <summary>  
		/// Called once per physics tick.
		/// </summary>  
		/// <returns>关于"FixedUpdate"唤醒频率:
		/// 勾选"Project Settings"->"Time"->"Maximum Allowed Timestep"设置.
		/// Fixed framerate = 1 / (Maximum Allowed Timestep).
		/// </returns>
		public virtual void FixedUpdate()
		{
			// Needs GenerateEntityObject to have run first, since m_kEntityObject is used without
			// a null check.
			m_kEntityObject.FixedUpdate();
		}

		/// <summary>  
		/// Called once per game logic tick.
		/// </summary>  
		/// <returns>"float fDeltaTime":
		/// (流程输出)Window下报告为0.018s,iOS下报告为0.044ms.
		/// </returns>
		public virtual void Update(float fDeltaTime)
		{
			// The object updates first, then the data, and the head board last, so the board shows
			// this tick's state.
			m_kEntityObject.Update(fDeltaTime);

			if(Data != null)
				Data.Update(fDeltaTime);

			UpdateHeadBoard();
		}
		
		/// <summary>
		/// Gets the precache resource. - CG demand.
		/// </summary>
		/// <returns>The precache resource.</returns>
		/// <param name="kPrecacheResourceTable">Precache resource table.</param>
		public virtual void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			// Adds the template's resources and those of this entity's "idle" sequence into the
			// caller's table.
			p_kEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
			SequenceTable kSequenceTable = DataTableMgr.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
			SequenceValue kSequenceValue = kSequenceTable.GetSequenceValue("idle", this);
			kSequenceValue.GetPrecacheResource(kPrecacheResourceTable);
		}

		/// <summary>
		/// Reads the scene file.
		/// </summary>
		/// <param name="kXmlElement">XmlElement definition. SceneFile.FortEntity/SceneFile.WorldEntity</param>
		/// <return>FortEntity.Place()相对于本征地图坐标</return>
		/// <return>WorldEntity.Place()相对大世界坐标</return>
		public virtual void ReadSceneFile(XmlElement kXmlElement)
		{
			// Place holds "x,z" on the ground plane, so "12.5,-3" gives (12.5, 0, -3). It is
			// parsed with the invariant culture, so a dot is always the decimal mark. Any other
			// part count logs an error and leaves the position at the origin.
			Vector3 kPlace = new Vector3();
			string sLocalPlace = kXmlElement.GetAttribute("Place");
			string[] sPlaceContainer = sLocalPlace.Split(new char[] {','});
			if (2 == sPlaceContainer.Length)
			{
				string sPosition = sPlaceContainer[0];
				kPlace.x = float.Parse(sPosition, CultureInfo.InvariantCulture);
				//PosY = 0
				//Default Value
				sPosition = sPlaceContainer[1];
				kPlace.z = float.Parse(sPosition, CultureInfo.InvariantCulture);
			}
			else
			{
				Debug.LogError(string.Format("场景文件实体{0:D}位置定义异常",m_uID));
			}

			kPlace.y = 0;

			if (kXmlElement.HasAttribute("ReflectType"))
			{
				string sReflectType = kXmlElement.GetAttribute("ReflectType");
				// Enum.Parse here is case-sensitive and throws on an unknown name, as it does for
				// Direction and AllianceType below.
				p_kEntityObject.p_eGameObjectReflectType = (GameObjectReflectType)Enum.Parse(typeof(GameObjectReflectType), sReflectType);
			}

			if (kXmlElement.HasAttribute("Direction"))
			{
				string sDirection = kXmlElement.GetAttribute("Direction");
				Direction eDirection = (Direction)Enum.Parse(typeof(Direction), sDirection);
				p_kEntityObject.p_eDirection = eDirection;
			}

			if (kXmlElement.HasAttribute("Angle"))
			{
				string sAngle = kXmlElement.GetAttribute("Angle");
				// Unlike Place, Angle is parsed with the current culture.
				p_kEntityObject.p_fAngle = float.Parse(sAngle);
			}

			if (kXmlElement.HasAttribute("UniqueName"))
			{
				m_sUniqueName = kXmlElement.GetAttribute("UniqueName");
			}

			if (kXmlElement.HasAttribute("AllianceType"))
			{
				string sAllianceType = kXmlElement.GetAttribute("AllianceType");
				m_eAllianceType = (AllianceType)Enum.Parse(typeof(AllianceType), sAllianceType);
			}

			if (kXmlElement.HasAttribute("AnimatePlaceOffsetOperate"))
			{
				string sAnimatePlaceOffsetOperate = kXmlElement.GetAttribute("AnimatePlaceOffsetOperate");
				// Only the exact value "Ignore" has an effect, and only when the object is a
				// PerformerObject; other values and object types leave animation offsets as they
				// are.
				if (sAnimatePlaceOffsetOperate == "Ignore")
				{
					PerformerObject kPerformerObject = m_kEntityObject as PerformerObject;
					if (kPerformerObject != null)
					{
						kPerformerObject.p_bProcessAnimatePlaceOffset = false;
					}
				}
			}

			//位置转换
			if (GameClient.Instance.p_kWorld.p_kScene.BeInRegion(kPlace) == false)
			{
				// A place outside the current scene region is kept as given, and the object is
				// flagged to ignore the region.
				m_kEntityObject.p_bIgnoreSceneRegion = true;
			}

			if (p_kEntityObject != null)
			{
				// The position is written last, after the flags above are set.
				p_kEntityObject.gameObject().transform.position = kPlace;
			}
			else
			{
				Debug.LogError(string.Format("场景文件实体{0:D}位置定义时Object未初始化",m_uID));
			}
		}

		/// <summary>
		/// Call after Godes was generated and before first use.
		/// </summary>
		public virtual void InitData()
		{
		}

		/// <summary>  
		/// Gets the data.
		/// </summary>  
		/// <returns>The  real data.
		/// </returns>
		public EntityData Data
		{
			set { m_entityData = value;}
			get { return m_entityData;}
		}
		
		public virtual List<uint> GetStyleComponent()
		{
			List<uint> kStyleComponent = new List<uint>();
			// Returns an empty list when the attribute is absent; Data itself must be set.
			if(Data.GetAttribute("StyleComponentIDSet")!=null)
			{
				string kIDs = Data.GetAttribute("StyleComponentIDSet").AttributeValue.AsString();
				kStyleComponent = ValueParser.ConvertStringToUInt(kIDs);
			}
			return kStyleComponent;
		}
		
		/// <summary>
		/// Deserialize.
		/// </summary>
		/// <param name="kMemoryArchive">KMemoryArchive.</param>
		public virtual bool Deserialize(MemoryArchive kMemoryArchive)
		{
			// The leading mask decides which blocks follow: 2 means position only, 3 or 0 mean
			// position then data, and any other value means neither. For example, mask 3 reads a
			// bool, float x and float z, then calls Data.DeSerialize.
			uint uBitmask = kMemoryArchive.GetUInt();
			//Position Bit Mask
			if (uBitmask == 2 || uBitmask == 3 || uBitmask == 0)
			{
				// The position fields are read even when there is no entity object, so the archive
				// stays aligned for the data block that may follow.
				bool bIgnoreSceneRegion = kMemoryArchive.GetBool();
			
				Vector3 kPlace = new Vector3();
				kPlace.x = kMemoryArchive.GetFloat();
				kPlace.z = kMemoryArchive.GetFloat();
				kPlace.y = 0;

				if (m_kEntityObject != null)
				{
					m_kEntityObject.p_bIgnoreSceneRegion = bIgnoreSceneRegion;
					m_kEntityObject.p_kPlace = kPlace;
				}
			}

			if (uBitmask == 3 || uBitmask == 0)
			{
				if(Data != null)
					Data.DeSerialize(kMemoryArchive);
			}
			// Always reports success; an unknown mask is not treated as a failure.
			return true;
		}

		/// <summary>  
		/// 只克隆外观,保持状态机flag不变.
		/// not use deep copy
		/// </summary>  
		/// <returns>The game object.
		/// </returns>
		public void CloneGameObject(System.Action<GameObject> dGenerateGameObject)
		{
			// Instantiates a copy of the current GameObject. The clone is not tracked by this
			// entity and goes only to the callback, which runs before this method returns.
			GameObject kGameObject = (UnityEngine.Object.Instantiate(m_kEntityObject.GetGameObject() )) as GameObject;
			Renderer[] renders = kGameObject.GetComponentsInChildren<Renderer>();
			
			for(int i = 0; i < renders.Length;i++)
			{
				// Reading material gives each renderer its own material instance in Unity, so
				// setting _IlluminFactor to 1 changes only the clone's renderers that use the two
				// character shaders.
				if(renders[i].material.shader.name == "Character" || renders[i].material.shader.name == "CharacterEx")
				{
					renders[i].material.SetFloat("_IlluminFactor", 1.0f);
				}
			}
			dGenerateGameObject(kGameObject);
		}

		#region methodheadboard

		/// <summary>
		/// Empty hooks for subclasses: InitHeadBoard runs after object generation, UpdateHeadBoard
		/// runs on each Update, and ReleaseHeadBoard runs on Dispose.
		/// </summary>
		protected	virtual void InitHeadBoard()
		{

		}

		/// <summary>
		/// Updates the head board.
		/// </summary>
		public virtual void UpdateHeadBoard()
		{
		}

		protected virtual void ReleaseHeadBoard()
		{

		}

		/// <summary>
		/// Each Show and Hide call forwards to m_headBoard and is ignored while there is no board.
		/// </summary>
		public virtual void ShowHeadBoard(bool bIsShow)
		{
			if (m_headBoard != null)
				m_headBoard.Show(bIsShow);
		}
		
		public virtual void ShowName(bool bIsShow)
		{
			if (m_headBoard != null)
				m_headBoard.ShowName(bIsShow);
		}
		
		public virtual void ShowTitle(bool bIsShow)
		{
			if (m_headBoard != null)
				m_headBoard.ShowTitle(bIsShow);
		}

		public virtual void ShowRangeEffectIcon(uint kBuffID)
		{
			if (m_headBoard != null)
				m_headBoard.ShowRangeEffectIcon(kBuffID);
		}

		public void HideRangeEffectIcon()
		{
			if (m_headBoard != null)
			{
				m_headBoard.HideRangeEffectIcon();
			}
		}

		#endregion

		/// <summary>
		/// BeVisibleInEntityView.
		/// </summary>
		/// <returns>True or False.</returns>
		public bool BeVisibleInEntityView()
		{
			// Entities without ActorData are always visible; for ActorData the buff system
			// decides.
			bool bResult = true;
			ActorData kActorData = Data as ActorData;
			if (kActorData != null)
			{
				bResult = kActorData.p_kBuffSystem.BeVisibleInEntityView();
			}
			return bResult;
		}

		/// <summary>
		/// BeConfused.
		/// </summary>
		/// <returns>True or False.</returns>
		public bool BeConfused()
		{
			// Only ActorData entities can be confused; EntityFinder uses this to flip which
			// alliance counts as the other side.
			bool bResult = false;
			ActorData kActorData = Data as ActorData;
			if (kActorData != null)
			{
				bResult = kActorData.p_kBuffSystem.BeConfused();
			}
			return bResult;
		}

		/// <summary>
		/// Base entities take no damage and return false; subclasses can override this.
		/// </summary>
		public virtual bool HandleDamage(float fDamage, uint uAttackerID)
		{
			return false;
		}

		/// <summary>
		/// Base entities can always be destroyed.
		/// </summary>
		public virtual bool BeAbleDestroy()
		{
			return true;
		}
	}

	/// <summary>
	/// Per-entity event hub: each On method raises its event only when it has subscribers. Within
	/// Entity, only OnDie is raised, from OnAlterLifeState.
	/// </summary>
	public class EntityEventCenter
	{
		public event Action m_dAddBuff;
		public event Action m_dRemoveBuff;
		public event Action<string> m_dPerformSequence;
		public event Action m_dBuffAlphaChange;
		public event Action m_dMove;
		public event Action<uint> m_dMoveToTarget;
		public event Action<Entity> m_dOnDie; 
		public event Action<bool> m_dAlterLifeState;

		public event Action m_dEscortWin;

		public void OnMove()
		{
			if (m_dMove != null)
			{
				m_dMove();
			}
		}


		public void OnAlterLifeState(bool bAlive)
		{
			if (m_dAlterLifeState != null)
			{
				m_dAlterLifeState(bAlive);
			}
		}


		public void OnAddBuff()
		{
			if (m_dAddBuff != null)
			{
				m_dAddBuff();
			}
		}

		public void OnRemoveBuff()
		{
			if (m_dRemoveBuff != null)
			{
				m_dRemoveBuff();
			}
		}

		public void OnPerformSequence(string sSequenceName)
		{
			if (m_dPerformSequence != null)
			{
				m_dPerformSequence(sSequenceName);
			}
		}

		public void OnBuffAlphaChange()
		{
			if (m_dBuffAlphaChange != null)
			{
				m_dBuffAlphaChange();
			}
		}

		public void OnMoveToTarget(uint uEntityID)
		{
			if (m_dMoveToTarget != null)
			{
				m_dMoveToTarget(uEntityID);
			}
		}

		public void OnEscortActivityWin()
		{
			if (m_dEscortWin != null)
			{
				m_dEscortWin();
			}
		}

		/// <summary>
		/// Passes the dying entity along, so one handler can serve several entities.
		/// </summary>
		public void OnDie(Entity kEntity)
		{
			if (m_dOnDie != null)
			{
				m_dOnDie(kEntity);
			}
		}
		
	}
}
