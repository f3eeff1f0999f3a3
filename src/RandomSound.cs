/*
 * Gives the source a random clip and a pitch between pitchMin and pitchMax; PlayAudio redraws both
 * before each play.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Audio/Random Sound")]
[RequireComponent (typeof (AudioSource))]
public class RandomSound : MonoBehaviour
{
	public AudioClip[]	sounds = new AudioClip[1];
	public float 		pitchMin = 0.9f;
	public float 		pitchMax = 1.1f;
	public bool  		playAudio;
	
	private AudioSource	au;
	
#region Main Functions
	public virtual void OnEnable ()
	{
		au = GetComponent<AudioSource>();
		au.pitch = Random.Range(pitchMin, pitchMax);
		// Drawn on enable even when playAudio is false, so the source holds a random clip before
		// any PlayAudio call.
		au.clip = sounds[Random.Range(0, sounds.Length)];
		
		if(playAudio == true)
			PlayAudio ();
	}
	public virtual void PlayAudio ()
	{
		au.pitch = Random.Range(pitchMin, pitchMax);
		au.clip = sounds[Random.Range(0, sounds.Length)];
		au.Play();
	}
#endregion
}
