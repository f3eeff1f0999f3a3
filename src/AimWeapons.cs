/*
 * Rotates a weapon transform toward a target point and eases it back to its rest pose when there
 * is no valid aim. The target and the aimed flag come either from a custom transform checked
 * against an angle cone and a minimum distance, or from the camera aim targets and the auto-aim
 * enemy. Aim then applies the rotation. Enemy weapons with a custom target aim from Update and all
 * other types from LateUpdate4. A LateUpdate5 message is broadcast through the root hierarchy for
 * enemy weapons and camera fixed targets.
 */
using UnityEngine;

/// <summary>
/// A custom target is aimed at only if it lies within maxAimAngle degrees of angleFrom's forward
/// and farther than minAimDistance from distanceFrom.
/// </summary>
[System.Serializable]
public class CustomTargetSettings {
	public Transform customTarget;
	public float maxAimAngle = 30.0f;
	public Transform angleFrom;
	public float minAimDistance = 1.0f;
	public Transform distanceFrom;
} // CustomTargetSettings class

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Aim Weapons")]
public class AimWeapons: MonoBehaviour {
	public bool on = true;
	public bool smooth = true;
	public float aimSpeed = 15.0f;
	public Target targetType = Target.CustomTarget;
	public CustomTargetSettings customTargetSettings = new CustomTargetSettings();
	Transform t;		
	Transform tr;
	Vector3 target = Vector3.zero;
	Quaternion originalRotation;
	bool aimed;

	void Awake () {
		t = transform;
		tr = t.root;
		// The rest pose is stored in local space, so the return is relative to the parent's
		// current orientation.
		originalRotation = t.localRotation;
		
		// Missing reference points default to the weapon itself.
		if (customTargetSettings.angleFrom == null) customTargetSettings.angleFrom = t;
		if (customTargetSettings.distanceFrom == null) customTargetSettings.distanceFrom = t;
	} // Awake

	void Update () {
		if (targetType == Target.EnemyWeapon && customTargetSettings.customTarget != null) {
			target =  customTargetSettings.customTarget.position;
			Vector3 forward = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			Vector3 toTarget = target - customTargetSettings.angleFrom.position;

			// With the defaults, a target 20 degrees off forward and 5 units away counts as aimed.
			// A target 40 degrees off, or one 0.5 units away, does not, and the weapon eases back.
			aimed = Vector3.Angle(forward, toTarget) < customTargetSettings.maxAimAngle && Vector3.Distance(customTargetSettings.distanceFrom.position, target) > customTargetSettings.minAimDistance;
			Aim();	
		}
	} // Update
	
	void LateUpdate4 () {
		// Returns at once while the component is disabled.
		if (!enabled) return;
		
		if (targetType == Target.CameraAimTarget) {
			target = !PlayerSpeech.autoAim || PlayerSpeech.enemy == null ? CameraAimTargets.aimTargetPos : PlayerSpeech.enemy.position;
			aimed = CameraAimTargets.aimed;
		}
		else if (targetType == Target.CameraFixedTarget) {
			target = !PlayerSpeech.autoAim || PlayerSpeech.enemy == null ? CameraAimTargets.fixedTargetPos : PlayerSpeech.enemy.position;
			// With auto-aim on, a fixed-target weapon never counts as aimed, so it returns to its
			// rest pose.
			aimed = !PlayerSpeech.autoAim ? CameraAimTargets.aimed : false;
		}
		else if (targetType == Target.CustomTarget && customTargetSettings.customTarget != null) {
			target =  customTargetSettings.customTarget.position;
			Vector3 forward = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			Vector3 toTarget = target - customTargetSettings.angleFrom.position;
			aimed = Vector3.Angle(forward, toTarget) < customTargetSettings.maxAimAngle && Vector3.Distance(customTargetSettings.distanceFrom.position, target) > customTargetSettings.minAimDistance;
		}
		else if (targetType == Target.CustomTarget) aimed = false;
		else if (targetType == Target.EnemyWeapon) tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);

		if (targetType != Target.EnemyWeapon) Aim();
	} // LateUpdate4

	public void Aim () {
		Vector3 direction = target - t.position;
		// Passing Vector3.up keeps the weapon upright, so it pitches and yaws but does not roll.
		Quaternion toRotation = Quaternion.LookRotation(direction, Vector3.up);
				
		if (on && aimed) {
			if (smooth) {	
				t.rotation = Quaternion.Slerp(t.rotation, toRotation, Time.deltaTime * aimSpeed);
				// For a camera fixed target without auto-aim, yaw snaps straight to the target
				// while pitch and roll stay smoothed.
				if (targetType == Target.CameraFixedTarget && !PlayerSpeech.autoAim) {
					Quaternion rotation = t.rotation;
					Vector3 euler = rotation.eulerAngles;
					euler.y = toRotation.eulerAngles.y;
					rotation.eulerAngles = euler;
					t.rotation = rotation;
				}
			}
			else t.rotation = toRotation;				
		}
		else {
			// The return uses 0.3 of aimSpeed, so it is slower than the turn toward a target.
			if (smooth) t.localRotation = Quaternion.Slerp(t.localRotation, originalRotation, Time.deltaTime * aimSpeed * 0.3f);
			else t.localRotation = originalRotation;					
		}	
		if (targetType == Target.CameraFixedTarget) tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);		
	} // Aim
} // AimWeapons class
