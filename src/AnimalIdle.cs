/*
 * Serializable idle settings: idle clips, sounds, a 5-second default threshold and a spine
 * transform, plus unsaved runtime timers and the current waiting clip.
 */
using UnityEngine;

[System.Serializable]
public class AnimalIdle {
	public AnimationClip[]	idleAnim;
	public AudioClip[]		idleSounds;
	public float 			idleTimeThreshold = 5;
	public Transform		idleAnimSpine;
	[System.NonSerialized] public bool doWaiting;
	[System.NonSerialized] public float idleTimer;
	[System.NonSerialized] public float idleLengthTimer;
	[System.NonSerialized] public AnimationClip waitingAnimation;
}
