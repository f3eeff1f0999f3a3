/*
 * Serializable hit-reaction settings: light and heavy impact clips for each direction, death clips
 * for each direction, whether to stop on impact, and an impact force. The non-serialized fields
 * carry runtime state and are not saved with the component.
 */
using UnityEngine;

[System.Serializable]
public class AnimalDamage {
	public AnimationClip[]	impactFront;
	public AnimationClip[]	impactBack;
	public AnimationClip[]	impactLeft;
	public AnimationClip[]	impactRight;
	public AnimationClip[]	impactHeavyFront;
	public AnimationClip[]	impactHeavyBack;
	public AnimationClip[]	impactHeavyLeft;
	public AnimationClip[]	impactHeavyRight;
	public bool				stopOnImpact = true;
	public float			impactForce = 0.02f;
	
	public AnimationClip[]	deathFront;
	public AnimationClip[]	deathBack;
	public AnimationClip[]	deathLeft;
	public AnimationClip[]	deathRight;

	[System.NonSerialized] public bool noRepeat;
	[System.NonSerialized] public AnimationClip damageAnimation;
}
