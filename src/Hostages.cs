/*
 * Serializable distances and reward for hostages; HostagesHuntersZombies.Reuse copies the three
 * hostage distances onto each hostage respawn it sets up.
 */
using UnityEngine;


[System.Serializable]
public class Hostages
{
	public float hostagesPlayerLostDist = 30f;
	public float hostagesMinDistToPlayer = 5f;
	public float hostagesMaxDistToPlayer = 10f;
	public float savedPlayerLostDist = 2f;
	public float savedMinDistToPlayer = 2f;
	public float savedMaxDistToPlayer = 2f;	
	public int savedHostageReward = 250;
}
