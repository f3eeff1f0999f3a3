/*
 * Serializable idle settings: clip and sound arrays, a spine transform and a threshold of 5 by
 * default, with runtime-only timers and flags kept out of serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class AIIdle
{
    public AnimationClip[] idleAnimations;
    public Transform idleAnimSpine;
    public AudioClip[] idleSounds;
    public float idleTimeThreshold = 5.0f;

    [NonSerialized]
    public bool doWaiting;

    [NonSerialized]
    public float idleTimer;

    [NonSerialized]
    public float idleLengthTimer;

    [NonSerialized]
    public AnimationClip waitingAnimation;
}
