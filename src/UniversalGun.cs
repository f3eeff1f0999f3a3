using UnityEngine;
using System.Collections;

[System.Serializable]
public enum BurstMode { Single, Burst, Auto }

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Weapon/Universal Gun")]

public class UniversalGun : MonoBehaviour
{
	// Bullet Prefabs
	public GameObject[] bullet = new GameObject[1];

	// General Settings
	public Animation animComponent;								// Optional animation clips for actions
	public AnimationClip fireAnim;
	public bool rewind = true;									// Rewind fire animation
	public AnimationClip emptyAnim;
	public AnimationClip reloadAnim;
	public GameObject loadedMissle;								// Optional object visible when the weapon is loaded
	public Light lightFlash;									// Optional muzzle lightflash
	public Renderer muzzleFlash;								// Optional muzzle flash billboard object
	public GameObject particleEffect;							// Optional muzzle particle effect
	public Light flashlight;									// Optional activation script for toggling a child flashlight

	// Gun Audio
	public AudioClip shotNearSound;								// Optional fire sound near the player
	public AudioClip shotFarSound;								// Optional fire sound far from the player
	public float farSoundStartDist = 6.0f;						// Distance from the player at which the short fire sound is unused and the long is played
	public AudioClip emptySound;								// Optional sound for when the gun is empty
	public AudioClip reloadSound;								// Optional sound for when the gun is reloaded

	// Firemode
	public BurstMode burstMode = BurstMode.Auto;				// Burst mode
	public bool useSingleFire = true;							// Enable or disable single fire
	public bool useBurstFire = true;							// Enable or disable burst fire
	public bool useAutoFire = true;								// Enable or disable automatic fire
    //------- Général settings -------//

	// Fire
	public float fireRate = 0.1f;								// Time between fired shots
	public float bulletSpeed = 20.0f;							// Projectile force added on top of your own speed
	public int bulletsPerClip = 30;								// Magazine size
	public int bulletsLeft;										// Bullets left before running empty
	public int clips = 20;										// Number of spare magazines; total ammunition is then baseBullets plus magazine size times spare clips
	public float shotTime = 0.1f;								// Duration of muzzle flash effects
	public float shotDelay = 0;									// Delay of projectile instantiation after shot is fired (may sync with animation)
	public float reloadTime = 2.0f;								// Pause in-between clips
	
	// Sights
	public Transform sightTarget;								// Optional target for use during alignment
	public Camera scopeCamera;									// Optional camera to render and display through scope overlay
	public Texture scopeTexture;								// Optional scope overlay
	public float scopeFOV = 7.5f;								// Restricted optical viewing angle through scope

	// Hull Settings
	public Transform throwPos;									// Optional position for the instantiated empty hull
	public Rigidbody emptyHull;									// Optional empty hulls to be ejected for each fired shot
	public float hullDelay = 0;									// Delay of hull instantiation after shot is fired (may sync with animation)
	public float hullSpeed = 3.0f;								// Additional hull ejection velocity
	public float hullTorque = 15.0f;							// Hull ejection force

	// Animation Gun
	public Transform leftArmPos;

	// Accuracy: 0 (full accurate) - 5 (poor accurate)
	public float baseInaccuracy = 0.5f;							// Increase accuracy of shots, 0 is the most accurated, range [0 - 5]	
	public float inaccuracyIncreaseOverTime = 0.03f;			// Time it takes to decrease shot accuracy back to maximum
	public float maximumInaccuracy = 2f;						// Maximum inaccuracy range
	public float inaccuracy;

	// Used to accumulate recoil from each shot and slowly restore original aim over time.
	public Vector2 recoil = new Vector2(0.5f, 0.5f);
	public Vector2 recoilOffset = new Vector2(0, -1.0f);

	[HideInInspector]
	public bool inScope;
	[HideInInspector]
	public bool shoot;
	[HideInInspector]
	public int m_LastFrameShot = -1;
	[HideInInspector]
	public float nextFireTime;
	[HideInInspector]
	public float lastFireTime;

