/*
 * Swaps the active player character for a second, inactive one when the first walks into this
 * trigger. Position, facing and camera mode carry over, and LevelStatus.player is pointed at the
 * new character.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Replace Player On Trigger Enter")]
public class ReplacePlayer : MonoBehaviour
{
	public Transform currentPlayer;

	public Transform playerToReplace;

	private Player currPlayer;

	private Player replacePlayer;

	public ReplacePlayer()
	{
	}

	public virtual IEnumerator Start()
	{
		// Yielding a value that is not a yield instruction delays the rest of Start by one frame.
		yield return Time.timeSinceLevelLoad > 0;
		currPlayer = currentPlayer.GetComponent<Player>();
		replacePlayer = playerToReplace.GetComponent<Player>();
		currentPlayer.gameObject.SetActive(true);
		playerToReplace.gameObject.SetActive(false);
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Only the current player's own transform triggers the swap, not its child colliders.
		if (col.transform == currentPlayer)
		{
			Spawner.Destroy(currentPlayer.gameObject);
			playerToReplace.gameObject.SetActive(true);
			// Only the old player's yaw is copied; the replacement keeps its own pitch and roll.
			playerToReplace.position = currentPlayer.position;
			float y = currentPlayer.rotation.eulerAngles.y;
			Quaternion rotation = playerToReplace.rotation;
			Vector3 eulerAngles = rotation.eulerAngles;
			eulerAngles.y = y;
			rotation.eulerAngles = eulerAngles;
			playerToReplace.rotation = rotation;
			replacePlayer.tpsCam.startThirdPerson = currPlayer.tpsCam.startThirdPerson;
			replacePlayer.tpsAnim.IsDead();
			replacePlayer.levelStateMachine.ChangeCamera(replacePlayer.camTransform);
			// The level's scripts go on with the new player, and its own tagged body (Awake found the
			// first one of the two) is what it moves.
			LevelStatus.player = replacePlayer;
			// With no break, the last Player-tagged transform in the hierarchy wins; if none is
			// tagged, playerObject keeps its earlier value.
			foreach (Transform t in playerToReplace.GetComponentsInChildren<Transform>())
				if (t.CompareTag("Player"))
					replacePlayer.playerObject = t.gameObject;
			replacePlayer.playerTransform = replacePlayer.playerObject.transform;
		}
	}

	public virtual void Main()
	{
	}
}
