/*
 * Quest triggers control when a quest starts and when it is handed in, and a QuestStatus component
 * tracks the goals and decides when they are met. A Quest trigger checks the player's weapons,
 * inventory, sky time and recruits in that order, and when all of them pass it asks
 * LevelStatus.gameStatus to activate its quest. QuestStatus.Start records the kill and item
 * counters as a baseline, sets up an alternate or moved player and the intro, and then polls
 * CheckState on a timer. OnTriggerEnter runs the same goal checks on contact and shows a message
 * for the first goal not yet met. When useQuestGoal is set, completion only marks the quest
 * Completed and shows questGoal, and a Quest trigger with finishQuest then runs the final
 * QuestCompleted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Trigger volume that can start a quest, finish it, or both, depending on activateQuest and
/// finishQuest.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Quest")]
public class Quest : MonoBehaviour {
    /// <summary>
    /// Indices into player.weapons; every listed weapon must be owned before the quest can start.
    /// </summary>
    public int[] requiredWeapons;
    /// <summary>
    /// Indices into player.inventory; every listed item needs an amount above zero.
    /// </summary>
    public int[] requiredInventory;
    /// <summary>
    /// Sky time window. It is checked only when the minimum is above 0 or the maximum is below 1,
    /// so the defaults of 0 and 1 turn the check off.
    /// </summary>
    public float requiredMinTime;
    public float requiredMaxTime;
    public int requiredRecruits;
    /// <summary>
    /// When not empty, this replaces the generated text sent to the button controller as the new
    /// task for any failed requirement; the info text still shows the generated message.
    /// </summary>
    public string requiredText;
    public int questIndex;
    /// <summary>
    /// Passed to QuestActivated together with questIndex.
    /// </summary>
    public GameObject questToActivate;
    public bool activateQuest;
    public bool finishQuest;
    /// <summary>
    /// Defaults for a new component; serialized inspector values replace them.
    /// </summary>
    public Quest() {
        requiredMaxTime = 1f;
        requiredText = string.Empty;
        activateQuest = true;
        finishQuest = true;
    }

    public void OnTriggerEnter(Collider col) {
        var player = col.GetComponent<Player>();
        if (player == null) return;

        // The start path runs only while no quest is active. Otherwise, or once activateQuest has
        // been cleared, the finish check below is tried instead.
        if (activateQuest && !LevelStatus.gameStatus.IsAnyQuestActive()) {
            // Requirements are checked in order and the first failure returns, so the player is
            // told about one missing requirement at a time.
            if (requiredWeapons.Length > 0) {
                foreach (var requiredWeapon in requiredWeapons) {
                    if (!player.weapons[requiredWeapon].hasWeapon) {
                        var text = "To start the quest, get " + player.weapons[requiredWeapon].weaponName + " firstly";
                        player.InfoText (text);
                        LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", requiredText != string.Empty ? requiredText : text);
                        return;
                    }
                }
            }
            if (requiredInventory.Length > 0) {
                foreach (var requiredItem in requiredInventory) {
                    if (player.inventory[requiredItem].amount <= 0) {
                        var text = "To start the quest, get " + player.inventory[requiredItem].inventoryName + " firstly";
                        player.InfoText (text);
                        LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", requiredText != string.Empty ? requiredText : text);
                        return;
                    }
                }
            }
            if ( (requiredMinTime > 0) || (requiredMaxTime < 1) ) {
                bool isCorrectTime;
                // When the minimum is below the maximum, the window is a plain range. Otherwise it
                // wraps around: with a minimum of 0.75 and a maximum of 0.25, a time of 0.9 or 0.1
                // passes and 0.5 fails.
                if (requiredMinTime < requiredMaxTime)
                    isCorrectTime = (LevelStatus.skySystem.time > requiredMinTime) && (LevelStatus.skySystem.time < requiredMaxTime);
                else
                    isCorrectTime = (LevelStatus.skySystem.time > requiredMinTime) || (LevelStatus.skySystem.time < requiredMaxTime);

                if (!isCorrectTime) {
                    var text = "Return here between " + LevelStatus.skySystem.GetTime (requiredMinTime, false) + " and " + LevelStatus.skySystem.GetTime (requiredMaxTime, false);
                    player.InfoText (text);
                    LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", requiredText != string.Empty ? requiredText : text);
                    return;
                }
            }
            // This check is skipped when player.recruitFriend is null, so the recruit count cannot
            // block the quest in that case.
            if ( (requiredRecruits > 0) && (player.recruitFriend != null) && (player.recruitFriend.recruitedFriends.Count < requiredRecruits) ) {
                var text = "You need " + requiredRecruits + " recruits to start the quest";
                player.InfoText (text);
                LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", requiredText != string.Empty ? requiredText : text);
                return;
            }
            // Clearing activateQuest stops later entries from starting the quest again. A trigger
            // that does not also finish the quest has no further use and is destroyed.
            StartCoroutine(LevelStatus.gameStatus.QuestActivated(questIndex, questToActivate));
            activateQuest = false;
            if (!finishQuest) Spawner.Destroy(gameObject);
        }
        else if (finishQuest && GameStatus.currQuestIndex == questIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[questIndex].questState == QuestState.Completed) {
            StartCoroutine(LevelStatus.gameStatus.QuestCompleted());
            Spawner.Destroy(gameObject);
        }
    }
}

/// <summary>
/// Intro settings that QuestStatus.Start copies into levelStateMachine.intro.
/// </summary>
[System.Serializable]
public class QuestIntro
{
    /// <summary>
    /// NoIntro skips all intro setup in QuestStatus.Start.
    /// </summary>
    public IntroType introType;
    /*True if intro on quest start, false if on actual start*/
    public bool introOnQuestStart;
    /// <summary>
    /// Used only by IntroMovie intros.
    /// </summary>
    public string iPhoneMoviePath;
    /* Transform camera to play */
    public Transform introCamera;
    /* Time after which the camera will be exited or the player may skip it by clicking on the screen */
    public float introTime;
    /* True if hide the player and weapon when camera intro is active */
    public bool hidePlayer;
    /* True to load additional level after intro is shown */
    public string additionalLevel;
    public QuestIntro()
    {
        introType = IntroType.NoIntro;
        introOnQuestStart = true;
        iPhoneMoviePath = "Intro.mp4";
        additionalLevel = string.Empty;
    }
}

