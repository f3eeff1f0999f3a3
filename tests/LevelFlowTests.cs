/*
 * Plays Level01 from the start menu and checks how a level ends. It covers how goals unlock the
 * exit, and how intros, gates, negative score, additional levels, portals and barriers behave.
 * Play registers the extra scenes and passes the Level01 LevelStatus to a setup callback. Helpers
 * build killable characters, item pickups, cameras and trigger boxes. Walk moves the player and
 * steps three frames so trigger entries are reported. The tests then assert on GameStatus
 * counters, the info text, the current camera and Application.loadedLevelName.
 */
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Jobs 9, 12, 13: level start and end (LevelStatus with its Intro, Gate, NegativeScore), the level
// completed trigger, additional levels and portals; levels built from host/Scenes.cs.
public class LevelFlowTests : EngineTest
{
	readonly ITestOutputHelper o;
	/// <summary>
	/// Engine.log is routed to xUnit's output so messages logged during a run appear with the
	/// test's results.
	/// </summary>
	public LevelFlowTests(ITestOutputHelper o) { this.o = o; Engine.log = s => o.WriteLine("log: " + s); }

	// The host's scenes with an Extra room and bare score and game-over scenes; plays from the menu
	// into Level01, tuned by setup before it wakes.
	static void Play(Action<LevelStatus> setup = null)
	{
		// levelToDestroy points at the room's own object, which is what a later additional level
		// removes.
		Engine.RegisterScene("Extra", () => { var room = new GameObject("ExtraRoom").AddComponent<AdditionalLevelStatus>(); room.levelNameToShow = "Extra room"; room.levelToDestroy = room.gameObject; });
		Engine.RegisterScene("Score", () => new GameObject("Score"));
		Engine.RegisterScene("GameOver", () => new GameObject("GameOver"));
		LevelKit.Play(() => setup?.Invoke(UnityEngine.Object.FindObjectOfType<LevelStatus>()), 3);
	}

