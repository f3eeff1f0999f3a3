// Stand-in for the Unity engine (UnityEngine): CharacterController (an upright capsule moved by Move, sliding along and stopped by solid colliders) and ControllerColliderHit. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
	}

	public class CharacterController : Collider
	{
		public float height = 2f, radius = 0.5f, slopeLimit = 45f, stepOffset = 0.3f;
		public Vector3 center = Vector3.zero;
		/// <summary>Whether rigidbodies and other controllers collide with this one; its own moves always collide.</summary>
		public bool detectCollisions = true;
		public CollisionFlags collisionFlags { get; private set; }
		public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }
		public Vector3 velocity { get; private set; }
		bool stood;

		internal override bool DetectsCollisions() { return detectCollisions; }
		internal override void Key(out Vector3 a, out Vector3 b) { a = center; b = new Vector3(radius, height, 0); }
		internal override Shape Make(Transform t)
		{
			Vector3 s = t.lossyScale, c = t.TransformPoint(center);
			float r = radius * MaxAbs(s.x, s.z);
			Vector3 half = Vector3.up * Math.Max(0, height * Math.Abs(s.y) * 0.5f - r);
			return Shape.Capsule(c - half, c + half, r);
		}

		/// <summary>Moves by motion, pushing out of what it runs into; the flags tell where it touched, and the
		/// object's scripts get OnControllerColliderHit for each collider. On the ground it goes up by stepOffset,
		/// across, then down again, so it climbs steps up to that height.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
			Transform t = transform; Vector3 start = t.position, side = new Vector3(motion.x, 0, motion.z);
			float lift = isGrounded && motion.y <= 0 && side.sqrMagnitude > 1e-10f ? stepOffset : 0;
			collisionFlags = CollisionFlags.None;
			var solids = Physics.Solids(new List<Collider> { this }, motion.magnitude + lift + 0.1f);
			var hits = new List<ControllerColliderHit>();
			if (lift > 0) {
				Sweep(solids, Vector3.up * lift, hits);
				Sweep(solids, side, hits);
				stood = false;
				Sweep(solids, Vector3.up * (motion.y - lift), hits);
				// Not landed on ground it can stand on (too steep, or nothing): the plain move instead.
				if (!stood) { t.position = start; collisionFlags = CollisionFlags.None; hits.Clear(); lift = 0; }
			}
			if (lift == 0) Sweep(solids, motion, hits);
			velocity = Time.deltaTime > 0 ? (t.position - start) / Time.deltaTime : Vector3.zero;
			foreach (ControllerColliderHit h in hits) if (h.collider != null) SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
			return collisionFlags;
		}

		// Moves in steps of at most half the radius, resolving after each. Going straight down it is pushed
		// straight up out of ground it can stand on, so it does not slide off slopes and edges by itself;
		// otherwise a slope steeper than slopeLimit stops it like a wall.
		void Sweep(List<KeyValuePair<Collider, Shape>> solids, Vector3 motion, List<ControllerColliderHit> hits)
		{
			int n = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / Math.Max(0.01f, GetShape().r * 0.5f)), 1, 500);
			for (int i = 0; i < n; i++) {
				transform.position += motion / n;
				for (int iter = 0; iter < 4 && Resolve(solids, motion, hits); iter++) { }
			}
		}

		bool Resolve(List<KeyValuePair<Collider, Shape>> solids, Vector3 motion, List<ControllerColliderHit> hits)
		{
			bool moved = false, down = motion.y < 0 && motion.x == 0 && motion.z == 0; Shape me = GetShape();
			float walkable = Mathf.Cos(slopeLimit * Mathf.Deg2Rad);
			foreach (var o in solids) {
				Vector3 n, p;
				if (!me.Near(o.Value, 0.002f)) continue;
				float depth = Shape.Contact(me, o.Value, out n, out p);
				if (depth < -0.001f || depth <= 0 && Vector3.Dot(motion, n) >= 0) continue;
				collisionFlags |= n.y > 0.1f ? CollisionFlags.Below : n.y < -0.1f ? CollisionFlags.Above : CollisionFlags.Sides;
				stood |= down && n.y >= walkable;
				if (!hits.Exists(h => ReferenceEquals(h.collider, o.Key)))
					hits.Add(new ControllerColliderHit { collider = o.Key, normal = n, moveDirection = motion.normalized });
				if (depth <= 0) continue;
				Vector3 flat = new Vector3(n.x, 0, n.z);
				if (down && n.y >= walkable) transform.position += Vector3.up * (depth / n.y);
				else if (!down && n.y > 0 && n.y < walkable && flat.sqrMagnitude > 1e-6f) transform.position += flat * (depth / flat.sqrMagnitude);
				else transform.position += n * depth;
				me = GetShape(); moved = true;
			}
			return moved;
		}
	}
}
