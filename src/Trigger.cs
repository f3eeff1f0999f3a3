/*
 * Waits for one configured condition and then runs one configured action, either against
 * actionObject or against level-wide state. The condition can be a key press near the player, a
 * timer, a collision, key, item or quest state, player death, pause, damage-tagged objects
 * vanishing, a respawn wave being cleared, a new sky-system day, or enable/disable. Start caches
 * transforms and baselines, Update polls most conditions every frame, Unity callbacks and Detonate
 * handle the rest, and CheckRespawn runs on a one-second repeating invoke. Every path ends in the
 * Action coroutine, where the busy and used flags stop overlapping runs and end further runs after
 * one-time actions.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Trigger")]
public class Trigger : MonoBehaviour
{
    /// <summary>
    /// Selects which condition fires the trigger; Start, Update, OnTriggerEnter, OnEnable,
    /// OnDisable and Detonate each branch on it.
    /// </summary>
    public TriggerType triggerType = TriggerType.ActionKey;

    /// <summary>
    /// Compared with GameStatus.itemsFound for ItemFound and with currQuestIndex for the quest
    /// conditions. In PlayAudio, a value of 0 makes the clip's volume follow GameStatus.musicVolume
    /// every frame.
    /// </summary>
    public int foundItemNumber = 1;

    public ActionType actionType = ActionType.PlayAudio;

    /// <summary>
    /// Seconds Action waits between the trigger sound and the action sound plus effect;
    /// NewLevelTask also passes it to SetNewTask.
    /// </summary>
    public float actionDelay = 0f;

    /// <summary>
    /// Target of most actions. When it is empty, OnEnable and Action try GameObject.Find(infoText),
    /// unless infoText is empty or the default text, or the action uses infoText as text or as a
    /// message name.
    /// </summary>
    public GameObject actionObject;

    public AudioClip triggerSound = null;

    public AudioClip actionSound;

    /// <summary>
    /// Maximum distance, in world units, between this object and the player at which the Action
    /// button fires an ActionKey trigger.
    /// </summary>
    public float actionKeyDistance = 1.5f;

    /// <summary>
    /// Seconds Start waits before running Action for a FromStart trigger.
    /// </summary>
    public float fromStartDelay = 15f;

    /// <summary>
    /// Used far beyond volume: it is the new volume for AudioChangeVolTrigger. It is rounded to an
    /// int for quest index, recruits, max friends, max enemies, AI zone and score. It is clamped to
    /// 0..1 for SetTime, and it is the fallback duration in seconds for AnimatedCamera.
    /// </summary>
    public float audioNewVolume = 0f;

    /// <summary>
    /// Also used as a general flag: it is the argument for OpenDoors and CloseDoors and the value
    /// for Doors.useTrigger. In PlayAudio it hides the object named by infoText while the clip
    /// plays.
    /// </summary>
    public bool animCameraHidesPlayer = false;

    /// <summary>
    /// Shown text, message name for BroadcastMessage, task text, or name of an object to look up.
    /// The default "MISSION FAILED" is treated as "no object name" by every lookup.
    /// </summary>
    public string infoText = "MISSION FAILED";

    public bool oneTimeUse = false;

    /// <summary>
    /// Cached transform of this object, set in Start only for OnSetActive and ActionKey;
    /// CanSeeTarget reads it, and OnEnable treats null as "Start has not run yet".
    /// </summary>
    private Transform t;

    /// <summary>
    /// Player transform, cached in Start for ActionKey; CanSeeTarget measures distance and line of
    /// sight to it.
    /// </summary>
    private Transform target;

    /// <summary>
    /// First phase of AllSpawnEnemiesKilled: becomes true once CheckRespawn sees the wave spawned,
    /// and only then are kills counted.
    /// </summary>
    private bool allSpawned = false;

    /// <summary>
    /// Second phase: true once the spawned list is empty; it makes CheckRespawn fire Action.
    /// </summary>
    private bool enemiesKilled = false;

    /// <summary>
    /// Edge latch for level-state conditions, so Action runs once per transition into the state and
    /// re-arms only when the state clears and the trigger is not used.
    /// </summary>
    private bool triggered = false;

    /// <summary>
    /// Once true, Action returns at once and OnTriggerEnter ignores collisions; set by oneTimeUse
    /// and by several one-shot actions.
    /// </summary>
    private bool used = false;

    /// <summary>
    /// True while an Action run is in progress, including multi-frame waits, so conditions polled
    /// every frame cannot start overlapping runs.
    /// </summary>
    private bool busy = false;

    /// <summary>
    /// Baseline volume of actionObject's AudioSource, captured in Start; AudioChangeVolTrigger
    /// toggles between it and audioNewVolume.
    /// </summary>
    private float currentvolume;

    /// <summary>
    /// Reused counter: the highest seen count of Damage-tagged objects in OnDamage, and the last
    /// seen sky day for OnNextDayStarted.
    /// </summary>
    private int getDamageFrom = 0;

    /// <summary>
    /// Seconds left in an AnimatedCamera run; Update sets it to 0 to skip the rest of the sequence.
    /// </summary>
    private float timeout = 0f;

    /// <summary>
    /// Touch input can skip the camera only after this time, which is 2 seconds after the camera
    /// starts.
    /// </summary>
    private float endTime = 0f;

    /// <summary>
    /// Frame on which the camera started, so the same Action press that triggered an ActionKey
    /// camera cannot skip it on that frame.
    /// </summary>
    private int cameraStartFrame = -1;

    private Radar radar;

    private EnemyRespawn enemyRespawn;

    private EnemyMassRespawn enemyMassRespawn;

    /// <summary>
    /// Runs as a coroutine so FromStart can wait; OnEnable may also start it early for OnSetActive,
    /// because OnEnable runs before Start.
    /// </summary>
    public virtual IEnumerator Start()
    {
        // The baseline is captured before any toggle, so the first AudioChangeVolTrigger run
        // compares against the authored volume.
        if (actionType == ActionType.AudioChangeVolTrigger && actionObject != null && actionObject.GetComponent<AudioSource>() != null)
        {
            currentvolume = actionObject.GetComponent<AudioSource>().volume;
        }
        if (triggerType == TriggerType.OnSetActive || triggerType == TriggerType.ActionKey)
        {
            t = transform;
        }
        if (triggerType == TriggerType.ActionKey)
        {
            target = LevelStatus.player.playerTransform;
        }
        else if (triggerType == TriggerType.FromStart)
        {
            // The delay happens inside Start, so the action runs fromStartDelay seconds after the
            // component starts.
            yield return new WaitForSeconds(fromStartDelay);
            StartCoroutine(Action());
        }
        else if (triggerType == TriggerType.OnDamage)
        {
            // Starts the polling loop that watches Damage-tagged objects until one disappears.
            StartCoroutine(OnDamage());
        }
        else if (triggerType == TriggerType.AllSpawnEnemiesKilled)
        {
            if (actionObject != null)
            {
                // Either respawner component, or both, may sit on actionObject; CheckRespawn reads
                // whichever is found.
                enemyRespawn = actionObject.GetComponent<EnemyRespawn>();
            }
            if (actionObject != null)
            {
                enemyMassRespawn = actionObject.GetComponent<EnemyMassRespawn>();
            }
        }
        else if (triggerType == TriggerType.OnStartQuestNumber)
        {
            // Fires once at start if the current quest index has already reached foundItemNumber;
            // for example, with foundItemNumber 2 it fires at index 3 but not at index 1.
            if (GameStatus.currQuestIndex >= foundItemNumber)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.OnNextDayStarted)
        {
            // Records the starting day so Update fires only when the day changes.
            getDamageFrom = LevelStatus.skySystem.day;
        }
    }

    /// <summary>
    /// Key and item conditions here have no latch, so they call Action every frame while true; busy
    /// makes those calls return, and without oneTimeUse the action repeats as soon as the previous
    /// run ends.
    /// </summary>
    public virtual void Update()
    {
        if (triggerType == TriggerType.ActionKey)
        {
            // The button press and the player's action flag both require line of sight through
            // CanSeeTarget.
            if (Input.GetButtonDown("Action") || LevelStatus.player.action)
            {
                if (CanSeeTarget())
                {
                    StartCoroutine(Action());
                }
            }
        }
        else if (triggerType == TriggerType.PlayerHasFirstKey)
        {
            if (LevelStatus.player.hasFirstKey)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerUsedFirstKey)
        {
            if (LevelStatus.player.firstKeyUsed)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerHasSecondKey)
        {
            if (LevelStatus.player.hasSecondKey)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerUsedSecondKey)
        {
            if (LevelStatus.player.secondKeyUsed)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerHasThirdKey)
        {
            if (LevelStatus.player.hasThirdKey)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerUsedThirdKey)
        {
            if (LevelStatus.player.thirdKeyUsed)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.ItemFound)
        {
            // Uses exact equality, so with foundItemNumber 3 the trigger fires while three items
            // are found and stops once a fourth is found.
            if (GameStatus.itemsFound == foundItemNumber)
            {
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.PlayerDetectedEnemy)
        {
            // Fires on the frame detection starts; the latch blocks repeats while detection lasts.
            if (!triggered && LevelStatus.player.playerSpeech.wasDetected)
            {
                triggered = true;
                StartCoroutine(Action());
            }
            else if (!used && triggered && !LevelStatus.player.playerSpeech.wasDetected)
            {
                // Re-arms when detection ends, so the next detection fires again unless the
                // trigger is used.
                triggered = false;
            }
        }
        else if (triggerType == TriggerType.OnQuestActivate)
        {
            // Fires when the quest at foundItemNumber is current and in the Activated state.
            if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated)
            {
                triggered = true;
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.OnQuestComplete)
        {
            // Also requires that the quest's number equals completedQuestsCounter and that its
            // state is Done.
            if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number == LevelStatus.gameStatus.completedQuestsCounter && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
            {
                triggered = true;
                StartCoroutine(Action());
            }
        }
        else if (triggerType == TriggerType.OnPlayerDeath)
        {
            if (!triggered && LevelStatus.player.isDead)
            {
                triggered = true;
                StartCoroutine(Action());
            }
            else if (!used && triggered && !LevelStatus.player.isDead)
            {
                triggered = false;
            }
        }
        else if (triggerType == TriggerType.OnGamePaused)
        {
            // A timeScale of zero is taken as the paused state; the latch re-arms once time runs
            // again.
            if (!triggered && Time.timeScale == 0f)
            {
                triggered = true;
                StartCoroutine(Action());
            }
            else if (!used && triggered && Time.timeScale != 0f)
            {
                triggered = false;
            }
        }
        else if (triggerType == TriggerType.OnNextDayStarted)
        {
            // Any change of day fires, including a jump of several days, and the new day becomes
            // the baseline.
            if (getDamageFrom != LevelStatus.skySystem.day)
            {
                getDamageFrom = LevelStatus.skySystem.day;
                StartCoroutine(Action());
            }
        }
        // While an AnimatedCamera run has time left, the return key or Action button skips it,
        // except on its start frame. A touch skips it only after endTime. Zeroing timeout ends the
        // wait loop in Action on its next frame.
        if (!(timeout <= 0f) && Time.frameCount != cameraStartFrame && ((Input.GetKeyDown("return") || Input.GetButtonDown("Action")) || (Input.touchCount > 0 && !(Time.time <= endTime))))
        {
            timeout = 0f;
        }
    }

    /// <summary>
    /// Reacts only for OnCollide triggers that are not used, and only to colliders whose object has
    /// a Player component.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (triggerType != TriggerType.OnCollide || used)
        {
            return;
        }
        if (col.GetComponent<Player>() == null)
        {
            return;
        }
        StartCoroutine(Action());
    }

    public virtual void OnEnable()
    {
        // Same name lookup as in Action, so actionObject is resolved as soon as the component is
        // enabled.
        if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED")
        {
            actionObject = GameObject.Find(infoText);
        }
        if (triggerType == TriggerType.OnSetActive)
        {
            // A null t means Start has not run yet, so its setup is run here before Action needs
            // it.
            if (t == null)
            {
                StartCoroutine(Start());
            }
            StartCoroutine(Action());
        }
        if (triggerType == TriggerType.AllSpawnEnemiesKilled)
        {
            // Resets both phases and polls once a second; the random first delay of 0 to 1 second
            // spreads the checks of many triggers over different frames.
            allSpawned = false;
            enemiesKilled = false;
            InvokeRepeating("CheckRespawn", UnityEngine.Random.Range(0f, 1f), 1f);
        }
        if (triggerType == TriggerType.OnNextDayStarted && LevelStatus.skySystem != null)
        {
            // Re-baselines the day on each enable, so days passed while disabled do not fire at
            // once.
            getDamageFrom = LevelStatus.skySystem.day;
        }
    }

    public virtual void OnDisable()
    {
        if (triggerType == TriggerType.OnDisable && actionObject != null)
        {
            // OnDisable triggers send an "Action" message to actionObject instead of running their
            // own Action.
            actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
        }
        // Stops the CheckRespawn polling, and clears busy so a run in progress when disabled does
        // not block the next Action.
        CancelInvoke();
        busy = false;
    }

    /// <summary>
    /// Polls every 0.2 to 0.5 seconds. getDamageFrom keeps the highest count of Damage-tagged
    /// objects, and the trigger fires when the count falls below it. For example, 0 then 3 objects
    /// sets the maximum to 3, and dropping to 2 fires. With no tagged objects ever present, it
    /// never fires.
    /// </summary>
    public virtual IEnumerator OnDamage()
    {
        while (true)
        {
            GameObject[] damageArray = null;
            damageArray = GameObject.FindGameObjectsWithTag("Damage");
            if (getDamageFrom < damageArray.Length)
            {
                getDamageFrom = damageArray.Length;
            }
            else if (getDamageFrom > damageArray.Length)
            {
                StartCoroutine(Action());
                // Action has already passed its guard when StartCoroutine returns, so marking used
                // here only blocks later runs.
                used = true;
                break;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
        }
    }

    /// <summary>
    /// Message target: BroadcastMsgDetonate actions on other triggers send "Detonate", which chains
    /// them to OnDetonate triggers.
    /// </summary>
    public virtual void Detonate()
    {
        if (triggerType == TriggerType.OnDetonate)
        {
            StartCoroutine(Action());
        }
    }

    /// <summary>
    /// Two-phase check. First, it waits until the wave is spawned: EnemyRespawn counts when
    /// wasOutside is false and arr is non-empty, and EnemyMassRespawn counts when respawnedEnemies
    /// equals numberOfEnemies. Then it waits until arr is empty. If both components exist, either
    /// one can satisfy a phase.
    /// </summary>
    public virtual void CheckRespawn()
    {
        if (!allSpawned)
        {
            var flag = false;
            if (enemyRespawn != null)
            {
                if (!enemyRespawn.wasOutside)
                {
                    if (0 < enemyRespawn.arr.Count)
                    {
                        flag = true;
                    }
                }
            }
            if (enemyMassRespawn != null)
            {
                if (enemyMassRespawn.respawnedEnemies == enemyMassRespawn.numberOfEnemies)
                {
                    flag = true;
                }
            }
            // With neither component present, allSpawned stays false and the trigger never fires.
            allSpawned = flag;
        }
        else
        {
            var flag = false;
            if (enemyRespawn != null)
            {
                if (enemyRespawn.arr.Count == 0)
                {
                    flag = true;
                }
            }
            if (enemyMassRespawn != null)
            {
                if (enemyMassRespawn.arr.Count == 0)
                {
                    flag = true;
                }
            }
            enemiesKilled = flag;
        }
        // Stops polling and fires. Unless oneTimeUse is set, polling is restarted through
        // ReEnableScript, which resets both phases by calling OnEnable.
        if (enemiesKilled)
        {
            CancelInvoke("CheckRespawn");
            StartCoroutine(Action());
            if (!oneTimeUse)
            {
                StartCoroutine(ReEnableScript());
            }
        }
    }

    /// <summary>
    /// Unity treats a yielded bool like yield return null, so each yield here pauses one frame
    /// before OnEnable restarts the respawn polling.
    /// </summary>
    public virtual IEnumerator ReEnableScript()
    {
        if (enemyRespawn != null)
        {
            yield return enemyRespawn.wasOutside;
        }
        if (enemyMassRespawn != null)
        {
            yield return enemyMassRespawn.wasOutside;
        }
        yield return !busy;
        OnEnable();
    }

    /// <summary>
    /// Order of a run: guard, busy set, trigger sound, delay, action sound, actionObject lookup,
    /// the chosen action, then busy cleared and used set if oneTimeUse. PlayAudio and
    /// AnimatedCamera span many frames and keep busy true throughout; the other actions finish
    /// within the frame.
    /// </summary>
    public virtual IEnumerator Action()
    {
        // Compared with activeSelf in ActiveInactiveTrigger.
        bool x = true;
        if (used || busy)
        {
            yield break;
        }
        busy = true;
        // Both sounds share this object's AudioSource, so the action sound replaces the trigger
        // sound if that is still playing.
        if (triggerSound != null && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().clip = triggerSound;
            GetComponent<AudioSource>().Play();
        }
        if (actionDelay > 0f)
        {
            yield return new WaitForSeconds(actionDelay);
        }
        if (actionSound != null && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().clip = actionSound;
            GetComponent<AudioSource>().Play();
        }
        // The lookup runs again at action time, so an object that exists only by then can still be
        // found by name.
        if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED")
        {
            actionObject = GameObject.Find(infoText);
        }
        var i = 0;
        if (actionType == ActionType.PlayAudio)
        {
            // A source that is already playing is left alone; only an idle source is started and
            // waited on.
            AudioSource au = null;
            if (actionObject != null)
            {
                if (actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        au = actionObject.GetComponent<AudioSource>();
                    }
                }
            }
            GameObject disabledObject = null;
            // The object named by infoText is hidden for the length of the clip and shown again
            // afterwards.
            if (animCameraHidesPlayer && infoText != string.Empty && infoText != "MISSION FAILED")
            {
                disabledObject = GameObject.Find(infoText);
            }
            if (au != null)
            {
                au.Play();
                if (disabledObject != null)
                {
                    disabledObject.SetActive(false);
                }
                // Counts the clip length down by deltaTime, so the run stays busy until the clip
                // ends; a 4-second clip at 60 fps waits about 240 frames.
                var auTime = au.clip.length;
                while (auTime > 0f)
                {
                    auTime -= Time.deltaTime;
                    if (foundItemNumber == 0)
                    {
                        au.volume = GameStatus.musicVolume;
                    }
                    yield return null;
                }
                if (disabledObject != null)
                {
                    disabledObject.SetActive(true);
                }
            }
            Check();
        }
        else if (actionType == ActionType.StopAudio)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<AudioSource>() != null)
                {
                    if (actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Stop();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.AudioPlayStopTrigger)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<AudioSource>().Stop();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.AudioPlayPauseTrigger)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<AudioSource>().Pause();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.AudioChangeVolTrigger)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<AudioSource>() != null)
                {
                    // If the source is stopped, it is started without a volume change. Otherwise
                    // the volume toggles: with a baseline of 0.8 and audioNewVolume 0.2, runs
                    // alternate 0.8 to 0.2, then 0.2 to 0.8.
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else if (actionObject.GetComponent<AudioSource>().volume == currentvolume)
                    {
                        actionObject.GetComponent<AudioSource>().volume = audioNewVolume;
                    }
                    else
                    {
                        actionObject.GetComponent<AudioSource>().volume = currentvolume;
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.PlayAnimation)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<Animation>() != null)
                {
                    if (!actionObject.GetComponent<Animation>().isPlaying)
                    {
                        actionObject.GetComponent<Animation>().Play();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.StopAnimation)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<Animation>() != null)
                {
                    if (actionObject.GetComponent<Animation>().isPlaying)
                    {
                        actionObject.GetComponent<Animation>().Stop();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.AnimationPlayStopTrigger)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<Animation>() != null)
                {
                    if (!actionObject.GetComponent<Animation>().isPlaying)
                    {
                        actionObject.GetComponent<Animation>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<Animation>().Stop();
                    }
                }
            }
            Check();
        }
        else if (actionType == ActionType.SetActive)
        {
            if (actionObject != null)
            {
                actionObject.SetActive(true);
            }
            Check();
        }
        else if (actionType == ActionType.SetInactive)
        {
            if (actionObject != null)
            {
                actionObject.SetActive(false);
            }
            Check();
        }
        else if (actionType == ActionType.ActiveInactiveTrigger)
        {
            if (actionObject != null)
            {
                // Toggles the object's own active flag; activeSelf ignores whether its parents are
                // active.
                if (actionObject.activeSelf == x)
                {
                    actionObject.SetActive(false);
                }
                else
                {
                    actionObject.SetActive(true);
                }
            }
            Check();
        }
        else if (actionType == ActionType.BroadcastMsgDetonate)
        {
            if (actionObject != null)
            {
                // Reaches Detonate on every component of actionObject and its children, firing any
                // OnDetonate triggers there.
                actionObject.BroadcastMessage("Detonate", SendMessageOptions.DontRequireReceiver);
            }
            Check();
        }
        else if (actionType == ActionType.DestroyObject)
        {
            Check();
            // Destroys actionObject, or this trigger's own object when actionObject is empty; used
            // then blocks any further run.
            Spawner.Destroy(!(actionObject != null) ? gameObject : actionObject);
            used = true;
        }
        else if (actionType == ActionType.InfoText)
        {
            LevelStatus.player.InfoText(infoText);
        }
        else if (actionType == ActionType.GameOver)
        {
            LevelStatus.player.InfoText(infoText);
            // Shows infoText, which defaults to "MISSION FAILED", then starts the pause menu's
            // game-over routine.
            StartCoroutine(LevelStatus.pauseMenu.GameOver(true));
        }
        else if (actionType == ActionType.PlayIntroMovie)
        {
            LevelStatus.player.levelStateMachine.PlayIntroMovie();
        }
        else if (actionType == ActionType.PlayIntroCamera)
        {
            StartCoroutine(LevelStatus.player.levelStateMachine.PlayIntroCamera());
        }
        else if (actionType == ActionType.OpenLevelStatusGate)
        {
            StartCoroutine(LevelStatus.player.levelStateMachine.OpenGate());
        }
        else if (actionType == ActionType.AnimatedCamera)
        {
            Check();
            if (actionObject != null)
            {
                if (infoText != string.Empty)
                {
                    LevelStatus.player.InfoText(infoText);
                }
                // Remembers the active camera so it can be restored after the sequence.
                var currCam = LevelStatus.currCamera;
                LevelStatus.player.levelStateMachine.ChangeCamera(actionObject.transform);
                LevelStatus.pauseMenu.HideGUI(true);
                if (animCameraHidesPlayer)
                {
                    LevelStatus.player.HidePlayer(true);
                }
                Animation aa;
                aa = actionObject.GetComponent<Animation>();
                // Duration is the Animation clip length, or audioNewVolume seconds without a clip;
                // for example, no clip and a value of 5 gives 5 seconds.
                timeout = (aa != null && aa.clip != null) ? aa.clip.length : audioNewVolume;
                endTime = Time.time + 2f;
                cameraStartFrame = Time.frameCount;
                // Update may zero timeout to end this loop early.
                while (timeout > 0f)
                {
                    timeout -= Time.deltaTime;
                    yield return null;
                }
                // If the player died during the sequence, the GUI, the player's visibility and the
                // camera are left as they are.
                if (!LevelStatus.player.isDead)
                {
                    LevelStatus.pauseMenu.HideGUI(false);
                    if (animCameraHidesPlayer)
                    {
                        LevelStatus.player.HidePlayer(false);
                    }
                    LevelStatus.player.levelStateMachine.ChangeCamera(currCam);
                }
            }
        }
        else if (actionType == ActionType.LevelCompleted)
        {
            LevelStatus.player.LevelCompleted();
            used = true;
        }
        else if (actionType == ActionType.SetNewRadarTarget)
        {
            // Uses the first Radar found in the scene; an empty actionObject clears its target.
            radar = (Radar) UnityEngine.Object.FindObjectOfType(typeof(Radar));
            radar.target = !(actionObject != null) ? null : actionObject.transform;
        }
        else if (actionType == ActionType.ActivateQuest)
        {
            // Activates only when no quest is active; the quest index is audioNewVolume rounded,
            // so 2.4 gives 2.
            if (!LevelStatus.gameStatus.IsAnyQuestActive())
            {
                StartCoroutine(LevelStatus.gameStatus.QuestActivated(Mathf.RoundToInt(audioNewVolume), actionObject));
                used = true;
            }
        }
        else if (actionType == ActionType.CompleteQuest)
        {
            // Completes only when the current quest index matches the rounded audioNewVolume and
            // the quest is Activated or Completed.
            if (GameStatus.currQuestIndex == Mathf.RoundToInt(audioNewVolume))
            {
                if (LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated || LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Completed)
                {
                    if (actionObject != null)
                    {
                        // Hands actionObject to LevelStatus.questToDestroy.
                        LevelStatus.questToDestroy = actionObject;
                    }
                    StartCoroutine(LevelStatus.gameStatus.QuestCompleted());
                    used = true;
                }
            }
        }
        else if (actionType == ActionType.PlayerHungerOn)
        {
            LevelStatus.player.playerHealth.hungerDamage = true;
            used = true;
        }
        else if (actionType == ActionType.PlayerHungerOff)
        {
            LevelStatus.player.playerHealth.hungerDamage = false;
            used = true;
        }
        else if (actionType == ActionType.SetRecruitNumber)
        {
            LevelStatus.player.recruitFriend.recruits = Mathf.RoundToInt(audioNewVolume);
        }
        else if (actionType == ActionType.SetMaxLevelFriends)
        {
            LevelStatus.maxFriends = Mathf.RoundToInt(audioNewVolume);
        }
        else if (actionType == ActionType.SetMaxLevelEnemies)
        {
            LevelStatus.maxEnemies = Mathf.RoundToInt(audioNewVolume);
        }
        else if (actionType == ActionType.BroadcastMessage)
        {
            if (actionObject != null)
            {
                actionObject.BroadcastMessage(infoText, SendMessageOptions.DontRequireReceiver);
            }
            Check();
        }
        else if (actionType == ActionType.AddLevelScore)
        {
            if (infoText != string.Empty)
            {
                LevelStatus.player.InfoText(infoText);
            }
            // The second argument is true only when no text was shown.
            LevelStatus.player.levelStateMachine.LevelScore(Mathf.RoundToInt(audioNewVolume), infoText == string.Empty);
        }
        else if (actionType == ActionType.QuestCompletedMusic)
        {
            StartCoroutine(LevelStatus.gameStatus.QuestCompletedMusic());
        }
        else if (actionType == ActionType.NewLevelTask)
        {
            StartCoroutine(LevelStatus.buttonController.SetNewTask(infoText, true, actionDelay));
        }
        else if (actionType == ActionType.SetDefaultTask)
        {
            // Shows the current quest's task if any quest is active, otherwise the level's task.
            StartCoroutine(LevelStatus.buttonController.SetNewTask(!LevelStatus.gameStatus.IsAnyQuestActive() ? LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].levelTask : LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questTask, false, 0f));
        }
        else if (actionType == ActionType.CavesOn)
        {
            // Turning caves on hides actionObject, and turning them off shows it again.
            LevelStatus.skySystem.caves = true;
            LevelStatus.skySystem.soundsScript.SetInHouseEffect();
            if (actionObject != null)
            {
                actionObject.SetActive(false);
            }
        }
        else if (actionType == ActionType.CavesOff)
        {
            LevelStatus.skySystem.caves = false;
            LevelStatus.skySystem.soundsScript.SetInHouseEffect();
            if (actionObject != null)
            {
                actionObject.SetActive(true);
            }
        }
        else if (actionType == ActionType.InHouseOn)
        {
            // With an actionObject, InHouseOn only sends SetOutside(false) and leaves the global
            // flag alone; InHouseOff always clears the flag and then also notifies the object.
            if (actionObject != null)
            {
                actionObject.SendMessage("SetOutside", false, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                LevelStatus.skySystem.soundsScript.inHouse = true;
                LevelStatus.skySystem.soundsScript.SetInHouseEffect();
            }
        }
        else if (actionType == ActionType.InHouseOff)
        {
            LevelStatus.skySystem.soundsScript.inHouse = false;
            LevelStatus.skySystem.soundsScript.SetInHouseEffect();
            if (actionObject != null)
            {
                actionObject.SendMessage("SetOutside", true, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (actionType == ActionType.SetAIZone)
        {
            LevelStatus.aiZone = Mathf.RoundToInt(audioNewVolume);
        }
        else if (actionType == ActionType.SetPlayerAsEnemyForRespawn)
        {
            // Resolves the respawners on actionObject, makes the player their current enemy, and
            // sends ForceEnemy to every non-null enemy in their lists.
            Check();
            if (actionObject != null)
            {
                enemyRespawn = actionObject.GetComponent<EnemyRespawn>();
            }
            if (actionObject != null)
            {
                enemyMassRespawn = actionObject.GetComponent<EnemyMassRespawn>();
            }
            if (enemyRespawn != null)
            {
                enemyRespawn.currEnemy = LevelStatus.player.playerTransform;
                if (0 < enemyRespawn.arr.Count)
                {
                    i = 0;
                    while (i < enemyRespawn.arr.Count)
                    {
                        if (enemyRespawn.arr[i] != null)
                        {
                            enemyRespawn.arr[i].BroadcastMessage("ForceEnemy", LevelStatus.player.playerTransform, SendMessageOptions.DontRequireReceiver);
                        }
                        ++i;
                    }
                }
            }
            if (enemyMassRespawn != null)
            {
                enemyMassRespawn.currEnemy = LevelStatus.player.playerTransform;
                if (0 < enemyMassRespawn.arr.Count)
                {
                    i = 0;
                    while (i < enemyMassRespawn.arr.Count)
                    {
                        if (enemyMassRespawn.arr[i] != null)
                        {
                            enemyMassRespawn.arr[i].BroadcastMessage("ForceEnemy", LevelStatus.player.playerTransform, SendMessageOptions.DontRequireReceiver);
                        }
                        ++i;
                    }
                }
            }
        }
        else if (actionType == ActionType.OpenDoors)
        {
            if (actionObject != null)
            {
                // animCameraHidesPlayer is passed through as the message argument.
                actionObject.SendMessage("OpenDoors", animCameraHidesPlayer, SendMessageOptions.DontRequireReceiver);
            }
            Check();
        }
        else if (actionType == ActionType.CloseDoors)
        {
            if (actionObject != null)
            {
                actionObject.SendMessage("CloseDoors", animCameraHidesPlayer, SendMessageOptions.DontRequireReceiver);
            }
            Check();
        }
        else if (actionType == ActionType.DoorsUseTrigger)
        {
            if (actionObject != null)
            {
                if (actionObject.GetComponent<Doors>() != null)
                {
                    actionObject.GetComponent<Doors>().useTrigger = animCameraHidesPlayer;
                }
            }
            Check();
        }
        else if (actionType == ActionType.RestartRespawn)
        {
            if (actionObject != null)
            {
                actionObject.SendMessage("RestartRespawn", SendMessageOptions.DontRequireReceiver);
            }
            Check();
        }
        else if (actionType == ActionType.SetTime)
        {
            // Clamps the value, so 1.3 becomes 1 and -0.2 becomes 0.
            LevelStatus.skySystem.SetTime(Mathf.Clamp01(audioNewVolume));
        }
        // Reached only after the chosen action ends, including the multi-frame waits, so busy
        // covers the whole run.
        busy = false;
        if (oneTimeUse)
        {
            used = true;
        }
    }

    /// <summary>
    /// Logs a red message with this object as context when actionObject is missing; it only logs
    /// and does not stop the run.
    /// </summary>
    public virtual void Check()
    {
        if (actionObject == null)
        {
            Debug.Log(gameObject.name + "<color=red> - Action Object not defined</color>", gameObject);
        }
    }

    /// <summary>
    /// True only when the player is within actionKeyDistance and the first collider on the line
    /// from this object to the player belongs to the player's transform; for example, a distance of
    /// 1.2 with a limit of 1.5 and nothing in between gives true.
    /// </summary>
    public virtual bool CanSeeTarget()
    {
        if (Vector3.Distance(t.position, target.position) <= actionKeyDistance)
        {
            var hit = new RaycastHit();
            if (Physics.Linecast(t.position, target.position, out hit))
            {
                if (hit.transform == target)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
