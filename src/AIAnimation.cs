/*
 * Drives the animation and steering input of an AI character using either a legacy Animation
 * component or, when none is found, a Mecanim Animator; every animation step branches on whether
 * `a` is null. Start caches sibling components and prepares clips: wrap modes, layers, and
 * spine-masked per-weapon copies. Update runs once per frame in a fixed order: turn toward
 * facingDirection, the jump and fall state machine, idle scheduling, left-hand IK weight,
 * stand/walk/run selection in no-locomotion mode, then Animator parameters. SetSpeed,
 * RotateTowards, MoveTowards, MoveBackwards and the Reloading and PlayDamageAnim coroutines are
 * public entry points that write the shared facingDirection and CharacterMotor input along with
 * the busy, waiting and noRepeat flags. IsDead, also run from OnEnable, clears those flags.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Animation")]
public class AIAnimation : MonoBehaviour
{
	   /// <summary>
	   /// When false, Start sets the damage component's weaponIndex to -1 and skips the per-weapon
	   /// clip setup, and Update does not write the Animator fire and backwards parameters.
	   /// </summary>
	   public bool hasWeapon = true;
	
	   public AIMovement aiMovement = new AIMovement();
	
	   /// <summary>
	   /// With hasNoLocomotion set, this class picks stand, walk and run clips and broadcasts
	   /// footsteps itself; otherwise Start enables a LegAnimator to drive the legs.
	   /// </summary>
	   public AINoLocomotion aiNoLocomotion = new AINoLocomotion();
	
	   /// <summary>
	   /// Used as the mixing transform for the aiming, shoot and reload copies, so those clips
	   /// affect only this bone and its children.
	   /// </summary>
	   public Transform spine;
	
	   /// <summary>
	   /// One entry per weapon; it is indexed by the AIWeapons index only when both arrays have the
	   /// same length, and entry 0 is used otherwise.
	   /// </summary>
	   public AIAnims[] aiAnims = new AIAnims[1];
	
	   public bool useCrouchLayer;
	
	   public float crouchedControllerHeight = 0.9f;
	
	   public float crouchedLookFromY = 0.8f;
	
	   /// <summary>
	   /// Holds the directional impact and death clip sets plus the noRepeat flag, which blocks a
	   /// second damage animation and all steering while one is playing.
	   /// </summary>
	   public AIDamage aiDamage = new AIDamage();
	
	   public AIJumping aiJumping = new AIJumping();
	
	   public AIIdle aiIdle = new AIIdle();
	
	   public AILeftHand aiLeftHand = new AILeftHand();
	
	   [HideInInspector]
	   public Animation a;
	
	   [HideInInspector]
	   public Animator avatar;
	
	   [HideInInspector]
	   public CharacterDamage cd;
	
	   [HideInInspector]
	   public CharacterController controller;
	
	   [HideInInspector]
	   public int weaponIndex;
	
	   /// <summary>
	   /// Controller height captured in Start, before any crouch change.
	   /// </summary>
	   [HideInInspector]
	   public float currControllerHeight;
	
	   [HideInInspector]
	   public Vector3 facingDirection;
	
	   [HideInInspector]
	   public bool aim;
	
	   [HideInInspector]
	   public bool busy;
	
	   [HideInInspector]
	   public bool waiting;
	
	   [HideInInspector]
	   public bool stopWaiting;
	
	   [HideInInspector]
	   public bool crouch;
	
	   private Transform t;
	
	   private CharacterMotor cm;
	
	   private AIWeapons aiWeapons;
	
	   private LegAnimator la;
	
	   private ArmIK armIK;
	
	   private Vector3 localVelocity;
	
	   private float velocityMagnitude;
	
	   private float speedDampTime = 0.2f;
	
	   private float random;
	
	   private float crouchValue;
	
	   private bool grounded = true;
	
	   private float vol;
	
	   public virtual void Start()
	   {
		      t = transform;
		      a = GetComponent<Animation>();
		      avatar = GetComponent<Animator>();
		      controller = GetComponent<CharacterController>();
		      cm = GetComponent<CharacterMotor>();
		      cd = GetComponent<CharacterDamage>();
		      aiWeapons = GetComponent<AIWeapons>();
		      armIK = GetComponent<ArmIK>();
		      // In no-locomotion mode the footprint script is pointed at the configured foot
		      // transforms, because these feet are the ones passed with the FootPrint broadcasts
		      // below.
		      if (aiNoLocomotion.hasNoLocomotion && cd.footprintsScript != null)
		      {
			         cd.footprintsScript.leftFoot = aiNoLocomotion.leftFoot;
			         cd.footprintsScript.rightFoot = aiNoLocomotion.rightFoot;
			         cd.footprintsScript.alternative = false;
		      }
		      // Example: 3 anim sets and 3 weapons gives the current AIWeapons index, while 1 anim
		      // set and 3 weapons falls back to 0.
		      weaponIndex = Extensions.get_length(aiAnims) != Extensions.get_length(aiWeapons.weapons) ? 0 : aiWeapons.weaponIndex;
		      if (!hasWeapon)
		      {
			         cd.weaponIndex = -1;
		      }
		      currControllerHeight = controller.height;
		      vol = GetComponent<AudioSource>().volume;
		      // A directional set counts only if its back, left and right arrays are all filled;
		      // emptying the front array turns the whole set off, because later code tests only
		      // the front length. Example: impactLeft is empty, so impactFront becomes empty and
		      // light impacts never play.
		      if (Extensions.get_length(aiDamage.impactBack) == 0 || Extensions.get_length(aiDamage.impactLeft) == 0 || Extensions.get_length(aiDamage.impactRight) == 0)
		      {
			         aiDamage.impactFront = new AnimationClip[0];
		      }
		      if (Extensions.get_length(aiDamage.impactHeavyBack) == 0 || Extensions.get_length(aiDamage.impactHeavyLeft) == 0 || Extensions.get_length(aiDamage.impactHeavyRight) == 0)
		      {
			         aiDamage.impactHeavyFront = new AnimationClip[0];
		      }
		      if (Extensions.get_length(aiDamage.deathBack) == 0 || Extensions.get_length(aiDamage.deathLeft) == 0 || Extensions.get_length(aiDamage.deathRight) == 0)
		      {
			         aiDamage.deathFront = new AnimationClip[0];
		      }
		      int i = 0;
		      if (a != null)
		      {
			         // The damage clips are looked up by name, so they must already be in the
			         // Animation component; SetupAnimations only changes their wrap mode and
			         // layer.
			         if (Extensions.get_length(aiDamage.impactFront) != 0)
			         {
				            SetupAnimations(aiDamage.impactFront, false);
				            SetupAnimations(aiDamage.impactBack, false);
				            SetupAnimations(aiDamage.impactLeft, false);
				            SetupAnimations(aiDamage.impactRight, false);
			         }
			         if (Extensions.get_length(aiDamage.impactHeavyFront) != 0)
			         {
				            SetupAnimations(aiDamage.impactHeavyFront, false);
				            SetupAnimations(aiDamage.impactHeavyBack, false);
				            SetupAnimations(aiDamage.impactHeavyLeft, false);
				            SetupAnimations(aiDamage.impactHeavyRight, false);
			         }
			         if (Extensions.get_length(aiDamage.deathFront) != 0)
			         {
				            SetupAnimations(aiDamage.deathFront, false);
				            SetupAnimations(aiDamage.deathBack, false);
				            SetupAnimations(aiDamage.deathLeft, false);
				            SetupAnimations(aiDamage.deathRight, false);
			         }
			         if (a != null && hasWeapon)
			         {
				            // Only the current weapon's clips are added, under names such as
				            // "aiming0", "shoot0" and "reload0" for weapon 0; layers 2, 3 and 4
				            // make shoot override aiming and reload override both.
				            i = 0;
				            while (i < Extensions.get_length(aiAnims))
				            {
					               if (i == weaponIndex)
					               {
						                  SetupAnimation(aiAnims[i].aimingAnim, RuntimeServices.op_Addition("aiming", i), 2, spine);
						                  SetupAnimation(aiAnims[i].shootAnim, RuntimeServices.op_Addition("shoot", i), 3, spine);
						                  SetupAnimation(aiAnims[i].reloadAnim, RuntimeServices.op_Addition("reload", i), 4, spine);
					               }
					               i += 1;
				            }
			         }
		      }
		      if (aiJumping.jumpingAnimation != null)
		      {
			         if (a != null)
			         {
				            // ClampForever holds the last jump frame while airborne until the
				            // landing code replaces it.
				            a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				            if (aiNoLocomotion.hasNoLocomotion)
				            {
					               a[aiJumping.jumpingAnimation.name].layer = 1;
				            }
			         }
			         aiJumping.doJumping = true;
			         // Starting ungrounded makes the first frame on the ground go through the
			         // landing branch, which syncs the flag.
			         grounded = false;
		      }
		      if (Extensions.get_length(aiIdle.idleAnimations) != 0)
		      {
			         if (a != null)
			         {
				            i = 0;
				            while (i < Extensions.get_length(aiIdle.idleAnimations))
				            {
					               if (aiIdle.idleAnimations[i] != null)
					               {
						                  // With a spine set, each idle clip is copied as
						                  // "idleAnimationN" masked to that spine, so the legs
						                  // keep their locomotion; otherwise the original clip
						                  // plays on its own.
						                  if (aiIdle.idleAnimSpine != null)
						                  {
							                     SetupAnimation(aiIdle.idleAnimations[i], RuntimeServices.op_Addition("idleAnimation", i), 2, aiIdle.idleAnimSpine);
						                  }
						                  else
						                  {
							                     if (aiNoLocomotion.hasNoLocomotion)
							                     {
								                        a[aiIdle.idleAnimations[i].name].layer = 1;
							                     }
						                  }
					               }
					               i += 1;
				            }
			         }
			         aiIdle.doWaiting = true;
		      }
		      if (a != null)
		      {
			         // Nothing plays until this class chooses a clip.
			         a.playAutomatically = false;
			         if (aiNoLocomotion.hasNoLocomotion)
			         {
				            i = 0;
				            // In no-locomotion mode the current weapon's stand, walk and run clips
				            // loop, because Update keeps cross-fading between them.
				            while (i < Extensions.get_length(aiAnims))
				            {
					               if (i == weaponIndex)
					               {
						                  if (aiAnims[i].noLocomotionStand != null)
						                  {
							                     a[aiAnims[i].noLocomotionStand.name].wrapMode = WrapMode.Loop;
						                  }
						                  if (aiAnims[i].noLocomotionWalk != null)
						                  {
							                     a[aiAnims[i].noLocomotionWalk.name].wrapMode = WrapMode.Loop;
						                  }
						                  if (aiAnims[i].noLocomotionRun != null)
						                  {
							                     a[aiAnims[i].noLocomotionRun.name].wrapMode = WrapMode.Loop;
						                  }
					               }
					               i += 1;
				            }
			         }
			         else
			         {
				            // LegAnimator handles the legs here; startAutomatically is enabled so
				            // it runs without further calls.
				            la = GetComponent<LegAnimator>();
				            la.startAutomatically = true;
			         }
		      }
	   }
	
	   /// <summary>
	   /// Adds a copy of the clip under newName, optionally masked to animSpine, looped on the
	   /// given layer; a null clip is skipped, so a missing weapon clip leaves no state under that
	   /// name.
	   /// </summary>
	   public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
	   {
		      if (animationClip != null)
		      {
			         a.AddClip(animationClip, newName);
			         if (animSpine != null)
			         {
				            a[newName].AddMixingTransform(animSpine);
			         }
			         a[newName].wrapMode = WrapMode.Loop;
			         a[newName].layer = animLayer;
		      }
	   }
	
	   /// <summary>
	   /// Prepares clips already in the Animation component: ClampForever holds the final pose, and
	   /// in no-locomotion mode layer 100 puts them above every locomotion layer. The array and its
	   /// entries must not be null.
	   /// </summary>
	   public virtual void SetupAnimations(AnimationClip[] damageAnimations, bool additive)
	   {
		      AnimationClip clip;
		      int i = 0;
		      AnimationClip[] array = damageAnimations;
		      int length = array.Length;
		      while (i < length)
		      {
			         clip = array[i];
			         a[clip.name].wrapMode = WrapMode.ClampForever;
			         if (additive)
			         {
				            a[clip.name].blendMode = AnimationBlendMode.Additive;
			         }
			         if (aiNoLocomotion.hasNoLocomotion)
			         {
				            a[clip.name].layer = 100;
			         }
			         i += 1;
		      }
	   }
	
	   /// <summary>
	   /// On first activation this runs before Start, while cm, a and avatar are still unset, so
	   /// IsDead's null checks skip the component work; on later re-enables it fully resets the
	   /// character.
	   /// </summary>
	   public virtual void OnEnable()
	   {
		      IsDead();
	   }
	
	   public virtual void Update()
	   {
		      UpdateFacingDirection();
		      // Speed used by the idle cancel test and by the stand/walk/run choice.
		      velocityMagnitude = controller.velocity.magnitude;
		      //Jump
		      if (aiJumping.doJumping)
		      {
			         if (cm.inputJump)
			         {
				            // Consuming the input makes one request trigger exactly one jump.
				            cm.inputJump = false;
				            grounded = false;
				            aiJumping.jump = true;
				            // The takeoff height is the reference for fall damage on landing.
				            aiJumping.startingHeight = t.position.y;
				            if (a != null)
				            {
					               a.CrossFade(aiJumping.jumpingAnimation.name, 0.1f);
					               a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
					               a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				            }
				            else
				            {
					               avatar.SetBool("jump", true);
				            }
			         }
			         else
			         {
				            // Walking off an edge records the height but does not play the jump
				            // clip; that waits until the fall lasts longer than fallTimeThreshold.
				            if (grounded && !cm.grounded)
				            {
					               aiJumping.startingHeight = t.position.y;
					               grounded = false;
				            }
				            else
				            {
					               if (!grounded && cm.grounded)
					               {
						                  // Only landings after a fall longer than the threshold
						                  // play the sound or deal damage. Example: startingHeight
						                  // 10 and landing at 2 gives a drop of 8, which deals 150
						                  // if deadHeight is 6, or 50 if only injuredHeight 4 is
						                  // reached.
						                  if (aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
						                  {
							                     if (aiJumping.landingSound != null && !cd.inWater && !cd.underWater)
							                     {
								                        GetComponent<AudioSource>().PlayOneShot(aiJumping.landingSound, vol);
							                     }
							                     if (aiJumping.fallingDamage && !cd.underWater)
							                     {
								                        if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.deadHeight)
								                        {
									                           BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Fall, false));
								                        }
								                        else
								                        {
									                           if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.injuredHeight)
									                           {
										                              BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, DamageType.Fall, false));
									                           }
								                        }
							                     }
						                  }
						                  // After a real jump or a long fall the pose returns to
						                  // locomotion; a short drop keeps the current clip.
						                  if (aiJumping.jump || !aiJumping.jump && aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
						                  {
							                     if (a != null)
							                     {
								                        if (!aiNoLocomotion.hasNoLocomotion)
								                        {
									                           a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.1f);
								                        }
								                        else
								                        {
									                           a.Stop(aiJumping.jumpingAnimation.name);
								                        }
							                     }
							                     else
							                     {
								                        avatar.SetBool("jump", false);
							                     }
						                  }
						                  // Resetting here means each airborne phase measures its
						                  // fall time from zero.
						                  aiJumping.fallingTimer = 0;
						                  aiJumping.jump = false;
						                  grounded = true;
					               }
					               else
					               {
						                  // The timer grows only until it reaches the threshold;
						                  // crossing it without a jump starts the jump clip as a
						                  // falling pose.
						                  if (!grounded && aiJumping.fallingTimer < aiJumping.fallTimeThreshold)
						                  {
							                     aiJumping.fallingTimer = aiJumping.fallingTimer + Time.deltaTime;
							                     if (aiJumping.fallingTimer >= aiJumping.fallTimeThreshold && !aiJumping.jump)
							                     {
								                        if (a != null)
								                        {
									                           a.CrossFade(aiJumping.jumpingAnimation.name, 0.2f);
									                           a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
									                           a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
								                        }
								                        else
								                        {
									                           avatar.SetBool("jump", true);
								                        }
							                     }
						                  }
						                  else
						                  {
							                     // Once the timer is past the threshold, the
							                     // reference height follows the highest point
							                     // reached, so a jump measures the drop from its peak
							                     // rather than from takeoff.
							                     if (!grounded && t.position.y > aiJumping.startingHeight)
							                     {
								                        aiJumping.startingHeight = t.position.y;
							                     }
						                  }
					               }
				            }
			         }
		      }
		      if (aiIdle.doWaiting)
		      {
			         // Any movement, being airborne, stopWaiting or crouching resets idleTimer
			         // through StopIdle every frame, so idle needs idleTimeThreshold seconds of
			         // unbroken stillness. Example: a threshold of 5 means 5 still seconds.
			         if (velocityMagnitude > 0.01f || !grounded || stopWaiting || crouch)
			         {
				            StopIdle();
			         }
			         // A new idle clip is chosen when the threshold passes while not waiting, or
			         // when the current idle clip has finished: by state time on legacy, or by
			         // idleLengthTimer on the Animator.
			         if (!waiting && Time.time > aiIdle.idleTimer + aiIdle.idleTimeThreshold || waiting && (a != null ? a[aiIdle.waitingAnimation.name].time >= aiIdle.waitingAnimation.length : Time.time >= aiIdle.idleLengthTimer))
			         {
				            // The upper bound of the integer Random.Range is exclusive, so n is a
				            // valid index; the same n selects the sound, so idleSounds must be at
				            // least as long as idleAnimations when not empty.
				            int n = Random.Range(0, Extensions.get_length(aiIdle.idleAnimations));
				            random = n;
				            if (a != null && aiIdle.idleAnimSpine != null)
				            {
					               // Uses the spine-masked copy made in Start rather than the
					               // original clip.
					               aiIdle.waitingAnimation = a[RuntimeServices.op_Addition("idleAnimation", n)].clip;
				            }
				            else
				            {
					               aiIdle.waitingAnimation = aiIdle.idleAnimations[n];
				            }
				            if (a != null)
				            {
					               // Rewinding is needed because ClampForever would otherwise
					               // leave a replayed clip stuck on its last frame.
					               a[aiIdle.waitingAnimation.name].time = 0;
					               a[aiIdle.waitingAnimation.name].wrapMode = WrapMode.ClampForever;
					               a.CrossFade(aiIdle.waitingAnimation.name, 0.3f);
				            }
				            else
				            {
					               aiIdle.idleLengthTimer = Time.time + aiIdle.waitingAnimation.length;
					               avatar.SetBool("idle", true);
				            }
				            if (Extensions.get_length(aiIdle.idleSounds) != 0 && aiIdle.idleSounds[n] != null)
				            {
					               GetComponent<AudioSource>().clip = aiIdle.idleSounds[n];
					               GetComponent<AudioSource>().volume = vol;
					               GetComponent<AudioSource>().Play();
				            }
				            else
				            {
					               GetComponent<AudioSource>().Stop();
				            }
				            waiting = true;
			         }
		      }
		      //hand IK
		      if (armIK != null && armIK.arms[0].aimWeapon != null)
		      {
			         // With alwaysSnapHandToWeapon the hand follows the weapon whenever not busy;
			         // otherwise only while aiming.
			         if (!aiLeftHand.alwaysSnapHandToWeapon ? aim : !busy)
			         {
				            // When airborne, IK needs includingJump; when grounded it needs not
				            // waiting, unless includingIdle allows it during idle too.
				            if ((!grounded ? aiLeftHand.includingJump : !waiting) || aiLeftHand.includingIdle && waiting)
				            {
					               armIK.arms[0].adjustment = 1;
				            }
				            else
				            {
					               if (armIK != null)
					               {
						                  armIK.arms[0].adjustment = 0;
					               }
				            }
			         }
			         else
			         {
				            if (armIK != null)
				            {
					               armIK.arms[0].adjustment = 0;
				            }
			         }
		      }
		      else
		      {
			         if (armIK != null)
			         {
				            armIK.arms[0].adjustment = 0;
			         }
		      }
		      // Stand at speed 0.3 or less; walk if the motor's max forward speed is at most
		      // walkSpeed; run otherwise.
		      if (aiNoLocomotion.hasNoLocomotion)
		      {
			         localVelocity = t.InverseTransformDirection(controller.velocity);
			         //no waling or running
			         if (velocityMagnitude <= 0.3f)
			         {
				            if (a != null)
				            {
					               a.CrossFade(aiAnims[weaponIndex].noLocomotionStand.name, 0.3f);
				            }
				            else
				            {
					               avatar.speed = 1;
					               avatar.SetFloat("speed", 0);
				            }
			         }
			         else
			         {
				            //walking
				            if (cm.movement.maxForwardSpeed <= aiMovement.walkSpeed)
				            {
					               if (a != null)
					               {
						                  a.CrossFade(aiAnims[weaponIndex].noLocomotionWalk.name, 0.3f);
						                  // Example: walkSpeed 2 and speed 3 gives 1.5; speed 0.5
						                  // gives 0.25, which clamps to 0.5; the result is scaled
						                  // by speedMultiplier and turns negative when moving
						                  // backward, which plays the clip reversed.
						                  a[aiAnims[weaponIndex].noLocomotionWalk.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
					               }
					               else
					               {
						                  avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2);
						                  // The Animator "speed" parameter uses 0, 0.5 and 1 for
						                  // stand, walk and run, while avatar.speed scales
						                  // playback.
						                  avatar.SetFloat("speed", 0.5f);
					               }
					               if (grounded && Time.time > aiNoLocomotion.footstepTimer)
					               {
						                  // swapFoot alternates the feet; if the left foot is
						                  // missing the right one is used each time.
						                  if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
						                  {
							                     BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
							                     aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
						                  }
						                  else
						                  {
							                     if (aiNoLocomotion.rightFoot != null)
							                     {
								                        BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
								                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
							                     }
						                  }
						                  BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
						                  if (a != null)
						                  {
							                     // The next step comes after half a clip cycle at the
							                     // current speed, which gives two steps per cycle.
							                     // Example: a 1.2 s clip at speed 1.5 lasts 0.8 s, so
							                     // steps come 0.4 s apart.
							                     aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionWalk.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionWalk.name].speed);
						                  }
						                  else
						                  {
							                     aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[weaponIndex].noLocomotionWalk.length / Mathf.Abs(avatar.speed);
						                  }
					               }
				            }
				            else
				            {
					               //running
					               if (cm.movement.maxForwardSpeed > aiMovement.walkSpeed)
					               {
						                  if (a != null)
						                  {
							                     a.CrossFade(aiAnims[weaponIndex].noLocomotionRun.name, 0.3f);
							                     a[aiAnims[weaponIndex].noLocomotionRun.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
						                  }
						                  else
						                  {
							                     avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2);
							                     avatar.SetFloat("speed", 1);
						                  }
						                  if (grounded && Time.time > aiNoLocomotion.footstepTimer)
						                  {
							                     if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
							                     {
								                        BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
								                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
							                     }
							                     else
							                     {
								                        if (aiNoLocomotion.rightFoot != null)
								                        {
									                           BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
									                           aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
								                        }
							                     }
							                     BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
							                     if (a != null)
							                     {
								                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionRun.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionRun.name].speed);
							                     }
							                     else
							                     {
								                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[weaponIndex].noLocomotionRun.length / Mathf.Abs(avatar.speed);
							                     }
						                  }
					               }
				            }
			         }
		      }
		      if (a == null)
		      {
			         if (hasWeapon)
			         {
				            if (aiNoLocomotion.hasNoLocomotion)
				            {
					               // localVelocity is refreshed only in no-locomotion mode, which
					               // is why this is set only there.
					               avatar.SetFloat("backwards", localVelocity.z >= 0 ? 0 : 1);
				            }
				            // 0 when not aiming, 1 when aiming and the current universal weapon is
				            // shooting, 0.5 when aiming otherwise.
				            avatar.SetFloat("fire", !aim ? 0 : aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot ? 1 : 0.5f);
			         }
			         avatar.SetFloat("waiting", random, speedDampTime, Time.deltaTime);
			         if (useCrouchLayer)
			         {
				            // Eases the crouch layer weight toward 1 or 0 at a per-frame step of
				            // 20 × deltaTime instead of snapping.
				            crouchValue = Mathf.SmoothStep(crouchValue, !crouch ? 0 : 1, 20 * Time.deltaTime);
				            avatar.SetLayerWeight(1, crouchValue);
			         }
		      }
	   }
	
	   public virtual void UpdateFacingDirection()
	   {
		      // No turning while the motor has no control, during a damage animation, or when
		      // dead.
		      if (!cm.canControl || aiDamage.noRepeat || cd.isDead)
		      {
			         return;
		      }
		      if (facingDirection.sqrMagnitude > 0.01f)
		      {
			         // In the air the turn rate shrinks by the air/ground acceleration ratio.
			         // Example: 270 deg/s with air 3 and ground 30 gives 27 deg/s.
			         float num = !cm.grounded ? aiMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration : aiMovement.maxRotationSpeed;
			         Vector3 vector = ConstantSlerp(t.forward, facingDirection, num * Time.deltaTime);
			         // Flattening onto the character's up plane keeps LookRotation from tilting
			         // the body.
			         vector = ProjectOntoPlane(vector, t.up);
			         t.rotation = Quaternion.LookRotation(vector, t.up);
		      }
	   }
	
	   /// <summary>
	   /// Removes the part of v along normal, leaving only its component in the plane.
	   /// </summary>
	   public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
	   {
		      return v - Vector3.Project(v, normal);
	   }
	
	   /// <summary>
	   /// Turns from toward to by at most angle degrees. Example: vectors 90° apart with a 9° step
	   /// give t = 0.1; a step larger than the gap clamps to 1 and lands on to.
	   /// </summary>
	   public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
	   {
		      float t = Mathf.Min(1, angle / Vector3.Angle(from, to));
		      return Vector3.Slerp(from, to, t);
	   }
	
	   /// <summary>
	   /// If an idle clip is playing, stops it (masked or no-locomotion clips) or fades back to
	   /// locomotion when grounded; it always restarts the idle countdown.
	   /// </summary>
	   public virtual void StopIdle()
	   {
		      if (waiting)
		      {
			         if (a != null)
			         {
				            if (aiIdle.idleAnimSpine != null || aiNoLocomotion.hasNoLocomotion)
				            {
					               a.Stop(aiIdle.waitingAnimation.name);
				            }
				            else
				            {
					               if (grounded)
					               {
						                  a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.3f);
					               }
				            }
			         }
			         else
			         {
				            if (avatar != null)
				            {
					               avatar.SetBool("idle", false);
				            }
			         }
			         if (Extensions.get_length(aiIdle.idleSounds) != 0)
			         {
				            GetComponent<AudioSource>().Stop();
			         }
		      }
		      aiIdle.idleTimer = Time.time;
		      waiting = false;
	   }
	
	   public virtual void SetSpeed(float speed)
	   {
		      if (cm == null)
		      {
			         return;
		      }
		      // At or below the minimum, movement input is zeroed and maxForwardSpeed is left as
		      // it was.
		      if (speed <= aiMovement.minMovementSpeed)
		      {
			         cm.inputMoveDirection = Vector3.zero;
		      }
		      else
		      {
			         // Deep water or being underwater scales the speed. Example: 4 with
			         // waterMultiplier 0.5 sets 2.
			         cm.movement.maxForwardSpeed = cd.waterScript != null && cd.waterScript.waterDepth > aiMovement.depthToReduceSpeed || cd.underWater ? speed * aiMovement.waterMultiplier : speed;
		      }
	   }
	
	   /// <summary>
	   /// Sets only the facing target, clamped to length 1; the turn happens in
	   /// UpdateFacingDirection and no movement input changes.
	   /// </summary>
	   public virtual void RotateTowards(Vector3 direction)
	   {
		      facingDirection = direction;
		      if (facingDirection.magnitude > 1)
		      {
			         facingDirection = facingDirection.normalized;
		      }
	   }
	
	   public virtual void MoveTowards(Vector3 direction)
	   {
		      if (aiDamage.noRepeat || cd.isDead)
		      {
			         return;
		      }
		      facingDirection = direction;
		      if (facingDirection.magnitude > 1)
		      {
			         facingDirection = facingDirection.normalized;
		      }
		      // Scales speed by how well the body already faces the target: directly ahead gives
		      // 1, 60° off gives 0.5, and behind gives 0. The current value is multiplied, so
		      // repeated calls without SetSpeed in between keep lowering it.
		      if (aiMovement.minMovementSpeed > 0)
		      {
			         Vector3 vector = t.TransformDirection(Vector3.forward);
			         float num = Vector3.Dot(vector, direction.normalized);
			         num = Mathf.Clamp01(num);
			         cm.movement.maxForwardSpeed = cm.movement.maxForwardSpeed * num;
		      }
		      // Input always points along the local forward axis; steering comes only from
		      // rotating the body toward facingDirection.
		      Vector3 vector2 = Vector3.forward;
		      if (vector2.magnitude > 1)
		      {
			         vector2 = vector2.normalized;
		      }
		      // If the facing penalty drops speed under the minimum, input is zeroed and the
		      // character turns in place.
		      if (cm.movement.maxForwardSpeed < aiMovement.minMovementSpeed)
		      {
			         cm.inputMoveDirection = Vector3.zero;
		      }
		      else
		      {
			         cm.inputMoveDirection = t.TransformDirection(vector2);
		      }
	   }
	
	   public virtual void MoveBackwards(Vector3 direction)
	   {
		      if (aiDamage.noRepeat || cd.isDead)
		      {
			         return;
		      }
		      // Pushes along the local backward axis without changing facingDirection, so the
		      // character backs away while still facing its target.
		      Vector3 vector = -Vector3.forward;
		      if (vector.magnitude > 1)
		      {
			         vector = vector.normalized;
		      }
		      cm.inputMoveDirection = t.TransformDirection(vector);
	   }
	
	   /// <summary>
	   /// Coroutine that holds busy for reloadTime seconds; on legacy it plays "reloadN" only if
	   /// Start added it, and on the Animator it raises and then clears the "reload" bool.
	   /// </summary>
	   public virtual IEnumerator Reloading(float reloadTime)
	   {
		      busy = true;
		      if (a != null)
		      {
			         if (a[RuntimeServices.op_Addition("reload", weaponIndex)] != null)
			         {
				            a.CrossFade(RuntimeServices.op_Addition("reload", weaponIndex), 0.3f);
			         }
		      }
		      else
		      {
			         avatar.SetBool("reload", true);
		      }
		      yield return new WaitForSeconds(reloadTime);
		      if (a != null)
		      {
			         if (a[RuntimeServices.op_Addition("reload", weaponIndex)] != null)
			         {
				            a.Stop(RuntimeServices.op_Addition("reload", weaponIndex));
			         }
		      }
		      else
		      {
			         avatar.SetBool("reload", false);
		      }
		      busy = false;
	   }
	
	   public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	   {
		      // Exits when there is no damage component, when alive and a damage animation is
		      // already running, when alive without any impact set, or when dead without a death
		      // set.
		      if (cd == null || cd.hitPoints > 0 && aiDamage.noRepeat || cd.hitPoints > 0 && Extensions.get_length(aiDamage.impactFront) == 0 && Extensions.get_length(aiDamage.impactHeavyFront) == 0 || cd.hitPoints <= 0 && Extensions.get_length(aiDamage.deathFront) == 0)
		      {
			         yield break;
		      }
		      else
		      {
			         // Heavy clips are used for heavy damage when they exist, and also for light
			         // damage when only the heavy set exists. Example: light hit, impactFront
			         // empty, heavy set present gives heavy.
			         bool damageHeavyImpact = damageInfo.heavyDamage && Extensions.get_length(aiDamage.impactHeavyFront) != 0 || !damageInfo.heavyDamage && Extensions.get_length(aiDamage.impactFront) == 0 && Extensions.get_length(aiDamage.impactHeavyFront) != 0 ? true : false;
			         // noRepeat blocks overlapping calls and steering until the clip finishes.
			         aiDamage.noRepeat = true;
			         busy = true;
			         StopIdle();
			         Vector3 impactDirection = -damageInfo.direction;
			         impactDirection.y = 0;
			         impactDirection = impactDirection.normalized;
			         // The damage direction is flattened and normalized, then the controller is
			         // pushed impactForce units along it on top of its current frame movement.
			         controller.Move(controller.velocity * Time.deltaTime - impactDirection * aiDamage.impactForce);
			         // In local space, the larger of |z| and |x| picks the side: z > 0 front, z <
			         // 0 back, x < 0 left, otherwise right, matching Animator "damage" values 0 to
			         // 3.
			         impactDirection = t.InverseTransformDirection(impactDirection);
			         if (cd.hitPoints <= 0 || aiDamage.stopOnImpact)
			         {
				            cm.canControl = false;
			         }
			         if (Mathf.Abs(impactDirection.z) >= Mathf.Abs(impactDirection.x))
			         {
				            if (impactDirection.z > 0)
				            {
					               if (a == null)
					               {
						                  avatar.SetFloat("damage", 0);
					               }
					               if (cd.hitPoints > 0)
					               {
						                  aiDamage.damageAnimation = !damageHeavyImpact ? aiDamage.impactFront[Random.Range(0, Extensions.get_length(aiDamage.impactFront))] : aiDamage.impactHeavyFront[Random.Range(0, Extensions.get_length(aiDamage.impactHeavyFront))];
					               }
					               else
					               {
						                  if (Extensions.get_length(aiDamage.deathFront) != 0)
						                  {
							                     aiDamage.damageAnimation = aiDamage.deathFront[Random.Range(0, Extensions.get_length(aiDamage.deathFront))];
						                  }
					               }
				            }
				            else
				            {
					               if (a == null)
					               {
						                  avatar.SetFloat("damage", 1);
					               }
					               if (cd.hitPoints > 0)
					               {
						                  aiDamage.damageAnimation = !damageHeavyImpact ? aiDamage.impactBack[Random.Range(0, Extensions.get_length(aiDamage.impactBack))] : aiDamage.impactHeavyBack[Random.Range(0, Extensions.get_length(aiDamage.impactHeavyBack))];
					               }
					               else
					               {
						                  if (Extensions.get_length(aiDamage.deathFront) != 0)
						                  {
							                     aiDamage.damageAnimation = aiDamage.deathBack[Random.Range(0, Extensions.get_length(aiDamage.deathBack))];
						                  }
					               }
				            }
			         }
			         else
			         {
				            if (impactDirection.x < 0)
				            {
					               if (a == null)
					               {
						                  avatar.SetFloat("damage", 2);
					               }
					               if (cd.hitPoints > 0)
					               {
						                  aiDamage.damageAnimation = !damageHeavyImpact ? aiDamage.impactLeft[Random.Range(0, Extensions.get_length(aiDamage.impactLeft))] : aiDamage.impactHeavyLeft[Random.Range(0, Extensions.get_length(aiDamage.impactHeavyLeft))];
					               }
					               else
					               {
						                  if (Extensions.get_length(aiDamage.deathFront) != 0)
						                  {
							                     aiDamage.damageAnimation = aiDamage.deathLeft[Random.Range(0, Extensions.get_length(aiDamage.deathLeft))];
						                  }
					               }
				            }
				            else
				            {
					               if (a == null)
					               {
						                  avatar.SetFloat("damage", 3);
					               }
					               if (cd.hitPoints > 0)
					               {
						                  aiDamage.damageAnimation = !damageHeavyImpact ? aiDamage.impactRight[Random.Range(0, Extensions.get_length(aiDamage.impactRight))] : aiDamage.impactHeavyRight[Random.Range(0, Extensions.get_length(aiDamage.impactHeavyRight))];
					               }
					               else
					               {
						                  if (Extensions.get_length(aiDamage.deathFront) != 0)
						                  {
							                     aiDamage.damageAnimation = aiDamage.deathRight[Random.Range(0, Extensions.get_length(aiDamage.deathRight))];
						                  }
					               }
				            }
			         }
			         // For a death the damage component gets the clip length as deathTime;
			         // otherwise it gets 0.
			         cd.deathTime = cd.hitPoints <= 0 ? aiDamage.damageAnimation.length : 0;
			         if (a != null)
			         {
				            AnimationState animationState = a[aiDamage.damageAnimation.name];
				            // Rewinding and ClampForever let a repeat hit replay the clip from its
				            // start and hold its last frame.
				            animationState.time = 0.0f;
				            animationState.wrapMode = WrapMode.ClampForever;
				            a.CrossFade(aiDamage.damageAnimation.name, 0.1f);
			         }
			         else
			         {
				            if (cd.hitPoints <= 0)
				            {
					               avatar.SetBool("death", true);
				            }
				            else
				            {
					               avatar.SetTrigger(!damageHeavyImpact ? "medDamageTrigger" : "heavyDamageTrigger");
				            }
			         }
			         // After the clip, a survivor gets control back and its flags cleared; on
			         // death busy and noRepeat stay set until IsDead runs.
			         yield return new WaitForSeconds(aiDamage.damageAnimation.length);
			         if (cd.hitPoints > 0)
			         {
				            if (a != null)
				            {
					               if (aiNoLocomotion.hasNoLocomotion)
					               {
						                  a.Stop(aiDamage.damageAnimation.name);
					               }
					               else
					               {
						                  if (grounded)
						                  {
							                     a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.1f);
						                  }
					               }
				            }
				            if (aiDamage.stopOnImpact)
				            {
					               cm.canControl = true;
				            }
				            busy = false;
				            aiDamage.noRepeat = false;
			         }
		      }
	   }
	
	   /// <summary>
	   /// Resets the character to a neutral, controllable state: clears aim, busy, crouch and
	   /// noRepeat, ends idle, stops the weapon and damage clips, and restarts locomotion.
	   /// </summary>
	   public virtual void IsDead()
	   {
		      aim = false;
		      busy = false;
		      crouch = false;
		      aiDamage.noRepeat = false;
		      if (aiJumping.doJumping)
		      {
			         // With jumping enabled, clearing grounded makes the next grounded frame run
			         // the landing branch again.
			         grounded = false;
		      }
		      StopIdle();
		      if (cm != null)
		      {
			         cm.canControl = true;
			         // Sent only once cm is set, so the first OnEnable before Start does not
			         // broadcast it.
			         BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		      }
		      if (a != null)
		      {
			         if (hasWeapon)
			         {
				            a.Stop(RuntimeServices.op_Addition("aiming", weaponIndex));
				            a.Stop(RuntimeServices.op_Addition("shoot", weaponIndex));
				            a.Stop(RuntimeServices.op_Addition("reload", weaponIndex));
			         }
			         if (aiDamage.damageAnimation != null)
			         {
				            a.Stop(aiDamage.damageAnimation.name);
			         }
			         if (!aiNoLocomotion.hasNoLocomotion)
			         {
				            a.Play(aiAnims[weaponIndex].locomotionAnim);
			         }
		      }
		      else
		      {
			         if (avatar != null)
			         {
				            avatar.SetBool("jump", false);
				            avatar.SetBool("death", false);
			         }
		      }
	   }
}
