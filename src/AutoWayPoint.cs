/*
 * Each waypoint adds itself to the level's waypoint list in Awake and asks the level state machine
 * to work out its connections in Start, but only while added is false. It asks to be removed when
 * it is disabled, but only once added is true. In the editor it draws an icon and colored lines to
 * its connected waypoints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * AutoWayPoints
 */

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/AutoWayPoint")]
public class AutoWayPoint : MonoBehaviour
{
  // Determines group name, so the developer can use more than one enemy group
  // with independent AutoWayPoints system
  public string groupName = "Shared";

  // How much time to wait for next AutoWayPoint
  public float pauseTime = 10.0f;

  // Is it visible to enemies to run to it?
  public bool useOnlyIfVisible = false;

  [NonSerialized]
  public bool added = false; // Whether this element has been added to waypoint list.
  
  [NonSerialized]
  public List<AutoWayPoint> connected = new List<AutoWayPoint>();
  
  public void Awake()
  {
    if(!added)
      LevelStatus.waypoints.Add(this);
  }
  
  public void Start()
  {
    if(!added)
      LevelStatus.player.levelStateMachine.RecalculateConnectedWaypoints(this);
  }

  public void OnDisable()
  {
    if(added)
      LevelStatus.player.levelStateMachine.RemoveWaypointFromList(this);
  }

  // Draw it in editor game view
  public void OnDrawGizmos()
  {
    Gizmos.DrawIcon(transform.position, "Waypoint.tif");
  }

  // Draw connections between nodes
  public void OnDrawGizmosSelected()
  {
    for(int i=0; i < connected.Count; ++i)
      if(connected[i] != null)
      {
        // A line is red only if either end needs visibility and something blocks the straight line
        // between them; otherwise it is green.
        if(useOnlyIfVisible || connected[i].useOnlyIfVisible)
          if(Physics.Linecast(transform.position, connected[i].transform.position))
          {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, connected[i].transform.position);
            continue;
          }
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, connected[i].transform.position);
      }
  }
}
