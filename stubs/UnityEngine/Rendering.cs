// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, textures, lights, projectors, line renderers,
// render settings and the terrain's grass tint. Nothing is drawn: they keep their values; textures keep and sample their pixels. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>The shader of that name (one per name).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// Unlike Unity, whose Shader.Find gives null for a shader it cannot find, this stub
			// returns a shader for any name, cached by name and made anew if the cached one has
			// been destroyed.
			if (!found.TryGetValue(name, out s) || !s) found[name] = s = new Shader { name = name };
			return s;
		}
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalColor(string propertyName, Color color) { globals[propertyName] = color; }
		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static Color GetGlobalColor(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is Color c ? c : Color.clear; }
		public static float GetGlobalFloat(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is float f ? f : 0f; }
	}

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			props = new Dictionary<string, object>(source.props);
		}
		T Get<T>(string p, T none) { object v; return props.TryGetValue(p, out v) && v is T ? (T)v : none; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
	}

	public class Texture : Object
	{
		public int width, height;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height)
		{
			this.width = width; this.height = height;
			pixels = new Color[width * height];
		}
		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return Color.clear;
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
			else { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		/// <summary>The colour at normalized (u, v), mixed from the four nearest pixels.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			var bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			var top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}
		/// <summary>
		/// This does nothing in this stub, while in Unity it uploads pixel changes to the GPU; here
		/// SetPixel already changes what GetPixel returns.
		/// </summary>
		public void Apply() { }
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool instanced;
		public bool enabled = true;
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { sharedMaterials = new[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
		/// <summary>This renderer's own copy of its material, made on first use (as the engine does).</summary>
		public Material material
		{
			get
			{
				if (mats.Length == 0) mats = new[] { new Material((Shader)null) };
				if (!instanced) { instanced = true; for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]); }
				return mats[0];
			}
			set { mats = new[] { value }; instanced = true; }
		}
		internal override void AfterClone() { mats = (Material[])mats.Clone(); instanced = false; visible = false; }
		bool visible;
		/// <summary>Sends OnBecameVisible/OnBecameInvisible when an enabled camera starts or stops seeing the renderer's position.</summary>
		internal override void EngineUpdate()
		{
			// Unlike Unity, which decides visibility from the renderer's bounds against each
			// camera's view, this stub checks only whether the transform's position lands inside a
			// camera's viewport and beyond its near plane.
			bool now = false;
			if (enabled)
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
				{
					var v = c.enabled ? c.WorldToViewportPoint(transform.position) : Vector3.zero;
					if (v.z > c.nearClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) { now = true; break; }
				}
			if (now == visible) return;
			visible = now;
			gameObject.SendEngineMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null);
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		/// <summary>The points set; two to begin with, as in the engine.</summary>
		public Vector3[] positions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, Mathf.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		internal override void AfterClone() { base.AfterClone(); positions = (Vector3[])positions.Clone(); }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class Projector : Behaviour
	{
		public Material material;
		public float orthographicSize = 10f;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.gray, ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float fogDensity = 0.01f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
	}

	public class TerrainData : Object
	{
		public Color wavingGrassTint = Color.white;
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		/// <summary>The first active terrain of the scene.</summary>
		public static Terrain activeTerrain { get { foreach (Terrain t in FindObjectsOfType(typeof(Terrain))) if (t.enabled) return t; return null; } }
	}
}
