/*
 * Removes, through Spawner.Destroy, any object tagged tagToDestroy that enters this trigger. Reset
 * makes the required Rigidbody kinematic when the component is added or reset in the editor.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Destroy On Trigger Enter by Tag")]
[RequireComponent(typeof(Rigidbody))]
[Serializable]
public class DestroyOnTriggerEnterByTag : MonoBehaviour
{
	public string tagToDestroy = "Thing";
	
	public virtual void OnTriggerEnter ( Collider  col  )
	{
		if ( col.CompareTag ( tagToDestroy ) )
		{
			Spawner.Destroy ( col.gameObject );
		}
	}
	
	public virtual void Reset (  )
	{
		if ( GetComponent<Rigidbody>() != null )
		{
			GetComponent<Rigidbody>().isKinematic = true;
		}
	}
	
	public virtual void Main (  )
	{
	}
	
}
