// Stand-in for the Unity engine (UnityEngine): Camera. Nothing is drawn; the point conversions compute from the camera's
// transform, field of view (or orthographic size), viewport rect and Screen.width/height (screen origin bottom-left). Not the real engine.

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
		public bool orthographic;
		Rect viewRect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get { foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
		}

		/// <summary>Normalized viewport rect on the screen.</summary>
		public Rect rect
		{
			get { return viewRect; }
			set
			{
				float x0 = Mathf.Clamp01(value.x), y0 = Mathf.Clamp01(value.y);
				viewRect = Rect.MinMaxRect(x0, y0, Mathf.Clamp(value.xMax, x0, 1f), Mathf.Clamp(value.yMax, y0, 1f));
			}
		}
		public Rect pixelRect
		{
			get { float w = Screen.width, h = Screen.height; return new Rect(viewRect.x * w, viewRect.y * h, viewRect.width * w, viewRect.height * h); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// Half extents of the view at distance 1 (perspective) or absolute (orthographic).
		Vector2 HalfExtent(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		Quaternion Rot { get { return transform.rotation; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = Quaternion.Inverse(Rot) * (position - transform.position);
			var e = HalfExtent(p.z);
			return new Vector3((p.x / e.x + 1f) * 0.5f, (p.y / e.y + 1f) * 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var e = HalfExtent(position.z);
			var p = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
			return transform.position + Rot * p;
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		/// <summary>From the near plane through the viewport point, away from the camera.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : (origin - transform.position).normalized);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
