//  GUI Scaling.cs
//  Function to allow gui items to scale up from the default sizes.

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Scaling")]
public class GUIScaling : MonoBehaviour {
	public	GUIText[]	texts;
	public	GUITexture[]	textures;
	public	Joystick[]	joysticks;
	private	GameStatus	gameStatus;

	public void Awake () {
		gameStatus = (GameStatus) FindObjectOfType(typeof(GameStatus));
		// Scaling is skipped when there is no GameStatus or when guiMult is exactly 1 before
		// recalculation; CalculateGUIMult then runs before guiMult is read again.
		if (gameStatus == null || GameStatus.guiMult == 1.0f) return;
		gameStatus.CalculateGUIMult();
		
		// Empty inspector arrays are filled from this object and its children, including inactive
		// ones.
		if (texts.Length == 0) texts = gameObject.GetComponentsInChildren<GUIText>(true);
		if (textures.Length == 0) textures = gameObject.GetComponentsInChildren<GUITexture>(true);
		if (joysticks.Length == 0) joysticks = gameObject.GetComponentsInChildren<Joystick>(true);
		ScaleGUI(GameStatus.guiMult);
	}

	public void ScaleGUI (float mult) {
		float size;
		for (int i = 0;i < texts.Length;i++) {
			// Offsets are scaled from the screen origin; with mult 2, an offset of (10,-20)
			// becomes (20,-40).
			Vector2 offset = texts[i].pixelOffset;
			offset.x = offset.x * mult;
			offset.y = offset.y * mult;
			texts[i].pixelOffset = offset;
			// A font size of zero or less falls back to the menu default; for example, a default
			// of 14 with mult 1.5 rounds to 21.
			size = (texts[i].fontSize <= 0)?gameStatus.mainMenu.defaultFontSize * mult:texts[i].fontSize * mult;
			texts[i].fontSize = Mathf.RoundToInt(size);
		}
		for (int i = 0;i < textures.Length;i++) {
			Rect inset = textures[i].pixelInset;
			inset.x = inset.x * mult;
			inset.y = inset.y * mult;
			// The inset size grows too, so with mult 2 a 64x64 inset becomes 128x128.
			inset.width = inset.width * mult;
			inset.height = inset.height * mult;
			textures[i].pixelInset = inset;
		}
	}
	
	public void ScaleSticks () {
		// This re-runs each joystick's Start. Nothing in this class calls it, so callers decide
		// when the sticks are refreshed.
		for (int i = 0;i < joysticks.Length;i++) joysticks[i].Start();
	}
}
