/*
 * Keeps objectToDeactivate active only while LevelStatus.currCamera is closer than activeDistance,
 * checked repeatedly by InvokeRepeating. With checkOnEnable, the object's state is set by a check
 * at enable time. Otherwise the object starts inactive until the first repeated check. A missing
 * object disables this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Deactivate On Distance")]
[Serializable]
public class DeactivateOnDistance : MonoBehaviour
{
	public GameObject objectToDeactivate = null;
	
	public float activeDistance = 100;
	
	public float updateInterval = 1;
	
	public bool checkOnEnable = false;
	
	public virtual void OnEnable (  )
	{
		StartChecking ( );
	}
	
	public virtual void StartChecking (  )
	{
		if ( objectToDeactivate == null )
		{
			this.enabled = false;
			return;
		}
		if ( checkOnEnable )
		{
			StartCoroutine_Auto ( CheckOnEnable ( ) );
		}
		else
		{
			objectToDeactivate.SetActive ( false );
		}
		float startIn = UnityEngine.Random.Range ( 0f, updateInterval );
		// With updateInterval 1, the first check comes after a random 0 to 1 s and then every
		// second.
		InvokeRepeating ( "CheckLOD", startIn, updateInterval );
	}
	
	public virtual IEnumerator CheckOnEnable (  )
	{
		if ( LevelStatus.currCamera == null )
		{
			yield return LevelStatus.currCamera != null;
		}
		if ( Application.isLoadingLevel )
		{
			yield return !Application.isLoadingLevel;
		}
		CheckLOD ( );
	}
	
	public virtual void CheckLOD (  )
	{
		if ( objectToDeactivate == null )
		{
			// Disabling runs OnDisable, which cancels the repeating check.
			this.enabled = false;
			return;
		}
		float distanceFromObject = Vector3.Distance ( objectToDeactivate.transform.position, LevelStatus.currCamera.position );
		objectToDeactivate.SetActive ( ( distanceFromObject < activeDistance ) );
	}
	
	public virtual void OnDisable (  )
	{
		CancelInvoke ( );
	}
	
	public virtual void OnDrawGizmosSelected (  )
	{
		if ( objectToDeactivate != null )
		{
			Gizmos.color = Color.yellow;
			// Draws the activation radius around the object in the editor.
			Gizmos.DrawWireSphere ( objectToDeactivate.transform.position, activeDistance );
		}
	}

	public virtual void Main (  )
	{
	}
	
}
