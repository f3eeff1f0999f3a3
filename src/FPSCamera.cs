/*
 * Drives the first-person camera. Update turns mouse, gamepad or touch-stick input into yaw x and
 * pitch y, smooths them into inertialX and inertialY, and turns the player root toward the yaw. It
 * then applies head bob to headBobObject, builds the camera rotation and moves the crosshair.
 * LateUpdate5 does the down-sight step: it slides downSightObject so the weapon's sightTarget
 * lines up with the camera, and it drives the field of view and the optics messages. currentFOV,
 * taken at Start, is the base the zoom returns to, and Awake sets the game type to first person
 * (before LevelStatus picks the player's camera by it).
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/FPS Camera")]
public class FPSCamera : MonoBehaviour {
	public Joystick  cameraJoystick;
	public float  xSpeed = 20;
	public float  ySpeed = 7.2f;
	public float  yMinLimit = -60;
	public float  yMaxLimit = 60;
	public bool  invertY = true;
	public float  zoomFOV = 40;
	public float  smoothSpeed = 6;
	public bool  inertia = true;
	public float  maxInertialSpeed = 24;
	public Transform  downSightObject;
	public float  downSightSpeed = 0.06f;
	public float  downSightStiffness = 0.04f;
	public bool  headBobEnabled = true;
	public Transform  headBobObject;
	public Vector3  headBobDistance = new Vector3(0.1f, -0.05f, 0.05f);
	public Vector3  headBobRotation = new Vector3(0.5f, 0.25f, 0.25f);
	/// <summary>
	/// x and y accumulate raw yaw and pitch in degrees; inertialX and inertialY trail them and are
	/// what the camera actually shows.
	/// </summary>
	[HideInInspector]
	public float  x;
	[HideInInspector]
	public float  y;
	[HideInInspector]
	public float  inertialX;
	[HideInInspector]
	public float  inertialY;
	[HideInInspector]
	public float  headBobSpeed = 5;
	[System.NonSerialized]
	 public static bool  downSight;
	/// <summary>
	/// downsight is a toggle flipped by DownSight that only requests down-sight; downSight is the
	/// effective state recomputed every Update.
	/// </summary>
	[System.NonSerialized]
	 public static bool  downsight;
	[System.NonSerialized]
	 public static float  fovMultiplier = 1;
	Camera  c;
	Transform  t;
	Transform  tr;
	CharacterController  controller;
	CharacterMotor  cm;
	Player  player;
	FPSAnimation  fpsAnim;
	MonoBehaviour  pauseEffect;
	float  currentFOV;
	float  time;
	Vector3  initialLocalPos;
	Quaternion  initialLocalRot;
	Vector3  originalPosition;
	Vector3  curDownSightObjPos;
	Vector3  camToParentDiff;
	Vector3  downSightDump = Vector3.zero;

	public virtual void  Awake (){
		if (GameStatus.gameType != GameType.FirstPerson) {
			GameStatus.gameType = GameType.FirstPerson;
		}
	}

	public virtual void  Start (){
		c = GetComponent<Camera>();
		t = transform;
		tr = t.root;
		if (headBobObject == null) {
			headBobObject = t;
		}
		controller = tr.GetComponent<CharacterController>();
		cm = tr.GetComponent<CharacterMotor>();
		player = tr.GetComponentInChildren<Player>();
		fpsAnim = tr.GetComponentInChildren<FPSAnimation>();
		currentFOV = c.fieldOfView;
		initialLocalPos = headBobObject.localPosition;
		initialLocalRot = headBobObject.localRotation;
		originalPosition = t.localPosition;
		curDownSightObjPos = downSightObject.localPosition;
		// The parent's position in camera space, used to offset the camera onto the sight while
		// shooting through a scope.
		camToParentDiff = t.InverseTransformPoint(t.parent.position);
	}

	public virtual void  Update (){
		// Paused or frozen frames leave all look, bob and zoom state untouched.
		if (Time.deltaTime == 0 || Time.timeScale == 0) {
			return;
		}
		// Look speed scales with zoom: a base FOV of 60 narrowed to 40 gives 40/60 ≈ 0.67, so
		// aiming slows while zoomed; within 0.1 degrees of the base it stays 1.
		fovMultiplier = Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f ? 1 : c.fieldOfView / currentFOV;
		// The Fire3 zoom applies only when not down the sight; LateUpdate5 eases it back once the
		// button is released.
		if (Input.GetButton("Fire3") && !downSight) {
			c.fieldOfView = Mathf.Lerp(c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
		}
		// Down-sight needs a request (Fire2 with no touches, or the downsight toggle), a current
		// weapon with a sightTarget, and no busy animation. While the animation aims,
		// CameraAimTargets.aimed must also be true.
		downSight = ((Input.touchCount == 0 && Input.GetButton("Fire2")) || downsight) && (player.weapons[player.currentWeapon].weapon != null) && (player.weapons[player.currentWeapon].weapon.sightTarget != null) && (!FPSAnimation.busy) && (!fpsAnim.aim || (fpsAnim.aim && CameraAimTargets.aimed));
		if (!LevelStatus.pauseMenu.hideGUI) {
			// Each axis sum is clamped to [-1, 1] before scaling, so mouse and two gamepad axes
			// together still move at most one unit times sensitivity per frame.
			x += Mathf.Clamp((Input.touchCount == 0 ? Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4") : (cameraJoystick != null ? cameraJoystick.position.x : 0)), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityX;
			y += Mathf.Clamp((Input.touchCount == 0 ? Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4") : (cameraJoystick != null ? cameraJoystick.position.y : 0)), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityY * (invertY ? -1 : 1);
		}
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		// With inertia, the shown angles close deltaTime*maxInertialSpeed of the gap each frame:
		// at 0.016 s and 24 that is about 0.38. Shooting cuts this to a fifth, and pitch is
		// further scaled by the X/Y sensitivity ratio. Without inertia they follow exactly except
		// while shooting.
		if (inertia) {
			inertialX = Mathf.LerpAngle(inertialX, x, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed : Time.deltaTime * maxInertialSpeed * 0.2f);
			inertialY = Mathf.LerpAngle(inertialY, y, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed * GameStatus.mouseSensitivityX / GameStatus.mouseSensitivityY : Time.deltaTime * maxInertialSpeed * 0.2f);
		} else {
			inertialX = (!fpsAnim.shoot ? x : Mathf.LerpAngle(inertialX, x, Time.deltaTime * maxInertialSpeed * 0.2f));
			inertialY = (!fpsAnim.shoot ? y : Mathf.LerpAngle(inertialY, y, Time.deltaTime * maxInertialSpeed * 0.2f));
		}
		// The player root yaws toward x only while fpsAnim.moved is false, at three quarters of
		// the inertial rate when not aiming and one quarter when aiming.
		if (!fpsAnim.moved) {
			tr.localRotation = Quaternion.Euler(tr.localRotation.eulerAngles.x, Mathf.LerpAngle(tr.localRotation.eulerAngles.y, x, (!fpsAnim.aim ? Time.deltaTime * maxInertialSpeed * 0.75f : Time.deltaTime * maxInertialSpeed * 0.25f)), tr.localRotation.eulerAngles.z);
		}
		// The camera as its own head-bob object starts each frame from its rest pose, not from last frame's look
		if (headBobObject == t) t.localRotation = initialLocalRot;
		if (headBobEnabled) {
			if (headBobObject == fpsAnim.playerObject) {
				initialLocalPos.y = fpsAnim.playerObjectPos;
			}
			if (controller.velocity.magnitude > 0.6f && fpsAnim.grounded) {
				time += Time.deltaTime;
				// blend (0 to 1) weights the bob by movement input, using horizontal input on the
				// ground and vertical input on ladders. Each axis below lerps between its rest
				// value and the rest value plus a sine offset.
				var  blend = Mathf.Min(1, (cm.ladderClimbing) ? Mathf.Abs(fpsAnim.directionVector.y) : Mathf.Abs(fpsAnim.directionVector.x) + Mathf.Abs(fpsAnim.directionVector.z));
				var  rotX1 = Mathf.Sin(Time.time * headBobSpeed + Mathf.PI / 2);
				// Vertical and forward bob and pitch run at twice headBobSpeed, so the head dips
				// twice per sideways sway; yaw and roll use the base rate.
				var  rotX2 = Mathf.Sin(Time.time * 2 * headBobSpeed);
				var  rotX3 = Mathf.Sin(Time.time * 2 * headBobSpeed + Mathf.PI / 2);
				var  rotY = Mathf.Sin(Time.time * headBobSpeed);
				var  lx = initialLocalPos.x + (headBobDistance.x * rotX1);
				var  bobX = (initialLocalPos.x * (1 - blend)) + (lx * blend);
				headBobObject.localPosition = new Vector3(bobX, headBobObject.localPosition.y, headBobObject.localPosition.z);
				var  ly = initialLocalPos.y + (headBobDistance.y * rotX2);
				var  bobY = (initialLocalPos.y * (1 - blend)) + (ly * blend);
				headBobObject.localPosition = new Vector3(headBobObject.localPosition.x, bobY, headBobObject.localPosition.z);
				var  lz = initialLocalPos.z + (headBobDistance.z * rotX2);
				var  z = (initialLocalPos.z * (1 - blend)) + (lz * blend);
				headBobObject.localPosition = new Vector3(headBobObject.localPosition.x, headBobObject.localPosition.y, z);
				var  ra1 = initialLocalRot.eulerAngles.x + (headBobRotation.x * rotX3);
				var  a1 = (initialLocalRot.eulerAngles.x * (1 - blend)) + (ra1 * blend);
				headBobObject.localRotation = Quaternion.Euler(a1, headBobObject.localRotation.eulerAngles.y, headBobObject.localRotation.eulerAngles.z);
				var  ra2 = initialLocalRot.eulerAngles.y + (headBobRotation.y * rotY);
				var  a2 = (initialLocalRot.eulerAngles.y * (1 - blend)) + (ra2 * blend);
				headBobObject.localRotation = Quaternion.Euler(headBobObject.localRotation.eulerAngles.x, a2, headBobObject.localRotation.eulerAngles.z);
				var  ra3 = initialLocalRot.eulerAngles.z + (headBobRotation.z * rotY);
				var  a3 = (initialLocalRot.eulerAngles.z * (1 - blend)) + (ra3 * blend);
				headBobObject.localRotation = Quaternion.Euler(headBobObject.localRotation.eulerAngles.x, headBobObject.localRotation.eulerAngles.y, a3);
			} else {
				// Standing still or airborne, the head eases back to its rest pose at six times
				// deltaTime per frame.
				time = 0;
				headBobObject.localPosition = Vector3.Lerp(headBobObject.localPosition, initialLocalPos, Time.deltaTime * 6);
				headBobObject.localRotation = Quaternion.Lerp(headBobObject.localRotation, initialLocalRot, Time.deltaTime * 6);
			}
		}
		// The head-bob object's local Euler angles are added onto the smoothed pitch and yaw, so
		// bob tilts the whole view.
		t.rotation = Quaternion.Euler(inertialY + headBobObject.localRotation.eulerAngles.x, inertialX + headBobObject.localRotation.eulerAngles.y, headBobObject.localRotation.eulerAngles.z);
		// The crosshair drifts to the auto-aim enemy's viewport position, or back to the screen
		// centre (0.5, 0.5).
		CrosshairAnimator.t.position = Vector3.Lerp(CrosshairAnimator.t.position, (PlayerSpeech.autoAim && PlayerSpeech.enemy != null) ? Camera.main.WorldToViewportPoint(PlayerSpeech.enemy.position) : new Vector3(0.5f, 0.5f, 0), Time.deltaTime * smoothSpeed * 1.5f);
	}

	public virtual void  LateUpdate5 (){
		if (downSight) {
			var  weaponSightTarget = player.weapons[player.currentWeapon].weapon.sightTarget;
			var  downSightLocalPos = t.InverseTransformPoint(downSightObject.position);
			var  downSightLocalPos2 = weaponSightTarget.InverseTransformPoint(downSightObject.position);
			// relativePos is the downSightObject local position that puts the sightTarget on the
			// camera. It subtracts the object's offset as seen from the camera and adds its offset
			// as seen from the sight target.
			var  relativePos = downSightObject.localPosition - downSightLocalPos + downSightLocalPos2;
			// Once the FOV is within 1 degree of zoomFOV, alignment uses the stiffer time. A
			// weapon with a scopeTexture then jumps to its scopeFOV and broadcasts ShowOptics.
			if (Mathf.Abs(c.fieldOfView - zoomFOV) < 1) {
				downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, relativePos, ref downSightDump, downSightStiffness);
				if (player.weapons[player.currentWeapon].weapon.scopeTexture != null) {
					c.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					tr.BroadcastMessage("ShowOptics");
				}
			} else if (player.weapons[player.currentWeapon].weapon.inScope) {
				downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, relativePos, ref downSightDump, downSightStiffness);
				// While scoped and shooting, the camera is moved and rotated onto the sightTarget
				// pose every frame; otherwise it eases back to originalPosition.
				if (fpsAnim.shoot) {
					var  parentLocalPos = t.parent.InverseTransformPoint(weaponSightTarget.position);
					t.localPosition = t.localPosition - (parentLocalPos + camToParentDiff);
					t.rotation = weaponSightTarget.rotation;
				} else {
					t.localPosition = Vector3.Lerp(t.localPosition, originalPosition, Time.deltaTime * 12);
				}
			} else {
				// Until the zoom arrives, alignment uses downSightSpeed while the FOV keeps easing
				// toward zoomFOV.
				downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, relativePos, ref downSightDump, downSightSpeed);
				c.fieldOfView = Mathf.Lerp(c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
			}
		} else {
			// Leaving the sight restores the rest position of the sight object and the camera, and
			// hides the optics of a scoped weapon.
			downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, curDownSightObjPos, ref downSightDump, downSightSpeed);
			t.localPosition = originalPosition;
			if (player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope) {
				tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
			}
			if (!Input.GetButton("Fire3")) {
				c.fieldOfView = Mathf.Lerp(c.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
			}
		}
	}

	public virtual void  DownSight (){
		downsight = !downsight;
	}

	/// <summary>
	/// Wraps by one turn at most, then clamps: -370 becomes -10, which passes limits of -60..60,
	/// while 100 clamps to 60.
	/// </summary>
	public static float  ClampAngle (float  angle , float  min , float  max ){
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}

	public virtual void  OnEnable (){
		// Finds the component named by GameStatus.pauseEffect and disables it whenever this camera
		// becomes enabled.
		pauseEffect = GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
		if (pauseEffect != null) {
			pauseEffect.enabled = false;
		}
	}
}
