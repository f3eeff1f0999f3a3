/*
 * Inspector-set animation settings for a third-person character: reload and weapon-change clips
 * with crouch variants, animation group names per stance and aim or fire state, and clips for
 * standing or crouching without locomotion. timeForChangeWeapon defaults to 0.3 and sits beside
 * the setTimeForChange switch.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSAnims
{
	public AnimationClip reloadAnim;

	public AnimationClip crouchReloadAnim;

	public AnimationClip changeWeaponAnim;

	public AnimationClip crouchChangeWeapon;

	public bool setTimeForChange;

	public float timeForChangeWeapon;

	public string normalGroup;

	public string normalAimGroup;

	public string normalFireGroup;

	public string crouchGroup;

	public string crouchAimGroup;

	public string crouchFireGroup;

	public AnimationClip noLocomotionStand;

	public AnimationClip noLocomotionStandAim;

	public AnimationClip noLocomotionStandFire;

	public AnimationClip noLocomotionCrouch;

	public AnimationClip noLocomotionCrouchAim;

	public AnimationClip noLocomotionCrouchFire;

	public bool alwaysSnapHandToWeapon;

	public TPSAnims()
	{
		this.timeForChangeWeapon = 0.3f;
	}
}
