/*
 * Moves a character through its CharacterController from the input that the animation scripts and
 * the AIs set each frame: walking within the speed limits of each direction, gravity, jumping,
 * sliding down slopes too steep to stand on and climbing ladders.
 */
using UnityEngine;

[System.Serializable]
public class CharacterMotorMovement {
	// Top speeds forward, sideways and backwards; other directions lie on the ellipse between them
	public float maxForwardSpeed = 6.0f;
	public float maxSidewaysSpeed = 5.0f;
	public float maxBackwardsSpeed = 4.0f;
	public float maxClimbingSpeed = 3.0f;		// up and down a ladder
	
	// How fast the velocity may change on the ground and in the air
	public float maxGroundAcceleration = 30.0f;
	public float maxAirAcceleration = 20.0f;
	
	public float gravity = 20.0f;
	public float maxFallSpeed = 20.0f;
	
	[System.NonSerialized] public Vector3 velocity;	// Current velocity of the motor
} // CharacterMotorMovement

[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Player/Character Motor")]
public class CharacterMotor : MonoBehaviour {
	public bool canControl = true;		// false: the input is ignored and the character coasts to a stop
	
	// Input set by the animation scripts and the AIs. The direction is in world space; the jump is
	// taken by the motor each frame, so a held button is set again every frame.
	[System.NonSerialized] public Vector3 inputMoveDirection = Vector3.zero;
	[System.NonSerialized] public bool inputJump = false;
	
	public bool ladderClimbing = false;	// On a ladder the input moves up and down and gravity does not act
	public bool upsidedown = false;		// The character walks on ceilings (AnimalAI scales its jump to the target)
	
	public CharacterMotorMovement movement = new CharacterMotorMovement();
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	public CharacterMotorSliding sliding = new CharacterMotorSliding();
	
	[System.NonSerialized] public bool grounded = true;		// Standing on something (or holding a ladder)
	[System.NonSerialized] public Vector3 groundNormal = Vector3.up;
	
	Vector3 hitNormal;
	CharacterController controller;
	Transform tr;
	
	void Awake () {
		controller = GetComponent<CharacterController>();
		tr = transform;
	}
	
	void Update () {
		if (!controller.enabled) return;
		float dt = Time.deltaTime;
		
		// Jump button: lastButtonDownTime marks the press, reset when released
		bool jumpHeld = inputJump && canControl;
		inputJump = false;
		if (!jumpHeld) {
			jumping.holdingJumpButton = false;
			jumping.lastButtonDownTime = -100;
		} else if (jumping.lastButtonDownTime < 0)
			jumping.lastButtonDownTime = Time.time;
		
		Vector3 v = movement.velocity;
		float push = 0;
		if (ladderClimbing) {
			jumping.jumping = false;
			v = Vector3.MoveTowards(v, Vector3.up * (canControl ? inputMoveDirection.y * movement.maxClimbingSpeed : 0), movement.maxGroundAcceleration * dt);
		} else {
			Vector3 flat = new Vector3(v.x, 0, v.z);
			// On the ground the speed is taken along the ground, not as the horizontal part that a slope shortens
			if (grounded && !jumping.jumping) flat = flat.normalized * (v - Vector3.Project(v, groundNormal)).magnitude;
			flat = Vector3.MoveTowards(flat, DesiredVelocity(), (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * dt);
			if (grounded && !jumping.jumping) {
				// Follow the slope of the ground, pressed down onto it so steps and slopes down keep contact
				v = AlongGround(flat);
				push = controller.stepOffset + 0.05f;
				if (jumping.enabled && canControl && Time.time - jumping.lastButtonDownTime < 0.2f) {
					jumping.jumping = true;
					jumping.holdingJumpButton = true;
					jumping.lastStartTime = Time.time;
					jumping.lastButtonDownTime = -100;
					jumping.jumpDir = Vector3.Slerp(Vector3.up, groundNormal, IsSliding() ? jumping.steepPerpAmount : jumping.perpAmount);
					v = flat + jumping.jumpDir * JumpSpeed(jumping.baseHeight);
					push = 0;
				}
			} else {
				// While the jump button stays held gravity waits, which adds about extraHeight to the jump
				bool extra = jumping.jumping && jumping.holdingJumpButton && Time.time < jumping.lastStartTime + jumping.extraHeight / Mathf.Max(JumpSpeed(jumping.baseHeight), 0.01f);
				v = new Vector3(flat.x, Mathf.Max(v.y - (extra ? 0 : movement.gravity * dt), -movement.maxFallSpeed), flat.z);
			}
		}
		
		hitNormal = Vector3.zero;
		CollisionFlags flags = CollisionFlags.None;
		if (push > 0) {
			// Pressed down onto the ground on its own, keeping only the drop: a slope pushes
			// back along its normal, and that sideways part is taken back along the slope
			Vector3 before = tr.position;
			flags = controller.Move(Vector3.down * push);
			Vector3 d = tr.position - before;
			if ((flags & CollisionFlags.Below) == 0) tr.position = before;	// walked off an edge: the fall starts
			else if (hitNormal.y > 0) tr.position = new Vector3(before.x, tr.position.y + (hitNormal.x * d.x + hitNormal.z * d.z) / hitNormal.y, before.z);
		}
		Vector3 start = tr.position;
		if (v != Vector3.zero) flags |= controller.Move(v * dt);	// a still move would leave the controller ungrounded
		bool below = (flags & CollisionFlags.Below) != 0;
		if (dt > 0 && controller.enabled) {
			// Walls take their share of the horizontal velocity (a script that switched the
			// controller off in OnControllerColliderHit has teleported it: no walk to measure)
			Vector3 moved = (tr.position - start) / dt;
			v.x = moved.x;
			v.z = moved.z;
		}
		if ((flags & CollisionFlags.Above) != 0 && v.y > 0) {
			v.y = 0;
			jumping.holdingJumpButton = false;
		}
		if (below && v.y <= 0) jumping.jumping = false;
		grounded = ladderClimbing || (below && !jumping.jumping);
		groundNormal = below && hitNormal.y > 0 ? hitNormal : Vector3.up;
		movement.velocity = v;
	}
	
	void OnControllerColliderHit (ControllerColliderHit hit) {
		// The most upward facing surface hit while moving down is the ground
		if (hit.normal.y > hitNormal.y && hit.moveDirection.y < 0) hitNormal = hit.normal;
	}
	
	// Horizontal velocity wanted from the input, or down a slope too steep to stand on
	Vector3 DesiredVelocity () {
		Vector3 input = canControl ? inputMoveDirection : Vector3.zero;
		if (IsSliding()) {
			Vector3 down = new Vector3(groundNormal.x, 0, groundNormal.z).normalized;
			Vector3 side = Vector3.Cross(down, Vector3.up);
			return (down * (1 + Vector3.Dot(input, down) * sliding.speedControl) + side * Vector3.Dot(input, side) * sliding.sidewaysControl) * sliding.slidingSpeed;
		}
		Vector3 local = tr.InverseTransformDirection(input);
		local.y = 0;
		Vector3 want = tr.TransformDirection(local) * MaxSpeedInDirection(local);
		want.y = 0;
		return want;
	}
	
	// Speed for an input of this local direction and length: the radius of the ellipse of top speeds times the length
	float MaxSpeedInDirection (Vector3 d) {
		float side = movement.maxSidewaysSpeed;
		float fwd = d.z > 0 ? movement.maxForwardSpeed : movement.maxBackwardsSpeed;
		float den = Mathf.Sqrt(fwd * fwd * d.x * d.x + side * side * d.z * d.z);
		return den > 0 ? side * fwd * d.magnitude / den : (d.x == 0 ? fwd : side);
	}
	
	Vector3 AlongGround (Vector3 flat) {
		return Vector3.Cross(Vector3.Cross(Vector3.up, flat), groundNormal).normalized * flat.magnitude;
	}
	
	float JumpSpeed (float height) {
		// From the jump height and gravity: v = sqrt(2 * height * gravity)
		return Mathf.Sqrt(2 * Mathf.Max(height, 0) * movement.gravity);
	}
	
	public bool IsSliding () {
		return grounded && !ladderClimbing && sliding.enabled && groundNormal.y < Mathf.Cos(controller.slopeLimit * Mathf.Deg2Rad);
	}
}