/* class AlternatePlayer will be used to save alternate player data */
[System.Serializable]
public class AlternatePlayer
{
    /// <summary>
    /// Swaps LevelStatus.player for levelStateMachine.alternatePlayer, but only when the level
    /// provides one.
    /// </summary>
    public bool useAlternatePlayer;
    /* Current weapon when alternate player starts playing */
    public int currentWeapon;
    /// <summary>
    /// Spawn point; only its position and Y rotation are applied. Without useAlternatePlayer it
    /// still moves the normal player here.
    /// </summary>
    public Transform position;
    /* True to load additional level when this alternate player will started playing */
    public string additionalLevel;
    public AlternatePlayer()
    {
        // Index into the player's weapons array of the only weapon left owned after the swap.
        currentWeapon = 1;
        additionalLevel = string.Empty;
    }
}

/*
    This script is used for checking quest goals and test if a quest is completed or not.
*/
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/QuestStatus")]
public class QuestStatus : MonoBehaviour {
    public string questNameToShow;
    /*
    Object to destroy after the quest is started
    */
    public GameObject questToDestroy;
    /*
    Need to kill all enemies to finish a quest
    */
    public bool needToKillAllEnemies;
    /// <summary>
    /// When questEnemies or questBosses is above zero, kills are counted from the baseline taken in
    /// Start instead of by scanning the respawners. For example, with wereEnemies at 10 and
    /// questEnemies at 5, the goal needs GameStatus.enemiesKilled to reach 15, and bosses must
    /// reach their own target too.
    /// </summary>
    public int questEnemies;
    public int questBosses;
    /* All enemy respawn scripts placed on a level*/
    public EnemyRespawn[] enemyRespawns;
    /* All mass enemy respawn scripts placed on a level*/
    public EnemyMassRespawn[] enemyMassRespawns;
    /*
    Need to take all items to finish a quest
    */
    public bool needToFindAllItems;
    /*
     Amount of needed items. Example: there are 20 items in a level, but only 3 you have to take to clear a mission 
    */
    public int itemsNeeded;
    /* All Pickup scripts placed on a level*/
    public Pickup[] itemsToFind;
    /*
    True if need to open all doors to complete a quest
    */
    public bool needToOpenAllDoors;
    /*
    True if need to destroy some level objects to complete a quest
    */
    public bool needToDestroyObjects;
    /* Some objects to destroy. For example, generator, destructible vehice, etc */
    public GameObject[] objectsToDestroy;
    /*
    Score rewarded at the end of a quest
    */
    public int questCompletionReward;
    /// <summary>
    /// Copied to levelStateMachine.negativeScore in Start.
    /// </summary>
    public int negativeScoreNeeded;
    /// <summary>
    /// Seconds between CheckState polls.
    /// </summary>
    public float updateInterval;
    public QuestIntro questIntro;
    public AlternatePlayer alternatePlayer;
    public bool useQuestGoal;
    public GameObject questGoal;
    private LevelStatus levelStateMachine;
    /*
    True if a quest was completed
    */
    private bool used;
    /// <summary>
    /// Becomes true once every respawner has finished spawning; CheckEnemies counts living enemies
    /// only after that.
    /// </summary>
    private bool allSpawned;
    /// <summary>
    /// Cached result that CheckEnemies returns.
    /// </summary>
    private bool enemiesKilled;
    /*
    Number of enemies on a level before start of a mission
    */
    private int wereEnemies;
    /// <summary>
    /// Boss and item baselines, taken in Start like wereEnemies.
    /// </summary>
    private int wereBosses;
    private int wereItems;

