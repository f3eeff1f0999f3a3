/*
 * Keeps each object in objectsToDeactivate active only while the current camera is closer than the
 * matching entry of activeDistances. On enable, each non-null entry is either checked at once or
 * switched off, depending on checkOnEnable. Each then gets its own looping CheckLOD that starts at
 * a random offset. The three arrays are read by the same index, so checkOnEnable and
 * activeDistances need at least as many entries as objectsToDeactivate. Disabling stops every
 * loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Deactivate Objects On Distance")]
[Serializable]
public class DeactivateObjectsOnDist : MonoBehaviour
{
	public GameObject[] objectsToDeactivate = new GameObject[1];
	
	public float[] activeDistances = new float[]{ 100 };
	
	public bool[] checkOnEnable = new bool[1];
	
	public float updateInterval = 1;
	
	public virtual void OnEnable (  )
	{
		StartChecking ( );
	}
	
	public virtual void StartChecking (  )
	{
		bool aBool = true;
		if ( objectsToDeactivate.Length <= 0 )
		{
			return;
		}
		for ( int i = 0; (i < objectsToDeactivate.Length); i++ )
		{
			if ( objectsToDeactivate[i] != null )
			{
				if ( checkOnEnable[i] == aBool )
				{
					// Both messages go to this GameObject with the index i.
					SendMessage ( "CheckOnEnable", i );
				}
				else
				{
					objectsToDeactivate[i].SetActive ( false );
				}
				SendMessage ( "CheckLOD", i );
			}
		}
	}
	
	public virtual IEnumerator CheckOnEnable ( int index  )
	{
		if ( LevelStatus.currCamera == null )
		{
			// Yielding a bool waits a single frame and then goes on, whatever the value.
			yield return LevelStatus.currCamera != null;
		}
		if ( Application.isLoadingLevel )
		{
			yield return !Application.isLoadingLevel;
		}
		float distanceFromObject = Vector3.Distance ( objectsToDeactivate[index].transform.position, LevelStatus.currCamera.position );
		objectsToDeactivate[index].SetActive ( ( distanceFromObject < activeDistances[index] ) );
	}
	
	public virtual IEnumerator CheckLOD ( int index  )
	{
		// The random start, for example 0.4 s with updateInterval 1, spreads the checks of
		// different objects over the interval.
		float startIn = UnityEngine.Random.Range ( 0f, updateInterval );
		yield return new WaitForSeconds ( startIn );
		while (true)
		{
			// The loop ends once its object is destroyed; null entries never get a loop.
			if ( objectsToDeactivate[index] == null )
			{
				yield break;
			}
			float distanceFromObject = Vector3.Distance ( objectsToDeactivate[index].transform.position, LevelStatus.currCamera.position );
			objectsToDeactivate[index].SetActive ( ( distanceFromObject < activeDistances[index] ) );
			yield return new WaitForSeconds ( updateInterval );
		}
	}
	
	public virtual void OnDisable (  )
	{
		StopAllCoroutines ( );
	}
	
	public virtual void Main (  )
	{
	}
	
}
