using UnityEngine;

/// <summary>
/// IT would take a long time to explain how to set all the values to make the player work normally whenever he has markers with "no_locomotion" that can make the player's Idle, Walk, Run fall back to default.
/// TPSPlayerCorrections - this script can do it for you.
/// </summary>

[AddComponentMenu("Shooter Engine/Player/Unarmed TPSPlayer Corrections")]
public class UnarmedTPSPlayerCorrections : MonoBehaviour {

	public AnimationClip noLocomotionStand; //On the 5 markers use the same animation and put a reference to it here
	public float maxForwardSpeed = 4;
	public float maxSidewaysSpeed = 4;
	public float maxBackwardsSpeed = 4;
	public float walkMultiplier = 0.5f;
	public float jumpLandCrouchAmount;
	public int idleAnimsSize = 1;
	[HideInInspector] public bool checkAgain;
	CharacterMotor cm;
	Player player;
	TPSAnimation tpsAnim;
	float currForwardSpeed;
	float currSidewaysSpeed;
	float currBackwardsSpeed;
	float currWalkMultiplier;
	float currLandCrouchAmount;
	bool unarmed = true;
	UnityScript.Lang.Array idleAnimations;
	int i;

	// Use this for initialization
	public void Awake()
	{
		cm = GetComponent<CharacterMotor>();
		player = GetComponent<Player>();
		tpsAnim = GetComponent<TPSAnimation>();

		// Capture the motor and animation values as they were on wake so they can be restored when
		// a weapon is equipped.
		currForwardSpeed = cm.movement.maxForwardSpeed;
		currSidewaysSpeed = cm.movement.maxSidewaysSpeed;
		currBackwardsSpeed = cm.movement.maxBackwardsSpeed;
		currWalkMultiplier = tpsAnim.tpsMovement.walkMultiplier;
		currLandCrouchAmount = tpsAnim.tpsJumping.jumpLandCrouchAmount;

		// Same test as in Update: no weapon object, weapon not owned, or the current weapon's
		// stand clip is the shared no-locomotion clip.
		unarmed = player.weapons[player.currentWeapon].weapon == null || 
			!player.weapons[player.currentWeapon].hasWeapon || 
			tpsAnim.tpsAnims[player.currentWeapon].noLocomotionStand == noLocomotionStand;

		// Copy of the full idle list taken once; the trimmed and restored arrays are both rebuilt
		// from it.
		idleAnimations = new UnityScript.Lang.Array(tpsAnim.tpsIdle.idleAnimations);
	}
	
	// Update is called once per frame
	public void Update()
	{
		if (player.weapons[player.currentWeapon].weapon == null || 
            !player.weapons[player.currentWeapon].hasWeapon || 
			tpsAnim.tpsAnims[player.currentWeapon].noLocomotionStand == noLocomotionStand)
		{
			// Only applies when the state flips or checkAgain is set, so the overrides are not
			// rewritten every frame.
			if (checkAgain || unarmed)
			{
				if (tpsAnim.tpsIdle.idleAnimations.Length != idleAnimsSize)
				{
					// Keeps the first idleAnimsSize clips; idleAnimsSize must not exceed the
					// stored idle count or the copy indexes past its end.
					var tempArr = new AnimationClip[idleAnimsSize];
					for (i = 0; i < tempArr.Length; i++)
						tempArr[i] = (AnimationClip)idleAnimations[i];
					tpsAnim.tpsIdle.idleAnimations = tempArr;
				}

				cm.movement.maxForwardSpeed = maxForwardSpeed;
				cm.movement.maxSidewaysSpeed = maxSidewaysSpeed;
				cm.movement.maxBackwardsSpeed = maxBackwardsSpeed;
				tpsAnim.tpsMovement.currWalkMultiplier = walkMultiplier;
				tpsAnim.tpsJumping.jumpLandCrouchAmount = jumpLandCrouchAmount;
				checkAgain = false;
                unarmed = false;
            }
		}
		else
		{
			if (checkAgain || !unarmed)
			{
				// A length equal to idleAnimsSize marks the trimmed list, so the full copy is put
				// back only then.
				if (tpsAnim.tpsIdle.idleAnimations.Length == idleAnimsSize)
				{
					var tempArr = new AnimationClip[idleAnimations.length];
					for (i = 0; i < tempArr.Length; i++)
						tempArr[i] = (AnimationClip)idleAnimations[i];
					tpsAnim.tpsIdle.idleAnimations = tempArr;
				}

				cm.movement.maxForwardSpeed = currForwardSpeed;
				cm.movement.maxSidewaysSpeed = currSidewaysSpeed;
				cm.movement.maxBackwardsSpeed = currBackwardsSpeed;
				tpsAnim.tpsMovement.currWalkMultiplier = currWalkMultiplier;
				tpsAnim.tpsJumping.jumpLandCrouchAmount = currLandCrouchAmount;
				checkAgain = false;
                unarmed = true;
            }
		}
	}
}
