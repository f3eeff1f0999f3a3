/*
 * Describes one weapon entry for the player, all set in the editor. It holds the gun, whether it
 * is owned, the clip limit, names, pickup point values, icons, an optional droppable body with its
 * drop position and speed, and the switch sound.
 */
using UnityEngine;

[System.Serializable]
public class Weapons {

	public UniversalGun weapon;					// The player's gun
	public bool hasWeapon = true;				// This is true if the player has this weapon
	public bool enableAutoAiming = true;		// Activate/deactivate auto aiming between the weapons	
	public int weaponMaxClips = 5;				// Maximum amount of clips
	/// <summary>
	/// These names are only the values a new entry gets in the editor, and each entry may override
	/// them.
	/// </summary>
	public string weaponName = "M16A2";			// The weapon name
	public string ammoName = "M16A2 clips";		// The ammo clip name
	public int weaponPrice;						// Amount of points given by picking a weapon
	public int ammoPrice;						// Amount of points given by picking an ammo clip
	public Texture weaponTexture;				// Image of the weapon used by the player while selecting weapons
	public Texture ammoTexture;					// Image of the ammo clip
	public Texture crosshairTexture;			// Image used to show aiming
	public Rigidbody droppableWeapon;			// If the enemy has a dropable weapon, set this to the rigidbody with the same model
	public Transform dropPosition;				// Set this to a gameobject to be used as a drop position for the weapon
	public float dropSpeed = 3.0f;				// How fast the weapon is dropped
	public AudioClip weaponChangeSound;			// The sound for changing weapon
}
