using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Go Sleep")]
public class GoSleep : MonoBehaviour
{
    public GameObject touchObject; //Sleep touch gameobject.
    public Material saveMaterial; //Material for save if player has no active objective.
    public Material noSaveMaterial; //Material for save if player has one or more active objective.
    public float updateInterval = 1.0f; //Time in seconds to refresh player status.
    public float activeDistance = 10; //Value in distance for active save trigger.
    public float touchDistance = 5; //Value in distance for touching with raycast.
    public float playerHideDistance = 1.5f; //Distance for hiding player.
    public AudioClip playerHideSound; //Sound played when player hide.
    public AudioClip playerUnhideSound; //Sound played when player unhide.
    public float minSleepTime = 0.75f; //Min sleep time (0.75f = 18).
    public float maxSleepTime = 0.333f; //Max sleep time (0.333f = 8).
    public string[] enemyText; //Dialog text if Alien or Enemies are near.
    public string[] dialogText; //Dialog text for Go Sleep.
    public bool useDialog = false; //Use dialog for sleep.
    public Texture2D fadeTexture; //Texture used in fade for sleep.
    public Color fadeColor = Color.black; //Color used in fade for sleep.
    public GameObject respawnsToRestart; //Respawns to restart after sleep.

    private Renderer render;
    private bool busy;

    public virtual void OnEnable()
    {
        if (touchObject != null)
        {
            render = touchObject.GetComponent<Renderer>();
            touchObject.SetActive(false);
            // A random first delay spreads the checks of several sleep points over the interval.
            float rnd = UnityEngine.Random.Range(0, updateInterval); //Add timer delay for update interval.
            InvokeRepeating("CheckLOD", rnd, updateInterval); //Check activation in intervals.
        }
    }

    public virtual void OnDisable()
    {
        CancelInvoke();
    }

    public virtual void OnTriggerEnter(Collider col)
    {//Sleep like a trigger!

        if (col.GetComponent<Player>() == null) return;

        if (busy) return;

        // Sleep is allowed only when time is past minSleepTime or before maxSleepTime, so the
        // allowed range wraps across midnight.
        if (LevelStatus.skySystem.time < minSleepTime && LevelStatus.skySystem.time > maxSleepTime) return;

        if (LevelStatus.fight)
        {
            // A null target here gives a dialog that does not start sleeping.
            if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
            else LevelStatus.player.InfoText(enemyText[0]);
        }
        else
        {
            if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
            else StartCoroutine(Sleep());
        }
    }

