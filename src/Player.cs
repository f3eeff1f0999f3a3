/*
 * Drives a Unity player character. Awake caches sibling components, child components and scene
 * singletons. Each frame, Update refreshes water state, runs the oxygen, hunger and regeneration
 * meters and handles inventory input, and LateUpdate then redraws the HUD from the same values.
 * Damage enters through ApplyDamage, which splits it between armor and hit points and then starts
 * either the DamageAudioFX muffling coroutine or the Die coroutine. Die hides the player, moves it
 * to the current respawn point, and then either ends the game or restores the player after a
 * delay. Weapon slots are tied to SwitchWeapons pairs, so ownership, counting and selection treat
 * a primary/secondary pair as one weapon.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Player")]
public class Player : MonoBehaviour
{
	/// <summary>
	/// Health, armor, oxygen and food values and their sounds. The damage, meter, inventory and GUI
	/// methods below all read and write this shared state.
	/// </summary>
	public PlayerHealth playerHealth = new PlayerHealth();
	public PlayerGUI playerGUI = new PlayerGUI();
	/// <summary>
	/// Indexed by weapon slot through currentWeapon. UpdateGUI reads weapons[currentWeapon] every
	/// frame, so currentWeapon must stay inside this array.
	/// </summary>
	public Weapons[] weapons = new Weapons[1];
	/// <summary>
	/// Slot index into weapons. Awake passes it to ActivateWeapon, and it is broadcast through
	/// SelectCurrentWeapon after a respawn or a drop.
	/// </summary>
	public int currentWeapon = 1;
	/// <summary>
	/// Compared only against 1 in this class: a value of exactly 1 forces weapon autoselect in
	/// Awake.
	/// </summary>
	public int maxCarriedWeapons = 10;
	public AudioSource weaponChangeSource;
	/// <summary>
	/// Inventory slots. Awake copies each slot's points into maxPoints, so the points set in the
	/// inspector become the refill value whenever one item of a slot is used up.
	/// </summary>
	public Inventory[] inventory;
	public int currentInventory;
	public int maxCarriedHealthBags = 2;
	public int maxCarriedFood = 4;
	/// <summary>
	/// Component type name that Awake looks up by string on every camera under camTransform.
	/// UseDrugs toggles the matches.
	/// </summary>
	public string drugsCameraEffect = "MotionBlur";
	/// <summary>
	/// The key flags only seed the amount of the matching key slots in Awake: 1 if the flag is set,
	/// otherwise 0.
	/// </summary>
	public bool hasFirstKey;
	public bool firstKeyUsed;
	public bool hasSecondKey;
	public bool secondKeyUsed;
	public bool hasThirdKey;
	public bool thirdKeyUsed;
	/// <summary>
	/// The NonSerialized fields below are runtime state that Awake or the per-frame code fills in;
	/// Unity does not save them with the component.
	/// </summary>
	[NonSerialized]
	public GameStatus gameStatus;
	[NonSerialized]
	public LevelStatus levelStateMachine;
	[NonSerialized]
	public Collider col;
	[NonSerialized]
	public CharacterController controller;
	[NonSerialized]
	public CharacterMotor cm;
	[NonSerialized]
	public FPSCamera fpsCam;
	[NonSerialized]
	public TPSCamera tpsCam;
	[NonSerialized]
	public FPSAnimation fpsAnim;
	[NonSerialized]
	public TPSAnimation tpsAnim;
	[NonSerialized]
	public GameObject playerObject;
	[NonSerialized]
	public Transform playerTransform;
	[NonSerialized]
	public PlayerSpeech playerSpeech;
	[NonSerialized]
	public PlayerWeapons playerWeapons;
	[NonSerialized]
	public SwitchWeapons[] switchWeapons;
	[NonSerialized]
	public HeadLookController headLookControl;
	[NonSerialized]
	public RecruitFriend recruitFriend;
	[NonSerialized]
	public WaterInteractions waterScript;
	[NonSerialized]
	public FootPrints footprintsScript;
	[NonSerialized]
	public NavMeshAgent agent;
	[NonSerialized]
	public AudioSource au;
	[NonSerialized]
	public SlowMo timeScaler;
	[NonSerialized]
	public Transform camTransform;
	/// <summary>
	/// inWater and underWater are refreshed each Update and copied to FootPrints; UnderwaterDamage
	/// and the GUI read underWater.
	/// </summary>
	[NonSerialized]
	public bool inWater;
	[NonSerialized]
	public bool underWater;
	[NonSerialized]
	public bool flashlight;
	[NonSerialized]
	public bool primary = true;
	/// <summary>
	/// Set only by the Action coroutine. It is true from the coroutine's start until it resumes on
	/// the next frame.
	/// </summary>
	[NonSerialized]
	public bool action;
	[NonSerialized]
	public bool isDead;
	/// <summary>
	/// Seconds Die waits for the damage animation after a directional, non-explosion death before
	/// it hides the player.
	/// </summary>
	[NonSerialized]
	public float deathTime;
	[NonSerialized]
	public bool hidePlayer;
	[NonSerialized]
	public Vector3[] path;
	/// <summary>
	/// Cached transform. It stays null until the first Start, which lets OnEnable tell a re-enable
	/// from the first enable.
	/// </summary>
	Transform t;
	AudioSource[] aus;
	/// <summary>
	/// The Behaviours captured when the player is hidden, so that showing re-enables exactly the
	/// same set.
	/// </summary>
	Behaviour[] coms;
	List<MonoBehaviour> drugsEffects = new List<MonoBehaviour>();
	/// <summary>
	/// Time before which pain and gasp sounds are suppressed. ApplyDamage and UnderwaterDamage
	/// share it so their sounds do not overlap.
	/// </summary>
	float gotHitTimer = -1f;
	/// <summary>
	/// Latches that make a held axis act once. Each is cleared only when its axis reads exactly
	/// zero.
	/// </summary>
	bool joystickAxe5;
	bool joystickAxe6;
	bool inventoryShown;
	/// <summary>
	/// Requests raised by the NextInventory, PreviousInventory and UseInventory messages. The next
	/// UpdateInventory acts on them and clears them.
	/// </summary>
	bool nextInventory;
	bool previousInventory;
	bool useInventory;
	/// <summary>
	/// The player AudioSource volume captured in Awake. Every one-shot and effect sound this class
	/// plays uses it as its level.
	/// </summary>
	float vol;
	
	/// <summary>
	/// The order of steps matters. camTransform must exist before the drug effects are gathered
	/// under it and DamageFX is parented to it, and switchWeapons must be filled before the final
	/// ActivateWeapon call. camTransform falls back to the third-person camera, so at least one of
	/// the two camera components must be present.
	/// </summary>
	public virtual void Awake()
	{
		col = GetComponent<Collider>();
		controller = GetComponent<CharacterController>();
		au = GetComponent<AudioSource>();
		cm = GetComponent<CharacterMotor>();
		fpsCam = GetComponentInChildren<FPSCamera>();
		tpsCam = GetComponentInChildren<TPSCamera>();
		fpsAnim = GetComponent<FPSAnimation>();
		tpsAnim = GetComponent<TPSAnimation>();
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		levelStateMachine = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		timeScaler = (SlowMo)FindObjectOfType(typeof(SlowMo));
		playerObject = GameObject.FindWithTag("Player");
		playerTransform = playerObject.transform;
		recruitFriend = GetComponent<RecruitFriend>();
		playerWeapons = GetComponentInChildren<PlayerWeapons>();
		switchWeapons = GetComponentsInChildren<SwitchWeapons>();
		headLookControl = GetComponent<HeadLookController>();
		playerSpeech = GetComponent<PlayerSpeech>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		footprintsScript = GetComponentInChildren<FootPrints>();
		agent = GetComponent<NavMeshAgent>();
		// The agent is only used for path data. With updatePosition and updateRotation off, it
		// never moves or turns the transform itself.
		if (agent != null)
		{
			agent.updatePosition = false;
			agent.updateRotation = false;
			agent.ResetPath();
		}
		camTransform = fpsCam != null ? fpsCam.transform : tpsCam.transform;
		// Inactive children are included, so HidePlayer can later reset the pitch on every source.
		aus = GetComponentsInChildren<AudioSource>(true);
		Camera[] camerasInChildren = camTransform.GetComponentsInChildren<Camera>(true);
		MonoBehaviour drugsEffect;
		// Each effect found is kept in drugsEffects and starts disabled until UseDrugs switches it
		// on.
		foreach (Camera camera in camerasInChildren)
		{
			drugsEffect = camera.GetComponent(drugsCameraEffect) as MonoBehaviour;
			if (drugsEffect != null)
			{
				drugsEffects.Add(drugsEffect);
				drugsEffect.enabled = false;
			}
		}
		if (gameStatus == null)
		{
			Debug.Log("GameStatus script not found!");
		}
		if (levelStateMachine == null)
		{
			Debug.Log("LevelStatus script not found!");
		}
		// With a single weapon slot, autoselect is forced on both in the static flag and in the
		// GameStatus instance.
		if (maxCarriedWeapons == 1)
		{
			GameStatus.autoselectWeapon = true;
			gameStatus.autoselectWeapons = GameStatus.autoselectWeapon;
		}
		vol = au.volume;
		// The looping damage source is created only when both clips exist; DamageAudioFX checks
		// the same pair before it touches damageFXau. The source ignores listener volume, so it
		// stays audible while DamageAudioFX lowers AudioListener.volume.
		if (playerHealth.damageFX != null && playerHealth.explosionFX != null)
		{
			playerHealth.damageFXgo = new GameObject("DamageFX");
			playerHealth.damageFXgo.transform.parent = camTransform;
			playerHealth.damageFXgo.transform.localPosition = Vector3.zero;
			playerHealth.damageFXau = playerHealth.damageFXgo.AddComponent<AudioSource>();
			playerHealth.damageFXau.ignoreListenerVolume = true;
			playerHealth.damageFXau.volume = vol;
			playerHealth.damageFXau.playOnAwake = false;
			playerHealth.damageFXau.loop = true;
		}
		for (int n = 0; n < inventory.Length; n++)
		{
			inventory[n].maxPoints = inventory[n].points;
			if (inventory[n].inventoryType == PickupType.FirstKey)
			{
				inventory[n].amount = hasFirstKey ? 1 : 0;
			}
			if (inventory[n].inventoryType == PickupType.SecondKey)
			{
				inventory[n].amount = hasSecondKey ? 1 : 0;
			}
			if (inventory[n].inventoryType == PickupType.ThirdKey)
			{
				inventory[n].amount = hasThirdKey ? 1 : 0;
			}
		}
		// Selection is deferred to a coroutine, so it runs a frame later rather than inside Awake.
		if (Extensions.get_length(inventory) > 0)
		{
			StartCoroutine_Auto(SelectInventory());
		}
		// Marks the starting weapon and its pair partner as owned, and activates the starting
		// weapon's object.
		ActivateWeapon(currentWeapon, true, true);
	}
	
	/// <summary>
	/// Unpauses audio and restores the global listener volume, which DamageAudioFX may have
	/// lowered. On a re-enable (t already set), Start is called again to redo the scope layout. On
	/// the first enable, t is still null and Unity calls Start itself.
	/// </summary>
	public virtual void OnEnable()
	{
		AudioListener.pause = false;
		AudioListener.volume = GameStatus.listenerVolume;
		if (t != null)
		{
			Start();
		}
	}
	
	/// <summary>
	/// Sizes the scope overlay from its texture and records the overlay's aspect ratio and resting
	/// position. The fade components are fetched only on the first run, while t is still null.
	/// </summary>
	public virtual void Start()
	{
		if (playerGUI.scopeGUI != null)
		{
			if (playerGUI.scopeGUI.texture != null)
			{
				// Rect is a struct, so the inset is copied, edited and assigned back, once for the
				// width and once for the height.
				int width = playerGUI.scopeGUI.texture.width;
				Rect inset = playerGUI.scopeGUI.pixelInset;
				inset.width = width;
				playerGUI.scopeGUI.pixelInset = inset;
				int height = playerGUI.scopeGUI.texture.height;
				inset = playerGUI.scopeGUI.pixelInset;
				inset.height = height;
				playerGUI.scopeGUI.pixelInset = inset;
			}
			playerGUI.scopeAspect = playerGUI.scopeGUI.pixelInset.width / playerGUI.scopeGUI.pixelInset.height;
			playerGUI.scopePosition = playerGUI.scopeGUI.transform.position;
			// Example: a 1024x512 texture gives scopeAspect 2. On a 1080-pixel-tall screen, the
			// inset becomes 2376 by 1188 pixels, offset by -512 and -256.
			playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
		}
		if (t == null)
		{
			if (playerGUI.oxigenGUI != null)
			{
				playerGUI.oxigenFadeGUI = (FadeGUITexture)playerGUI.oxigenGUI.GetComponent(typeof(FadeGUITexture));
			}
			if (playerGUI.foodGUI != null)
			{
				playerGUI.foodFadeGUI = (FadeGUITexture)playerGUI.foodGUI.GetComponent(typeof(FadeGUITexture));
			}
		}
		// Assigned last, so the t == null test above can tell whether this is the first run.
		t = transform;
	}
	
	public virtual void Update()
	{
		// Water state comes from WaterInteractions when water effects are enabled, otherwise from
		// comparing heights with the level water. If neither source applies, the previous values
		// stay.
		if (waterScript != null && GameStatus.enableWaterEffects)
		{
			inWater = waterScript.inWater;
			underWater = waterScript.underWater;
		}
		else if (LevelStatus.underwaterScript != null)
		{
			inWater = t.position.y < LevelStatus.underwaterScript.waterLevel;
			// Underwater means the top of the controller capsule is below the water. Example:
			// position y 0, height 2 and center.y 1 put the top at 2, so a water level of 2.5
			// counts as underwater.
			underWater = t.position.y + controller.height * 0.5f + controller.center.y < LevelStatus.underwaterScript.waterLevel;
		}
		if (footprintsScript != null)
		{
			footprintsScript.inWater = inWater;
			footprintsScript.underWater = underWater;
		}
		// UnderwaterDamage also performs health regeneration, which is why it runs when either
		// option is on.
		if (playerHealth.regenerateHealth || playerHealth.underwaterDamage)
		{
			UnderwaterDamage();
		}
		if (playerHealth.hungerDamage)
		{
			HungerDamage();
		}
		if (Extensions.get_length(inventory) > 0)
		{
			UpdateInventory();
		}
	}
	
	public virtual void LateUpdate()
	{
		// Runs after every Update, so the HUD shows this frame's health, meters and weapon values.
		UpdateGUI();
	}
	
	public virtual IEnumerator SelectInventory()
	{
		// Yielding an ordinary value resumes on the next frame, so the first selection happens one
		// frame after Awake.
		yield return Time.timeSinceLevelLoad > 0;
		SelectNextInventory();
	}
	
	/// <summary>
	/// Adds numFound to the slot at index and to GameStatus.itemsFound. If the slot currently shown
	/// is empty, the selection jumps to the found slot so the HUD shows it. An index at or beyond
	/// the inventory length is ignored.
	/// </summary>
	public virtual void FoundItem(int index, int numFound)
	{
		if (Extensions.get_length(inventory) > index)
		{
			if (inventory[currentInventory].amount <= 0)
			{
				currentInventory = index;
			}
			inventory[index].amount += numFound;
			GameStatus.itemsFound += numFound;
			InfoText(Boo.Lang.Runtime.RuntimeServices.op_Addition(inventory[index].inventoryName, " found"));
			SendMessage("GetItem", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void LevelCompleted()
	{
		StartCoroutine_Auto(levelStateMachine.LevelCompleted());
	}
	
	public virtual void WeaponChanged()
	{
		// The change sound is skipped while one is still playing, so rapid switching does not
		// restart it.
		if (weapons[currentWeapon].weaponChangeSound != null && weaponChangeSource != null && !weaponChangeSource.isPlaying)
		{
			weaponChangeSource.clip = weapons[currentWeapon].weaponChangeSound;
			weaponChangeSource.volume = vol;
			weaponChangeSource.Play();
		}
	}
	
	public virtual void Path(Vector3[] p)
	{
		path = p;
	}
	
	/// <summary>
	/// Armor absorbs a share of the damage by type before hit points drop. Example: a 50-point
	/// Bullet hit with armor 30 takes 40 from armor (leaving -10), which turns hasArmor off, so hit
	/// points then lose the full 50. With armor 100, the same hit leaves armor at 60 and costs only
	/// 10 hit points.
	/// </summary>
	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		if (playerHealth.hitPoints <= 0 || isDead)
		{
			return;
		}
		// Armor is reduced whether or not hasArmor is set, and damage types other than these three
		// leave it alone. The clamp below brings armor back up to zero.
		playerHealth.armor -= damageInfo.damageType == DamageType.Strike ? damageInfo.damage * 0.65f
            : damageInfo.damageType == DamageType.Bullet ? damageInfo.damage * 0.8f
            : damageInfo.damageType == DamageType.Explosion ? damageInfo.damage * 0.5f
            : 0;
		if (playerHealth.hasArmor && !(playerHealth.armor > 0))
		{
			playerHealth.hasArmor = false;
			if (playerHealth.armorObject != null)
			{
				playerHealth.armorObject.SetActive(false);
			}
		}
		playerHealth.hitPoints -= playerHealth.hasArmor && !(playerHealth.armor < 0) ? damageInfo.damageType == DamageType.Strike ? damageInfo.damage * 0.35f
            : damageInfo.damageType == DamageType.Bullet ? damageInfo.damage * 0.2f
            : damageInfo.damageType == DamageType.Explosion ? damageInfo.damage * 0.5f
            : damageInfo.damage
            : damageInfo.damage;
		// Clamping keeps both values inside 0..maximum, which the GUI fractions depend on.
		playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
		playerHealth.armor = Mathf.Clamp(playerHealth.armor, 0f, playerHealth.maxArmor);
		// A hit is heavy when hit points end below 20% of maximum or the single hit exceeds 20% of
		// maximum. Example: with a maximum of 100, a 25-point hit is heavy, while a 10-point hit
		// at 50 remaining is light.
		if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || !(damageInfo.damage <= playerHealth.maximumHitPoints * 0.2f))
		{
			damageInfo.heavyDamage = true;
			// gotHitTimer spaces pain sounds 2 to 3 clip lengths apart, and no pain sound plays
			// underwater.
			if (playerHealth.painBig != null && !(Time.time <= gotHitTimer) && !underWater)
			{
				au.PlayOneShot(playerHealth.painBig, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(playerHealth.painBig.length * 2, playerHealth.painBig.length * 3);
			}
		}
		else
		{
			damageInfo.heavyDamage = false;
			if (playerHealth.painLittle != null && !(Time.time <= gotHitTimer) && !underWater)
			{
				au.PlayOneShot(playerHealth.painLittle, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(playerHealth.painLittle.length * 2, playerHealth.painLittle.length * 3);
			}
		}
		if (!(playerHealth.hitPoints > 0))
		{
			// Die ignores repeat calls through isDead, so a second lethal hit in the same frame
			// does no harm.
			StartCoroutine_Auto(Die(damageInfo));
		}
		else
		{
			// The hit animation is skipped while climbing a ladder and for damage with no
			// direction.
			if (!cm.ladderClimbing && damageInfo.direction != Vector3.zero)
			{
				SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			}
			// The muffled-audio effect also starts when the remaining hit points are less than
			// twice the damage. Example: 30 hit points left after a 20-point hit gives a ratio of
			// 1.5, so the effect starts.
			if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || damageInfo.damage > playerHealth.maximumHitPoints * 0.2f || !(playerHealth.hitPoints / damageInfo.damage >= 2))
			{
				StartCoroutine_Auto(DamageAudioFX(damageInfo));
			}
		}
	}
	
	/// <summary>
	/// Called every frame. It either regenerates hit points or, underwater with no oxygen left,
	/// drains them at oxigenSpeed per second. It then separately drains oxygen while underwater and
	/// refills it on the surface.
	/// </summary>
	public virtual void UnderwaterDamage()
	{
		if (playerHealth.hitPoints <= 0 || isDead)
		{
			return;
		}
		// Regeneration runs only while oxygen remains (or drowning is off) and food remains (or
		// hunger is off), so an empty meter stops healing.
		if (playerHealth.regenerateHealth && (playerHealth.oxigenAmount > 0 || !playerHealth.underwaterDamage) && (playerHealth.foodAmount > 0 || !playerHealth.hungerDamage))
		{
			playerHealth.hitPoints += Time.deltaTime * playerHealth.regeneratingSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
		}
		else if (playerHealth.underwaterDamage && underWater && !(playerHealth.oxigenAmount > 0))
		{
			playerHealth.hitPoints -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
			if (playerHealth.gaspBig != null && playerHealth.gaspLittle != null && !(Time.time <= gotHitTimer))
			{
				// Below 20% health the big gasp plays, spaced 2 to 3 clip lengths apart; otherwise
				// the little gasp plays, spaced 4 to 6 lengths apart.
				if (!(playerHealth.hitPoints >= playerHealth.maximumHitPoints * 0.2f))
				{
					au.PlayOneShot(playerHealth.gaspBig, vol);
					gotHitTimer = Time.time + UnityEngine.Random.Range(playerHealth.gaspBig.length * 2, playerHealth.gaspBig.length * 3);
				}
				else
				{
					au.PlayOneShot(playerHealth.gaspLittle, vol);
					gotHitTimer = Time.time + UnityEngine.Random.Range(playerHealth.gaspLittle.length * 4, playerHealth.gaspLittle.length * 6);
				}
			}
			if (!(playerHealth.hitPoints > 0))
			{
				// A drowning death carries zero damage and no direction, so Die skips the wait for
				// the hit animation.
				StartCoroutine_Auto(Die(new DamageInfo(0, Vector3.zero, DamageType.Water, true)));
			}
		}
		if (underWater && playerHealth.underwaterDamage && !(playerHealth.oxigenAmount <= 0))
		{
			playerHealth.oxigenAmount -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0f, playerHealth.maxOxigenAmount);
			// currAmount records the oxygen level while it drains. On surfacing, the breath sound
			// plays only while the oxygen still equals that record, which is the first frame out
			// of the water, and only below 90% oxygen.
			playerHealth.currAmount = playerHealth.oxigenAmount;
		}
		else if (!underWater && playerHealth.underwaterDamage)
		{
			if (playerHealth.breathSound != null && playerHealth.currAmount == playerHealth.oxigenAmount && !(playerHealth.oxigenAmount >= playerHealth.maxOxigenAmount * 0.9f))
			{
				au.PlayOneShot(playerHealth.breathSound, vol);
			}
			// Refill is fixed at 40 per second; from 0 to a maximum of 100 takes 2.5 seconds.
			playerHealth.oxigenAmount += Time.deltaTime * 40f;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0f, playerHealth.maxOxigenAmount);
		}
	}
	
	/// <summary>
	/// Drains food at foodSpeed per second. Once food is empty, hit points drain at twice foodSpeed
	/// until death. The starvation check comes first, so the frame that empties food does not yet
	/// cost any health.
	/// </summary>
	public virtual void HungerDamage()
	{
		if (playerHealth.hitPoints <= 0 || isDead)
		{
			return;
		}
		if (playerHealth.hungerDamage && !(playerHealth.foodAmount > 0))
		{
			playerHealth.hitPoints -= Time.deltaTime * playerHealth.foodSpeed * 2;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
			if (!(playerHealth.hitPoints > 0))
			{
				// A starvation death is reported with DamageType.Fall, zero damage and no
				// direction.
				StartCoroutine_Auto(Die(new DamageInfo(0, Vector3.zero, DamageType.Fall, true)));
			}
		}
		if (playerHealth.hungerDamage && !(playerHealth.foodAmount <= 0))
		{
			playerHealth.foodAmount -= Time.deltaTime * playerHealth.foodSpeed;
			playerHealth.foodAmount = Mathf.Clamp(playerHealth.foodAmount, 0f, playerHealth.maxFoodAmount);
		}
	}
	
	/// <summary>
	/// Muffles the scene after a heavy hit. After 0.2 seconds it silences AudioListener and loops
	/// the damage or explosion clip on damageFXau. It fades out at once without regeneration; with
	/// regeneration, it fades once health is above 30%, at zero, or after death. It ends when the
	/// listener passes 95% of its normal volume or on death, restoring the listener and stopping
	/// the clip.
	/// </summary>
	public virtual IEnumerator DamageAudioFX(DamageInfo damageInfo)
	{
		if (playerHealth.damageFX == null || playerHealth.explosionFX == null)
		{
			yield break;
		}
		playerHealth.explosion = damageInfo.damageType == DamageType.Explosion;
		yield return new WaitForSeconds(0.2f);
		playerHealth.currListenerVolume = 0;
		playerHealth.currFXVolume = vol * GameStatus.listenerVolume;
		float silenceTimeout = Time.time + 5f;
		for (; ; )
		{
			bool fadeOut;
			if (playerHealth.regenerateHealth)
			{
				fadeOut = playerHealth.hitPoints > playerHealth.maximumHitPoints * 0.3f;
				if (!fadeOut)
				{
					fadeOut = !(playerHealth.hitPoints > 0);
				}
				if (!fadeOut)
				{
					fadeOut = isDead;
				}
			}
			else
			{
				fadeOut = true;
			}
			if (fadeOut)
			{
				// During a fade, the listener stays silent for the first 5 seconds and then lerps
				// back slowly. At 60 fps, each frame closes about 0.17% of the gap.
				playerHealth.currListenerVolume = Time.time >= silenceTimeout ? Mathf.Lerp(playerHealth.currListenerVolume, GameStatus.listenerVolume, Time.deltaTime * 0.1f) : 0;
				playerHealth.currFXVolume = Mathf.Lerp(playerHealth.currFXVolume, 0f, Time.deltaTime * 0.12f);
				if (playerHealth.currListenerVolume > GameStatus.listenerVolume * 0.95f || playerHealth.hitPoints <= 0 || isDead)
				{
					AudioListener.volume = GameStatus.listenerVolume;
					playerHealth.damageFXau.volume = 0;
					playerHealth.damageFXau.Stop();
					PlayerSpeech.playing = false;
					yield break;
				}
			}
			// In third-person mode, the listener keeps its normal volume and the effect is silent;
			// only first person gets the muffled mix.
			AudioListener.volume = tpsCam != null ? tpsCam.startThirdPerson ? GameStatus.listenerVolume : playerHealth.currListenerVolume : playerHealth.currListenerVolume;
			playerHealth.damageFXau.volume = tpsCam != null ? tpsCam.startThirdPerson ? 0 : playerHealth.currFXVolume : playerHealth.currFXVolume;
			playerHealth.damageFXau.clip = playerHealth.explosion ? playerHealth.explosionFX : playerHealth.damageFX;
			// Play is not started while the game is paused (timeScale 0).
			if (Time.timeScale != 0 && !playerHealth.damageFXau.isPlaying)
			{
				playerHealth.damageFXau.Play();
			}
			// The flag stays true for as long as the loop runs and is reset on every normal exit
			// above.
			PlayerSpeech.playing = true;
			yield return null;
		}
	}
	
	/// <summary>
	/// Runs once per death, guarded by isDead. It spends a life, plays a random death sound unless
	/// underwater, waits for a directional hit animation, and then hides the player with collisions
	/// off. The transform moves to the current respawn point at once. With lives left, the player
	/// is restored after deadTime; isDead is cleared last, so damage and the meters stay inactive
	/// until then.
	/// </summary>
	public virtual IEnumerator Die(DamageInfo damageInfo)
	{
		if (isDead)
		{
			yield break;
		}
		isDead = true;
		--playerHealth.lives;
		++GameStatus.playerDeaths;
		if (Extensions.get_length(playerHealth.dieSound) != 0 && !underWater)
		{
			// The integer Random.Range excludes its upper bound, so any entry in dieSound can be
			// picked.
			LevelStatus.PlayAudioClip(playerHealth.dieSound[UnityEngine.Random.Range(0, Extensions.get_length(playerHealth.dieSound))], 1f, UnityEngine.Random.Range(0.95f, 1.05f), t.position, vol);
		}
		InfoText("You are dead");
		if (damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero)
		{
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(deathTime);
		}
		HidePlayer(true);
		if (controller != null)
		{
			controller.detectCollisions = false;
		}
		Transform deadReplacement = null;
		if (playerHealth.deadReplacement != null)
		{
			// With FPSAnimation, the corpse is raised by deadOffsetY and told it is not in
			// third-person view. Otherwise it is placed at the player and its bones copy the
			// living model's pose.
			if (fpsAnim != null)
			{
				deadReplacement = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position + Vector3.up * playerHealth.deadOffsetY, t.rotation).GetComponent<Transform>();
				deadReplacement.BroadcastMessage("SwitchView", false, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				deadReplacement = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
				deadReplacement.BroadcastMessage("SwitchView", tpsCam.startThirdPerson, SendMessageOptions.DontRequireReceiver);
				CopyTransformsRecurse(t, deadReplacement);
			}
			deadReplacement.BroadcastMessage("SelectWeapon", currentWeapon, SendMessageOptions.DontRequireReceiver);
			// The corpse prefab must contain a TPSCamera child here, because the level camera
			// switches to it.
			levelStateMachine.ChangeCamera(deadReplacement.GetComponentInChildren<TPSCamera>().transform);
			if (playerHealth.armorObject != null)
			{
				// The armor child is found by the path "corpse name/armor name" and shown or
				// hidden to match hasArmor.
				GameObject currArmorObj = GameObject.Find(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(deadReplacement.name, "/"), playerHealth.armorObject.name));
				if (currArmorObj != null)
				{
					currArmorObj.SetActive(playerHealth.hasArmor);
				}
			}
			// On the last life, the corpse's timed destructor is removed so the corpse stays
			// during game over.
			if (playerHealth.lives <= 0 && deadReplacement.GetComponent<TimedObjectDestructor>() != null)
			{
				Destroy(deadReplacement.GetComponent<TimedObjectDestructor>());
			}
		}
		LevelStatus.pauseMenu.HideGUI(true);
		if (playerHealth.deathSlowsTime)
		{
			// Time runs at a quarter of normal speed until a respawn with lives left sets the
			// multiplier back to 1.
			timeScaler.timeMultiplier = 0.25f;
		}
		// Only the respawn point's yaw is applied; the pitch and roll of the player's current
		// rotation are kept.
		t.position = global::Respawn.currentRespawn.transform.position;
		float initialY;
		initialY = global::Respawn.currentRespawn.transform.rotation.eulerAngles.y;
		Quaternion rot;
		rot = t.rotation;
		Vector3 eul;
		eul = rot.eulerAngles;
		eul.y = initialY;
		rot.eulerAngles = eul;
		t.rotation = rot;
		if (playerHealth.lives <= 0)
		{
			StartCoroutine_Auto(LevelStatus.pauseMenu.GameOver(true));
		}
		else
		{
			yield return new WaitForSeconds(playerHealth.deadTime);
			// An additional level is loaded only when the respawn point names one, one is
			// currently loaded, and the two differ; the coroutine waits for the load to finish.
			if (global::Respawn.currentRespawn.additionalLevel != string.Empty && GameStatus.addLevel != string.Empty && global::Respawn.currentRespawn.additionalLevel != GameStatus.addLevel)
			{
				yield return StartCoroutine(levelStateMachine.LoadAdditionalLevel(global::Respawn.currentRespawn.additionalLevel));
			}
			if (deadReplacement != null)
			{
				Spawner.Destroy(deadReplacement.gameObject);
			}
			HidePlayer(false);
			LevelStatus.pauseMenu.HideGUI(false);
			if (playerHealth.deathSlowsTime)
			{
				timeScaler.timeMultiplier = 1f;
			}
			if (controller != null)
			{
				controller.detectCollisions = true;
			}
			InfoText("One life used");
			playerHealth.hitPoints = playerHealth.maximumHitPoints;
			playerHealth.oxigenAmount = playerHealth.maxOxigenAmount;
			playerHealth.foodAmount = playerHealth.maxFoodAmount;
			// With default options, these broadcasts log an error if no component on this object
			// or its children receives them.
			BroadcastMessage("IsDead");
			BroadcastMessage("SelectCurrentWeapon", currentWeapon);
			LevelStatus.skySystem.soundsScript.inHouse = global::Respawn.currentRespawn.inHouse;
			LevelStatus.skySystem.caves = global::Respawn.currentRespawn.caves;
			LevelStatus.skySystem.soundsScript.SetInHouseEffect();
			LevelStatus.aiZone = global::Respawn.currentRespawn.aiZone;
			levelStateMachine.ChangeCamera(camTransform);
			StartCoroutine_Auto(global::Respawn.currentRespawn.FireEffect());
			isDead = false;
		}
	}
	
	/// <summary>
	/// Skipped while paused or when delta time is zero. It shows the scope overlay while the
	/// current weapon is scoped in, then refreshes the crosshair, weapon icon, inventory texts,
	/// meter bars and counters.
	/// </summary>
	public virtual void UpdateGUI()
	{
		if (Time.deltaTime == 0 || Time.timeScale == 0)
		{
			return;
		}
		if (playerGUI.scopeGUI != null && weapons[currentWeapon].weapon != null && weapons[currentWeapon].weapon.scopeTexture != null && weapons[currentWeapon].weapon.inScope && !LevelStatus.pauseMenu.hideGUI && !isDead)
		{
			playerGUI.scopeGUI.enabled = true;
			playerGUI.scopeGUI.texture = weapons[currentWeapon].weapon.scopeTexture;
			playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
			if ((fpsAnim != null ? fpsAnim.shoot : tpsAnim.shoot))
			{
				Transform sightT;
				sightT = weapons[currentWeapon].weapon.sightTarget;
				Vector3 sightD;
				sightD = sightT.TransformDirection(Vector3.forward);
				// The point 0.3 units ahead of the sight target is mapped to viewport space. Its x
				// and y are clamped to 0.45..0.55 to keep the overlay near the screen centre, and
				// z returns to the resting value.
				playerGUI.scopeGUI.transform.position = Camera.main.WorldToViewportPoint(sightT.position + sightD * 0.3f);
				Vector3 scopePos = playerGUI.scopeGUI.transform.position;
				scopePos.x = Mathf.Clamp(scopePos.x, 0.45f, 0.55f);
				playerGUI.scopeGUI.transform.position = scopePos;
				scopePos = playerGUI.scopeGUI.transform.position;
				scopePos.y = Mathf.Clamp(scopePos.y, 0.45f, 0.55f);
				playerGUI.scopeGUI.transform.position = scopePos;
				scopePos = playerGUI.scopeGUI.transform.position;
				scopePos.z = playerGUI.scopePosition.z;
				playerGUI.scopeGUI.transform.position = scopePos;
			}
			else
			{
				// When not shooting, the overlay eases back to its resting position at a rate of
				// 12 per second.
				playerGUI.scopeGUI.transform.position = Vector3.Lerp(playerGUI.scopeGUI.transform.position, playerGUI.scopePosition, Time.deltaTime * 12);
			}
		}
		else if (playerGUI.scopeGUI != null && playerGUI.scopeGUI.enabled)
		{
			playerGUI.scopeGUI.transform.position = playerGUI.scopePosition;
			playerGUI.scopeGUI.enabled = false;
		}
		if (playerGUI.crosshairGUI != null)
		{
			playerGUI.crosshairGUI.texture = weapons[currentWeapon].crosshairTexture;
			if (!LevelStatus.pauseMenu.hideGUI && !isDead)
			{
				// With auto aim on, the crosshair shows only while an enemy is known and in front
				// of the camera (positive local z).
				playerGUI.crosshairGUI.enabled = !PlayerSpeech.autoAim || (PlayerSpeech.enemy != null && camTransform.InverseTransformPoint(PlayerSpeech.enemy.position).z > 0);
			}
		}
		if (playerGUI.weaponGUI != null)
		{
			playerGUI.weaponGUI.texture = weapons[currentWeapon].weaponTexture;
		}
		if (playerGUI.inventoryGUI != null && Extensions.get_length(inventory) > 0)
		{
			// Empty slots show no texture and no text.
			playerGUI.inventoryGUI.texture = inventory[currentInventory].amount <= 0 ? null : inventory[currentInventory].inventoryTexture;
		}
		if (playerGUI.invNameGUI != null && Extensions.get_length(inventory) > 0)
		{
			playerGUI.invNameGUI.text = inventory[currentInventory].amount <= 0 ? string.Empty : inventory[currentInventory].inventoryName;
		}
		if (playerGUI.invAmountGUI != null && Extensions.get_length(inventory) > 0)
		{
			playerGUI.invAmountGUI.text = inventory[currentInventory].amount <= 0 ? string.Empty : inventory[currentInventory].amount.ToString();
		}
		if (playerGUI.invPointsGUI != null && Extensions.get_length(inventory) > 0)
		{
			playerGUI.invPointsGUI.text = inventory[currentInventory].amount <= 0 ? string.Empty : inventory[currentInventory].points.ToString();
		}
		// Each fraction is clamped to 0..1 and scales its bar width. Example: 75 of 100 hit points
		// with a healthGUIWidth of 200 puts the bar's right edge 150 pixels past its left edge.
		playerHealth.healthFraction = Mathf.Clamp01(playerHealth.hitPoints / playerHealth.maximumHitPoints);
		playerHealth.foodFraction = Mathf.Clamp01(playerHealth.foodAmount / playerHealth.maxFoodAmount);
		playerHealth.armorFraction = Mathf.Clamp01(playerHealth.armor / playerHealth.maxArmor);
		float oxigenFraction;
		oxigenFraction = Mathf.Clamp01(playerHealth.oxigenAmount / playerHealth.maxOxigenAmount);
		if (playerGUI.healthGUI != null)
		{
			Rect healthInset = playerGUI.healthGUI.pixelInset;
			healthInset.xMax = playerGUI.healthGUI.pixelInset.xMin + LevelStatus.pauseMenu.healthGUIWidth * playerHealth.healthFraction;
			playerGUI.healthGUI.pixelInset = healthInset;
		}
		if (playerGUI.oxigenGUI != null)
		{
			// The oxygen bar shows underwater and while oxygen is below maximum, so it stays up
			// after surfacing until it has refilled.
			if ((underWater || !(playerHealth.oxigenAmount >= playerHealth.maxOxigenAmount)) && !LevelStatus.pauseMenu.hideGUI && !isDead)
			{
				if (playerGUI.oxigenFadeGUI != null)
				{
					playerGUI.oxigenFadeGUI.Fade(true);
				}
				else
				{
					playerGUI.oxigenGUI.enabled = true;
				}
				Rect oxigenInset = playerGUI.oxigenGUI.pixelInset;
				oxigenInset.xMax = playerGUI.oxigenGUI.pixelInset.xMin + LevelStatus.pauseMenu.oxigenGUIWidth * oxigenFraction;
				playerGUI.oxigenGUI.pixelInset = oxigenInset;
			}
			else
			{
				if (playerGUI.oxigenFadeGUI != null)
				{
					playerGUI.oxigenFadeGUI.Fade(false);
				}
				else
				{
					playerGUI.oxigenGUI.enabled = false;
				}
			}
		}
		if (playerGUI.foodGUI != null)
		{
			if (playerHealth.hungerDamage && !LevelStatus.pauseMenu.hideGUI && !isDead)
			{
				if (playerGUI.foodFadeGUI != null)
				{
					playerGUI.foodFadeGUI.Fade(true);
				}
				else
				{
					playerGUI.foodGUI.enabled = true;
				}
				Rect foodInset = playerGUI.foodGUI.pixelInset;
				foodInset.xMax = playerGUI.foodGUI.pixelInset.xMin + LevelStatus.pauseMenu.foodGUIWidth * playerHealth.foodFraction;
				playerGUI.foodGUI.pixelInset = foodInset;
			}
			else
			{
				if (playerGUI.foodFadeGUI != null)
				{
					playerGUI.foodFadeGUI.Fade(false);
				}
				else
				{
					playerGUI.foodGUI.enabled = false;
				}
			}
		}
		if (playerGUI.armorGUI != null)
		{
			if (playerHealth.hasArmor && !LevelStatus.pauseMenu.hideGUI && !isDead)
			{
				playerGUI.armorGUI.enabled = true;
				Rect armorInset = playerGUI.armorGUI.pixelInset;
				armorInset.xMax = playerGUI.armorGUI.pixelInset.xMin + LevelStatus.pauseMenu.armorGUIWidth * playerHealth.armorFraction;
				playerGUI.armorGUI.pixelInset = armorInset;
			}
			else
			{
				playerGUI.armorGUI.enabled = false;
			}
		}
		if (playerGUI.livesGUI != null)
		{
			playerGUI.livesGUI.text = playerHealth.lives <= 0 ? string.Empty : playerHealth.lives.ToString();
		}
		if (playerGUI.burstModeGUI != null)
		{
			playerGUI.burstModeGUI.text = weapons[currentWeapon].weapon == null ? string.Empty : weapons[currentWeapon].weapon.burstMode.ToString();
		}
		if (playerGUI.bulletsLeftGUI != null)
		{
			// A "*" marks an empty magazine with clips to spare on an active weapon; otherwise the
			// weapon's own count is shown.
			playerGUI.bulletsLeftGUI.text = weapons[currentWeapon].weapon == null ? string.Empty : weapons[currentWeapon].weapon.bulletsLeft == 0 && weapons[currentWeapon].weapon.clips > 0 && weapons[currentWeapon].weapon.gameObject.activeInHierarchy ? "*" : weapons[currentWeapon].weapon.GetBulletsLeft().ToString();
		}
		if (playerGUI.clipsGUI != null)
		{
			playerGUI.clipsGUI.text = weapons[currentWeapon].weapon == null ? string.Empty : weapons[currentWeapon].weapon.GetClips().ToString();
		}
		if (playerGUI.itemsGUI != null)
		{
			// Counters at zero or below show empty text.
			playerGUI.itemsGUI.text = GameStatus.itemsFound <= 0 ? string.Empty : GameStatus.itemsFound.ToString();
		}
		if (playerGUI.enemiesGUI != null)
		{
			playerGUI.enemiesGUI.text = GameStatus.enemiesKilled <= 0 ? string.Empty : Boo.Lang.Runtime.RuntimeServices.op_Addition("Enemies: ", GameStatus.enemiesKilled);
		}
		if (playerGUI.bossesGUI != null)
		{
			playerGUI.bossesGUI.text = GameStatus.bossesKilled <= 0 ? string.Empty : Boo.Lang.Runtime.RuntimeServices.op_Addition("Bosses: ", GameStatus.bossesKilled);
		}
		if (playerGUI.scoreGUI != null)
		{
			playerGUI.scoreGUI.text = GameStatus.levelScore <= 0 ? string.Empty : Boo.Lang.Runtime.RuntimeServices.op_Addition("Money: ", GameStatus.levelScore);
		}
	}
	
	/// <summary>
	/// Moves the selection to the nearest slot with a positive amount, forward or back, on an axis,
	/// button or message request, and then may use the selected slot. Navigation needs the
	/// inventory GUI to be active. For use, the UseInventory button works regardless, while the
	/// axis and the message need the GUI. Nothing is used while the player is dead.
	/// </summary>
	public virtual void UpdateInventory()
	{
		inventoryShown = playerGUI.inventoryGUI != null && playerGUI.inventoryGUI.gameObject.activeSelf;
		if (inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") > 0.5f || Input.GetButtonDown("NextItem") || nextInventory))
		{
			joystickAxe5 = true;
			nextInventory = true;
			// The loop keeps running after a match, but the cleared flag blocks further matches,
			// so the nearest slot wins.
			for (int i = currentInventory + 1; i < Extensions.get_length(inventory); i++)
			{
				if (nextInventory && inventory[i].amount > 0)
				{
					currentInventory = i;
					nextInventory = false;
				}
			}
			// Cleared even when nothing matched, so a message request never carries over to later
			// frames.
			nextInventory = false;
		}
		else if (inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") < -0.5f || Input.GetButtonDown("PreviousItem") || previousInventory))
		{
			joystickAxe5 = true;
			previousInventory = true;
			for (int i = currentInventory - 1; i >= 0; i -= 1)
			{
				if (previousInventory && inventory[i].amount > 0)
				{
					currentInventory = i;
					previousInventory = false;
				}
			}
			previousInventory = false;
		}
		else if (joystickAxe5 && Input.GetAxis("JoystickAxe5") == 0)
		{
			joystickAxe5 = false;
		}
		if (!isDead && (inventoryShown && (!joystickAxe6 && Input.GetAxis("JoystickAxe6") > 0.5f || useInventory) || Input.GetButtonDown("UseInventory")))
		{
			joystickAxe6 = true;
			if (inventory[currentInventory].inventoryType == PickupType.HealthBag)
			{
				if (inventory[currentInventory].amount > 0 && !(playerHealth.hitPoints >= playerHealth.maximumHitPoints - 1))
				{
					int hitPointsAmount;
					// The gain is zero while oxygen or food is empty. Otherwise it is the bag's
					// remaining points, capped at the missing health. Example: a bag with 30
					// points at 80 of 100 hit points gives 20 and leaves 10 points in the bag.
					hitPointsAmount = playerHealth.oxigenAmount <= 0 || !(playerHealth.foodAmount > 0) ? 0 : inventory[currentInventory].points;
					hitPointsAmount = Mathf.Min(hitPointsAmount, Mathf.RoundToInt(playerHealth.maximumHitPoints - playerHealth.hitPoints));
					InfoText(Boo.Lang.Runtime.RuntimeServices.op_Addition("Health + ", hitPointsAmount));
					// GetHealth is sent only when at least half of health was missing and the gain
					// is at least 10% of maximum.
					if (!(playerHealth.maximumHitPoints - playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.5f) && !(hitPointsAmount < playerHealth.maximumHitPoints * 0.1f))
					{
						SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
					}
					playerHealth.hitPoints += hitPointsAmount;
					playerHealth.hitPoints = Mathf.Min(playerHealth.hitPoints, playerHealth.maximumHitPoints);
					inventory[currentInventory].points -= hitPointsAmount;
					// A bag with no points left is refilled to maxPoints, its amount drops by one,
					// and the selection moves on if the slot is now empty.
					if (inventory[currentInventory].points <= 0)
					{
						inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
						inventory[currentInventory].amount -= 1;
						SelectNextInventory();
					}
				}
			}
			else if (inventory[currentInventory].inventoryType == PickupType.Food)
			{
				if (inventory[currentInventory].amount > 0 && !(playerHealth.foodAmount >= playerHealth.maxFoodAmount - 1))
				{
					int foodPointsAmount;
					foodPointsAmount = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
					InfoText(Boo.Lang.Runtime.RuntimeServices.op_Addition("Hunger - ", foodPointsAmount));
					SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);
					// Eating while the food meter is empty also restores hit points to full.
					if (!(playerHealth.foodAmount > 0))
					{
						playerHealth.hitPoints = playerHealth.maximumHitPoints;
					}
					playerHealth.foodAmount += foodPointsAmount;
					playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
					inventory[currentInventory].points -= foodPointsAmount;
					if (inventory[currentInventory].points <= 0)
					{
						inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
						inventory[currentInventory].amount -= 1;
						SelectNextInventory();
					}
				}
			}
			else if (inventory[currentInventory].inventoryType == PickupType.Drugs && inventory[currentInventory].amount > 0)
			{
				StartCoroutine_Auto(UseDrugs());
			}
			useInventory = false;
		}
		else if (joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0)
		{
			joystickAxe6 = false;
		}
	}
	
	/// <summary>
	/// Runs only when a SlowMo exists and is at normal speed, so doses cannot stack. It fills food
	/// like a meal, uses one whole item, then slows time to a quarter and enables the camera
	/// effects if GameStatus.enableEffects is set. After 15 seconds it restores both.
	/// </summary>
	public virtual IEnumerator UseDrugs()
	{
		if (timeScaler == null || timeScaler.timeMultiplier != 1f)
		{
			yield break;
		}
		InfoText(Boo.Lang.Runtime.RuntimeServices.op_Addition(inventory[currentInventory].inventoryName, " used"));
		SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);
		int pillsAmount;
		pillsAmount = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
		if (!(playerHealth.foodAmount > 0))
		{
			playerHealth.hitPoints = playerHealth.maximumHitPoints;
		}
		playerHealth.foodAmount += pillsAmount;
		playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
		inventory[currentInventory].amount -= 1;
		SelectNextInventory();
		timeScaler.timeMultiplier = 0.25f;
		int i;
		i = 0;
		for (; i < drugsEffects.Count; i++)
		{
			drugsEffects[i].enabled = GameStatus.enableEffects;
		}
		yield return new WaitForSeconds(15f);
		timeScaler.timeMultiplier = 1f;
		i = 0;
		for (; i < drugsEffects.Count; i++)
		{
			drugsEffects[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Acts only when the current slot's amount is exactly zero. It searches forward from that slot
	/// (inclusive) for one with items, then backward. If no slot has items, the index stays where
	/// it is.
	/// </summary>
	public virtual void SelectNextInventory()
	{
		if (inventory[currentInventory].amount == 0)
		{
			int ii;
			ii = currentInventory;
			for (; ii < inventory.Length; ii++)
			{
				if (inventory[ii].amount > 0)
				{
					currentInventory = ii;
					return;
				}
			}
			ii = currentInventory;
			for (; ii >= 0; --ii)
			{
				if (inventory[ii].amount > 0)
				{
					currentInventory = ii;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sums the amounts of every slot of the given type, so duplicate slots of one type add
	/// together; the result is 0 when no slot matches.
	/// </summary>
	public virtual int GetInventoryCount(PickupType invType)
	{
		int n;
		n = 0;
		foreach (Inventory invent in inventory)
		{
			if (invent.inventoryType == invType)
			{
				n += invent.amount;
			}
		}
		return n;
	}
	
	/// <summary>
	/// Message entry point. It only records a request, and only while the inventory GUI is active;
	/// UpdateInventory acts on it.
	/// </summary>
	public virtual void NextInventory()
	{
		if (inventoryShown)
		{
			nextInventory = true;
		}
	}
	
	public virtual void PreviousInventory()
	{
		if (inventoryShown)
		{
			previousInventory = true;
		}
	}
	
	public virtual void UseInventory()
	{
		if (inventoryShown)
		{
			useInventory = true;
		}
	}
	
	/// <summary>
	/// Counts owned, droppable slots, then subtracts one for each SwitchWeapons pair whose two
	/// halves both exist and are owned, so a pair counts once. Example: three owned droppable
	/// slots, two of which form such a pair, give 3 - 1 = 2.
	/// </summary>
	public virtual int GetWeaponsCount()
	{
		int n;
		n = 0;
		int i;
		for (i = 0; i < weapons.Length; i++)
		{
			if (weapons[i].hasWeapon && weapons[i].droppableWeapon != null)
			{
				++n;
			}
		}
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryWeapon != null && weapons[switchWeapon.primaryIndex].hasWeapon && switchWeapon.secondaryWeapon != null && weapons[switchWeapon.secondaryIndex].hasWeapon)
			{
				--n;
			}
		}
		return n;
	}
	
	/// <summary>
	/// Returns true when both indices appear in the same SwitchWeapons entry. Indices that belong
	/// to no pair return false, even when they are equal.
	/// </summary>
	public virtual bool IsSameWeapon(int index, int otherIndex)
	{
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				if (switchWeapon.primaryIndex == otherIndex || switchWeapon.secondaryIndex == otherIndex)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Maps a slot to the primary index of the first pair containing it; a slot in no pair maps to
	/// itself.
	/// </summary>
	public virtual int FindPrimary(int index)
	{
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				return switchWeapon.primaryIndex;
			}
		}
		return index;
	}
	
	/// <summary>
	/// Sets ownership on both halves of every pair that contains index, but only the half matching
	/// index has its object switched. A slot in no pair is left unchanged.
	/// </summary>
	public virtual void ActivateWeapon(int index, bool has, bool activated)
	{
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				if (switchWeapon.primaryWeapon != null)
				{
					weapons[switchWeapon.primaryIndex].hasWeapon = has;
					if (switchWeapon.primaryIndex == index)
					{
						switchWeapon.primaryWeapon.SetActive(activated);
					}
				}
				if (switchWeapon.secondaryWeapon != null)
				{
					weapons[switchWeapon.secondaryIndex].hasWeapon = has;
					if (switchWeapon.secondaryIndex == index)
					{
						switchWeapon.secondaryWeapon.SetActive(activated);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Refuses weapons that cannot be dropped, and refuses when a reselect is requested but fewer
	/// than two weapons would count. The pickup inherits the controller's velocity plus a forward
	/// push of 0.8 to 1.25 times dropSpeed, gets its amount set to zero, and ignores the player's
	/// collider for 2 seconds. With doSelect, the highest owned slot becomes current, mapped to its
	/// pair's primary.
	/// </summary>
	public virtual void Drop(int index, bool doSelect)
	{
		if (weapons[index].droppableWeapon == null || doSelect && GetWeaponsCount() < 2)
		{
			return;
		}
		ActivateWeapon(index, false, false);
		Rigidbody other;
		other = Spawner.Spawn(weapons[index].droppableWeapon.gameObject, weapons[index].dropPosition.position, weapons[index].dropPosition.rotation).GetComponent<Rigidbody>();
		other.velocity = controller.velocity + t.forward * UnityEngine.Random.Range(0.8f, 1.25f) * weapons[index].dropSpeed;
		other.BroadcastMessage("SetAmount", 0, SendMessageOptions.DontRequireReceiver);
		StartCoroutine_Auto(HandleCollisions(other.gameObject));
		if (!doSelect)
		{
			return;
		}
		int i;
		i = 0;
		for (; i < weapons.Length; i++)
		{
			if (weapons[i].hasWeapon)
			{
				currentWeapon = i;
			}
		}
		currentWeapon = FindPrimary(currentWeapon);
		BroadcastMessage("SelectCurrentWeapon", currentWeapon);
	}
	
	public virtual IEnumerator Action()
	{
		// A call while the flag is set only clears it. Otherwise the flag stays true until the
		// coroutine resumes on the next frame.
		if (action)
		{
			action = false;
			yield break;
		}
		action = true;
		yield return action;
		action = false;
	}
	
	public virtual void InfoText(string text)
	{
		// The info text object must carry a TimedFadeText component for the cast below.
		if (playerGUI.infoTextGUI != null)
		{
			((TimedFadeText)playerGUI.infoTextGUI.GetComponent(typeof(TimedFadeText))).Fade(text);
		}
	}
	
	/// <summary>
	/// Hiding snapshots every Behaviour on this object and disables all of them except this one.
	/// Showing re-enables that same snapshot, so a hide must come before any show. Children are
	/// deactivated; on show, the armor child follows hasArmor instead of being forced on. Showing
	/// also resets the pitch of every AudioSource captured in Awake to 1.
	/// </summary>
	public virtual void HidePlayer(bool hide)
	{
		hidePlayer = hide;
		if (hide)
		{
			coms = GetComponents<Behaviour>();
		}
		int i;
		foreach (Behaviour com in coms)
		{
			if (com != this)
			{
				com.enabled = !hide;
			}
		}
		for (i = 0; i < t.childCount; i++)
		{
			if (!hide && t.GetChild(i).gameObject == playerHealth.armorObject)
			{
				playerHealth.armorObject.SetActive(playerHealth.hasArmor);
			}
			else
			{
				t.GetChild(i).gameObject.SetActive(!hide);
			}
		}
		if (!hide)
		{
			foreach (AudioSource source in aus)
			{
				source.pitch = 1f;
			}
		}
	}
	
	/// <summary>
	/// The colliders are captured at spawn. After 2 seconds, collisions are restored only if the
	/// object still exists.
	/// </summary>
	public virtual IEnumerator HandleCollisions(GameObject go)
	{
		Collider[] colliders;
		colliders = go.GetComponentsInChildren<Collider>();
		foreach (Collider other in colliders)
		{
			Physics.IgnoreCollision(other, col, true);
		}
		yield return new WaitForSeconds(2f);
		if (go != null)
		{
			foreach (Collider other in colliders)
			{
				Physics.IgnoreCollision(other, col, false);
			}
		}
	}
	
	/// <summary>
	/// Walks the destination hierarchy and matches each child by name among the direct children of
	/// the source, copying world position and rotation so the corpse takes the same pose. Each
	/// destination collider ignores the player's collider when the matching source object is
	/// active. Unmatched children keep their spawn pose.
	/// </summary>
	public virtual void CopyTransformsRecurse(Transform src, Transform dst)
	{
		Collider dstCollider;
		dstCollider = dst.GetComponent<Collider>();
		if (dstCollider != null)
		{
			if (src.gameObject.activeInHierarchy)
			{
				Physics.IgnoreCollision(dstCollider, col);
			}
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		int i;
		i = 0;
		for (; i < dst.childCount; i++)
		{
			Transform child;
			child = dst.GetChild(i);
			Transform curSrc;
			curSrc = src.Find(child.name);
			if (curSrc != null)
			{
				CopyTransformsRecurse(curSrc, child);
			}
		}
	}
}

#pragma warning restore 1591
