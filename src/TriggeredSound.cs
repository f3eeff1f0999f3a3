/*
 * Plays the assigned clip when a collider carrying a Player component enters, skipping it while
 * the source is already playing.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Audio/Triggered Sound")]
[RequireComponent (typeof (AudioSource))]
public class TriggeredSound : MonoBehaviour
{
	public AudioClip	sound;
	public bool			oneTimeUse = true;

	private	bool		used;

#region Main Functions	
	public virtual void OnTriggerEnter (Collider col)
	{
		Player p = col.GetComponent<Player>();
		
		if(used || p == null)
			return;
			
		if(sound && !GetComponent<AudioSource>().isPlaying)
		{
			GetComponent<AudioSource>().clip = sound;
			GetComponent<AudioSource>().Play();
		}
		
		// Marked used even when the clip was skipped because the source was busy.
		if(oneTimeUse)
			used = true;
	}
#endregion
}
