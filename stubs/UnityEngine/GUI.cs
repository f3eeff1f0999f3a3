// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUIContent, GUIRecord). Each frame
// records what OnGUI draws into GUI.drawn; a control answers a press or value that the host or a test gives it. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	// One thing drawn in a frame: kind ("Button", "Label", "Toggle", "Toolbar", "HorizontalSlider", "GUIText", ...),
	// its text (or image name), its rect in screen pixels (GUI coordinates: y down), and the value of a slider,
	// toggle (1/0) or toolbar item (1 when selected).
	public class GUIRecord
	{
		public string kind, text;
		public Rect rect;
		public float value;
		public bool enabled = true;
		public override string ToString() { return kind + " \"" + text + "\" " + value + " (" + rect.x + "," + rect.y + "," + rect.width + "," + rect.height + ")"; }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public static GUIContent none = new GUIContent("");
		public GUIContent() {}
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		// What the GUI shows: the text, else the image's name.
		internal string Shown { get { return text != "" ? text : image != null ? image.name : ""; } }
	}

	public class GUI
	{
		public static List<GUIRecord> drawn = new List<GUIRecord>();
		static List<GUIRecord> frame = new List<GUIRecord>();
		static List<string> pressNext = new List<string>(), pressNow = new List<string>();
		static Dictionary<int, float> valueNext = new Dictionary<int, float>(), valueNow = new Dictionary<int, float>();
		static int sliders;
		static GUISkin current, builtin;
		static Vector2 origin;
		static Stack<Vector2> groups = new Stack<Vector2>();

		public static Color color = Color.white;
		public static bool enabled = true, changed;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin { get { return current != null ? current : builtin ?? (builtin = new GUISkin()); } set { current = value; } }

		// Host/test side: the first clickable control showing text (its text, image name, or the style name of an
		// empty control) answers as clicked in the next frame; Toolbar items are selected likewise.
		public static void Press(string text) { pressNext.Add(text); }
		// The index-th slider drawn in the next frame (counted from 0 in drawing order) returns value.
		public static void SetValue(int sliderIndex, float value) { valueNext[sliderIndex] = value; }
		public static void Reset()
		{
			drawn = new List<GUIRecord>(); frame = new List<GUIRecord>();
			pressNext.Clear(); pressNow.Clear(); valueNext.Clear(); valueNow.Clear();
			current = null; builtin = null;
			Screen.Reset();
			BeginOnGUI();
		}

		internal static void BeginFrame()
		{
			frame = new List<GUIRecord>();
			pressNow = pressNext; pressNext = new List<string>();
			valueNow = valueNext; valueNext = new Dictionary<int, float>();
			sliders = 0;
			BeginOnGUI();
		}

		// The state Unity gives each OnGUI call afresh.
		internal static void BeginOnGUI()
		{
			current = null; matrix = Matrix4x4.identity; enabled = true; changed = false;
			color = Color.white;
			origin = Vector2.zero; groups.Clear(); GUILayout.Clear();
		}

		internal static void EndFrame()
		{
			foreach (GUIElement e in Object.FindObjectsOfType<GUIElement>())
			{
				if (!e.enabled || !e.gameObject.activeInHierarchy) continue;
				Rect r = e.GetScreenRect();
				GUIText t = e as GUIText;
				GUITexture x = e as GUITexture;
				frame.Add(new GUIRecord { kind = t != null ? "GUIText" : "GUITexture", text = t != null ? t.text : x.texture != null ? x.texture.name : "",
					rect = new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height) });
			}
			drawn = frame;
			pressNow.Clear(); valueNow.Clear();
		}

		// A rect in the current group's coordinates, in screen pixels after the matrix.
		internal static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(origin.x + r.x, origin.y + r.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(origin.x + r.x + r.width, origin.y + r.y + r.height, 0));
			return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
		}

		internal static GUIRecord Record(string kind, string text, Rect r, float value = 0)
		{
			GUIRecord rec = new GUIRecord { kind = kind, text = text ?? "", rect = ToScreen(r), value = value, enabled = enabled };
			frame.Add(rec);
			return rec;
		}

		// Whether an enabled control showing c (drawn at r) is clicked this frame: by a press the host gave for its
		// text, or by the left mouse button coming up over it.
		internal static bool Clicked(GUIContent c, GUIStyle s, Rect r)
		{
			if (!enabled) return false;
			string shown = c.Shown;
			int i = pressNow.FindIndex(t => t == shown || (shown == "" && s != null && t == s.name));
			if (i >= 0) { pressNow.RemoveAt(i); return changed = true; }
			if (Input.GetMouseButtonUp(0))
			{
				Rect sr = ToScreen(r);
				Vector3 m = Input.mousePosition;
				float y = Screen.height - m.y;
				if (m.x >= sr.x && m.x < sr.x + sr.width && y >= sr.y && y < sr.y + sr.height) return changed = true;
			}
			return false;
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", content.Shown, position); }

		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", content.Shown, position); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			Record("DrawTexture", image != null ? image.name : "", position);
		}

		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Record("Button", content.Shown, position);
			return Clicked(content, style, position);
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			if (Clicked(content, style, position)) value = !value;
			Record("Toggle", content.Shown, position, value ? 1 : 0);
			return value;
		}

		public static int Toolbar(Rect position, int selected, GUIContent[] contents, GUIStyle style)
		{
			float w = contents.Length > 0 ? position.width / contents.Length : 0;
			Rect[] rs = new Rect[contents.Length];
			for (int i = 0; i < contents.Length; i++)
			{
				rs[i] = new Rect(position.x + i * w, position.y, w, position.height);
				if (Clicked(contents[i], style, rs[i])) selected = i;
			}
			for (int i = 0; i < contents.Length; i++) Record("Toolbar", contents[i].Shown, rs[i], i == selected ? 1 : 0);
			return selected;
		}

		internal static GUIContent[] Contents(string[] texts) { return System.Array.ConvertAll(texts ?? new string[0], t => new GUIContent(t)); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return Slider("HorizontalSlider", position, value, leftValue, rightValue); }

		static float Slider(string kind, Rect position, float value, float a, float b)
		{
			float v;
			if (enabled && valueNow.TryGetValue(sliders, out v)) { value = Mathf.Clamp(v, Mathf.Min(a, b), Mathf.Max(a, b)); changed = true; }
			sliders++;
			Record(kind, "", position, value);
			return value;
		}

		public static void BeginGroup(Rect position) { groups.Push(origin); origin += new Vector2(position.x, position.y); }
		public static void EndGroup() { if (groups.Count > 0) origin = groups.Pop(); }
	}
}
