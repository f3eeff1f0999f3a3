/*
 * Makes this body stop colliding with any collider whose layer is in a chosen mask, once that
 * collider first enters its trigger.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Layer")]
public class IgnoreCollisionByLayer : MonoBehaviour
{
	public LayerMask layersToIgnore;

	public virtual void OnTriggerEnter(Collider col)
	{
		int num;
		// Shifting by the layer number gives a one-bit mask: layer 8 gives 256, and a zero AND
		// means that layer is not selected.
		num = 1 << col.gameObject.layer;
		if ((num & layersToIgnore.value) == 0) return;
		Physics.IgnoreCollision(col, GetComponent<Collider>(), true);
	}

	public virtual void Reset()
	{
		// Runs when the component is added or reset in the editor, making the required body
		// kinematic.
		if (GetComponent<Rigidbody>() != null) GetComponent<Rigidbody>().isKinematic = true;
	}
}
