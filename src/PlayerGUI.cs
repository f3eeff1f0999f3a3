/*
 * Holds references to the player's on-screen texts and textures, set in the editor. They cover
 * kill and item counts, score, survival stats, lives, weapon state, crosshair, scope, inventory
 * and info messages. The fade controllers and scope values are runtime-only fields that Unity does
 * not save.
 */
using UnityEngine;

[System.Serializable()]
public class PlayerGUI {

		public GUIText enemiesGUI;					// Amount of dead enemies (and held secrets)
		public GUIText bossesGUI;					// Amount of dead bosses
		public GUIText itemsGUI;					// Amount of picked items (and held hostages)
		public GUIText scoreGUI;					// Amount of held points
		
		public GUITexture healthGUI;				// Icon for health amount (overlayed by the health amount) 
		public GUITexture oxigenGUI;				// Icon for oxigen amount (overlayed by the oxigen amount) 
		/// <summary>
		/// oxigenFadeGUI and foodFadeGUI are not serialized, so they start null and stay null until
		/// they are assigned at runtime.
		/// </summary>
		[System.NonSerialized]
		public FadeGUITexture oxigenFadeGUI;		// Control oxigen icon gui fading in/out
		public GUITexture foodGUI;					// Icon for food amount (overlayed by the food amount) 
		[System.NonSerialized]
		public FadeGUITexture foodFadeGUI;			// Control food icon gui fading in/out
		public GUITexture armorGUI;					// Armor icon
		public GUIText livesGUI;					// Amount of player's lives
		
		public GUIText burstModeGUI;				// Burst mode icon
		public GUIText bulletsLeftGUI;				// Amount of bullets left
		public GUIText clipsGUI;					// Amount of ammo clips
		public GUITexture weaponGUI;				// Icon for the currently selected weapon
		public GUITexture crosshairGUI;				// Crosshair
		public GUITexture scopeGUI;					// Scope
		
		public GUITexture inventoryGUI;				// Inventory icon
		public GUIText invNameGUI;					// Name of item in the inventory
		public GUIText invAmountGUI;				// Amount of items left
		public GUIText invPointsGUI;				// Points you will receive when you use the item
		public GUIText infoTextGUI;					// Text which will show weapon messages, objective and informations messages
		
		/// <summary>
		/// scopeAspect and scopePosition are not serialized, so they start at zero and are not kept
		/// in the scene.
		/// </summary>
		[System.NonSerialized]
		public float scopeAspect;					// This provide the amount of scope smoothing
		[System.NonSerialized]
		public Vector3 scopePosition;				// This is the position of the scope
}