    //Check for player touch on save button.
    public virtual void Update()
    {
        if (touchObject == null) return; //Return if save touch object has not been set.
        if (!touchObject.activeSelf) return; //Return if save touch object is not active.
        if (busy) return;

        Ray touch = new Ray();
        RaycastHit touchHit = new RaycastHit();

        // Without touches, the ray is cast from the player toward the touch object, so anything in
        // between blocks it.
        if (Input.touchCount == 0 && (Input.GetButtonDown("Action") || LevelStatus.player.action))
        {
            touch = new Ray(LevelStatus.player.playerTransform.position, touchObject.transform.position - LevelStatus.player.playerTransform.position);
            if (Physics.Raycast(touch, out touchHit, touchDistance))
            {
                if (touchHit.transform == touchObject.transform)
                {
                    if (LevelStatus.fight)
                    {
                        if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
                        else LevelStatus.player.InfoText(enemyText[0]);
                    }
                    else
                    {
                        if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
                        else StartCoroutine(Sleep());
                    }
                }
            }
        }
        else //If on mobile.
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    touch = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
                    if (Physics.Raycast(touch, out touchHit, touchDistance))
                    {
                        if (touchHit.collider == touchObject.GetComponent<Collider>())
                        {
                            if (LevelStatus.fight)
                            {
                                if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
                                else LevelStatus.player.InfoText(enemyText[0]);
                                // Only the first touch that hits the object during a fight shows
                                // the warning.
                                break;
                            }
                            else
                            {
                                if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
                                else StartCoroutine(Sleep());
                            }
                        }
                    }
                }
            }
        }
    }

    //Function to check distance from camera to sleep point.
    public virtual void CheckLOD()
    {
        float distance = Vector3.Distance(touchObject.transform.position, LevelStatus.currCamera.position);

        // Uses the same wrapping time window as OnTriggerEnter, and the object stays hidden while
        // sleeping.
        touchObject.SetActive(!busy && distance < activeDistance && LevelStatus.skySystem.time > minSleepTime ||
                              !busy && distance < activeDistance && LevelStatus.skySystem.time < maxSleepTime);

        // With an active quest outside endless mode, the no-save material is shown.
        render.material = LevelStatus.gameStatus.IsAnyQuestActive() && !LevelStatus.gameStatus.endless ? noSaveMaterial : saveMaterial;
    }

    //Function to Sleep until sunrise.
    public virtual IEnumerator Sleep()
    {
        // Blocks new sleep starts from the trigger and hides the touch object until the sequence
        // ends.
        busy = true;

        bool wasTPSview = false;
        // Forces third-person view for the sleep sequence; wasTPSview records whether it was
        // already on so it can be restored.
        if (!LevelStatus.player.tpsCam.startThirdPerson) LevelStatus.player.tpsCam.startThirdPerson = true;
        else wasTPSview = true;

        TPSCamera.downSight = false;
        LevelStatus.player.tpsAnim.aim = false;

        // Waits until the player reaches the sleep point before hiding.
        yield return StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(transform.position, playerHideDistance)); //Move player to sleep position.
        if (GetComponent<AudioSource>() && playerHideSound != null) //Check if sleep point has an Audio Source and if Player has hide sound.
        {
            GetComponent<AudioSource>().clip = playerHideSound;
            GetComponent<AudioSource>().Play();
        }
        LevelStatus.player.HidePlayer(true);
        LevelStatus.player.tpsCam.gameObject.SetActive(true);
        LevelStatus.player.tpsCam.thdTarget.gameObject.SetActive(true);
        LevelStatus.player.tpsCam.ragdollCamera = true;
        LevelStatus.player.tpsCam.switchViews = false;
        yield return new WaitForSeconds(2);

        yield return StartCoroutine(DoFade()); //Wait for fading Sleep.

        // Shows the new time of day once the fade has moved the clock.
        LevelStatus.player.InfoText(LevelStatus.skySystem.GetTime(-1, false));

        yield return new WaitForSeconds(2);

        //Reset player rotation.
        float yEuler = transform.rotation.eulerAngles.y;
        Quaternion playerNewRot = LevelStatus.player.transform.rotation;
        Vector3 newEuler = playerNewRot.eulerAngles;
        newEuler.y = yEuler;
        playerNewRot.eulerAngles = newEuler;
        LevelStatus.player.transform.rotation = playerNewRot;

        LevelStatus.player.tpsCam.ragdollCamera = false;
        LevelStatus.player.tpsCam.switchViews = true;

        if (GetComponent<AudioSource>() && playerUnhideSound != null) //Check if sleep point has an Audio Source and if Player has unhide sound.
        {
            GetComponent<AudioSource>().clip = playerUnhideSound;
            GetComponent<AudioSource>().Play();
        }
        LevelStatus.player.HidePlayer(false);

        LevelStatus.player.playerHealth.hitPoints = LevelStatus.player.playerHealth.maximumHitPoints; //Restore player health.

        LevelStatus.player.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver); //Work for Point Light and animation.

        // Keys are set only when no quest is active or in endless mode.
        if (!LevelStatus.gameStatus.IsAnyQuestActive() || LevelStatus.gameStatus.endless) LevelStatus.gameStatus.SetCurrKeys(!LevelStatus.gameStatus.endless);
        if (!wasTPSview)
        {
            // Waits one second before going back to first-person view.
            yield return new WaitForSeconds(1);
            LevelStatus.player.tpsCam.startThirdPerson = false;
        }
        busy = false;
    }

    //Coroutine for fading game for sleep.
    public virtual IEnumerator DoFade()
    {
        // With no texture assigned, a 1x1 texture of fadeColor is made; it is destroyed at the
        // end, so the next sleep builds it again.
        bool madeTexture = fadeTexture == null;
        if (madeTexture)
        {
            fadeTexture = new Texture2D(1, 1);
            fadeTexture.SetPixel(0, 0, fadeColor);
            fadeTexture.Apply();
        }

        GameObject fade = new GameObject("Fade"); //Gameobject for fading.
        GUITexture gui = fade.AddComponent<GUITexture>(); //Create GUITexture.
        // A large z keeps this GUITexture drawn in front of other GUITextures.
        fade.transform.position = new Vector3(0.5f, 0.5f, 1000); //Place gameObject fade in position.
        gui.texture = fadeTexture; //Assing fade texture.

        // Keeps this fade in control until it is cleared below.
        GameStatus.fade = true; //Take under control the fade.

        gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0);
        float time = 0;

        while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
        {
            time += Time.deltaTime;
            // Alpha rises from 0 to 1 over fadeTime, e.g. fadeTime 2 gives 0.5 after 1 second.
            gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, Mathf.InverseLerp(0, LevelStatus.gameStatus.mainMenu.fadeTime, time));
            yield return null;
        }

        gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 1);

        // Gives one frame at full black before the clock jumps.
        yield return null; //Wait next frame for sleep player and restart gameplay.

        LevelStatus.player.timeScaler.timeMultiplier = 1;
        // Time is reset to normal speed before it is moved forward.
        Time.timeScale = 1;

        // maxSleepTime doubles as the wake time, so sleep ends at the edge of the allowed window.
        LevelStatus.skySystem.SetTime(maxSleepTime); //Set time to 8 am.

        if (respawnsToRestart != null) respawnsToRestart.BroadcastMessage("RestartRespawn", SendMessageOptions.DontRequireReceiver); //Restart all respawns enabling the previous disabled.

        time = 0;

        while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
        {
            time += Time.deltaTime;
            // Swapping the bounds makes alpha fall from 1 to 0.
            gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, Mathf.InverseLerp(LevelStatus.gameStatus.mainMenu.fadeTime, 0, time));
            yield return null;
        }
        gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0);

        GameStatus.fade = false; //Give back under control the fade.

        yield return null;
        Destroy(fade); //Destroy Fade gameobject.
        if (madeTexture) Destroy(fadeTexture);
    }
}
