/*
 * Places and turns a player camera each frame in one of three modes: aiming down a weapon sight,
 * first person attached to a head target, or third person behind a pivot with wall collision.
 * Awake and Start pick up the player, its TPSAnimation and input; OnEnable caches materials and
 * switches off the pause effect; LateUpdate reads the view-toggle and sight buttons and, for a
 * ragdoll camera, runs LateUpdate5, which does the positioning. The static rotation and downSight
 * are shared by every instance, so any camera can change sight state for all of them. In third
 * person the camera's rotation comes from tpsAnim.camRotation; otherwise it comes from the yaw and
 * pitch accumulated in x and y.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/TPS Camera")]
public class TPSCamera : MonoBehaviour
{
    public Joystick cameraJoystick;
    public Camera cameraR;
    public Camera cameraL;
    public Transform rotateTransform;
	public Transform fstTarget;
    public float fstDistance = 0.01f;
    public Transform thdTarget;
    public Vector3 closeOffset = new Vector3(0.6f, 0.3f, 0f);
    public Vector3 camOffset = new Vector3(0.6f, 0.3f, -1.2f);
    public Vector3 zoomOffset = new Vector3(0.45f, 0.3f, -0.35f);
    public bool simpleSight = true;
    public float sightDistance = 0.01f;
    public float sightFOV = 45;
    public string sightEffect = string.Empty;
    public float zoomFOV = 45;
    public float xSpeed = 20;
    public float ySpeed = 7.2f;
    public float yMinLimit = -80;
    public float yMaxLimit = 80;
    public float scrollMinLimit = 0.35f;
    public float scrollMaxLimit = 2.4f;
    public float smoothSpeed = 6.0f;
    public bool inertia = true;
    public float maxInertialSpeed = 24.0f;
    public LayerMask lineOfSightMask = -1;
    public float closerRadius = 0.2f; 
    public bool startThirdPerson = true;
    public bool zoomWhenAim;
    public bool zoomWhenAutoAim;
    public bool switchViews = true;
    public bool instantSwitching = true;
    public bool animateWeaponReload = true;
    public bool hideHead;
    public Renderer playerMesh;
    public Material[] replaceMat;
    public bool ragdollCamera;                                                             
    /// <summary>
    /// Distance from the collision-adjusted close point to the desired third-person position,
    /// computed each third-person frame.
    /// </summary>
    [HideInInspector]
    public float distance;
    [HideInInspector]
    public float currentDistance;
    /// <summary>
    /// Ratio of the current to the starting field of view, used to scale look speed so zoomed views
    /// turn more slowly.
    /// </summary>
    [HideInInspector]
    public float fovMultiplier = 1;
    [HideInInspector]
    public bool zoom;
    /// <summary>
    /// Static, so the last computed camera rotation is shared by all instances and readable without
    /// a reference.
    /// </summary>
    [NonSerialized]
    public static Quaternion rotation;
    /// <summary>
    /// Static sight flag shared by all instances; the ragdoll camera clears it in Start.
    /// </summary>
    [NonSerialized]
    public static bool downSight;
	
	/// <summary>
	/// Accumulated yaw (x) and pitch (y) in degrees, driven by input only for the ragdoll camera.
	/// </summary>
	float x;
    float y;
	Transform tr;
	Transform target;
	Vector3 direction;
	Vector3 cameraOffset;
	Vector3 smoothTargetPos;                                                                                               
    /// <summary>
    /// Target of the mouse-wheel zoom; it starts equal to the default scrollMaxLimit and is clamped
    /// to the scroll limits when changed.
    /// </summary>
    float scrollDistance = 2.4f;
    /// <summary>
    /// Baseline field of view read from cameraR in Awake; the view eases back to it whenever there
    /// is no zoom and no sight.
    /// </summary>
    float currentFOV;
    Quaternion ragdollRot;
    Quaternion camYRotation;
    /// <summary>
    /// Empty until OnEnable captures the mesh's materials, so the Length check there takes the
    /// capture only once.
    /// </summary>
    Material[] originalMat = new Material[0];
	Player player;
	TPSAnimation tpsAnim;
    MonoBehaviour pauseEffect;
    MonoBehaviour sightEffectR;
    MonoBehaviour sightEffectL;
    Gyroscope gyro;

    /// <summary>
    /// Binds the camera to its own transform and the hierarchy root; a non-ragdoll camera also
    /// takes the Player and TPSAnimation from the root and forces the game type to third person.
    /// The start distance follows startThirdPerson: 2.4 (scrollMaxLimit) by default, or 0.01
    /// (fstDistance) in first person.
    /// </summary>
    public virtual void Awake()
    {
        rotateTransform = transform;
        tr = rotateTransform.root;

        if (!ragdollCamera)
        {
            player = tr.GetComponent<Player>();
            tpsAnim = tr.GetComponent<TPSAnimation>();

            if (GameStatus.gameType != GameType.ThirdPerson) GameStatus.gameType = GameType.ThirdPerson;
        }

        currentDistance = !startThirdPerson ? fstDistance : scrollMaxLimit;
        cameraOffset = camOffset;
        currentFOV = cameraR.fieldOfView;

        // Freezing rotation stops physics from spinning a camera that carries a Rigidbody.
        if (GetComponent<Rigidbody>() != null) GetComponent<Rigidbody>().freezeRotation = true;
    }

    /// <summary>
    /// A ragdoll camera has no player on its own root, so it borrows the level player's animation
    /// and joystick, taking the joystick from the TPS camera if present and else from the FPS
    /// camera. It seeds x and y from its current angles so the first frame does not jump, and keeps
    /// its local rotation for the first-person ragdoll view.
    /// </summary>
    public virtual void Start()
    {
        if (ragdollCamera)
        {
            player = LevelStatus.player;
            tpsAnim = LevelStatus.player.tpsAnim;
            cameraJoystick = LevelStatus.player.tpsCam != null ? LevelStatus.player.tpsCam.cameraJoystick : LevelStatus.player.fpsCam.cameraJoystick;

            downSight = false;
            ragdollRot = rotateTransform.localRotation;
            x = rotateTransform.eulerAngles.y;
            y = rotateTransform.eulerAngles.x;

            // The gyro is only assigned here, so gyro-driven paths below expect one of these flags
            // to have been set at Start.
            if (GameStatus.useGyro || GameStatus.headsetMode) gyro = Input.gyro;
        }
    }

    /// <summary>
    /// LateUpdate runs after movement and animation, so the camera follows the final pose of its
    /// targets in that frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        // Same toggle as SwitchCamera, driven by the Camera button; leaving the sight and clearing
        // inSight keeps the animation in step with the view change.
        if (switchViews && Input.GetButtonDown("Camera"))
        {
			startThirdPerson = !startThirdPerson;
			downSight = false;
			if (simpleSight && tpsAnim != null) tpsAnim.inSight = false;
        }

        if (Input.GetButtonDown("DownSight")) DownSight();
        if (ragdollCamera) LateUpdate5();
    }

    public virtual void LateUpdate5()
    {
		// Skips the frame while paused, where the time-based lerps would not advance.
		if (Time.deltaTime == 0 || Time.timeScale == 0) return;

		if (fstTarget == null || thdTarget == null) return;

        // Example: currentFOV 60 and a zoomed view of 45 give 0.75; a difference of 0.1 degrees or
        // less counts as no zoom and gives 1.
        fovMultiplier = Mathf.Abs(currentFOV - cameraR.fieldOfView) <= 0.1f ? 1 : cameraR.fieldOfView / currentFOV;
        bool aimZoom = zoomWhenAim && (!zoomWhenAutoAim || !player.gameStatus.autoAim.autoAiming);

        // In third person with aim-zoom on, aiming drives the zoom; otherwise the Fire3 button
        // does. Sight, a busy animation or a ragdoll camera cancel it.
        zoom = (startThirdPerson && aimZoom ? tpsAnim.aim : Input.GetButton("Fire3")) && !downSight && !TPSAnimation.busy && !ragdollCamera;

        if (zoom)
        {
            cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
            if (cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
        }
        
        if (ragdollCamera)
        {
            // With touches the joystick supplies the delta, otherwise mouse plus the two extra
            // stick axes times mouseMultiplier. Example: mouse 0.5, multiplier 1, fovMultiplier
            // 0.75 and sensitivity 2 add 0.75 degrees of yaw. In third person the global
            // sensitivity replaces xSpeed.
            x += (Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.x : 0 : (Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4")) * LevelStatus.gameStatus.mouseMultiplier) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? xSpeed : GameStatus.mouseSensitivityX);
            y -= (Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.y : 0 : (Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4")) * LevelStatus.gameStatus.mouseMultiplier) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? ySpeed : GameStatus.mouseSensitivityY);
			
			if (GameStatus.gameType == GameType.ThirdPerson)
            {
                // The && binds first, so this is taken for gyro with full VR, or for headset mode
                // alone.
                if (GameStatus.useGyro && GameStatus.fullVR || GameStatus.headsetMode)
                {
                    Quaternion xQuaternion = Quaternion.Euler(y, 0, 0);
                    Quaternion yQuaternion = Quaternion.Euler(0, x, 0);

                    // Headset keeps touch yaw but takes pitch from the device; finger rotation
                    // adds the touch pitch as well; the remaining full-VR case uses cameraBase and
                    // ignores x and y.
                    if (GameStatus.headsetMode) tpsAnim.gyroRotation = yQuaternion * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude);
                    else if (GameStatus.fingerRotation) tpsAnim.gyroRotation = yQuaternion * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude) * xQuaternion;
                    else tpsAnim.gyroRotation = tpsAnim.cameraBase * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude);
                }
                else
                {
                    if (GameStatus.useGyro)
                    {
                        // Without full VR the gyro's rotation rate just adds to the same yaw and
                        // pitch the touch or mouse input drives.
                        x -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
                        y -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
                    }

                    tpsAnim.gyroRotation = Quaternion.Euler(y, x, 0);
                }

                // With inertia the view slerps toward the target each frame; at 60 fps and 24
                // speed it closes about 40% of the gap per frame.
                tpsAnim.camRotation = !inertia ? tpsAnim.gyroRotation : Quaternion.Slerp(tpsAnim.camRotation, tpsAnim.gyroRotation, Time.deltaTime * maxInertialSpeed);
            }
        }
       
        if (GameStatus.gameType == GameType.ThirdPerson)
        {
            rotation = tpsAnim.camRotation;
            // Yaw-only rotation, so the close offset below stays level whatever the pitch.
            camYRotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
        }
        else
        {
            rotation = Quaternion.Euler(y, x, 0);
            camYRotation = Quaternion.Euler(0, x, 0);
        }
        
        if (downSight)
        {
           // The sight target comes from the current weapon, and smoothTargetPos is kept on the
           // pivot so leaving the sight does not lerp from a stale point.
           target = player.weapons[player.currentWeapon].weapon.sightTarget;
           smoothTargetPos = thdTarget.position;
           currentDistance = !instantSwitching ? Mathf.Lerp(currentDistance, sightDistance, Time.deltaTime * smoothSpeed) : sightDistance;

            // Optics appear only once the view is within 5 degrees of sightFOV and 0.01 of
            // sightDistance; a scoped weapon then snaps to its own scopeFOV.
            if (Mathf.Abs(cameraR.fieldOfView - sightFOV) < 5 && Mathf.Abs(currentDistance - sightDistance) < 0.01f)
            {
                if (player.weapons[player.currentWeapon].weapon.scopeTexture != null)
                {
                    cameraR.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
                    if (cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;

                    tr.BroadcastMessage("ShowOptics");
                }

                if (hideHead) HideHead(true);
            }
            else if (!player.weapons[player.currentWeapon].weapon.inScope)
            {
                cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
                if (cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
            }

           rotateTransform.rotation = rotation;
           direction = rotation * -Vector3.forward;
           // The camera sits currentDistance behind the sight target along the view direction.
           rotateTransform.position = target.position + direction * currentDistance;
        }
        else if (!startThirdPerson || GameStatus.headsetMode)
        {
            rotateTransform.parent = fstTarget;
            target = fstTarget;
            smoothTargetPos = thdTarget.position;
            // The head is hidden only once the camera has settled within 0.01 of the first-person
            // distance, so it stays visible during the move.
            if (hideHead && Mathf.Abs(currentDistance - fstDistance) < 0.01f) HideHead(true);

            if (!ragdollCamera)
            {
                // Free look is used unless a reload animation, weapon change, damage reaction,
                // deactivation or ladder climb is playing; those follow the head target instead.
                if ((!tpsAnim.reloading || !animateWeaponReload) && !(tpsAnim.weaponChanged || tpsAnim.tpsDamage.noRepeat || tpsAnim.deactivate || player.cm.ladderClimbing))
                {
                    rotateTransform.rotation = rotation;
                    direction = rotation * -Vector3.forward;
                }
                else
                {
                    rotateTransform.rotation = target.rotation;
                    // During a damage reaction the animation's yaw is set to the head's yaw, so
                    // free look resumes from where the reaction left the view.
                    if (tpsAnim.tpsDamage.noRepeat) tpsAnim.inputX = rotateTransform.rotation.eulerAngles.y;
                    // Keeps the head's orientation but adds the animation's vertical input to its
                    // pitch.
                    float x = rotateTransform.rotation.eulerAngles.x + tpsAnim.inputY;
                    Quaternion temp = rotateTransform.rotation;
                    Vector3 eulerAngles = temp.eulerAngles;
                    eulerAngles.x = x;
                    temp.eulerAngles = eulerAngles;
                    rotateTransform.rotation = temp;
                    direction = rotateTransform.rotation * -Vector3.forward;
                }

                currentDistance = !instantSwitching ? Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed) : fstDistance;
            }
            else
            {
                // The ragdoll camera keeps the local rotation saved in Start and sits exactly at
                // the first-person distance.
                rotateTransform.localRotation = ragdollRot;
                direction = rotateTransform.rotation * -Vector3.forward;
                currentDistance = fstDistance;
            }

            rotateTransform.position = target.position + direction * currentDistance;
        }
        else if (startThirdPerson)
        {
            // Third person: parented to the root, with smoothing applied to height only since x
            // and z are snapped to the pivot; vertical bobbing is damped while horizontal moves
            // are followed at once.
            rotateTransform.parent = tr;
            rotateTransform.rotation = rotation;
            smoothTargetPos = Vector3.Lerp(smoothTargetPos, thdTarget.position, Time.deltaTime * smoothSpeed);
            smoothTargetPos.x = thdTarget.position.x;
            smoothTargetPos.z = thdTarget.position.z;
            // The shoulder offset eases toward zoomOffset while aim-zooming and back to camOffset
            // otherwise.
            cameraOffset = !(aimZoom && zoom) ? Vector3.Lerp(cameraOffset, camOffset, Time.deltaTime * smoothSpeed) : Vector3.Lerp(cameraOffset, zoomOffset, Time.deltaTime * smoothSpeed);
            Vector3 desired = smoothTargetPos + (rotation * cameraOffset);
            // desiredClose is a shoulder point beside the pivot; the camera is later placed on the
            // line from it to the desired position.
            Vector3 desiredClose = thdTarget.position + (camYRotation * closeOffset);
            RaycastHit hit2 = new RaycastHit();
            float distThdToClose = Vector3.Distance(desiredClose, thdTarget.position);
            Vector3 vecThdToClose = (desiredClose - thdTarget.position) / distThdToClose;
            // If geometry lies between the pivot and the shoulder point, within closerRadius, the
            // point moves to the hit and 0.1 out along the surface normal.
            if (Physics.Raycast(thdTarget.position, vecThdToClose, out hit2, distThdToClose + closerRadius, lineOfSightMask.value)) desiredClose = hit2.point + hit2.normal * 0.1f;

            Debug.DrawLine(thdTarget.position, desiredClose, Color.white);
            distance = Vector3.Distance(desired, desiredClose);
            // Aim-zoom eases to the full offset distance; plain zoom sets the minimum scroll
            // distance at once.
            if (zoom) currentDistance = !aimZoom ? scrollMinLimit : Mathf.Lerp(currentDistance, distance, Time.deltaTime * smoothSpeed);
            else if (!GameStatus.scrollSelectsWeapons)
            {
                // Each wheel step moves the target by the axis times smoothSpeed; 0.1 at the
                // default 6 pulls in 0.6, then it is clamped to 0.35 to 2.4.
                scrollDistance -= Input.GetAxis("Mouse ScrollWheel") * smoothSpeed;
                scrollDistance = Mathf.Clamp(scrollDistance, scrollMinLimit, scrollMaxLimit);
                currentDistance = Mathf.Lerp(currentDistance, scrollDistance, Time.deltaTime * smoothSpeed);
            }
            else if (GameStatus.scrollSelectsWeapons) currentDistance = Mathf.Lerp(currentDistance, distance, Time.deltaTime * smoothSpeed);

            RaycastHit hit = new RaycastHit();
            direction = (desired - desiredClose) / distance;
            // The ray length matches the distance the mode is aiming for, plus closerRadius. On a
            // hit the camera stops closerRadius short of it: a hit at 1.0 with radius 0.2 gives
            // 0.8.
            if (Physics.Raycast(desiredClose, direction, out hit, (!zoom ? GameStatus.scrollSelectsWeapons ? distance : scrollDistance : !aimZoom ? scrollMinLimit : distance) + closerRadius, lineOfSightMask.value)) currentDistance = hit.distance - closerRadius;
            rotateTransform.position = desiredClose + direction * currentDistance;
            if (hideHead) HideHead(false);
        }
		
		// Sight effect handling runs only when an effect name is set.
		if (sightEffect != string.Empty) DownSightEffect();

        // Out of the sight, a scoped weapon is told to hide its optics and, without zoom, the view
        // eases back to the baseline FOV.
        if (!downSight && !ragdollCamera)
        {
            if (player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope) tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);

            if (!zoom)
            {
                cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
                if (cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
            }
        }
         
        // The crosshair drifts at 1.5 times smoothSpeed toward the auto-aimed enemy's viewport
        // point, or to screen centre (0.5, 0.5) when there is none.
        CrosshairAnimator.t.position = Vector3.Lerp(CrosshairAnimator.t.position, PlayerSpeech.autoAim && PlayerSpeech.enemy != null ? Camera.main.WorldToViewportPoint(PlayerSpeech.enemy.position) : new Vector3(0.5f, 0.5f, 0), Time.deltaTime * smoothSpeed * 1.5f);
    }

    /// <summary>
    /// Toggles sight for a non-ragdoll camera. Leaving always works; entering needs a weapon with a
    /// sight target, an idle animation, and either no aiming or an aim the aim-target check
    /// accepts.
    /// </summary>
    public virtual void DownSight()
    {
        if (!ragdollCamera) if (downSight)
            {
                downSight = false;
                if (simpleSight && tpsAnim != null) tpsAnim.inSight = false;
            }
            else if (player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !TPSAnimation.busy) if (!tpsAnim.aim || tpsAnim.aim && CameraAimTargets.aimed) downSight = true;
    }

    /// <summary>
    /// Effects are found on the cameras by type name and cached once found; while not found the
    /// lookup repeats each call. The left camera is searched only in headset mode. An effect is on
    /// only in sight, with effects enabled, and when the weapon has no scope camera of its own.
    /// </summary>
    public virtual void DownSightEffect()
    {
        if (sightEffectR == null) sightEffectR = cameraR.GetComponent(sightEffect) as MonoBehaviour;
        if (sightEffectL == null && GameStatus.headsetMode)  sightEffectL = cameraL.GetComponent(sightEffect) as MonoBehaviour;

        if (sightEffectR != null) sightEffectR.enabled = downSight && GameStatus.enableEffects && player.weapons[player.currentWeapon].weapon.scopeCamera == null;
        if (sightEffectL != null) sightEffectL.enabled = downSight && GameStatus.enableEffects && player.weapons[player.currentWeapon].weapon.scopeCamera == null;
    }

    /// <summary>
    /// Toggles the view only when switching is allowed, clearing sight as the Camera button does.
    /// </summary>
    public virtual void SwitchCamera()
    {
        if (!switchViews) return;
        startThirdPerson = !startThirdPerson;
        downSight = false;
        if (simpleSight && tpsAnim != null) tpsAnim.inSight = false;
    }

    /// <summary>
    /// Sets the view directly and ignores switchViews, clearing sight the same way.
    /// </summary>
    public virtual void SwitchView(bool thirdPerson)
    {
        startThirdPerson = thirdPerson;
        downSight = false;
        if (simpleSight && tpsAnim != null) tpsAnim.inSight = false;
    }

    /// <summary>
    /// Swaps the whole material array between the captured originals and replaceMat.
    /// </summary>
    public virtual void HideHead(bool hide) => playerMesh.sharedMaterials = !hide ? originalMat : replaceMat;

    /// <summary>
    /// Restores the original materials so the head is not left hidden while the camera is off.
    /// </summary>
    public virtual void OnDisable() { if (hideHead) HideHead(false); }

    /// <summary>
    /// Captures the original materials once for hideHead, resets the smoothed pivot to the current
    /// target position, and switches off the pause effect, found by type name, on each camera
    /// present.
    /// </summary>
    public virtual void OnEnable()
    {
        if (hideHead && originalMat.Length == 0) originalMat = playerMesh.sharedMaterials; 

        smoothTargetPos = thdTarget.position;
        pauseEffect = cameraR.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
        if (pauseEffect != null) pauseEffect.enabled = false;
        if (cameraL != null)
        {
            pauseEffect = cameraL.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
            if (pauseEffect != null) pauseEffect.enabled = false;
        }
    }
	
	public virtual void Main() {}
}
