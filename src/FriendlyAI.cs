/*
 * Drives a friendly squad member through a set of coroutine states. Patrol is the main loop,
 * started through FindPlayer from OnEnable. On each pass it picks the closest visible enemy and
 * then yields into StopAttack, Flee, AttackPlayer, GoTogether or Idle, each of which runs until
 * its own exit test and hands control back. The states share flags (danger, wasDetected,
 * wasReceived, playerDetected, commandMove, commandCease) that messages such as Danger, SetEnemy
 * and the Command methods set, so a running state leaves on its next frame. Movement always goes
 * through FindPath and AIAnimation. Voice lines go through MaySpeak and IndexedSpeak, which share
 * a playing flag so only one line sounds at a time.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds Inspector-tuned ranges, timings and voice clip sets, plus public flags that other
/// components read and the Command methods write.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Friendly AI")]
public class FriendlyAI : MonoBehaviour
{

    public string friendName = "John";
    public Texture avatar;
    public Texture deactivatedAvatar;
    /// <summary>
    /// Sight radius for enemies in CanSeeTarget, FindClosest and the SendEnemy overlap sphere, and
    /// the cutoff beyond which AttackPlayer gives up a target it was not sent.
    /// </summary>
    public float attackRange = 50;
    /// <summary>
    /// Clamped to 0–1 and compared with Random.value on every sighting in Patrol; 0 never flees, 1
    /// always flees, 0.25 flees on about one sighting in four.
    /// </summary>
    public float fleeProbability;
    /// <summary>
    /// Base duration for Flee and StopAttack; the actual timeout is jittered to 75–125% of it.
    /// </summary>
    public float minFleeTime = 10;
    /// <summary>
    /// Distance behind the companion, away from the enemy, that Flee aims at each frame.
    /// </summary>
    public float fleeDistance = 5;
    /// <summary>
    /// Enemies farther than this are approached rather than shot, and currDistance is reset to this
    /// value.
    /// </summary>
    public float shootRange = 30;
    /// <summary>
    /// If the enemy's distance has changed by more than this since the last burst, another burst is
    /// allowed before shootTimer runs out.
    /// </summary>
    public float shootDistStep = 5;
    public float shootTimeStep = 5;
    public float shootAngle = 4;
    /// <summary>
    /// Inside this distance the companion stops approaching and fires bursts back to back.
    /// </summary>
    public float dontComeCloserRange = 5;
    /// <summary>
    /// SetEnemy ignores targets shared by other friends unless this is true.
    /// </summary>
    public bool receiveEnemies = false;
    public bool shootEnemies = true;
    public bool moveTowardsEnemies = true;
    public bool searchForEnemies = true;
    /// <summary>
    /// Reduced sight range used while a move order is unfinished or cease fire is on, so the
    /// companion only reacts to enemies this close.
    /// </summary>
    public float moveOnRange = 10;
    public float searchTimeMin = 15;
    public float searchTimeMax = 30;
    public float burstIntervalMin = 0.5f;
    public float burstIntervalMax = 1;
    public float burstTimeMin = 0.05f;
    public float burstTimeMax = 0.3f;
    /// <summary>
    /// Group name passed to LevelStatus.FindClosest to choose the starting waypoint.
    /// </summary>
    public string waypointsGroupName = "Shared";
    public float pickNextWaypointDistance = 2;
    /// <summary>
    /// Offset in the player root's local space, so the follow point turns with the player.
    /// </summary>
    public Vector3 offsetFromPlayer = Vector3.zero;
    /// <summary>
    /// Together with maxDistanceToPlayer, forms a band: following stops inside the minimum and
    /// restarts only beyond the maximum.
    /// </summary>
    public float minDistanceToPlayer = 3;
    public float maxDistanceToPlayer = 6;
    public float playerLostDistance = 50;
    /// <summary>
    /// Recruits keep playerDetected when the player object disappears, and they copy the player's
    /// crouch.
    /// </summary>
    public bool isRecruit;

    /// <summary>
    /// Each voice line pairs a clip played on this object's AudioSource with a transmit clip at the
    /// same index, played on the player root's AudioSource.
    /// </summary>
    public AudioClip[] playerDetectionSound;
    public AudioClip[] playerDetectionTransmit;
    public AudioClip[] conversationSound;
    public AudioClip[] conversationTransmit;

    public AudioClip[] enemyDetectionSound;
    public AudioClip[] enemyDetectionTransmit;
    /// <summary>
    /// The per-line intervals are jittered to 75–125% each time a line plays, so repeated lines do
    /// not fall into a fixed rhythm.
    /// </summary>
    public float enemyDetectionInterval = 10;

    public AudioClip[] panicSound;
    public AudioClip[] panicTransmit;
    public float panicInterval = 6;
    /// <summary>
    /// How often StopAttack picks another waypoint while running.
    /// </summary>
    public float panicRepathInterval = 1;

    public AudioClip[] beforeShootSound;
    public AudioClip[] beforeShootTransmit;
    public float beforeShootInterval = 10;

    public AudioClip[] playerSearchSound;
    public AudioClip[] playerSearchTransmit;
    public float playerSearchInterval = 30;

    public AudioClip[] enemySearchSound;
    public AudioClip[] enemySearchTransmit;
    public float enemySearchInterval = 30;

    public AudioClip[] enemyDeadSound;
    public AudioClip[] enemyDeadTransmit;
    public float enemyDeadInterval = 10;

    /// <summary>
    /// Indexed by squad position plus one in CommandMoveReached.
    /// </summary>
    public AudioClip[] numberedSound;
    public AudioClip[] numberedTransmit;

    public AudioClip[] confirmOrderSound;
    public AudioClip[] confirmOrderTransmit;

    public AudioClip[] confirmMoveSound;
    public AudioClip[] confirmMoveTransmit;

    public AudioClip[] readySound;
    public AudioClip[] readyTransmit;

    /// <summary>
    /// Origin of every line-of-sight cast. Its tag is switched to "Flesh" on death and restored in
    /// OnEnable.
    /// </summary>
    public Transform lookFrom;
    public LayerMask lookFromLayerMask = -1;

    /// <summary>
    /// Used only by GridProjection.
    /// </summary>
    public LayerMask gridProjectionMask;
    public FriendlyPathType usePathfinding = FriendlyPathType.None;
    public float internalRepathRate = 0.5f;

    [HideInInspector]
    public AIAnimation aiAnim;

    /// <summary>
    /// Set while an enemy is in sight and cleared when it is gone, when Idle starts or when the
    /// component is disabled; while it is set, Update keeps aiAnim from waiting.
    /// </summary>
    [HideInInspector]
    public bool wasDetected = false;
    [HideInInspector]
    public bool playerDetected = false;
    [HideInInspector]
    public bool playerDetection = false;
    [HideInInspector]
    public bool danger = false;
    /// <summary>
    /// Destination Patrol walks to. The Command methods overwrite it, and Patrol stops replacing it
    /// with waypoints while commandMove is set.
    /// </summary>
    [HideInInspector]
    public Vector3 waypointPosition;
    /// <summary>
    /// True while Idle runs; clearing it from outside (CommandMove, CommandReturn, Dismiss) ends
    /// the pause on Idle's next frame.
    /// </summary>
    [HideInInspector]
    public bool idle = false;
    [HideInInspector]
    public bool commandMove = false;
    [HideInInspector]
    public bool commandMoveReached = false;
    [HideInInspector]
    public bool commandCease = false;

    Transform t;
    HeadLookController headLookControl;
    AIWeapons aiWeapons;
    AimWeapons[] aimWeapons;
    AimOffscreen aimOffscreen;
    UnityEngine.AI.NavMeshAgent agent;
    /// <summary>
    /// Current target. It is replaced whenever FindClosest sees a nearer one, and can be injected
    /// by SetEnemy or ForceEnemy.
    /// </summary>
    Transform closestEnemy;
    AutoWayPoint curWayPoint;
    /// <summary>
    /// Waypoint patrol was heading to before a flight, so Flee and StopAttack can resume from it.
    /// </summary>
    AutoWayPoint prevWayPoint;
    Vector3 initialPosition;
    /// <summary>
    /// Next step in AStar mode, written by the CurrentWaypoint message.
    /// </summary>
    Vector3 currentWaypoint;
    /// <summary>
    /// Enemy distance at the last burst, compared against shootDistStep in AttackPlayer.
    /// </summary>
    float currDistance;
    /// <summary>
    /// Copied from the current waypoint in Patrol; the Command methods set it to 1800 s so an order
    /// holds for a long time.
    /// </summary>
    float patrolPauseTime = 10f;
    /// <summary>
    /// Seconds at the start of an enemy search during which the enemy's live position is followed.
    /// </summary>
    float intuitiveSearchTime = 4f;
    /// <summary>
    /// Every timer starts at -1, so the first Time.time &gt; timer check passes at once.
    /// </summary>
    float internalRepathTimer = -1f;
    float enemyDetectionTimer = -1f;
    float panicTimer = -1f;
    float panicRepathTimer = -1f;
    float shootTimer = -1f;
    float beforeShootTimer = -1f;
    float playerSearchTimer = -1f;
    float enemySearchTimer = -1f;
    float enemyDeadTimer = -1f;
    float orderMoveTimer = -1f;
    /// <summary>
    /// Degrees off forward beyond which a standing companion turns to face its target.
    /// </summary>
    float angleToPlayer = 90;
    float randomValue = 0.5f;
    /// <summary>
    /// Keeps more than one Crouch coroutine from running at once.
    /// </summary>
    bool busy = false;
    /// <summary>
    /// Marks a target supplied by another friend. It lets Patrol start an attack without seeing the
    /// target and lifts AttackPlayer's attackRange cutoff.
    /// </summary>
    bool wasReceived = false;
    /// <summary>
    /// Set once the companion is within minDistanceToPlayer; CommandReturn only speaks while it is
    /// false.
    /// </summary>
    bool reached = false;
    /// <summary>
    /// Shared by MaySpeak and IndexedSpeak; a line that finds it set is dropped, not queued.
    /// </summary>
    bool playing = false;
    /// <summary>
    /// Original tag of lookFrom, restored after a death retag.
    /// </summary>
    string lookFromTag = "Friend";
    float currLookFromY;
    /// <summary>
    /// AudioSource volume captured at Start and reapplied to every line.
    /// </summary>
    float vol;

    public virtual void Start()
    {

        t = transform;

        initialPosition = t.position;

        aiAnim = GetComponent<AIAnimation>();

        headLookControl = GetComponent<HeadLookController>();

        aiWeapons = GetComponent<AIWeapons>();

        aimWeapons = GetComponentsInChildren<AimWeapons>(true);

        aimOffscreen = GetComponentInChildren<AimOffscreen>();

        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        // The agent only plans paths. With updatePosition and updateRotation off it never moves
        // the transform; AIAnimation moves toward agent.steeringTarget instead.
        if (agent != null) {
            agent.updatePosition = false;
            agent.updateRotation = false;
        }

        // If the player is already in sight within minDistanceToPlayer, the greeting is marked as
        // done so GoTogether will not play it.
        if (CanSeeTarget(LevelStatus.player.playerTransform, minDistanceToPlayer))
            playerDetection = true;

        // Standing tag and eye height are saved so death and crouching can be undone later.
        lookFromTag = lookFrom.tag;
        currLookFromY = lookFrom.localPosition.y;

        vol = GetComponent<AudioSource>().volume;

    }

    /// <summary>
    /// Unity runs OnEnable before the first Start, which is why FindPlayer has to wait for aiAnim.
    /// Per-life state is reset on every enable.
    /// </summary>
    public virtual void OnEnable()
    {

        currentWaypoint = transform.position;
        currDistance = shootRange;

        playerDetected = false;
        danger = false;
        playing = false;

        // Undoes the retag that PlayDamageAnim makes on death.
        if (lookFrom.CompareTag("Flesh"))
            lookFrom.tag = lookFromTag;

        StartCoroutine(FindPlayer());

    }

    public virtual void OnDisable()
    {

        wasDetected = false;
        StopAllCoroutines();

    }

    /// <summary>
    /// Waits until Start has assigned aiAnim, turns every aim weapon off, then starts Patrol, which
    /// loops for as long as the component runs.
    /// </summary>
    public virtual IEnumerator FindPlayer()
    {

        // Yielding any ordinary value, here a bool, waits one frame.
        while (aiAnim == null) {
            yield return aiAnim != null;
        }

        if (aimWeapons.Length != 0) {
            foreach (var wp in aimWeapons) {
                wp.on = false;
            }
        }

        StartCoroutine(Patrol());

    }

    public virtual void Update()
    {

        // Any active threat keeps the animation from entering its waiting behaviour.
        aiAnim.stopWaiting = (danger || wasDetected || wasReceived) ? true : false;

        if (usePathfinding == FriendlyPathType.AStar)
            Debug.DrawLine(t.position, currentWaypoint, Color.blue);

        if (closestEnemy != null && closestEnemy.gameObject.activeInHierarchy)
            Debug.DrawLine(t.position, closestEnemy.position, Color.red);

        // Only recruits that have found the player copy the player's crouch; everyone else is made
        // to stand.
        if (aiAnim.useCrouchLayer) {
            if (isRecruit && playerDetected) {
                // This starts a Crouch every frame while the states differ; the busy flag drops
                // the extra starts until the delayed switch lands.
                if (LevelStatus.player.tpsAnim.crouch != aiAnim.crouch)
                    StartCoroutine(Crouch());
            } else if (aiAnim.crouch)
                aiAnim.crouch = false;
        }

    }

    /// <summary>
    /// Waits 1–3 s, then checks the condition again, so a player who stands up within the delay
    /// cancels the crouch.
    /// </summary>
    public virtual IEnumerator Crouch()
    {

        if (busy)
            yield break;

        busy = true;

        yield return new WaitForSeconds(Random.Range(1f, 3f));

        aiAnim.crouch = isRecruit && playerDetected && LevelStatus.player.tpsAnim.crouch;

        if (aiAnim.crouch) {
            aiAnim.controller.height = aiAnim.crouchedControllerHeight;
            Vector3 center = aiAnim.controller.center;
            // The collider centre sits at half the height plus 0.08; for example a height of 1.0
            // gives center.y 0.58, so the bottom stays 0.08 above the pivot.
            center.y = aiAnim.controller.height * 0.5f + 0.08f;
            aiAnim.controller.center = center;
            Vector3 lookPosition = lookFrom.localPosition;
            lookPosition.y = aiAnim.crouchedLookFromY;
            lookFrom.localPosition = lookPosition;
        } else {
            aiAnim.controller.height = aiAnim.currControllerHeight;
            Vector3 center = aiAnim.controller.center;
            center.y = aiAnim.controller.height * 0.5f + 0.08f;
            aiAnim.controller.center = center;
            Vector3 lookPosition = lookFrom.localPosition;
            lookPosition.y = currLookFromY;
            lookFrom.localPosition = lookPosition;
        }

        busy = false;

    }

    /// <summary>
    /// Turns a destination into one frame of movement: through the NavMeshAgent's steering target,
    /// through the AStar step reported back by message, or in a straight line.
    /// </summary>
    public virtual void FindPath(Vector3 destination)
    {

        if (!enabled)
            return;

        if (usePathfinding == FriendlyPathType.Internal) {

            // The destination is sent at most once per jittered period, 0.375–0.625 s at the
            // default rate; between sends the companion keeps following the latest steering
            // target.
            if (Time.time > internalRepathTimer) {
                agent.destination = destination;
                internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
            }

            foreach (Vector3 corner in agent.path.corners)
                Debug.DrawRay(corner, Vector3.up * 2, Color.yellow);

            MoveTowards(agent.steeringTarget);

        } else if (usePathfinding == FriendlyPathType.AStar) {

            // The next step arrives through CurrentWaypoint from whatever component answers
            // TargetPosition. Until it arrives, the companion keeps moving toward the last
            // reported point.
            SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);

            MoveTowards(currentWaypoint);

        } else
            MoveTowards(destination);

    }

    public virtual void CurrentWaypoint(Vector3 position)
    {

        currentWaypoint = position;

    }

    /// <summary>
    /// Starts from the nearest waypoint in the group and advances once, so the result lies ahead of
    /// the companion.
    /// </summary>
    public virtual void NextWaypoint()
    {

        curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);

        if (curWayPoint != null)
            curWayPoint = PickNextWaypoint(curWayPoint);

    }

    /// <summary>
    /// Main state loop. Each pass takes one frame unless it yields into a sub-state. The order on
    /// each pass is: clear stale detection, retarget, handle danger, fight, follow the player, then
    /// walk to the waypoint or the ordered point.
    /// </summary>
    public virtual IEnumerator Patrol()
    {

        curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);

        prevWayPoint = curWayPoint;

        while (true)
        {

            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy) {

                wasDetected = false;
                wasReceived = false;

            }

            // Only enemies visible within attackRange qualify, so when none is visible the old
            // target is kept.
            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            // danger is set by Danger or FriendlyFire; StopAttack clears it when it ends.
            if (danger)
                yield return StartCoroutine("StopAttack");

            // During an unfinished move order the sight range drops to moveOnRange, 10 instead of
            // 50 by default, so the companion keeps moving unless an enemy is close.
            if (wasReceived || (CanSeeTarget(closestEnemy, (commandMove && !commandMoveReached) ? moveOnRange : attackRange))) {

                // Announces the enemy and shares it with nearby friends at most once per jittered
                // enemyDetectionInterval.
                if ((enemyDetectionSound.Length != 0 || enemyDetectionTransmit.Length != 0) && Time.time > enemyDetectionTimer) {
                    StartCoroutine(MaySpeak(enemyDetectionSound, enemyDetectionTransmit, 0.3f));
                    enemyDetectionTimer = Time.time + Random.Range(0.75f, 1.25f) * enemyDetectionInterval;
                    SendEnemy();
                }


                wasDetected = true;

                if (Random.value <= Mathf.Clamp(fleeProbability, 0, 1)) {
                    yield return StartCoroutine("Flee");
                } else {
                    if (shootEnemies)
                        yield return StartCoroutine("AttackPlayer");
                }

            }

            // Follows the player only when no shared target is pending and no move order is
            // unfinished.
            if (!wasReceived) {
                if (!commandMove || commandMoveReached) {
                    if (playerDetected || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)) {
                        playerDetected = true;

                        // An armed companion with moveTowardsEnemies off stays at its post instead
                        // of following; AttackPlayer switches that flag on once an enemy gets
                        // within moveOnRange.
                        if (!aiAnim.hasWeapon || moveTowardsEnemies) {
                            yield return StartCoroutine("GoTogether");
                        }
                    }
                }
            }

            SetHeadLookEffect(closestEnemy, 0, 0, 3);

            // Under an order, waypointPosition keeps the ordered point.
            if (!commandMove) {
                if (curWayPoint == null)
                    waypointPosition = initialPosition;
                else {
                    waypointPosition = curWayPoint.transform.position;
                    patrolPauseTime = curWayPoint.pauseTime;
                }
            }
            

            // Arrival radius is pickNextWaypointDistance (2 by default) on patrol and 1 m for
            // orders.
            if (Vector3.Distance(waypointPosition, t.position) < ((!commandMove) ? pickNextWaypointDistance : 1.0f))
            {

                // The ready line is skipped until orderMoveTimer passes. CommandMove sets that
                // timer 3 s out so the line cannot follow the confirmation too closely.
                if (commandMove && !commandMoveReached) {
                    commandMoveReached = true;
                    if ((readySound.Length != 0 || readyTransmit.Length != 0) && Time.time > orderMoveTimer) {
                        StartCoroutine(CommandMoveReached());
                    }
                }

                if (curWayPoint != null && !commandMove) {
                    prevWayPoint = curWayPoint;
                    curWayPoint = PickNextWaypoint(curWayPoint);
                }

                // Under an order patrolPauseTime is 1800, so Idle holds for 1350–2250 s unless
                // something interrupts it.
                yield return StartCoroutine("Idle");

            } else {
                // Leaving the arrival radius clears the flag, so arriving again announces again.
                commandMoveReached = false;
            }

            aiAnim.SetSpeed((!commandMove) ? aiAnim.aiMovement.walkSpeed : aiAnim.aiMovement.runSpeed);

            FindPath(waypointPosition);

            yield return null;

        }

    }

    /// <summary>
    /// Expects closestEnemy to be set. The companion runs for at least the jittered minFleeTime.
    /// Each time the timeout passes, it extends the timeout if the enemy is still visible within
    /// 1.3×attackRange, or else clears detection and resumes patrol after prevWayPoint.
    /// </summary>
    public virtual IEnumerator Flee()
    {

        Vector3 lastKnownEnemyPosition = closestEnemy.position;
        Vector3 dir = closestEnemy.position - t.position;
        dir.y = 0;
        Vector3 position = t.position - dir * fleeDistance;

        float timeout = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;

        while (true) {

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            if (Time.time > timeout) {

                if (CanSeeTarget(closestEnemy, attackRange * 1.3f)) {

                    lastKnownEnemyPosition = closestEnemy.position;
                    timeout = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;

                    SendEnemy();

                } else {

                    wasDetected = false;
                    wasReceived = false;

                    if (prevWayPoint != null) {
                        curWayPoint = PickNextWaypoint(prevWayPoint);
                    }

                    break;

                }

            }

            // Panic lines are only played while above water.
            if (aiAnim.cd.underWater == false) {
                if (panicSound.Length != 0 && Time.time > panicTimer && !playing) {
                    StartCoroutine(MaySpeak(panicSound, panicTransmit, 0.3f));
                    panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
                }
            }

            // The flee point is rebuilt every frame from the last confirmed enemy position. With
            // the enemy 10 m east and fleeDistance 5, the point is 5 m west of the companion and
            // moves with it, so the companion keeps running.
            dir = Vector3.Normalize(lastKnownEnemyPosition - t.position);
            dir.y = 0;
            position = t.position - dir * fleeDistance;

            SetHeadLookEffect(closestEnemy, 0, 0, 3);

            aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);

            FindPath(position);

            yield return null;

        }

    }

    /// <summary>
    /// Danger reaction. PickNextWaypoint with danger set picks the nearest above-water waypoint in
    /// the level, and the companion runs between such points for a fixed jittered time that seeing
    /// an enemy does not extend.
    /// </summary>
    public virtual IEnumerator StopAttack()
    {

        prevWayPoint = curWayPoint;

        curWayPoint = PickNextWaypoint(curWayPoint);

        float timeout = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;

        while (true) {

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            if (Time.time > timeout) {

                danger = false;
                wasDetected = false;
                wasReceived = false;

                if (prevWayPoint != null) {
                    curWayPoint = PickNextWaypoint(prevWayPoint);
                }
                break;

            }

            if (aiAnim.cd.underWater == false) {
                if (panicSound.Length != 0 && Time.time > panicTimer && !playing) {
                    StartCoroutine(MaySpeak(panicSound, panicTransmit, 0.3f));
                    panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
                }
            }

            SetHeadLookEffect(closestEnemy, 0, 0, 3);

            // A new waypoint is picked every panicRepathInterval or on arrival, so the companion
            // hops between nearby waypoints.
            if (Time.time > panicRepathTimer || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance)) {
                if (curWayPoint != null)
                    curWayPoint = PickNextWaypoint(curWayPoint);
                panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval;
            }

            // Without a waypoint no path is requested.
            if (curWayPoint != null) {

                aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);

                FindPath(curWayPoint.transform.position);

            }

            yield return null;

        }

    }

    /// <summary>
    /// Stands still for a jittered pause, for example 7.5–12.5 s for a 10 s pause, and leaves early
    /// on any interrupt. Only a pause that runs to the end clears the order flags.
    /// </summary>
    public virtual IEnumerator Idle()
    {

        idle = true;
        wasDetected = false;
        float timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime;

        while (timeout > 0) {

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            // Clearing idle from outside is how the Command methods end the pause.
            if (!idle || danger || wasReceived || CanSeeTarget(closestEnemy, attackRange) || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)) {
                idle = false;
                yield break;
            }

            SetHeadLookEffect(closestEnemy, 0, 0, 3);

            aiAnim.SetSpeed(0);

            timeout -= Time.deltaTime;

            yield return null;

        }

        commandMove = false;
        commandMoveReached = false;
        idle = false;

    }

    /// <summary>
    /// Follow loop. It ends when the player is gone or too far, on danger, on a new move order, on
    /// a shared target, or when an enemy comes into sight (under cease fire only within
    /// moveOnRange).
    /// </summary>
    public virtual IEnumerator GoTogether()
    {

        reached = false;

        while (true) {

            // When the player is gone, recruits keep playerDetected so they resume following
            // later.
            if (LevelStatus.player == null || !LevelStatus.player.playerObject.activeInHierarchy) {
                playerDetection = false;
                if (!isRecruit)
                    playerDetected = false;
                break;
            }

            if (danger || (commandMove && !commandMoveReached) || wasReceived)
                break;

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            bool seesEnemy = false;
            if (CanSeeTarget(closestEnemy, attackRange)) {
                wasDetected = true;
                seesEnemy = true;

                // Breaking out hands control back to Patrol, which starts the attack.
                if (!commandCease || CanSeeTarget(closestEnemy, moveOnRange)) {
                    break;
                }
            } else {
                wasDetected = false;
                seesEnemy = false;
            }

            float distanceToPlayer = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);

            if (distanceToPlayer > playerLostDistance) {
                playerDetected = false;
                break;
            }

            // Horizontal angle between forward and the enemy, or the player when no enemy is seen.
            Vector3 forward = t.TransformDirection(Vector3.forward);
            Vector3 toTarget = (!seesEnemy) ? LevelStatus.player.playerTransform.position - t.position : closestEnemy.position - t.position;
            toTarget.y = 0;
            float angleToTarget = Vector3.Angle(toTarget, forward);

            if (CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)) {

                if (distanceToPlayer <= minDistanceToPlayer) {

                    reached = true;

                    aiAnim.SetSpeed(0);

                    if (seesEnemy) {
                        // With angleToPlayer at 90, the companion turns only when the target is
                        // more than 90° off its forward.
                        if (angleToTarget > angleToPlayer)
                            RotateTowards(closestEnemy.position);
                        SetHeadLookEffect(closestEnemy, 0, 1, 3);
                    } else {
                        if (angleToTarget > angleToPlayer)
                            RotateTowards(LevelStatus.player.playerTransform.position);
                        SetHeadLookEffect(LevelStatus.player.playerTransform, 0, 0, 3);
                    }

                    // The greeting plays once per playerDetection. During LevelStatus.fight it
                    // stays silent but is still marked as done.
                    if ((playerDetectionSound.Length != 0 || playerDetectionTransmit.Length != 0) && playerDetection == false) {
                        if (!LevelStatus.fight)
                            StartCoroutine(MaySpeak(playerDetectionSound, playerDetectionTransmit, 0.5f));
                        playerDetection = true;
                    }

                    // When closer than 1.5 m, and only when minDistanceToPlayer is above 2, the
                    // companion backs off until it is beyond 1.5 m.
                    if (distanceToPlayer < 1.5f && minDistanceToPlayer > 2)
                        yield return StartCoroutine("StepBackwards", LevelStatus.player.playerTransform);

                } else {
                    if (seesEnemy)
                        SetHeadLookEffect(closestEnemy, 0, 1, 3);
                    else
                        SetHeadLookEffect(LevelStatus.player.playerTransform, 0, (aiAnim.waiting) ? 0 : 1, 3);
                }

                // Before arriving it follows while farther than the minimum; after arriving it
                // waits until the player is beyond the maximum. With 3/6, a player 4 m away after
                // arrival is left alone, while at 7 m following resumes and reached is cleared.
                if ((!reached && distanceToPlayer > minDistanceToPlayer) || (reached && distanceToPlayer > maxDistanceToPlayer)) {
                    if (!commandMove) {
                        // The companion walks only while it has not yet arrived and the player is
                        // within the last 0.5 m before playerLostDistance, for example 49.5–50 m;
                        // otherwise it runs.
                        aiAnim.SetSpeed((reached || distanceToPlayer <= playerLostDistance - 0.5f) ? aiAnim.aiMovement.runSpeed : aiAnim.aiMovement.walkSpeed);
                        FindPath(LevelStatus.player.playerTransform.root.TransformPoint(offsetFromPlayer));
                    } else {
                        // Under a reached order the companion holds still instead of following.
                        aiAnim.SetSpeed(0);
                    }

                    if (distanceToPlayer > maxDistanceToPlayer)
                        reached = false;
                }

            } else {

                // Player out of sight: the companion stands if close, otherwise searches toward
                // the player unless holding an order.
                if (distanceToPlayer <= minDistanceToPlayer) {

                    reached = true;

                    aiAnim.SetSpeed(0);

                    if (seesEnemy) {
                        if (angleToTarget > angleToPlayer)
                            RotateTowards(closestEnemy.position);
                        SetHeadLookEffect(closestEnemy, 0, 1, 3);
                    } else {
                        SetHeadLookEffect(LevelStatus.player.playerTransform, 0, 0, 3);
                    }

                } else {
                    if (!commandMove)
                        yield return StartCoroutine("SearchPlayer", LevelStatus.player.playerTransform);

                    reached = false;
                }

            }

            yield return null;

        }

    }

    /// <summary>
    /// True only when the target exists, is active, is within range, and the first collider the
    /// lookFrom-to-target linecast hits belongs to the target's own transform. A null target
    /// returns false, so callers can pass closestEnemy directly.
    /// </summary>
    public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
    {

        if ((target != null && target.gameObject.activeInHierarchy) && (Vector3.Distance(t.position, target.position) <= distanceToTarget)) {
            RaycastHit hitInfo = new RaycastHit();
            return Physics.Linecast(lookFrom.position, target.position, out hitInfo, lookFromLayerMask.value) && hitInfo.transform == target;
        } else
            return false;

    }

    /// <summary>
    /// Checks both the eye line and a ray from the weapon up to attackRange. An empty weapon slot
    /// skips both checks and returns true. Returns false while aiAnim.busy.
    /// </summary>
    public virtual bool CanSeeAimed()
    {
        if ((closestEnemy != null && closestEnemy.gameObject.activeInHierarchy) && !aiAnim.busy) {

            if (aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null) {

                RaycastHit hitInfo = new RaycastHit();

                Transform w = aiWeapons.universalWeapons[aiWeapons.weaponIndex].transform;
                Vector3 direction = closestEnemy.position - w.position;

                if (Physics.Linecast(lookFrom.position, closestEnemy.position, out hitInfo, lookFromLayerMask.value) && hitInfo.transform != closestEnemy)
                    return false;

                if (Physics.Raycast(w.position, direction, out hitInfo, attackRange, lookFromLayerMask.value) && hitInfo.transform != closestEnemy)
                    return false;

            }

            return true;

        } else
            return false;

    }

    public virtual void Danger()
    {

        danger = true;

    }

    /// <summary>
    /// Friendly fire only makes unarmed companions panic; armed ones ignore it.
    /// </summary>
    public virtual void FriendlyFire()
    {

        if (!aiAnim.hasWeapon)
            danger = true;

    }

    /// <summary>
    /// Shares closestEnemy with every Friend-tagged collider within attackRange, skipping its own
    /// lookFrom. A friend with several such colliders gets the message more than once, and SetEnemy
    /// keeps only the first.
    /// </summary>
    public virtual void SendEnemy()
    {

        Collider[] cols = Physics.OverlapSphere(t.position, attackRange, lookFromLayerMask);

        foreach (Collider col in cols) {
            if (col.CompareTag("Friend") && col.transform != lookFrom)
                col.transform.root.SendMessage("SetEnemy", closestEnemy, SendMessageOptions.DontRequireReceiver);
        }

    }

    /// <summary>
    /// After a 1 s delay, takes the shared target only when receiving is on, there is no active
    /// order and no current target is alive.
    /// </summary>
    public virtual IEnumerator SetEnemy(Transform enemy)
    {

        yield return new WaitForSeconds(1);

        if (!receiveEnemies || enemy == null || commandMove || commandCease)
            yield break;

        if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy) {

            closestEnemy = enemy;
            wasReceived = true;

            yield break;

        }

    }

    /// <summary>
    /// Unlike SetEnemy, this overrides the current target regardless of orders.
    /// </summary>
    public virtual IEnumerator ForceEnemy(Transform enemy)
    {

        yield return new WaitForSeconds(1);

        closestEnemy = enemy;
        wasReceived = true;

    }

    /// <summary>
    /// Aims for a random 0.5–1 s while turning, then fires every frame for 0.05–0.3 s while
    /// CanSeeAimed holds. Early exits leave the aim pose on; AttackPlayer calls StopAim at the
    /// start of its next pass.
    /// </summary>
    public virtual IEnumerator Shoot()
    {

        aiAnim.aim = true;

        if (aimWeapons.Length != 0) {
            foreach (var wp in aimWeapons) {
                wp.on = true;
                wp.customTargetSettings.customTarget = closestEnemy;
            }
        }

        if (aimOffscreen != null)
            aimOffscreen.target = closestEnemy;

        if (aiAnim.a != null)
            aiAnim.a.CrossFade("aiming" + aiAnim.weaponIndex, 0.1f);

        float timeout = 0;

        timeout = Random.Range(burstIntervalMin, burstIntervalMax);

        while (timeout > 0) {
            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy || aiAnim.busy)
                yield break;
            SetHeadLookEffect(closestEnemy, 1, 0, 3);
            RotateTowards(closestEnemy.position);
            timeout -= Time.deltaTime;
            yield return null;
        }

        randomValue = Random.value;

        timeout = Random.Range(burstTimeMin, burstTimeMax);

        while (timeout > 0) {

            if (!CanSeeAimed()) {

                if (aiAnim.a != null)
                    aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);

                yield break;

            }

            if (aiAnim.a != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null) {
                if (aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot)
                    aiAnim.a.CrossFade("shoot" + aiAnim.weaponIndex, 0);
                else
                    aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
            }

            SetHeadLookEffect(closestEnemy, 1, 0, 3);
            RotateTowards(closestEnemy.position);

            // Fire is broadcast every frame of the burst; the receivers decide the actual rate.
            BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);

            timeout -= Time.deltaTime;

            yield return null;

        }

        if (aiAnim.a != null)
            aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);

    }

    public virtual void StopAim()
    {
        aiAnim.aim = false;

        if (aimWeapons.Length != 0) {
            foreach (var wp in aimWeapons) {
                wp.on = false;
            }
        }

        SetHeadLookEffect(closestEnemy, 0, 1, 3);


        if (aiAnim.a != null)
            aiAnim.a.Stop("aiming" + aiAnim.weaponIndex);
    }

    public virtual IEnumerator Reloading(float reloadTime)
    {

        yield return new WaitForSeconds(reloadTime);

    }

    /// <summary>
    /// Per-frame combat loop. It ends on danger, when the target dies, when the target is beyond
    /// attackRange (unless it was shared), or after a search that fails to bring the target back
    /// into sight.
    /// </summary>
    public virtual IEnumerator AttackPlayer()
    {

        while (true) {

            // Resets the aim pose on every pass; Shoot switches it back on when a burst starts.
            StopAim();

            if (danger)
                break;

            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy) {

                if ((enemyDeadSound.Length != 0 || enemyDeadTransmit.Length != 0) && Time.time > enemyDeadTimer) {
                    StartCoroutine(MaySpeak(enemyDeadSound, enemyDeadTransmit, 0.5f));
                    enemyDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * enemyDeadInterval;
                }

                yield break;

            }

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            float distanceToTarget = Vector3.Distance(t.position, closestEnemy.position);

            if (distanceToTarget > attackRange && !wasReceived) {
                yield break;
            }

            // Cease fire and unfinished move orders shrink the engagement range to moveOnRange.
            if ((CanSeeTarget(closestEnemy, (commandCease || (commandMove && !commandMoveReached)) ? moveOnRange : attackRange))) {

                if ((enemyDetectionSound.Length != 0 || enemyDetectionTransmit.Length != 0) && Time.time > enemyDetectionTimer) {
                    StartCoroutine(MaySpeak(enemyDetectionSound, enemyDetectionTransmit, 0.3f));
                    enemyDetectionTimer = Time.time + Random.Range(0.75f, 1.25f) * enemyDetectionInterval;
                }

                wasDetected = true;

                Vector3 forward = t.TransformDirection(Vector3.forward);
                Vector3 toTarget = closestEnemy.position - t.position;
                toTarget.y = 0;
                float angleToTarget = Vector3.Angle(toTarget, forward);

                // Once an enemy gets within moveOnRange both flags are switched on, and nothing in
                // this method switches them off.
                if (distanceToTarget < moveOnRange) {
                    if (!moveTowardsEnemies || !searchForEnemies) {
                        moveTowardsEnemies = true;
                        searchForEnemies = true;
                    }
                }

                if (distanceToTarget > shootRange)
                    currDistance = shootRange;

                // Closer than 2 m, the companion backs away for 0.5 s.
                if (distanceToTarget < 2) {

                    aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);

                    yield return StartCoroutine("MoveBackwards");

                } else if (distanceToTarget < shootRange && (distanceToTarget <= dontComeCloserRange || Mathf.Abs(distanceToTarget - currDistance) > shootDistStep || Time.time > shootTimer)) {

                    RotateTowards(closestEnemy.position);

                    // Fires only once facing within shootAngle degrees, so turning can take
                    // several passes first.
                    if (angleToTarget < shootAngle && !aiAnim.busy) {

                        if ((beforeShootSound.Length != 0 || beforeShootTransmit.Length != 0) && Time.time > beforeShootTimer) {
                            StartCoroutine(MaySpeak(beforeShootSound, beforeShootTransmit, 0.1f));
                            beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f) * beforeShootInterval;
                        }

                        yield return StartCoroutine("Shoot");

                        SendEnemy();

                        // Inside dontComeCloserRange the timer is set to now, so bursts follow
                        // back to back.
                        currDistance = (distanceToTarget <= dontComeCloserRange) ? dontComeCloserRange : distanceToTarget;
                        shootTimer = (distanceToTarget <= dontComeCloserRange) ? Time.time : Time.time + Random.Range(0.75f, 1.25f) * shootTimeStep;

                    }

                } else {
                    // Otherwise the companion closes in, but not inside dontComeCloserRange and
                    // not while under an order.
                    if (moveTowardsEnemies && !commandMove && distanceToTarget > dontComeCloserRange) {
                        aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
                        FindPath(closestEnemy.root.position);
                    } else
                        aiAnim.SetSpeed(0);
                }

            } else {

                // Sight was lost: the shared mark is dropped, and after a search the loop ends if
                // the enemy is still not visible.
                currDistance = shootRange;
                wasReceived = false;

                if (searchForEnemies && !commandMove && !commandCease) {
                    yield return StartCoroutine("SearchPlayer", closestEnemy);
                }

                if (!CanSeeTarget(closestEnemy, (commandCease || (commandMove && !commandMoveReached)) ? moveOnRange : attackRange))
                    break;
            }

            yield return null;

        }

    }

    /// <summary>
    /// Searches for the player or for the enemy. Any target other than closestEnemy gets a timeout
    /// of 60–119 s (integer Random.Range); the enemy gets searchTimeMin–searchTimeMax.
    /// </summary>
    public virtual IEnumerator SearchPlayer(Transform target)
    {

        float timeout = (target != closestEnemy) ? Random.Range(60, 120) : Random.Range(searchTimeMin, searchTimeMax);

        // With a timeout of 20 and intuitiveSearchTime 4, this threshold is 15–16.8, so the
        // enemy's live position is followed for roughly the first 3–5 s. After that the companion
        // heads for the last position it followed.
        float lastDirectionUpdate = timeout - Random.Range(0.8f, 1.25f) * intuitiveSearchTime;

        Vector3 position = new Vector3();

        while (timeout > 0) {

            if (target == null || !target.gameObject.activeInHierarchy || danger || commandMove || (commandCease && target == closestEnemy))
                break;

            // A player search ends once the player is visible again or farther than
            // playerLostDistance.
            if (target == LevelStatus.player.playerTransform && (CanSeeTarget(target, playerLostDistance) || (Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > playerLostDistance)))
                break;

            if (FindClosest() != null)
                closestEnemy = FindClosest().transform;

            // Any enemy coming into sight ends the search so the caller can react.
            if (CanSeeTarget(closestEnemy, (!commandCease) ? attackRange : moveOnRange))
                break;

            if (target == closestEnemy) {
                if (timeout > lastDirectionUpdate)
                    position = closestEnemy.root.position;
            } else
                position = LevelStatus.player.playerTransform.root.position;

            SetHeadLookEffect(closestEnemy, 0, 0, 3);

            if ((playerSearchSound.Length != 0 || playerSearchTransmit.Length != 0) && target == LevelStatus.player.playerTransform && Time.time > playerSearchTimer) {
                StartCoroutine(MaySpeak(playerSearchSound, playerSearchTransmit, 0.5f));
                playerSearchTimer = Time.time + Random.Range(0.75f, 1.25f) * playerSearchInterval;
            }

            if ((enemySearchSound.Length != 0 || enemySearchTransmit.Length != 0) && target == closestEnemy && Time.time > enemySearchTimer) {
                StartCoroutine(MaySpeak(enemySearchSound, enemySearchTransmit, 0.5f));
                enemySearchTimer = Time.time + Random.Range(0.75f, 1.25f) * enemySearchInterval;
            }

            aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);

            FindPath(position);

            timeout -= Time.deltaTime;

            yield return null;

        }

    }

    /// <summary>
    /// Backs away for 0.5 s while facing the enemy; it stops early if the enemy disappears.
    /// </summary>
    public virtual IEnumerator MoveBackwards()
    {

        Vector3 direction = new Vector3();

        float timeout = 0.5f;

        while (timeout > 0) {

            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy)
                yield break;

            direction = closestEnemy.position - t.position;
            direction.y = 0;
            aiAnim.RotateTowards(direction);
            aiAnim.MoveBackwards(direction);

            timeout -= Time.deltaTime;

            yield return null;

        }

    }

    /// <summary>
    /// Backs away from toObject until the horizontal distance exceeds 1.5 m, then stops moving.
    /// </summary>
    public virtual IEnumerator StepBackwards(Transform toObject)
    {
        Vector3 direction = new Vector3();

        while (true) {

            if (toObject == null || !toObject.gameObject.activeInHierarchy)
                yield break;

            direction = toObject.position - t.position;
            direction.y = 0;

            if (direction.magnitude > 1.5f) {
                aiAnim.SetSpeed(0);
                yield break;
            }

            aiAnim.SetSpeed(aiAnim.aiMovement.walkSpeed);
            aiAnim.RotateTowards(direction);
            aiAnim.MoveBackwards(direction);

            yield return null;

        }

    }

    /// <summary>
    /// Blends each head-look segment toward aimed or notAimed by Time.deltaTime×speed per frame. At
    /// speed 3 and 60 fps, each frame closes 5% of the remaining gap.
    /// </summary>
    public virtual void SetHeadLookEffect(Transform targetTransform, float aimed, float notAimed, float speed)
    {

        if (headLookControl == null)
            return;

        // A dead body that is not a ragdoll relaxes every segment to 0.
        if (aiAnim.cd.isDead && !aiAnim.cd.isRagdoll) {
            aimed = 0;
            notAimed = 0;
        }

        headLookControl.targetTransform = targetTransform;

        for (int i = 0; i < headLookControl.segments.Length; i++)
            headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, (headLookControl.segments[i].useForAiming) ? aimed : notAimed, Time.deltaTime * speed);

    }

    public virtual void RotateTowards(Vector3 position)
    {

        // Turning also stops movement, so a frame that rotates does not advance.
        aiAnim.SetSpeed(0);

        Vector3 direction = position - t.position;
        direction.y = 0;

        aiAnim.RotateTowards(direction);

    }

    public virtual void MoveTowards(Vector3 position)
    {

        Vector3 direction = position - t.position;
        direction.y = 0;

        aiAnim.MoveTowards(direction);

    }

    /// <summary>
    /// Outside danger, picks the connected waypoint most directly ahead, the one with the largest
    /// dot of the unit direction with forward. Facing north with A to the north-east (0.71) and B
    /// to the south (-1), it picks A. In danger, dot holds the smallest distance found across all
    /// above-water waypoints. Returns the input when nothing qualifies.
    /// </summary>
    public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
    {

        Vector3 forward = t.TransformDirection(Vector3.forward);
        AutoWayPoint prev = currentWaypoint;
        float dot = 1000000;
        // Dot products lie in -1..1, so -10 lets any candidate win.
        float maxdot = -10;

        for (int i = 0; i < ((!danger) ? currentWaypoint.connected.Count : LevelStatus.waypoints.Count); i++) {

            AutoWayPoint node = (!danger) ? currentWaypoint.connected[i] : LevelStatus.waypoints[i];

            if (node != null) {
                Vector3 direction = node.transform.position;

                // The current node is skipped so it cannot pick itself.
                if (node != currentWaypoint) {
                    if (!danger || direction.y > LevelStatus.underwaterScript.waterLevel) {

                        if (danger) {

                            float distance = Vector3.Distance(direction, t.position);

                            if (distance < dot) {
                                dot = distance;
                                prev = node;
                            }

                        } else {

                            Vector3 to = Vector3.Normalize(direction - t.position);

                            float product = Vector3.Dot(to, forward);

                            if (product > maxdot) {
                                maxdot = product;
                                prev = node;
                            }

                        }

                    }
                }

            }

        }

        return prev;

    }

    /// <summary>
    /// Searches every Enemy-tagged object in the scene on each call and returns the nearest one
    /// that passes CanSeeTarget within attackRange, or null. Comparing squared distances keeps the
    /// same order without square roots.
    /// </summary>
    public virtual GameObject FindClosest()
    {

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Enemy");

        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = t.position;

        foreach (GameObject go in gos) {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;

            if (curDistance < distance && CanSeeTarget(go.transform, attackRange)) {
                closest = go;
                distance = curDistance;
            }

        }

        return closest;

    }

    /// <summary>
    /// Plays a random line after the delay. The companion's own clip plays locally and the transmit
    /// clip with the same index plays on the player's root source; playing is cleared after the
    /// clip's length. It returns at once when both arrays are empty, and the line is dropped if another is
    /// playing or the companion is dead when the delay ends.
    /// </summary>
    public virtual IEnumerator MaySpeak(AudioClip[] sound, AudioClip[] transmitted, float delay)
    {

        if (sound.Length == 0 && transmitted.Length == 0)
            yield break;

        yield return new WaitForSeconds(delay);

        if (!playing && !aiAnim.cd.isDead) {
            playing = true;
            // The index is drawn from sound when it has clips, otherwise from transmitted.
            int num = Random.Range(0, (sound.Length) != 0 ? sound.Length : transmitted.Length);
            if (sound.Length != 0 && sound[num] != null) {
                GetComponent<AudioSource>().clip = sound[num];
                GetComponent<AudioSource>().volume = vol;
                GetComponent<AudioSource>().Play();
            }
            if (transmitted.Length != 0 && transmitted[num] != null)
                LevelStatus.player.playerTransform.root.GetComponent<AudioSource>().PlayOneShot(transmitted[num], vol);
            if (sound.Length != 0 && sound[num] != null)
                yield return new WaitForSeconds(sound[num].length);
            else if (transmitted.Length != 0 && transmitted[num] != null)
                yield return new WaitForSeconds(transmitted[num].length);
            playing = false;
        }
    }

    /// <summary>
    /// Same gate and timing as MaySpeak, but for one given pair of clips. Returns at once when
    /// both clips are null.
    /// </summary>
    public virtual IEnumerator IndexedSpeak(AudioClip sound, AudioClip transmitted, float delay)
    {

        if (sound == null && transmitted == null)
            yield break;

        yield return new WaitForSeconds(delay);

        if (!playing && !aiAnim.cd.isDead) {
            playing = true;
            if (sound != null) {
                GetComponent<AudioSource>().clip = sound;
                GetComponent<AudioSource>().volume = vol;
                GetComponent<AudioSource>().Play();
            }
            if (transmitted != null)
                LevelStatus.player.playerTransform.root.GetComponent<AudioSource>().PlayOneShot(transmitted, vol);
            if (sound != null)
                yield return new WaitForSeconds(sound.length);
            else
                yield return new WaitForSeconds(transmitted.length);
            playing = false;
        }

    }

    /// <summary>
    /// Plays conversation entry index, adding 0.3 s to the delay, and only while no enemy is in
    /// sight. index must exist in every non-empty conversation array.
    /// </summary>
    public virtual void Conversation(int index, float delay)
    {

        if (conversationSound.Length != 0 || conversationTransmit.Length != 0) {

            if (!CanSeeTarget(closestEnemy, attackRange)) {

                if (conversationSound.Length == 0)
                    StartCoroutine(IndexedSpeak(null, conversationTransmit[index], delay + 0.3f));
                else if (conversationTransmit.Length == 0)
                    StartCoroutine(IndexedSpeak(conversationSound[index], null, delay + 0.3f));
                else
                    StartCoroutine(IndexedSpeak(conversationSound[index], conversationTransmit[index], delay + 0.3f));

            }

        }

    }

    /// <summary>
    /// Drops the point straight down onto gridProjectionMask within the given distance, and returns
    /// it unchanged if nothing is hit.
    /// </summary>
    public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
    {

        RaycastHit hitInfo = new RaycastHit();

        if (Physics.Raycast(target, -Vector3.up, out hitInfo, gridProjectionDist, gridProjectionMask.value)) {

            Debug.DrawRay(target, -Vector3.up * hitInfo.distance, Color.cyan);

            return hitInfo.point;

        } else
            return target;

    }

    public virtual void PlayDamageAnim(DamageInfo damageInfo)
    {

        // On death lookFrom is retagged; OnEnable restores the saved tag.
        if (aiAnim.cd.isDead)
            lookFrom.tag = "Flesh";

    }

    /// <summary>
    /// After 0.1–1.1 s, when more than one recruit exists, speaks its squad number: position i
    /// plays numbered entry i+1, so the first recruit plays entry 1. It waits that clip's length
    /// plus 0.1 s, which lets playing clear before the ready line.
    /// </summary>
    public virtual IEnumerator CommandMoveReached()
    {

        float speechDelay = Random.Range(0.1f, 1.1f);

        yield return new WaitForSeconds(speechDelay);

        if (numberedSound.Length != 0 && LevelStatus.player.recruitFriend.recruitedFriends.Count > 1) {
            speechDelay = 0;
            for (int i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++) {
                if (LevelStatus.player.recruitFriend.recruitedFriends[i] == this) {
                    speechDelay = numberedSound[i + 1].length;
                    StartCoroutine(IndexedSpeak(numberedSound[i + 1], (numberedTransmit.Length == 0) ? null : numberedTransmit[i + 1], 0));
                }
            }
            yield return new WaitForSeconds(speechDelay + 0.1f);
        }

        StartCoroutine(MaySpeak(readySound, readyTransmit, 0));

    }

    /// <summary>
    /// Holds position: the destination is the current spot and already counts as reached, so Patrol
    /// goes straight into a long Idle without a ready line.
    /// </summary>
    public virtual void CommandStop()
    {

        waypointPosition = t.position;
        patrolPauseTime = 1800;
        commandMove = true;
        commandMoveReached = true;

        if (confirmOrderSound.Length != 0 || confirmOrderTransmit.Length != 0)
            StartCoroutine(MaySpeak(confirmOrderSound, confirmOrderTransmit, Random.Range(1f, 2f)));

    }

    public virtual void CommandMove(Vector3 position)
    {

        waypointPosition = position;
        patrolPauseTime = 1800;
        commandMove = true;
        commandMoveReached = false;
        // Clearing idle ends any running pause so the move starts at once.
        idle = false;

        if (confirmMoveSound.Length != 0 || confirmMoveTransmit.Length != 0) {
            // Confirms only for moves farther than twice pickNextWaypointDistance (4 m by
            // default), and holds off the ready line for 3 s.
            if (Vector3.Distance(t.position, waypointPosition) > pickNextWaypointDistance * 2) {
                StartCoroutine(MaySpeak(confirmMoveSound, confirmMoveTransmit, Random.Range(1f, 2f)));
                orderMoveTimer = Time.time + 3;
            }
        }

    }

    /// <summary>
    /// Clears the order so Patrol returns to following or patrolling, and speaks only when not
    /// already beside the player.
    /// </summary>
    public virtual void CommandReturn()
    {

        commandMove = false;
        commandMoveReached = false;
        idle = false;

        if (!reached && (confirmOrderSound.Length != 0 || confirmOrderTransmit.Length != 0))
            StartCoroutine(MaySpeak(confirmOrderSound, confirmOrderTransmit, Random.Range(1f, 2f)));

    }

    /// <summary>
    /// Shrinks combat sight to moveOnRange, blocks searches for enemies and makes SetEnemy ignore
    /// shared targets.
    /// </summary>
    public virtual void CommandCeaseFire()
    {

        commandCease = true;

        if (confirmOrderSound.Length != 0 || confirmOrderTransmit.Length != 0)
            StartCoroutine(MaySpeak(confirmOrderSound, confirmOrderTransmit, Random.Range(1f, 2f)));

    }

    public virtual void CommandFireAtWill()
    {

        commandCease = false;

        if (confirmOrderSound.Length != 0 || confirmOrderTransmit.Length != 0)
            StartCoroutine(MaySpeak(confirmOrderSound, confirmOrderTransmit, Random.Range(1f, 2f)));

    }

    /// <summary>
    /// Clears every order flag, cease fire included, and ends any running pause.
    /// </summary>
    public virtual void Dismiss()
    {

        commandMove = false;
        commandMoveReached = false;
        commandCease = false;
        idle = false;

        if (confirmOrderSound.Length != 0 || confirmOrderTransmit.Length != 0)
            StartCoroutine(MaySpeak(confirmOrderSound, confirmOrderTransmit, Random.Range(1f, 2f)));

    }

}
