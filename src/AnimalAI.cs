using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////
//ENEMY ANIMALS

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Animal AI")]
[RequireComponent(typeof(CharacterController))]
public class AnimalAI : MonoBehaviour {
	//main
	public AnimalMovement animalMovement = new AnimalMovement();			//controls movement
	public string locomotionAnim = "locomotion";	//when attacking, what to play

	//special animation control
	public AnimalNoLocomotion animalNoLocomotion = new AnimalNoLocomotion();	//plays animations instead of using avatar's controller
	public bool useAttackAnim;					//instead of playing between attacks, play at attack
	public AnimationClip[] attackAnim;				//animation to play when using attackAnim
	public Transform attackAnimSpine;				//assign this to the spine when wanting attack anim only for the upper body
	public bool stopWhenAttack;					//stop moving when attacking
	public bool jumpWhenAttack = true;			//uses jump instead while attacking
	public AnimalJumping animalJumping = new AnimalJumping();			//optional jumping

	//full body detection
	public float sightRange = 40.0f;				//spots player
	public bool canOpenDoors;					//opens doors in the way automatically
	public bool receiveEnemies;					//receive an enemy that has been spotted

	//attack
	public float fleeProbability;					//decides to flee instead
	public float minFleeTime = 15.0f;				//minimum pick for next waypoints when being attacked
	public float attackRange = 20.0f;				//begins attacking
	public float attackAngle = 10.0f;				//distance in degrees to fire at
	public float jumpRange = 2.5f;					//distance to jump
	public float retreatProbability;				//decides to go back
	public bool retreatBackwards = true;		//goes backwards
	public float retreatDistance = 3.0f;			//aims at position set by retreat distance away from target
	public bool onlyRetreat;					//no shooting/attacking

	//search player
	public float searchTimeMin = 30.0f;				//minimum time to spend searching for enemy when lost
	public float searchTimeMax = 60.0f;				//maximum time to spend searching for enemy when lost

	//patrol
	public string waypointsGroupName = "Shared";	//set what group of waypoints to follow
	public float pickNextWaypointDistance = 2.0f;	//picks a new waypoint when this close
	public float minDistanceToPlayer = 5.0f;		//if closer than this to player, stay at that distance
	public float maxDistanceToPlayer = 15.0f;		//walk if further than this from player
	public float playerLostDistance = 50.0f;		//losing the player, goes back to patrolling
	public Transform lookFrom;						//this is the object used to spot enemies, typically a gameobject on the head (must have enemyBody tag)
	public LayerMask lookFromLayerMask = -1;		//layerMask for spotting player

	//animations
	public AnimalIdle animalIdle = new AnimalIdle();					//animations to play when standing still
	public AnimalDamage animalDamage = new AnimalDamage();				//Decides what animations to play when being damaged from each angle

	//sounds
	public AudioClip[] walkSounds;
	public AudioClip[] runSounds;
	public AudioClip[] playerDetectionSound;		//when detecting player for the first time
	public AudioClip[] panicSound;					//barks while retreating
	public float panicInterval = 6.0f;				//makes sure to play barks
	public float panicRepathInterval = 1.0f;		//repath more often while retreating
	public AudioClip[] barkSound;					//if any of these exist, activate it
	public float barkInterval = 3.0f;				//makes sure to play barks
	public AudioClip[] growlSound;					//if in range, but off sight
	public float growlInterval = 6.0f;				//makes sure to play growls
	public AudioClip[] attackSound;				//shoot sound
	public float attackInterval = 1.0f;				//shooting

	//raycast grid
	public LayerMask gridProjectionMask;			//which Layers will this raycaster detect

	//pathfinding
	public AnimalPathType usePathfinding = AnimalPathType.None;
	public float internalRepathRate = 0.5f;

	//auto variables
	[HideInInspector] public bool wasDetected;
	[HideInInspector] public bool playerDetected;				//detected player for the first time, used to play sound
	[HideInInspector] public bool attack;						//internal bool to see if animal is attacking
	[HideInInspector] public bool danger;						//is being attacked
	[HideInInspector] public bool busy;							//panicking or damaging
	[HideInInspector] public Vector3 facingDirection;				//the direction that will be evenutally rotated in Update

	//privates
	private Transform t;
	private Animation a;
	private Animator avatar;
	private Transform target;
	private CharacterController controller;
	private CharacterMotor cm;
	private CharacterDamage cd;
	private NavMeshAgent agent;
	private HeadLookController headLookControl;
	private LegAnimator la;

	private Transform dangerEnemy;
	private AutoWayPoint curWayPoint;
	private Vector3 initialPosition;
	private Vector3 currentWaypoint;
	private AnimationClip attackAnimation;
	private Vector3 localVelocity;					//this is how we know if we are moving forward or backwards
	private float velocityMagnitude;
	private string lookFromTag = "Enemy";
	private float speedDampTime = 0.2f;				//this makes the animation smoother, 0 would make it instant
	private float randomJumping;
	private float randomAttack;
	private float randomWaiting;
	private float patrolPauseTime = 10.0f;			//waits at waypoints
	private float intuitiveSearchTime = 4.0f;		//seconds before losing player when behind/hidden
	private float internalRepathTimer = -1.0f;
	private float panicTimer = -1.0f;
	private float panicRepathTimer = -1.0f;
	private float barkTimer = -1.0f;					//makes sure to play searching sounds
	private float growlTimer = -1.0f;				//makes sure to play searching sounds
	private float attackTimer = -1.0f;				//makes sure not to attack too often

	private bool playerDetection;				//used as a way to at least walk towards player if any of these is used
	private bool wasReceived;					//receives an enemy while on patrol
	private bool friendly = false;				//starts out attacking enemies, but after player spots him, friendly stays on true as long as 
												//you don't damage him
	private bool grounded = true;
	private bool waiting;
	private bool reached;
	private bool retreat;
	private bool playing;						//internal; cannot play again until this is over
	private float vol;							//initial volume

