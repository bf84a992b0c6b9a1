/*
 * Scene component, reachable through a static instance set in Awake, that plays background music
 * and pooled sound effects for the client. Effects run on AudioSource components added to this
 * object and keyed by numeric ids from GetAudioSource. Clips come from the resource manager's clip
 * list, and a clip that is not yet loaded is queued with its source id reserved until
 * OnLoadSoundFinished replays it. Category voices go through PlayCategorySoundEffect, which
 * enforces a cooldown and prefers a recorded voice file over the table's clip. Mute and volume are
 * stored here and pushed to every pooled source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssemblyCSharp
{
	public class SoundManager : MonoBehaviour
	{
		/// <summary>
		/// Names whose bundle is still loading, mapped to the loop flag each was requested with; an
		/// entry blocks duplicate requests and is removed once the clip arrives.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> loadsounddic = new System.Collections.Generic.Dictionary<string, bool>();
		public const float PLAY_CATEGORY_SOUND_EFFECT_CD_TIME = 1.600000023841858f;
		/// <summary>
		/// Cap on identical hit sounds started in one frame; RecordPlayNum compares against the
		/// same value written as a literal.
		/// </summary>
		private const int PlayLimitNum = 3;
		private static SoundManager _singleton;
		/// <summary>
		/// When set, walk sounds are dropped and category sounds play only if their voice set
		/// allows UI playback.
		/// </summary>
		public bool IsOnlyUISound = false;
		/// <summary>
		/// Recorded voice clips by sound name, checked before the voice file on disk is read.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, AudioClip> m_kRecordVoiceTable = new System.Collections.Generic.Dictionary<string, AudioClip>();
		/// <summary>
		/// Pool of effect sources keyed by id; ids start at 1, so 0 is free to mean no sound.
		/// </summary>
		private System.Collections.Generic.Dictionary<uint, AudioSource> m_SoundSourceList;
		/// <summary>
		/// For each source id, the name, source and frame tag of the clip last assigned there; used
		/// for clip lengths and the per-frame hit limit.
		/// </summary>
		private System.Collections.Generic.Dictionary<uint, SoundManager.NameAudioSource> PlaySoundNumDic = new System.Collections.Generic.Dictionary<uint, SoundManager.NameAudioSource>();
		/// <summary>
		/// Source ids reserved for sounds whose bundle is loading; GetAudioSource skips these, and
		/// PlaySoundEffect claims and removes the id once the clip is ready.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, uint> BeforeIDDic = new System.Collections.Generic.Dictionary<string, uint>();
		private uint m_uNextSoundID;
		private bool m_bMute;
		private bool m_bMusicMute;
		private float m_fSoundVolume;
		private float m_fBackgroundMusicVolume;
		private string m_strBackgroundMusicName;
		private AudioClip m_BackgroundClip;
		private AudioSource m_BackgroundSource;
		private float m_fBeforePlayCategorySoundEffectTime;
		/// <summary>
		/// Clip of the last category voice, the fallback for the cooldown when the voice entry
		/// gives no length.
		/// </summary>
		private AudioClip m_kAudioClip;
		private Voice m_kBeforeVoice;
		public uint m_uBeforeVoiceNum;
		/// <summary>
		/// Frame counter advanced in Update and stamped on hit sounds.
		/// </summary>
		private uint m_kFrameCount;
		public static SoundManager instance
		{
			get
			{
				return AssemblyCSharp.SoundManager._singleton;
			}
		}
		private void Awake()
		{
			AssemblyCSharp.SoundManager._singleton = this;
			// Starting at 1 keeps 0 free as the no-sound value that StopSound ignores and dropped
			// plays return.
			this.m_uNextSoundID = 1u;
			this.m_SoundSourceList = new System.Collections.Generic.Dictionary<uint, AudioSource>();
			this.m_bMute = false;
			this.m_fSoundVolume = Singleton<GameSetting>.Instance.SoundValue;
			this.m_fBackgroundMusicVolume = Singleton<GameSetting>.Instance.MusicValue;
		}
		private void Update()
		{
			this.m_kFrameCount += 1u;
		}
		public float GetSoundTimeLength(uint uID)
		{
			// Reflects the clip last assigned to that source, since sources are reused; an unknown
			// id gives 0.
			if (this.PlaySoundNumDic.ContainsKey(uID))
			{
				SoundManager.NameAudioSource nameAudioSource = this.PlaySoundNumDic[uID];
				return nameAudioSource.audio.clip.length;
			}
			return 0f;
		}
		public AudioClip GetAudioClip(uint uID)
		{
			if (this.PlaySoundNumDic.ContainsKey(uID))
			{
				SoundManager.NameAudioSource nameAudioSource = this.PlaySoundNumDic[uID];
				return nameAudioSource.audio.clip;
			}
			return null;
		}
		private uint GetSoundID()
		{
			return this.m_uNextSoundID++;
		}
		public bool GetMute()
		{
			return this.m_bMute;
		}
		public float GetSoundVolume()
		{
			return this.m_fSoundVolume;
		}
		public void LoadBackgroundMusic(string name)
		{
			base.StartCoroutine(this.InLoadBackgroundMusic(name));
		}
		/// <summary>
		/// Only fetches; nothing is played. Names without .mp3 or .ogg start a bundle load with no
		/// callback, while those with either are read through WWW from the asset path into
		/// m_BackgroundClip.
		/// </summary>
		private IEnumerator InLoadBackgroundMusic(string name)
		{
			if (!name.Contains(".mp3") && !name.Contains(".ogg"))
			{
				ResMgr.instance.StartLoadBundle(name, null);
			}
			else
			{
				WWW www = new WWW(GameConfig.ASSET_PATH + name);
				yield return www;
				if (www.error != null)
				{
					DebugConsole.Log(" Load Background music error : " + www.error);
					www.Dispose();
				}
				else
				{
					this.m_BackgroundClip = www.audioClip;
				}
			}
			yield break;
		}
		public void PlayBackgroundMusic(string BeforeName)
		{
			string name = AssemblyCSharp.SoundManager.ReplaceSoundNameOnPC(BeforeName);
			System.Collections.Generic.Dictionary<string, AudioClip> audioClipList = ResMgr.instance.GetAudioClipList();
			// A music clip not yet in the clip list starts loading and the method returns without
			// playing, so the caller has to request it again once it is cached.
			if (!audioClipList.ContainsKey(name))
			{
				string[] item = new string[]
				{
					name
				};
				ResMgr.instance.StartLoadBundleList(item, null);
				DebugConsole.Log("background music is not precached : " + name);
				return;
			}
			// The background source is created lazily and kept across tracks, picking up the
			// stored mute and volume on each play.
			if (this.m_BackgroundSource == null)
			{
				this.m_BackgroundSource = base.gameObject.AddComponent<AudioSource>();
			}
			this.m_BackgroundSource.clip = audioClipList[name];
			this.m_BackgroundSource.loop = true;
			this.m_BackgroundSource.mute = this.m_bMusicMute;
			this.m_BackgroundSource.volume = this.m_fBackgroundMusicVolume;
			this.m_strBackgroundMusicName = name;
			this.m_BackgroundSource.Play();
		}
		/// <summary>
		/// Coroutine that plays from m_BackgroundClip: a .mp3 or .ogg clip is fetched only when
		/// none is held yet, other names load their bundle if it is missing and instantiate the
		/// clip, and a failed load ends before anything plays.
		/// </summary>
		private IEnumerator InPlayerBackgroundMusic(string name)
		{
			if (name.Contains(".mp3") || name.Contains(".ogg"))
			{
				if (this.m_BackgroundClip == null)
				{
					WWW www = new WWW(GameConfig.ASSET_PATH + name);
					yield return www;
					if (www.error != null)
					{
						DebugConsole.Log(" Load Background music error : " + www.error);
						www.Dispose();
						yield break;
					}
					this.m_BackgroundClip = www.audioClip;
				}
			}
			else
			{
				if (ResMgr.instance.GetBundle(name) == null)
				{
					yield return base.StartCoroutine(ResMgr.instance.LoadBundle(name, null));
					DebugConsole.Log("Music is not precache : " + name);
				}
				this.m_BackgroundClip = (UnityEngine.Object.Instantiate(ResMgr.instance.LoadResourceFromBundle(name, string.Empty, true, typeof(AudioClip))) as AudioClip);
				if (this.m_BackgroundClip == null)
				{
					yield break;
				}
			}
			if (this.m_BackgroundSource == null)
			{
				this.m_BackgroundSource = base.gameObject.AddComponent<AudioSource>();
			}
			this.m_BackgroundSource.clip = this.m_BackgroundClip;
			this.m_BackgroundSource.loop = true;
			this.m_BackgroundSource.Play();
			yield break;
		}
		public void StopBackgroundMusic()
		{
			if (this.m_BackgroundSource != null)
			{
				this.m_BackgroundSource.Stop();
			}
		}
		public void MuteBackgroundMusic(bool mute)
		{
			if (this.m_BackgroundSource != null)
			{
				this.m_BackgroundSource.mute = mute;
			}
			// Stored even without a source so that PlayBackgroundMusic applies it later; volume
			// below works the same way.
			this.m_bMusicMute = mute;
		}
		public void SetBackgroundMusicVolume(float volume)
		{
			if (this.m_BackgroundSource != null)
			{
				this.m_BackgroundSource.volume = volume;
			}
			this.m_fBackgroundMusicVolume = volume;
		}
		public float GetBackgroundMusicVolume()
		{
			return this.m_fBackgroundMusicVolume;
		}
		public string GetBackgroundMusicName()
		{
			return this.m_strBackgroundMusicName;
		}
		private void OnLoadSoundFinished()
		{
			// Finished names are collected first and removed after the loop, because removing from
			// a Dictionary while enumerating it throws.
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			foreach (System.Collections.Generic.KeyValuePair<string, bool> current in this.loadsounddic)
			{
				System.Collections.Generic.Dictionary<string, AudioClip> audioClipList = ResMgr.instance.GetAudioClipList();
				if (audioClipList.ContainsKey(current.Key))
				{
					// Replays with the saved loop flag; PlaySoundEffect finds the reserved id in
					// BeforeIDDic and plays on that source.
					this.PlaySoundEffect(current.Key, this.loadsounddic[current.Key]);
					list.Add(current.Key);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				this.loadsounddic.Remove(list[i]);
			}
		}
		public void PlayCategorySoundEffect(string sName, Entity kEntity = null)
		{
			if (kEntity == null)
			{
				kEntity = GameClient.Instance.SelfPlayer;
			}
			float num = Time.time - this.m_fBeforePlayCategorySoundEffectTime;
			float num2 = 0f;
			// Length comes from the voice entry, or from the last clip when the entry gives 0.
			if (this.m_kBeforeVoice != null)
			{
				num2 = this.m_kBeforeVoice.m_fLength;
			}
			if (num2 == 0f && this.m_kAudioClip != null)
			{
				num2 = this.m_kAudioClip.length;
			}
			// The literal equals PLAY_CATEGORY_SOUND_EFFECT_CD_TIME. With a 2 s voice started at
			// 10 s, a call at 13 s returns early (3 < 3.6), while a call at 13.7 s plays.
			if (num < num2 + 1.600000023841858f)
			{
				return;
			}
			SoundEffectTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);
			if (this.IsOnlyUISound)
			{
				// In UI-only mode, a missing voice set or one without m_bAbleWhenUI suppresses the
				// sound.
				VoiceSet voiceSet = dataTable.GetVoiceSet(sName, kEntity);
				if (voiceSet == null)
				{
					return;
				}
				if (!voiceSet.m_bAbleWhenUI)
				{
					return;
				}
			}
			Voice categorySound = dataTable.GetCategorySound(sName, kEntity);
			if (categorySound == null)
			{
				return;
			}
			// A recorded voice takes priority; PlayRecordVoice has already set the source id and
			// clip, so only the voice and the time are stored here.
			if (this.PlayRecordVoice(sName))
			{
				this.m_kBeforeVoice = categorySound;
				this.m_fBeforePlayCategorySoundEffectTime = Time.time;
				return;
			}
			string name = AssemblyCSharp.SoundManager.ReplaceSoundNameOnPC(categorySound.m_sFile);
			uint num3 = this.PlaySoundEffect(name, false);
			this.m_uBeforeVoiceNum = num3;
			// If the clip was still loading, the returned id is reserved but not yet in
			// PlaySoundNumDic, so m_kAudioClip keeps its earlier clip.
			if (this.PlaySoundNumDic.ContainsKey(num3))
			{
				SoundManager.NameAudioSource nameAudioSource = this.PlaySoundNumDic[num3];
				this.m_kAudioClip = nameAudioSource.audio.clip;
			}
			this.m_kBeforeVoice = categorySound;
			this.m_fBeforePlayCategorySoundEffectTime = Time.time;
		}
		public void StopLastVoice()
		{
			float num = Time.time - this.m_fBeforePlayCategorySoundEffectTime;
			float num2 = 0f;
			if (this.m_kBeforeVoice != null)
			{
				num2 = this.m_kBeforeVoice.m_fLength;
			}
			if (num2 == 0f && this.m_kAudioClip != null)
			{
				num2 = this.m_kAudioClip.length;
			}
			// Stops the last voice only inside the same window PlayCategorySoundEffect uses, and
			// only if its source is still playing.
			if (num < num2 + 1.600000023841858f && this.m_SoundSourceList.ContainsKey(this.m_uBeforeVoiceNum))
			{
				AudioSource audioSource = this.m_SoundSourceList[this.m_uBeforeVoiceNum];
				if (audioSource.isPlaying)
				{
					this.StopSound(this.m_uBeforeVoiceNum);
				}
			}
			// Zeroing the start time makes the next check measure from game start, which clears
			// the cooldown once play time exceeds it.
			this.m_fBeforePlayCategorySoundEffectTime = 0f;
		}
		private bool PlayRecordVoice(string sName)
		{
			AudioClip audioClip = null;
			if (this.m_kRecordVoiceTable.ContainsKey(sName))
			{
				audioClip = this.m_kRecordVoiceTable[sName];
			}
			else
			{
				// Base folder per platform: persistent data on Android, and the data folder on the
				// Windows player and editor; elsewhere it stays empty.
				string text = string.Empty;
				if (Application.platform == RuntimePlatform.Android)
				{
					text = Application.persistentDataPath;
				}
				else
				{
					if (Application.platform == RuntimePlatform.WindowsPlayer)
					{
						text = Application.dataPath;
					}
					else
					{
						if (Application.platform == RuntimePlatform.WindowsEditor)
						{
							text = Application.dataPath;
						}
					}
				}
				string path = string.Format("{0}/Voice/{1}.WaveFile", text, sName);
				if (File.Exists(path))
				{
					// The file holds three 4-byte ints, namely channel count, frequency and sample
					// count, followed by that many 4-byte floats, matching the AudioClip.Create
					// argument order below.
					FileStream fileStream = new FileStream(path, FileMode.Open);
					byte[] array = new byte[4];
					int num = 0;
					fileStream.Read(array, 0, 4);
					num += 4;
					int num2 = BitConverter.ToInt32(array, 0);
					fileStream.Read(array, 0, 4);
					num += 4;
					int num3 = BitConverter.ToInt32(array, 0);
					fileStream.Read(array, 0, 4);
					num += 4;
					int num4 = BitConverter.ToInt32(array, 0);
					float[] array2 = new float[num4];
					for (int i = 0; i < num4; i++)
					{
						fileStream.Read(array, 0, 4);
						num += 4;
						float num5 = BitConverter.ToSingle(array, 0);
						array2[i] = num5;
					}
					audioClip = AudioClip.Create("Wave", num4, num2, num3, false, false);
					audioClip.SetData(array2, 0);
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			if (audioClip != null)
			{
				// The voice takes a pooled source like any effect, and its id becomes the last
				// voice for StopLastVoice.
				uint audioSource = this.GetAudioSource();
				AudioSource audioSource2 = this.m_SoundSourceList[audioSource];
				audioSource2.clip = audioClip;
				audioSource2.mute = this.m_bMute;
				audioSource2.volume = this.m_fSoundVolume;
				audioSource2.loop = false;
				audioSource2.Play();
				this.m_uBeforeVoiceNum = audioSource;
				this.m_kAudioClip = audioClip;
			}
			return audioClip != null;
		}
		public uint PlaySoundEffect(string name, bool loop)
		{
			// A return of 0 means the request was dropped; any other id can be passed to
			// StopSound.
			if (this.IsOnlyUISound && name.Contains("Music/sem/Walk"))
			{
				return 0u;
			}
			System.Collections.Generic.Dictionary<string, AudioClip> audioClipList = ResMgr.instance.GetAudioClipList();
			if (!audioClipList.ContainsKey(name))
			{
				string[] item = new string[]
				{
					name
				};
				// A name that is already loading returns 0 instead of being queued again.
				if (this.loadsounddic.ContainsKey(name))
				{
					return 0u;
				}
				this.loadsounddic.Add(name, loop);
				// Reserves a source now, so the caller gets the id that the delayed play will use.
				uint audioSource = this.GetAudioSource();
				this.BeforeIDDic.Add(name, audioSource);
				ResMgr.instance.StartLoadBundleList(item, new ResMgr.OnLoadResFinished(this.OnLoadSoundFinished));
				return audioSource;
			}
			uint num = this.GetAudioSource();
			// A reserved id from an earlier load replaces the one just fetched.
			if (this.BeforeIDDic.ContainsKey(name))
			{
				num = this.BeforeIDDic[name];
				this.BeforeIDDic.Remove(name);
			}
			AudioSource audioSource2 = this.m_SoundSourceList[num];
			audioSource2.clip = audioClipList[name];
			audioSource2.loop = loop;
			audioSource2.mute = this.m_bMute;
			audioSource2.volume = this.m_fSoundVolume;
			// NameAudioSource is a struct, so a fresh value is built and stored back rather than
			// edited in place.
			if (!this.PlaySoundNumDic.ContainsKey(num))
			{
				SoundManager.NameAudioSource nameAudioSource = default(SoundManager.NameAudioSource);
				if (name == "Music/sem/Hit.mp3" || name == "Music/sem/Hit_Sharp.mp3" || name == "Music/sem/Hit.ogg" || name == "Music/sem/Hit_Sharp.ogg")
				{
					nameAudioSource.kFrameCount = this.m_kFrameCount;
				}
				nameAudioSource.name = name;
				nameAudioSource.audio = audioSource2;
				this.PlaySoundNumDic.Add(num, nameAudioSource);
			}
			else
			{
				SoundManager.NameAudioSource nameAudioSource2 = default(SoundManager.NameAudioSource);
				if (name == "Music/sem/Hit.mp3" || name == "Music/sem/Hit_Sharp.mp3" || name == "Music/sem/Hit.ogg" || name == "Music/sem/Hit_Sharp.ogg")
				{
					nameAudioSource2.kFrameCount = this.m_kFrameCount;
				}
				nameAudioSource2.name = name;
				nameAudioSource2.audio = audioSource2;
				this.PlaySoundNumDic[num] = nameAudioSource2;
			}
			// Hit sounds over the per-frame limit return 0 after the source is set up but before
			// it starts.
			if (name == "Music/sem/Hit.mp3" || name == "Music/sem/Hit_Sharp.mp3" || name == "Music/sem/Hit.ogg" || name == "Music/sem/Hit_Sharp.ogg")
			{
				if (!this.RecordPlayNum(name))
				{
					return 0u;
				}
			}
			audioSource2.Play();
			return num;
		}
		public uint PlaySoundEffect(string name)
		{
			SoundEffectTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);
			//当音效表没有配置路径时，不播放音乐，返回 0
			string soundPosition = dataTable.GetSoundPosition(name);
			if (soundPosition == null)
			{
				return 0u;
			}
			string name2 = AssemblyCSharp.SoundManager.ReplaceSoundNameOnPC(soundPosition);
			uint result = this.PlaySoundEffect(name2, false);
			return result;
		}
		public uint LoopPlaySoundEffect(string name, bool loop)
		{
			SoundEffectTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);
			string soundPosition = dataTable.GetSoundPosition(name);
			if (soundPosition == null)
			{
				return 0u;
			}
			string name2 = AssemblyCSharp.SoundManager.ReplaceSoundNameOnPC(soundPosition);
			uint result = this.PlaySoundEffect(name2, loop);
			return result;
		}
		private bool RecordPlayNum(string soundname)
		{
			int num = 0;
			foreach (System.Collections.Generic.KeyValuePair<uint, SoundManager.NameAudioSource> current in this.PlaySoundNumDic)
			{
				SoundManager.NameAudioSource nameAudioSource = this.PlaySoundNumDic[current.Key];
				if (nameAudioSource.name == soundname && nameAudioSource.audio.isPlaying && nameAudioSource.kFrameCount == this.m_kFrameCount)
				{
					num ++;
				}
			}
			// Counts hit sources started this frame that are still playing; with three already
			// running, a fourth is refused.
			return num < 3;
		}
		public AudioClip GetAudioClip(string sName)
		{
			System.Collections.Generic.Dictionary<string, AudioClip> audioClipList = ResMgr.instance.GetAudioClipList();
			if (audioClipList.ContainsKey(sName))
			{
				AudioClip result = audioClipList[sName];
				return result;
			}
			return null;
		}
		public uint GetAudioSource()
		{
			foreach (System.Collections.Generic.KeyValuePair<uint, AudioSource> current in this.m_SoundSourceList)
			{
				// Reuses the first idle source that is not reserved for a pending load; otherwise
				// it adds a new AudioSource with the next id.
				if (current.Value != null && !current.Value.isPlaying)
				{
					if (!this.BeforeIDDic.ContainsValue(current.Key))
					{
						return current.Key;
					}
				}
			}
			uint soundID = this.GetSoundID();
			AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
			this.m_SoundSourceList.Add(soundID, audioSource);
			return soundID;
		}
		public void StopSound(uint id)
		{
			if (id != 0u && this.m_SoundSourceList.ContainsKey(id) && this.m_SoundSourceList[id] != null)
			{
				this.m_SoundSourceList[id].Stop();
			}
		}
		public void MuteSound(bool mute)
		{
			foreach (System.Collections.Generic.KeyValuePair<uint, AudioSource> current in this.m_SoundSourceList)
			{
				if (current.Value != null)
				{
					current.Value.mute = mute;
				}
			}
			this.m_bMute = mute;
		}
		public void ChangeSoundVolume(float volume)
		{
			foreach (System.Collections.Generic.KeyValuePair<uint, AudioSource> current in this.m_SoundSourceList)
			{
				if (current.Value != null)
				{
					current.Value.volume = volume;
				}
			}
			this.m_fSoundVolume = volume;
		}
		public void StopAllSound()
		{
			foreach (System.Collections.Generic.KeyValuePair<uint, AudioSource> current in this.m_SoundSourceList)
			{
				if (current.Value != null)
				{
					current.Value.Stop();
				}
				AudioSource[] components = base.gameObject.GetComponents<AudioSource>();
				for (int i = 0; i < components.Length; i++)
				{
					UnityEngine.Object.Destroy(components[i]);
				}
			}
			ResMgr.instance.ClearAudioClips();
			this.m_SoundSourceList.Clear();
			this.PlaySoundNumDic.Clear();
			this.BeforeIDDic.Clear();
			this.loadsounddic.Clear();
		}
		private string ParseName(string name)
		{
			// Text after the last slash: "Music/sem/Hit.mp3" gives "Hit.mp3". With no slash,
			// LastIndexOf is -1 and the whole name is returned.
			int num = name.LastIndexOf("/");
			return name.Substring(num + 1);
		}
		public void Reset()
		{
			this.StopBackgroundMusic();
			this.StopAllSound();
			this.m_uNextSoundID = 1u;
		}
		public static string ReplaceSoundNameOnPC(string path)
		{
			return path;
		}
		private struct NameAudioSource
		{
			public string name;
			public AudioSource audio;
			public uint kFrameCount;
		}
	}
}
