// Stand-in for the Unity engine (UnityEngine): the old screen-space GUI components GUIElement, GUIText, GUITexture,
// and Font. They hold their settings; their screen rect comes from the transform (viewport fractions) and the pixel
// offsets, and GUI.drawn lists the enabled ones each frame. Not the real engine.

namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }

	public class Font : Object
	{
		public Material material;
		public int fontSize;
	}

	public class GUIElement : Behaviour
	{
		// The rect on screen in pixels, y up (like Input.mousePosition).
		public virtual Rect GetScreenRect() { return new Rect(); }
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		Material mat;
		// The assigned material, else the font's, else (as with Unity's built-in font) one of its own.
		public Material material
		{
			get { return mat != null ? mat : font != null && font.material != null ? font.material : (mat = new Material((Shader)null) { name = "Font Material" }); }
			set { mat = value; }
		}
		public int fontSize;
		public TextAnchor anchor;
		public Vector2 pixelOffset;

		// The text's estimated box placed by its anchor at the transform's viewport position plus pixelOffset.
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector2 size = new GUIStyle { font = font, fontSize = fontSize }.CalcSize(new GUIContent(text));
			int col = (int)anchor % 3, row = (int)anchor / 3;
			float x = p.x * Screen.width + pixelOffset.x - col * 0.5f * size.x, y = p.y * Screen.height + pixelOffset.y - size.y + row * 0.5f * size.y;
			return new Rect(x, y, size.x, size.y);
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		// The transform's scale (as a fraction of the screen) centred on its viewport position, plus pixelInset.
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w * 0.5f + pixelInset.x, p.y * Screen.height - h * 0.5f + pixelInset.y, w + pixelInset.width, h + pixelInset.height);
		}
	}
}
