/*
 * Runs the game's main menu, pause menu and in-game overlays with Unity's immediate-mode GUI.
 * Update reads buttons and keys into flags, and OnGUI draws the page chosen by currentPage each
 * frame, acting on clicks and on those flags. PauseGame and UnPauseGame switch between play and
 * menu by setting Time.timeScale, pausing the audio listener, locking the cursor and hiding the
 * HUD scripts; IsGamePaused reads that time scale back. The same component shows message dialogs
 * and a command menu for recruited friends through Dialog or ShowCommandMenu, ShowDialog and
 * CloseDialog, with Skip blocking input for one frame around each switch. Options pages edit
 * static GameStatus settings that SaveSettings writes to PlayerPrefs, and Awake must run first
 * because it collects the scene objects every other method uses.
 */
using ChartboostSDK;
using System.Collections;
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Pause Menu")]
public partial class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// When true the component acts as the main menu: Awake pauses at once, IsGamePaused always
    /// returns true, and Cancel never leaves the menu.
    /// </summary>
    public bool isMainMenu = false;
    /// <summary>
    /// Set only through HideGUI; while true the HUD-hiding scripts are told to hide, and Update
    /// closes an open dialog as soon as this turns false.
    /// </summary>
    [HideInInspector]
    public bool hideGUI = false;
    /// <summary>
    /// Flipped by InGameMenu; the quick-control panel is drawn only while this is true, the game is
    /// running and hideGUI is false.
    /// </summary>
    [HideInInspector]
    public bool ingameMenu = false;
    /// <summary>
    /// Set by Dialog and ShowCommandMenu and cleared by CloseDialog; while true, Update ignores
    /// pause and menu input so only the dialog reacts.
    /// </summary>
    [HideInInspector]
    public bool showDialog = false;
    /// <summary>
    /// Only read here, as one more condition that makes Update ignore menu input.
    /// </summary>
    [HideInInspector]
    public bool showShop = false;
    /// <summary>
    /// Set after "Move to ..." is chosen; the next left click in Update is raycast onto the navmesh
    /// as the recruits' destination.
    /// </summary>
    [HideInInspector]
    public bool showDestination = false;
    /// <summary>
    /// Once set, Continue and Cancel no longer leave the pause menu, and GameOver returns early;
    /// the level-loading buttons also set it before leaving the scene.
    /// </summary>
    [HideInInspector]
    public bool gameOver = false;
    /// <summary>
    /// Widths of the four HUD bars, read in Start from their pixel insets and multiplied by the
    /// scale factor whenever Qualities changes resolution.
    /// </summary>
    [HideInInspector]
    public float healthGUIWidth = 0;
    [HideInInspector]
    public float oxigenGUIWidth = 0;
    [HideInInspector]
    public float foodGUIWidth = 0;
    [HideInInspector]
    public float armorGUIWidth = 0;

    /// <summary>
    /// Page drawn by OnGUI while paused; PauseGame sets Main, UnPauseGame sets None, and None is
    /// also the state in which Update reads gameplay hotkeys.
    /// </summary>
    private Pages currentPage = Pages.None;
    private GameStatus gameStatus = null;
    private LevelStatus levelStateMachine = null;
    private AudioSource au = null;
	/// <summary>
	/// Replaced in Awake by the device's current value, so SaveSettings can restore it when headset
	/// mode is switched off.
	/// </summary>
	private int sleepTimeout = 30; 
    /// <summary>
    /// Time scale to restore on unpause; PauseGame only stores values above zero, so a second pause
    /// while already paused keeps the earlier value.
    /// </summary>
    private float savedTimeScale = 1; 
    /// <summary>
    /// Index into toolbarStrings; ShowToolbar's switch maps 0 to 3 to audio, graphics, game and
    /// device pages in that same order.
    /// </summary>
    private int toolbarInt = 0;
    private string[] toolbarStrings = new string[] { "Audio", "Graphics", "Game", "System" };  
    /// <summary>
    /// Shared by every page's main scroll view and moved by the touch drag and inertia in Scroll.
    /// </summary>
    private Vector2 scrollPosition; 
    /// <summary>
    /// Separate scroll position for the resolution list nested inside the graphics page.
    /// </summary>
    private Vector2 scrollPosition2;
    /// <summary>
    /// Collected once in Awake, so HideGUI only reaches objects that existed when the scene
    /// started.
    /// </summary>
    private HideGuiWhenPaused[] hideScripts = null; 
    /// <summary>
    /// Recomputed by CheckPlayer on each pause and gates both save buttons.
    /// </summary>
    private bool playerOK = false;
    /// <summary>
    /// True for a single frame after a dialog opens or closes, so the same click or key that
    /// changed the dialog is not read a second time.
    /// </summary>
    private bool skip = false;
    /// <summary>
    /// Computed while ShowMainPage draws, so Update's Action shortcut uses the value from the last
    /// drawn frame.
    /// </summary>
    private bool loadLevels = false;
    /// <summary>
    /// Keyboard shortcuts captured in Update and read by the matching OnGUI buttons as if they had
    /// been clicked.
    /// </summary>
    private bool newGame = false;
    private bool currGame = false;
    private bool endlessGame = false;
    private bool wasLocked = false;
	/// <summary>
	/// True for five seconds from ShowLevelName, while the level name label is drawn.
	/// </summary>
	private bool levelName = false;

    /// <summary>
    /// Action press captured in Update while a message dialog is open; ShowButtons treats it as the
    /// Ok button.
    /// </summary>
    private bool dialog = false;
    /// <summary>
    /// Title, lines, callback name and receiver of the current dialog; with a receiver, Ok sends
    /// dialogFunction to it as a message.
    /// </summary>
    private string dialogTitle;
    private string[] dialogText;
    private string dialogFunction;
    private GameObject dialogScript;
    /// <summary>
    /// -2 marks a plain message dialog, -1 the command menu for all recruits, and 0 or more the
    /// index of one recruit.
    /// </summary>
    private int recruitNumber = -2; 
    
    /// <summary>
    /// Seconds of the release inertia decay; Lerp brings the speed to zero over this time.
    /// </summary>
    float inertiaDuration = 0.75f;
    /// <summary>
    /// Units per second set at touch release and applied while no finger is down; zero means no
    /// inertia.
    /// </summary>
    float scrollVelocity = 0;          
    float timeTouchPhaseEnded = 0;     
    Vector3 delta = Vector3.zero; 
    Vector3 prevpos = Vector3.zero;
    /// <summary>
    /// Counts Moved frames of the current touch; more than 8 marks the touch as a scroll drag.
    /// </summary>
    int framesTouched = 0;
    /// <summary>
    /// While true, sliders drawn here keep their old values, so dragging across a slider scrolls
    /// the page instead of moving it.
    /// </summary>
    bool scroll = false;
    /// <summary>
    /// Value saved before a slider is drawn and written back while a scroll drag is active.
    /// </summary>
    float scrollFloat = 0;
	
	public virtual void Awake()  
	{   
        // Sets the time scale back to running at scene start so IsGamePaused, which tests for
        // zero, reads correctly before PauseGame is called.
        Time.timeScale = 1;
		// Kept so SaveSettings can restore the device's own sleep timeout after headset mode ends.
		sleepTimeout = Screen.sleepTimeout;
        // Records the starting mode; UnPauseGame reapplies the saved resolution in fullscreen when
        // this flag is set.
        if (Screen.fullScreen) 
            GameStatus.fullscreenMode = true;
        // Baseline resolution; Qualities divides a newly chosen width by this width to get the GUI
        // scale factor.
        GameStatus.savedRes.width = Screen.width;
        GameStatus.savedRes.height = Screen.height;
        // These references are looked up by type; gameStatus is used later without null checks, so
        // the scene needs a GameStatus.
        gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
        hideScripts = FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[];
        levelStateMachine = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
        // The main menu starts paused so the menu page shows at once and IsGamePaused holds.
        if (isMainMenu)
            PauseGame();
        else
        {
            // Gameplay scenes begin with the cursor locked for camera control.
            Screen.lockCursor = true;
            if (GameStatus.headsetMode)
            {
                // -1 is Unity's never-sleep value, so the screen stays on while a headset is in
                // use.
                Screen.sleepTimeout = -1;
                HideGUI(false);
            }
        }
    }

	public virtual void Start() 
	{
        // The pause music is set up only when the scene has a LevelStatus and this object has an
        // AudioSource.
        if (levelStateMachine != null)
        {
            au = GetComponent<AudioSource>();
            if (au != null)
            {
                au.clip = levelStateMachine.levelPauseMusic;
                // Lets the pause music keep playing while PauseGame sets AudioListener.pause.
                au.ignoreListenerPause = true;
                au.loop = true;
                // Playback is started by PauseGame rather than on scene load.
                au.playOnAwake = false;
            }
        }
        // Captures the HUD bar widths so a later resolution change can scale them.
        if (LevelStatus.player != null)
        {
            if (LevelStatus.player.playerGUI.healthGUI != null)
                healthGUIWidth = LevelStatus.player.playerGUI.healthGUI.pixelInset.width;
            if (LevelStatus.player.playerGUI.oxigenGUI != null)
                oxigenGUIWidth = LevelStatus.player.playerGUI.oxigenGUI.pixelInset.width;
            if (LevelStatus.player.playerGUI.foodGUI != null)
                foodGUIWidth = LevelStatus.player.playerGUI.foodGUI.pixelInset.width;
            if (LevelStatus.player.playerGUI.armorGUI != null)
                armorGUIWidth = LevelStatus.player.playerGUI.armorGUI.pixelInset.width;
        }
        // Arcade games show the level name once the intro ends.
        if (gameStatus.arcadeMode)
            StartCoroutine(ShowLevelName());
	}

	public virtual void Update () 
	{
        // The else pairs with the inner condition: a dialog closes when the HUD is shown again
        // elsewhere or Cancel is pressed; otherwise message dialogs record Action, except in the
        // skip frame.
        if (showDialog)
            if (!hideGUI || Input.GetButtonDown("Cancel"))
                CloseDialog();
            else if (!skip && recruitNumber == -2)
                dialog = Input.GetButtonDown("Action");
        // Touch scrolling only runs while a menu is up.
        if (IsGamePaused())
            Scroll();
        // No menu or hotkey input during loading, fades, the intro, dialogs or the shop.
        if (GameStatus.isLoading || GameStatus.fade || LevelStatus.introIsPlaying || showDialog || showShop) 
            return;
        // The later else-if pairs with this outer test, so gameplay hotkeys run only when the game
        // is not paused and no page is open.
        if (IsGamePaused())
            if (currentPage == Pages.Main)
            {
                // GetButtonDown is true only on the frame of the press; LaserSight works as New
                // Game and Jump as Endless War when ShowMainPage reads these flags.
                newGame = Input.GetButtonDown("LaserSight");
                endlessGame = Input.GetButtonDown("Jump");
                // Action opens the load page only if the load button was available on the last
                // drawn frame.
                if (loadLevels && Input.GetButtonDown("Action"))
                    currentPage = Pages.LoadLevels;
                else if (Input.GetButtonDown("Cancel") && !isMainMenu && !gameOver)
                    UnPauseGame();
            }
            else
            {
                // On the load page Action triggers any "Load current" row in ShowHorizontal.
                if (currentPage == Pages.LoadLevels)
                    currGame = Input.GetButtonDown("Action");
                // Cancel leaves any sub-page for Main, bypassing the Save/Back button, so option
                // changes are not written to PlayerPrefs.
                if (Input.GetButtonDown("Cancel"))
                    currentPage = Pages.Main;
            }
        else if (currentPage == Pages.None)
        {
            // skip keeps the frame that closed a dialog from also opening the pause menu.
            if (!skip && Input.GetKeyDown("escape"))
                PauseGame();
            int i = 0;
            // In destination mode a left click picks a point; otherwise the recruit hotkeys are
            // read.
            if (showDestination)
            {
                if (!skip && Input.GetMouseButtonDown(0))
                {
                    RaycastHit hit = new RaycastHit();
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // Only hits within 100 units on the recruit navmesh layers count, so clicks
                    // elsewhere keep destination mode on.
                    if (Physics.Raycast(ray, out hit, 100, LevelStatus.player.playerSpeech.commands.navmeshMask))
                    {
                        // For all recruits each one receives the hit point plus its formation
                        // offset turned into the player's facing; a player facing +Z with offset
                        // (2,0,0) sends hit + (2,0,0). A single recruit gets the exact point.
                        for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                            if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                                if (recruitNumber == -1 || i == recruitNumber)
                                    LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandMove", recruitNumber != -1 ? hit.point : hit.point + LevelStatus.player.transform.TransformDirection(LevelStatus.player.recruitFriend.recruitedFriends[i].offsetFromPlayer), SendMessageOptions.DontRequireReceiver);

                        // Plays the voice line and clears destination mode one frame later.
                        StartCoroutine(LevelStatus.player.playerSpeech.SayCommandWhere ());
                        StartCoroutine(ShowDestination());
                    }
                }
            }
            else if (LevelStatus.player != null && LevelStatus.player.recruitFriend != null && LevelStatus.player.recruitFriend.recruitedFriends.Count > 0)
            {
                // F12 addresses all recruits when there is more than one; F1 upward address
                // recruits by index, so index 0 uses "f1".
                if (LevelStatus.player.recruitFriend.recruitedFriends.Count > 1 && Input.GetKeyDown("f12"))
                    ShowCommandMenu(-1);
                for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                    if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                        if (Input.GetKeyDown("f" + (i + 1)))
                            ShowCommandMenu(i);
            }
        }
	}

    public virtual void OnGUI () 
    {
        // Disables every control while an ad impression from the Chartboost SDK is visible.
        GUI.enabled = !Chartboost.isImpressionVisible();
        if (gameStatus.mainMenu.guiSkin != null)
            GUI.skin = gameStatus.mainMenu.guiSkin;
        GUI.color = gameStatus.mainMenu.guiColor;
        // Scales all GUI drawing by guiMult, so rects below divide screen sizes by it; at guiMult
        // 2 a 1920-pixel screen is 960 units wide.
        GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3(GameStatus.guiMult, GameStatus.guiMult, 1));
        // During loading and fades only the legal label is drawn.
        if (!GameStatus.isLoading && !GameStatus.fade)
        {
            if (isMainMenu)
            {
                // On tablets the main menu shows the game title in a band starting at 1% and
                // spanning 15% of the height.
                if (GameStatus.isTablet)
                    GUI.Label(new Rect(0, Screen.height / GameStatus.guiMult * 0.01f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.15f), gameStatus.mainMenu.gameTitle, gameStatus.mainMenu.titlesGuiStyle);
            }
            else if (IsGamePaused())
            {
                // The plain background texture covers the screen only when no pause camera effect
                // is available or effects are off.
                if (gameStatus.mainMenu.alternateBackground != null)
                    if (LevelStatus.pauseEffect == null || !GameStatus.enableEffects)
                    {
                        GUIStyle alternateBackground = new GUIStyle();
                        alternateBackground.normal.background = gameStatus.mainMenu.alternateBackground;
                        GUI.Label(new Rect(0, 0, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult), string.Empty, alternateBackground);
                    }
                // Tablets show a large "Paused" or "Game Over" heading over the menu.
                if (GameStatus.isTablet)
                    GUI.Label(new Rect(0, Screen.height / GameStatus.guiMult * 0.01f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.15f), !gameOver ? "Paused" : "Game Over", gameStatus.mainMenu.titlesGuiStyle);
            }
            else
            {
                // In-game panels need a live, visible player and no game over.
                if (!gameOver && LevelStatus.player != null && !LevelStatus.player.hidePlayer)
                {
                    if (ingameMenu && !hideGUI)
                        ShowInGameMenu();
                    if (showDialog)
                        ShowDialog(recruitNumber);
                    if (!hideGUI && LevelStatus.player.recruitFriend != null && LevelStatus.player.recruitFriend.recruitedFriends.Count > 0)
                        ShowRecruits();
                }
                // The level name sits in the bottom 10% of the screen.
                if (levelName)
                    GUI.Label(new Rect(0, Screen.height / GameStatus.guiMult * 0.9f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.1f), GameStatus.currentLevelName, gameStatus.mainMenu.textGuiStyle);
            }
            // Each page method draws its own area through BeginPage and EndPage.
            if (IsGamePaused())
                switch (currentPage)
                {
                    case Pages.Main:
                        // The quit icon appears at the top right only on the desktop main menu in
                        // fullscreen, sized from the skin style at quitButtonStyleIndex.
                        if (isMainMenu && !GameStatus.isTablet && !IsBrowser() && Screen.fullScreen && GUI.Button(new Rect(Screen.width / GameStatus.guiMult - (GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth + 10 / GameStatus.guiMult), 10 / GameStatus.guiMult, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedHeight), string.Empty, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex]))
                            Application.Quit();
                        ShowMainPage();
                        break;
                    case Pages.LoadLevels:
                        ShowLevels();
                        break;
                    case Pages.Options:
                        ShowToolbar();
                        break;
                    case Pages.Credits:
                        ShowCredits();
                        break;
                }
        }
        // Drawn every frame, even during loading.
        ShowLegal();
    }

    public virtual void Scroll()
    {
        //Make sure there is exactly one finger touching the screen
        if (Input.touchCount == 1)
        {
            // Only a single finger scrolls; the page offset follows the pointer position from
            // frame to frame.
            Touch finger = Input.touches[0];
            if (finger.phase == TouchPhase.Began)
            {
                // A new touch resets the previous position, any running inertia and the drag frame
                // count.
                prevpos = Input.mousePosition;   //Store touch position in prevpos
                scrollVelocity = 0;
                framesTouched = 0;
            }
            else if (finger.phase == TouchPhase.Canceled)
            {
                framesTouched = 0;
            }
            else if (finger.phase == TouchPhase.Moved)
            {
                // Dragging adds the frame's vertical movement to the scroll offset and is kept as
                // the last delta for release.
                delta = Input.mousePosition - prevpos;
                prevpos = Input.mousePosition;         //store position to proceed with script
                scrollPosition.y += delta.y;
                framesTouched++;
            }
            else if (finger.phase == TouchPhase.Ended)   //Apply inertia when touch release
            {
                // Release speed is twenty times the last frame's movement; a 5-unit final delta
                // gives 100 units per second.
                scrollVelocity = delta.y * 20;
                timeTouchPhaseEnded = Time.time;
            }
            // A touch counts as a scroll drag after more than 8 moved frames.
            scroll = framesTouched > 8;
        }
        else
        {
            if (scrollVelocity != 0)
            {
                // Fraction of inertiaDuration elapsed; Lerp clamps it at 1, so the speed falls
                // linearly from the release speed to zero.
                float timeSinceTouchPhaseEnded = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
                float verticalCoefficient = Mathf.Lerp(scrollVelocity, 0f, timeSinceTouchPhaseEnded);
                scrollPosition.y += verticalCoefficient * Time.deltaTime;
                // The fraction is compared with 0.75, so inertia stops when the fraction reaches
                // 0.75, that is 0.5625 seconds after release with the default duration.
                if (timeSinceTouchPhaseEnded >= inertiaDuration)
                    scrollVelocity = 0;
            }
        }
    }

    public virtual void ShowMainPage()
	{
        // The main page is three quarters of the configured menu width.
        BeginPage(gameStatus.mainMenu.menuWidth * 0.75f, gameStatus.mainMenu.menuHeight);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        if (!gameOver)
            if ((isMainMenu && newGame) || GUILayout.Button(!isMainMenu ? "Continue" : "New Game"))
            {
                UnPauseGame();
                if (isMainMenu)
                    GameStatus.LoadLevelWithProgress(gameStatus.levels[0].level, gameStatus.levels[0].loadFadeTexture);
        }
        // Arcade games get Restart Level while playing, and after game over only when the
        // game-over setting asks for the restart menu.
        if (!isMainMenu && gameStatus.arcadeMode)
            if (!gameOver || gameStatus.mainMenu.whenGameOver == WhenGameOver.RestartLevelMenu)
                if (GUILayout.Button("Restart Level"))
                {
                    UnPauseGame();
                    // Set before loading so Continue and Cancel stay off for the frames until the
                    // scene changes.
                    gameOver = true;
                    GameStatus.LoadLevelWithProgress(Application.loadedLevelName, GameStatus.currTexture);
                }
        // Story mode unlocks loading once the first quest has been activated or done; arcade mode
        // needs more than one level with the first finished.
        loadLevels = !gameStatus.arcadeMode ? gameStatus.levels[0].quests[0].questState != QuestState.NotActivated || gameStatus.levels[0].quests[0].questDone : gameStatus.levels.Length > 1 && gameStatus.levels[0].levelDone;
        if (loadLevels && GUILayout.Button("Load Game"))
            currentPage = Pages.LoadLevels;
        // Save needs CheckPlayer to have passed on pause; outside endless mode it calls
        // SetCurrKeys(true).
        if (playerOK && !gameStatus.endless && GUILayout.Button("Save Game"))
        {
            UnPauseGame();
            gameStatus.SetCurrKeys(!gameStatus.endless);
            if(LevelStatus.player != null)
                LevelStatus.player.InfoText("Game Saved");
        }
        // Endless War is offered outside arcade mode once a previous record exists.
        if (!gameStatus.arcadeMode && gameStatus.previousRecord != 0)
            if (endlessGame || GUILayout.Button("Endless War"))
            {
                UnPauseGame();
                // Before switching, in-game story progress is saved if the player is in a savable
                // state.
                if (!isMainMenu && PlayerOK() && (gameStatus.resumeGame || gameStatus.endless))
                    gameStatus.SetCurrKeys(!gameStatus.endless);
                gameOver = true;
                gameStatus.resume = false;
                gameStatus.endless = true;
                // Endless play uses the last quest of the last level; with three levels whose last
                // has four quests, the quest index becomes 3 and levels[2] loads.
                GameStatus.currQuestIndex = gameStatus.levels[gameStatus.levels.Length - 1].quests.Length - 1;
                GameStatus.LoadLevelWithProgress(gameStatus.levels[gameStatus.levels.Length - 1].level, gameStatus.levels[gameStatus.levels.Length - 1].loadFadeTexture);
        }
        // In endless mode the save button passes false to SetCurrKeys.
        if(playerOK && gameStatus.endless && GUILayout.Button("Save Endless"))
        {
            UnPauseGame();
            gameStatus.SetCurrKeys(!gameStatus.endless);
            if (LevelStatus.player != null)
                LevelStatus.player.InfoText("Game Saved");
        }
        if (!isMainMenu && GUILayout.Button("Main Menu"))
        {
            UnPauseGame();
            // Progress is saved before ResetGame clears the game state and the main menu scene
            // fades in.
            if (PlayerOK() && (gameStatus.resumeGame || gameStatus.endless))
                gameStatus.SetCurrKeys(!gameStatus.endless);
            gameOver = true;
            gameStatus.ResetGame();
            // Fades with the texture when one is set, otherwise with the fade colour.
            if (gameStatus.mainMenu.fadeTexture != null)
                LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime);
            else
                LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
        }
        if (GUILayout.Button("Options"))
            currentPage = Pages.Options;
        if (isMainMenu && GUILayout.Button("Credits"))
            currentPage = Pages.Credits;
		// On tablets the quit button sits in the menu list instead of the corner icon.
		if (isMainMenu && GameStatus.isTablet && !IsBrowser() && GUILayout.Button("Quit"))
            Application.Quit();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        EndPage();
	}

    public virtual void ShowRecruits()
    {
        // The recruit bar runs along the bottom edge, one button high.
        GUILayout.BeginArea(new Rect(0, Screen.height / GameStatus.guiMult - gameStatus.shopGuiStyles.buttonHeight, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult), string.Empty, gameStatus.shopGuiStyles.buttonGuiStyle);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The All button appears only with more than one recruit and opens the command menu with
        // index -1.
        if (LevelStatus.player.recruitFriend.recruitedFriends.Count > 1 && GUILayout.Button("All", gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth), GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight)))
            ShowCommandMenu(-1);
        for (int i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
            if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
            {
                // Half a button of spacing separates recruit buttons when there are several.
                if (LevelStatus.player.recruitFriend.recruitedFriends.Count > 1)
                    GUILayout.Space(gameStatus.shopGuiStyles.buttonWidth * .5f);
                // Uses the deactivated avatar when the recruit's object is inactive and such an
                // avatar is set; otherwise the normal avatar.
                Texture avatar = LevelStatus.player.recruitFriend.recruitedFriends[i].deactivatedAvatar != null && !LevelStatus.player.recruitFriend.recruitedFriends[i].gameObject.activeSelf ? LevelStatus.player.recruitFriend.recruitedFriends[i].deactivatedAvatar : LevelStatus.player.recruitFriend.recruitedFriends[i].avatar;
                if (GUILayout.Button(avatar, gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth), GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight)))
                    ShowCommandMenu(i);
            }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    public virtual void ShowCommandMenu(int i)
    {
        // Frees the cursor and hides the HUD so the command menu can be clicked.
        Screen.lockCursor = false;
        HideGUI(true);
        recruitNumber = i;
        showDialog = true;
        // With no receiver ShowButtons shows a single Cancel button.
        dialogScript = null;
        // Index -1 reads "To all recruits"; indexes 0 to 5 read "To one" to "To six", and index 6
        // reads "To 6".
        dialogTitle = i == -1 ? "To all recruits" : (i == 0 ? "To one" : (i == 1 ? "To two" : (i == 2 ? "To three" : (i == 3 ? "To four" : (i == 4 ? "To five" : (i == 5 ? "To six" : "To " + i))))));
        // Keeps the click or key that opened the menu from being taken as a dialog action.
        StartCoroutine(Skip());
    }

	public virtual void InGameMenu()
	{
		ingameMenu = !ingameMenu;
	}

    public virtual void ShowInGameMenu()
    {
        // Centred horizontally, 5% below the top, with the size from the in-game menu settings.
        GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - gameStatus.ingameMenu.ingameWidth * 0.5f, Screen.height / GameStatus.guiMult * 0.05f, gameStatus.ingameMenu.ingameWidth, gameStatus.ingameMenu.ingameHeight), string.Empty, gameStatus.ingameMenu.backGuiStyle);
        GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
        GUILayout.Label("Player controls:");
        GUILayout.BeginHorizontal();
        // Each toggle shows a button for its current state, and the click switches to the other
        // state; the else pairs with the inner test.
        if (LevelStatus.player.tpsCam != null)
            if (LevelStatus.player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.tpsView), gameStatus.ingameMenu.buttonsGuiStyle))
                LevelStatus.player.tpsCam.startThirdPerson = false;
			else if (!LevelStatus.player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.fpsView), gameStatus.ingameMenu.buttonsGuiStyle))
                LevelStatus.player.tpsCam.startThirdPerson = true;
        // Aiming state lives in a static flag on TPSCamera when a third-person camera exists,
        // otherwise on FPSCamera.
        if ((LevelStatus.player.tpsCam != null ? !TPSCamera.downSight : !FPSCamera.downSight) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.outOfSight), gameStatus.ingameMenu.buttonsGuiStyle))
               if (LevelStatus.player.tpsCam != null)
                    TPSCamera.downSight = true;
                else 
                    FPSCamera.downsight = true;
            else if ((LevelStatus.player.tpsCam != null ? TPSCamera.downSight : FPSCamera.downSight) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.inSight), gameStatus.ingameMenu.buttonsGuiStyle))
                if (LevelStatus.player.tpsCam != null)
                    TPSCamera.downSight = false;
                else 
                    FPSCamera.downsight = false;
        // Both stance buttons call Crouch on the animator that exists, third-person first.
        if ((LevelStatus.player.tpsAnim != null ? !LevelStatus.player.tpsAnim.crouch : !LevelStatus.player.fpsAnim.crouch) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.standing), gameStatus.ingameMenu.buttonsGuiStyle))
                if (LevelStatus.player.tpsAnim != null)
                    LevelStatus.player.tpsAnim.Crouch();
                else 
                    LevelStatus.player.fpsAnim.Crouch();
            else if ((LevelStatus.player.tpsAnim != null ? LevelStatus.player.tpsAnim.crouch : LevelStatus.player.fpsAnim.crouch) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.crouched), gameStatus.ingameMenu.buttonsGuiStyle))
                if (LevelStatus.player.tpsAnim != null)
                    LevelStatus.player.tpsAnim.Crouch ();
                else 
                    LevelStatus.player.fpsAnim.Crouch ();
        GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.Label("Weapon controls:");
		GUILayout.BeginHorizontal();
		// Fire mode buttons step Auto to Single, Single to Burst and Burst to Auto, each only if
		// the weapon allows the next mode; the else-if chain moves one step per click.
		if (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null)
		{
			if (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useSingleFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode == BurstMode.Auto && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.autoFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
                LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode = BurstMode.Single;
            else if (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useBurstFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode == BurstMode.Single && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.singleFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
                LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode = BurstMode.Burst;
            else if (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useAutoFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode == BurstMode.Burst && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.burstFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
                LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode = BurstMode.Auto;
            // Either button calls PrimarySecondary on every weapon switcher of the player.
            if (!LevelStatus.player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.secondaryMode), gameStatus.ingameMenu.buttonsGuiStyle))
            {
                foreach (SwitchWeapons weapons in LevelStatus.player.switchWeapons)
                    weapons.PrimarySecondary();
            }
            else if (LevelStatus.player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.primaryMode), gameStatus.ingameMenu.buttonsGuiStyle))
            {
                foreach (SwitchWeapons weapons in LevelStatus.player.switchWeapons)
                    weapons.PrimarySecondary();
            }
		}
        if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.previousWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
            LevelStatus.player.playerWeapons.PreviousWeapon();
        if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.nextWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
            LevelStatus.player.playerWeapons.NextWeapon();
        // Drop appears only when the player actually holds the current weapon.
        if (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].hasWeapon && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.dropWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
            LevelStatus.player.Drop(LevelStatus.player.currentWeapon, true);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
        GUILayout.Label("Go to pause menu:");
        GUILayout.FlexibleSpace();
        // Closes the quick panel before pausing so it does not reappear when play resumes.
        if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.pauseMenu), gameStatus.ingameMenu.buttonsGuiStyle))
        {
            ingameMenu = false;
			PauseGame ();
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    public virtual void PauseGame()
    {
        // Zero is never stored, so repeated pauses keep the earlier speed.
        if (Time.timeScale > 0)
            savedTimeScale = Time.timeScale;
        // Refreshes playerOK before the main page draws its save buttons.
        CheckPlayer();
        currentPage = Pages.Main;
        Screen.lockCursor = false;       
        if (!isMainMenu)
        {
            // Only gameplay scenes hide the HUD, notify EnableWhenPaused objects and stop time.
            HideGUI(true);
            foreach (EnableWhenPaused e in FindObjectsOfType(typeof(EnableWhenPaused)))
                e.DidPause(true);
			// A dead player's pause goes to game over at once, without the delay.
			if (LevelStatus.player != null && LevelStatus.player.isDead)            
                StartCoroutine(GameOver(false)); 
            // A zero time scale is what IsGamePaused tests.
            Time.timeScale = 0;
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
            // Stops game audio; the pause music still plays because Start set it to ignore the
            // listener pause.
            AudioListener.pause = true;
        }   
        if (au != null)
        {
            // Resets pitch to 1 before starting the pause music.
            au.pitch = 1;
            au.Play();
        }
    }
    
    public virtual void UnPauseGame()
	{
        // Restores the stored fullscreen resolution in case the window changed while the menu was
        // up.
        if (GameStatus.fullscreenMode)
            Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
        currentPage = Pages.None;
        Screen.lockCursor = true;        
        if (!isMainMenu)
        {
            // The HUD returns only after the intro and only if the player is absent or alive.
            if (!LevelStatus.introIsPlaying)
                if (LevelStatus.player == null || !LevelStatus.player.isDead)
                    HideGUI(false);
			// Restores the speed captured in PauseGame.
			Time.timeScale = savedTimeScale;
            foreach (EnableWhenPaused e in FindObjectsOfType(typeof(EnableWhenPaused)))
                e.DidPause(false);
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
        }
        if (au != null)
            au.Pause();
        // Also runs in the main menu, where the listener was never paused.
        AudioListener.pause = false;
    }

    /// <summary>
    /// Stores each setting under its own PlayerPrefs key, with booleans as 1 or 0.
    /// </summary>
    public virtual void SaveSettings()
    {
        PlayerPrefs.SetFloat("listenerVolume", GameStatus.listenerVolume);
        PlayerPrefs.SetFloat("musicVolume", GameStatus.musicVolume);
        PlayerPrefs.SetInt("enableLights", GameStatus.enableLights ? 1 : 0);        
        PlayerPrefs.SetInt("enableEffects", GameStatus.enableEffects ? 1 : 0);
        // Reapplies the current camera so the effect setting takes hold.
        if (GameStatus.enableEffects)
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
        gameStatus.SetWaterEffects();
        // Radar options are stored only when the radar menu is enabled.
        if (gameStatus.showRadarMenu)
        {
            PlayerPrefs.SetInt("radar", GameStatus.showRadar ? 1 : 0);
            PlayerPrefs.SetInt("realMode", GameStatus.realMode ? 1 : 0);
        }
        PlayerPrefs.SetInt("autoAiming", gameStatus.autoAim.autoAiming ? 1 : 0);
        PlayerPrefs.SetInt("relativeToPlayer", gameStatus.autoAim.relativeToPlayer ? 1 : 0);
        PlayerPrefs.SetInt("fightCamera", GameStatus.fightCamera ? 1 : 0);
        PlayerPrefs.SetInt("swipe", GameStatus.swipe ? 1 : 0);
        PlayerPrefs.SetFloat("mouseSensitivityX", GameStatus.mouseSensitivityX);
        PlayerPrefs.SetFloat("mouseSensitivityY", GameStatus.mouseSensitivityY);
        // Gyro and headset options are stored only on devices that report a gyroscope.
        if (GameStatus.gyroSupported)
        {
            PlayerPrefs.SetInt("headsetMode", GameStatus.headsetMode ? 1 : 0);
	        PlayerPrefs.SetInt("useGyro", GameStatus.useGyro ? 1 : 0);
            PlayerPrefs.SetInt("fullVR", GameStatus.fullVR ? 1 : 0);
            PlayerPrefs.SetInt("fingerRotation", GameStatus.fingerRotation ? 1 : 0);
            PlayerPrefs.SetFloat("gyroSensitivity", GameStatus.gyroSensitivity);
            PlayerPrefs.SetFloat("gyroSmoothing", GameStatus.gyroSmoothing);
            // Headset mode keeps the screen on; otherwise the timeout captured in Awake returns.
            Screen.sleepTimeout = GameStatus.headsetMode ? -1 : sleepTimeout;
            if (LevelStatus.player != null && LevelStatus.player.tpsAnim != null)
                LevelStatus.player.tpsAnim.AttachGyro(GameStatus.useGyro || GameStatus.headsetMode);
        }
    }
	
	/// <summary>
	/// Opens the GUILayout area and the scroll view that EndPage closes, so every page must call
	/// them as a pair.
	/// </summary>
	public virtual void BeginPage(float width, float height)
    {
        string title = string.Empty;
        // Only with the window background style does the page name go into the area's title;
        // otherwise a Box heading is drawn below.
        if (gameStatus.mainMenu.backGuiStyle == "window")
            if (currentPage == Pages.Main)
                if (GameStatus.isTablet)
                    title = !isMainMenu ? (!gameOver ? "Pause Menu" : "Game Over Menu") : "Main Menu";
                else
                    title = !isMainMenu ? (!gameOver ? "Pause" : "Game Over") : gameStatus.mainMenu.gameTitle;
            else if (currentPage == Pages.LoadLevels)
                title = "Load Game";
            else if (currentPage == Pages.Options)
                title = "Options";
            else if (currentPage == Pages.Credits)
                title = "Credits";
            else if (showDialog)
                title = dialogTitle;
        // Tablets centre the panel in both directions.
        if (GameStatus.isTablet)
            GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f,
                Screen.height / (2 * GameStatus.guiMult) - height * 0.5f, width, height), title, gameStatus.mainMenu.backGuiStyle);
        else
        {
            // Example: a 500-unit screen, a 480-unit page and 20 units of top padding give no room
            // (500 is not over 520), so the panel is pinned at y = 20.
            bool noHeightConflicts = Screen.height / GameStatus.guiMult > height + GUI.skin.window.padding.top * 2;
            // Height is cut only if the page plus top padding would not fit; in that example 500
            // >= 500, so it stays 480.
            if (!(Screen.height / GameStatus.guiMult >= height + GUI.skin.window.padding.top))
                height = Screen.height / GameStatus.guiMult - GUI.skin.window.padding.top;
            GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f, !noHeightConflicts ? GUI.skin.window.padding.top :
                Screen.height / (2 * GameStatus.guiMult) - height * 0.5f, width, height), title, gameStatus.mainMenu.backGuiStyle);
        }
        // Without window chrome the heading is a Box; with it, space is left under the title bar.
        if (gameStatus.mainMenu.backGuiStyle != "window")
        {
            if (currentPage == Pages.LoadLevels)
                GUILayout.Box("Select level to load:");
            else if (currentPage == Pages.Credits)
                GUILayout.Box("Credits:");
            else if (showDialog)
                GUILayout.Box(dialogTitle);
        }
        else
            GUILayout.Space(GUI.skin.window.padding.top);
        // Options and LoadLevels open their own scroll view after their fixed headers, so
        // EndPage's single EndScrollView still matches.
        if (currentPage != Pages.Options && currentPage != Pages.LoadLevels)
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
    }

    public virtual void ShowBackButton()
    {
        // Only the options page writes settings, via Save/Back; other pages just return to Main.
        if (currentPage == Pages.Options)
        {
            if (GUILayout.Button("Save/Back"))
            {
                SaveSettings();
                currentPage = Pages.Main;
            }
        }
        else if (GUILayout.Button("Back"))
            currentPage = Pages.Main;
    }

    public virtual void ShowButtons()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // With a receiver the dialog offers Ok, which sends dialogFunction before closing, and
        // Cancel, which only closes.
        if (dialogScript != null)
        {
            if (dialog || GUILayout.Button("Ok"))
            {
                dialogScript.SendMessage(dialogFunction, SendMessageOptions.DontRequireReceiver);
                CloseDialog();
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Cancel"))
                CloseDialog();
        }
        else if (dialog || GUILayout.Button(recruitNumber > -2 ? "Cancel" : "Ok"))
            CloseDialog();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    public virtual void EndPage()
    {
        // Closes the scroll view opened by BeginPage or by the options and load pages.
        GUILayout.EndScrollView();
        // The main page has no footer button; sub-pages get Back and dialogs get their buttons.
        if (!gameOver && showDialog)
            ShowButtons();
        else if (currentPage != Pages.Main)
            ShowBackButton();
        GUILayout.EndArea();
    }
    
    public virtual void ShowLevels()
	{
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
        // lastLevel is the level after the last finished one, skipping the final level; with
        // finished flags T, T, F, F it becomes 2.
        int i, lastLevel = 0, lastQuest = 0;        
        for (i = 0; i < gameStatus.levels.Length - 1; i++)
            if (gameStatus.levels[i].levelDone)
                lastLevel = i + 1;
        // In story mode lastQuest is the highest quest number in that level whose PlayerPrefs
        // value under the quest's scene name is 3.
        if (!gameStatus.arcadeMode)
        {
            for (int j = 0; j < gameStatus.levels[lastLevel].quests.Length; j++)
                if (PlayerPrefs.GetInt(gameStatus.levels[lastLevel].quests[j].level) == 3)
                    if (gameStatus.levels[lastLevel].quests[j].number > lastQuest)
                        lastQuest = gameStatus.levels[lastLevel].quests[j].number;
            // A "Load current" row for the saved resume point appears when it lies at or past
            // lastLevel and its quest number fits the level's quest count.
            if (gameStatus.resumeLevelIndex >= lastLevel && gameStatus.resumeQuestIndex != -1)
                if (gameStatus.resumeQuestNumber == lastQuest && lastQuest < gameStatus.levels[lastLevel].quests.Length ||
                    gameStatus.resumeQuestNumber > lastQuest && gameStatus.resumeQuestNumber <= gameStatus.levels[lastLevel].quests.Length)
                    ShowHorizontal(gameStatus.resumeLevelIndex, gameStatus.resumeQuestIndex, true, "Load current");
        }
        else if (lastLevel > 1 && !gameStatus.levels[lastLevel].levelDone)
            ShowHorizontal(lastLevel, -1, false, "Load current");
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        for (i = 0; i < gameStatus.levels.Length; i++)
        {
            // Quests are listed by number 1 to n: a done quest at position n-1 is shown directly;
            // otherwise the quest with that number is shown if its stored value is 3.
            if (!gameStatus.arcadeMode)
                for (int j = 1; j <= gameStatus.levels[i].quests.Length; j++)
                    if (gameStatus.levels[i].quests[j - 1].questDone)
                        ShowHorizontal(i, j - 1, false, "Load");
                    else
                        for (int k = 0; k < gameStatus.levels[i].quests.Length; k++)
                            if (gameStatus.levels[i].quests[k].number == j)
                                if (PlayerPrefs.GetInt(gameStatus.levels[i].quests[k].level) == 3)
                                    ShowHorizontal(i, k, false, "Load");
            // Each finished level unlocks the next one from its start, shown with quest -1.
            if (gameStatus.levels[i].levelDone && i < gameStatus.levels.Length - 1)
                ShowHorizontal(i + 1, -1, false, "Load");
        }
        EndPage();
	}

    public virtual void ShowHorizontal(int level, int quest, bool resume, string text)
    {
        GUILayout.BeginHorizontal("box");
        // A negative quest shows the level's thumbnail and description, falling back to its scene
        // name.
        if (quest < 0)
        {
            if (gameStatus.levels[level].levelThumbnail != null)
                GUILayout.Label(gameStatus.levels[level].levelThumbnail, GUILayout.ExpandWidth(false));
            if (gameStatus.levels[level].levelDescription != string.Empty)
                GUILayout.Label(gameStatus.levels[level].levelDescription);
            else
                GUILayout.Label(gameStatus.levels[level].level);
        }
        else
        {
            if (gameStatus.levels[level].quests[quest].questThumbnail != null)
                GUILayout.Label(gameStatus.levels[level].quests[quest].questThumbnail, GUILayout.ExpandWidth(false));
            if (gameStatus.levels[level].quests[quest].questDescription != string.Empty)
                GUILayout.Label(gameStatus.levels[level].quests[quest].questDescription);
            else
                GUILayout.Label(gameStatus.levels[level].quests[quest].level);
        }
        // && binds before ||, so the Action shortcut only fires "Load current" rows, and the
        // button is not drawn on that frame.
        if (currGame && text == "Load current" || GUILayout.Button(text, GUILayout.ExpandWidth(false)))
        {
            UnPauseGame();
            if (!gameStatus.arcadeMode)
            {
                // Story loads first save any in-game progress, leave endless mode and set the
                // quest to resume, with -1 meaning the level start.
                if(!isMainMenu)
                    if (gameStatus.resumeGame || gameStatus.endless)
                        gameStatus.SetCurrKeys(!gameStatus.endless); 
                gameStatus.endless = false;
                gameStatus.resume = resume;
                GameStatus.currQuestIndex = quest;
            }
            gameOver = true;
            GameStatus.LoadLevelWithProgress(gameStatus.levels[level].level, gameStatus.levels[level].loadFadeTexture);
        }
        GUILayout.EndHorizontal();
    }

	public virtual void ShowToolbar() 
	{
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
		// The toolbar stays above the scroll view, so tabs remain visible while the settings
		// scroll.
		toolbarInt = GUILayout.Toolbar (toolbarInt, toolbarStrings); 
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        switch (toolbarInt)
		{
            case 0:
				VolumeControl ();
				break;
			case 1:
				Qualities ();
				break;
            case 2:
                GameSettings();
                break;
            case 3:
                ShowDevice();
                break;
		}
        EndPage();
	}

    public virtual void ShowCredits()
    {
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
        for (int i = 0; i < gameStatus.mainMenu.credits.Length; i++)
            GUILayout.Label(gameStatus.mainMenu.credits[i]);
        // The link button appears only when button text is configured.
        if (gameStatus.mainMenu.creditsButtonText != string.Empty && GUILayout.Button(gameStatus.mainMenu.creditsButtonText))
            Application.OpenURL(gameStatus.mainMenu.creditsUrl);
        EndPage();
    }
		
	public virtual void VolumeControl() 
	{
		GUILayout.Label("Main volume: " + GameStatus.listenerVolume.ToString("f1"));
        // Holds the old value so a scroll drag can undo any slider change in the same frame.
        scrollFloat = GameStatus.listenerVolume;
        GameStatus.listenerVolume = GUILayout.HorizontalSlider(!scroll ? GameStatus.listenerVolume : scrollFloat, 0f, 1f);
        if (scroll)
            GameStatus.listenerVolume = scrollFloat;
		// The main volume applies to the listener at once; the music volume is only stored.
		AudioListener.volume = GameStatus.listenerVolume;
        GUILayout.Label("Music volume: " + GameStatus.musicVolume.ToString("f1"));
        scrollFloat = GameStatus.musicVolume;
        GameStatus.musicVolume = GUILayout.HorizontalSlider(!scroll ? GameStatus.musicVolume : scrollFloat, 0f, 1f);
        if (scroll)
            GameStatus.musicVolume = scrollFloat;
	}

	public virtual void Qualities()
    {		
        Resolution[] resolutions = Screen.resolutions;
        // The resolution list appears only with more than one choice, or in the editor.
        if (resolutions.Length > 1 || Application.isEditor)
        {
            if(!Screen.fullScreen)
		        GUILayout.Label("Select fullscreen resolution:");
            else
                GUILayout.Label("Select resolution:");
            // Width 0 lets the layout stretch the list; its height is a quarter of the menu
            // height.
            scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2, GUILayout.Width(0), GUILayout.Height(gameStatus.mainMenu.menuHeight * 0.25f));
            foreach(Resolution resolution in resolutions)
                if (GUILayout.Button(resolution.width + "x" + resolution.height))
                {
                    // Browsers and fullscreen sessions switch in fullscreen; a window keeps
                    // windowed mode.
                    if (Screen.fullScreen || IsBrowser())
                    {
                        Screen.SetResolution(resolution.width, resolution.height, true);
                        GameStatus.fullscreenMode = true;
                    }
                    else
                    {
                        Screen.SetResolution(resolution.width, resolution.height, false);
                        GameStatus.fullscreenMode = false;
                    }
                    // Scale factor is new width over saved width; going from 1280 to 1920 gives
                    // 1.5, applied to guiMult, GUI scaling, sticks, radar, HUD bars and progress.
                    float x = (float)resolution.width;
                    float newX = (float)GameStatus.savedRes.width;
                    float scaleFactor = x / newX;
                    GameStatus.guiMult *= scaleFactor;
                    GUIScaling s = (GUIScaling)FindObjectOfType(typeof(GUIScaling));
                    if (s != null)
                    {
                        s.ScaleGUI(scaleFactor);
                        s.ScaleSticks();
                    }
                    if (LevelStatus.radar != null)
                        LevelStatus.radar.ScaleRadar();
                    if (LevelStatus.player != null)
                    {
                        healthGUIWidth *= scaleFactor;
                        oxigenGUIWidth *= scaleFactor;
                        foodGUIWidth *= scaleFactor;
                        armorGUIWidth *= scaleFactor;
                        // Reruns the player's Start after the bar widths are scaled.
                        LevelStatus.player.Start();
                    }
                    gameStatus.ScaleProgress(scaleFactor);
                    // The chosen resolution becomes the new baseline, so the next change scales
                    // from it.
                    GameStatus.savedRes = resolution;
                }
            GUILayout.EndScrollView();
            // The flag may stay set while the screen itself is windowed, so both are checked.
            if (Screen.fullScreen || GameStatus.fullscreenMode)
            {
                GUILayout.Label("Fullscreen mode: " + GameStatus.savedRes.width + "x" + GameStatus.savedRes.height);
                if (GUILayout.Button("Exit fullscreen mode"))
                {
                    GameStatus.fullscreenMode = false;
                    if (Screen.fullScreen)
                        Screen.fullScreen = false;
                }
            }
            else
            {
                GUILayout.Label("Window mode: " + Screen.width + "x" + Screen.height);
                if (!IsBrowser() && GUILayout.Button("Switch to fullscreen mode"))
                {
                    GameStatus.fullscreenMode = true;
                    Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
                }
            }
        }
        QualityControl();
	}

	public virtual void QualityControl()
	{
        // Only changes the static flags; SaveSettings stores and applies them.
        GameStatus.enableLights = GUILayout.Toggle(GameStatus.enableLights, "Enable lights and shadows");
        GameStatus.enableEffects = GUILayout.Toggle(GameStatus.enableEffects, "Enable camera effects");
		string[] names = QualitySettings.names;
		// Finds the name of the active quality level for the label.
		for(int i = 0; i < names.Length; i++)
			if (i == QualitySettings.GetQualityLevel())
				GUILayout.Label("Quality: " + names[i]);
        GUILayout.BeginHorizontal();
		// Each click moves the quality setting one level down or up.
		if (GUILayout.Button("Decrease"))
			QualitySettings.DecreaseLevel();
		if (GUILayout.Button("Increase"))
			QualitySettings.IncreaseLevel();
        GUILayout.EndHorizontal();
	}

    public virtual void GameSettings()
    {
        gameStatus.autoAim.autoAiming = GUILayout.Toggle(gameStatus.autoAim.autoAiming, "Autoaiming");
        // The relative option is offered only with autoaim on and the fight camera off.
        if (gameStatus.autoAim.autoAiming && !GameStatus.fightCamera)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
            GUILayout.BeginVertical();
            gameStatus.autoAim.relativeToPlayer = GUILayout.Toggle(gameStatus.autoAim.relativeToPlayer, "Autoaiming relative to Player");
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }
        if (gameStatus.showRadarMenu)
        {
            GameStatus.showRadar = GUILayout.Toggle(GameStatus.showRadar, "Show Radar");
            // The realistic mode option only appears while the radar is shown.
            if (GameStatus.showRadar)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
                GUILayout.BeginVertical();
                GameStatus.realMode = GUILayout.Toggle(GameStatus.realMode, "Hardcore Realistic Mode");
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.Label("Camera Type:");
        GUILayout.BeginHorizontal();
        // Two toggles act as a radio pair: each shows one state, and clicking the unset one
        // switches the shared flag.
        if (GUILayout.Toggle(GameStatus.fightCamera, "Fight Camera", GUILayout.ExpandWidth(true)))
            GameStatus.fightCamera = true;
        if (GUILayout.Toggle(!GameStatus.fightCamera, "PC/VR Headset", GUILayout.ExpandWidth(true)))
            GameStatus.fightCamera = false;
        GUILayout.EndHorizontal();
        GUILayout.Label("Camera Control:");
        GUILayout.BeginHorizontal();
        if (GUILayout.Toggle(GameStatus.swipe, "Swipe", GUILayout.ExpandWidth(true)))
            GameStatus.swipe = true;
        if (GUILayout.Toggle(!GameStatus.swipe, "Touchpad", GUILayout.ExpandWidth(true)))
            GameStatus.swipe = false;
        GUILayout.EndHorizontal();
        GUILayout.Label("Camera Sensitivity X: " + GameStatus.mouseSensitivityX.ToString("f1"));
        scrollFloat = GameStatus.mouseSensitivityX;
        // X sensitivity runs from 15 to 40 and Y from 7.5 to 20.
        GameStatus.mouseSensitivityX = GUILayout.HorizontalSlider(!scroll ? GameStatus.mouseSensitivityX : scrollFloat, 15f, 40f);
        if (scroll)
            GameStatus.mouseSensitivityX = scrollFloat;
        GUILayout.Label("Camera Sensitivity Y: " + GameStatus.mouseSensitivityY.ToString("f1"));
        scrollFloat = GameStatus.mouseSensitivityY;
        GameStatus.mouseSensitivityY = GUILayout.HorizontalSlider(!scroll ? GameStatus.mouseSensitivityY : scrollFloat, 7.5f, 20f);
        if (scroll)
            GameStatus.mouseSensitivityY = scrollFloat;
        if (GameStatus.gyroSupported)
        {
            GameStatus.headsetMode = GUILayout.Toggle(GameStatus.headsetMode, "VR Headset Mode");
            // Headset mode hides the separate gyro options.
            if (!GameStatus.headsetMode)
            {
                GameStatus.useGyro = GUILayout.Toggle(GameStatus.useGyro, "Use Gyroscope");
                if (GameStatus.useGyro)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
                    GUILayout.BeginVertical();
                    GameStatus.fullVR = GUILayout.Toggle(GameStatus.fullVR, "Virtual Reality Mode");
                    // VR mode exposes view change and smoothing from 0.1 to 1; otherwise gyro
                    // sensitivity runs from 1 to 5.
                    if (GameStatus.fullVR)
                    {
                        GameStatus.fingerRotation = GUILayout.Toggle(GameStatus.fingerRotation, "Allow View Change");
                        GUILayout.Label("Gyroscope Filter Speed (Max = No Filtering): " + GameStatus.gyroSmoothing.ToString("f2"));
                        GameStatus.gyroSmoothing = GUILayout.HorizontalSlider(GameStatus.gyroSmoothing, 0.1f, 1f);
                    }
                    else
                    {
                        GUILayout.Label("Gyroscope Sensitivity: " + GameStatus.gyroSensitivity.ToString("f1"));
                        GameStatus.gyroSensitivity = GUILayout.HorizontalSlider(GameStatus.gyroSensitivity, 1f, 5f);
                    }
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();
                }
            }
        }
    }

	public virtual void ShowDevice() 
	{		
        GUILayout.Label("System memory: " + SystemInfo.systemMemorySize + " MB");
        // Devices with under 1024 MB of memory get a warning box.
        if (SystemInfo.systemMemorySize < 1024)
            GUILayout.Label("Not Enough Memory to Run The Game!", "box");
        GUILayout.Label("Processors Count: " + SystemInfo.processorCount + "\n" + SystemInfo.processorType);
        GUILayout.Label("Graphics: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize + " MB\n" + SystemInfo.graphicsDeviceVersion + "\n" + "Shader Level " + SystemInfo.graphicsShaderLevel + "\n" + SystemInfo.graphicsDeviceVendor);
        GUILayout.Label("Gyroscope: " + (!SystemInfo.supportsGyroscope ? "No" : "Yes"));
        if (!SystemInfo.supportsGyroscope)
            GUILayout.Label("Try To Run The Game On Device With Gyroscope Support!", "box");
        GUILayout.Label("Accelerometer: " + (!SystemInfo.supportsAccelerometer ? "No" : "Yes"));
        GUILayout.Label("Operating System: " + SystemInfo.operatingSystem);        
    }

	public virtual void ShowTask()
	{
        // An empty task shows nothing.
        if (GameStatus.currLevelTask == string.Empty)
            return;
        string[] text = new string[] { GameStatus.currLevelTask };
        // No callback or receiver, so the dialog shows a single Ok.
        Dialog("Current Task", text, null, null);
        // Also passes the task to the button controller.
        StartCoroutine(LevelStatus.buttonController.SetNewTask(GameStatus.currLevelTask, false, 0)); 
	}

	public virtual void Dialog(string title, string[] text, string func, GameObject script)
	{
        // A dialog is ignored while another is open.
        if (showDialog)
            return;
        // Clears any Action press left from before so the new dialog is not closed at once.
        dialog = false;
        dialogTitle = title;
        dialogText = text;
        dialogFunction = func;
        dialogScript = script;
        Screen.lockCursor = false;
        HideGUI(true);                 
        // -2 makes ShowDialog print the text lines instead of recruit commands.
        recruitNumber = -2;
        showDialog = true;        
        StartCoroutine(Skip());
	}
	
	public virtual void ShowDialog(int index)
	{
        // Recruit menus use the full menu height; message dialogs use three quarters.
        BeginPage(gameStatus.mainMenu.menuWidth * 0.75f, gameStatus.mainMenu.menuHeight * (index != -2 ? 1.0f : 0.75f));
        if (index == -2)
            foreach (string text in dialogText)
                GUILayout.Label(text);
        else
        {
            int i = 0;
            // Plays voice command 1, closes the menu, then unlocks the cursor again because
            // CloseDialog locks it, and starts destination mode.
            if (GUILayout.Button("Move to ..."))
            {
                StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(1, index));
                CloseDialog();
                Screen.lockCursor = false;
                showDestination = true;
                // The skip frame keeps the button click from also being read as the destination
                // click.
                StartCoroutine(Skip());
            }
            if (GUILayout.Button("Return To Formation"))
            {
                // Each command sends its message to the chosen recruit or to every recruit when
                // the index is -1, then plays voice commands 2 to 5.
                for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                    if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                        if (index == -1 || i == index)
                            LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandReturn", SendMessageOptions.DontRequireReceiver);
                StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(2, index));
                CloseDialog();
            }
            if (GUILayout.Button("Cease Fire"))
            {
                for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                    if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                        if (index == -1 || i == index)
                            LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandCeaseFire", SendMessageOptions.DontRequireReceiver);
                StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(3, index));
                CloseDialog();
            }
            if (GUILayout.Button("Fire At Will"))
            {
                for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                    if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                        if (index == -1 || i == index)
                            LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandFireAtWill", SendMessageOptions.DontRequireReceiver);
                StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(4, index));
                CloseDialog();
            }
            if (GUILayout.Button("Dismiss"))
            {
                for (i = 0; i < LevelStatus.player.recruitFriend.recruitedFriends.Count; i++)
                    if (LevelStatus.player.recruitFriend.recruitedFriends[i] != null)
                        if (index == -1 || i == index)
                        {
                            LevelStatus.player.recruitFriend.recruitedFriends[i].Dismiss();
                            LevelStatus.player.recruitFriend.recruitedFriends[i].isRecruit = false;
                            // Resets a dismissed recruit's follow distances to the recruit
                            // distance.
                            LevelStatus.player.recruitFriend.recruitedFriends[i].minDistanceToPlayer = LevelStatus.player.recruitFriend.recruitDistance;
                            LevelStatus.player.recruitFriend.recruitedFriends[i].maxDistanceToPlayer = LevelStatus.player.recruitFriend.recruitDistance;
                            LevelStatus.player.recruitFriend.recruitedFriends[i].playerLostDistance = LevelStatus.player.recruitFriend.recruitDistance;
                            // Only a single dismissal removes its entry; dismissing all clears the
                            // list afterwards.
                            if (index != -1)
                                LevelStatus.player.recruitFriend.recruitedFriends.RemoveAt(i);
                        }
                // An empty list also deactivates recruiting.
                if (index == -1 || LevelStatus.player.recruitFriend.recruitedFriends.Count == 0)
                {
                    LevelStatus.player.recruitFriend.recruitedFriends.Clear();                    
                    LevelStatus.player.recruitFriend.activated = false;
                }        
                StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(5, index));
                CloseDialog();
            }
        }
        EndPage();
	}

	public virtual void CloseDialog()
	{
        // Clearing the receiver means the next dialog has no callback unless Dialog sets one.
        showDialog = false;
        dialogScript = null;
        Screen.lockCursor = true;
        HideGUI(false);                 
        // Blocks the closing click or key for a frame, so Escape or a click does not act twice.
        StartCoroutine(Skip());
	}

    public virtual IEnumerator Skip()
    {
        // Coroutine that holds skip for exactly one frame.
        skip = true;
        yield return null;
        skip = false;
    }

    public virtual IEnumerator ShowDestination()
    {
        // Locks the cursor now and leaves destination mode one frame later.
        Screen.lockCursor = true;
        yield return null;
        showDestination = false;
    }

    public virtual void HideGUI(bool hide)
    {
        hideGUI = hide;
        // Only objects found in Awake are notified.
        foreach (HideGuiWhenPaused c in hideScripts)
            c.DidPause(hide);
    }

    public virtual IEnumerator GameOver(bool delay)
    {
        // Delayed calls wait three seconds first.
        if (delay)
            yield return new WaitForSeconds(3);
		// A game that is already over is left unchanged, so repeated calls act only once.
		if (gameOver)
			yield break;
        gameOver = true;
        // Delayed calls pause here; undelayed calls come from PauseGame, which is already pausing.
        if (delay)                
            PauseGame();
        // Shows an interstitial ad at the default location.
        Chartboost.showInterstitial(CBLocation.Default);
    }

    public virtual void CheckPlayer()
    {
        // Saving needs in-game story play with resume on, a live player, a valid quest at or past
        // the resume point whose state is neither Activated nor Completed, then PlayerOK.
        playerOK = !isMainMenu &&
            gameStatus.resumeGame &&
            !gameStatus.arcadeMode &&
            !LevelStatus.player.isDead &&
            !LevelStatus.pauseMenu.gameOver &&
            GameStatus.currQuestIndex != -1 &&
            (GameStatus.currLevelIndex >= gameStatus.resumeLevelIndex &&
            GameStatus.currQuestIndex >= gameStatus.resumeQuestIndex &&
            gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState != QuestState.Activated &&
            gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState != QuestState.Completed) &&
            (gameStatus.endless ||
            (GameStatus.currLevelIndex >= gameStatus.resumeLevelIndex &&
            gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done ?
            gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number >= gameStatus.resumeQuestNumber :
            gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number > gameStatus.resumeQuestNumber) ||
            GameStatus.currLevelIndex == gameStatus.resumeLevelIndex &&
            gameStatus.resumeQuestNumber == gameStatus.levels[GameStatus.currLevelIndex].quests.Length &&
            gameStatus.resumeQuestState == 3) &&
            PlayerOK();
    }

    public virtual bool PlayerOK()
    {
        // A save point also needs more than 10 hit points, no long fall and the player above
        // water.
        return LevelStatus.player != null &&
            LevelStatus.player.playerHealth.hitPoints > 10 &&
            LevelStatus.player.tpsAnim.tpsJumping.fallingTimer < LevelStatus.player.tpsAnim.tpsJumping.fallTimeThreshold &&
            !LevelStatus.player.underWater;
    }

    public virtual void ShowLegal()
    {
        // The label shows only where IsLegal fails.
        if(!IsLegal())
            GUI.Label(new Rect(Screen.width / GameStatus.guiMult - 130, Screen.height / GameStatus.guiMult - 30, 130, 30), "shooter-game.example");
    }

	public virtual IEnumerator ShowLevelName ()
	{
		// Yields once before checking the intro.
		yield return Time.timeSinceLevelLoad > 0;
		// Waits for the intro to end, then one second, then shows the name for five seconds.
		while (LevelStatus.introDuration > 0)
			yield return null;
        yield return new WaitForSeconds(1);
        levelName = true;
        yield return new WaitForSeconds(5);
        levelName = false;
	}
    
    public virtual bool IsGamePaused()
    {
        // The main menu always counts as paused; in game, anything that sets the time scale to
        // zero does too.
        return isMainMenu || Time.timeScale == 0;
    }

    public virtual bool IsLegal()
    {
        // Outside a browser this is always true; in a browser the page URL must start with the
        // fixed site prefix.
        return !IsBrowser() || (Application.absoluteURL.StartsWith("http://shooter-game.example/"));
    }

    public static bool IsDashboard()
    {
        // True only on the macOS Dashboard player platform.
        return Application.platform == RuntimePlatform.OSXDashboardPlayer;
    }

    public static bool IsBrowser()
    {
        // True on the macOS and Windows web player platforms.
        return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
    }

    public virtual void OnApplicationFocus(bool focusStatus)
    {
        // Runs on every focus change, gained or lost, and pauses in both cases.
        PauseGame();
    }

    public virtual void OnApplicationPause(bool pause)
    {
        // Only going into the background pauses.
        if (pause) 
            PauseGame();
    }

    public virtual void OnApplicationQuit()
    {
        // Saves on quit under the same conditions as the Main Menu button.
        CheckPlayer();
        if(playerOK && (gameStatus.resumeGame || gameStatus.endless))
           gameStatus.SetCurrKeys(!gameStatus.endless);
    }
}
