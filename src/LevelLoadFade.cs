/*
 * Fades the screen to a texture or colour, loads a scene, and then fades back. The static
 * FadeAndLoadLevel methods build a "Fade" object that survives the load, store the level, length
 * and texture flag in static fields, and start DoFade through SendMessage. DoFade fades in and may
 * show an advert. It then loads the level synchronously, or asynchronously with a progress bar,
 * and may add an extra scene additively before fading out and destroying itself. OnGUI draws the
 * loading label while percents is zero or more.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Level Load Fade")]
public class LevelLoadFade : MonoBehaviour
{
	/// <summary>
	/// These statics pass the arguments of FadeAndLoadLevel to DoFade and are read again after the
	/// scene load.
	/// </summary>
	[NonSerialized] public static string loadFadeLevel;

	[NonSerialized] public static float loadFadeLength;

	/// <summary>
	/// True only when this class made the texture itself, so it is destroyed at the end.
	/// </summary>
	[NonSerialized] public static bool loadFadeTexture;

	private GameStatus gameStatus;

	private LevelStatus levelStatus;

	private GUITexture progressBarGUI;

	private Rect originalPixelRect;

	private float time;

	private int percents;

	private float guiMult;

	private GUISkin guiSkin;

	private Color guiColor;

	private string loadText;

	private string loadingTextGuiStyle;

	public LevelLoadFade()
	{
		// A value of -1 hides the loading label until loading starts.
		percents = -1;
		guiMult = 1f;
		loadText = " ";
	}

	public static void FadeAndLoadLevel(string level, Texture2D fadeTexture, float fadeLength)
	{
		// Without a texture, it falls back to a plain black fade.
		if (fadeTexture == null)
		{
			FadeAndLoadLevel(level, Color.black, fadeLength);
			return;
		}
		GameObject gameObject;
		gameObject = new GameObject("Fade");
		// The viewport centre places the texture mid-screen, and a z of 1000 puts it in front of
		// other GUI textures.
		gameObject.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		// A zero scale makes the GUITexture use its pixelInset as its exact pixel size.
		gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
		gameObject.AddComponent(typeof(LevelLoadFade));
		GUITexture component;
		component = (GUITexture)gameObject.AddComponent(typeof(GUITexture));
		component.texture = fadeTexture;
		float textureAspect;
		Rect pixelInset;
		float screenAspect;
		pixelInset = component.pixelInset;
		pixelInset.width = fadeTexture.width;
		component.pixelInset = pixelInset;
		pixelInset = component.pixelInset;
		pixelInset.height = fadeTexture.height;
		component.pixelInset = pixelInset;
		textureAspect = component.pixelInset.width / component.pixelInset.height;
		float screenWidth;
		screenWidth = Screen.width;
		float screenHeight;
		screenHeight = Screen.height;
		screenAspect = screenWidth / screenHeight;
		// Fits the texture to cover the whole screen while keeping its aspect. A 1920x1080 screen
		// (1.78) and a 1024x1024 texture (1.0) give a 1920x1920 inset at -960,-960, which crops
		// the top and bottom.
		if (screenAspect >= textureAspect)
		{
			component.pixelInset = new Rect(0f - screenWidth * 0.5f, 0f - screenWidth / textureAspect * 0.5f, screenWidth, screenWidth / textureAspect);
		}
		else
		{
			component.pixelInset = new Rect(0f - screenHeight * textureAspect * 0.5f, 0f - screenHeight * 0.5f, screenHeight * textureAspect, screenHeight);
		}
		loadFadeLevel = level;
		loadFadeLength = fadeLength;
		loadFadeTexture = false;
		gameObject.GetComponent<LevelLoadFade>().SendMessage("DoFade");
	}

	public static void FadeAndLoadLevel(string level, Color color, float fadeLength)
	{
		Texture2D texture2D;
		// A 1x1 texture of the colour, stretched over the screen by the default scale.
		texture2D = new Texture2D(1, 1);
		texture2D.SetPixel(0, 0, color);
		texture2D.Apply();
		GameObject gameObject;
		gameObject = new GameObject("Fade");
		gameObject.AddComponent(typeof(LevelLoadFade));
		gameObject.AddComponent(typeof(GUITexture));
		gameObject.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		gameObject.GetComponent<GUITexture>().texture = texture2D;
		loadFadeLevel = level;
		loadFadeLength = fadeLength;
		loadFadeTexture = true;
		// Keeps the generated texture alive through the scene change until DoFade destroys it.
		DontDestroyOnLoad(texture2D);
		gameObject.GetComponent<LevelLoadFade>().SendMessage("DoFade");
	}

	public virtual IEnumerator DoFade()
	{
		// The object must survive the level load so that the fade-out and cleanup can run.
		DontDestroyOnLoad(gameObject);
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		// Settings come from the main-menu GameStatus when one exists; otherwise they come from
		// the LevelStatus intro.
		progressBarGUI = ((!(gameStatus != null)) ? levelStatus.intro.progressBarGUI : gameStatus.mainMenu.progressBarGUI);
		originalPixelRect = ((!(gameStatus != null)) ? levelStatus.intro.originalPixelRect : gameStatus.mainMenu.originalPixelRect);
		guiMult = ((!(gameStatus != null)) ? levelStatus.intro.guiMult : GameStatus.guiMult);
		guiSkin = ((!(gameStatus != null)) ? levelStatus.intro.introGuiSkin : gameStatus.mainMenu.guiSkin);
		guiColor = ((!(gameStatus != null)) ? levelStatus.intro.introGuiColor : gameStatus.mainMenu.guiColor);
		loadingTextGuiStyle = ((!(gameStatus != null)) ? levelStatus.intro.loadingTextGuiStyle : gameStatus.mainMenu.loadingTextGuiStyle);
		GameStatus.fade = true;
		int level;
		level = -1;
		if (gameStatus != null)
		{
			int i;
			// Matches the target scene against the configured levels; if names repeat, the last
			// match wins, and -1 means it is not a listed level.
			for (i = 0; i < gameStatus.levels.Length; i += 1)
			{
				if (gameStatus.levels[i].level == LevelLoadFade.loadFadeLevel)
				{
					level = i;
				}
			}
		}
		int num;
		Color result;
		num = 0;
		result = GetComponent<GUITexture>().color;
		// Starts fully transparent so the fade-in begins from a clear screen.
		result.a = num;
		GetComponent<GUITexture>().color = result;
		yield return StartCoroutine(FadeInOut(true));
		// An advert is offered only when loading a listed level.
		if (level >= 0 && Vungle.isAdvertAvailable())
		{
			GameStatus.isAdShown = true;
			Vungle.playAdWithOptions();
		}
		if (GameStatus.isAdShown)
		{
			// Holds here until GameStatus.isAdShown is cleared.
			while (GameStatus.isAdShown)
			{
				yield return null;
			}
		}
		// Without the Pro license, the load is synchronous, and a percents of 0 only shows
		// "Loading...".
		if (!Application.HasProLicense())
		{
			percents = 0;
			Application.LoadLevel(LevelLoadFade.loadFadeLevel);
		}
		else
		{
			loadText = ((level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty) ? " level " : " ");
			AsyncOperation async;
			async = Application.LoadLevelAsync(LevelLoadFade.loadFadeLevel);
			while (!async.isDone)
			{
				// A progress of 0.9 shows 90%.
				percents = Mathf.RoundToInt(async.progress * 100f);
				if (progressBarGUI != null)
				{
					progressBarGUI.enabled = true;
					float num2;
					Rect pixelInset;
					// Stretches the bar from its original left edge: with xMin 100, width 400 and
					// progress 0.5, xMax becomes 300.
					num2 = originalPixelRect.xMin + async.progress * originalPixelRect.width;
					pixelInset = progressBarGUI.pixelInset;
					pixelInset.xMax = num2;
					progressBarGUI.pixelInset = pixelInset;
				}
				yield return null;
			}
			if (progressBarGUI != null) progressBarGUI.enabled = false;
		}
		percents = -1;
		if (level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty)
		{
			int questIndex;
			// Uses quest 0 when no quest is current and the level asks to run its first quest on
			// start.
			questIndex = ((!(GameStatus.currQuestIndex == -1 && gameStatus.levels[level].runFirstQuestOnStart)) ? GameStatus.currQuestIndex : 0);
			bool flag;
			flag = false;
			if (!gameStatus.arcadeMode)
			{
				if (gameStatus.resumeGame != false && gameStatus.resume != false)
				{
					// A resumed game looks for a saved extra level under "resumeAddLevel".
					flag = PlayerPrefs.HasKey("resumeAddLevel");
				}
				else
				{
					flag = questIndex != 0;
					if (flag)
					{
						// Otherwise the key is built from the level and quest index: level 2,
						// quest 3 reads "2-3AddLevel".
						flag = PlayerPrefs.HasKey(level + "-" + questIndex + "AddLevel");
					}
				}
			}
			if (flag)
			{
				// Resumed games take the quest's own extra level if it has one and the saved quest
				// state is 1, and otherwise the saved resume value. Endless mode uses
				// "endlessAddLevel". Other games use the quest's extra level, or the saved
				// per-quest value when the quest has none.
				GameStatus.addLevel = ((!(gameStatus.resumeGame != false && gameStatus.resume != false)) ? ((!gameStatus.endless) ? ((!(gameStatus.levels[level].quests[questIndex].additionalLevel != string.Empty)) ? PlayerPrefs.GetString(level + "-" + questIndex + "AddLevel", string.Empty) : gameStatus.levels[level].quests[questIndex].additionalLevel) : PlayerPrefs.GetString("endlessAddLevel", string.Empty)) : ((!(gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel != string.Empty && PlayerPrefs.GetInt("resumeQuestState") == 1)) ? PlayerPrefs.GetString("resumeAddLevel", string.Empty) : gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel));
				// This holds the saved value only in the branches where addLevel came from the
				// quest's own field, and is empty otherwise.
				GameStatus.currAddLevel = ((!(gameStatus.resumeGame != false && gameStatus.resume != false)) ? ((!gameStatus.endless) ? ((!(gameStatus.levels[level].quests[questIndex].additionalLevel != string.Empty)) ? string.Empty : PlayerPrefs.GetString(level + "-" + questIndex + "AddLevel", string.Empty)) : string.Empty) : ((!(gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel != string.Empty && PlayerPrefs.GetInt("resumeQuestState") == 1)) ? string.Empty : PlayerPrefs.GetString("resumeAddLevel", string.Empty)));
			}
			else
			{
				// Without a saved entry, the level's default extra scene is used.
				GameStatus.addLevel = gameStatus.levels[level].additionalLevel;
			}
			yield return StartCoroutine(gameStatus.LoadLevelAdditive(GameStatus.addLevel));
		}
		yield return StartCoroutine(FadeInOut(false));
		GameStatus.fade = false;
		Destroy(gameObject);
		// Destroy is deferred to the end of the frame, so the texture is still reachable here.
		if (LevelLoadFade.loadFadeTexture) Destroy(GetComponent<GUITexture>().texture);
	}

	public virtual IEnumerator FadeInOut(bool fade)
	{
		Color result;
		time = 0f;
		// If loadFadeLength is zero or less, the loop is skipped and the final alpha is set
		// directly.
		while (time < loadFadeLength)
		{
			// When an advert is showing or time is paused, deltaTime cannot advance the loop, so
			// the final alpha is set at once and the fade ends.
			if (GameStatus.isAdShown || Time.timeScale == 0)
			{
				int num2;
				num2 = ((!fade) ? 0 : 1);
				result = GetComponent<GUITexture>().color;
				result.a = num2;
				GetComponent<GUITexture>().color = result;
				yield break;
			}
			time += Time.deltaTime;
			float num3;
			// With a length of 2 and time 0.5, alpha is 0.25 when fading in and 0.75 when fading
			// out.
			num3 = ((!fade) ? Mathf.InverseLerp(loadFadeLength, 0f, time) : Mathf.InverseLerp(0f, loadFadeLength, time));
			result = GetComponent<GUITexture>().color;
			result.a = num3;
			GetComponent<GUITexture>().color = result;
			yield return null;
		}
		int num4;
		num4 = ((!fade) ? 0 : 1);
		result = GetComponent<GUITexture>().color;
		result.a = num4;
		GetComponent<GUITexture>().color = result;
	}

	public virtual void OnGUI()
	{
		if (percents >= 0)
		{
			GUI.skin = guiSkin;
			GUI.color = guiColor;
			// Scales GUI drawing by guiMult, so the rect below is in unscaled units.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiMult, guiMult, 1f));
			// Fills the bottom tenth of the screen: at a height of 1080 and guiMult 2, the label
			// spans y 486 to 540 scaled, which is 972 to 1080 in pixels.
			GUI.Label(new Rect(0f, (float)Screen.height / guiMult * 0.9f, (float)Screen.width / guiMult, (float)Screen.height / guiMult * 0.1f), (!Application.HasProLicense()) ? "Loading..." : ("Loading" + loadText + percents.ToString() + "%"), loadingTextGuiStyle);
		}
	}
}
