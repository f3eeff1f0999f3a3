/*
 * On every enable, keeps one random entry of objects active and deactivates all the others.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Random Activator")]
public class RandomActivator : MonoBehaviour {

public GameObject[]	objects;

void  OnEnable (){

	var index	=	Random.Range(0, objects.Length);

	for(var i=0; i<objects.Length; i++)
		objects[i].SetActive(i == index);
}

}
