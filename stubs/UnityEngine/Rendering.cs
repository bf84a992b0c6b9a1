// Stand-in for the Unity engine's rendering (Texture, Material, Shader, renderers, Camera, Light, Screen): they hold their values and draw nothing; the camera's projections are real maths.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum LightType { Spot, Directional, Point, Area }
	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		// nothing is drawn: every pixel is blank
		public Color GetPixel(int x, int y)
		{
			return Color.clear;
		}

		// nothing is drawn: the pixels read from the screen are blank
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;
		public int antiAliasing = 1;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public void Release() { }
		public void DiscardContents() { }
	}

	public sealed class Shader : Object
	{
		private static Dictionary<string, Shader> s_kShaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Always true here; in Unity it depends on whether the graphics hardware can run the
		/// shader.
		/// </summary>
		public bool isSupported { get { return true; } }

		/// <summary>
		/// Any name gives a shader, made once and then reused, whereas Unity's Shader.Find returns
		/// null for a name it does not know.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_kShaders.TryGetValue(name, out s))
				s_kShaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, object> m_kProperties = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name + " (Instance)";
			renderQueue = source.renderQueue;
			m_kProperties = new Dictionary<string, object>(source.m_kProperties);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// Unity asks the shader whether it declares the property; here a name counts once any
		/// value was set under it, and _Color and _MainTex always count, whatever the shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return m_kProperties.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public void SetColor(string propertyName, Color color) { m_kProperties[propertyName] = color; }
		public Color GetColor(string propertyName) { object o; return m_kProperties.TryGetValue(propertyName, out o) && o is Color ? (Color)o : Color.white; }
		public void SetFloat(string propertyName, float value) { m_kProperties[propertyName] = value; }
		public float GetFloat(string propertyName) { object o; return m_kProperties.TryGetValue(propertyName, out o) && o is float ? (float)o : 0f; }
		public void SetTexture(string propertyName, Texture texture) { m_kProperties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { object o; return m_kProperties.TryGetValue(propertyName, out o) ? o as Texture : null; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { m_kProperties["_MainTex_ST.scale"] = value; } }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_kProperties[propertyName + "_ST.offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { object o; return m_kProperties.TryGetValue(propertyName + "_ST.offset", out o) ? (Vector2)o : Vector2.zero; }
		public Vector2 GetTextureScale(string propertyName) { object o; return m_kProperties.TryGetValue(propertyName + "_ST.scale", out o) ? (Vector2)o : Vector2.one; }
	}

	public class Renderer : Component
	{
		private Material[] m_aMaterials;
		private bool m_bInstanced;
		public bool enabled = true;

		/// <summary>
		/// Unity gives the world box around the rendered mesh; here it is always an empty box at
		/// the position.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// one blank material when nothing set one (the art is not here)
		public Material[] sharedMaterials
		{
			get
			{
				if (m_aMaterials == null)
					m_aMaterials = new Material[] { new Material(Shader.Find("Diffuse")) };
				return (Material[])m_aMaterials.Clone();
			}
			set { m_aMaterials = (Material[])value.Clone(); }
		}

		// this renderer's own copies of its materials, made on first use (as Unity does)
		public Material[] materials
		{
			get
			{
				if (!m_bInstanced)
				{
					m_aMaterials = System.Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
					m_bInstanced = true;
				}
				return (Material[])m_aMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_bInstanced = true;
			}
		}

		public Material sharedMaterial
		{
			get { Material[] a = sharedMaterials; return a.Length > 0 ? a[0] : null; }
			set
			{
				Material[] a = sharedMaterials;
				if (a.Length == 0)
					a = new Material[1];
				a[0] = value;
				m_aMaterials = a;
			}
		}

		public Material material
		{
			get { Material[] a = materials; return a.Length > 0 ? a[0] : null; }
			set { sharedMaterial = value; m_bInstanced = true; }
		}

		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_bInstanced = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// Unity derives this from the field of view, clip planes and aspect unless a script sets
		/// it; here it keeps what is set, and the point conversions below read fieldOfView and
		/// orthographicSize, never this matrix.
		/// </summary>
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;

		// the enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (Behaviour b in EngineLoop.LiveBehaviours)
					if (b is Camera && b.gameObject.tag == "MainCamera")
						return (Camera)b;
				return null;
			}
		}

		private float pixelWidth { get { return rect.width * Screen.width; } }
		private float pixelHeight { get { return rect.height * Screen.height; } }
		private float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// half the view's height at distance z
		private float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			if (h == 0f)
				return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3((p.x / (h * aspect) + 1f) * 0.5f, (p.y / h + 1f) * 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 p = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3((rect.x + position.x * rect.width) * Screen.width, (rect.y + position.y * rect.height) * Screen.height, position.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 vNear = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 vFar = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(vNear, vFar - vNear);
		}

		public void Render()
		{
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public int cullingMask = -1;
		public LightRenderMode renderMode;
	}

	public sealed class Font : Object
	{
		public void RequestCharactersInTexture(string characters)
		{
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	// the stand-in's screen: a fixed 1280 x 720
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
