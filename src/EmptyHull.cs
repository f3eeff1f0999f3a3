/*
 * A spent casing that removes itself after life seconds and plays its AudioSource on impacts
 * faster than 2 units per second.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Empty Hull")]
[RequireComponent(typeof(Rigidbody))]
public class EmptyHull : MonoBehaviour
{
	public float 		life 				= 20.0f;
	
	public void OnEnable ()
	{
		Invoke("Kill", life);
	}

	public void OnDisable ()
	{
		// Clears the pending Kill so that re-enabling the object starts a fresh timer.
		CancelInvoke();
	}
	
	public void OnCollisionEnter (Collision collision)
	{
		if (GetComponent<AudioSource>() != null)
		{
			if (!(collision.relativeVelocity.magnitude <= 2)) GetComponent<AudioSource>().Play();
		}
	}
	
	public void Kill ()
	{
		Spawner.Destroy(gameObject);
	}
}
