/*
 * Lets the player carry a pair of bags that slow movement and stand in as a weapon while moving.
 * Start stores the normal movement limits and the bags' offsets. Update detects pickup from the
 * inventory slot and applies the slower limits. While the player moves, jumps, falls or climbs,
 * Update selects the bag weapon and puts the bags in the hands; when the player stands still, it
 * restores the previous weapon. LateUpdate orients the bags. RemoveBags undoes everything and is
 * reached through the quest-done save or through IsDead. IsDead relies on the position OnDisable
 * records on death.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Carring The Bags")]
public class CarringTheBags : MonoBehaviour {
	public int bagsWeaponIndex = 7;
	public int bagsInventoryIndex = 12;
	public Transform leftBag;
	public Transform rightBag;
	public Transform leftHand;
	public Transform rightHand;
	public GameObject bagsItemPrefab;
	public float maxForwardSpeed = 1.5f;
	public float maxSidewaysSpeed = 1.5f;
	public float maxBackwardsSpeed = 1.5f;
	public float walkMultiplier = 1.0f;
	[HideInInspector] public bool switched;
	Animation a;
	Transform t;
	Player player;
	UnarmedTPSPlayerCorrections correctionsScript;
	UniversalGun weapon;
	Collider leftStrike;
	Collider rightStrike;
	int currWeapon;
	bool falling;
	bool jump;
	bool carringBags;
	Vector3 leftOrigin;
	Vector3 rightOrigin;
	Vector3 deathPos;
	float currForwardSpeed = 4.0f;
	float currSidewaysSpeed = 4.0f;
	float currBackwardsSpeed = 4.0f;
	float currMultiplier = 0.5f;

	void Start () {
		a = GetComponent<Animation>();
 		t = transform;
		player = GetComponent<Player>();
		correctionsScript = GetComponent<UnarmedTPSPlayerCorrections>();
		// Keeps the movement limits in force at start so RemoveBags can restore them after the
		// slower bag limits are applied.
		currForwardSpeed = correctionsScript.maxForwardSpeed;
		currSidewaysSpeed = correctionsScript.maxSidewaysSpeed;
		currBackwardsSpeed = correctionsScript.maxBackwardsSpeed;
		currMultiplier = correctionsScript.walkMultiplier;
		
		leftStrike = leftBag.GetComponent<Collider>();
		rightStrike = rightBag.GetComponent<Collider>();
		// The strike colliders stay off until the player is airborne with the bags.
		leftStrike.enabled = false;
		rightStrike.enabled = false;
		// The bags are parented to the player just long enough to record their local offsets,
		// which are later used to place them back beside the player.
		leftBag.parent = t;
		rightBag.parent = t;
		leftOrigin = leftBag.localPosition;
		rightOrigin = rightBag.localPosition;
		
		leftBag.gameObject.SetActive(false);
		rightBag.gameObject.SetActive(false);		
	} // Start

	void Update () {
		// On the first frame the inventory slot holds bags, the slower limits are applied, the
		// bags are unparented and shown, and the level or quest goal is revealed. The switched
		// flag stops this from repeating.
		if (!switched && player.inventory[bagsInventoryIndex].amount > 0) {
			correctionsScript.maxForwardSpeed = maxForwardSpeed;
			correctionsScript.maxSidewaysSpeed = maxSidewaysSpeed;
			correctionsScript.maxBackwardsSpeed = maxBackwardsSpeed;
			correctionsScript.walkMultiplier = walkMultiplier;
			
			leftBag.parent = null;
			rightBag.parent = null;
			
			leftBag.gameObject.SetActive(true); 
			rightBag.gameObject.SetActive(true);

			if (LevelStatus.gameStatus.arcadeMode && LevelStatus.questStatus == null && player.levelStateMachine.levelGoal != null) player.levelStateMachine.levelGoal.SetActive(true);			
			else if (LevelStatus.questStatus != null && LevelStatus.questStatus.questGoal != null) LevelStatus.questStatus.questGoal.SetActive(true);
			switched = true;
		}

		if (!switched) return;

		bool movingLocal = player.cm.inputMoveDirection != Vector3.zero;
		// Falling means the fall timer has passed its threshold, no jump is in progress, and
		// vertical speed exceeds 0.01.
		falling = player.tpsAnim.tpsJumping.fallingTimer >= player.tpsAnim.tpsJumping.fallTimeThreshold && !player.tpsAnim.tpsJumping.jump && Mathf.Abs(player.controller.velocity.y) > 0.01f;
		
		// A jump counts only if it began while moving. Once set, it lasts until the jump ends,
		// even if movement input stops.
		if (player.tpsAnim.tpsJumping.jump && movingLocal) jump = true;
		else if (!player.tpsAnim.tpsJumping.jump) jump = false;
		
		carringBags = jump || falling || player.cm.ladderClimbing || movingLocal;

		// When standing still, the previous weapon is restored and the bags are left where they
		// would hang beside the player, unparented so they stay put.
		if (!carringBags) {
			if (player.currentWeapon == bagsWeaponIndex) {
				player.currentWeapon = currWeapon;
				BroadcastMessage("SelectCurrentWeapon", currWeapon, SendMessageOptions.DontRequireReceiver);
				player.weapons[bagsWeaponIndex].hasWeapon = false;
				
				leftBag.parent = null;
				rightBag.parent = null;
				leftBag.position = t.TransformPoint(leftOrigin);
				rightBag.position = t.TransformPoint(rightOrigin);
				leftBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
				rightBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
			}
		}
		else {
			// The bag colliders strike only while the player is in the air.
			leftStrike.enabled = falling || jump;
			rightStrike.enabled = falling || jump;
			player.tpsAnim.aim = false;
			TPSCamera.downSight = false;
			weapon = player.weapons[player.currentWeapon].weapon;
		
			if (player.currentWeapon != bagsWeaponIndex) {
			    // Switching waits for the current weapon to finish firing. For example,
			    // lastFireTime 10, nextFireTime 10.2 and shotTime 0.1 give min(10.4, 10.3) = 10.3,
			    // so the switch happens after 10.3. With no weapon object, the switch is
			    // immediate.
			    if (weapon == null || Time.time > Mathf.Min(weapon.lastFireTime + 0.4f, weapon.nextFireTime + weapon.shotTime)) {
					if (player.tpsAnim.crouch) player.tpsAnim.Crouch();
	
					// Only the first playing change-weapon or reload clip for the current weapon
					// is stopped.
					if (a.IsPlaying("changeWeapon" + player.currentWeapon)) a.Stop("changeWeapon" + player.currentWeapon);
					else if (a.IsPlaying("cchangeWeapon" + player.currentWeapon)) a.Stop("cchangeWeapon" + player.currentWeapon);
					else if (a.IsPlaying("reload" + player.currentWeapon)) a.Stop("reload" + player.currentWeapon);
					else if (a.IsPlaying("creload" + player.currentWeapon)) a.Stop("creload" + player.currentWeapon);
	
					// currWeapon remembers the weapon to give back when the bags are put down or
					// removed.
					currWeapon = player.currentWeapon;
				    player.currentWeapon = bagsWeaponIndex;
					player.weapons[player.currentWeapon].hasWeapon = true;
					BroadcastMessage("SelectCurrentWeapon", bagsWeaponIndex, SendMessageOptions.DontRequireReceiver);
					
					leftBag.parent = leftHand;
					rightBag.parent = rightHand;
					leftBag.localPosition = Vector3.zero;
					rightBag.localPosition = Vector3.zero;
					
					if (weapon == null) correctionsScript.checkAgain = true;
			    }
			}
		}
		
		// Outside arcade mode, a Done quest saves the bags as delivered. This line is reached only
		// while switched is true.
		if (!LevelStatus.gameStatus.arcadeMode && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done) StartCoroutine(SaveBagsState());
	} // Update
	
	void LateUpdate () {
		if (switched && carringBags) {
			// In the air, the bags keep the hands' rotation. Otherwise they hang upright in world
			// space following the player's yaw, turned a further -90 degrees on a ladder.
			if (falling || jump) {
				leftBag.localRotation = Quaternion.identity;
				rightBag.localRotation = Quaternion.identity;			
			}
			else {
				leftBag.rotation = Quaternion.Euler(-90, !player.cm.ladderClimbing ? t.eulerAngles.y : t.eulerAngles.y - 90, 0);
				rightBag.rotation = Quaternion.Euler(-90, !player.cm.ladderClimbing ? t.eulerAngles.y : t.eulerAngles.y - 90, 0);
			}
		}
	} // LateUpdate
	
	/// <summary>
	/// Clears switched and the bag slot at once, so Update neither takes the bags up again nor
	/// saves twice. After one frame it lowers the item count and writes resume keys for
	/// the previous weapon, no bag weapon and zero bags, then removes the bags.
	/// </summary>
	public IEnumerator SaveBagsState () {
		switched = false;
		player.inventory[bagsInventoryIndex].amount = 0;
		yield return null;

		GameStatus.itemsFound--;
		PlayerPrefs.SetInt("resumecurrentWeapon", currWeapon);
		PlayerPrefs.SetInt("resumehasWeapon" + bagsWeaponIndex, 0);
		PlayerPrefs.SetInt("resumeinvAmount" + bagsInventoryIndex, 0);
		PlayerPrefs.SetInt("resumeitemsFound", GameStatus.itemsFound);
		RemoveBags();
	} // SaveBagsState

	/// <summary>
	/// Undoes the pickup: restores the stored limits, reparents and hides the bags at their
	/// offsets, gives back the remembered weapon and empties the bag slot.
	/// </summary>
	public void RemoveBags () {
		switched = false;
		correctionsScript.maxForwardSpeed = currForwardSpeed;
		correctionsScript.maxSidewaysSpeed = currSidewaysSpeed;
		correctionsScript.maxBackwardsSpeed = currBackwardsSpeed;
		correctionsScript.walkMultiplier = currMultiplier;
		
		leftBag.parent = t;
		rightBag.parent = t;
		leftBag.position = t.TransformPoint(leftOrigin);
		rightBag.position = t.TransformPoint(rightOrigin);
		leftBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
		rightBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);		
		
		leftBag.gameObject.SetActive(false); 
		rightBag.gameObject.SetActive(false);
		
		player.currentWeapon = currWeapon;
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		player.weapons[bagsWeaponIndex].hasWeapon = false;
		player.inventory[bagsInventoryIndex].amount = 0;
		if (player.weapons[player.currentWeapon].weapon == null) correctionsScript.checkAgain = true;
	} // RemoveBags
	
	/// <summary>
	/// Drops the bags 1 unit above the position recorded in OnDisable. It also lowers the
	/// found-item count and hides the goal again before removing the bags.
	/// </summary>
	public void IsDead () {
		if (switched) {
			GameStatus.itemsFound--;
			Spawner.Spawn(bagsItemPrefab, new Vector3(deathPos.x, deathPos.y + 1.0f, deathPos.z), Quaternion.identity);
			if (LevelStatus.gameStatus.arcadeMode && LevelStatus.questStatus == null && player.levelStateMachine.levelGoal != null) player.levelStateMachine.levelGoal.SetActive(false);
			else if (LevelStatus.questStatus != null && LevelStatus.questStatus.questGoal != null) LevelStatus.questStatus.questGoal.SetActive(false);
			RemoveBags();
		}
	} // IsDead
	
	IEnumerator CheckBags () {
		yield return null;
		leftBag.gameObject.SetActive(switched); 
		rightBag.gameObject.SetActive(switched);
	} // CheckBags
	
	void OnEnable () {
		// t is null before Start runs, so the first enable is skipped. Later enables wait a frame
		// and show the bags only if they are being carried.
		if (t != null) StartCoroutine(CheckBags());
	} // OnEnable

	void OnDisable () {
		if (switched) {
			// On death, the position is kept for IsDead and the bag weapon is taken away.
			if (player.isDead) {
				deathPos = t.position;
				player.weapons[bagsWeaponIndex].hasWeapon = false;
			}
			else if (LevelStatus.gameStatus.arcadeMode && !player.hidePlayer) {
				// In arcade mode, leaving with bags zeros the next level's saved bag amount. The
				// last level has no next entry, so nothing is written.
				if (GameStatus.currLevelIndex < player.gameStatus.levels.Length - 1) PlayerPrefs.SetInt((GameStatus.currLevelIndex + 1).ToString() + "invAmount" + bagsInventoryIndex, 0);
			}
		}
	} // OnDisable
} // CarringTheBags class
