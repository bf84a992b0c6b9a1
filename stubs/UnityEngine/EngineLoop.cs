// Stand-in for the Unity engine's player loop: the host's handle to run frames (Awake/OnEnable/Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnGUI, deferred Destroy), see the scene roots and the last OnGUI pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private enum Phase { Start, Fixed, Update, End }

		private class InvokeEntry
		{
			public MonoBehaviour m_kOwner;
			public string m_sMethod;
			public float m_fAt;
			public float m_fRate;
			public bool m_bDone;
		}

		internal static List<GameObject> s_kObjects = new List<GameObject>();
		private static List<Behaviour> s_kLive = new List<Behaviour>();
		private static List<Coroutine> s_kCoroutines = new List<Coroutine>();
		private static List<InvokeEntry> s_kInvokes = new List<InvokeEntry>();
		private static List<KeyValuePair<Object, float>> s_kDestroyQueue = new List<KeyValuePair<Object, float>>();
		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_kMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static List<string> s_kGuiControls = new List<string>();
		private static List<string> s_kGuiPass;
		private static string s_sClickGui;
		private static Phase s_ePhase = Phase.Update;
		private static float s_fFixedTime;
		private static int s_nFixedCount;
		internal static bool s_bLoadLevel;

		internal static List<Behaviour> LiveBehaviours { get { return s_kLive; } }

		// one frame
		public static void Step(float deltaTime)
		{
			// the host's input came after the last frame, as if in its Update: what it destroyed goes with that frame's end
			DestroyDue();
			Time.Advance(deltaTime);
			s_ePhase = Phase.Start;
			foreach (Behaviour b in s_kLive.ToArray())
			{
				if (!b.m_bLive || b.m_bStarted)
					continue;
				b.m_bStarted = true;
				object o = CallMessage(b, "Start");
				if (o is IEnumerator && b is MonoBehaviour && b.m_bLive)
					StartCoroutine((MonoBehaviour)b, (IEnumerator)o, null);
			}
			s_fFixedTime += Time.deltaTime;
			// This loop has no cap, so it runs as many FixedUpdate steps as the accumulated time
			// holds; Unity limits that catch-up with Time.maximumDeltaTime.
			while (Time.fixedDeltaTime > 0f && s_fFixedTime >= Time.fixedDeltaTime)
			{
				s_fFixedTime -= Time.fixedDeltaTime;
				s_nFixedCount++;
				s_ePhase = Phase.Fixed;
				Broadcast("FixedUpdate");
				TriggerContacts.Step(Roots);
				RunCoroutines(Phase.Fixed);
			}
			s_ePhase = Phase.Update;
			Broadcast("Update");
			RunCoroutines(Phase.Update);
			RunInvokes();
			Broadcast("LateUpdate");
			s_kGuiPass = new List<string>();
			// OnGUI is called once per frame in this stub, whereas Unity calls it at least twice
			// per frame (a layout and a repaint event) and again for each input event.
			Broadcast("OnGUI");
			s_kGuiControls = s_kGuiPass;
			s_kGuiPass = null;
			s_ePhase = Phase.End;
			RunCoroutines(Phase.End);
			DestroyDue();
			if (s_bLoadLevel)
			{
				s_bLoadLevel = false;
				foreach (GameObject kGo in Roots)
					if (!kGo.m_bDontDestroyOnLoad)
						Object.DestroyNow(kGo);
				// The stub sends no OnLevelWasLoaded message itself, unlike Unity 4, which sends
				// it to the objects of the new level; it only raises this event for the host.
				if (LevelLoaded != null)
					LevelLoaded(Application.loadedLevelName);
			}
			s_ePhase = Phase.Update;
		}

		// the host builds what the loaded level holds (the scene files are not in the repo)
		public static event Action<string> LevelLoaded;

		// the scene's root GameObjects, in creation order
		public static IList<GameObject> Roots
		{
			get { return s_kObjects.FindAll(kGo => kGo.transform.m_kParent == null && !kGo.m_bAsset && !kGo.m_bDestroyed); }
		}

		// what the last OnGUI pass drew, one line per control: "Kind: text"
		public static IList<string> GuiControls
		{
			get { return s_kGuiControls.AsReadOnly(); }
		}

		// the next GUI button or toggle drawn with this text returns true (once)
		public static void ClickGui(string text)
		{
			s_sClickGui = text;
		}

		internal static void RecordGui(string sKind, string sText)
		{
			if (s_kGuiPass != null)
				s_kGuiPass.Add(sKind + ": " + sText);
		}

		internal static bool TakeGuiClick(string sText)
		{
			if (s_sClickGui == null || s_sClickGui != sText)
				return false;
			s_sClickGui = null;
			return true;
		}

		private static void Broadcast(string sMessage)
		{
			foreach (Behaviour b in s_kLive.ToArray())
				if (b.m_bLive && b.m_bStarted)
					CallMessage(b, sMessage);
		}

		// Awake when its GameObject is first active, OnEnable/OnDisable as it comes and goes
		internal static void Sync(Behaviour b)
		{
			if (b.m_bDestroyed)
				return;
			if (!b.m_bAwoken && b.gameObject.activeInHierarchy)
			{
				b.m_bAwoken = true;
				CallMessage(b, "Awake");
				if (b.m_bDestroyed)
					return;
			}
			bool bActive = b.gameObject.activeInHierarchy;
			bool bWant = bActive && b.m_bEnabled;
			if (bWant != b.m_bLive)
			{
				b.m_bLive = bWant;
				if (bWant)
					s_kLive.Add(b);
				else
					s_kLive.Remove(b);
				CallMessage(b, bWant ? "OnEnable" : "OnDisable");
			}
			if (!bActive && b is MonoBehaviour)
				StopCoroutines((MonoBehaviour)b, c => true);
		}

		internal static void Forget(Behaviour b)
		{
			s_kLive.Remove(b);
			if (b is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)b, c => true);
				CancelInvoke((MonoBehaviour)b, null);
			}
		}

		// a message method without parameters (public or not), as Unity finds them
		internal static object CallMessage(Component kTarget, string sName)
		{
			MethodInfo m;
			Dictionary<string, MethodInfo> kByName;
			if (!s_kMessages.TryGetValue(kTarget.GetType(), out kByName))
				s_kMessages[kTarget.GetType()] = kByName = new Dictionary<string, MethodInfo>();
			if (!kByName.TryGetValue(sName, out m))
				kByName[sName] = m = FindMethod(kTarget.GetType(), sName, null, false);
			return m == null ? null : Invoke(m, kTarget, null);
		}

		// a method by name: without parameters, or with one that takes the value
		internal static MethodInfo FindMethod(Type t, string sName, object kValue, bool bOneParam)
		{
			MethodInfo kOne = null;
			for (; t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != sName || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] a = m.GetParameters();
					if (a.Length == 0 && (kValue == null || !bOneParam))
						return m;
					if (a.Length == 1 && bOneParam && kOne == null && (kValue == null ? !a[0].ParameterType.IsValueType : a[0].ParameterType.IsInstanceOfType(kValue)
						|| a[0].ParameterType.IsEnum && Enum.GetUnderlyingType(a[0].ParameterType) == kValue.GetType()))   // an enum takes its number
						kOne = m;
				}
			return kOne;
		}

		internal static object CallMethod(Component kTarget, string sName, object kValue, bool bOneParam)
		{
			MethodInfo m = FindMethod(kTarget.GetType(), sName, kValue, bOneParam);
			if (m == null)
				return null;
			return Invoke(m, kTarget, m.GetParameters().Length == 0 ? null : new object[] { kValue });
		}

		private static object Invoke(MethodInfo m, object kTarget, object[] aArgs)
		{
			try
			{
				return m.Invoke(kTarget, aArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// SendMessage to the MonoBehaviours of one GameObject; true when one had the method
		internal static bool SendTo(GameObject kGo, string sName, object kValue)
		{
			if (!kGo.activeInHierarchy)
				return false;
			bool bFound = false;
			foreach (Component c in kGo.m_kComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_bDestroyed)
					continue;
				MethodInfo m = FindMethod(c.GetType(), sName, kValue, true);
				if (m == null)
					continue;
				bFound = true;
				Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { kValue });
			}
			return bFound;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour kOwner, IEnumerator kRoutine, string sMethod)
		{
			if (kRoutine == null)
				throw new NullReferenceException("routine is null");
			if (!kOwner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + kOwner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(kOwner, kRoutine, sMethod);
			s_kCoroutines.Add(c);
			Advance(c);
			return c;
		}

		// runs the coroutine up to its next wait
		private static void Advance(Coroutine c)
		{
			while (!c.m_bDone)
			{
				if (c.m_kStack.Count == 0)
				{
					Finish(c);
					return;
				}
				IEnumerator e = c.m_kStack.Peek();
				bool bMore;
				try
				{
					bMore = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish(c);
					return;
				}
				if (c.m_bDone)
					return;
				if (!bMore)
				{
					c.m_kStack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator)
				{
					c.m_kStack.Push((IEnumerator)y);
					continue;
				}
				c.m_kWait = y;
				c.m_nYieldFrame = Time.frameCount;
				if (y is WaitForSeconds)
					c.m_fResumeAt = Time.time + ((WaitForSeconds)y).m_fSeconds;
				else if (y is WaitForEndOfFrame)
					c.m_nAfter = s_ePhase == Phase.End ? Time.frameCount + 1 : Time.frameCount;
				else if (y is WaitForFixedUpdate)
					c.m_nAfter = s_nFixedCount + 1;
				return;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_bDone = true;
			foreach (Coroutine w in s_kCoroutines.ToArray())
				if (w.m_kWait == c && !w.m_bDone)
				{
					w.m_kWait = null;
					Advance(w);
				}
		}

		private static bool Ready(Coroutine c, Phase p)
		{
			object w = c.m_kWait;
			if (w is WaitForEndOfFrame)
				return p == Phase.End && Time.frameCount >= c.m_nAfter;
			if (w is WaitForFixedUpdate)
				return p == Phase.Fixed && s_nFixedCount >= c.m_nAfter;
			if (p != Phase.Update || Time.frameCount <= c.m_nYieldFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= c.m_fResumeAt;
			if (w is Coroutine)
				return ((Coroutine)w).m_bDone;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		private static void RunCoroutines(Phase p)
		{
			foreach (Coroutine c in s_kCoroutines.ToArray())
			{
				if (c.m_bDone)
					continue;
				if (c.m_kOwner.m_bDestroyed)
					c.m_bDone = true;
				else if (Ready(c, p))
					Advance(c);
			}
			s_kCoroutines.RemoveAll(c => c.m_bDone);
		}

		internal static void StopCoroutines(MonoBehaviour kOwner, Predicate<Coroutine> kWhich)
		{
			foreach (Coroutine c in s_kCoroutines)
				if (c.m_kOwner == (object)kOwner && kWhich(c))
					c.m_bDone = true;
		}

		internal static void AddInvoke(MonoBehaviour kOwner, string sMethod, float fDelay, float fRate)
		{
			s_kInvokes.Add(new InvokeEntry { m_kOwner = kOwner, m_sMethod = sMethod, m_fAt = Time.time + fDelay, m_fRate = fRate });
		}

		internal static void CancelInvoke(MonoBehaviour kOwner, string sMethod)
		{
			foreach (InvokeEntry e in s_kInvokes)
				if (e.m_kOwner == (object)kOwner && (sMethod == null || e.m_sMethod == sMethod))
					e.m_bDone = true;
			s_kInvokes.RemoveAll(e => e.m_bDone);
		}

		internal static bool IsInvoking(MonoBehaviour kOwner, string sMethod)
		{
			return s_kInvokes.Exists(e => !e.m_bDone && e.m_kOwner == (object)kOwner && (sMethod == null || e.m_sMethod == sMethod));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in s_kInvokes.ToArray())
			{
				if (e.m_bDone || e.m_fAt > Time.time)
					continue;
				if (e.m_kOwner.m_bDestroyed)
				{
					e.m_bDone = true;
					continue;
				}
				if (e.m_fRate < 0f)
					e.m_bDone = true;
				else
					e.m_fAt = Math.Max(e.m_fAt + e.m_fRate, Time.time + 0.0001f);
				if (FindMethod(e.m_kOwner.GetType(), e.m_sMethod, null, false) == null)
					Debug.LogError("Trying to Invoke method: " + e.m_kOwner.GetType().Name + "." + e.m_sMethod + " couldn't be called.");
				else
					CallMethod(e.m_kOwner, e.m_sMethod, null, false);
			}
			s_kInvokes.RemoveAll(e => e.m_bDone);
		}

		private static void DestroyDue()
		{
			List<KeyValuePair<Object, float>> kDue = s_kDestroyQueue.FindAll(kPair => kPair.Value <= Time.time);
			s_kDestroyQueue.RemoveAll(kPair => kPair.Value <= Time.time);
			foreach (KeyValuePair<Object, float> kPair in kDue)
				Object.DestroyNow(kPair.Key);
		}

		internal static void QueueDestroy(Object kObj, float fAt)
		{
			s_kDestroyQueue.Add(new KeyValuePair<Object, float>(kObj, fAt));
		}
	}
}
