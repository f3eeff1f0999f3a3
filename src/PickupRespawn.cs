using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Level/Pickup Respawn")]
public class PickupRespawn : MonoBehaviour
{
	public float spawnRange=30.0f;						// Free zone of activators
	public float updateInterval=1.5f;					// Time for check
	public string gizmoName;							// Name of the pickup icon for gizmos
	public GameObject[] enemyPrefab;					// Respawn object(s) (weapon mostly)
	public GameObject respawnEffect;					// Effect on respawn
	public AudioClip respawnSound;						// Sound on respawn	
	public float respawnVolume=1.0f;					// Respawn sound volume	
	public GameObject respawnPoint;						// Spawn position and rotation
	public float respawnDelay=120.0f;					// Seconds
		
	private Transform t;
	private GameObject arr;
	private float pickedUpTime;
	private bool wasOutside = true;

	public void OnEnable()
	{
		if (t != null)
			RunAgain();
	}

	public void Start()
	{
		t = transform;
		RunAgain();
	}

	public void RunAgain()
	{
		// Backdating by the delay makes the first spawn eligible at once.
		pickedUpTime = Time.time - respawnDelay;
		// A random start offset spreads the checks of many spawners across frames.
		float startDelay = Random.Range(0.0f,updateInterval);
		InvokeRepeating("CheckEnemies",startDelay,updateInterval); // Go to the method every (updateInterval) seconds
	}

	public void CheckEnemies()
	{
		float distToPlayer = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);
		// Spawns only after the previous instance is gone and the player is in range.
		if (wasOutside && distToPlayer < spawnRange)
		if (Time.time-pickedUpTime > respawnDelay)
			Respawn(); // Spawn an object
		
		if (arr != null)
		{
			float d = Vector3.Distance(arr.transform.position, LevelStatus.currCamera.position);
			// Hides the spawned object beyond spawnRange from the camera and shows it within; at
			// exactly spawnRange nothing changes.
			if (d > spawnRange)
			{
				if (arr.activeSelf)
					arr.SetActive(false);
			}
			else if (d < spawnRange) 
			{
				if (!arr.activeSelf)
					arr.SetActive(true); // Activate near player
			} 
		}
		else if (!wasOutside)
		{ // It was deleted, wait again
			pickedUpTime = Time.time; 
			wasOutside=true;
		}		
	}
		
	public void Respawn()
	{
		var enemyInstance = // Enemy clone
			Spawner.Spawn(enemyPrefab[Random.Range(0,enemyPrefab.Length)],respawnPoint.transform.position,respawnPoint.transform.rotation);
		arr=enemyInstance;

		if (respawnEffect != null)
			Spawner.Spawn(respawnEffect,respawnPoint.transform.position,respawnPoint.transform.rotation); // Effect on respawn
		
		// Play sound if player can hear this
		if (respawnSound != null && !Physics.Linecast(respawnPoint.transform.position + Vector3.up, LevelStatus.currCamera.position))
			LevelStatus.PlayAudioClip(respawnSound, 1, Random.Range (0.9f,1.1f), respawnPoint.transform.position, respawnVolume);	

		wasOutside=false;
	}
	
	public void OnDisable()
	{
		// Stops the repeating check and destroys the live instance, so re-enabling starts fresh
		// with no leftover object.
		CancelInvoke();
		wasOutside=true;
		
		if (arr != null)
			Spawner.Destroy(arr);
	}
	
	public void RestartRespawn()
	{
		if (t != null){
			OnDisable();
			RunAgain();
		}
	}

	
	public void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f,1.0f,1.0f,1.0f);
		Gizmos.DrawIcon(transform.position,gizmoName+".psd");
	}
	
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.0f,1.0f,1.0f);
		Gizmos.DrawWireSphere(transform.position,spawnRange);
		if (respawnPoint!=null)
		{
			Gizmos.color=Color.yellow;
			Gizmos.DrawRay(respawnPoint.transform.position,Vector3.up*2); 
				
			Gizmos.color=Color.blue;
			Gizmos.DrawRay(respawnPoint.transform.position,respawnPoint.transform.forward);
		}				
	}
}
