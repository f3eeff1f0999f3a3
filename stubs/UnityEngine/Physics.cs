// Stand-in for the Unity engine (UnityEngine): Physics (queries, contacts, the fixed step), RaycastHit, Collision, ContactPoint, ForceMode and the other physics enums, and the shape geometry behind them. Not the real engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

	public struct RaycastHit
	{
		internal Collider col;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return col; } }
		/// <summary>
		/// This stub always gives the collider's own transform, while Unity gives the attached
		/// rigidbody's transform when there is one, so the two differ for a collider on a child of
		/// the rigidbody's object.
		/// </summary>
		public Transform transform { get { return col != null ? col.transform : null; } }
		public Rigidbody rigidbody { get { return col != null ? col.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
	}

	/// <summary>A contact as seen from the receiver: collider, rigidbody etc. are the other side's.</summary>
	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// This stub gives the other collider's transform, whereas Unity gives the other side's
		/// rigidbody transform when it has a rigidbody and falls back to the collider's only when
		/// it has none.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public ContactPoint[] contacts { get; internal set; }
	}

	/// <summary>A collider's shape in world space: a box (center c, unit axes ax, half extents e) or a capsule
	/// (segment a-b, radius r; a sphere when a == b), with its world AABB.</summary>
	internal sealed class Shape
	{
		public bool box;
		public Vector3 c, a, b, min, max;
		public Vector3[] ax;
		public float[] e;
		public float r;

		public static Shape Box(Vector3 c, Quaternion q, Vector3 half)
		{
			var s = new Shape { box = true, c = c, ax = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward }, e = new[] { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) } };
			Vector3 ext = Vector3.zero;
			for (int i = 0; i < 3; i++) ext += new Vector3(Math.Abs(s.ax[i].x), Math.Abs(s.ax[i].y), Math.Abs(s.ax[i].z)) * s.e[i];
			s.min = c - ext; s.max = c + ext;
			return s;
		}
		public static Shape Capsule(Vector3 a, Vector3 b, float r)
		{
			var rr = new Vector3(r, r, r);
			return new Shape { c = (a + b) * 0.5f, a = a, b = b, r = r, min = Vector3.Min(a, b) - rr, max = Vector3.Max(a, b) + rr };
		}

		public bool Near(Shape o, float margin)
		{
			return min.x <= o.max.x + margin && max.x >= o.min.x - margin && min.y <= o.max.y + margin && max.y >= o.min.y - margin && min.z <= o.max.z + margin && max.z >= o.min.z - margin;
		}

		public Vector3 ClampBox(Vector3 p)
		{
			Vector3 d = p - c, q = c;
			for (int i = 0; i < 3; i++) q += ax[i] * Mathf.Clamp(Vector3.Dot(d, ax[i]), -e[i], e[i]);
			return q;
		}

		public Vector3 OnSegment(Vector3 p)
		{
			Vector3 ab = b - a; float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// Minimum of a convex function on [0,1].
		static float Ternary(Func<float, float> f)
		{
			float lo = 0, hi = 1;
			for (int i = 0; i < 40; i++) {
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				if (f(m1) <= f(m2)) hi = m2; else lo = m1;
			}
			return (lo + hi) * 0.5f;
		}

		/// <summary>Depth of overlap of p with q (negative: apart by about that much); n pushes p out of q.</summary>
		public static float Contact(Shape p, Shape q, out Vector3 n, out Vector3 point)
		{
			if (p.box && q.box) return BoxBox(p, q, out n, out point);
			if (p.box) { float d = Contact(q, p, out n, out point); n = -n; return d; }
			Vector3 pa = p.a, pab = p.b - p.a;
			if (!q.box) {
				float t = pab.sqrMagnitude < 1e-12f ? 0 : Ternary(x => (pa + pab * x - q.OnSegment(pa + pab * x)).sqrMagnitude);
				Vector3 P = pa + pab * t, Q = q.OnSegment(P), d = P - Q; float m = d.magnitude;
				n = m > 1e-6f ? d / m : Fallback(p.c - q.c);
				point = Q + n * q.r;
				return p.r + q.r - m;
			}
			float tb = pab.sqrMagnitude < 1e-12f ? 0 : Ternary(x => (pa + pab * x - q.ClampBox(pa + pab * x)).sqrMagnitude);
			Vector3 Pb = pa + pab * tb, Qb = q.ClampBox(Pb), db = Pb - Qb; float mb = db.magnitude;
			if (mb > 1e-6f) { n = db / mb; point = Qb; return p.r - mb; }
			// The core of p lies inside the box: push out through the nearest face of the deepest point.
			float best = float.NegativeInfinity; n = Vector3.up; point = Pb;
			foreach (Vector3 P in new[] { Pb, p.a, p.b }) {
				Vector3 rel = P - q.c; int k = -1; float pen = float.PositiveInfinity;
				for (int i = 0; i < 3 && pen >= 0; i++) {
					float pi = q.e[i] - Math.Abs(Vector3.Dot(rel, q.ax[i]));
					if (pi < pen) { pen = pi; k = i; }
				}
				if (pen < 0 || pen + p.r <= best) continue;
				best = pen + p.r; n = q.ax[k] * (Vector3.Dot(rel, q.ax[k]) >= 0 ? 1 : -1); point = P + n * pen;
			}
			return best == float.NegativeInfinity ? p.r : best;
		}

		static Vector3 Fallback(Vector3 d) { return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up; }

		// Separating axis test; the axis of least overlap gives the normal.
		static float BoxBox(Shape p, Shape q, out Vector3 n, out Vector3 point)
		{
			var axes = new List<Vector3>(15);
			axes.AddRange(p.ax); axes.AddRange(q.ax);
			for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) {
				Vector3 x = Vector3.Cross(p.ax[i], q.ax[j]);
				if (x.sqrMagnitude > 1e-6f) axes.Add(x.normalized);
			}
			Vector3 d = p.c - q.c; float best = float.PositiveInfinity; n = Vector3.up;
			foreach (Vector3 L in axes) {
				float rp = 0, rq = 0;
				for (int i = 0; i < 3; i++) { rp += p.e[i] * Math.Abs(Vector3.Dot(p.ax[i], L)); rq += q.e[i] * Math.Abs(Vector3.Dot(q.ax[i], L)); }
				float dl = Vector3.Dot(d, L), o = rp + rq - Math.Abs(dl);
				if (o < best - 1e-6f) { best = o; n = dl >= 0 ? L : -L; }
			}
			point = q.ClampBox(p.ClampBox(q.c));
			return best;
		}

		/// <summary>Entry distance of a ray (unit direction) into the shape; none when it starts inside.</summary>
		public bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = 0; n = Vector3.zero;
			if (box) {
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity; Vector3 rel = o - c;
				for (int i = 0; i < 3; i++) {
					float ro = Vector3.Dot(rel, ax[i]), f = Vector3.Dot(d, ax[i]);
					if (Math.Abs(f) < 1e-9f) { if (Math.Abs(ro) > e[i]) return false; continue; }
					float ta = (-e[i] - ro) / f, tb = (e[i] - ro) / f; Vector3 na = -ax[i];
					if (ta > tb) { float x = ta; ta = tb; tb = x; na = ax[i]; }
					if (ta > t0) { t0 = ta; n = na; }
					t1 = Math.Min(t1, tb);
					if (t0 > t1) return false;
				}
				t = t0;
				return t0 > 1e-4f;
			}
			// An origin on the surface (a controller's own feet) counts as inside, as Unity reports no hit there (boxes alike).
			if ((o - OnSegment(o)).sqrMagnitude < (r + 1e-4f) * (r + 1e-4f)) return false;
			bool hit = false; t = float.PositiveInfinity;
			foreach (Vector3 s in a == b ? new[] { a } : new[] { a, b }) {
				Vector3 m = o - s; float bb = Vector3.Dot(m, d), disc = bb * bb - (m.sqrMagnitude - r * r);
				if (disc < 0) continue;
				float x = -bb - (float)Math.Sqrt(disc);
				if (x >= 0 && x < t) { t = x; n = (o + d * x - s) / r; hit = true; }
			}
			Vector3 ab = b - a; float len = ab.magnitude;
			if (len > 1e-6f) {
				Vector3 u = ab / len, mm = o - a, dp = d - u * Vector3.Dot(d, u), mp = mm - u * Vector3.Dot(mm, u);
				float A = dp.sqrMagnitude, B = 2 * Vector3.Dot(mp, dp), C = mp.sqrMagnitude - r * r, disc = B * B - 4 * A * C;
				if (A > 1e-12f && disc >= 0) {
					float x = (-B - (float)Math.Sqrt(disc)) / (2 * A), s = Vector3.Dot(mm + d * x, u);
					if (x >= 0 && x < t && s >= 0 && s <= len) { t = x; n = (mm + d * x - u * s) / r; hit = true; }
				}
			}
			return hit;
		}
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static Dictionary<Pair, Collision[]> collisions = new Dictionary<Pair, Collision[]>();
		static Dictionary<Pair, bool> triggers = new Dictionary<Pair, bool>();
		/// <summary>Velocity of a mover's collider (key) relative to what it struck (value's key) in this step, before the contact took it:
		/// the relativeVelocity of a contact that begins in this step (one that goes on from the last step reports the velocity after it).</summary>
		internal static readonly Dictionary<Pair, KeyValuePair<Collider, Vector3>> impacts = new Dictionary<Pair, KeyValuePair<Collider, Vector3>>();

		/// <summary>Forgets contacts, ignored pairs and layer settings (for Engine.Reset).</summary>
		internal static void Reset()
		{
			ignored.Clear(); Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
			triggers.Clear(); collisions.Clear(); gravity = new Vector3(0, -9.81f, 0);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) ignored.Add(new Pair(collider1, collider2)); else ignored.Remove(new Pair(collider1, collider2));
		}

		/// <summary>Whether two colliders may touch at all (IgnoreCollision, the layer matrix, one rigidbody; a controller
		/// and the colliders on its object and children, which move with it).</summary>
		internal static bool MayTouch(Collider x, Collider y)
		{
			if (ReferenceEquals(x, y) || ignored.Contains(new Pair(x, y)) || ignoredLayers[x.gameObject.layer, y.gameObject.layer]) return false;
			if (x is CharacterController && y.transform.IsChildOf(x.transform) || y is CharacterController && x.transform.IsChildOf(y.transform)) return false;
			Rigidbody rx = x.attachedRigidbody, ry = y.attachedRigidbody;
			return rx == null || !ReferenceEquals(rx, ry);
		}

		/// <summary>Enabled colliders (wheels aside) on active scene objects, in order of creation.</summary>
		internal static List<Collider> Live()
		{
			var list = new List<Collider>();
			Collider.all.RemoveAll(c => c.destroyed);
			foreach (Collider c in Collider.all) if (c.enabled && c.go != null && !c.go.isPrefab && c.go.activeInHierarchy && !(c is WheelCollider)) list.Add(c);
			return list;
		}

		/// <summary>Solid colliders within reach of a mover (a controller or a rigidbody's colliders) that may touch one of them.</summary>
		internal static List<KeyValuePair<Collider, Shape>> Solids(List<Collider> mine, float reach)
		{
			var list = new List<KeyValuePair<Collider, Shape>>();
			if (mine.Count == 0) return list;
			var near = new List<Shape>(); foreach (Collider m in mine) near.Add(m.GetShape());
			foreach (Collider c in Live()) {
				Shape s = c.isTrigger ? null : c.GetShape();
				if (s == null || !near.Exists(n => n.Near(s, reach)) || !c.DetectsCollisions() || !mine.Exists(m => MayTouch(m, c))) continue;
				list.Add(new KeyValuePair<Collider, Shape>(c, s));
			}
			return list;
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit, List<RaycastHit> all, Rigidbody skip)
		{
			hit = new RaycastHit(); float best = float.PositiveInfinity;
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			foreach (Collider c in Live()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || skip != null && ReferenceEquals(c.attachedRigidbody, skip)) continue;
				Shape s = c.GetShape(); float t; Vector3 n;
				if (s == null || !s.Ray(origin, d, out t, out n) || t > maxDistance) continue;
				var h = new RaycastHit { col = c, point = origin + d * t, normal = n, distance = t };
				if (all != null) all.Add(h);
				if (t < best) { best = t; hit = h; }
			}
			if (all != null) all.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hit.col != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h; return Cast(origin, direction, maxDistance, layerMask, out h, null, null);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, out hitInfo, null, null);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo, null, null); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return Raycast(start, end - start, (end - start).magnitude, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider>(); Shape ball = Shape.Capsule(position, position, radius); Vector3 n, p;
			foreach (Collider c in Live()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Shape s = c.GetShape();
				if (s != null && s.Near(ball, 0) && Shape.Contact(ball, s, out n, out p) >= 0) found.Add(c);
			}
			return found.ToArray();
		}

		/// <summary>Receivers of a collider's messages: its object, and its rigidbody's object when that is another.</summary>
		static void Send(Collider c, string message, object arg)
		{
			if ((object)c == null || c.gameObject == null || !c.gameObject.activeInHierarchy) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		internal static Vector3 VelocityOf(Collider c)
		{
			if (c is CharacterController cc) return cc.velocity;
			Rigidbody rb = c.attachedRigidbody;
			return rb != null ? rb.velocity : Vector3.zero;
		}

		/// <summary>One fixed step: wheels, rigidbodies, then trigger and collision messages.</summary>
		internal static void Simulate(float dt)
		{
			if (dt <= 0) return;
			impacts.Clear();
			ignored.RemoveWhere(p => p.a == null || p.b == null);
			foreach (WheelCollider w in Object.FindObjectsOfType(typeof(WheelCollider))) if (w.enabled) w.Step(dt);
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody))) rb.Step(dt);

			// Movers (controllers and rigidbodies' colliders) first: every pair with a mover in it is looked at once.
			var live = new List<Collider>(); var still = new List<Collider>();
			foreach (Collider c in Live()) (c is CharacterController || c.attachedRigidbody != null ? live : still).Add(c);
			int movers = live.Count;
			live.AddRange(still);
			var shapes = new Shape[live.Count];
			for (int i = 0; i < live.Count; i++) shapes[i] = live[i].GetShape();
			var nowTriggers = new Dictionary<Pair, bool>(); var nowCollisions = new Dictionary<Pair, Collision[]>();
			for (int i = 0; i < movers; i++) {
				if (shapes[i] == null) continue;
				for (int j = i + 1; j < live.Count; j++) {
					if (shapes[j] == null || !shapes[i].Near(shapes[j], 0.01f)) continue;
					Collider x = live[i], y = live[j];
					if (!MayTouch(x, y)) continue;
					Rigidbody rx = x.attachedRigidbody, ry = y.attachedRigidbody;
					if (rx != null && !rx.detectCollisions || ry != null && !ry.detectCollisions) continue;
					Vector3 n, p; float depth = Shape.Contact(shapes[i], shapes[j], out n, out p);
					if (x.isTrigger || y.isTrigger) {
						if (depth > 0) nowTriggers[new Pair(x, y)] = true;
						continue;
					}
					if (depth < -0.01f || !(rx != null && !rx.isKinematic || ry != null && !ry.isKinematic) || !x.DetectsCollisions() || !y.DetectsCollisions()) continue;
					KeyValuePair<Collider, Vector3> im; Vector3 rel = VelocityOf(x) - VelocityOf(y);
					if (!collisions.ContainsKey(new Pair(x, y)) && impacts.TryGetValue(new Pair(x, y), out im)) rel = ReferenceEquals(im.Key, x) ? im.Value : -im.Value;
					// Each Collision here carries exactly one contact point, the one Shape.Contact
					// found, while Unity can report several for one pair, such as the corners of a
					// box resting on a floor.
					nowCollisions[new Pair(x, y)] = new[] {
						new Collision { collider = y, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = x } } },
						new Collision { collider = x, relativeVelocity = -rel, contacts = new[] { new ContactPoint { point = p, normal = -n, thisCollider = y } } } };
				}
			}
			var oldTriggers = triggers; var oldCollisions = collisions;
			triggers = nowTriggers; collisions = nowCollisions;
			foreach (Pair k in nowTriggers.Keys) {
				string m = oldTriggers.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(k.a, m, k.b); Send(k.b, m, k.a);
			}
			foreach (Pair k in oldTriggers.Keys) if (!nowTriggers.ContainsKey(k)) { Send(k.a, "OnTriggerExit", k.b); Send(k.b, "OnTriggerExit", k.a); }
			foreach (var kv in nowCollisions) {
				string m = oldCollisions.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter";
				Send(kv.Key.a, m, kv.Value[0]); Send(kv.Key.b, m, kv.Value[1]);
			}
			foreach (var kv in oldCollisions) if (!nowCollisions.ContainsKey(kv.Key)) { Send(kv.Key.a, "OnCollisionExit", kv.Value[0]); Send(kv.Key.b, "OnCollisionExit", kv.Value[1]); }
		}
	}
}
