/*
 * Turns the object every frame to face LevelStatus.currCamera, but only while it is visible.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Prop Effects Look At")]
public class PropEffectsLookAt : MonoBehaviour {

private Transform		t;

void  Start (){
	t		=	transform;
}

void  Update (){
	t.LookAt(LevelStatus.currCamera);
}

void  OnBecameVisible (){
	enabled	=	true;
}

void  OnBecameInvisible (){
	enabled	=	false;
}
}
