/*
 * Once bloodPoolOrigin nearly stops moving, Drop waits delay seconds and spawns one blood pool.
 * The pool goes on the surface found by a downward raycast, or at the origin if the ray hits
 * nothing, and is counted in GameStatus.projectors. While the origin stays still, Update grows the
 * pool's projector toward finalSize. Once the origin moves after the drop, growth stops for good.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Blood Pool")]
[Serializable]
public class BloodPool : MonoBehaviour
{
	public Transform bloodPoolPrefab = null;
	
	public Rigidbody bloodPoolOrigin = null;
	
	public float delay = 2;
	
	public float bleedingTime = 10;
	
	public float finalSize = 1;
	
	public float raycastDistance = 50;
	
	public LayerMask raycastLayerMask;
	
	private Projector projector = null;
	
	private bool used = false;
	
	private bool moved = false;
	
	private float bVelocity = 0;
	
	public virtual void Update (  )
	{
		if ( bloodPoolOrigin != null )
		{
			// A speed of 0.14 or less counts as at rest.
			if ( !( bloodPoolOrigin.velocity.magnitude > 0.14f ) )
			{
				if ( !used )
				{
					StartCoroutine_Auto ( Drop ( ) );
				}
				else
				{
					if ( ( projector != null ) && ( !moved ) )
					{
						// bVelocity carries SmoothDamp's state from frame to frame, and
						// bleedingTime is its smoothing time.
						float size = Mathf.SmoothDamp ( projector.orthographicSize, finalSize, ref bVelocity, bleedingTime );
						projector.orthographicSize = size;
					}
				}
				return;
			}
		}
		// Reached when the origin is moving or missing. After a drop, this freezes the pool at its
		// current size.
		if ( used )
		{
			moved = true;
		}
	}
	
	public virtual IEnumerator Drop (  )
	{
		yield return new WaitForSeconds ( delay );
		// Update starts a new Drop every frame while the origin is still and nothing has dropped
		// yet. This check lets only the first to finish its wait spawn a pool.
		if ( ( used ) || ( !GameStatus.projectorsAllowed ) )
		{
			yield break;
		}
		Vector3 dropPosition = bloodPoolOrigin.transform.position;
		Quaternion dropRotation = Quaternion.FromToRotation ( Vector3.forward, -Vector3.up );
		Transform droppedPool = null;
		RaycastHit hit = default(RaycastHit);
		if ( Physics.Raycast ( dropPosition, -Vector3.up, out hit, raycastDistance, raycastLayerMask.value ) )
		{
			// The pool's forward axis points into the hit surface; the fallback rotation points it
			// straight down.
			Quaternion rotation = Quaternion.FromToRotation ( Vector3.forward, -hit.normal );
			droppedPool = Spawner.Spawn ( bloodPoolPrefab.gameObject, hit.point, rotation).GetComponent<Transform>();
		}
		else
		{
			droppedPool = Spawner.Spawn ( bloodPoolPrefab.gameObject, dropPosition, dropRotation).GetComponent<Transform>();
		}
		// Random spin about that forward axis, from 0 to 359 degrees.
		droppedPool.Rotate ( Vector3.forward, ( UnityEngine.Random.Range ( 0, 360 ) ) );
		projector = droppedPool.gameObject.GetComponentInChildren<Projector>();
		GameStatus.projectors ++;
		used = true;
	}
	
	public virtual void Main (  )
	{
	}
	
}
