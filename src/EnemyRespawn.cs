/*
 * Spawns waves of prefabs from one randomly chosen RandomEnemy entry when the player comes within
 * spawnRange. On each update interval it also turns the spawned objects on or off, destroys them
 * or drops them from tracking, based on camera distance, view direction, AI zone and cave state,
 * and keeps the LevelStatus enemy, friend and boss alive counters in step. Start validates the
 * prefabs and sets the sign of counter, SetRandom picks the entry and wave size, and RunAgain
 * schedules CheckEnemies with InvokeRepeating. CheckEnemies starts the Respawn coroutine, which
 * waits, picks a spawn point, places the wave and configures each object through SetParams.
 * OnDisable cancels polling, destroys everything tracked and reverts the counters; OnEnable and
 * RestartRespawn schedule polling again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/Enemy Respawn")]
public class EnemyRespawn : MonoBehaviour {
	/// <summary>
	/// Game condition CheckEnemies requires before starting Respawn; SpecificTime also uses
	/// timeFrom and timeTo.
	/// </summary>
	public RespawnIf respawnType = RespawnIf.AllCases;
	/// <summary>
	/// ItemFound spawns only while GameStatus.itemsFound equals this value exactly.
	/// </summary>
	public int foundItemNumber = 1; 
	/// <summary>
	/// Exclusive window on skySystem.time; if timeFrom &gt;= timeTo the window wraps, so from 22 to
	/// 6 spawns when time &gt; 22 or time &lt; 6.
	/// </summary>
	public float timeFrom;
	public float timeTo = 1;
	/// <summary>
	/// When false, the area resets whenever the player leaves spawnRange; when true, a reset also
	/// needs oneTimeEveryDay (see CheckEnemies).
	/// </summary>
	public bool oneTimeRespawn = true;
	public bool oneTimeEveryDay = true;
	public bool checkPlayerOnStart;
	public bool doNotSpawnIfBossAlive;
	/// <summary>
	/// Objects behind the camera are dropped at enableMinRange instead of disableRange, and spawn
	/// points behind the camera are skipped.
	/// </summary>
	public bool streetTrafficMode;
	/// <summary>
	/// Clamped to 0..1 and rolled once per RunAgain; a failed roll schedules no polling.
	/// </summary>
	public float onStartProbability = 1f;
	/// <summary>
	/// Rolled once each time the player enters spawnRange while a new wave is allowed.
	/// </summary>
	public float inRangeProbability = 1f;
	public float spawnRange = 50;
	/// <summary>
	/// Minimum distance from the player for a visible respawn point.
	/// </summary>
	public float minSpawnRange = 5;
	/// <summary>
	/// Camera distance beyond which tracked objects are deactivated and spawn points rejected.
	/// </summary>
	public float disableRange = 200;
	/// <summary>
	/// Must stay below disableRange; Start resets it to 75%, so disableRange 200 gives 150.
	/// </summary>
	public float enableMinRange = 150;
	/// <summary>
	/// Minimum distance used instead of the others for points or objects behind the camera.
	/// </summary>
	public float invisibleMinRange = 5;
	public float updateInterval = 1;
	public string gizmoName;
	/// <summary>
	/// Auto makes Start infer enemy or friend from the prefabs' damage components.
	/// </summary>
	public PrefabRecognition prefabRecognition = PrefabRecognition.Auto;
	public RandomEnemy[] randomEnemy = new RandomEnemy[1];
	/// <summary>
	/// 0 means any zone; otherwise objects are active and spawned only while LevelStatus.aiZone
	/// matches.
	/// </summary>
	public int aiZone;
	public bool disableInCaves;
	public bool disablePathfinding;
	public bool selectEnemyWeapon = true;
	public int weaponIndex;
	/// <summary>
	/// Each set* flag makes SetParams copy the paired value onto the spawned AI; unset flags leave
	/// the prefab's value.
	/// </summary>
	public bool setSightRange;
	public float sightRange = 40.0f;
	public bool setAttackRange;
	public float attackRange = 50.0f;
	public bool setFlee;
	public float fleeProbability = 0.1f;
	public bool setRetreat;
	public float retreatProbability = 0.2f;
	public bool setShootRange;
	public float shootRange = 30.0f;
	public bool setCloserRange;
	public float dontComeCloserRange = 5.0f;
	public bool setBurstIntervalMin;
	public float burstIntervalMin = 0.5f;
	public bool setBurstIntervalMax;
	public float burstIntervalMax = 1.0f;
	public bool setBurstTimeMin;
	public float burstTimeMin = 0.05f;
	public bool setBurstTimeMax;
	public float burstTimeMax = 0.3f;
	public bool setMinDistToPlayer;
	public float minDistanceToPlayer = 3.0f;
	public bool setMaxDistToPlayer;
	public float maxDistanceToPlayer = 6.0f;
	public bool setPlayerLostDist;
	public float playerLostDistance = 50.0f;
	public bool setWaypointDistance;
	public float pickNextWaypointDistance = 1.0f;
	public bool setShoot;
	public bool shootEnemies = true;
	public bool setMove;
	public bool moveTowardsEnemies = true;
	public bool setSearch;
	public bool searchForEnemies = true;
	/// <summary>
	/// Size of the next wave, set by SetRandom; Start skips SetRandom when it is already non-zero.
	/// </summary>
	[HideInInspector] public int numberOfEnemies;
	/// <summary>
	/// True while a new wave may spawn; Respawn clears it after a wave and CheckEnemies sets it
	/// again on reset.
	/// </summary>
	[HideInInspector] public bool wasOutside = true;
	/// <summary>
	/// Spawned or added objects being tracked; null and dead entries are removed in CheckEnemies.
	/// </summary>
	[HideInInspector] public List<GameObject> arr = new List<GameObject>();	
	/// <summary>
	/// If set, each spawned object receives ForceEnemy with it; cleared after each wave.
	/// </summary>
	[HideInInspector] public Transform currEnemy;
	Transform t;
	/// <summary>
	/// Permits a single inRangeProbability roll per entry into spawnRange.
	/// </summary>
	bool allow = true;
	bool probability;
	/// <summary>
	/// Recomputed only for SpecificTime; otherwise stays true.
	/// </summary>
	bool timeToRespawn = true;
	/// <summary>
	/// True while a Respawn coroutine waits, so calls made during the wait do nothing.
	/// </summary>
	bool respawnDelay;
	/// <summary>
	/// Sky day of the last wave, compared for oneTimeEveryDay resets.
	/// </summary>
	int day = 1;
	/// <summary>
	/// Sign marks the group: positive counts as enemies, negative as friends, zero updates neither
	/// counter.
	/// </summary>
	int counter;
	[HideInInspector] public int enemyIndex;
	/// <summary>
	/// Index into the entry's waypointsGroupName, rolled per spawn and read by SetParams.
	/// </summary>
	int randomNumber;
	
	/// <summary>
	/// t is only set when Start succeeds, so this restarts polling after a re-enable but not on the
	/// first enable.
	/// </summary>
	public void OnEnable () {
		if (t != null)
 			RunAgain();
	}

 	public void Start () {
 		// An empty entry array disables the component.
 		if (randomEnemy.Length == 0) {
			Debug.LogError("Enemy Prefab was not assigned!", transform);
			enabled = false;
		}
 		else {
			if (prefabRecognition == PrefabRecognition.Auto) {
				// k counts non-null prefabs, n counts those with CharacterDamage or
				// DamageReceiver, and counter adds 1 for an enemy or boss and subtracts 1
				// otherwise.
				int k = 0, n = 0;
				for (var i=0; i<randomEnemy.Length; i++) 
					if (randomEnemy[i].enemyPrefab.Length != 0) {
						for (var j=0; j<randomEnemy[i].enemyPrefab.Length; j++)
							if (randomEnemy[i].enemyPrefab[j] != null) {
								k++;
								var cd = randomEnemy[i].enemyPrefab[j].GetComponent<CharacterDamage>();
								var dr = randomEnemy[i].enemyPrefab[j].GetComponent<DamageReceiver>();
								if (cd != null) {
									n ++;
									if (cd.isEnemy || cd.isBoss) counter ++; else counter --;
								}
								else if (dr != null) {
									n ++;	
									if (dr.isEnemy || dr.isBoss) counter ++; else counter --;
								}
							}
							else {
								Debug.LogError("Enemy Prefab was not assigned!", transform);	
		 						enabled = false;												
								return;
							}
					}
					else {
						Debug.LogError("Enemy Prefab was not assigned!", transform);	
		 				enabled = false;												
						return;
					}
				// Accepts all enemies (counter == k), all friends (counter == -k) or none scripted
				// (counter 0, n 0); two enemies plus one plain prefab gives counter 2, k 3 and
				// fails.
				if ((counter == 0 && n != 0) || (counter != 0 && Mathf.Abs(counter) != k)) {
					Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);	
		 			enabled = false;												
					return;
				}
	 		}	
			else if (prefabRecognition == PrefabRecognition.Enemy) counter = randomEnemy.Length;
			else if (prefabRecognition == PrefabRecognition.Friend) counter = -randomEnemy.Length;
			// Marks Start as done for OnEnable and RestartRespawn.
			t = transform;
			if (!(enableMinRange < disableRange)) enableMinRange = disableRange * 0.75f;
			// The first wave may already be rolled by LevelStatus, which counts it.
			if (numberOfEnemies == 0) SetRandom();
			RunAgain();
		}
 	}
 	
 	public void RunAgain () {
		if (!(UnityEngine.Random.value <= Mathf.Clamp01(onStartProbability))) return;
		if (checkPlayerOnStart) CheckEnemies();
		// A random first delay staggers spawners that share the same interval.
		var r = UnityEngine.Random.Range(0, updateInterval);
 		InvokeRepeating("CheckEnemies", r, updateInterval);
	}
	
	public void SetRandom () {
		enemyIndex = UnityEngine.Random.Range(0, randomEnemy.Length);
		// A 3 by 2 grid gives 6; without a grid, one per prefab in the entry.
		numberOfEnemies = randomEnemy[enemyIndex].spawnInGrid ? randomEnemy[enemyIndex].gridX * randomEnemy[enemyIndex].gridY : randomEnemy[enemyIndex].enemyPrefab.Length;
	}	

	public void CheckEnemies () {
		// Player distance from the spawner drives the spawnRange trigger below.
		float d = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);
		if (respawnType == RespawnIf.SpecificTime) timeToRespawn = timeFrom < timeTo ? LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo : LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo;
		// While anything is tracked the reset branch below is skipped, so a new wave waits until
		// arr is empty.
		if (arr.Count > 0) {
			for (var i=0; i<arr.Count; i++) if (arr[i] != null) {
				float dist = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);
				var behind = false;
				// Only computed within disableRange; an angle over 90 degrees from camera forward
				// means behind the camera.
				if (dist < disableRange) behind = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), arr[i].transform.position - LevelStatus.currCamera.position) > 90;
				var cd = arr[i].GetComponent<CharacterDamage>();
				var dr = arr[i].GetComponent<DamageReceiver>();
				var isBoss = (cd != null && cd.isBoss) || (dr != null && dr.isBoss);
				var allowSpawn = true;
				// Enemies reactivate only under the boss rule, below maxEnemies (0 or less means
				// no cap) and farther than enableMinRange in view or invisibleMinRange behind;
				// friends use maxFriends and recruits skip the distance test.
				if (counter > 0) allowSpawn = (!doNotSpawnIfBossAlive || LevelStatus.bossAliveCount <= 0) && (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies) && (dist > (!behind ? (float) enableMinRange : (float) invisibleMinRange));
				else if (counter < 0) allowSpawn = (!doNotSpawnIfBossAlive || LevelStatus.bossAliveCount <= 0) && (LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends) && ((dist > (!behind ? (float) enableMinRange : (float) invisibleMinRange)) || IsRecruit(arr[i]));
				// Deactivated when too far, outside the active AI zone, or in caves with
				// disableInCaves unless a recruit; counters drop so they match only active
				// objects.
				if (arr[i].activeSelf) 
					if (dist > (!(streetTrafficMode && behind != false) ? disableRange : enableMinRange) || aiZone != 0 && aiZone != LevelStatus.aiZone || disableInCaves && LevelStatus.skySystem.caves && !IsRecruit(arr[i])) {
						arr[i].SetActive(false);
						if (isBoss) LevelStatus.bossAliveCount--;
						if (counter > 0) LevelStatus.enemyAliveCount--;
						else if (counter < 0) LevelStatus.friendAliveCount--;
					}
				// Reactivation waits while GameStatus.fade is set; objects without damage scripts
				// skip the allowSpawn test.
				if (!GameStatus.fade && !arr[i].activeSelf) 
					if (dist < (!(streetTrafficMode && behind != false) ? disableRange : enableMinRange))
						if (aiZone == 0 || aiZone == LevelStatus.aiZone)
 							if (!disableInCaves || !LevelStatus.skySystem.caves || IsRecruit(arr[i]))
								if (cd != null|| dr != null) {
									if (allowSpawn) {
											arr[i].SetActive(true);								
											// Weapon is selected again on every reactivation.
											if (selectEnemyWeapon) arr[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
											if (isBoss) LevelStatus.bossAliveCount++;
											if (counter > 0) LevelStatus.enemyAliveCount++;
											else if (counter < 0) LevelStatus.friendAliveCount++;
									}
								}
								else {
									arr[i].SetActive(true);
									if (counter > 0) LevelStatus.enemyAliveCount++;
									else if (counter < 0) LevelStatus.friendAliveCount++;
								}
				// Outside the time window and beyond disableRange, non-recruits are destroyed
				// through Spawner.
				if (dist > disableRange && !timeToRespawn && !IsRecruit(arr[i])) Spawner.Destroy(arr[i]);
				// Dead objects stop being tracked here; counters are not changed by this line.
				if ((cd != null && cd.hitPoints <= 0) || (dr != null && !(dr.hitPoints > 0))) arr.RemoveAt(i);
			}
			else arr.RemoveAt(i);
		}
		else if (!wasOutside) {
			// oneTimeRespawn false resets once the player is beyond spawnRange; with
			// oneTimeEveryDay it resets on a new sky day, or for SpecificTime once the window
			// closes.
			var reset = !oneTimeRespawn ? d > spawnRange : oneTimeEveryDay && (respawnType != RespawnIf.SpecificTime ? day != LevelStatus.skySystem.day : !timeToRespawn);
			// A failed roll also resets once the player leaves, giving a fresh roll on the next
			// entry.
			if (reset || (!probability && d > spawnRange)) {
				day = LevelStatus.skySystem.day;
				wasOutside = true;
				allow = true;
			}
		}

   		if (allow && wasOutside && d < spawnRange) {
			probability = Random.value <= inRangeProbability;
			// A failed roll blocks spawning until the reset above.
			if (!probability) wasOutside = false;
			allow = false;
		}
		// Runs every interval while in range; an unmet condition below simply retries next time.
		if (probability && wasOutside && d < spawnRange) {
    		switch(respawnType) {
    			case RespawnIf.AllCases:
   					StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerHasFirstKey:
    				if (LevelStatus.player.hasFirstKey)
   						StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerUsedFirstKey:
    				if (LevelStatus.player.firstKeyUsed)
	   					StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerHasSecondKey:
    				if (LevelStatus.player.hasSecondKey)
   						StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerUsedSecondKey:
    				if (LevelStatus.player.secondKeyUsed)
	   					StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerHasThirdKey:
    				if (LevelStatus.player.hasThirdKey)
   						StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.PlayerUsedThirdKey:
    				if (LevelStatus.player.thirdKeyUsed)
	   					StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.ItemFound:
    				// Exact match, so finding more items than foundItemNumber no longer spawns.
    				if (GameStatus.itemsFound == foundItemNumber)
	   					StartCoroutine(Respawn()); 
    			break;
    			case RespawnIf.SpecificTime:
    				if (timeToRespawn)
	   					StartCoroutine(Respawn()); 
    			break;
   			}
  		}
	}

	public IEnumerator Respawn () {
		// During a fade, spawning goes ahead only with checkPlayerOnStart.
		if (checkPlayerOnStart || !GameStatus.fade)
			if (!respawnDelay) {
				if (!respawnDelay) {
					respawnDelay = true;
					// Random wait between the entry's min and max delay.
					yield return new WaitForSeconds(UnityEngine.Random.Range(randomEnemy[enemyIndex].respawnDelayMin, randomEnemy[enemyIndex].respawnDelayMax));
				}
				respawnDelay = false;
				var alive = false;
				// True when the whole wave would pass the cap: maxEnemies 10, 7 alive, wave of 4
				// gives 11 and skips it, leaving wasOutside set for a retry.
				if (counter > 0) alive = LevelStatus.maxEnemies > 0 ? LevelStatus.enemyAliveCount + numberOfEnemies > LevelStatus.maxEnemies : false;
				else if (counter < 0) alive = LevelStatus.maxFriends > 0 ? LevelStatus.friendAliveCount + numberOfEnemies > LevelStatus.maxFriends : false;
				// Rechecked after the delay, since the player or zone may have changed meanwhile.
				if (wasOutside && !alive && (aiZone == 0 || aiZone == LevelStatus.aiZone) && (!disableInCaves || !LevelStatus.skySystem.caves)) {
					var aiZones = new List<GameObject>();
					var aZone = false;
					var d = 0f;
					// Visible points: measured from the player root in front or the camera behind;
					// kept only beyond minSpawnRange (invisibleMinRange behind) and within
					// disableRange of the camera.
					foreach (var sp in randomEnemy[enemyIndex].respawnPoint) {
						aZone = false;
						// The behind test only runs in traffic mode or when invisibleMinRange <
						// minSpawnRange; traffic mode then drops points behind the camera.
						if (streetTrafficMode || !(invisibleMinRange >= minSpawnRange)) aZone = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), sp.transform.position - LevelStatus.currCamera.position) > 90;
						d = Vector3.Distance(sp.transform.position, !aZone ? LevelStatus.player.playerTransform.root.position : LevelStatus.currCamera.position);
						if (!streetTrafficMode || !aZone) 
							if (!(d <= (!aZone ? minSpawnRange : invisibleMinRange)) && !(Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position) >= disableRange)) aiZones.Add(sp);
					}
					// Invisible points are measured from the camera, with enableMinRange as the
					// minimum in front.
					foreach (var sp in randomEnemy[enemyIndex].invSpawnPoint) {
						aZone = false;
						if (streetTrafficMode || !(invisibleMinRange >= enableMinRange)) aZone = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), sp.transform.position - LevelStatus.currCamera.position) > 90;
						d = Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position);
						if (!streetTrafficMode || !aZone) 
							if (!(d <= (!aZone ? enableMinRange : invisibleMinRange)) && !(Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position) >= disableRange)) aiZones.Add(sp);
					}
					// No usable point ends the coroutine with wasOutside still true, so a later
					// poll retries.
					if (aiZones.Count == 0) yield break;
					var respSp = aiZones[UnityEngine.Random.Range(0, aiZones.Count)];
					// Cleared when the chosen point is an invisible one, which suppresses the
					// effect and sound for the rest of the wave.
					var b = true;
					if (!randomEnemy[enemyIndex].spawnInGrid) {
						for (var i = 0; i < numberOfEnemies; i++) {
							// Evenly spaced on a circle: 4 enemies sit at 0, 90, 180 and 270
							// degrees at radius, using enemyPrefab[i] in order.
							var a = i * Mathf.PI * 2 / numberOfEnemies;
							var newPos = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * randomEnemy[enemyIndex].radius;
							var spPos = newPos + respSp.transform.position;							
							var enemy = randomEnemy[enemyIndex].enemyPrefab[i];
							// A non-boss stops the wave when bosses are alive and
							// doNotSpawnIfBossAlive is set, leaving the already spawned part and
							// wasOutside true.
							if (IsBoss(enemy)) LevelStatus.bossAliveCount++;
							else if (doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0) yield break;
							var currnEnemy = Spawner.Spawn(enemy, spPos, respSp.transform.rotation);
							arr.Add(currnEnemy);
							if (counter > 0) LevelStatus.enemyAliveCount++;
							else if (counter < 0) LevelStatus.friendAliveCount++;
							randomNumber = UnityEngine.Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);
							SetParams(currnEnemy);
							if (randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
   								if (!Physics.Linecast(spPos + Vector3.up, LevelStatus.currCamera.position, LevelStatus.player != null ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : (int) -1)) {
									if (randomEnemy[enemyIndex].invSpawnPoint.Length != 0) 
										foreach (var sp in randomEnemy[enemyIndex].invSpawnPoint) if (sp == respSp) b = false;
									if (b) {
										if (randomEnemy[enemyIndex].respawnEffect != null) Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, spPos, respSp.transform.rotation);
										if (randomEnemy[enemyIndex].respawnSound != null) LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1, UnityEngine.Random.Range(0.9f, 1.1f), spPos, randomEnemy[enemyIndex].respawnVolume);
									}
								}
						}
					}
					else {
						// Grid cells are offset by spacing on x and z, each gets a random prefab
						// and a random yaw.
						for (var y = 0; y < randomEnemy[enemyIndex].gridY; y++) {
							for (var x = 0; x < randomEnemy[enemyIndex].gridX; x++) {
								var newPos = new Vector3(x, 0, y) * randomEnemy[enemyIndex].spacing;
								var spPos = newPos + respSp.transform.position;							
								var enemy = randomEnemy[enemyIndex].enemyPrefab[UnityEngine.Random.Range(0, randomEnemy[enemyIndex].enemyPrefab.Length)];
								if (IsBoss(enemy)) LevelStatus.bossAliveCount++;
								else if (doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0) yield break;
								var currnEnemy =  Spawner.Spawn(enemy, spPos, Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.up));
								arr.Add(currnEnemy);
								if (counter > 0) LevelStatus.enemyAliveCount++;
								else if (counter < 0) LevelStatus.friendAliveCount++;
								randomNumber = UnityEngine.Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);
								SetParams(currnEnemy);
								if (randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
   								if (!Physics.Linecast(spPos + Vector3.up, LevelStatus.currCamera.position, LevelStatus.player != null ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : (int) -1)) {
										if (randomEnemy[enemyIndex].invSpawnPoint.Length != 0) 
											foreach (var sp in randomEnemy[enemyIndex].invSpawnPoint) if (sp == respSp) b = false;
										if (b) {
											if (randomEnemy[enemyIndex].respawnEffect != null) Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, spPos, respSp.transform.rotation);
											if (randomEnemy[enemyIndex].respawnSound != null) LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1, UnityEngine.Random.Range(0.9f, 1.1f), spPos, randomEnemy[enemyIndex].respawnVolume);
										}
									}
							}
						}
					}
					// oneTimeRespawn with no oneTimeEveryDay keeps the same entry for later waves.
					if (!oneTimeRespawn || oneTimeEveryDay) SetRandom();
					day = LevelStatus.skySystem.day;
					currEnemy = null;
					// Blocks further waves until CheckEnemies resets.
					wasOutside = false;
					yield return null;
    			}
		}
	}

	/// <summary>
	/// SetRespawn hands this spawner's object to the spawned one, and only the first AI type found,
	/// in the order below, is configured; randomNumber must be rolled before calling.
	/// </summary>
	public void SetParams (GameObject enemy) {
		enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
		if (selectEnemyWeapon) enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		if (currEnemy != null) enemy.BroadcastMessage("ForceEnemy", currEnemy, SendMessageOptions.DontRequireReceiver);
		var friendly = enemy.GetComponent<FriendlyAI>();
		var ai = enemy.GetComponent<EnemyAI>();
		var animal = enemy.GetComponent<AnimalAI>();
		var vehicle = enemy.GetComponent<VehicleAI>();
		var sg = enemy.GetComponent<SentryGun>();
		if (friendly != null) {
			if (disablePathfinding) friendly.usePathfinding = FriendlyPathType.None;
			if (setFlee) friendly.fleeProbability = fleeProbability;
			if (setAttackRange) friendly.attackRange = attackRange;
			if (setShootRange) friendly.shootRange = shootRange;
			if (setCloserRange) friendly.dontComeCloserRange = dontComeCloserRange;
			if (setBurstIntervalMin) friendly.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) friendly.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) friendly.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) friendly.burstTimeMax = burstTimeMax;
			if (setMinDistToPlayer) friendly.minDistanceToPlayer = minDistanceToPlayer;
			if (setMaxDistToPlayer) friendly.maxDistanceToPlayer = maxDistanceToPlayer; 
			if (setPlayerLostDist) friendly.playerLostDistance = playerLostDistance;
			if (setShoot) friendly.shootEnemies = shootEnemies;
			if (setMove) friendly.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) friendly.searchForEnemies = searchForEnemies;
			if (setWaypointDistance) friendly.pickNextWaypointDistance = pickNextWaypointDistance;
			// The entry's waypointsGroupName needs at least one element for this line and the
			// matching ones below.
			friendly.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
		}
		else if (ai != null) {
			if (disablePathfinding) ai.usePathfinding = EnemyPathType.None;
			if (setFlee) ai.fleeProbability = fleeProbability;
			if (setAttackRange) ai.attackRange = attackRange;
			if (setShootRange) ai.shootRange = shootRange;
			if (setCloserRange) ai.dontComeCloserRange = dontComeCloserRange;
			if (setBurstIntervalMin) ai.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) ai.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) ai.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) ai.burstTimeMax = burstTimeMax;
			if (setShoot) ai.shootEnemies = shootEnemies;
			if (setMove) ai.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) ai.searchForEnemies = searchForEnemies;
			if (setWaypointDistance) ai.pickNextWaypointDistance = pickNextWaypointDistance;
			ai.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
		}
		else if (animal != null) {
			if (disablePathfinding) animal.usePathfinding = AnimalPathType.None;
			if (setFlee) animal.fleeProbability = fleeProbability;
			if (setSightRange) animal.sightRange = sightRange;
			if (setAttackRange) animal.attackRange = attackRange;
			if (setRetreat) animal.retreatProbability = retreatProbability;
			if (setWaypointDistance) animal.pickNextWaypointDistance = pickNextWaypointDistance;
			animal.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
		}
		else if (vehicle != null) {
			if (disablePathfinding) vehicle.usePathfinding = VehiclePathType.None;
			if (setFlee) vehicle.fleeProbability = fleeProbability;
			if (setAttackRange) vehicle.attackRange = attackRange;
			if (setShootRange) vehicle.shootRange = shootRange;
			if (setCloserRange) vehicle.dontComeCloserRange = dontComeCloserRange;
			if (setShoot) vehicle.shootEnemies = shootEnemies;
			if (setMove) vehicle.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) vehicle.searchForEnemies = searchForEnemies;
			if (setWaypointDistance) vehicle.pickNextWaypointDistance = pickNextWaypointDistance;
			vehicle.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
		}
		else if (sg != null) {
			if (setAttackRange) sg.attackRange = attackRange;
			if (setBurstIntervalMin) sg.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) sg.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) sg.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) sg.burstTimeMax = burstTimeMax;
		}
	}

	/// <summary>
	/// Recruits are exempt from cave deactivation, destruction and the friend distance gate, and
	/// they block RestartRespawn.
	/// </summary>
	public bool IsRecruit (GameObject enemy) {
		var recruited = enemy.GetComponent<FriendlyAI>();
		return (recruited != null && recruited.isRecruit) ? true : false;
	}

	public bool IsBoss (GameObject enemy) {
		var cd = enemy.GetComponent<CharacterDamage>(); 
		var dr = enemy.GetComponent<DamageReceiver>(); 
		return (cd != null && cd.isBoss) || (dr != null && dr.isBoss) ? true : false;
	}
	
	/// <summary>
	/// Registers an object created elsewhere with the same counter updates and setup as a spawned
	/// one, using the last rolled randomNumber.
	/// </summary>
	public void AddEnemy (GameObject enemy) {
		arr.Add(enemy);
		if (IsBoss(enemy)) LevelStatus.bossAliveCount++;
		if (counter > 0) LevelStatus.enemyAliveCount++;
		else if (counter < 0) LevelStatus.friendAliveCount++;
		SetParams(enemy);
	}

	/// <summary>
	/// The enemy or friend counter drops once per call, whether or not the object was tracked.
	/// </summary>
	public void RemoveEnemy (GameObject enemy) {
		for (var i = 0; i < arr.Count; i++) if (enemy == arr[i]) {
			if (IsBoss(arr[i])) LevelStatus.bossAliveCount--;
			arr.RemoveAt(i);
		}
		if (counter > 0) LevelStatus.enemyAliveCount--;
		else if (counter < 0) LevelStatus.friendAliveCount--;
	}
	
	/// <summary>
	/// Only active objects lower the counters, since deactivation already lowered them for the
	/// rest; allow and probability keep their values.
	/// </summary>
	public void OnDisable () {
		CancelInvoke();
		day = 1;
		currEnemy = null;
		wasOutside = true;
		respawnDelay = false;
		if (arr.Count > 0) {
			for(var i = 0; i < arr.Count; i ++)
				if (arr[i] != null) {
					if (arr[i].activeSelf) {
						if (IsBoss(arr[i])) LevelStatus.bossAliveCount--;
						if (counter > 0) LevelStatus.enemyAliveCount--;
						else if (counter < 0) LevelStatus.friendAliveCount--;
					}
					Spawner.Destroy(arr[i]);
				}
			arr.Clear();
		}
	}
	
	/// <summary>
	/// Does nothing before Start succeeds or while any tracked recruit exists; otherwise it clears
	/// everything and schedules again.
	/// </summary>
	public void RestartRespawn () {
   		if (t != null) {
			if (arr.Count > 0)
				for(var i = 0; i < arr.Count; i ++)
					if (arr[i] != null && IsRecruit(arr[i]))
						return;
			OnDisable();
			RunAgain();
		}
	}
	
	public void OnDrawGizmos () {
		Gizmos.color = new Color (1, 1, 1, 1);
		// Draws the icon file gizmoName with ".psd" appended.
		Gizmos.DrawIcon (transform.position, gizmoName + ".psd");
 	}

	public void OnDrawGizmosSelected () {
		Gizmos.color = new Color (0, 0.75F, 1);
		// Sphere shows spawnRange; yellow rays mark respawn points, green rays invisible points
		// and blue rays their forward direction.
		Gizmos.DrawWireSphere (transform.position, spawnRange);
		
		if (randomEnemy.Length != 0)
			foreach (var re in randomEnemy) {
				if (re.respawnPoint.Length != 0)
					foreach (var sp in re.respawnPoint) if (sp != null) {
						Gizmos.color = Color.yellow;
   						Gizmos.DrawRay(sp.transform.position, Vector3.up * 2);
						Gizmos.color = Color.blue;
   						Gizmos.DrawRay(sp.transform.position, sp.transform.forward);
					}
				if (re.invSpawnPoint.Length != 0)
					foreach (var sp in re.invSpawnPoint) if (sp != null) {
						Gizmos.color = Color.green;
   						Gizmos.DrawRay(sp.transform.position, Vector3.up * 2);
						Gizmos.color = Color.blue;
   						Gizmos.DrawRay(sp.transform.position, sp.transform.forward);
					}
			}
	}

}
