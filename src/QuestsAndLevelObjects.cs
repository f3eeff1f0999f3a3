/*
 * Switches sets of level objects on and off to match the current quest index in GameStatus. Start
 * applies the set for the current quest, using 0 when the index is negative, and Update applies it
 * again whenever the index changes to any value other than -1. In endless mode the endless lists
 * are used instead of the per-quest entries.
 */
using UnityEngine;
using Boo.Lang.Runtime;

/*
Saves all objects were enabled/disabled depending on quest. For example, if you have Quest 1 without enemies, but Quest 2 with them, etc.
*/
[System.Serializable]
public class QuestObjects
{
    /// Objects to activate on a specific quest
    public GameObject[] objectsToActivate;
    /// Objects to deactivate on a specific quest
    public GameObject[] objectsToDeactivate;


    public QuestObjects() { }
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Quests and Level Objects")]
/// Used for enabling/disabling some objects depending on GameState -> currQuestIndex. For example, if you have Quest 1 without enemies, but Quest 2 with them, you can activate/deactivate some enemies on specific quest.
public class QuestsAndLevelObjects : MonoBehaviour
{
    public QuestObjects[] questObjects;
    /// When game works as endless
    public GameObject[] endlessToActivate;
    public GameObject[] endlessToDeactivate;

    private int currQuest;

    public QuestsAndLevelObjects()
    {
        // One entry by default, so quest 0 has a slot.
        questObjects = new QuestObjects[1];
        currQuest = -1;
	}

    public void Start()
    {
	    currQuest = GameStatus.currQuestIndex > 0 ? GameStatus.currQuestIndex : 0;
        HideShowObjects(currQuest);
    }

    /*
    Check if quest was changed
    */
    public void Update()
    {
        // An index of -1 is ignored, so the last set applied stays in place.
        if( GameStatus.currQuestIndex != currQuest && GameStatus.currQuestIndex != -1)
        {
            currQuest = GameStatus.currQuestIndex;
            HideShowObjects(GameStatus.currQuestIndex);
        }
    }

    /*
    Hides/shows quest objects 
    */
    public void HideShowObjects(int index)
    {
        if (LevelStatus.gameStatus.endless)
        {
            if ( endlessToDeactivate.Length > 0 )
            {
            	foreach( GameObject obj in endlessToDeactivate )
            	    if (obj != null) obj.SetActive(false);
            }
            if ( endlessToActivate.Length > 0)
            {
            	foreach( GameObject obj in endlessToActivate )
            	    if (obj != null) obj.SetActive(true);
            }
        }
        else if (questObjects.Length > 0)
        {
        	// Deactivation runs first, so an object listed in both arrays ends up active. index
        	// must be a valid position in questObjects.
        	foreach( GameObject obj in questObjects[index].objectsToDeactivate )
        	    if(obj != null) obj.SetActive(false);
        	foreach( GameObject obj in questObjects[index].objectsToActivate )
        	    if(obj != null) obj.SetActive(true);
        }
    }
}
