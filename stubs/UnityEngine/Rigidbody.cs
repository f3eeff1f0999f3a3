// Stand-in for the Unity engine (UnityEngine): Rigidbody, moved each fixed step by its velocity, gravity and forces and stopped by solid colliders. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public RigidbodyConstraints constraints;
		Vector3 accel, dv, angAccel, dw;

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float m = mode == ForceMode.Force || mode == ForceMode.Impulse ? Math.Max(mass, 1e-7f) : 1f;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += force / m; else dv += force / m;
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			float i = mode == ForceMode.Force || mode == ForceMode.Impulse ? Inertia() : 1f;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += torque / i; else dw += torque / i;
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		/// <summary>Pushes away from position (lowered by upwardsModifier), fading linearly to nothing at radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 c = worldCenterOfMass; float dist = Vector3.Distance(c, explosionPosition);
			if (explosionRadius > 0 && dist > explosionRadius) return;
			Vector3 dir = c - (explosionPosition - Vector3.up * upwardsModifier);
			AddForce((dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up) * explosionForce * (explosionRadius > 0 ? 1 - dist / explosionRadius : 1), mode);
		}

		List<Collider> Own()
		{
			var mine = new List<Collider>();
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy && ReferenceEquals(c.attachedRigidbody, this) && c.GetShape() != null) mine.Add(c);
			return mine;
		}

		// A scalar inertia from the extents of the body's colliders (a box's mean principal moment).
		float Inertia()
		{
			// Unlike Unity, which uses a per-axis inertia tensor, this stub uses one scalar: mass
			// times the largest squared collider extent times 2/9, with a floor of 0.01. Torque
			// therefore turns the body equally about every axis.
			float k = 0.01f;
			foreach (Collider c in Own()) k = Math.Max(k, c.bounds.extents.sqrMagnitude * 2f / 9f);
			return Math.Max(mass, 1e-7f) * k;
		}

		void Constrain()
		{
			var f = constraints;
			if ((f & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((f & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((f & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			if ((f & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
			if ((f & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
			if ((f & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
		}

		internal void Step(float dt)
		{
			if (isKinematic) { accel = dv = angAccel = dw = Vector3.zero; return; }
			velocity += ((useGravity ? Physics.gravity : Vector3.zero) + accel) * dt + dv;
			angularVelocity += angAccel * dt + dw;
			accel = dv = angAccel = dw = Vector3.zero;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity);
			Constrain();
			Transform t = transform;
			List<Collider> mine = detectCollisions ? Own() : new List<Collider>();
			float size = float.PositiveInfinity, big = 0;
			foreach (Collider c in mine) { Vector3 e = c.bounds.extents; size = Math.Min(size, Math.Min(e.x, Math.Min(e.y, e.z))); big = Math.Max(big, e.magnitude); }
			var solids = Physics.Solids(mine, (velocity.magnitude + angularVelocity.magnitude * big) * dt + 0.1f);
			int n = solids.Count == 0 ? 1 : Mathf.Clamp(Mathf.CeilToInt(velocity.magnitude * dt / Math.Max(0.01f, size * 0.5f)), 1, 20);
			for (int s = 0; s < n; s++) {
				t.position += velocity * (dt / n);
				float w = angularVelocity.magnitude;
				if (w > 1e-6f) t.rotation = Quaternion.AngleAxis(w * Mathf.Rad2Deg * dt / n, angularVelocity) * t.rotation;
				for (int iter = 0; iter < 4 && Resolve(mine, solids); iter++) { }
			}
			Constrain();
		}

		// Pushes the body out of each solid it overlaps and takes the velocity into it, with some friction.
		bool Resolve(List<Collider> mine, List<KeyValuePair<Collider, Shape>> solids)
		{
			bool moved = false;
			foreach (Collider m in mine) {
				Shape ms = m.GetShape();
				foreach (var o in solids) {
					Vector3 n, p;
					if (!ms.Near(o.Value, 0) || !Physics.MayTouch(m, o.Key)) continue;
					float depth = Shape.Contact(ms, o.Value, out n, out p);
					if (depth <= 0) continue;
					transform.position += n * depth; ms = m.GetShape(); moved = true;
					Vector3 rel = velocity - Physics.VelocityOf(o.Key); float vn = Vector3.Dot(rel, n);
					if (vn >= 0) continue;
					var key = new Physics.Pair(m, o.Key);
					if (!Physics.impacts.ContainsKey(key)) Physics.impacts[key] = new KeyValuePair<Collider, Vector3>(m, rel);
					// Unlike Unity, which takes friction and bounce from the colliders' physic
					// materials, this stub removes all velocity into the contact, so bodies never
					// bounce. It cuts sliding speed by at most 0.6 times the approach speed and
					// damps spin by a fixed factor of 0.9.
					Vector3 vt = rel - n * vn; float drop = -vn * 0.6f;
					velocity -= n * vn + (vt.magnitude <= drop ? vt : vt.normalized * drop);
					angularVelocity *= 0.9f;
				}
			}
			return moved;
		}
	}
}
