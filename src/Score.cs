/*
 * Shows an end-of-level statistics screen from static GameStatus counters, then moves on to the
 * next level on input. Start finds the scene's GameStatus, whose mainMenu settings supply the fade
 * time, skin, colour and styles. Update waits for a key or touch after that fade time and starts
 * loading GameStatus.nextLevel once. Until loading begins, OnGUI draws per-level and total
 * figures, with times formatted through TimeConverter.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Score")]
public class Score : MonoBehaviour
{
    private GameStatus gameStatus;

    /// <summary>
    /// Set once loading starts. It stops Update from requesting the load again on later input, and
    /// it makes OnGUI stop drawing.
    /// </summary>
    private bool isLoading;

    public Score()
    {
    }

    public virtual void Start()
    {
        // Unlocks the cursor while this screen is shown.
        Screen.lockCursor = false;
        // Update and OnGUI read gameStatus every frame without a null check, so the scene needs a
        // GameStatus object.
        this.gameStatus = (GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus));
    }

    public virtual void Update()
    {
        // Any key press or any active touch counts as input, but only once timeSinceLevelLoad is
        // past the menu's fadeTime. At exactly fadeTime, or earlier, input is ignored.
        if ((bool)Input.anyKeyDown ? true : Input.touchCount > 0)
            if (!this.isLoading)
                if (!(Time.timeSinceLevelLoad <= this.gameStatus.mainMenu.fadeTime))
                {
                    GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
                    this.isLoading = true;
                }
    }

    public virtual void OnGUI()
    {
        if (!this.isLoading)
        {
            if (this.gameStatus.mainMenu.guiSkin != (UnityEngine.Object)null)
                GUI.skin = this.gameStatus.mainMenu.guiSkin;
            GUI.color = this.gameStatus.mainMenu.guiColor;
            // Scales all GUI by guiMult, so the rectangle below divides screen sizes by guiMult to
            // stay in unscaled units.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3((float)GameStatus.guiMult, (float)GameStatus.guiMult, 1f));
            // The area starts 5% down the screen and covers the remaining 95% of its height. For
            // example, a 1080-pixel-high screen with guiMult 2 gives a top of 27 and a height of
            // 513 in scaled units.
            GUILayout.BeginArea(new Rect((float)0, (float)Screen.height / (float)GameStatus.guiMult * 0.05f, (float)Screen.width / (float)GameStatus.guiMult, ((float)Screen.height - (float)Screen.height * 0.05f) / (float)GameStatus.guiMult));
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            // With one level or none, the title is the game title and only totals follow. With
            // more levels, the current level name heads a per-level block.
            GUILayout.Label((int)((Array)this.gameStatus.levels).Length <= 1 ? this.gameStatus.mainMenu.gameTitle : GameStatus.currentLevelName, (GUIStyle)this.gameStatus.mainMenu.titlesGuiStyle, new GUILayoutOption[0]);
            GUILayout.FlexibleSpace();
            if ((int)((Array)this.gameStatus.levels).Length > 1)
            {
                GUILayout.Label("Level score:", (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                GUILayout.Space((float)20);
                // The bosses, enemies and items lines appear only when the level has any of them.
                // Deaths, time and score always show.
                if ((int)GameStatus.bossesOnLevel > 0)
                    GUILayout.Label(RuntimeServices.op_Addition("Bosses Killed: ", (object)GameStatus.bossesKilled), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                if ((int)GameStatus.enemiesOnLevel > 0)
                    GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Enemies Killed: ", (object)GameStatus.enemiesKilled), " from "), (object)GameStatus.enemiesOnLevel), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                if ((int)GameStatus.itemsOnLevel > 0)
                    GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Items Found: ", (object)GameStatus.itemsFound), " from "), (object)GameStatus.itemsOnLevel), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                GUILayout.Label(RuntimeServices.op_Addition("Player Deaths: ", (object)GameStatus.playerDeaths), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                GUILayout.Label(RuntimeServices.op_Addition("Level Time: ", this.TimeConverter(GameStatus.levelTime)), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                GUILayout.Label(RuntimeServices.op_Addition("Level Score: ", (object)GameStatus.levelScore), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
                GUILayout.Space((float)40);
            }
            // The heading reads "Game Statistics:" for a single-level game and "Totals:"
            // otherwise. Both headings are followed by the same running totals.
            GUILayout.Label((int)((Array)this.gameStatus.levels).Length <= 1 ? "Game Statistics:" : "Totals:", (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            GUILayout.Space((float)20);
            if ((int)GameStatus.totalBossesKilled > 0)
                GUILayout.Label(RuntimeServices.op_Addition("Total Bosses Killed: ", (object)GameStatus.totalBossesKilled), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            if ((int)GameStatus.totalEnemies > 0)
                GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Total Enemies Killed: ", (object)GameStatus.totalEnemiesKilled), " from "), (object)GameStatus.totalEnemies), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            if ((int)GameStatus.totalItems > 0)
                GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Total Items Found: ", (object)GameStatus.totalItemsFound), " from "), (object)GameStatus.totalItems), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            GUILayout.Label(RuntimeServices.op_Addition("Total Player Deaths: ", (object)GameStatus.totalPlayerDeaths), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            GUILayout.Label(RuntimeServices.op_Addition("Total Game Time: ", this.TimeConverter(GameStatus.totalGameTime)), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            GUILayout.Label(RuntimeServices.op_Addition("Total Score: ", (object)GameStatus.totalScore), (GUIStyle)this.gameStatus.mainMenu.textGuiStyle, new GUILayoutOption[0]);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS, flooring each part and zero-padding values below 10. For
    /// example, 3725.8 gives 1 hour, 2 minutes and 5 seconds, printed as 01:02:05. Hours are not
    /// capped, so 100 hours prints as 100.
    /// </summary>
    public virtual string TimeConverter(float sec)
    {
        float hours = Mathf.Floor(sec / (float)3600);
        float minutes = Mathf.Floor(sec % (float)3600 / (float)60);
        float seconds = Mathf.Floor(sec % (float)3600 % (float)60);
        string hoursText = hours >= 10 ? hours.ToString() : RuntimeServices.op_Addition("0", hours.ToString());
        string minutesText = minutes >= 10 ? minutes.ToString() : RuntimeServices.op_Addition("0", minutes.ToString());
        string secondsText = seconds >= 10 ? seconds.ToString() : RuntimeServices.op_Addition("0", seconds.ToString());
        return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(hoursText, ":"), minutesText), ":"), secondsText);
    }

    public virtual void Main()
    {
    }
}
