/*
 * Stretches a GUITexture over the screen while keeping the texture's aspect ratio tK. With
 * inscribed true the whole texture fits inside the screen; with it false the texture fills the
 * screen and its overflow is cut off. The size is recomputed each frame while the texture is
 * enabled.
 */
using UnityEngine;
	
	
[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Fullscreen GUITexture")]
[RequireComponent(typeof(GUITexture))]

public class FullscreenGUITexture : MonoBehaviour 
{	
	public bool					 		inscribed;
	public Camera 				onlySpecificCamera;
	
	private GUITexture 					gui;
	private float 						tK;
	
	
	public FullscreenGUITexture() 
	{
		inscribed = true;
	}
	
	
	public virtual void Start() 
	{
		transform.position = new Vector3(0.5f, 0.5f, -1.0f);
		
		transform.localScale = new Vector3(0, 0, 1);
		
		gui = GetComponent<GUITexture>();

		if(gui.texture != null)
		{
			Rect inset = gui.pixelInset;
			inset.width = gui.texture.width;
			inset.height = gui.texture.height;
			gui.pixelInset = inset;
		}
		
		// The ratio comes from the texture's own size when one is set; for example, 1024x512 gives
		// 2.
		tK = gui.pixelInset.width/gui.pixelInset.height;
		
		SetTexture();
	}
	
	public virtual void Update() 
	{
		// With a camera assigned, the texture is drawn only while that camera is Camera.main.
		if(onlySpecificCamera)
			gui.enabled = (onlySpecificCamera == Camera.main);
		
		if(gui.enabled)
			SetTexture();
	}
	
	public virtual void SetTexture() 
	{	
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		var sK = screenWidth / screenHeight;
		
		// For example, inscribed on a 1920x1080 screen has sK about 1.78, below tK 2, so the width
		// matches the screen at 1920 and the height becomes 960.
		gui.pixelInset = (inscribed ? (sK > tK) : (sK < tK)) ? 
		new Rect(-gui.pixelInset.width * 0.5f, -gui.pixelInset.height * 0.5f, Screen.height * tK, Screen.height) : 
		new Rect(-gui.pixelInset.width * 0.5f, -gui.pixelInset.height * 0.5f, Screen.width, Screen.width / tK);
	}
}