	public void Start () {
		t = transform;
		initialPosition = t.position;
		
		//we need to save the lookFrom tag first
		if (lookFrom.CompareTag("Enemy"))
			friendly = false;	//not friendly if lookFrom has Enemy tag
		else if (lookFrom.CompareTag("Friend"))
			friendly = true;	//friendly if attacked on lookFrom has Friend tag
		
		// Cached before anything can change it, because PlayDamageAnim retags lookFrom as "Flesh"
		// on death and IsDead restores this value when the object is enabled again.
		lookFromTag = lookFrom.tag;		//this is the tag we're going to use for the enemy lookFrom tag

		
		// A null Animation means the Mecanim path: every later branch on a == null drives the
		// Animator parameters instead, so an animal needs at least one of the two components in
		// its children.
		a = GetComponentInChildren<Animation>();		//get avatar; search in children, since it is built on top of a monster controller
		avatar = GetComponentInChildren<Animator>();
		controller = GetComponent<CharacterController>();	//get controller
		cm = GetComponent<CharacterMotor>();				//get character motor
		cd = GetComponent<CharacterDamage>();				//get character damage
		agent = GetComponent<NavMeshAgent>();				//get agent
		
		if (agent != null) {
			// Only the agent's path queries are used; CharacterMotor moves the body and
			// UpdateFacingDirection turns it, so letting the agent also write position or rotation
			// would make two systems fight over the transform.
			agent.updatePosition = false;					//this avoids the jitters    DON'T delete this!!!
			agent.updateRotation = false;					//.
		}
		
		headLookControl = GetComponent<HeadLookController>();	//get head look controller
		
		//if no locomotion and no animation, the character uses these settings for footprints
		if (animalNoLocomotion.hasNoLocomotion && cd.footprintsScript != null) {
			cd.footprintsScript.leftFoot = animalNoLocomotion.leftFoot;
			cd.footprintsScript.rightFoot = animalNoLocomotion.rightFoot;
			cd.footprintsScript.alternative = false;
		}

		GetComponent<AudioSource>().loop = false;
		vol = GetComponent<AudioSource>().volume;		//save initial volume

			
		//setup animations
		//if player is in range, create enemy for him
		if (friendly && CanSeeTarget(LevelStatus.player.playerTransform, minDistanceToPlayer))
			playerDetection = true;

		if (a != null && attackAnim.Length != 0 && useAttackAnim) {
			for (var i = 0; i < attackAnim.Length; i++) {
				if (attackAnimSpine != null) {
					//create upper body attack animation		--- this has only been tested with fullbody animations; experimental!
					a.AddClip(a[attackAnim[i].name].clip, attackAnim[i].name + "UpperBody");
					a[attackAnim[i].name + "UpperBody"].AddMixingTransform(attackAnimSpine);
				}
				
				//set the wrap mode of your attack animation to once
				//Do NOT loop your attack animations!!!
				a[attackAnimSpine == null ? attackAnim[i].name : attackAnim[i].name + "UpperBody"].wrapMode = WrapMode.Once;
				
				//hack: change blend mode to upperbody to not play on legs
				if (animalNoLocomotion.hasNoLocomotion)
					a[attackAnimSpine == null ? attackAnim[i].name : attackAnim[i].name + "UpperBody"].layer = 2;
			}
		}
		
		// Any jump clip turns on the whole jump and fall handling in Update; grounded starts false
		// so the first frame on the ground runs the landing branch and settles the animation
		// state.
		if (animalJumping.jumpAnim.Length != 0) {
			//set the wrap mode of your jump animation to once to avoid looping
			if (a != null) {
				for (var j = 0; j < animalJumping.jumpAnim.Length; j++) {
					// ClampForever holds the last frame while airborne, since landing time is not
					// known in advance; the landing branch in Update stops or cross-fades it out.
					a[animalJumping.jumpAnim[j].name].wrapMode = WrapMode.ClampForever;
					
					if (animalNoLocomotion.hasNoLocomotion)
						a[animalJumping.jumpAnim[j].name].layer = 1;
				}
			}
			
			animalJumping.doJumping = true;
			grounded = false;
		}
		
		
		if (animalIdle.idleAnim.Length != 0) {
			if (a != null) {
				for (var k = 0; k < animalIdle.idleAnim.Length; k++)
					if (animalIdle.idleAnim[k] != null)
						if (animalIdle.idleAnimSpine != null) {
							// With an idle spine each clip is copied under "idleAnimation" plus
							// its index, and Update rebuilds that name from the random index, so
							// idle clips must keep their array order.
							a.AddClip(animalIdle.idleAnim[k], "idleAnimation"+k);
							a["idleAnimation"+k].AddMixingTransform(animalIdle.idleAnimSpine);
							a["idleAnimation"+k].layer = 2;
						} else if (animalNoLocomotion.hasNoLocomotion) {
							a[animalIdle.idleAnim[k].name].layer = 1;
						}
			}
			
			animalIdle.doWaiting = true;
		}

		//directions work only as a full set: with back, left or right missing, the front animations are cleared too
		if (animalDamage.impactBack.Length == 0 || animalDamage.impactLeft.Length == 0 || animalDamage.impactRight.Length == 0)
			animalDamage.impactFront = new AnimationClip[0];
		if (animalDamage.impactHeavyBack.Length == 0 || animalDamage.impactHeavyLeft.Length == 0 || animalDamage.impactHeavyRight.Length == 0)
			animalDamage.impactHeavyFront = new AnimationClip[0];
		if (animalDamage.deathBack.Length == 0 || animalDamage.deathLeft.Length == 0 || animalDamage.deathRight.Length == 0)
			animalDamage.deathFront = new AnimationClip[0];
		
		if (a != null) {
			//setup damage animations
			if (animalDamage.impactFront.Length != 0) {
				SetupAnimations(animalDamage.impactFront, false);
				SetupAnimations(animalDamage.impactBack, false);
				SetupAnimations(animalDamage.impactLeft, false);
				SetupAnimations(animalDamage.impactRight, false);
			}
			if (animalDamage.impactHeavyFront.Length != 0) {
				SetupAnimations(animalDamage.impactHeavyFront, false);
				SetupAnimations(animalDamage.impactHeavyBack, false);
				SetupAnimations(animalDamage.impactHeavyLeft, false);
				SetupAnimations(animalDamage.impactHeavyRight, false);
			}
			if (animalDamage.deathFront.Length != 0) {
				SetupAnimations(animalDamage.deathFront, false);
				SetupAnimations(animalDamage.deathBack, false);
				SetupAnimations(animalDamage.deathLeft, false);
				SetupAnimations(animalDamage.deathRight, false);
			}
			
			//setup walk, run, and stand still animations
			a.playAutomatically = false;
			
			if (animalNoLocomotion.hasNoLocomotion) {		//each animation plays on loop, so create vars and loop them
				if (animalNoLocomotion.standingAnim != null)
					a[animalNoLocomotion.standingAnim.name].wrapMode = WrapMode.Loop;
				if (animalNoLocomotion.walkAnim != null)
					a[animalNoLocomotion.walkAnim.name].wrapMode = WrapMode.Loop;
				if (animalNoLocomotion.runAnim != null)
					a[animalNoLocomotion.runAnim.name].wrapMode = WrapMode.Loop;
			} else {
				// Without hasNoLocomotion the component must carry a LegAnimator; this line is
				// reached only when a legacy Animation exists.
				la = GetComponent<LegAnimator>();  			//get leg animator script (only if animator is present)
				la.startAutomatically = true;				//walking and running animations will kick in
			}
		}
	}

	/// <summary>
	/// Damage clips clamp on their last frame so a death pose holds until CharacterDamage removes
	/// the body. Layer 100 keeps them above the idle, jump and attack layers when the no-locomotion
	/// animations are played directly.
	/// </summary>
	public void SetupAnimations (AnimationClip[] damageAnimations, bool additive) {
		for (var i = 0; i < damageAnimations.Length; i++) {
			a[damageAnimations[i].name].wrapMode = WrapMode.ClampForever;
			if (additive)
				a[damageAnimations[i].name].blendMode = AnimationBlendMode.Additive;
			
			if (animalNoLocomotion.hasNoLocomotion)
				a[damageAnimations[i].name].layer = 100;			//create a new upper layer for damage animations
		}
	}

	public void OnEnable () {
		// Clears every flag a previous life may have left set, so a pooled or re-enabled animal
		// starts patrolling from a clean state.
		IsDead();
		StartCoroutine(FindPlayer());
	}

	public void OnDisable () {
		// Idle checks wasDetected, so clearing it on disable keeps a re-enabled animal from
		// skipping its idle.
		wasDetected = false;
		StopAllCoroutines();
	}

	//start searching for the player
	public IEnumerator FindPlayer () {
		//always care to check for controller
		if (controller == null)
			yield return null;													//wait until next frame starts
		
		// Patrol is the single top-level loop; every other behaviour coroutine is started and
		// awaited from inside it, so only one behaviour runs at a time.
		StartCoroutine(Patrol());												//start AI
		
		// Step sounds need both arrays because PlayStepSounds picks from either one depending on
		// speed and would index an empty array.
		if (walkSounds.Length != 0 && runSounds.Length != 0)
			StartCoroutine(PlayStepSounds());									//move sounds
	}

