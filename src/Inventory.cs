/*
 * Describes one inventory entry, edited in the Unity inspector: item kind, count, point value,
 * price, name and icon.
 */
using UnityEngine;

[System.Serializable]
public class Inventory {

	public PickupType inventoryType = PickupType.HealthBag;	// Type of item: health bag, key card 1-3, armor, hostage, secret, point pick or boss point pick
	public int amount;					// Amount of items
	/// <summary>
	/// maxPoints is not serialized, so it is zero until code sets it at runtime.
	/// </summary>
	[System.NonSerialized]
	public float maxPoints;				// This variable controls the inventory icon. Only used for health bag, oxigen and armor. Set it to their maximum value. 
	public int points;					// Number of points this item is worth
	public int price;					// Price for shopping
	public string inventoryName;		// Inventory item name
	public Texture inventoryTexture;	// Inventory icon
}
