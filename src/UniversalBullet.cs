/*
 * Moves a projectile and raycasts from its last position to its new one on every step, so a fast
 * bullet cannot skip past thin colliders. Without a Rigidbody it steps its own velocity in Update.
 * With one, physics moves it, and FixedUpdate only casts once it has moved farther than the
 * collider's smallest extent. A hit's tag picks impact, hole and sound prefabs: glass and water
 * may be passed through, metal may ricochet, and other surfaces stop the bullet. Damage and
 * impulse go to the hit object, and Kill, guarded by hasHit, ends the bullet once.
 */
using System;
using UnityScript.Lang;

using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Universal Bullet")]
public class UniversalBullet : MonoBehaviour
{
	public float speed;
	public float life;
	public float emitTime;
	public bool applyForceAndDamage;
	public float impactForce;
	public float damage;
	public bool ricochets;
	public bool shootThroughGlass;
	public bool explodeOnGlass;
	/// <summary>
	/// glassCounter is compared with &lt;=, so a value of 6 lets the bullet pass up to 7 glass or
	/// water surfaces.
	/// </summary>
	public int glassWalls;
	public LayerMask bulletLayerMask;
	public GameObject explosion;
	public GameObject[] bulletThingImpact;
	public GameObject[] bulletThingHole;
	public AudioClip[] bulletThingSound;
	public GameObject[] bulletDirtImpact;
	public GameObject[] bulletDirtHole;
	public AudioClip[] bulletDirtSound;
	public GameObject[] bulletConcreteImpact;
	public GameObject[] bulletConcreteHole;
	public AudioClip[] bulletConcreteSound;
	public GameObject[] bulletMetalImpact;
	public GameObject[] bulletMetalHole;
	public AudioClip[] bulletMetalSound;
	public GameObject[] bulletWoodImpact;
	public GameObject[] bulletWoodHole;
	public AudioClip[] bulletWoodSound;
	public GameObject[] bulletGlassImpact;
	public GameObject[] bulletGlassHole;
	public AudioClip[] bulletGlassSound;
	public GameObject[] bulletWaterImpact;
	public AudioClip[] bulletWaterSound;
	public GameObject[] bulletFleshImpact;
	public GameObject[] bulletFleshSplat;
	public AudioClip[] bulletFleshSound;
	public float audioMinDistance;
	public float audioVolume;
	public float pitchMin;
	public float pitchMax;
	/// <summary>
	/// partialExtent is minimumExtent times (1 - skinWidth), so 0.1 places a Rigidbody bullet 90%
	/// of its smallest extent from a hit point.
	/// </summary>
	public float skinWidth;
	public bool detachChildren;
	private Transform t;
	private Rigidbody rb;
	private ParticleEmitter emitter;
	private Vector3 velocity;
	private Vector3 newPos;
	private Vector3 oldPos;
	/// <summary>
	/// Set only by Kill; once it is true, BulletUpdate and Kill both return at once.
	/// </summary>
	private bool hasHit;
	private int ricoshetCounter;
	private int glassCounter;
	private float minimumExtent;
	private float partialExtent;
	private float sqrMinimumExtent;
	public UniversalBullet()
	{
		speed = 500f;
		life = 3f;
		emitTime = 3f;
		applyForceAndDamage = true;
		impactForce = 10f;
		damage = 20f;
		ricochets = true;
		shootThroughGlass = true;
		glassWalls = 6;
		bulletLayerMask = (LayerMask)(-1);
		audioMinDistance = 1f;
		audioVolume = 1f;
		pitchMin = 0.9f;
		pitchMax = 1.1f;
		skinWidth = 0.1f;
	}