	/// <summary>
	/// 1000 damage is far past any hit points used here, and the last flag is true, unlike in the
	/// player hits in the health tests.
	/// </summary>
	static void Kill(GameObject target) => target.SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.zero, DamageType.Bullet, true));

	// A character the player may kill: CharacterDamage with its audio and collider.
	static CharacterDamage Character(string name, Vector3 at, bool enemy, int score)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<AudioSource>();
		// The CharacterController gives the body a collider without adding any AI.
		go.AddComponent<CharacterController>();
		var d = go.AddComponent<CharacterDamage>();
		d.isEnemy = enemy;
		d.score = score;
		// Regeneration and underwater damage are off so hit points change only through Kill.
		d.regenerateHealth = d.underwaterDamage = false;
		return d;
	}

	// An Item pickup of one, gone once taken.
	static void Item(Vector3 at)
	{
		var item = new GameObject("Item").AddComponent<BoxCollider>();
		item.isTrigger = true;
		item.transform.position = at;
		var pickup = item.gameObject.AddComponent<Pickup>();
		pickup.pickupType = PickupType.Item;
		// Setting both min and max to 1 makes every pickup worth exactly one item.
		pickup.amountMin = pickup.amountMax = 1;
		pickup.deleteAfterUse = true;
	}

	static string Info() => LevelStatus.player.playerGUI.infoTextGUI.text;
	/// <summary>
	/// Walk sets the position directly instead of moving the player; the three steps give physics
	/// time to report the trigger entry.
	/// </summary>
	static void Walk(Vector3 to) { LevelStatus.player.transform.position = to; Engine.Step(3); }

	[Fact]
	public void KillingTheLevelsEnemiesUnlocksTheExitAndGoesOnToTheScore()
	{
		CharacterDamage a = null, b = null;
		Play(l =>
		{
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 2;
			l.useLevelGoal = false;
			l.levelCompleteTime = 1;
			a = Character("Enemy1", new Vector3(10, 0, 10), true, 100);
			b = Character("Enemy2", new Vector3(-10, 0, 10), true, 100);
		});
		Assert.Equal("Level 1", GameStatus.currentLevelName);
		Assert.Equal(2, GameStatus.enemiesOnLevel);
		Kill(a.gameObject);
		// With one of the two enemies dead, 1.5 seconds later the level is still Level01.
		Engine.Run(1.5f);
		Assert.Equal("Level01", Application.loadedLevelName);
		Kill(b.gameObject);
		Engine.Step(1);
		Assert.Equal("Exit Unlocked", Info());
		Engine.Run(3f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Equal(2, GameStatus.totalEnemiesKilled);
		// Two enemies worth 100 each give a total of 200.
		Assert.Equal(200, GameStatus.totalScore);
		Assert.Empty(Engine.exceptions);
	}

	static Transform Cam(string name) { var c = new GameObject(name); c.AddComponent<Camera>(); return c.transform; }
	/// <summary>
	/// This is the transform LevelStatus.currCamera should equal whenever the player's own view is
	/// active.
	/// </summary>
	static Transform PlayerCam() => LevelStatus.player.tpsCam.rotateTransform;

	[Fact]
	public void ReachingTheScoreNeededUnlocksTheExitWhateverElseIsLeft()
	{
		CharacterDamage enemy = null;
		Play(l =>
		{
			enemy = Character("Enemy", new Vector3(10, 0, 10), true, 100);
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 5;
			l.scoreNeeded = 100;
			l.useLevelGoal = false;
			var box = new GameObject("Money").AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.transform.position = new Vector3(3, 1, 0);
			var money = box.gameObject.AddComponent<Pickup>();
			money.pickupType = PickupType.Score;
			money.score = 100;
		});
		// Picking up 100 meets scoreNeeded at once, so the level completes even though 5 enemies
		// were required and the only one placed is still alive.
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(100, GameStatus.levelScore);
		Assert.Equal("Level Completed", Info());
		Engine.Run(0.5f);
		Kill(enemy.gameObject);
		Engine.Run(4f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Equal(100, GameStatus.totalScore);
		// The enemy killed after completion is not added to the kill total.
		Assert.Equal(0, GameStatus.totalEnemiesKilled);
	}

	[Fact]
	public void WithNoTotalsSetTheLevelCountsItsSpawnersEnemiesAndBossesAndItsItemPickups()
	{
		EnemyRespawn rejected = null;
		Play(l =>
		{
			l.needToFindAllItems = true;
			// The soldier is an enemy and the boss is a non-enemy flagged isBoss. The valid
			// spawner lists the soldier twice and the boss once, giving 2 enemies and 1 boss.
			var soldier = Engine.BuildPrefab(() => Character("Soldier", Vector3.zero, true, 10).gameObject);
			var boss = Engine.BuildPrefab(() => { var d = Character("Boss", Vector3.zero, false, 10); d.isBoss = true; return d.gameObject; });
			var spawn = new GameObject("EnemyRespawn").AddComponent<EnemyRespawn>();
			spawn.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { soldier, soldier, boss }, respawnPoint = new[] { new GameObject("SpawnPoint") } } };
			// A guard post with an empty prefab slot: its own Start rejects it, so it counts for nothing.
			rejected = new GameObject("EnemyRespawn").AddComponent<EnemyRespawn>();
			rejected.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { soldier, null }, respawnPoint = new[] { new GameObject("SpawnPoint") } } };
			// With needToFindAllItems set, the two items make itemsOnLevel 2, and the exit stays
			// locked until the second is taken.
			Item(new Vector3(3, 1, 0));
			Item(new Vector3(-3, 1, 0));
		});
		Assert.Empty(Engine.exceptions);
		Assert.False(rejected.enabled);
		Assert.Equal(2, GameStatus.enemiesOnLevel);
		Assert.Equal(1, GameStatus.bossesOnLevel);
		Assert.Equal(2, GameStatus.itemsOnLevel);
		Walk(new Vector3(3, 0, 0));
		Assert.NotEqual("Exit Unlocked", Info());
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal(2, GameStatus.itemsFound);
		Assert.Equal("Exit Unlocked", Info());
	}

	[Fact]
	public void IntroCameraPlaysOnLevelStartAndReturnSkipsIt()
	{
		Transform intro = null;
		// introTime 10 is longer than the test runs, so only the Return key can end the intro;
		// hidePlayer hides the player's Body child meanwhile.
		Play(l => { intro = Cam("IntroCam"); l.intro.introType = IntroType.IntroCamera; l.intro.introCamera = intro; l.intro.introTime = 10; l.intro.hidePlayer = true; });
		Engine.Step(2);
		Assert.Same(intro, LevelStatus.currCamera);
		Assert.True(LevelStatus.introIsPlaying);
		Assert.False(PlayerCam().gameObject.activeSelf);
		Assert.False(LevelStatus.player.transform.Find("Body").gameObject.activeSelf);
		Input.SetKey(KeyCode.Return, true);
		Engine.Step(2);
		Input.SetKey(KeyCode.Return, false);
		Engine.Step(2);
		Assert.False(LevelStatus.introIsPlaying);
		Assert.Same(PlayerCam(), LevelStatus.currCamera);
		Assert.False(intro.gameObject.activeSelf);
		Assert.True(LevelStatus.player.transform.Find("Body").gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void IntroCameraNotPlayedOnStartIsHiddenAndAMovieIntroLevelGoesOnToTheNextLevel()
	{
		Transform intro = null;
		// The camera is set but the type is IntroMovie, so the camera starts inactive. Because
		// this is an intro level, Level02 should load within three seconds.
		Play(l => { intro = Cam("IntroCam"); l.intro.introType = IntroType.IntroMovie; l.intro.introCamera = intro; l.intro.isIntroLevel = true; });
		Assert.False(intro.gameObject.activeSelf);
		Engine.Run(3f);
		Assert.Equal("Level02", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void IntroLevelStartedWithoutTheMenuShowsItsCameraThenLoadsItsNextLevel()
	{
		// The scene has its own main camera and LevelStatus but no player, and it is loaded
		// directly rather than through the menu.
		Engine.RegisterScene("Intro", () =>
		{
			var main = new GameObject("Main Camera");
			main.tag = "MainCamera";
			main.AddComponent<Camera>();
			var l = new GameObject("LevelStatus").AddComponent<LevelStatus>();
			l.intro.introType = IntroType.IntroCamera;
			l.intro.introCamera = Cam("IntroCam");
			l.intro.introTime = 1;
			l.intro.isIntroLevel = true;
			l.intro.introFadeTime = 0.2f;
		});
		Engine.RegisterScene("StartMenu", Scenes.StartMenu);
		Application.LoadLevel("Intro");
		Engine.Step(3);
		Assert.Equal("IntroCam", LevelStatus.currCamera.name);
		// 0.9 seconds is under introTime 1, so the scene is still Intro. One more second covers
		// the rest of the intro and the 0.2 second fade.
		Engine.Run(0.9f);
		Assert.Equal("Intro", Application.loadedLevelName);
		Engine.Run(1f);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GateOpensWhenAllItemsAreFoundShowingItsCameraForGateTime()
	{
		GameObject gate = null;
		Transform gateCam = null;
		Play(l =>
		{
			// One enemy is required but none is placed, so collecting the item opens the gate
			// without completing the level.
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 1;
			l.itemsNeeded = 1;
			l.gate.gateType = GateType.AllItemsFound;
			l.gate.gateObject = gate = new GameObject("Gate");
			l.gate.gateCamera = gateCam = Cam("GateCam");
			l.gate.gateTime = 1;
			Item(new Vector3(3, 1, 0));
		});
		Assert.True(gate.activeSelf);
		Assert.False(gateCam.gameObject.activeSelf);
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(1, GameStatus.itemsFound);
		Assert.False(gate.activeSelf);
		Assert.Same(gateCam, LevelStatus.currCamera);
		Assert.Equal("Gate Opened", Info());
		// 1.2 seconds outlasts gateTime 1, after which the player's camera is current again.
		Engine.Run(1.2f);
		Assert.Same(PlayerCam(), LevelStatus.currCamera);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FriendsKilledPastTheNegativeScoreLimitEndTheGame()
	{
		CharacterDamage a = null, b = null;
		Play(l =>
		{
			// The friends are worth -50 and -60. The first kill leaves -50, still above the -100
			// limit, and the second brings the total to -110, which ends the game.
			l.negativeScore.negativeScoreNeeded = -100;
			a = Character("Friend1", new Vector3(10, 0, 10), false, -50);
			b = Character("Friend2", new Vector3(-10, 0, 10), false, -60);
			a.showScoreInfo = b.showScoreInfo = true;
		});
		Kill(a.gameObject);
		Engine.Step(1);
		Assert.Equal("Friend is down!", Info());
		Engine.Run(4f);
		Assert.False(LevelStatus.pauseMenu.gameOver);
		Kill(b.gameObject);
		Engine.Step(1);
		Assert.Equal(-110, GameStatus.negativeScore);
		Assert.Equal("Too many people died!", Info());
		Engine.Run(3.5f);
		Assert.True(LevelStatus.pauseMenu.gameOver);
	}

	// Job 12: the exit trigger of Scenes.Level at z = 5.
	[Fact]
	public void ExitSaysEnemiesAreLeftAndEndsTheLevelOnceTheyAreDead()
	{
		CharacterDamage enemy = null;
		Play(l => { l.needToKillAllEnemies = true; l.enemiesOnLevel = 1; enemy = Character("Enemy", new Vector3(10, 0, 10), true, 0); });
		Walk(new Vector3(0, 0, 5));
		Assert.Equal("Not all enemies were killed yet", Info());
		// After 2.5 seconds the refusal has become the current level task.
		Engine.Run(2.5f);
		Assert.Equal("Not all enemies were killed yet", GameStatus.currLevelTask);
		// The player leaves the exit before the kill so that walking back in counts as a new
		// entry.
		Walk(Vector3.zero);
		Kill(enemy.gameObject);
		Engine.Run(3f);
		Assert.Equal("Level01", Application.loadedLevelName);
		Walk(new Vector3(0, 0, 5));
		Assert.Equal("Level Completed", Info());
		Engine.Run(3f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ExitWaitsForObjectsToBeDestroyedThenPlaysItsAnimationBeforeEnding()
	{
		GameObject generator = null;
		Play(l =>
		{
			l.needToDestroyObjects = true;
			l.objectsToDestroy = new[] { generator = new GameObject("Generator") };
			// The LevelCompleted object gets a one second open clip, which must finish before
			// Level Completed is shown.
			var anim = UnityEngine.Object.FindObjectOfType<LevelCompleted>().gameObject.AddComponent<Animation>();
			anim.clip = new AnimationClip { name = "open", length = 1 };
			anim.AddClip(anim.clip, "open");
		});
		Walk(new Vector3(0, 0, 5));
		Assert.Equal("Not all required objects were destroyed yet", Info());
		Walk(Vector3.zero);
		// Destroy takes effect at the end of the frame, so two steps pass before the player
		// returns to the exit.
		UnityEngine.Object.Destroy(generator);
		Engine.Step(2);
		Walk(new Vector3(0, 0, 5));
		Assert.True(UnityEngine.Object.FindObjectOfType<LevelCompleted>().GetComponent<Animation>().isPlaying);
		Assert.NotEqual("Level Completed", Info());
		Engine.Run(1f);
		Assert.Equal("Level Completed", Info());
		Engine.Run(3f);
		Assert.Equal("Score", Application.loadedLevelName);
	}

	// Job 13.
	static T Trigger<T>(string name, Vector3 at) where T : Component
	{
		var box = new GameObject(name).AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 2 unit box centered at y = 1 reaches from the ground to 2, so Walk to the same x and z
		// puts the player inside it.
		box.size = new Vector3(2, 2, 2);
		box.transform.position = at;
		return box.gameObject.AddComponent<T>();
	}

	[Fact]
	public void AdditionalLevelLoadsOnceWhenThePlayerEntersAndItsStatusShowsItsName()
	{
		Play(l => Trigger<AdditionalLevel>("LoadExtra", new Vector3(3, 1, 0)).levelToLoad = "Extra");
		Walk(new Vector3(3, 0, 0));
		Assert.Equal("Extra", GameStatus.addLevel);
		// Only one room exists, and the player is still present, so Extra was added to the scene
		// rather than replacing it.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AdditionalLevelStatus>());
		Assert.NotNull(LevelStatus.player);
		Engine.Run(1.5f);
		Assert.Equal("Extra room", GameStatus.currentLevelName);
		Assert.Contains(GUI.drawn, r => r.text == "Extra room");
		Walk(Vector3.zero);
		// Leaving and entering the trigger again must not load a second room.
		Walk(new Vector3(3, 0, 0));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AdditionalLevelStatus>());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void APreviousAdditionalLevelIsDestroyedWhenTheNextOneHasLoaded()
	{
		Engine.RegisterScene("Extra2", () => new GameObject("ExtraRoom2"));
		Play(l =>
		{
			Trigger<AdditionalLevel>("LoadExtra", new Vector3(3, 1, 0)).levelToLoad = "Extra";
			Trigger<AdditionalLevel>("LoadExtra2", new Vector3(-3, 1, 0)).levelToLoad = "Extra2";
		});
		Walk(new Vector3(3, 0, 0));
		var room = UnityEngine.Object.FindObjectOfType<AdditionalLevelStatus>();
		// The first room is recorded as the one to destroy and is gone once Extra2 has loaded.
		Assert.Same(room.gameObject, LevelStatus.addLevelToDestroy);
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal("Extra2", GameStatus.addLevel);
		Assert.NotNull(GameObject.Find("ExtraRoom2"));
		Assert.True(room == null);
	}

	[Fact]
	public void PortalTeleportsThePlayerLoadingItsLevelAndSettingTheWorldAsConfigured()
	{
		GameObject toShow = null, toHide = null;
		Transform target = null;
		Play(l =>
		{
			UnityEngine.Object.FindObjectOfType<Player>().gameObject.AddComponent<RecruitFriend>();
			target = new GameObject("PortalExit").transform;
			target.position = new Vector3(20, 0, 20);
			target.rotation = Quaternion.Euler(0, 90, 0);
			toShow = new GameObject("Cave");
			toShow.SetActive(false);
			toHide = new GameObject("Forest");
			// SwarmPath starts inactive and GameObject.Find skips inactive objects, so finding it
			// later shows that the portal activated it by name.
			new GameObject("SwarmPath").SetActive(false);
			var portal = Trigger<Portal>("Portal", new Vector3(3, 1, 0));
			portal.teleportPos = new[] { target };
			portal.levelToLoad = "Extra";
			portal.objectsToActivate = new[] { toShow };
			portal.objectsToDeactivate = new[] { toHide };
			portal.pathsToActivate = new[] { "SwarmPath" };
			portal.setTime = true;
			// The sky time assertion below expects about 0.8, the same value as this teleportTime.
			portal.teleportTime = 0.8f;
			portal.caves = portal.inHouse = true;
			portal.aiZone = 3;
		});
		Walk(new Vector3(3, 0, 0));
		var p = LevelStatus.player.transform;
		Assert.InRange(Vector3.Distance(p.position, target.position), 0, 0.2f);
		Assert.InRange(p.eulerAngles.y, 89, 91);
		Assert.Equal("Extra", GameStatus.addLevel);
		Assert.True(toShow.activeSelf);
		Assert.False(toHide.activeSelf);
		Assert.NotNull(GameObject.Find("SwarmPath"));
		Assert.True(LevelStatus.skySystem.caves);
		Assert.True(LevelStatus.skySystem.soundsScript.inHouse);
		Assert.InRange(LevelStatus.skySystem.time, 0.79f, 0.82f);
		Assert.Equal(3, LevelStatus.aiZone);
		Assert.True(p.Find("Body").gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BarrierTeleporterPutsThePlayerWalkingIntoABarrierPastIt()
	{
		Play(l =>
		{
			UnityEngine.Object.FindObjectOfType<Player>().gameObject.AddComponent<BarrierTeleporter>();
			var wall = new GameObject("Barrier").AddComponent<BoxCollider>();
			wall.tag = "Barrier";
			wall.size = new Vector3(10, 3, 0.2f);
			wall.transform.position = new Vector3(0, 1.5f, 2);
		});
		// Half a second of forward input walks the player into the barrier, whose far face is at z
		// = 2.1. After release the player should be past it, between 2.2 and 6, on the ground,
		// with the controller enabled.
		Input.SetAxis("Vertical", 1);
		Engine.Run(0.5f);
		Input.SetAxis("Vertical", 0);
		Engine.Run(1.5f);
		var p = LevelStatus.player;
		Assert.InRange(p.transform.position.z, 2.2f, 6f);
		Assert.InRange(p.transform.position.y, -0.1f, 0.1f);
		Assert.True(p.GetComponent<CharacterController>().enabled);
		Assert.Empty(Engine.exceptions);
	}
}
