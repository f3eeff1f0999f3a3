/*
 * On Awake, optionally registers an object for LevelStatus to destroy and, a frame later, sets the
 * shown level name and starts the pause menu's name display.
 */
using System;
using UnityEngine;

using System.Collections;

/**
 * Additional Level Status
 * Distinct from LevelStatus component.
 *
 * Get Level Name to Show
 * Get Object to Destroy
 */

[AddComponentMenu ("Shooter Engine/Level/Additional Level Status")]
[System.Serializable]
public class AdditionalLevelStatus : MonoBehaviour
{
  public string levelNameToShow = string.Empty;
  public GameObject levelToDestroy;

  public void Awake()
  {
    if(levelToDestroy != null)
      LevelStatus.addLevelToDestroy = levelToDestroy;

    if(levelNameToShow != string.Empty)
      StartCoroutine(ShowLevelName());
  }
  
  public IEnumerator ShowLevelName()
  {
    // Yielding a plain bool makes Unity resume on the next frame, whatever its value.
    yield return (Time.timeSinceLevelLoad > 0);

    GameStatus.currentLevelName = levelNameToShow;
    StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
  }
}