	public void Update () {
		//always face facing direction, which is the direction the animals moves towards
		UpdateFacingDirection();
		
		//let these updates refresh more often
		velocityMagnitude = controller.velocity.magnitude;
		
		if (usePathfinding == AnimalPathType.AStar)
			Debug.DrawLine(t.position, currentWaypoint, Color.blue);
		if (target != null && target.gameObject.activeInHierarchy) {				//debug purposes
			Debug.DrawLine(t.position, target.position, Color.red);
			Debug.DrawRay(target.position, Vector3.up*10, Color.red);
		}
		
		if (animalJumping.doJumping) {
			//jump if jump var is setup in animal AI
			if (cm.inputJump) {
				grounded = false;
				
				animalJumping.jump = true;
				
				animalJumping.startingHeight = t.position.y;
				var randomJump = UnityEngine.Random.Range(0, animalJumping.jumpAnim.Length);
				
				//play jumping animation for legacy
				if (a != null) {
					animalJumping.jumpingAnimation = animalJumping.jumpAnim[randomJump];
					a.CrossFade(animalJumping.jumpingAnimation.name, 0.1f);
					a[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
					a[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				} else {
					//play jumping animation for mecanim
					randomJumping = randomJump;
					avatar.SetBool("jump", true);
				}
			//falling
			} else if (grounded && !cm.grounded) {
				animalJumping.startingHeight = t.position.y;
				grounded = false;
			//landing
			} else if (!grounded && cm.grounded) {
				//levels of injury
				if (animalJumping.fallingTimer > animalJumping.fallTimeThreshold) {
					//play landing sound
					if (animalJumping.landingSound != null && !cd.inWater && !cd.underWater)
						GetComponent<AudioSource>().PlayOneShot(animalJumping.landingSound, vol);
					
					if (animalJumping.fallingDamage && !cd.underWater) {
						// Height is the highest point reached minus the landing height, because
						// startingHeight keeps rising while the animal moves up. Example: a peak
						// of 12 and a landing at 2 is a drop of 10, which is compared first with
						// deadHeight and then with injuredHeight.
						if (Mathf.Abs(animalJumping.startingHeight - t.position.y) >= animalJumping.deadHeight) {			//if you fall from more than these many feet, die
							BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Fall, false));		//kill player after falling that hard
						} else if (Mathf.Abs(animalJumping.startingHeight - t.position.y) >= animalJumping.injuredHeight) {
							BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, DamageType.Fall, false));//apply regular damage and interrupt action
						}
					}
				}
				
				//stop jump animation
				if (animalJumping.jump || (!animalJumping.jump && animalJumping.fallingTimer > animalJumping.fallTimeThreshold)) {
					if (a != null) {
						if (!animalNoLocomotion.hasNoLocomotion)
							a.CrossFade(locomotionAnim, 0.1f);
						else
							a.Stop(animalJumping.jumpingAnimation.name);
					} else {
						avatar.SetBool("jump", false);
					}
				}
				
				animalJumping.fallingTimer = 0;
				animalJumping.jump = false;
				grounded = true;
			//falling for just a second, play jump animation
			} else if (!grounded && animalJumping.fallingTimer < animalJumping.fallTimeThreshold) {
				// fallingTimer stops at fallTimeThreshold because this branch runs only while it
				// is below it, so the timer also tells the landing branch whether the fall was
				// long.
				animalJumping.fallingTimer += Time.deltaTime;
				
				//play falling jump animation
				if (animalJumping.fallingTimer >= animalJumping.fallTimeThreshold && !animalJumping.jump) {
					var randomfallJump = UnityEngine.Random.Range(0, animalJumping.jumpAnim.Length);
					
					//play falling jump for legacy
					if (a != null) {
						animalJumping.jumpingAnimation = animalJumping.jumpAnim[randomfallJump];
						a.CrossFade(animalJumping.jumpingAnimation.name, 0.2f);
						a[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
						a[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
					//play falling jump for mecanim
					} else {
						randomJumping = randomfallJump;
						avatar.SetBool("jump", true);
					}
					
				}
			//if moving up, save starting height
			} else if (!grounded && t.position.y > animalJumping.startingHeight) {
				animalJumping.startingHeight = t.position.y;
			}
		}
		
		if (animalIdle.doWaiting) {
			// Any movement, airtime, detection or danger cancels the idle at once and restarts the
			// idle countdown through StopIdle.
			if (velocityMagnitude > 0.01f || !grounded || wasDetected || wasReceived || danger)
				StopIdle();
			
			// A new idle starts either after idleTimeThreshold seconds of standing still, or when
			// the current idle clip has finished. Legacy checks the clip time; Mecanim checks the
			// stored end time.
			if ((!waiting && Time.time > animalIdle.idleTimer + animalIdle.idleTimeThreshold) ||
				(waiting && ((a != null ? a[animalIdle.waitingAnimation.name].time >= animalIdle.waitingAnimation.length : Time.time >= animalIdle.idleLengthTimer)))) {
				var randomPauseAnim = UnityEngine.Random.Range(0, animalIdle.idleAnim.Length);
				
				// Null slots in idleAnim let an index mean "no idle"; picking one stops idling and
				// restarts the countdown.
				if (animalIdle.idleAnim[randomPauseAnim] != null) {
					randomWaiting = randomPauseAnim;
					
					//play legacy animation
					if (a != null  && animalIdle.idleAnimSpine != null)
						animalIdle.waitingAnimation = a["idleAnimation"+randomPauseAnim].clip;
					else
						animalIdle.waitingAnimation = animalIdle.idleAnim[randomPauseAnim];
						
					if (a != null)  {
						//save randomized time
						a[animalIdle.waitingAnimation.name].time = 0;						//initialize animation
						
						a[animalIdle.waitingAnimation.name].wrapMode = WrapMode.ClampForever;
						a.CrossFade(animalIdle.waitingAnimation.name, 0.3f);
					//play mecanim animation
					} else {
						animalIdle.idleLengthTimer = Time.time + animalIdle.waitingAnimation.length;
						avatar.SetBool("idle", true);
					}
					
					//play idle sound
					if (animalIdle.idleSounds.Length != 0 && animalIdle.idleSounds[randomPauseAnim] != null) {
						GetComponent<AudioSource>().clip = animalIdle.idleSounds[randomPauseAnim];
						GetComponent<AudioSource>().volume = vol;
						GetComponent<AudioSource>().Play();
						playing = true;
					} else {
						GetComponent<AudioSource>().Stop();
						playing = false;
					}
					
					waiting = true;	
				} else {
					StopIdle();
				}
			}
		}
		
		if (animalNoLocomotion.hasNoLocomotion) {
			
			// Calculate the local-space velocity
			localVelocity = t.InverseTransformDirection(controller.velocity);
			
			//stop all movement animations; idle
			if (velocityMagnitude <= 0.3f) {
				if (a != null) {
					a.CrossFade(animalNoLocomotion.standingAnim.name, 0.3f);
				} else {
					avatar.speed = 1.0f;	//reset animator speed
					avatar.SetFloat("speed", 0);
				}
			//walking
			} else if (cm.movement.maxForwardSpeed <= animalMovement.walkSpeed) {
				if (a != null) {
					a.CrossFade(animalNoLocomotion.walkAnim.name, 0.3f);
					// Playback rate follows real speed over walkSpeed, clamped to 0.5–2. Example:
					// 3 over a walkSpeed of 2 gives 1.5. The sign of local z plays the clip in
					// reverse while moving backwards.
					a[animalNoLocomotion.walkAnim.name].speed = animalNoLocomotion.speedMultiplier *
													Mathf.Clamp((velocityMagnitude / animalMovement.walkSpeed), 0.5f, 2.0f) * Mathf.Sign(localVelocity.z);
				} else {
					avatar.speed = animalNoLocomotion.speedMultiplier *
													Mathf.Clamp((velocityMagnitude / animalMovement.walkSpeed), 0.5f, 2.0f);	//clamp between 0.5 and 2.0 to avoid too slow/fast movements
					avatar.SetFloat("speed", 0.5f);												//play walk animation on animator
				}
				
				//only play footsteps when grounded
				if (grounded && Time.time > animalNoLocomotion.footstepTimer) {
					//broadcast footprints
					if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot) {
						BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					} else if (animalNoLocomotion.rightFoot != null) {
						BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					
					// Uses the absolute speed because a backward walk has negative speed and would
					// give a negative delay.
					if (a != null)
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * a[animalNoLocomotion.walkAnim.name].length / Mathf.Abs(a[animalNoLocomotion.walkAnim.name].speed);
					else
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.walkAnim.length / Mathf.Abs(avatar.speed);
				}
			//running
			} else if (cm.movement.maxForwardSpeed > animalMovement.walkSpeed) {
				if (a != null) {
					a.CrossFade(animalNoLocomotion.runAnim.name, 0.3f);
					a[animalNoLocomotion.runAnim.name].speed = animalNoLocomotion.speedMultiplier *
											Mathf.Clamp((velocityMagnitude / animalMovement.runSpeed), 0.5f, 2.0f) * Mathf.Sign(localVelocity.z);
				} else {																	//clamp between 0.5 and 2.0 to avoid too slow/fast movements
					avatar.speed = animalNoLocomotion.speedMultiplier *
													Mathf.Clamp((velocityMagnitude / animalMovement.runSpeed), 0.5f, 2.0f);
					avatar.SetFloat("speed", 1.0f);	//play run animation on animator
				}
				
				//only play footsteps when grounded
				if (grounded && Time.time > animalNoLocomotion.footstepTimer) {
					//broadcast footprints
					if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot) {
						BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					} else if (animalNoLocomotion.rightFoot != null) {
						BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					
					if (a != null)
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * a[animalNoLocomotion.runAnim.name].length / Mathf.Abs(a[animalNoLocomotion.runAnim.name].speed);
					else
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.runAnim.length / Mathf.Abs(avatar.speed);
				}
			}
		}
		
		//move forward if there is not avatar animation; this is useful for only two or one animal animation
		if (a == null) {
			if (animalNoLocomotion.hasNoLocomotion)
				avatar.SetFloat("backwards", localVelocity.z >= 0 ? 0 : 1);
			avatar.SetFloat("jumping", randomJumping);
			avatar.SetFloat("firing", randomAttack);
			avatar.SetFloat("fire", !attack ? 0 : 1);
			avatar.SetFloat("waiting", randomWaiting, speedDampTime, Time.deltaTime);
		}
	}

