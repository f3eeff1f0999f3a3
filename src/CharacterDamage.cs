/*
 * Tracks a character's health, lowering it on hits and drowning, raising it by regeneration, and
 * running a death routine at zero that may respawn the character. ApplyDamage and the per-frame
 * UnderwaterDamage both clamp hitPoints and send Detonate when it reaches zero. isDead stops
 * further damage and a second death until respawn or re-enable clears it. Update works out water
 * state each frame and feeds it to footprints and the drowning timer. Detonate scores the kill,
 * may spawn a posed replacement through CopyTransformsRecurse, then destroys the object or hides
 * it, moves it to the current respawn point and restores it after respawnTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Character Damage")]
public class CharacterDamage : MonoBehaviour
{
	public float maximumHitPoints = 100f;

	/// <summary>
	/// Every change made here is clamped to the range 0 to maximumHitPoints.
	/// </summary>
	public float hitPoints = 100f;

	public bool regenerateHealth = true;

	public float regeneratingSpeed = 2f;

	public bool underwaterDamage = true;

	/// <summary>
	/// Seconds of continuous submersion before drowning damage starts; until then regeneration
	/// keeps running underwater.
	/// </summary>
	public float maxUnderwaterTime = 30f;

	public float underwaterDamageSpeed = 5f;

	public Transform deadReplacement;

	public bool isRagdoll = true;

	public AudioClip painLittle;

	public AudioClip painBig;

	public AudioClip gaspLittle;

	public AudioClip gaspBig;

	public AudioClip[] dieSound;

	public bool respawn;

	public float respawnTime = 5f;

	/// <summary>
	/// Lowered on each death when respawn is set; a death that brings it to zero destroys the
	/// object, so 5 gives four respawns and a final fifth death.
	/// </summary>
	public int lives = 5;

	public bool isEnemy = true;

	public bool isBoss;

	public int score;

	public bool showScoreInfo;

	[NonSerialized]
	public WaterInteractions waterScript;

	[NonSerialized]
	public FootPrints footprintsScript;

	[NonSerialized]
	public bool inWater;

	[NonSerialized]
	public bool underWater;

	[NonSerialized]
	public bool isDead;

	/// <summary>
	/// Delay after the death animation message, waited only when Detonate takes its animation
	/// branch.
	/// </summary>
	[NonSerialized]
	public float deathTime;

	[NonSerialized]
	public GameObject respawnObject;

	[NonSerialized]
	public int weaponIndex = -1;

	private Transform t;

	private Collider col;

	private CharacterController controller;

	private AudioSource[] aus;

	private Behaviour[] coms;

	private float underwaterTimer;

	/// <summary>
	/// Shared cooldown for pain and gasp sounds; a clip of 0.5 s sets the next allowed sound 1 to
	/// 1.5 s ahead.
	/// </summary>
	private float gotHitTimer = -1f;

	/// <summary>
	/// Volume of this object's own AudioSource, read in Start and used for every one-shot.
	/// </summary>
	private float vol;

	public virtual void OnEnable()
	{
		t = transform;
		col = GetComponent<Collider>();
		// Re-enabling a dead character restores full health and its collisions with the player.
		if (isDead)
		{
			hitPoints = maximumHitPoints;
			if (controller != null)
			{
				controller.detectCollisions = true;
				if (LevelStatus.player != null)
				{
					Physics.IgnoreCollision(LevelStatus.player.col, col, false);
				}
			}
			isDead = false;
		}
                // Resets the pitch of every child audio source; the check on controller keeps this
                // from running before Start has set it, since Start fills aus at the same time.
                if (controller != null)
                {
                                foreach (var audioSource in aus)
                                        audioSource.pitch = 1f;
                        }
	}

	public virtual void Start()
	{
		controller = GetComponent<CharacterController>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		footprintsScript = GetComponentInChildren<FootPrints>();
		aus = GetComponentsInChildren<AudioSource>(true);
		vol = GetComponent<AudioSource>().volume;
	}

	public virtual void Update()
	{
		if (waterScript != null && GameStatus.enableWaterEffects)
		{
			inWater = waterScript.inWater;
			underWater = waterScript.underWater;
		}
		else if (LevelStatus.underwaterScript != null)
		{
			// With no per-character water component, height is compared with the level water line:
			// the pivot decides inWater, and the capsule top (pivot y plus center.y plus half the
			// height) decides underWater, so y 0, height 2 and center.y 1 put the top at 2.
			inWater = t.position.y < LevelStatus.underwaterScript.waterLevel;
			underWater = t.position.y + controller.height * 0.5f + controller.center.y < LevelStatus.underwaterScript.waterLevel;
		}
		if (footprintsScript != null)
		{
			footprintsScript.inWater = inWater;
			footprintsScript.underWater = underWater;
		}
		if (regenerateHealth || underwaterDamage)
		{
			UnderwaterDamage();
		}
	}

	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		// Hits after death are ignored, so this method sends Detonate only once per life.
		if (hitPoints <= 0 || isDead) { return; }
		hitPoints -= damageInfo.damage;
		hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		// A hit is heavy when the health left is under 20% of maximum or the hit itself exceeds
		// 20%; with maximum 100, a 25 hit is heavy at 75 left, and a 10 hit leaving 15 is heavy
		// too.
		if (hitPoints < maximumHitPoints * 0.2f || damageInfo.damage > maximumHitPoints * 0.2f)
		{
			damageInfo.heavyDamage = true;
			if (painBig != null && Time.time > gotHitTimer)
			{
				GetComponent<AudioSource>().PlayOneShot(painBig, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(painBig.length * 2, painBig.length * 3);
			}
		}
		else
		{
			damageInfo.heavyDamage = false;
			if (painLittle != null && Time.time > gotHitTimer)
			{
				GetComponent<AudioSource>().PlayOneShot(painLittle, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(painLittle.length * 2, painLittle.length * 3);
			}
		}
		if (hitPoints <= 0)
		{
			// Sent without DontRequireReceiver, so a Detonate receiver is required on this object.
			SendMessage("Detonate", damageInfo);
		}
		else if (damageInfo.direction != Vector3.zero)
		{
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
		}
	}

        public virtual void UnderwaterDamage()
        {
                if (hitPoints <= 0 || isDead) return;
                // Regeneration continues while breath remains or above water; only after the timer
                // reaches maxUnderwaterTime while submerged does the drowning branch take over.
                if (regenerateHealth && (underwaterTimer < maxUnderwaterTime || !underWater))
                {
                        hitPoints += Time.deltaTime * regeneratingSpeed;
                        hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
                }
                else if (underwaterDamage && underWater && underwaterTimer >= maxUnderwaterTime)
                {
                        hitPoints -= Time.deltaTime * underwaterDamageSpeed;
                        hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
                        // Gasps need both clips assigned, and share the pain sound cooldown.
                        if (gaspBig != null && gaspLittle != null && Time.time > gotHitTimer)
                        {
                                if (hitPoints < maximumHitPoints * 0.2f)
                                {
                                        GetComponent<AudioSource>().PlayOneShot(gaspBig, vol);
                                        gotHitTimer = Time.time + UnityEngine.Random.Range(gaspBig.length * 2, gaspBig.length * 3);
                                }
                                else
                                {
                                        GetComponent<AudioSource>().PlayOneShot(gaspLittle, vol);
                                        gotHitTimer = Time.time + UnityEngine.Random.Range(gaspLittle.length * 2, gaspLittle.length * 3);
                                }
                        }
                        SendMessage("Danger", SendMessageOptions.DontRequireReceiver);
                        if (hitPoints <= 0)
                        {
                                // Drowning death carries a zero direction, so Detonate plays the
                                // death animation only for non-ragdoll characters.
                                SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Water, true));
                        }
                }
                // The timer climbs to maxUnderwaterTime and resets on surfacing; it only moves
                // when underwaterDamage is on, so a regenerate-only character never leaves the
                // regeneration branch.
                if (underwaterDamage && underWater && underwaterTimer < maxUnderwaterTime)
                {
                        underwaterTimer += Time.deltaTime;
                }
                else if (underwaterDamage && !underWater)
                {
                        underwaterTimer = 0f;
                }
        }

	public virtual IEnumerator Detonate(DamageInfo damageInfo)
	{
		if (isDead) { yield break; }
		isDead = true;
		if (respawnObject != null)
		{
			// RemoveEnemy is sent only for a final death: no respawn, or this is the last life.
			if (!respawn || lives <= 1)
			{
				respawnObject.SendMessage("RemoveEnemy", gameObject, SendMessageOptions.DontRequireReceiver);
			}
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
		if (dieSound.Length > 0)
		{
                        LevelStatus.PlayAudioClip(dieSound[UnityEngine.Random.Range(0, dieSound.Length)], 1f, UnityEngine.Random.Range(0.9f, 1.1f), t.position, vol);
		}
		// && binds tighter than ||, so the animation and deathTime wait happen for a directed
		// non-explosion hit, or always when the character is not a ragdoll.
		if (damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero || !isRagdoll)
		{
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(deathTime);
		}
		// Collisions are turned off so the dead or hidden body no longer blocks the player.
		if (controller != null)
		{
			controller.detectCollisions = false;
		}
		if (LevelStatus.player != null)
		{
			Physics.IgnoreCollision(LevelStatus.player.col, col);
		}
		if (deadReplacement != null)
		{
			Transform replacement = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
			// Poses the replacement to match this character's hierarchy at the moment of death.
			CopyTransformsRecurse(t, replacement);
			replacement.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}
		if (!respawn)
		{
			Spawner.Destroy(gameObject);
			yield break;
		}
		lives--;
		if (lives <= 0)
		{
			Spawner.Destroy(gameObject);
			yield break;
		}
		// The character stays hidden, with its other behaviours off and children inactive, through
		// the respawn wait.
		HideCharacter(true);
		t.position = global::Respawn.currentRespawn.transform.position;
		// Only the yaw of the respawn point is taken; pitch and roll of the character are kept.
		float respawnYaw = global::Respawn.currentRespawn.transform.rotation.eulerAngles.y;
		Quaternion rotation = t.rotation;
		Vector3 euler = rotation.eulerAngles;
		euler.y = respawnYaw;
		rotation.eulerAngles = euler;
		t.rotation = rotation;
		yield return new WaitForSeconds(respawnTime);
		if (LevelStatus.player != null)
		{
			// While the player stands within 1 unit of the respawn spot, collision with the player
			// stays ignored, checked once per frame, so the character does not reappear inside the
			// player.
			Physics.IgnoreCollision(LevelStatus.player.col, col, true);
			float dist = Vector3.Distance(t.position, LevelStatus.player.playerTransform.root.position);
			while (dist < 1f)
			{
				dist = Vector3.Distance(t.position, LevelStatus.player.playerTransform.root.position);
				yield return null;
			}
			Physics.IgnoreCollision(LevelStatus.player.col, col, false);
		}
		HideCharacter(false);
		if (controller != null)
		{
			controller.detectCollisions = true;
		}
		// Health is restored before isDead is cleared at the end, so damage is still refused until
		// the whole respawn has finished.
		hitPoints = maximumHitPoints;
		SendMessage("IsDead", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		StartCoroutine_Auto(global::Respawn.currentRespawn.FireEffect());
		isDead = false;
	}

	public virtual void SetRespawn(GameObject respawn)
	{
		respawnObject = respawn;
	}

	/// <summary>
	/// Gathers the roots of the player and every Friend and Enemy object, ignores collision with
	/// each having a collider within 1 unit horizontally (heights are levelled to this
	/// character's), then every 0.3 s re-enables collision with those that have moved away, ending
	/// when none remain.
	/// </summary>
	public virtual IEnumerator CheckCollisions()
	{
		List<Transform> gos = new List<Transform>();
		List<Transform> cos = new List<Transform>();
		if (LevelStatus.player != null)
		{
			gos.Add(LevelStatus.player.playerTransform.root);
		}
		GameObject[] gofs = GameObject.FindGameObjectsWithTag("Friend");
		foreach (GameObject friend in gofs)
		{
			gos.Add(friend.transform.root);
		}
		GameObject[] goes = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject enemy in goes)
		{
			gos.Add(enemy.transform.root);
		}
		if (gos.Count == 0)
		{
			yield break;
		}
		for (int j = 0; j < gos.Count; j++)
		{
			if (gos[j] != t && gos[j].GetComponent<Collider>() != null)
			{
				Vector3 diff = gos[j].position;
				diff.y = t.position.y;
				if (!(Vector3.Distance(t.position, diff) > 1f))
				{
					Physics.IgnoreCollision(gos[j].GetComponent<Collider>(), col, true);
					cos.Add(gos[j]);
				}
			}
		}
		if (cos.Count == 0)
		{
			yield break;
		}
		while (cos.Count > 0)
		{
			for (int k = 0; k < cos.Count; k++)
			{
				if (cos[k] != null)
				{
					Vector3 dir = cos[k].position;
					dir.y = t.position.y;
					if (!(Vector3.Distance(t.position, dir) <= 1f))
					{
						// Collision is restored only for active objects; inactive or destroyed
						// entries are dropped from the list either way.
						if (cos[k].gameObject.activeSelf)
						{
							Physics.IgnoreCollision(cos[k].GetComponent<Collider>(), col, false);
						}
						cos.RemoveAt(k);
					}
				}
				else
				{
					cos.RemoveAt(k);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Hiding records the current behaviours, and unhiding re-enables that recorded list; this
	/// component is excluded so its coroutine keeps running, and every direct child is toggled with
	/// it.
	/// </summary>
	public virtual void HideCharacter(bool hide)
	{
		if (hide == true)
		{
			coms = GetComponents<Behaviour>();
		}

                int i = 0;
                foreach (var comInstance in coms)
                {
                        if (comInstance != this)
                                comInstance.enabled = !hide;
                }
                for (i = 0; i < t.childCount; i++)
                {
                        t.GetChild(i).gameObject.SetActive(!hide);
                }
        }

	/// <summary>
	/// Walks the replacement hierarchy, finding source children by name among direct children, and
	/// copies world position and rotation so the replacement takes the same pose; unmatched
	/// children keep their prefab pose.
	/// </summary>
	public virtual void CopyTransformsRecurse(Transform src, Transform dst)
	{
		Collider component = dst.GetComponent<Collider>();
		if (component != null)
		{
			if (src.gameObject.activeInHierarchy)
			{
				// Replacement colliders ignore this character's collider so the two bodies do not
				// push each other.
				Physics.IgnoreCollision(component, col);
			}
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		if (dst.GetComponent<Renderer>() != null)
		{
			// Renderers whose source is inactive are hidden; otherwise they take the source
			// material.
			if (!src.gameObject.activeSelf)
			{
				dst.gameObject.SetActive(false);
			}
			else
			{
				dst.GetComponent<Renderer>().material = src.GetComponent<Renderer>().material;
			}
		}
		for (int i = 0; i < dst.childCount; i++)
		{
			Transform child = dst.GetChild(i);
			Transform sourceChild = src.Find(child.name);
			if (sourceChild != null)
			{
				CopyTransformsRecurse(sourceChild, child);
			}
		}
	}

	public virtual void SetWeapon(int index)
	{
		weaponIndex = index;
	}
}
