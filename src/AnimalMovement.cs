/*
 * Serializable movement tuning: rotation speed cap, minimum, walk and run speeds, and water
 * slowdown settings.
 */
using UnityEngine;

[System.Serializable]
public class AnimalMovement {
	public float 			maxRotationSpeed = 540;
	public float			minMovementSpeed = 0.1f;
	public float			walkSpeed = 2.5f;
	public float			runSpeed = 5.0f;
	public float			waterMultiplier = 0.6f;
	public float			depthToReduceSpeed = 0.6f;
}
