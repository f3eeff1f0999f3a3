/*
 * After an optional delay, spawns one random prefab from dropPrefab above the object and bounces
 * it upward. A drop happens when the object is enabled if it is a ragdoll, or when Detonate is
 * called, and only with the given probability.
 */
using System;
using UnityEngine;

using System.Collections;

/**
 * Droppable
 * This could be used to randomly drop loot items.
 */

[AddComponentMenu("Shooter Engine/Level/Droppable")]
[System.Serializable]
public class Droppable : MonoBehaviour
{
  // Does it have ragdoll?
  public bool isRagdoll = true;
  
  public DroppableMover[] dropPrefab;
  public float probability = 1.0f;

  public float initialOffsetY = 1.5f;
  public float delay = 3.0f;

  public void OnEnable()
  {
    if(isRagdoll)
      StartCoroutine(Drop());
  }

  public void Detonate(DamageInfo damageInfo)
  {
    StartCoroutine(Drop());
  }
  
  public IEnumerator Drop()
  {
    // With a probability of 0.3, a random value above 0.3 skips the drop, so roughly 70% of calls
    // drop nothing.
    if(dropPrefab.Length == 0 || UnityEngine.Random.value > Mathf.Clamp01(probability)) yield break;

    if(delay > 0) yield return new WaitForSeconds(delay);

    Vector3 vel = UnityEngine.Random.onUnitSphere;
    // Flipping y keeps the launch direction in the upper hemisphere.
    if(vel.y < 0) vel.y = -vel.y;
    Vector3 pos = transform.TransformPoint(Vector3.up * initialOffsetY) + (vel * 0.5f);

    DroppableMover clone = null;
    clone = Spawner.Spawn(dropPrefab[UnityEngine.Random.Range(0, dropPrefab.Length)].gameObject, pos, Quaternion.identity).GetComponent<DroppableMover>();
    // Speed is scaled by a random factor from 0.2 to 1.2.
    clone.Bounce(vel * (UnityEngine.Random.value + 0.2f));
  }

}
