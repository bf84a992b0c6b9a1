// Stand-in for the Unity engine's small services (PlayerPrefs kept in the persistent-data folder, Input with the host's mouse, SystemInfo of this machine, QualitySettings, and no-op device helpers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, KeypadEnter = 271 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	// kept in the persistent-data folder (PlayerPrefs.txt, a line per key: kind, key, value), as Unity keeps them between runs
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_kValues;

		private static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_kValues != null)
					return s_kValues;
				s_kValues = new Dictionary<string, object>();
				if (System.IO.File.Exists(FilePath))
					foreach (string sLine in System.IO.File.ReadAllLines(FilePath))
					{
						string[] a = sLine.Split('\t');
						if (a.Length != 3)
							continue;
						string sValue = Uri.UnescapeDataString(a[2]);
						s_kValues[Uri.UnescapeDataString(a[1])] = a[0] == "i" ? int.Parse(sValue, CultureInfo.InvariantCulture)
							: a[0] == "f" ? float.Parse(sValue, CultureInfo.InvariantCulture) : (object)sValue;
					}
				return s_kValues;
			}
		}

		/// <summary>
		/// every set or delete writes the whole file at once; Unity writes to disk only on Save or
		/// on quitting
		/// </summary>
		private static void Set(string key, object value)
		{
			if (value == null)
				Values.Remove(key);
			else
				Values[key] = value;
			Save();
		}

		public static void Save()
		{
			List<string> kLines = new List<string>();
			foreach (KeyValuePair<string, object> kPair in Values)
				kLines.Add((kPair.Value is int ? "i" : kPair.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kPair.Key) + "\t"
					+ Uri.EscapeDataString(kPair.Value is float ? ((float)kPair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kPair.Value, CultureInfo.InvariantCulture)));
			System.IO.File.WriteAllLines(FilePath, kLines);
		}

		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object o; return Values.TryGetValue(key, out o) && o is string ? (string)o : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object o; return Values.TryGetValue(key, out o) && o is int ? (int)o : defaultValue; }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { object o; return Values.TryGetValue(key, out o) && o is float ? (float)o : defaultValue; }
		public static void DeleteKey(string key) { Set(key, null); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	// the mouse as the host gives it (button 0 down or up at a screen point, seen through the frame that takes it); no keyboard
	public static class Input
	{
		private static Vector3 s_vMousePosition = Vector3.zero;
		private static int s_nDownFrame = -1, s_nUpFrame = -1;

		public static Vector3 mousePosition { get { return s_vMousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_nDownFrame == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_nUpFrame == Time.frameCount; }
		public static bool GetKeyDown(KeyCode key) { return false; }

		// the host's mouse: the left button goes down (or up) at this screen point in the next frame (the host's input
		// comes between frames)
		public static void MouseButton(Vector3 position, bool down)
		{
			s_vMousePosition = position;
			if (down)
				s_nDownFrame = Time.frameCount + 1;
			else
				s_nUpFrame = Time.frameCount + 1;
		}
	}

	public static class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// memory the .NET GC may use, in MB (&gt;&gt; 20), not the machine's RAM that Unity
		/// reports
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string graphicsDeviceName { get { return "none (stand-in)"; } }
		public static string deviceModel { get { return Environment.MachineName; } }
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit;

		// nothing is drawn, so no level changes anything
		public static void SetQualityLevel(int index)
		{
		}
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// does nothing here; Unity combines the static meshes under the root
		/// </summary>
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}

	public static class iPhoneUtils
	{
		public static void Vibrate()
		{
		}
	}
}
