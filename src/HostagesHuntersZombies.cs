using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Turns spare mass respawns into hostage and hunter spawns once a quest index passes
/// minQuestIndex, later into zombie spawns, and removes the new root after maxQuestIndex is done.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Hostages-Hunters-Zombies")]
public class HostagesHuntersZombies : MonoBehaviour 
{
	// Assume E. Mass Respawns have to be set to "disabled" state and placed as root child

	// Respawns for reuse
	public EnemyMassRespawn[] respawnsToReuse;
	public GameObject respawnsRoot;
	
	/// <summary>
	/// Reuse starts only when the current quest index is strictly greater than this value.
	/// </summary>
	public int minQuestIndex = 1; // start the second hostage/hunters/zombie sequence after this quest
    public int hostagesNumber = 2;
    public int huntersNumber = 2;
	
	// Hunters prefab(s) to apply
	public GameObject[] hunterPrefabs;
	
	public bool makeZombies = true; // activate zombies mode (change respawn parameters and prefabs to spawn)
	/// <summary>
	/// Zombies start only when the current quest index is strictly greater than this value, and
	/// only after Reuse has created newRoot.
	/// </summary>
	public int minZombiesQuestIndex = 2; // start to make zombies from this quest index
	public int minZombiesPerRespawn = 1;
	public int maxZombiesPerRespawn = 3;
	
	public GameObject[] zombiesPrefabs; // Zombie prefab(s) to apply
	
	/// <summary>
	/// Also used as an index into the level's quest list, so it must be a valid quest index for the
	/// current level.
	/// </summary>
	public int maxQuestIndex = 16; // index of the last quest where we should apply OldChurch mechanics
	
	// **** End of Editable variables ****
	List<EnemyMassRespawn> hostages = new List<EnemyMassRespawn>();
	List<EnemyMassRespawn> hunters = new List<EnemyMassRespawn>();
	
	/// <summary>
	/// Set before the coroutine starts so Update never launches a second Reuse while the first is
	/// still yielding.
	/// </summary>
	bool used;
	/// <summary>
	/// Latches MakeZombies to a single run; it is never reset.
	/// </summary>
	bool busy;
	GameObject newRoot;
	
	
	public virtual void Update () 
	{
		// Destroy current object (not the prefab) if we've reached the new level
		if(GameStatus.currQuestIndex >= maxQuestIndex && 
		   LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[maxQuestIndex].questState == QuestState.Done)
		{
            // newRoot is null until Reuse has run, so before that this object stays alive and just
            // returns every frame.
            if(newRoot != null)
			{
				Destroy(newRoot);
				// Destroys only this component; the respawnsToReuse objects were moved under
				// newRoot by MakeZombies and go with it.
				Destroy (this);
			}
			
			return;
		}
		

		// Select new respawns for hostages and hunters
		if(!used && GameStatus.currQuestIndex > minQuestIndex && !respawnsRoot.activeSelf)
		{
			used = true;
			
			StartCoroutine (Reuse());	
		}
		
		// Make "zombie" hurry parameters for all respawns to reuse at the specified time
		if(makeZombies && !busy && newRoot != null && GameStatus.currQuestIndex > minZombiesQuestIndex && !respawnsRoot.activeSelf)
		{
			busy = true;
			
			MakeZombies();
		}
	}
	
	
	/// <summary>
	/// Clones randomly chosen respawns, then configures the clones as single-enemy hostage and
	/// hunter spawns grouped under a new root.
	/// </summary>
	public virtual IEnumerator Reuse()
	{
		// be sure to have enough respawns for hostages and hunters
		if(respawnsToReuse.Length < hostagesNumber + huntersNumber)
		{
			// Without this guard SelectRespawns could loop forever, since it needs hostagesNumber
			// + huntersNumber distinct names.
			Debug.LogError ("respawnsToReuse length is less than hostages and hunters amount!", transform);
			yield break;
		}

		// Waits for the whole selection, which may take several frames, before newRoot exists.
		yield return StartCoroutine(SelectRespawns());
		
		newRoot = new GameObject("HostagesHuntersRespawns");
		int i=0;
		
		// Initialize hostages respawns
		for(i=0; i<hostages.Count; ++i)
		{
			hostages[i].timeTo = 0.95f;
			hostages[i].streetTrafficMode = false;
			
			hostages[i].setMinDistToPlayer = true;
			hostages[i].minDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.hostagesMinDistToPlayer;
			hostages[i].setMaxDistToPlayer = true;
			hostages[i].maxDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.hostagesMaxDistToPlayer;
			hostages[i].setPlayerLostDist = true;
			hostages[i].playerLostDistance = LevelStatus.player.levelStateMachine.hostages.hostagesPlayerLostDist;
			
			foreach(RandomMassEnemy rme in hostages[i].randomEnemy)
			{
				rme.minNumberOfEnemies = 1;
				rme.maxNumberOfEnemies = 1;
				// Empty array, so the respawn object's own position is presumably the only spawn
				// point.
				rme.respawnPoint = new GameObject[0];
			}
			
			hostages[i].disableInCaves = true;
			hostages[i].transform.parent = newRoot.transform;
		}
		
		// Initialize hunters respawns
		for(i=0; i<hunters.Count; ++i)
		{
			hunters[i].timeTo = 0.95f;
			hunters[i].streetTrafficMode = false;
			
			foreach(RandomMassEnemy rme in hunters[i].randomEnemy)
			{
				rme.minNumberOfEnemies = 1;
				rme.maxNumberOfEnemies = 1;
				rme.respawnPoint = new GameObject[0];
				// Copies the hunter prefab array so each RandomMassEnemy gets its own array rather
				// than sharing hunterPrefabs.
				rme.enemyPrefab = new GameObject[hunterPrefabs.Length];
				for(int ii2 = 0; ii2 < rme.enemyPrefab.Length; ++ii2)
					rme.enemyPrefab[ii2] = hunterPrefabs[ii2];
			}

			hunters[i].disableInCaves = true;
			hunters[i].selectEnemyWeapon = true;
			hunters[i].transform.parent = newRoot.transform;
		}
	}
	
	
	
	
	/// <summary>
	/// Rewrites every reusable respawn for melee zombies: faster timing, enemy recognition, zombie
	/// prefabs, and reparents it under newRoot.
	/// </summary>
	public virtual void MakeZombies()
	{
		foreach(EnemyMassRespawn massR in respawnsToReuse)
		{
			massR.timeTo = 0.25f;
			massR.doNotSpawnIfBossAlive = true;
			massR.streetTrafficMode = false;
			massR.inRangeProbability = 0.65f;
			massR.prefabRecognition = Recognition.Enemy; // make them enemies
			
			foreach(RandomMassEnemy rme in massR.randomEnemy)
			{
				// Delays and rate use the same units as RandomMassEnemy; the values are fixed
				// here, not editable.
				rme.respawnDelayMin = 30;
				rme.respawnDelayMax = 120;
				rme.minNumberOfEnemies = minZombiesPerRespawn;
				rme.maxNumberOfEnemies = maxZombiesPerRespawn;
				rme.respawnRate = 180;
				// Assigns a fresh copy of zombiesPrefabs; an empty zombiesPrefabs leaves the
				// respawn with no prefabs.
				rme.enemyPrefab = new GameObject[zombiesPrefabs.Length];
				for(int i = 0; i < rme.enemyPrefab.Length; ++i)
					rme.enemyPrefab[i] = zombiesPrefabs[i];
			}
			
			massR.aiZone = 1; // melee zone
				
			// Also, move this respawn to new root to avoid further conflicts
			massR.transform.parent = newRoot.transform;
		}
	}

	
	
