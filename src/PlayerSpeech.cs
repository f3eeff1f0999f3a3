/*
 * Gives the player character a voice. Each frame, Update picks the nearest visible enemy and
 * friend and works out view and aim state, which it publishes through static fields. It then plays
 * clips on the player's audio source when targets are spotted, shot, lost or killed, and when a
 * friend stands nearby. Clips go through three coroutines that share the static playing flag:
 * MaySpeak stays silent while that flag is set, while PrioritySpeak and IndexedSpeak stop the
 * current clip and play anyway. Most line kinds keep a timer field holding the earliest Time.time
 * they may repeat. Start must run before Update because it caches the player, the camera, the base
 * volume and the base seek range.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech")]
public class PlayerSpeech : MonoBehaviour
{
	/// <summary>
	/// Enemies farther than this are not seen. Update lowers it by 2 in one third-person aiming
	/// case and restores it from origSeekRange otherwise.
	/// </summary>
	public float seekRange;

	/// <summary>
	/// A friend must be strictly closer than this, with no enemy seen, for conversationTimer to
	/// count up.
	/// </summary>
	public float conversationDistance;

	/// <summary>
	/// Sight range for friends in CanSeeTarget, and the radius of the sphere that collects friends
	/// to mark as detected.
	/// </summary>
	public float friendLostDistance;

	public AudioClip[] atLevelStartSound;

	public float atLevelStartDelay;

	public AudioClip[] triggeredSound;

	public AudioClip[] noKeySound;

	public AudioClip[] getHealthSound;

	public AudioClip[] getLifeSound;

	public AudioClip[] getFoodSound;

	public AudioClip[] getItemSound;

	public AudioClip[] friendDetectionSound;

	/// <summary>
	/// Minimum gap between friend-detection checks. It is also a grace period after level load,
	/// during which friends are recorded without a line being spoken.
	/// </summary>
	public float friendDetectionInterval;

	public AudioClip[] conversationSound;

	/// <summary>
	/// Seconds of continuous closeness to a friend before a conversation line plays.
	/// </summary>
	public float conversationInterval;

	public AudioClip[] friendlyShootSound;

	/// <summary>
	/// Base cooldown for both friendlyShootSound and friendDeadSound, which share
	/// friendlyShootTimer.
	/// </summary>
	public float friendlyShootInterval;

	public AudioClip[] friendSearchSound;

	public float friendSearchInterval;

	/// <summary>
	/// After a seen friend has been out of sight this long, friendDetected is cleared and search
	/// lines stop.
	/// </summary>
	public float friendSearchingTime;

	public AudioClip[] friendDeadSound;

	public AudioClip[] enemyDetectionSound;

	public AudioClip[] enemyTalkSound;

	public float enemyTalkInterval;

	public AudioClip[] inSightSound;

	public float inSightInterval;

	public AudioClip[] shootSound;

	public float shootInterval;

	public AudioClip[] enemySearchSound;

	public float enemySearchInterval;

	/// <summary>
	/// After a detected enemy has been out of sight this long, wasDetected is cleared and search
	/// lines stop.
	/// </summary>
	public float enemySearchingTime;

	public AudioClip[] currEnemyDeadSound;

	public float currEnemyDeadInterval;

	public AudioClip[] enemyDeadSound;

	public float enemyDeadInterval;

	/// <summary>
	/// The default of -1 sets every bit, so rays and overlap tests consider all layers.
	/// </summary>
	public LayerMask layerMask;

	[HideInInspector]
	public Transform oldFriend;

	public Commands commands;

	[NonSerialized]
	public static bool playing;

	[NonSerialized]
	public static bool autoAim;

	[NonSerialized]
	public static bool downSight;

	[NonSerialized]
	public static bool fpsView;

	[NonSerialized]
	public static bool tpsView;

	[NonSerialized]
	public static bool fightOn;

	[NonSerialized]
	public static Transform enemy;

	[NonSerialized]
	public static Transform currEnemy;

	[NonSerialized]
	public static Vector3 targetDir;

	[NonSerialized]
	public static Quaternion enemyRotation;

	[NonSerialized]
	public static Vector3 fightCamDir;

	[NonSerialized]
	public static Quaternion fightCamRot;

	[NonSerialized]
	public static Vector3 fightCamNewDir;

	[NonSerialized]
	public static Quaternion fightCamNewRot;

	[HideInInspector]
	public Transform friend;

	[HideInInspector]
	public bool wasDetected;

	[HideInInspector]
	public float friendDistance;

	[HideInInspector]
	public global::System.Collections.Generic.List<Transform> detectedFriends;

	private Player player;

	private Transform originalHeadLookTarget;

	private Transform forwardTransform;

	/// <summary>
	/// The last enemy hit by a shot ray. If the vanished enemy is this one, the current-enemy death
	/// line is chosen.
	/// </summary>
	private Transform currentEnemy;

	private Camera cam;

	/// <summary>
	/// Damage component of the current friend; hitPoints at or below zero makes a vanished friend
	/// count as dead.
	/// </summary>
	private CharacterDamage cd;

	private float origSeekRange;

	/// <summary>
	/// Earliest Time.time at which the enemy may be picked again.
	/// </summary>
	private float enemyAimTimer;

	/// <summary>
	/// Angle between the chosen enemy direction and the player's forward, written by
	/// FindClosestEnemy.
	/// </summary>
	private float enemyAngle;

	/// <summary>
	/// Last measured enemy distance. It is kept while enemy is null.
	/// </summary>
	private float enemyDistance;

	private float conversationTimer;

	private float enemyTalkTimer;

	private float inSightTimer;

	private float shootTimer;

	private float friendDetectionTimer;

	private float friendlyShootTimer;

	private float friendSearchTimer;

	private float friendSearchingTimer;

	private float enemySearchTimer;

	private float enemySearchingTimer;

	private float currEnemyDeadTimer;

	private float enemyDeadTimer;

	private bool enemyVisible;

	/// <summary>
	/// Set on first sight and never cleared in this class, so enemyDetectionSound is tried only
	/// once.
	/// </summary>
	private bool enemyDetected;

	private bool friendDetected;

	/// <summary>
	/// True after a conversation line. It is reset when the friend leaves conversation range or an
	/// enemy is seen.
	/// </summary>
	private bool played;

	/// <summary>
	/// Base volume read in Start and restored before every clip.
	/// </summary>
	private float vol;

	public PlayerSpeech()
	{
		seekRange = 30f;
		conversationDistance = 4f;
		friendLostDistance = 30f;
		atLevelStartDelay = 1f;
		friendDetectionInterval = 1f;
		conversationInterval = 10f;
		friendlyShootInterval = 2f;
		friendSearchInterval = 30f;
		friendSearchingTime = 40f;
		enemyTalkInterval = 10f;
		inSightInterval = 10f;
		shootInterval = 10f;
		enemySearchInterval = 30f;
		enemySearchingTime = 40f;
		currEnemyDeadInterval = 10f;
		enemyDeadInterval = 10f;
		layerMask = -1;
		commands = new Commands();
		detectedFriends = new global::System.Collections.Generic.List<Transform>();
		// Timers start at -1 so the first "Time.time <= timer" test already fails and the line may
		// play at once.
		enemyAimTimer = -1f;
		enemyTalkTimer = -1f;
		inSightTimer = -1f;
		shootTimer = -1f;
		friendDetectionTimer = -1f;
		friendlyShootTimer = -1f;
		currEnemyDeadTimer = -1f;
		enemyDeadTimer = -1f;
	}

	public virtual void Start()
	{
		player = GetComponent<Player>() as Player;
		if (player.headLookControl != null)
		{
			originalHeadLookTarget = player.headLookControl.targetTransform;
		}
		// Uses the TPS camera's cameraR when a TPS camera exists, otherwise the Camera on
		// camTransform. The field of view in visibility tests comes from it.
		cam = ((!(player.tpsCam != null)) ? player.camTransform.GetComponent(typeof(Camera)) : player.tpsCam.cameraR) as Camera;
		origSeekRange = seekRange;
		vol = player.au.volume;
		if (Extensions.get_length(atLevelStartSound) != 0)
		{
			StartCoroutine_Auto(MaySpeak(atLevelStartSound, atLevelStartDelay));
		}
	}

	/// <summary>
	/// Because playing is static, this clears it for every instance, not just this one.
	/// </summary>
	public virtual void OnEnable()
	{
		playing = false;
		played = false;
		friendDetected = false;
		wasDetected = false;
	}

	public virtual void Update()
	{
		// When a detected enemy becomes null or inactive, at most one death line is tried. The
		// current-enemy line wins if it was the last one shot; otherwise the general line plays
		// within seekRange. wasDetected is cleared either way.
		if (wasDetected)
		{
			if (enemy == null || !enemy.gameObject.activeSelf)
			{
				if (Extensions.get_length(currEnemyDeadSound) != 0 && enemy == currentEnemy && !(Time.time <= currEnemyDeadTimer))
				{
					StartCoroutine_Auto(MaySpeak(currEnemyDeadSound, 0.5f));
					// Example: with an interval of 10, the next allowed time falls 7.5 to 12.5
					// seconds from now.
					currEnemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * currEnemyDeadInterval;
				}
				else if (Extensions.get_length(enemyDeadSound) != 0 && !(enemyDistance >= seekRange) && !(Time.time <= enemyDeadTimer))
				{
					StartCoroutine_Auto(MaySpeak(enemyDeadSound, 0.5f));
					enemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyDeadInterval;
				}
				wasDetected = false;
			}
		}
		if (friendDetected && (friend == null || !friend.gameObject.activeSelf))
		{
			// The check uses seekRange, not friendLostDistance, and the cd cached for the last
			// seen friend.
			if (cd != null && !(cd.hitPoints > 0) && Extensions.get_length(friendDeadSound) != 0 && !(friendDistance >= seekRange) && !(Time.time <= friendlyShootTimer))
			{
				StartCoroutine_Auto(MaySpeak(friendDeadSound, 0.1f));
				friendlyShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * friendlyShootInterval;
			}
			friendDetected = false;
		}
		// The enemy is re-picked after 0.3 s plus up to 0.6 s scaled by enemyAngle: 0° gives 0.3
		// s, 90° gives 0.6 s and 180° gives 0.9 s. The second FindClosestEnemy call rewrites
		// enemyAngle.
		if (!(Time.time <= enemyAimTimer) && (UnityEngine.Object)FindClosestEnemy() != null)
		{
			enemy = FindClosestEnemy();
			enemyAimTimer = Time.time + 0.3f + 0.6f * (enemyAngle / 180f);
		}
		// Friend is only replaced when a visible one is found, so a friend out of sight stays
		// referenced for the search logic.
		if ((UnityEngine.Object)FindClosestFriend() != null)
		{
			friend = FindClosestFriend().transform;
		}
		downSight = player.gameStatus.autoAim.autoAiming && ((player.fpsCam != null && FPSCamera.downSight) || (player.tpsCam != null && TPSCamera.downSight));
		fpsView = player.fpsCam != null || !player.gameStatus.autoAim.relativeToPlayer || (player.tpsCam != null && (!player.tpsCam.startThirdPerson || TPSCamera.downSight || GameStatus.fightCamera));
		tpsView = player.tpsCam != null && player.tpsCam.startThirdPerson && !TPSCamera.downSight;
		if ((UnityEngine.Object)enemy != null)
		{
			targetDir = enemy.root.position - player.playerTransform.root.position;
			// Always true in first-person view. Otherwise the enemy must lie within 75% of the
			// camera FOV, for example 45° at a 60° FOV.
			enemyVisible = fpsView || Vector3.Angle(player.camTransform.TransformDirection(Vector3.forward), targetDir) < cam.fieldOfView * 0.75f;
			targetDir.y = 0f;
			enemyRotation = Quaternion.LookRotation(targetDir, Vector3.up);
		}
		// flag is an enemy seen within seekRange, flag2 a friend seen within friendLostDistance,
		// flag3 aiming, and flag4 a busy animation.
		bool flag = CanSeeTarget(enemy, seekRange);
		bool flag2 = CanSeeTarget(friend, friendLostDistance);
		bool flag3 = (player.fpsAnim != null) ? player.fpsAnim.aim : player.tpsAnim.aim;
		bool flag4 = (player.fpsAnim != null) ? FPSAnimation.busy : TPSAnimation.busy;
		if ((UnityEngine.Object)enemy != null)
		{
			enemyDistance = Vector3.Distance(player.playerTransform.root.position, enemy.position);
		}
		autoAim = (player.gameStatus.autoAim.autoAiming && player.weapons[player.currentWeapon].enableAutoAiming && flag && flag3 && !flag4);
		fightOn = (GameStatus.fightCamera && autoAim && enemyDistance > 2f);
		// CanSeeTarget already ran with this frame's range, so the change takes effect next frame.
		// Example: 30 becomes 28.
		seekRange = ((tpsView && player.gameStatus.autoAim.autoAiming && !autoAim && flag3 && !enemyVisible) ? (origSeekRange - 2f) : origSeekRange);
		if ((UnityEngine.Object)friend != null && friend.gameObject.activeInHierarchy)
		{
			friendDistance = Vector3.Distance(player.playerTransform.position, friend.position);
			if (Extensions.get_length(conversationSound) != 0 && !(friendDistance >= conversationDistance) && !flag)
			{
				conversationTimer += Time.deltaTime;
				if (!(conversationTimer <= conversationInterval) && !played)
				{
					FriendlyAI component = friend.root.GetComponent(typeof(FriendlyAI)) as FriendlyAI;
					if ((UnityEngine.Object)component != null)
					{
						// The friend must have some conversation clip. The same random index and
						// the clip length are handed to its Conversation method.
						if (Extensions.get_length(component.conversationSound) != 0 || Extensions.get_length(component.conversationTransmit) != 0)
						{
							int num3 = UnityEngine.Random.Range(0, Extensions.get_length(conversationSound));
							StartCoroutine_Auto(IndexedSpeak(conversationSound[num3], 0f));
							component.Conversation(num3, conversationSound[num3].length);
							played = true;
						}
					}
				}
			}
			else
			{
				conversationTimer = 0f;
				played = false;
			}
			if (flag2)
			{
				if (Extensions.get_length(friendDetectionSound) != 0 && !(Time.time <= friendDetectionTimer))
				{
					bool flag5 = false;
					for (int num4 = 0; num4 < detectedFriends.Count; num4++)
					{
						if ((UnityEngine.Object)friend == detectedFriends[num4])
						{
							flag5 = true;
						}
					}
					// Runs when the friend is not listed yet, or while still inside the post-load
					// grace period. It records every Friend-tagged collider in range, with no
					// layer mask, and speaks only outside fades, intros and fights after the grace
					// period.
					if (!flag5 || !(Time.timeSinceLevelLoad >= friendDetectionInterval))
					{
						Collider[] array = Physics.OverlapSphere(player.playerTransform.position, friendLostDistance);
						foreach (Collider collider in array)
						{
							if (collider.CompareTag("Friend"))
							{
								detectedFriends.Add(collider.transform);
							}
						}
						if (!GameStatus.fade && !LevelStatus.introIsPlaying && !LevelStatus.fight && !(Time.timeSinceLevelLoad < friendDetectionInterval))
						{
							StartCoroutine_Auto(MaySpeak(friendDetectionSound, 0.3f));
						}
					}
					friendDetectionTimer = Time.time + friendDetectionInterval;
				}
				if ((UnityEngine.Object)oldFriend != friend)
				{
					cd = (friend.root.GetComponent(typeof(CharacterDamage)) as CharacterDamage);
					oldFriend = friend;
				}
				friendSearchTimer = 0f;
				friendSearchingTimer = 0f;
				friendDetected = true;
			}
			else if (friendDetected)
			{
				// While a seen friend is out of sight, a search line plays every
				// friendSearchInterval seconds until friendSearchingTime runs out.
				friendSearchTimer += Time.deltaTime;
				friendSearchingTimer += Time.deltaTime;
				if (Extensions.get_length(friendSearchSound) != 0 && !(friendSearchTimer <= friendSearchInterval))
				{
					StartCoroutine_Auto(MaySpeak(friendSearchSound, 0.5f));
					friendSearchTimer = 0f;
				}
				if (!(friendSearchingTimer <= friendSearchingTime))
				{
					friendDetected = false;
				}
			}
		}
		// A ray is cast straight out from the current weapon's sight target; it drives both the
		// in-sight line and the shot reactions.
		if ((UnityEngine.Object)player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null)
		{
			Transform sightTarget = player.weapons[player.currentWeapon].weapon.sightTarget;
			Vector3 direction = sightTarget.TransformDirection(Vector3.forward);
			Ray ray = new Ray(sightTarget.position, direction);
			RaycastHit hitInfo = default(RaycastHit);
			bool flag6;
			if ((UnityEngine.Object)player.fpsAnim != null)
			{
				flag6 = (flag3 && FPSCamera.downSight);
			}
			else
			{
				flag6 = (flag3 && TPSCamera.downSight);
			}
			// The in-sight line needs aiming down sights with the ray on an Enemy-tagged object,
			// while CanSeeTarget reported no enemy this frame.
			if (flag6 && !flag && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)layerMask) && hitInfo.transform.tag == "Enemy" && Extensions.get_length(inSightSound) != 0 && !(Time.time <= inSightTimer))
			{
				StartCoroutine_Auto(MaySpeak(inSightSound, 0.3f));
				inSightTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * inSightInterval;
			}
			bool flag7 = (player.fpsAnim != null) ? player.fpsAnim.shoot : player.tpsAnim.shoot;
			if (flag7 && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)layerMask))
			{
				// Shooting an enemy marks it as detected, points nearby friends at it and sends
				// OnFire to its root.
				if (hitInfo.transform.tag == "Enemy")
				{
					currentEnemy = hitInfo.transform;
					wasDetected = true;
					SendEnemy(currentEnemy);
					hitInfo.transform.root.SendMessage("OnFire", SendMessageOptions.DontRequireReceiver);
					if (Extensions.get_length(shootSound) != 0 && !(Time.time <= shootTimer))
					{
						StartCoroutine_Auto(MaySpeak(shootSound, 0.1f));
						shootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * shootInterval;
					}
				}
				else if (hitInfo.transform.tag == "Friend")
				{
					hitInfo.transform.root.SendMessage("FriendlyFire", SendMessageOptions.DontRequireReceiver);
					if (Extensions.get_length(friendlyShootSound) != 0 && !(Time.time <= friendlyShootTimer))
					{
						StartCoroutine_Auto(MaySpeak(friendlyShootSound, 0.1f));
						friendlyShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * friendlyShootInterval;
					}
				}
			}
		}
		if (flag)
		{
			if ((UnityEngine.Object)player.tpsAnim != null)
			{
				player.tpsAnim.stopWaiting = true;
				if (player.headLookControl != null)
				{
					// The head looks at the enemy in third person when enemy-looking is on and the
					// player is not aiming, or when auto-aim is active. Otherwise it returns to
					// the original target.
					player.headLookControl.targetTransform = ((player.tpsCam.startThirdPerson && ((player.tpsAnim.lookAtEnemies && !flag3) || autoAim)) ? enemy : originalHeadLookTarget);
				}
			}
			else
			{
				player.fpsAnim.stopWaiting = true;
			}
			if (Extensions.get_length(enemyDetectionSound) != 0 && !enemyDetected)
			{
				StartCoroutine_Auto(MaySpeak(enemyDetectionSound, 0.5f));
			}
			// wasDetected is read before it is set below. On a first sighting this line plays only
			// if an earlier shot already set it.
			if (Extensions.get_length(enemyTalkSound) != 0 && wasDetected && !(Time.time <= enemyTalkTimer))
			{
				StartCoroutine_Auto(MaySpeak(enemyTalkSound, 0.5f));
				SendEnemy(enemy);
				enemyTalkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyTalkInterval;
			}
			enemySearchTimer = 0f;
			enemySearchingTimer = 0f;
			enemyDetected = true;
			wasDetected = true;
		}
		else
		{
			if ((UnityEngine.Object)player.tpsAnim != null)
			{
				player.tpsAnim.stopWaiting = false;
				if (player.headLookControl != null)
				{
					// The head turns to a seen friend only in third person with friend-looking
					// enabled and no aiming.
					player.headLookControl.targetTransform = ((player.tpsAnim.lookAtFriends && flag2 && !flag3 && player.tpsCam.startThirdPerson) ? friend : originalHeadLookTarget);
				}
			}
			else
			{
				player.fpsAnim.stopWaiting = false;
			}
			// Lost enemy: a search line plays every enemySearchInterval seconds. After
			// enemySearchingTime, wasDetected is cleared, so no death line follows.
			if ((UnityEngine.Object)enemy != null && wasDetected)
			{
				enemySearchTimer += Time.deltaTime;
				enemySearchingTimer += Time.deltaTime;
				if (Extensions.get_length(enemySearchSound) != 0 && !(enemySearchTimer <= enemySearchInterval))
				{
					StartCoroutine_Auto(MaySpeak(enemySearchSound, 0.5f));
					enemySearchTimer = 0f;
				}
				if (!(enemySearchingTimer <= enemySearchingTime))
				{
					wasDetected = false;
				}
			}
		}
	}

	/// <summary>
	/// Sends SetEnemy with the given enemy to the root of each Friend-tagged collider within
	/// seekRange on layerMask.
	/// </summary>
	public virtual void SendEnemy(Transform enemy)
	{
		Collider[] array = Physics.OverlapSphere(player.playerTransform.position, seekRange, (int)layerMask);
		foreach (Collider collider in array)
		{
			if (collider.CompareTag("Friend"))
			{
				collider.transform.root.SendMessage("SetEnemy", enemy, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void TriggeredSound(int index)
	{
		if (Extensions.get_length(triggeredSound) != 0)
		{
			// Only emptiness of the array is checked; index picks the clip directly.
			StartCoroutine_Auto(IndexedSpeak(triggeredSound[index], 0f));
		}
	}

	/// <summary>
	/// Goes through MaySpeak, so it stays silent if another clip is playing when the delay ends.
	/// </summary>
	public virtual void NoKey()
	{
		StartCoroutine_Auto(MaySpeak(noKeySound, 1f));
	}

	public virtual void GetHealth()
	{
		StartCoroutine_Auto(PrioritySpeak(getHealthSound, 0.3f));
	}

	public virtual void GetLife()
	{
		StartCoroutine_Auto(PrioritySpeak(getLifeSound, 1f));
	}

	public virtual void GetFood()
	{
		StartCoroutine_Auto(PrioritySpeak(getFoodSound, 0.3f));
	}

	/// <summary>
	/// itemsFound acts as a 1-based clip index. With 3 clips, itemsFound 2 plays clip 1, and
	/// itemsFound 4 falls back to a random clip that interrupts playback.
	/// </summary>
	public virtual void GetItem()
	{
		if (Extensions.get_length(getItemSound) != 0 && Extensions.get_length(getItemSound) >= GameStatus.itemsFound)
		{
			StartCoroutine_Auto(IndexedSpeak(getItemSound[GameStatus.itemsFound - 1], 1f));
		}
		else
		{
			StartCoroutine_Auto(PrioritySpeak(getItemSound, 1f));
		}
	}

	/// <summary>
	/// Does nothing for an empty array, and only clears playing when underwater. The playing check
	/// happens after the delay, then a random clip plays at base volume and the flag clears after
	/// the clip's length.
	/// </summary>
	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
	{
		if (Extensions.get_length(sound) != 0)
		{
			if (player.underWater)
			{
				playing = false;
			}
			else
			{
				yield return new WaitForSeconds(delay);
				if (!playing)
				{
					playing = true;
					player.au.clip = sound[UnityEngine.Random.Range(0, Extensions.get_length(sound))];
					player.au.loop = false;
					player.au.volume = vol;
					player.au.Play();
					yield return new WaitForSeconds(player.au.clip.length);
					playing = false;
				}
			}
		}
	}

	/// <summary>
	/// Like MaySpeak, but it stops whatever is playing and does not check playing first.
	/// </summary>
	public virtual IEnumerator PrioritySpeak(AudioClip[] sound, float delay)
	{
		if (Extensions.get_length(sound) != 0)
		{
			if (player.underWater)
			{
				playing = false;
			}
			else
			{
				yield return new WaitForSeconds(delay);
				playing = true;
				player.au.Stop();
				player.au.clip = sound[UnityEngine.Random.Range(0, Extensions.get_length(sound))];
				player.au.loop = false;
				player.au.volume = vol;
				player.au.Play();
				yield return new WaitForSeconds(player.au.clip.length);
				playing = false;
			}
		}
	}

	/// <summary>
	/// Plays one given clip, interrupting the current one; a null clip is skipped.
	/// </summary>
	public virtual IEnumerator IndexedSpeak(AudioClip sound, float delay)
	{
		if (!(sound == null))
		{
			if (player.underWater)
			{
				playing = false;
			}
			else
			{
				yield return new WaitForSeconds(delay);
				playing = true;
				player.au.Stop();
				player.au.clip = sound;
				player.au.loop = false;
				player.au.volume = vol;
				player.au.Play();
				yield return new WaitForSeconds(player.au.clip.length);
				playing = false;
			}
		}
	}

	/// <summary>
	/// Speaks the addressee clip numberedSound[toWhom + 1] first (toWhom 0 uses element 1), waits
	/// its length, then the command clip. Commands 1 to 5 map to move, return, cease fire, fire at
	/// will and dismiss; other numbers add nothing.
	/// </summary>
	public virtual IEnumerator SayCommand(int commandNumber, int toWhom)
	{
		if (Extensions.get_length(commands.numberedSound) != 0)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.numberedSound[toWhom + 1], 0f));
			yield return new WaitForSeconds(commands.numberedSound[toWhom + 1].length);
		}
		if (commandNumber == 1)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.moveToSound, 0f));
		}
		else if (commandNumber == 2)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.returnSound, 0f));
		}
		else if (commandNumber == 3)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.ceaseFireSound, 0f));
		}
		else if (commandNumber == 4)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.fireAtWillSound, 0f));
		}
		else if (commandNumber == 5)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.dismissSound, 0f));
		}
	}

	/// <summary>
	/// Waits 0.3 s, then yielding a bool only waits one frame, and the "there" clip interrupts
	/// whatever plays.
	/// </summary>
	public virtual IEnumerator SayCommandWhere()
	{
		yield return new WaitForSeconds(0.3f);
		yield return !playing;
		StartCoroutine_Auto(IndexedSpeak(commands.thereSound, 0f));
	}

	/// <summary>
	/// A target is seen when it is active, within distanceToTarget, and inside a view cone. The
	/// cone is 75% of the camera FOV around camera forward in first person, or thirdPersonMaxAngle
	/// around player forward otherwise. The first linecast hit must also be the target itself; as a
	/// side effect forwardTransform is set.
	/// </summary>
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		bool result;
		if (target == null || !target.gameObject.activeInHierarchy)
		{
			result = false;
		}
		else if (!(Vector3.Distance(player.playerTransform.position, target.position) <= distanceToTarget))
		{
			result = false;
		}
		else
		{
			forwardTransform = ((!fpsView) ? player.playerTransform : player.camTransform);
			if (!(Vector3.Angle(forwardTransform.TransformDirection(Vector3.forward), target.position - player.playerTransform.position) <= ((!fpsView) ? player.gameStatus.autoAim.thirdPersonMaxAngle : (cam.fieldOfView * 0.75f))))
			{
				result = false;
			}
			else
			{
				RaycastHit hitInfo = default(RaycastHit);
				result = (Physics.Linecast(player.playerTransform.position, target.position, out hitInfo, (int)layerMask) && hitInfo.transform == target);
			}
		}
		return result;
	}

	/// <summary>
	/// In one mode, when auto-aim is off or the fight camera has a visible enemy beyond
	/// aimToClosestRange, it picks the visible enemy best aligned with camera forward; the start
	/// value of -10 lets any dot product beat it. Otherwise it picks the nearest visible enemy by
	/// squared distance. When none is found, enemyAngle is measured from camera forward.
	/// </summary>
	public virtual Transform FindClosestEnemy()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("Enemy");
		Transform result = null;
		float num2 = float.PositiveInfinity;
		Vector3 position = player.playerTransform.position;
		Vector3 forward = player.camTransform.TransformDirection(Vector3.forward);
		Vector3 result2 = forward;
		float num4 = -10f;
		foreach (GameObject gameObject in array)
		{
			Transform transform = gameObject.transform;
			if (!player.gameStatus.autoAim.autoAiming || (GameStatus.fightCamera && (UnityEngine.Object)enemy != null && enemyVisible && !(enemyDistance <= LevelStatus.gameStatus.autoAim.aimToClosestRange)))
			{
				Vector3 vector = Vector3.Normalize(transform.position - position);
				float num6 = Vector3.Dot(vector, forward);
				if (!(num6 <= num4) && CanSeeTarget(transform, seekRange))
				{
					result = transform;
					num4 = num6;
					result2 = vector;
				}
			}
			else
			{
				Vector3 vector2 = transform.position - position;
				float sqrMagnitude = vector2.sqrMagnitude;
				if (!(sqrMagnitude >= num2) && CanSeeTarget(transform, seekRange))
				{
					result = transform;
					num2 = sqrMagnitude;
					result2 = vector2;
				}
			}
		}
		enemyAngle = Vector3.Angle(result2, player.playerTransform.TransformDirection(Vector3.forward));
		return result;
	}

	/// <summary>
	/// Returns the nearest friend seen within friendLostDistance by squared distance, or null.
	/// </summary>
	public virtual GameObject FindClosestFriend()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("Friend");
		GameObject result = null;
		float num = float.PositiveInfinity;
		Vector3 position = player.playerTransform.position;
		foreach (GameObject gameObject in array)
		{
			Vector3 vector = gameObject.transform.position - position;
			float sqrMagnitude = vector.sqrMagnitude;
			if (!(sqrMagnitude >= num) && CanSeeTarget(gameObject.transform, friendLostDistance))
			{
				result = gameObject;
				num = sqrMagnitude;
			}
		}
		return result;
	}

	public virtual void Main()
	{
	}
}
