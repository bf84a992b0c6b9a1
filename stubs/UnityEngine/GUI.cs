// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): each control records its kind and text for EngineLoop.GuiControls; buttons answer EngineLoop.ClickGui.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public sealed class GUISkin : Object
	{
		private System.Collections.Generic.Dictionary<string, GUIStyle> m_kStyles = new System.Collections.Generic.Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!m_kStyles.TryGetValue(styleName, out s))
				m_kStyles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		public static void Label(Rect position, string text) { EngineLoop.RecordGui("Label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { EngineLoop.RecordGui("Label", text); }
		public static void DrawTexture(Rect position, Texture image) { EngineLoop.RecordGui("Texture", image == null ? "" : image.name); }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			EngineLoop.RecordGui("Window", text);
			func(id);
			return clientRect;
		}

		/// <summary>
		/// This does nothing in the stub, while in Unity it lets the user drag the window by its
		/// area.
		/// </summary>
		public static void DragWindow()
		{
		}
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { EngineLoop.RecordGui("Label", text); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			EngineLoop.RecordGui("Button", text);
			return EngineLoop.TakeGuiClick(text);
		}

		/// <summary>
		/// The text is returned as given, so no typing ever changes it; Unity's field returns the
		/// user's edits.
		/// </summary>
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			EngineLoop.RecordGui("TextField", text);
			return text;
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return TextField(text, options);
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
	}
}
