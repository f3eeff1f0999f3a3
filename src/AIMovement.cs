/*
 * Serializable movement tuning: rotation speed, minimum, walk and run speeds, and a water speed
 * multiplier with its depth.
 */
using System;
using UnityEngine;

[Serializable]
public class AIMovement
{
    public float maxRotationSpeed = 540.0f;
    public float minMovementSpeed = 0.1f;
    public float walkSpeed = 1.6f;
    public float runSpeed = 3.0f;
    public float waterMultiplier = 0.6f;
    public float depthToReduceSpeed = 0.6f;
}
