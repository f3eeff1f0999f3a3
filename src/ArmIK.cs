/*
 * Moves a hand onto a point after the animation, such as the left hand onto the weapon's left-arm
 * point: a two-bone solve turns the upper arm and the forearm so the hand reaches it, keeping the
 * elbow on the side it bends to, and the hand takes the point's rotation.
 */
using UnityEngine;

[System.Serializable]
public class IKArm {
	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	public Transform aimWeapon;			// Where the hand goes
	public float adjustment = 0.0f;		// How far the hand goes there (0..1)
} // IKArm

[AddComponentMenu("Shooter Engine/Misc/Arm IK")]
public class ArmIK : MonoBehaviour {
	public IKArm[] arms = { new IKArm() };	// arms[0] is the left arm that the animation scripts drive
	
	void LateUpdate () {
		foreach (IKArm arm in arms) {
			if (arm.aimWeapon == null || arm.adjustment <= 0 || arm.upperArm == null || arm.forearm == null || arm.hand == null) continue;
			float w = Mathf.Clamp01(arm.adjustment);
			Vector3 shoulder = arm.upperArm.position;
			Vector3 target = Vector3.Lerp(arm.hand.position, arm.aimWeapon.position, w);
			float upper = (arm.forearm.position - shoulder).magnitude;
			float lower = (arm.hand.position - arm.forearm.position).magnitude;
			Vector3 toTarget = target - shoulder;
			float reach = Mathf.Clamp(toTarget.magnitude, Mathf.Abs(upper - lower) + 0.0001f, upper + lower - 0.0001f);
			
			// The elbow turns away from the shoulder-target line toward its present side (down when straight)
			Vector3 axis = Vector3.Cross(toTarget, arm.forearm.position - shoulder);
			if (axis.sqrMagnitude < 1e-8f) axis = Vector3.Cross(toTarget, -transform.up);
			float cosShoulder = Mathf.Clamp((upper * upper + reach * reach - lower * lower) / (2 * upper * reach), -1, 1);
			Vector3 elbow = shoulder + Quaternion.AngleAxis(Mathf.Acos(cosShoulder) * Mathf.Rad2Deg, axis) * toTarget.normalized * upper;
			
			arm.upperArm.rotation = Quaternion.FromToRotation(arm.forearm.position - shoulder, elbow - shoulder) * arm.upperArm.rotation;
			arm.forearm.rotation = Quaternion.FromToRotation(arm.hand.position - arm.forearm.position, target - arm.forearm.position) * arm.forearm.rotation;
			arm.hand.rotation = Quaternion.Slerp(arm.hand.rotation, arm.aimWeapon.rotation, w);
		}
	}
}
