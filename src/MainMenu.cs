using UnityEngine;

/// <summary>
/// Main menu.
/// </summary>
[System.Serializable]
public class MainMenu {
	
	// GUI Skins for phones and tablets.
	public GUISkin phoneSkin;
	/// <summary>
	/// Picked according to the device; the chosen skin is kept in guiSkin at runtime.
	/// </summary>
	public GUISkin tabletSkin;
	// This is what happens when you click the 'Back' button at Game Over.
	public WhenGameOver whenGameOver = WhenGameOver.RestartLevelMenu;
	// Colors of GUI Behaviour.
	public Color guiColor = Color.white;	
	// Reference to the GUI Skin.
	[System.NonSerialized]
	public GUISkin guiSkin;
	// Reference to the progressbar.
	[System.NonSerialized]
	public GameObject progressBar;
	// Progressbar's position.
	[System.NonSerialized]
	public GUITexture progressBarGUI;
	/// <summary>
	/// Runtime-only state: these fields are not serialized and are rebuilt each session.
	/// </summary>
	[System.NonSerialized]
	public Rect originalPixelRect;

	// Loading screen colors
	public Color fadeColor = Color.black;
	// The texture to draw for the fade effect.
	public Texture2D fadeTexture;
	// The time to fade in seconds.
	public float fadeTime = 1f;
	// Original screen resolution.
	public Vector2 originalRes = new Vector2(1024, 768);
	// Font size.
	public int defaultFontSize = 20;
	// Dimensions of main menu.
	public float menuWidth = 520;
	/// <summary>
	/// The menu size is given in units of originalRes, which is the reference resolution that GUI
	/// scaling works from.
	/// </summary>
	public float menuHeight = 480;
	// Game's title.
	public string gameTitle = "Shooter Engine 2.5";
	// Game's title style.
	public string titlesGuiStyle = "mainMenuTitle";
	// Text style.
	public string textGuiStyle = "menuText";
	// Background style.
	public string backGuiStyle = "background";
	// Loading text style.
	public string loadingTextGuiStyle = "loadingText";
	// Quit button's index.
	public int quitButtonStyleIndex;
	// The progressbar prefab.
	public GameObject progressBarPrefab;
	// The pause menu filter effect.
	public string pauseFilterEffect = "PauseMenuEffect";
	// The alternate background.
	public Texture2D alternateBackground;
	// The Credits.
	public string[] credits = new string[] {
		"Developer - http://developer.example",
		"You can support further development,",
		"and receive content updates,",
		"buying Donate version of the game!"
	};
	/// <summary>
	/// Text and target for the credits button, shown together with the credits lines.
	/// </summary>
	public string creditsButtonText = "Occupation Donate page at Google Play";
	public string creditsUrl = "https://play.google.com/store/apps/details?id=com.example.OccDonate";
	public Texture[] creditIcons;
	// Reference to the current progress.
	[System.NonSerialized]
	public int percents = -1;
}

/// <summary>
/// Ingame menu.
/// </summary>
[System.Serializable]
public class IngameMenu {
	
	/// <summary>
	/// Size of the in-game menu area, and the icons drawn for each toggle state.
	/// </summary>
	public float ingameWidth = 360;
	public float ingameHeight = 120;
	public string buttonsGuiStyle = "ingameMenu";
	public string backGuiStyle ="background";
	public Texture fpsView;
	public Texture tpsView;
	public Texture inSight;
	public Texture outOfSight;
	public Texture crouched;
	public Texture standing;
	public Texture singleFireMode;
	public Texture burstFireMode;
	public Texture autoFireMode;
	public Texture primaryMode;
	public Texture secondaryMode;
	public Texture previousWeapon;
	public Texture nextWeapon;
	public Texture dropWeapon;
	public Texture pauseMenu;
}

/// <summary>
/// Shop GU.
/// </summary>
[System.Serializable]
public class ShopGuiStyles {
	
	// Shop dimensions.
	public float shopWidth = 520;
	public float shopHeight = 480;
	public float buttonWidth = 50;
	public float buttonHeight = 50;
	// GUI styles.
	public string areaGuiStyle = "box";
	public string buttonGuiStyle = "button";
	public string labelGuiStyle = "box";
	public string emptySellGuiStyle = "box";
	public Color markedLabelColor = Color.red;
	public AudioClip purchaseSound;
}
