/*
 * Groups the clips a controller can play for each stance and action, together with the Animation
 * component that would play them. It holds data only and runs nothing itself.
 */
using UnityEngine;

[System.Serializable]
public class FPSAnims{
	public Animation animatedMesh;
	//base animations
	public AnimationClip standAnim;
	public AnimationClip standAimAnim;
	public AnimationClip standShootAnim;
	public AnimationClip walkAnim;
	public AnimationClip walkAimAnim;
	public AnimationClip walkShootAnim;
	public AnimationClip runAnim;
	public AnimationClip runAimAnim;
	public AnimationClip runShootAnim;
	public AnimationClip reloadAnim;
	//change weapon animation
	public AnimationClip changeWeaponAnim;
	public bool setTimeForChange;
	public float timeForChangeWeapon=0.3f;
	//deactivating animation
	public AnimationClip deactivateAnimation;
	//jump animation
	public AnimationClip jumpingAnimation;
	//idle animations
	public AnimationClip[] idleAnimations;
}
