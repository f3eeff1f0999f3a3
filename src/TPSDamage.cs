/*
 * Holds hit-reaction and death clips for each hit direction, with separate heavy impact sets, plus
 * stopOnImpact and impactForce, which default to true and 0.02. noRepeat and damageAnimation are
 * runtime state and are not serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSDamage
{
	public AnimationClip[] impactFront;

	public AnimationClip[] impactBack;

	public AnimationClip[] impactLeft;

	public AnimationClip[] impactRight;

	public AnimationClip[] impactHeavyFront;

	public AnimationClip[] impactHeavyBack;

	public AnimationClip[] impactHeavyLeft;

	public AnimationClip[] impactHeavyRight;

	public bool stopOnImpact;

	public float impactForce;

	public AnimationClip[] deathFront;

	public AnimationClip[] deathBack;

	public AnimationClip[] deathLeft;

	public AnimationClip[] deathRight;

	[NonSerialized]
	public bool noRepeat;

	[NonSerialized]
	public AnimationClip damageAnimation;

	public TPSDamage()
	{
		this.stopOnImpact = true;
		this.impactForce = 0.02f;
	}
}
