/*
 * Computes two aim points each frame. The fixed point lies straight along the camera's forward, or
 * along the auto-aim direction, at range; with an auto-aim enemy it is the enemy's position. The
 * aim point moves to a ray-cast hit only if the hit is farther than distantTransform and within
 * maxAimAngle of angleFrom's forward. Results go to static fields read by other scripts and to two
 * optional marker transforms. In third person, Update2 copies the animator's camera rotation
 * before aiming; otherwise LateUpdate aims and then broadcasts LateUpdate4 down the root, so
 * receivers run after the points are fresh.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
public class CameraAimTargets : MonoBehaviour {
	public Transform  aimTarget;
	public Transform  fixedTarget;
	public float  range = 50;
	public float  maxAimAngle = 30f;
	public Transform  angleFrom;
	public float  minDistance = 1f;
	public Transform  distanceFrom;
	public LayerMask  aimRaycastMask = -1;
	public LayerMask  fixedRaycastMask = -1;
	[System.NonSerialized]
	 public static bool  tooClose;
	[System.NonSerialized]
	 public static bool  aimed;
	[System.NonSerialized]
	 public static Vector3  aimTargetPos = Vector3.zero;
	[System.NonSerialized]
	 public static Vector3  fixedTargetPos = Vector3.zero;
	Transform  t;
	Transform  tr;
	Transform  distantTransform;

	public virtual void  Start (){
		t = transform;
		tr = t.root;
		// distantTransform is whichever of angleFrom and distanceFrom lies farther from the
		// camera; ray hits nearer than it never become the aim point.
		distantTransform = (Vector3.Distance(t.position, distanceFrom.position) < Vector3.Distance(t.position, angleFrom.position)) ? angleFrom : distanceFrom;
	}

	public virtual void  Update2 (){
		if (GameStatus.gameType == GameType.ThirdPerson) {
			t.rotation = LevelStatus.player.tpsAnim.camRotation;
			AimTargets();
		}
	}

	public virtual void  LateUpdate (){
		if (GameStatus.gameType != GameType.ThirdPerson) {
			AimTargets();
		}
	}

	public virtual void  AimTargets (){
		Vector3  aimDirection = PlayerSpeech.autoAim ? PlayerSpeech.targetDir : t.TransformDirection(Vector3.forward);
		Vector3  aimToFixedDirection = angleFrom.TransformDirection(Vector3.forward);
		fixedTargetPos = (PlayerSpeech.autoAim && PlayerSpeech.enemy != null) ? PlayerSpeech.enemy.position : t.position + aimDirection * range;
		aimTargetPos = fixedTargetPos;
		var  hit = new RaycastHit ();
		if (Physics.Raycast(t.position, aimDirection, out hit, range, aimRaycastMask.value)) {
			if (!(Vector3.Distance(t.position, hit.point) <= Vector3.Distance(t.position, distantTransform.position))) {
				if (Vector3.Angle(aimToFixedDirection, hit.point - angleFrom.position) < maxAimAngle) {
					aimTargetPos = hit.point;
				}
			}
		}
		// A short ray of length minDistance from distanceFrom that hits anything in
		// fixedRaycastMask marks the view as too close, which forces aimed false; auto-aim skips
		// this test.
		if (!PlayerSpeech.autoAim && Physics.Raycast(distanceFrom.position, aimDirection, minDistance, fixedRaycastMask.value)) {
			tooClose = true;
			aimed = false;
		} else {
			tooClose = false;
			// With maxAimAngle 30, a fixed point 40 degrees off angleFrom's forward leaves aimed
			// false unless the player is looking down the sight.
			aimed = (PlayerSpeech.downSight || Vector3.Angle(aimToFixedDirection, fixedTargetPos - angleFrom.position) < maxAimAngle);
		}
		if (aimTarget != null) {
			aimTarget.position = aimTargetPos;
		}
		if (fixedTarget != null) {
			fixedTarget.position = fixedTargetPos;
		}
		if (GameStatus.gameType != GameType.ThirdPerson) {
			tr.BroadcastMessage("LateUpdate4", SendMessageOptions.DontRequireReceiver);
		}
	}
}
