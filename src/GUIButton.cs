//  GUI Button.cs
//  Create a click-able button.

using UnityEngine;
using System;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Button")]
public class GUIButton : MonoBehaviour {
	/// <summary>
	/// x and y place the button's centre as fractions of the screen, clamped to 0..1; for example x
	/// 0.5 on an 800-pixel-wide screen with width 64 gives a centre at 400 and a left edge at 368.
	/// </summary>
	public	float	x = 0.5f;
	public	float	y = 0.5f;
	public	float	buttonWidth = 64;
	public	float	buttonHeight = 64;
	public	string	text;
	public	Texture	texture;
	public	string	guiStyle = "button";
	public	bool	showWhenPaused = false;
	public	GameObject	target;
	/// <summary>
	/// The message is broadcast to target and all its children, and DontRequireReceiver means no
	/// error is raised if nothing handles it.
	/// </summary>
	public	string	message = "InGameMenu";
	private	GameStatus	gameStatus;

	public void Awake () {
		// Looked up once here, then used in OnGUI with no null check, so the scene must contain a
		// GameStatus.
		gameStatus = (GameStatus) FindObjectOfType(typeof(GameStatus));
	}

	public void OnGUI () {
		// While time runs, the button is hidden if showWhenPaused is set; while paused (timeScale
		// 0), it is hidden if it is not set.
		if ((Time.timeScale != 0) ? showWhenPaused : !showWhenPaused) return;
		// Customize the skin.
		if (gameStatus.mainMenu.guiSkin != null) GUI.skin = gameStatus.mainMenu.guiSkin;
		// The tint is set on every GUI pass, so it applies to every GUI call that follows in that
		// pass.
		GUI.color = gameStatus.mainMenu.guiColor;
		// Draw the button with a text on it.
		if (text != string.Empty && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f,Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f,buttonWidth,buttonHeight),new GUIContent(text),guiStyle))
		{
			// Button was clicked, broadcast a message.
			if (target != null && message != string.Empty)
			target.BroadcastMessage(message,SendMessageOptions.DontRequireReceiver);
		}
		// Draw a button with an image on it.
		else if (texture != null && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f,Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f,buttonWidth,buttonHeight),new GUIContent(texture),guiStyle))
		{
			// Button was clicked, broadcast a message.
			if (target != null && message != string.Empty)
			target.BroadcastMessage(message,SendMessageOptions.DontRequireReceiver);
		}
	}
}
