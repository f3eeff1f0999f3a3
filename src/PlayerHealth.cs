/*
 * Groups the player's survival settings and live values: hit points with optional regeneration and
 * a speed effect, underwater oxygen, hunger, armor, lives, death handling and sound clips. The
 * serialized fields are tuning values set in the editor. The NonSerialized fields are runtime
 * state, such as the 0-to-1 fractions, audio objects, volume levels and flags. Unity does not save
 * those fields, and each one starts from its initializer when the object is created.
 */
using UnityEngine;

/// <summary>
/// Serializable lets this plain class show as a foldout of editable fields on the component that
/// holds it.
/// </summary>
[System.Serializable]

public class PlayerHealth{
		
		/// <summary>
		/// Current health, oxygen, food and armor all start at their maximums, which matches the
		/// health, food and armor fractions starting at 1.0.
		/// </summary>
		public float maximumHitPoints = 100f;		// Maximum amount of hit points
		public float hitPoints = 100f;				// Current hit points
		public bool healthAffectsSpeed = true;		// Does the health amount affect the player's maximum forward speed?
		public bool regenerateHealth = true;		// Does the hit points regenerate?
		public float regeneratingSpeed = 2.0f;		// The speed at which hit points regenerate
		/// <summary>
		/// These fractions are not saved, so they return to 1.0 whenever the object is created,
		/// whatever the stored current amounts are.
		/// </summary>
		[System.NonSerialized]
		public float healthFraction = 1.0f;			// Player's health amount from 0.0 to 1.0
		public bool underwaterDamage = true;		// Is there damage if the player stays too long underwater?
		public float maxOxigenAmount = 100f;		// Maximum amount of oxigen
		public float oxigenAmount = 100f;			// Current oxigen amount
		public float oxigenSpeed = 5.0f;			// The speed at which oxigen dissipates when player is underwater
		
		public bool hungerDamage;					// Is there food dissipation?
		public float maxFoodAmount = 100f;			// Maximum amount of food
		public float foodAmount = 100f;				// Current food amount
		public float foodSpeed = 0.05f;				// The speed at which food dissipates
		[System.NonSerialized]
		public float foodFraction = 1.0f;			// Player's hunger amount from 0.0 to 1.0
		
		public bool hasArmor;						// Does the player have armor protection gear?
		public float maxArmor = 100f;				// Maximum armor amount
		public float armor = 100f;					// Player's armor amount
		[System.NonSerialized]
		public float armorFraction = 1.0f;			// Player's armor amount from 0.0 to 1.0
		public int armorPrice;						// Amount of points given by picking an armor
		public Texture armorTexture;				// Armor icon
		public GameObject armorObject;				// Armor object model that will be shown when armor is picked (optional)

		public int lives = 5;						// Number of lives the player has (set to 0 for unlimited)
		public int lifePrice;						// Amount of points given by picking a life
		public Texture lifeTexture;					// Life icon
		public Transform deadReplacement;			// This is the object that will be show when the player dies
		public float deadOffsetY;					// Vertical offset of the replacement object (the player object has origin at the feet and dead replacements usually are not so high)
		public float deadTime = 3.0f;				// This is the amount of time for restating the level
		public bool deathSlowsTime = true;			// Does the player's death slow the time scale?
		
		public AudioClip painLittle;				// Little pain sound
		public AudioClip painBig;					// Big pain sound
		public AudioClip gaspLittle;				// Little gasp sound (when oxigen level is below threshold)
		public AudioClip gaspBig;					// Big gasp sound (when oxigen level is very low)
		public AudioClip breathSound;				// Sound for end of oxigen depletion (when player is dying due to lack of oxigen)
		public AudioClip damageFX;					// Effect sound for room damages
		public AudioClip explosionFX;				// Sound for explosive damage
		/// <summary>
		/// This is an array, so several death sounds can be assigned in the editor.
		/// </summary>
		public AudioClip[] dieSound;				// Sound when the player dies
		/// <summary>
		/// damageFXgo and damageFXau are not serialized, so they start null and hold nothing until
		/// they are set at runtime.
		/// </summary>
		[System.NonSerialized]
		public GameObject damageFXgo;				// An object in which the damage sound will be played
		[System.NonSerialized]
		public AudioSource damageFXau;				// Audio Source for the damage sound
		[System.NonSerialized]
		public float currFXVolume = 1.0f;			// Current overall volume for Audio FXs (from Preferences)
		[System.NonSerialized]
		public float currListenerVolume = 1.0f;		// Current overall volume for listener (from Preferences)
		/// <summary>
		/// The explosion flag is not saved, so it starts false each time the object is created.
		/// </summary>
		[System.NonSerialized]
		public bool explosion = false;				// Used internally for explosive damage
		[System.NonSerialized]
		public float currAmount;					// This save the gap between foodAmount and maxFoodAmount (used internally)
}
