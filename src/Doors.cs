/*
 * Swings one or two door leaves about their local z axis, each over rotateTime in its own
 * RotateDoors coroutine. The left leaf opens to its start angle plus rotateAngle, and the right
 * leaf to its start angle minus it. With useTrigger, the trigger opens and closes the doors as
 * players, friendly or enemy AI, and door-opening animals enter and leave. Without useTrigger,
 * OpenDoors and CloseDoors return early when the doors are already in that state. With
 * affectAmbience, the door also drives the in-house sound state of
 * LevelStatus.skySystem.soundsScript through LevelStatus.currentDoor and openedByOther. Each open
 * or close first stops running rotations, so the newest command wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo.Lang;
[AddComponentMenu("Shooter Engine/Misc/Doors")]
[Serializable]
public class Doors : MonoBehaviour
{
	public Transform doorL = null;
	
	public Transform doorR = null;
	
	public float rotateAngle = 120;
	
	public float rotateTime = 1;
	
	public AudioClip openSound = null;
	
	public AudioClip closeSound = null;
	
	public bool useTrigger = false;
	
	public bool openInEndlessMode = false;
	
	public bool affectAmbience = false;
	
	/// <summary>
	/// Set when a non-player opens an ambience door. While it is set, RotateDoors skips the motion
	/// for calls made by a player.
	/// </summary>
	private bool openedByOther = false;
	
	/// <summary>
	/// RotateDoors recomputes this from its leaf's angle after each move; with two leaves, the last
	/// one to finish decides it.
	/// </summary>
	private bool closed = true;
	
	/// <summary>
	/// Local angles at start; x and y stay fixed while z turns.
	/// </summary>
	private Vector3 origRotL = Vector3.zero;
	
	private Vector3 origRotR = Vector3.zero;
	
	public virtual void Start (  )
	{
		if ( doorL != null )
		{
			origRotL = doorL.localEulerAngles;
		}
		if ( doorR != null )
		{
			origRotR = doorR.localEulerAngles;
		}
		// In endless mode the doors open at start, as if a non-player opened them.
		if ( ( openInEndlessMode ) && ( LevelStatus.gameStatus.endless ) )
		{
			OpenDoors ( false );
		}
	}
	
	public virtual void OnTriggerEnter ( Collider  col  )
	{
		if ( ( affectAmbience ) && ( col.GetComponent<Player>() != null ) )
		{
			// A player entering sets accessedOutside to the opposite of the current inHouse.
			LevelStatus.skySystem.soundsScript.accessedOutside = !LevelStatus.skySystem.soundsScript.inHouse;
		}
		if ( !useTrigger )
		{
			return;
		}
		if ( ( ( ( col.GetComponent<Player>() != null ) || ( col.GetComponent<FriendlyAI>() != null ) ) || ( col.GetComponent<EnemyAI>() != null ) ) || ( ( col.GetComponent<AnimalAI>() != null ) && col.GetComponent<AnimalAI>().canOpenDoors ) )
		{
			// Whether a player caused the call decides the ambience handling in OpenDoors and
			// RotateDoors.
			OpenDoors ( col.GetComponent<Player>() != null );
		}
	}
	
	public virtual void OnTriggerExit ( Collider  col  )
	{
		if ( !useTrigger )
		{
			return;
		}
		if ( ( ( ( col.GetComponent<Player>() != null ) || ( col.GetComponent<FriendlyAI>() != null ) ) || ( col.GetComponent<EnemyAI>() != null ) ) || ( ( col.GetComponent<AnimalAI>() != null ) && col.GetComponent<AnimalAI>().canOpenDoors ) )
		{
			CloseDoors ( col.GetComponent<Player>() != null );
		}
	}
	
	public virtual void OpenDoors ( bool isPlayer  )
	{
		if ( affectAmbience )
		{
			if ( !isPlayer )
			{
				openedByOther = true;
			}
			else
			{
				LevelStatus.currentDoor = this;
			}
		}
		// Without a trigger, opening an already open door does nothing; CloseDoors mirrors this
		// for a closed door.
		if ( ( !useTrigger ) && ( !closed ) )
		{
			return;
		}
		StopAllCoroutines ( );
		// A leaf that is not yet fully open still moves the rest of the way, even for a player.
		bool otherMark = openedByOther;
		Transform leaf = ( ( doorL != null ) ? doorL : doorR );
		// The left leaf is used if present. A leaf more than 0.01 degrees from its open angle
		// counts as not fully open; DeltaAngle handles the wrap at 360.
		if ( ( leaf != null ) && ( Mathf.Abs ( Mathf.DeltaAngle ( leaf.localEulerAngles.z, ( ( leaf != doorL ) ? ( origRotR.z - rotateAngle ) : ( origRotL.z + rotateAngle ) ) ) ) >= 0.01f ) )
		{
			openedByOther = false;
		}
		if ( doorL != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorL, ( origRotL.z + rotateAngle ), isPlayer ) );
		}
		if ( doorR != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorR, ( origRotR.z - rotateAngle ), isPlayer ) );
		}
		openedByOther = otherMark;
	}
	
	public virtual void CloseDoors ( bool isPlayer  )
	{
		if ( ( affectAmbience ) && ( LevelStatus.currentDoor == this ) )
		{
			// A player leaving after a non-player opened the door, without having reached outside,
			// sets the house state at once and releases currentDoor.
			if ( ( ( isPlayer ) && ( openedByOther ) ) && ( !LevelStatus.skySystem.soundsScript.accessedOutside ) )
			{
				LevelStatus.currentDoor = null;
				LevelStatus.skySystem.soundsScript.inHouse = true;
				LevelStatus.skySystem.soundsScript.SetInHouseEffect ( );
			}
		}
		if ( ( !useTrigger ) && ( closed ) )
		{
			return;
		}
		StopAllCoroutines ( );
		if ( doorL != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorL, origRotL.z, isPlayer ) );
		}
		if ( doorR != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorR, origRotR.z, isPlayer ) );
		}
	}
	
	public virtual IEnumerator RotateDoors ( Transform  t  ,  float  goalValue  ,  bool  isPlayer  )
	{
		// A player call on a door opened by another skips the motion and only updates the state
		// below.
		if ( ( !isPlayer ) || ( !openedByOther ) )
		{
			float startTime = Time.time;
			float startValue = t.localEulerAngles.z;
			if ( doorL != null )
			{
				// Both leaf colliders are triggers during the swing and become solid again after
				// it.
				doorL.GetComponent<Collider>().isTrigger = true;
			}
			if ( doorR != null )
			{
				doorR.GetComponent<Collider>().isTrigger = true;
			}
			AudioSource au = GetComponent<AudioSource>();
			if ( au != null )
			{
				// The clip depends on the state before this move: a closed door plays openSound.
				au.clip = ( ( !closed ) ? closeSound : openSound );
				au.pitch = 1;
				au.Play ( );
			}
			while ( Time.time < ( startTime + rotateTime ) )
			{
				// InverseLerp maps elapsed time to 0..1. Halfway through a 1 s swing from 0 to 120
				// gives z 60, and LerpAngle takes the shorter way round.
				t.localEulerAngles = new Vector3 ( ( ( t != doorL ) ? origRotR.x : origRotL.x ), ( ( t != doorL ) ? origRotR.y : origRotL.y ), Mathf.LerpAngle ( startValue, goalValue, Mathf.InverseLerp ( startTime, ( startTime + rotateTime ), Time.time ) ) );
				yield return null;
			}
			// Snaps to the exact goal, since the last frame of the loop stops short of it.
			t.localEulerAngles = new Vector3 ( ( ( t != doorL ) ? origRotR.x : origRotL.x ), ( ( t != doorL ) ? origRotR.y : origRotL.y ), goalValue );
			if ( doorL != null )
			{
				doorL.GetComponent<Collider>().isTrigger = false;
			}
			if ( doorR != null )
			{
				doorR.GetComponent<Collider>().isTrigger = false;
			}
		}
		// The door counts as closed when the leaf is within 0.01 degrees of its start angle.
		closed = ( ( t != doorL ) ? ( Mathf.Abs ( t.localEulerAngles.z - origRotR.z ) < 0.01f ) : ( Mathf.Abs ( t.localEulerAngles.z - origRotL.z ) < 0.01f ) );
		if ( ( affectAmbience ) && ( LevelStatus.currentDoor == this ) )
		{
			DayNightSounds soundsScript = LevelStatus.skySystem.soundsScript;
			// The listener is inside when the door is closed or a non-player moved it, and only
			// while the outside has not been reached.
			bool nowInHouse = closed;
			if ( !nowInHouse )
			{
				nowInHouse = !isPlayer;
			}
			if ( nowInHouse )
			{
				nowInHouse = !LevelStatus.skySystem.soundsScript.accessedOutside;
			}
			soundsScript.inHouse = nowInHouse;
			LevelStatus.skySystem.soundsScript.SetInHouseEffect ( );
		}
		// A fully closed ambience door clears openedByOther and releases currentDoor.
		if ( ( affectAmbience ) && ( closed ) )
		{
			openedByOther = false;
			if ( LevelStatus.currentDoor == this )
			{
				LevelStatus.currentDoor = null;
			}
		}
	}
	
	public virtual void SetOutside ( bool isOutside  )
	{
		LevelStatus.skySystem.soundsScript.accessedOutside = isOutside;
	}
	
	/// <summary>
	/// Sends each leaf to the opposite of the current state as a non-player. It does not stop
	/// running rotations and does not check useTrigger.
	/// </summary>
	public virtual void Detonate (  )
	{
		if ( doorL != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorL, ( ( !closed ) ? origRotL.z : ( origRotL.z + rotateAngle ) ), false ) );
		}
		if ( doorR != null )
		{
			StartCoroutine_Auto ( RotateDoors ( doorR, ( ( !closed ) ? origRotR.z : ( origRotR.z - rotateAngle ) ), false ) );
		}
	}
	
	public virtual void Main (  )
	{
	}
	
}
