/*
 * Serializable settings for one gate; the last two fields are NonSerialized, so the inspector
 * neither shows nor saves them.
 */
using UnityEngine;


[System.Serializable]
public class Gate
{
	public GateType gateType = GateType.GateOff;
	public GameObject gateObject;
	public Transform gateCamera;
	public AudioClip gateSound;
	public string gateText = "Gate Opened";
	public float gateTime = 2f;
	[System.NonSerialized]
	public Animation gateAnim;
	[System.NonSerialized]
	public bool gateUsed = false;
}
