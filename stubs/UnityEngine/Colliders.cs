// Stand-in for the Unity engine (UnityEngine): Collider and its kinds (box, sphere, capsule, mesh as its bounds box, wheel) as shapes in world space. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>Every collider made (scene, clone or asset); Physics.Live filters it.</summary>
		internal static readonly List<Collider> all = new List<Collider>();
		Shape cached;
		Vector3 kPos, kScale, kA, kB;
		Quaternion kRot;

		public Collider() { all.Add(this); }

		/// <summary>The shape in world space following the transform (null for a collider without one), remade when the transform or the settings changed.</summary>
		internal Shape GetShape()
		{
			Transform t = transform; Vector3 p = t.position, s = t.lossyScale, a, b; Quaternion r = t.rotation;
			Key(out a, out b);
			if (cached == null || !Same(p, kPos) || !Same(s, kScale) || !Same(a, kA) || !Same(b, kB) || r.x != kRot.x || r.y != kRot.y || r.z != kRot.z || r.w != kRot.w) {
				cached = Make(t); kPos = p; kScale = s; kA = a; kB = b; kRot = r;
			}
			return cached;
		}
		static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		internal virtual void Key(out Vector3 a, out Vector3 b) { a = b = Vector3.zero; }
		internal virtual Shape Make(Transform t) { return null; }
		internal virtual bool DetectsCollisions() { Rigidbody rb = attachedRigidbody; return rb == null || rb.detectCollisions; }

		public Rigidbody attachedRigidbody
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
				return null;
			}
		}

		public Bounds bounds
		{
			get {
				// This stub checks neither the enabled field nor whether the object is active, so
				// a disabled collider still reports its shape's box, while Unity gives empty
				// bounds for a disabled collider or an inactive object.
				Shape s = GetShape();
				if (s == null) return new Bounds(transform.position, Vector3.zero);
				var b = new Bounds(); b.SetMinMax(s.min, s.max); return b;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override void Key(out Vector3 a, out Vector3 b) { a = center; b = size; }
		internal override Shape Make(Transform t) { return Shape.Box(t.TransformPoint(center), t.rotation, Vector3.Scale(size, t.lossyScale) * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override void Key(out Vector3 a, out Vector3 b) { a = center; b = new Vector3(radius, 0, 0); }
		internal override Shape Make(Transform t)
		{
			Vector3 s = t.lossyScale, c = t.TransformPoint(center);
			return Shape.Capsule(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;
		/// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z.</summary>
		public int direction = 1;
		internal override void Key(out Vector3 a, out Vector3 b) { a = center; b = new Vector3(radius, height, direction); }
		internal override Shape Make(Transform t)
		{
			Vector3 s = t.lossyScale, c = t.TransformPoint(center);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float along = Math.Abs(s[direction]), r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			Vector3 half = t.rotation * axis * Math.Max(0, height * along * 0.5f - r);
			return Shape.Capsule(c - half, c + half, r);
		}
	}

	public struct JointSpring { public float spring, damper; }
	/// <summary>
	/// Only stiffness is kept, and it just scales the force, unlike Unity's WheelFrictionCurve,
	/// which also has extremum and asymptote slip and value that shape the grip.
	/// </summary>
	public struct WheelFrictionCurve { public float stiffness; }
	public struct WheelHit
	{
		public Vector3 point, normal;
		public float force;
		public Collider collider;
	}

	/// <summary>A ray suspension along the object's down axis: springs, drives, brakes and grips its rigidbody where it meets ground.</summary>
	public class WheelCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, suspensionDistance = 0.3f, mass = 1f, motorTorque, brakeTorque, steerAngle;
		public JointSpring suspensionSpring = new JointSpring { spring = 35000, damper = 4500 };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 }, sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
		float turn;
		bool grounded;
		WheelHit ground;

		public float rpm { get { return turn; } }
		public bool GetGroundHit(out WheelHit hit) { hit = ground; return grounded; }

		internal void Step(float dt)
		{
			Transform t = transform; Rigidbody rb = attachedRigidbody;
			Vector3 up = t.up, o = t.TransformPoint(center); float reach = suspensionDistance + radius;
			RaycastHit h;
			grounded = Physics.Cast(o, -up, reach, Physics.DefaultRaycastLayers, out h, null, rb);
			Vector3 fwd = Quaternion.AngleAxis(steerAngle, up) * t.forward, side = Vector3.Cross(up, fwd);
			ground = new WheelHit { point = h.point, normal = h.normal, collider = h.collider };
			if (rb == null || rb.isKinematic) return;
			Vector3 v = rb.GetPointVelocity(o);
			float vf = Vector3.Dot(v, fwd), vs = Vector3.Dot(v, side);
			// Off the ground, rpm here only winds down by brakeTorque times dt. motorTorque never
			// spins the wheel up, as it does in Unity.
			if (!grounded) { turn = Mathf.MoveTowards(turn, 0, brakeTorque * dt); return; }
			turn = vf / (2 * Mathf.PI * radius) * 60f;
			float share = rb.mass / Math.Max(1, rb.GetComponentsInChildren<WheelCollider>().Length);
			float load = Math.Max(0, suspensionSpring.spring * (reach - h.distance) - suspensionSpring.damper * Vector3.Dot(v, up));
			// A tyre grips by the load on it: drive and brake together, and the side force, stay within it.
			float grip = load;
			float drive = motorTorque / radius;
			float brake = -Math.Sign(vf) * Math.Min(brakeTorque / radius, Math.Abs(vf) * share / dt);
			float along = Mathf.Clamp(drive + brake, -grip, grip) * forwardFriction.stiffness;
			float lateral = Mathf.Clamp(-vs * share / dt, -grip, grip) * sidewaysFriction.stiffness;
			ground.force = load;
			rb.AddForceAtPosition(up * load + fwd * along + side * lateral, o);
		}
	}
}
