/*
 * Pairs a joint with the share of bending it still receives, as a setting shown in the editor.
 */
using UnityEngine;
using System;

[Serializable()]
public class NonAffectedJoints {

	/* Public variables are organized and exposed in the editor by the HeadLookController script */
	public Transform joint;			// Reference to the joint to be included
	public float effect;			// Amount of activitity allowed from BendingSegment: 0.0-1.0
}
