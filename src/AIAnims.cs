/*
 * Serializable set of clips for aiming, shooting, reloading and no-locomotion stand, walk and run,
 * plus a locomotion name kept as a string.
 */
using System;
using UnityEngine;

[Serializable]
public class AIAnims
{
    public AnimationClip aimingAnim;
    public AnimationClip shootAnim;
    public AnimationClip reloadAnim;
    public string locomotionAnim;
    public AnimationClip noLocomotionStand;
    public AnimationClip noLocomotionWalk;
    public AnimationClip noLocomotionRun;
}
