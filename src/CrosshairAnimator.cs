/*
 * Resizes a crosshair GUITexture centred on screen. It widens while the weapon is firing, Crouch
 * is pressed, the player is airborne or moving faster than 0.6, and smoothly returns to minSize
 * otherwise. The static t exposes the crosshair's transform.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Animator")]
[RequireComponent(typeof(GUITexture))]

public class CrosshairAnimator : MonoBehaviour 
{	
	public float minSize = 32;
	public float maxSize = 64;
	
	public float smoothTime = 0.15f;
	
	[System.NonSerialized]
	public static Transform t;
	
	private GUITexture 		gui;
	
	private UniversalGun 		weapon;

	private float 				crosshairSize;
	private float 				growingSize;

	private float 				animSpeed;

	public virtual void Start() 
	{
		t = transform;
		
		gui = GetComponent<GUITexture>();
		
		// Places the crosshair at the viewport centre with zero scale, so pixelInset alone sets
		// its size.
		t.position = new Vector3(0.5f, 0.5f, 0);
		t.localScale = Vector3.zero;
		
		gui.pixelInset = new Rect(-minSize * 0.5f, -minSize*0.5f, minSize, minSize);
	}
	
	public virtual void LateUpdate() 
	{
		weapon = LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon;
		
		// && binds tighter than ||, so the weapon null check pairs only with nextFireTime.
		if(weapon != null && weapon.nextFireTime >= Time.time || Input.GetButtonDown("Crouch")
		|| !LevelStatus.player.controller.isGrounded || LevelStatus.player.controller.velocity.magnitude > 0.6f)
		{    
			// For example, maxSize 64 and inaccuracy 0.5 give 64 + 64*0.5*0.5 = 80; with no weapon
			// the factor is 1, giving 96.
			growingSize = maxSize + maxSize * ((weapon != null) ? weapon.inaccuracy : 1) * 0.5f;
			
			if(weapon != null && weapon.m_LastFrameShot == Time.frameCount)
				crosshairSize = (growingSize + growingSize * 0.25f) * GameStatus.guiMult;
			else if (weapon != null && weapon.nextFireTime >= Time.time && weapon.burstMode != BurstMode.Single)
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, growingSize * GameStatus.guiMult, ref animSpeed, smoothTime);
			else
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, maxSize * GameStatus.guiMult, ref animSpeed, smoothTime);
		}	
		else crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, minSize * GameStatus.guiMult, ref animSpeed, smoothTime);
		
		gui.pixelInset = new Rect(-crosshairSize * 0.5f, -crosshairSize*0.5f, crosshairSize, crosshairSize);
	}
	
}
