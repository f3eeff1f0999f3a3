// Stand-in for the Unity engine (UnityEngine): GUILayout and GUILayoutOption. Controls are placed plainly by a
// running cursor in nested horizontal/vertical groups, areas and scroll views, then drawn through GUI. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Type { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }
		internal Type type;
		internal float value;
		internal GUILayoutOption(Type type, float value) { this.type = type; this.value = value; }
	}

	public class GUILayout
	{
		// A group lays out its children along one axis from (x, y); used is the length taken along that axis,
		// cross the largest size across it. An area or scroll view also moves GUI's origin.
		class Group { public float x, y, w, h, used, cross, fixedH; public bool horizontal, area, scroll; }
		static List<Group> stack = new List<Group>();
		/// <summary>
		/// Every control is followed by a fixed 4 pixels, whatever its style's margin says, whereas
		/// Unity spaces layout controls by their styles' margins.
		/// </summary>
		const float spacing = 4;

		static Group Top
		{
			get
			{
				if (stack.Count == 0) stack.Add(new Group { w = Screen.width, h = Screen.height });
				return stack[stack.Count - 1];
			}
		}

		internal static void Clear() { stack.Clear(); }

		static float Opt(GUILayoutOption[] options, GUILayoutOption.Type t, float def)
		{
			if (options != null) foreach (GUILayoutOption o in options) if (o != null && o.type == t) def = o.value;
			return def;
		}

		// Takes the next rect of content size (w, h) in the current group, as the options and the style say.
		static Rect Next(float w, float h, GUIStyle style, GUILayoutOption[] options, bool stretch)
		{
			Group g = Top;
			if (style != null && style.fixedWidth > 0) { w = style.fixedWidth; stretch = false; }
			if (style != null && style.fixedHeight > 0) h = style.fixedHeight;
			stretch = Opt(options, GUILayoutOption.Type.ExpandWidth, stretch ? 1 : 0) != 0;
			float fixedW = Opt(options, GUILayoutOption.Type.Width, -1);
			if (fixedW >= 0) { w = fixedW; stretch = false; }
			if (stretch && !g.horizontal) w = Mathf.Max(w, g.w);
			w = Mathf.Clamp(w, Opt(options, GUILayoutOption.Type.MinWidth, 0), Opt(options, GUILayoutOption.Type.MaxWidth, float.MaxValue));
			h = Opt(options, GUILayoutOption.Type.Height, h);
			h = Mathf.Clamp(h, Opt(options, GUILayoutOption.Type.MinHeight, 0), Opt(options, GUILayoutOption.Type.MaxHeight, float.MaxValue));
			Rect r = g.horizontal ? new Rect(g.x + g.used, g.y, w, h) : new Rect(g.x, g.y + g.used, w, h);
			Advance(g, w, h);
			return r;
		}

		static void Advance(Group g, float w, float h)
		{
			if (g.horizontal) { g.used += w + spacing; g.cross = Mathf.Max(g.cross, h); }
			else { g.used += h + spacing; g.cross = Mathf.Max(g.cross, w); }
		}

		static Rect Next(GUIContent c, GUIStyle style, GUILayoutOption[] options, bool stretch)
		{
			Vector2 size = (style ?? GUIStyle.none).CalcSize(c);
			return Next(size.x, size.y, style, options, stretch);
		}

		static void Begin(bool horizontal, GUIStyle style, GUILayoutOption[] options)
		{
			Group g = Top;
			float w = Opt(options, GUILayoutOption.Type.Width, g.horizontal ? Mathf.Max(0, g.w - g.used) : g.w);
			Group c = new Group { horizontal = horizontal, w = w, h = Opt(options, GUILayoutOption.Type.Height, g.h),
				x = g.horizontal ? g.x + g.used : g.x, y = g.horizontal ? g.y : g.y + g.used };
			if (style != null) { c.x += style.padding.left; c.y += style.padding.top; c.w -= style.padding.horizontal; }
			stack.Add(c);
		}

		static Group End()
		{
			// An End with no open group is ignored here and returns null, whereas Unity reports an
			// error for unbalanced layout groups.
			if (stack.Count < 2) return null;
			Group c = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			float w = c.horizontal ? c.used : c.cross, h = c.horizontal ? c.cross : c.used;
			if (c.scroll) { w = c.w; h = c.fixedH > 0 ? c.fixedH : h; GUI.EndGroup(); }
			if (!c.area) Advance(Top, w, h);
			return c;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, null, options); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { Begin(true, style, options); }
		public static void EndHorizontal() { End(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, null, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { Begin(false, style, options); }
		public static void EndVertical() { End(); }

		public static void BeginArea(Rect screenRect) { BeginArea(screenRect, GUIContent.none, GUIStyle.none); }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { BeginArea(screenRect, new GUIContent(text), style); }
		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
		{
			if (content.Shown != "") GUI.Record("Area", content.Shown, screenRect);
			_ = Top;
			GUI.BeginGroup(screenRect);
			RectOffset p = style != null ? style.padding : new RectOffset();
			stack.Add(new Group { area = true, x = p.left, y = p.top, w = screenRect.width - p.horizontal, h = screenRect.height - p.vertical });
		}
		public static void EndArea()
		{
			while (stack.Count > 1 && !stack[stack.Count - 1].area) End();
			if (End() != null) GUI.EndGroup();
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return BeginScrollView(scrollPosition, GUIStyle.none, options); }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			Group g = Top;
			float w = Opt(options, GUILayoutOption.Type.Width, 0);
			if (w <= 0) w = g.horizontal ? Mathf.Max(0, g.w - g.used) : g.w;
			// The content is only shifted by the scroll position, with no clipping, scrollbars or
			// input, whereas Unity clips it to the view and draws scrollbars.
			GUI.BeginGroup(new Rect((g.horizontal ? g.x + g.used : g.x) - scrollPosition.x, (g.horizontal ? g.y : g.y + g.used) - scrollPosition.y, 0, 0));
			stack.Add(new Group { scroll = true, w = w, h = float.MaxValue, fixedH = Opt(options, GUILayoutOption.Type.Height, 0) });
			// The position comes back unchanged, because nothing here scrolls, whereas Unity
			// returns the position after the user scrolls.
			return scrollPosition;
		}
		public static void EndScrollView() { if (stack.Count > 1 && stack[stack.Count - 1].scroll) End(); }

		public static void Space(float pixels) { Group g = Top; g.used += pixels; }
		/// <summary>
		/// Does nothing, so it neither takes up leftover room nor pushes later controls along,
		/// whereas Unity's flexible space fills the spare space in its group.
		/// </summary>
		public static void FlexibleSpace() {}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.Height, height); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Type.ExpandWidth, expand ? 1 : 0); }

		public static void Label(string text, params GUILayoutOption[] options) { Label(new GUIContent(text), GUI.skin.label, options); }
		public static void Label(Texture image, params GUILayoutOption[] options) { Label(new GUIContent(image), GUI.skin.label, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Next(content, style, options, true), content, style); }

		public static void Box(string text, params GUILayoutOption[] options) { Box(new GUIContent(text), GUI.skin.box, options); }
		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Next(content, style, options, true), content, style); }

		public static bool Button(string text, params GUILayoutOption[] options) { return Button(new GUIContent(text), GUI.skin.button, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(text), style, options); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(image), style, options); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Next(content, style, options, true), content, style); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), GUI.skin.toggle, options); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(Next(content, style, options, true), value, content, style); }

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return Toolbar(selected, GUI.Contents(texts), GUI.skin.button, options); }
		public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options)
		{
			float w = 0, h = 0;
			foreach (GUIContent c in contents) { Vector2 s = style.CalcSize(c); w = Mathf.Max(w, s.x); h = Mathf.Max(h, s.y); }
			return GUI.Toolbar(Next(w * contents.Length, h, style, options, true), selected, contents, style);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.HorizontalSlider(Next(100, 12, GUI.skin.horizontalSlider, options, true), value, leftValue, rightValue);
		}
	}
}
