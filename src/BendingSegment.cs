/*
 * Holds the settings and working state for one chain of joints bent toward a look direction. The
 * public fields are tuning values set in the editor. The internal fields are state that other code
 * in the same assembly reads and writes, such as the current horizontal and vertical angles,
 * reference directions and saved bone rotations.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable lets Unity store and show the public tuning fields inside the component that holds
/// this object. Unity does not serialize the internal fields, so they start from their initializers
/// or defaults.
/// </summary>
[Serializable()]
public class BendingSegment  {

	/* Public variables are organized and exposed in the editor by the HeadLookController script */
	public Transform firstTransform;				
	public Transform lastTransform;				// The chain of transforms affected by this BendingSegment lies between the firstTransform and the lastTransform
	public float thresholdAngleDifference;		// When the LookDir is within this angle (in degrees) of the CurrentLookDir, the CurrentLookDir is kept same
	public float bendingMultiplier = 0.6f;		// A multiplier for the bend of each joint. 1 means that the joints will follow the complete LookDir, decreasing values means less bending 
	public float maxAngleDifference = 30.0f;	// If the LookDir is further away from the CurrentLookDir as this angle (in degrees), the BendingSegment is not affected
	public float maxBendingAngle = 80.0f;		// Don't let the joints bend further than this angle (degrees)
	public float responsiveness = 5.0f;			// Weight for interpolation to the new look rotation. Lower values give a smoother look and higher represent faster movement of the joints
	public bool useForAiming = false;			// Flag to set if this BendingSegment will be affecting the look direction used for aiming (changing will alter the CurrentLookDir in the HeadLookController)
	public float effect = 1.0f;					// A multiplier that sets how much this BendingSegment affects the external system (the AnimationController)
	
	/// <summary>
	/// angleH and angleV start at zero, so the segment begins unbent until other code changes them.
	/// </summary>
	internal float angleH = 0.0f;					// Current horizontal bending angle of the BendingSegment
	internal float angleV = 0.0f;					// Current vertical bending angle of the BendingSegment
	internal Vector3 dirUp;
	internal Vector3 referenceLookDir;			// The main forward direction of the character to use as origin when bending the joints 
	internal Vector3 referenceUpDir;			// The main up direction of the character to use as origin when bending the joints with respect to the referenceLookDir
	
	internal int chainLength;					// Number of joints affected by this BendingSegment
	internal Quaternion[] origRotations;		// Original rotations of the bones before the LateUpdate are applied (to be used when returning from RelaxedMode)
}
