// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to standard error (standard output is the host's screen) and to the registered log callback.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		private static bool s_bInCallback;

		internal static void Write(LogType eType, object message, string sStack)
		{
			string s = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(eType + ": " + s + (sStack == null ? "" : Environment.NewLine + sStack));
			Application.LogCallback kCallback = Application.s_kLogCallback;
			if (kCallback != null && !s_bInCallback)
			{
				s_bInCallback = true;
				try
				{
					kCallback(s, sStack ?? "", eType);
				}
				finally
				{
					s_bInCallback = false;
				}
			}
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// The context object is ignored in this stub, while Unity uses it to highlight that object
		/// when the message is selected in the editor's console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
	}
}
