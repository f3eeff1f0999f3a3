/*
 * After timeOut seconds, may spawn an effect on the ground below effectOrigin and may detach the
 * children. It then removes the object through the Spawner, either at once or after sinking it
 * moveDist units at moveSpeed units per second.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Timed Object Destructor")]
public class TimedObjectDestructor : MonoBehaviour {

public float	timeOut			=	60;
public bool		detachChildren;

public bool		isProjector;

public GameObject	effect;
public Transform	effectOrigin;
public LayerMask effectLayerMask	=	1;


public bool		moveEffect;
public float	moveDist				=	2;
public float	moveSpeed				=	0.6f;
private float	endPos;
private bool	moveNow;

void  Start (){
	Invoke("DestroyNow", timeOut);
}

void  DestroyNow (){

if (effect != null && effectOrigin != null) {
	RaycastHit hit;
	// Casts down from one unit above the origin onto effectLayerMask. With no hit, the effect
	// spawns at the origin. Random.Range with ints gives a whole-degree yaw from 0 to 359.
	if (Physics.Raycast(effectOrigin.position + Vector3.up, -Vector3.up, out hit, Mathf.Infinity, effectLayerMask))
  		Spawner.Spawn(effect, hit.point, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up));
	else
	  	Spawner.Spawn(effect, effectOrigin.position, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up));
	}

  if (detachChildren)
  	transform.DetachChildren ();

if (isProjector)
	GameStatus.projectors--;
	
if (!moveEffect)
	Spawner.Destroy(gameObject);
else {

	// Rigidbodies are made kinematic so physics does not fight the sinking.
	var rgs	=	GetComponentsInChildren<Rigidbody>();

	if (rgs.Length != 0)
		for (int i = 0, l = rgs.Length; i < l; i++)
			rgs[i].isKinematic = true;

endPos	=	transform.position.y-moveDist;
moveNow	=	true;
}

}

void Update (){

	if (moveNow) {
		// MoveTowards lands exactly on endPos, so the equality test ends the move, e.g. 2 units at
		// 0.6 per second take about 3.3 s.
		var dice	=	Mathf.MoveTowards(transform.position.y, endPos, moveSpeed * Time.deltaTime);
		var pos	=	transform.position;
			pos.y	=	dice;
			transform.position	=	pos;

		if (transform.position.y	==	endPos) {
			moveNow	=	false;
			Spawner.Destroy(gameObject);
			}
	}

}

}
