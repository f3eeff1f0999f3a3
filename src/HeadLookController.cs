/*
 * Bends chains of joints (spine, neck, head) toward a target after the animation has posed them.
 * Each BendingSegment turns its chain from firstTransform to lastTransform by a horizontal and a
 * vertical angle, eased by its responsiveness and weighted by its effect; NonAffectedJoints take
 * back the part of the bend they should not follow.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Head Look Controller")]
public class HeadLookController : MonoBehaviour {
	public BendingSegment[] segments = new BendingSegment[0];
	public NonAffectedJoints[] nonAffectedJoints = new NonAffectedJoints[0];
	public Transform targetTransform;	// What the chains look at; with none they relax to the animated pose
	
	// Every joint written here, its rotation before this frame's bend and the one written
	Transform[] bones;
	Quaternion[] posed;
	Quaternion[] bent;
	
	void Start () {
		var list = new System.Collections.Generic.List<Transform>();
		foreach (BendingSegment s in segments) {
			if (s.firstTransform == null || s.lastTransform == null) continue;
			// The rest directions of the character, seen from the chain's parent
			Quaternion parentInv = Quaternion.Inverse(ParentRotation(s));
			s.referenceLookDir = parentInv * transform.rotation * Vector3.forward;
			s.referenceUpDir = parentInv * transform.rotation * Vector3.up;
			s.dirUp = s.referenceUpDir;
			s.angleH = s.angleV = 0;
			s.chainLength = 1;
			for (Transform b = s.lastTransform; b != s.firstTransform && b.parent != null; b = b.parent) s.chainLength++;
			s.origRotations = new Quaternion[s.chainLength];
			Transform t = s.lastTransform;
			for (int i = 0; i < s.chainLength; i++, t = t.parent) {
				s.origRotations[i] = t.localRotation;
				list.Add(t);
			}
		}
		foreach (NonAffectedJoints j in nonAffectedJoints)
			if (j.joint != null) list.Add(j.joint);
		bones = list.ToArray();
		posed = new Quaternion[bones.Length];
		bent = new Quaternion[bones.Length];
	}
	
	void LateUpdate () {
		// A joint that no animation posed again since the last bend goes back to its pose first, so bends don't pile up
		for (int i = 0; i < bones.Length; i++) {
			if (bones[i].localRotation == bent[i]) bones[i].localRotation = posed[i];
			posed[i] = bones[i].localRotation;
		}
		
		Quaternion[] jointRotations = new Quaternion[nonAffectedJoints.Length];
		for (int i = 0; i < nonAffectedJoints.Length; i++)
			if (nonAffectedJoints[i].joint != null) jointRotations[i] = nonAffectedJoints[i].joint.rotation;
		
		foreach (BendingSegment s in segments) {
			if (s.firstTransform == null || s.lastTransform == null) continue;
			Quaternion parentRot = ParentRotation(s);
			Transform t = s.lastTransform;
			for (int i = 0; i < s.chainLength; i++, t = t.parent) s.origRotations[i] = t.localRotation;
			
			float hAngle = 0, vAngle = 0;
			if (targetTransform != null) {
				Vector3 goal = Quaternion.Inverse(parentRot) * (targetTransform.position - s.lastTransform.position).normalized;
				hAngle = BendAngle(s, AngleAroundAxis(s.referenceLookDir, goal, s.referenceUpDir));
				Vector3 goalFlat = goal - Vector3.Project(goal, s.referenceUpDir);
				vAngle = BendAngle(s, AngleAroundAxis(goalFlat, goal, Vector3.Cross(s.referenceUpDir, goal)));
			}
			s.angleH = Mathf.Lerp(s.angleH, hAngle, Time.deltaTime * s.responsiveness);
			s.angleV = Mathf.Lerp(s.angleV, vAngle, Time.deltaTime * s.responsiveness);
			
			// The bent look direction in the parent's space, as a rotation away from the rest direction
			Vector3 right = Vector3.Cross(s.referenceUpDir, s.referenceLookDir);
			Vector3 lookDir = Quaternion.AngleAxis(s.angleH, s.referenceUpDir) * Quaternion.AngleAxis(s.angleV, right) * s.referenceLookDir;
			Quaternion bend = Quaternion.LookRotation(lookDir, s.referenceUpDir) * Quaternion.Inverse(Quaternion.LookRotation(s.referenceLookDir, s.referenceUpDir));
			
			// Each joint takes an equal share; the last one ends turned by the whole bend
			Quaternion share = Quaternion.Slerp(Quaternion.identity, parentRot * bend * Quaternion.Inverse(parentRot), s.effect / s.chainLength);
			t = s.lastTransform;
			for (int i = 0; i < s.chainLength; i++, t = t.parent) t.rotation = share * t.rotation;
		}
		
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			Transform j = nonAffectedJoints[i].joint;
			if (j != null) j.rotation = Quaternion.Slerp(jointRotations[i], j.rotation, nonAffectedJoints[i].effect);
		}
		
		for (int i = 0; i < bones.Length; i++) bent[i] = bones[i].localRotation;
		// The weapons (AimWeapons) aim after the bend; a first-person game's CameraAimTargets sends this itself
		if (GameStatus.gameType == GameType.ThirdPerson || GetComponent<Player>() == null) transform.root.BroadcastMessage("LateUpdate4", SendMessageOptions.DontRequireReceiver);
	}
	
	Quaternion ParentRotation (BendingSegment s) {
		return s.firstTransform.parent != null ? s.firstTransform.parent.rotation : Quaternion.identity;
	}
	
	// Angle to bend for a goal this far from the rest direction: none within thresholdAngleDifference,
	// then bendingMultiplier of the rest, but never lagging more than maxAngleDifference behind, at most maxBendingAngle
	float BendAngle (BendingSegment s, float angle) {
		float over = Mathf.Max(0, Mathf.Abs(angle) - s.thresholdAngleDifference);
		float bend = Mathf.Max(over * Mathf.Abs(s.bendingMultiplier), over - s.maxAngleDifference);
		return Mathf.Sign(angle) * Mathf.Sign(s.bendingMultiplier) * Mathf.Min(bend, s.maxBendingAngle);
	}
	
	// Signed angle from dirA to dirB around axis, both seen in the plane across the axis
	static float AngleAroundAxis (Vector3 dirA, Vector3 dirB, Vector3 axis) {
		dirA = dirA - Vector3.Project(dirA, axis);
		dirB = dirB - Vector3.Project(dirB, axis);
		float angle = Vector3.Angle(dirA, dirB);
		return Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -angle : angle;
	}
}
