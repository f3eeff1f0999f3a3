/*
 * When the CharacterController on this object hits a collider tagged barrierTag that has no
 * Rigidbody, this moves the object up and through that collider. The controller is off during the
 * move, and EnableController turns it back on 0.2 seconds later.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Barrier Teleporter")]
[Serializable]
public class BarrierTeleporter : MonoBehaviour
{
	public string barrierTag = "Barrier";
	
	public float teleportDistance = 1.5f;
	
	public float teleportHeight = 1.5f;
	
	private CharacterController c = null;
	
	public virtual void OnControllerColliderHit ( ControllerColliderHit  hit  )
	{
		if ( !( hit.gameObject.CompareTag ( barrierTag ) ) )
		{
			return;
		}
		if ( !( hit.rigidbody ) )
		{
			c = GetComponent<CharacterController>();
			c.detectCollisions = false;
			c.enabled = false;
			// The hit normal points back toward the controller, so subtracting it moves through
			// the barrier. With the defaults, a wall facing +x sends the object 1.5 up and 1.5
			// toward -x.
			transform.position = ( ( transform.position + ( Vector3.up * teleportHeight ) ) - ( hit.normal * teleportDistance ) );
			Invoke ( "EnableController", 0.2f );
		}
	}
	
	public virtual void EnableController (  )
	{
		c.enabled = true;
		c.detectCollisions = true;
	}

	public virtual void Main (  )
	{
	}

}
