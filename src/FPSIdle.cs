/*
 * Idle settings plus runtime waiting state. doWaiting, idleTimer and waitingAnimation are left out
 * of Unity serialization.
 */
using UnityEngine;
[System.Serializable]
public class FPSIdle{
	//idle sound
	public AudioClip[] idleSounds;
	public float idleTimeThreshold=5.0f;
	[System.NonSerialized]
	public bool doWaiting;
	[System.NonSerialized]
	public float idleTimer;
	//variable to hold currently playing animation
	[System.NonSerialized]
	public string waitingAnimation;
}
