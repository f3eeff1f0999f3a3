/*
 * Runs the game over screen. Start unlocks the cursor, finds the scene's GameStatus and reads the
 * stored high score. Update waits for a key or touch once the menu fade time has passed, saves a
 * beaten record, resets the game and fades to the main menu level. OnGUI shows the score against
 * the old record until loading begins.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Shooter Engine/Level/Game Over")]
public class GameOver : MonoBehaviour {

	private GameStatus gameStatus;
	private int previousRecord;
	private bool isLoading;

	public void Start () {
		Screen.lockCursor = false;		
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		previousRecord = PlayerPrefs.GetInt("rec");
	}

	public void Update () {
	
		// Both checks must pass, so input is ignored until the fade time has elapsed since the
		// level loaded, and only the first press after that starts a load.
		if(Input.anyKeyDown || Input.touchCount > 0)
		if(!isLoading && Time.timeSinceLevelLoad > gameStatus.mainMenu.fadeTime)																							
		{		
		
			// Only a strictly higher score replaces the record, so a tie keeps the old value.
			if(previousRecord < GameStatus.totalScore) PlayerPrefs.SetInt("rec", GameStatus.totalScore);
			gameStatus.ResetGame();
			LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, 
						gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime); 			
			// Setting this blocks further loads and hides the GUI while the fade runs.
			isLoading = true;
		}
	
	}

	public void OnGUI () {
		if(!isLoading) {
		
		if(gameStatus.mainMenu.guiSkin != null) GUI.skin = gameStatus.mainMenu.guiSkin;
		GUI.color = gameStatus.mainMenu.guiColor;		
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, 		
		new Vector3(GameStatus.guiMult, GameStatus.guiMult, 1));
		
		GUILayout.BeginArea(new Rect (0, Screen.height / GameStatus.guiMult * 0.05f, 		
		Screen.width / GameStatus.guiMult, 		
		(Screen.height - Screen.height * 0.05f) / GameStatus.guiMult));
		GUILayout.BeginVertical();
		
		GUILayout.Label("Game Over", gameStatus.mainMenu.titlesGuiStyle); 
		GUILayout.FlexibleSpace();
		
		// A stored record of zero is shown as a new high score. Zero is also what GetInt returns
		// when "rec" is missing.
		if(previousRecord == 0) {
		
			GUILayout.Label("Your New High Score: " + GameStatus.totalScore,
				gameStatus.mainMenu.textGuiStyle);
		} else {
		
			if(previousRecord < GameStatus.totalScore) {
		
				GUILayout.Label("Your New High Score: " + GameStatus.totalScore,
					gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Your Previous High Score: " + previousRecord,
					gameStatus.mainMenu.textGuiStyle);
			} else if(previousRecord >= GameStatus.totalScore) {			
				GUILayout.Label("Your Score: " + GameStatus.totalScore,
					gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Your High Score: " + previousRecord,
					gameStatus.mainMenu.textGuiStyle);
			}		
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	
		}
	}
}
