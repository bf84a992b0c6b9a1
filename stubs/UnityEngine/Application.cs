// Stand-in for the Unity engine (UnityEngine.Application): the data folders on this machine, the log callback, LoadLevel (no scenes: only the objects not kept are dropped).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_kLogCallback;
		private static string s_sStreamingAssetsPath, s_sPersistentDataPath;

		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";

		// the desktop player (the game's code tells only Android and Windows apart; on Windows it writes under dataPath)
		public static RuntimePlatform platform
		{
			// Always WindowsPlayer, whatever machine runs it, where Unity reports the platform
			// actually running.
			get { return RuntimePlatform.WindowsPlayer; }
		}

		// UNITY_STREAMING_ASSETS, else the repo's 001_Assets/src/Assets/StreamingAssets found above the program
		public static string streamingAssetsPath
		{
			get
			{
				if (s_sStreamingAssetsPath != null)
					return s_sStreamingAssetsPath;
				string s = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS");
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(s) && d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "001_Assets/src/Assets/StreamingAssets")))
						s = Path.Combine(d.FullName, "001_Assets/src/Assets/StreamingAssets");
				return s_sStreamingAssetsPath = Path.GetFullPath(string.IsNullOrEmpty(s) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : s);
			}
		}

		// a writable folder beside persistentDataPath (WWW maps "jar:file://<dataPath>!/assets/X" to streamingAssetsPath/X)
		public static string dataPath
		{
			get
			{
				string s = persistentDataPath.TrimEnd('/', '\\') + "_Data";
				Directory.CreateDirectory(s);
				return s;
			}
		}

		// UNITY_PERSISTENT_DATA, else a folder under the temp dir
		public static string persistentDataPath
		{
			get
			{
				if (s_sPersistentDataPath == null)
				{
					string s = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
					s_sPersistentDataPath = string.IsNullOrEmpty(s) ? Path.Combine(Path.GetTempPath(), "unity-persistent-data") : s;
					Directory.CreateDirectory(s_sPersistentDataPath);
				}
				return s_sPersistentDataPath;
			}
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_kLogCallback = handler;
		}

		// the level is not loaded (no scenes): at the end of the frame every root not kept by DontDestroyOnLoad goes
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			EngineLoop.s_bLoadLevel = true;
		}
	}
}
