/*
 * MonoBehaviour timer service driven by fixed updates. AddTimer stores a callback with its
 * spacing, arguments and mode under a new id. FixedUpdate advances every timer by
 * BtDateTime.DeltaTime and fires those whose elapsed time reaches the spacing. Once timers are
 * removed after firing, while Loop timers keep their leftover time. ReleaseTimer cancels by id.
 * Instance is assigned in Awake, so it is null until the component has awoken.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class ZWTimer : MonoBehaviour 
{
	#region Instance
	private static ZWTimer _instance = null;
	/// <summary>
	/// The static counter is shared by every instance; the first id handed out is 1.
	/// </summary>
	static long m_kIDBase = 0;
	Dictionary<long, TimerCallbackInfo> m_kTimerMap = new Dictionary<long, TimerCallbackInfo>();
	
	public delegate void TimerCallback(List<object> args);
	
	public enum TimerCallbackMode
	{
		Loop = 0,
		Once = 1,
	}
	public class TimerCallbackInfo
	{
		public TimerCallback m_kCallback;
		public float m_fSpacing;
		public float m_fFlyTime;
		public TimerCallbackMode m_kCallbackMode = TimerCallbackMode.Once;
		public List<object> m_kArgs = new List<object>();
	}
	#endregion
	
	public static ZWTimer Instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void FixedUpdate()
	{	
		if(m_kTimerMap.Count>0)
		{
			List<long> kTimerDone = new List<long>();
			// Iterating a copy lets callbacks add or release timers during the pass. The
			// ContainsKey check skips a timer released earlier in the same pass, and timers added
			// now first tick on the next step.
			Dictionary<long,TimerCallbackInfo>.Enumerator kEnum = new Dictionary<long,TimerCallbackInfo>(m_kTimerMap).GetEnumerator();	
			while(kEnum.MoveNext())
			{
				if(!m_kTimerMap.ContainsKey(kEnum.Current.Key))
				{
					continue;
				}
				TimerCallbackInfo kInfo = kEnum.Current.Value;
				kInfo.m_fFlyTime+=BtDateTime.DeltaTime;
				if(kInfo.m_fFlyTime>=kInfo.m_fSpacing)
				{
					kInfo.m_kCallback(kInfo.m_kArgs);
					if(kInfo.m_kCallbackMode == TimerCallbackMode.Once)
					{
						kTimerDone.Add(kEnum.Current.Key);
					}
					else if(kInfo.m_kCallbackMode == TimerCallbackMode.Loop)
					{
						// Overshoot is kept: spacing 1.0 with 1.02 elapsed leaves 0.02. A loop
						// fires at most once per step, even if one step exceeds several spacings.
						kInfo.m_fFlyTime-=kInfo.m_fSpacing;
					}	
				}												
			}
			
			for(int i=0;i<kTimerDone.Count;++i)
			{
				m_kTimerMap.Remove(kTimerDone[i]);
			}
		}
	}
	
	
	public long AddTimer(TimerCallback callback,float fSpacing,List<object> args=null,TimerCallbackMode callbackMode = TimerCallbackMode.Once)
	{
		long id = GetTimerID();
		TimerCallbackInfo info = new TimerCallbackInfo();
		info.m_kCallbackMode = callbackMode;
		info.m_kCallback = callback;
		if(args != null)
		{
			// The arguments are copied into the timer's own list, so later changes to the caller's
			// list do not reach the callback.
			info.m_kArgs.AddRange(args);
		}
		info.m_fSpacing = fSpacing;
		info.m_fFlyTime = 0.0f;
		m_kTimerMap.Add(id,info);
		
		return id;
	}
	
	public void ReleaseTimer(long nTimerID)
	{
		if(m_kTimerMap.ContainsKey(nTimerID))
		{
			m_kTimerMap.Remove(nTimerID);
		}
	}
	
	private long GetTimerID()
	{
		return ++m_kIDBase;
	}
}
