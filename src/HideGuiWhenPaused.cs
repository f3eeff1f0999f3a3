//  Hide GUI When Paused.cs
//  Disable GUIText and GUITexture when the game is paused. Useful for minimaps, etc.

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Hide GUI When Paused")]
public class HideGuiWhenPaused : MonoBehaviour {
	public	bool	showInHeadsetMode = true;

	public void DidPause (bool pause) {
		// In headset mode with showInHeadsetMode off, an unpause is treated as a pause, so the
		// elements stay hidden.
		if (!showInHeadsetMode && GameStatus.headsetMode && !pause) pause = true;
		// Each of the GUITexture, GUIText and Camera is switched only if it is present on this
		// object.
		if (GetComponent<GUITexture>()) GetComponent<GUITexture>().enabled = !pause;
		if (GetComponent<GUIText>()) GetComponent<GUIText>().enabled = !pause;
		if (GetComponent<Camera>()) GetComponent<Camera>().enabled = !pause;
	}
}
