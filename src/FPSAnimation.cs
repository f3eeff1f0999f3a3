/*
 * Drives a first-person player every frame. Update turns keyboard axes or touch joysticks into a
 * movement vector for the CharacterMotor, tracks take-off, falling and landing (with fall damage),
 * starts random idle clips, keeps the aim and shoot state, and cross-fades per-weapon animation
 * clips. Start registers each non-null clip of an fpsAnims entry under a name ending in that
 * entry's index, and Update looks clips up by the same name with player.currentWeapon, so fpsAnims
 * must be indexed like player.weapons. The reload, weapon-change and bomb coroutines raise flags
 * that feed the static busy flag, which blocks firing and idling while it is set. Crouch, Jump,
 * SuperJump, Aim and Run only change state that the next Update reads.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour {

	/// <summary>
	/// Static, so it is shared by every instance. Update recomputes it each frame from ladder
	/// climbing, reloading, weapon change, deactivation and the pause GUI, and IsDead clears it.
	/// </summary>
	static public bool busy = false;
	public FPSMovement fpsMovement = new FPSMovement();
	/// <summary>
	/// Seconds after the last fire or aim start before Update drops aim while moving with a weapon
	/// object; a value of 0 or less disables this.
	/// </summary>
	public float aimTime = 2;
	/// <summary>
	/// Restricts that automatic aim drop to running.
	/// </summary>
	public bool onlyWhenRun = true;
	/// <summary>
	/// When true, AimWeapons components are switched off while busy even if aiming.
	/// </summary>
	public bool noAimWhenBusy;
	/// <summary>
	/// One entry per weapon slot. Start adds the entry's index to every clip name, for example
	/// "walkAim2" for entry 2.
	/// </summary>
	public FPSAnims[] fpsAnims = new FPSAnims[1];
	public float standAnimsSpeed = 1;
	public float walkAnimsSpeed = 1;
	/// <summary>
	/// Scales both the head-bob period and the footstep interval, which are both derived from the
	/// walkAim clip length.
	/// </summary>
	public float walkHeadBobMultiplier = 1;
	public float runAnimsSpeed = 1;
	public float runHeadBobMultiplier = 1;
	public FPSJumping fpsJumping = new FPSJumping();
	public FPSIdle fpsIdle = new FPSIdle();
	public FPSLeftHand fpsLeftHand = new FPSLeftHand();
	public Transform leftFoot;
	public Transform rightFoot;
	public Transform playerObject;
	/// <summary>
	/// Crouch swaps the controller and playerObject values to these three and back to the standing
	/// values saved in Start.
	/// </summary>
	public float crouchedControllerHeight = .9f;
	public float crouchedControllerCenterY = .47f;
	public float crouchedPlayerObjectY = .8f;
	/// <summary>
	/// Movement input in local space. It is only rewritten while moved is false.
	/// </summary>
	[HideInInspector] public Vector3 directionVector;
	/// <summary>
	/// While true, Update stops reading movement input so a coroutine (MovePlayer, DeactivateBomb)
	/// can drive the motor.
	/// </summary>
	[HideInInspector] public bool moved;
	[HideInInspector] public bool run;
	[HideInInspector] public bool crouch;
	/// <summary>
	/// This script's own ground state. It lags cm.grounded so Update can detect the take-off and
	/// landing edges.
	/// </summary>
	[HideInInspector] public bool grounded = true;
	[HideInInspector] public bool aim;
	[HideInInspector] public bool shoot;
	[HideInInspector] public bool reloading;
	[HideInInspector] public bool weaponChanged;
	[HideInInspector] public bool gunIsEmpty;
	/// <summary>
	/// While set, Update calls StopIdle every frame, so no idle clip can start.
	/// </summary>
	[HideInInspector] public bool stopWaiting;
	/// <summary>
	/// Target local Y for playerObject; Update eases toward it with SmoothDamp.
	/// </summary>
	[HideInInspector] public float playerObjectPos;
	
	Transform t;
	CharacterController controller;
	CharacterMotor cm;
	Player player;
	FPSCamera fpsCam;
	FadeGUITexture crosshair;
	AimWeapons[] aimWeapons;
	ArmIK armIK;
	float velocityMagnitude;
	GameObject ladderTop;
	/// <summary>
	/// True when touching a ladder may start climbing. It is cleared once climbing starts, so
	/// OnTriggerStay does not restart the climb every frame.
	/// </summary>
	bool offLadder = true;
	/// <summary>
	/// True while an idle clip is playing.
	/// </summary>
	bool waiting;
	bool deactivate;
	/// <summary>
	/// Firing with a held Fire1 needs this, so the press that only raises aim does not also fire.
	/// </summary>
	bool readyToFire;
	/// <summary>
	/// Time of the last shot or aim start, compared with aimTime.
	/// </summary>
	float lastFireTime;
	/// <summary>
	/// Time.time after which the next footstep may be sent.
	/// </summary>
	float footstepTimer;
	/// <summary>
	/// Alternates footprints between leftFoot and rightFoot.
	/// </summary>
	bool swapFoot;
	/// <summary>
	/// Standing values captured in Start and restored by Crouch and on landing.
	/// </summary>
	float currControllerHeight;
	float currControllerCenterY;
	float currPlayerObjectY;
	/// <summary>
	/// Velocity state that SmoothDamp carries from frame to frame.
	/// </summary>
	float playerObjectVelocity;
	/// <summary>
	/// AudioSource volume at Start, reused for one-shot sounds and idle sounds.
	/// </summary>
	float vol;

	public virtual void Start () {
		t = transform;
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		fpsCam = GetComponentInChildren<FPSCamera>();
		player = GetComponent<Player>();
		
		if (player.playerGUI.crosshairGUI != null)
			crosshair = player.playerGUI.crosshairGUI.GetComponent<FadeGUITexture>();

		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		
		armIK = GetComponent<ArmIK>();
						
		if (player.footprintsScript != null) {
			player.footprintsScript.leftFoot = leftFoot;
			player.footprintsScript.rightFoot = rightFoot;
			player.footprintsScript.alternative = false;
		}

		// Seeds the camera's angle fields from the current rotation: yaw from euler y, pitch from
		// euler x.
		fpsCam.x = t.localRotation.eulerAngles.y;
		fpsCam.y = t.localRotation.eulerAngles.x;

		// Saves the motor's normal jump height so landing can restore it after a SuperJump.
		fpsJumping.currJumpHeight = cm.jumping.baseHeight;
		
		// Standing controller and playerObject values used to undo a crouch.
		currControllerHeight = controller.height;
		currControllerCenterY = controller.center.y;
		currPlayerObjectY = playerObject.localPosition.y;
		playerObjectPos = currPlayerObjectY;

		vol = GetComponent<AudioSource>().volume;
		
		// A slot flagged hasWeapon but with no weapon object starts out aiming; WeaponChanged
		// applies the same rule.
		if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon)
			aim = true;
		
		// Entries without animatedMesh are skipped. Locomotion loops go on layer 2, jump on 3,
		// shoot/reload/change on 4. A higher layer overrides a lower one in the legacy Animation
		// system, so shoot clips play over locomotion.
		for (int i = 0; i < fpsAnims.Length; i++)
			if (fpsAnims[i].animatedMesh != null) {
				SetupAnimation(i, fpsAnims[i].standAnim, "stand" + i, 2, standAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].standAimAnim, "standAim" + i, 2, standAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].standShootAnim, "standShoot" + i, 4, 1);
				
				SetupAnimation(i, fpsAnims[i].walkAnim, "walk" + i, 2, walkAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].walkAimAnim, "walkAim" + i, 2, walkAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].walkShootAnim, "walkShoot" + i, 4, 1);

				SetupAnimation(i, fpsAnims[i].runAnim, "run" + i, 2, runAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].runAimAnim, "runAim" + i, 2, runAnimsSpeed);
				SetupAnimation(i, fpsAnims[i].runShootAnim, "runShoot" + i, 4, 1);
				
				SetupAnimation(i, fpsAnims[i].reloadAnim, "reload" + i, 4, 1);
				SetupAnimation(i, fpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 4, 1);

				// The deactivation clip loops on the top layer for as long as DeactivateBomb
				// waits.
				if (fpsAnims[i].deactivateAnimation != null) {
					fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].wrapMode = WrapMode.Loop;
					fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].layer = 4;
				}

				// If any entry has a jump clip, doJumping is enabled for the whole component.
				if (fpsAnims[i].jumpingAnimation != null) {
					fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
					fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].layer = 3;
					fpsJumping.doJumping = true;
				}
					
				// Idle clips clamp at their end, so their time reaches their length. Update tests
				// for that to chain to the next idle.
				if (fpsAnims[i].idleAnimations.Length != 0) {
					for (int j = 0, c = fpsAnims[i].idleAnimations.Length; j < c;j++) {			
						fpsAnims[i].animatedMesh[fpsAnims[i].idleAnimations[j].name].wrapMode = WrapMode.ClampForever;
						fpsAnims[i].animatedMesh[fpsAnims[i].idleAnimations[j].name].layer = 2;
					}

					// The first idle clip of the last entry that has idle clips becomes the
					// initial waitingAnimation.
					fpsIdle.waitingAnimation = fpsAnims[i].idleAnimations[0].name;
					fpsIdle.doWaiting = true;
				}

				fpsAnims[i].animatedMesh.playAutomatically = false;
			}

		// Starts the idle timer from load time.
		StopIdle();
	}
	
	/// <summary>
	/// Adds the clip under newName as a loop. A null clip is skipped, so that name never exists.
	/// Callers check the clip field before using the name.
	/// </summary>
	public virtual void SetupAnimation (int index, AnimationClip animationClip, string newName, int animLayer, float speed) {
		if (animationClip != null) {
			fpsAnims[index].animatedMesh.AddClip(animationClip, newName);
			fpsAnims[index].animatedMesh[newName].wrapMode = WrapMode.Loop;
			fpsAnims[index].animatedMesh[newName].layer = animLayer;
			fpsAnims[index].animatedMesh[newName].speed = speed;
		}
	}

	public virtual void Update () {
		// Skips the frame while paused. This also keeps the later division by Time.timeScale from
		// dividing by zero.
		if (Time.deltaTime == 0 || Time.timeScale == 0)
			return;
		
		velocityMagnitude = controller.velocity.magnitude;
		// Player control is disabled while the pause GUI hides the HUD.
		cm.canControl = !LevelStatus.pauseMenu.hideGUI;
		
		// busy
		busy = cm.ladderClimbing || reloading || weaponChanged || deactivate || LevelStatus.pauseMenu.hideGUI;
		
		// Without touches the two axis pairs are summed; with touches the movement joystick is
		// used. On a ladder only the vertical input is kept, mapped to Y.
		if (!moved) {
			// input direzionale
			if (Input.touchCount == 0) directionVector = (cm.ladderClimbing) ? new Vector3(0, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2"), 0) : new Vector3(Input.GetAxis("Horizontal") + Input.GetAxis("Horizontal2"), 0, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2"));
			else if (fpsMovement.movementJoystick != null) directionVector = (cm.ladderClimbing) ? new Vector3(0, fpsMovement.movementJoystick.position.y, 0) : new Vector3(fpsMovement.movementJoystick.position.x, 0, fpsMovement.movementJoystick.position.y);

			// Normalises, then uses the squared length capped at 1. Half stick deflection (0.5)
			// gives speed 0.25. Diagonal keys (1,0,1), length 1.414, are capped to a unit vector,
			// so diagonals are not faster.
			if (directionVector != Vector3.zero) {
				var directionLength = directionVector.magnitude;
				directionVector /= directionLength;
				directionLength = Mathf.Min(1, directionLength);
				directionLength = directionLength * directionLength;
				directionVector *= directionLength;		
			}

			// camminare e correre
			if (((Input.GetKey("left shift") || Input.GetKey("right shift")) != fpsMovement.defaultIsWalk) || FPSCamera.downSight) {
				directionVector *= fpsMovement.walkMultiplier;
				run = false;
			} else
				run = true;

			// Multipliers stack: crouching while walking applies both the walk and crouch factors.
			if (crouch || FPSCamera.downSight)
				directionVector *= fpsMovement.crouchMultiplier;

			if ((player.waterScript != null && player.waterScript.waterDepth > fpsMovement.depthToReduceSpeed) || player.underWater)
				directionVector *= fpsMovement.waterMultiplier;

			// diminuzione velocita' con insufficiente energia
			if (player.playerHealth.healthAffectsSpeed)
				directionVector *= Mathf.Clamp(player.playerHealth.healthFraction * 2, fpsMovement.minHealthMultiplier, 1);
			
			// cambio velocita' con il time scale
			if (Time.timeScale != 1)
				directionVector /= Time.timeScale;
			
			// direzione finale in base all'orientamento del player
			cm.inputMoveDirection = t.rotation * directionVector;
		}
		
		// saltare
		if (fpsJumping.doJumping) {
			// A released double tap while aiming cancels aim. A held double tap while not aiming
			// requests a jump. canJump re-arms only after the taps reset and the finger lifts, so
			// one held gesture jumps once.
			if (fpsMovement.jumpJoystick != null) {
				if (aim && fpsMovement.jumpJoystick.tapCount >= 2 && !fpsMovement.jumpJoystick.IsFingerDown())
					aim = false;
				else if (!aim && fpsJumping.canJump && fpsMovement.jumpJoystick.tapCount >= 2 && fpsMovement.jumpJoystick.IsFingerDown()) {
					Jump();
					fpsJumping.canJump = false;
				}

				if (fpsMovement.jumpJoystick.tapCount == 0 && !fpsMovement.jumpJoystick.IsFingerDown())
					fpsJumping.canJump = true;
			}
					
			// The motor sees jump held while the button is down or a jump request is pending.
			cm.inputJump = Input.GetButton("Jump") || fpsJumping.doJump;
				
			// Take-off edge. The start height is recorded for fall damage, and the jump clip
			// restarts from 0 and clamps on its last frame until landing stops it.
			if (grounded && (Input.GetButtonDown("Jump") || fpsJumping.doJump)) {
				fpsJumping.doJump = false;
				cm.ladderClimbing = false;
				grounded = false;
				fpsJumping.jump = true;
				fpsJumping.startingHeight = t.position.y;

				if (fpsJumping.jumpingSound != null) GetComponent<AudioSource>().PlayOneShot(fpsJumping.jumpingSound, vol);
				
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.1f);
				fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0;
				fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			} else if (grounded && !cm.grounded) {
				fpsJumping.startingHeight = t.position.y;
				grounded = false;
			} else if (!grounded && cm.grounded) {
				if (fpsJumping.jump || (!fpsJumping.jump && (fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold)))
					fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);

				if (!cm.ladderClimbing)
					offLadder = true;
			
				// Short drops below the threshold play no sound and cause no damage. A drop of at
				// least deadHeight deals twice the maximum hit points; at least injuredHeight
				// deals half. SuperJumps and underwater landings are exempt.
				if (fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold) {
					if (fpsJumping.landingSound != null && !player.inWater && !player.underWater) GetComponent<AudioSource>().PlayOneShot(fpsJumping.landingSound, vol);

					if (fpsJumping.fallingDamage && !fpsJumping.superJump && !player.underWater) {
						if (Mathf.Abs(fpsJumping.startingHeight - t.position.y) >= fpsJumping.deadHeight)
							BroadcastMessage("ApplyDamage", new DamageInfo(2f * player.playerHealth.maximumHitPoints, Vector3.zero, DamageType.Fall, false));
						else if (Mathf.Abs(fpsJumping.startingHeight - t.position.y) >= fpsJumping.injuredHeight)
							BroadcastMessage("ApplyDamage", new DamageInfo(.5f * player.playerHealth.maximumHitPoints, controller.velocity, DamageType.Fall, false));
					}
				}
			
				// Resets the jump state, restores the normal jump height and returns playerObject
				// to the standing or crouched height.
				fpsJumping.fallingTimer = 0;
				fpsJumping.jump = false;
				fpsJumping.superJump = false;
				cm.jumping.baseHeight = fpsJumping.currJumpHeight;
				playerObjectPos = (!crouch) ? currPlayerObjectY : crouchedPlayerObjectY;
				grounded = true;
			}  else if (!grounded) {
				// While airborne, fallingTimer counts up to the threshold. Reaching it lowers
				// playerObject into a landing crouch and, for a plain fall, starts the jump clip.
				if (fpsJumping.fallingTimer < fpsJumping.fallTimeThreshold) {
					fpsJumping.fallingTimer += Time.deltaTime;
				
					if (fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold) {
						playerObjectPos = (!crouch) ? crouchedPlayerObjectY : crouchedPlayerObjectY - .2f;

						if (!fpsJumping.jump) {
							fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.2f);
							fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0;
							fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
						}
					}
				} else if (t.position.y > fpsJumping.startingHeight)
					fpsJumping.startingHeight = t.position.y;
			}
		}
		
		// animazione attesa
		if (fpsIdle.doWaiting) {
			// Any movement, aiming, busy state, crouch or ladder use ends the idle and restarts
			// its timer through StopIdle.
			if (velocityMagnitude > 0.01f || aim || busy || !grounded || crouch || stopWaiting || cm.ladderClimbing)
				StopIdle();
			
			// A new idle starts once the timer passes the threshold (or at once during an intro),
			// or when the current clamped idle reaches its end.
			if ((!waiting && (LevelStatus.introIsPlaying || Time.time > fpsIdle.idleTimer + fpsIdle.idleTimeThreshold))
			|| (waiting && fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time >= fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].length)) {
				var currIdle = UnityEngine.Random.Range(0, fpsAnims[player.currentWeapon].idleAnimations.Length);

				fpsIdle.waitingAnimation = fpsAnims[player.currentWeapon].idleAnimations[currIdle].name;
				fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time = 0;
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsIdle.waitingAnimation, .3f);

				// idleSounds is read with the same random index as the idle clips, so sound i goes
				// with clip i. Otherwise any playing sound is stopped.
				if (fpsIdle.idleSounds.Length != 0 && fpsIdle.idleSounds[currIdle] != null && !LevelStatus.introIsPlaying) {
					GetComponent<AudioSource>().clip = fpsIdle.idleSounds[currIdle];
					GetComponent<AudioSource>().volume = vol;
					GetComponent<AudioSource>().Play();
				} else  GetComponent<AudioSource>().Stop();

				waiting = true;
			}
		}
		
		// armi
		if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon) {
			// lasciare a terra una arma
			if (Input.GetButtonDown("DropWeapon"))
				player.Drop(player.currentWeapon, true);

			// puntare l'arma
			if (Input.GetButtonDown("DownSight") && !aim) {
				lastFireTime = Time.time;
				aim = true;
			}
			else if ((player.weapons[player.currentWeapon].weapon == null && (Input.GetButtonDown("DownSight") || (Input.touchCount == 0 && Input.GetButtonDown("Fire2"))))
				|| (player.weapons[player.currentWeapon].weapon != null && Input.GetButtonDown("DownSight") && !FPSCamera.downSight && aim))
				aim = false;
				
			// premere il grilletto
			bool touchShoot = Input.touchCount == 0 && Input.GetButton("Fire1") || (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount && fpsMovement.fireJoystick.IsFingerDown());
			bool buttonShoot = Input.touchCount == 0 && Input.GetButtonDown("Fire1") || (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount && !fpsMovement.fireJoystick.IsFingerDown());
			
			// A press while not aiming only raises aim. readyToFire stays false, so a held Fire1
			// fires only after a new press sets it.
			if (!aim && buttonShoot) {
				lastFireTime = Time.time;
				readyToFire = false;
				aim = true;
			} else if (aim) {
				// No firing while busy, or with a weapon object when the aim target is too close.
				if (!busy && (player.weapons[player.currentWeapon].weapon == null || !CameraAimTargets.tooClose)) {
					if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount && fpsMovement.fireJoystick.IsFingerDown()) {
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						lastFireTime = Time.time;
						readyToFire = true;
					}
						
					if (readyToFire && (Input.touchCount == 0 && Input.GetButton("Fire1"))) {
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						lastFireTime = Time.time;
					}
				}
				
				if (Input.touchCount == 0 && Input.GetButtonDown("Fire1")) readyToFire = true;
			}
			
			// Without a weapon object, shoot comes from held input; with one, the weapon's own
			// shoot flag is copied.
			shoot = (player.weapons[player.currentWeapon].weapon == null && (readyToFire && !busy && touchShoot)) || (player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.shoot);
								
			// animazione di aiming o sparo
			if (shoot) {
				// Shoot clips follow speed (above 0.6) and run. When the shoot and aim clips have
				// the same length, the shoot clip takes the aim clip's time so both stay in step.
				// Weapon objects switch instantly; the rest blend over 0.2 s.
				if (velocityMagnitude > 0.6f && !run && fpsAnims[player.currentWeapon].walkShootAnim != null) {
					if (fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length)
						fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].time;

					if (player.weapons[player.currentWeapon].weapon == null)
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0.2f);
					else
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0);															
				} else if (velocityMagnitude > 0.6f && run && fpsAnims[player.currentWeapon].runShootAnim != null) {
					if (fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length)
						fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].time;

					if (player.weapons[player.currentWeapon].weapon == null)
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0.2f);
					else
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0);		
				} else if (fpsAnims[player.currentWeapon].standShootAnim != null) {
					if (fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].length)
						fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].time;
					
					if (player.weapons[player.currentWeapon].weapon == null)
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0.2f);
					else
						fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0);												
				}
			} else {
				// The else-if chain stops at most one shoot clip per frame.
				if (fpsAnims[player.currentWeapon].walkShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("walkShoot" + player.currentWeapon))
					fpsAnims[player.currentWeapon].animatedMesh.Stop("walkShoot" + player.currentWeapon);
				else if (fpsAnims[player.currentWeapon].runShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("runShoot" + player.currentWeapon))
					fpsAnims[player.currentWeapon].animatedMesh.Stop("runShoot" + player.currentWeapon);
				else if (fpsAnims[player.currentWeapon].standShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("standShoot" + player.currentWeapon))
					fpsAnims[player.currentWeapon].animatedMesh.Stop("standShoot" + player.currentWeapon);
			}
			
			if (aim) {
				if (!CameraAimTargets.aimed)
					FPSCamera.downSight = false;
					
				// Auto drop: with aimTime 2 and the last shot at t=10, aim is cleared at t=12.1 if
				// moving above 0.6 (and running when onlyWhenRun is set).
				if (player.weapons[player.currentWeapon].weapon != null && aimTime > 0 && Time.time - lastFireTime > aimTime && velocityMagnitude > .6f && (!onlyWhenRun || (onlyWhenRun && run)))
					aim = false;
			} else
				readyToFire = false;

			foreach (AimWeapons wpn in aimWeapons)
				wpn.on = (noAimWhenBusy) ? aim && !busy : aim;
			
			// Looking down sights forces aim and keeps refreshing lastFireTime, so the auto drop
			// never fires while sighting.
			if (FPSCamera.downSight) {
				aim = true;
				lastFireTime = Time.time;
			}

			// aiming
			if (crosshair != null) crosshair.Fade(aim && !busy && CameraAimTargets.aimed && !FPSCamera.downSight);				
			
			// braccia puntano all'arma (braccio sinistro agganciato)
			if (armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null && ((!fpsLeftHand.alwaysSnapHandToWeapon) ? aim : !busy) && (((!grounded) ? fpsLeftHand.includingJump : !waiting) || (fpsLeftHand.includingIdle && waiting))) {
				armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
				armIK.arms[0].adjustment = 1;
			} else if (armIK != null) armIK.arms[0].adjustment = 0;
		} else {
			aim = false;
			shoot = false;
		}
		
		// animazioni finali in base alla velocita` orizzontale del player e se e` armato o no
		if (velocityMagnitude > 0.6f && !run) {
			if (!aim && fpsAnims[player.currentWeapon].walkAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walk" + player.currentWeapon, 0.2f);
			else if (fpsAnims[player.currentWeapon].walkAimAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkAim" + player.currentWeapon, 0.2f);
						
			// The walkAim length is used even when walk plays. Speed 1, multiplier 1 and a 1 s
			// clip give 2π rad/s of bob and a 0.5 s footstep interval, so each footstep spans π of
			// bob phase.
			fpsCam.headBobSpeed = walkAnimsSpeed * Mathf.PI / (.5f * walkHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length);

			if (grounded && Time.time > footstepTimer) {
				// Footprints alternate feet and are skipped on ladders, but OnFootStrike is still
				// sent. With leftFoot null, only the right foot is used.
				if (leftFoot != null && swapFoot) {
					if (!cm.ladderClimbing) BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					swapFoot = !swapFoot;
				} else if (rightFoot != null) {
					if (!cm.ladderClimbing) BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					swapFoot = !swapFoot;
				}
				
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				footstepTimer = Time.time + 0.5f * walkHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length / walkAnimsSpeed;
			}
		} else if (velocityMagnitude > 0.6f && run) {
			if (!aim && fpsAnims[player.currentWeapon].runAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("run" + player.currentWeapon, 0.2f);
			else if (fpsAnims[player.currentWeapon].runAimAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runAim" + player.currentWeapon, 0.2f);
				  
			// Same bob and footstep timing as walking, using the runAim clip and the run settings.
			fpsCam.headBobSpeed = runAnimsSpeed * Mathf.PI / (.5f * runHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length);

			if (grounded && Time.time > footstepTimer) {
				if (leftFoot != null && swapFoot) {
					if (!cm.ladderClimbing) BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					swapFoot = !swapFoot;
				} else if (rightFoot != null) {
					if (!cm.ladderClimbing) BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					swapFoot = !swapFoot;
				}
				
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				footstepTimer = Time.time + 0.5f * runHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length / runAnimsSpeed;
			}
		} else if (!waiting) {
			if (!aim && fpsAnims[player.currentWeapon].standAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("stand" + player.currentWeapon, 0.2f);
			else if (fpsAnims[player.currentWeapon].standAimAnim != null)
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standAim" + player.currentWeapon, 0.2f);
		}
		
		// float up e down verso la posizione finale
		float smoothedY = Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, (!grounded) ? fpsJumping.jumpLandCrouchTime : .2f);
		Vector3 objectPosition = playerObject.localPosition;
		objectPosition.y = smoothedY;
		playerObject.localPosition = objectPosition;

		// The crouch toggle runs last, so the new crouch state first affects movement on the next
		// frame.
		if (Input.GetButtonDown("Crouch"))
			Crouch();
	}

	public virtual void LateUpdate () {
		// usare pad per mirare
		if (fpsMovement.aimJoystick != null) {
			if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon) {
				if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.IsFingerDown())
					fpsMovement.canAim = false;
				else {
					if (aim && fpsMovement.canAim && fpsMovement.aimJoystick.tapCount >= 2) {
						aim = false;
						fpsMovement.canAim = false;
					} else if (!aim && fpsMovement.canAim && fpsMovement.aimJoystick.tapCount >= 2) {
						aim = true;
						lastFireTime = Time.time;
						fpsMovement.canAim = false;
					}
					
					if (fpsMovement.aimJoystick.tapCount == 0)
						fpsMovement.canAim = true;
				}
			}
		}
	}
	   	   
	public virtual void Crouch () {
		// Ignored in the air (when jumping is enabled) and on ladders.
		if ((fpsJumping.doJumping && !grounded) || cm.ladderClimbing)
			return;
		
		// Switches the controller height, centre Y and playerObject target between the crouched
		// fields and the standing values saved in Start.
		if (!crouch) {
			controller.height = crouchedControllerHeight;
			Vector3 center = controller.center;
			center.y = crouchedControllerCenterY;
			controller.center = center;
			playerObjectPos = crouchedPlayerObjectY;
			crouch = true;
		} else {
			controller.height = currControllerHeight;
			Vector3 center = controller.center;
			center.y = currControllerCenterY;
			controller.center = center;
			playerObjectPos = currPlayerObjectY;
			crouch = false;
		}
	}

	/// <summary>
	/// When aiming starts, the aimTime clock restarts.
	/// </summary>
	public virtual void Aim () {
		aim = !aim;

		if (aim)
			lastFireTime = Time.time;
	}

	/// <summary>
	/// Stops the current idle clip and its sound, and restarts the timer that idleTimeThreshold is
	/// measured from.
	/// </summary>
	public virtual void StopIdle () {
		if (waiting) {
			fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsIdle.waitingAnimation);
			if (fpsIdle.idleSounds.Length != 0) GetComponent<AudioSource>().Stop();
		}

		fpsIdle.idleTimer = Time.time;

		waiting = false;
	}

	/// <summary>
	/// Coroutine that owns movement through moved. Each frame it turns toward the target in the
	/// horizontal plane and walks forward until within minDistance and facing it within 5°.
	/// </summary>
	public virtual IEnumerator MovePlayer (Vector3 position, float minDistance) {
		moved = true;
		
		while (true) {
			Vector3 direction = position - t.position;
			direction.y = 0;
			float angle = Vector3.Angle(t.forward, direction);
			float distance = Vector3.Distance(t.position, position);
			
			// Both tests must pass; inside minDistance but still facing away, it keeps turning
			// without moving.
			if (angle < 5 && distance <= minDistance) {
				cm.inputMoveDirection = Vector3.zero;
				// moved is left set during a deactivation, because DeactivateBomb releases it.
				if (!deactivate) moved = false;
				yield break;
			}
			
			var facingDirection = direction;
			if (facingDirection.magnitude > 1) facingDirection = facingDirection.normalized;

			UpdateFacingDirection(facingDirection);

			var directionVector = Vector3.forward;	
			if (directionVector.magnitude > 1) directionVector = directionVector.normalized;

			if (distance > minDistance)
				cm.inputMoveDirection = t.TransformDirection(directionVector);
			else
				cm.inputMoveDirection = Vector3.zero;

			yield return null;
		}
	}

	public virtual void UpdateFacingDirection (Vector3 facingDirection) {
		// Directions shorter than 0.1 are ignored. In the air, turn speed is scaled by air over
		// ground acceleration: 360°/s with a ratio of 0.25 gives 90°/s.
		if (facingDirection.sqrMagnitude > 0.01f) {
			var maxRotationSpeed = (cm.grounded) ? fpsMovement.maxRotationSpeed : fpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration;
			var newForward = ConstantSlerp(t.forward, facingDirection, maxRotationSpeed * Time.deltaTime);

			// Projecting onto the plane keeps the body upright around t.up.
			newForward = ProjectOntoPlane(newForward, t.up);
			t.rotation = Quaternion.LookRotation(newForward, t.up);
		}
	}

	public virtual Vector3 ProjectOntoPlane (Vector3 v, Vector3 normal) {
		return v - Vector3.Project(v, normal);
	}

	/// <summary>
	/// Turns by at most angle degrees: vectors 90° apart with a 9° step give fraction 0.1. With
	/// identical vectors a positive step divided by 0 is infinity, and Min returns 1.
	/// </summary>
	public virtual Vector3 ConstantSlerp (Vector3 from, Vector3 to, float angle) {
		float value = Mathf.Min(1, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, value);
	}

	/// <summary>
	/// Refused while busy. Counts reloadTime down each frame and ends early if the weapon slot
	/// changes; in both cases the reload clip is stopped and gunIsEmpty cleared.
	/// </summary>
	public virtual IEnumerator Reloading(float reloadTime) {	
		if (busy)
			yield break;
		
		reloading = true;
		
		var currWeapon = player.currentWeapon;
		
		if (fpsAnims[player.currentWeapon].reloadAnim != null)
			fpsAnims[player.currentWeapon].animatedMesh.CrossFade("reload" + player.currentWeapon, 0.2f);
		
		while (true) {		
			reloadTime -= Time.deltaTime;
			
			if (reloadTime <= 0 || currWeapon != player.currentWeapon) {
				if (fpsAnims[player.currentWeapon].reloadAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("reload" + player.currentWeapon))
					fpsAnims[player.currentWeapon].animatedMesh.Stop("reload" + player.currentWeapon);
				
				gunIsEmpty = false;
				reloading = false;
				yield break;
			} else
				yield return null;
		}
	}

	/// <summary>
	/// Stays busy for timeForChangeWeapon when setTimeForChange is set, else for the changeWeapon
	/// clip length.
	/// </summary>
	public virtual IEnumerator WeaponChanged() {
		weaponChanged = true;

		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null)
			fpsAnims[player.currentWeapon].animatedMesh.CrossFade("changeWeapon" + player.currentWeapon, 0.2f);

		if (fpsAnims[player.currentWeapon].setTimeForChange)
			yield return new WaitForSeconds(fpsAnims[player.currentWeapon].timeForChangeWeapon);
		else
			yield return new WaitForSeconds(fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length);

		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("changeWeapon" + player.currentWeapon))
			fpsAnims[player.currentWeapon].animatedMesh.Stop("changeWeapon" + player.currentWeapon);
		
		// During a deactivation the slot's aim and empty state are left alone.
		if (!deactivate) {
			if (player.weapons[player.currentWeapon].weapon == null)
				aim = true;
				
			gunIsEmpty = false;
		}

		weaponChanged = false;
	}
	
	/// <summary>
	/// Sequence: lock input, crouch unless already crouched, finish a weapon change, hide the
	/// weapon, then loop the deactivation clip. The remaining wait is deactivateTime minus the
	/// change time: 5 s total with a 1.2 s change leaves 3.8 s. Then it reselects the weapon and
	/// stands up only if it crouched itself.
	/// </summary>
	public virtual IEnumerator DeactivateBomb(float deactivateTime) {
		deactivate = true;
		moved = true;
		
		var wasCrouch = false;
		if (!crouch) Crouch(); else wasCrouch = true;
		
		yield return StartCoroutine(WeaponChanged());
			
		BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
		
		fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].deactivateAnimation.name, 0);

		if (fpsAnims[player.currentWeapon].setTimeForChange)
			yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].timeForChangeWeapon);
		else
			yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length);
		
		fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].deactivateAnimation.name);
		
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		
		if (!wasCrouch) Crouch();
		
		moved = false;
		deactivate = false;
	}

	public virtual void GunIsEmpty() {
		gunIsEmpty = true;
	}
	
	/// <summary>
	/// Flips the default, which also inverts what shift does.
	/// </summary>
	public virtual void Run() {
		fpsMovement.defaultIsWalk = !fpsMovement.defaultIsWalk;
	}

	/// <summary>
	/// Queues a jump that Update performs once grounded. It is ignored when jumping is disabled or
	/// a jump is already in progress.
	/// </summary>
	public virtual void Jump() {
		if (!fpsJumping.doJumping || fpsJumping.jump)
			return;

		fpsJumping.doJump = true;
	}
	
	/// <summary>
	/// Raises the motor's jump height until landing restores currJumpHeight; that landing also
	/// takes no fall damage.
	/// </summary>
	public virtual void SuperJump(float superHeight) {
		if (!fpsJumping.doJumping || fpsJumping.superJump)
			return;
		
		cm.jumping.baseHeight = superHeight;
		fpsJumping.superJump = true;
		fpsJumping.doJump = true;
	}
	
	/// <summary>
	/// Runs one second after the top trigger, allowing the next climb and toggling the top object
	/// back.
	/// </summary>
	public virtual void OffLadder() {
		offLadder = true;
		ladderTop.SendMessage("ToggleTop");
	}

	public virtual void OnTriggerEnter(Collider col) {
		// Only acts while climbing (offLadder false): it leaves the ladder and schedules
		// OffLadder.
		if (!offLadder && col.tag == "TopLadder") {
			ladderTop = col.gameObject;
			ladderTop.SendMessage("ToggleTop");
			cm.ladderClimbing = false;
			Invoke("OffLadder", 1);
			Debug.Log("OffLadder!");
		}
	}
	
	public virtual void OnTriggerStay (Collider col) {
		// Starts climbing once per contact; offLadder stays false until landing, OffLadder or
		// IsDead resets it.
		if (col.transform.tag == "Ladder" && offLadder) {
			cm.ladderClimbing = true;
			Debug.Log("Ladder!");
			offLadder = false;
		}
	}

	/// <summary>
	/// Resyncs the camera angles, including the inertial ones, to the body rotation and clears
	/// every action flag. The player stands up if crouched and leaves any ladder.
	/// </summary>
	public virtual void IsDead() {
		fpsCam.x = t.localRotation.eulerAngles.y;
		fpsCam.y = t.localRotation.eulerAngles.x;
		fpsCam.inertialX = fpsCam.x;
		fpsCam.inertialY = fpsCam.y;
		
		if (fpsJumping.doJumping) {
			fpsJumping.fallingTimer = 0;
			fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);
		}
		
		aim = false;
		shoot = false;
		busy = false;
		reloading = false;
		weaponChanged = false;
		deactivate = false;
		StopIdle();
		if (crouch) Crouch();
		
		if (cm.ladderClimbing)	{	
			offLadder = true;
			cm.ladderClimbing = false;
		}
	}
}
