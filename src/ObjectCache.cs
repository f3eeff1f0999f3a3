/*
 * One of the Spawner's caches: Initialize makes cacheSize inactive instances of the prefab up
 * front, and GetNextObjectInCache hands them out in turn, going round the ring, so the oldest one
 * is reused when all are out.
 */
using UnityEngine;

[System.Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;

	private GameObject[] objects;
	private int cacheIndex = 0;

	public void Initialize()
	{
		objects = new GameObject[cacheSize];
		for (int i = 0; i < cacheSize; i++)
		{
			objects[i] = Object.Instantiate(prefab) as GameObject;
			objects[i].SetActive(false);
		}
	}

	public GameObject GetNextObjectInCache()
	{
		GameObject obj = objects[cacheIndex];
		cacheIndex = (cacheIndex + 1) % cacheSize;
		// A handed-out object that is still in use is taken back: it restarts as a fresh spawn.
		obj.SetActive(false);
		return obj;
	}
}
