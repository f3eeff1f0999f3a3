/*
 * Drives an enemy or allied vehicle through a state machine built from nested coroutines. Patrol
 * loops forever and, on each pass, picks the closest visible opponent. It then hands control to
 * StopAttack (flee), AttackPlayer or GoTogether (follow the player), and resumes waypoint patrol
 * once that state ends. No state moves the transform: each one sets the public speed and a
 * flattened direction, and the shared flags danger, wasReceived and playing, plus jittered timers,
 * coordinate the states and voice lines.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls vehicle AI behaviour
/// </summary>
 
[ System.Serializable ]
[ AddComponentMenu( "Shooter Engine/Enemy/Vehicle AI" ) ]

public class VehicleAI : MonoBehaviour
{
    /// <summary>
    /// Used for patrol, and in GoTogether when within shootRange of the player.
    /// </summary>
    public float walkSpeed = 1f;
    public float runSpeed = 1f;

    /// <summary>
    /// Maximum distance at which opponents count as seen; also the radius within which SendEnemy
    /// alerts allies.
    /// </summary>
    public float attackRange = 50f;
    /// <summary>
    /// Clamped to 0..1 and re-rolled on each Patrol pass that sees a target, so 0.2 gives a 20%
    /// chance per pass of fleeing instead of attacking.
    /// </summary>
    public float fleeProbability;
    public float minFleeTime = 15f;
    /// <summary>
    /// Read only by GoTogether, to choose walkSpeed inside this distance and runSpeed beyond it.
    /// </summary>
    public float shootRange = 30f;
    /// <summary>
    /// Between 2 units and this distance, AttackPlayer stops moving and only turns toward the
    /// target.
    /// </summary>
    public float dontComeCloserRange = 5f;
    public bool receiveEnemies;

    public bool shootEnemies = true;
    public bool moveTowardsEnemies = true;
    public bool searchForEnemies = true;
    /// <summary>
    /// Once a visible target comes closer than this, moveTowardsEnemies and searchForEnemies are
    /// switched on and stay on.
    /// </summary>
    public float moveOnRange = 10f;
    public float searchTimeMin = 15f;
    public float searchTimeMax = 30f;

    /// <summary>
    /// GoTogether stops once closer than minDistanceToPlayer and starts moving again only beyond
    /// maxDistanceToPlayer.
    /// </summary>
    public float minDistanceToPlayer = 10f;
    public float maxDistanceToPlayer = 20f;
    public float playerLostDistance = 50f;

    public string waypointsGroupName = "Shared";
    /// <summary>
    /// Arrival radius for waypoints; also the NavMeshAgent remaining-distance threshold for
    /// stopping.
    /// </summary>
    public float pickNextWaypointDistance = 2f;

    public AudioClip[] detectionSound;
    /// <summary>
    /// Each sound interval is scaled by a random 0.75 to 1.25 every time its timer is reset.
    /// </summary>
    public float detectionInterval = 10f;

    public AudioClip[] panicSound;
    public float panicInterval = 6f;
    public float panicRepathInterval = 1f;

    public AudioClip[] beforeShootSound;
    public float beforeShootInterval = 10f;

    public AudioClip[] searchSound;
    public float searchInterval = 30f;

    public AudioClip[] playerDeadSound;
    public float playerDeadInterval = 10f;

    /// <summary>
    /// Eye point for line-of-sight casts; its tag ("Enemy" or "Friend") decides which side the
    /// vehicle is on.
    /// </summary>
    public Transform lookFrom;

    /// <summary>
    /// -1 selects every layer.
    /// </summary>
    public LayerMask lookFromLayerMask = -1;
    public LayerMask gridProjectionMask;

    /// <summary>
    /// Pathfinding type used by this agent.
    /// </summary>
    public VehiclePathType usePathfinding = VehiclePathType.None;

    /// <summary>
    /// Repath rate used with Unity's built-in pathfinding in seconds.
    /// </summary>
    public float internalRepathRate = 0.5f;

    [ HideInInspector ]
    public bool wasDetected;
    [ HideInInspector ]
    public bool playerDetected;
    /// <summary>
    /// Set by Danger(); while true, Patrol sends the vehicle into StopAttack.
    /// </summary>
    [ HideInInspector ]
    public bool danger;
    [ HideInInspector ]
    public float speed;
    /// <summary>
    /// Together with speed, this is the output of the AI; it is kept horizontal.
    /// </summary>
    [ HideInInspector ]
    public Vector3 direction = Vector3.zero;

    private Transform t;
    private Transform target;
    /// <summary>
    /// Optional; only the Internal pathfinding mode and the remainingDistance checks dereference
    /// it.
    /// </summary>
    private NavMeshAgent agent;
    private Transform dangerEnemy;
    private AutoWayPoint curWayPoint;
    /// <summary>
    /// Set through CurrentWaypoint by the component that answers the AStar TargetPosition message.
    /// </summary>
    private Vector3 currentWaypoint;
    /// <summary>
    /// Patrol returns here when the level has no waypoint in the group.
    /// </summary>
    private Vector3 initialPosition;

    /// <summary>
    /// Overwritten by each waypoint's pauseTime before Idle uses it.
    /// </summary>
    private float patrolPauseTime = 10f;
    private float intuitiveSearchTime = 4f;
    /// <summary>
    /// Timers start at -1, so the first check against Time.time passes immediately.
    /// </summary>
    private float internalRepathTimer = -1f;
    private float detectionTimer = -1f;
    private float panicTimer = -1f;
    private float panicRepathTimer = -1f;
    private float shootTimer = -1f;
    private float beforeShootTimer = -1f;
    private float searchTimer = -1f;
    private float playerDeadTimer = -1f;
    /// <summary>
    /// True when a target came from an ally or from ForceEnemy, which lets the vehicle attack
    /// without seeing it.
    /// </summary>
    private bool wasReceived;
    private bool friendly;
    /// <summary>
    /// Remembered so OnEnable can restore the tag if it was switched to "Flesh".
    /// </summary>
    private string lookFromTag = "Enemy";
    private bool disable;
    private bool reached;
    /// <summary>
    /// Ensures that at most one voice line plays at a time.
    /// </summary>
    private bool playing;
    private float vol;

	public virtual void Start()
	{
        t = transform;
        initialPosition = t.position;

		// The agent only plans paths; position and rotation updates are off, because movement
		// comes from speed and direction.
		agent = GetComponent<NavMeshAgent>();
		
		if (agent != null)
		{
	        agent.updatePosition = false;
	        agent.updateRotation = false;
	    }
	 
	    // Any other tag leaves friendly false, so the vehicle acts as an enemy.
	    if ( lookFrom.CompareTag( "Enemy" ) ) friendly = false ;
		else if ( lookFrom.CompareTag( "Friend" ) ) friendly = true ;
		
		lookFromTag = lookFrom.tag;
		
		// Requires an AudioSource on the same object; its volume is reused by MaySpeak.
		vol = GetComponent<AudioSource>().volume;
	}

	public virtual void OnEnable()
	{
		// Re-enabling restarts the behaviour from scratch instead of resuming old coroutines.
		StopAllCoroutines ();
		disable = false;
		danger = false;
		playing = false;
		// Resetting to the current position keeps AStar mode from steering toward a stale point.
		currentWaypoint = transform.position;

		if ( lookFrom.CompareTag( "Flesh" ) ) lookFrom.tag = lookFromTag;

		StartCoroutine_Auto (FindPlayer());
	}

	public virtual void OnDisable()
	{
		// Gates the agent remaining-distance check in AttackPlayer.
		disable = true;
		wasDetected = false;
	}

	public virtual void Disable()
	{
		// Cancels only Invoke calls; running coroutines continue.
		CancelInvoke ();
	}

	public virtual void Detonate()
	{
		// Ends every behaviour coroutine until OnEnable starts FindPlayer again.
		StopAllCoroutines ();
	}

	public virtual IEnumerator FindPlayer()
	{
		// OnEnable runs before Start, so when t is not cached yet this waits one frame before
		// Patrol uses it.
		if ( t == null ) yield return t != null;

		StartCoroutine_Auto (Patrol());
	}
	
	public virtual void Update()
	{
		if ( usePathfinding == VehiclePathType.AStar ) Debug.DrawLine( t.position, currentWaypoint, Color.blue );
	}

	public virtual void FindPath( Vector3 destination )
	{
		// While the component is disabled, direction keeps its last value.
		if ( !enabled ) return;

		if ( usePathfinding == VehiclePathType.Internal )
		{
			// Throttles repathing: with the default rate of 0.5, a new destination is set at most
			// every 0.375 to 0.625 seconds.
			if ( Time.time > internalRepathTimer )
			{
				agent.destination = destination;
		        internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
		    }

		    foreach ( var corner in agent.path.corners )
		    {
		    	Debug.DrawRay( corner, Vector3.up * 2, Color.yellow );
		    }

			// steeringTarget is the next corner on the agent's path, so the vehicle follows the
			// path corner by corner.
			MoveTowards( agent.steeringTarget );
		}

		else if ( usePathfinding == VehiclePathType.AStar )
		{
			// Other components on the object may plan the path; the waypoint they report back
			// through CurrentWaypoint is followed.
			SendMessage( "TargetPosition", destination, SendMessageOptions.DontRequireReceiver );
			MoveTowards( currentWaypoint );
		}

		else MoveTowards( destination );
	}

	/// <summary>
	/// Receiver for the path planner's next-waypoint reports.
	/// </summary>
	public virtual void CurrentWaypoint( Vector3 position )
	{
		currentWaypoint = position;
	}

	public virtual void NextWaypoint()
	{
		// Snaps to the closest waypoint in the group, then advances one step from it.
		curWayPoint = LevelStatus.FindClosest( t.position, waypointsGroupName );
		
		if ( curWayPoint != null ) curWayPoint = PickNextWaypoint( curWayPoint );
	}

	public virtual IEnumerator Patrol()
	{		
		Vector3 next;

		curWayPoint = LevelStatus.FindClosest( t.position, waypointsGroupName );
		
		while ( true )
		{
			// A destroyed or inactive target clears the detection flags, so the vehicle stops
			// reacting to it.
			if( target == null || !target.gameObject.activeInHierarchy )
			{
				wasDetected = false;
				wasReceived = false;
			}

			// The target is replaced only when some opponent is visible; otherwise the previous
			// target is kept.
			if( FindClosest() != null ) target = FindClosest().transform;

			// Danger has priority over attacking and following.
			if ( danger )
			{
				yield return StartCoroutine( "StopAttack" );
			}

			else if ( CanSeeTarget( target, attackRange ) || wasReceived )
			{
				wasDetected = true;

				if( Random.value <= Mathf.Clamp01( fleeProbability ) )
				{
					yield return StartCoroutine( "StopAttack" );
				}

				else
				{
					// Target detected sound:
					if( detectionSound.Length != 0 )
					{
						// Only when detection sounds exist does a detection also alert nearby
						// allies through SendEnemy.
						if ( Time.time > detectionTimer )
						{
							StartCoroutine_Auto (MaySpeak( detectionSound, 0.3f ));
							detectionTimer = Time.time + Random.Range(0.75f, 1.25f) * detectionInterval;
							SendEnemy();
						}
					}
					
					// With shootEnemies off, the pass falls through to normal patrol movement.
					if( shootEnemies )
					{
						yield return StartCoroutine( "AttackPlayer" );
					}
				}
			}

			else if ( friendly && !wasReceived )
			{
				// playerDetected stays set after the first sighting, so following resumes even
				// without line of sight.
				if ( LevelStatus.player != null && ( playerDetected || CanSeeTarget( LevelStatus.player.playerTransform, playerLostDistance ) ) )
				{
					playerDetected = true;

					if ( moveTowardsEnemies )
					{
						yield return StartCoroutine( "GoTogether" );
					}
				}
			}

			next = new Vector3();
			
			// With no waypoints, the vehicle walks back to its start position and idles there.
			if ( curWayPoint == null ) next = initialPosition;
	
			else
			{
				next = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}
			
			// Farther than the arrival radius means keep walking; otherwise advance to the next
			// waypoint and pause.
			if ( Vector3.Distance( next, t.position ) > pickNextWaypointDistance )
			{
				FindPath( next );
				speed = walkSpeed;
			}
			
			else
			{
				if ( curWayPoint != null ) curWayPoint = PickNextWaypoint( curWayPoint );
				yield return StartCoroutine( "Idle" );
			}

			// Yields one frame per pass.
			yield return null;
		}
	}

	public virtual IEnumerator Idle()
	{
		float timeout;

		wasDetected = false;

		// With pauseTime 10, the pause lasts 7.5 to 12.5 seconds.
		timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime;

		while ( timeout > 0 )
		{
			if( FindClosest() != null ) target = FindClosest().transform;

			// Ends the pause early on danger, a received target or a visible opponent.
			if ( danger || wasReceived || CanSeeTarget( target, attackRange ) ) yield break;

			speed = 0;

			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}

	public virtual IEnumerator StopAttack()
	{
		// Flees away from the current target.
		dangerEnemy = target;

		curWayPoint = PickNextWaypoint( curWayPoint );

		// With minFleeTime 15, the flight lasts 11.25 to 18.75 seconds before the vehicle first
		// checks whether it can stop.
		float returnTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;

		while ( true )
		{
			if( FindClosest() != null ) target = FindClosest().transform;

			// Panic sound:
			if ( panicSound.Length != 0 )
			{
				if ( Time.time > panicTimer && !playing )
				{
					StartCoroutine_Auto (MaySpeak( panicSound, 0.3f ));
					panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
				}
			}

			// Once time is up, the flight is extended only while the target is still visible and
			// danger is clear; otherwise all flee state is reset and the vehicle returns to patrol
			// at the nearest waypoint.
			if ( Time.time > returnTime )
			{
				if ( CanSeeTarget( target, attackRange ) && !danger )
				{
					returnTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
				}

				else
				{
					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;

					curWayPoint = LevelStatus.FindClosest( t.position, waypointsGroupName );

					if ( curWayPoint != null ) curWayPoint = PickNextWaypoint( curWayPoint );
					
					yield break;
				}
			}

			// Picks a new waypoint when the repath timer expires, when a different opponent
			// appears outside danger, or when the current waypoint is reached.
			if( Time.time > panicRepathTimer || ( !danger && dangerEnemy != target ) || ( curWayPoint != null && Vector3.Distance( curWayPoint.transform.position, t.position ) < pickNextWaypointDistance ) )
			{
				dangerEnemy = target;

				if ( curWayPoint != null ) curWayPoint = PickNextWaypoint( curWayPoint );

				panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval;
			}

   			// With no waypoint to run to, the vehicle stands still.
   			if ( curWayPoint != null )
   			{
   				speed = runSpeed;
				FindPath( curWayPoint.transform.position );
   			}
			
			else speed = 0;
			
			yield return null;
		}
	}

	public virtual IEnumerator GoTogether()
	{
		Vector3 forward;
		Vector3 targetDirection;
		float angle;
		float distance;

		reached = false;

		while ( true )
		{
			// Stops following when the player is gone or inactive, or when danger arises.
			if ( LevelStatus.player == null || !LevelStatus.player.playerObject.activeInHierarchy || danger )
			{
				playerDetected = false;
				yield break;
			}

			if( FindClosest() != null ) target = FindClosest().transform;

			// A visible or received opponent takes priority; Patrol then handles the attack.
			if ( CanSeeTarget( target, attackRange ) || wasReceived ) yield break;

			distance = Vector3.Distance( t.position, LevelStatus.player.playerTransform.position );

			if ( distance > playerLostDistance )
			{
				playerDetected = false;
				yield break;
			}

			speed = distance <= shootRange ? walkSpeed : runSpeed;

			if ( CanSeeTarget( LevelStatus.player.playerTransform, playerLostDistance ) )
			{
				forward = t.TransformDirection( Vector3.forward );
				targetDirection = LevelStatus.player.playerTransform.position - t.position;
				targetDirection.y = 0;
				angle = Vector3.Angle( targetDirection, forward ); 

				// Hysteresis with min 10 and max 20: at 15 it moves; at 9 it sets reached and
				// stops; it then stays stopped at 15 and only moves again at 21, which also clears
				// reached.
				if ( distance < minDistanceToPlayer )
				{
					reached = true;
					speed = 0;
				}
				
				if ( !reached ? distance > minDistanceToPlayer : distance > maxDistanceToPlayer )
				{
					FindPath( LevelStatus.player.playerTransform.root.position );
					if( distance > maxDistanceToPlayer ) reached = false;
				}
				else speed = 0;
			}
			

			else 
			{
				// When the player is out of sight, it searches for them, then re-approaches from
				// scratch.
				yield return StartCoroutine( "SearchPlayer", LevelStatus.player.playerTransform );
				reached = false;
			}

			yield return null;
		}
	}

	public virtual bool CanSeeTarget( Transform target, float distanceToTarget )
	{
		// Reports unseen for missing or inactive objects and for objects beyond the given
		// distance.
		if ( target == null || !target.gameObject.activeInHierarchy ) return false;
		
		if ( Vector3.Distance( t.position, target.position ) > distanceToTarget ) return false;
		
		RaycastHit hit = new RaycastHit();
		
		// The linecast's first hit must be the target's own transform, so any collider in between
		// blocks sight.
		return Physics.Linecast( lookFrom.position, target.position, out hit, lookFromLayerMask.value ) && hit.transform == target;
	}

	public virtual void Danger()
	{
		danger = true;
	}

	public virtual void SendEnemy()
	{
		// Finds colliders within attackRange on the look layers.
		Collider[] enemies = Physics.OverlapSphere( t.position, attackRange, lookFromLayerMask );

		foreach( var item in enemies )
		{
			// Alerts only same-side objects, skipping this vehicle's own eye.
			if( item.CompareTag ( !friendly ? "Enemy" : "Friend" ) && item.transform != lookFrom )
			{
				item.transform.root.SendMessage( "SetEnemy", target, SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	public virtual IEnumerator SetEnemy( Transform enemy )
	{
		// After a one-second delay, the target is accepted only if receiveEnemies is set and there
		// is no live target.
		yield return new WaitForSeconds( 1f );
		
		if ( receiveEnemies && enemy != null ) if ( target == null || !target.gameObject.activeInHierarchy )
		{
			target = enemy;
			wasReceived = true;
		}
	}

	public virtual IEnumerator ForceEnemy( Transform enemy )
	{
		yield return new WaitForSeconds( 1f );

		// Unlike SetEnemy, this always replaces the target.
		target = enemy;
		wasReceived = true;
	}

	public virtual IEnumerator AttackPlayer()
	{
		Vector3 forward;
		Vector3 targetDirection;
		Vector3 position;
		float angle;
		float distance;

		while ( true )
		{
			if ( danger ) yield break;

			// When the target has died or been disabled, an optional sound plays, then the attack
			// ends.
			if ( target == null || !target.gameObject.activeInHierarchy )
			{
				if ( playerDeadSound.Length != 0 )
				{
					if ( Time.time > playerDeadTimer )
					{
						StartCoroutine_Auto (MaySpeak( playerDeadSound, 0.3f ));
						playerDeadTimer = Time.time + + Random.Range(0.75f, 1.25f) * playerDeadInterval;
					}
				}
				
				yield break;
			}

			if( FindClosest() != null ) target = FindClosest().transform;

			distance = Vector3.Distance( t.position, target.position );

			// A received target keeps the attack going even beyond attackRange.
			if ( distance > attackRange && !wasReceived ) yield break;
			
			if ( CanSeeTarget( target, attackRange ) )
			{
				wasDetected = true;
				forward = t.TransformDirection( Vector3.forward );
				targetDirection = target.position - t.position;
				targetDirection.y = 0;
				angle = Vector3.Angle( targetDirection, forward ); 

				if ( distance < moveOnRange && ( !moveTowardsEnemies || !searchForEnemies ) )
				{
					moveTowardsEnemies = true;
					searchForEnemies = true;
				}

				if ( distance < 2f )
				{
					// Backs away to a gap of 2: with the target 1.5 ahead on flat ground, the
					// point lies 0.75 behind.
					position = t.position - targetDirection * ( 2f - distance );

					speed = runSpeed;

					MoveTowards( position );
				}
				
				else if ( distance < dontComeCloserRange )
				{
					// Before shoot sound:
					if( beforeShootSound.Length != 0 )
					{
						if ( Time.time > beforeShootTimer )
						{
							StartCoroutine_Auto (MaySpeak( beforeShootSound, 0.1f ));
							beforeShootTimer = Time.time + + Random.Range(0.75f, 1.25f) * beforeShootInterval;
							SendEnemy();
						}
					}

					RotateTowards( target.position );
				}

				else if ( moveTowardsEnemies ) {
					FindPath( target.root.position );
					// In Internal mode, it stops once the agent is within the arrival radius of
					// the target.
					if ( usePathfinding == VehiclePathType.Internal && !disable && agent.remainingDistance < pickNextWaypointDistance ) speed = 0;
					else speed = runSpeed;
				}
				else if ( !moveTowardsEnemies ) yield break;
			}

			else 
			{
				// On losing sight, it drops the received flag, optionally searches, and ends the
				// attack if the target is still unseen.
				wasReceived = false;

				if ( searchForEnemies ) yield return StartCoroutine( "SearchPlayer", target );

				if ( !CanSeeTarget( target, attackRange ) ) yield break;
			}

			yield return null;
		}
	}

	public virtual IEnumerator SearchPlayer( Transform @object )
	{
		// Targets are searched for searchTimeMin to searchTimeMax seconds; the player for an
		// integer 60 to 119 seconds.
		float timeout = ( @object == target ) ? Random.Range( searchTimeMin, searchTimeMax ) : Random.Range( 60, 120 );
		// For the first 3.2 to 5 seconds, the target's live position is tracked; after that, the
		// vehicle heads to the last position it recorded.
		float intuitiveTimeout = timeout - Random.Range(0.8f, 1.25f) * intuitiveSearchTime;
		Vector3 position = new Vector3();

		while ( timeout > 0 )
		{
			if ( @object == null || !@object.gameObject.activeInHierarchy || danger ) yield break;

			// A friendly vehicle stops searching for the player once it sees them again or falls
			// beyond playerLostDistance.
			if ( friendly && @object == LevelStatus.player.playerTransform && ( CanSeeTarget( LevelStatus.player.playerTransform, playerLostDistance ) || Vector3.Distance( t.position, LevelStatus.player.playerTransform.position ) > playerLostDistance ) )
			{
				yield break;
			}

			if( FindClosest() != null ) target = FindClosest().transform;

			if ( CanSeeTarget( target, attackRange ) ) yield break;
			
			if ( @object == target )
			{
				if ( timeout > intuitiveTimeout ) position = target.root.position;
			}
			
			else position = LevelStatus.player.playerTransform.root.position;

			if ( @object == target && searchSound.Length != 0 )
			{
				if ( Time.time > searchTimer && !playing )
				{
					StartCoroutine_Auto (MaySpeak( searchSound, 0.5f ));
					searchTimer = Time.time + Random.Range(0.75f, 1.25f) * searchInterval;
				}
			}
			
			FindPath( position );
			
			if ( usePathfinding == VehiclePathType.Internal && agent.remainingDistance < pickNextWaypointDistance ) speed = 0;
			else speed = runSpeed;

			timeout -= Time.deltaTime;

			yield return null;
		}
	}

	public virtual void RotateTowards( Vector3 position )
	{
		// Zero speed with a direction turns the vehicle in place.
		speed = 0;
	    direction = position - t.position;
	    direction.y = 0;
	}

	public virtual void MoveTowards( Vector3 position )
	{
	    direction = position - t.position;
	    direction.y = 0;
	}

	public virtual AutoWayPoint PickNextWaypoint( AutoWayPoint currentWaypoint )
	{
		// Flees directly away from dangerEnemy when not in danger; otherwise it uses the vehicle's
		// forward direction.
		Vector3 fleeDirection = ( !danger && dangerEnemy != null ) ? t.position - dangerEnemy.position : t.TransformDirection( Vector3.forward );
		AutoWayPoint bestWaypoint = currentWaypoint;
		
		float short_distance = 1000000f; 
		float big_dot = -10f;
		
		// On calm patrol it considers only the connected neighbours; under threat it considers
		// every level waypoint.
		int count = ( !danger && dangerEnemy == null ) ? currentWaypoint.connected.Count : LevelStatus.waypoints.Count;
		
		for( int i = 0; i < count; i++ )
		{
			AutoWayPoint i_waypoint = ( !danger && dangerEnemy == null ) ? currentWaypoint.connected[ i ] : LevelStatus.waypoints[ i ];

			if( i_waypoint != null )
			{	
				Vector3 _position = i_waypoint.transform.position;
				
				if( i_waypoint != currentWaypoint ) // We don't want to choose the same point!
				{
		            if ( danger && _position.y <= LevelStatus.underwaterScript.waterLevel ) { /* Don't choose underwater waypoints while in danger! */ }

					else if ( danger && dangerEnemy == null )
					{
						float distance = Vector3.Distance( _position, t.position );
						
						if( distance < short_distance )
						{
							short_distance = distance;
							bestWaypoint = i_waypoint;
						}
					}

					else
					{
						// Otherwise, the waypoint whose direction best matches fleeDirection
						// (highest dot product) is chosen.
						Vector3 direction = Vector3.Normalize( _position - t.position );
						float dot = Vector3.Dot( direction, fleeDirection );
						
						if ( dot > big_dot )
						{
							big_dot = dot;
							bestWaypoint = i_waypoint;
						}
					}
				}
			}
		}

		// Returns the input waypoint when no candidate qualifies.
		return bestWaypoint;
	}

	public virtual GameObject FindClosest()
	{
		List<GameObject> targets = new List<GameObject>();

		// Enemies target the player and Friend-tagged objects; friendly vehicles target
		// Enemy-tagged objects.
		if ( !friendly )
		{
			if ( LevelStatus.player != null ) targets.Add( LevelStatus.player.playerObject );
			
			GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");

			foreach( var friend in friends )
			{
				targets.Add( friend );
			}
		}
		
		else
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

			foreach( var enemy in enemies )
			{
				targets.Add( enemy );
			}
		}
		
		GameObject closest = null;
		float distance = Mathf.Infinity;
		Vector3 position = t.position;

		for( int i = 0; i < targets.Count; i++ )
		{
			Vector3 diff = targets[ i ].transform.position - position;
			// Squared distance gives the same ordering without a square root.
			float curDistance = diff.sqrMagnitude;
			
			// Only opponents visible within attackRange qualify; returns null when none do.
			if ( curDistance < distance && CanSeeTarget( targets[ i ].transform, attackRange ) )
			{
				closest = targets[ i ];
				distance = curDistance;
			}
		}

		return closest;
	}

	public virtual IEnumerator MaySpeak( AudioClip[] sound, float delay )
	{
		if ( sound.Length == 0 ) yield break;

		yield return new WaitForSeconds( delay );

		// Checked after the delay, so a line requested while another is playing is dropped.
		if ( playing ) yield break;

		playing = true;

		// The integer Random.Range excludes its upper bound, so any clip in the array can be
		// chosen.
		GetComponent<AudioSource>().clip = sound[ Random.Range( 0, sound.Length ) ];
		GetComponent<AudioSource>().volume = vol;
		GetComponent<AudioSource>().Play();

		// playing stays true for the full clip length.
		yield return new WaitForSeconds( GetComponent<AudioSource>().clip.length );

		playing = false;
	}

	public virtual Vector3 GridProjection( Vector3 target, float gridProjectionDist )
	{
		RaycastHit hit = new RaycastHit();
		
		// Casts straight down up to gridProjectionDist and returns the ground point, or the input
		// unchanged when nothing is hit.
		if ( Physics.Raycast( target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value) )
		{
			Debug.DrawRay( target, -Vector3.up * hit.distance, Color.cyan );
			return hit.point;
		}
		
		else return target;
	}

	public virtual void Main()
	{
	}
}
