// Stand-in for the Unity engine's animation (Animation, AnimationState, AnimationClip, AnimationCurve, Keyframe, ParticleSystem): states and times are held, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState
	{
		internal float m_fPlayedAt = -1f;
		public AnimationClip clip;
		public string name;
		/// <summary>
		/// Never advanced by this stub while a state plays, unlike Unity's, which moves with
		/// playback; IsPlaying measures from the Time.time of Play instead.
		/// </summary>
		public float time;
		public float speed = 1f;
		public WrapMode wrapMode;

		public float length { get { return clip == null ? 0f : clip.length; } }
		public bool enabled { get { return m_fPlayedAt >= 0f; } set { m_fPlayedAt = value ? Time.time : -1f; } }

		internal AnimationState Copy()
		{
			return (AnimationState)MemberwiseClone();
		}

		internal bool IsPlaying(WrapMode eDefault)
		{
			WrapMode eMode = wrapMode == WrapMode.Default ? eDefault : wrapMode;
			return m_fPlayedAt >= 0f && (eMode == WrapMode.Loop || eMode == WrapMode.PingPong || eMode == WrapMode.ClampForever || (Time.time - m_fPlayedAt) * speed < length);
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_kStates = new List<AnimationState>();
		private AnimationClip m_kClip;
		public WrapMode wrapMode;

		// on a blank placeholder the default clip is blank, not missing
		public AnimationClip clip
		{
			get
			{
				if (m_kClip == null && gameObject.IsBlank)
					m_kClip = new AnimationClip { name = gameObject.name };
				return m_kClip;
			}
			set { m_kClip = value; }
		}

		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_kStates = m_kStates.ConvertAll(s => s.Copy());
		}

		// a state by clip name; on a blank placeholder a missing one is made on the spot
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = m_kStates.Find(k => k.name == name);
				if (s == null && gameObject.IsBlank)
				{
					AddClip(new AnimationClip { name = name }, name);
					s = m_kStates[m_kStates.Count - 1];
				}
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_kStates.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
		}

		public void RemoveClip(string clipName)
		{
			m_kStates.RemoveAll(k => k.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = m_kStates.Find(k => k.name == name);
			return s == null ? null : s.clip;
		}

		public bool isPlaying { get { return m_kStates.Exists(s => s.IsPlaying(wrapMode)); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = m_kStates.Find(k => k.name == name);
			return s != null && s.IsPlaying(wrapMode);
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			foreach (AnimationState k in m_kStates)
				k.enabled = false;
			s.enabled = true;
			s.time = 0f;
			return true;
		}

		/// <summary>
		/// CrossFade and CrossFadeQueued jump straight to the clip and ignore fadeLength; Unity
		/// blends over the fade, and CrossFadeQueued waits for the current clip to end.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { Play(animation); return this[animation]; }

		public void Stop()
		{
			foreach (AnimationState k in m_kStates)
				k.enabled = false;
		}

		public void Stop(string name)
		{
			AnimationState s = m_kStates.Find(k => k.name == name);
			if (s != null)
				s.enabled = false;
		}

		public IEnumerator GetEnumerator()
		{
			return m_kStates.ToArray().GetEnumerator();
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
	}

	public sealed class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// linear between the keys
		public float Evaluate(float time)
		{
			// Key tangents are ignored here; Unity's Evaluate uses them, so values between keys
			// differ from Unity's.
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					float f = keys[i].time - keys[i - 1].time;
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, f > 0f ? (time - keys[i - 1].time) / f : 1f);
				}
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float emissionRate = 10f;
	}
}
