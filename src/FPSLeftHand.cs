/*
 * Three serialized flags, all false by default, holding data only.
 */
using UnityEngine;
[System.Serializable]
public class FPSLeftHand{
	public bool alwaysSnapHandToWeapon;
	public bool includingJump;
	public bool includingIdle; 
}
