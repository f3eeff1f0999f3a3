/*
 * Drives a third-person player character every frame. It turns mouse, gamepad, touch-joystick and
 * gyroscope input into a camera rotation and a move direction for the CharacterMotor, and blends
 * legacy Animation weights for standing, crouching, aiming, firing, jumping, ladder, sliding, idle
 * and hit reactions. Start caches components from the Player and registers renamed upper-body clip
 * copies. Update then runs look input, movement, jump and fall tracking, idle choice, weight
 * blending, aim and fire handling, and the crouch offset, in that order. Coroutines for reloading,
 * weapon change, bomb deactivation, damage and scripted moves set flags that Update folds into the
 * static busy flag, and IsDead clears them all.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/TPS Animation")]
public class TPSAnimation : MonoBehaviour
{
	/// <summary>
	/// Speed multipliers, joysticks, run-time rationing and rest-sound state used by the movement
	/// part of Update.
	/// </summary>
	public TPSMovement tpsMovement = new TPSMovement();

	/// <summary>
	/// When above zero, Update drops aim once this many seconds pass since lastFireTime while
	/// moving faster than 0.3 with a weapon object.
	/// </summary>
	public float aimTime;

	public bool lookAtFriends;

	public bool lookAtEnemies = true;

	/// <summary>
	/// Mixing transform for the per-weapon reload and change clips and the deactivate clip, so
	/// those copies only drive this bone and its children.
	/// </summary>
	public Transform spine;

	/// <summary>
	/// One entry per weapon slot, indexed by player.currentWeapon and by every index below
	/// player.weapons.Length, so it needs at least that many entries.
	/// </summary>
	public TPSAnims[] tpsAnims = new TPSAnims[1];

	/// <summary>
	/// When set, the "LocomotionSystem" state weight is cut by the weights of the current slot's
	/// no-locomotion clips.
	/// </summary>
	public bool noLocomotionOnStops;

	/// <summary>
	/// Registered in Start as "deactivateUpperBody" on layer 2 and played by DeactivateBomb.
	/// </summary>
	public AnimationClip deactivateAnimation;

	public AnimationClip ladderClimbAnimation;

	public AnimationClip slidingAnimation;

	public TPSDamage tpsDamage = new TPSDamage();

	public TPSJumping tpsJumping = new TPSJumping();

	public TPSIdle tpsIdle = new TPSIdle();

	public TPSLeftHand tpsLeftHand = new TPSLeftHand();

	/// <summary>
	/// Crouched controller height, controller centre y and visual object y; Crouch swaps these in
	/// and restores the standing values captured in Start.
	/// </summary>
	public float crouchedControllerHeight = 0.9f;

	public float crouchedControllerCenterY = 0.47f;

	public float crouchedPlayerObjectY = 0.8f;

	/// <summary>
	/// Static, so every instance shares it; Update recomputes it each frame, and Reloading and the
	/// aim and fire code read it to refuse new actions.
	/// </summary>
	[NonSerialized]
	public static bool busy;

	/// <summary>
	/// Yaw and pitch in degrees, accumulated from look input and turned into gyroRotation each
	/// frame.
	/// </summary>
	[HideInInspector]
	public float inputX;

	[HideInInspector]
	public float inputY;

	/// <summary>
	/// Extra pitch and yaw offsets applied on top of the camera rotation; Update decays both toward
	/// zero every frame.
	/// </summary>
	[HideInInspector]
	public float x;

	[HideInInspector]
	public float y;

	/// <summary>
	/// Yaw target collected from horizontal look input; Update copies it into inputX and, in a
	/// fight, shifts it by enemyIncrement.
	/// </summary>
	[HideInInspector]
	public float desuredX;

	/// <summary>
	/// Fight-camera bookkeeping: enemyInputX is the yaw change toward the current enemy since it
	/// was picked, enemyOld its previous value, and enemyIncrement their difference for this frame.
	/// </summary>
	[HideInInspector]
	public float enemyOld;

	[HideInInspector]
	public float enemyInputX;

	[HideInInspector]
	public float enemyIncrement;

	/// <summary>
	/// Set by AttachGyro; read in Update only when a gyro mode is on.
	/// </summary>
	[HideInInspector]
	public Gyroscope gyro;

	/// <summary>
	/// Yaw base used in plain gyro mode, and the reference rotation applied to the gyroscope
	/// attitude; both are set by AttachGyro.
	/// </summary>
	[HideInInspector]
	public Quaternion cameraBase = Quaternion.identity;

	[HideInInspector]
	public Quaternion referenceRotation = Quaternion.identity;

	/// <summary>
	/// Target rotation built this frame from input and gyro; camRotation is the rotation actually
	/// used, reached directly or by inertial Slerp.
	/// </summary>
	[HideInInspector]
	public Quaternion gyroRotation = Quaternion.identity;

	[HideInInspector]
	public Quaternion camRotation = Quaternion.identity;

	/// <summary>
	/// Toggled by Run; starts as the opposite of defaultIsWalk.
	/// </summary>
	[HideInInspector]
	public bool run;

	[HideInInspector]
	public bool crouch;

	[HideInInspector]
	public bool aim;

	[HideInInspector]
	public bool shoot;

	[HideInInspector]
	public bool gunIsEmpty;

	/// <summary>
	/// When true, Update stops any idle animation every frame.
	/// </summary>
	[HideInInspector]
	public bool stopWaiting;

	/// <summary>
	/// True while an idle clip is playing; it also blocks the head-look restore and the left-hand
	/// IK unless includingIdle is set.
	/// </summary>
	[HideInInspector]
	public bool waiting;

	[HideInInspector]
	public bool reloading;

	[HideInInspector]
	public bool weaponChanged;

	[HideInInspector]
	public bool deactivate;

	/// <summary>
	/// Set while a damage animation stops the player, or after death; it removes CharacterMotor
	/// control.
	/// </summary>
	[HideInInspector]
	public bool cantControl;

	/// <summary>
	/// Remembers that down-sight view was left only because the target was lost, so it can be
	/// brought back once aimed again.
	/// </summary>
	[HideInInspector]
	public bool inSight;

	private Transform t;

	private Animation a;

	private AudioSource au;

	private CharacterController controller;

	private CharacterMotor cm;

	private Player player;

	private TPSCamera tpsCam;

	private FadeGUITexture crosshair;

	private AimWeapons[] aimWeapons;

	private LegAnimator la;

	private ArmIK armIK;

	private HeadLook headLook;

	private HeadLookController headLookControl;

	/// <summary>
	/// Head-look rotation multiplier as found in Start, put back whenever the player is not
	/// shooting, busy or in third person.
	/// </summary>
	private float headLookRotation;

	private bool iCadeFire;

	private bool iCadeFireDown;

	/// <summary>
	/// Top-of-ladder object that got ToggleTop on entry; OffLadder sends it ToggleTop again.
	/// </summary>
	private GameObject ladderTop;

	/// <summary>
	/// 1 when fully grounded, fading to 0 in jumps, falls, ladders, slides and hit animations; it
	/// scales every locomotion group weight, and Crouch only works at exactly 1.
	/// </summary>
	private float groundedWeight = 1f;

	/// <summary>
	/// Blend shares in the range 0 to 1 for crouch stance, aim pose and fire pose, moved by
	/// CrossFadeUp and CrossFadeDown.
	/// </summary>
	private float crouchWeight;

	private float aimWeight;

	private float fireWeight;

	/// <summary>
	/// True while MovePlayer or DeactivateBomb runs; Update then skips player movement input.
	/// </summary>
	private bool moved;

	/// <summary>
	/// This component's own grounded state; comparing it with cm.grounded shows takeoff and
	/// landing.
	/// </summary>
	private bool grounded = true;

	private bool sliding;

	/// <summary>
	/// True when off any ladder; OnTriggerStay only starts climbing while it is set, so climbing
	/// starts once per ladder.
	/// </summary>
	private bool offLadder = true;

	/// <summary>
	/// Firing needs this, which a Fire1 press only sets after aim is already on, so the press that
	/// starts aiming never shoots.
	/// </summary>
	private bool readyToFire;

	/// <summary>
	/// Stamp of the last aim start or shot; aimTime is measured from it.
	/// </summary>
	private float lastFireTime;

	/// <summary>
	/// Standing controller and visual values captured in Start for Crouch to restore.
	/// </summary>
	private float currControllerHeight;

	private float currControllerCenterY;

	private float currPlayerObjectY;

	/// <summary>
	/// Target local y of the visual player object; Update eases toward it with SmoothDamp, using
	/// playerObjectVelocity as the damping state.
	/// </summary>
	private float playerObjectPos;

	private float playerObjectVelocity;

	/// <summary>
	/// Audio volume as found in Start, reused for one-shots and restored after rest and idle
	/// sounds.
	/// </summary>
	private float vol;

	private Quaternion calibration = Quaternion.identity;

	/// <summary>
	/// Base orientation for the gyroscope, a 90 degree pitch, inverted together with calibration in
	/// RecalculateReferenceRotation.
	/// </summary>
	private Quaternion baseOrientation = Quaternion.Euler(90f, 0f, 0f);

	/// <summary>
	/// Smoothed gyroscope attitude carried from frame to frame.
	/// </summary>
	private Quaternion gyroFiltered = Quaternion.identity;

	public void Start()
	{
		t = transform;
		a = GetComponent<Animation>();
		player = GetComponent<Player>();
		// The Player component must already hold its audio source, motor, camera, controller and
		// head-look references when this runs.
		au = player.au;
		cm = player.cm;
		tpsCam = player.tpsCam;
		controller = player.controller;
		headLookControl = player.headLookControl;
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		la = GetComponent<LegAnimator>();
		armIK = GetComponent<ArmIK>();
		headLook = GetComponent<HeadLook>();
		if (headLook != null)
		{
			headLookRotation = headLook.rotationMultiplier;
		}
		if (player.playerGUI.crosshairGUI != null)
		{
			crosshair = player.playerGUI.crosshairGUI.gameObject.GetComponent<FadeGUITexture>();
		}
		// Seeds look angles from the current rotation so the camera does not snap on the first
		// frame.
		inputX = t.localRotation.eulerAngles.y;
		inputY = t.localRotation.eulerAngles.x;
		desuredX = inputX;
		// currWalkMultiplier keeps the configured walk speed factor; when running is the default,
		// walkMultiplier starts at full speed 1.
		run = !tpsMovement.defaultIsWalk;
		tpsMovement.currWalkMultiplier = tpsMovement.walkMultiplier;
		if (!tpsMovement.defaultIsWalk)
		{
			tpsMovement.walkMultiplier = 1f;
		}
		// Kept so landing can restore the normal jump height after SuperJump raised it.
		tpsJumping.currJumpHeight = cm.jumping.baseHeight;
		currControllerHeight = controller.height;
		currControllerCenterY = controller.center.y;
		currPlayerObjectY = player.playerTransform.localPosition.y;
		playerObjectPos = currPlayerObjectY;
		vol = au.volume;
		if (GameStatus.useGyro || GameStatus.headsetMode)
		{
			AttachGyro(true);
		}
		// A slot marked as having a weapon but with no weapon object starts in the aim pose.
		if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon)
		{
			aim = true;
		}
		// Copies each slot's clips under names ending in the slot index, for example "reload0" and
		// "creload0", on layer 3 and masked to the spine; Reloading and WeaponChanged rebuild
		// these names from player.currentWeapon.
		for (int i = 0; i < tpsAnims.Length; i++)
		{
			SetupAnimation(tpsAnims[i].reloadAnim, "reload" + i, 3, spine);
			SetupAnimation(tpsAnims[i].crouchReloadAnim, "creload" + i, 3, spine);
			SetupAnimation(tpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 3, spine);
			SetupAnimation(tpsAnims[i].crouchChangeWeapon, "cchangeWeapon" + i, 3, spine);
		}
		SetupAnimation(deactivateAnimation, "deactivateUpperBody", 2, spine);
		// Ladder and slide clips hold their last frame and sit on layer 1 above base locomotion.
		if (ladderClimbAnimation != null)
		{
			a[ladderClimbAnimation.name].wrapMode = WrapMode.ClampForever;
			a[ladderClimbAnimation.name].layer = 1;
		}
		if (slidingAnimation != null)
		{
			a[slidingAnimation.name].wrapMode = WrapMode.ClampForever;
			a[slidingAnimation.name].layer = 1;
		}
		// An empty front array stands for an incomplete set: if any of back, left or right is
		// missing, the front array is cleared, and both the setup below and PlayDamageAnim only
		// test the front length. Example: no impactLeft clips disables light hits entirely.
		if (tpsDamage.impactBack.Length == 0 || tpsDamage.impactLeft.Length == 0 || tpsDamage.impactRight.Length == 0)
		{
			tpsDamage.impactFront = new AnimationClip[0];
		}
		if (tpsDamage.impactHeavyBack.Length == 0 || tpsDamage.impactHeavyLeft.Length == 0 || tpsDamage.impactHeavyRight.Length == 0)
		{
			tpsDamage.impactHeavyFront = new AnimationClip[0];
		}
		if (tpsDamage.deathBack.Length == 0 || tpsDamage.deathLeft.Length == 0 || tpsDamage.deathRight.Length == 0)
		{
			tpsDamage.deathFront = new AnimationClip[0];
		}
		// Layer 100 puts hit and death clips above every other layer used here.
		if (tpsDamage.impactFront.Length != 0)
		{
			SetupAnimations(tpsDamage.impactFront, false);
			SetupAnimations(tpsDamage.impactBack, false);
			SetupAnimations(tpsDamage.impactLeft, false);
			SetupAnimations(tpsDamage.impactRight, false);
		}
		if (tpsDamage.impactHeavyFront.Length != 0)
		{
			SetupAnimations(tpsDamage.impactHeavyFront, false);
			SetupAnimations(tpsDamage.impactHeavyBack, false);
			SetupAnimations(tpsDamage.impactHeavyLeft, false);
			SetupAnimations(tpsDamage.impactHeavyRight, false);
		}
		if (tpsDamage.deathFront.Length != 0)
		{
			SetupAnimations(tpsDamage.deathFront, false);
			SetupAnimations(tpsDamage.deathBack, false);
			SetupAnimations(tpsDamage.deathLeft, false);
			SetupAnimations(tpsDamage.deathRight, false);
		}
		// Jump handling in Update, Jump and SuperJump all depends on doJumping, which only turns
		// on when a jump clip is assigned.
		if (tpsJumping.jumpingAnimation != null)
		{
			a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.PingPong;
			a[tpsJumping.jumpingAnimation.name].layer = 1;
			tpsJumping.doJumping = true;
		}
		// With idleAnimSpine set, each idle clip is copied as "idleAnimation0", "idleAnimation1"
		// and so on, masked to that bone on layer 2; otherwise the clip's own state goes to layer
		// 1.
		if (tpsIdle.idleAnimations.Length != 0)
		{
			for (int i = 0; i < tpsIdle.idleAnimations.Length; i++)
			{
				if (tpsIdle.idleAnimSpine != null)
				{
					SetupAnimation(tpsIdle.idleAnimations[i], "idleAnimation" + i, 2, tpsIdle.idleAnimSpine);
				}
				else
				{
					a[tpsIdle.idleAnimations[i].name].layer = 1;
				}
			}
			tpsIdle.doWaiting = true;
		}
		// Starts from the same cleared state used after respawn.
		IsDead();
		a.playAutomatically = false;
		la.startAutomatically = true;
	}

	/// <summary>
	/// Adds a renamed copy of the clip; with a null clip nothing is added, so later lookups of that
	/// name give null, which Reloading checks for. ClampForever holds the last frame until the clip
	/// is stopped.
	/// </summary>
	public void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
	{
		if (animationClip != null)
		{
			a.AddClip(animationClip, newName);
			if (animSpine != null)
			{
				a[newName].AddMixingTransform(animSpine);
			}
			a[newName].wrapMode = WrapMode.ClampForever;
			a[newName].layer = animLayer;
		}
	}

	/// <summary>
	/// Changes the existing states named after each clip rather than adding copies, so the clips
	/// must already be on the Animation component; Start always passes false for additive.
	/// </summary>
	public void SetupAnimations(AnimationClip[] damageAnimations, bool additive)
	{
		foreach (AnimationClip uaa in damageAnimations)
		{
			a[uaa.name].wrapMode = WrapMode.PingPong;
			if (additive)
			{
				a[uaa.name].blendMode = AnimationBlendMode.Additive;
			}
			a[uaa.name].layer = 100;
		}
	}

	public void OnEnable()
	{
		// t is still null when OnEnable runs before Start, so IsDead only runs here on later
		// re-enables; the idle timer is reset every time.
		if (t != null)
		{
			IsDead();
		}
		StopIdle();
	}

	public void Update()
	{
		// Skips the frame while paused, since the fades below divide by a zero deltaTime.
		if (Time.deltaTime == 0f || Time.timeScale == 0f)
		{
			return;
		}
		// Control needs hit points, no damage lock, and either visible GUI or a scripted move in
		// progress.
		cm.canControl = player.playerHealth.hitPoints > 0 && !cantControl && (!LevelStatus.pauseMenu.hideGUI || moved);
		busy = cm.ladderClimbing || sliding || reloading || weaponChanged || deactivate || tpsDamage.noRepeat || (LevelStatus.pauseMenu.hideGUI && !moved) || LevelStatus.pauseMenu.showDestination;
		Vector2 inputVectorL = Vector2.zero;
		Vector2 inputVectorR = Vector2.zero;
		if (!LevelStatus.pauseMenu.hideGUI)
		{
			// Touch uses the camera joystick; otherwise mouse and two extra axes are summed and
			// scaled by mouseMultiplier, then by fovMultiplier and sensitivity. Example: Mouse X
			// 2, multiplier 1, fov 1, sensitivity 3 adds 6 degrees of yaw. Pitch is subtracted so
			// pushing up looks up.
			desuredX += ((Input.touchCount != 0) ? ((tpsCam.cameraJoystick != null) ? tpsCam.cameraJoystick.position.x : 0f) : ((Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4") + inputVectorR.x) * LevelStatus.gameStatus.mouseMultiplier)) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityX;
			inputY -= ((Input.touchCount != 0) ? ((tpsCam.cameraJoystick != null) ? tpsCam.cameraJoystick.position.y : 0f) : ((Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4") + inputVectorR.y) * LevelStatus.gameStatus.mouseMultiplier)) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityY;
		}
		// When a new enemy appears, the flat direction from camera to enemy is stored as a
		// reference; each frame only the change of that yaw since the last frame is taken off
		// desuredX, so the view follows the enemy while keeping the player's own input. Example:
		// reference yaw 30, now 20, so enemyInputX is 10; last frame 6, so 4 degrees come off.
		if (PlayerSpeech.fightOn)
		{
			if (PlayerSpeech.enemy != null)
			{
				if (PlayerSpeech.enemy != PlayerSpeech.currEnemy)
				{
					PlayerSpeech.currEnemy = PlayerSpeech.enemy;
					PlayerSpeech.fightCamDir = PlayerSpeech.enemy.root.position - player.camTransform.position;
					PlayerSpeech.fightCamDir.y = 0f;
					PlayerSpeech.fightCamRot = Quaternion.LookRotation(PlayerSpeech.fightCamDir, Vector3.up);
					enemyOld = 0f;
					enemyInputX = 0f;
				}
				if (PlayerSpeech.currEnemy == PlayerSpeech.enemy)
				{
					PlayerSpeech.fightCamNewDir = PlayerSpeech.enemy.root.position - player.camTransform.position;
					PlayerSpeech.fightCamNewDir.y = 0f;
					PlayerSpeech.fightCamNewRot = Quaternion.LookRotation(PlayerSpeech.fightCamNewDir, Vector3.up);
					enemyOld = enemyInputX;
					enemyInputX = PlayerSpeech.fightCamRot.eulerAngles.y - PlayerSpeech.fightCamNewRot.eulerAngles.y;
					enemyIncrement = enemyInputX - enemyOld;
					desuredX -= enemyIncrement;
					inputX = desuredX;
				}
			}
			else
			{
				PlayerSpeech.currEnemy = null;
				inputX = desuredX;
				enemyOld = 0f;
				enemyInputX = 0f;
			}
		}
		else
		{
			PlayerSpeech.currEnemy = null;
			inputX = desuredX;
			enemyOld = 0f;
			enemyInputX = 0f;
		}
		if ((GameStatus.useGyro && GameStatus.fullVR) || GameStatus.headsetMode)
		{
			// Full-VR or headset mode smooths the attitude with Slerp unless gyroSmoothing is 1.
			// Headset adds only input yaw, fingerRotation adds yaw and pitch, and otherwise the
			// fixed cameraBase yaw is used.
			Quaternion qInputY = Quaternion.Euler(inputY, 0f, 0f);
			Quaternion qInputX = Quaternion.Euler(0f, inputX, 0f);
			gyroFiltered = ((GameStatus.gyroSmoothing != 1f) ? Quaternion.Slerp(gyroFiltered, gyro.attitude, GameStatus.gyroSmoothing) : gyro.attitude);
			if (GameStatus.headsetMode)
			{
				gyroRotation = qInputX * ConvertRotation(referenceRotation * gyroFiltered);
			}
			else if (GameStatus.fingerRotation)
			{
				gyroRotation = qInputX * ConvertRotation(referenceRotation * gyroFiltered) * qInputY;
			}
			else
			{
				gyroRotation = cameraBase * ConvertRotation(referenceRotation * gyroFiltered);
			}
		}
		else
		{
			if (GameStatus.useGyro)
			{
				// Outside full VR the unbiased gyro rotation rate adds to yaw and pitch like mouse
				// input, and pitch is clamped to the camera limits.
				inputX -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
				inputY -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
			}
			inputY = ClampAngle(inputY, tpsCam.yMinLimit, tpsCam.yMaxLimit);
			gyroRotation = Quaternion.Euler(inputY, inputX, 0f);
		}
		// Offsets decay at a quarter of the inertial speed; with inertia they are folded into the
		// target and camRotation eases toward it.
		x = Mathf.Lerp(x, 0f, Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f);
		y = Mathf.Lerp(y, 0f, Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f);
		if (tpsCam.inertia)
		{
			gyroRotation *= Quaternion.Euler(y, x, 0f);
			camRotation = Quaternion.Slerp(camRotation, gyroRotation, Time.deltaTime * tpsCam.maxInertialSpeed);
		}
		else
		{
			camRotation = gyroRotation * Quaternion.Euler(y, x, 0f);
		}
		// Player input moves the body only when no scripted move or hit animation is running.
		if (!moved && !tpsDamage.noRepeat)
		{
			Vector3 movement = Vector3.zero;
			// Camera-relative input is built in the player's local frame, with x for strafe and z
			// for forward, or y for up on a ladder; later lines turn it by t.rotation.
			bool cameraRelative = PlayerSpeech.autoAim ? (!tpsCam.startThirdPerson || TPSCamera.downSight) : (!GameStatus.combinedControls || (aim && !busy) || !tpsCam.startThirdPerson || TPSCamera.downSight);
			if (cameraRelative)
			{
				if (Input.touchCount == 0)
				{
					movement = (cm.ladderClimbing ? new Vector3(0f, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2") + inputVectorL.y, 0f) : new Vector3(Input.GetAxis("Horizontal") + Input.GetAxis("Horizontal2") + inputVectorL.x, 0f, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2") + inputVectorL.y));
				}
				else if (tpsMovement.movementJoystick != null)
				{
					movement = (cm.ladderClimbing ? new Vector3(0f, tpsMovement.movementJoystick.position.y, 0f) : new Vector3(tpsMovement.movementJoystick.position.x, 0f, tpsMovement.movementJoystick.position.y));
				}
			}
			else if (GameStatus.combinedControls || (PlayerSpeech.autoAim && tpsCam.startThirdPerson && !TPSCamera.downSight))
			{
				if (Input.touchCount == 0)
				{
					// Combined controls lay input on the screen plane, with x right and y up; on a
					// ladder vertical input goes to minus z, which the view rotation below turns
					// into world up.
					movement = (cm.ladderClimbing ? new Vector3(0f, 0f, -(Input.GetAxis("Vertical") + Input.GetAxis("Vertical2") + inputVectorL.y)) : new Vector3(Input.GetAxis("Horizontal") + Input.GetAxis("Horizontal2") + inputVectorL.x, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2") + inputVectorL.y, 0f));
				}
				else if (tpsMovement.movementJoystick != null)
				{
					movement = (cm.ladderClimbing ? new Vector3(0f, 0f, -tpsMovement.movementJoystick.position.y) : new Vector3(tpsMovement.movementJoystick.position.x, tpsMovement.movementJoystick.position.y, 0f));
				}
			}
			// Make sure the length of the vector never exceeds 1
			if (movement != Vector3.zero)
			{
				// Rescales so small inputs stay gentle and diagonals cap at 1. Example: magnitude
				// 0.5 gives 0.25; (1, 0, 1) has magnitude about 1.41 and gives 1.
				float magnitude = movement.magnitude;
				movement /= magnitude;
				magnitude = Mathf.Min(1f, magnitude);
				// Make it a bit easier to reach maximum velocity
				magnitude *= magnitude;
				movement *= magnitude;
			}
			bool relativeToView = PlayerSpeech.autoAim ? (tpsCam.startThirdPerson && !TPSCamera.downSight) : (GameStatus.combinedControls && (!aim || busy) && tpsCam.startThirdPerson && !TPSCamera.downSight);
			if (relativeToView)
			{
				// Transform the vector for the camera look, avoiding the pitch
				movement = (PlayerSpeech.fightOn ? PlayerSpeech.enemyRotation : camRotation) * movement;
				Quaternion q = Quaternion.FromToRotation((PlayerSpeech.fightOn ? PlayerSpeech.enemyRotation : camRotation) * -Vector3.forward, t.up);
				movement = q * movement;
			}
			// Walk speed applies when (shift held or run off) differs from defaultIsWalk;
			// otherwise full speed, or rationed running if hunger damage is on. Example:
			// defaultIsWalk false, run on, no shift gives false against false, so full speed.
			if ((Input.GetKey("left shift") || Input.GetKey("right shift") || !run) != tpsMovement.defaultIsWalk)
			{
				tpsMovement.walkMultiplier = tpsMovement.currWalkMultiplier;
			}
			else if (!player.playerHealth.hungerDamage)
			{
				tpsMovement.walkMultiplier = 1f;
			}
			else if (tpsMovement.walkMultiplier == tpsMovement.currWalkMultiplier || movement == Vector3.zero)
			{
				if (Time.time - tpsMovement.lastRestTime > tpsMovement.minRestTime / Mathf.Clamp(player.playerHealth.foodFraction, 0.25f, 1f))
				{
					tpsMovement.lastRunTime = Time.time;
					tpsMovement.walkMultiplier = 1f;
				}
				// The rest sound plays while resting but pauses in third person without
				// down-sight, during speech or underwater; it is cleared and stopped on the frame
				// running resumes, or when food is gone.
				if (tpsMovement.restSound != null && au.clip == tpsMovement.restSound)
				{
					if (Time.time != tpsMovement.lastRunTime && player.playerHealth.foodAmount > 0)
					{
						if ((tpsCam.startThirdPerson && !TPSCamera.downSight) || PlayerSpeech.playing || player.underWater)
						{
							au.Pause();
						}
						else if (!au.isPlaying && !PlayerSpeech.playing && !player.underWater)
						{
							au.volume = vol;
							au.Play();
						}
					}
					else if (au.isPlaying)
					{
						au.clip = null;
						au.volume = vol;
						au.Stop();
					}
				}
			}
			else if (player.playerHealth.foodFraction < 0.9f && Time.time - tpsMovement.lastRunTime > player.playerHealth.foodFraction * tpsMovement.maxRunTime)
			{
				tpsMovement.lastRestTime = Time.time;
				tpsMovement.walkMultiplier = tpsMovement.currWalkMultiplier;
				if (tpsMovement.restSound != null && !au.isPlaying && player.playerHealth.foodAmount > 0)
				{
					au.clip = tpsMovement.restSound;
				}
			}
			// Factors stack. Example: walk 0.5 and crouch 0.5 give 0.25. With healthAffectsSpeed
			// at 30% health the factor is 0.6, not below minHealthMultiplier, and 1 above 50%.
			movement *= tpsMovement.walkMultiplier;
			// Adjust speed based on situation
			if (crouch)
			{
				movement *= tpsMovement.crouchMultiplier;
			}
			else if (aim || reloading || weaponChanged)
			{
				movement *= tpsMovement.aimMultiplier;
			}
			if ((player.waterScript != null && player.waterScript.waterDepth > tpsMovement.depthToReduceSpeed) || player.underWater)
			{
				movement *= tpsMovement.waterMultiplier;
			}
			if (player.playerHealth.healthAffectsSpeed)
			{
				movement *= Mathf.Clamp(player.playerHealth.healthFraction * 2f, tpsMovement.minHealthMultiplier, 1f);
			}
			if (Time.timeScale != 1f)
			{
				movement /= Time.timeScale / tpsMovement.waterMultiplier;
			}
			// Local input is turned into world space by the body rotation, except in auto-aim
			// third person where it is already world space. The body yaw eases toward the camera
			// or enemy yaw, at a third of the normal rate while aiming.
			if (!GameStatus.combinedControls || (aim && !busy) || !tpsCam.startThirdPerson || TPSCamera.downSight)
			{
				if (PlayerSpeech.autoAim && tpsCam.startThirdPerson && !TPSCamera.downSight)
				{
					cm.inputMoveDirection = movement;
				}
				else
				{
					cm.inputMoveDirection = t.rotation * movement;
				}
				float newRot = Mathf.LerpAngle(t.localRotation.eulerAngles.y, (!(PlayerSpeech.autoAim && tpsCam.startThirdPerson && !TPSCamera.downSight)) ? camRotation.eulerAngles.y : PlayerSpeech.enemyRotation.eulerAngles.y, (aim && !busy) ? (Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f) : (Time.deltaTime * tpsCam.maxInertialSpeed * 0.75f));
				Vector3 euler = t.localRotation.eulerAngles;
				t.localRotation = Quaternion.Euler(euler.x, newRot, euler.z);
			}
			else if (GameStatus.combinedControls)
			{
				// Combined controls feed the world-space direction directly and turn the body
				// toward it, except on ladders.
				cm.inputMoveDirection = movement;
				if (!cm.ladderClimbing)
				{
					UpdateFacingDirection(movement);
				}
			}
		}
		// Lets other components on this object run their per-frame logic after movement input is
		// set.
		BroadcastMessage("Update2", SendMessageOptions.DontRequireReceiver);
		if (ladderClimbAnimation != null && cm.ladderClimbing)
		{
			a.CrossFade(ladderClimbAnimation.name, 0.2f);
			// Clip speed follows vertical velocity clamped to -1 and 1, so going down plays
			// backward and pausing on the ladder freezes the clip.
			a[ladderClimbAnimation.name].speed = Mathf.Clamp(controller.velocity.y, -1f, 1f);
		}
		else if (ladderClimbAnimation != null)
		{
			a.Stop(ladderClimbAnimation.name);
		}
		// The slide clip starts once per slide, only while grounded, and zeroes head-look effects;
		// it stops when the motor stops sliding.
		if (slidingAnimation != null && cm.IsSliding() && !sliding && grounded)
		{
			a.CrossFade(slidingAnimation.name, 0.2f);
			for (int i = 0; i < headLookControl.segments.Length; i++)
			{
				headLookControl.segments[i].effect = 0f;
			}
			sliding = true;
		}
		else if (slidingAnimation != null && !cm.IsSliding() && sliding && grounded)
		{
			a.Stop(slidingAnimation.name);
			sliding = false;
		}
		if (tpsJumping.doJumping)
		{
			if (tpsMovement.jumpJoystick != null)
			{
				// A jump-joystick double tap released while aiming drops aim and remembers
				// down-sight; a held double tap while not aiming jumps. canJump blocks repeats
				// until taps reset to zero with the finger lifted.
				if (aim && tpsMovement.jumpJoystick.tapCount == 2 && !tpsMovement.jumpJoystick.IsFingerDown())
				{
					if (TPSCamera.downSight)
					{
						TPSCamera.downSight = false;
						inSight = true;
					}
					aim = false;
				}
				else if (!aim && tpsJumping.canJump && tpsMovement.jumpJoystick.tapCount == 2 && tpsMovement.jumpJoystick.IsFingerDown())
				{
					Jump();
					tpsJumping.canJump = false;
				}
				if (tpsMovement.jumpJoystick.tapCount == 0 && !tpsMovement.jumpJoystick.IsFingerDown())
				{
					tpsJumping.canJump = true;
				}
			}
			// doJump, set by Jump or SuperJump, is consumed on the next grounded frame.
			cm.inputJump = Input.GetButton("Jump") || tpsJumping.doJump;
			if (grounded)
			{
				if (Input.GetButtonDown("Jump") || tpsJumping.doJump)
				{
					tpsJumping.doJump = false;
					cm.ladderClimbing = false;
					grounded = false;
					tpsJumping.jump = true;
					tpsJumping.startingHeight = t.position.y;
					if (tpsJumping.jumpingSound != null && !player.underWater)
					{
						au.PlayOneShot(tpsJumping.jumpingSound, vol);
					}
					// PingPong for the clip while we are in the air
					a.CrossFade(tpsJumping.jumpingAnimation.name, 0.1f);
					a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
					a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.PingPong;
				}
				else if (grounded && !cm.grounded)
				{
					tpsJumping.startingHeight = t.position.y;
					grounded = false;
				}
			}
			else if (!grounded && cm.grounded)
			{
				// Have landed from a jump or have fallen
				if (tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold))
				{
					a.Stop(tpsJumping.jumpingAnimation.name);
				}
				if (!cm.ladderClimbing)
				{
					offLadder = true;
				}
				// Landing effects need more air time than fallTimeThreshold. A drop of deadHeight
				// or more deals twice maximum hit points, and injuredHeight or more deals half; a
				// super jump lands without damage.
				if (tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold)
				{
					if (tpsJumping.landingSound != null && !player.inWater && !player.underWater)
					{
						au.PlayOneShot(tpsJumping.landingSound, vol);
					}
					if (tpsJumping.fallingDamage && !tpsJumping.superJump && !player.underWater)
					{
						if (Mathf.Abs(tpsJumping.startingHeight - t.position.y) >= tpsJumping.deadHeight)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(2f * player.playerHealth.maximumHitPoints, controller.velocity, DamageType.Fall, false));
						}
						else if (Mathf.Abs(tpsJumping.startingHeight - t.position.y) >= tpsJumping.injuredHeight)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(0.5f * player.playerHealth.maximumHitPoints, controller.velocity, DamageType.Fall, false));
						}
					}
				}
				tpsJumping.fallingTimer = 0f;
				tpsJumping.jump = false;
				tpsJumping.superJump = false;
				// Restores the normal jump height after a super jump.
				cm.jumping.baseHeight = tpsJumping.currJumpHeight;
				grounded = true;
			}
			else if (!grounded && tpsJumping.fallingTimer < tpsJumping.fallTimeThreshold)
			{
				// The player is in the air, so advance the falling timer
				tpsJumping.fallingTimer += Time.deltaTime;
				if (tpsJumping.fallingTimer >= tpsJumping.fallTimeThreshold && !tpsJumping.jump)
				{
					a.CrossFade(tpsJumping.jumpingAnimation.name, 0.2f);
					a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
					a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.PingPong;
				}
			}
			else if (!grounded && t.position.y > tpsJumping.startingHeight)
			{
				// Past the threshold, the highest point reached becomes the start height, so a
				// fall is measured from the top.
				tpsJumping.startingHeight = t.position.y;
			}
		}
		// Idle animations
		if (tpsIdle.doWaiting)
		{
			// Any activity stops the idle clip and restarts the timer through StopIdle, so the
			// threshold counts from the last activity.
			if ((!LevelStatus.introIsPlaying && busy) || aim || crouch || controller.velocity.magnitude > 0.01f || groundedWeight < 1f || stopWaiting)
			{
				StopIdle();
			}
			// A new random idle starts when the threshold has passed, during the intro, or once
			// the current clip's time reaches its length. The same index picks the sound, so a
			// non-empty idleSounds needs at least as many entries as idleAnimations.
			if ((!waiting && ((LevelStatus.introIsPlaying && !moved && !stopWaiting) || Time.time > tpsIdle.idleTimer + tpsIdle.idleTimeThreshold)) || (waiting && a[tpsIdle.waitingAnimation].time >= a[tpsIdle.waitingAnimation].length))
			{
				int randomIdle = UnityEngine.Random.Range(0, tpsIdle.idleAnimations.Length);
				if (tpsIdle.idleAnimSpine != null)
				{
					tpsIdle.waitingAnimation = a["idleAnimation" + randomIdle].name;
				}
				else
				{
					tpsIdle.waitingAnimation = tpsIdle.idleAnimations[randomIdle].name;
				}
				a[tpsIdle.waitingAnimation].time = 0f;
				a[tpsIdle.waitingAnimation].wrapMode = WrapMode.PingPong;
				a.CrossFade(tpsIdle.waitingAnimation, 0.3f);
				if (tpsIdle.idleSounds.Length != 0 && tpsIdle.idleSounds[randomIdle] != null && !LevelStatus.introIsPlaying)
				{
					au.clip = tpsIdle.idleSounds[randomIdle];
					au.volume = vol;
					au.Play();
				}
				else
				{
					au.Stop();
				}
				waiting = true;
			}
		}
		if (crouch)
		{
			// CrossFadeUp fills in fadeTime seconds; in the air, jumpLandCrouchAmount 4 crouches
			// fully in 0.25 seconds.
			crouchWeight = CrossFadeUp(crouchWeight, 0.3f);
		}
		else if (!grounded && tpsJumping.jumpLandCrouchAmount > 0f)
		{
			crouchWeight = CrossFadeUp(crouchWeight, 1f / tpsJumping.jumpLandCrouchAmount);
		}
		else
		{
			crouchWeight = CrossFadeDown(crouchWeight, 0.35f);
		}
		float tFactor = 1f - crouchWeight;
		if (shoot)
		{
			aimWeight = CrossFadeUp(aimWeight, 0.1f);
			fireWeight = CrossFadeUp(fireWeight, 0.1f);
		}
		else if (aim && !busy && !CameraAimTargets.tooClose && !LevelStatus.pauseMenu.hideGUI)
		{
			aimWeight = CrossFadeUp(aimWeight, 0.15f);
			fireWeight = CrossFadeDown(fireWeight, 0.1f);
		}
		else
		{
			aimWeight = CrossFadeDown(aimWeight, 0.3f);
			fireWeight = CrossFadeDown(fireWeight, 0.1f);
		}
		// sFactor is the non-aim share and rFactor aim without fire. Example: aimWeight 1 and
		// fireWeight 0.4 give rFactor 0.6, so aim and fire poses sum to 1.
		float sFactor = 1f - aimWeight;
		float rFactor = aimWeight - fireWeight;
		if (tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold) || cm.ladderClimbing || sliding || tpsDamage.noRepeat)
		{
			groundedWeight = CrossFadeDown(groundedWeight, 0.2f);
		}
		else
		{
			groundedWeight = CrossFadeUp(groundedWeight, 0.1f);
		}
		// Each current-slot group weight is stance share × pose share × groundedWeight, so the six
		// groups sum to groundedWeight. Example: crouchWeight 0.25, pure aim, grounded gives
		// normal aim 0.75 and crouch aim 0.25. Other slots are zeroed unless they share a group
		// name with the current slot.
		float noLocomotion = 1f;
		for (int i = 0; i < player.weapons.Length; i++)
		{
			if (i == player.currentWeapon)
			{
				a[tpsAnims[i].normalGroup].weight = tFactor * sFactor * groundedWeight;
				if (tpsAnims[i].crouchGroup != string.Empty)
				{
					a[tpsAnims[i].crouchGroup].weight = crouchWeight * sFactor * groundedWeight;
				}
				if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
				{
					if (tpsAnims[i].normalAimGroup != string.Empty)
					{
						a[tpsAnims[i].normalAimGroup].weight = tFactor * rFactor * groundedWeight;
					}
					if (tpsAnims[i].crouchAimGroup != string.Empty)
					{
						a[tpsAnims[i].crouchAimGroup].weight = crouchWeight * rFactor * groundedWeight;
					}
					if (tpsAnims[i].normalFireGroup != string.Empty)
					{
						a[tpsAnims[i].normalFireGroup].weight = tFactor * fireWeight * groundedWeight;
					}
					if (tpsAnims[i].crouchFireGroup != string.Empty)
					{
						a[tpsAnims[i].crouchFireGroup].weight = crouchWeight * fireWeight * groundedWeight;
					}
				}
				if (noLocomotionOnStops)
				{
					if (!crouch)
					{
						// Example: stop clip weights 0.3, 0.2 and 0 leave locomotion at 0.5.
						noLocomotion *= 1f - (a[tpsAnims[i].noLocomotionStand.name].weight + a[tpsAnims[i].noLocomotionStandAim.name].weight + a[tpsAnims[i].noLocomotionStandFire.name].weight);
					}
					else
					{
						noLocomotion *= 1f - (a[tpsAnims[i].noLocomotionCrouch.name].weight + a[tpsAnims[i].noLocomotionCrouchAim.name].weight + a[tpsAnims[i].noLocomotionCrouchFire.name].weight);
					}
				}
			}
			else if (player.weapons.Length > 1)
			{
				if (tpsAnims[i].normalGroup != string.Empty && tpsAnims[i].normalGroup != tpsAnims[player.currentWeapon].normalGroup)
				{
					a[tpsAnims[i].normalGroup].weight = 0f;
				}
				if (tpsAnims[i].crouchGroup != string.Empty && tpsAnims[i].crouchGroup != tpsAnims[player.currentWeapon].crouchGroup)
				{
					a[tpsAnims[i].crouchGroup].weight = 0f;
				}
				if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
				{
					if (tpsAnims[i].normalAimGroup != string.Empty && tpsAnims[i].normalAimGroup != tpsAnims[player.currentWeapon].normalAimGroup)
					{
						a[tpsAnims[i].normalAimGroup].weight = 0f;
					}
					if (tpsAnims[i].crouchAimGroup != string.Empty && tpsAnims[i].crouchAimGroup != tpsAnims[player.currentWeapon].crouchAimGroup)
					{
						a[tpsAnims[i].crouchAimGroup].weight = 0f;
					}
					if (tpsAnims[i].normalFireGroup != string.Empty && tpsAnims[i].normalFireGroup != tpsAnims[player.currentWeapon].normalFireGroup)
					{
						a[tpsAnims[i].normalFireGroup].weight = 0f;
					}
					if (tpsAnims[i].crouchFireGroup != string.Empty && tpsAnims[i].crouchFireGroup != tpsAnims[player.currentWeapon].crouchFireGroup)
					{
						a[tpsAnims[i].crouchFireGroup].weight = 0f;
					}
				}
			}
		}
		if (noLocomotionOnStops)
		{
			a["LocomotionSystem"].weight = noLocomotion;
		}
		if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
		{
			// Drop the weapon
			if (Input.GetButtonDown("DropWeapon"))
			{
				player.Drop(player.currentWeapon, true);
			}
			// Fire is held with no touches, or the fire joystick is down with at least
			// fireTapCount taps.
			bool tShoot = (Input.touchCount == 0 && (Input.GetButton("Fire1") || iCadeFire)) || (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= tpsMovement.fireTapCount && tpsMovement.fireJoystick.IsFingerDown());
			// The first Fire1 press only enters aim and disarms firing; a press while aiming arms
			// it, and shots need not busy plus either no weapon object or a target aimed and not
			// too close.
			if (!aim && Input.touchCount == 0)
			{
				if (Input.GetButtonDown("Fire1") || iCadeFireDown)
				{
					lastFireTime = Time.time;
					readyToFire = false;
					aim = true;
				}
			}
			else if (aim)
			{
				if (!busy && (player.weapons[player.currentWeapon].weapon == null || (!CameraAimTargets.tooClose && CameraAimTargets.aimed)) && readyToFire && tShoot)
				{
					BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
					lastFireTime = Time.time;
				}
				if (Input.touchCount == 0 && (Input.GetButtonDown("Fire1") || iCadeFireDown))
				{
					readyToFire = true;
				}
			}
			// Weaponless slots take shooting from input; otherwise it mirrors the weapon's own
			// shoot flag.
			shoot = ((player.weapons[player.currentWeapon].weapon == null) ? (readyToFire && !busy && tShoot) : player.weapons[player.currentWeapon].weapon.shoot);
			if (TPSCamera.downSight)
			{
				aim = true;
			}
			if (Input.touchCount == 0)
			{
				// Press the right mouse button to aim
				if ((!aim && Input.GetButtonDown("Fire2")) || Input.GetButton("Zoom"))
				{
					lastFireTime = Time.time;
					aim = true;
				}
				else if (aim && Input.GetButtonDown("Fire2") && !Input.GetButton("Zoom"))
				{
					aim = false;
				}
			}
			// The aim joystick works like the jump joystick's double tap, and only while the fire
			// joystick has no taps.
			if (tpsMovement.aimJoystick != null && (tpsMovement.fireJoystick == null || tpsMovement.fireJoystick.tapCount == 0))
			{
				if (aim && tpsMovement.canAim && tpsMovement.aimJoystick.tapCount == 2 && !tpsMovement.aimJoystick.IsFingerDown())
				{
					aim = false;
					tpsMovement.canAim = false;
				}
				else if (!aim && tpsMovement.canAim && tpsMovement.aimJoystick.tapCount == 2 && tpsMovement.aimJoystick.IsFingerDown())
				{
					aim = true;
					lastFireTime = Time.time;
					tpsMovement.canAim = false;
				}
				if (tpsMovement.aimJoystick.tapCount == 0 && !tpsMovement.aimJoystick.IsFingerDown())
				{
					tpsMovement.canAim = true;
				}
			}
			if (headLook != null)
			{
				headLook.rotationMultiplier = ((shoot || busy || tpsCam.startThirdPerson) ? 0f : headLookRotation);
			}
			// Crosshair and down-sight follow the target: with no target aimed the crosshair hides
			// and down-sight is left but remembered; when aimed, the crosshair shows and
			// remembered down-sight returns; in sight the crosshair hides and lastFireTime is
			// refreshed so aimTime does not drop aim.
			if (aim && !busy && groundedWeight > 0f)
			{
				if (player.weapons[player.currentWeapon].weapon != null)
				{
					if (!CameraAimTargets.aimed)
					{
						if (crosshair != null)
						{
							crosshair.Fade(false);
						}
						if (TPSCamera.downSight)
						{
							TPSCamera.downSight = false;
							inSight = true;
						}
					}
					else if (!TPSCamera.downSight)
					{
						if (crosshair != null)
						{
							crosshair.Fade(true);
						}
						if (inSight)
						{
							TPSCamera.downSight = true;
						}
					}
					else if (TPSCamera.downSight)
					{
						if (crosshair != null)
						{
							crosshair.Fade(false);
						}
						inSight = false;
						lastFireTime = Time.time;
					}
					if (aimWeapons.Length != 0 && aimWeight > 0f)
					{
						foreach (AimWeapons aW in aimWeapons)
						{
							aW.on = true;
						}
					}
				}
				// Aiming segments follow aimWeight and the rest follow sFactor when a weapon
				// object exists; weaponless slots swap the two.
				for (int i = 0; i < headLookControl.segments.Length; i++)
				{
					if (headLookControl.segments[i].useForAiming)
					{
						headLookControl.segments[i].effect = ((player.weapons[player.currentWeapon].weapon == null) ? sFactor : aimWeight);
					}
					else
					{
						headLookControl.segments[i].effect = ((player.weapons[player.currentWeapon].weapon == null) ? aimWeight : sFactor);
					}
				}
			}
			else
			{
				// Leaving aim disarms firing, so the next aim needs another press before shooting.
				readyToFire = false;
				if (crosshair != null)
				{
					crosshair.Fade(false);
				}
				if (TPSCamera.downSight)
				{
					TPSCamera.downSight = false;
					inSight = true;
				}
				if (aimWeapons.Length != 0)
				{
					foreach (AimWeapons aW in aimWeapons)
					{
						aW.on = false;
					}
				}
				// Head-look returns to the pose weights when free, or fades toward zero while busy
				// or idling; during deactivation it keeps the values DeactivateBomb set.
				if (!busy && groundedWeight > 0f && !waiting && !deactivate)
				{
					for (int i = 0; i < headLookControl.segments.Length; i++)
					{
						headLookControl.segments[i].effect = (headLookControl.segments[i].useForAiming ? aimWeight : sFactor);
					}
				}
				else if (!deactivate)
				{
					for (int i = 0; i < headLookControl.segments.Length; i++)
					{
						headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0f, Time.deltaTime * 3f);
					}
				}
			}
			if (aim && aimTime > 0f && Time.time - lastFireTime > aimTime && controller.velocity.magnitude > 0.3f && player.weapons[player.currentWeapon].weapon != null)
			{
				aim = false;
			}
			// Left-hand IK snaps to the weapon's leftArmPos when aiming or always-snap is set and
			// not busy. In the air this also needs includingJump; on the ground it needs no idle,
			// or includingIdle while idling.
			bool snapHand = (tpsAnims[player.currentWeapon].alwaysSnapHandToWeapon || aim) && !busy;
			if (armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null && snapHand && ((groundedWeight <= 0f ? tpsLeftHand.includingJump : !waiting) || (tpsLeftHand.includingIdle && waiting)))
			{
				armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
				armIK.arms[0].adjustment = 1f;
			}
			else if (armIK != null)
			{
				armIK.arms[0].adjustment = 0f;
			}
		}
		else
		{
			// With no weapon in the slot, aim and shoot are forced off every frame.
			aim = false;
			shoot = false;
			if (!busy && groundedWeight > 0f && !waiting && !deactivate)
			{
				for (int i = 0; i < headLookControl.segments.Length; i++)
				{
					headLookControl.segments[i].effect = (headLookControl.segments[i].useForAiming ? aimWeight : sFactor);
				}
			}
			else if (!deactivate)
			{
				for (int i = 0; i < headLookControl.segments.Length; i++)
				{
					headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0f, Time.deltaTime * 3f);
				}
			}
		}
		// Eases the visual body toward the crouched or standing height over about 0.1 seconds.
		float targetObjectPos = Mathf.SmoothDamp(player.playerTransform.localPosition.y, playerObjectPos, ref playerObjectVelocity, 0.1f);
		Vector3 localPosition = player.playerTransform.localPosition;
		localPosition.y = targetObjectPos;
		player.playerTransform.localPosition = localPosition;
		if (Input.GetButtonDown("Crouch"))
		{
			Crouch();
		}
	}

	/// <summary>
	/// Turns at most maxRotationSpeed degrees per second on the ground, scaled in the air by air
	/// over ground acceleration. Example: 360 with 5 over 20 gives 90 degrees per second.
	/// Directions of length 0.1 or less are ignored, and the result is kept level with the player's
	/// up axis.
	/// </summary>
	public void UpdateFacingDirection(Vector3 facingDirection)
	{
		if (!cm.canControl)
		{
			return;
		}
		if (facingDirection.sqrMagnitude > 0.01f)
		{
			float maxRotation = (cm.grounded ? tpsMovement.maxRotationSpeed : (tpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration));
			Vector3 newFacingDirection = ConstantSlerp(t.forward, facingDirection, maxRotation * Time.deltaTime);
			newFacingDirection = ProjectOntoPlane(newFacingDirection, t.up);
			t.rotation = Quaternion.LookRotation(newFacingDirection, t.up);
		}
	}

	/// <summary>
	/// Removes the part of v along the normal, leaving its component in the plane.
	/// </summary>
	public Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}

	/// <summary>
	/// Steps a fixed angle toward the target. Example: a 6 degree step toward a target 90 degrees
	/// away uses 6/90 of the way. When the vectors coincide and the angle is positive, the division
	/// gives infinity and Min clamps it to 1.
	/// </summary>
	public Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
	{
		float value = Mathf.Min(1f, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, value);
	}

	/// <summary>
	/// A linear ramp that goes from 0 to 1 in fadeTime seconds, clamped to that range. Example: 0.1
	/// seconds at 60 frames per second adds about 0.167 per frame.
	/// </summary>
	public float CrossFadeUp(float weight, float fadeTime)
	{
		return Mathf.Clamp01(weight + Time.deltaTime / fadeTime);
	}

	public float CrossFadeDown(float weight, float fadeTime)
	{
		return Mathf.Clamp01(weight - Time.deltaTime / fadeTime);
	}

	/// <summary>
	/// Coroutine that moves walkMultiplier linearly to the goal over fadeLength seconds, ends at
	/// once if already there, and writes the exact goal at the end.
	/// </summary>
	public IEnumerator CrossFadeMaxSpeed(float goalValue, float fadeLength)
	{
		if (tpsMovement.walkMultiplier == goalValue)
		{
			yield break;
		}
		float startTime = Time.time;
		float startValue = tpsMovement.walkMultiplier;
		while (Time.time < startTime + fadeLength)
		{
			tpsMovement.walkMultiplier = Mathf.Lerp(startValue, goalValue, Mathf.InverseLerp(startTime, startTime + fadeLength, Time.time));
			yield return null;
		}
		tpsMovement.walkMultiplier = goalValue;
	}

	/// <summary>
	/// Only toggles when fully grounded and the slot has a crouch group; it swaps the controller
	/// height and centre and the visual target height. IsDead and DeactivateBomb call it again to
	/// stand back up.
	/// </summary>
	public void Crouch()
	{
		if (groundedWeight != 1f || tpsAnims[player.currentWeapon].crouchGroup == string.Empty)
		{
			return;
		}
		if (!crouch)
		{
			controller.height = crouchedControllerHeight;
			Vector3 controllerCenter = controller.center;
			controllerCenter.y = crouchedControllerCenterY;
			controller.center = controllerCenter;
			playerObjectPos = crouchedPlayerObjectY;
			crouch = true;
		}
		else
		{
			controller.height = currControllerHeight;
			Vector3 controllerCenter = controller.center;
			controllerCenter.y = currControllerCenterY;
			controller.center = controllerCenter;
			playerObjectPos = currPlayerObjectY;
			crouch = false;
		}
	}

	/// <summary>
	/// Toggles aim; entering aim disarms firing until ReadyToFire or a Fire1 press arms it.
	/// </summary>
	public void Aim()
	{
		if (!aim)
		{
			lastFireTime = Time.time;
			readyToFire = false;
			aim = true;
		}
		else
		{
			aim = false;
		}
	}

	/// <summary>
	/// Two-step fire entry: the first call enters aim, and the next one arms firing.
	/// </summary>
	public void ReadyToFire()
	{
		if (!aim)
		{
			lastFireTime = Time.time;
			readyToFire = false;
			aim = true;
		}
		else
		{
			readyToFire = true;
		}
	}

	/// <summary>
	/// Stops the current idle clip, and the sound if idle sounds exist, then restarts the idle
	/// timer.
	/// </summary>
	public void StopIdle()
	{
		if (waiting)
		{
			a.Stop(tpsIdle.waitingAnimation);
			if (tpsIdle.idleSounds.Length != 0)
			{
				au.Stop();
			}
		}
		tpsIdle.idleTimer = Time.time;
		waiting = false;
	}

	/// <summary>
	/// Coroutine that sets moved so Update ignores input, then each frame turns toward the
	/// flattened target and walks along the body's forward. It ends within 5 degrees and
	/// minDistance, and leaves moved set while deactivation runs, since DeactivateBomb clears it
	/// itself.
	/// </summary>
	public IEnumerator MovePlayer(Vector3 position, float minDistance)
	{
		moved = true;
		while (true)
		{
			Vector3 direction = position - t.position;
			direction.y = 0f;
			float angle = Vector3.Angle(t.forward, direction);
			float distance = Vector3.Distance(t.position, position);
			if (angle < 5f && distance <= minDistance)
			{
				cm.inputMoveDirection = Vector3.zero;
				if (!deactivate)
				{
					moved = false;
				}
				yield break;
			}
			Vector3 facingDirection = direction;
			if (facingDirection.magnitude > 1f)
			{
				facingDirection = facingDirection.normalized;
			}
			UpdateFacingDirection(facingDirection);
			Vector3 directionVector = Vector3.forward;
			if (directionVector.magnitude > 1f)
			{
				directionVector = directionVector.normalized;
			}
			if (distance > minDistance)
			{
				cm.inputMoveDirection = t.TransformDirection(directionVector);
			}
			else
			{
				cm.inputMoveDirection = Vector3.zero;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Ignored while busy. It plays the standing or crouched reload copy for the slot, counts
	/// reloadTime down by deltaTime, ends early if the slot changes, stops the clip that was used,
	/// and clears gunIsEmpty and reloading.
	/// </summary>
	public IEnumerator Reloading(float reloadTime)
	{
		if (busy)
		{
			yield break;
		}
		reloading = true;
		int currWeapon = player.currentWeapon;
		if (!crouch && a["reload" + player.currentWeapon] != null)
		{
			a.CrossFade("reload" + player.currentWeapon, 0.3f);
		}
		else if (a["creload" + player.currentWeapon] != null)
		{
			a.CrossFade("creload" + player.currentWeapon, 0.3f);
		}
		while (true)
		{
			reloadTime -= Time.deltaTime;
			if (reloadTime <= 0f || currWeapon != player.currentWeapon)
			{
				if (a["reload" + currWeapon] != null && a.IsPlaying("reload" + currWeapon))
				{
					a.Stop("reload" + currWeapon);
				}
				else if (a["creload" + currWeapon] != null)
				{
					a.Stop("creload" + currWeapon);
				}
				gunIsEmpty = false;
				reloading = false;
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Plays the slot's change clip for either the set change time or the clip length, then stops
	/// it; gunIsEmpty stays set during deactivation.
	/// </summary>
	public IEnumerator WeaponChanged()
	{
		if (a == null)
		{
			yield break;
		}
		weaponChanged = true;
		if (!crouch)
		{
			a.CrossFade("changeWeapon" + player.currentWeapon, 0.3f);
		}
		else
		{
			a.CrossFade("cchangeWeapon" + player.currentWeapon, 0.3f);
		}
		if (tpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(tpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else if (!crouch)
		{
			yield return new WaitForSeconds(a["changeWeapon" + player.currentWeapon].length);
		}
		else if (crouch)
		{
			yield return new WaitForSeconds(a["cchangeWeapon" + player.currentWeapon].length);
		}
		if (a.IsPlaying("changeWeapon" + player.currentWeapon))
		{
			a.Stop("changeWeapon" + player.currentWeapon);
		}
		else
		{
			a.Stop("cchangeWeapon" + player.currentWeapon);
		}
		if (!deactivate)
		{
			gunIsEmpty = false;
		}
		weaponChanged = false;
	}

	/// <summary>
	/// Crouches if possible and notes whether it changed stance; wasCrouch is also true when
	/// crouching is unavailable, so it is not toggled back. It waits out the weapon change, hides
	/// the weapon and plays the upper-body clip at once. The remaining wait is deactivateTime minus
	/// the change time, for example 5 - 1.2 = 3.8 seconds, before restoring the weapon and stance.
	/// </summary>
	public IEnumerator DeactivateBomb(float deactivateTime)
	{
		deactivate = true;
		moved = true;
		aim = false;
		bool wasCrouch = false;
		if (!crouch && tpsAnims[player.currentWeapon].crouchGroup != string.Empty)
		{
			Crouch();
		}
		else
		{
			wasCrouch = true;
		}
		yield return StartCoroutine(WeaponChanged());
		BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
		a.CrossFade("deactivateUpperBody", 0f);
		for (int i = 0; i < headLookControl.segments.Length; i++)
		{
			// Aiming segments go to 0 and the others to 1 while deactivating.
			headLookControl.segments[i].effect = ((!headLookControl.segments[i].useForAiming) ? 1f : 0f);
		}
		if (tpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(deactivateTime - tpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else
		{
			yield return new WaitForSeconds(deactivateTime - a[(crouch ? "cchangeWeapon" : "changeWeapon") + player.currentWeapon].length);
		}
		a.Stop("deactivateUpperBody");
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		if (!wasCrouch)
		{
			Crouch();
		}
		moved = false;
		deactivate = false;
	}

	public IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	{
		// A running hit clip blocks new hits, but a death still goes through.
		if (player.playerHealth.hitPoints > 0 && tpsDamage.noRepeat)
		{
			yield break;
		}
		if ((player.playerHealth.hitPoints > 0 && tpsDamage.impactFront.Length == 0 && tpsDamage.impactHeavyFront.Length == 0) || (player.playerHealth.hitPoints <= 0 && tpsDamage.deathFront.Length == 0))
		{
			yield break;
		}
		// A heavy clip is used when the hit is heavy and a heavy set exists, or when only the
		// heavy set exists.
		bool heavyClip = (damageInfo.heavyDamage && tpsDamage.impactHeavyFront.Length != 0) || (tpsDamage.impactFront.Length == 0 && tpsDamage.impactHeavyFront.Length != 0);
		tpsDamage.noRepeat = true;
		StopIdle();
		// The controller is pushed impactForce along the flat damage direction, and the reversed
		// direction, pointing back toward the source, is turned into local space to pick the side.
		// Example: a hit from ahead gives positive z, so front clips play.
		Vector3 currPos = -damageInfo.direction;
		currPos.y = 0f;
		currPos = currPos.normalized;
		controller.Move(controller.velocity * Time.deltaTime - currPos * tpsDamage.impactForce);
		currPos = t.InverseTransformDirection(currPos);
		if (player.playerHealth.hitPoints <= 0 || tpsDamage.stopOnImpact)
		{
			cantControl = true;
		}
		if (Mathf.Abs(currPos.z) >= Mathf.Abs(currPos.x))
		{
			if (currPos.z > 0f)
			{
				if (player.playerHealth.hitPoints > 0)
				{
					tpsDamage.damageAnimation = (!heavyClip ? tpsDamage.impactFront[UnityEngine.Random.Range(0, tpsDamage.impactFront.Length)] : tpsDamage.impactHeavyFront[UnityEngine.Random.Range(0, tpsDamage.impactHeavyFront.Length)]);
				}
				else if (tpsDamage.deathFront.Length != 0)
				{
					tpsDamage.damageAnimation = tpsDamage.deathFront[UnityEngine.Random.Range(0, tpsDamage.deathFront.Length)];
				}
			}
			else if (player.playerHealth.hitPoints > 0)
			{
				tpsDamage.damageAnimation = (!heavyClip ? tpsDamage.impactBack[UnityEngine.Random.Range(0, tpsDamage.impactBack.Length)] : tpsDamage.impactHeavyBack[UnityEngine.Random.Range(0, tpsDamage.impactHeavyBack.Length)]);
			}
			else if (tpsDamage.deathFront.Length != 0)
			{
				tpsDamage.damageAnimation = tpsDamage.deathBack[UnityEngine.Random.Range(0, tpsDamage.deathBack.Length)];
			}
		}
		else if (currPos.x < 0f)
		{
			if (player.playerHealth.hitPoints > 0)
			{
				tpsDamage.damageAnimation = (!heavyClip ? tpsDamage.impactLeft[UnityEngine.Random.Range(0, tpsDamage.impactLeft.Length)] : tpsDamage.impactHeavyLeft[UnityEngine.Random.Range(0, tpsDamage.impactHeavyLeft.Length)]);
			}
			else if (tpsDamage.deathFront.Length != 0)
			{
				tpsDamage.damageAnimation = tpsDamage.deathLeft[UnityEngine.Random.Range(0, tpsDamage.deathLeft.Length)];
			}
		}
		else if (player.playerHealth.hitPoints > 0)
		{
			tpsDamage.damageAnimation = (!heavyClip ? tpsDamage.impactRight[UnityEngine.Random.Range(0, tpsDamage.impactRight.Length)] : tpsDamage.impactHeavyRight[UnityEngine.Random.Range(0, tpsDamage.impactHeavyRight.Length)]);
		}
		else if (tpsDamage.deathFront.Length != 0)
		{
			tpsDamage.damageAnimation = tpsDamage.deathRight[UnityEngine.Random.Range(0, tpsDamage.deathRight.Length)];
		}
		AnimationState hitState = a[tpsDamage.damageAnimation.name];
		// After a death the clip is never stopped and noRepeat stays set until IsDead runs;
		// deathTime tells the player how long the clip lasts.
		player.deathTime = (player.playerHealth.hitPoints <= 0) ? hitState.length : 0f;
		hitState.time = 0f;
		hitState.wrapMode = WrapMode.PingPong;
		a.CrossFade(tpsDamage.damageAnimation.name, 0.1f);
		yield return new WaitForSeconds(hitState.length);
		if (player.playerHealth.hitPoints > 0)
		{
			a.Stop(tpsDamage.damageAnimation.name);
			if (tpsDamage.stopOnImpact)
			{
				cantControl = false;
			}
			tpsDamage.noRepeat = false;
		}
	}

	/// <summary>
	/// Cleared again by Reloading and WeaponChanged.
	/// </summary>
	public void GunIsEmpty()
	{
		gunIsEmpty = true;
	}

	public void Run()
	{
		run = !run;
	}

	/// <summary>
	/// Only a request; Update performs it on the next grounded frame.
	/// </summary>
	public void Jump()
	{
		if (tpsJumping.doJumping && !tpsJumping.jump)
		{
			tpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Raises the motor's jump height until landing restores currJumpHeight; that landing also
	/// skips fall damage.
	/// </summary>
	public void SuperJump(float superHeight)
	{
		if (tpsJumping.doJumping && !tpsJumping.superJump)
		{
			cm.jumping.baseHeight = superHeight;
			tpsJumping.superJump = true;
			tpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Invoked one second after the top trigger; it notifies the top object again and allows the
	/// next ladder grab.
	/// </summary>
	public void OffLadder()
	{
		offLadder = true;
		ladderTop.SendMessage("ToggleTop");
	}

	/// <summary>
	/// Reaching the top trigger while climbing ends the climb and schedules OffLadder.
	/// </summary>
	public void OnTriggerEnter(Collider col)
	{
		if (!offLadder && col.tag == "TopLadder")
		{
			ladderTop = col.gameObject;
			ladderTop.SendMessage("ToggleTop");
			cm.ladderClimbing = false;
			Invoke("OffLadder", 1f);
			Debug.Log("OffLadder!");
		}
	}

	/// <summary>
	/// The ladder trigger starts climbing once per ladder; in third person the body is turned each
	/// frame to face against the ladder's forward.
	/// </summary>
	public void OnTriggerStay(Collider col)
	{
		if (col.transform.tag == "Ladder")
		{
			if (offLadder)
			{
				cm.ladderClimbing = true;
				Debug.Log("Ladder!");
				offLadder = false;
			}
			if (tpsCam.startThirdPerson)
			{
				UpdateFacingDirection(-col.transform.forward);
			}
		}
	}

	/// <summary>
	/// On attach it calibrates horizontally, takes the player's current yaw as the base and
	/// rebuilds the reference rotation, so the current pose becomes neutral.
	/// </summary>
	public void AttachGyro(bool attach)
	{
		gyro = Input.gyro;
		gyro.enabled = attach;
		if (attach)
		{
			UpdateCalibration(true);
			UpdateCameraBaseRotation(true);
			RecalculateReferenceRotation();
		}
	}

	/// <summary>
	/// The horizontal form uses the player's yaw, or identity when the camera looks straight up or
	/// down; otherwise the full camera rotation is used.
	/// </summary>
	public void UpdateCameraBaseRotation(bool onlyHorizontal)
	{
		if (onlyHorizontal)
		{
			Vector3 forward = tpsCam.transform.forward;
			forward.y = 0f;
			if (forward == Vector3.zero)
			{
				cameraBase = Quaternion.identity;
			}
			else
			{
				cameraBase = Quaternion.Euler(0f, t.localRotation.eulerAngles.y, 0f);
			}
		}
		else
		{
			cameraBase = tpsCam.transform.rotation;
		}
	}

	/// <summary>
	/// The horizontal form keeps only the roll of the device's backward axis about the screen
	/// normal; otherwise the whole attitude becomes the zero point.
	/// </summary>
	public void UpdateCalibration(bool onlyHorizontal)
	{
		if (onlyHorizontal)
		{
			Vector3 fromDir = gyro.attitude * -Vector3.forward;
			fromDir.z = 0f;
			if (fromDir == Vector3.zero)
			{
				calibration = Quaternion.identity;
			}
			else
			{
				calibration = Quaternion.FromToRotation(Vector3.up, fromDir);
			}
		}
		else
		{
			calibration = gyro.attitude;
		}
	}

	/// <summary>
	/// Applied on the left of the filtered attitude in Update, cancelling both the base pitch and
	/// the calibration.
	/// </summary>
	public void RecalculateReferenceRotation()
	{
		referenceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}

	/// <summary>
	/// Negating z and w mirrors the rotation's handedness; Update applies it to the gyroscope
	/// attitude before combining it with input yaw.
	/// </summary>
	public static Quaternion ConvertRotation(Quaternion q)
	{
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}

	/// <summary>
	/// Unwraps one turn beyond ±360 and then clamps. Example: -370 becomes -10 before the clamp.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360f)
		{
			angle += 360f;
		}
		if (angle > 360f)
		{
			angle -= 360f;
		}
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Clears everything from a previous life or enable: look angles match the current rotation,
	/// jump, aim, action and damage flags including the static busy clear, the player stands and
	/// leaves ladders and slides, and speed returns to full.
	/// </summary>
	public void IsDead()
	{
		desuredX = inputX = t.localRotation.eulerAngles.y;
		inputY = t.localRotation.eulerAngles.x;
		x = 0f;
		y = 0f;
		if (tpsJumping.doJumping)
		{
			tpsJumping.fallingTimer = 0f;
			a.Stop(tpsJumping.jumpingAnimation.name);
		}
		aim = false;
		shoot = false;
		busy = false;
		reloading = false;
		weaponChanged = false;
		deactivate = false;
		cantControl = false;
		tpsDamage.noRepeat = false;
		TPSCamera.downSight = false;
		if (crouch)
		{
			Crouch();
		}
		if (cm.ladderClimbing)
		{
			if (ladderClimbAnimation != null)
			{
				a.Stop(ladderClimbAnimation.name);
			}
			offLadder = true;
			cm.ladderClimbing = false;
		}
		if (sliding)
		{
			a.Stop(slidingAnimation.name);
			sliding = false;
		}
		if (tpsDamage.damageAnimation != null)
		{
			a.Stop(tpsDamage.damageAnimation.name);
		}
		tpsMovement.lastRunTime = Time.time;
		tpsMovement.walkMultiplier = 1f;
	}
}
