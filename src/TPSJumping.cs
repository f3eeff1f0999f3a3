/*
 * Jump and landing settings plus fall heights, injuredHeight 4 and deadHeight 8 by default, with
 * fallingDamage on. The NonSerialized fields hold jump and fall state during play, and canJump
 * starts true.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSJumping
{
	public AnimationClip jumpingAnimation;

	public float jumpTimeStart;

	public AudioClip jumpingSound;

	public AudioClip landingSound;

	public float jumpLandCrouchAmount;

	public float fallTimeThreshold;

	public bool fallingDamage;

	public float injuredHeight;

	public float deadHeight;

	[NonSerialized]
	public bool doJumping;

	[NonSerialized]
	public bool jump;

	[NonSerialized]
	public bool superJump;

	[NonSerialized]
	public bool canJump;

	[NonSerialized]
	public bool doJump;

	[NonSerialized]
	public float currJumpHeight;

	[NonSerialized]
	public float fallingTimer;

	[NonSerialized]
	public float startingHeight;

	public TPSJumping()
	{
		this.jumpLandCrouchAmount = 1.4f;
		this.fallTimeThreshold = 0.2f;
		this.fallingDamage = true;
		this.injuredHeight = 4f;
		this.deadHeight = 8f;
		this.canJump = true;
	}
}
