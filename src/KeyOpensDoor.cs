using UnityEngine;
using System.Collections;


/// <summary>
/// Opens doorObject when the player touches the trigger holding the right card or inventory item;
/// locked attempts give text and a sound.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Key Opens Door")]
public class KeyOpensDoor : MonoBehaviour 
{	
	// Editable variables
	public KeyType keyType = KeyType.FirstKey; // key hole type
	/// <summary>
	/// Index into the player's inventory, read only for AnotherInventory; it must be in range.
	/// </summary>
	public int inventoryIndex = 0; // if Special 1 key type
	public GameObject doorObject; // door object to animate/sound/destroy on success
	public AudioClip lockedSound; // played when some key is missing
	public AudioClip openSound; // played only when open has started good
	public float openDistance = 1.5f; // distance to Open text & be triggered
	public float actionDelay = 0.5f; // delay before opening on some audio/animation action to be synch
	public bool hideDoorOnAction = false; // deactivate the door on action or keep it as is (if Animation or Audio Source components were presented)
	public bool openDoorOnStart = false; // Open door when the level starts
	
	public bool oneTimeUse = true;
	
	// Local variables
	bool busy;
	/// <summary>
	/// Set once a oneTimeUse door starts opening, so later triggers are ignored.
	/// </summary>
	bool used;
	
	
	public virtual void Start ()
	{
		// On start the key check still runs, so without the key this shows the "required" text and
		// the locked sound.
		if(openDoorOnStart)
			OpenDoor();
	}
	
	
	
	public virtual void OnTriggerEnter (Collider col) 
	{
		// Check if it's a player
		Player p = col.GetComponent<Player>();
		if(p == null)
			return;
		
		OpenDoor();
	}
	
	
	
	
	public virtual void OpenDoor () 
	{
		// Check busy status = if we are not in the process now of being opened
		if(busy || used)
			return;

		// Check if key card is OK
		switch(keyType)
		{
			case KeyType.FirstKey:
				// Open with a key if we have it and replay without key if not
				if(LevelStatus.player.hasFirstKey)
				{
					LevelStatus.player.InfoText("Blue access card used");
					// The key-used flags are what LevelCompleted checks for needToOpenAllDoors.
					LevelStatus.player.firstKeyUsed = true;
					StartCoroutine(DoorActions());
				}
				else
				{
					LevelStatus.player.InfoText("Blue access card required");
					// Locked sound plays through this object's AudioSource, so one must be
					// attached whenever lockedSound is set.
					LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
					if(lockedSound)
						GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
				break;
				
			// Same for the second key
			case KeyType.SecondKey:
				if(LevelStatus.player.hasSecondKey)
				{
					LevelStatus.player.InfoText("Yellow access card used");
					LevelStatus.player.secondKeyUsed = true;
					StartCoroutine(DoorActions());
				}
				else
				{
					LevelStatus.player.InfoText("Yellow access card required");
					LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
					if(lockedSound)
						GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
				break;
				
			// Third key
			case KeyType.ThirdKey:
				if(LevelStatus.player.hasThirdKey)
				{
					LevelStatus.player.InfoText("Red access card used");
					LevelStatus.player.thirdKeyUsed = true;
					StartCoroutine(DoorActions());
				}
				else
				{
					LevelStatus.player.InfoText("Red access card required");
					LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
					if(lockedSound)
						GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
				break;
				
			// Special Inventory key
			case KeyType.AnotherInventory:
				// An inventory item is only checked; its amount is not decreased here.
				if(LevelStatus.player.inventory[inventoryIndex].amount > 0)
				{
					LevelStatus.player.InfoText(LevelStatus.player.inventory[inventoryIndex].inventoryName + " used");
					StartCoroutine(DoorActions());
				}
				else
				{
					LevelStatus.player.InfoText(LevelStatus.player.inventory[inventoryIndex].inventoryName + " required");
					LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
					if(lockedSound)
						GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);			
				}
				break;
		}
		
	}
	
	
	/// <summary>
	/// Sets the flags first, so the door stays locked to new triggers for the whole delay and
	/// animation.
	/// </summary>
	public virtual IEnumerator DoorActions ()
	{
		if(oneTimeUse)
			used = true;
			
		busy = true;
		if(openSound) LevelStatus.PlayAudioClip(openSound, 1f, 1f, transform.position, GetComponent<AudioSource>().volume);
		yield return new WaitForSeconds (actionDelay);
		 
		// Doors components get OpenDoors; other objects get audio, animation and optional hiding.
		if(doorObject.GetComponent<Doors>() != null)
		{
			doorObject.SendMessage("OpenDoors", true, SendMessageOptions.DontRequireReceiver);
			// Reusable doors close again after 2 seconds unless hideDoorOnAction is set.
			if(!oneTimeUse && !hideDoorOnAction)
			{
				// Wait 2 secs and close the door
				yield return new WaitForSeconds(2f);
				doorObject.SendMessage("CloseDoors", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			if(doorObject.GetComponent<AudioSource>()) doorObject.GetComponent<AudioSource>().Play ();
			// If something else - animation and than delete
			if(doorObject.GetComponent<Animation>() && doorObject.GetComponent<Animation>().clip)
			{
				doorObject.GetComponent<Animation>().Play ();
				// Waits for the full clip so the door is hidden only after its animation ends.
				yield return new WaitForSeconds (doorObject.GetComponent<Animation>().clip.length);
			}
			if(hideDoorOnAction)
				doorObject.gameObject.SetActive(false);
		}

		busy = false;
	}
	
	
	
	
	/// <summary>
	/// True only when the player is within openDistance and the first thing the linecast hits is
	/// the player's transform.
	/// </summary>
	public virtual bool CanSeeTarget () 
	{
		// Check if the target is in the range
		if(Vector3.Distance(transform.position, LevelStatus.player.playerTransform.position) > openDistance)
			return false;
		
		// Check if we see target without obstacles
		RaycastHit hit = new RaycastHit();
		if(Physics.Linecast(transform.position, LevelStatus.player.playerTransform.position, out hit) && hit.transform == LevelStatus.player.playerTransform)
			return true;
		
		return false;
	}
	
	
	public virtual void Main () { }
}
