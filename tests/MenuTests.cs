/*
 * Drives the host's menus end to end through the engine loop. Register hands the engine a builder
 * for each scene, and Start loads the start scene and steps one frame. Each test then presses GUI
 * labels, sends keys or input buttons, runs engine time, and checks static GameStatus fields,
 * PlayerPrefs, the loaded scene name and which labels were drawn. Tests share GameStatus statics
 * and PlayerPrefs, so a test that flips a global setting such as enableLights or enableEffects
 * sets it back before it ends. Start must come first, because every later press acts on the scene
 * it loads.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 1-7: start and main menu, new game and level list, settings, pause, in-game menu and
// dialogs, game over, score screen; run through the host's scenes, driven by GUI presses and keys.
public class MenuTests : EngineTest
{
	// The host's scenes, setup tuning the start scene's GameStatus before it wakes; each level adds a
	// pause-screen behaviour switched by EnableWhenPaused.
	internal static void Register(System.Action<GameStatus> setup = null)
	{
		// FindObjectOfType picks the GameStatus that Scenes.StartMenu has just built; with a null
		// setup nothing is looked up.
		Engine.RegisterScene("StartMenu", () => { Scenes.StartMenu(); setup?.Invoke(Object.FindObjectOfType<GameStatus>()); });
		for (int i = 0; i < Scenes.levels.Length; i++)
		{
			// Copies the loop index so each lambda keeps its own level number; capturing i itself
			// would leave every builder reading its final value, Scenes.levels.Length.
			int n = i;
			Engine.RegisterScene(Scenes.levels[n], () =>
			{
				Scenes.Level(n);
				var shown = new GameObject("PauseHint").AddComponent<rotateThis>();
				// The hint object starts disabled and is handed to EnableWhenPaused as its target;
				// the escape test checks that pausing enables it and resuming disables it again.
				shown.enabled = false;
				shown.gameObject.AddComponent<EnableWhenPaused>().target = shown;
			});
		}
		Scenes.RegisterAll();
	}

	/// <summary>
	/// One step after LoadLevel lets the start scene build and draw a frame, so its labels exist
	/// when a test first calls Shown.
	/// </summary>
	internal static void Start(System.Action<GameStatus> setup = null) { Register(setup); Application.LoadLevel("StartMenu"); Engine.Step(); }
	/// <summary>
	/// Three frames cover the load of Level01 after the press; the level-name test needs exact
	/// timing, so it steps until the load instead.
	/// </summary>
	internal static void NewGame() { Press("New Game"); Engine.Run(3); }
	/// <summary>
	/// Looked up on each use, so it always returns the PauseMenu of the scene loaded at that
	/// moment.
	/// </summary>
	static PauseMenu Menu => Object.FindObjectOfType<PauseMenu>();

	// Job 1
	[Fact]
	public void StartReadsSavedSettingsAndShowsMainMenu()
	{
		// Saved values are written before Start so that the start scene reads them on load; the
		// int 0 under radar must come back as showRadar false.
		PlayerPrefs.SetFloat("listenerVolume", 0.3f);
		PlayerPrefs.SetInt("radar", 0);
		Start();
		Assert.Equal(0.3f, GameStatus.listenerVolume);
		Assert.False(GameStatus.showRadar);
		Assert.True(Shown("New Game") && Shown("Options") && Shown("Credits"));
		// Load Game only appears once a level is stored as done, as the next test shows; Continue
		// and Main Menu belong to the in-level pause page.
		Assert.False(Shown("Load Game") || Shown("Continue") || Shown("Main Menu"));
		Assert.Empty(Engine.exceptions);
	}

	// Job 2
	[Fact]
	public void NewGameLoadsFirstLevelAndResetsScore()
	{
		// Stale scores are set first, so the zero sum below proves New Game cleared both of them.
		GameStatus.totalScore = 77;
		GameStatus.levelScore = 5;
		Start();
		NewGame();
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.Equal("Level01", GameStatus.currLevel);
		Assert.Equal(0, GameStatus.currLevelIndex);
		Assert.Equal(0, GameStatus.totalScore + GameStatus.levelScore);
		Assert.Equal("Reach the exit", GameStatus.currLevelTask);
		Assert.False(GameStatus.fade);
		// Exactly one GameStatus may exist once the level has loaded.
		Assert.Single(Object.FindObjectsOfType<GameStatus>());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LoadGameListsTheLevelAfterADoneOneAndLoadsIt()
	{
		// Marks Level01 done, so the list offers Level 2, the one after it, and not Level 1.
		PlayerPrefs.SetInt("Level01", 1);
		Start();
		Press("Load Game");
		Assert.True(Shown("Level 2") && Shown("Load"));
		Assert.False(Shown("Level 1"));
		Press("Load");
		Engine.Run(3);
		Assert.Equal("Level02", Application.loadedLevelName);
		Assert.Equal(1, GameStatus.currLevelIndex);
		// After Level02 the next scene is GameOver, as the score-screen test also shows.
		Assert.Equal("GameOver", GameStatus.nextLevel);
	}

	// Job 3
	[Fact]
	public void SettingsApplyAtOnceSaveOnSaveBackAndAreReadAtNextStart()
	{
		Start();
		Press("Options");
		// Slider 0 on the options page is the listener volume here; two frames let the GUI apply
		// it before AudioListener.volume is read.
		GUI.SetValue(0, 0.4f);
		Engine.Step(2);
		Assert.Equal(0.4f, AudioListener.volume, 3);
		Press("Game");
		Press("Show Radar");
		// The toggle takes effect at once, before any save.
		Assert.False(GameStatus.showRadar);
		Press("Save/Back");
		Assert.True(Shown("New Game"));
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("listenerVolume"), 3);
		Assert.Equal(0, PlayerPrefs.GetInt("radar"));

		// Quitting, resetting the engine and restoring statics stand for a fresh run, so only
		// PlayerPrefs carry the settings into the second Start.
		Application.Quit();
		Engine.Reset();
		RestoreStatics();
		Start();
		Assert.Equal(0.4f, GameStatus.listenerVolume, 3);
		Assert.False(GameStatus.showRadar);
	}

	[Fact]
	public void LeavingOptionsWithCancelKeepsTheChangeButSavesNothing()
	{
		Start();
		Press("Options");
		Press("Graphics");
		Press("Enable lights and shadows");
		// Cancel is an input button, not a label: it leaves options and the toggled value stays
		// live, but nothing is written to PlayerPrefs.
		Button("Cancel");
		Assert.True(GameStatus.enableLights);
		Assert.True(Shown("New Game"));
		Assert.False(PlayerPrefs.HasKey("enableLights"));
		// Resets the global flag so later tests start with lights off.
		GameStatus.enableLights = false;
	}

	[Fact]
	public void ChosenResolutionIsTheSizeFullscreenModeTakes()
	{
		// Two resolutions are installed before the menu lists them as width x height buttons.
		Screen.resolutions = new[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 960 } };
		Start();
		Press("Options");
		Press("Graphics");
		Press("1280x960");
		Press("Switch to fullscreen mode");
		Assert.True(Screen.fullScreen);
		Assert.Equal(1280, Screen.width);
		Assert.Equal(960, Screen.height);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SavingCameraEffectsInALevelSwitchesThePauseEffectCamera()
	{
		// Names rotateThis as the pause filter effect, so the component added to the level camera
		// below is the one the menu switches.
		Start(gs => gs.mainMenu.pauseFilterEffect = "rotateThis");
		NewGame();
		var effect = LevelStatus.currCamera.gameObject.AddComponent<rotateThis>();
		Key("escape");
		Press("Options");
		Press("Graphics");
		Press("Enable camera effects");
		// Until Save/Back, the camera-effects change is not applied to the effect.
		Assert.False(effect.enabled);
		Press("Save/Back");
		Assert.True(effect.enabled);
		Assert.True(Shown("Continue"));
		Assert.Empty(Engine.exceptions);
		// Resets the global flag for later tests.
		GameStatus.enableEffects = false;
	}

	// Job 4
	[Fact]
	public void EscapePausesTimeAudioAndHudAndContinueResumes()
	{
		Start();
		NewGame();
		// Both are fetched before pausing so that the same components can be checked through pause
		// and resume.
		var cross = GameObject.Find("Crosshair").GetComponent<GUITexture>();
		var hint = GameObject.Find("PauseHint").GetComponent<rotateThis>();
		Key("escape");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(cross.enabled);
		Assert.True(hint.enabled);
		Assert.True(Shown("Paused") && Shown("Continue") && Shown("Restart Level") && Shown("Main Menu"));
		Press("Continue");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(cross.enabled);
		Assert.False(hint.enabled);
		Assert.False(Shown("Paused"));
	}

	[Fact]
	public void CancelResumesFromThePausePageButOnlyBacksOutOfOptions()
	{
		Start();
		NewGame();
		Key("escape");
		Press("Options");
		// The first Cancel only backs out of options, with time still stopped; the second one
		// resumes from the pause page.
		Button("Cancel");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("Continue"));
		Button("Cancel");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RestartReloadsTheLevelAndMainMenuReturnsToTheStart()
	{
		Start();
		NewGame();
		// Kept to prove the reload: after Restart it compares equal to null, as a destroyed Unity
		// object does.
		var first = Object.FindObjectOfType<LevelStatus>();
		Key("escape");
		Press("Restart Level");
		Engine.Run(3);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.True(first == null);
		// Restart also brings the time scale back to 1, even though it was pressed while paused.
		Assert.Equal(1f, Time.timeScale);
		Key("escape");
		Press("Main Menu");
		Engine.Run(3);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Single(Object.FindObjectsOfType<GameStatus>());
		Assert.True(Shown("New Game"));
		Assert.False(AudioListener.pause);
	}

	// Job 5
	public class Answer : MonoBehaviour { public int got; public void Recruit() { got++; } }

	[Fact]
	public void DialogOkReachesItsFunctionAndCancelDoesNot()
	{
		Start();
		NewGame();
		var target = new GameObject("Recruiter").AddComponent<Answer>();
		// The dialog names a method, Recruit, and the object it is sent to; Ok should reach
		// Answer.Recruit, which counts the calls in got.
		Menu.Dialog("Recruit a Friend", new[] { "Hire him for 100?" }, "Recruit", target.gameObject);
		Engine.Step(2);
		Assert.True(Shown("Recruit a Friend") && Shown("Hire him for 100?") && Shown("Ok") && Shown("Cancel"));
		// While the dialog shows, the rest of the menu GUI is hidden.
		Assert.True(Menu.hideGUI);
		Press("Cancel");
		Assert.Equal(0, target.got);
		Assert.False(Menu.showDialog || Menu.hideGUI);
		Menu.Dialog("Recruit a Friend", new[] { "Hire him for 100?" }, "Recruit", target.gameObject);
		Engine.Step(2);
		Press("Ok");
		Assert.Equal(1, target.got);
		Assert.False(Shown("Hire him for 100?"));
	}

	[Fact]
	public void TaskButtonShowsTheTaskAndEscapeWaitsUntilTheDialogCloses()
	{
		Start();
		NewGame();
		// ShowTask is an input button that opens the current task as a dialog.
		Button("ShowTask");
		Assert.True(Shown("Reach the exit"));
		Key("escape");
		// Escape does not pause while the dialog is open.
		Assert.Equal(1f, Time.timeScale);
		// The Action button closes the task dialog.
		Button("Action");
		Assert.False(Menu.showDialog);
		Assert.False(Shown("Reach the exit"));
	}

	[Fact]
	public void InGameMenuButtonOpensTheMenuAndItsPauseButtonPauses()
	{
		// A 1x1 texture named pauseIcon lets the test press the in-game menu's pause button by
		// that name.
		Start(gs => gs.ingameMenu.pauseMenu = new Texture2D(1, 1) { name = "pauseIcon" });
		NewGame();
		var button = new GameObject("MenuButton").AddComponent<GUIButton>();
		button.text = "Menu";
		button.target = Menu.gameObject;
		// One frame lets the new GUIButton, aimed at the PauseMenu's object, draw before it is
		// pressed.
		Engine.Step();
		Press("Menu");
		Assert.True(Menu.ingameMenu);
		Assert.True(Shown("Player controls:") && Shown("Go to pause menu:"));
		Press("pauseIcon");
		Assert.False(Menu.ingameMenu);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void LevelNameShowsAfterASecondForFiveSecondsAndAnAdditionalLevelRenamesIt()
	{
		Start();
		Press("New Game");
		while (Application.loadedLevelName != "Level01") Engine.Step();
		// Counted from the load: at 0.5 s the name is not shown, at 2.5 s it is, and at 7.5 s it
		// is gone, which fits a one-second delay and five seconds on screen.
		Engine.Run(0.5f);
		Assert.False(Shown("Level 1"));
		Engine.Run(2f);
		Assert.True(Shown("Level 1"));
		Engine.Run(5f);
		Assert.False(Shown("Level 1"));
		// An AdditionalLevelStatus built later shows its own name after the same kind of delay;
		// 1.5 s covers it.
		Engine.Build(() => new GameObject("Docks").AddComponent<AdditionalLevelStatus>().levelNameToShow = "The Docks");
		Engine.Run(1.5f);
		Assert.True(Shown("The Docks"));
	}

	// Job 6
	static void Kill(Player player) => player.SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.zero, DamageType.Bullet, false));

	[Fact]
	public void LastLifeLostPausesIntoGameOverMenuWithNoAd()
	{
		Start();
		NewGame();
		var player = Object.FindObjectOfType<Player>();
		// With one life left, this death ends the game.
		player.playerHealth.lives = 1;
		Kill(player);
		// One second after the death the game-over menu is not up yet; by sixteen seconds it is.
		Engine.Run(1);
		Assert.False(Menu.gameOver);
		Engine.Run(15);
		Assert.True(Menu.gameOver);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("Game Over") && Shown("Restart Level") && Shown("Main Menu"));
		Assert.False(Shown("Continue"));
		Assert.True(GUI.drawn.All(r => r.enabled));
		// Cancel does not resume from game over, unlike from the pause page.
		Button("Cancel");
		Assert.Equal(0f, Time.timeScale);
		Press("Main Menu");
		Engine.Run(8); // the death slowed time to a quarter, so the fade out takes longer
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GameOverToMainMenuOffersNoRestart()
	{
		// With this setting the game-over menu drops Restart Level.
		Start(gs => gs.mainMenu.whenGameOver = WhenGameOver.GoToMainMenu);
		NewGame();
		var player = Object.FindObjectOfType<Player>();
		player.playerHealth.lives = 1;
		Kill(player);
		Engine.Run(16);
		Assert.True(Shown("Game Over") && Shown("Main Menu"));
		Assert.False(Shown("Restart Level"));
	}

	[Fact]
	public void GameOverSceneShowsANewRecordAndAKeyStoresItAndReturnsToTheMenu()
	{
		// The stored record of 100 is below the score of 150, so the scene reports a new high
		// score.
		PlayerPrefs.SetInt("rec", 100);
		Start();
		GameStatus.totalScore = 150;
		Application.LoadLevel("GameOver");
		Engine.Step(2);
		Assert.True(Shown("Your New High Score: 150") && Shown("Your Previous High Score: 100"));
		// The first space comes too early and is ignored; a second later another space stores 150
		// and leads back to the start scene.
		Key("space");
		Assert.Equal("GameOver", Application.loadedLevelName);
		Engine.Run(1);
		Key("space");
		Assert.Equal(150, PlayerPrefs.GetInt("rec"));
		Engine.Run(3);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.True(Shown("New Game"));
	}

	[Fact]
	public void GameOverSceneKeepsAHigherRecord()
	{
		PlayerPrefs.SetInt("rec", 300);
		Start();
		GameStatus.totalScore = 150;
		Application.LoadLevel("GameOver");
		Engine.Run(1.5f);
		Assert.True(Shown("Your Score: 150") && Shown("Your High Score: 300"));
		// With the higher record stored, the key leaves it at 300.
		Key("space");
		Assert.Equal(300, PlayerPrefs.GetInt("rec"));
	}

	// Job 7
	static void Finish(int score)
	{
		// Sets the level score, then puts the player at (0,0,5), the level's exit, and runs five
		// seconds for the Score scene to load.
		GameStatus.levelScore = score;
		var player = Object.FindObjectOfType<Player>();
		player.transform.position = new Vector3(0, 0, 5);
		Engine.Run(5);
	}

	[Fact]
	public void ScoreScreenShowsLevelAndTotalsAndGoesOnToTheNextLevel()
	{
		Start();
		NewGame();
		Finish(120);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.True(Shown("Level 1") && Shown("Level Score: 120") && Shown("Total Score: 120") && Shown("Player Deaths: 0"));
		Key("space");
		Engine.Run(3);
		Assert.Equal("Level02", Application.loadedLevelName);
		Finish(30);
		Assert.True(Shown("Level 2") && Shown("Level Score: 30") && Shown("Total Score: 150"));
		// Finishing Level02 stores it as done in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("Level02"));
		Key("space");
		Engine.Run(3);
		Assert.Equal("GameOver", Application.loadedLevelName);
		// The two level scores, 120 + 30, show as a new high score.
		Assert.True(Shown("Your New High Score: 150"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ScoreScreenIgnoresKeysUntilItsFadeHasEnded()
	{
		Start();
		NewGame();
		Finish(10);
		// Reloading Score restarts its fade, so a space pressed straight away is ignored and the
		// scene stays.
		Application.LoadLevel("Score");
		Key("space");
		Engine.Run(3);
		Assert.Equal("Score", Application.loadedLevelName);
	}
}