	/// <summary>
	/// Picks distinct respawns by GameObject name, one try per frame; a random pick that is already
	/// taken just costs a frame and retries.
	/// </summary>
	public virtual IEnumerator SelectRespawns()
	{
		int i=0;
		GameObject newSpawn = null;
		bool found = false;
		
		// Let's count our mass respawns and randomly assign input respawns if the counter is less than needed number of respawns
		while(hostages.Count < hostagesNumber)
		{
			// The first hostage needs no duplicate check.
			if(hostages.Count == 0)
			{
				int r1 = Random.Range (0, respawnsToReuse.Length);
				// Clones are spawned, so the originals in respawnsToReuse stay untouched until
				// MakeZombies.
				newSpawn = Spawner.Spawn (respawnsToReuse[r1].gameObject, respawnsToReuse[r1].transform.position, respawnsToReuse[r1].transform.rotation);
				newSpawn.transform.parent = respawnsRoot.transform;
				hostages.Add (newSpawn.GetComponent<EnemyMassRespawn>());
			}
			else
			{
				found = false;
				int r1 = Random.Range (0, respawnsToReuse.Length);
				for(i=0; i<hostages.Count; ++i)
				{
					// Spawned clones carry the "(Clone)" suffix on their names.
					if(hostages[i].gameObject.name == respawnsToReuse[r1].gameObject.name + "(Clone)")
						found = true;
				}
				if(!found)
				{
					newSpawn = Spawner.Spawn (respawnsToReuse[r1].gameObject, respawnsToReuse[r1].transform.position, respawnsToReuse[r1].transform.rotation);
					newSpawn.transform.parent = respawnsRoot.transform;				
					hostages.Add (newSpawn.GetComponent<EnemyMassRespawn>());
				}
			}
			yield return null;
		}
		
		while(hunters.Count < huntersNumber)
		{
			if(hunters.Count == 0)
			{
				// The first hunter still has to avoid every name already taken by a hostage.
				found = false;
				int r1 = Random.Range (0, respawnsToReuse.Length);
				for(i=0; i<hostages.Count; ++i)
				{
					if(hostages[i].gameObject.name == respawnsToReuse[r1].gameObject.name + "(Clone)")
						found = true;
				}
				if(!found)
				{
					newSpawn = Spawner.Spawn (respawnsToReuse[r1].gameObject, respawnsToReuse[r1].transform.position, respawnsToReuse[r1].transform.rotation);
					newSpawn.transform.parent = respawnsRoot.transform;			
					hunters.Add (newSpawn.GetComponent<EnemyMassRespawn>());
				}
			}
			else
			{
				found = false;
				int r1 = Random.Range (0, respawnsToReuse.Length);
				for(i=0; i<hostages.Count; ++i)
				{
					if(hostages[i].gameObject.name == respawnsToReuse[r1].gameObject.name + "(Clone)")
					found = true;
				}
				
				if(!found)
				{
					// Later hunters must avoid both hostage names and hunter names.
					for(i=0; i<hunters.Count; ++i)
					{
						if(hunters[i].gameObject.name == respawnsToReuse[r1].gameObject.name + "(Clone)")
							found = true;
					}	
					if(!found)
					{
						newSpawn = Spawner.Spawn (respawnsToReuse[r1].gameObject, respawnsToReuse[r1].transform.position, respawnsToReuse[r1].transform.rotation);
						newSpawn.transform.parent = respawnsRoot.transform;			
						hunters.Add (newSpawn.GetComponent<EnemyMassRespawn>());
					}
				}
			}
			yield return null;
		}
	}
	
	
	public virtual void Main () { }
}
