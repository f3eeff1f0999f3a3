using UnityEngine;
using System.Collections;


/// <summary>
/// Finishes the level when the player enters the trigger and every objective the level state
/// machine requires is met.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Level Completed")]
public class LevelCompleted : MonoBehaviour 
{
	public AudioClip sound;
	bool used;
	
	public LevelCompleted () { }
	
	
	/// <summary>
	/// As a coroutine, OnTriggerEnter can wait for the exit animation before completing.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter (Collider col) 
	{
		Player player = col.GetComponent<Player>();
		
		// used prevents completing twice while the animation plays.
		if(used || player == null)
			yield break;
		
		// Check if all enemies were killed
		if(player.levelStateMachine.needToKillAllEnemies)
		{
			// Regular enemies and bosses are both checked; either shortfall blocks the exit.
			if(GameStatus.enemiesKilled < GameStatus.enemiesOnLevel || 
			   GameStatus.bossesKilled < GameStatus.bossesOnLevel)
			{
				string needToKillEnemiesText = "Not all enemies were killed yet";
				player.InfoText(needToKillEnemiesText);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToKillEnemiesText);
				yield break;
			}
		}
		
		// Check if got all items needed
		if(player.levelStateMachine.needToFindAllItems)
		{
			if(GameStatus.itemsFound < GameStatus.itemsOnLevel)
			{
				string needToFindItemsText = "Not all items were found yet";
				player.InfoText(needToFindItemsText);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToFindItemsText);
				yield break;
			}
		}
		
		// Check if got all keys needed
		if(player.levelStateMachine.needToOpenAllDoors)
		{
			// All three colored key flags must be set, whether or not the level has three doors.
			if(!player.firstKeyUsed || 
			   !player.secondKeyUsed || 
			   !player.thirdKeyUsed)
			{
				string needToOpenDoorsText = "Not all doors were opened yet";
				player.InfoText(needToOpenDoorsText);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToOpenDoorsText);
				yield break;
			}
		}
		
		// Check if got all quests completed
		if(player.levelStateMachine.needToCompleteQuests)
		{
			if(!LevelStatus.questsCompleted)
			{
				string needToCompleteText = "Not all quests were completed yet";
				player.InfoText(needToCompleteText);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToCompleteText);
				yield break;
			}
		}				
		
		// Check if got all required objects destroyed
		if(player.levelStateMachine.needToDestroyObjects)
		{
			if(!player.levelStateMachine.CheckObjects())
			{
				string needToDestroyText = "Not all required objects were destroyed yet";
				player.InfoText(needToDestroyText);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToDestroyText);
				yield break;
			}
		}

		// All good - call the function to notify the system and move to the new level
		used = true;
		if(sound) LevelStatus.PlayAudioClip(sound, 1f, 1f, transform.position, 1f);
		// Play animation if any and not empty
		if(GetComponent<Animation>() && GetComponent<Animation>().clip)
		{
			GetComponent<Animation>().Play ();			
			yield return new WaitForSeconds (GetComponent<Animation>().clip.length);
		}
		
		player.LevelCompleted();
	}
	
	public virtual void Main () { }
}
