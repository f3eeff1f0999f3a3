//  GUITexture Selector.cs
//  Change the texture based on aspect ratio.

using UnityEngine;

[System.Serializable]
public class ImageSelect {
	/// <summary>
	/// The ratio is width divided by height; the default is close to 4:3.
	/// </summary>
	public	float	aspectRatio = 1.3333f;
	public	Texture	image;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUITexture Selector")]
public class GUITextureSelector : MonoBehaviour {
	public	ImageSelect[]	imageSelect = new ImageSelect[1];
	private	GUITexture	gui;
	
	public void Awake () {
		gui = GetComponent<GUITexture>();
		if (gui != null) SelectTexture();
	}
	
	public void SelectTexture () {
		float width = Screen.width;
		float height = Screen.height;
		float aspect = width / height;
		// Every entry the screen's ratio meets overwrites the texture, so the last one in array
		// order wins; if none qualify, the texture is left unchanged.
		foreach (ImageSelect img in imageSelect) 
		if (aspect >= img.aspectRatio) gui.texture = img.image;
	}
}
