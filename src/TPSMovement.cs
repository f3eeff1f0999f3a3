/*
 * Movement settings: four on-screen joysticks and speed multipliers for aiming, crouching,
 * walking, water and low health. Run and rest times default to 90 and 1. The NonSerialized fields
 * are runtime state, and canAim starts true.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSMovement
{
	public Joystick movementJoystick;

	public Joystick jumpJoystick;

	public Joystick aimJoystick;

	public Joystick fireJoystick;

	public int fireTapCount;

	public float maxRotationSpeed;

	public float aimMultiplier;

	public float crouchMultiplier;

	public float walkMultiplier;

	public bool defaultIsWalk;

	public float waterMultiplier;

	public float depthToReduceSpeed;

	public float minHealthMultiplier;

	public float maxRunTime;

	public float minRestTime;

	public AudioClip restSound;

	[NonSerialized]
	public bool canAim;

	[NonSerialized]
	public float currWalkMultiplier;

	[NonSerialized]
	public float lastRunTime;

	[NonSerialized]
	public float lastRestTime;

	public TPSMovement()
	{
		this.fireTapCount = 2;
		this.maxRotationSpeed = 540f;
		this.aimMultiplier = 0.8f;
		this.crouchMultiplier = 0.8f;
		this.walkMultiplier = 0.5f;
		this.waterMultiplier = 0.6f;
		this.depthToReduceSpeed = 0.6f;
		this.minHealthMultiplier = 0.4f;
		this.maxRunTime = 90f;
		this.minRestTime = 1f;
		this.canAim = true;
	}
}
