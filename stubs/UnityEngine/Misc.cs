// Stand-in for the Unity engine's small services (PlayerPrefs in memory, Input with nothing pressed, SystemInfo of this machine, QualitySettings, and no-op device helpers).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, KeypadEnter = 271 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_kValues = new Dictionary<string, object>();

		public static void SetString(string key, string value) { s_kValues[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object o; return s_kValues.TryGetValue(key, out o) && o is string ? (string)o : defaultValue; }
		public static void SetInt(string key, int value) { s_kValues[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object o; return s_kValues.TryGetValue(key, out o) && o is int ? (int)o : defaultValue; }
		public static void SetFloat(string key, float value) { s_kValues[key] = value; }
		public static float GetFloat(string key, float defaultValue) { object o; return s_kValues.TryGetValue(key, out o) && o is float ? (float)o : defaultValue; }
		public static void DeleteKey(string key) { s_kValues.Remove(key); }
		public static void DeleteAll() { s_kValues.Clear(); }
	}

	// no mouse or keyboard: the host sends clicks as messages
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public static class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}

	public static class SystemInfo
	{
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
