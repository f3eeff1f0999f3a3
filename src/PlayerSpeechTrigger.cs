/*
 * When a collider carrying PlayerSpeech enters this trigger, it waits delay seconds and has that
 * object play triggeredSound[soundIndex]. Further entries are blocked until the clip's length has
 * passed, and with oneTimeUse the trigger then stays off for good.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech Trigger")]
public class PlayerSpeechTrigger : MonoBehaviour
{
	public int soundIndex;

	public float delay;

	public bool oneTimeUse;

	private bool busy;

	private bool used;

	public PlayerSpeechTrigger()
	{
		this.oneTimeUse = true;
	}

	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		if (busy || used)
		{
			yield break;
		}
		PlayerSpeech player = col.GetComponent<PlayerSpeech>();
		if (player == null)
		{
			yield break;
		}
		busy = true;
		yield return new WaitForSeconds(delay);
		player.TriggeredSound(soundIndex);
		// busy stays set for the clip's full length, so entries during playback are ignored.
		yield return new WaitForSeconds(player.triggeredSound[soundIndex].length);
		busy = false;
		if (oneTimeUse)
		{
			used = true;
		}
	}

	public virtual void Main()
	{
	}
}