	private Transform t;
	private Rigidbody rb;
	private AudioSource au;
	private Player player;
	private CharacterController controller;
	private ParticleEmitter[] childEmitters;
	private int count;
	private bool effectActive = true;							// You need to know what state the particle emitter is in, because calling emit=true every frame is bad
	private bool switchMode;
	private bool busy;
	private bool emptyAudio;
	private Quaternion currentRotation;
	private float origLightflash = 1;							// Original strength of light flashes
	private float origFlashlight = 1.5f;						// Original strength of gun lights
	private float vol;											// Original volume setting of the shot noises

	 
	// Initialize
	public virtual void Awake()
	{
		t = transform;
		rb = t.root.GetComponent<Rigidbody>();
		au = GetComponent<AudioSource>();
		player = t.root.GetComponent<Player>();
		controller = t.root.GetComponent<CharacterController>();

        // Optional clouds of smoke from the muzzle
        if (particleEffect != null)
        {
			childEmitters = particleEffect.GetComponentsInChildren<ParticleEmitter>();
			SetSpecialEffectActive(false);
        }
		
		// Optional muzzle lightflash
		if (lightFlash != null) origLightflash = lightFlash.intensity;
		
		// Optional gun light
		if (flashlight != null) origFlashlight = flashlight.intensity;
		
		// Apply base accuracy on level start
		inaccuracy = baseInaccuracy;

		vol = au.volume;									// Get and memorize original sound volume

		if (animComponent != null)
		{
			// Reload plays once. The fire clip is switched to ClampForever on every shot so it
			// holds its last pose until LateUpdate freezes it.
			if (fireAnim != null) animComponent[fireAnim.name].wrapMode = (rewind) ? WrapMode.Once : WrapMode.ClampForever;
			if (reloadAnim != null) animComponent[reloadAnim.name].wrapMode = WrapMode.Once;
		}
	}

	// Tell the gun not to be busy any longer
	public virtual void OnEnable()
	{
		// Deactivating the object stops a running Reload coroutine before it clears busy, which
		// would otherwise block firing and reloading for good.
		busy = false;
	}

	public virtual void Update()
	{
		//------- Enable or disable Flashlight -------//
		if (flashlight != null)
		{
			if (player != null)
			{
				// Toggle enable/disable
				if (Input.GetButtonDown("LaserSight"))
				{
					// The light state is stored on the Player so it carries across weapon
					// switches; WeaponChanged reapplies it.
					player.flashlight = !player.flashlight;
					flashlight.enabled = player.flashlight;
				}
			}
			else
			{
				// Enable only if the scene is dark
				flashlight.enabled = (QualitySettings.GetQualityLevel() > 3 && RenderSettings.ambientLight.grayscale < 0.1f);
			}
			
			// Dynamically balance the flashlight brightness based on the scene darkness
			if (flashlight.enabled && LevelStatus.skySystem != null) flashlight.intensity = LevelStatus.skySystem.baseFlashlight + origFlashlight * (1 - RenderSettings.ambientLight.grayscale);
		}

		//------- Enable or disable Scope Camera -------//
		if (scopeCamera != null && player != null) scopeCamera.enabled = !PlayerSpeech.tpsView;
	}

