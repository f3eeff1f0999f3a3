/*
 * Holds jump and slide settings as plain serializable data with no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// The tuning values come first, followed by per-jump runtime state.
/// </summary>
[System.Serializable]
public class CharacterMotorJumping {
	public bool enabled = true;
	public float baseHeight = 1.0f;
	public float extraHeight = 4.1f;
	public float perpAmount = 0.0f;
	public float steepPerpAmount;
	
	
	/// <summary>
	/// The NonSerialized fields are neither saved nor serialized by Unity, so each load starts from
	/// the values set here.
	/// </summary>
	[System.NonSerialized] public bool jumping = false;
	[System.NonSerialized] public bool holdingJumpButton = false;
	[System.NonSerialized] public float lastStartTime = 0.0f;
	[System.NonSerialized] public float lastButtonDownTime = -100;
	[System.NonSerialized] public Vector3 jumpDir = Vector3.up;
} // CharacterMotorJumping

[System.Serializable]
public class CharacterMotorSliding {
	// Does this character hit the ground at an impossibly steep angle (where it is able to start a slide)?
	public bool enabled = true;
	
	// How fast does this character slide on steep surfaces?
	public float slidingSpeed = 15;
	
	// How much can the player control the sliding direction?	
	// If the value is 0.5 the player can slide sideways with half the speed of the downwards sliding speed.
	public float sidewaysControl = 1.0f;
	
	// How much can the player influence the sliding speed?
	// If the value is 0.5 the player can speed up 50% or slow down by 50% when sliding.
	public float speedControl = 0.4f;
} // CharacterMotorSliding
