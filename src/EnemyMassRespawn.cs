/*
 * Spawns waves of AI characters at chosen points when the player comes within range, then hides,
 * reactivates or destroys them as the camera moves. Start checks the prefab lists and sets the
 * sign of counter (positive for enemies, negative for friends), rolls a wave with SetRandom, and
 * RunAgain schedules CheckEnemies to repeat. CheckEnemies either manages the objects already in
 * arr or re-arms the spawner, then starts the Respawn coroutine, which spawns one object per pass,
 * applies inspector overrides through SetParams and rolls the next wave once this one is complete.
 * The shared boss, enemy and friend alive counts on LevelStatus go up on each spawn or
 * reactivation and down on each hide, removal or disable. OnDisable cancels the schedule and
 * destroys tracked objects; OnEnable and RestartRespawn start it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Enemy Mass Respawn")]
public class EnemyMassRespawn : MonoBehaviour 
{
    /// <summary>
    /// Selects which player or world condition gates spawning in CheckEnemies; foundItemNumber must
    /// equal GameStatus.itemsFound exactly under ItemFound.
    /// </summary>
    public SpawnIf respawnType = SpawnIf.AllCases;
    public int foundItemNumber = 1;
    /// <summary>
    /// Sky-time window used by SpecificTime; when timeFrom is not below timeTo the window wraps, so
    /// with 20 and 6 both time 22 and time 3 fall inside it.
    /// </summary>
    public float timeFrom;
    public float timeTo = 1.0f;
    /// <summary>
    /// With oneTimeRespawn false, the spawner re-arms once the player leaves spawnRange; with it
    /// true, only oneTimeEveryDay lets it re-arm, on a new sky day or, for SpecificTime, once the
    /// window has closed.
    /// </summary>
    public bool oneTimeRespawn = true;
    public bool oneTimeEveryDay = true;
    /// <summary>
    /// Also runs CheckEnemies at once in RunAgain and lets Respawn run while GameStatus.fade is
    /// set.
    /// </summary>
    public bool checkPlayerOnStart;
    /// <summary>
    /// While LevelStatus.bossAliveCount is above zero, blocks reactivation and stops non-boss
    /// prefabs from spawning.
    /// </summary>
    public bool doNotSpawnIfBossAlive;
    /// <summary>
    /// Objects behind the camera are hidden past enableMinRange instead of disableRange, and spawn
    /// points behind the camera are skipped.
    /// </summary>
    public bool streetTrafficMode;
    /// <summary>
    /// Both probabilities are compared with Random.value, so 0 never passes and 1 always passes;
    /// the start roll happens once per RunAgain, the in-range roll once per re-arm.
    /// </summary>
    public float onStartProbability = 1.0f; //startProbability
    public float inRangeProbability = 1.0f; //inRangeProbability
    /// <summary>
    /// spawnRange is measured from the player to this spawner; minSpawnRange from the player root
    /// to a normal point; disableRange from the camera to objects and points.
    /// </summary>
    public float spawnRange = 50.0f;        //spawnRange
    public float minSpawnRange = 2.0f;      //minSpawnRange
    public float disableRange = 200.0f;     //disableRange
    /// <summary>
    /// Start clamps this below disableRange.
    /// </summary>
    public float enableMinRange = 50.0f;    //Minimum range to enable AI
    /// <summary>
    /// Used instead of the normal minimum for points and objects more than 90 degrees away from the
    /// camera's forward direction.
    /// </summary>
    public float invisibleMinRange = 5.0f;  //Minimum range to enable AI if the spawn point is out of view
    public float updateInterval = 1.0f;
    public string gizmoName;
    /// <summary>
    /// Decides whether spawned objects count toward the enemy or the friend totals; see the sign of
    /// counter.
    /// </summary>
    public Recognition prefabRecognition = Recognition.Auto;
    /// <summary>
    /// Each entry is one wave variant with its own prefabs, points, counts and timing; SetRandom
    /// picks one per wave.
    /// </summary>
    public RandomMassEnemy[] randomEnemy = new RandomMassEnemy[1];
    /// <summary>
    /// Zero means any zone; any other value must equal LevelStatus.aiZone for spawning and for
    /// staying active.
    /// </summary>
    public int aiZone;
    public bool disableInCaves;
    public bool disablePathfinding;
    /// <summary>
    /// When set, weaponIndex is broadcast as SelectWeapon on every spawn and every reactivation.
    /// </summary>
    public bool selectEnemyWeapon = true;
    public int weaponIndex;   
    /// <summary>
    /// Each set flag gates copying its paired value onto the spawned AI component in SetParams;
    /// unset flags keep the prefab's own value, and not every AI type takes every value.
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
	/// numberOfEnemies is the size of the current wave; respawnedEnemies counts how many of it have
	/// spawned.
	/// </summary>
	[HideInInspector]public int numberOfEnemies 		= 0;
    [HideInInspector]public int respawnedEnemies        = 0;
    /// <summary>
    /// The armed flag: spawning only happens while it is true; Respawn clears it when a wave
    /// finishes and CheckEnemies sets it again when re-arming.
    /// </summary>
    [HideInInspector]public bool wasOutside             = true;
    /// <summary>
    /// Objects spawned or registered by this spawner; entries are dropped when they are null or
    /// their hit points reach zero.
    /// </summary>
    [HideInInspector]public List<GameObject> arr        = new List<GameObject>();
    /// <summary>
    /// When set, SetParams forwards it to each new object as ForceEnemy; cleared at wave end and on
    /// disable.
    /// </summary>
    [HideInInspector]public Transform currEnemy;
	/// <summary>
	/// Stays null until Start has run, so OnEnable and RestartRespawn use it to detect an
	/// initialised spawner.
	/// </summary>
	private Transform t;
    /// <summary>
    /// allow asks for a fresh in-range roll on the next entry; probability holds that roll's
    /// result.
    /// </summary>
    private bool allow = true;
	private bool probability;
    /// <summary>
    /// doRespawn is false during the wait between spawns and respawnDelay is true during the first
    /// delay of a wave; together they stop the several Respawn coroutines that CheckEnemies starts
    /// from spawning early.
    /// </summary>
    private bool doRespawn = true;
    private bool timeToRespawn = true;
    private bool respawnDelay;
    /// <summary>
    /// Sky day recorded at the last re-arm or wave end, compared by the daily re-arm rule.
    /// </summary>
    private int day = 1;
    /// <summary>
    /// Positive means enemies and negative means friends; only the sign is read after Start, and
    /// zero changes no alive count at all.
    /// </summary>
    private int counter;
    /// <summary>
    /// Index into randomEnemy for the current wave, set by SetRandom.
    /// </summary>
    [HideInInspector]public int enemyIndex;
    /// <summary>
    /// Index into the wave's waypointsGroupName, rolled just before SetParams reads it.
    /// </summary>
    private int randomNumber;


    /// <summary>
    /// On the first enable t is still null, so nothing happens and Start schedules the checks;
    /// later enables restart what OnDisable cancelled.
    /// </summary>
    public void OnEnable()
    {
        if(t != null)
			RunAgain();
    }

    public void Start()
    {			
		// Any missing prefab data disables the component, so CheckEnemies is never scheduled.
		if(randomEnemy.Length==0)
        {
            Debug.LogError("Enemy Prefab was not assigned!", transform);
            enabled = false;
            return;
        }

        // x counts non-null prefabs, x1 those with a damage script, and counter adds 1 for each
        // enemy or boss and subtracts 1 for each other character.
        if(prefabRecognition == Recognition.Auto)
        {
            int x = 0;
			int x1 = 0;
            for(var i=0; i < randomEnemy.Length; i++)
            {
				if(randomEnemy[i].enemyPrefab.Length!=0)
				{
	                for(var u=0; u < randomEnemy[i].enemyPrefab.Length; u++)
	                {
	                    if(randomEnemy[i].enemyPrefab[u] != null)
	                    {
	                        x++;
	                        // CharacterDamage is checked first; DamageReceiver is read only when
	                        // the prefab lacks CharacterDamage.
	                        CharacterDamage cData = randomEnemy[i].enemyPrefab[u].GetComponent<CharacterDamage>();
	                        DamageReceiver drData = randomEnemy[i].enemyPrefab[u].GetComponent<DamageReceiver>();
	                        if(cData != null)
	                        {
	                            x1++;
	                            if(cData.isEnemy || cData.isBoss)
	                            {
	                                counter++;
	                            }
	                            else
	                            {
	                                counter--;
	                            }
	                        }
	                        else if(drData != null)
	                        {
	                            x1++;
	                            if(drData.isEnemy || drData.isBoss)
	                            {
	                                counter++;
	                            }
	                            else
	                            {
	                                counter--;
	                            }
	                        }
	                    }
	                    else
	                    {
	                        // A null slot in a prefab array stops validation here.
	                        Debug.LogError("Enemy Prefab was not assigned!", transform);
	                        enabled = false;
	                        return;
	                    }
	                }
				}
				else
				{
					// An entry with an empty prefab array also stops validation.
					Debug.LogError("Enemy Prefab was not assigned!", transform);
                    enabled = false;
					return;
				}
            }

            //If there was one prefab without both scripts or enemies in the list are enemies and friends at the same time...
            if((counter == 0 && x1 != 0) || (counter != 0 && Mathf.Abs(counter) != x))
            {
                Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
                enabled = false;
                return;
            }
        }
        else if(prefabRecognition == Recognition.Enemy)
        {
            // Forced modes set only the sign, without inspecting the prefabs.
            counter = randomEnemy.Length;
        }
        else if(prefabRecognition == Recognition.Friend)
        {
            counter = -randomEnemy.Length;
        }

        t                = transform;
        // A value not below disableRange becomes three quarters of it, so enableMinRange 250 with
        // disableRange 200 becomes 150; this keeps the reactivation distance inside the hide
        // distance.
        enableMinRange   = enableMinRange < disableRange ? enableMinRange : disableRange * 0.75f;
        // The first wave may already be rolled by LevelStatus, which counts it.
        if(numberOfEnemies == 0)
            SetRandom();
        RunAgain();
    }

    public void RunAgain()
    {
        // Clamped to 0..1; with 0.3 about three starts in ten schedule checks, and a failed roll
        // leaves the spawner idle until RunAgain is called again.
        if(Random.value <= Mathf.Clamp01(onStartProbability))
        {
            if(checkPlayerOnStart)
                CheckEnemies();

            //Call CheckEnemies with some delay...
            InvokeRepeating("CheckEnemies", Random.Range(0, updateInterval), updateInterval);
        }
        else
            return;
    }

    public void SetRandom()
    {
        // The integer Random.Range excludes its upper bound, so enemyIndex covers every entry and
        // the +1 makes maxNumberOfEnemies reachable: min 2 and max 4 give 2, 3 or 4.
        enemyIndex       = Random.Range(0, randomEnemy.Length);
        numberOfEnemies  = Random.Range(randomEnemy[enemyIndex].minNumberOfEnemies, randomEnemy[enemyIndex].maxNumberOfEnemies + 1);
    }

    public void CheckEnemies()
    {
        {
            // Player distance to this spawner; it drives re-arming and the in-range spawn gate
            // below.
            float dist          = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);
            if(respawnType == SpawnIf.SpecificTime)
            {
                // Recomputed each tick; for every other respawnType timeToRespawn stays true, so
                // the time-based destroy below never applies to them.
                timeToRespawn = timeFrom < timeTo ? (LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo) :
                                                (LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo);
            }

            // While any tracked object remains, this branch manages it and the re-arm branch is
            // skipped, so a new wave cannot begin until arr is empty.
            if(arr.Count > 0)
            {
                for(var i=0; i < arr.Count; i++)
                {
                    if(arr[i] != null)
                    {
                        // Distances here are from the camera; outOfView is only computed inside
                        // disableRange and stays false beyond it.
                        float dist2         = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);
                        bool outOfView      = false;
                        if(dist2 < disableRange)
                            outOfView       = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), arr[i].transform.position - LevelStatus.currCamera.position) > 90;

                        CharacterDamage cData     = arr[i].GetComponent(typeof(CharacterDamage)) as CharacterDamage;
                        DamageReceiver drData     = arr[i].GetComponent(typeof(DamageReceiver)) as DamageReceiver;
                        // An object counts as a boss if either damage script marks it.
                        bool isBoss         = cData != null && cData.isBoss || drData != null && drData.isBoss;
                        bool spawnCondition = true;
                        // For enemies, reactivation needs room under the boss and alive caps and a
                        // camera distance above enableMinRange, or invisibleMinRange behind the
                        // camera, so objects do not reappear close in view.
                        if(counter > 0)
                        {
                            spawnCondition  = (!doNotSpawnIfBossAlive || LevelStatus.bossAliveCount <= 0) &&
                                                (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies) &&
                                                (dist2 > (!outOfView ? enableMinRange : invisibleMinRange));
                        }
                        else if(counter < 0)
                        {
                            // Friends use the friend cap, and recruits skip the distance test.
                            spawnCondition  = (!doNotSpawnIfBossAlive || LevelStatus.bossAliveCount <= 0) &&
                                                        (LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends) &&
                                                        (dist2 > (!outOfView ? enableMinRange : invisibleMinRange) || IsRecruit(arr[i]));
                        }

                        //Disable an enemy (use SetActive to deactivate all particles and scripts)
                        if(arr[i].activeSelf)
                        {
                            // Hides objects beyond the active range, outside the spawner's zone,
                            // or in caves unless they are recruits, and lowers the alive counts to
                            // match the hide.
                            if(dist2 > (!(streetTrafficMode && outOfView) ? disableRange : enableMinRange) ||
                                ((aiZone != 0 && aiZone != LevelStatus.aiZone) || (disableInCaves && LevelStatus.skySystem.caves && !IsRecruit(arr[i]))))
                            {
                                arr[i].SetActive(false);
                                if(isBoss)
                                    LevelStatus.bossAliveCount--;
                                if(counter > 0)
                                    LevelStatus.enemyAliveCount--;
                                else if(counter < 0)
                                    LevelStatus.friendAliveCount--;
                            }
                        }
                        else
                        //Ok, as conditions fit it again, let's try activate this enemy back
                        {
                            // Mirrors the hide test, adding that no fade is running, so an object
                            // is only reactivated where it would not at once be hidden again.
                            if(!GameStatus.fade && !arr[i].activeSelf &&
                                (dist2 < (!(streetTrafficMode && outOfView) ? disableRange : enableMinRange)) &&
                                (aiZone == 0 || aiZone == LevelStatus.aiZone) && (!disableInCaves || !LevelStatus.skySystem.caves || IsRecruit(arr[i])))
                            {
                                // Prefabs without damage scripts are reactivated without the cap
                                // checks; the counts still rise, undoing the hide.
                                if(cData != null || drData != null)
                                {
                                    // The boss and alive counts rise here to undo the decrement
                                    // made when the object was hidden.
                                    if(spawnCondition)
                                    {
                                        arr[i].SetActive(true);
                                        if(selectEnemyWeapon)
                                            arr[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
                                        if(isBoss)
                                            LevelStatus.bossAliveCount++;
                                        if(counter > 0)
                                            LevelStatus.enemyAliveCount++;
                                        else if(counter < 0)
                                            LevelStatus.friendAliveCount++;
                                    }
                                }
                                else
                                {
                                    arr[i].SetActive(true);
                                    if(counter > 0)
                                        LevelStatus.enemyAliveCount++;
                                    else if(counter < 0)
                                        LevelStatus.friendAliveCount++;
                                }
                            }
                        }

                        // Far objects outside the time window are destroyed unless recruited; the
                        // entry is dropped from arr on a later tick once it reads as null.
                        if(dist2 > disableRange && !timeToRespawn && !IsRecruit(arr[i]))
                            Spawner.Destroy(arr[i]);

                        // Dead objects leave arr here, which is what eventually empties it and
                        // allows the next wave.
                        if((cData != null && cData.hitPoints <= 0) || (drData != null && drData.hitPoints <= 0))
                            arr.RemoveAt(i);
                    }
                    else
                        arr.RemoveAt(i);
                }
            }
            else
            {
                // Re-arming needs an empty arr and a disarmed spawner; a failed in-range roll also
                // re-arms once the player moves beyond spawnRange.
                if(!wasOutside && ((!oneTimeRespawn ? dist > spawnRange : oneTimeEveryDay && (respawnType != SpawnIf.SpecificTime ? (day != LevelStatus.skySystem.day) : !timeToRespawn))
                    || !probability && dist > spawnRange))
                {
                    day             = LevelStatus.skySystem.day;
                    wasOutside      = true;
                    allow           = true;
                }
            }

            // The in-range roll happens once per entry; a failure disarms the spawner so nothing
            // spawns until the player leaves and returns.
            if(allow && wasOutside && dist < spawnRange)
            {
                probability = Random.value <= inRangeProbability ? true : false;
                if(!probability)
                    wasOutside = false;
                allow = false;
            }

            // While armed and in range, each tick may start a new Respawn coroutine; the delay and
            // rate flags keep them from spawning faster than the wave's rate.
            if(probability && wasOutside && dist < spawnRange)
            {
                switch(respawnType)
                {
                    case SpawnIf.AllCases:
                        StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerHasFirstKey:
                        if(LevelStatus.player.hasFirstKey)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerUsedFirstKey:
                        if(LevelStatus.player.firstKeyUsed)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerHasSecondKey:
                        if(LevelStatus.player.hasSecondKey)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerUsedSecondKey:
                        if(LevelStatus.player.secondKeyUsed)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerHasThirdKey:
                        if(LevelStatus.player.hasThirdKey)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.PlayerUsedThirdKey:
                        if(LevelStatus.player.thirdKeyUsed)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.ItemFound:
                        if(GameStatus.itemsFound == foundItemNumber)
                            StartCoroutine(Respawn());
                        break;
                    case SpawnIf.SpecificTime:
                        if(timeToRespawn)
                            StartCoroutine(Respawn());
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns at most one object per pass, then waits out the wave's rate, and closes the wave once
    /// respawnedEnemies reaches numberOfEnemies.
    /// </summary>
    public IEnumerator Respawn()
    {
        if(checkPlayerOnStart || !GameStatus.fade)
        {
            if(!respawnDelay)
            {
                // The random first delay only runs before a wave's first object; while it runs,
                // coroutines started by later ticks skip this whole block.
                if(respawnedEnemies == 0 && !respawnDelay)
                {
                    respawnDelay                    = true;
                    yield return new WaitForSeconds(Random.Range(randomEnemy[enemyIndex].respawnDelayMin, randomEnemy[enemyIndex].respawnDelayMax));
                }
                respawnDelay = false;

                // A cap of zero or less means no limit.
                bool isMaxEnemies = false;
                if(counter > 0)
                    isMaxEnemies = LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount >= LevelStatus.maxEnemies;
                else if(counter < 0)
                    isMaxEnemies = LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount >= LevelStatus.maxFriends;
                // Conditions are checked again after the delay, since the player, zone or caps may
                // have changed while it ran.
                if(wasOutside && doRespawn && !isMaxEnemies && (aiZone == 0 || aiZone == LevelStatus.aiZone) && (!disableInCaves || !LevelStatus.skySystem.caves))
                {
                    if(numberOfEnemies > respawnedEnemies)
                    {
                        List<GameObject> respawnPoints  = new List<GameObject>();
                        bool ignoreMinRange     = false;
						float distToSpawn       = 0;
                        //List normal respawn points
                        for(var y=0; y<randomEnemy[enemyIndex].respawnPoint.Length; y++)
                        {
                            // A normal point behind the camera may use the smaller invisible
                            // minimum measured from the camera; in street mode such points are
                            // skipped instead.
                            ignoreMinRange      = false;
                            if(invisibleMinRange < minSpawnRange || streetTrafficMode)                            
								ignoreMinRange  = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), randomEnemy[enemyIndex].respawnPoint[y].transform.position - LevelStatus.currCamera.position) > 90;

                            distToSpawn      = Vector3.Distance(randomEnemy[enemyIndex].respawnPoint[y].transform.position, !ignoreMinRange ? LevelStatus.player.playerTransform.root.position : LevelStatus.currCamera.position);
                            // With minSpawnRange 2, a point 4 units from the player and in view is
                            // accepted if the camera is closer than disableRange to it.
                            if(!streetTrafficMode || !ignoreMinRange)
                                if(!((distToSpawn) <= (!ignoreMinRange ? minSpawnRange : invisibleMinRange)) &&
                                    !(Vector3.Distance(randomEnemy[enemyIndex].respawnPoint[y].transform.position, LevelStatus.currCamera.position) >= disableRange))
                                    respawnPoints.Add(randomEnemy[enemyIndex].respawnPoint[y]);
                        }

                        //List invisible respawn points
                        for(var x=0; x<randomEnemy[enemyIndex].invSpawnPoint.Length; x++)
                        {
                            // Invisible points always measure from the camera and, when in view,
                            // must be farther than enableMinRange; with 50 and 5, a point 20 units
                            // in front is rejected and one 20 units behind is accepted.
                            ignoreMinRange      = false;
                            if(invisibleMinRange < enableMinRange || streetTrafficMode)
                                ignoreMinRange = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), randomEnemy[enemyIndex].invSpawnPoint[x].transform.position - LevelStatus.currCamera.position) > 90;

                            distToSpawn     = Vector3.Distance(randomEnemy[enemyIndex].invSpawnPoint[x].transform.position, LevelStatus.currCamera.position);
                            if(!streetTrafficMode || !ignoreMinRange)
                            {
                                if(!(distToSpawn <= (!ignoreMinRange ? enableMinRange : invisibleMinRange)) &&
                                    !(Vector3.Distance(randomEnemy[enemyIndex].invSpawnPoint[x].transform.position, LevelStatus.currCamera.position) >= disableRange))
                                    respawnPoints.Add(randomEnemy[enemyIndex].invSpawnPoint[x]);
                            }
                        }

                        // With no valid point nothing spawns, doRespawn stays true, and a later
                        // tick tries again.
                        if(respawnPoints.Count > 0)
                        {
                            // The prefab is chosen uniformly from the wave's list; a boss is
                            // counted before it spawns, and a non-boss spawn is dropped while a
                            // boss lives if that is configured.
                            GameObject o        = randomEnemy[enemyIndex].enemyPrefab[Random.Range(0, randomEnemy[enemyIndex].enemyPrefab.Length)];
                            if(IsBoss(o))
                                LevelStatus.bossAliveCount++;
                            else if(doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0)
                                yield break;

                            GameObject o1       = respawnPoints[Random.Range(0, respawnPoints.Count)];

                            GameObject enemy    = Spawner.Spawn(o, o1.transform.position, o1.transform.rotation);
                            // Tracking, the wave tally and the alive count are updated together
                            // for each spawn.
                            arr.Add(enemy);
                            respawnedEnemies++;
                            if(counter > 0)
                                LevelStatus.enemyAliveCount++;
                            else if(counter < 0)
                                LevelStatus.friendAliveCount++;

                            randomNumber     = Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);

                            SetParams(enemy);

                            if(randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
                            {
                                // The effect and sound only appear when nothing blocks a line from
                                // just above the point to the camera, using the camera's aim mask,
                                // or all layers when there is no player.
                                if(!Physics.Linecast(o1.transform.position + Vector3.up, LevelStatus.currCamera.position, LevelStatus.player != null ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : -1))
                                {
                                    //If  we didn't spawn this enemy from an invisible respawn point
                                    bool check                      = true;
                                    // Spawns from invisible points never show the effect or play
                                    // the sound.
                                    if(randomEnemy[enemyIndex].invSpawnPoint.Length > 0)
                                    {
                                        for(var j=0; j<randomEnemy[enemyIndex].invSpawnPoint.Length; j++)
                                        { 
                                            if(randomEnemy[enemyIndex].invSpawnPoint[j] == o1)
                                                check   = false;
                                        }
                                    }

                                    if(check)
                                    {
                                        //Show respawn effect if it was defined
                                        if(randomEnemy[enemyIndex].respawnEffect != null)
                                            Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, o1.transform.position, o1.transform.rotation);
                                        //Play respawn sound
                                        if(randomEnemy[enemyIndex].respawnSound != null)
                                            LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1.0f, Random.Range(0.9f, 1.1f), o1.transform.position, randomEnemy[enemyIndex].respawnVolume);
                                    }
                                }
                            }

                            //Section necessary to avoid appearing of spawned enemies more frequently that our respawn rate variable defines
                            doRespawn       = false;
                            //Do we need respawn enemies frequently at the start?
                            if(respawnedEnemies < randomEnemy[enemyIndex].startRateEnemies)
                                yield return new WaitForSeconds(randomEnemy[enemyIndex].respawnRate / (randomEnemy[enemyIndex].startRateEnemies - respawnedEnemies));
                            else
                                yield return new WaitForSeconds(randomEnemy[enemyIndex].respawnRate);
                            //Now let's respawn the next enemy again
                            doRespawn       = true;
                        }
                    }

                    // Closing a wave: repeatable spawners reset the tally and roll the next wave;
                    // otherwise the tally stays full, so later passes spawn nothing.
                    if(numberOfEnemies <= respawnedEnemies)
                    {
                        if(!oneTimeRespawn || oneTimeEveryDay)
                        {
                            respawnedEnemies    = 0;
                            SetRandom();
                        }

                        day             = LevelStatus.skySystem.day;
                        currEnemy       = null;
                        // Disarming here means CheckEnemies must re-arm the spawner before the
                        // next wave can start.
                        wasOutside      = false;
                    }
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Pushes this spawner's settings onto a newly spawned or registered object.
    /// </summary>
    public void SetParams(GameObject enemy)
    {
        // Hands this spawner's GameObject to any SetRespawn receiver on the new object.
        enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);

        if(selectEnemyWeapon)
            enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);

        if(currEnemy != null)
            enemy.BroadcastMessage("ForceEnemy", currEnemy, SendMessageOptions.DontRequireReceiver);

        // Only the first component found, in the order FriendlyAI, EnemyAI, AnimalAI, VehicleAI,
        // SentryGun, receives settings.
        FriendlyAI aiC      = enemy.GetComponent<FriendlyAI>();
        EnemyAI aiC1        = enemy.GetComponent<EnemyAI>();
        AnimalAI aiC3       = enemy.GetComponent<AnimalAI>();
        VehicleAI aiC4      = enemy.GetComponent<VehicleAI>();
        SentryGun aiC5      = enemy.GetComponent<SentryGun>();
        //Set some settings to our spawned enemy according to Friendly AI plugin script (if there is one in the enemy's prefab)
        if(aiC != null)
        {
            if(disablePathfinding ) aiC.usePathfinding = FriendlyPathType.None;
            if(setFlee) aiC.fleeProbability = fleeProbability;
            if(setAttackRange) aiC.attackRange = attackRange;
			if(setShootRange) aiC.shootRange = shootRange;
            if(setCloserRange) aiC.dontComeCloserRange = dontComeCloserRange;
            if(setBurstIntervalMin) aiC.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax) aiC.burstIntervalMax = burstIntervalMax;
            if(setBurstTimeMin) aiC.burstTimeMin = burstTimeMin;
            if(setBurstTimeMax) aiC.burstTimeMax = burstTimeMax;
            if(setMinDistToPlayer) aiC.minDistanceToPlayer = minDistanceToPlayer;
            if(setMaxDistToPlayer) aiC.maxDistanceToPlayer = maxDistanceToPlayer;
			if(setPlayerLostDist) aiC.playerLostDistance = playerLostDistance;
            if(setShoot) aiC.shootEnemies = shootEnemies;
            if(setMove) aiC.moveTowardsEnemies = moveTowardsEnemies;
            if(setSearch) aiC.searchForEnemies = searchForEnemies;
            if(setWaypointDistance)
				aiC.pickNextWaypointDistance = pickNextWaypointDistance;
            // The waypoint group is always assigned, with no flag, from the index rolled in
            // Respawn.
            aiC.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
        }
        else if(aiC1 != null)
        {
            if(disablePathfinding) aiC1.usePathfinding = EnemyPathType.None;
            if(setFlee) aiC1.fleeProbability = fleeProbability;
            if(setAttackRange) aiC1.attackRange = attackRange;
			if(setShootRange) aiC1.shootRange = shootRange;
            if(setCloserRange) aiC1.dontComeCloserRange = dontComeCloserRange;
            if(setBurstIntervalMin) aiC1.burstIntervalMin = burstIntervalMin;
            if(setBurstIntervalMax) aiC1.burstIntervalMax = burstIntervalMax;
            if(setBurstTimeMin) aiC1.burstTimeMin = burstTimeMin;
            if(setBurstTimeMax) aiC1.burstTimeMax = burstTimeMax;
            if(setShoot) aiC1.shootEnemies = shootEnemies;
            if(setMove) aiC1.moveTowardsEnemies = moveTowardsEnemies;
            if(setSearch) aiC1.searchForEnemies = searchForEnemies;
            if(setWaypointDistance) aiC1.pickNextWaypointDistance = pickNextWaypointDistance;
            aiC1.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
        }
        else if(aiC3 != null)
        {
            if(disablePathfinding) aiC3.usePathfinding = AnimalPathType.None;
            if(setFlee) aiC3.fleeProbability = fleeProbability;
            if(setSightRange) aiC3.sightRange = sightRange;
            if(setAttackRange) aiC3.attackRange = attackRange;
            if(setRetreat) aiC3.retreatProbability = retreatProbability;
            if(setWaypointDistance) aiC3.pickNextWaypointDistance = pickNextWaypointDistance;
            aiC3.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
        }
        else if(aiC4 != null)
        {
            if(disablePathfinding) aiC4.usePathfinding = VehiclePathType.None;
            if(setFlee) aiC4.fleeProbability = fleeProbability;
            if(setAttackRange) aiC4.attackRange = attackRange;
			if(setShootRange) aiC4.shootRange = shootRange;
            if(setCloserRange) aiC4.dontComeCloserRange = dontComeCloserRange;
            if(setShoot) aiC4.shootEnemies = shootEnemies;
            if(setMove) aiC4.moveTowardsEnemies = moveTowardsEnemies;
            if(setSearch) aiC4.searchForEnemies = searchForEnemies;
            if(setWaypointDistance) aiC4.pickNextWaypointDistance = pickNextWaypointDistance;
            aiC4.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[randomNumber];
        }
        else if(aiC5 != null)
        {
            // The sentry receives only range and burst settings and no waypoint group.
            if(setAttackRange) aiC5.attackRange = attackRange;
            if(setBurstIntervalMin) aiC5.burstIntervalMin = burstIntervalMin;
            if(setBurstIntervalMax) aiC5.burstIntervalMax = burstIntervalMax;
            if(setBurstTimeMin) aiC5.burstTimeMin = burstTimeMin;
            if(setBurstTimeMax) aiC5.burstTimeMax = burstTimeMax;
        }
    }

    /// <summary>
    /// Only a FriendlyAI can be a recruit; recruits escape cave hiding and far destruction and
    /// block RestartRespawn.
    /// </summary>
    public bool IsRecruit(GameObject enemy)
    {
        bool isRecruit  = false;
        FriendlyAI aiC  = enemy.GetComponent<FriendlyAI>();
        if(aiC != null)
        {
            isRecruit   = aiC.isRecruit;
        }
        return isRecruit;
    }

    /// <summary>
    /// Either damage script may mark a boss; DamageReceiver is read only when CharacterDamage does
    /// not.
    /// </summary>
    public bool IsBoss(GameObject enemy)
    {
        bool isBoss         = false;
        CharacterDamage cd  = enemy.GetComponent<CharacterDamage>();
        DamageReceiver dr   = enemy.GetComponent<DamageReceiver>();
        if(cd != null)
        {
            isBoss          = cd.isBoss;
        }
        if(!isBoss && dr != null)
        {
            isBoss          = dr.isBoss;
        }
        return isBoss;
    }

    /// <summary>
    /// Registers an object created elsewhere and counts it like a spawn, but leaves the wave tally
    /// unchanged.
    /// </summary>
    public void AddEnemy(GameObject enemy)
    {
        arr.Add(enemy);
        if(IsBoss(enemy))
            LevelStatus.bossAliveCount++;
        if(counter > 0)
            LevelStatus.enemyAliveCount++;
        else if(counter < 0)
            LevelStatus.friendAliveCount++;
        SetParams(enemy);
    }

    /// <summary>
    /// Removes each match and lowers the boss count for it; the enemy or friend count is lowered
    /// once per call, outside the loop.
    /// </summary>
    public void RemoveEnemy(GameObject enemy)
    {
        for(var i=0; i<arr.Count; i++)
        {
            if(enemy == arr[i])
            {
                if(IsBoss(arr[i]))
                    LevelStatus.bossAliveCount--;
                arr.RemoveAt(i);
            }
        }
        if(counter > 0)
            LevelStatus.enemyAliveCount--;
        else if(counter < 0)
            LevelStatus.friendAliveCount--;
    }

    /// <summary>
    /// Cancels the scheduled checks and resets wave progress, but keeps numberOfEnemies and
    /// enemyIndex, so the next run continues the same rolled wave.
    /// </summary>
    public void OnDisable()
    {
        CancelInvoke();
        day             = 1;
        currEnemy       = null;
        wasOutside      = true;
        respawnedEnemies= 0;
        respawnDelay    = false;
        doRespawn       = true;
        if(arr.Count > 0)
        {
            for(var i=0; i<arr.Count; i++)
            {
                if(arr[i] != null)
                {
                    // Only active objects lower the counts, since hiding an object already lowered
                    // them.
                    if(arr[i].activeSelf)
                    {
                        if(IsBoss(arr[i]))
                            LevelStatus.bossAliveCount--;
                        if(counter > 0)
                            LevelStatus.enemyAliveCount--;
                        else if(counter < 0)
                            LevelStatus.friendAliveCount--;
                    }
                    Spawner.Destroy(arr[i]);
                }
            }
            arr.Clear();
        }
    }

    /// <summary>
    /// Does nothing before Start or while any tracked object is a recruit; otherwise tears
    /// everything down and schedules the checks again.
    /// </summary>
    public void RestartRespawn()
    {
        if(t != null)
        {
            if(arr.Count > 0)
            {
                for(var i=0; i<arr.Count; i++)
                {
                    if(arr[i] != null && IsRecruit(arr[i]))
                        return;
                }
            }
            OnDisable();
            RunAgain();
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color    = new Color(1, 1, 1, 1);
        // The icon name is gizmoName with a .psd extension added.
        Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 1);
        // The cyan sphere shows spawnRange; each point gets a green up ray and a blue ray along
        // its forward direction.
        Gizmos.DrawWireSphere(transform.position, spawnRange);

        if(randomEnemy.Length > 0)
        {
            foreach(RandomMassEnemy rme in randomEnemy)
            {
                if(rme.respawnPoint.Length > 0)
                {
                    foreach(GameObject rme2 in rme.respawnPoint)
                    {
                        if(rme2 != null)
                        {
                            Gizmos.color = Color.green;
                            Gizmos.DrawRay(rme2.transform.position, Vector3.up * 2f);
                            Gizmos.color = Color.blue;
                            Gizmos.DrawRay(rme2.transform.position, rme2.transform.forward);
                        }
                    }
                }

                if(rme.invSpawnPoint.Length > 0)
                {
                    foreach(GameObject rme2 in rme.invSpawnPoint)
                    {
                        if(rme2 != null)
                        {
                            Gizmos.color = Color.green;
                            Gizmos.DrawRay(rme2.transform.position, Vector3.up * 2f);
                            Gizmos.color = Color.blue;
                            Gizmos.DrawRay(rme2.transform.position, rme2.transform.forward);
                        }
                    }
                }
            }
        }
    }
}
