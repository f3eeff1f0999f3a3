/*
 * Turns the head bone toward where the character looks (its target, or else the view of the main
 * camera) after the animation, by rotationMultiplier of the way: 0 leaves the animated head, 1 turns it fully.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Head Look")]
public class HeadLook : MonoBehaviour {
	public Transform head;
	public Transform target;				// What the head looks at; none: along the main camera's view
	public float rotationMultiplier = 1.0f;	// Share of the turn the head takes (0..1)
	
	Quaternion posed, bent;
	
	void LateUpdate () {
		if (head == null) return;
		// A head that no animation posed again since the last turn goes back to its pose first
		if (head.localRotation == bent) head.localRotation = posed;
		posed = head.localRotation;
		Vector3 dir;
		if (target != null) dir = target.position - head.position;
		else if (Camera.main != null) dir = Camera.main.transform.forward;
		else return;
		// The turn from the body's facing to the look direction
		head.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(transform.forward, dir), rotationMultiplier) * head.rotation;
		bent = head.localRotation;
	}
}
