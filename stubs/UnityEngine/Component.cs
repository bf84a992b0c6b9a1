// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components on a GameObject; MonoBehaviour messages, coroutines and Invoke run by EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_kGameObject;

		public GameObject gameObject { get { return m_kGameObject; } }
		public Transform transform { get { return m_kGameObject.transform; } }

		public override string name
		{
			get { return m_kGameObject.name; }
			set { m_kGameObject.name = value; }
		}

		public string tag
		{
			get { return m_kGameObject.tag; }
			set { m_kGameObject.tag = value; }
		}

		public bool active
		{
			get { return m_kGameObject.active; }
			set { m_kGameObject.active = value; }
		}

		public Renderer renderer { get { return m_kGameObject.renderer; } }
		public Collider collider { get { return m_kGameObject.collider; } }
		public Animation animation { get { return m_kGameObject.animation; } }
		public Rigidbody rigidbody { get { return m_kGameObject.rigidbody; } }
		public Camera camera { get { return m_kGameObject.camera; } }
		public Light light { get { return m_kGameObject.light; } }
		public AudioSource audio { get { return m_kGameObject.audio; } }
		public ParticleSystem particleSystem { get { return m_kGameObject.particleSystem; } }

		public Component GetComponent(Type type) { return m_kGameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_kGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_kGameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_kGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_kGameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_kGameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return m_kGameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_kGameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_kGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_kGameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_kGameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_kGameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_kGameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_kGameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_kGameObject.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_kGameObject.SendMessageUpwards(methodName, value, options); }

		// a copy made by Instantiate starts its life anew
		internal virtual void ResetCopy()
		{
			m_bDestroyed = false;
		}

		internal virtual void DestroyComponent()
		{
			m_kGameObject.m_kComponents.Remove(this);
			m_bDestroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;
		internal bool m_bAwoken;     // Awake called
		internal bool m_bLive;       // OnEnable called, OnDisable not yet
		internal bool m_bStarted;    // Start called

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				m_bEnabled = value;
				EngineLoop.Sync(this);
			}
		}

		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_bAwoken = m_bLive = m_bStarted = false;
		}

		internal override void DestroyComponent()
		{
			if (m_bLive)
			{
				m_bLive = false;
				EngineLoop.CallMessage(this, "OnDisable");
			}
			if (m_bAwoken)
				EngineLoop.CallMessage(this, "OnDestroy");
			EngineLoop.Forget(this);
			base.DestroyComponent();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object o = EngineLoop.CallMethod(this, methodName, value, true);
			if (!(o is IEnumerator))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, (IEnumerator)o, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.m_sMethod == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutines(this, c => c.m_kRoutine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}
