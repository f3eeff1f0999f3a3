/*
 * Turns the Light on only during the sky system's night window, at or above the minimum lights
 * quality level and while GameStatus.enableLights is set. While on, its original color is scaled
 * each frame by EvalWave. Most frames the factor is 1. With probability flickeringProbability it
 * is a random value in base plus or minus amplitude, and such a flicker may play a random clip
 * from sounds or mute the AudioSource.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[RequireComponent(typeof(Light))]
[AddComponentMenu("Shooter Engine/Misc/Flickering Light")]
[Serializable]
public class FlickeringLight : MonoBehaviour
{
	public float @base = 0;
	
	public float amplitude = 1;
	
	public float phase = 0;
	
	public float frequency = 0.5f;
	
	public float flickeringProbability = 0.05f;
	
	public float soundProbability = 0.5f;
	
	public AudioClip[] sounds = null;
	
	private Light l = null;
	
	private AudioSource au = null;
	
	private Color originalColor = default(Color);
	
	private float originalVolume = 0;
	
	/// <summary>
	/// Keeps its last value when there is no sky system, so it starts as on.
	/// </summary>
	private bool switched = true;
	
	public virtual void Start (  )
	{
		l = GetComponent<Light>();
		originalColor = l.color;
		au = GetComponent<AudioSource>();
		if ( au != null )
		{
			originalVolume = au.volume;
		}
	}
	
	public virtual void Update (  )
	{
		if ( LevelStatus.skySystem != null )
		{
			// When nightStart is not below nightEnd, the window wraps around the cycle: start 20
			// and end 6 count both 22 and 3 as night. Otherwise night is the plain range between
			// them.
			switched = ( ( LevelStatus.skySystem.nightStart >= LevelStatus.skySystem.nightEnd ) ? ( ( LevelStatus.skySystem.time >= LevelStatus.skySystem.nightStart ) || ( LevelStatus.skySystem.time <= LevelStatus.skySystem.nightEnd ) ) : ( ( LevelStatus.skySystem.time >= LevelStatus.skySystem.nightStart )  &&  ( LevelStatus.skySystem.time <= LevelStatus.skySystem.nightEnd ) ) );
		}
		l.enabled = ((( switched ) && ( QualitySettings.GetQualityLevel() >= LevelStatus.gameStatus.minLightsQualityLevel ) ) && ( GameStatus.enableLights ));
		if ( l.enabled )
		{
			l.color = ( originalColor * EvalWave ( ) );
		}
	}
	
	public virtual float EvalWave (  )
	{
		float returnValue = 0;
		if ( UnityEngine.Random.value <= flickeringProbability )
		{
			if ( ( au != null ) && ( sounds.Length > 0 ) )
			{
				// A flicker with sound restores the volume and plays a clip if none is playing;
				// one without sound sets the volume to 0, muting any clip still playing.
				if ( UnityEngine.Random.value <= soundProbability )
				{
					au.volume = originalVolume;
					if ( !au.isPlaying )
					{
						au.PlayOneShot ( sounds[UnityEngine.Random.Range ( 0, sounds.Length )], originalVolume );
					}
				}
				else
				{
					au.volume = 0;
				}
			}
			// t is uniform in -1..1, so with base 0 and amplitude 1 the color factor spans -1 to
			// 1.
			float t = 1 - ( UnityEngine.Random.value * 2 );
			returnValue = ( ( t * amplitude ) + @base );
		}
		else
		{
			returnValue = 1;
		}
		return returnValue;
	}

	public virtual void Main (  )
	{
	}
	
}
