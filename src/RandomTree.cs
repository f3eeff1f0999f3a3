/*
 * Gives a tree a random yaw, scale and material once in Start. If checkDistance is set, it then
 * shows or hides the tree's renderer and collider by camera distance. The check runs on a
 * staggered timer that OnDisable stops and OnEnable restarts.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Random Tree")]
public class RandomTree : MonoBehaviour {

public float	minScale	=	1;
public float	maxScale	=	2;
public Material[]	materials;

public bool		checkDistance;
public float	activeDistance	=	100;
public float	updateInterval	=	1;

public Transform	treeTransform;
public Renderer		treeRenderer;
public Collider 	treeCollider;

/// <summary>
/// Stays -1 until checks start, so the OnEnable before Start does not start the timer.
/// </summary>
private float	startIn	=	-1;

void  OnEnable (){
	if (startIn < 0)
		return;

	StartChecking();
}

void  Start (){

	treeTransform.localRotation =  Quaternion.AngleAxis(Random.value * 360, Vector3.up);

	// Multiplies the existing scale, e.g. a scale of 1 and a roll of 1.5 give 1.5.
	treeTransform.localScale	*=	Random.Range(minScale, maxScale);

	if (materials.Length != 0)	treeRenderer.material	=	materials[Random.Range(0, materials.Length)];

	StartChecking();
}

void  StartChecking (){
	if (checkDistance) {
		// The tree stays hidden until the first CheckLOD runs.
		treeRenderer.enabled	=	false;
		if (treeCollider != null)
				treeCollider.enabled	=	false;
		startIn	=	Random.Range(0, updateInterval);
		InvokeRepeating("CheckLOD", startIn, updateInterval);
		}
}

void  CheckLOD (){
	float dist	=	Vector3.Distance(treeTransform.position, LevelStatus.currCamera.position);

	bool enabled	=	dist < activeDistance;

		treeRenderer.enabled	=	enabled;
	if (treeCollider != null)
		treeCollider.enabled	=	enabled;
	}

void  OnDisable (){
	if (checkDistance)
		CancelInvoke();
}
}
