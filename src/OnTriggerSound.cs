/*
 * Gives trigger contacts the same hit and sliding sounds as the collision variant, but measures
 * this object's own Rigidbody speed instead of a relative velocity. Hit clips play on trigger
 * entry. The looping move clip starts in OnTriggerStay only while the collision flag, kept by this
 * object's own OnCollisionStay and OnCollisionExit, shows a physical contact as well; pausing on
 * slowdown or exit needs no such contact.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Audio/On Trigger Collision Sound")]
[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (Rigidbody))]
public class OnTriggerSound : MonoBehaviour
{
	public AudioClip[]	weakHitSound;
	public AudioClip[]	hitSound;
	public AudioClip[]	moveSound;
	
	private Rigidbody	rb;
	private AudioSource	au;
	private	bool		collision;
	private	bool		stop;
	private float		vol;
	
#region Main Functions	
	public virtual void OnEnable ()
	{
		rb = GetComponent<Rigidbody>();
		au = GetComponent<AudioSource>();
		au.loop = true;
		au.playOnAwake = false;
		vol = au.volume;
	}

	public virtual void OnTriggerEnter (Collider col)
	{
		if (weakHitSound.Length == 0 && hitSound.Length == 0)
			return;
		
		if(col.gameObject.tag == "SmallThing")
		{
			if(rb.velocity.magnitude > 2)
			{
				if(weakHitSound.Length > 0)
					au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)], 
				               au.volume != vol ? vol : 0.5f);
			}
		}
		else if (col.gameObject.tag != "SmallThing")
		{
			if(rb.velocity.magnitude > 2 && hitSound.Length > 0)
				au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)],
				               au.volume != vol ? vol/0.5f : 1.0f);
		}
	}
	
	public virtual void OnTriggerStay ()
	{
		if (moveSound.Length == 0)
			return;
			
		// Without a concurrent solid contact, a moving body passing through a trigger stays
		// silent.
		if(collision && !au.isPlaying)
		{
			if(rb.velocity.magnitude > 0.15f)
			{
				au.clip = moveSound[Random.Range(0,moveSound.Length)];
				au.volume = vol * 0.5f;
				au.Play();
			}
		}
		else if(au.isPlaying)
		{
			if(rb.velocity.magnitude <= 0.15f)
			{
				au.Pause();
			
				if(!stop)
					StartCoroutine(StopSound());
			}
		}
	}
	
	public virtual void OnTriggerExit ()
	{
		if (moveSound.Length == 0)
			return;
		
		au.Pause();
		
		if(!stop)
			StartCoroutine(StopSound());
	}

	public virtual void OnCollisionStay ()
	{
		collision = true;
	}
	
	public virtual void OnCollisionExit ()
	{
		collision = false;
	}
	
	public virtual IEnumerator StopSound ()
	{
		stop = true;
		// After 10 seconds a still-paused clip is stopped; stop stays true meanwhile so only one
		// such wait runs at a time.
		yield return new WaitForSeconds(10);
		
		if(!au.isPlaying)
			au.Stop();
		
		stop = false;
	}
#endregion
}
