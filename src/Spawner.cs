/*
 * Reuses pre-made objects for prefabs that have a cache, and creates or destroys objects normally
 * otherwise. Awake sets the static instance and readies every cache, and Spawn and Destroy go
 * through that instance. The table records which objects came from a cache and whether each is in
 * use.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour {

public static Spawner spawner;

public ObjectCache[] caches;

public Hashtable activeCachedObjects;

void  Awake (){

  spawner	=	this;

var totSize = 0;

	for(var i=0; i<caches.Length; i++){
		caches[i].Initialize();
		totSize += caches[i].cacheSize;
		}

  activeCachedObjects	=	new Hashtable(totSize);
}

public static GameObject  Spawn (GameObject prefab, Vector3 position, Quaternion rotation){
  
	ObjectCache cache = null;
  
  if (spawner) {
  	// If two caches share a prefab, the later one is used.
  	for (var i=0; i<spawner.caches.Length; i++) {
    	if (spawner.caches[i].prefab == prefab)
    		cache = spawner.caches[i];
  		}
  	}
  
    if(cache == null)
      return Instantiate(prefab, position, rotation) as GameObject;
      
    GameObject newObj	=	cache.GetNextObjectInCache();
    
    newObj.transform.position	=	position;
    newObj.transform.rotation	=	rotation;

    newObj.SetActive(true);
    
    spawner.activeCachedObjects[newObj]	=	true;
    
    return	newObj;
}

public static void  Destroy ( GameObject objectToDestroy ){

  // An object once handed out stays a key, so it is deactivated for reuse rather than destroyed.
  if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy)) {
    objectToDestroy.SetActive(false);
    spawner.activeCachedObjects[objectToDestroy]	=	false;
    } else
    Object.Destroy(objectToDestroy);
}

}
