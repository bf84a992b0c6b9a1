// Stand-in for the Unity engine (UnityEngine.GameObject): a node of the scene tree with its components; blank placeholders grow what is asked of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> m_kComponents = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bPlaceholder;        // a blank stand-in for art that is not in the repo
		internal bool m_bAsset;              // loaded, not in the scene (a prefab)
		internal bool m_bDontDestroyOnLoad;
		private Transform m_kTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool bActive, bool bPlaceholder)
		{
			this.name = name;
			m_bActiveSelf = bActive;
			m_bPlaceholder = bPlaceholder;
			m_kTransform = new Transform();
			m_kTransform.m_kGameObject = this;
			m_kComponents.Add(m_kTransform);
			EngineLoop.s_kObjects.Add(this);
		}

		internal static GameObject Placeholder(string name)
		{
			GameObject kGo = new GameObject(name, true, true);
			kGo.m_bAsset = true;
			return kGo;
		}

		// a number given as a name at run time (an item's guid) is one the game's lookups then ask for (Transform.Find)
		public override string name
		{
			get { return base.name; }
			set
			{
				if (base.name != null && !string.IsNullOrEmpty(value) && value.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').Length == 0)
					Transform.s_kGivenNumbers.Add(value);
				base.name = value;
			}
		}

		public Transform transform { get { return m_kTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_bActiveSelf && !m_bAsset && !m_bDestroyed && (m_kTransform.m_kParent == null || m_kTransform.m_kParent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// active, prefabs (assets) counted as active too
		private bool ActiveInTree
		{
			get { return m_bActiveSelf && !m_bDestroyed && (m_kTransform.m_kParent == null || m_kTransform.m_kParent.gameObject.ActiveInTree); }
		}

		internal bool IsBlank
		{
			get { return m_bPlaceholder || (m_kTransform.m_kParent != null && m_kTransform.m_kParent.gameObject.IsBlank); }
		}

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value)
				return;
			m_bActiveSelf = value;
			m_kTransform.SyncTree();
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
				return m_kTransform;
			foreach (RequireComponent kReq in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(kReq.m_Type0) == null)
					AddComponent(kReq.m_Type0);
			Component kComp = (Component)Activator.CreateInstance(componentType, true);
			kComp.m_kGameObject = this;
			m_kComponents.Add(kComp);
			if (kComp is Behaviour)
				EngineLoop.Sync((Behaviour)kComp);
			return kComp;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_kComponents)
				if (type.IsInstanceOfType(c))
					return c;
			// On a blank placeholder, a component that is missing is created and added here, while
			// Unity's GetComponent only finds components and returns null when there is none.
			return IsBlank && !m_bDestroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !HasScriptOfKind(type) ? AddComponent(type) : null;
		}

		// a placeholder holds what its prefab would: not a second script of a kind it already has (one sharing an abstract base),
		// nor a script of an abstract kind of the game's own (a screen's UILogicBase, which the game adds itself), as Unity answers null
		private bool HasScriptOfKind(Type type)
		{
			for (Type kBase = type.BaseType; kBase != null; kBase = kBase.BaseType)
				if (kBase.IsAbstract && kBase.Assembly != typeof(Component).Assembly
					&& (kBase.Assembly.GetName().Name == "Assembly-CSharp" || m_kComponents.Exists(c => kBase.IsInstanceOfType(c))))
					return true;
			return false;
		}

		public T GetComponent<T>()
		{
			object c = GetComponent(typeof(T));
			return c is T ? (T)c : default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_kComponents)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			return m_kComponents.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return m_kComponents.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] a = GetComponentsInChildren(type, false);
			// When nothing is found, a blank placeholder in the subtree is asked and may create
			// the component, where Unity returns null.
			return a.Length > 0 ? a[0] : BlankHolder(type);
		}

		// none found: the first blank placeholder (missing art) of the subtree holds it, as the art would
		private Component BlankHolder(Type type)
		{
			if (IsBlank)
				return GetComponent(type);
			foreach (Transform kChild in m_kTransform.m_kChildren)
			{
				Component c = kChild.gameObject.activeSelf ? kChild.gameObject.BlankHolder(type) : null;
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			object c = GetComponentInChildren(typeof(T));
			return c is T ? (T)c : default(T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> kList = new List<Component>();
			Collect(kList, type, includeInactive);
			return kList.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> kList = new List<Component>();
			Collect(kList, typeof(T), includeInactive);
			return kList.ConvertAll(c => (T)(object)c).ToArray();
		}

		private void Collect(List<Component> kList, Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveInTree)
				return;
			foreach (Component c in m_kComponents)
				if (type.IsInstanceOfType(c))
					kList.Add(c);
			foreach (Transform t in m_kTransform.m_kChildren)
				t.gameObject.Collect(kList, type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			T[] a = GetComponentsInParent<T>(false);
			return a.Length > 0 ? a[0] : default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> kList = new List<T>();
			for (Transform t = m_kTransform; t != null; t = t.m_kParent)
				if (includeInactive || t.gameObject.ActiveInTree)
					foreach (Component c in t.gameObject.m_kComponents)
						if (c is T)
							kList.Add((T)(object)c);
			return kList.ToArray();
		}

		// Unity 4's shortcut properties
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EngineLoop.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool bReceived = false;
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
				bReceived |= EngineLoop.SendTo(t.gameObject, methodName, parameter);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool bReceived = false;
			for (Transform t = m_kTransform; t != null; t = t.m_kParent)
				bReceived |= EngineLoop.SendTo(t.gameObject, methodName, value);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// an active scene object by name, or by path "a/b" from a root
		public static GameObject Find(string name)
		{
			string sFirst = name.TrimStart('/');
			int nSlash = sFirst.IndexOf('/');
			string sRoot = nSlash < 0 ? sFirst : sFirst.Substring(0, nSlash);
			for (int i = 0; i < EngineLoop.s_kObjects.Count; i++)
			{
				GameObject kGo = EngineLoop.s_kObjects[i];
				if (!kGo.activeInHierarchy)
					continue;
				if (nSlash < 0 && kGo.name == name)
					return kGo;
				if (nSlash >= 0 && kGo.m_kTransform.m_kParent == null && kGo.name == sRoot)
				{
					Transform t = kGo.m_kTransform.Find(sFirst.Substring(nSlash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject kGo = new GameObject(type.ToString());
			// No MeshFilter is added in this stub, unlike Unity, whose primitives carry a
			// MeshFilter with the shape's mesh beside the renderer and collider.
			kGo.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere)
				kGo.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder)
				kGo.AddComponent<CapsuleCollider>();
			else if (type == PrimitiveType.Cube)
				kGo.AddComponent<BoxCollider>();
			else
				kGo.AddComponent<MeshCollider>();
			return kGo;
		}

		internal void DestroyTree()
		{
			if (m_bDestroyed)
				return;
			// as in Unity, the parent's OnDestroy runs while its children and their components are still there
			foreach (Component c in m_kComponents.ToArray())
				if (!(c is Transform))
					c.DestroyComponent();
			foreach (Transform t in m_kTransform.m_kChildren.ToArray())
				t.gameObject.DestroyTree();
			m_bDestroyed = true;
			m_kTransform.m_bDestroyed = true;
			m_kTransform.Detach();
			EngineLoop.s_kObjects.Remove(this);
		}
	}
}