	//sets player speed
	public void SetSpeed (float speed) {
		if (cm == null)
			return;
		
		if (speed <= animalMovement.minMovementSpeed) {
			cm.inputMoveDirection = Vector3.zero;
		} else {
			//decrease speed in water
			cm.movement.maxForwardSpeed = cd.waterScript != null && cd.waterScript.waterDepth > animalMovement.depthToReduceSpeed || cd.underWater ?
											speed * animalMovement.waterMultiplier : speed;
		}
	}

	public void FindPath (Vector3 destination) {
		if (!enabled)
			return;
		
		if (usePathfinding == AnimalPathType.Internal) {
			// Setting the destination recomputes the path, so it is throttled to about
			// internalRepathRate with ±25% jitter, which keeps many animals from repathing on the
			// same frame.
			if (Time.time > internalRepathTimer) {
				agent.destination = destination;
				internalRepathTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * internalRepathRate;
			}
			
			for (var i = 0; i < agent.path.corners.Length; i++)
				Debug.DrawRay(agent.path.corners[i], Vector3.up * 2, Color.yellow);
			
			// Steers toward the agent's next corner rather than the destination; the agent never
			// moves the body itself.
			MoveTowards(agent.steeringTarget);
		} else if (usePathfinding == AnimalPathType.AStar) {
			// The A* component is expected to report back through CurrentWaypoint, so until it
			// does, movement keeps aiming at the last stored waypoint.
			SendMessage("TargetPosition", destination , SendMessageOptions.DontRequireReceiver);
			MoveTowards(currentWaypoint);
		} else {
			MoveTowards(destination);
		}
	}

	public void CurrentWaypoint (Vector3 position) {
		currentWaypoint = position;
	}

