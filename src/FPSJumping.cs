/*
 * Mixes inspector settings for jump sounds and fall damage with runtime flags and timers. The
 * NonSerialized fields are never saved, so Unity leaves them at their initial values when it
 * loads.
 */
using UnityEngine;
[System.Serializable]
public class FPSJumping{
	public AudioClip jumpingSound;
	public AudioClip landingSound;
	public float jumpLandCrouchTime=0.5f;
	//jumping boolean
	[System.NonSerialized]
	public bool doJumping;
	[System.NonSerialized]
	public bool jump;
	[System.NonSerialized]
	public bool superJump;
	[System.NonSerialized]
	public bool canJump=true;
	[System.NonSerialized]
	public bool doJump;
	//jumping height
	[System.NonSerialized]
	public float currJumpHeight;
	//falling damage
	public float fallTimeThreshold=0.2f;
	[System.NonSerialized]
	public float fallingTimer;
	[System.NonSerialized]
	public float startingHeight;
	public bool fallingDamage=true;
	/// <summary>
	/// The defaults keep injuredHeight (4.0) below deadHeight (8.0).
	/// </summary>
	public float injuredHeight=4.0f;
	public float deadHeight=8.0f;
}
