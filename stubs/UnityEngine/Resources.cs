// Stand-in for the Unity engine's asset loading (Resources, TextAsset, AssetBundle, WWW, WWWForm): files come from the streaming-assets folder; text files load as TextAssets, missing or non-text art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public class TextAsset : Object
	{
		internal byte[] m_aBytes;

		internal TextAsset(string name, byte[] aBytes)
		{
			this.name = name;
			m_aBytes = aBytes;
		}

		public byte[] bytes { get { return m_aBytes; } }
		public string text { get { return Assets.Text(m_aBytes); } }

		public override string ToString()
		{
			return text;
		}
	}

	internal static class Assets
	{
		private static readonly UTF8Encoding s_kStrictUtf8 = new UTF8Encoding(false, true);

		internal static string Text(byte[] a)
		{
			if (a == null)
				return "";
			int n = a.Length >= 3 && a[0] == 0xEF && a[1] == 0xBB && a[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(a, n, a.Length - n);
		}

		internal static bool IsText(byte[] a)
		{
			if (Array.IndexOf(a, (byte)0) >= 0)
				return false;
			try
			{
				s_kStrictUtf8.GetString(a);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		// the art that is not in the repo: a blank object of the asked type
		internal static Object Blank(string name, Type type)
		{
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
				return GameObject.Placeholder(name);
			if (typeof(Component).IsAssignableFrom(type))
				return GameObject.Placeholder(name).GetComponent(type);
			Object o;
			if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(2, 2);
			else if (type == typeof(AudioClip))
				o = AudioClip.Create(name, 0, 1, 44100, false, false);
			else if (type == typeof(Material))
				o = new Material(Shader.Find("Diffuse"));
			else if (type == typeof(Shader))
				return Shader.Find(name);
			else if (type == typeof(Font))
				o = new Font();
			else
				return null;
			o.name = name;
			return o;
		}

		// what a file holds: its text as a TextAsset, else (missing or not text) a blank of the asked type
		internal static Object Load(string sFile, string name, Type type, bool bAnyExtensionIsText)
		{
			if (sFile != null && File.Exists(sFile) && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
			{
				byte[] a = File.ReadAllBytes(sFile);
				if (bAnyExtensionIsText || IsText(a))
					return new TextAsset(name, a);
			}
			return Blank(name, type);
		}

		// "jar:file://...!/assets/REL", "file://PATH" and plain paths, under the streaming-assets folder
		internal static string FileOf(string url)
		{
			int n = url.IndexOf("!/assets/", StringComparison.Ordinal);
			if (url.StartsWith("jar:", StringComparison.Ordinal) && n >= 0)
				return Path.Combine(Application.streamingAssetsPath, url.Substring(n + "!/assets/".Length));
			if (url.StartsWith("file://", StringComparison.Ordinal))
				url = url.Substring("file://".Length);
			if (Path.IsPathRooted(url) && File.Exists(url))
				return url;
			return Path.Combine(Application.streamingAssetsPath, url.TrimStart('/'));
		}
	}

	public static class Resources
	{
		private static readonly string[] s_aExtensions = { "", ".txt", ".xml", ".bytes", ".zwres" };
		private static Dictionary<string, Object> s_kLoaded = new Dictionary<string, Object>();

		// streamingAssetsPath/Resources/path(.txt/.xml/.bytes/.zwres): a TextAsset; anything else a blank placeholder; the same asset each time
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			string sKey = path + "|" + systemTypeInstance.FullName;
			if (s_kLoaded.TryGetValue(sKey, out o) && o != null)
				return o;
			string sBase = Path.Combine(Application.streamingAssetsPath, "Resources", path), sFile = null;
			foreach (string sExt in s_aExtensions)
				if (File.Exists(sBase + sExt))
				{
					sFile = sBase + sExt;
					break;
				}
			// A path with no file gives a blank placeholder for most asked types rather than null,
			// which is what Unity's Resources.Load returns for anything it cannot find.
			o = Assets.Load(sFile, Path.GetFileName(path), systemTypeInstance, true);
			if (o != null)
				s_kLoaded[sKey] = o;
			return o;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> kList = new List<Object>();
			string sDir = Path.Combine(Application.streamingAssetsPath, "Resources", path);
			// Only text assets are listed, and a type that a TextAsset is not assignable to yields
			// an empty array; Unity returns the assets of that type in the folder.
			if (Directory.Exists(sDir) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				foreach (string sFile in Directory.GetFiles(sDir))
					kList.Add(new TextAsset(Path.GetFileNameWithoutExtension(sFile), File.ReadAllBytes(sFile)));
			return kList.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded in this stub, while Unity frees the assets that nothing
			// references any more.
			return new AsyncOperation();
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundle : Object
	{
		private Object m_kMainAsset;
		private List<Object> m_kLoaded = new List<Object>();

		internal AssetBundle(Object kMainAsset)
		{
			m_kMainAsset = kMainAsset;
			name = kMainAsset.name;
			m_kLoaded.Add(kMainAsset);
		}

		public Object mainAsset { get { return m_kMainAsset; } }

		// a text bundle holds only its TextAsset; an art bundle (a placeholder) answers any name with a blank
		public Object Load(string name, Type type)
		{
			if (m_kMainAsset is TextAsset)
				return string.Equals(name, m_kMainAsset.name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(m_kMainAsset) ? m_kMainAsset : null;
			Object o = Assets.Blank(name, type);
			if (o != null)
				m_kLoaded.Add(o);
			return o;
		}

		public Object Load(string name)
		{
			return Load(name, typeof(Object));
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest { asset = Load(name, type) };
		}

		public Object[] LoadAll(Type type)
		{
			return type.IsInstanceOfType(m_kMainAsset) ? new Object[] { m_kMainAsset } : new Object[0];
		}

		public Object[] LoadAll()
		{
			return LoadAll(typeof(Object));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in m_kLoaded)
					Object.DestroyNow(o);
			m_bDestroyed = true;
		}
	}

	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_kFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_kFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// reads files of the streaming-assets folder, done on the next frame; an http(s) URL is fetched for real
	public sealed class WWW : AsyncOperation, IDisposable
	{
		private static readonly System.Net.Http.HttpClient s_kHttp = new System.Net.Http.HttpClient();
		private System.Threading.Tasks.Task<byte[]> m_kDownload;
		private int m_nFrame;
		private byte[] m_aBytes;
		private string m_sFile;
		private AssetBundle m_kAssetBundle;

		private string url { get; set; }
		public string error { get; private set; }
		public ThreadPriority threadPriority { get; set; }

		public WWW(string url)
		{
			this.url = url;
			m_nFrame = Time.frameCount;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				m_kDownload = s_kHttp.GetByteArrayAsync(url);
				return;
			}
			m_sFile = Assets.FileOf(url);
			if (File.Exists(m_sFile))
				m_aBytes = File.ReadAllBytes(m_sFile);
		}

		/// <summary>
		/// The form is dropped, so an http(s) URL is still fetched with GET, while Unity's WWW
		/// sends the fields as a POST.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url)
		{
		}

		public override bool isDone
		{
			get
			{
				if (m_kDownload == null)
					return Time.frameCount > m_nFrame;
				if (!m_kDownload.IsCompleted)
					return false;
				if (m_kDownload.IsFaulted || m_kDownload.IsCanceled)
					error = m_kDownload.Exception != null ? m_kDownload.Exception.GetBaseException().Message : "cancelled";
				else
					m_aBytes = m_kDownload.Result;
				m_kDownload = null;
				m_nFrame = -1;
				return true;
			}
		}
		public override float progress { get { return isDone ? 1f : 0.5f; } }

		public byte[] bytes { get { return m_aBytes ?? new byte[0]; } }
		public string text { get { return Assets.Text(m_aBytes); } }

		private string AssetName { get { return Path.GetFileNameWithoutExtension(m_sFile ?? url); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_kAssetBundle == null && error == null)
					m_kAssetBundle = new AssetBundle(m_aBytes != null && Assets.IsText(m_aBytes) ? new TextAsset(AssetName, m_aBytes) : Assets.Blank(AssetName, typeof(GameObject)));
				return m_kAssetBundle;
			}
		}

		/// <summary>
		/// This is always a blank placeholder texture whatever bytes arrived, while Unity decodes
		/// the downloaded image data.
		/// </summary>
		public Texture2D texture { get { return error == null ? (Texture2D)Assets.Blank(AssetName, typeof(Texture2D)) : null; } }
		public AudioClip audioClip { get { return GetAudioClip(true); } }

		public AudioClip GetAudioClip(bool threeD)
		{
			return error == null ? (AudioClip)Assets.Blank(AssetName, typeof(AudioClip)) : null;
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return GetAudioClip(threeD);
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}
}
