// Stand-in for the Unity engine's audio (AudioClip, AudioSource, AudioListener, Microphone): they hold their values and nothing is heard.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float[] m_aData = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// The _3D and stream flags are ignored in this stub, unlike Unity, where they set whether
		/// the clip plays in 3D and whether it is streamed.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
			c.name = name;
			c.m_aData = new float[lengthSamples * channels];
			return c;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			Array.Copy(data, 0, m_aData, offsetSamples * channels, Math.Min(data.Length, m_aData.Length - offsetSamples * channels));
			return true;
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Copy(m_aData, offsetSamples * channels, data, 0, Math.Min(data.Length, m_aData.Length - offsetSamples * channels));
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private float m_fPlayedAt = -1f;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;

		// playing for the clip's length (or until stopped, when looping)
		public bool isPlaying
		{
			get { return m_fPlayedAt >= 0f && clip != null && (loop || Time.time - m_fPlayedAt < clip.length); }
		}

		public void Play() { m_fPlayedAt = Time.time; }
		public void Stop() { m_fPlayedAt = -1f; }
	}

	public sealed class AudioListener : Behaviour
	{
	}

	// no microphone here: a recording is silence
	public sealed class Microphone
	{
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
		}

		public static void End(string deviceName)
		{
		}
	}
}
