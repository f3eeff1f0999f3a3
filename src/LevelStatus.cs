using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/Level Status")]
[System.Serializable]
public class LevelStatus : MonoBehaviour
{
	public string levelNameToShow;
	
	//--------------------------//
	//PAUSE MUSIC
	//--------------------------//
	public AudioClip levelPauseMusic;
	
	//// Editor variables
	
	//--------------------------//
	//SCORE
	//--------------------------//
	public bool setSavedTimeOnStart;
	public int maxFriendsOnLevel;
	public int maxEnemiesOnLevel;
	public int enemiesOnLevel;
	public int bossesOnLevel;
	public int itemsNeeded;
	public int scoreNeeded;
	
	//--------------------------//
	//LEVEL SUCCESS CONDITIONS
	//--------------------------//
	public bool needToKillAllEnemies;
	public bool needToFindAllItems;
	public bool needToOpenAllDoors;
	public bool needToCompleteQuests;
	public bool needToDestroyObjects;
	public GameObject[] objectsToDestroy;
	
	//--------------------------//
	//NEGATIVE SCORE
	//--------------------------//
	public NegativeScore negativeScore = new NegativeScore();
	
	//--------------------------//
	//FRIENDLY FIRE
	//--------------------------//
	public Hostages hostages = new Hostages();
	
	//--------------------------//
	//INTRO
	//--------------------------//
	public Intro intro = new Intro();

	//--------------------------//
	//LEVEL GATE
	//--------------------------//
	public Gate gate = new Gate();

	//--------------------------//
	//LEVEL EXIT
	//--------------------------//
	public GameObject exitGateway;
	public Transform unlockedGateCamera;
	public AudioClip unlockedGateSound;
	public string unlockedGateText = "Exit Unlocked";
	public float unlockedGateTime = 2;
	
	//--------------------------//
	//LEVEL COMPLETED
	//--------------------------//
	public bool useLevelGoal = true;
	public GameObject levelGoal;
	public Transform levelCompleteCamera;
	public AudioClip levelCompleteSound;
	public string levelCompleteText = "Level Completed";
	public float levelCompleteTime = 2;
	public bool hidePlayer;
	
	//--------------------------//
	//LEVEL NAVMESH
	//--------------------------//
	public GameObject navmeshCollider;

	//--------------------------//
	//WAYPOINTS/AI
	//--------------------------//
	public LayerMask waypointsMask = 1;
	
	//--------------------------//
	//PUBLIC PREFAB REFERENCES
	//--------------------------//
	public Player alternatePlayer;
	
	//////////////////////////////
	//Script references
	//////////////////////////////
	[System.NonSerialized]
	public static GameStatus gameStatus;
	[System.NonSerialized]
	public static QuestStatus questStatus;
	[System.NonSerialized]
	public static PauseMenu pauseMenu;
	[System.NonSerialized]
	public static MobileSkySystem skySystem;
	[System.NonSerialized]
	public static UnderwaterEffects underwaterScript;
	[System.NonSerialized]
	public static Player player;
	[System.NonSerialized]
	public static Transform currCamera;
	[System.NonSerialized]
	public static MonoBehaviour pauseEffect;
	[System.NonSerialized]
	public static ButtonController buttonController;
	[System.NonSerialized]
	public static Radar radar;
	
	//////////////////////////////
	//Intro Look
	//////////////////////////////
	[System.NonSerialized]
	public static bool introIsPlaying = false;
	[System.NonSerialized]
	public static float introDuration;
	[System.NonSerialized]
	public static float introEndTime;
	
	//////////////////////////////
	//SCORE
	//////////////////////////////
	[System.NonSerialized]
	public static int maxFriends;
	[System.NonSerialized]
	public static int maxEnemies;
	[System.NonSerialized]
	public static int friendAliveCount;
	[System.NonSerialized]
	public static int enemyAliveCount;
	[System.NonSerialized]
	public static int bossAliveCount;
	[System.NonSerialized]
	public Player currPlayer;
	private EnemyRespawn[] enemySpawns;
	private EnemyMassRespawn[] enemyMassSpawns;
	private Pickup[] pickups;
	private int enemiesInSpawns =0;
	private int bossesInSpawns =0;
	private int itemsInPickups =0;
	
	//////////////////////////////
	//PLAYER
	//////////////////////////////
	[System.NonSerialized]
	public static bool fight;
	private int counter;
	
	//////////////////////////////
	//DOORS
	//////////////////////////////
	[System.NonSerialized]
	public static Doors currentDoor;
	
	//////////////////////////////
	//LEVEL GATE/EXIT
	//////////////////////////////
	private Animation exitGatewayAnim;
	private Animation levelGoalAnim;
	
	//////////////////////////////
	//ADDITIONAL LEVEL
	//////////////////////////////
	[System.NonSerialized]
	public static GameObject addLevelToDestroy;
	
	//////////////////////////////
	//QUESTS
	//////////////////////////////
	[System.NonSerialized]
	public static GameObject questToDestroy;
	[System.NonSerialized]
	public static bool questsCompleted;
	
	//////////////////////////////
	//AI WAYPOINTS (AUTO WAYPOINTS)
	//////////////////////////////
	[System.NonSerialized]
	public static int aiZone = 1;
	public int seigeAiZone = 2;
	[System.NonSerialized]
	public static List<AutoWayPoint> waypoints = new List<AutoWayPoint>();
	[System.NonSerialized]
	public static List<BaseSeige> baseSeige = new List<BaseSeige>();
	
