using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy AI")]
public class EnemyAI : MonoBehaviour
{
	public float attackRange = 50.0f; // attack range
	public float fleeProbability = 0.0f; // probability to flee
	public float minFleeTime = 15.0f; // minimal time for fleeing

	public float shootRange = 30.0f; // shoot range
	public float shootDistStep = 5.0f; // range step to shoot
	public float shootTimeStep = 5.0f; // time step to shoot
	public float shootAngle = 4.0f; // angle to aim before shooting
	public float dontComeCloserRange = 5.0f; // range to stop

	public bool receiveEnemies; // allow receive enemies from nearby allies
	public bool shootEnemies = true; // attack player
	public bool moveTowardsEnemies = true; // move towards player
	public bool searchForEnemies = true; // walk to sound position

	public float moveOnRange = 10.0f; // move when player is outside this range

	public float searchTimeMin = 15.0f; // minimal time to look for player if player isn't in sight
	public float searchTimeMax = 30.0f; // maximum time to look for player if player isn't in sight
	public float burstIntervalMin = 0.5f; // minimal time interval between bursts
	public float burstIntervalMax = 1.0f; // maximum time interval between bursts
	public float burstTimeMin = 0.05f; // minimal shooting time
	public float burstTimeMax = 0.3f; // maximum shooting time

	public string waypointsGroupName = "Shared"; // name for waypoints group
	public float pickNextWaypointDistance = 2.0f; // distance to pick next waypoint

	public AudioClip[] detectionSound; // sounds to play when enemy is detected
	public float detectionInterval = 10.0f; // interval to automatically speak when enemy is detected
	public AudioClip[] panicSound; // sounds to play when this AI is endangered
	public float panicInterval = 6.0f; // interval to automatically scream when enemy is in danger
	public float panicRepathInterval = 1.0f; // interval between its re-pathing to a farthest waypoint to make sure it won't get in sight with enemy
	public AudioClip[] beforeShootSound; // sounds to play before shooting
	public float beforeShootInterval = 10.0f; // interval to automatically speak warnings before shooting
	public AudioClip[] searchSound; // sounds to play when searching for player
	public float searchInterval = 30.0f; // interval to automatically speak and search for enemy
	public AudioClip[] playerDeadSound; // sounds to play when player is dead
	public float playerDeadInterval = 10.0f; // interval to automatically speak about successfull killing

	private float intuitiveSearchTime = 4.0f; // time before lost of player to go in its last known position

	public Transform lookFrom; // set this to the first person character transform (can be eyes object transform)
	public LayerMask lookFromLayerMask = -1; // layermask to emulate how eyes see (first-person character vision)
	public LayerMask gridProjectionMask; // layermask to project AI positions to the ground

	public EnemyPathType usePathfinding = EnemyPathType.None; // which type of AI to use
	public float internalRepathRate = 0.5f; // interval between calculating new path with Internal AI

	[HideInInspector]
	public bool wasDetected; // has this AI seen an enemy or has heard them?
	[HideInInspector]
	public bool danger; // is this AI endangered?

	private Transform t;
	private Transform target; // target to attack
	private float currDistance; // current distance to target when shooting
	private AIAnimation aiAnim; // shooting animation script
	private HeadLookController headLookControl; // head look script
	private AIWeapons aiWeapons; // weapons script
	private AimWeapons[] aimWeapons; // aiming script
	private AimOffscreen aimOffscreen; // aiming arrow script
	private NavMeshAgent agent; // Unity3D's Navmesh agent
	private Transform dangerEnemy; // this is set when Internal AI must run from an enemy

	private AutoWayPoint curWayPoint;
	private Vector3 currentWaypoint; // OutsearchPath sets this variable when A* AI must move towards certain waypoint
	private Vector3 initialPosition;
	private float patrolPauseTime = 10.0f; // time to pause for one waypoint
	private float internalRepathTimer = -1.0f; // timer to recalculate internal AI path
	private float detectionTimer = -1.0f; // timer to speak enemy detected phrases
	private float panicTimer = -1.0f; // timer to scream about danger
	private float panicRepathTimer = -1.0f; // timer to recalculate safe waypoint
	private float shootTimer = -1.0f; // timer to control shooting speed
	private float beforeShootTimer = -1.0f; // timer to speak before shooting phrases
	private float searchTimer = -1.0f; // timer to speak search phrases
	private float playerDeadTimer = -1.0f; // timer to speak phrases that player is dead
	private float randomValue = 0.5f; // random value for shooting check
	private bool wasReceived; // was this AI forced to attack or received enemy from friend?
	private bool playing; // used to prevent many sounds playing at the same time
	private string lookFromTag = "Enemy"; // what tag was used on lookFrom object before dying?
	private float vol;

