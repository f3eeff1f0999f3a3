/*
 * Serializable settings for animals without locomotion: standing, walk and run clips, a speed
 * multiplier, foot transforms and an unsaved footstep timer.
 */
using UnityEngine;

[System.Serializable]
public class AnimalNoLocomotion {
	public bool				hasNoLocomotion;
	public AnimationClip	standingAnim;
	public AnimationClip	walkAnim;
	public AnimationClip	runAnim;
	public float			speedMultiplier = 1.0f;
	[System.NonSerialized] public float footstepTimer;
	public Transform		leftFoot;
	public Transform		rightFoot;
	public bool				swapFoot;
}