	//////////////////////////////
	//MISC.
	//////////////////////////////
	private bool unlocked;
	private bool exitUnlocked;
	private bool busy;
	private bool isLoading;
	[System.NonSerialized]
	public static bool isPlayerInsideGroundTrigger;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public virtual void Awake()
	{
		//Get scripts
		gameStatus = FindObjectOfType(typeof(GameStatus)) as GameStatus;
		pauseMenu = FindObjectOfType(typeof(PauseMenu)) as PauseMenu;
		skySystem = FindObjectOfType(typeof(MobileSkySystem)) as MobileSkySystem;
		underwaterScript = FindObjectOfType(typeof(UnderwaterEffects)) as UnderwaterEffects;
		player = FindObjectOfType(typeof(Player)) as Player;
		enemySpawns = FindObjectsOfType(typeof(EnemyRespawn)) as EnemyRespawn[];
		enemyMassSpawns = FindObjectsOfType(typeof(EnemyMassRespawn)) as EnemyMassRespawn[];
		pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
		
		//Count the enemies and bosses of the spawners' first waves and the items of the pickups
		foreach (var s in enemySpawns)
		{
			if (!Spawns(System.Array.ConvertAll(s.randomEnemy, g => g.enemyPrefab), s.prefabRecognition == PrefabRecognition.Auto)) continue;
			s.SetRandom();
			CountSpawns(s.numberOfEnemies, s.randomEnemy[s.enemyIndex].enemyPrefab, s.IsBoss);
		}
		foreach (var s in enemyMassSpawns)
		{
			if (!Spawns(System.Array.ConvertAll(s.randomEnemy, g => g.enemyPrefab), s.prefabRecognition == Recognition.Auto)) continue;
			s.SetRandom();
			CountSpawns(s.numberOfEnemies, s.randomEnemy[s.enemyIndex].enemyPrefab, s.IsBoss);
		}
		foreach (var p in pickups)
			if (p.pickupType == PickupType.Item)
				itemsInPickups++;
		
		//Get main camera
		if(Camera.main != null)
		{
			//Get the appropriate main camera in case the third person camera is enabled
			currCamera = player != null ? (GameStatus.gameType == GameType.FirstPerson ? player.GetComponentInChildren<FPSCamera>().transform : player.GetComponentInChildren<TPSCamera>().rotateTransform) : Camera.main.transform;
			
			//Change camera to the first camera of a level
			ChangeCamera(currCamera);	
		}
		
		if(intro.introCamera != null)
		{
			// The intro camera stays active only when it will play as the level-start intro.
			// Otherwise it is hidden so it does not render over the player camera.
			if(intro.introType != IntroType.IntroCamera || !intro.introOnLevelStart)
				intro.introCamera.gameObject.SetActive(false);
		}
		
		//Deactivate(hide) the gate camera at the start of the level
		if(gate.gateCamera != null)
			gate.gateCamera.gameObject.SetActive(false);

		//Deactivate(hide) the unlocked gate camera at the start of the level
		if(unlockedGateCamera != null)
			unlockedGateCamera.gameObject.SetActive(false);

		//Deactivate(hide) the level completed camera at the start of the level
		if(levelCompleteCamera != null)
			levelCompleteCamera.gameObject.SetActive(false);
		
		//Get the gate animation component
		if(gate.gateObject != null)
		{
			gate.gateAnim = gate.gateObject.GetComponentInChildren<Animation>();
			if(gate.gateAnim != null)
				gate.gateAnim.playAutomatically = false;
		}
		
		//Get the exit gateway animation  from the prefab
		if(exitGateway != null)
		{
			exitGatewayAnim = exitGateway.GetComponentInChildren<Animation>();
			if(exitGatewayAnim != null)
				exitGatewayAnim.playAutomatically = false;
		}
		
		//Get the level goal animation  from the prefab
		if(levelGoal != null)
		{
			levelGoalAnim = levelGoal.GetComponentInChildren<Animation>();
			if(levelGoalAnim != null)
				levelGoalAnim.playAutomatically = false;
			// The goal stays hidden until UnlockLevelExit shows it, so it cannot be reached early.
			levelGoal.gameObject.SetActive(false);
		}

		//If no objectives are used then the level is already unlocked from the start
		if(!needToKillAllEnemies
		&& !needToFindAllItems
		&& !needToOpenAllDoors
		&& !needToCompleteQuests
		&& !needToDestroyObjects)
			unlocked = true;
		
		//If the game isn't running, calculate a suitable gui multiplier for a progress bar to use on a intro level 
		//and instantiate a progress bar if there's a prefab
		if(gameStatus == null)
		{
			// When GameStatus is missing, the scene was started directly and not from the main
			// menu. The loading bar then scales itself from the screen width.
			CalculateGUIMult();
			
			if(intro.isIntroLevel && intro.introProgressBarPrefab != null)
			{
				// A GUITexture places by viewport position, so x 0.5 and y 0.1 put it near the
				// bottom centre. The large z only affects draw order among GUI elements.
				intro.progressBar = (GameObject)Instantiate(intro.introProgressBarPrefab, new Vector3(0.5f, 0.1f, 2000), Quaternion.identity);
				intro.progressBarGUI= intro.progressBar.GetComponent<GUITexture>();
				// Scaling must come before OnGUI reads originalPixelRect, because ScaleProgress is
				// what stores that rect.
				ScaleProgress(intro.guiMult);
				intro.progressBarGUI.enabled = false;
			}
		}
		else
		{
			//Reset negative score necessary for failing level
			negativeScore.currNegativeScoreNeeded = negativeScore.negativeScoreNeeded;
			
			//Set the name of the current level
			GameStatus.currentLevelName = levelNameToShow;

			//Set default enemies on level
			GameStatus.enemiesOnLevel = (enemiesOnLevel == 0 && enemiesInSpawns > 0) ? enemiesInSpawns : enemiesOnLevel;
			
			//Set default bosses on level
			GameStatus.bossesOnLevel = (bossesOnLevel == 0 && bossesInSpawns > 0) ? bossesInSpawns : bossesOnLevel;
			
			//Set default items on level
			GameStatus.itemsOnLevel = (itemsNeeded == 0 && itemsInPickups > 0) ? itemsInPickups : itemsNeeded;
			
			//Set default values
			enemiesOnLevel = GameStatus.enemiesOnLevel;
			// Whatever totals were resolved are written back to the instance fields, so the
			// inspector fields and GameStatus agree for the rest of the level.
			bossesOnLevel = GameStatus.bossesOnLevel;
			itemsNeeded = GameStatus.itemsOnLevel;
			maxFriends = maxFriendsOnLevel;
			maxEnemies = maxEnemiesOnLevel;
			friendAliveCount = 0;
			enemyAliveCount = 0;
			bossAliveCount = 0;	
			// Static state outlives the scene, so each level resets it here. Otherwise counts from
			// the last level would carry over.
			aiZone = 1;
			questsCompleted=false;
		}
	}
	
