/*
 * Groups command audio clips and a layer mask into one serializable object that Unity can edit in
 * the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class Commands
{
	public AudioClip[] numberedSound;
	public AudioClip moveToSound;
	public AudioClip thereSound;
	public AudioClip returnSound;
	public AudioClip ceaseFireSound;
	public AudioClip fireAtWillSound;
	public AudioClip dismissSound;
	/// <summary>
	/// The value 1 sets only bit 0, so the mask starts with just layer 0 selected.
	/// </summary>
	public LayerMask navmeshMask = 1;

	public Commands() { }
}