	public virtual void LateUpdate()
	{
        //------- Switch Firemode -------//
        if (Input.GetButtonDown("BurstMode") || switchMode)
        {
			// Modes cycle Single → Burst → Auto → Single, skipping disabled ones. If no other mode
			// is enabled, the mode stays as it is.
			if (burstMode == BurstMode.Single)
			{
				if (useBurstFire) burstMode = BurstMode.Burst;
				else if (useAutoFire) burstMode = BurstMode.Auto;
			}
			else if (burstMode == BurstMode.Burst)
			{
				if (useAutoFire) burstMode = BurstMode.Auto;
				else if (useSingleFire) burstMode = BurstMode.Single;
			}
			else if (burstMode == BurstMode.Auto) if (useSingleFire) burstMode = BurstMode.Single; else if (useBurstFire) burstMode = BurstMode.Burst;

			switchMode = false;
        }

		// The gun was fired this frame
		if (m_LastFrameShot == Time.frameCount)
		{
			count ++;

			// Activate animations
			if (animComponent != null && fireAnim != null)
			{
				if (rewind)                                 // Restart the animation if necessary and rewind it after
				{
					animComponent[fireAnim.name].time = 0;
					animComponent[fireAnim.name].wrapMode = WrapMode.ClampForever;
				}
				animComponent.Play(fireAnim.name);
			}
			
			// Optional muzzle lightflash
			if (lightFlash != null && QualitySettings.GetQualityLevel () > 2)
			{
				lightFlash.enabled = GameStatus.enableLights;
				// Light flash strength scales with darkness: an ambient grayscale of 0.25 gives
				// 75% of the original intensity.
				lightFlash.intensity = origLightflash * (1 - RenderSettings.ambientLight.grayscale);							// Adjust if the scene is lit
			}
			
			// Optional additional particle effect for muzzle flash
			if (particleEffect != null) SetSpecialEffectActive(true);

			// Optional Fire Sound with distance checking
			if (muzzleFlash != null)
			{
				muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
				muzzleFlash.enabled = true;
			}
			// LevelStatus.currCamera must be set before any shot is fired.
			if (Vector3.Distance(LevelStatus.currCamera.transform.position, t.position) >= farSoundStartDist)
			{
				if (shotFarSound != null) au.PlayOneShot(shotFarSound, vol);            // A Far shot sound, farther from the player
			}
			else
			{
				if (shotNearSound != null) au.PlayOneShot(shotNearSound, vol);			// An In-Near shot sound, closest to the player
			}
		}
		else
		{
			// Optional muzzle lightflash
			if (lightFlash != null) lightFlash.enabled = false;
			
			// Optional particle effect
			if (particleEffect != null) SetSpecialEffectActive(false);
			
			// Optional muzzle flash billboard
			if (muzzleFlash != null) muzzleFlash.enabled = false;
			
			// Animations
			if (animComponent != null)
			{
				// The fire clip is stopped and frozen by sampling once the next shot is allowed.
				// Rewinding guns snap to frame 0; others keep the pose reached.
				if (Time.time >= nextFireTime && fireAnim != null && animComponent.IsPlaying(fireAnim.name))
				{
					float fireAnimTime = animComponent[fireAnim.name].time;

					// Freeze animation
					animComponent.Stop(fireAnim.name);
					// The empty pose is applied after the fire pose so it wins when the magazine
					// is empty.
					animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, (!rewind) ? fireAnimTime : 0);
					if (emptyAnim != null && bulletsLeft == 0) animComponent.gameObject.SampleAnimation(animComponent[emptyAnim.name].clip, 0);
				}
			}
			
			// Check fire time until animation is done
			if (Time.time + fireRate - nextFireTime > shotTime)
			{
				shoot = false;
			}
		}

