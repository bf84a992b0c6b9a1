/*
 * Wraps the scene GameObject of one Entity. Initialize stores the entity and builds the object: by
 * style generator for UNIQUE, otherwise as a template clone, then from Resources, then as a bare
 * named object. InitializeGameObject then adds a trigger BoxCollider, a gravity-free Rigidbody, a
 * GameObjectValue back-reference, the node caches, the renderers and the facing. Node lookups,
 * placement, facing and visibility go through the virtual gameObject(), so an override redirects
 * them. Writes to p_kPlace raise EventCenter's place update, and SetPlaceInScene also clamps to
 * the scene region. Dispose destroys the owned object and the camera target.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 实体对象: 实体在场景中的GameObject, 负责位置、朝向与节点
	/// 结构: 根节点(ENTITY/COLLIDER, 碰撞体) -> 模型(ANIMATE_SET, 动画) -> Bip01(ANIMATE_TARGET)
	/// </summary>
	public class EntityObject : IDisposable
	{
		/// <summary>
		/// Name searched for as the animation target; CreateAnimateTargetNode also gives this name
		/// to the node it builds when none is found.
		/// </summary>
		public const string BONE_ROOT_NODE = "Bip01";
		public const string CAMERA_TARGET_NODE = "Follow Camera";
		public const string FENG_MO_PING_NODE = "FengMoPing";
		public const string CUBE_COLLIDER_NODE = "CubeCollider";
		// 移回场景区域时离边界的距离
		private const float SCENE_REGION_INSIDE_OFFSET = 0.01f;
		// 离开屏幕时放置的位置
		private static readonly Vector3 OUTER_SCREEN_PLACE = new Vector3(0f, 9999f, 0f);

		protected Entity m_kEntity;
		protected GameObject m_kGameObject;
		/// <summary>
		/// Starts as an empty array rather than null, so GetRenderer can be iterated before
		/// initialization. Filled in InitializeGameObject and reset to empty in Dispose.
		/// </summary>
		protected Renderer[] m_renderers = new Renderer[0];
		/// <summary>
		/// Assigned only on the UNIQUE generation path; it stays null for cloned or loaded objects.
		/// </summary>
		protected StyleGenerator m_kStyleGenerator;
		/// <summary>
		/// When true, SetPlaceInScene skips both the scene-exit check and the clamping.
		/// </summary>
		protected bool m_bIgnoreSceneRegion = false;
		/// <summary>
		/// Filled lazily by GetAnimateTargetNode and cleared by RefreshModelNode and Dispose, so
		/// the next lookup searches again.
		/// </summary>
		protected Transform m_kCacheAnimateTargetNode;

		private Transform m_kCameraTarget;
		private Transform m_kFengMoPing;
		/// <summary>
		/// The FengMoPing node's local position, recorded on refresh; it keeps its old value when
		/// the node is not found.
		/// </summary>
		private Vector3 m_vFengMoPingPosOffset = Vector3.zero;
		private GameObject m_kCubeCollider;
		/// <summary>
		/// ApplyDirection multiplies this value, cast to int, into one scale axis.
		/// </summary>
		private Direction m_eDirection = Direction.RIGHT;
		private GameObjectReflectType m_eGameObjectReflectType;
		/// <summary>
		/// The Y Euler angle last set through p_fAngle; it is not read back from the transform.
		/// </summary>
		private float m_fAngle = 0f;

		public EntityObject()
		{
		}

		#region 生成

		/// <summary>
		/// Must run before the other members, and the entity is stored first because generation
		/// reads its template. If every generation path fails, a bare object named template_id is
		/// created under Scene, so InitializeGameObject always has one. Example: template Wolf with
		/// ID 12 gives Wolf_12.
		/// </summary>
		public void Initialize(Entity kEntity, GenerateGameObjectMode eGenerateGameObjectMode)
		{
			m_kEntity = kEntity;
			GenerateGameObject(eGenerateGameObjectMode);
			if (m_kGameObject == null)
			{
				Debug.LogError(string.Format("实体{0}生成GameObject异常", m_kEntity.p_sEntityTemplate));
				m_kGameObject = new GameObject(string.Format("{0}_{1}", m_kEntity.p_sEntityTemplate, m_kEntity.p_uID));
				m_kGameObject.transform.parent = GameClient.Transform.Find("Scene");
			}
			InitializeGameObject();
		}

		/// <summary>
		/// 生成实体的GameObject: UNIQUE单独生成模型, CLONE/POOL从实体模板实例复制
		/// </summary>
		protected virtual void GenerateGameObject(GenerateGameObjectMode eGenerateGameObjectMode)
		{
			// Any mode other than UNIQUE takes the clone path, and a null result from either path
			// falls back to Resources. On total failure m_kGameObject is left untouched for
			// Initialize to detect. Otherwise the object is renamed, parented under Scene and
			// activated, whatever the source's active state, before it is stored.
			GameObject kGameObject = null;
			if (eGenerateGameObjectMode == GenerateGameObjectMode.UNIQUE)
			{
				m_kStyleGenerator = new StyleGenerator();
				kGameObject = GenerateGameObject(m_kStyleGenerator);
			}
			else
			{
				kGameObject = CloneEntityGameObjectInstance();
			}
			if (kGameObject == null)
			{
				kGameObject = LoadModelFromResources();
			}

			if (kGameObject == null)
			{
				return;
			}

			kGameObject.name = string.Format("{0}_{1}", m_kEntity.p_sEntityTemplate, m_kEntity.p_uID);
			kGameObject.transform.parent = GameClient.Transform.Find("Scene");
			kGameObject.SetActive(true);
			m_kGameObject = kGameObject;
		}

		/// <summary>
		/// 用换装生成器生成模型(带模板的装备)
		/// </summary>
		public virtual GameObject GenerateGameObject(StyleGenerator kStyleGenerator)
		{
			// Returns null without a template. A template with style component IDs goes through
			// the generator; otherwise the model bundle's main asset is instantiated. A missing
			// bundle gives null, which lets the caller fall back.
			EntityTemplate kEntityTemplate = m_kEntity.p_kEntityTemplate;
			if (kEntityTemplate == null)
			{
				return null;
			}
			if (kEntityTemplate.m_aStyleComponentID.Count > 0)
			{
				return kStyleGenerator.GenerateStyleGameObject(kEntityTemplate.m_sModelFile, kEntityTemplate.m_aStyleComponentID);
			}
			AssetBundle kModelBundle = ResMgr.instance.GetBundle(kEntityTemplate.m_sModelFile);
			if (kModelBundle == null)
			{
				return null;
			}
			return UnityEngine.Object.Instantiate(kModelBundle.mainAsset) as GameObject;
		}

		// 模型资源包没有加载时从Resources读取模型
		private GameObject LoadModelFromResources()
		{
			// An empty model path or a failed load gives null, and the as-cast also gives null
			// when the loaded asset is not a GameObject.
			EntityTemplate kEntityTemplate = m_kEntity.p_kEntityTemplate;
			if (kEntityTemplate == null || string.IsNullOrEmpty(kEntityTemplate.m_sModelFile))
			{
				return null;
			}
			UnityEngine.Object kModel = Resources.Load(kEntityTemplate.m_sModelFile);
			if (kModel == null)
			{
				return null;
			}
			return UnityEngine.Object.Instantiate(kModel) as GameObject;
		}

		// 复制 GameObjectTemplateSet/EntityGameObjectTemplateSet 下的实体模板实例
		private GameObject CloneEntityGameObjectInstance()
		{
			// Looks for a child named after the entity's template. On a miss, it asks the world to
			// generate that template's instance and searches once more. Null sends the caller on
			// to Resources.
			string sTemplateName = m_kEntity.p_sEntityTemplate;
			Transform kTemplateSet = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
			if (kTemplateSet == null)
			{
				return null;
			}
			Transform kTemplate = kTemplateSet.Find(sTemplateName);
			if (kTemplate == null && m_kEntity.p_kEntityTemplate != null && GameClient.Instance.p_kWorld != null)
			{
				GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(m_kEntity.p_kEntityTemplate);
				kTemplate = kTemplateSet.Find(sTemplateName);
			}
			if (kTemplate == null)
			{
				return null;
			}
			return UnityEngine.Object.Instantiate(kTemplate.gameObject) as GameObject;
		}

		/// <summary>
		/// 初始化GameObject: 缩放、碰撞体、实体引用、节点与朝向
		/// </summary>
		protected virtual void InitializeGameObject()
		{
			// The colliders, Rigidbody and GameObjectValue are added only when missing, so cloned
			// objects that already carry them keep and reuse them.
			EntityTemplate kEntityTemplate = m_kEntity.p_kEntityTemplate;
			Transform kRoot = m_kGameObject.transform;

			// A template scale of zero or less leaves the model's own scale in place.
			if (kEntityTemplate != null && kEntityTemplate.m_fScale > 0f)
			{
				kRoot.localScale = Vector3.one * kEntityTemplate.m_fScale;
			}

			BoxCollider kBoxCollider = m_kGameObject.GetComponent<BoxCollider>();
			if (kBoxCollider == null)
			{
				kBoxCollider = m_kGameObject.AddComponent<BoxCollider>();
			}
			if (kEntityTemplate != null)
			{
				kBoxCollider.size = kEntityTemplate.m_kColliderSize;
				// The centre is raised by half the height, so the box's bottom sits at the root
				// before the offset is added. Example: size (1,2,1) with offset (0,0.5,0) gives
				// centre (0,1.5,0).
				kBoxCollider.center = new Vector3(0f, kEntityTemplate.m_kColliderSize.y / 2.0f, 0f) + kEntityTemplate.m_kColliderOffset;
			}
			// As a trigger, the collider reports overlaps without pushing other bodies.
			kBoxCollider.isTrigger = true;

			Rigidbody kRigidbody = m_kGameObject.GetComponent<Rigidbody>();
			if (kRigidbody == null)
			{
				kRigidbody = m_kGameObject.AddComponent<Rigidbody>();
			}
			// Gravity is switched off so the Rigidbody does not pull the entity down.
			kRigidbody.useGravity = false;

			GameObjectValue kGameObjectValue = m_kGameObject.GetComponent<GameObjectValue>();
			if (kGameObjectValue == null)
			{
				kGameObjectValue = m_kGameObject.AddComponent<GameObjectValue>();
			}
			// Lets code that holds only the GameObject reach both the entity and this wrapper.
			kGameObjectValue.m_kEntity = m_kEntity;
			kGameObjectValue.m_kEntityObject = this;

			// Builds the Model/Bip01 nodes if missing, records FengMoPing, and parents the camera
			// target under the current object.
			RefreshModelNode();
			RefreshCameraTargetNode();

			m_renderers = m_kGameObject.GetComponentsInChildren<Renderer>();

			// Applied last so the flip acts on the scale just taken from the template.
			ApplyDirection();
		}

		#endregion

		#region 节点

		/// <summary>
		/// Virtual, and the node lookups, placement, facing and visibility below all call it, so an
		/// override changes which object they act on; GetGameObject and Dispose use the owned field
		/// instead.
		/// </summary>
		public virtual GameObject gameObject()
		{
			return m_kGameObject;
		}

		/// <summary>
		/// 实体自身的GameObject(不随魔化替换)
		/// </summary>
		public GameObject GetGameObject()
		{
			return m_kGameObject;
		}

		/// <summary>
		/// Name search on the current object through GameObjectHelper; gives null before generation
		/// or after Dispose.
		/// </summary>
		public Transform GetNode(string sNodeName)
		{
			GameObject kGameObject = gameObject();
			if (kGameObject == null)
			{
				return null;
			}
			return GameObjectHelper.GetNode(kGameObject.transform, sNodeName);
		}

		/// <summary>
		/// ENTITY and COLLIDER both resolve to the root, where InitializeGameObject put the
		/// BoxCollider. ANIMATE_SET is the bone root's parent, so it relies on Bip01 sitting
		/// directly under the animated model. Values not listed give null.
		/// </summary>
		public Transform GetNode(EntityGameObjectNodeType eNodeType)
		{
			GameObject kGameObject = gameObject();
			if (kGameObject == null)
			{
				return null;
			}
			switch (eNodeType)
			{
			case EntityGameObjectNodeType.ENTITY:
			case EntityGameObjectNodeType.COLLIDER:
				return kGameObject.transform;
			case EntityGameObjectNodeType.ANIMATE_TARGET:
				return GetAnimateTargetNode();
			case EntityGameObjectNodeType.ANIMATE_SET:
				Transform kAnimateTarget = GetAnimateTargetNode();
				return kAnimateTarget != null ? kAnimateTarget.parent : null;
			}
			return null;
		}

		/// <summary>
		/// A destroyed cached node compares equal to null under Unity's overload, so it is searched
		/// again. When no Bip01 exists one is built, so the result is non-null whenever an object
		/// exists.
		/// </summary>
		private Transform GetAnimateTargetNode()
		{
			if (m_kCacheAnimateTargetNode == null)
			{
				GameObject kGameObject = gameObject();
				if (kGameObject == null)
				{
					return null;
				}
				m_kCacheAnimateTargetNode = GameObjectHelper.GetNode(kGameObject.transform, BONE_ROOT_NODE);
				if (m_kCacheAnimateTargetNode == null)
				{
					m_kCacheAnimateTargetNode = CreateAnimateTargetNode(kGameObject.transform);
				}
			}
			return m_kCacheAnimateTargetNode;
		}

		// 模型缺少骨骼根节点时补齐 模型(带动画)/Bip01
		private static Transform CreateAnimateTargetNode(Transform kRoot)
		{
			// Uses the root's first child as the model, or creates an empty Model child at the
			// origin. The model gets an Animation component if it lacks one, and Bip01 is added
			// under it at zero, so ANIMATE_SET resolves to that model.
			Transform kModel = null;
			if (kRoot.childCount > 0)
			{
				kModel = kRoot.GetChild(0);
			}
			else
			{
				GameObject kModelGameObject = new GameObject("Model");
				kModel = kModelGameObject.transform;
				kModel.parent = kRoot;
				kModel.localPosition = Vector3.zero;
				kModel.localScale = Vector3.one;
			}
			if (kModel.GetComponent<Animation>() == null)
			{
				kModel.gameObject.AddComponent<Animation>();
			}
			GameObject kBoneRoot = new GameObject(BONE_ROOT_NODE);
			kBoneRoot.transform.parent = kModel;
			kBoneRoot.transform.localPosition = Vector3.zero;
			return kBoneRoot.transform;
		}

		/// <summary>
		/// 重新取当前GameObject(可能已魔化)上的模型节点
		/// </summary>
		public void RefreshModelNode()
		{
			// Cleared first so a replaced GameObject is searched afresh instead of returning the
			// old object's bone root.
			m_kCacheAnimateTargetNode = null;
			GetAnimateTargetNode();

			// Stays null when the current object has no node of that name.
			m_kFengMoPing = GetNode(FENG_MO_PING_NODE);
			if (m_kFengMoPing != null)
			{
				m_vFengMoPingPosOffset = m_kFengMoPing.localPosition;
			}
		}

		/// <summary>
		/// 把摄像机跟随节点挂到当前GameObject(可能已魔化)上
		/// </summary>
		public void RefreshCameraTargetNode()
		{
			// One camera target object is created on the first call and reused afterwards; each
			// call reparents it under the current object at zero local position.
			GameObject kGameObject = gameObject();
			if (kGameObject == null)
			{
				return;
			}
			if (m_kCameraTarget == null)
			{
				m_kCameraTarget = new GameObject(CAMERA_TARGET_NODE).transform;
			}
			m_kCameraTarget.parent = kGameObject.transform;
			m_kCameraTarget.localPosition = Vector3.zero;
		}

		public Transform p_kCameraTarget
		{
			get
			{
				return m_kCameraTarget;
			}
		}

		public Transform p_kFengMoPing
		{
			get
			{
				return m_kFengMoPing;
			}
		}

		public Vector3 p_vFengMoPingPosOffset
		{
			get
			{
				return m_vFengMoPingPosOffset;
			}
		}

		/// <summary>
		/// Collected once in InitializeGameObject from the owned object, by the default overload
		/// that skips inactive children; RefreshModelNode does not refill it.
		/// </summary>
		protected Renderer[] Renderers
		{
			get
			{
				return m_renderers;
			}
		}

		public virtual Renderer[] GetRenderer()
		{
			return m_renderers;
		}

		public Entity p_kEntity
		{
			get
			{
				return m_kEntity;
			}
		}

		#endregion

		#region 位置与朝向

		/// <summary>
		/// Reading gives zero when there is no object. Setting writes the world position and raises
		/// the place-update event for the entity; without an object, both the write and the event
		/// are skipped.
		/// </summary>
		public Vector3 p_kPlace
		{
			get
			{
				GameObject kGameObject = gameObject();
				if (kGameObject == null)
				{
					return Vector3.zero;
				}
				return kGameObject.transform.position;
			}
			set
			{
				GameObject kGameObject = gameObject();
				if (kGameObject == null)
				{
					return;
				}
				kGameObject.transform.position = value;
				EventCenter.Instance.OnEntityPlaceUpdate(m_kEntity);
			}
		}

		/// <summary>
		/// 模型(骨骼根)所在的位置, 高度取实体位置
		/// </summary>
		public virtual Vector3 p_kModelPlace
		{
			get
			{
				// Takes the bone root's horizontal position with the root's height. Example: a
				// bone at (3,1.2,5) under a root at y 0 gives (3,0,5).
				Transform kAnimateTarget = GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
				if (kAnimateTarget == null)
				{
					return p_kPlace;
				}
				Vector3 kPlace = kAnimateTarget.position;
				kPlace.y = p_kPlace.y;
				return kPlace;
			}
		}

		/// <summary>
		/// 在场景区域内设置位置: 超出区域时移回区域内并返回true; 主角越过出口边界时请求切换场景
		/// </summary>
		public bool SetPlaceInScene(Vector3 kPlace)
		{
			// Both checks are skipped when the ignore flag is set or there is no world or scene.
			// The exit test uses the segment from the current position to the requested XZ point,
			// so it runs before p_kPlace changes. Returns true only when the point was moved back
			// inside.
			bool bOutOfRegion = false;
			World kWorld = GameClient.Instance.p_kWorld;
			if (!m_bIgnoreSceneRegion && kWorld != null && kWorld.p_kScene != null)
			{
				Scene kScene = kWorld.p_kScene;
				Vector3 kBeforePlace = p_kPlace;
				Vector2 kPlace2D = new Vector2(kPlace.x, kPlace.z);
				// Only the local player can trigger a scene exit; the move is still clamped and
				// written after OnSelfPlayerExitScene returns.
				if (m_kEntity == GameClient.Instance.SelfPlayer)
				{
					Line kMoveLine = new Line(new Vector2(kBeforePlace.x, kBeforePlace.z), kPlace2D);
					if (kScene.BeExitScene(kMoveLine))
					{
						kWorld.OnSelfPlayerExitScene();
					}
				}
				// Only the target point is tested, not the path between positions.
				if (!kScene.BeInRegion(kPlace2D))
				{
					kPlace = kScene.GetPlaceInsideScene(kPlace, SCENE_REGION_INSIDE_OFFSET);
					bOutOfRegion = true;
				}
			}
			// Written through the setter, so the place-update event fires for clamped moves too.
			p_kPlace = kPlace;
			return bOutOfRegion;
		}

		/// <summary>
		/// 放到屏幕之外(离开场景时)
		/// </summary>
		public void PlaceOuterScreen()
		{
			// Sets the position directly, bypassing p_kPlace, so no place-update event is raised.
			GameObject kGameObject = gameObject();
			if (kGameObject != null)
			{
				kGameObject.transform.position = OUTER_SCREEN_PLACE;
			}
		}

		public bool p_bIgnoreSceneRegion
		{
			get
			{
				return m_bIgnoreSceneRegion;
			}
			set
			{
				m_bIgnoreSceneRegion = value;
			}
		}

		public Direction p_eDirection
		{
			get
			{
				return m_eDirection;
			}
			set
			{
				// Setting either the direction or the reflect type reapplies the flip at once.
				m_eDirection = value;
				ApplyDirection();
			}
		}

		public GameObjectReflectType p_eGameObjectReflectType
		{
			get
			{
				return m_eGameObjectReflectType;
			}
			set
			{
				m_eGameObjectReflectType = value;
				ApplyDirection();
			}
		}

		public float p_fAngle
		{
			get
			{
				return m_fAngle;
			}
			set
			{
				// Only the Y Euler angle is replaced; X and Z keep the transform's current values.
				m_fAngle = value;
				GameObject kGameObject = gameObject();
				if (kGameObject != null)
				{
					Vector3 kAngles = kGameObject.transform.localEulerAngles;
					kAngles.y = m_fAngle;
					kGameObject.transform.localEulerAngles = kAngles;
				}
			}
		}

		// 朝向: SCALE反射翻转X缩放, 其他翻转Z缩放
		private void ApplyDirection()
		{
			// Taking the absolute value first stops flips from accumulating. Example: a scale x of
			// 1.5 with a direction value of -1 gives -1.5, and applying it again still gives -1.5.
			GameObject kGameObject = gameObject();
			if (kGameObject == null)
			{
				return;
			}
			Vector3 kScale = kGameObject.transform.localScale;
			if (m_eGameObjectReflectType == GameObjectReflectType.SCALE)
			{
				kScale.x = Mathf.Abs(kScale.x) * (int)m_eDirection;
			}
			else
			{
				kScale.z = Mathf.Abs(kScale.z) * (int)m_eDirection;
			}
			kGameObject.transform.localScale = kScale;
		}

		#endregion

		#region 显示

		/// <summary>
		/// Reads activeSelf, so it can be true while a parent is inactive.
		/// </summary>
		public bool p_bActive
		{
			get
			{
				GameObject kGameObject = gameObject();
				return kGameObject != null && kGameObject.activeSelf;
			}
			set
			{
				GameObject kGameObject = gameObject();
				if (kGameObject != null)
				{
					kGameObject.SetActive(value);
				}
			}
		}

		/// <summary>
		/// Acts on the BoxCollider at the COLLIDER node; reads false and writes nothing when there
		/// is none.
		/// </summary>
		public bool p_bColliderActive
		{
			get
			{
				BoxCollider kBoxCollider = GetCollider();
				return kBoxCollider != null && kBoxCollider.enabled;
			}
			set
			{
				BoxCollider kBoxCollider = GetCollider();
				if (kBoxCollider != null)
				{
					kBoxCollider.enabled = value;
				}
			}
		}

		/// <summary>
		/// 显示碰撞体范围(调试)
		/// </summary>
		public bool p_bCubeColliderVisible
		{
			// The cube is built lazily on the first true, so an earlier false does nothing. It is
			// sized from the collider at creation and does not follow later size changes.
			get
			{
				return m_kCubeCollider != null && m_kCubeCollider.activeSelf;
			}
			set
			{
				if (value && m_kCubeCollider == null)
				{
					BoxCollider kBoxCollider = GetCollider();
					if (kBoxCollider == null)
					{
						return;
					}
					m_kCubeCollider = GameObject.CreatePrimitive(PrimitiveType.Cube);
					m_kCubeCollider.name = CUBE_COLLIDER_NODE;
					// DestroyImmediate removes the primitive's own collider at once rather than at
					// frame end, so no second collider exists even briefly.
					GameObject.DestroyImmediate(m_kCubeCollider.GetComponent<BoxCollider>());
					m_kCubeCollider.transform.parent = kBoxCollider.transform;
					m_kCubeCollider.transform.localPosition = kBoxCollider.center;
					m_kCubeCollider.transform.localScale = kBoxCollider.size;
				}
				if (m_kCubeCollider != null)
				{
					m_kCubeCollider.SetActive(value);
				}
			}
		}

		/// <summary>
		/// Looks up the collider on the COLLIDER node of the current object, which may differ from
		/// the owned object when gameObject() is overridden.
		/// </summary>
		private BoxCollider GetCollider()
		{
			Transform kColliderNode = GetNode(EntityGameObjectNodeType.COLLIDER);
			if (kColliderNode == null)
			{
				return null;
			}
			return kColliderNode.GetComponent<BoxCollider>();
		}

		/// <summary>
		/// 缩放动画(选中时放大, 取消时还原)
		/// </summary>
		public void SetTweenScale(GameObject kGameObject, Vector3 kFrom, Vector3 kTo)
		{
			// A null object does nothing. After Begin starts a 0.1-second tween to kTo, its start
			// value is overwritten with kFrom.
			if (kGameObject == null)
			{
				return;
			}
			TweenScale kTweenScale = TweenScale.Begin(kGameObject, 0.1f, kTo);
			kTweenScale.from = kFrom;
		}

		// 场景对实体的光照设置, 由有模型表现的子类处理
		public virtual void SetEntitySceneEffectSetting(EntitySceneEffectSetting kEntitySceneEffectSetting)
		{
		}

		#endregion

		/// <summary>
		/// Empty hooks for subclasses; the base class does no per-frame work.
		/// </summary>
		public virtual void FixedUpdate()
		{
		}

		public virtual void Update(float fDeltaTime)
		{
		}

		/// <summary>
		/// The camera target is destroyed on its own because its parent comes from gameObject(),
		/// which may not be the owned object. Destroy runs at frame end, but the fields are cleared
		/// at once so this wrapper stops using them, and m_renderers becomes empty rather than
		/// null.
		/// </summary>
		public virtual void Dispose()
		{
			if (m_kCameraTarget != null)
			{
				UnityEngine.Object.Destroy(m_kCameraTarget.gameObject);
				m_kCameraTarget = null;
			}
			if (m_kGameObject != null)
			{
				UnityEngine.Object.Destroy(m_kGameObject);
				m_kGameObject = null;
			}
			m_kCacheAnimateTargetNode = null;
			m_kFengMoPing = null;
			m_kCubeCollider = null;
			m_renderers = new Renderer[0];
		}
	}
}
