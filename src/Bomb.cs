/*
 * A Unity component for a bomb the player can arm or disarm by walking into its trigger or
 * pressing the action input. An unarmed bomb stays hidden, optionally drawn with a ghost material,
 * and only shows while the player is close and in line of sight. The Deactivate coroutine moves
 * the player up to the bomb, waits, and then arms or disarms it. Once armed, Update either counts
 * down a timer or casts a tripwire ray along the bomb's forward axis, and sends DelayedDetonate up
 * the hierarchy when the time runs out or the ray hits. The busy flag keeps Deactivate from
 * overlapping itself, and activated gates the detonation checks.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Bomb")]
[RequireComponent (typeof (DamageReceiver))]

public class Bomb : MonoBehaviour 
{
	/// <summary>
	/// Picks the branch Deactivate takes: arming switches this to DeactivateBomb, and a reusable
	/// disarm switches it back.
	/// </summary>
	public BombType bombType = BombType.DeactivateBomb;
	
	public Material[] ghostMaterial;
	/// <summary>
	/// Maximum player distance for CanSeeTarget, which gates both the ghost display and any
	/// interaction.
	/// </summary>
	public float ghostDistance = 4;

	public float actionDistance = 1.5f;
	public float activateTime = 2;
	public AudioClip activatedSound;

	public float deactivateTime = 5;
	
	/// <summary>
	/// Length of the tripwire ray, also used for the line renderer's end point and the editor
	/// gizmo.
	/// </summary>
	public float detonatorLength = 10;
	public LayerMask detonatorLayerMask;

	public bool isTimedBomb;
	public float timeToDetonate = 15;
	public AudioClip counterSound;
	
	public bool oneTimeUse = true;
	
	private Transform t;
	private MeshRenderer r;
	private LineRenderer lr;
	
	private Transform currTarget;
	private Material[] originalMat;
	private RaycastHit hit;

	/// <summary>
	/// Set once Deactivate passes its sight check and cleared at its end, so new interactions are
	/// ignored meanwhile.
	/// </summary>
	private bool busy;
	private bool activated;
	
	private float detonateTimer;


	
	//Initialize references
	public virtual void Start()
	{
		t = transform;
		r = GetComponentInChildren(typeof(MeshRenderer)) as MeshRenderer;
		lr = GetComponentInChildren(typeof(LineRenderer)) as LineRenderer;
		// Kept before any ghost swap so that arming can restore the real look.
		originalMat = r.sharedMaterials;

		// Places the line's end point detonatorLength along forward, matching the raycast.
		if (lr != null)
			lr.SetPosition(1, Vector3.forward * detonatorLength); 
		
		if(bombType == BombType.ActivateBomb)
		{
			if(ghostMaterial.Length > 0)
				r.sharedMaterials = ghostMaterial;
			
			r.enabled = false;
			if (lr != null)
   				lr.enabled = false;
		}  else
		{
			// A bomb that starts as DeactivateBomb is armed at once, so a timed one starts
			// counting from Start.
			activated = true;
			detonateTimer = Time.time + timeToDetonate;
		}
	}
	
	
	
	//Handle input related to bomb
	public virtual void Update()
	{
		// The action input works from anywhere, but Deactivate exits at once unless CanSeeTarget
		// passes.
		if(Input.GetButtonDown("Action") || (LevelStatus.player != null && LevelStatus.player.action))
			if(!busy)
				StartCoroutine(Deactivate());
				
		if(bombType == BombType.ActivateBomb)
		{
			if(!busy && ghostMaterial.Length > 0)
				if(CanSeeTarget())
					r.enabled = true;
				else
					r.enabled = false;
	
		} else if(activated && isTimedBomb)
		{
			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Time to detonate: " + (detonateTimer - Time.time).ToString("f2")); 
			
			// With timeToDetonate 15 armed at time 100, this fires at 115.
			if(Time.time >= detonateTimer)
			{
				if (lr != null)
					lr.enabled = false;
				
				if(LevelStatus.player != null)
				{
					LevelStatus.player.InfoText(string.Empty);
					// If the bomb goes off mid-interaction, the head look target saved in
					// Deactivate is restored.
					if(busy && LevelStatus.player.headLookControl != null)
						LevelStatus.player.headLookControl.targetTransform = currTarget;
				}
			
				SendMessageUpwards("DelayedDetonate");
				// Clearing activated stops the message repeating on later frames.
				activated = false;
			}
		} else if(activated && !isTimedBomb)
			 if(Physics.Raycast(t.position, t.forward, out hit, detonatorLength, detonatorLayerMask.value))
			{
				if (lr != null)
   					lr.enabled = false;
					
				if(busy && LevelStatus.player != null && LevelStatus.player.headLookControl != null)
					LevelStatus.player.headLookControl.targetTransform = currTarget;
				
				SendMessageUpwards("DelayedDetonate");
				activated = false;
			}
	}
	
	
	//Detect player entering bomb trigger 
	public virtual void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();
		
		// Ignores non-player colliders and re-entry while an interaction is running.
		if(busy || player == null)
			return;
		
		StartCoroutine(Deactivate());
	}
	
	
	
	//Activate/deactivate bomb
	public virtual IEnumerator Deactivate()
	{
		if(!CanSeeTarget())
			yield break;
			
		busy = true;
		
		if(LevelStatus.player != null)
		{
			if(LevelStatus.player.headLookControl != null)
			{	
				// Saved so the head can look back at its previous target afterwards.
				currTarget = LevelStatus.player.headLookControl.targetTransform;
				LevelStatus.player.headLookControl.targetTransform = t;
			}
			
			if(LevelStatus.player.fpsAnim != null)
				yield return StartCoroutine(LevelStatus.player.fpsAnim.MovePlayer(t.position, actionDistance));
			else
				yield return StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(t.position, actionDistance));
			
			if(bombType == BombType.ActivateBomb)
			{
				LevelStatus.player.SendMessage("DeactivateBomb", activateTime);
				LevelStatus.player.InfoText("Activating bomb...");
			
			} else
			{
				LevelStatus.player.SendMessage("DeactivateBomb", deactivateTime);
				LevelStatus.player.InfoText("Deactivating bomb...");
			}
		}
		// Waits the same duration passed to the player, even when there is no player.
		yield return new WaitForSeconds (bombType == BombType.ActivateBomb ? activateTime : deactivateTime);
		
		if(LevelStatus.player != null && LevelStatus.player.headLookControl != null)
			LevelStatus.player.headLookControl.targetTransform = currTarget;
		
		if(bombType == BombType.ActivateBomb)
		{
			if(GetComponent<AudioSource>() && activatedSound)
				GetComponent<AudioSource>().PlayOneShot(activatedSound, GetComponent<AudioSource>().volume);
			
			r.sharedMaterials = originalMat;
		
			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Bomb activated");	
			
			// A timed bomb loops its counter sound and restarts the timer from this moment; an
			// untimed one waits 1.5 seconds before its tripwire goes live.
			if(isTimedBomb)
			{
				if(GetComponent<AudioSource>() && counterSound)
				{
					GetComponent<AudioSource>().clip = counterSound;
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
				}
				
				detonateTimer = Time.time + timeToDetonate;
				
			} else
				yield return new WaitForSeconds(1.5f);
			
			if (lr != null)
   				lr.enabled = true;
			
			activated = true;
			// The armed bomb can now be disarmed on the next interaction.
			bombType = BombType.DeactivateBomb;
			
		} else
		{
			if(GetComponent<AudioSource>())
				GetComponent<AudioSource>().Stop();
			
			activated = false;
			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Bomb deactivated");
			
			// One-time bombs are removed; others reset to a hidden ghost ready to be armed again.
			if (oneTimeUse)
					Spawner.Destroy(gameObject);
			else
			{

				if(ghostMaterial.Length > 0)
					r.sharedMaterials = ghostMaterial;
				
				r.enabled = false;
				if (lr != null)
   					lr.enabled = false;
				
				bombType = BombType.ActivateBomb;
			}
		}
		
		busy = false;
	}
	
	
	//Check if bomb can see target
	public virtual bool CanSeeTarget()
	{
		// The linecast's first hit must be the player's own transform, so any collider in between
		// fails the check.
		if(Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > ghostDistance)
			return false;
		
		RaycastHit hit = new RaycastHit();
		return (Physics.Linecast(t.position, LevelStatus.player.playerTransform.position, out hit) && hit.transform == LevelStatus.player.playerTransform);
	}
	
	
	//Render editor helpers
	public virtual void OnDrawGizmosSelected()
	{
		// Draws the tripwire ray in the editor.
		Gizmos.color = Color.red;
		Vector3 direction = transform.TransformDirection(Vector3.forward) * detonatorLength;
		Gizmos.DrawRay(transform.position, direction);
	}
}
