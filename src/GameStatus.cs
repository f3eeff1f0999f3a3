/*
 * Keeps one persistent game-state object alive across scene loads and stores settings, score and
 * quest progress in PlayerPrefs. Awake reads saved settings and sizes the GUI. OnGUI and the two
 * additive loaders share a progress label and bar through mainMenu.percents, where -1 hides them.
 * ResetScore runs when a level starts: it reloads level and quest flags and restores player state
 * through GetKeys. GetScore, SetCurrKeys and SetKeys write that state back under key prefixes: a
 * level index, "levelIndex-questIndex", "resume" or "endless". QuestActivated and QuestCompleted
 * move a quest through its states, advance completedQuestsCounter and trigger resume saves, and
 * SaveStates flushes the pending key lists.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Status")]
public class GameStatus : MonoBehaviour {
	/// <summary>
	/// Compared with the loaded scene in Awake; starting in this scene clears the running totals
	/// through ResetTotalScore.
	/// </summary>
	public string mainMenuLevel = "StartMenu";
	public string scoreLevel = "Score";
	/// <summary>
	/// Becomes nextLevel in ResetScore when the current level is the last entry of levels.
	/// </summary>
	public string gameOverLevel = "GameOver";
	/// <summary>
	/// ResetScore loads this additively only when a started quest is reloaded from the "endless"
	/// snapshot and the name is not empty.
	/// </summary>
	public string endlessModeLevel = ""; // Additional level to load, when quests are completed in endless mode.
	/// <summary>
	/// In arcade mode per-level stats and position are neither saved nor restored, quest states are
	/// reset on every level start, and SaveStates stamps keys with the level index instead of the
	/// quest counter.
	/// </summary>
	public bool arcadeMode = true; // True - arcade mode, false - quest mode.
	public bool resumeGame = true; // Resume game from save.
	/// <summary>
	/// Order matters: an entry's array index is its key prefix, the following entry supplies
	/// nextLevel, and GetScore resets every entry after a level that is finished again.
	/// </summary>
	public Levels[] levels = new Levels[1]; // Info about levels and quests.

	public AudioClip questCompletedSound; // Played when quest is completed.

	public MainMenu mainMenu = new MainMenu();
	public IngameMenu ingameMenu = new IngameMenu();
	public ShopGuiStyles shopGuiStyles = new ShopGuiStyles();
	public AutoAim autoAim = new AutoAim();

	public bool autoselectWeapons = false; // Initial value for autoselectWeapon.
	public bool showRadarMenu = true; // Section for radar settings on Settings menu.
	/// <summary>
	/// Compared each frame in Update with the static projectors count, which ResetScore sets back
	/// to 0.
	/// </summary>
	public int maxProjectors = 5; // How many projectors can be created in one time.
	/// <summary>
	/// SetWaterEffects enables water effects when the current quality level is at least this value.
	/// </summary>
	public int minWaterQualityLevel = 2; // Minimum quality level to enable water effects.
	public int minLightsQualityLevel = 3; // Minimum quality level to enable lights and shadows.

	public float mouseMultiplier = 0.14f; // Mouse multiplier.

	[System.NonSerialized] public static GameType gameType = GameType.ThirdPerson;
	[System.NonSerialized] public static string currentLevelName; // Name of the current completed level. To show it on score menu.
	[System.NonSerialized] public static string currLevel; // Name of the current level.
	[System.NonSerialized] public static string addLevel = ""; // Name of the additional level, when some level keys saved.
	[System.NonSerialized] public static string currAddLevel = ""; // Name of the current additional level.
	/// <summary>
	/// Set by ResetScore from the position of the loaded scene in levels; the quest methods use it
	/// both as a key prefix and as an index into levels.
	/// </summary>
	[System.NonSerialized] public static int currLevelIndex; // Index of the current level in level info array.
	/// <summary>
	/// -1 means no quest is running. SetCurrKeys then saves nothing, and GetScore and
	/// ResetTotalScore set it back to -1.
	/// </summary>
	[System.NonSerialized] public static int currQuestIndex = -1; // Index of the current quest in level info array. Can load from save.
	[System.NonSerialized] public static Texture2D currTexture; // Texture for the fade effect on the current level loading.
	/// <summary>
	/// Set in ResetScore; GetScore saves the carried state under the index of the level whose name
	/// matches this.
	/// </summary>
	[System.NonSerialized] public static string nextLevel; // Name of the next level.
	[System.NonSerialized] public static Texture2D nextTexture; // Texture for the fade effect on the next level loading.

	// Current level score. 
	[System.NonSerialized] public static int enemiesOnLevel;
	[System.NonSerialized] public static int enemiesKilled;
	/// <summary>
	/// Recomputed by GetScore as enemiesOnLevel minus enemiesKilled; e.g. 20 on the level with 17
	/// killed gives 3.
	/// </summary>
	[System.NonSerialized] public static int enemiesLeftAlive;
	[System.NonSerialized] public static int bossesOnLevel;
	[System.NonSerialized] public static int bossesKilled;
	[System.NonSerialized] public static int itemsOnLevel;
	[System.NonSerialized] public static int itemsFound;
	[System.NonSerialized] public static int playerDeaths;
	/// <summary>
	/// Time.time at the last ResetScore; GetScore adds the time elapsed since then to levelTime.
	/// </summary>
	[System.NonSerialized] public static float timeOnLevelStart;
	/// <summary>
	/// Kept as a float in memory but saved and loaded as an int, so 93.7 seconds comes back as 93.
	/// </summary>
	[System.NonSerialized] public static float levelTime;
	[System.NonSerialized] public static int levelScore;
	/// <summary>
	/// Added to levelScore by each QuestCompleted call.
	/// </summary>
	[System.NonSerialized] public static int questScore;
	[System.NonSerialized] public static int negativeScore;
	[System.NonSerialized] public static string currLevelTask = ""; // Name of the current level task. Can be loaded from save on resume.

	// Level complete score.
	[System.NonSerialized] public static int totalEnemies;
	/// <summary>
	/// GetScore adds to these totals, SetKeys and GetKeys save and load them with each snapshot,
	/// and ResetTotalScore zeroes them.
	/// </summary>
	[System.NonSerialized] public static int totalEnemiesKilled;
	[System.NonSerialized] public static int totalEnemiesLeftAlive;
	[System.NonSerialized] public static int totalBossesKilled;
	[System.NonSerialized] public static int totalItems;
	[System.NonSerialized] public static int totalItemsFound;
	[System.NonSerialized] public static int totalPlayerDeaths;
	[System.NonSerialized] public static float totalGameTime;
	[System.NonSerialized] public static int totalScore;

	[System.NonSerialized] public static bool fullscreenMode;
	[System.NonSerialized] public static Resolution savedRes;

	/// <summary>
	/// Screen width divided by mainMenu.originalRes.x, computed once by CalculateGUIMult; GUI code
	/// divides screen sizes by it to get unscaled units.
	/// </summary>
	[System.NonSerialized] public static float guiMult;

	/// <summary>
	/// Recomputed in Awake from screen dpi and from how much room the menu has.
	/// </summary>
	[System.NonSerialized] public static bool isTablet = true;
	[System.NonSerialized] public static float listenerVolume = 1;
	[System.NonSerialized] public static float musicVolume = 1;
	[System.NonSerialized] public static bool enableLights = false;
	[System.NonSerialized] public static bool enableEffects = false;
	[System.NonSerialized] public static bool enableWaterEffects = false;
	[System.NonSerialized] public static bool onScreenControls = true;
	[System.NonSerialized] public static bool combinedControls = true;
	[System.NonSerialized] public static bool scrollSelectsWeapons = true;
	[System.NonSerialized] public static bool realMode = false;
	[System.NonSerialized] public static bool showRadar = true; // Show radar on level.
	[System.NonSerialized] public static bool fightCamera = false;
	[System.NonSerialized] public static bool swipe = false;
	[System.NonSerialized] public static float mouseSensitivityX = 30; // Mouse sensitivity.
	[System.NonSerialized] public static float mouseSensitivityY = 10; // Mouse sensitivity.
	[System.NonSerialized] public static string pauseEffect;
	[System.NonSerialized] public static int projectors; // Total projectors on the level.
	[System.NonSerialized] public static bool projectorsAllowed; // Is it allowed to create another projector.
	[System.NonSerialized] public static bool autoselectWeapon = false; // Autoselect weapon. Takes data from autoselectWeapons on start.
	[System.NonSerialized] public static string levelToLoad; // Name of the level, which progress is shown on screen.
	[System.NonSerialized] public static Texture2D loadTexture; // Current texture for fading.
	/// <summary>
	/// Set by LoadLevelWithProgress and cleared by OnGUI as soon as the streamed scene is ready and
	/// its fade load has started.
	/// </summary>
	[System.NonSerialized] public static bool isLoading; // Show loading percents on level load.
	[System.NonSerialized] public static string loadText = " "; // Additional text shown in the loading label.

	[System.NonSerialized] public static bool fade;

	/// <summary>
	/// Set by AdShown, which also stops game time while the flag is true.
	/// </summary>
	[System.NonSerialized] public static bool isAdShown = false;

	// VR
	[System.NonSerialized] public static bool gyroSupported;
	[System.NonSerialized] public static bool headsetMode;
	/// <summary>
	/// Awake forces this to false on devices that report no gyroscope, whatever value was saved.
	/// </summary>
	[System.NonSerialized] public static bool useGyro;
	[System.NonSerialized] public static bool fullVR = true;
	[System.NonSerialized] public static bool fingerRotation = true;
	[System.NonSerialized] public static float gyroSensitivity = 3;
	[System.NonSerialized] public static float gyroSmoothing = 1;

	/// <summary>
	/// Read from the "rec" key in Awake when that key exists.
	/// </summary>
	[HideInInspector] public int previousRecord; // Previous record.
	[HideInInspector] public bool endless; // Endless mode.
	/// <summary>
	/// Cleared by QuestCompleted. While it is true and resumeGame is on, ResetScore restores the
	/// "resume" snapshot and keeps the saved level task.
	/// </summary>
	[HideInInspector] public bool resume; // For resume.
	[HideInInspector] public int resumeLevelIndex; // Index of the level to which player goes on resume.
	/// <summary>
	/// The resume pointer fields are read by GetCurrLevelsQuests and written by SetCurrKeys; a
	/// check-mode save only advances them when the current quest's number passes resumeQuestNumber.
	/// </summary>
	[HideInInspector] public int resumeQuestIndex = -1; // Index of the quest to which player goes on resume.
	[HideInInspector] public int resumeQuestState; // State of the quest to which player goes on resume.
	[HideInInspector] public int resumeQuestNumber;
	/// <summary>
	/// Starts from the resume data in ResetScore and rises by one in each QuestCompleted; the next
	/// quest activated is numbered this value plus one.
	/// </summary>
	[HideInInspector] public int completedQuestsCounter; // Completed quests counter.
	/// <summary>
	/// Read from and written to the "newGameCounter" key; ResetScore adds one when a fresh run
	/// starts.
	/// </summary>
	[HideInInspector] public int newGameCounter;
	[HideInInspector] public System.Collections.Generic.List<string> counterStates = new System.Collections.Generic.List<string>(); // Keys saved with newGameCounter.
	[HideInInspector] public System.Collections.Generic.List<string> saveStates = new System.Collections.Generic.List<string>(); // Keys saved with completedQuestsCounter, or with currLevelIndex in arcade mode.
	/// <summary>
	/// QuestCompleted uses these names to delete pickup keys saved after the last resume point, so
	/// the pickups appear again.
	/// </summary>
	[HideInInspector] public System.Collections.Generic.List<string> pickups = new System.Collections.Generic.List<string>(); // Items which are deleted already.

	/// <summary>
	/// Counted per level in ResetScore; once mandatoryCompleted reaches this count, and the count
	/// is above 0, QuestCompleted marks the level's quests as completed.
	/// </summary>
	private int mandatoryQuests; // Mandatory quests count.
	private int mandatoryCompleted;

	// Saved player state, when there is no player on the level.
	private float hitPoints;
	/// <summary>
	/// Holds the saved player state for levels with no Player. GetKeys fills it when no Player
	/// exists and SetKeys writes it to the next prefix; a hitPoints of 0 means nothing is cached.
	/// </summary>
	private float foodAmount;
	private bool hasArmor;
	private float armor;
	private int lives;
	private bool run;
	private bool thirdPerson;
	private int currentWeapon;
	private int numberOfWeapons;
	/// <summary>
	/// These arrays are reallocated from numberOfWeapons and inventoryLength each time GetKeys
	/// fills the cache.
	/// </summary>
	private bool[] hasWeapon;
	private int[] clips;
	private int[] bulletsLeft;
	private int inventoryLength;
	private int[] invAmount;
	private int[] invPoints;

	/// <summary>
	/// Sky time written along with the cached state; replaced by the saved "time" key whenever
	/// GetKeys fills the cache.
	/// </summary>
	private float savedTime = 0.5f;

	public virtual void Awake() {
		// Only the first instance survives. A later copy finds more than one GameStatus and
		// destroys its own object, keeping the persistent instance and its statics.
		if (FindObjectsOfType(typeof(GameStatus)).Length > 1) Destroy(gameObject);
		else {
			DontDestroyOnLoad(this);
			
			if (PlayerPrefs.HasKey("rec")) previousRecord = PlayerPrefs.GetInt("rec");
		
			// Each setting keeps its default unless its key exists; booleans are stored as ints,
			// where 0 means false and any other value means true.
			if (PlayerPrefs.HasKey("listenerVolume")) listenerVolume = PlayerPrefs.GetFloat("listenerVolume");
			if (PlayerPrefs.HasKey("musicVolume")) musicVolume = PlayerPrefs.GetFloat("musicVolume");
			if (PlayerPrefs.HasKey("enableLights")) enableLights = PlayerPrefs.GetInt("enableLights") == 0 ? false : true;
			if (PlayerPrefs.HasKey("enableEffects")) enableEffects = PlayerPrefs.GetInt("enableEffects") == 0 ? false : true;

			// Depends only on the current quality level, not on a stored key.
			SetWaterEffects();

			// The radar and real-mode settings are read only when the radar section is shown on
			// the settings menu.
			if (showRadarMenu) {
				if (PlayerPrefs.HasKey("radar")) showRadar = PlayerPrefs.GetInt("radar") == 0 ? false : true;
				if (PlayerPrefs.HasKey("realMode")) realMode = PlayerPrefs.GetInt("realMode") == 0 ? false : true;
			}
			if (PlayerPrefs.HasKey("autoAiming")) autoAim.autoAiming = PlayerPrefs.GetInt("autoAiming") == 0 ? false : true;
			if (PlayerPrefs.HasKey("relativeToPlayer")) autoAim.relativeToPlayer = PlayerPrefs.GetInt("relativeToPlayer") == 0 ? false : true;
			if (PlayerPrefs.HasKey("fightCamera")) fightCamera = PlayerPrefs.GetInt("fightCamera") == 0 ? false : true;
			if (PlayerPrefs.HasKey("swipe")) swipe = PlayerPrefs.GetInt("swipe") == 0 ? false : true;
			if (PlayerPrefs.HasKey("mouseSensitivityX")) mouseSensitivityX = PlayerPrefs.GetFloat("mouseSensitivityX");
			if (PlayerPrefs.HasKey("mouseSensitivityY")) mouseSensitivityY = PlayerPrefs.GetFloat("mouseSensitivityY");

			if (PlayerPrefs.HasKey("headsetMode")) headsetMode = PlayerPrefs.GetInt("headsetMode") == 0 ? false : true;
			if (PlayerPrefs.HasKey("useGyro")) useGyro = PlayerPrefs.GetInt("useGyro") == 0 ? false : true;
			if (PlayerPrefs.HasKey("fullVR")) fullVR = PlayerPrefs.GetInt("fullVR") == 0 ? false : true;
			if (PlayerPrefs.HasKey("fingerRotation")) fingerRotation = PlayerPrefs.GetInt("fingerRotation") == 0 ? false : true;
			if (PlayerPrefs.HasKey("gyroSensitivity")) gyroSensitivity = PlayerPrefs.GetFloat("gyroSensitivity");
			if (PlayerPrefs.HasKey("gyroSmoothing")) gyroSmoothing = PlayerPrefs.GetFloat("gyroSmoothing");

			// Starting in the main menu scene clears the running totals and any current quest
			// index.
			if (Application.loadedLevelName == mainMenuLevel) ResetTotalScore();

			// Must run before the isTablet test and ScaleProgress below, because both of them use
			// guiMult.
			CalculateGUIMult();
		
			// Tablet layout needs dpi of 204 or less and enough height in GUI units. E.g. a height
			// of 1080 with guiMult 2 gives 540 units, which must exceed menuHeight plus 172.8 and
			// also menuHeight plus twice the tablet window's top padding.
			isTablet = !(Screen.dpi > 204) && Screen.height / guiMult > mainMenu.menuHeight + Screen.height * 0.16f && Screen.height / guiMult > mainMenu.menuHeight + mainMenu.tabletSkin.window.padding.top * 2;
			mainMenu.guiSkin = !isTablet ? mainMenu.phoneSkin : mainMenu.tabletSkin;

			if (mainMenu.progressBarPrefab != null) {
				// The bar survives scene loads like this object and starts hidden; OnGUI and the
				// loaders enable it only while a load is running.
				mainMenu.progressBar = Instantiate(mainMenu.progressBarPrefab, new Vector3(0.5f, 0.1f, 2000), Quaternion.identity) as GameObject;
				mainMenu.progressBarGUI = mainMenu.progressBar.GetComponent<GUITexture>();
				// Scales the prefab's pixel inset by guiMult and stores the result as
				// originalPixelRect, the full-length reference that the loaders stretch the bar
				// against.
				ScaleProgress(guiMult);
				mainMenu.progressBarGUI.enabled = false;
				DontDestroyOnLoad(mainMenu.progressBar);
			}

			pauseEffect = mainMenu.pauseFilterEffect;

			// The inspector value seeds the static only here, at startup.
			autoselectWeapon = autoselectWeapons;
			
			gyroSupported = SystemInfo.supportsGyroscope;
			if (!gyroSupported) useGyro = false;
		}
	}
	
	public virtual void Update() {
		// Re-evaluated every frame; e.g. 5 projectors with a maximum of 5 makes this false until
		// one is removed.
		projectorsAllowed = projectors < maxProjectors;
	}

	public virtual void OnGUI () {
		// The skin and colour are applied on every GUI call because GUI state is not kept between
		// calls.
		if (mainMenu.guiSkin != null) GUI.skin = mainMenu.guiSkin;
		GUI.color = mainMenu.guiColor;

		if (isLoading) {
			// Streaming progress from 0 to 1 of the requested scene, shown as a rounded
			// percentage.
			float progress = Application.GetStreamProgressForLevel(levelToLoad);
			mainMenu.percents = Mathf.RoundToInt(progress * 100);
			if (mainMenu.progressBar != null) {
				mainMenu.progressBarGUI.enabled = true;
				Rect inset = mainMenu.progressBarGUI.pixelInset;
				// The right edge moves in proportion to progress; e.g. xMin 100, width 400 and
				// progress 0.25 give xMax 200.
				inset.xMax = mainMenu.originalPixelRect.xMin + progress * mainMenu.originalPixelRect.width;
				mainMenu.progressBarGUI.pixelInset = inset;
			}

			// The load starts only when streaming is complete and the scene can be loaded. The
			// fade uses the caller's texture if given, then the menu's texture, and otherwise a
			// plain colour.
			if (progress == 1 && Application.CanStreamedLevelBeLoaded(levelToLoad)) {
				mainMenu.percents = -1;
				if (mainMenu.progressBar != null) mainMenu.progressBarGUI.enabled = false;
				if (loadTexture != null) LevelLoadFade.FadeAndLoadLevel(levelToLoad, loadTexture, mainMenu.fadeTime);
				else if (mainMenu.fadeTexture != null) LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeTexture, mainMenu.fadeTime);
				else LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeColor, mainMenu.fadeTime);
				// Cleared so the fade load is started only once per request.
				isLoading = false;
			}
		}
		// A value of -1 hides the label; the label is drawn in the bottom tenth of the screen in
		// unscaled units.
		if (mainMenu.percents >= 0) {
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiMult, guiMult, 1));
			// While streaming the label reads, e.g., "Downloaded 45%". During an additive load
			// isLoading is false, so it reads "Loading" plus loadText plus the number, e.g.
			// "Loading quest 45%".
			GUI.Label(new Rect(0, Screen.height / guiMult * 0.9f, Screen.width / guiMult, Screen.height / guiMult * 0.1f), (!isLoading ? "Loading" + loadText + mainMenu.percents : "Downloaded " + mainMenu.percents) + "%", mainMenu.loadingTextGuiStyle);
		}
	}

	[ContextMenu("Delete All Saved Games")]
	public virtual void DeleteSaved() {
		// The Player found here, if any, decides how many weapon and inventory keys DeleteKeys
		// tries.
		var player = FindObjectOfType(typeof(Player)) as Player;

		// Global keys that are not tied to a snapshot prefix go first.
		if (PlayerPrefs.HasKey("numberOfWeapons")) PlayerPrefs.DeleteKey("numberOfWeapons");
		if (PlayerPrefs.HasKey("inventoryLength")) PlayerPrefs.DeleteKey("inventoryLength");
		if (PlayerPrefs.HasKey("resumeLevelIndex")) PlayerPrefs.DeleteKey("resumeLevelIndex");
		if (PlayerPrefs.HasKey("resumeQuestIndex")) PlayerPrefs.DeleteKey("resumeQuestIndex");
		if (PlayerPrefs.HasKey("resumeQuestState")) PlayerPrefs.DeleteKey("resumeQuestState");
		if (PlayerPrefs.HasKey("resumeQuestNumber")) PlayerPrefs.DeleteKey("resumeQuestNumber");
		if (PlayerPrefs.HasKey("resumeLevelTask")) PlayerPrefs.DeleteKey("resumeLevelTask");

		// Then comes the resume snapshot, followed by each level's completion key, its level-index
		// snapshot, and its quests.
		DeleteKeys(player, "resume");

		for (var i = 0; i < levels.Length; i++) {
			if (PlayerPrefs.HasKey(levels[i].level)) PlayerPrefs.DeleteKey(levels[i].level);
			DeleteKeys(player, i.ToString());
			DeleteQuests(player, i);
		}
	}

	public virtual void DeleteQuests(Player player, int i) {
		// Resets each quest's in-memory state as well as its stored state, number and
		// "levelIndex-questIndex" snapshot, such as "2-0".
		for (var l = 0; l < levels[i].quests.Length; l++) {
			levels[i].quests[l].questState = QuestState.NotActivated;
			if (PlayerPrefs.HasKey(levels[i].quests[l].level)) PlayerPrefs.DeleteKey(levels[i].quests[l].level);
			if (PlayerPrefs.HasKey(levels[i].quests[l].level + "number")) PlayerPrefs.DeleteKey(levels[i].quests[l].level + "number");
			DeleteKeys(player, i + "-" + l);
		}
	}

	/// <summary>
	/// Removes one snapshot. Each key is the prefix followed by a field name, such as
	/// "resumehitPoints" or "1-2posX"; keys that are missing are skipped.
	/// </summary>
	public virtual void DeleteKeys(Player player, string i) {
		if (PlayerPrefs.HasKey(i + "enemiesKilled")) PlayerPrefs.DeleteKey(i + "enemiesKilled");
		if (PlayerPrefs.HasKey(i + "enemiesLeftAlive")) PlayerPrefs.DeleteKey(i + "enemiesLeftAlive");
		if (PlayerPrefs.HasKey(i + "bossesKilled")) PlayerPrefs.DeleteKey(i + "bossesKilled");
		if (PlayerPrefs.HasKey(i + "itemsFound")) PlayerPrefs.DeleteKey(i + "itemsFound");
		if (PlayerPrefs.HasKey(i + "playerDeaths")) PlayerPrefs.DeleteKey(i + "playerDeaths");
		if (PlayerPrefs.HasKey(i + "levelTime")) PlayerPrefs.DeleteKey(i + "levelTime");
		if (PlayerPrefs.HasKey(i + "levelScore")) PlayerPrefs.DeleteKey(i + "levelScore");
		if (PlayerPrefs.HasKey(i + "negativeScore")) PlayerPrefs.DeleteKey(i + "negativeScore");

		if (PlayerPrefs.HasKey(i + "totalEnemies")) PlayerPrefs.DeleteKey(i + "totalEnemies");
		if (PlayerPrefs.HasKey(i + "totalEnemiesKilled")) PlayerPrefs.DeleteKey(i + "totalEnemiesKilled");
		if (PlayerPrefs.HasKey(i + "totalEnemiesLeftAlive")) PlayerPrefs.DeleteKey(i + "totalEnemiesLeftAlive");
		if (PlayerPrefs.HasKey(i + "totalBossesKilled")) PlayerPrefs.DeleteKey(i + "totalBossesKilled");
		if (PlayerPrefs.HasKey(i + "totalItems")) PlayerPrefs.DeleteKey(i + "totalItems");
		if (PlayerPrefs.HasKey(i + "totalItemsFound")) PlayerPrefs.DeleteKey(i + "totalItemsFound");
		if (PlayerPrefs.HasKey(i + "totalPlayerDeaths")) PlayerPrefs.DeleteKey(i + "totalPlayerDeaths");
		if (PlayerPrefs.HasKey(i + "totalGameTime")) PlayerPrefs.DeleteKey(i + "totalGameTime");
		if (PlayerPrefs.HasKey(i + "totalScore")) PlayerPrefs.DeleteKey(i + "totalScore");

		if (PlayerPrefs.HasKey(i + "time")) PlayerPrefs.DeleteKey(i + "time");

		if (PlayerPrefs.HasKey(i + "hitPoints")) PlayerPrefs.DeleteKey(i + "hitPoints");
		if (PlayerPrefs.HasKey(i + "foodAmount")) PlayerPrefs.DeleteKey(i + "foodAmount");
		if (PlayerPrefs.HasKey(i + "hasArmor")) PlayerPrefs.DeleteKey(i + "hasArmor");
		if (PlayerPrefs.HasKey(i + "armor")) PlayerPrefs.DeleteKey(i + "armor");
		if (PlayerPrefs.HasKey(i + "lives")) PlayerPrefs.DeleteKey(i + "lives");
		if (PlayerPrefs.HasKey(i + "run")) PlayerPrefs.DeleteKey(i + "run");
		if (PlayerPrefs.HasKey(i + "thirdPerson")) PlayerPrefs.DeleteKey(i + "thirdPerson");
		if (PlayerPrefs.HasKey(i + "currentWeapon")) PlayerPrefs.DeleteKey(i + "currentWeapon");
		// With no Player present, fixed counts are tried instead of the real weapon and inventory
		// sizes.
		for (var w = 0; w < (player != null ? player.weapons.Length : 11); w++) {
			if (PlayerPrefs.HasKey(i + "hasWeapon" + w)) PlayerPrefs.DeleteKey(i + "hasWeapon" + w);
			if (PlayerPrefs.HasKey(i + "clips" + w)) PlayerPrefs.DeleteKey(i + "clips" + w);
			if (PlayerPrefs.HasKey(i + "bulletsLeft" + w)) PlayerPrefs.DeleteKey(i + "bulletsLeft" + w);
		}
		for (var h = 0; h < (player != null ? player.inventory.Length : 21); h++) {
			if (PlayerPrefs.HasKey(i + "invAmount" + h)) PlayerPrefs.DeleteKey(i + "invAmount" + h);
			if (PlayerPrefs.HasKey(i + "invPoints" + h)) PlayerPrefs.DeleteKey(i + "invPoints" + h);
		}

		if (PlayerPrefs.HasKey(i + "posX")) PlayerPrefs.DeleteKey(i + "posX");
		if (PlayerPrefs.HasKey(i + "posY")) PlayerPrefs.DeleteKey(i + "posY");
		if (PlayerPrefs.HasKey(i + "posZ")) PlayerPrefs.DeleteKey(i + "posZ");
		if (PlayerPrefs.HasKey(i + "rotY")) PlayerPrefs.DeleteKey(i + "rotY");

		if (PlayerPrefs.HasKey(i + "waterLevel")) PlayerPrefs.DeleteKey(i + "waterLevel");
		if (PlayerPrefs.HasKey(i + "insideTrigger")) PlayerPrefs.DeleteKey(i + "insideTrigger");
		if (PlayerPrefs.HasKey(i + "aiZone")) PlayerPrefs.DeleteKey(i + "aiZone");
		if (PlayerPrefs.HasKey(i + "caves")) PlayerPrefs.DeleteKey(i + "caves");
		if (PlayerPrefs.HasKey(i + "inHouse")) PlayerPrefs.DeleteKey(i + "inHouse");
	}

	public virtual void ResetScore(Player player) {
		enemiesKilled = 0;
		enemiesLeftAlive = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		// Level time restarts here, and GetScore later measures from this moment.
		timeOnLevelStart = Time.time;
		levelTime = 0;
		levelScore = 0;
		negativeScore = 0;

		projectors = 0;
		// Pending key lists from the previous level are dropped without being saved.
		counterStates.Clear();
		saveStates.Clear();
		pickups.Clear();

		// Order matters: level and quest flags load first, then the resume data, which can
		// overwrite currLevelTask.
		GetLevelsQuests();

		GetCurrLevelsQuests();

		currLevel = Application.loadedLevelName;

		// Without a Player the sizes come from keys written by GetScore; they size the cached
		// arrays that GetKeys fills further down.
		numberOfWeapons = player != null ? player.weapons.Length : PlayerPrefs.GetInt("numberOfWeapons");
		inventoryLength = player != null ? player.inventory.Length : PlayerPrefs.GetInt("inventoryLength");

		for (var i = 0; i < levels.Length; i++) {
			// Only the entry whose name equals the loaded scene is processed.
			if (levels[i].level == currLevel) {
				currLevelIndex = i;
				currTexture = levels[i].loadFadeTexture != null ? levels[i].loadFadeTexture : mainMenu.fadeTexture;
				// On a resume with resumeGame on, the task loaded by GetCurrLevelsQuests is kept;
				// endless play has no task.
				if (!resumeGame || !resume) currLevelTask = !endless ? levels[i].levelTask : "";
				if (LevelStatus.buttonController != null) LevelStatus.buttonController.ShowTaskButton(currLevelTask != ""); // If no task to show, hide quest button text.
				// For the last entry, e.g. i = 2 of 3 levels, the game-over scene and the menu
				// fade texture are used.
				nextLevel = i >= levels.Length - 1 ? gameOverLevel : levels[i + 1].level;
				nextTexture = i >= levels.Length - 1 ? mainMenu.fadeTexture : levels[i + 1].loadFadeTexture;

				mandatoryQuests = 0;
				mandatoryCompleted = 0;

				completedQuestsCounter = 0;
				// On a resume with resumeGame, a saved Done quest (state 3) numbered 4 gives 4 and
				// an unfinished one gives 3. Without a resume it is the current quest's number
				// minus 1; otherwise it is resumeQuestNumber minus 1.
				if (resume || currQuestIndex != -1) completedQuestsCounter = resumeGame && resume ? resumeQuestState != 3 ? resumeQuestNumber - 1 : resumeQuestNumber : !resume ? levels[i].quests[currQuestIndex].number - 1 : resumeQuestNumber - 1;
				// A new run begins at level 0 in arcade mode, or in quest mode when not resuming
				// and no quest beyond the first is current; only SaveStates writes the value back.
				newGameCounter = (arcadeMode ? i == 0 : !resume && currQuestIndex <= 0) ? PlayerPrefs.GetInt("newGameCounter") + 1 : PlayerPrefs.GetInt("newGameCounter");

				for (var k = 0; k < levels[i].quests.Length; k++) { // Reset quests.
					// Arcade levels always reset their quests. In quest mode only the resumed
					// quest takes its saved state and number; the others keep what GetLevelsQuests
					// loaded.
					if (arcadeMode) {
						levels[i].quests[k].questState = QuestState.NotActivated;
						levels[i].quests[k].number = 0;
					} else if (resumeGame && resume && k == currQuestIndex) {
						levels[i].quests[k].questState = (QuestState)resumeQuestState;
						levels[i].quests[k].number = resumeQuestNumber;
					}

					if (levels[i].quests[k].isMandatory) { // Get total and already done counts of mandatory quests.
						mandatoryQuests++;
						// A mandatory quest counts as already done only if it is Done and its
						// number is within completedQuestsCounter; e.g. with a counter of 2,
						// quests numbered 1 and 2 count.
						if (levels[i].quests[k].number <= completedQuestsCounter && levels[i].quests[k].questState == QuestState.Done) mandatoryCompleted++;
					}
				}

				// Quest mode takes the resume and quest branches below; arcade mode loads the
				// level-index snapshot only for levels after the first.
				if (i != 0 || !arcadeMode) if (!arcadeMode) { // Get current keys.
					if (resumeGame && resume) {
						GetKeys(player, "resume");
						// Stored states 1 and 2 restart the resumed quest through QuestActivated.
						if (resumeQuestState == 1 || resumeQuestState == 2) StartCoroutine(QuestActivated(currQuestIndex, null));
					} else if (currQuestIndex != -1) {
						// A started quest that is not a resume reloads the snapshot taken when it
						// was activated, e.g. "1-2" for quest 2 of level 1, or the "endless"
						// snapshot.
						GetKeys(player, !endless ? i + "-" + currQuestIndex : "endless");
						if (!endless) StartCoroutine(QuestActivated(currQuestIndex, null));
						else if (endlessModeLevel != "") StartCoroutine(LoadLevelAdditive(endlessModeLevel));
					} else if (levels[i].runFirstQuestOnStart) StartCoroutine(QuestActivated(0, null));
				} else GetKeys(player, i.ToString());
			}
		}

		if (player != null) {
			// Runs after GetKeys, so the player re-equips the restored weapon and shows armour
			// according to the restored hasArmor.
			player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
			if (player.playerHealth.armorObject != null) player.playerHealth.armorObject.SetActive(player.playerHealth.hasArmor);
		}
	}

	public virtual void GetCurrLevelsQuests() {
		// Arcade mode has no resume pointer. In quest mode each value is replaced only when its
		// key exists.
		if (arcadeMode) return;

		if (PlayerPrefs.HasKey("resumeLevelIndex")) resumeLevelIndex = PlayerPrefs.GetInt("resumeLevelIndex");
		if (PlayerPrefs.HasKey("resumeQuestIndex")) resumeQuestIndex = PlayerPrefs.GetInt("resumeQuestIndex");
		if (PlayerPrefs.HasKey("resumeQuestState")) resumeQuestState = PlayerPrefs.GetInt("resumeQuestState");
		if (PlayerPrefs.HasKey("resumeQuestNumber")) resumeQuestNumber = PlayerPrefs.GetInt("resumeQuestNumber");
		if (PlayerPrefs.HasKey("resumeLevelTask")) currLevelTask = PlayerPrefs.GetString("resumeLevelTask");
	}

	public virtual void GetLevelsQuests() {
		for (var i = 0; i < levels.Length; i++) {
			// A level's key holds how many times GetScore finished it, so any non-zero count marks
			// it done.
			levels[i].levelDone = PlayerPrefs.GetInt(levels[i].level) != 0 ? true : false;

			for (var q = 0; q < levels[i].quests.Length; q++) {
				// A quest's scene name is its state key, and that name with "number" appended
				// holds its completion order; missing keys read as 0.
				levels[i].quests[q].questState = (QuestState)PlayerPrefs.GetInt(levels[i].quests[q].level);
				levels[i].quests[q].number = PlayerPrefs.GetInt(levels[i].quests[q].level + "number");
			}
		}
	}

	public virtual void GetKeys(Player player, string i) {
		// Current-level stats are restored only in quest mode; arcade keeps the zeros set by
		// ResetScore.
		if (!arcadeMode) {
			enemiesKilled = PlayerPrefs.GetInt(i + "enemiesKilled");
			enemiesLeftAlive = PlayerPrefs.GetInt(i + "enemiesLeftAlive");
			bossesKilled = PlayerPrefs.GetInt(i + "bossesKilled");
			itemsFound = PlayerPrefs.GetInt(i + "itemsFound");
			playerDeaths = PlayerPrefs.GetInt(i + "playerDeaths");
			levelTime = PlayerPrefs.GetInt(i + "levelTime");
			levelScore = PlayerPrefs.GetInt(i + "levelScore");
			negativeScore = PlayerPrefs.GetInt(i + "negativeScore");
		}

		totalEnemies = PlayerPrefs.GetInt(i + "totalEnemies");
		totalEnemiesKilled = PlayerPrefs.GetInt(i + "totalEnemiesKilled");
		totalEnemiesLeftAlive = PlayerPrefs.GetInt(i + "totalEnemiesLeftAlive");
		totalBossesKilled = PlayerPrefs.GetInt(i + "totalBossesKilled");
		totalItems = PlayerPrefs.GetInt(i + "totalItems");
		totalItemsFound = PlayerPrefs.GetInt(i + "totalItemsFound");
		totalPlayerDeaths = PlayerPrefs.GetInt(i + "totalPlayerDeaths");
		totalGameTime = PlayerPrefs.GetFloat(i + "totalGameTime");
		totalScore = PlayerPrefs.GetInt(i + "totalScore");

		if (player != null) {
			// A stored hitPoints of 0 is read as no snapshot, and the player is left untouched.
			if (PlayerPrefs.GetFloat(i + "hitPoints") != 0) {
				// The sky time is restored only when the state machine asks for it and a time key
				// exists.
				if (LevelStatus.skySystem != null && player.levelStateMachine.setSavedTimeOnStart && PlayerPrefs.HasKey(i + "time")) LevelStatus.skySystem.SetTime(PlayerPrefs.GetFloat(i + "time"));
				
				player.playerHealth.hitPoints = PlayerPrefs.GetFloat(i + "hitPoints");
				player.playerHealth.foodAmount = PlayerPrefs.GetFloat(i + "foodAmount");
				player.playerHealth.hasArmor = PlayerPrefs.GetInt(i + "hasArmor") == 0 ? false : true;
				player.playerHealth.armor = PlayerPrefs.GetFloat(i + "armor");
				player.playerHealth.lives = PlayerPrefs.GetInt(i + "lives");
				
				if (player.fpsAnim != null) player.fpsAnim.run = PlayerPrefs.GetInt(i + "run") == 0 ? false : true;
				if (player.tpsAnim != null) player.tpsAnim.run = PlayerPrefs.GetInt(i + "run") == 0 ? false : true;
				if (player.tpsCam != null) player.tpsCam.startThirdPerson = PlayerPrefs.GetInt(i + "thirdPerson") == 0 ? false : true;
				
				player.currentWeapon = PlayerPrefs.GetInt(i + "currentWeapon");
				
				if (player.weapons.Length != 0) {
					for (var w = 0; w < player.weapons.Length; w++) {
						player.weapons[w].hasWeapon = PlayerPrefs.GetInt(i + "hasWeapon" + w) == 0 ? false : true;
						if (player.weapons[w].weapon != null) {
							player.weapons[w].weapon.clips = PlayerPrefs.GetInt(i + "clips" + w);
							player.weapons[w].weapon.bulletsLeft = PlayerPrefs.GetInt(i + "bulletsLeft" + w);
						}
					}
				}
				
				if (player.inventory.Length != 0) {
					for (var h = 0; h < player.inventory.Length; h++) {
						player.inventory[h].amount = PlayerPrefs.GetInt(i + "invAmount" + h);
						player.inventory[h].points = PlayerPrefs.GetInt(i + "invPoints" + h);
						
						// Owning any amount of a key pickup restores the matching key flag on the
						// player.
						if(player.inventory[h].amount > 0) {
							if (player.inventory[h].inventoryType == PickupType.FirstKey) player.hasFirstKey = true;
							else if (player.inventory[h].inventoryType == PickupType.SecondKey) player.hasSecondKey = true;
							else if (player.inventory[h].inventoryType == PickupType.ThirdKey) player.hasThirdKey = true;
						}
					}
				}
				
				// Position, rotation and environment flags are restored only in quest mode.
				if (!arcadeMode) {
					Vector3 position = player.transform.position;
					position.x = PlayerPrefs.GetFloat(i + "posX");
					position.y = PlayerPrefs.GetFloat(i + "posY");
					position.z = PlayerPrefs.GetFloat(i + "posZ");
					player.transform.position = position;
					Quaternion rotation = player.transform.rotation;
					Vector3 eulerAngles = rotation.eulerAngles;
					eulerAngles.y = PlayerPrefs.GetFloat(i + "rotY");
					rotation.eulerAngles = eulerAngles;
					player.transform.rotation = rotation;
					
					if (LevelStatus.underwaterScript != null) {
						LevelStatus.underwaterScript.waterLevel = PlayerPrefs.GetFloat(i + "waterLevel");
						// The camera counts as below water when the restored water level is under
						// the camera's height.
						LevelStatus.underwaterScript.belowWater = LevelStatus.underwaterScript.waterLevel < LevelStatus.currCamera.position.y;
					}
					
					LevelStatus.isPlayerInsideGroundTrigger = PlayerPrefs.GetInt(i + "insideTrigger") == 0 ? false : true;
					// The navmesh check receives the current camera, or null when the player was
					// saved inside a ground trigger.
					StartCoroutine(player.levelStateMachine.CheckNavmesh(!LevelStatus.isPlayerInsideGroundTrigger ? LevelStatus.currCamera : null));
					
					LevelStatus.aiZone = PlayerPrefs.GetInt(i + "aiZone");
					
					if (LevelStatus.skySystem != null) {
						LevelStatus.skySystem.caves = PlayerPrefs.GetInt(i + "caves") == 0 ? false : true;
						
						if (LevelStatus.skySystem.soundsScript != null) {
							LevelStatus.skySystem.soundsScript.inHouse = PlayerPrefs.GetInt(i + "inHouse") == 0 ? false : true;
							LevelStatus.skySystem.soundsScript.SetInHouseEffect();
						}
					}
				}
			}
		}

		else if (PlayerPrefs.GetFloat(i + "hitPoints") != 0) {
			// No Player on this level: the snapshot is cached in private fields so that SetKeys
			// can copy it to the next prefix.
			savedTime = PlayerPrefs.GetFloat(i + "time");

			hitPoints = PlayerPrefs.GetFloat(i + "hitPoints");
			foodAmount = PlayerPrefs.GetFloat(i + "foodAmount");
			hasArmor = PlayerPrefs.GetInt(i + "hasArmor") == 0 ? false : true;
			armor = PlayerPrefs.GetFloat(i + "armor");
			lives = PlayerPrefs.GetInt(i + "lives");
			run = PlayerPrefs.GetInt(i + "run") == 0 ? false : true;
			thirdPerson = PlayerPrefs.GetInt(i + "thirdPerson") == 0 ? false : true;
			
			currentWeapon = PlayerPrefs.GetInt(i + "currentWeapon");
			
			// Array sizes come from numberOfWeapons and inventoryLength, so ResetScore must set
			// those before this runs.
			hasWeapon = new bool[numberOfWeapons];
			clips = new int[numberOfWeapons];
			bulletsLeft = new int[numberOfWeapons];

			if (numberOfWeapons != 0) {
				for (var w = 0; w < numberOfWeapons; w++) {
					hasWeapon[w] = PlayerPrefs.GetInt(i + "hasWeapon" + w) == 0 ? false : true;
					clips[w] = PlayerPrefs.GetInt(i + "clips" + w);
					bulletsLeft[w] = PlayerPrefs.GetInt(i + "bulletsLeft" + w);
				}
			}

			invAmount = new int[inventoryLength];
			invPoints = new int[inventoryLength];

			if (inventoryLength != 0) {
				for (var h = 0; h < inventoryLength; h++) {
					invAmount[h] = PlayerPrefs.GetInt(i + "invAmount" + h);
					invPoints[h] = PlayerPrefs.GetInt(i + "invPoints" + h);
				}
			}
		}
	}

	public virtual void GetScore(Player player) {
		if (player != null) { // On game complete player may not exist.
			enemiesLeftAlive = enemiesOnLevel - enemiesKilled;
			// Adds the time since level start to any restored time; e.g. a start at 10 s, a finish
			// at 130 s and 50 s restored give 170.
			levelTime += Time.time - timeOnLevelStart;

			totalEnemies += enemiesOnLevel;
			totalEnemiesKilled += enemiesKilled;
			totalEnemiesLeftAlive += enemiesLeftAlive;
			totalBossesKilled += bossesKilled;
			totalItems += itemsOnLevel;
			totalItemsFound += itemsFound;
			totalPlayerDeaths += playerDeaths;
			totalGameTime += levelTime;
			totalScore += levelScore;

			// Clearing the quest index makes SetCurrKeys skip saving until a new quest starts.
			currQuestIndex = -1;

			// Stored so that a later level without a Player can size its cached arrays in
			// ResetScore.
			PlayerPrefs.SetInt("numberOfWeapons", numberOfWeapons);
			PlayerPrefs.SetInt("inventoryLength", inventoryLength);
		}
		for (var i = 0; i < levels.Length; i++) {
			if (levels[i].level == currLevel) {
				for (var n = i + 1; n < levels.Length; n++) { // If level was played again, reset following levels and their quests.
					if (levels[n].levelDone) {
						levels[n].levelDone = false;
						PlayerPrefs.SetInt(levels[n].level, 0);
					}
					for (var q = 0; q < levels[n].quests.Length; q++) {
						levels[n].quests[q].questState = QuestState.NotActivated;
						levels[n].quests[q].number = 0;
						PlayerPrefs.SetInt(levels[n].quests[q].level, 0);
						PlayerPrefs.SetInt(levels[n].quests[q].level + "number", 0);
					}
				}

				levels[i].levelDone = true;
				// The level key is a completion count; e.g. finishing a second time turns 1 into
				// 2.
				PlayerPrefs.SetInt(levels[i].level, PlayerPrefs.GetInt(levels[i].level) + 1);

				if (i == levels.Length - 1) SetKeys(player, "endless"); // For endless mode.
			}

			 else if (levels[i].level == nextLevel) SetKeys(player, i.ToString());
		}

		// Arcade progress is flushed at every level end; quest mode saves through SetCurrKeys
		// instead.
		if (arcadeMode) SaveStates();
	}

	public virtual void SetCurrKeys(bool check) {
		// Nothing is saved in arcade mode, after death or game over, or when no quest is active.
		if (arcadeMode || LevelStatus.player.isDead || LevelStatus.pauseMenu.gameOver || currQuestIndex == -1) return;

		// check is true when called from quest activation. From QuestCompleted it is false, which
		// skips both filters and always saves.
		if (check && currLevelIndex == resumeLevelIndex && currQuestIndex == resumeQuestIndex)
			if (levels[currLevelIndex].quests[currQuestIndex].questState == QuestState.Activated || levels[currLevelIndex].quests[currQuestIndex].questState == QuestState.Completed) return; // Current quest was resumed, keep the saved state.

		// Saves only when the quest moves past the pointer: a number above resumeQuestNumber, or
		// equal when Done and the level is not behind. A saved last-quest-Done pointer on this
		// level also passes. E.g. saved number 2 with an active quest numbered 3 saves.
		if (check) if (!(currLevelIndex >= resumeLevelIndex && levels[currLevelIndex].quests[currQuestIndex].questState == QuestState.Done ? levels[currLevelIndex].quests[currQuestIndex].number >= resumeQuestNumber : levels[currLevelIndex].quests[currQuestIndex].number > resumeQuestNumber) && (currLevelIndex != resumeLevelIndex || resumeQuestNumber != levels[currLevelIndex].quests.Length || resumeQuestState != 3)) {
			return;
		}

		// Endless play leaves the resume pointer alone and saves only the "endless" snapshot.
		if (!endless) {
			resumeLevelIndex = currLevelIndex;
			resumeQuestIndex = currQuestIndex;
			resumeQuestState = (int)levels[currLevelIndex].quests[currQuestIndex].questState;
			resumeQuestNumber = levels[currLevelIndex].quests[currQuestIndex].number;
	
			PlayerPrefs.SetInt("resumeLevelIndex", resumeLevelIndex);
			PlayerPrefs.SetInt("resumeQuestIndex", resumeQuestIndex);
			PlayerPrefs.SetInt("resumeQuestState", resumeQuestState);
			PlayerPrefs.SetInt("resumeQuestNumber", resumeQuestNumber);
			PlayerPrefs.SetString("resumeLevelTask", currLevelTask);
		}

		SetKeys(LevelStatus.player, !endless ? "resume" : "endless");

		// With check false the pending lists are flushed even when resumeGame is off.
		if (resumeGame || !check) SaveStates();
	}

	public virtual void SetKeys(Player player, string i) {
		// For the alternate player only the sky time is stored, so the main snapshot under this
		// prefix is left as it was.
		if (player != null && player == player.levelStateMachine.alternatePlayer) {
			if (LevelStatus.skySystem != null) PlayerPrefs.SetFloat(i + "time", LevelStatus.skySystem.time);
		} else {
			if (currAddLevel != "") PlayerPrefs.SetString(i + "AddLevel", currAddLevel); // Single variable with current level to load on resume.
			else PlayerPrefs.SetString(i + "AddLevel", addLevel);

			if (!arcadeMode) {
				PlayerPrefs.SetInt(i + "enemiesKilled", enemiesKilled);
				PlayerPrefs.SetInt(i + "enemiesLeftAlive", enemiesLeftAlive);
				PlayerPrefs.SetInt(i + "bossesKilled", bossesKilled);
				PlayerPrefs.SetInt(i + "itemsFound", itemsFound);
				PlayerPrefs.SetInt(i + "playerDeaths", playerDeaths);
				PlayerPrefs.SetInt(i + "levelTime", (int)levelTime);
				PlayerPrefs.SetInt(i + "levelScore", levelScore);
				PlayerPrefs.SetInt(i + "negativeScore", negativeScore);
			}
			
			PlayerPrefs.SetInt(i + "totalEnemies", totalEnemies);
			PlayerPrefs.SetInt(i + "totalEnemiesKilled", totalEnemiesKilled);
			PlayerPrefs.SetInt(i + "totalEnemiesLeftAlive", totalEnemiesLeftAlive);
			PlayerPrefs.SetInt(i + "totalBossesKilled", totalBossesKilled);
			PlayerPrefs.SetInt(i + "totalItems", totalItems);
			PlayerPrefs.SetInt(i + "totalItemsFound", totalItemsFound);
			PlayerPrefs.SetInt(i + "totalPlayerDeaths", totalPlayerDeaths);
			PlayerPrefs.SetFloat(i + "totalGameTime", totalGameTime);
			PlayerPrefs.SetInt(i + "totalScore", totalScore);
			
			if (player != null) {
				if (LevelStatus.skySystem != null) PlayerPrefs.SetFloat(i + "time", LevelStatus.skySystem.time);

				PlayerPrefs.SetFloat(i + "hitPoints", player.playerHealth.hitPoints);
				PlayerPrefs.SetFloat(i + "foodAmount", player.playerHealth.foodAmount);
				PlayerPrefs.SetInt(i + "hasArmor", !player.playerHealth.hasArmor ? 0 : 1);
				PlayerPrefs.SetFloat(i + "armor", player.playerHealth.armor);
				PlayerPrefs.SetInt(i + "lives", player.playerHealth.lives);
				
				// When both animators exist, the third-person value is written last and wins.
				if (player.fpsAnim != null) PlayerPrefs.SetInt(i + "run", !player.fpsAnim.run ? 0 : 1);
				if (player.tpsAnim != null) PlayerPrefs.SetInt(i + "run", !player.tpsAnim.run ? 0 : 1);
				if (player.tpsCam != null) PlayerPrefs.SetInt(i + "thirdPerson", !player.tpsCam.startThirdPerson ? 0 : 1);

				PlayerPrefs.SetInt(i + "currentWeapon", player.currentWeapon);

				if (player.weapons.Length != 0) {
					for (var w = 0; w < player.weapons.Length; w++) {
						PlayerPrefs.SetInt(i + "hasWeapon" + w, !player.weapons[w].hasWeapon ? 0 : 1);
						if (player.weapons[w].weapon != null) {
							PlayerPrefs.SetInt(i + "clips" + w, player.weapons[w].weapon.clips);
							// Saves the weapon's GetBulletsLeft result rather than reading the
							// field directly; GetKeys assigns it back to bulletsLeft.
							PlayerPrefs.SetInt(i + "bulletsLeft" + w, player.weapons[w].weapon.GetBulletsLeft());
						}
					}
				}

				if (player.inventory.Length != 0) {
					for (var h = 0; h < player.inventory.Length; h++) {
						PlayerPrefs.SetInt(i + "invAmount" + h, player.inventory[h].amount);
						PlayerPrefs.SetInt(i + "invPoints" + h, player.inventory[h].points);
					}
				}
				
				if (!arcadeMode) {
					PlayerPrefs.SetFloat(i + "posX", player.transform.position.x);
					PlayerPrefs.SetFloat(i + "posY", player.transform.position.y);
					PlayerPrefs.SetFloat(i + "posZ", player.transform.position.z);
					PlayerPrefs.SetFloat(i + "rotY", player.transform.rotation.eulerAngles.y);
					
					if (LevelStatus.underwaterScript != null) PlayerPrefs.SetFloat(i + "waterLevel", LevelStatus.underwaterScript.waterLevel);
					PlayerPrefs.SetInt(i + "insideTrigger", !LevelStatus.isPlayerInsideGroundTrigger ? 0 : 1);
					PlayerPrefs.SetInt(i + "aiZone", LevelStatus.aiZone);
					
					if (LevelStatus.skySystem != null) {
						PlayerPrefs.SetInt(i + "caves", !LevelStatus.skySystem.caves ? 0 : 1);
						if (LevelStatus.skySystem.soundsScript != null) PlayerPrefs.SetInt(i + "inHouse", !LevelStatus.skySystem.soundsScript.inHouse ? 0 : 1);
					}
				}
			}

			 else if (hitPoints != 0) {
				// No Player: the state cached by GetKeys is written, but only if a snapshot was
				// read.
				PlayerPrefs.SetFloat(i + "time", savedTime);

				PlayerPrefs.SetFloat(i + "hitPoints", hitPoints);
				PlayerPrefs.SetFloat(i + "foodAmount", foodAmount);
				PlayerPrefs.SetInt(i + "hasArmor", !hasArmor ? 0 : 1);
				PlayerPrefs.SetFloat(i + "armor", armor);
				PlayerPrefs.SetInt(i + "lives", lives);
				PlayerPrefs.SetInt(i + "run", !run ? 0 : 1);
				PlayerPrefs.SetInt(i + "thirdPerson", !thirdPerson ? 0 : 1);

				PlayerPrefs.SetInt(i + "currentWeapon", currentWeapon);

				if (numberOfWeapons != 0) {
					for (var w = 0; w < numberOfWeapons; w++) {
						PlayerPrefs.SetInt(i + "hasWeapon" + w, !hasWeapon[w] ? 0 : 1);
						PlayerPrefs.SetInt(i + "clips" + w, clips[w]);
						PlayerPrefs.SetInt(i + "bulletsLeft" + w, bulletsLeft[w]);
					}
				}

				if (inventoryLength != 0) {
					for (var h = 0; h < inventoryLength; h++) {
						PlayerPrefs.SetInt(i + "invAmount" + h, invAmount[h]);
						PlayerPrefs.SetInt(i + "invPoints" + h, invPoints[h]);
					}
				}
			}
		}
	}

	public virtual void SaveStates() {
		PlayerPrefs.SetInt("newGameCounter", newGameCounter);
		
		if (counterStates.Count > 0) {
			for (var i = 0; i < counterStates.Count; i++) PlayerPrefs.SetInt(counterStates[i], newGameCounter);
			counterStates.Clear();
		}
		if (saveStates.Count > 0) {
			// Each pending key records progress at save time, as the completed-quest count in
			// quest mode or the level index in arcade mode; e.g. three finished quests store 3.
			for (var i = 0; i < saveStates.Count; i++) PlayerPrefs.SetInt(saveStates[i], !arcadeMode ? completedQuestsCounter : currLevelIndex);
			saveStates.Clear();
		}
	}
	
	public virtual bool IsAnyQuestActive() {
		// Only Activated and Completed count as active; NotActivated and Done do not.
		for (var i = 0; i < levels[currLevelIndex].quests.Length; i++) if (levels[currLevelIndex].quests[i].questState == QuestState.Activated || levels[currLevelIndex].quests[i].questState == QuestState.Completed) return true;
		return false;
	}

	public virtual IEnumerator QuestActivated(int index, GameObject questToActivate) {
		// At time zero on a level that has an additional level, the coroutine waits one frame
		// before going on.
		if(Time.timeSinceLevelLoad == 0 && levels[currLevelIndex].additionalLevel != "") yield return !Application.isLoadingLevel; // Wait one frame.

		// Switching to a different quest first snapshots the state under "levelIndex-questIndex",
		// e.g. "0-3", which ResetScore reloads if the quest is restarted; a first quest that runs
		// on level start is not snapshotted.
		if (currQuestIndex != index) if (!levels[currLevelIndex].runFirstQuestOnStart || index > 0) SetKeys(LevelStatus.player, currLevelIndex + "-" + index); // Dont save on first quest if it will be activated on level start.
		currQuestIndex = index;
		LevelStatus.questToDestroy = questToActivate;
		levels[currLevelIndex].quests[index].questState = QuestState.Activated;
		// The quest is numbered by completion order; e.g. after two completed quests it becomes 3.
		levels[currLevelIndex].quests[index].number = completedQuestsCounter + 1;
		StartCoroutine(LevelStatus.buttonController.SetNewTask(levels[currLevelIndex].quests[index].questTask, true, levels[currLevelIndex].quests[index].showTaskDelay));

		// Must come after the state and number are set, because SetCurrKeys compares them with the
		// resume pointer.
		SetCurrKeys(true);
		// The quest's scene loads additively before its trigger object is enabled.
		if(levels[currLevelIndex].quests[index].level != "") yield return StartCoroutine(LoadQuestAdditive(index));
		if(questToActivate != null) questToActivate.SetActive(true);
	}

	public virtual IEnumerator QuestCompleted() {
		// When the state machine holds a current player, LevelStatus.player is switched back to
		// it, the alternate player is hidden, the music is reset and the camera is restored.
		if (LevelStatus.player.levelStateMachine.currPlayer != null) {
			if (currAddLevel != "" && addLevel != currAddLevel) yield return StartCoroutine(LevelStatus.player.levelStateMachine.LoadAdditionalLevel(currAddLevel));
			currAddLevel = "";
			
			LevelStatus.player = LevelStatus.player.levelStateMachine.currPlayer;
			if (LevelStatus.player.levelStateMachine.alternatePlayer != null) LevelStatus.player.levelStateMachine.alternatePlayer.gameObject.SetActive(false);
			if (LevelStatus.player != null) LevelStatus.player.gameObject.SetActive(true);

			var backMusic = FindObjectOfType(typeof(BackgroundMusic)) as BackgroundMusic;
			if (backMusic != null) backMusic.ResetMusic();
			
			LevelStatus.player.levelStateMachine.ChangeCamera(LevelStatus.player.camTransform);
		}
		
		levelScore += questScore;
		completedQuestsCounter++;

		// 3 is the stored form of Done, the same value that ResetScore and SetCurrKeys test
		// resumeQuestState against.
		PlayerPrefs.SetInt(levels[currLevelIndex].quests[currQuestIndex].level, 3);
		levels[currLevelIndex].quests[currQuestIndex].questState = QuestState.Done;
		PlayerPrefs.SetInt(levels[currLevelIndex].quests[currQuestIndex].level + "number", completedQuestsCounter);
		levels[currLevelIndex].quests[currQuestIndex].number = completedQuestsCounter;

		StartCoroutine(LevelStatus.buttonController.SetNewTask(levels[currLevelIndex].levelTask, false, 0));
		
		// E.g. after a resume with the counter at 2, a quest saved with number 4 from the
		// abandoned run is reset once this completion makes the counter 3.
		for (var i = 0; i < levels[currLevelIndex].quests.Length; i++) // Reset counters for quests from which player was resumed.
			if (PlayerPrefs.GetInt(levels[currLevelIndex].quests[i].level + "number") > completedQuestsCounter) {
				levels[currLevelIndex].quests[i].questState = QuestState.NotActivated;
				levels[currLevelIndex].quests[i].number = 0;
				PlayerPrefs.SetInt(levels[currLevelIndex].quests[i].level, 0);
				PlayerPrefs.SetInt(levels[currLevelIndex].quests[i].level + "number", 0);
			}
		if (pickups.Count > 0) { // Pickups which were destroyed after last save, must be spawned again.
			for (var i = 0; i < pickups.Count; i++) {
				// A pickup key is deleted only if it belongs to this run's newGameCounter and was
				// saved at or beyond the current counter.
				if (PlayerPrefs.HasKey(currLevelIndex + pickups[i]) && PlayerPrefs.GetInt("counter" + currLevelIndex + pickups[i]) == LevelStatus.gameStatus.newGameCounter && PlayerPrefs.GetInt(currLevelIndex + pickups[i]) >= completedQuestsCounter) {
					PlayerPrefs.DeleteKey("counter" + currLevelIndex + pickups[i]);
					PlayerPrefs.DeleteKey(currLevelIndex + pickups[i]);
				}
			}
		}

		// Cleared before the save below; from here on, ResetScore stops taking the resume
		// branches.
		resume = false;

		// Forced save of the finished quest as the new resume point, skipping the filters.
		SetCurrKeys(false);

		LevelStatus.player.levelStateMachine.negativeScore.negativeScoreNeeded = LevelStatus.player.levelStateMachine.negativeScore.currNegativeScoreNeeded;

		if (LevelStatus.questToDestroy != null) Destroy(LevelStatus.questToDestroy);

		if (levels[currLevelIndex].quests[currQuestIndex].isMandatory) mandatoryCompleted++;
		// Completing the level's quests needs at least one mandatory quest; e.g. 3 mandatory with
		// 3 done sets questsCompleted.
		if (mandatoryQuests > 0 && mandatoryCompleted >= mandatoryQuests) {
			LevelStatus.questsCompleted = true;
			currentLevelName = LevelStatus.player.levelStateMachine.levelNameToShow;
		}
	
		StartCoroutine(QuestCompletedMusic());

		// Requires a following quest entry, and that entry's scene name must be non-empty for it
		// to start.
		if (levels[currLevelIndex].quests[currQuestIndex].activateNext && levels[currLevelIndex].quests[currQuestIndex + 1].level != "") StartCoroutine(QuestActivated(currQuestIndex + 1, null)); // Activate next quest.
	}

	public virtual IEnumerator QuestCompletedMusic() {
		var backMusic = FindObjectOfType(typeof(BackgroundMusic)) as BackgroundMusic;
		// Background music pauses for one second before the sound plays, and only when a sound is
		// set.
		if (backMusic != null && questCompletedSound != null) {
			backMusic.pause = true;
			yield return new WaitForSeconds(1);
		}

		if(questCompletedSound != null) LevelStatus.PlayAudioClip(questCompletedSound, 1, 1, LevelStatus.player.transform.position, 1);
		// Once all mandatory quests are done, the info text is skipped and the music is not
		// unpaused here.
		if(!LevelStatus.questsCompleted) {
			if (!endless) LevelStatus.player.InfoText("Quest completed");
			
			if(backMusic != null && questCompletedSound != null) {
				yield return new WaitForSeconds(questCompletedSound.length);
				backMusic.pause = false;
			}
		}
	}

	public virtual void ResetTotalScore() {
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalEnemiesLeftAlive = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		totalScore = 0;
		// Also forgets the current quest, so SetCurrKeys saves nothing until a quest starts.
		currQuestIndex = -1;
	}

	/// <summary>
	/// Only flags the request; OnGUI polls the streaming progress on each GUI call and starts the
	/// fade load when the scene is ready.
	/// </summary>
	public static void LoadLevelWithProgress(string level, Texture2D textureToFade) {
		levelToLoad = level;
		loadTexture = textureToFade;
		isLoading = true;
	}
	
	// Load level as additive with percents and additional level text. At the end of loading percents are set to -1 so progress is not showing.
	public virtual IEnumerator LoadLevelAdditive(string level) {
		// Without a Pro license the level loads in a single call and no progress is shown.
		if (!Application.HasProLicense()) Application.LoadLevelAdditive(level);
		else {
			// loadText is " " + level + " " when addLevel is set, otherwise a single space.
			loadText = addLevel == "" ? " " : " " + level + " ";
			var async = Application.LoadLevelAdditiveAsync(level);
			while (!async.isDone) {
				// Percents from 0 to 100 also make OnGUI draw the loading label each frame until
				// they are set back to -1.
				mainMenu.percents = Mathf.RoundToInt(async.progress * 100);
				if(mainMenu.progressBar != null) {
					mainMenu.progressBarGUI.enabled = true;
					Rect inset = mainMenu.progressBarGUI.pixelInset;
					inset.xMax = mainMenu.originalPixelRect.xMin + async.progress * mainMenu.originalPixelRect.width;
					mainMenu.progressBarGUI.pixelInset = inset;
				}
				yield return null;
			}

			mainMenu.percents = -1;
			loadText = " ";
			if (mainMenu.progressBar != null) mainMenu.progressBarGUI.enabled = false;
		}
	}

	// Load quest level as additive with percents.
	public virtual IEnumerator LoadQuestAdditive(int index) {
		// Follows the same path as LoadLevelAdditive, but loads the quest entry's scene.
		if (!Application.HasProLicense()) Application.LoadLevelAdditive(levels[currLevelIndex].quests[index].level);
		else {
			// The label shows " quest " only when the level also has an additional level.
			loadText = levels[currLevelIndex].additionalLevel == "" ? " " : " quest ";
			var async = Application.LoadLevelAdditiveAsync(levels[currLevelIndex].quests[index].level);
			while (!async.isDone) {
				mainMenu.percents = Mathf.RoundToInt(async.progress * 100);
				if(mainMenu.progressBar != null) {
					mainMenu.progressBarGUI.enabled = true;
					Rect inset = mainMenu.progressBarGUI.pixelInset;
					inset.xMax = mainMenu.originalPixelRect.xMin + async.progress * mainMenu.originalPixelRect.width;
					mainMenu.progressBarGUI.pixelInset = inset;
				}
				yield return null;
			}

			mainMenu.percents = -1;
			loadText = " ";
			if (mainMenu.progressBar != null) mainMenu.progressBarGUI.enabled = false;
		}
	}

	public virtual void ResetGame() {
		// Statics such as guiMult and the scores stay as they are when the object is destroyed.
		Destroy(mainMenu.progressBar);
		Destroy(gameObject);
	}

	public virtual void CalculateGUIMult() {
		// Only the first result is kept, because guiMult is static and outlives this object.
		if (guiMult != 0) return;

		// E.g. a screen 1920 pixels wide over an originalRes.x of 960 gives 2.
		var newMult = Screen.width / mainMenu.originalRes.x;
		guiMult = newMult;
	}

	public virtual void ScaleProgress(float mult) {
		// Each call multiplies the current inset, so it expects the prefab's unscaled values.
		Rect inset = mainMenu.progressBarGUI.pixelInset;
		inset.x *= mult;
		inset.y *= mult;
		inset.width *= mult;
		inset.height *= mult;
		mainMenu.progressBarGUI.pixelInset = inset;
		mainMenu.originalPixelRect = mainMenu.progressBarGUI.pixelInset;
	}

	public virtual void AdShown(bool shown) {
		isAdShown = shown;
		// Game time stops while the ad is shown and runs at normal speed once it closes.
		Time.timeScale = !shown ? 1 : 0;
	}

	public virtual void SetWaterEffects() {
		// Compares the current quality level with minWaterQualityLevel and switches on the
		// player's water script if one exists.
		enableWaterEffects = QualitySettings.GetQualityLevel() >= minWaterQualityLevel;
		if (enableWaterEffects && LevelStatus.player != null && LevelStatus.player.waterScript != null) LevelStatus.player.waterScript.on = true;
	}
}