	public virtual void Start() // start data collectors
	{
		t = transform; // cache this GameObject's transform
		initialPosition = t.position;

		aiAnim = GetComponent(typeof(AIAnimation)) as AIAnimation;
		headLookControl = GetComponent(typeof(HeadLookController)) as HeadLookController;
		aiWeapons = GetComponent(typeof(AIWeapons)) as AIWeapons;
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		aimOffscreen = GetComponentInChildren(typeof(AimOffscreen)) as AimOffscreen;
		agent = GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;

		if (agent != null)
		{
			// The agent is used only to plan the path. Movement and rotation come from aiAnim,
			// which steers toward agent.steeringTarget.
			agent.updatePosition = false;
			agent.updateRotation = false;
		}

		lookFromTag = lookFrom.tag;
		vol = GetComponent<AudioSource>().volume;
	}

	public virtual void OnEnable() // find all waypoints in the scene and find player if needed and start AI
	{
		currentWaypoint = transform.position;
		currDistance = shootRange;
		danger = false;
		playing = false;
		// When respawned, the eyes get back their original tag. PlayDamageAnim swaps it to Flesh
		// on death.
		if (lookFrom.CompareTag("Flesh")) lookFrom.tag = lookFromTag;
		StartCoroutine(FindPlayer());
	}

	public virtual void OnDisable() // if enemy was despawned
	{
		wasDetected = false;
		StopAllCoroutines();
	}

	public virtual IEnumerator FindPlayer() // main AI
	{
		// Start may not have run before OnEnable starts this coroutine. Yielding once lets the
		// component references be filled in first.
		if (aiAnim == null) yield return aiAnim != null; // wait one frame for the components to be collected
		if (aimWeapons.Length > 0) foreach (AimWeapons aimWeapon in aimWeapons) aimWeapon.on = false;
		StartCoroutine(Patrol()); // start patrolling on the level if nothing could be done
	}

	public virtual void Update()
	{
		aiAnim.stopWaiting = danger || wasDetected || wasReceived;
		if (usePathfinding == EnemyPathType.AStar) Debug.DrawLine(t.position, currentWaypoint, Color.blue);
	}

	public virtual void FindPath(Vector3 destination)
	{
		if (!enabled) return;

		if (usePathfinding == EnemyPathType.Internal)
		{
			// The path is recomputed at randomised intervals of about 0.75 to 1.25 times
			// internalRepathRate. This keeps many AIs from repathing on the same frame.
			if (Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
			}

			for (var i = 0; i < agent.path.corners.Length; i++)
			{
				Debug.DrawRay(agent.path.corners[i], Vector3.up * 2.0f, Color.yellow);
			}

			MoveTowards(agent.steeringTarget);
		}
		else if (usePathfinding == EnemyPathType.AStar)
		{
			// With AStar, the path component is asked for a route by message and reports back
			// through CurrentWaypoint. Until it does, the AI steers toward the last waypoint it
			// received.
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
			MoveTowards(currentWaypoint);
		}
		else MoveTowards(destination);
	}

	public virtual void CurrentWaypoint(Vector3 position) // changes the position of waypoint
	{
		currentWaypoint = position;
	}

	public virtual void NextWaypoint() // finds closest waypoint to this AI and assigns it as current waypoint
	{
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		if (curWayPoint != null) curWayPoint = PickNextWaypoint(curWayPoint);
	}

	public virtual IEnumerator Patrol() // finds closest waypoint and starts moving towards it
	{
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName); // find closest waypoint in the current group

