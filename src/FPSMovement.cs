/*
 * Serializable settings with no behaviour of its own; Unity saves every public field except
 * canAim, which is runtime-only state and starts true.
 */
using UnityEngine;
[System.Serializable]
public class FPSMovement{
	public Joystick movementJoystick;
	public Joystick jumpJoystick;
	public Joystick aimJoystick;

	public Joystick fireJoystick;
	[System.NonSerialized]
	public bool canAim=true;
	public int fireTapCount=2;

	public float maxRotationSpeed = 540.0f;
	public float crouchMultiplier=0.8f;
	public float walkMultiplier=0.5f;
	public bool defaultIsWalk;

	public float waterMultiplier=0.6f;
	public float depthToReduceSpeed=0.6f;

	public float minHealthMultiplier=0.4f;
}
