/*
 * Serializable no-locomotion settings: speed multiplier, foot transforms and swap flag, plus a
 * runtime-only footstep timer.
 */
using System;
using UnityEngine;

[Serializable]
public class AINoLocomotion
{
    public bool hasNoLocomotion;
    public float speedMultiplier = 1.0f;
    public Transform leftFoot;
    public Transform rightFoot;
    public bool swapFoot;

    [NonSerialized]
    public float footstepTimer;
}