	//starts with a waypoint closest to enemy and then pick the next towards the player
	public void NextWaypoint () {
		// Used to restart patrol from the nearest waypoint of this group, then step once past it.
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);							//find closest waypoint
		if (curWayPoint != null)
			curWayPoint = PickNextWaypoint(curWayPoint);												//get next waypoint towards player
	}

	//patrol idle and move randomly
	public IEnumerator Patrol () {
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		
		while (true) {
			//reset
			if (target == null || !target.gameObject.activeInHierarchy) {
				attack = false;
				wasDetected = false;
				wasReceived = false;
			}
			
			// FindClosest runs linecasts against every candidate, and it is called twice here; the
			// second call is the one whose result is kept.
			if (FindClosest() != null)
				target = FindClosest().transform;
			
			//in case an enemy appears
			if (danger)
				yield return StartCoroutine("StopAttack");
			
			//look for player and run in his direction
			else if (CanSeeTarget(target, sightRange) || wasReceived) {
				//an animal only barks if enemy appeared AND it is not under attack
				if (barkSound.Length != 0 && Time.time > barkTimer && !playing) {
					// Barking and alerting allies share one timer, so allies are alerted at most
					// once per barkInterval and only when no other sound is playing.
					StartCoroutine(PlaySounds(barkSound[UnityEngine.Random.Range(0, barkSound.Length)], vol));
					barkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * barkInterval;
				
					SendEnemy();
				}
				
				wasDetected = true;
				
				// The flee roll is made once per sighting; values at or below 0 never flee and
				// values of 1 or more always flee.
				if (UnityEngine.Random.value <= Mathf.Clamp01(fleeProbability))
					yield return StartCoroutine("StopAttack");
				else
					yield return StartCoroutine("AttackPlayer");
			} else {
				//follow player around or until find some enemies
				if (friendly && !wasReceived && (playerDetected || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance))) {
					playerDetected = true;
					yield return StartCoroutine("GoTogether");
				}
			}
			
			//aim
			SetHeadLookEffect(target, 0, 0, 3);
			
			//move
			Vector3 position;
			// Without waypoints the animal keeps returning to where it spawned.
			if (curWayPoint == null) {
				position = initialPosition;					//if no more waypoints, guard initial position (debug purposes only)
			} else {
				position = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;	//get waypoint wait time
			}
			
			//when close enough, pick next waypoint
			if (Vector3.Distance(position, t.position) < pickNextWaypointDistance)
			{
				//reset to nearest point
				if (curWayPoint != null)
					curWayPoint = PickNextWaypoint(curWayPoint);
				
				//stand still for as long as patrol pause time
				yield return StartCoroutine("Idle");
			}
			
			SetSpeed(animalMovement.walkSpeed);									//set animal to walk speed
			FindPath(position);													//use pathfind if intended
			yield return null;
		}
	}

	//waits for the specific idle time, looking at the closest enemy
	public IEnumerator Idle () {
		wasDetected = false;
		// The pause is the waypoint's pauseTime with ±25% jitter. Example: 10 s gives 7.5 to 12.5
		// s.
		float timeout = UnityEngine.Random.Range(0.75f, 1.25f) * patrolPauseTime;
		
		while (timeout > 0) {
			if (FindClosest() != null)
				target = FindClosest().transform;
			
			//go back to patrol if this happens
			if (danger || wasReceived || CanSeeTarget(target, sightRange) || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance))
				break;
			
			//look at the closest enemy
			SetHeadLookEffect(target, 0, 0, 3);
			
			//stand still
			SetSpeed(0);
			
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public void StopIdle () {
		if (waiting) {
			if (a != null) {
				if (animalIdle.idleAnimSpine != null || animalNoLocomotion.hasNoLocomotion)
					a.Stop(animalIdle.waitingAnimation.name);
				else if (grounded)
					a.CrossFade(locomotionAnim, 0.3f);
			} else if (avatar != null) {
				avatar.SetBool("idle", false);
			}
			
			//stop sounds 
			if (animalIdle.idleSounds.Length != 0) {
				GetComponent<AudioSource>().Stop();
				playing = false;
			}
		}
		
		// Stamping idleTimer here means the next idle only starts after a full idleTimeThreshold
		// of stillness.
		animalIdle.idleTimer = Time.time;
		waiting = false;
	}

	//stop attacking; used when a enemy appears before a path is set
	public IEnumerator StopAttack () {
		//save the last direction of the enemy
		dangerEnemy = target;
		
		//repath
		curWayPoint = PickNextWaypoint(curWayPoint);
		
		// Fleeing lasts at least about minFleeTime. When the timer runs out it is extended as long
		// as the enemy is still visible and danger is clear; otherwise the state is reset and the
		// animal goes back to patrol.
		var fleeTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * minFleeTime;			//flee for a while
		
		while (true) {
			//reset
			if (FindClosest() != null)
				target = FindClosest().transform;
			
			if (!cd.underWater && panicSound.Length != 0 && Time.time > panicTimer && !playing) {
				StartCoroutine(PlaySounds(panicSound[UnityEngine.Random.Range(0, panicSound.Length)], vol));
				panicTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * panicInterval;
			}
			
			//not seeing no more enemies; patrol
			if (Time.time > fleeTimer) {
				if (CanSeeTarget(target, sightRange) && !danger) {
					fleeTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * minFleeTime;		//SEE ABOVE
				} else {
					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;
					
					//find next waypoint
					curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
					if (curWayPoint != null)
						curWayPoint = PickNextWaypoint(curWayPoint);
					break;
				}
			}

			//look at closest current enemy
			SetHeadLookEffect(target, 0, 0, 3);
			
			//recalculate waypoits if close enough or near waypoint
			if (Time.time > panicRepathTimer ||
				(!danger && dangerEnemy != target) ||
				(curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance)) {
				
				//save the last direction of the enemy
				dangerEnemy = target;
				
				if (curWayPoint != null)
					curWayPoint = PickNextWaypoint(curWayPoint);
				
				panicRepathTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * panicRepathInterval;
			}
			
			//go
			if (curWayPoint != null) {
				SetSpeed(animalMovement.runSpeed);
				FindPath(curWayPoint.transform.position);
			}
			
			yield return null;
		}
	}

	//go towards player
	public IEnumerator GoTogether () {
		// reached adds hysteresis: the animal stops inside minDistanceToPlayer and only moves
		// again once the player is past maxDistanceToPlayer.
		reached = false;
		
		while (true) {
			//go back if this happens
			if (LevelStatus.player == null || !LevelStatus.player.playerObject.activeInHierarchy || danger) {
				playerDetection = false;
				playerDetected = false;
				yield break;
			}
			
			//keep player as target unless it is under attack or target is killed; then revert back to original enemy target
			if (FindClosest() != null)
				target = FindClosest().transform;
			// An enemy in attack range, or one passed on by an ally, ends following so that Patrol
			// can engage it.
			if (!CanSeeTarget(target, attackRange) && !wasReceived) {
				var playerDistance = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);
				
				//distance too far, breaks animal patrol
				if (playerDistance > playerLostDistance) {
					playerDetected = false;
					yield break;
				}
				
				//look at player, even though he might not see him
				SetHeadLookEffect(LevelStatus.player.playerTransform, 0, (waiting ? 0 : 1), 3);
				
				//stand, walk, or run
				SetSpeed(playerDistance <= (minDistanceToPlayer + maxDistanceToPlayer) * 0.5f ? animalMovement.walkSpeed : animalMovement.runSpeed);
				
				//animal must see player to regroup
				if (CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)) {
					var forward = t.TransformDirection(Vector3.forward);
					var targetDir = LevelStatus.player.playerTransform.position - t.position;
					targetDir.y = 0;
					var angle = Vector3.Angle(targetDir, forward);
					
					//stay in place once the distance is closer than set
					if (playerDistance < minDistanceToPlayer) {
						reached = true;
						
						//stand still
						SetSpeed(0);
						
						//stand up and give a suspicious look
						if (playerDetectionSound.Length != 0 && !playerDetection) {
							if (!LevelStatus.fight)
								StartCoroutine(PlaySounds(playerDetectionSound[UnityEngine.Random.Range(0, playerDetectionSound.Length)], vol));
							
							playerDetection = true;
						}
					}
					
					//run towards player
					if ((!reached && playerDistance > minDistanceToPlayer) || (reached && playerDistance > maxDistanceToPlayer)) {
						FindPath(LevelStatus.player.playerTransform.root.position);
						
						//clear reached when walking faster than needed
						if (playerDistance > maxDistanceToPlayer)
							reached = false;
					}
				//search for player
				} else {
					yield return StartCoroutine("SearchPlayer", LevelStatus.player.playerTransform);
					reached = false;
				}
			} else {
				break;
			}
			
			yield return null;
		}
	}

	//checks if the target is in range and in direct sight
	public bool CanSeeTarget (Transform target, float distanceToTarget) {
		if (target == null || !target.gameObject.activeInHierarchy)
			return false;
		
		if (Vector3.Distance(t.position, target.position) > distanceToTarget)
			return false;
		
		RaycastHit hit;
		// The linecast must hit the target's own transform first; a hit on one of the target's
		// child colliders counts as blocked.
		return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target;
	}

	//being attacked
	public void Danger () {
		danger = true;
	}

	//let the allies nearby know about the current target
	public void SendEnemy () {
		// Allies are found by the tag of their lookFrom collider on lookFromLayerMask, and the
		// message goes to their root, which receives it as SetEnemy.
		Collider[] colliders = Physics.OverlapSphere(t.position, sightRange, lookFromLayerMask);
		
		for (var i = 0; i < colliders.Length; i++)
			if (colliders[i].CompareTag(!friendly ? "Enemy" : "Friend") && colliders[i].transform != lookFrom)
				colliders[i].transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
	}

	//receive an enemy from an ally, unless already having a target
	public IEnumerator SetEnemy (Transform enemy) {
		// The one-second delay makes allies react a moment after the alert instead of on the same
		// frame.
		yield return new WaitForSeconds(1.0f);
		
		if (receiveEnemies && enemy != null) {
			if (target == null || !target.gameObject.activeInHierarchy) {
				target = enemy;
				wasReceived = true;
			}
		}
	}

	//receive an enemy regardless of the current target
	public IEnumerator ForceEnemy (Transform enemy) {
		yield return new WaitForSeconds(1.0f);
		
		target = enemy;
		wasReceived = true;
	}

	public IEnumerator Shoot () {
		if (!busy) {
			attack = true;
			
			//choose a different attack animation (if there are any) for each shoot
			var randomAttack = UnityEngine.Random.Range(0, attackAnim.Length == 0 ? attackSound.Length : attackAnim.Length);
			
			//play attack sound since it migh be that no animations are playing but sounds instead (if any)
			if (attackSound.Length != 0)
				StartCoroutine(PlaySounds(attackSound[attackSound.Length != attackAnim.Length ? UnityEngine.Random.Range(0, attackSound.Length) : randomAttack], vol));

			//the animal doesn't stand still when attacking, in order to play jump animations, for example
			if (jumpWhenAttack) {
				// An upside-down animal scales the jump height with the distance to the target, so
				// the jump reaches it.
				if (cm.upsidedown) cm.jumping.baseHeight = Vector3.Distance(t.position, target.position) * cm.jumping.extraHeight;
				cm.inputJump = true;
			}
			
			//play an attack animation
			float time;
			if (attackAnim.Length != 0 && useAttackAnim) {
				this.randomAttack = randomAttack;
				
				attackAnimation = a != null ? (attackAnimSpine == null ? a[attackAnim[randomAttack].name].clip : a[attackAnim[randomAttack].name + "UpperBody"].clip) : attackAnim[randomAttack];
				if (a != null)
					a.CrossFade(attackAnimation.name, 0.2f);
				time = attackAnimation.length;
			
				// The attack lasts for the clip's length and is cancelled at once if damage sets
				// busy.
				while (time > 0) {
					//cancel attack if busy
					if (busy) {
						if (a != null)
							a.Stop(attackAnimation.name);
						else
							attack = false;
						
						yield break;
					}
					
					//aim at enemy, since it doesn't like attack animations
					SetHeadLookEffect(target, 1, 0, 15);
					
					if (target != null && onlyRetreat) {
						if (stopWhenAttack)
							RotateTowards(target.position);				//keep facing towards player
						else
							FindPath(target.root.position);				//run towards player
					}
						
					time -= Time.deltaTime;
					yield return null;
				}
				
				//play idle or locomotion
				if (a != null && !animalNoLocomotion.hasNoLocomotion && cd.hitPoints > 0)
					a.CrossFade(locomotionAnim, 0.1f);
				
				//jump always interrupts attack
				if (!jumpWhenAttack)
					attack = false;
			}
		}
	}

	//animal only attack player if can see him; and retreats while still firing; and goes back to patrol if can't see player
	public IEnumerator AttackPlayer () {
		retreat = false;
		
		while (true) {
			//go away	
			if (danger || target == null || !target.gameObject.activeInHierarchy)
				break;
			
			//look for closest enemy
			if (FindClosest() != null)
				target = FindClosest().transform;
			
			float distance3d = 0;
			float distance2d = 0;
			Vector3 planeTarget = target.position;
			planeTarget.y = t.position.y;
			distance2d = Vector3.Distance(t.position, planeTarget);
			
			// Upside-down animals measure only horizontal distance, because the vertical gap to
			// the target is not useful to them.
			distance3d = !cm.upsidedown ? Vector3.Distance(t.position, target.position) : distance2d;
			if (distance3d <= sightRange || wasReceived) {
				if (!CanSeeTarget(target, sightRange)) {
					attack = false;
					wasReceived = false;
					yield return StartCoroutine("SearchPlayer", target);			//go searching / patrol
					
					//keep attacking only if the enemy is in sight again
					if (!CanSeeTarget(target, sightRange))
						break;
				} else {
					wasDetected = true;
					
					//face player while shooting
					var forward = t.TransformDirection(Vector3.forward);
					var targetDir = target.position - t.position;
					targetDir.y = 0;
					var angle = Vector3.Angle(targetDir, forward);
					
					//if far, walk
					if (distance3d > attackRange) {
						SetSpeed(animalMovement.walkSpeed);
						
						//growl if seeing player
						if (growlSound.Length != 0 && Time.time > growlTimer && !playing) {
							StartCoroutine(PlaySounds(growlSound[UnityEngine.Random.Range(0, growlSound.Length)], vol));
							growlTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * growlInterval;
						}
					} else {
						//run towards player and attack
						SetSpeed(animalMovement.runSpeed);
					}
					
					// Outside jumpRange the animal chases; inside it, it fights or retreats.
					// onlyRetreat animals still run Shoot while chasing, paced by the bark timer.
					if (distance3d > jumpRange) {
						attack = false;
						retreat = false;
						
						//keep facing towards player
						SetHeadLookEffect(target, 0, 1, 3);

						FindPath(target.root.position);				//run towards player
						
						//bark or attack once the timer allows
						if (Time.time > barkTimer) {
							if (onlyRetreat) {
								yield return StartCoroutine("Shoot");
								
								SendEnemy();
							} else {
								//sight, let others know its enemies location
								if (barkSound.Length != 0 && !playing)
									StartCoroutine(PlaySounds(barkSound[UnityEngine.Random.Range(0, barkSound.Length)], vol));
							}
							
							barkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * barkInterval;
						}
					} else {
						//keep facing towards player
						SetHeadLookEffect(target, 0, 1, 3);
						
						if (stopWhenAttack)
							RotateTowards(target.position);				//keep facing towards player
						else
							MoveTowards(target.position);				//run or walk towards player
						
						//shoot if angle is close enough
						if (angle < attackAngle && !onlyRetreat) {
							if (Time.time > attackTimer) {
								yield return StartCoroutine("Shoot");
								
								SendEnemy();
								
								attackTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * attackInterval;
							}
						} else {
							//stay behind the player until exhausted; retreat distance depends on how close it is to player
							if (!retreat) {
								retreat = true;					//keep retreating even in the presence of player
								
								//decrease probability after first try only
								if ((UnityEngine.Random.value <= Mathf.Clamp01(retreatProbability) || onlyRetreat)) {
									// Moves away along the line from the target. Example:
									// retreatDistance 3 at a distance of 1 gives twice the target
									// offset, 2·(3−1)=4 m for a 2 m offset; past retreatDistance
									// the factor turns negative and the point lies toward the
									// target.
									var retreatTo = t.position - targetDir * (retreatDistance - distance3d);
									
									//retreat from the player, and interrupt running during that time
									yield return StartCoroutine("Retreat", retreatTo);
									
									//track one more time after retreat, and keep searching if can't find player
									if (retreatBackwards) {
										wasReceived = false;
										break;
									}
								}
							}
						}
					}
				}
			} else {
				break;
			}

			yield return null;
		}
	}

	//retreats from position to a specific point
	public IEnumerator Retreat (Vector3 position) {
		// The retreat lasts as long as it would take to run retreatDistance at runSpeed, for
		// example 3 / 6 = 0.5 s.
		float timeout = retreatDistance / animalMovement.runSpeed;
		
		while (timeout > 0) {
			//keep facing towards player
			SetHeadLookEffect(target, 0, 1, 3);
			
			//run away
			SetSpeed(animalMovement.runSpeed);
			
			//move backwards
			if (retreatBackwards)
				MoveBackwards(position);
			else
				FindPath(position);
			
			timeout -= Time.deltaTime;
			yield return null;
		}
		
		retreat = false;
	}

	//when losing the player, search for a specific timeframe or patrol
	public IEnumerator SearchPlayer (Transform @object) {
		float reachObject;
		
		// Only targets that are this animal's own current enemy use searchTimeMin and
		// searchTimeMax; any other object, such as the player being followed, is searched for 60
		// to 120 s.
		if (@object == target)
			reachObject = UnityEngine.Random.Range(searchTimeMin, searchTimeMax);		//lose sight of enemy during searchTimeMin and searchTimeMax before walking back to waypoint
		else
			reachObject = UnityEngine.Random.Range(60, 120);							//search other enemies for at least 60 seconds
		
		// The last known position is updated only during the first 3.2 to 5 s of the search; after
		// that the animal keeps running to the last place it saw the target.
		float reachPlayer = reachObject - UnityEngine.Random.Range(0.8f, 1.25f) * intuitiveSearchTime;			//search player for intuitiveSearchTime, and then go to waypoints
		Vector3 position = default(Vector3);
		
		while (reachObject > 0) {
			//reset
			if (@object == null || !@object.gameObject.activeInHierarchy || danger)
				break;
			
			//stop searching for the player if he is in sight or too far away
			if (friendly && @object == LevelStatus.player.playerTransform &&
				(CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance) ||
				Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > playerLostDistance)) {
				break;
			} else {
				if (FindClosest() != null)
					target = FindClosest().transform;
				
				//in case an enemy appears
				if (CanSeeTarget(target, sightRange))
					break;
			}
			
			//first search for the player for the portion of intuitiveSearchTime, and then search for enemies for a while
			if (@object == target) {
				if (reachObject > reachPlayer)		//intuitively search for player
					position = target.root.position;
			} else
				position = LevelStatus.player.playerTransform.root.position;
			
			//look at target while it is visible
			SetHeadLookEffect(@object, 0, 0, 3);
			
			//bark while closely looking at enemy when it loses track of it
			if (@object == target && barkSound.Length != 0 && Time.time > barkTimer && !attack && !playing) {
				StartCoroutine(PlaySounds(barkSound[UnityEngine.Random.Range(0, barkSound.Length)], vol));
				barkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * barkInterval;
			}
			
			//run
			SetSpeed(animalMovement.runSpeed);
			FindPath(position);
			
			reachObject -= Time.deltaTime;
			yield return null;
		}
	}

	//instantly look towards specific transform, while still seeing the forward direction
	public void SetHeadLookEffect (Transform targetTransform, float aimed, float notAimed, float speed) {
		if (headLookControl == null)
			return;
		
		//can't move aim effect when character is dead on the ground
		if (cd.isDead && !cd.isRagdoll) {
			aimed = 0;
			notAimed = 0;
		}
			
		headLookControl.targetTransform = targetTransform;
		
		// Each segment eases toward its weight, aimed segments toward aimed and the rest toward
		// notAimed, at a rate of speed per second.
		for (var l = 0; l < headLookControl.segments.Length; l++)
			headLookControl.segments[l].effect = Mathf.Lerp(headLookControl.segments[l].effect, headLookControl.segments[l].useForAiming ? aimed : notAimed, Time.deltaTime * speed);
	}

	//just turn to face the player
	public void RotateTowards (Vector3 position) {
		//stand still while rotating, since we're using rotation code of inputFacingDirection
		SetSpeed(0);
		var direction = position - t.position;
		direction.y = 0;
		Debug.DrawRay (t.position, direction * direction.magnitude, Color.magenta);
		facingDirection = direction;
		
		//normalize if above -1 and 1 magnitude
		if (facingDirection.magnitude > 1)
			facingDirection = facingDirection.normalized;
	}

	//forward target direction
	public void MoveTowards (Vector3 position) {
		if (animalDamage.noRepeat || cd.isDead)									//don't move when damaged of dead
			return;
		
		var direction = position - t.position;
		direction.y = 0;
		Debug.DrawRay (t.position, direction * direction.magnitude, Color.green);
		facingDirection = direction;
		
		//normalize if above -1 and 1 magnitude
		if (facingDirection.magnitude > 1)
			facingDirection = facingDirection.normalized;
		
		//if not facing forward direction to some degrees, stay in place until it does
		if (animalMovement.minMovementSpeed > 0) {
			var forward = t.TransformDirection(Vector3.forward);
			var dot = Vector3.Dot(forward, direction.normalized);								//inverted is minus 1
			dot = Mathf.Clamp01(dot);
			// The speed cap is scaled by how far the animal faces the goal: at 90° or more it
			// drops to zero, so it turns in place before moving.
			cm.movement.maxForwardSpeed *= dot;
		}
		
		//check for input direction
		Vector3 targetDirection = Vector3.forward;
			
		//normalize, if magnitude is too big
		if (targetDirection.magnitude > 1)
			targetDirection = targetDirection.normalized;
		
		//stand when unequal to target
		if (cm.movement.maxForwardSpeed < animalMovement.minMovementSpeed) {
			cm.inputMoveDirection = Vector3.zero;
		} else {
			cm.inputMoveDirection = t.TransformDirection(targetDirection);
		}
	}

	//backward target direction
	public void MoveBackwards (Vector3 position) {
		if (animalDamage.noRepeat || cd.isDead)						//don't move when damaged of dead
			return;
		
		var direction = position - t.position;
		direction.y = 0;

		//check for input direction
		Vector3 targetDirection = -Vector3.forward;
			
		//normalize, if magnitude is too big
		if (targetDirection.magnitude > 1)
			targetDirection = targetDirection.normalized;
		
		// Always moves straight back along the body's axis; the position only matters through the
		// facing that is set elsewhere.
		cm.inputMoveDirection = t.TransformDirection(targetDirection);
	}

	public void UpdateFacingDirection () {
		if (!cm.canControl || animalDamage.noRepeat || cd.isDead)
			return;
		
		//no direction to face, don't continue
		if (facingDirection.sqrMagnitude <= 0.01f) {
			return;
		} else {
			//default slower rotation speed
			var rotateSpeed = animalMovement.maxRotationSpeed;
			
			if (!cm.grounded)
				rotateSpeed *= cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration;
			
			//rotate our transform relative to up reference
			var tempFacingDir = ConstantSlerp(t.forward, facingDirection, rotateSpeed * Time.deltaTime);
			tempFacingDir = ProjectOntoPlane(tempFacingDir, t.up);
			t.rotation = Quaternion.LookRotation(tempFacingDir, t.up);
		}
	}

	public Vector3 ProjectOntoPlane (Vector3 v, Vector3 normal) {
		return v - Vector3.Project(v, normal);
	}

	public Vector3 ConstantSlerp (Vector3 from, Vector3 to, float angle) {
		// Turns by at most angle degrees per call; the Min keeps it from overshooting when the
		// remaining angle is smaller, and the division by a zero angle still gives a finite value.
		float value = Mathf.Min(1.0f, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, value);
	}

	//given the direction the AI is currently facing, pick the currentway point closest to both way points and direction of player
	public AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint) {
		var targetDirection = !danger && dangerEnemy != null ?						// if not in danger but an enemy was seen, escape from the last seen
								t.position - dangerEnemy.position : 				// direction of the enemy; otherwise keep going forward
								t.TransformDirection(Vector3.forward);
		var nextWaypoint = currentWaypoint;
		
		var forwardDist = 1000000.0f;		//used in panic waypoint selection
		var leastDot = -10.0f;
		
		// On normal patrol only connected waypoints are considered; under danger, or after an
		// enemy was seen, every waypoint in the level is checked.
		for (var i = 0; i < (!danger && dangerEnemy == null ? currentWaypoint.connected.Count : LevelStatus.waypoints.Count); i++) {	//picks the next best waypoint
			AutoWayPoint wp = !danger && dangerEnemy == null ? currentWaypoint.connected[i] : LevelStatus.waypoints[i];
			
			if (wp == null)
				continue;
			
			var wpPos = wp.transform.position;
			// While fleeing, underwater waypoints are skipped; this reads
			// LevelStatus.underwaterScript, so that object has to exist when danger is set.
			if (wp != currentWaypoint && (!danger || wpPos.y > LevelStatus.underwaterScript.waterLevel)) {
				// In danger with no remembered enemy, it takes the nearest waypoint; otherwise it
				// takes the one best aligned with the escape or forward direction.
				if (danger && dangerEnemy == null) {						//retreat
					var distance = Vector3.Distance(wpPos, t.position);
					
					if (distance < forwardDist) {
						forwardDist = distance;
						nextWaypoint = wp;
					}
				} else {
					var goalVector = Vector3.Normalize(wpPos - t.position);
					var dot = Vector3.Dot(goalVector, targetDirection);

					if (dot > leastDot) {
						leastDot = dot;
						nextWaypoint = wp;
					}
				}
			}
		}
		
		return nextWaypoint;
	}

	//find closest enemy using the distance and angle to the agent
	public GameObject FindClosest () {
		// Hostile animals target the player and objects tagged Friend; friendly ones target
		// objects tagged Enemy. Only candidates in sight can win.
		var targets = new List<GameObject>();												//setup list
		
		//select targets
		if (!friendly) {																	//add enemies; ignore customers
			if (LevelStatus.player != null)													//add player only if found
				targets.Add(LevelStatus.player.playerObject);
			
			var findFriendTargets = GameObject.FindGameObjectsWithTag("Friend");
			for (var i = 0; i < findFriendTargets.Length; i++)
				targets.Add(findFriendTargets[i]);
		} else {																			//add friends
			var findEnemyTargets = GameObject.FindGameObjectsWithTag("Enemy");
			for (var p = 0; p < findEnemyTargets.Length; p++)
				targets.Add(findEnemyTargets[p]);
		}
		
		//find closest
		GameObject nearest = null;
		float minDist = Mathf.Infinity;
		var tPos = t.position;
		
		for (var j = 0; j < targets.Count; j++) {
			//get distance for each enemy
			Vector3 difference = targets[j].transform.position - tPos;
			
			float prc = difference.sqrMagnitude;										//faster way to check for distance
			if (prc < minDist && CanSeeTarget(targets[j].transform, sightRange)) {
				nearest = targets[j];
				minDist = prc;
			}
		}
		
		return nearest;																		//send prefab selection back
	}

	//play footsteps
	public IEnumerator PlayStepSounds () {
		//always care to check for controller
		if (controller == null)
			yield return null;													//wait until next frame starts
		
		while (true) {
			if (controller.isGrounded && velocityMagnitude > 0.3f) {		//play sound if moving
				GetComponent<AudioSource>().clip = cm.movement.maxForwardSpeed > animalMovement.walkSpeed ? runSounds[UnityEngine.Random.Range(0, runSounds.Length)]
																				: walkSounds[UnityEngine.Random.Range(0, walkSounds.Length)];
				GetComponent<AudioSource>().volume = vol * 0.5f;
				GetComponent<AudioSource>().Play();
				
				//play footsteps only when moving
				float randomStart = UnityEngine.Random.Range(0f, GetComponent<AudioSource>().clip.length * 0.5f);
				GetComponent<AudioSource>().time = randomStart;
				
				yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length - randomStart);	//play everytime with different timings
			} else
				yield return null;
		}
	}

	public IEnumerator PlaySounds (AudioClip sound, float soundVolume) {
		if (sound == null || cd.isDead)
			yield break;
		
		// playing keeps barks, growls and panic sounds from overlapping for the length of the
		// clip.
		playing = true;
		GetComponent<AudioSource>().PlayOneShot(sound, soundVolume);
		
		yield return new WaitForSeconds(sound.length);
		
		playing = false;
	}

	//find ground when character is falling
	public Vector3 GridProjection (Vector3 target, float gridProjectionDist) {
		RaycastHit hit;
		Vector3 raycastPosition;
		if (Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value)) {
			//show ray
			Debug.DrawRay (target, -Vector3.up * hit.distance, Color.cyan);
			
			//use that hit normal now
			raycastPosition = hit.point;
		}
		else
			raycastPosition = target;
		
		return raycastPosition;
	}

	public IEnumerator PlayDamageAnim (DamageInfo damageInfo) {
		if (cd == null ||
			(cd.hitPoints > 0 ? attack || animalDamage.noRepeat || (animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length == 0)
							  : animalDamage.deathFront.Length == 0))
			yield break;
		
		// Uses the heavy set when the hit is heavy and heavy clips exist, or when only heavy clips
		// exist.
		bool heavy = damageInfo.heavyDamage && animalDamage.impactHeavyFront.Length != 0 ||
								animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length != 0;
		
		//can't damage again when playing impact animation
		animalDamage.noRepeat = true;
		
		//disable attacking
		busy = true;

		//stop playing
		StopIdle();
		
		//retrieve states
		var recoilForce = -damageInfo.direction;
		recoilForce.y = 0;
		recoilForce = recoilForce.normalized;

		//stop here and displace the character back
		controller.Move(controller.velocity * Time.deltaTime - recoilForce * animalDamage.impactForce);
						
		//get recoil direction based on transform relative to character
		recoilForce = t.InverseTransformDirection(recoilForce);
		
		//stop AI and animation from taking control
		if (cd.hitPoints <= 0 || animalDamage.stopOnImpact)						//don't stop damage animation when dead
			cm.canControl = false;

		//if dead, swap tag from Enemy to Flesh to avoid other characters from shooting and/or bleeding further
		if (cd.isDead)
			lookFrom.tag = "Flesh";
		
		//hit mostly from the front or back
		if (Mathf.Abs(recoilForce.z) >= Mathf.Abs(recoilForce.x)) {
			//forward
			if (recoilForce.z > 0) {
				if (a == null)
					avatar.SetFloat("damage", 0);
				
				animalDamage.damageAnimation = cd.hitPoints > 0 ? !heavy ? animalDamage.impactFront[UnityEngine.Random.Range(0, animalDamage.impactFront.Length)] :
											   animalDamage.impactHeavyFront[UnityEngine.Random.Range(0, animalDamage.impactHeavyFront.Length)] :
											   animalDamage.deathFront.Length != 0 ? animalDamage.deathFront[UnityEngine.Random.Range(0, animalDamage.deathFront.Length)] : null;
			//backwards
			} else {
				if (a == null)
					avatar.SetFloat("damage", 1);
				
				animalDamage.damageAnimation = cd.hitPoints > 0 ? !heavy ? animalDamage.impactBack[UnityEngine.Random.Range(0, animalDamage.impactBack.Length)] :
											   animalDamage.impactHeavyBack[UnityEngine.Random.Range(0, animalDamage.impactHeavyBack.Length)] :
											   animalDamage.deathFront.Length != 0 ? animalDamage.deathBack[UnityEngine.Random.Range(0, animalDamage.deathBack.Length)] : null;
			}
		//hit from side to side
		} else {
			//left
			if (recoilForce.x < 0) {
				if (a == null)
					avatar.SetFloat("damage", 2);
				
				animalDamage.damageAnimation = cd.hitPoints > 0 ? !heavy ? animalDamage.impactLeft[UnityEngine.Random.Range(0, animalDamage.impactLeft.Length)] :
											   animalDamage.impactHeavyLeft[UnityEngine.Random.Range(0, animalDamage.impactHeavyLeft.Length)] :
											   animalDamage.deathFront.Length != 0 ? animalDamage.deathLeft[UnityEngine.Random.Range(0, animalDamage.deathLeft.Length)] : null;
			//right
			} else {
				if (a == null)
					avatar.SetFloat("damage", 3);
				
				animalDamage.damageAnimation = cd.hitPoints > 0 ? !heavy ? animalDamage.impactRight[UnityEngine.Random.Range(0, animalDamage.impactRight.Length)] :
											   animalDamage.impactHeavyRight[UnityEngine.Random.Range(0, animalDamage.impactHeavyRight.Length)] :
											   animalDamage.deathFront.Length != 0 ? animalDamage.deathRight[UnityEngine.Random.Range(0, animalDamage.deathRight.Length)] : null;
			}
		}

		// A dead animal is kept until the whole death clip has played.
		cd.deathTime = cd.hitPoints <= 0 ? animalDamage.damageAnimation.length : 0;		//this variable is used in ApplyDamage in CharacterDamage; wait till death animation is over until destroying it
		
		if (a != null) {
			//cross fade taking in consideration last played locomotion (walk or run) time so when it comes back it keeps playing forward
			AnimationState animationState = a[animalDamage.damageAnimation.name];
			animationState.time = 0;
			animationState.wrapMode = WrapMode.ClampForever;
			a.CrossFade(animalDamage.damageAnimation.name, 0.1f);
		} else {
			if (cd.hitPoints <= 0)
				avatar.SetBool("death", true);
			else
				avatar.SetTrigger(!heavy ? "medDamageTrigger" : "heavyDamageTrigger");
		}
		
		// Busy and noRepeat stay set for the whole clip, which blocks new attacks, movement and
		// further damage animations; when the animal dies they stay set until IsDead clears them.
		yield return new WaitForSeconds(animalDamage.damageAnimation.length);
		
		//player only doesn't come back up when dead
		if (cd.hitPoints > 0) {
			//stop damage animation to go back to normal Locomotion
			if (a != null) {
				//keep yelling animation for legs only otherwise go back to locomotion animation
				if (animalNoLocomotion.hasNoLocomotion)
					a.Stop(animalDamage.damageAnimation.name);
				else if (grounded)
					a.CrossFade(locomotionAnim, 0.1f);
			}
			
			//regain control back
			if (animalDamage.stopOnImpact)
				cm.canControl = true;
			
			//attack again
			busy = false;

			animalDamage.noRepeat = false;
		}
	}

	public void IsDead () {
		currentWaypoint = transform.position;
		playerDetected = false;
		busy = false;
		attack = false;
		danger = false;
		playing = false;
		animalDamage.noRepeat = false;
		
		//go back to original tag unless it is flesh and has noLOcomotion
		if (lookFrom.CompareTag("Flesh"))
			lookFrom.tag = lookFromTag;
		
		//set grounded back so it starts playing falling animation again
		if (animalJumping.doJumping)
			grounded = false;
		
		StopIdle();
		
		//follow locomotion again
		if (cm != null)
			cm.canControl = true;
		
		if (a != null) {
			if (attackAnimation != null)
				a.Stop(attackAnimation.name);									//stop attack anim
		//reset variables that might have been used
			if (animalDamage.damageAnimation != null)
				a.Stop(animalDamage.damageAnimation.name);						//stop damage anim
			if (a != null && !animalNoLocomotion.hasNoLocomotion)
				a.Play(locomotionAnim);
		} else if (avatar != null) {
			avatar.SetBool("jump", false);
			avatar.SetBool("death", false);
		}
	}
}
