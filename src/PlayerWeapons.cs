/*
 * Turns player input into weapon changes on the player's weapon hierarchy. Update reads buttons,
 * joystick axes, the scroll wheel and number keys. Cycling steps through player.weapons and asks
 * Player.FindPrimary for the index to use; SelectCurrentWeapon then messages the matching
 * SwitchWeapons child, and HideWeapons deactivates the rest. Joystick axes are latched so a held
 * stick moves only one step, and NextWeapon/PreviousWeapon set flags that the next Update
 * consumes. All input is ignored while the pause menu's hideGUI is set.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
public class PlayerWeapons : MonoBehaviour
{
	private Player player;

	private bool joystickAxe5;

	private bool joystickAxe6;

	private bool weaponShown;

	private bool nextWeapon;

	private bool previousWeapon;

	public PlayerWeapons()
	{
	}

	public virtual void Start()
	{
		// The Player is looked up among the root's children, and the starting weapon is shown
		// before any input arrives.
		player = transform.root.GetComponentInChildren<Player>();
		SelectCurrentWeapon(player.currentWeapon);
	}

	public virtual void Update()
	{
		if (LevelStatus.pauseMenu.hideGUI)
		{
			return;
		}
		// Stick and NextItem/PreviousItem cycling only work while the weapon GUI object exists and
		// is active; the scroll wheel and the SwitchWeapon button do not depend on it.
		this.weaponShown = player.playerGUI.weaponGUI != null && player.playerGUI.weaponGUI.gameObject.activeSelf;
		if (Input.GetButtonDown("Reload"))
		{
			BroadcastMessage("Reload", SendMessageOptions.DontRequireReceiver);
		}
		// The stick latch is set on a push past 0.5 and is cleared only once the axis reads
		// exactly 0, so holding the stick toggles once.
		if (Input.GetButtonDown("SwitchWeapon") || this.weaponShown && !joystickAxe6 && !(Input.GetAxis("JoystickAxe6") <= 0.5f))
		{
			joystickAxe6 = true;
			BroadcastMessage("PrimarySecondary", SendMessageOptions.DontRequireReceiver);
		}
		else if (joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0)
		{
			joystickAxe6 = false;
		}
		if (GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") < 0 || this.weaponShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") > 0.5f || (Input.GetButtonDown("NextItem") || nextWeapon)))
		{
			joystickAxe5 = true;
			nextWeapon = true;
			// Scans upward from the current index; the first slot that is owned and not reported
			// by IsSameWeapon as the current weapon wins, and clearing nextWeapon stops later
			// slots from also switching. With current 1, slot 2 empty and slot 3 owned,
			// FindPrimary(3) decides the new index. If nothing qualifies, the weapon stays as it
			// is.
			for (int i = player.currentWeapon; i < player.weapons.Length; i++)
			{
				if (nextWeapon && player.weapons[i].hasWeapon && !player.IsSameWeapon(i, player.currentWeapon))
				{
					player.currentWeapon = player.FindPrimary(i);
					SelectCurrentWeapon(player.currentWeapon);
					nextWeapon = false;
				}
			}
			nextWeapon = false;
		}
		else if (GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") > 0 || this.weaponShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") < -0.5f || (Input.GetButtonDown("PreviousItem") || previousWeapon)))
		{
			joystickAxe5 = true;
			previousWeapon = true;
			// The same scan runs downward toward index 0; there is no wrap to the other end.
			for (int j = player.currentWeapon; j >= 0; j += -1)
			{
				if (previousWeapon && player.weapons[j].hasWeapon && !player.IsSameWeapon(j, player.currentWeapon))
				{
					player.currentWeapon = player.FindPrimary(j);
					SelectCurrentWeapon(player.currentWeapon);
					previousWeapon = false;
				}
			}
			previousWeapon = false;
		}
		else if (joystickAxe5 && Input.GetAxis("JoystickAxe5") == 0)
		{
			joystickAxe5 = false;
		}
		// Backquote selects child 0, keys 1 to 9 select children 1 to 9, and 0 selects child 10.
		if (Input.GetKeyDown("`"))
		{
			SelectWeapon(0);
		}
		if (Input.GetKeyDown("1"))
		{
			SelectWeapon(1);
		}
		if (Input.GetKeyDown("2"))
		{
			SelectWeapon(2);
		}
		if (Input.GetKeyDown("3"))
		{
			SelectWeapon(3);
		}
		if (Input.GetKeyDown("4"))
		{
			SelectWeapon(4);
		}
		if (Input.GetKeyDown("5"))
		{
			SelectWeapon(5);
		}
		if (Input.GetKeyDown("6"))
		{
			SelectWeapon(6);
		}
		if (Input.GetKeyDown("7"))
		{
			SelectWeapon(7);
		}
		if (Input.GetKeyDown("8"))
		{
			SelectWeapon(8);
		}
		if (Input.GetKeyDown("9"))
		{
			SelectWeapon(9);
		}
		if (Input.GetKeyDown("0"))
		{
			SelectWeapon(10);
		}
	}

	public virtual void SelectWeapon(int index)
	{
		// Indices past the last child are ignored, but HideWeapons is still broadcast.
		if (index < transform.childCount)
		{
			transform.GetChild(index).SendMessage("SwitchWeapon");
		}
		BroadcastMessage("HideWeapons");
	}

	public virtual void SelectCurrentWeapon(int weapon)
	{
		// Every SwitchWeapons child whose primary or secondary index matches receives
		// SwitchCurrentWeapon, which activates that member; HideWeapons then deactivates members
		// that are not current.
		SwitchWeapons[] componentsInChildren = GetComponentsInChildren<SwitchWeapons>();
		SwitchWeapons switchWeapons = default(SwitchWeapons);
		int num = 0;
		SwitchWeapons[] array = componentsInChildren;
		int length = array.Length;
		while (num < length)
		{
			switchWeapons = array[num];
			SwitchWeapons switchWeapons2 = switchWeapons;
			if (switchWeapons2.primaryIndex == weapon || switchWeapons2.secondaryIndex == weapon)
			{
				switchWeapons2.transform.SendMessage("SwitchCurrentWeapon");
			}
			num++;
		}
		BroadcastMessage("HideWeapons");
	}

	public virtual void NextWeapon()
	{
		// Only a request is stored; Update performs the switch on its next frame if the weapon GUI
		// is still shown.
		if (weaponShown)
		{
			nextWeapon = true;
		}
	}

	public virtual void PreviousWeapon()
	{
		if (weaponShown)
		{
			previousWeapon = true;
		}
	}

	public virtual void ShowOptics()
	{
		// Disables every child renderer except those named laserSight; HideOptics re-enables the
		// same set.
		Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>();
		Renderer renderer = default(Renderer);
		int num = 0;
		Renderer[] array = componentsInChildren;
		int length = array.Length;
		while (num < length)
		{
			renderer = array[num];
			Renderer renderer2 = renderer;
			if (renderer2.name != "laserSight")
			{
				renderer2.enabled = false;
			}
			num++;
		}
	}

	public virtual void HideOptics()
	{
		Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>();
		Renderer renderer = default(Renderer);
		int num = 0;
		Renderer[] array = componentsInChildren;
		int length = array.Length;
		while (num < length)
		{
			renderer = array[num];
			Renderer renderer2 = renderer;
			if (renderer2.name != "laserSight")
			{
				renderer2.enabled = true;
			}
			num++;
		}
	}

	public virtual void Main()
	{
	}
}
