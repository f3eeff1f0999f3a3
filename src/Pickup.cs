using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Level/Pickup")]
public class Pickup : MonoBehaviour
{
	public PickupType pickupType=PickupType.Health;	// Type of the pickup
	public int index; 								// Index of health bag, food or ammo
	public int amountMin=10; 						// Amount of health, armor, food, ammo...
	public int amountMax=30;
	public int score; 								// Players score must be increased with pickup
	public AudioClip sound;							// Sound for pickup
	public float pickupVolume=1.0f;					// Volume of pickup sound
	public bool deleteAfterUse;						// Delete this pickup after it was used?
	public bool saveState;							// Save pickup state between levels?
	public bool deleteIfPlayerHasIt;				// Used for weapons: Delete pickup only if player has the weapon
	
	private int amount;
	private int currScore;
	private bool used = false;
	private string objectName;
	private DroppableMover mover;
	
	public void Start()
	{
		mover = GetComponent<DroppableMover>();
		// The upper bound is exclusive for ints, hence +1: min 10 and max 30 give 10 to 30
		// inclusive.
		amount=Random.Range(amountMin,amountMax+1);
		currScore=score;
		used=false;
		// Weapon pickups manage deletion themselves in PickupAmmo, which sets deleteAfterUse only
		// when the weapon is actually taken.
		if (pickupType == PickupType.Weapon)
			deleteAfterUse=false;
		if (saveState)
			StartCoroutine(CheckState());
	}
	
	public void OnEnable()
	{
		// A used pickup handed out again from a Spawner's cache starts as Start sets it.
		if (used && deleteAfterUse)
			Start();
	}
	
	public void ApplyPickup(Player player)					// Add pickup
	{
		switch (pickupType)
		{
			case PickupType.Ammo:
			case PickupType.Weapon:	
				PickupAmmo(player, index);
			break;
			
			case PickupType.FirstKey:
				// A key already held returns before used is set, so the pickup stays in the world.
				if (player.hasFirstKey) return;				// Player already have the same key
				player.hasFirstKey=true;
				for (int i=0;i<player.inventory.Length;i++)
					if (player.inventory[i].inventoryType == PickupType.FirstKey)
					{
						player.InfoText("You've got "+player.inventory[i].inventoryName);
						++player.inventory[i].amount;
						// Switches the selected inventory slot to index only when the current slot
						// is empty; index here is this pickup's field, not the key slot i.
						if (player.inventory[player.currentInventory].amount <= 0)
							player.currentInventory = index;
					}
				
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());		
			break;
			
			case PickupType.SecondKey:
				if (player.hasSecondKey) return;
				player.hasSecondKey=true;						// Player already have the same key
				for (int i=0;i<player.inventory.Length;i++)
					if (player.inventory[i].inventoryType == PickupType.SecondKey)
					{
						player.InfoText("You've got "+player.inventory[i].inventoryName);
						++player.inventory[i].amount;
						if (player.inventory[player.currentInventory].amount <= 0)
							player.currentInventory = index;
					}
						
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());
			break;

