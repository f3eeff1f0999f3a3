// Stand-in for the Unity engine (UnityEngine): GUIStyle, GUIStyleState, GUISkin, RectOffset and the GUI text enums.
// Styles hold their settings; sizes are plain estimates from the text length and font size. Not the real engine.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextClipping { Overflow, Clip }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() {}
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset margin = new RectOffset(), padding = new RectOffset();
		public Font font;
		public int fontSize;
		public bool wordWrap;
		public ImagePosition imagePosition;
		public float fixedWidth, fixedHeight;
		/// <summary>
		/// A new style is made on each call, so a change to it does not carry over to the next
		/// call, whereas Unity returns one shared instance.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyle() {}

		// The style of that name in the current skin.
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

		internal int size { get { return fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 13; } }
		/// <summary>
		/// The line height is estimated as 1.2 times the font size and rounded, so 13 gives 15.6
		/// and then 16, whereas Unity takes it from the font's metrics.
		/// </summary>
		public float lineHeight { get { return Mathf.Round(size * 1.2f); } }

		// Width of the longest line at about half the font size per character, plus the image and the padding.
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float w = imagePosition == ImagePosition.ImageOnly ? 0 : longest * size * 0.5f, h = imagePosition == ImagePosition.ImageOnly ? 0 : lines.Length * lineHeight;
			if (content.image != null && imagePosition != ImagePosition.TextOnly)
			{
				if (imagePosition == ImagePosition.ImageAbove) { w = Mathf.Max(w, content.image.width); h += content.image.height; }
				else { w += content.image.width; h = Mathf.Max(h, content.image.height); }
			}
			return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
		}

		public override string ToString() { return name; }
	}

	public class GUISkin : Object
	{
		public GUIStyle box = Style("box", 6, 6, 6, 6), button = Style("button", 6, 6, 3, 3), toggle = Style("toggle", 14, 0, 3, 3),
			label = Style("label", 2, 2, 1, 2), textField = Style("textfield", 3, 3, 3, 3), textArea = Style("textarea", 3, 3, 3, 3),
			window = Style("window", 8, 8, 18, 8), horizontalSlider = Style("horizontalslider", 0, 0, 0, 0), horizontalSliderThumb = Style("horizontalsliderthumb", 0, 0, 0, 0),
			verticalSlider = Style("verticalslider", 0, 0, 0, 0), verticalSliderThumb = Style("verticalsliderthumb", 0, 0, 0, 0),
			horizontalScrollbar = Style("horizontalscrollbar", 0, 0, 0, 0), horizontalScrollbarThumb = Style("horizontalscrollbarthumb", 0, 0, 0, 0),
			horizontalScrollbarLeftButton = Style("horizontalscrollbarleftbutton", 0, 0, 0, 0), horizontalScrollbarRightButton = Style("horizontalscrollbarrightbutton", 0, 0, 0, 0),
			verticalScrollbar = Style("verticalscrollbar", 0, 0, 0, 0), verticalScrollbarThumb = Style("verticalscrollbarthumb", 0, 0, 0, 0),
			verticalScrollbarUpButton = Style("verticalscrollbarupbutton", 0, 0, 0, 0), verticalScrollbarDownButton = Style("verticalscrollbardownbutton", 0, 0, 0, 0),
			scrollView = Style("scrollview", 0, 0, 0, 0);
		public GUIStyle[] customStyles = new GUIStyle[0];

		static GUIStyle Style(string name, int l, int r, int t, int b)
		{
			return new GUIStyle { name = name, padding = new RectOffset(l, r, t, b), margin = new RectOffset(4, 4, 4, 4), wordWrap = name == "label" || name == "box" };
		}

		GUIStyle[] Builtin()
		{
			return new GUIStyle[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb,
				horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton, horizontalScrollbarRightButton,
				verticalScrollbar, verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView };
		}

		// The built-in style or custom style of that name (case ignored), or null.
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in Builtin()) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			if (customStyles != null) foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}

		// As FindStyle; a name the skin lacks gives a plain style of that name (Unity gives its error style).
		public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? new GUIStyle { name = styleName ?? "" }; }
	}
}