    public QuestStatus() {
        updateInterval = 0.5f;
        questIntro = new QuestIntro();
        alternatePlayer = new AlternatePlayer();
    }

    public IEnumerator Start ()
    {
		// Registers this component as the level's quest status and resets the scores for the
		// quest.
		LevelStatus.questStatus = this;
        levelStateMachine = (LevelStatus)FindObjectOfType (typeof(LevelStatus));
	    levelStateMachine.negativeScore.negativeScoreNeeded = negativeScoreNeeded;
        GameStatus.negativeScore = 0;
        GameStatus.questScore = questCompletionReward;
        if (questToDestroy != null)
            LevelStatus.questToDestroy = questToDestroy;
        if (questGoal != null) {
            // questGoal starts visible only when the stored state of the current quest has the
            // integer value 2.
            var gameQuestState = (int)LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState;
            questGoal.SetActive (gameQuestState == 2);
        }

        // The alternate player is used only if the level has one and this quest asks for it.
        if (levelStateMachine.alternatePlayer != null && alternatePlayer.useAlternatePlayer) {
            if (alternatePlayer.additionalLevel != string.Empty && GameStatus.addLevel != alternatePlayer.additionalLevel) {
                // Records the current additional level before another one is loaded.
                GameStatus.currAddLevel = GameStatus.addLevel;
                yield return StartCoroutine(levelStateMachine.LoadAdditionalLevel (alternatePlayer.additionalLevel));
            }
            // Keeps the normal player in currPlayer and disables it, then makes the alternate
            // player the active LevelStatus.player.
            levelStateMachine.currPlayer = LevelStatus.player;
            LevelStatus.player = levelStateMachine.alternatePlayer;
            levelStateMachine.currPlayer.gameObject.SetActive (false);
            LevelStatus.player.transform.position = alternatePlayer.position.position;
            // Only the Y angle of the spawn point is copied; the player's X and Z rotation stay as
            // they were.
            var rotY = alternatePlayer.position.rotation.eulerAngles.y;
            var rot = LevelStatus.player.transform.rotation;
            var euler = rot.eulerAngles;
            euler.y = rotY;
            rot.eulerAngles = euler;
            LevelStatus.player.transform.rotation = rot;

            LevelStatus.player.gameObject.SetActive (true);
            levelStateMachine.ChangeCamera (LevelStatus.player.camTransform);

            // Leaves only currentWeapon owned, and only if that slot has a weapon object; every
            // other slot loses its weapon.
            for (var i = 0; i < LevelStatus.player.weapons.Length; i++) {
                if (i == alternatePlayer.currentWeapon) {
                    LevelStatus.player.weapons[i].hasWeapon = LevelStatus.player.weapons[i].weapon != null;
                    LevelStatus.player.currentWeapon = LevelStatus.player.FindPrimary (i);
                    LevelStatus.player.BroadcastMessage ("SelectCurrentWeapon", LevelStatus.player.currentWeapon, SendMessageOptions.DontRequireReceiver);
                }
                else LevelStatus.player.weapons[i].hasWeapon = false;
            }
            // The alternate player starts with hit points, oxygen, food and armor all at their
            // maximum.
            LevelStatus.player.playerHealth.hitPoints = LevelStatus.player.playerHealth.maximumHitPoints;
            LevelStatus.player.playerHealth.oxigenAmount = LevelStatus.player.playerHealth.maxOxigenAmount;
            LevelStatus.player.playerHealth.foodAmount = LevelStatus.player.playerHealth.maxFoodAmount;
            LevelStatus.player.playerHealth.armor = LevelStatus.player.playerHealth.maxArmor;
            BackgroundMusic backgroundMusic = (BackgroundMusic)FindObjectOfType (typeof(BackgroundMusic));
            if (backgroundMusic != null)
                backgroundMusic.ResetMusic();
        } else if (alternatePlayer.position != null) {
            if (alternatePlayer.additionalLevel != string.Empty && GameStatus.addLevel != alternatePlayer.additionalLevel) {
                yield return StartCoroutine(levelStateMachine.LoadAdditionalLevel (alternatePlayer.additionalLevel));
            }
            LevelStatus.player.gameObject.SetActive (false);
            LevelStatus.player.transform.position = alternatePlayer.position.position;
            var rotY = alternatePlayer.position.rotation.eulerAngles.y;
            var rot = LevelStatus.player.transform.rotation;
            var euler = rot.eulerAngles;
            euler.y = rotY;
            rot.eulerAngles = euler;
            LevelStatus.player.transform.rotation = rot;
            // The player stays hidden only for a camera intro played at quest start with
            // hidePlayer set.
            if (questIntro.introType != IntroType.IntroCamera || !questIntro.introOnQuestStart || !questIntro.hidePlayer)
                LevelStatus.player.gameObject.SetActive (true);
        }

        if (questIntro.introType != IntroType.NoIntro) {
            levelStateMachine.intro.introTime = questIntro.introTime;
            levelStateMachine.intro.hidePlayer = questIntro.hidePlayer;
        }
        if (questIntro.introType == IntroType.IntroMovie) {
            levelStateMachine.intro.iPhoneMoviePath = questIntro.iPhoneMoviePath;
            // The movie plays now only for quest-start intros; otherwise only its path is stored.
            if (questIntro.introOnQuestStart)
                levelStateMachine.PlayIntroMovie ();
        }
        else if (questIntro.introType == IntroType.IntroCamera) {
            levelStateMachine.intro.introCamera = questIntro.introCamera;
            levelStateMachine.intro.additionalLevel = questIntro.additionalLevel;
            // A camera intro that is not played at quest start has its camera object disabled
            // here.
            if (!questIntro.introOnQuestStart && questIntro.introCamera != null)
                questIntro.introCamera.gameObject.SetActive (false);
            if (questIntro.introOnQuestStart)
                StartCoroutine (levelStateMachine.PlayIntroCamera ());
        }

        // Polling runs only if some goal is set. The baselines make per-quest counts ignore kills
        // and items from before this quest.
        if (needToKillAllEnemies || needToFindAllItems || needToOpenAllDoors || needToDestroyObjects) {
            wereEnemies = GameStatus.enemiesKilled;
            wereBosses = GameStatus.bossesKilled;
            wereItems = GameStatus.itemsFound;
            // A random first delay within one interval spreads the first call.
            var invokeTime = UnityEngine.Random.Range (0, updateInterval);
            InvokeRepeating ("CheckState", invokeTime, updateInterval);
        }
        StartCoroutine (ShowQuestName ());

        yield break;
    }

