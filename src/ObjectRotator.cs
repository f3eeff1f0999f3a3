/*
 * Spins the object about each enabled axis of its own at a set number of degrees per second. It
 * only spins while a camera sees it, since the visibility callbacks turn the component on and off.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Object Rotator")]
public class ObjectRotator : MonoBehaviour {
	public bool	rotateAroundX;
	public float	speedX	=	45;
	public bool	rotateAroundY	=	true;
	public float	speedY	=	45;
	public bool	rotateAroundZ;
	public float	speedZ	=	45;
	
	private Transform t;
	
	void  Start (){
	t = transform;
	}
	
	void  Update (){
	// Each axis turns separately, e.g. at speedY 45 and a 0.02 s frame the object turns 0.9
	// degrees.
	if (rotateAroundX)
		t.Rotate(speedX * Time.deltaTime, 0, 0);
	if (rotateAroundY)
		t.Rotate(0, speedY * Time.deltaTime, 0);
	if (rotateAroundZ)
		t.Rotate(0, 0, speedZ * Time.deltaTime);
	}

	
	void  OnBecameVisible (){
	enabled	=	true;
	}
	
	void  OnBecameInvisible (){
	enabled	=	false;
	}

}
