/*
 * A trigger that sends the player a "SuperJump" message with the jump height. In trampoline mode
 * it fires on every physics step while the player stays inside; otherwise it fires once on entry.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Jump Pad")]
public class Jumppad : MonoBehaviour
{
	public float jumpHeight;
	public bool trampoline;

	public Jumppad()
	{
		jumpHeight = 5f;
		trampoline = true;
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (trampoline) return;
		Player player;
		// Looks only on the collider's own object, not its root.
		player = (Player)col.GetComponent("Player");
		if (player != null)
		{
			// The sound is optional and plays only when an AudioSource is attached.
			if (GetComponent<AudioSource>()) GetComponent<AudioSource>().Play();
			player.SendMessage("SuperJump", jumpHeight);
		}
	}

	public virtual void OnTriggerStay(Collider col)
	{
		if (!trampoline) return;
		Player player;
		player = (Player)col.GetComponent("Player");
		if (player != null)
		{
			if (GetComponent<AudioSource>()) GetComponent<AudioSource>().Play();
			player.SendMessage("SuperJump", jumpHeight);
		}
	}
}
