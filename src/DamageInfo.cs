/*
 * Carries one hit's amount, source direction, damage type and heavy flag, all set by the
 * constructor.
 */
using UnityEngine;

[System.Serializable]

public class DamageInfo {

	/// <summary>
	/// Every field is NonSerialized, so Unity neither saves nor shows these values and they exist
	/// only as passed in at construction.
	/// </summary>
	[System.NonSerializedAttribute()]
	public float damage;						// Amount of damage taken
	[System.NonSerialized]
	public Vector3 direction;					// Direction which the force came from
	[System.NonSerialized]
	public DamageType damageType;				// The type of damage
	[System.NonSerialized]
	public bool heavyDamage;					// Is the damage heavy?
	
	/* This function initializes the hit damage */
	public DamageInfo(float damage, Vector3 direction, DamageType damageType, bool heavyDamage){
		this.damage = damage;
		this.direction = direction;
		this.damageType = damageType;
		this.heavyDamage = heavyDamage;
	}
}
