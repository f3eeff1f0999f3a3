/*
 * Pushes one view distance, newDistance, to every LevelOfDetail and RandomTree found under this
 * object, including inactive ones, once on Awake; calling ChangeLOD again reapplies the current
 * value to the same cached arrays.
 */
using UnityEngine;

/// <summary>
/// Level of detail distance change.
/// </summary>
[AddComponentMenu("Shooter Engine/Misc/Change LOD Distance")]
public class ChangeLODDistance : MonoBehaviour 
{
	/// <summary>
	/// The new distance.
	/// </summary>
	public float newDistance = 500.0f;


	public void Awake ()
	{
		lods = this.gameObject.GetComponentsInChildren<LevelOfDetail>(true);
		trees = this.gameObject.GetComponentsInChildren<RandomTree>(true);

		ChangeLOD();
	}

	public void ChangeLOD ()
	{
		foreach (LevelOfDetail lod in lods)
			lod.activeDistance = newDistance;

		foreach (RandomTree tree in trees)
			tree.activeDistance = newDistance;
	}
	
	private LevelOfDetail[] lods;
	private RandomTree[] trees;
}