		while (true)
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				wasDetected = false; // if enemy is dead, can't see target or doesn't even exit, forget it
				wasReceived = false;
			}

			// FindClosest only returns targets in sight and range, so the old target is kept when
			// nobody is visible.
			if (FindClosest() != null) target = FindClosest().transform;
			if (danger) yield return StartCoroutine("StopAttack"); // if enemy is in danger and shouldn't attack, run somewhere else until it stops
			else
			{ // if no danger is foreseen
				if (CanSeeTarget(target, attackRange) || wasReceived) // if enemy is too close, in sight or was forced to attack us
				{
					wasDetected = true;
					// Each detection pass rolls against fleeProbability, clamped to 0..1. A value
					// of 0 never flees, and a value of 1 always flees.
					if (Random.value > Mathf.Clamp01(fleeProbability))
					{
						if (detectionSound.Length > 0 && Time.time > detectionTimer) // speak when goes into combat mode
						{
							StartCoroutine(MaySpeak(detectionSound, 0.3f));
							detectionTimer = Time.time + Random.Range(0.75f, 1.25f) * detectionInterval;
							// Allies are alerted only when the detection line plays, which is
							// rate-limited by detectionTimer.
							SendEnemy();
						}

						if (shootEnemies) yield return StartCoroutine("AttackPlayer"); // if can attack, attack closest target (like player)
					}
					else yield return StartCoroutine("StopAttack");
				}
			}

			SetHeadLookEffect(target, 0, 0, 3); // tweak head position
			var position = Vector3.zero; // define new variable to follow

			if (curWayPoint == null) position = initialPosition; // if no closest waypoints found, return to the initial position
			else // or follow the closest position
			{
				position = curWayPoint.transform.position; // assign new position
				patrolPauseTime = curWayPoint.pauseTime; // assign pause time
			}

			// On reaching a waypoint the AI picks the next one and then idles for about that
			// waypoint's pauseTime.
			if (Vector3.Distance(position, t.position) < pickNextWaypointDistance) // if current waypoint is within pickup distance
			{
				if (curWayPoint != null) curWayPoint = PickNextWaypoint(curWayPoint); // pick next waypoint
				yield return StartCoroutine("Idle");
			}

			aiAnim.SetSpeed(aiAnim.aiMovement.walkSpeed); // set default moving speed
			FindPath(position); // follow it
			// Yielding every iteration keeps this endless loop from freezing the frame when there
			// are no waypoints or no target.
			yield return null; // wait if no waypoints are in the level (this prevents infinite loop when no waypoints are found)
		}
	}

	public virtual IEnumerator Idle() // this AI doesn't move, but looks around once in a while
	{
		wasDetected = false; // idle AI just stays and looks at the target without moving
		var timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime; // wait for a specified amount of time

		while (timeout > 0)
		{
			if (FindClosest() != null) target = FindClosest().transform; // check everyone that's around
			// Any sign of combat ends the pause early so Patrol can react on the same pass.
			if (danger || wasReceived || CanSeeTarget(target, attackRange)) yield break; // if someone came close, break the waiting cycle
			SetHeadLookEffect(target, 0, 0, 3);
			aiAnim.SetSpeed(0);
			timeout -= Time.deltaTime; // decrease the timer
			yield return null;
		}
	}

	public virtual IEnumerator StopAttack() // when searching for safe place to hide
	{
		dangerEnemy = target; // save our concerns about current target
		curWayPoint = PickNextWaypoint(curWayPoint); // pick the waypoint that is the farthest from target
		var timeout = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime; // give the enemy a random time to hide based on minFleeTime

		while (true)
		{
			if (FindClosest() != null) target = FindClosest().transform; // identify what is a danger
			// Panic lines are skipped underwater and while another line is playing, and they are
			// rate-limited by panicTimer.
			if (!aiAnim.cd.underWater && panicSound.Length > 0 && Time.time > panicTimer && !playing)
			{ // speak when goes into panic mode (can't when swimming since underwater sound is very nasty)
				StartCoroutine(MaySpeak(panicSound, 0.3f));
				panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
			}

			if (Time.time > timeout) // if timed out
			{
				// The flee timer is extended while the enemy is still visible, so the AI never
				// stops fleeing while in the line of fire.
				if (CanSeeTarget(target, attackRange) && !danger) timeout = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime; // can't stop in the line of fire (escaping bug)
				else
				{ // was lost, can't be seen?
					danger = false; // goes back to search another target to attack
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;
					curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
					if (curWayPoint != null) curWayPoint = PickNextWaypoint(curWayPoint); // pick next random waypoint
					yield break;
				}
			}

			SetHeadLookEffect(target, 0, 0, 3);

			// Repath when the timer has run out, when the tracked enemy has changed outside
			// danger, or when the flee waypoint is within pick-up distance. Because && binds
			// tighter than ||, the enemy-change test and the reached-waypoint test are two
			// separate alternatives.
			if (Time.time > panicRepathTimer || (!danger && dangerEnemy != target || curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
			{ // if waypoint was focused on or somehow reached, pick next waypoint
				dangerEnemy = target; // save this enemy as danger
				if (curWayPoint != null) curWayPoint = PickNextWaypoint(curWayPoint); // pick next random waypoint
				panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval; // re-calculate this waypoint after several seconds (in case player's distracted)
			}

			if (curWayPoint != null)
			{
				aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed); // hide by running away
				FindPath(curWayPoint.transform.position); // move towards waypoint
			}

			yield return null;
		}
	}

	public virtual IEnumerator Shoot() // shooting speed for one shot
	{
		// If the animation is busy, no burst happens. AttackPlayer will retry on a later frame.
		if (aiAnim.busy) yield break; // if AI is doing something else, stop and finish shooting
		if (FindClosest() != null) target = FindClosest().transform; // update closest target continously
		aiAnim.aim = true;
		if (aimWeapons.Length > 0) foreach (AimWeapons aimWeapon in aimWeapons) { aimWeapon.customTargetSettings.customTarget = target; aimWeapon.on = true; } // aim and look at the closest target
		if (aimOffscreen != null) aimOffscreen.target = target; // point the aiming arrow at target
		if (aiAnim.a != null) aiAnim.a.CrossFade("aiming" + aiAnim.weaponIndex, 0.1f); // play aiming animation
		var burstTime = 0.0f; // define burst time variable
		burstTime = Random.Range(burstIntervalMin, burstIntervalMax); // set random burst time from min to max desired time

		while (burstTime > 0) // this is actual fire interval
		{
			// The aim-up phase aborts if the target dies or the animation becomes busy. In that
			// case no shot is fired.
			if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy) yield break; // break if target is dead or if animation's busy (sometimes aiming animation is longer than burstTime)
			SetHeadLookEffect(target, 1, 0, 3);
			RotateTowards(target.position); // rotate towards target
			burstTime -= Time.deltaTime; // decrement interval
			yield return null;
		}

		// One random roll per burst decides, inside CanSeeAimed, whether an obstacle in the way
		// still allows firing, with about a 50% chance.
		randomValue = Random.value; // new random value for the line of fire check
		burstTime = Random.Range(burstTimeMin, burstTimeMax); // again, set new random shooting time

		while (burstTime > 0)
		{
			if (!CanSeeAimed())
			{ // check if target is in Line of Fire
				if (aiAnim.a != null) aiAnim.a.Stop("shoot" + aiAnim.weaponIndex); // stop shooting
				yield break;
			}

			if (aiAnim.a != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null) // play shooting animation (depending on sight and breath Zoom settings of player)
			{
				if (aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot) aiAnim.a.CrossFade("shoot" + aiAnim.weaponIndex, 0);
				else aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
			}

			SetHeadLookEffect(target, 1, 0, 3);
			RotateTowards(target.position);
			// Fire is broadcast every frame of the burst, and each weapon script decides its own
			// actual fire rate.
			BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver); // sends message to AIWeapons.js, cuz this AI can use multiple weapons
			burstTime -= Time.deltaTime;
			yield return null;
		}

		if (aiAnim.a != null) aiAnim.a.Stop("shoot" + aiAnim.weaponIndex); // stop shooting animation
	}

	public virtual void StopAim() // disables auto-aim
	{
		aiAnim.aim = false; // less aiming shake

		if (aimWeapons.Length > 0) // look forward
		{
			foreach (AimWeapons aimWeapon in aimWeapons) aimWeapon.on = false;
		}

		SetHeadLookEffect(target, 0, 1, 3);
		if (aiAnim.a != null) aiAnim.a.Stop("aiming" + aiAnim.weaponIndex);
	}

	public virtual IEnumerator Reloading(float reloadTime) // time to reload weapon
	{
		yield return new WaitForSeconds(reloadTime);
	}

	public virtual IEnumerator AttackPlayer() // attack spotted player
	{
		var targetPosition = target.root.position; // keep track of player's changing position
		while (true)
		{
			// Aim is dropped at the start of every frame and only re-enabled inside Shoot. The AI
			// therefore never stays locked on while moving or searching.
			StopAim();
			if (danger) yield break; // interrupt this routine if in danger
			if (target == null || !target.gameObject.activeInHierarchy) // if target is destroyed
			{
				if (playerDeadSound.Length > 0 && Time.time > playerDeadTimer)
				{ // speak after killing successfully
					StartCoroutine(MaySpeak(playerDeadSound, 0.3f));
					playerDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * playerDeadInterval;
				}

				yield break; // break if either target is destroyed or doesn't exist
			}

			if (FindClosest() != null) target = FindClosest().transform; // calculate closest target once again
			var distance = Vector3.Distance(t.position, target.position); // find distance between this AI and target
			// A received target is attacked even beyond attackRange. CanSeeTarget below still
			// limits shooting to attackRange.
			if (distance <= attackRange || wasReceived)
			{ // if target's in the view distance		
				if (CanSeeTarget(target, attackRange))
				{ // if target is in sight
					wasDetected = true; // player's caught by another enemy
					targetPosition = target.root.position; // here's closest position
					var targetDirection = t.TransformDirection(Vector3.forward); // estimate forward direction of this AI
					var targetForward = targetPosition - t.position; // direction to the target
					targetForward.y = 0; // not very useful for small/leaning targets
					var targetAngle = Vector3.Angle(targetForward, targetDirection); // check for the viewing angle					
					// A target closer than moveOnRange re-enables moving and searching, even if
					// they were switched off earlier. This makes the switch-off undone by
					// proximity.
					if (distance < moveOnRange) // if target isn't that far
					{
						if (!moveTowardsEnemies || !searchForEnemies) // if movement or search is disabled
						{ // if it was too good to let go
							moveTowardsEnemies = true; // enable movement back on target
							searchForEnemies = true; // enable search when lost
						}
					}

					// Once the target is out of shooting range, resetting currDistance keeps a
					// stale short distance from triggering the distance-change test later.
					if (distance > shootRange) currDistance = shootRange; // set current distance to previously measured distance
					// Under 2 units the AI backs off for a short timed retreat before it does
					// anything else.
					if (distance < 2) // if target is dangerously close
					{
						aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed); // move back
						yield return StartCoroutine("MoveBackwards");
					}
					else
					{ // if target isn't too close
						// Shoot instead of advancing only inside shootRange, and only when the
						// target is within dontComeCloserRange, has moved more than shootDistStep
						// since the last burst, or shootTimer has run out. For example, with
						// currDistance 20 and shootDistStep 5, a target now at 26 triggers a
						// burst.
						if (distance < shootRange && (distance <= dontComeCloserRange || Mathf.Abs(distance - currDistance) > shootDistStep || Time.time > shootTimer))
						{ // if shouldn't move towards target, so this AI can shoot from remote range
							if (beforeShootSound.Length > 0 && Time.time > beforeShootTimer) // speak before shooting
							{
								StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
								beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f) * beforeShootInterval;
							}

							RotateTowards(targetPosition);
							if (targetAngle < shootAngle && !aiAnim.busy) // shoot if this AI can shoot and target's in sight
							{
								yield return StartCoroutine("Shoot");
								SendEnemy(); // allow this AI to notify others about target's position
								// Distances inside dontComeCloserRange are clamped up to it, so
								// the next move check compares against the stop range rather than
								// a tiny distance.
								currDistance = distance <= dontComeCloserRange ? dontComeCloserRange : distance; // tell how much away from target does this AI stop shooting
								// Inside the stop range the timer is set to now, so the AI may
								// shoot again on the next frame. Farther out it waits about 0.75
								// to 1.25 times shootTimeStep.
								shootTimer = distance <= dontComeCloserRange ? Time.time : Time.time + Random.Range(0.75f, 1.25f) * shootTimeStep; // timer to prevent shooting until moves position, if target's too close
							}
						}
						else if (moveTowardsEnemies && distance > dontComeCloserRange)
						{ // if target is not in shooting range, move towards outside (if not, stop moving and wait for target to move closer)
							aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed); // set running speed
							FindPath(targetPosition); // find a path towards target
						}
						else if (!moveTowardsEnemies) yield break; // disabled all routines, go back to search for self-appointed route
					}
				}
				else
				{ // line of sight is blocked
					currDistance = shootRange; // estimate target's shooting range (when exited it)
					wasReceived = false; // if the target is lost, who cares about it?
					if (searchForEnemies) yield return StartCoroutine("SearchPlayer", targetPosition);
					// After a search that did not regain sight, the attack ends. If sight was
					// regained, the loop keeps attacking.
					if (!CanSeeTarget(target, attackRange)) yield break;
				}
			}
			else break; // if attack range is smaller than target's distance, switch to the next routine
			yield return null; // wait for a frame not to shoot too fast
		}
	}

	public virtual IEnumerator SearchPlayer(Vector3 position) // go towards target's last known position
	{
		var searchTime = Random.Range(searchTimeMin, searchTimeMax); // estimate search timer
		// For the first few seconds of a search the AI keeps tracking the target's live position,
		// since intuitiveSearchTime is about 4 s. After that it heads to the last known spot. For
		// example, searchTime 20 gives intuitiveTime of about 16.
		var intuitiveTime = searchTime - Random.Range(0.8f, 1.25f) * intuitiveSearchTime; // time before target is lost

		while (searchTime > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy || danger) yield break;
			if (FindClosest() != null) target = FindClosest().transform; // check if other targets are in LOS
			if (CanSeeTarget(target, attackRange)) yield break; // if the target's in sight again, break this
			// The position argument is overwritten here, so the value passed in matters only after
			// the intuitive window.
			if (searchTime > intuitiveTime) position = target.root.position; // until target is lost track of, follow its position
			SetHeadLookEffect(target, 0, 0, 3);

			if (searchSound.Length > 0 && Time.time > searchTimer)
			{ // speak before searching
				StartCoroutine(MaySpeak(searchSound, 0.5f));
				searchTimer = Time.time + Random.Range(0.75f, 1.25f) * searchInterval;
			}

			aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed); // set running speed
			FindPath(position); // go to last known target position
			searchTime -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator SetEnemy(Transform enemy) // was noticed by friend, if this happens too much you can make him run away by turning this enemy to friend
	{
		yield return new WaitForSeconds(1);
		// An existing live target is never replaced by a received one. ForceEnemy below does
		// replace it.
		if (receiveEnemies && enemy != null) if (target == null || !target.gameObject.activeInHierarchy) // if AI can receive enemies and doesn't have anything to attack
		{
			target = enemy; // receive target
			wasReceived = true; // and attack it
		}
	}

	public virtual IEnumerator ForceEnemy(Transform enemy) // forces AI to have enemy, this makes it attack any enemy that's specified here
	{
		yield return new WaitForSeconds(1);
		target = enemy; // forcibly set target as enemy
		wasReceived = true;
	}

	public virtual void Danger() // marks this AI as endangered
	{
		danger = true;
	}

	public virtual void SendEnemy() // this AI sends its enemy to allies
	{
		Collider[] nearbyArmy = Physics.OverlapSphere(t.position, attackRange, lookFromLayerMask); // check all enemies around

		for (var i = 0; i < nearbyArmy.Length; i++)
		if (nearbyArmy[i].CompareTag("Enemy") && nearbyArmy[i].transform != lookFrom) nearbyArmy[i].transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver); // send everyone our current target		
	}

	public virtual bool CanSeeTarget(Transform target, float distanceToTarget) // check if target is in sight in a range
	{
		if (target != null && target.gameObject.activeInHierarchy && Vector3.Distance(t.position, target.position) <= distanceToTarget)
		{
			RaycastHit hit; // introduce a variable to use to check if target is in sight
			// The target counts as seen only when the first thing the eye-line hits is the
			// target's own transform. A hit on any of its child colliders fails.
			return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target; // Create virtual first person vision						
		}
		else return false;
	}

	public virtual bool CanSeeAimed() // returns true if target is visible (line of sight) and not behind a wall or vice versa
	{
		if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy) return false; // check if AI is busy as well
		if (aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null) // does this AI carry anything?
		{
			RaycastHit hit; // newly defined check variable
			var weaponTransform = aiWeapons.universalWeapons[aiWeapons.weaponIndex].transform; // take weapon's transform to estimate it's forward vector
			var weaponDirection = target.position - weaponTransform.position; // measure the direction of the firearm

			if (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value))
			{ // check direct line of sight position
				// An ally tagged Enemy blocking the line always stops the burst, whatever the
				// random roll gives.
				if (hit.transform.CompareTag("Enemy")) return false; // do not shoot if there's enemy in the way (stupidity check)
				if (hit.transform != target) return randomValue < 0.5f; // shoot if you can (depending on the view)
			}

			if (Physics.Raycast(weaponTransform.position, weaponDirection, out hit, attackRange, lookFromLayerMask.value))
			{ // check weapon sight position
				if (hit.transform.CompareTag("Enemy")) return false;
				if (hit.transform != target) return randomValue < 0.5f;
			}
		}

		// Reaching here with no weapon, or with a clear line, allows firing.
		return true; // the recalculation of fire will occur immedeately after burst has occurred
	}

	public virtual IEnumerator MoveBackwards() // for melee attack AI to avoid being too close to the player
	{
		Vector3 direction;
		var timeout = 0.5f;

		while (timeout > 0) // smoothly move up/down slope with zero bouncing
		{
			if (target == null || !target.gameObject.activeInHierarchy) yield break;
			direction = target.position - t.position;
			direction.y = 0;
			aiAnim.RotateTowards(direction);
			aiAnim.MoveBackwards(direction);
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint) // pickup next waypoint
	{
		// interval to flee from how many enemies needed to estimate probable enemy direction, but it never dealt unless ai was ambushed
		var dangerDirection = !danger && dangerEnemy != null ? t.position - dangerEnemy.position : t.TransformDirection(Vector3.forward);
		// If the loop finds no other candidate, for example with no connections, the waypoint
		// passed in is returned.
		var closestWaypoint = currentWaypoint; // title says it all
		var closestDistance = 1000000.0f; // big number
		// The dot product of two unit vectors ranges from -1 to 1, so starting at -10 means the
		// first valid waypoint always wins. A waypoint straight along the flee direction scores 1,
		// and one straight back toward the enemy scores -1.
		var distMeasure = -10.0f; // measurement of probable offending enemies, this decreases probability to run into them
		var i = 0;

		// In danger or with a remembered enemy, every level waypoint is considered, not only the
		// connected ones. While patrolling, only the neighbours of the current waypoint are
		// candidates.
		while (i < (danger || dangerEnemy != null ? LevelStatus.waypoints.Count : currentWaypoint.connected.Count)) // AI should flee from enemy as soon as possible
		{
			AutoWayPoint waypoint = danger || dangerEnemy != null ? LevelStatus.waypoints[i] : currentWaypoint.connected[i]; // no wise enemy waits at the specific waypoint

			if (waypoint != null)
			{
				var waypointPosition = waypoint.transform.position; // set current waypoint in the queue position

				if (waypoint != currentWaypoint) // not the current
				if (!danger || waypointPosition.y > LevelStatus.underwaterScript.waterLevel)
				{ // and AI doesn't need to flee from a particular target (when item was found)
					// Danger with no remembered enemy picks the nearest waypoint by distance
					// instead of the best direction. For example, waypoints at 3 m and 8 m give
					// the 3 m one.
					if (danger && dangerEnemy == null) // if AI needs to run away from an enemy
					{
						var distanceToWaypoint = Vector3.Distance(waypointPosition, t.position); // simply measure distance to waypoint			

						if (distanceToWaypoint < closestDistance)
						{
							closestDistance = distanceToWaypoint;
							closestWaypoint = waypoint;
						}
					}
					else
					{ // if enemy was found, run away from it
						var waypointDirection = Vector3.Normalize(waypointPosition - t.position); // estimate AI's direction to the waypoint position				
						var distMeasureWaypoint = Vector3.Dot(waypointDirection, dangerDirection);
						if (distMeasureWaypoint > distMeasure) // if that direction is further away from enemy than currently possible options
						{
							distMeasure = distMeasureWaypoint; // set this to the best one
							closestWaypoint = waypoint; // set waypoint to run away
						}
					}
				}
			}

			i++;
		}

		return closestWaypoint;
	}

	public virtual GameObject FindClosest() // finds the closest target in the attack range
	{
		var allTargets = new System.Collections.Generic.List<GameObject>(); // create list of targets
		// The player and every object tagged Friend are candidates. Null is returned when none are
		// visible.
		if (LevelStatus.player != null) allTargets.Add(LevelStatus.player.playerObject); // add player to list

		foreach (GameObject friendObject in GameObject.FindGameObjectsWithTag("Friend")) allTargets.Add(friendObject); // add friends to list

		GameObject closestTarget = null; // define closest target
		var distance = Mathf.Infinity; // start with large distance
		var currentPosition = t.position; // and until it comes closer

		for (var i = 0; i < allTargets.Count; i++) // for all targets
		{
			var diff = allTargets[i].transform.position - currentPosition; // define last position
			var sqrmag = diff.sqrMagnitude; // start with small magnitude

			// Squared distances are compared, which gives the same order as real distances without
			// a square root. Only targets that CanSeeTarget accepts are eligible.
			if (sqrmag < distance && CanSeeTarget(allTargets[i].transform, attackRange)) // found someone in range, check only everyone in sight range and only closest ones
			{
				closestTarget = allTargets[i]; // don't want to attack them all >_<
				distance = sqrmag; // take the closest and forget about the rest
			}
		}

		return closestTarget;
	}

	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
	{
		if (sound.Length > 0) // if any sounds are there
		{
			yield return new WaitForSeconds(delay);

			// The playing flag keeps voice lines from overlapping. A line whose turn comes while
			// another plays is dropped, not queued.
			if (!playing && !aiAnim.cd.isDead) // if this AI is not playing sounds and is alive
			{
				playing = true; // enable lock
				GetComponent<AudioSource>().clip = sound[Random.Range(0, sound.Length)]; // pick random sound from sound list
				GetComponent<AudioSource>().volume = vol;
				GetComponent<AudioSource>().Play(); // play a sound
				// The flag stays set for the whole length of the clip, so any later line is
				// suppressed until this one ends.
				yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length); // wait until it finishes playing
				playing = false; // disable playing lock
			}
		}
	}
	public virtual void SetHeadLookEffect(Transform targetTransform, float aimed, float notAimed, float speed)
	{
		if (headLookControl == null) return; // check if who cares about this

		// A dead body that is not ragdolled relaxes the look effect to zero.
		if (aiAnim.cd.isDead && !aiAnim.cd.isRagdoll) // if this AI is dead and not thrown out by explosion
		{
			aimed = 0; // don't aim
			notAimed = 0; // relax body's upper effect
		}

		headLookControl.targetTransform = targetTransform; // tell this object which targetting which target should we follow		

		for (var i = 0; i < headLookControl.segments.Length; i++) // adjust neck/head/spine/chest torsion effect
		{
			// Each segment eases toward the aimed or non-aimed weight at a rate of speed times
			// deltaTime, so weight changes blend over several frames.
			headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, !headLookControl.segments[i].useForAiming ? notAimed : aimed, Time.deltaTime * speed);
		}
	}

	public virtual void RotateTowards(Vector3 position) // rotate towards orientation of hit point
	{
		aiAnim.SetSpeed(0); // rotate w/o moving
		var direction = position - t.position; // measure direction
		// The vertical component is dropped so rotation stays in the horizontal plane.
		direction.y = 0; // don't fly up in the sky, stupid
		aiAnim.RotateTowards(direction); // send to rotation function		
	}

	public virtual void MoveTowards(Vector3 position) // main AI's moving function
	{
		var direction = position - t.position; // measure direction
		direction.y = 0; // no fly cheating
		aiAnim.MoveTowards(direction);
	}

	public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit;

		// The ray casts straight down from the given point. With no ground within range the point
		// is returned unchanged.
		if (Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value))
		{
			Debug.DrawRay(target, -Vector3.up * hit.distance, Color.cyan); // fancy ! :D
			return hit.point;
		}
		else return target;
	}

	public virtual void PlayDamageAnim(DamageInfo damageInfo) // play this in the weapon's end when needed
	{
		// Retagging the dead AI's eyes to Flesh stops SendEnemy, which checks the Enemy tag, from
		// passing targets to it. The same applies to the line-of-fire checks.
		if (aiAnim.cd.isDead) lookFrom.tag = "Flesh"; // disable first-person eyes when dead
	}
}
