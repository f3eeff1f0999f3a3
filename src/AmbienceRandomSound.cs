/*
 * Plays random clips on this object's AudioSource only while the sky system's time lies between
 * timeFrom and timeTo, optionally pausing background music during each clip. A coroutine started
 * on enable waits fromStartDelay, then loops. Inside the window it plays a clip and waits for its
 * length plus a random gap; outside the window it checks again next frame.
 */
using UnityEngine;
using System.Collections;

//this script lets you play sound randomly

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Audio/Ambience Random Sound")]
[RequireComponent(typeof(AudioSource))]
public class AmbienceRandomSound : MonoBehaviour {

private AudioSource au;
public AudioClip[] clips = new AudioClip[1];

public float fromStartDelay;

public float timeFrom;
public float timeTo = 1;

public float nextClipDelayMin;
public float nextClipDelayMax;

public bool muteBackMusic;
private BackgroundMusic backMusic;

void Awake()
{
	au = GetComponent<AudioSource>();
		//turn looping off, to make the clip play once
		au.loop = false;
		
		//this line disables the sound so it only plays when you want it instead of level start
		au.playOnAwake = false;

		//for music
		if(muteBackMusic) backMusic = FindObjectOfType<BackgroundMusic>();
}

void OnEnable () {

au.pitch = 1;

//plays a random sound from the array
StartCoroutine(PlayAudio());
}

void OnDisable () {

StopAllCoroutines();
if(backMusic != null) backMusic.pause = false;
}

IEnumerator PlayAudio()
{
	yield return new WaitForSeconds(fromStartDelay);
	while(true)
	{
	
		// The window can wrap past midnight: with timeFrom 0.8 and timeTo 0.2, times after 0.8 or
		// before 0.2 qualify.
		if(timeFrom < timeTo && LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo || timeFrom >= timeTo && LevelStatus.skySystem.time > timeFrom || timeFrom >= timeTo && LevelStatus.skySystem.time < timeTo){
			if(backMusic != null) backMusic.pause = true;
			au.clip = clips[Random.Range(0, clips.Length)];
	
			//this plays the sound
			au.Play();
			
			if(backMusic != null) 
			{
				yield return new WaitForSeconds(au.clip.length);
			
				backMusic.pause = false;
				// While music is being muted, the extra gap is skipped if either delay bound is
				// zero.
				if(nextClipDelayMin != 0 && nextClipDelayMax != 0) yield return new WaitForSeconds(Random.Range(nextClipDelayMin, nextClipDelayMax));
				
			}
			
			else yield return new WaitForSeconds(au.clip.length + Random.Range(nextClipDelayMin, nextClipDelayMax));
		}
		
		else yield return null;
	}
}
}
