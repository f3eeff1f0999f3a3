/*
 * Manages one pair of weapon objects, a primary and a secondary, each tied to an index in
 * player.weapons. PlayerWeapons messages it: PrimarySecondary toggles within the pair,
 * SwitchCurrentWeapon re-shows the member matching player.currentWeapon, and the Hide methods
 * deactivate members. Selecting a member activates it, deactivates the other and updates
 * player.currentWeapon and player.primary.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Switch Weapons")]
public class SwitchWeapons : MonoBehaviour
{
	public GameObject primaryWeapon;

	public int primaryIndex;

	public GameObject secondaryWeapon;

	public int secondaryIndex;

	private Player player;

	public SwitchWeapons()
	{
	}

	public virtual void Awake()
	{
		player = transform.root.GetComponent<Player>();
	}

	public virtual void PrimarySecondary()
	{
		// Ignored unless the current weapon belongs to this pair.
		if (player.currentWeapon == primaryIndex || player.currentWeapon == secondaryIndex)
		{
			SwitchWeapon();
		}
	}

	public virtual void SwitchWeapon()
	{
		// With primary 2 and secondary 3, current 3 selects the primary and current 2 selects the
		// secondary.
		if (player.currentWeapon != primaryIndex)
		{
			SelectPrimary();
		}
		else if (player.currentWeapon != secondaryIndex)
		{
			SelectSecondary();
		}
	}

	public virtual void SwitchCurrentWeapon()
	{
		if (player.currentWeapon == primaryIndex)
		{
			SelectPrimary();
		}
		else if (player.currentWeapon == secondaryIndex)
		{
			SelectSecondary();
		}
	}

	public virtual void SelectPrimary()
	{
		// Nothing changes when the object is missing or the slot is not owned, so a toggle can
		// leave the current weapon as it is.
		if (!(primaryWeapon == null) && player.weapons[primaryIndex].hasWeapon)
		{
			if (secondaryWeapon != null)
			{
				secondaryWeapon.SetActive(false);
			}
			primaryWeapon.SetActive(true);
			player.currentWeapon = primaryIndex;
			player.primary = true;
			// During the first 0.1 s of the level, WeaponChanged reaches only the new weapon;
			// after that, the whole root hierarchy gets it.
			if (!(Time.timeSinceLevelLoad <= 0.1f))
			{
				transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				primaryWeapon.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void SelectSecondary()
	{
		if (!(secondaryWeapon == null) && player.weapons[secondaryIndex].hasWeapon)
		{
			if (primaryWeapon != null)
			{
				primaryWeapon.SetActive(false);
			}
			secondaryWeapon.SetActive(true);
			player.currentWeapon = secondaryIndex;
			player.primary = false;
			if (!(Time.timeSinceLevelLoad <= 0.1f))
			{
				transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				secondaryWeapon.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void HideWeapons()
	{
		if (primaryWeapon != null && player.currentWeapon != primaryIndex)
		{
			primaryWeapon.SetActive(false);
		}
		if (secondaryWeapon != null && player.currentWeapon != secondaryIndex)
		{
			secondaryWeapon.SetActive(false);
		}
	}

	public virtual void HideCurrentWeapon()
	{
		if (primaryWeapon != null && player.currentWeapon == primaryIndex)
		{
			primaryWeapon.SetActive(false);
		}
		if (secondaryWeapon != null && player.currentWeapon == secondaryIndex)
		{
			secondaryWeapon.SetActive(false);
		}
	}

	public virtual void Main()
	{
	}
}
