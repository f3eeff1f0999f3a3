/*
 * Marks a following hostage as saved when it walks into this trigger. It may lift the hostage over
 * the barrier, then points it at a new waypoint group and applies the saved follow distances from
 * the level's hostage settings. Finally it pays the hostage reward if useHostageReward is set.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Save Citizen")]
public class SaveCitizen : MonoBehaviour {

public string	newWaypointsName	=	"Shared";

public bool		moveCitizenThroughBarrier		=	true;

public bool		useHostageReward	=	true;

private CharacterController	c;

private FriendlyAI	friend;

private bool		busy;

void  OnTriggerEnter ( Collider col  ){

	friend	=	col.gameObject.GetComponent<FriendlyAI>();

	// Only a FriendlyAI that has seen the player, carries no weapon and still has the hostage
	// lost-distance counts. That distance is then changed to the saved value, so a saved citizen
	// does not count again.
	if (busy || friend == null || !friend.playerDetected || friend.aiAnim.hasWeapon || friend.playerLostDistance != LevelStatus.player.levelStateMachine.hostages.hostagesPlayerLostDist)
		return;

	if (moveCitizenThroughBarrier) {
		busy	=	true;
		c	=	friend.GetComponent<CharacterController>();
		c.detectCollisions	=	false;
		c.enabled	=	false;
		// The controller is off during the lift so it is not pushed back. busy blocks other
		// citizens until EnableController restores the controller 0.2 s later.
		friend.transform.position	+=	Vector3.up*2 + transform.up*2;

		Invoke("EnableController", 0.2f);
	}

	friend.waypointsGroupName	=	newWaypointsName;
	friend.NextWaypoint();
	friend.playerLostDistance	=	LevelStatus.player.levelStateMachine.hostages.savedPlayerLostDist;
	friend.minDistanceToPlayer	=	LevelStatus.player.levelStateMachine.hostages.savedMinDistToPlayer;
	friend.maxDistanceToPlayer	=	LevelStatus.player.levelStateMachine.hostages.savedMaxDistToPlayer;

	if (useHostageReward) {
		LevelStatus.player.InfoText("Citizen saved, money + " + LevelStatus.player.levelStateMachine.hostages.savedHostageReward);
		LevelStatus.player.levelStateMachine.LevelScore(LevelStatus.player.levelStateMachine.hostages.savedHostageReward, false);
	}
}

void EnableController (){
	c.enabled	=	true;
	c.detectCollisions	=	true;
	busy	=	false;
}

}
