using UnityEngine;

/// <summary>
/// Auto aim.
/// </summary>
[System.Serializable]
public class AutoAim {

	// If enable - works in first person mode to ease aiming support. Pretty useful for hitting enemies.
	public bool autoAiming = false;
	// In first person mode determines if the closest to character aim target will be targeted,
	// in third person to closest to center of the screen.
	public bool relativeToPlayer = true;
	// How big the angle between primary camera and direction character -> aim target can be in third person view.
	public float thirdPersonMaxAngle = 90;
	// The range at which enemies would be immediately targeted, regardless of other conditions.
	public float aimToClosestRange = 10;
}
