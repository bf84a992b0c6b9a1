// Stand-in for the Unity engine (UnityEngine.Object): names, Unity's null for destroyed objects, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_sName;

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object o)
		{
			return o is Object ? this == (Object)o : (o == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal static bool IsNull(Object o)
		{
			// as in Unity, a component made with `new` (on no GameObject) has no engine object and equals null
			return (object)o == null || o.m_bDestroyed || (o is Component && ((Component)o).m_kGameObject == null);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = IsNull(a), bNullB = IsNull(b);
			return bNullA || bNullB ? bNullA && bNullB : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			return Copy(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copy(original, true, position, rotation);
		}

		private static Object Copy(Object original, bool bPlace, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject kGo = original as GameObject;
			Component kComp = original as Component;
			if (kGo == null && kComp == null)
			{
				Object kCopy = original.ShallowCopy();
				kCopy.name = original.name + "(Clone)";
				return kCopy;
			}
			Dictionary<Object, Object> kMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject kClone = CloneTree(kGo != null ? kGo : kComp.gameObject, null, kMap);
			kClone.name = kClone.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kPair in kMap)
				if (kPair.Key is Component && !(kPair.Key is Transform))
					Repoint(kPair.Value, kMap);
			if (bPlace)
			{
				kClone.transform.position = position;
				kClone.transform.rotation = rotation;
			}
			kClone.transform.SyncTree();
			return kGo != null ? kClone : kMap[kComp];
		}

		// copies the objects and components, not yet woken
		private static GameObject CloneTree(GameObject kSrc, Transform kParent, Dictionary<Object, Object> kMap)
		{
			GameObject kDst = new GameObject(kSrc.name, kSrc.m_bActiveSelf, kSrc.m_bPlaceholder);
			kDst.tag = kSrc.tag;
			kDst.layer = kSrc.layer;
			kMap[kSrc] = kDst;
			Transform kSrcTrans = kSrc.transform, kDstTrans = kDst.transform;
			kMap[kSrcTrans] = kDstTrans;
			kDstTrans.CopyLocal(kSrcTrans);
			if (kParent != null)
				kDstTrans.Attach(kParent);
			foreach (Component kComp in kSrc.m_kComponents)
			{
				if (kComp is Transform)
					continue;
				// MemberwiseClone copies every field of the component, private and non-serialized
				// ones included. Any reference that Repoint leaves alone still points where the
				// original's does. Unity's Instantiate copies only serialized fields and starts
				// the rest from the script's field initializers.
				Component kCopy = (Component)kComp.ShallowCopy();
				kCopy.m_kGameObject = kDst;
				kCopy.ResetCopy();
				kDst.m_kComponents.Add(kCopy);
				kMap[kComp] = kCopy;
			}
			for (int i = 0; i < kSrcTrans.childCount; i++)
				CloneTree(kSrcTrans.m_kChildren[i].gameObject, kDstTrans, kMap);
			return kDst;
		}

		// the copy's references to objects of the copied tree point into the new tree; delegates are not copied, lists are its own
		private static void Repoint(Object kCopy, Dictionary<Object, Object> kMap)
		{
			// Readonly fields stay as they are. Only arrays of Objects and List<T> values get a
			// new instance, so a dictionary or other collection is shared by original and copy. In
			// a Unity clone such a field comes from the script's own initializer instead.
			for (Type t = kCopy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly)
						continue;
					object v = f.GetValue(kCopy);
					if (v == null)
						continue;
					if (v is Delegate)
						f.SetValue(kCopy, null);
					else if (v is Object)
					{
						Object kNew;
						if (kMap.TryGetValue((Object)v, out kNew))
							f.SetValue(kCopy, kNew);
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
						{
							Object kOld = a.GetValue(i) as Object, kNew;
							if (kOld != null && kMap.TryGetValue(kOld, out kNew))
								a.SetValue(kNew, i);
						}
						f.SetValue(kCopy, a);
					}
					else if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						IList l = (IList)Activator.CreateInstance(v.GetType(), v);
						for (int i = 0; i < l.Count; i++)
						{
							Object kOld = l[i] as Object, kNew;
							if (kOld != null && kMap.TryGetValue(kOld, out kNew))
								l[i] = kNew;
						}
						f.SetValue(kCopy, l);
					}
				}
			}
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineLoop.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj))
				return;
			if (obj is GameObject)
				((GameObject)obj).DestroyTree();
			else if (obj is Transform)
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component)
				((Component)obj).DestroyComponent();
			else
				obj.m_bDestroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject kGo = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (!IsNull(kGo))
				kGo.transform.root.gameObject.m_bDontDestroyOnLoad = true;
		}
	}
}
