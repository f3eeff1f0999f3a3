/*
 * When a Player enters this trigger while holding the weapon at bagsWeaponIndex, and
 * GameStatus.itemsFound is above zero, activates objectToActivate once.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Bags Activate Object On Trigger Enter")]
[Serializable]
public class ActivateObjectOnTriggerEnter : MonoBehaviour
{
	public int bagsWeaponIndex = 7;
	public GameObject objectToActivate = null;
	
	/// <summary>
	/// Set after the first activation, so every later entry is ignored.
	/// </summary>
	private bool used = false;
	
	public virtual void OnTriggerEnter ( Collider  col  )
	{
		Player aPlayer = col.GetComponent<Player>();
		if ( ( used ) || ( !( aPlayer != null ) ) )
		{
			return;
		}
		if ( ( aPlayer.currentWeapon == bagsWeaponIndex ) && ( GameStatus.itemsFound > 0 ) )
		{
			objectToActivate.SetActive ( true );
			used = true;
		}
	}
	
	public virtual void Main (  )
	{
	}
	
}
