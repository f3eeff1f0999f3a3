/*
 * When a Player enters the trigger, starts the level loader's coroutine for the named level on
 * this component.
 */
using System;
using UnityEngine;


/**
 * Additional Level
 * Load another level
 */

[AddComponentMenu ("Shooter Engine/Level/Additional Level Loader")]
[System.Serializable]
public class AdditionalLevel : MonoBehaviour
{
  public string levelToLoad = string.Empty;

  public void OnTriggerEnter(Collider col)
  {
    Player p = col.GetComponent<Player>();
    if(p == null) return;

    StartCoroutine(p.levelStateMachine.LoadAdditionalLevel(levelToLoad));
  }
}
