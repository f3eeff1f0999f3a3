using UnityEngine;

/// <summary>
/// Desured AI trigger - sends an "Action" message to an object when an NPC spawned by the given respawn systems enters it.
/// </summary>
[AddComponentMenu("Shooter Engine/Misc/Desured AI Trigger")]
public class DesuredAITrigger : MonoBehaviour 
{
	/// <summary>
	/// The enemy respawn system (if defined)
	/// </summary>
	public EnemyRespawn enemyRespawn;
	/// <summary>
	/// The enemy mass respawn system (if defined)
	/// </summary>
	public EnemyMassRespawn enemyMassRespawn;
	/// <summary>
	/// The respawn path - the object to look the respawn systems up on when none are assigned.
	/// </summary>
	public string respawnPath = string.Empty;
	/// <summary>
	/// The action object - will be called with an "Action" message when a spawned NPC enters.
	/// </summary>
	public GameObject actionObject;

	private FriendlyAI friend;

	///////////////////////////////////////////////////
	//// Finds the respawn systems by path if none
	//// are assigned.
	///////////////////////////////////////////////////
	public void OnEnable (){
		// Lookup runs only when neither system is assigned and a path is given.
		if(enemyRespawn == null && enemyMassRespawn == null && respawnPath != string.Empty)
		{
			var go = GameObject.Find(respawnPath);

			if(go != null)
			{
				// Either lookup may return null; each is checked before use.
				enemyRespawn = go.GetComponent<EnemyRespawn>();
				enemyMassRespawn = go.GetComponent<EnemyMassRespawn>();
			}
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="col">Col.</param>
	public void OnTriggerEnter (Collider col)
	{
		// Only objects carrying FriendlyAI count, whichever respawn system spawned them.
		friend = col.gameObject.GetComponent<FriendlyAI>();
		if(friend == null)
			return;

		int i;
		// Each match sends Action, so an NPC listed in both systems triggers it twice.
		if(enemyRespawn != null && enemyRespawn.arr.Count > 0)
		{
			for(i = 0; i < enemyRespawn.arr.Count; i++)
				if(friend.gameObject == enemyRespawn.arr[i] && actionObject != null)
					actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
		}
		
		if(enemyMassRespawn != null && enemyMassRespawn.arr.Count > 0)
		{
			for(i = 0; i < enemyMassRespawn.arr.Count; i++)
				if(friend.gameObject == enemyMassRespawn.arr[i] && actionObject != null)
					actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
		}
	}
}
