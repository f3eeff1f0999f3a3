/*
 * When a Player enters this trigger, sets the water level on LevelStatus.underwaterScript to
 * newWaterLevel; other colliders are ignored.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Change Water Level")]
[Serializable]
public class ChangeWaterLevel : MonoBehaviour
{
	public float newWaterLevel = 0;
	
	public virtual void OnTriggerEnter ( Collider  col  )
	{
		Player aPlayer = col.GetComponent<Player>();
		if ( !aPlayer )
		{
			return;
		}
		LevelStatus.underwaterScript.waterLevel = newWaterLevel;
	}

	public virtual void Main (  )
	{
	}
	
}