	/// <summary>
	/// Whether a spawner spawns its groups: its own Start rejects no groups, an empty group or slot and, when it
	/// recognises its prefabs itself, prefabs of more than one kind (enemies, friends, neither).
	/// </summary>
	bool Spawns(GameObject[][] groups, bool auto)
	{
		var kinds = new HashSet<int>();
		foreach (var prefabs in groups)
		{
			if (prefabs.Length == 0) return false;
			foreach (var unit in prefabs)
			{
				if (unit == null) return false;
				var cd = unit.GetComponent<CharacterDamage>();
				var dr = unit.GetComponent<DamageReceiver>();
				kinds.Add(cd != null ? (cd.isEnemy || cd.isBoss ? 1 : -1) : dr != null ? (dr.isEnemy || dr.isBoss ? 1 : -1) : 0);
			}
		}
		return kinds.Count != 0 && (!auto || kinds.Count == 1);
	}
	
	/// <summary>
	/// Counts a wave of spawned units as the spawner tells them: bosses, else enemies; friends count in neither.
	/// Each unit is one of the group's prefabs, in turn.
	/// </summary>
	void CountSpawns(int number, GameObject[] prefabs, System.Func<GameObject, bool> isBoss)
	{
		for (var i = 0; i < number; i++)
		{
			var unit = prefabs[i % prefabs.Length];
			var cd = unit.GetComponent<CharacterDamage>();
			var dr = unit.GetComponent<DamageReceiver>();
			if (isBoss(unit))
				bossesInSpawns++;
			else if (cd != null ? cd.isEnemy : dr != null && dr.isEnemy)
				enemiesInSpawns++;
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start()
	{
		//Set some values
		if(gameStatus != null)
		{
			AudioListener.pause = false;
			AudioListener.volume = GameStatus.listenerVolume;
			gameStatus.ResetScore(player);
		}
		else if(PlayerPrefs.HasKey("listenerVolume"))
			AudioListener.volume = PlayerPrefs.GetFloat("listenerVolume");
		
		//Set some properties
		introIsPlaying = false;
		
		//Starts the coroutine to display the intro on level start
		if(intro.introOnLevelStart)
			StartCoroutine(PlayIntro());
		
		fight = false;
		
		//Starts the coroutine to check is player fighting
		InvokeRepeating("Fight", 0.2f, 0.5f);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		//Skip the intro camera
		if(introIsPlaying || intro.isIntroLevel || busy)
		{
			// Any key, Action button or touch sets the remaining duration to zero, which ends
			// whichever camera wait loop is running. The && binds tighter than ||, so the
			// two-second guard from introEndTime only restricts touches; Return and Action skip at
			// once.
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Action") || Input.touchCount > 0 && !(Time.time <= introEndTime))
				introDuration = 0;
		}
		else
		{
			//Check if objectives are completed
			if(!unlocked)
			{
				// Each disabled objective counts as met, because the false branch evaluates to
				// true. The exit unlocks only when every enabled objective holds in the same
				// frame.
				if(needToKillAllEnemies ? GameStatus.enemiesKilled >= GameStatus.enemiesOnLevel && GameStatus.bossesKilled >= GameStatus.bossesOnLevel : !needToKillAllEnemies)
				{
					if(needToFindAllItems ? GameStatus.itemsFound >= GameStatus.itemsOnLevel : !needToFindAllItems)
					{
						// Reading player without a null check means a level that needs doors
						// opened must have a Player in the scene.
						if(needToOpenAllDoors ? player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed : !needToOpenAllDoors)
						{
							if(needToCompleteQuests ? questsCompleted : !needToCompleteQuests)
							{
								if(needToDestroyObjects ? CheckObjects() : !needToDestroyObjects)
								{
									StartCoroutine(UnlockLevelExit());
									// unlocked is set in the same frame the coroutine starts, so
									// the unlock sequence runs only once from this path.
									unlocked = true;
								}
							}
						}
					}
				}
			}
			
			//Check if the level gate should open
			GateType gateOpenType = gate.gateType;
			if(gateOpenType == GateType.AllEnemiesKilled)
			{
				// The gate opens only before the exit is unlocked. gateUsed is set on the
				// coroutine's first step, so it cannot start twice.
				if(gate.gateObject != null
				&& !gate.gateUsed
				&& !unlocked
				&& GameStatus.enemiesOnLevel == GameStatus.enemiesKilled
				&& GameStatus.bossesOnLevel == GameStatus.bossesKilled)
					StartCoroutine(OpenGate());
			}
			else if(gateOpenType == GateType.AllItemsFound)
			{
				if(gate.gateObject != null
				&& !gate.gateUsed
				&& !unlocked
				&& GameStatus.itemsFound == GameStatus.itemsOnLevel)
					StartCoroutine(OpenGate());
			}
			else if(gateOpenType == GateType.AllDoorsOpened)
			{
				if(gate.gateObject != null
				&& !gate.gateUsed
				&& !unlocked
				&& player.firstKeyUsed
				&& player.secondKeyUsed
				&& player.thirdKeyUsed)
					StartCoroutine(OpenGate());
			}
			else if(gateOpenType == GateType.AllObjectsDestroyed)
			{
				if(gate.gateObject != null
				&& !gate.gateUsed
				&& !unlocked
				&& CheckObjects())
					StartCoroutine(OpenGate());
			}
		}
	}
	
	/// <summary>
	/// Called when the level ends loading.
	/// </summary>
	public virtual void OnGUI()
	{
		if(isLoading)
		{
			//Set intro gui skin and gui color
			if(intro.introGuiSkin != null)
				GUI.skin = intro.introGuiSkin;
			GUI.color = intro.introGuiColor;
			
			//Get progress from the next loading scene
			float p = Application.GetStreamProgressForLevel(intro.introNextLevel);
			
			//Scale progress bar
			if(intro.progressBar != null)
			{
				intro.progressBarGUI.enabled = true;
				float tempRight = intro.originalPixelRect.xMin + p * intro.originalPixelRect.width;
				Rect tempRect = intro.progressBarGUI.pixelInset;
				tempRect.xMax = tempRight;
				intro.progressBarGUI.pixelInset = tempRect;
			}
			
			//Get progress in percentages
			int prcnt = Mathf.RoundToInt(p * 100);
			
			//Set the multiplier
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(intro.guiMult,intro.guiMult,1));
			
			//Display progress (label)
			GUI.Label(new Rect(0, (Screen.height/intro.guiMult)*0.9f, (Screen.width/intro.guiMult), (Screen.height/intro.guiMult)*0.1f), "Downloaded "+prcnt.ToString()+"%", intro.loadingTextGuiStyle);
			
			//If the progress is 100%, hide progress bar and finish/start load level
			if(p == 1 && Application.CanStreamedLevelBeLoaded(intro.introNextLevel))
			{
				if(intro.progressBar != null)
					intro.progressBarGUI.enabled = false;
				
				if(intro.introFadeTexture != null)
					LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeTexture, intro.introFadeTime);
				else
					LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeColor, intro.introFadeTime);
				
				isLoading=false;
			}
		}
	}
	
	/// <summary>
	/// Plays the intro at the start of the level.
	/// </summary>
	/// <returns>
	/// The intro.
	/// </returns>
	public virtual IEnumerator PlayIntro()
	{
		// Yielding a bool waits one frame. This lets the other Start methods finish before the
		// intro changes cameras.
		yield return Time.timeSinceLevelLoad > 0;
		
		//Run code depending on the intro type
		switch(intro.introType)
		{
			case IntroType.IntroMovie:
			PlayIntroMovie();
			break;
			
			case IntroType.IntroCamera:
			StartCoroutine(PlayIntroCamera());
			break;
		}
	}
	
	/// <summary>
	/// Plays a movie as the intro.
	/// </summary>
	public virtual void PlayIntroMovie()
	{
		if(player != null && intro.hidePlayer)
			player.HidePlayer(true);
		
		//Set some properties
		introIsPlaying = true;
		
		//Play fullscreen movie
		//Set a black background
		//Wait until the movie is stopped before continuing
		//Set movie scaling mode
		Handheld.PlayFullScreenMovie(intro.iPhoneMoviePath, intro.introFadeColor, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		
		//Set some properties
		introIsPlaying = false;
		
		//Load next level after intro for intro levels
		if(intro.isIntroLevel)
		{
			if(gameStatus != null)
			{
				gameStatus.GetScore(player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
				isLoading = true;
		}
		//After the movie is played show the HUD
		else if(player != null && intro.hidePlayer)
			player.HidePlayer(false);
	}
	
	/// <summary>
	/// Plays the intro cam.
	/// </summary>
	/// <returns>
	/// The intro cam.
	/// </returns>
	public virtual IEnumerator PlayIntroCamera()
	{
		//Save current level
		var currAddLevel = GameStatus.addLevel;
		
		//Save current camera transform
		var currentCam = currCamera;

		//If the level where the intro camera was placed is different then the current level, load it additively 
		if(intro.additionalLevel != string.Empty && intro.additionalLevel != GameStatus.addLevel)
			yield return StartCoroutine(LoadAdditionalLevel(intro.additionalLevel));
		
		//Change camera
		ChangeCamera(intro.introCamera);
		
		//Hide gui and show the player depending on the control type
		if(player != null)
		{
			// pauseMenu is not checked for null here, so camera intros on a level with a player
			// need a PauseMenu.
			pauseMenu.HideGUI(true);
			
			if(!intro.hidePlayer)
			{
				player.tpsAnim.aim = false;
				if(player.tpsAnim.crouch) player.tpsAnim.Crouch();
			}
			else
				player.HidePlayer(true);
		}
		
		//If a different intro time is specified, wait the specified amount of time, otherwise wait for the length of animation in the camera animation component
		introDuration = (intro.introTime > 0 || intro.introCamera.GetComponent<Animation>() == null || intro.introCamera.GetComponent<Animation>().clip == null) ? intro.introTime : intro.introCamera.GetComponent<Animation>().clip.length;
		// Touches cannot skip during the first two seconds, so the touch that started the sequence
		// does not cancel it.
		introEndTime = Time.time + 2;
		
		//Set some properties
		introIsPlaying = true;
		
		//Wait for camera animation to end before changing camera 
		while (introDuration > 0)
		{
			introDuration -= Time.deltaTime;
			yield return null;
		}
	
		//Set some properties
		introIsPlaying = false;
		
		//Do cleanup and restore previous things after camera animation
		if(!intro.isIntroLevel)
		{
			//Check if previous level is still loaded additively because current level has an intro camera
			if(currCamera == intro.introCamera && currAddLevel != string.Empty && currAddLevel != GameStatus.addLevel)
				yield return StartCoroutine(LoadAdditionalLevel(currAddLevel));
			
			//Show the gui and the player if it was hidden
			if(player != null)
			{
				pauseMenu.HideGUI(false);
					
				if(intro.hidePlayer)
					player.HidePlayer(false);
				// QuestStatus keeps the moved player inactive while a hiding quest intro plays.
				player.gameObject.SetActive(true);
			}
			
			//Change camera only if the game hasn't changed cameras at the end of the intro camera
			if(currCamera == intro.introCamera)
				ChangeCamera(currentCam);
		}
		//Load next level for intro level
		else
		{
			if(gameStatus != null)
			{
				gameStatus.GetScore(player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
				isLoading = true;
		}
	}
	
	/// <summary>
	/// Opens the gate.
	/// </summary>
	/// <returns>
	/// The gate.
	/// </returns>
	public virtual IEnumerator OpenGate()
	{
		//Player has open the gate
		gate.gateUsed = true;
		
		//Set gate sound and stop openning sound if the gate has a prefab with an audio source
		if(gate.gateObject.GetComponentInChildren<AudioSource>() != null)
			gate.gateObject.GetComponentInChildren<AudioSource>().Stop();
		if(gate.gateSound != null)
			PlayAudioClip(gate.gateSound, 1, 1, gate.gateObject.transform.position, 1);

		//Play gate animation or hide game object
		if(gate.gateAnim != null && gate.gateAnim.clip != null)
			gate.gateAnim.Play();
		else
			gate.gateObject.gameObject.SetActive(false);

		//Show gate text
		player.InfoText(gate.gateText);
		
		//Check if camera has been assigned
		if(gate.gateCamera != null)
		{
			//Save the current camera
			var currentCam = currCamera;

			//Switch to gate camera
			ChangeCamera(gate.gateCamera);
			//Hide gui
			pauseMenu.HideGUI(true);
			
			//If a different gate time is specified, wait the specified amount of time, otherwise wait for the length of animation in the camera animation component
			introDuration = (gate.gateTime > 0 || gate.gateCamera.GetComponent<Animation>() == null || gate.gateCamera.GetComponent<Animation>().clip == null) ? gate.gateTime : gate.gateCamera.GetComponent<Animation>().clip.length;
			introEndTime = Time.time + 2;
			
			// busy sends Update into its skip branch. Objective and gate checks pause while a
			// cutscene plays.
			busy = true;
			
			//Wait for camera animation to end before switching back to player camera
			while (introDuration > 0)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
			
			busy = false;
	
			//Fix the camera if player hasn't died
			if(!player.isDead)
			{
				//Show gui
				pauseMenu.HideGUI(false);
				
				//Switch back to the player camera
				ChangeCamera(currentCam);
			}
		}
	}
	
	/// <summary>
	/// Levels the score its input on the level status gui element.
	/// </summary>
	/// <param name='score'>
	/// Score.
	/// </param>
	public virtual void LevelScore(int score, bool showScoreInfo)
	{
		if(score > 0)
		{
			GameStatus.levelScore += score;
		
			if(showScoreInfo && player != null)
				player.InfoText("Money + "+score);
			
			// Reaching scoreNeeded unlocks the exit whatever other objectives are set. A
			// scoreNeeded of 0 turns this route off. The unlock starts once.
			if(scoreNeeded > 0 && GameStatus.levelScore >= scoreNeeded && !exitUnlocked)
			{
				StartCoroutine(UnlockLevelExit());
				unlocked = true;
			}
		}
		else if(score < 0)
		{
			GameStatus.negativeScore += score;
			
			// Penalties add up as negative values. The limit applies only when negativeScoreNeeded
			// is below zero. For example, with a limit of -100, the total must drop to -101 before
			// game over.
			if(negativeScore.negativeScoreNeeded < 0 && GameStatus.negativeScore < negativeScore.negativeScoreNeeded)
			{
				if(player != null)
					player.InfoText(negativeScore.gameOverText);
				StartCoroutine(pauseMenu.GameOver(true));
			}
			else if(showScoreInfo && player != null)
				player.InfoText(negativeScore.scoreInfoText);
		}
	}
	
	/// <summary>
	/// Unlocks the level exit.
	/// </summary>
	/// <returns>
	/// The level exit.
	/// </returns>
	public virtual IEnumerator UnlockLevelExit()
	{
		exitUnlocked = true;
		//Play exit gateway animation and sound or hide game object
		if(exitGateway != null)
		{
			if(exitGateway.GetComponentInChildren<AudioSource>() != null)
				exitGateway.GetComponentInChildren<AudioSource>().Stop();
			if(unlockedGateSound != null)
				PlayAudioClip(unlockedGateSound, 1, 1, exitGateway.transform.position, 1);

			if(exitGatewayAnim != null && exitGatewayAnim.clip != null)
				exitGatewayAnim.Play();
			else
				exitGateway.gameObject.SetActive(false);
		}
		
		if(levelGoal != null)
			levelGoal.gameObject.SetActive(true);

		//Show an info text ex."Exit Unlocked"
		player.InfoText(unlockedGateText);
		
		//Check if camera has been assigned
		if(unlockedGateCamera != null)
		{
			//Save the current camera
			var currentCam = currCamera;

			//Switch to unlock camera
			ChangeCamera(unlockedGateCamera);
			//Hide gui
			pauseMenu.HideGUI(true);
			
			//If a different time is specified, wait the specified amount of time, otherwise wait for the length of animation in the camera animation component
			introDuration = (unlockedGateTime > 0 || unlockedGateCamera.GetComponent<Animation>() == null || unlockedGateCamera.GetComponent<Animation>().clip == null) ? unlockedGateTime : unlockedGateCamera.GetComponent<Animation>().clip.length;
			introEndTime = Time.time + 2;
			
			busy = true;
			
			//Wait for camera animation to end before switching back to player camera
			while (introDuration > 0)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
			
			busy = false;
	
			//Fix the camera if player hasn't died
			if(!player.isDead)
			{
				//Show gui
				pauseMenu.HideGUI(false);
				
				//Switch back to the player camera
				ChangeCamera(currentCam);
			}
		}
		
		//Complete level normally(without level goal)
		yield return !player.isDead;
		// When the level goal is used, completion must come from the goal itself, because this
		// method never calls LevelCompleted then.
		if(!useLevelGoal)
			StartCoroutine(LevelCompleted());
	}
	
	/// <summary>
	/// Completes the level and loads the next one.
	/// </summary>
	/// <returns>
	/// The completed.
	/// </returns>
	public virtual IEnumerator LevelCompleted()
	{
		//Get the points
		gameStatus.GetScore(player);
		
		//Play level goal animation and sound
		if(levelGoal != null && useLevelGoal)
		{
			if(levelCompleteSound != null)
				PlayAudioClip(levelCompleteSound, 1, 1, levelGoal.transform.position, 1);

			if(levelGoalAnim != null && levelGoalAnim.clip != null)
				levelGoalAnim.Play();
		}
		
		//Show an info text ex."Mission Complete"
		player.InfoText(levelCompleteText);
		
		//Check if camera has been assigned
		if(levelCompleteCamera != null)
		{
			//Hide gui
			pauseMenu.HideGUI(true);
			
			//Toggle player visibility
			if(hidePlayer)
				player.HidePlayer(true);
			else if(GameStatus.gameType == GameType.ThirdPerson)
				player.BroadcastMessage("HideHead", false);
			
			//Switch to the camera
			ChangeCamera(levelCompleteCamera);
			
			//If a different time is specified, wait the specified amount of time, otherwise wait for the length of animation in the camera animation component
			introDuration = (levelCompleteTime > 0 || levelCompleteCamera.GetComponent<Animation>() == null || levelCompleteCamera.GetComponent<Animation>().clip == null) ? levelCompleteTime : levelCompleteCamera.GetComponent<Animation>().clip.length;
			introEndTime = Time.time + 2;
			
			busy = true;
			
			//Wait for camera animation to end before switching back to player camera
			while (introDuration > 0)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
		}
		else
			yield return new WaitForSeconds(levelCompleteTime);
		
		//Disable the game over screen
		pauseMenu.gameOver = true;
		
		//Load the scoreLevel defined on the GameStatus script. With a progress bar and predefined texture.
		GameStatus.LoadLevelWithProgress(gameStatus.scoreLevel, gameStatus.mainMenu.fadeTexture);
	}
	
	/// <summary>
	/// Changes the camera.
	/// </summary>
	/// <param name='newCamera'>
	/// New camera.
	/// </param>
	public virtual void ChangeCamera(Transform newCamera)
	{
		// Only the previous camera is turned off. Switching to the current camera keeps it active
		// and does not restart its animation.
		if(currCamera != null && newCamera != currCamera)
			currCamera.gameObject.SetActive(false);
		
		newCamera.gameObject.SetActive(true);
		
		//Check for gamestatus and pausemenu script exist, some methods may not work unless the level is started from the main menu
		if(gameStatus != null && pauseMenu != null)
		{
			//Get all cameras in newCamera(cameras may be nested)
			var cameras = newCamera.GetComponentsInChildren<Camera>(true);
			
			//Set the viewport rect for each nested camera depending on some things
			foreach(var cam in cameras)
			{
				//If a camera has the main camera tag change only the viewport rect for that camera
				if(cam.CompareTag("MainCamera"))
					cam.rect = GameStatus.headsetMode && !pauseMenu.IsGamePaused() && cameras.Length == 2 ? new Rect(0.5f, 0f, 0.5f, 1f) : new Rect(0f,0f,1f,1f);
				//Otherwise change the viewport for all the other camera to full screen and enable the appropriate cameras
				else
				{
					// Every other camera takes the left half. In headset mode they stay active
					// only while the game is unpaused, so they are shown just in that case.
					cam.rect = new Rect(0f,0f,0.5f,1f);
					cam.gameObject.SetActive(GameStatus.headsetMode && !pauseMenu.IsGamePaused());
				}
				
				//Get pause menu effects(applies to both mobile and desktop) on each camera rendering the level scene and only enable the pause menu effects while the game is running
				if(!pauseMenu.isMainMenu)
				{
					// The static pauseEffect keeps the component found on the last camera
					// processed.
					pauseEffect = cam.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
					if(pauseEffect != null)
						pauseEffect.enabled = GameStatus.enableEffects && pauseMenu.IsGamePaused();
				}
			}
		}
		
		if(newCamera != currCamera)
		{
			//Call function in underwater effects script to check if the player is under water
			if(underwaterScript != null)
				underwaterScript.SwitchCamera(newCamera);
			
			//Play intro camera animation
			if(newCamera.GetComponent<Animation>() != null && newCamera.GetComponent<Animation>().clip != null)
				newCamera.GetComponent<Animation>().Play();

			//Track current camera
			currCamera = newCamera;
		}
		
		//Check if the players camera exists(fpsCam or tpsCam) before using it
		if(Time.timeSinceLevelLoad > 0)
			StartCoroutine(CheckNavmesh(newCamera));
	}
	
	/// <summary>
	/// Checks the navmesh on the level.
	/// </summary>
	/// <returns>
	/// The navmesh.
	/// </returns>
	/// <param name='newCamera'>
	/// New camera.
	/// </param>
	public virtual IEnumerator CheckNavmesh(Transform newCamera)
	{
		//Check if the navmesh exists, then enable/disable the navmesh when using a player camera or another outside camera
		if(navmeshCollider != null)
		{
			// Any camera other than the player's, or a player inside a ground trigger, keeps the
			// collider on. Otherwise it waits three seconds and checks again, in case either
			// changed.
			if(newCamera != player.camTransform || isPlayerInsideGroundTrigger)
				navmeshCollider.SetActive(true);
			else
			{
				yield return new WaitForSeconds(3);
				if(navmeshCollider != null  && !isPlayerInsideGroundTrigger)
					navmeshCollider.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Loads the additional level.
	/// </summary>
	/// <returns>
	/// The additional level.
	/// </returns>
	/// <param name='levelToLoad'>
	/// Level to load.
	/// </param>
	public virtual IEnumerator LoadAdditionalLevel(string levelToLoad)
	{
		//Load an additional level if there's a level to load, make sure the game isn't overloaded with
		//levels by not doing it on collider triggers but on a level intro camera for example.
		if(levelToLoad != string.Empty && GameStatus.addLevel != levelToLoad)
		{
			//Enable fade when loading
			GameStatus.fade = true;
			
			//Save level
			GameStatus.addLevel = levelToLoad;
			
			//Save level to destroy if there is one
			var toDestroy = addLevelToDestroy;
			
			//Load additional level
			yield return StartCoroutine(gameStatus.LoadLevelAdditive(levelToLoad));
			
			//Destroy, after the new level loads, the old game object used to load an additional level
			if(toDestroy != null)
				Destroy(toDestroy);
			
			//Disable fade after loading
			GameStatus.fade = false;
		}
	}
	
	/// <summary>
	/// Checks to see if the objects need to be destroyed or not.
	/// </summary>
	/// <returns>
	/// Returns TRUE if all the objects have been destroyed.
	/// </returns>
	public virtual bool CheckObjects()
	{
		// Destroyed Unity objects compare equal to null. The check passes once every entry is
		// gone, and also when the array is empty.
		foreach(var obj in objectsToDestroy)
		{
			if(obj != null)
				return false;
		}
		
		//If there's not a single object inside this array, then the objects needed to be destroyed were destroyed
		return true;
	}
	
	/// <summary>
	/// Checks if the player is fighting.
	/// </summary>
	public virtual void Fight()
	{
		// The counter resets on each call, so fight shows only the detections found in this poll,
		// every half second.
		counter=0;
		
		//Player
		if(player != null && player.playerSpeech.wasDetected)
			counter++;
		
		//Friends
		foreach(var gObject in GameObject.FindGameObjectsWithTag("Friend"))
		{
			//Humans
			var friend = gObject.transform.root.GetComponent(typeof(FriendlyAI)) as FriendlyAI;
			
			//Animals
			var animal = gObject.transform.root.GetComponent(typeof(AnimalAI)) as AnimalAI;
			
			//Add to counter
			if((friend != null && friend.wasDetected) || (animal != null && animal.wasDetected))
				counter++;
		}
		
		//If counter > 0 then the player is fighting
		fight = (counter > 0);
	}
	
	/// <summary>
	/// Calculates the GUI multiplier for the intro level to use with the progress bar.
	/// </summary>
	public virtual void CalculateGUIMult()
	{
		//Calculate aspect ratio width mult for the GUI
		float s = Screen.width / intro.originalRes.x;
		intro.guiMult = s;
	}
	
	/// <summary>
	/// Scales the progress bar according to a multiplier.
	/// </summary>
	/// <param name='mult'>
	/// A multiplier.
	/// </param>
	public virtual void ScaleProgress(float mult)
	{
		// pixelInset is a struct property, so each change must be read, edited and written back.
		Rect tempRect = intro.progressBarGUI.pixelInset;
		tempRect.x = intro.progressBarGUI.pixelInset.x * mult;
		intro.progressBarGUI.pixelInset = tempRect;
		tempRect = intro.progressBarGUI.pixelInset;
		tempRect.y = intro.progressBarGUI.pixelInset.y * mult;
		intro.progressBarGUI.pixelInset = tempRect;
		tempRect = intro.progressBarGUI.pixelInset;
		tempRect.width = intro.progressBarGUI.pixelInset.width * mult;
		intro.progressBarGUI.pixelInset = tempRect;
		tempRect = intro.progressBarGUI.pixelInset;
		tempRect.height = intro.progressBarGUI.pixelInset.height * mult;
		intro.progressBarGUI.pixelInset = tempRect;
		// The scaled rect is saved as the base for OnGUI. Progress widths then come from the
		// scaled size, not from a size that keeps growing.
		intro.originalPixelRect = intro.progressBarGUI.pixelInset;
	}
		
	//////////////////////////////
	//AI WAYPOINTS (AUTO WAYPOINTS)
	//////////////////////////////
	
	/// <summary>
	/// Updates the Waypoints.
	/// </summary>
	[ContextMenu("Update Waypoints")]
	public virtual void UpdateWaypoints()
	{
		RebuildWaypointList();
	}

	//Contains functions related to automatic waypoints.
	
	/// <summary>
	/// Rebuilds the waypoint list.
	/// </summary>
	public virtual void RebuildWaypointList()
	{
		// A new list replaces the old one, so destroyed or removed points do not linger.
		waypoints = new List<AutoWayPoint>();
		var things = (AutoWayPoint[])FindObjectsOfType(typeof(AutoWayPoint));
		
		foreach(AutoWayPoint w in things)
		{
			waypoints.Add(w);
		}
		
		for(int t = 0; t < waypoints.Count; t++)
		{
			// Connections are built only after every point is in the list. A point can only link
			// to points that already exist.
			RecalculateConnectedWaypoints(waypoints[t]);
		}
	}
	
	/// <summary>
	/// Recalculates the waypoints the current waypoint is connected to.
	/// </summary>
	/// <param name='point'>
	/// The waypoint.
	/// </param>
	public virtual void RecalculateConnectedWaypoints(AutoWayPoint point)
	{
		point.connected = new List<AutoWayPoint>();
		
		for(var i = 0; i < waypoints.Count; i++)
		{
			if(waypoints[i] == null || waypoints[i] == point) continue;
			
			// Points link only within the same group. When either end has useOnlyIfVisible set, a
			// line check against waypointsMask must find no blocker.
			if(waypoints[i].groupName == point.groupName)
			{
				if(point.useOnlyIfVisible || waypoints[i].useOnlyIfVisible)
				{
					if(!Physics.Linecast( point.transform.position, waypoints[i].transform.position, waypointsMask.value))
					{
						point.connected.Add(waypoints[i]);
					}
				}
				else
				{
					point.connected.Add(waypoints[i]);
				}
			}
		}
		point.added = true;
	}
	
	/// <summary>
	/// Removes a specified waypoint from the waypoint list.
	/// </summary>
	/// <param name='point'>
	/// The waypoint.
	/// </param>
	public virtual void RemoveWaypointFromList(AutoWayPoint point)
	{
		for(var i = 0; i < waypoints.Count; i++)
		{
			// Removing while moving forward skips the element after each match. If one point is
			// listed twice in a row, the second copy stays.
			if(point == waypoints[i])
				waypoints.RemoveAt(i);
		}
		point.added = false;
	}
	
	/// <summary>
	/// Finds the closest waypoint from the list.
	/// </summary>
	/// <returns>
	/// The closest waypoint.
	/// </returns>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='name'>
	/// Waypoint group name.
	/// </param>
	public static AutoWayPoint FindClosest(Vector3 pos, string name)
	{
		// This starting value caps the search. A waypoint 100000 units away or more is never
		// returned, and null comes back when nothing is in range.
		System.Single dist = 100000.0f; //This float needs to be as big as possible so it can be overwritten. Would be nice to be able to do Infinity in here.
		AutoWayPoint retWay = null;
		
		for(var i = 0; i < waypoints.Count; i++)
		{
			if(waypoints[i] != null && name == waypoints[i].groupName)
			{
				var tempDist = Vector3.Distance(waypoints[i].transform.position, pos);
				
				if(tempDist < dist)
				{
					dist = tempDist;
					retWay = waypoints[i];
				}	
			}
		}
		
		return retWay;
	}
	
	/// <summary>
	/// Plays an AudioClip at a given position, volume, pitch and distance.
	/// </summary>
	/// <returns>
	/// A AudioSource created with the specified parameters.
	/// </returns>
	/// <param name='clip'>
	/// Audio clip to play.
	/// </param>
	/// <param name='audioMinDistance'>
	/// Audio min distance.
	/// </param>
	/// <param name='pitch'>
	/// Pitch.
	/// </param>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='volume'>
	/// Volume.
	/// </param>
	public static AudioSource PlayAudioClip(AudioClip clip, float audioMinDistance, float pitch, Vector3 position, float volume)
	{
		var go = new GameObject("One shot audio");
		go.transform.position = position;
		var source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.minDistance = audioMinDistance;
		source.pitch = pitch;
		source.Play();

		// The temporary object is destroyed after the clip length. If pitch is above 1, it lives
		// longer than the sound; if below 1, the sound is cut short. A null clip throws here.
		Destroy(go, clip.length);
		return source;
	}
}
