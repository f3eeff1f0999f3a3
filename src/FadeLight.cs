/*
 * After delay seconds, fades the Light's intensity linearly to zero over fadeTime and then turns
 * the light off; OnDisable restores the starting intensity. If GameStatus.enableLights is off, it
 * disables the light and itself instead. Without a Light, the component removes itself.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[Serializable]
public class FadeLight : MonoBehaviour
{
	public float delay = 0.3f;
	
	public float fadeTime = 0.5f;
	
	private Light l = null;
	
	private float fadeSpeed = 0;
	
	private float originalIntensity = 0;
	
	public virtual void OnEnable (  )
	{
		l = GetComponent<Light>();
		if ( !GameStatus.enableLights )
		{
			if ( l != null )
			{
				l.enabled = false;
			}
			this.enabled = false;
			return;
		}
		if ( !l )
		{
			UnityEngine.Object.Destroy ( this );
			return;
		}
		l.enabled = true;
		originalIntensity = l.intensity;
		fadeTime = Mathf.Abs ( fadeTime );
		if ( fadeTime > 0 )
		{
			// Intensity 2 over 0.5 s fades 4 units per second. With a zero fadeTime, the light
			// fades out in about one second.
			fadeSpeed = ( originalIntensity / fadeTime );
		}
		else
		{
			fadeSpeed = originalIntensity;
		}
	}
	
	public virtual void OnDisable (  )
	{
		if ( l != null )
		{
			l.intensity = originalIntensity;
		}
	}
	
	public virtual void Update (  )
	{
		if ( delay > 0 )
		{
			delay -= Time.deltaTime;
		}
		else
		{
			if ( l.intensity > 0 )
			{
				l.intensity -= fadeSpeed * Time.deltaTime;
				if ( !( l.intensity > 0 ) )
				{
					l.enabled = false;
				}
			}
		}
	}
	
}
