using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Level/Portal")]
public class Portal : MonoBehaviour 
{
	public bool setTime;
	public float teleportTime=0.5f;
	public string levelToLoad = string.Empty;
	public Transform[] teleportPos;
	public GameObject teleportEffect;
	public AudioClip teleportSound;
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;
	public string[] pathsToActivate;
	public string[] pathsToDeactivate;
	public int aiZone = 1;
	public bool inHouse;
	public bool caves;
	public bool completeQuest;
		
	public void OnTriggerEnter (Collider col)
	{
		Player player = col.GetComponent<Player>();
		if (player == null)
			return;
						
		StartCoroutine(Teleportation(player));  // Call teleportation method
	}
	
	public IEnumerator Teleportation(Player player)
	{
		// The player stays hidden, with the third-person camera powered on, until every change
		// below is done.
		player.HidePlayer(true);
		player.tpsCam.gameObject.SetActive(true); // Power on player's TPS cam
		player.tpsCam.thdTarget.gameObject.SetActive(true);

		// Get player's friends and activate it later after they'll be teleported
		List<FriendlyAI> friends = new List<FriendlyAI>();
		if (player.recruitFriend.recruitedFriends.Count > 0)
		{
			for (int j=0;j<player.recruitFriend.recruitedFriends.Count;j++)
				if (player.recruitFriend.recruitedFriends[j] != null && !player.recruitFriend.recruitedFriends[j].commandMove && player.recruitFriend.recruitedFriends[j].gameObject.activeSelf) // Don't teleport passive friends to photo, or ones who hadn't been activated yet
					friends.Add(player.recruitFriend.recruitedFriends[j]);
		}
		
		// Waits for the additional level to load before placing the player, so the target and the
		// named paths exist.
		yield return StartCoroutine(player.levelStateMachine.LoadAdditionalLevel(levelToLoad));

		// Portal destination action
		Transform teleportTo = teleportPos[Random.Range(0,teleportPos.Length)];
		player.transform.position=teleportTo.position;

		// Copies only the target's yaw; the player's pitch and roll are kept.
		var dir = teleportTo.rotation.eulerAngles.y;
		var q = player.transform.rotation;
		var euler = q.eulerAngles;
		euler.y = dir;
		q.eulerAngles = euler;
		player.transform.rotation = q;

		LevelStatus.skySystem.caves=caves; // Set lighting mode
		LevelStatus.skySystem.soundsScript.inHouse=inHouse; // Set audio mode
		LevelStatus.skySystem.soundsScript.SetInHouseEffect();
		if (setTime)
			LevelStatus.skySystem.SetTime(teleportTime); // Set time
		LevelStatus.aiZone=aiZone; // Change AI zone
		
		if (objectsToActivate.Length != 0) // Activate objects
			for (int j=0;j<objectsToActivate.Length;j++)
				objectsToActivate[j].SetActive(true);
		if (objectsToDeactivate.Length != 0) // Deactivate objects
			for (int j=0;j<objectsToDeactivate.Length;j++)
				objectsToDeactivate[j].SetActive(false);
		
		if (pathsToActivate.Length != 0)  // Activate swarm paths
			for (int j=0;j<pathsToActivate.Length;j++){
				// Paths are found by name at teleport time; inactive scene objects are searched
				// too, so deactivated paths can be found again.
				var path = FindPath(pathsToActivate[j]);
				if (path != null) path.SetActive(true);
			}
		if (pathsToDeactivate.Length != 0)
			for (int j=0;j<pathsToDeactivate.Length;j++){ // Deactivate swarm paths
				var path = GameObject.Find(pathsToDeactivate[j]);
				if (path != null) path.SetActive(false);
			}
		
		if (teleportEffect!=null) // Spawn teleportation effect
			Spawner.Spawn(teleportEffect,teleportTo.position,teleportTo.rotation);
		
		if (teleportSound != null) // Play teleportation sound
			LevelStatus.PlayAudioClip(teleportSound, 1, 1, teleportTo.position, 1);
		
		player.HidePlayer(false); // Enable player
		// Sent after showing the player, to reset controller state after the move.
		player.BroadcastMessage("IsDead"); // Reset controller messages

		if (friends.Count > 0) // Teleport friends too
			player.recruitFriend.TeleportFriends(transform.position, teleportTo, friends, teleportEffect, teleportSound);

		// Completes the quest only if the current quest is still active, so re-entering the portal
		// does not repeat it.
		if (completeQuest && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated)
			StartCoroutine (LevelStatus.gameStatus.QuestCompleted());
	}

	private static GameObject FindPath(string pathName)
	{
		GameObject found = GameObject.Find(pathName);
		if (found != null)
			return found;
		foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
			if (go.name == pathName && go.scene.IsValid())
				return go;
		return null;
	}
}
