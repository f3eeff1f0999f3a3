/*
 * Serializable jump and fall settings: jump clips and start time, a landing sound, a fall-time
 * threshold, and injured and dead heights for falling damage. It also holds unsaved runtime jump
 * and fall tracking state.
 */
using UnityEngine;

[System.Serializable]
public class AnimalJumping {
	public AnimationClip[]	jumpAnim;
	public float			jumpTimeStart;
	public AudioClip		landingSound;
	public float			fallTimeThreshold = 0.4f;
	public bool				fallingDamage = true;
	public float			injuredHeight = 5;
	public float			deadHeight = 10;
	[System.NonSerialized] public bool doJumping;
	[System.NonSerialized] public bool jump;
	[System.NonSerialized] public float fallingTimer;
	[System.NonSerialized] public float startingHeight;
	[System.NonSerialized] public AnimationClip jumpingAnimation;
}
