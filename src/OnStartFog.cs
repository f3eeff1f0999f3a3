/*
 * Briefly thickens the scene fog after fromStartDelay and then eases it back. Update writes the
 * density every frame until the sequence ends, and while the player is underwater the underwater
 * density takes over.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class OnStartFog : MonoBehaviour
{
	public float fromStartDelay 						= 16.5f;

	public float fogDensity 							= 0.12f;
	public float fogTime 								= 60.0f;
	
	private UnderwaterEffects underwaterScript;
	private float underwaterFogDensity;
	
	private float originalFogDensity;
	private float desuredFogDensity;
	
	private bool used									= false;
	
	public void Start ()
	{
		underwaterScript 								= (UnderwaterEffects) FindObjectOfType(typeof(UnderwaterEffects));
		RenderSettings.fog 								= true;
		
		originalFogDensity 								= RenderSettings.fogDensity;
		desuredFogDensity 								= originalFogDensity;
		
		if (underwaterScript != null)
		{
			underwaterFogDensity 						= underwaterScript.uDensity;
		}		
		
		StartCoroutine(Fog());
	}
	
	public void Update ()
	{
		if (!used)
		{
			RenderSettings.fogDensity 					= (underwaterScript != null && underwaterScript.belowWater) ? underwaterFogDensity : desuredFogDensity;
		}
	}
	
	public IEnumerator Fog ()
	{
		yield return new WaitForSeconds(fromStartDelay);
		
		// Ramps to fogDensity in 0.5 s, holds for a tenth of fogTime (6 s at 60), then returns
		// over the full fogTime.
		yield return StartCoroutine(DownFog(originalFogDensity, fogDensity, 0.5f));
		yield return new WaitForSeconds(fogTime * 0.1f);
		yield return StartCoroutine(DownFog(fogDensity, originalFogDensity, fogTime));
		
		used											= true;
	}
	
	public IEnumerator DownFog (float startFog, float endFog, float time)
	{
		float endTime 									= Time.time + time;
		// Linear rate per second, negative when density rises, e.g. 0.01 to 0.12 over 0.5 s gives
		// -0.22, so subtracting it raises the density; the method works in either direction.
		float secondStep 								= (startFog - endFog) / time;
		
		desuredFogDensity 								= startFog;
		
		while (endTime > Time.time)
		{
			desuredFogDensity 							-= secondStep * Time.deltaTime;
			yield return null;
		}
		
		// Snaps to the exact end value, since frame steps can overshoot.
		desuredFogDensity 								= endFog;
	}
}
