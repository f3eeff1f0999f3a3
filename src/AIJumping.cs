/*
 * Serializable jump and fall settings: jump clip and start time, landing sound, fall-time
 * threshold, a falling-damage flag and injury and death heights (defaults 5 and 10), plus
 * runtime-only jump state.
 */
using System;
using UnityEngine;

[Serializable]
public class AIJumping
{
    public AnimationClip jumpingAnimation;
    public float jumpTimeStart;
    public AudioClip landingSound;
    public float fallTimeThreshold = 0.2f;
    public bool fallingDamage = true;
    public float injuredHeight = 5.0f;
    public float deadHeight = 10.0f;

    [NonSerialized]
    public bool doJumping;

    [NonSerialized]
    public bool jump;                                                                                            
    
    [NonSerialized]
    public float fallingTimer;

    [NonSerialized]
    public float startingHeight;
}
