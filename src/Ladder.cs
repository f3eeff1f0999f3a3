/*
 * Hides the ladder's top object at start and flips it on or off on each ToggleTop call.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Ladder")]
public class Ladder : MonoBehaviour
{
	public GameObject ladderTop;

	public virtual void Start()
	{
		ladderTop.SetActive(false);
	}

	public virtual void ToggleTop()
	{
		ladderTop.SetActive(!ladderTop.activeSelf);
	}
}
