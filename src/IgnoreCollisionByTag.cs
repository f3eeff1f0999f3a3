/*
 * Makes this body stop colliding with any collider carrying the chosen tag, once that collider
 * enters its trigger; Reset makes the required body kinematic.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Tag")]
public class IgnoreCollisionByTag : MonoBehaviour
{
	public string tagToIgnore;

	public IgnoreCollisionByTag()
	{
		// This is the default tag until it is changed in the inspector.
		tagToIgnore = "Thing";
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag(tagToIgnore)) Physics.IgnoreCollision(col, GetComponent<Collider>(), true);
	}

	public virtual void Reset()
	{
		if (GetComponent<Rigidbody>() != null) GetComponent<Rigidbody>().isKinematic = true;
	}
}
