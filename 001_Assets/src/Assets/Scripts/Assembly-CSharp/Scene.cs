/*
 * Holds one scene of the game world: it reads the scene's XML and value stream to set its
 * rectangular region, its exit edge, its lighting settings and its entities, and it builds the
 * stage object from an asset bundle. Generate drives loading by calling Reset with bBeginSector
 * set, which stores the environment settings until SetSceneVisible activates the camera and input.
 * Entities are kept in an EntityManager, an EntityFinder and a list that FixedUpdate walks. While
 * that walk runs, additions and removals are queued in m_dAfterFixedUpateEntity. The remaining
 * methods answer geometry queries against the region rectangle and its four edge lines.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	public class Scene : IDisposable
	{
		public event SetEntitySceneEffectSettingDelegate m_dSetEntitySceneEffectSettingEvent;
		/// <summary>
		/// Invoked by DestroyEntity after the entity has been disposed and unregistered, so a
		/// receiver gets an entity that is already torn down.
		/// </summary>
		public Action<Entity> m_dDestroyEntity;
		private EntitySceneEffectSetting m_kEntitySceneEffectSetting;
		/// <summary>
		/// Kept across calls to Reset, so the next Reset can use the previous scene's exit edge to
		/// choose the edge the player enters from.
		/// </summary>
		private EdgeLineType m_eExitSceneEdgeLineType = EdgeLineType.NONE;

		public int m_nID;
		/// <summary>
		/// Scene bounds on the ground plane. Its y range is matched against world z in
		/// GetPlaceInsideScene and GetNearestPlaceInsideScene.
		/// </summary>
		public Rect m_kRegion = new Rect();
		private GameObject m_kHighLightGameObject;

		/// <summary>
		/// Filled by Reset only when the Region attribute has four values, and keyed LEFT, TOP,
		/// RIGHT and BOTTOM.
		/// </summary>
		private Dictionary<EdgeLineType, Line> m_kEdgeLineTypeLineTable = new Dictionary<EdgeLineType, Line>();
		private EntityManager m_kEntityManager = new EntityManager();
		public EntityManager p_kEntityManager
		{
			get
			{
				return this.m_kEntityManager;
			}
		}
		private EntityFinder m_kEntityFinder = new EntityFinder();
		public EntityFinder p_kEntityFinder
		{
			get
			{
				return this.m_kEntityFinder;
			}
		}
		/// <summary>
		/// Entities stepped by FixedUpdate, kept apart from the manager so that the list can be
		/// changed only outside that loop.
		/// </summary>
		private List<Entity> m_aEntity = new List<Entity>();

		public EntitySceneEffectSetting p_kEntitySceneEffectSetting
		{
			get
			{
				return this.m_kEntitySceneEffectSetting;
			}
		}

		public EdgeLineType p_eExitSceneEdgeLineType
		{
			get
			{
				return this.m_eExitSceneEdgeLineType;
			}
		}

		public Dictionary<EdgeLineType, Line> p_kEdgeLineTypeLineTable
		{
			get
			{
				return this.m_kEdgeLineTypeLineTable;
			}
		}

		/// <summary>
		/// Destroys the stage and the highlight object, disposes the effect setting and clears the
		/// entity manager. The null checks let a second call pass without error.
		/// </summary>
		public void Dispose()
		{
			this.DestroyStage();

			if(this.m_kEntitySceneEffectSetting != null)
			{
				this.m_kEntitySceneEffectSetting.Dispose();
				this.m_kEntitySceneEffectSetting = null;
			}

			if(this.m_kHighLightGameObject != null)
			{
				GameObject.Destroy(this.m_kHighLightGameObject);
				this.m_kHighLightGameObject = null;
			}
			this.m_kEntityManager.ClearEntity();
		}

		private void DestroyStage()
		{
			if (this.m_kStage != null)
			{
				GameObject.Destroy(this.m_kStage);
				this.m_kStage = null;
			}
		}

		/// <summary>
		/// Registers the entity with the manager and the finder at once and hands it the current
		/// effect setting, so that setting must already exist (Reset creates it before it reads
		/// entities).
		/// </summary>
		public void AddEntity(Entity kEntity)
		{
			this.m_kEntityManager.AddEntity(kEntity);
			this.m_kEntityFinder.AddEntity(kEntity);
			kEntity.p_kEntityObject.SetEntitySceneEffectSetting(this.m_kEntitySceneEffectSetting);

			// While FixedUpdate is indexing m_aEntity, the append is queued to run after the loop,
			// so the list never changes under the loop. Each call's lambda captures its own
			// kEntity.
			if (this.m_bFixedUpatingEntity)
			{
				this.m_dAfterFixedUpateEntity += delegate
				{
					this.m_aEntity.Add(kEntity);
				};
			}
			else
			{
				this.m_aEntity.Add(kEntity);
			}
		}

		/// <summary>
		/// Tears an entity down only if every guard passes: it is not still being generated by the
		/// world, it is known to the manager, a Monster allows destruction, and BeAbleDestroy
		/// agrees. Any failed guard returns silently, except the generating case, which logs.
		/// </summary>
		public void DestroyEntity(uint uEntityID)
		{
			if (GameClient.Instance.p_kWorld.BeEntityGenerating(uEntityID))
			{
				Debug.Log(String.Format("实体{0:D}正在生成中", uEntityID));

				return;
			}

			Entity kEntity = this.m_kEntityManager.GetEntity(uEntityID);
			if (kEntity == null)
			{
				return;
			}

			if (kEntity is Monster && !(kEntity as Monster).AllowDestory)
			{
				return;
			}
			
			if(!kEntity.BeAbleDestroy())
			{
				return;
			}

			// Removal comes before the callback, so m_dDestroyEntity listeners can no longer find
			// the entity through the manager or the finder.
			RemoveEntity(kEntity);
			if (this.m_dDestroyEntity != null)
				this.m_dDestroyEntity(kEntity);
		}
		
		/// <summary>
		/// Disposes the entity first and then unregisters it. The list removal is queued during
		/// FixedUpdate, just as in AddEntity, and the Contains check makes a repeated removal
		/// harmless.
		/// </summary>
		private void RemoveEntity(Entity kEntity)
		{
			kEntity.Dispose();
			this.m_kEntityManager.RemoveEntity(kEntity);
			this.m_kEntityFinder.RemoveEntity(kEntity);

			if(this.m_bFixedUpatingEntity)
			{
				this.m_dAfterFixedUpateEntity += delegate
				{
					if(this.m_aEntity.Contains(kEntity))
					{
						this.m_aEntity.Remove(kEntity);
					}
				};
			}
			else
			{
				if(this.m_aEntity.Contains(kEntity))
				{
					this.m_aEntity.Remove(kEntity);
				}
			}
		}

		/// <summary>
		/// Sets the flag so that AddEntity and RemoveEntity queue their list changes. It then steps
		/// every entity and, after the loop, runs the queued changes in the order they were queued
		/// and clears them.
		/// </summary>
		public void FixedUpdate()
		{
			this.m_bFixedUpatingEntity = true;
			for(int nEntityIndex = 0; nEntityIndex < this.m_aEntity.Count; nEntityIndex++)
			{
				// Each entity is guarded on its own: an exception is logged and the loop moves on
				// to the next index, so one faulty entity doesn't stop the rest from updating.
				try
				{
					this.m_aEntity[nEntityIndex].FixedUpdate();
				}
				catch(Exception kException)
				{
					Debug.LogError(kException.ToString());
				}
			}
			this.m_bFixedUpatingEntity = false;

			// The queue is run only after the flag is cleared, so an AddEntity or RemoveEntity
			// called from a queued action changes the list at once instead of queuing again.
			if(this.m_dAfterFixedUpateEntity != null)
			{
				this.m_dAfterFixedUpateEntity();
				this.m_dAfterFixedUpateEntity = null;
			}
		}

		/// <summary>
		/// Per-frame updates go through the entity manager, while fixed steps go through m_aEntity
		/// in FixedUpdate.
		/// </summary>
		public void Update(float fDeltaTime)
		{
			this.m_kEntityManager.Update(fDeltaTime);
		}

		private GameObject m_kStage;
		public GameObject p_kStage
		{
			get
			{
				return this.m_kStage;
			}
		}

		/// <summary>
		/// True only during the entity loop in FixedUpdate. While it is set, list changes are
		/// appended to m_dAfterFixedUpateEntity.
		/// </summary>
		public bool m_bFixedUpatingEntity;
		public Action m_dAfterFixedUpateEntity;

		/// <summary>
		/// Reloads the region, the exit edge, the effect settings and the entities from the scene
		/// XML and value stream. It returns the edge opposite the previous exit edge, or
		/// default(Line) when there was none. With bBeginSector the environment settings are stored
		/// for SetSceneVisible instead of being applied.
		/// </summary>
		public Line Reset(XmlDocument kXmlDocument, MemoryArchive kSceneValueStream, bool bBeginSector = false)
		{
			XmlElement kRootXmlElement = kXmlDocument.DocumentElement;

			string strRegion = kRootXmlElement.GetAttribute("Region");
			// Region is "xMin,yMin,xMax,yMax". Any count other than four logs an error and leaves
			// the previous region and edge lines in place.
			string[] aPointValue = strRegion.Split(new char[] { ',' });
			if(aPointValue.Length == 4)
			{
				string strMinX = aPointValue[0];
				this.m_kRegion.xMin = float.Parse(strMinX);

				string strMinY = aPointValue[1];
				this.m_kRegion.yMin = float.Parse(strMinY);

				string strMaxX = aPointValue[2];
				this.m_kRegion.xMax = float.Parse(strMaxX);

				string strMaxY = aPointValue[3];
				this.m_kRegion.yMax = float.Parse(strMaxY);

				// For Region "0,0,100,50" the edges are LEFT (0,0)-(0,50), TOP (0,50)-(100,50),
				// RIGHT (100,50)-(100,0) and BOTTOM (100,0)-(0,0), so they run clockwise around
				// the rectangle.
				Line kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMin), new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMax));
				this.m_kEdgeLineTypeLineTable[EdgeLineType.LEFT] = kSceneEdgeLine;

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMax), new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMax));
				this.m_kEdgeLineTypeLineTable[EdgeLineType.TOP] = kSceneEdgeLine;

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMax), new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMin));
				this.m_kEdgeLineTypeLineTable[EdgeLineType.RIGHT] = kSceneEdgeLine;

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMin), new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMin));
				this.m_kEdgeLineTypeLineTable[EdgeLineType.BOTTOM] = kSceneEdgeLine;
			}
			else
			{
				Debug.LogError(String.Format("{0:D}号场景文件区域{1}定义异常", this.m_nID, strRegion));
			}


			// Uses the exit type from the previous Reset, read before it is overwritten below,
			// together with the edges just rebuilt. For example, a previous exit of RIGHT makes
			// the new scene's LEFT edge the entry line.
			Line kFromEdgeLine = default(Line);
			if (this.m_eExitSceneEdgeLineType != EdgeLineType.NONE)
			{
				if (this.m_eExitSceneEdgeLineType == EdgeLineType.LEFT)
				{
					kFromEdgeLine = this.m_kEdgeLineTypeLineTable[EdgeLineType.RIGHT];
				}
				else if (this.m_eExitSceneEdgeLineType == EdgeLineType.RIGHT)
				{
					kFromEdgeLine = this.m_kEdgeLineTypeLineTable[EdgeLineType.LEFT];
				}
				else if (this.m_eExitSceneEdgeLineType == EdgeLineType.TOP)
				{
					kFromEdgeLine = this.m_kEdgeLineTypeLineTable[EdgeLineType.BOTTOM];
				}
				else if (this.m_eExitSceneEdgeLineType == EdgeLineType.BOTTOM)
				{
					kFromEdgeLine = this.m_kEdgeLineTypeLineTable[EdgeLineType.TOP];
				}
			}

			// The attribute is upper-cased before Enum.Parse, so "right" maps to RIGHT. A name
			// with no enum member makes Enum.Parse throw.
			if(kRootXmlElement.HasAttribute("ExitSceneEdgeLine"))
			{
				string strExitSceneEdgeLine = kRootXmlElement.GetAttribute("ExitSceneEdgeLine");
				strExitSceneEdgeLine = strExitSceneEdgeLine.ToUpper();
				this.m_eExitSceneEdgeLineType = (EdgeLineType)Enum.Parse(typeof(EdgeLineType), strExitSceneEdgeLine);
			}
			else
			{
				this.m_eExitSceneEdgeLineType = EdgeLineType.NONE;
			}


			// A fresh setting is built before entities are read, because AddEntity passes
			// m_kEntitySceneEffectSetting to each new entity.
			this.m_kEntitySceneEffectSetting = new EntitySceneEffectSetting();

			XmlElement kEntityEffectSettingXmlElement = kRootXmlElement["EntityEffectSetting"];
			if (kEntityEffectSettingXmlElement != null)
			{
				ReadEntityEffectSettingInSceneFile(kEntityEffectSettingXmlElement);
			}

			XmlElement kEnvironmentEffectSettingXmlElement = kRootXmlElement["EnvironmentEffectSetting"];
			if(kEnvironmentEffectSettingXmlElement != null)
			{
				// During sector loading the element is kept and read in SetSceneVisible. Otherwise
				// it is read now.
				if(bBeginSector)
				{
					this.m_kEnvironmentEffectSettingXmlElement = kEnvironmentEffectSettingXmlElement;
				}
				else
				{
					ReadEnvironmentEffectSettingInSceneFile(kEnvironmentEffectSettingXmlElement);
				}
			}

			XmlElement kEntitySetXmlElement = kRootXmlElement["EntitySet"];
			if (kEntitySetXmlElement != null)
			{
				ReadEntityInSceneFile(kSceneValueStream, kEntitySetXmlElement);
			}
			else
			{
				Debug.LogError(String.Format("{0:D}号场景文件无实体集合", this.m_nID));
			}

			return kFromEdgeLine;
		}

		/// <summary>
		/// Pairs each element under EntitySet with a server ID. The stream holds an int count
		/// followed by that many (place ID string, uint entity ID) pairs. A repeated place ID keeps
		/// the last ID read.
		/// </summary>
		private void ReadEntityInSceneFile(MemoryArchive kSceneValueStream, XmlElement kEntitySetXmlElement)
		{
			Dictionary<string, uint> EntityIDTable = new Dictionary<string, uint>();
			int nEntityAmount = kSceneValueStream.GetInt();
			for (int nEntityIndex = 0; nEntityIndex < nEntityAmount; nEntityIndex++)
			{
				string strPlaceID = kSceneValueStream.GetString();
				uint uEntityID = kSceneValueStream.GetUInt();
				EntityIDTable[strPlaceID] = uEntityID;
			}

			EntityTemplateTable kEntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);

			int nEntityIndex2 = 0;
			// Place IDs are the decimal position among element children only. With stream
			// {"0":101, "2":205} and three elements, the first gets ID 101, the second is skipped
			// and the third gets 205. Comments and whitespace don't advance the counter.
			foreach (XmlNode kEntityXmlNode in kEntitySetXmlElement.ChildNodes)
			{
				XmlElement kEntityXmlElement = kEntityXmlNode as XmlElement;
				if (kEntityXmlElement == null)
				{
					continue;
				}

				uint uEntityID = 0;

				string strPlaceID = nEntityIndex2.ToString();
				nEntityIndex2++;

				if (EntityIDTable.ContainsKey(strPlaceID))
				{
					uEntityID = EntityIDTable[strPlaceID];
				}
				else
				{
					continue;
				}

				string strEntityTemplateName = kEntityXmlElement.GetAttribute("Template");
				EntityTemplate kEntityTemplate = kEntityTemplateTable.GetEntityTemplate(strEntityTemplateName);

				// The ID is set before InitData, and the entity is added to the scene before
				// ReadSceneFile, so the entity is registered and has the effect setting while it
				// reads its own XML.
				Entity kEntity = Entity.GenerateEntity(kEntityTemplate);
				kEntity.p_uID = uEntityID;
				kEntity.InitData();
				// ImmortalTreeTown is generated in UNIQUE mode and every other entity type in
				// CLONE mode.
				if(kEntity is ImmortalTreeTown)
				{
					kEntity.GenerateEntityObject(GenerateGameObjectMode.UNIQUE);
				}
				else
				{
					kEntity.GenerateEntityObject(GenerateGameObjectMode.CLONE);
				}

				this.AddEntity(kEntity);

				kEntity.ReadSceneFile(kEntityXmlElement);
			}
		}

		private void ReadEnvironmentEffectSettingInSceneFile(XmlElement kEnvironmentEffectSettingXmlElement)
		{
		}

		/// <summary>
		/// Fills m_kEntitySceneEffectSetting from the child elements by element name. Unknown names
		/// are ignored. A repeated DirectionLight or NodeLight creates another object, and the
		/// setting keeps only the last one.
		/// </summary>
		private void ReadEntityEffectSettingInSceneFile(XmlElement kEntityEffectSettingXmlElement)
		{
			foreach(XmlNode kChildXmlNode in kEntityEffectSettingXmlElement.ChildNodes)
			{
				XmlElement kChildXmlElement = kChildXmlNode as XmlElement;
				if(kChildXmlElement == null)
				{
					continue;
				}

				// RGB is read even when the attribute is missing, while Intensity and Angle are
				// applied only when present.
				if(kChildXmlElement.Name == "DirectionLight")
				{
					GameObject kDirectionLightGameObject = new GameObject("DirectionLight");
					Light kDirectionLight = kDirectionLightGameObject.AddComponent<Light>();
					kDirectionLight.type = LightType.Directional;

					string strRGB = kChildXmlElement.GetAttribute("RGB");
					Color kRGB = ValueParser.ConvertStringToColor(strRGB);
					kDirectionLight.color = kRGB;

					if(kChildXmlElement.HasAttribute("Intensity"))
					{
						string strIntensity = kChildXmlElement.GetAttribute("Intensity");
						kDirectionLight.intensity = float.Parse(strIntensity);
					}

					if(kChildXmlElement.HasAttribute("Angle"))
					{
						string strAngle = kChildXmlElement.GetAttribute("Angle");
						kDirectionLight.transform.localEulerAngles = ValueParser.ConvertStringToVector(strAngle);
					}

					// Light objects are parented under the template set in GameClient, and the
					// effect setting keeps the reference to them.
					kDirectionLightGameObject.transform.parent = GameClient.Transform.Find("GameObjectTemplateSet/EntitySceneEffectTemplateSet");
					this.m_kEntitySceneEffectSetting.m_kDirectionLightGameObject = kDirectionLightGameObject;
				}
				else if(kChildXmlElement.Name == "NodeLight")
				{
					GameObject kNodeLightGameObject = new GameObject("NodeLight");
					Light kNodeLight = kNodeLightGameObject.AddComponent<Light>();
					kNodeLight.type = LightType.Point;

					if(kChildXmlElement.HasAttribute("RGB"))
					{
						string strRGB = kChildXmlElement.GetAttribute("RGB");
						kNodeLight.color = ValueParser.ConvertStringToColor(strRGB);
					}

					kNodeLightGameObject.transform.parent = GameClient.Transform.Find("GameObjectTemplateSet/EntitySceneEffectTemplateSet");
					this.m_kEntitySceneEffectSetting.m_kNodeLightGameObject = kNodeLightGameObject;
				}
				else if(kChildXmlElement.Name == "SelfLight")
				{
					// Only a color is stored; no light object is created for SelfLight.
					if(kChildXmlElement.HasAttribute("RGB"))
					{
						string strRGB = kChildXmlElement.GetAttribute("RGB");
						this.m_kEntitySceneEffectSetting.m_kSelfLightColor = ValueParser.ConvertStringToColor(strRGB);
					}
				}
				else if(kChildXmlElement.Name == "ActorPointLight")
				{
					// The mere presence of the element turns the actor point light on. Range and
					// Intensity keep their existing values when their attributes are empty or
					// absent.
					this.m_kEntitySceneEffectSetting.m_bUseActorPointLight = true;
					string strRGB = kChildXmlElement.GetAttribute("RGB");
					this.m_kEntitySceneEffectSetting.m_kActorPointLightColor = ValueParser.ConvertStringToColor(strRGB);

					string strRange = kChildXmlElement.GetAttribute("Range");
					if(!String.IsNullOrEmpty(strRange))
					{
						this.m_kEntitySceneEffectSetting.m_nActorPointLightRange = int.Parse(strRange);
					}

					string strIntensity = kChildXmlElement.GetAttribute("Intensity");
					if(!String.IsNullOrEmpty(strIntensity))
					{
						this.m_kEntitySceneEffectSetting.m_fActorPointLightIntensity = float.Parse(strIntensity);
					}
				}
				else if(kChildXmlElement.Name == "EnvironmentLight")
				{
					// Turns light-map use on, with an optional intensity override.
					this.m_kEntitySceneEffectSetting.m_bUseLightMap = true;

					string strIntensity = kChildXmlElement.GetAttribute("Intensity");
					if(!String.IsNullOrEmpty(strIntensity))
					{
						this.m_kEntitySceneEffectSetting.m_fLightMaptIntensity = float.Parse(strIntensity);
					}
				}
			}
		}

		private void ResetEnvironmentEffectSetting()
		{
		}

		/// <summary>
		/// Expects a stage built by Generate, with a "Camera" child under its first child. That
		/// camera is handed to CameraMgr and its object is destroyed here, so the lookup holds only
		/// once per generated stage.
		/// </summary>
		public void SetSceneVisible()
		{
			Transform kCameraTransform = this.m_kStage.transform.GetChild(0).Find("Camera");
			CameraMgr.instance.ActivateSceneCamera(kCameraTransform.camera, GameClient.Instance.p_kWorld.p_eWorldType);
			GameObject.Destroy(kCameraTransform.gameObject);

			InputMgr.Instance.Enable();

			// The camera bounds come from the region set by Reset, so Reset must already have run.
			CameraMgr.instance.camCtrl.SectorBound(this.m_kRegion);
			CameraMgr.instance.camCtrl.SetCameraPos();

			PlayerObject kPlayerObject = GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject;
			if(kPlayerObject != null)
			{
				kPlayerObject.SetLookAtCamera(CameraMgr.instance.SceneCamera);
			}

			// Only a player that isn't moving toward a target is switched to idle.
			if(GameClient.Instance.SelfPlayer.MOVETYPE != MovableEntity.MoveType.TARGET)
			{
				GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
			}

			// Applies the environment settings that Reset deferred during Generate, then clears
			// them so that a later call doesn't apply them again.
			if(this.m_kEnvironmentEffectSettingXmlElement != null)
			{
				ReadEnvironmentEffectSettingInSceneFile(this.m_kEnvironmentEffectSettingXmlElement);
				this.m_kEnvironmentEffectSettingXmlElement = null;
			}
		}

		private XmlElement m_kEnvironmentEffectSettingXmlElement;

		/// <summary>
		/// Loads this scene's XML from the current world's asset bundle. It builds the stage,
		/// switches the UI and music, and then resets with bBeginSector set; the entry edge
		/// returned by Reset is discarded here. It ends by creating effects chosen by world type.
		/// </summary>
		public void Generate(MemoryArchive kSceneValueStream)
		{
			GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
			uint uWorldID = GameClient.Instance.p_kWorld.p_uWorldID;
			WorldValue kWorldValue = kGlobalTable.GetWorldValue(uWorldID);
			
			string strSceneFileName = kWorldValue.GetSceneFile(this.m_nID);
			AssetBundle kSceneFile = ResMgr.instance.GetBundle(strSceneFileName);
			string strXmlContent = kSceneFile.mainAsset.ToString();
			
			XmlDocument kXmlDocument = new XmlDocument();
			kXmlDocument.LoadXml(strXmlContent);

			XmlElement kRootXmlElement = kXmlDocument.DocumentElement;

			// Any previous stage is destroyed before the new one is instantiated. The stage's
			// camera is deactivated until SetSceneVisible takes it over.
			if (kRootXmlElement.HasAttribute("StageResource"))
			{
				string strStageResource = kRootXmlElement.GetAttribute("StageResource");
				AssetBundle kStageAssetBundle = ResMgr.instance.GetBundle(strStageResource);
				
				this.DestroyStage();
				this.m_kStage = GameObject.Instantiate(kStageAssetBundle.mainAsset) as GameObject;
				
				Transform kCameraTransform = this.m_kStage.transform.GetChild(0).Find("Camera");
				kCameraTransform.gameObject.SetActive(false);
				
				this.m_kStage.transform.parent = GameClient.Transform.Find("Scene");
				// Layers are set after the stage is parented, and the "static" child, when
				// present, is batched last.
				this.SetSceneLayer(this.m_kStage.transform);
				
				Transform kStaticTransform = this.m_kStage.transform.GetChild(0).Find("static");
				if (kStaticTransform != null)
				{
					StaticBatchingUtility.Combine(kStaticTransform.gameObject);
				}
			}

			UIMgr.instance.ChangeScene((uint)this.m_nID, kRootXmlElement.GetAttribute("UI"));

			string strMusicName = string.Empty;
			if (kRootXmlElement.HasAttribute("Music"))
			{
				strMusicName = kRootXmlElement.GetAttribute("Music");
				string strRealMusincName = SoundManager.ReplaceSoundNameOnPC(strMusicName);
				SoundManager.instance.PlayBackgroundMusic(strRealMusincName);
			}

			Reset(kXmlDocument, kSceneValueStream, true);

			EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_COMMON_XINSHOU, false);
			if (GameClient.Instance.p_eWorldType == WorldType.REAL_WORLD)
			{
				EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_RENWU, false);
			}
			else
			{
				EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_GHOST, false);
			}
		}

		/// <summary>
		/// True only when an exit edge is configured and ShapeHelper.BeX reports that kLine crosses
		/// that edge.
		/// </summary>
		public bool BeExitScene(Line kLine)
		{
			if (this.m_eExitSceneEdgeLineType != EdgeLineType.NONE)
			{
				Line kSceneEdgeLine = this.m_kEdgeLineTypeLineTable[this.m_eExitSceneEdgeLineType];
				if (ShapeHelper.BeX(kLine, kSceneEdgeLine))
				{
					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Boundaries count as inside. For a region with x in 0..10, x = 10 is in and x = 10.01 is
		/// out.
		/// </summary>
		public bool BeInRegion(Vector2 kPlace)
		{
			bool bInRegion = kPlace.x <= this.m_kRegion.xMax && kPlace.x >= this.m_kRegion.xMin && kPlace.y <= this.m_kRegion.yMax && kPlace.y >= this.m_kRegion.yMin;

			return bInRegion;
		}

		/// <summary>
		/// When exactly one endpoint is inside, returns the crossing with the first edge the table
		/// enumerator yields that BeX reports crossed. When both are outside, it uses the nearest
		/// crossing, or else the region point nearest m_kNode2. Otherwise it returns m_kNode.
		/// </summary>
		public Vector2 GetRegionEdgeXPlace(Line kLine)
		{
			Vector2 kNode = kLine.m_kNode;
			bool bIsInRegionNode2 = this.BeInRegion(kLine.m_kNode);
			bool bIsInRegionNode1 = this.BeInRegion(kLine.m_kNode2);

			//如果剪影线的两端点中一个点在区域范围内,一个点不在
			if (bIsInRegionNode2 != bIsInRegionNode1)
			{
				//遍历场景区域边界
				var kEdgeLineEnumerator = this.m_kEdgeLineTypeLineTable.GetEnumerator();
				while (kEdgeLineEnumerator.MoveNext())
				{
					//如果找到一条区域边界线与该线段交叉
					if (ShapeHelper.BeX(kLine, kEdgeLineEnumerator.Current.Value))
					{
						//求出交叉点,即从区域边哪点走
						Vector2 kXNode = ShapeHelper.GetXNode(kLine, kEdgeLineEnumerator.Current.Value);
						return kXNode;
					}
				}
			}
			else if (!bIsInRegionNode2)
			{
				// A zero vector is read as "no crossing", so a crossing exactly at (0,0) also
				// takes the nearest-point fallback.
				Vector2 kNearestXNode = ShapeHelper.GetNearestXNode(kLine, this.m_kEdgeLineTypeLineTable.Values, this.m_kRegion);
				if (!kNearestXNode.Equals(new Vector2()))
				{
					return kNearestXNode;
				}
				else
				{
					Vector2 kNearestNode = ShapeHelper.GetNearestNode(kLine.m_kNode2, this.m_kRegion);
					return kNearestNode;
				}				
			}

			return kNode;
		}

		/// <summary>
		/// Starts from the line's own direction. When exactly one endpoint is inside, it rebuilds
		/// the four edges from m_kRegion in LEFT, TOP, RIGHT, BOTTOM order and tries the tangent of
		/// each crossed edge.
		/// </summary>
		public Vector2 GetRegionEdgeTangentVector(Line kLine)
		{
			Vector2 kTangentVector = kLine.m_kNode2 - kLine.m_kNode;

			bool bIsInRegionNode1 = this.BeInRegion(kLine.m_kNode);
			bool bIsInRegionNode2 = this.BeInRegion(kLine.m_kNode2);

			//如果其中一个点在另其一个点不在
			if (bIsInRegionNode1 != bIsInRegionNode2)
			{
				List<Line> tempLineList = new List<Line>();
				Line kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMin), new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMax));
				tempLineList.Add(kSceneEdgeLine);

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMax), new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMax));
				tempLineList.Add(kSceneEdgeLine);

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMax), new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMin));
				tempLineList.Add(kSceneEdgeLine);

				kSceneEdgeLine = new Line(new Vector2(this.m_kRegion.xMax, this.m_kRegion.yMin), new Vector2(this.m_kRegion.xMin, this.m_kRegion.yMin));
				tempLineList.Add(kSceneEdgeLine);

				// A tangent is returned as soon as m_kNode plus that tangent lands inside the
				// region.
				for(int nIndex = 0; nIndex < tempLineList.Count; nIndex++)
				{
					//如果找到一条区域边界线与该线段交叉
					if (ShapeHelper.BeX(tempLineList[nIndex], kLine))
					{
						//求出区域切线向量
						kTangentVector = ShapeHelper.GetTangentVector(tempLineList[nIndex], kLine);

						//用切线向量去跟该线段的起点进行和,得到试探点
						Vector2 kTestNode2 = kLine.m_kNode + kTangentVector;

						//看试探点是否在区域范围内
						if (this.BeInRegion(kTestNode2))
						{
							return kTangentVector;
						}
					}
				}
			}

			// kTangentVector is overwritten by each crossed edge, so if no test point lands
			// inside, the last crossed edge's tangent is returned rather than the original
			// direction.
			return kTangentVector;
		}

		/// <summary>
		/// 将场景区域外的坐标移回区域内,距边界fInsideOffset
		/// </summary>
		public Vector3 GetPlaceInsideScene(Vector3 k3DPlace, float fInsideOffset)
		{
			// Only the out-of-range axes are moved, and world z is checked against the region's y
			// range. With xMin 0 and offset 0.5, x = -3 becomes 0.5, while an x already inside is
			// left unchanged.
			if (k3DPlace.x < m_kRegion.xMin)
			{
				k3DPlace.x = m_kRegion.xMin + fInsideOffset;
			}
			else if (k3DPlace.x > m_kRegion.xMax)
			{
				k3DPlace.x = m_kRegion.xMax - fInsideOffset;
			}

			if (k3DPlace.z < m_kRegion.yMin)
			{
				k3DPlace.z = m_kRegion.yMin + fInsideOffset;
			}
			else if (k3DPlace.z > m_kRegion.yMax)
			{
				k3DPlace.z = m_kRegion.yMax - fInsideOffset;
			}

			return k3DPlace;
		}

		private const float MAX_DIFFERENCE = 3.0f;
		private const int DITECTION = 1;
		/// <summary>
		/// 在界内且距两边界都较远时,随机向左或右偏;距某一边界很近时,向另一边偏离
		/// 在界上或界外向右偏
		/// </summary>
		/// <returns>偏离方向,负左正右</returns>
		public int GetDitectionOfGold(Vector3 k3DPlace)
		{
			// With xMin 0 and xMax 10: x = 2 is within 3 of the left edge, so the result is +1; x
			// = 9 gives -1; x = 5 gives -1 or +1 with equal odds from Range(0,10). A point exactly
			// on xMin or xMax falls to the outside branch and gives +1.
			int nX = 0;
			if (k3DPlace.x > m_kRegion.xMin && k3DPlace.x < m_kRegion.xMax)
			{
				float fLeftDifference = Mathf.Abs(k3DPlace.x - m_kRegion.xMin);
				float fRightDifference = Mathf.Abs(m_kRegion.xMax - k3DPlace.x);
				float fMinDifference = Mathf.Min(fLeftDifference, fRightDifference);
				if (fMinDifference <= MAX_DIFFERENCE)
				{
					nX = fLeftDifference < fRightDifference ? DITECTION : -DITECTION;
				}
				else
				{
					int nRandom = UnityEngine.Random.Range(0, 10);
					nX = (nRandom < 5 ? -DITECTION : DITECTION);
				}
			}
			else
			{
				nX = DITECTION;
			}
			return nX;
		}

		/// <summary>
		/// Points inside the region are returned unchanged, height included. Otherwise the result
		/// comes back with y set to 0.
		/// </summary>
		public Vector3 GetNearestPlaceInsideScene(Vector3 k3DPlace, float fOffset)
		{
			Vector2 k2DPoint = new Vector2(k3DPlace.x, k3DPlace.z);
			if (BeInRegion(k2DPoint))
			{
				return k3DPlace;
			}

			Line kLine;
			kLine = new Line();
			kLine.m_kNode = k2DPoint;
			// The probe line runs from one unit further outward to the point itself, so both ends
			// lie outside and GetRegionEdgeXPlace takes its nearest-crossing path.
			var kOffset = GetPlaceInSceneDirection(k2DPoint);
			kLine.m_kNode += kOffset;
			kLine.m_kNode2 = k2DPoint;
			var k2DBack = GetRegionEdgeXPlace(kLine);
			var kNormalized = k2DBack - k2DPoint;
			kNormalized.Normalize();
			// Steps fOffset past the edge point along the direction from the original point, which
			// moves the result into the region. If the two points coincide, the normalized vector
			// is zero and no step is taken.
			var k2DPos = k2DBack + kNormalized * fOffset;
			Vector3 k3DBack = new Vector3(k2DPos.x, 0, k2DPos.y);
			return k3DBack;
		}

		/// <summary>
		/// Checks run in the order right, left, up, down, so a point beyond both xMax and yMax gets
		/// only Vector2.right. A point inside gets zero.
		/// </summary>
		private Vector2 GetPlaceInSceneDirection(Vector2 kPlace)
		{
			//右侧
			if (kPlace.x > m_kRegion.xMax)
			{
				return Vector2.right;
			}

			//左侧
			if (kPlace.x < m_kRegion.xMin)
			{
				return -Vector2.right;
			}

			//上侧
			if (kPlace.y > m_kRegion.yMax)
			{
				return Vector2.up;
			}

			//下侧
			if(kPlace.y < m_kRegion.yMin)
			{
				return -Vector2.up;
			}

			return Vector2.zero;
		}

		/// <summary>
		/// Reads the same scene XML as Generate and records which resources to load ahead of time,
		/// each with its post-load handling. Keys are overwritten, so a name seen twice keeps the
		/// last type written.
		/// </summary>
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
			uint uWorldID = GameClient.Instance.p_kWorld.p_uWorldID;
			WorldValue kWorldValue = kGlobalTable.GetWorldValue(uWorldID);

			string strSceneFileName = kWorldValue.GetSceneFile(this.m_nID);
			AssetBundle kSceneFile = ResMgr.instance.GetBundle(strSceneFileName);
			string strXmlContent = kSceneFile.mainAsset.ToString();

			XmlDocument kXmlDocument = new XmlDocument();
			kXmlDocument.LoadXml(strXmlContent);

			XmlElement kRootXmlElement = kXmlDocument.DocumentElement;

			string strStageResource = string.Empty;
			if (kRootXmlElement.HasAttribute("StageResource"))
			{
				strStageResource = kRootXmlElement.GetAttribute("StageResource");
				kPrecacheResourceTable[strStageResource] = AfterPrecacheOperateType.DELETE;
			}

			if (kRootXmlElement.HasAttribute("Music"))
			{
				string strMusicName = kRootXmlElement.GetAttribute("Music");
				string strRealMusincName = SoundManager.ReplaceSoundNameOnPC(strMusicName);
				kPrecacheResourceTable[strRealMusincName] = AfterPrecacheOperateType.RESERVE;
			}

			kPrecacheResourceTable[GameConfig.EFFECT_JIAODI] = AfterPrecacheOperateType.RESERVE;

			if (GameClient.Instance.p_eWorldType == WorldType.REAL_WORLD)
			{
				kPrecacheResourceTable[GameConfig.EFFECT_RENWU] = AfterPrecacheOperateType.DELETE;
			}
			else
			{
				kPrecacheResourceTable[GameConfig.EFFECT_WUDI] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
			}

			kPrecacheResourceTable[GameConfig.EFFECT_COMMON_XINSHOU] = AfterPrecacheOperateType.DELETE;
		}

		/// <summary>
		/// The outer loop visits every transform, including the stage root and descendants of
		/// Ground. Objects named "Ground" go to layer 10, other objects already on layer 12 keep
		/// it, and everything else goes to layer 16.
		/// </summary>
		private void SetSceneLayer(Transform scene)
		{
			Transform[] transforms = scene.GetComponentsInChildren<Transform>();
			foreach (Transform trans in transforms)
			{
				// The light intensity is zeroed only for Ground renderers using the two-layer
				// lightmap terrain shader, and only when the SysLight setting is off.
				if (trans.name.Equals("Ground"))
				{
					trans.gameObject.layer = 10;
					Renderer[] renders = trans.gameObject.GetComponentsInChildren<Renderer>();
					foreach (Renderer render in renders)
					{
						if (render.material.shader.name == "Terrain/TwoLayer_Lightmap" 
							&& !Singleton<GameSetting>.Instance.SysLight)
						{
							render.material.SetFloat("_LightIntensity", 0.0f);
						}
					}
				}
				else if (trans.gameObject.layer != 12)
				{
					trans.gameObject.layer = 16;
				}
			}
		}
	}
}
