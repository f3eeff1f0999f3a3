/*
 * Pushes loose non-kinematic rigidbodies on the chosen layers when the character controller walks
 * into them. It sets each body's velocity along the flat move direction, scaled by pushPower and
 * by the player's speed, which is capped at the motor's maximum forward speed.
 */
using UnityEngine;

[System.Serializable()]
[UnityEngine.RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Player/First Person Push Bodies")]

public class FirstPersonPushBodies : MonoBehaviour
{
	public float pushPower = 1.0f;
	public LayerMask pushLayers = -1;
	private CharacterController controller;
	private CharacterMotor cm;
	public void  Start (){
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
	}	
	public void  OnControllerColliderHit ( ControllerColliderHit hit  ){
		Rigidbody body = hit.collider.attachedRigidbody;
		if (body == null || body.isKinematic)
			return;
		var bodyLayerMask = 1  <<  body.gameObject.layer;
		if ((bodyLayerMask & pushLayers.value) == 0)
			return;
		// Hits while moving mostly downward, such as standing on a body, push nothing.
		if (hit.moveDirection.y < -0.3f)
			return;
		var pushDir = new Vector3 (hit.moveDirection.x, 0, hit.moveDirection.z);
		body.velocity = pushDir * pushPower * Mathf.Min(controller.velocity.magnitude, cm.movement.maxForwardSpeed);
	}
}
