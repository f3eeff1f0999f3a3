/*
 * Randomizes a tree's yaw, scale and material in Start. It then switches between a full renderer
 * and a lower-detail one by camera distance, on a staggered timer that OnDisable stops and
 * OnEnable restarts. The collider follows the full renderer.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Random Tree 2")]
public class RandomTree2 : MonoBehaviour {

public float	minScale	=	1;
public float	maxScale	=	2;
public Material[]	materials;
public Material[]	lodMaterials;

public bool		checkDistance;
public float	lodDistance		=	50;
public float	activeDistance	=	100;
public float	updateInterval	=	1;

public Transform	prefabRootTransform;
public Renderer		treeRenderer;
public Renderer		lodRenderer;
public Collider 	treeCollider;

private float	startIn	=	-1;

void  OnEnable (){
	if (startIn < 0)
		return;

	StartChecking();
}

void  Start (){

	prefabRootTransform.localRotation =  Quaternion.AngleAxis(Random.value * 360, Vector3.up);

	prefabRootTransform.localScale	*=	Random.Range(minScale, maxScale);

	// One index picks both materials, so lodMaterials must be at least as long as materials.
	if (materials.Length != 0) {
		var index		=	Random.Range(0, materials.Length);
		treeRenderer.material	=	materials[index];
		lodRenderer.material	=	lodMaterials[index];
		}

	StartChecking();
}

void  StartChecking (){
	if (checkDistance) {
		treeRenderer.enabled	=	false;
		lodRenderer.enabled		=	false;
		if (treeCollider != null)
				treeCollider.enabled	=	false;
		startIn	=	Random.Range(0, updateInterval);
		InvokeRepeating("CheckLOD", startIn, updateInterval);
		}
}

void  CheckLOD (){

	var dist	=	Vector3.Distance(prefabRootTransform.position, LevelStatus.currCamera.position);

		// With lodDistance 50 and activeDistance 100 there are three bands: at 50 the full tree
		// and collider show, at 70 only the LOD renderer shows, and at 100 neither shows. The full
		// tree ignores activeDistance.
		treeRenderer.enabled	=	!(dist > lodDistance);
		lodRenderer.enabled		=	dist > lodDistance && dist < activeDistance;
	if (treeCollider != null)
		treeCollider.enabled	=	!(dist > lodDistance);
	}

void  OnDisable (){
	if (checkDistance)
		CancelInvoke();
}
}
