using UnityEngine;

[AddComponentMenu("Shooter Engine/Audio/Distance Random Sound")]
[RequireComponent (typeof (AudioSource))]
public class DistanceRandomSound : MonoBehaviour
{
	public AudioClip[]	nearSounds = new AudioClip[1];
	public AudioClip[]	farSounds = new AudioClip[1];
	public float 		distanceThreshold = 50.0f;
	
	public float 		pitchMin = 0.9f;
	public float 		pitchMax = 1.1f;
	
	public bool  		playAudio;
	
	private	Transform	t;
	private	AudioSource	au;
	private	int			randomNum;
	
#region Main Functions
    public virtual void OnEnable ()
	{
		t = transform;
		au = GetComponent<AudioSource>();
		
		if(playAudio == true)
			PlayAudio ();
	}
#endregion

#region Other Functions
	public virtual void PlayAudio ()
	{
		au.pitch = Random.Range(pitchMin, pitchMax);
		// One index is shared by both arrays, so it is limited to the shorter one. Entries at the
		// same index form a near/far pair.
		randomNum = Random.Range(0, Mathf.Min(nearSounds.Length, farSounds.Length));
		
		if(LevelStatus.currCamera != null)
		{
			if(Vector3.Distance(LevelStatus.currCamera.position, t.position) < distanceThreshold)
				au.clip = nearSounds[randomNum];
			else
				au.clip = farSounds[randomNum];
		}
		
		au.Play();		
	}

	/// <summary>
	/// The near/far clip follows the camera distance every frame. The clip is only swapped while
	/// the source is not playing, so a playing sound runs to its end.
	/// </summary>
	public virtual void Update ()
	{
		if(LevelStatus.currCamera != null && !au.isPlaying)
		{
			if(Vector3.Distance(LevelStatus.currCamera.position, t.position) < distanceThreshold)
				au.clip = nearSounds[randomNum];
			else
				au.clip = farSounds[randomNum];
		}
	}
#endregion
	
}
