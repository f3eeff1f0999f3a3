/*
 * Tracks whether the Player is inside this trigger by setting a shared LevelStatus flag on entry
 * and clearing it on exit, and turns the level's navmesh collider object on or off to match.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Audio/Navmesh Collider Trigger")]
public class NavmeshColliderTrigger : MonoBehaviour
{
	public void OnTriggerEnter (Collider col)
	{
		// Only colliders that carry a Player component count; any other collider is ignored.
		if (col.GetComponent<Player>() == null)
			return;

		LevelStatus.isPlayerInsideGroundTrigger=true;
		if (LevelStatus.player.levelStateMachine.navmeshCollider != null)
			LevelStatus.player.levelStateMachine.navmeshCollider.SetActive(true);
	}

	public void OnTriggerExit (Collider col)
	{
		if (col.GetComponent<Player>() == null)
			return;

		LevelStatus.isPlayerInsideGroundTrigger=false;
		if (LevelStatus.player.levelStateMachine.navmeshCollider != null)
			LevelStatus.player.levelStateMachine.navmeshCollider.SetActive(false);
	}
}
