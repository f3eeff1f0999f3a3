/*
 * A trigger volume that kills or removes whatever enters it. Only the first matching case is
 * handled, checked on the entering collider's root object in this order: player, damageable
 * character, damage receiver, timed destructor, and finally an unrecognised object whose own
 * transform is the root.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Instant Death Collider")]
public class InstantDeathCollider : MonoBehaviour
{
	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		Player player = col.transform.root.GetComponent<Player>();
		CharacterDamage character = col.transform.root.GetComponent<CharacterDamage>();
		DamageReceiver mech = col.transform.root.GetComponent<DamageReceiver>();
		TimedObjectDestructor destructed = col.transform.root.GetComponent<TimedObjectDestructor>();
		if (player != null)
		{
			// Waits one frame before the player gets the fall-type death message.
			yield return null;
			// The DamageInfo carries zero damage, no direction and the Fall type.
			player.SendMessage("Die", new DamageInfo(0, Vector3.zero, DamageType.Fall, true));
		}
		else if (character != null)
		{
			character.SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Fall, true));
		}
		else if (mech != null)
		{
			mech.SendMessage("Detonate");
		}
		else if (destructed != null)
		{
			// Every destructor in the hierarchy gets a three-second timeout, so the whole object
			// is cleaned up shortly after falling in.
			TimedObjectDestructor[] destructors = destructed.gameObject.GetComponentsInChildren<TimedObjectDestructor>();
			foreach (TimedObjectDestructor destructor in destructors)
			{
				destructor.timeOut = 3f;
			}
		}
		else if (col.transform.root == col.transform)
		{
			// Only colliders on the root object are destroyed, so a child collider of an
			// unrecognised object is left alone.
			Spawner.Destroy(col.gameObject);
		}
	}

	public virtual void Reset()
	{
		// Adds a box collider if there is none, then makes it a trigger so this script's
		// OnTriggerEnter is called.
		if (GetComponent<Collider>() == null) gameObject.AddComponent(typeof(BoxCollider));
		GetComponent<Collider>().isTrigger = true;
	}
}