		// Decrease inaccuracity if the gun isn't being fired
		if (Time.time == lastFireTime)
		{
			// Increase inaccurate level on any burst fire gun while it is fired in quick succession
			if (!(nextFireTime < Time.time) && burstMode != BurstMode.Single)
			{
				// Recoil levels
				inaccuracy += inaccuracyIncreaseOverTime;
				if (inaccuracy >= maximumInaccuracy) inaccuracy = maximumInaccuracy;
			}

			if (!emptyAudio && bulletsLeft == 0 && !busy)
			{
				if (emptySound != null) au.PlayOneShot(emptySound, 0.3f * vol);
				emptyAudio = true;
			}
		}
		else
		{
			// Reset to not firing
			count = 0;
			emptyAudio = false;

			// Improve inaccuration over time
			inaccuracy -= inaccuracyIncreaseOverTime * 3;
			if (inaccuracy <= baseInaccuracy) inaccuracy = baseInaccuracy;
		}
	}

	// Function which is called from the shooter controller
	public virtual IEnumerator Fire()
	{
		// Automatic Reloading
		if (bulletsLeft == 0 && clips == 0)
		{
			SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
		}
		else if (bulletsLeft == 0 && clips > 0)
		{
			// If a shot was just fired, wait for the muzzle effects to finish before the reload
			// starts.
			if (Time.time < nextFireTime + shotTime) yield return new WaitForSeconds(shotTime + 0.300f);
			StartCoroutine(Reload());
		}
		else
		{
			if (!busy)
			{
				// count is the number of consecutive frames with a shot while the trigger is held.
				// Single stops after 1 and Burst after 3, and the controller is told via
				// GunIsEmpty; count resets only once Fire() stops being called.
				if (burstMode == BurstMode.Single && count >= 1)
				{
					SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				}
				else if (burstMode == BurstMode.Burst && count >= 3)
				{
					SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				}
				else if (!(Time.time <= nextFireTime))
				{
                    if (bulletsLeft > 0)
					{
						StartCoroutine(FireOneShot());

						// The time when the next shot can be fired
						nextFireTime = Time.time + fireRate;
					}
				}
			}
		}

		// Record the last fire time, used to zero out shot spreading in LateUpdate
		lastFireTime = Time.time;
	}

	public virtual IEnumerator FireOneShot()
	{
		shoot = true;
		
		if (shotDelay > 0) yield return new WaitForSeconds(shotDelay);			// Optional delay between shot and bullet
		
		// Add recoil
		if (player != null)
		{
			Vector2 rndRecoil = new Vector2(0,0);
			
			if (player.fpsCam != null)									// Apply recoil to FPS Camera director
			{
				rndRecoil = new Vector2(Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y));
				player.fpsCam.inertialX += recoilOffset.x + rndRecoil.x;
				player.fpsCam.inertialY += recoilOffset.y + rndRecoil.y;
			}
			else if (player.tpsCam != null)									// Apply recoil to TPS Animation
			{
				// Not in third person view or in iron sight aiming mode (eyes on target?)
				if (!player.tpsCam.startThirdPerson || TPSCamera.downSight)
				{
					rndRecoil = new Vector2(Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y));
					player.tpsAnim.x += recoilOffset.x + rndRecoil.x;
					player.tpsAnim.y += recoilOffset.y + rndRecoil.y;
				}
			}
		}
			
		// Rotate projectile with accuracy randomness
		currentRotation = t.localRotation;

		// Spawn the actual projectiles and set their velocities with the appropriate force
		for (int i = 0; i < bullet.Length; i ++)
			if (bullet[i] != null)
			{
				// Each projectile gets its own random deviation of up to ±0.5 × inaccuracy degrees
				// on two axes, so inaccuracy 2 gives ±1°. The rotation is restored after every
				// spawn so deviations don't add up.
				t.Rotate(Random.Range(-0.5f, 0.5f) * inaccuracy, Random.Range(-0.5f, 0.5f) * inaccuracy, 0);
				
				if (bullet[i].GetComponent<Rigidbody>() != null)
				{
					Rigidbody instantiatedProjectile = Spawner.Spawn(bullet[i], t.position, t.rotation).GetComponent<Rigidbody>();
                    // The projectile inherits the shooter's motion: the body's point velocity if
                    // it has a Rigidbody, else the CharacterController velocity.
                    if (rb != null) instantiatedProjectile.velocity = rb.GetPointVelocity(t.position) + t.TransformDirection(0, 0, bulletSpeed);
                    else if (controller != null) instantiatedProjectile.velocity = controller.velocity + t.TransformDirection(0, 0, bulletSpeed);
                    else instantiatedProjectile.velocity = t.TransformDirection(0, 0, bulletSpeed);
					
					// This needs a Collider on both the projectile and the root object.
					Physics.IgnoreCollision(instantiatedProjectile.GetComponent<Collider>(), t.root.GetComponent<Collider>());
				}
				else
				{
					GameObject projectile = Spawner.Spawn(bullet[i], t.position, t.rotation);
				}
				
				
				// Reset rotation
				t.localRotation = currentRotation;
			}
		
		// Adjust the bullet count
		bulletsLeft --;
		
		// Set the last frame so we know how to animate the muzzle flash and sounds
		m_LastFrameShot = Time.frameCount;

		// Activate a chambered round, if existing
		if (loadedMissle != null) loadedMissle.SetActive(bulletsLeft > 0);
		
		// Optional dumping of empty hulls
		if (emptyHull != null) StartCoroutine(Hull());
	}
	
	public virtual IEnumerator Hull()
	{
		if (hullDelay > 0) yield return new WaitForSeconds(hullDelay);			// Optional delay between shot and hull
		
		// Instantiate the empty hull with varied speed and torque
		Rigidbody instantiatedHull = Spawner.Spawn(emptyHull.gameObject, throwPos.position, throwPos.rotation).GetComponent<Rigidbody>();
		// Hull speed varies randomly between 80% and 125% of hullSpeed.
		if (rb != null) instantiatedHull.velocity = rb.GetPointVelocity(throwPos.position) + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
		else if (controller != null) instantiatedHull.velocity = controller.velocity + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
		else instantiatedHull.velocity = throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
		// Spin is capped at twice hullTorque (30 with the default 15), while the applied torque
		// ranges from 0.5 to 2 times hullTorque.
		instantiatedHull.maxAngularVelocity = hullTorque * 2;
		instantiatedHull.AddRelativeTorque(0, -Random.Range(0.5f, 2f) * hullTorque, 0);
		
		// Ignore collision with the player
		if (t.root.GetComponent<Collider>() != null && t.root.GetComponent<Collider>().enabled) Physics.IgnoreCollision(instantiatedHull.GetComponent<Collider>(), t.root.GetComponent<Collider>());
	}

	// Special effect variables for flames and sparks
	// You need to know what state the particle emitter is in,
	// because calling emit=true every frame is bad.
	public virtual void SetSpecialEffectActive(bool on)
	{
		// Emitters are only touched when the state changes, so per-frame calls cost nothing.
		if (on != effectActive)
		{
			// This count is a local loop bound and does not touch the shot-count field.
			for (int i = 0, count = childEmitters.Length; i < count; i ++) childEmitters[i].emit = on;
			effectActive = on;
		}
	}
	
	// Reload animation and clip calculation
	public virtual IEnumerator Reload()
	{
		// Only allow if the other animations are done
		if (player != null)
		{
			// Reload quits while the shared first- or third-person animation flags report busy, so
			// a Fire() that triggered it will simply retry.
			if ((player.fpsAnim != null && FPSAnimation.busy) || (player.tpsAnim != null && TPSAnimation.busy)) yield break;
		}

		// Only allow if we don't have a full clip and we have at least 1 spare clip left and we're not busy with another weapon
		if (bulletsLeft < bulletsPerClip && clips > 0 && !busy)
		{
			busy = true;
			SendMessageUpwards("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);
			
			if (reloadSound != null) au.PlayOneShot(reloadSound, 0.4f * vol);			// Reload sound
			if (animComponent != null && reloadAnim != null) animComponent.Play(reloadAnim.name);

			yield return new WaitForSeconds(reloadTime);

			// Decrease clip
			clips -= 1;	
			// The magazine is refilled outright: any rounds still in it are discarded and a whole
			// clip is used.
			bulletsLeft = bulletsPerClip;

			// Restore firing state
			if (animComponent != null)
			{
				if (reloadAnim != null) animComponent.Stop(reloadAnim.name);
				if (fireAnim != null) animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, 0);
			}

			// Activate a chambered round, if existing
			if (loadedMissle != null) loadedMissle.SetActive(true);
			
			busy = false;
		}
	}
	

	// Call back from the shooter controller when switching the weapon
	public virtual void WeaponChanged()
	{
		// busy is cleared here for the same reason, since a switch can interrupt a reload.
		busy = false;
		
		// Reset sound
		au.pitch = 1;
		
		// Reenable flashlight for player specially
		if (player != null && flashlight != null) flashlight.enabled = player.flashlight;
		
		// Sample empty animation
		if (animComponent != null)
		{
			if (emptyAnim != null && bulletsLeft == 0) animComponent.gameObject.SampleAnimation(animComponent[emptyAnim.name].clip, 0);
			else if (fireAnim != null) animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, 0);
		}

		// Activate chambered round, if existing
		if (loadedMissle != null) loadedMissle.SetActive(bulletsLeft > 0);
	}

	// Used for manual activation and deactivation
	public virtual void LaserSight()
	{
		if (player != null && flashlight != null)
		{
			player.flashlight = !player.flashlight;
			flashlight.enabled = player.flashlight;
		}
	}
	
	// Turn on flashlight
	public virtual void TurnOn()
	{
		if (player != null && flashlight != null)
		{
			player.flashlight = true;
			flashlight.enabled = true;
		}
	}
	
	// Turn off flashlight
	public virtual void TurnOff()
	{
		if (player != null && flashlight != null)
		{
			player.flashlight = false;
			flashlight.enabled = false;
		}
	}
	
	public virtual void ShowOptics()
	{
		// The scope flag only changes on guns that have an overlay texture.
		if (scopeTexture != null) inScope = true;
	}
	
	public virtual void HideOptics()
	{
		if (scopeTexture != null) inScope = false;
	}
	
	// Switch the fire mode (in case of double mode guns)
	public virtual void SwitchMode()
	{
		// The switch is only flagged here and applied in the next LateUpdate.
		switchMode = true;
	}
	
	// Get current number of bullets left to maintain icons
	public virtual int GetBulletsLeft()
	{
		return bulletsLeft;
	}

	// Get current number of clips left to maintain icons
	public virtual int GetClips()
	{
		return clips;
	}
}
