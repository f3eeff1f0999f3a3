/*
 * Serializable hit and death settings: clip arrays per direction (front, back, left, right) for
 * normal impacts, heavy impacts and deaths, plus impact stop and force values.
 */
using System;
using UnityEngine;

[Serializable]
public class AIDamage
{
    public AnimationClip[] impactFront;
    public AnimationClip[] impactBack;
    public AnimationClip[] impactLeft;
    public AnimationClip[] impactRight;
    public AnimationClip[] impactHeavyFront;
    public AnimationClip[] impactHeavyBack;
    public AnimationClip[] impactHeavyLeft;
    public AnimationClip[] impactHeavyRight;
    public bool stopOnImpact = true;
    public float impactForce = 0.02f;
    public AnimationClip[] deathFront;
    public AnimationClip[] deathBack;
    public AnimationClip[] deathLeft;
    public AnimationClip[] deathRight;

    /// <summary>
    /// NonSerialized, so this runtime state is not saved with the object and starts at its default
    /// each session.
    /// </summary>
    [NonSerialized]
    public AnimationClip damageAnimation;

    [NonSerialized]
    public bool noRepeat;
}
