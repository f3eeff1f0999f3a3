using UnityEngine;

//This script was made to solve some early bugs with Audio Sources disapearing, so that it reattaches

[AddComponentMenu("Shooter Engine/Audio/Forced AudioSource Restart")]
public class ForcedAudioSourceRestart : MonoBehaviour
{
	private	AudioSource	au;
	
	private float		vol;
	private float		minDistance;
	private float		maxDistance;
	
	private	int			counter;

	/// <summary>
	/// The settings captured here are what a replacement source gets. Other source settings fall
	/// back to defaults.
	/// </summary>
	public virtual void Awake ()
	{
		au = GetComponent<AudioSource>();
		
		vol = au.volume;
		minDistance = au.minDistance;
		maxDistance = au.maxDistance;
	}
	
	public virtual void Update ()
	{
		// A maxDistance smaller than the one captured in Awake is taken as the sign that the
		// source must be replaced.
		if(au.maxDistance < maxDistance)
		{
			Destroy(GetComponent<AudioSource>());
			
			au = gameObject.AddComponent<AudioSource>();
			au.volume = vol;
			au.minDistance = minDistance;
			au.maxDistance = maxDistance;
			
			counter++;
			
			Debug.LogWarning("Audio replaced on " + gameObject.name + " " + counter + " times");
		}
	}
}
