/*
 * Moves lookFromTransform onto snapToTransform while the object is visible, and otherwise eases it
 * back to the local position recorded in Start.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/LookFrom Snap")]
public class LookFromSnap : MonoBehaviour {
	public Transform	lookFromTransform;
	public Transform	snapToTransform;
	
	private Transform		t;
	private Vector3	initialPos;
	
	private bool	snap;
	
	void  Start (){
		initialPos	=	lookFromTransform.localPosition;
	}
	
	/// <summary>
	/// In the easing branch each call closes deltaTime × 6 of the remaining gap, e.g. 10% at 60
	/// frames per second.
	/// </summary>
	void  LateUpdate4 (){
		if (snap)
			lookFromTransform.position = snapToTransform.position;
		else
			lookFromTransform.localPosition	=	Vector3.Lerp(lookFromTransform.localPosition, initialPos, Time.deltaTime * 6);
		}

void  OnBecameVisible (){
	snap	=	true;
}

void  OnBecameInvisible (){
	snap	=	false;
}

}
