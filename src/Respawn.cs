/*
 * A point where the player comes back to life, with a trigger around it. currentRespawn is the
 * point in use: the level's first respawn point at start (when no point of this level is current
 * yet), then each point whose trigger the player (its Player) enters. Player and CharacterDamage
 * move a dead character here, take the point's settings and start FireEffect, which plays
 * fireSound and shows fireEffect at the point for effectTime seconds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Respawn")]
public class Respawn : MonoBehaviour
{
	public static Respawn currentRespawn;

	public string additionalLevel = string.Empty;	// additive level that belongs to this point
	public bool inHouse = false;					// in-house sounds after a respawn here
	public bool caves = false;						// the sky system's caves mode after a respawn here
	public int aiZone = 1;							// LevelStatus.aiZone after a respawn here
	public GameObject fireEffect;
	public float effectTime = 3.0f;
	public AudioClip fireSound;
	public float fireVolume = 1.0f;

	public void Awake()
	{
		// A point of a level left behind is destroyed, so it equals null here.
		if (currentRespawn == null)
			currentRespawn = this;
	}

	public void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<Player>() != null)
			currentRespawn = this;
	}

	public IEnumerator FireEffect()
	{
		if (fireSound != null)
			LevelStatus.PlayAudioClip(fireSound, 1, 1, transform.position, fireVolume);
		if (fireEffect == null)
			yield break;
		GameObject effect = Spawner.Spawn(fireEffect, transform.position, transform.rotation);
		yield return new WaitForSeconds(effectTime);
		if (effect != null)
			Spawner.Destroy(effect);
	}
}