	public virtual void OnEnable()
	{
		emitter = ((ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter)));
		t = base.transform;
		rb = ((Rigidbody)base.GetComponent(typeof(Rigidbody)));
		newPos = t.position;
		oldPos = ((!(rb != null)) ? newPos : rb.position);
		velocity = speed * t.forward;
		hasHit = false;
		ricoshetCounter = 0;
		glassCounter = 0;
		if (rb != null)
		{
			Collider collider = ((Collider)base.GetComponent(typeof(Collider)));
			// For extents (0.05, 0.05, 0.2) this gives minimumExtent 0.05, partialExtent 0.045 and
			// sqrMinimumExtent 0.0025.
			minimumExtent = Mathf.Min(Mathf.Min(collider.bounds.extents.x, collider.bounds.extents.y), collider.bounds.extents.z);
			partialExtent = minimumExtent * (1f - skinWidth);
			sqrMinimumExtent = minimumExtent * minimumExtent;
		}
		// Emission stops at emitTime, and the bullet is killed at life seconds even if it never
		// hits anything.
		Invoke("StopEmit", emitTime);
		Invoke("Kill", life);
	}

	public virtual void OnDisable()
	{
		// Drops the pending StopEmit and Kill calls if the object is disabled before they fire.
		CancelInvoke();
	}

	public virtual void Update()
	{
		// Exactly one of Update and FixedUpdate drives the bullet, chosen by whether it has a
		// Rigidbody.
		if (rb == null)
		{
			BulletUpdate();
		}
	}

	public virtual void FixedUpdate()
	{
		if (rb != null)
		{
			BulletUpdate();
		}
	}

	public virtual void BulletUpdate()
	{
		if (hasHit)
		{
			return;
		}
		Vector3 step = Vector3.zero;
		float stepLength = 0f;
		if (rb == null)
		{
			// For example, at speed 500 and a 0.02 s frame, the bullet advances 10 units this
			// step.
			newPos += velocity * Time.deltaTime;
			step = newPos - oldPos;
			stepLength = step.magnitude;
		}
		// With a Rigidbody, comparing squared lengths against sqrMinimumExtent skips the cast
		// until the bullet has moved farther than its smallest extent.
		if (!(rb != null) ? stepLength > 0f : ((oldPos - rb.position).sqrMagnitude > sqrMinimumExtent))
		{
			if (rb != null)
			{
				step = rb.position - oldPos;
				stepLength = step.magnitude;
			}
			RaycastHit hitInfo = default(RaycastHit);
			// The ray is exactly as long as the step, so only colliders in bulletLayerMask inside
			// that segment count.
			if (Physics.Raycast(oldPos, step, out hitInfo, stepLength, bulletLayerMask.value))
			{
				// Hole and impact prefabs get their up axis turned to the surface normal;
				// explosions are spawned 0.5 units off the surface.
				Quaternion surfaceRotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
				Vector3 explosionPos = hitInfo.point + hitInfo.normal * 0.5f;
				if (hitInfo.transform.tag == "Glass" || hitInfo.transform.tag == "Water")
				{
					if (hitInfo.transform.tag == "Glass")
					{
						if (bulletGlassImpact.Length != 0)
							Spawner.Spawn(bulletGlassImpact[UnityEngine.Random.Range(0, bulletGlassImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletGlassHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletGlassHole[UnityEngine.Random.Range(0, bulletGlassHole.Length)], hitInfo.point, surfaceRotation);
							// Holes are parented to the hit transform, so they follow it when it
							// moves.
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletGlassSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletGlassSound[UnityEngine.Random.Range(0, bulletGlassSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					else
					{
						if (bulletWaterImpact.Length != 0)
							Spawner.Spawn(bulletWaterImpact[UnityEngine.Random.Range(0, bulletWaterImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletWaterSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletWaterSound[UnityEngine.Random.Range(0, bulletWaterSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					// Water passes whenever shootThroughGlass holds and the counter allows it.
					// Glass is also stopped when explodeOnGlass is set and an explosion prefab
					// exists.
					if (shootThroughGlass && glassCounter <= glassWalls && (!explodeOnGlass || !explosion || hitInfo.transform.tag != "Glass"))
					{
						// step / stepLength is the unit travel direction, so the bullet resumes just
						// past the surface: partialExtent beyond it with a Rigidbody, 0.1 units
						// without.
						if (rb != null)
							rb.position = hitInfo.point + step / stepLength * partialExtent;
						else
							newPos = hitInfo.point + step / stepLength * 0.1f;
						glassCounter++;
					}
					else
					{
						// Otherwise the bullet is held on the near side of the surface, explodes
						// if a prefab is set, and is killed.
						if (rb != null)
							rb.position = hitInfo.point - step / stepLength * partialExtent;
						else
							newPos = hitInfo.point;
						if ((bool)explosion)
							Spawner.Spawn(explosion, explosionPos, surfaceRotation);
						Kill();
					}
				}
				else
				{
					if (rb != null)
						rb.position = hitInfo.point - step / stepLength * partialExtent;
					else
						newPos = hitInfo.point;
					// Flesh effects face along the travel direction instead of along the surface
					// normal.
					Quaternion fleshRotation = Quaternion.FromToRotation(Vector3.forward, step);
					if ((bool)explosion)
						Spawner.Spawn(explosion, explosionPos, surfaceRotation);
					if (hitInfo.transform.tag == "Thing")
					{
						if (bulletThingImpact.Length != 0)
							Spawner.Spawn(bulletThingImpact[UnityEngine.Random.Range(0, bulletThingImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletThingHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletThingHole[UnityEngine.Random.Range(0, bulletThingHole.Length)], hitInfo.point, surfaceRotation);
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletThingSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletThingSound[UnityEngine.Random.Range(0, bulletThingSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					if (hitInfo.transform.tag == "Dirt")
					{
						if (bulletDirtImpact.Length != 0)
							Spawner.Spawn(bulletDirtImpact[UnityEngine.Random.Range(0, bulletDirtImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletDirtHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletDirtHole[UnityEngine.Random.Range(0, bulletDirtHole.Length)], hitInfo.point, surfaceRotation);
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletDirtSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletDirtSound[UnityEngine.Random.Range(0, bulletDirtSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					if (hitInfo.transform.tag == "Concrete")
					{
						if (bulletConcreteImpact.Length != 0)
							Spawner.Spawn(bulletConcreteImpact[UnityEngine.Random.Range(0, bulletConcreteImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletConcreteHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletConcreteHole[UnityEngine.Random.Range(0, bulletConcreteHole.Length)], hitInfo.point, surfaceRotation);
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletConcreteSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletConcreteSound[UnityEngine.Random.Range(0, bulletConcreteSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					if (hitInfo.transform.tag == "Metal")
					{
						if (bulletMetalImpact.Length != 0)
							Spawner.Spawn(bulletMetalImpact[UnityEngine.Random.Range(0, bulletMetalImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletMetalHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletMetalHole[UnityEngine.Random.Range(0, bulletMetalHole.Length)], hitInfo.point, surfaceRotation);
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletMetalSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletMetalSound[UnityEngine.Random.Range(0, bulletMetalSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
						// A ricochet needs a glancing hit (more than 45 degrees from the
						// into-surface direction), a 50% roll and a counter of 3 or less, so at
						// most 4 ricochets happen. A head-on hit measures 0 degrees and always
						// kills.
						if (ricochets && ricoshetCounter <= 3 && !(Vector3.Angle((!(rb != null)) ? step : rb.velocity, -hitInfo.normal) <= 45f) && !(UnityEngine.Random.value >= 0.5f))
						{
							if (rb != null)
							{
								rb.velocity = Vector3.Reflect(rb.velocity, -hitInfo.normal);
								// A Rigidbody bullet keeps only 10 to 30% of its reflected speed;
								// the non-Rigidbody path keeps its full speed.
								rb.velocity *= UnityEngine.Random.Range(0.1f, 0.3f);
							}
							else
							{
								velocity = Vector3.Reflect(velocity, -hitInfo.normal);
							}
							// Damage halves per ricochet (20, 10, 5), and the halved value is
							// already the one sent for this same hit below.
							damage *= 0.5f;
							SendMessage("PlayAudio", SendMessageOptions.DontRequireReceiver);
							ricoshetCounter++;
						}
						else
						{
							Kill();
						}
					}
					if (hitInfo.transform.tag == "Wood")
					{
						if (bulletWoodImpact.Length != 0)
							Spawner.Spawn(bulletWoodImpact[UnityEngine.Random.Range(0, bulletWoodImpact.Length)], hitInfo.point, surfaceRotation);
						if (bulletWoodHole.Length != 0)
						{
							GameObject hole = Spawner.Spawn(bulletWoodHole[UnityEngine.Random.Range(0, bulletWoodHole.Length)], hitInfo.point, surfaceRotation);
							hole.transform.parent = hitInfo.transform;
						}
						if (bulletWoodSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletWoodSound[UnityEngine.Random.Range(0, bulletWoodSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
					if (hitInfo.transform.tag == "Flesh" || hitInfo.transform.tag == "Player" || hitInfo.transform.tag == "Friend" || hitInfo.transform.tag == "Enemy")
					{
						if (bulletFleshImpact.Length != 0)
							Spawner.Spawn(bulletFleshImpact[UnityEngine.Random.Range(0, bulletFleshImpact.Length)], hitInfo.point, fleshRotation);
						// Splats spawn only while GameStatus.projectorsAllowed is true, and each one
						// raises GameStatus.projectors.
						if (bulletFleshSplat.Length != 0 && GameStatus.projectorsAllowed)
						{
							Spawner.Spawn(bulletFleshSplat[UnityEngine.Random.Range(0, bulletFleshSplat.Length)], hitInfo.point, fleshRotation);
							GameStatus.projectors++;
						}
						if (bulletFleshSound.Length != 0)
							LevelStatus.PlayAudioClip(bulletFleshSound[UnityEngine.Random.Range(0, bulletFleshSound.Length)], audioMinDistance, UnityEngine.Random.Range(pitchMin, pitchMax), hitInfo.point, audioVolume);
					}
				}
				if (applyForceAndDamage)
				{
					// Damage is also sent on glass, water and ricochet hits. The impulse goes
					// along the bullet's facing, not its travel vector.
					hitInfo.transform.SendMessageUpwards("ApplyDamage", new DamageInfo(damage, step, DamageType.Bullet, false), SendMessageOptions.DontRequireReceiver);
					if (hitInfo.rigidbody)
						hitInfo.rigidbody.AddForce(t.forward * impactForce, UnityEngine.ForceMode.Impulse);
				}
				// Glass, water and metal already chose whether to kill the bullet above; every
				// other tag ends it here. A repeat Kill returns early.
				if (hitInfo.transform.tag != "Glass" && hitInfo.transform.tag != "Water" && hitInfo.transform.tag != "Metal")
					Kill();
			}
		}
		// Without a Rigidbody, oldPos takes the position after this step's move. Tracing from p0:
		// a step to p1 casts p0 to p1, then the next step to p2 casts p1 to p2.
		if (rb != null)
			oldPos = rb.position;
		else
		{
			oldPos = newPos;
			t.position = newPos;
		}
	}

	public virtual void StopEmit()
	{
		if (emitter != null)
		{
			// Only emission stops; the bullet keeps moving until Kill.
			emitter.emit = false;
		}
	}

	public virtual void Kill()
	{
		if (hasHit)
		{
			return;
		}
		hasHit = true;
		if (emitter != null)
		{
			emitter.emit = false;
		}
		if (detachChildren)
		{
			// Children are no longer under this object when it is passed to Spawner.Destroy.
			t.DetachChildren();
		}
		Spawner.Destroy(base.gameObject);
	}
}