    /*
        This function is called when Player enters box collider.
        It is used for finishing a mission if all conditions were completed.
    */
    public void OnTriggerEnter(Collider col) {
        // used blocks any second completion from this trigger or from polling.
        if (used) return;
        var player = col.GetComponent<Player>();
        if (player == null) return;

        // Goals are checked in the same order as CheckState, and only the first unmet goal shows
        // its message. Enemies are counted when questEnemies or questBosses is set; otherwise
        // CheckEnemies decides.
        if ( needToKillAllEnemies && !((questEnemies > 0 || questBosses > 0) ? (GameStatus.enemiesKilled >= wereEnemies + questEnemies) && (GameStatus.bossesKilled >= wereBosses + questBosses) : CheckEnemies()) ) {
            var message = "Not all enemies were killed yet";
            player.InfoText (message);
            LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", message);
        }
        else if (needToFindAllItems && (itemsNeeded <= 0 ? !CheckItems () : GameStatus.itemsFound < wereItems + itemsNeeded)) {
            var message = "Not all items were found yet";
            player.InfoText (message);
            LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", message);
            return;
        }
        else if (needToOpenAllDoors && (!LevelStatus.player.firstKeyUsed || !LevelStatus.player.secondKeyUsed || !LevelStatus.player.thirdKeyUsed)) {
            var message = "Not all doors were opened yet";
            player.InfoText (message);
            LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", message);
            return;
        }
        else if (needToDestroyObjects && !CheckObjects ()) {
            var message = "Not all required objects were destroyed yet";
            player.InfoText (message);
            LevelStatus.buttonController.SendMessage ("SetNewTaskDelayed", message);
            return;
        }
        else {
            QuestCompleted ();
            used = true;
        }
    }

