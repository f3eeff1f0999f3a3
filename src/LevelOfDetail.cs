/*
 * Shows or hides an object's renderer and collider by its distance to LevelStatus.currCamera. The
 * check runs on a repeating timer that OnDisable stops and OnEnable restarts. Start fills in
 * missing references and starts the timer.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/LevelOfDetail")]
public class LevelOfDetail : MonoBehaviour {

public float	activeDistance	=	100;
public float	updateInterval	=	1;
public bool		checkOnEnable;

public Transform	thisTransform;
public Renderer		thisRenderer;
public Collider 	thisCollider;

/// <summary>
/// Stays -1 until the first StartChecking, so the OnEnable that Unity runs before Start does
/// nothing and the timer is never started twice.
/// </summary>
private float	startIn	=	-1;

void  OnEnable (){
	if (startIn < 0)
		return;

	StartChecking();
}

void  Start (){
	if (thisTransform == null) {
		thisTransform = transform;
	}
		if (thisRenderer == null)
			thisRenderer = gameObject.GetComponent<Renderer>();
		// A collider is only picked up when the object has no Rigidbody.
		if (thisCollider == null && GetComponent<Rigidbody>() == null)
			thisCollider = gameObject.GetComponent<Collider>();

	StartChecking();
}

void  StartChecking (){
	if (checkOnEnable)
		StartCoroutine(CheckOnEnable());
	else {
		thisRenderer.enabled	=	false;
		if (thisCollider != null)
				thisCollider.enabled	=	false;
		}

	// A random first delay spreads the checks of many objects across the interval, e.g. a first
	// check at 0.37 s, then one every 1 s.
	startIn	=	Random.Range(0, updateInterval);

	InvokeRepeating("CheckLOD", startIn, updateInterval);
}

IEnumerator  CheckOnEnable (){
	while (LevelStatus.currCamera == null)
		yield return LevelStatus.currCamera != null;

	while (Application.isLoadingLevel)
		yield return !Application.isLoadingLevel;

	CheckLOD();
}

void  CheckLOD (){
	float dist	=	Vector3.Distance(thisTransform.position, LevelStatus.currCamera.position);

	bool enabled	=	dist < activeDistance;

		thisRenderer.enabled	=	enabled;
	if (thisCollider != null)
		thisCollider.enabled	=	enabled;
	}

void  OnDisable (){
	CancelInvoke();
}

void  OnDrawGizmosSelected (){
	Gizmos.color	=	Color.gray;
		
	Gizmos.DrawWireSphere(transform.position, activeDistance);
}

}
