/*
 * Handles damage for a destructible object that has a broken stage before it is destroyed.
 * ApplyDamage lowers hitPoints; the first time they fall to brokenPoints or below while still
 * above zero the object breaks, plays sound, starts particles and crew spawning, and after
 * brokenDelay broadcasts DelayedDetonate. Falling to zero broadcasts DelayedDetonate at once,
 * which plays the death sound, waits detonationDelay and sends Detonate. Detonate scores the kill,
 * spawns the explosion and any crew not yet spawned, destroys the object and may spawn a posed
 * replacement whose parts are detached.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Damage Receiver")]
public class DamageReceiver : MonoBehaviour
{
	public float maximumHitPoints = 100f;

	public float hitPoints = 100f;

	/// <summary>
	/// Health threshold at or below which the object becomes broken.
	/// </summary>
	public float brokenPoints = 10f;

	public GameObject brokenParticleEffect;

	public AudioClip brokenSound;

	/// <summary>
	/// Zero or less means a broken object does not detonate by itself and waits for more damage.
	/// </summary>
	public float brokenDelay = 10f;

	public float detonationDelay;

	public AudioClip dieSound;

	public Transform explosion;

	public float crewSpawnDelay = 3f;

	/// <summary>
	/// Local offsets, matched by index to crewPrefabs and converted with TransformPoint; each
	/// prefab needs one.
	/// </summary>
	public Vector3[] crewSpawnPoints;

	public Transform[] crewPrefabs;

	public Transform deadReplacement;

	public bool detachChildren = true;

	public bool isEnemy = true;

	public bool isBoss;

	public int score;

	public bool showScoreInfo;

	[NonSerialized]
	public bool isDead;

	[NonSerialized]
	public bool broken;

	[NonSerialized]
	public GameObject respawnObject;

	private Transform t;

	private Collider col;

	private AudioSource[] aus;

	/// <summary>
	/// Set once the crew has spawned, so Detonate does not spawn it again.
	/// </summary>
	private bool crewSpawned;

	private int weaponIndex = -1;

	private float vol;

	public virtual void OnEnable()
	{
		// Re-enabling a dead object resets its health, broken state and crew flag.
		if (isDead)
		{
			hitPoints = maximumHitPoints;
			isDead = false;
			broken = false;
			crewSpawned = false;
		}
                // t is set in Start, so pitch is reset only on enables after Start has run.
                if (t != null)
                {
                        foreach (var audioSource in aus)
                                audioSource.pitch = 1f;
                }
	}

	public virtual void Start()
	{
		t = transform;
		col = GetComponent<Collider>();
		aus = GetComponentsInChildren<AudioSource>(true);
		if (GetComponent<AudioSource>() != null)
		{
			vol = GetComponent<AudioSource>().volume;
		}
	}

	public virtual IEnumerator ApplyDamage(DamageInfo damageInfo)
	{
		if (hitPoints <= 0 || isDead) { yield break; }
		hitPoints -= damageInfo.damage;
		// Breaking happens once, only when health ends above zero; with brokenPoints 10, 15 minus
		// 8 leaves 7 and breaks, while 15 minus 20 leaves -5 and skips straight to detonation.
		if (!broken && hitPoints > 0 && !(hitPoints > brokenPoints))
		{
			broken = true;
			if (GetComponent<AudioSource>() != null && brokenSound != null)
			{
				GetComponent<AudioSource>().PlayOneShot(brokenSound, vol);
			}
			if (brokenParticleEffect != null)
			{
				ParticleEmitter[] childEmitters = brokenParticleEffect.GetComponentsInChildren<ParticleEmitter>();
				foreach (ParticleEmitter em in childEmitters)
				{
					em.emit = true;
				}
			}
			if (crewPrefabs.Length > 0)
			{
				StartCoroutine_Auto(Crew());
			}
			if (!(brokenDelay <= 0))
			{
				yield return new WaitForSeconds(brokenDelay);
				BroadcastMessage("DelayedDetonate");
			}
		}
		else if (!(hitPoints > 0))
		{
			BroadcastMessage("DelayedDetonate");
		}
	}

	public virtual IEnumerator Crew()
	{
		// Disable is broadcast before the crew appears.
		BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
		if (!(crewSpawnDelay <= 0))
		{
			yield return new WaitForSeconds(crewSpawnDelay);
		}
		for (int i = 0; i < crewPrefabs.Length; i++)
		{
			bool canSpawn;
			if (isEnemy || isBoss)
			{
				// A cap of zero or less means unlimited; otherwise each crew member spawns only
				// while the live count is under the cap.
				canSpawn = LevelStatus.maxEnemies <= 0;
				if (!canSpawn)
				{
					canSpawn = LevelStatus.enemyAliveCount < LevelStatus.maxEnemies;
				}
			}
			else
			{
				canSpawn = LevelStatus.maxFriends <= 0;
				if (!canSpawn)
				{
					canSpawn = LevelStatus.friendAliveCount < LevelStatus.maxFriends;
				}
			}
			if (canSpawn)
			{
				GameObject enemy = Spawner.Spawn(crewPrefabs[i].gameObject, t.TransformPoint(crewSpawnPoints[i]), Quaternion.identity);
				if (respawnObject != null)
				{
					respawnObject.SendMessage("AddEnemy", enemy, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		crewSpawned = true;
	}

	public virtual IEnumerator DelayedDetonate()
	{
		// The clip plays through LevelStatus at this position, but only when this object has an
		// AudioSource.
		if (GetComponent<AudioSource>() != null && dieSound != null)
		{
			LevelStatus.PlayAudioClip(dieSound, 1f, UnityEngine.Random.Range(0.9f, 1.1f), t.position, vol);
		}
		if (!(detonationDelay <= 0))
		{
			yield return new WaitForSeconds(detonationDelay);
		}
		SendMessage("Detonate");
	}

	public virtual void Detonate()
	{
		// isDead makes repeated Detonate messages harmless.
		if (isDead) { return; }
		isDead = true;
		if (respawnObject != null)
		{
			respawnObject.SendMessage("RemoveEnemy", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		if (isEnemy)
		{
			GameStatus.enemiesKilled++;
		}
		if (isBoss)
		{
			GameStatus.bossesKilled++;
		}
		if (LevelStatus.player != null)
		{
			LevelStatus.player.levelStateMachine.LevelScore(score, showScoreInfo);
		}
		if (explosion != null)
		{
			Spawner.Spawn(explosion.gameObject, t.position, t.rotation);
			// Crew not spawned during the broken stage appears immediately, with no delay, but
			// only when an explosion is set.
			if (!crewSpawned && crewPrefabs.Length > 0)
			{
				crewSpawnDelay = 0;
				StartCoroutine_Auto(Crew());
			}
		}
		if (brokenParticleEffect != null)
		{
			ParticleEmitter[] childEmitters = brokenParticleEffect.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter em in childEmitters)
			{
				// Stops the broken stage particles that ApplyDamage started.
				em.emit = false;
			}
		}
		Spawner.Destroy(gameObject);
		if (deadReplacement != null)
		{
			Transform replacement = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
			CopyTransformsRecurse(t, replacement);
			// Unparents the replacement's direct children so its parts move independently.
			replacement.DetachChildren();
			replacement.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void SetRespawn(GameObject respawn)
	{
		respawnObject = respawn;
	}

	/// <summary>
	/// Poses the replacement like CharacterDamage does, without renderer handling, and, when
	/// detachChildren is set, also unparents the children of each replacement child that has no
	/// ParticleEmitter in its hierarchy.
	/// </summary>
	public virtual void CopyTransformsRecurse(Transform src, Transform dst)
	{
		Collider component = dst.GetComponent<Collider>();
		if (component != null && col != null)
		{
			if (src.gameObject.activeInHierarchy)
			{
				Physics.IgnoreCollision(component, col);
			}
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		for (int i = 0; i < dst.childCount; i++)
		{
			Transform child = dst.GetChild(i);
			Transform sourceChild = src.Find(child.name);
			if (sourceChild != null)
			{
				CopyTransformsRecurse(sourceChild, child);
			}
			if (detachChildren && child.GetComponentInChildren<ParticleEmitter>() == null)
			{
				child.DetachChildren();
			}
		}
	}

	public virtual void SetWeapon(int index)
	{
		weaponIndex = index;
	}
}