    /*
    Check if all conditions were completed
    */
    public void CheckState() {
        // Each nested test passes when its goal is not required or is already met. On completion,
        // polling stops and used blocks OnTriggerEnter.
        if (!used) {
            if (!needToKillAllEnemies || ((questEnemies > 0 || questBosses > 0) ? (GameStatus.enemiesKilled >= wereEnemies + questEnemies) && (GameStatus.bossesKilled >= wereBosses + questBosses) : CheckEnemies ()))
                if (!needToFindAllItems || (itemsNeeded <= 0 ? CheckItems () : GameStatus.itemsFound >= wereItems + itemsNeeded))
                    if (!needToOpenAllDoors || (LevelStatus.player.firstKeyUsed && LevelStatus.player.secondKeyUsed && LevelStatus.player.thirdKeyUsed))
                        if (!needToDestroyObjects || CheckObjects ()) {
                            QuestCompleted ();
                            CancelInvoke();
                            used = true;
                        }
        }
    }

    /*
    After a mission was finished
    */
    public void QuestCompleted() {
        // With useQuestGoal, this marks the current quest Completed and shows questGoal so a Quest
        // trigger can hand it in; otherwise the quest is finished at once.
        if (useQuestGoal) {
            LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState = QuestState.Completed;
            if (questGoal != null) questGoal.SetActive(true);
        } else
            StartCoroutine(LevelStatus.gameStatus.QuestCompleted());
    }

    /*
    Check if all enemies were killed
    */
    public bool CheckEnemies() {
        // Works in two phases across calls: it first waits until every respawner is done spawning,
        // then counts living enemies. The call that first sets allSpawned returns the cached
        // enemiesKilled, which is still false, so completion is only seen on a later call.
        if (!allSpawned) {
            var spawnedOutside = true;
            // Spawning is not finished while any respawner still has wasOutside set, or any mass
            // respawner is below its numberOfEnemies.
            for (var i = 0; i < enemyRespawns.Length; i++)
                if (enemyRespawns[i].wasOutside)
                    spawnedOutside = false;
            for (var i = 0; i < enemyMassRespawns.Length; i++)
                if (enemyMassRespawns[i].respawnedEnemies < enemyMassRespawns[i].numberOfEnemies)
                    spawnedOutside = false;
            allSpawned = spawnedOutside;
        }
        else {
            var isKilled = true;
            // Any entry left in a respawner's arr list counts as a living enemy.
            for (var i = 0; i < enemyRespawns.Length; i++)
                if (enemyRespawns[i].arr.Count > 0)
                    isKilled = false;
            for (var i = 0; i < enemyMassRespawns.Length; i++)
                if (enemyMassRespawns[i].arr.Count > 0)
                    isKilled = false;
            enemiesKilled = isKilled;
        }

        return enemiesKilled;
    }

    /// <summary>
    /// An item counts as found once its Pickup reference compares equal to null, as a destroyed
    /// Unity object does. An empty array passes at once.
    /// </summary>
    public bool CheckItems() {
        foreach (var item in itemsToFind)
            if (item != null) return false;
        return true;
    }

    /// <summary>
    /// Same null test as CheckItems, applied to objectsToDestroy.
    /// </summary>
    public bool CheckObjects() {
        foreach (var obj in objectsToDestroy)
            if (obj != null) return false;
        return true;
    }

    public IEnumerator ShowQuestName() {
        // Yielding a plain value waits one frame before the name is set and shown.
        yield return (Time.timeSinceLevelLoad > 0);

        GameStatus.currentLevelName = questNameToShow;
        StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
    }
}
