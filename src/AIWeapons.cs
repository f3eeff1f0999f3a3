/*
 * Awake caches the UniversalGun under each weapon object and can select a weapon straight away.
 * SelectWeapon keeps only the chosen weapon. With detachWeapon set, it unparents the chosen weapon
 * and destroys the others; otherwise it switches their active state. It then points the first
 * arm's aim target at the weapon's left-arm position and broadcasts SetWeapon with the index
 * across the root hierarchy.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Weapons")]
public class AIWeapons : MonoBehaviour {
	public GameObject[]		weapons;
	public bool				detachWeapon;
	public bool				selectWeaponOnStart;
	public int 				weaponIndex;
	public bool				selectRandomWeapon;
	private int				randomIndex = -1;
	[HideInInspector]public UniversalGun[]		universalWeapons;
	private ArmIK			armIK;
	
	public virtual void Awake () {
		armIK = GetComponent<ArmIK>();
		universalWeapons = new UniversalGun[weapons.Length];
		
		for(int i=0;i < weapons.Length; i++) {
			if(weapons[i].GetComponentInChildren<UniversalGun>() != null)
				universalWeapons[i] = weapons[i].GetComponentInChildren<UniversalGun>();
		}
		
		if(selectWeaponOnStart)
			SelectWeapon(weaponIndex);
	}
	
	public virtual void SelectWeapon (int index) {
		if(selectRandomWeapon) {
			// The random index is picked once and then reused, so later calls ignore the passed
			// index.
			if(randomIndex == -1)
				randomIndex = Random.Range(0,weapons.Length);
			weaponIndex = randomIndex;
		} else
			weaponIndex = index;
	
		for(int i=0;i < weapons.Length; i++ ) {
			if(i == weaponIndex) {
				if(detachWeapon)
					weapons[i].transform.parent = null;
				else
					weapons[i].SetActive(true);
			} else {
				if(detachWeapon)
					Destroy(weapons[i]);
				else
					weapons[i].SetActive(false);
			}
		}
		
		if(armIK != null && universalWeapons[weaponIndex] != null && universalWeapons[weaponIndex].leftArmPos != null)
			armIK.arms[0].aimWeapon = universalWeapons[weaponIndex].leftArmPos;
		
		transform.root.BroadcastMessage("SetWeapon",weaponIndex,SendMessageOptions.DontRequireReceiver);
	}
}
