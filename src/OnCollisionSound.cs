/*
 * Plays a random hit clip on impact, a weaker one for objects tagged SmallThing, and loops a
 * sliding clip while contact persists with enough relative speed. OnEnable stores the source's
 * starting volume, which the hit branches compare against when scaling one-shots. The move sound
 * pauses on slowdown or exit, and StopSound stops it fully after 10 idle seconds.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Audio/On Collision Triggered Sound")]
[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (Rigidbody))]
public class OnCollisionSound : MonoBehaviour
{
	public AudioClip[]	weakHitSound;
	public AudioClip[]	hitSound;
	public AudioClip[]	moveSound;

	private AudioSource	au;
	private	bool		stop;
	private float		vol;
	
#region Main Functions
	public virtual void OnEnable ()
	{
		au = GetComponent<AudioSource>();
		au.loop = true;
		au.playOnAwake = false;
		vol = au.volume;
	}

	public virtual void OnCollisionEnter (Collision collision)
	{
		if (weakHitSound.Length == 0 && hitSound.Length == 0)
			return;
		
		if(collision.transform.tag == "SmallThing")
		{
			if(collision.relativeVelocity.magnitude > 2)
			{
				if(weakHitSound.Length > 0)
					au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)], 
                               au.volume != vol ? vol : 0.5f);
			}
		}
		else if (collision.transform.tag != "SmallThing")
		{
			// The scale brings the hit back to the full base level once a move sound has halved
			// au.volume: with vol 0.8, 0.4 × 1.6 = 0.8, which matches 0.8 × 1.0 in the other case.
			if(collision.relativeVelocity.magnitude > 2 && hitSound.Length > 0)
				au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)], 
                               au.volume != vol ? vol/0.5f : 1.0f);
		}
	}
	
	public virtual void OnCollisionStay (Collision collision)
	{
		if (moveSound.Length == 0)
			return;
		
		if(!au.isPlaying)
		{
			if(collision.relativeVelocity.magnitude > 0.15f)
			{
				au.clip = moveSound[Random.Range(0,moveSound.Length)];
				au.volume = vol * 0.5f;
				au.Play();
			}
		}
		else if(au.isPlaying)
		{
			if(collision.relativeVelocity.magnitude <= 0.15f)
			{
				au.Pause();
				
				if(!stop)
					StartCoroutine(StopSound());
			}
		}
	}
	
	public virtual void OnCollisionExit ()
	{
		if (moveSound.Length == 0)
			return;
		
		au.Pause();
		if(!stop)
			StartCoroutine(StopSound());
	}
	
	public virtual IEnumerator StopSound ()
	{
		// The flag keeps repeated pauses from queuing more than one delayed stop.
		stop = true;
		yield return new WaitForSeconds(10);
		
		if(!au.isPlaying)
			au.Stop();
			
		stop = false;
	}
#endregion
}