			case PickupType.ThirdKey:
				if (player.hasThirdKey) return;
				player.hasThirdKey=true;						// Player already have the same key
				for (int i=0;i<player.inventory.Length;i++)
					if (player.inventory[i].inventoryType == PickupType.ThirdKey)
					{
						player.InfoText("You've got "+player.inventory[i].inventoryName);
						++player.inventory[i].amount;
						if (player.inventory[player.currentInventory].amount <= 0)
							player.currentInventory = index;
					}
				
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());
			break;
			
			case PickupType.Score:								// Score
				// A score of zero means the random amount becomes the score, so currScore is
				// non-zero and PickupActions awards it.
				if (score==0)
				{
					score=amount;
					currScore=score;
				}
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());			
			break;
			
			case PickupType.Life:
				player.InfoText("Lives + "+amount);
				// Plays the extra-life message on the player only at one life or fewer, before
				// lives are increased.
				if (player.playerHealth.lives <= 1)				// If player died, start the new game
					player.transform.SendMessage("GetLife", SendMessageOptions.DontRequireReceiver);
				player.playerHealth.lives+=amount;				// Increase player lives
				player.playerHealth.hitPoints=player.playerHealth.maximumHitPoints;
				player.playerHealth.armor=player.playerHealth.maxArmor;
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());							
			break;
			
			case PickupType.Health:
				if (player.playerHealth.hitPoints >= player.playerHealth.maximumHitPoints)
					return; // no use in picking up

				// With no oxygen or no food the pickup heals nothing but is still consumed.
				float hp = (player.playerHealth.oxigenAmount <= 0 || player.playerHealth.foodAmount <= 0) ? 0 : amount;
				
				// Shows the smaller of the heal and the missing health: with max 100, hp 60 and
				// amount 30, it shows 30.
				player.InfoText("Health + "+Mathf.Min(hp, Mathf.Round(player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints)));
				// The sound plays only if at least half the health is missing and the heal is at
				// least a tenth of max: with max 100, hit points of 50 or less and a heal of 10 or
				// more.
				if ((player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints) >= player.playerHealth.maximumHitPoints*0.5f &&
				    hp >= player.playerHealth.maximumHitPoints*0.1f)
					player.transform.SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver); // play from player
				
				player.playerHealth.hitPoints+=hp;				// Increase player health points					
				// Clamps to maximum, so overhealing is discarded.
				player.playerHealth.hitPoints=Mathf.Min(player.playerHealth.hitPoints,player.playerHealth.maximumHitPoints);
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());
			break;
			
			case PickupType.HealthBag:										
				// When the carry limit is reached the pickup is left untouched and can be tried
				// again later.
				if (player.GetInventoryCount(PickupType.HealthBag) >= player.maxCarriedHealthBags)
					player.InfoText("Can't carry one more "+player.inventory[index].inventoryName);
				else
				{
					if (player.inventory.Length>index)
					{
						player.InfoText(player.inventory[index].inventoryName+" found");
						player.inventory[index].amount+=amount;		// Add bag to stack
						if (player.inventory[player.currentInventory].amount <= 0)
							player.currentInventory = index;
					}
					used=true;										// Pickup was used
					StartCoroutine(PickupActions());				// Play sound, extinguish the torch		
				}
			break;
			case PickupType.Food:
				if (player.GetInventoryCount(PickupType.Food) >= player.maxCarriedFood)
					player.InfoText("Can't carry one more "+player.inventory[index].inventoryName);
				else
				{
					if (player.inventory.Length>index)
					{
						player.InfoText(player.inventory[index].inventoryName+" found");
						player.inventory[index].amount+=amount;		// Add bag to stack
						if (player.inventory[player.currentInventory].amount <= 0)
							player.currentInventory = index;
					}
					used=true;										// Pickup was used
					StartCoroutine(PickupActions());				// Play sound, extinguish the torch		
				}
			break;
			case PickupType.Item:								// Player found an item
				player.FoundItem(index,amount);
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());
			break;
			case PickupType.Drugs:								// Player found a drugs
				if (player.inventory.Length>index)
				{
					player.InfoText(player.inventory[index].inventoryName+" found");
					player.inventory[index].amount+=amount;		// Add drugs to stack
					if (player.inventory[player.currentInventory].amount <= 0)
						player.currentInventory = index;
				}
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());				// Play sound, extinguish the torch		
			break;
			case PickupType.Armor:
				// Blocked only when armour is already owned and full; missing armour always gives
				// full armour.
				if (player.playerHealth.hasArmor && (player.playerHealth.armor >= player.playerHealth.maxArmor))
					return;
				player.InfoText("Armor found");
				player.playerHealth.hasArmor=true;				// Player now has an armor
				if (player.playerHealth.armorObject != null)
					player.playerHealth.armorObject.SetActive(true);

				player.playerHealth.armor=player.playerHealth.maxArmor;			// Increase player armor
				used=true;										// Pickup was used
				StartCoroutine(PickupActions());								
			break;
		}
	}

	/// <summary>
	/// Handles ammo and weapon pickups for weapon slot index; found is the clip count actually
	/// added, capped by the clips still free.
	/// </summary>
	public void PickupAmmo(Player player, int index)
	{
		int found = 0;
		bool maxClipsAmount = false;
		bool weaponTaken = false;
		// oneWeapon means the player may hold a single weapon and switches to new ones
		// automatically.
		bool oneWeapon = player.maxCarriedWeapons == 1 && GameStatus.autoselectWeapon;
		bool maxCountWeapons = player.GetWeaponsCount() >= player.maxCarriedWeapons;							// Player has max weapons
		
		if (player.weapons[index].weapon != null)
		{
			// Clip amount what player found minus the amount he already has - we must limit the amount because player can have more ammo than maximum amount
			found=Mathf.Min(amount,player.weapons[index].weaponMaxClips-player.weapons[index].weapon.clips);	
			maxClipsAmount= player.weapons[index].weapon.clips >= player.weapons[index].weaponMaxClips || found==0;	// Player has max clips
		}
		
		// If weapon == null (player hasn't this weapon) and player can't carry more weapons...
		if (player.weapons[index].weapon == null && (oneWeapon ? player.weapons[index].hasWeapon : maxCountWeapons))
		{ if (pickupType == PickupType.Weapon && !player.weapons[index].hasWeapon)
			player.InfoText("Can't carry more weapons"); return;}	// ...don't pick it up

		// If weapon has maximum ammo amount...
		if (player.weapons[index].weapon != null && (pickupType == PickupType.Weapon ? 
		                                              ((oneWeapon ? player.weapons[index].hasWeapon :          // Player has 1 weapon at the same time and found weapon which already player has
		    										  maxCountWeapons) && maxClipsAmount) :   // Player has max weapons						                                              
		                                              	maxClipsAmount))												// Player has maximum ammo for this gun
		{ if (pickupType == PickupType.Weapon && !player.weapons[index].hasWeapon) player.InfoText("Can't carry more weapons"); return;} // ...don't pick it up

		if (pickupType == PickupType.Weapon)                                            // If weapon pickup - show text and delete pickup
		{
			// Taken when the player lacks this weapon, or, with several allowed, still has a free
			// slot.
			if ((oneWeapon && !player.weapons[index].hasWeapon) ||
			    (!oneWeapon && (!maxCountWeapons || !player.weapons[index].hasWeapon)))
			{
				// Nothing is given from the remaining ammo, and the score is cleared, when the
				// weapon is new or already full of clips.
				if (player.weapons[index].weapon == null || found == 0) 				// Player didn't have weapon before, don't give him any remaining ammo
				{
					currScore=0;
					player.InfoText(player.weapons[index].weaponName);
				}
				else // Add text info
					player.InfoText(player.weapons[index].weaponName+" and "+found+" "
				            		+player.weapons[index].ammoName);
							
				if (oneWeapon) // Drop a current weapon if player have it, because player can have only one at the same time
				{
					if (maxCountWeapons)
					{
						if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].droppableWeapon == null)  // The player droped current weapon and have no other weapon - find an index to drop
						{
							// Scans downward so the lowest held index from 1 up wins; falls back
							// to the last slot if none is held.
							int weaponForDrop = player.weapons.Length-1;
							for (int j=player.weapons.Length-1;j>=1;--j) // Player holds weapon with lowest index - drop it
								if (player.weapons[j].hasWeapon) weaponForDrop = j;

							player.Drop(weaponForDrop,false);
						}
						else
							player.Drop(player.currentWeapon,false);
					}
				}
					
				player.ActivateWeapon(index, true, false); 					// Activate weapon gameobject, because weapon still is in list - we must deactivate it again
				if (GameStatus.autoselectWeapon)
				{
					player.currentWeapon = player.FindPrimary(index);		// Find a primary index - weapon player pick up can be secondary
					player.BroadcastMessage("SelectCurrentWeapon",player.currentWeapon);
				}
				deleteAfterUse=true;													// Delete weapon pickup
				StartCoroutine(PickupActions());
				weaponTaken=true;
			}
		}
		
		// Covers an ammo pickup, or a weapon pickup the player already holds; only ammo pickups
		// mark themselves used, so a held weapon's pickup can be touched again.
		if (!weaponTaken && player.weapons[index].weapon != null && !maxClipsAmount)
		{
			player.InfoText(found+" "+player.weapons[index].ammoName);
			if (pickupType != PickupType.Weapon)
				used=true;											// Pickup was used if ammo pickup
			StartCoroutine(PickupActions());
		}
					
		if (player.weapons[index].weapon != null && !maxClipsAmount)
		{
			// Adds the full amount and then clamps; amount is zeroed so later contacts add no more
			// clips.
			player.weapons[index].weapon.clips+=amount;					// Set player clips
			player.weapons[index].weapon.clips=Mathf.Min(player.weapons[index].weapon.clips,player.weapons[index].weaponMaxClips);
			amount=0;
		}
	}
	
	public void SetAmount(int newAmount)
	{
		amountMin = newAmount;
		amountMax = newAmount;
	}

	public void OnTriggerStay(Collider col)					// Trigger collision
	{
		// Ignored while a DroppableMover is still moving the pickup.
		if (mover && mover.busy)
			return;

		var player = col.GetComponent<Player>();
		if (used || player == null) return; 			// Player found pickup, use if only once!
		ApplyPickup (player);							// Apply pickup and play actions
	}
	
	public IEnumerator PickupActions()					// Do sounds and delete pickup object
	{
		if (currScore!=0)									// Add score to player
			((LevelStatus)FindObjectOfType(typeof(LevelStatus))).LevelScore(score,pickupType==PickupType.Score);
		if (sound)											// If sound = true..
			LevelStatus.PlayAudioClip(sound, 1, 1, transform.position, pickupVolume);// ...play pickup sound
		if (GetComponent<Animation>() && GetComponent<Animation>().clip)		// Pickup has animation
		{
			GetComponent<Animation>().Play();
			// Destruction waits for the animation clip to end.
			yield return new WaitForSeconds(GetComponent<Animation>().clip.length);// Wait until animation time
		}
		if (deleteAfterUse)									// Delete pickup after use
		{
			Spawner.Destroy(gameObject);					// Kill this object
			// The state is recorded after the object is queued for destruction; it only matters
			// when saveState is on.
			if (saveState)
				SaveState();
		}
	}
	

	public IEnumerator CheckState() // Run only one time per level
	{
		// Yields once; the bool itself is not a wait condition, so the rest runs on the next
		// frame.
		yield return (Time.timeSinceLevelLoad>0);
		// Outside arcade mode the key is prefixed with the level index, so identical names in
		// different levels do not collide.
		objectName=!LevelStatus.gameStatus.arcadeMode ? GameStatus.currLevelIndex+name : name;
		LevelStatus.gameStatus.pickups.Add(name);
		if (deleteIfPlayerHasIt && pickupType == PickupType.Weapon){ // Check if player already has this gun
			if (LevelStatus.player.weapons[index].hasWeapon) // Player gun
				Spawner.Destroy(gameObject);
		}else if (PlayerPrefs.HasKey(objectName) && PlayerPrefs.GetInt("counter"+objectName) == LevelStatus.gameStatus.newGameCounter)  //  Check if find result before - both methods are same, delete or disable, but this version is simplier for new maps
		
			if (!LevelStatus.gameStatus.arcadeMode ? PlayerPrefs.GetInt(objectName) <= LevelStatus.gameStatus.completedQuestsCounter : PlayerPrefs.GetInt(objectName) < GameStatus.currLevelIndex)  // If data from previous levels exist, this object was destroyed				
				Spawner.Destroy(gameObject);
	}
	
	public void SaveState()
	{
		LevelStatus.gameStatus.counterStates.Add("counter"+objectName);
		LevelStatus.gameStatus.saveStates.Add(objectName);
	}
	
	/// <summary>
	/// Deletes both key forms for this name: the plain name in arcade mode, or the name with each
	/// level index otherwise.
	/// </summary>
	public void ResetState() // Used for chapters, remove spawned object state
	{
		if (LevelStatus.gameStatus.arcadeMode)
		{
			if (PlayerPrefs.HasKey("counter"+name))
				PlayerPrefs.DeleteKey("counter"+name);
			if (PlayerPrefs.HasKey(name))
				PlayerPrefs.DeleteKey(name);
		}else
		for (int i = 0; i < LevelStatus.gameStatus.levels.Length; i++){
			if (PlayerPrefs.HasKey("counter"+i+name))
				PlayerPrefs.DeleteKey("counter"+i+name);
			if (PlayerPrefs.HasKey(i+name))
				PlayerPrefs.DeleteKey(i+name);
		}
	}
}
