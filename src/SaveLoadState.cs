/*
 * Keeps picked-up items and opened doors gone across loads of the same playthrough. When the
 * object is disabled or destroyed, OnDisable adds its key and counter key to lists in gameStatus.
 * At start, CheckState compares the saved PlayerPrefs entries with the current game and destroys
 * the object if it was already taken.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Save Load State")]
/*
This script is used for saving and loading pickups or opened doors states.
*/
public class SaveLoadState : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key, set one frame after Start.
    /// </summary>
    private string objectName;

    /*
    On start, check if this object was picked up or object was opened (if this is a door)
    */
    public void Start()
    {
        StartCoroutine (CheckState ());
    }

    /*
    On each object's destroy, write if this object was destroyed and for which quest
    */
    public void OnDisable()
    {
        LevelStatus.gameStatus.counterStates.Add ("counter" + objectName);
        LevelStatus.gameStatus.saveStates.Add (objectName);
    }

    /*
    Check if if this object was picked up or object was opened (if this is a door)
    */
    public IEnumerator CheckState()
    {
		yield return (Time.timeSinceLevelLoad > 0);

        // Outside arcade mode the key is the level index followed by the name; for example, level
        // 2 and Medkit give 2Medkit.
        objectName = !LevelStatus.gameStatus.arcadeMode ? GameStatus.currLevelIndex + this.name : this.name;
        LevelStatus.gameStatus.pickups.Add (this.name);
        // A counter that differs from newGameCounter marks a save from an earlier game, and that
        // save is ignored.
        if ( (PlayerPrefs.HasKey (objectName)) && (PlayerPrefs.GetInt ("counter" + objectName) == LevelStatus.gameStatus.newGameCounter)) {
            // Outside arcade mode the stored value is compared with completedQuestsCounter; in
            // arcade mode it is compared with the level index.
            if (!LevelStatus.gameStatus.arcadeMode ? (PlayerPrefs.GetInt (objectName) <= LevelStatus.gameStatus.completedQuestsCounter) : (PlayerPrefs.GetInt (objectName) < GameStatus.currLevelIndex)) {
                Spawner.Destroy (gameObject);
            }
        }

    }

    public void ResetState()
    {
        if (LevelStatus.gameStatus.arcadeMode) {
	    	if (PlayerPrefs.HasKey ("counter" + this.name))
	            PlayerPrefs.DeleteKey ("counter" + this.name);
	        if (PlayerPrefs.HasKey (this.name))
	            PlayerPrefs.DeleteKey (this.name);
        } else {
	        // Both keys are cleared for every level index, since the key may carry any of them.
	        for (int i = 0; i < LevelStatus.gameStatus.levels.Length; i++) {
				if (PlayerPrefs.HasKey ("counter" + i + this.name))
					PlayerPrefs.DeleteKey ("counter" + i + this.name);
				if (PlayerPrefs.HasKey (i + this.name))
					PlayerPrefs.DeleteKey (i + this.name);
	        }
        }
    }
}
