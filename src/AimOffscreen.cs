/*
 * While its renderer is off-camera and a target is set, each frame turns aimObject toward the
 * target and jitters it by up to ±0.2×inaccuracy degrees per axis (inaccuracy 10 gives ±2°).
 * Becoming visible restores the starting local rotation.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AimOffscreen")]
public class AimOffscreen : MonoBehaviour {
	public Transform		aimObject;
	public float			inaccuracy;
	public Transform		target;
	
	private Quaternion		originalRotation;
	private bool			invisible;
	
	public virtual void Start () {
		originalRotation = aimObject.localRotation;
	}
	
	public virtual void Update () {
		if(target == null)
			return;

		if(invisible) {
			aimObject.LookAt(target);
			aimObject.Rotate(Random.Range(-0.2f,0.2f) * inaccuracy, Random.Range(-0.2f,0.2f) * inaccuracy,0);
		}
	}
	
	public virtual void OnBecameInvisible () {
		invisible = true;
	}
	public virtual void OnBecameVisible () {
		invisible = false;
		aimObject.localRotation = originalRotation;
	}
}
