// Stand-in for the Unity engine (UnityEngine.Coroutine and the yield instructions): what a coroutine waits for; EngineLoop resumes it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_kOwner;
		internal IEnumerator m_kRoutine;
		internal string m_sMethod;
		internal Stack<IEnumerator> m_kStack = new Stack<IEnumerator>();
		internal object m_kWait;
		internal int m_nYieldFrame;      // frame of the last yield
		internal int m_nAfter;           // end-of-frame or fixed-update count to wait for
		internal float m_fResumeAt;      // for WaitForSeconds
		internal bool m_bDone;

		internal Coroutine(MonoBehaviour kOwner, IEnumerator kRoutine, string sMethod)
		{
			m_kOwner = kOwner;
			m_kRoutine = kRoutine;
			m_sMethod = sMethod;
			m_kStack.Push(kRoutine);
		}
	}

	// what WWW, AssetBundleRequest and Resources.UnloadUnusedAssets hand back: a coroutine waits while !isDone
	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get { return true; } }
		public virtual float progress { get { return isDone ? 1f : 0f; } }
	}
}
