/*
 * Idle clips and sounds with an idleTimeThreshold of 5 by default; doWaiting, idleTimer and
 * waitingAnimation are unserialized runtime state.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSIdle
{
	public AnimationClip[] idleAnimations;

	public Transform idleAnimSpine;

	public AudioClip[] idleSounds;

	public float idleTimeThreshold;

	[NonSerialized]
	public bool doWaiting;

	[NonSerialized]
	public float idleTimer;

	[NonSerialized]
	public string waitingAnimation;

	public TPSIdle()
	{
		this.idleTimeThreshold = 5f;
	}
}
