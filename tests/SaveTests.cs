/*
 * Plays quest mode through the menus and checks what saving, quitting, loading and deleting write
 * to and read from PlayerPrefs. Play builds level 1 from Scenes.Level(0) plus a Medkit with
 * SaveLoadState, and a Quest01 scene whose QuestStatus has a trigger box. It starts a new game
 * through MenuTests and puts the player inside that box, so the first quest is done two seconds
 * later. The tests then change health, inventory, position and the Medkit, go through the pause
 * and main menus, and compare the saved or reloaded state.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Job 8: save and resume in quest mode. Level 1 has two quests; the first runs on level start and
// the player completes it by walking into its trigger, which stores the resume point.
public class SaveTests : EngineTest
{
	static void QuestMode(GameStatus gs)
	{
		gs.arcadeMode = false;
		gs.levels[0].runFirstQuestOnStart = true;
		gs.levels[0].quests = new[] { new Quests { level = "Quest01", questDescription = "Quest 1" }, new Quests { level = "Quest02", questDescription = "Quest 2" } };
	}

	// New game in quest mode, with a Medkit (kept by SaveLoadState) placed in level 1.
	static Player Play()
	{
		Engine.RegisterScene("Level01", () => { Scenes.Level(0); new GameObject("Medkit", typeof(SaveLoadState)); });
		Engine.RegisterScene("Quest01", () =>
		{
			var goal = new GameObject("Quest", typeof(QuestStatus)).AddComponent<BoxCollider>();
			goal.isTrigger = true;
			// The box spans z 2.5 to 3.5 and y 0 to 2, so the player's spot at (0, 0, 3) lies
			// inside it.
			goal.center = new Vector3(0, 1, 3);
			goal.size = new Vector3(4, 2, 1);
		});
		MenuTests.Start(QuestMode);
		MenuTests.NewGame();
		var player = Object.FindObjectOfType<Player>();
		player.transform.position = new Vector3(0, 0, 3);
		Engine.Run(2);
		return player;
	}

	static void ToMainMenu() { Key("escape"); Press("Main Menu"); Engine.Run(3); }

	[Fact]
	public void SavedGameContinuesWithThePlayerStateAndTakenPickupsStayGone()
	{
		var player = Play();
		Assert.Equal(3, PlayerPrefs.GetInt("Quest01"));
		Assert.Equal(3, PlayerPrefs.GetInt("resumeQuestState"));
		player.playerHealth.hitPoints = 60;
		player.inventory[0].amount = 2;
		player.transform.position = new Vector3(2, 0, 1);
		Object.Destroy(GameObject.Find("Medkit"));
		Key("escape");
		Press("Save Game");
		// After saving, time runs at scale 1 again.
		Assert.Equal(1f, Time.timeScale);
		Assert.InRange(PlayerPrefs.GetFloat("resumehitPoints"), 60f, 61f);
		Assert.Equal(1, PlayerPrefs.GetInt("0Medkit"));

		ToMainMenu();
		Press("Load Game");
		Assert.True(Shown("Load current"));
		Press("Load current");
		Engine.Run(3);
		Assert.Equal("Level01", Application.loadedLevelName);
		player = Object.FindObjectOfType<Player>();
		Assert.InRange(player.playerHealth.hitPoints, 60f, 70f); // health regenerates slowly
		Assert.Equal(2, player.inventory[0].amount);
		Assert.Equal(2f, player.transform.position.x, 2);
		Assert.True(GameObject.Find("Medkit") == null);
		Assert.Equal(QuestState.Done, Object.FindObjectOfType<GameStatus>().levels[0].quests[0].questState);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void QuittingStoresTheGameAndANewGameBringsTakenPickupsBack()
	{
		var player = Play();
		player.playerHealth.hitPoints = 45;
		Object.Destroy(GameObject.Find("Medkit"));
		Engine.Step();
		Application.Quit();
		Assert.InRange(PlayerPrefs.GetFloat("resumehitPoints"), 45f, 46f);

		Engine.Reset();
		// Statics on GameStatus are set back by hand before the second game starts.
		GameStatus.fade = GameStatus.isLoading = false;
		GameStatus.currQuestIndex = -1;
		player = Play();
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Assert.True(GameObject.Find("Medkit") != null);
	}

	[Fact]
	public void SaveIsNotOfferedWhileTheQuestRunsOrThePlayerIsNearlyDead()
	{
		var player = Play();
		Object.FindObjectOfType<GameStatus>().levels[0].quests[0].questState = QuestState.Activated;
		Key("escape");
		Assert.True(Shown("Continue"));
		Assert.False(Shown("Save Game"));
		Press("Continue");
		Object.FindObjectOfType<GameStatus>().levels[0].quests[0].questState = QuestState.Done;
		// At 8 hit points, Save Game is not offered even though the quest is done.
		player.playerHealth.hitPoints = 8;
		Key("escape");
		Assert.False(Shown("Save Game"));
	}

	[Fact]
	public void DeleteAllSavedGamesClearsTheResumePointAndQuestProgress()
	{
		Play();
		ToMainMenu();
		Assert.True(Shown("Load Game"));
		Object.FindObjectOfType<GameStatus>().DeleteSaved();
		Assert.False(PlayerPrefs.HasKey("resumeQuestIndex") || PlayerPrefs.HasKey("resumehitPoints") || PlayerPrefs.HasKey("Quest01") || PlayerPrefs.HasKey("Quest01number"));
		// Two steps let the menu redraw before Load Game is checked again.
		Engine.Step(2);
		Assert.False(Shown("Load Game"));
	}
}
