/*
 * Draws a laser line from this transform along its forward axis up to the first hit within range.
 * The LaserSight button toggles it only while its weapon is the player's current one.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Laser Sight")]
[RequireComponent(typeof(LineRenderer))]
public class LaserSightScript : MonoBehaviour
{
	public int					weaponIndex;

	public float 				range 				= 50.0f;
	
	public LayerMask 			raycastMask 		= -1;
 	
	private Transform 			t;
	private LineRenderer 		lr;
	
	private Player 				player;
	
	private Vector3				target;

	public void Awake ()
	{
		t 											= transform;
		lr 											= GetComponent<LineRenderer>();
		// Player is looked up on the root once; without one, the button toggle and WeaponChanged
		// do nothing.
		player 										= t.root.GetComponent<Player>();

		lr.SetVertexCount(2);
	}

	public void Update ()
	{
		if (player != null && Input.GetButtonDown("LaserSight") && player.IsSameWeapon(weaponIndex, player.currentWeapon)) lr.enabled = !lr.enabled;
	}

	public void LateUpdate ()
	{
		if (!lr.enabled) return;
		
		// LateUpdate draws after all Update calls have moved the weapon; a miss ends the line at
		// full range.
		Vector3 forward 							= t.TransformDirection(Vector3.forward);
		
		RaycastHit hit 								= new RaycastHit();
		
		if (Physics.Raycast(t.position, forward, out hit, range, raycastMask.value))
		{
			target 									= hit.point;
		}
		else
		{
			target 									= t.position + forward * range;
		}
		
		lr.SetPosition(0, t.position);
		lr.SetPosition(1, target);
	}
	
	public void LaserSight ()
	{
		lr.enabled 									= !lr.enabled;
	}

	public void WeaponChanged ()
	{
		// Hides the laser when another weapon becomes current.
		if (player != null && !player.IsSameWeapon(weaponIndex, player.currentWeapon)) lr.enabled = false;
	}

	public void TurnOn ()
	{
		lr.enabled 									= true;
	}

	public void TurnOff ()
	{
		lr.enabled 									= false;
	}
}
