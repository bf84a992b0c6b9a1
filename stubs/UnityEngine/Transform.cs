// Stand-in for the Unity engine (UnityEngine.Transform): the scene tree with real positions, rotations and scales; on a blank placeholder a missing child is made on the spot, unless its name is one the game gives its own objects at run time.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal static HashSet<string> s_kGivenNumbers = new HashSet<string>();
		private static Dictionary<MethodBase, HashSet<string>> s_kNamingLiterals = new Dictionary<MethodBase, HashSet<string>>();
		internal Transform m_kParent;
		internal List<Transform> m_kChildren = new List<Transform>();
		internal bool m_bBare;               // a blank made at the top of its placeholder for a bare name (its place unknown)
		private Vector3 m_vLocalPosition = Vector3.zero;
		private Quaternion m_qLocalRotation = Quaternion.identity;
		private Vector3 m_vLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition { get { return m_vLocalPosition; } set { m_vLocalPosition = value; } }
		public Quaternion localRotation { get { return m_qLocalRotation; } set { m_qLocalRotation = value; } }
		public Vector3 localScale { get { return m_vLocalScale; } set { m_vLocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_qLocalRotation.eulerAngles; }
			set { m_qLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_kParent == null ? m_vLocalPosition : m_kParent.TransformPoint(m_vLocalPosition); }
			set { m_vLocalPosition = m_kParent == null ? value : m_kParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_kParent == null ? m_qLocalRotation : m_kParent.rotation * m_qLocalRotation; }
			set { m_qLocalRotation = m_kParent == null ? value : Quaternion.Inverse(m_kParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_kParent == null ? m_vLocalScale : Vector3.Scale(m_kParent.lossyScale, m_vLocalScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_vLocalPosition + m_qLocalRotation * Vector3.Scale(m_vLocalScale, p);
			return m_kParent == null ? v : m_kParent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_kParent == null ? p : m_kParent.InverseTransformPoint(p);
			v = Quaternion.Inverse(m_qLocalRotation) * (v - m_vLocalPosition);
			return new Vector3(Div(v.x, m_vLocalScale.x), Div(v.y, m_vLocalScale.y), Div(v.z, m_vLocalScale.z));
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Transform parent
		{
			get { return m_kParent; }
			set { SetParent(value); }
		}

		// the world position, rotation and scale stay
		private void SetParent(Transform parent)
		{
			Vector3 vPos = position, vScale = lossyScale;
			Quaternion qRot = rotation;
			Detach();
			if (parent != null)
				Attach(parent);
			position = vPos;
			rotation = qRot;
			Vector3 vParentScale = parent == null ? Vector3.one : parent.lossyScale;
			m_vLocalScale = new Vector3(Div(vScale.x, vParentScale.x), Div(vScale.y, vParentScale.y), Div(vScale.z, vParentScale.z));
			SyncTree();
		}

		public Transform root
		{
			get { return m_kParent == null ? this : m_kParent.root; }
		}

		public int childCount { get { return m_kChildren.Count; } }

		public Transform GetChild(int index)
		{
			if (index >= m_kChildren.Count && index >= 0 && gameObject.IsBlank)
				while (m_kChildren.Count <= index)
					NewBlankChild("Child" + m_kChildren.Count);
			return m_kChildren[index];
		}

		// a child by name, or a path "a/b/c" of names
		public Transform Find(string name)
		{
			Transform t = this;
			string[] aParts = name.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string sPart in aParts)
			{
				Transform kNext = null;
				foreach (Transform c in t.m_kChildren)
					if (c.gameObject.name == sPart)
					{
						kNext = c;
						break;
					}
				if (kNext == null)
				{
					if (!t.gameObject.IsBlank || GivenName(sPart))
						return null;
					kNext = (aParts.Length > 1 && sPart == aParts[aParts.Length - 1] ? t.AdoptBare(sPart) : null) ?? t.NewBlankChild(sPart);
					kNext.m_bBare = aParts.Length == 1 && (t.m_kParent == null || !t.m_kParent.gameObject.IsBlank);
				}
				t = kNext;
			}
			return t;
		}

		// a name the game gives at run time to objects it makes (a row "Server_"+i, a card renamed to its guid) is in no
		// prefab, so a lookup for it finds only what the game made: a number the game set as a name, or a literal and a
		// number where the looking method itself names objects so
		private static bool GivenName(string sName)
		{
			int n = sName.Length;
			while (n > 0 && char.IsDigit(sName[n - 1]))
				n--;
			if (n == sName.Length)
				return false;
			if (n == 0)
				return s_kGivenNumbers.Contains(sName);
			foreach (StackFrame kFrame in new StackTrace(false).GetFrames())
			{
				MethodBase m = kFrame.GetMethod();
				if (m != null && m.DeclaringType != null && m.DeclaringType.Assembly != typeof(Transform).Assembly)
					return NamingLiterals(m).Contains(sName.Substring(0, n));
			}
			return false;
		}

		// the string literals a method builds objects' names from (a literal, maybe joined or formatted, then set as a name)
		private static HashSet<string> NamingLiterals(MethodBase m)
		{
			HashSet<string> kLiterals;
			if (s_kNamingLiterals.TryGetValue(m, out kLiterals))
				return kLiterals;
			kLiterals = new HashSet<string>();
			string sPending = null;
			MethodBody kBody = m.GetMethodBody();
			byte[] aIL = kBody == null ? new byte[0] : kBody.GetILAsByteArray();
			for (int i = 0; i + 4 < aIL.Length; i++)
			{
				int nToken = System.BitConverter.ToInt32(aIL, i + 1);
				try
				{
					if (aIL[i] == 0x72 && (nToken >> 24) == 0x70)   // ldstr
						sPending = m.Module.ResolveString(nToken);
					else if ((aIL[i] == 0x28 || aIL[i] == 0x6F) && ((nToken >> 24) == 0x0A || (nToken >> 24) == 0x06))   // call, callvirt
					{
						MethodBase kCalled = m.Module.ResolveMethod(nToken);
						if (kCalled.Name == "set_name" && typeof(Object).IsAssignableFrom(kCalled.DeclaringType) && sPending != null)
							kLiterals.Add(sPending);
						if (kCalled.Name != "ToString" && kCalled.DeclaringType != typeof(string))
							sPending = null;
					}
				}
				catch (System.Exception)
				{
				}
			}
			return s_kNamingLiterals[m] = kLiterals;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_kParent)
				if (t == parent)
					return true;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return m_kChildren.ToArray().GetEnumerator();
		}

		// a path names the place of a blank that a bare name made at the placeholder's top (as Unity's search below would
		// find the one node the art holds): that blank moves there
		private Transform AdoptBare(string name)
		{
			Transform kTop = this;
			while (kTop.m_kParent != null && kTop.m_kParent.gameObject.IsBlank)
				kTop = kTop.m_kParent;
			Transform kBare = kTop == this ? null : kTop.m_kChildren.Find(c => c.m_bBare && c.gameObject.name == name);
			if (kBare != null)
			{
				kBare.Detach();
				kBare.Attach(this);
			}
			return kBare;
		}

		private Transform NewBlankChild(string name)
		{
			GameObject kGo = new GameObject(name, true, true);
			kGo.layer = gameObject.layer;
			kGo.transform.Attach(this);
			kGo.transform.SyncTree();
			return kGo.transform;
		}

		internal void Attach(Transform parent)
		{
			m_kParent = parent;
			parent.m_kChildren.Add(this);
		}

		internal void Detach()
		{
			if (m_kParent != null)
				m_kParent.m_kChildren.Remove(this);
			m_kParent = null;
		}

		internal void CopyLocal(Transform t)
		{
			m_vLocalPosition = t.m_vLocalPosition;
			m_qLocalRotation = t.m_qLocalRotation;
			m_vLocalScale = t.m_vLocalScale;
		}

		// brings the behaviours of this subtree in line with their active state (Awake, OnEnable, OnDisable)
		internal void SyncTree()
		{
			foreach (Component c in gameObject.m_kComponents.ToArray())
				if (c is Behaviour && !c.m_bDestroyed)
					EngineLoop.Sync((Behaviour)c);
			foreach (Transform t in m_kChildren.ToArray())
				t.SyncTree();
		}

		internal override void DestroyComponent()
		{
		}
	}
}
