// Stand-in for the Unity engine (UnityEngine, UnityEngine.AI): NavMeshAgent, walking straight toward its destination each frame, and NavMeshPath. Not the real engine.
using System;

namespace UnityEngine.AI
{
	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	/// <summary>The path is the straight line [position, destination]. With updatePosition off the agent
	/// reckons from where its transform stands (the callers move the transform themselves).</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance;
		public bool updatePosition = true, updateRotation = true, isStopped;
		public NavMeshPath path = new NavMeshPath();
		public Vector3 velocity, desiredVelocity, nextPosition;
		Vector3 target;
		bool has;

		public Vector3 destination { get { return has ? target : transform.position; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 target)
		{
			this.target = target; has = true;
			path.corners = new[] { transform.position, target };
			return true;
		}
		public bool hasPath { get { return has; } }
		public bool pathPending { get { return false; } }
		public float remainingDistance { get { return has ? Vector3.Distance(transform.position, target) : 0f; } }
		public Vector3 steeringTarget { get { return has ? target : transform.position; } }
		public void ResetPath() { has = false; path.corners = new Vector3[0]; velocity = desiredVelocity = Vector3.zero; }

		internal override void EngineUpdate()
		{
			Transform t = transform; Vector3 pos = t.position; float dt = Time.deltaTime;
			Vector3 to = has ? target - pos : Vector3.zero; to.y = 0;
			float dist = to.magnitude;
			desiredVelocity = isStopped || dist <= Math.Max(stoppingDistance, 0.001f) ? Vector3.zero : to / dist * speed;
			velocity = Vector3.MoveTowards(velocity, desiredVelocity, acceleration * dt);
			Vector3 step = velocity * dt;
			if (step.magnitude > dist) step = to;
			nextPosition = pos + step;
			if (has) path.corners[0] = pos;
			if (updatePosition) t.position = nextPosition;
			if (updateRotation && step.sqrMagnitude > 1e-10f) t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(step), angularSpeed * dt);
		}

		internal override void AfterClone() { path = new NavMeshPath { corners = (Vector3[])path.corners.Clone() }; }
	}
}

namespace UnityEngine
{
	public class NavMeshAgent : UnityEngine.AI.NavMeshAgent { }
}
