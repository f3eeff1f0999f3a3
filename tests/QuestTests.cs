/*
 * Runs the quest system on a level started by LevelKit.Play in quest mode, with two quests whose
 * scenes each build a QuestStatus that a test can configure. Each test adds its triggers, enemies
 * and items through the level callback and moves the player by teleporting and stepping. It then
 * reads the quest state back from GameStatus (current index, task text, level score), from
 * PlayerPrefs and from the player's info text. Helpers keep the setup and checks short. The last
 * two tests cover QuestsAndLevelObjects, which switches object sets by quest or by endless mode.
 */
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Jobs 10 and 11: quests in quest mode (Quest triggers, QuestStatus in the quest's additive scene,
// GameStatus recording them) and the objects switched per quest, on Scenes.Level.
public class QuestTests : EngineTest
{
	readonly ITestOutputHelper o;
	/// <summary>
	/// Engine log lines go to xUnit's per-test output, so they appear with a failing test.
	/// </summary>
	public QuestTests(ITestOutputHelper o) { this.o = o; Engine.log = s => o.WriteLine("log: " + s); }

	// Quest mode with two quests on Level01 (scenes Quest01, Quest02, each a QuestStatus set up by
	// quest); level adds the level's own objects before they wake.
	static void Play(Action<LevelStatus> level, Action<QuestStatus> quest = null, Action<GameStatus> game = null)
	{
		for (int i = 1; i <= 2; i++)
		{
			// name is declared inside the loop, so each registered scene captures its own.
			// Capturing i instead would give every scene 3, the value i holds after the loop.
			string name = "Quest0" + i;
			// Every quest scene builds a QuestStatus named and shown after its scene, then hands
			// it to the same quest callback, so both quests get the same settings.
			Engine.RegisterScene(name, () => { var q = new GameObject(name).AddComponent<QuestStatus>(); q.questNameToShow = name; quest?.Invoke(q); });
		}
		// Score is the scene the mandatory-quest test expects the game to load once the level is
		// complete.
		Engine.RegisterScene("Score", () => new GameObject("Score"));
		// The level callback gets the LevelStatus found in the scene. The game callback turns
		// arcade mode off and sets the two quests before a test's own changes to GameStatus.
		LevelKit.Play(() => level?.Invoke(UnityEngine.Object.FindObjectOfType<LevelStatus>()), 3, gs => {
			gs.arcadeMode = false;
			gs.levels[0].quests = new[] { Q("Quest01", "Find the way"), Q("Quest02", "Go on") };
			game?.Invoke(gs);
		});
	}

	/// <summary>
	/// questDescription is the scene name, and questTask is the text later read back as the level
	/// task.
	/// </summary>
	static Quests Q(string level, string task) => new Quests { level = level, questDescription = level, questTask = task, showTaskDelay = 0 };

	/// <summary>
	/// A 2 m trigger box around at. Empty weapon and inventory lists mean nothing blocks the start
	/// unless a test sets them.
	/// </summary>
	static Quest Trigger(int index, Vector3 at)
	{
		var box = new GameObject("Quest" + index).AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(2, 2, 2);
		box.transform.position = at;
		var q = box.gameObject.AddComponent<Quest>();
		q.questIndex = index;
		q.requiredWeapons = new int[0];
		q.requiredInventory = new int[0];
		return q;
	}

	static CharacterDamage Enemy(Vector3 at)
	{
		var go = new GameObject("Enemy");
		go.transform.position = at;
		go.AddComponent<AudioSource>();
		go.AddComponent<CharacterController>();
		var d = go.AddComponent<CharacterDamage>();
		// Health regeneration and underwater damage are off, so only the test's damage changes the
		// enemy's health.
		d.regenerateHealth = d.underwaterDamage = false;
		return d;
	}

	/// <summary>
	/// Sends 1000 bullet damage by SendMessage to the component's object, far above any health set
	/// in these tests.
	/// </summary>
	static void Kill(Component c) => c.SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.zero, DamageType.Bullet, true));
	/// <summary>
	/// Teleports the player and steps three frames so triggers can register the move. Walking back
	/// to the origin between visits leaves a trigger, so the next visit enters it again.
	/// </summary>
	static void Walk(Vector3 to) { LevelStatus.player.transform.position = to; Engine.Step(3); }
	static string Info() => LevelStatus.player.playerGUI.infoTextGUI.text;
	static Quests Quest(int i) => LevelStatus.gameStatus.levels[0].quests[i];

	[Fact]
	public void QuestStartsAtItsTriggerAndCompletesWhenItsEnemiesAreKilled()
	{
		CharacterDamage enemy = null;
		Play(l => { Trigger(0, new Vector3(3, 1, 0)); enemy = Enemy(new Vector3(10, 0, 10)); },
			q => { q.needToKillAllEnemies = true; q.questEnemies = 1; q.questCompletionReward = 500; q.updateInterval = 0.1f; });
		Assert.Equal(-1, GameStatus.currQuestIndex);
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(0, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, Quest(0).questState);
		Assert.NotNull(LevelStatus.questStatus);
		// The task and the current level name are read only after 1.5 s.
		Engine.Run(1.5f);
		Assert.Equal("Find the way", GameStatus.currLevelTask);
		Assert.Equal("Quest01", GameStatus.currentLevelName);
		Assert.Contains(GUI.drawn, r => r.text == "Quest01");
		// The quest counts one enemy, so this kill completes it within 0.5 s at the 0.1 s update
		// interval. The 500 reward then shows as level score, and PlayerPrefs holds 3 under the
		// quest's scene name.
		Kill(enemy);
		Engine.Run(0.5f);
		Assert.Equal(QuestState.Done, Quest(0).questState);
		Assert.Equal(3, PlayerPrefs.GetInt("Quest01"));
		Assert.Equal(500, GameStatus.levelScore);
		Assert.Equal("Reach the exit", GameStatus.currLevelTask);
		Engine.Run(1.5f);
		Assert.Equal("Quest completed", Info());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void QuestTriggerChecksWeaponsInventoryAndSkyTimeInThatOrder()
	{
		Quest q = null;
		Play(l =>
		{
			q = Trigger(0, new Vector3(3, 1, 0));
			q.requiredWeapons = new[] { 1 };
			q.requiredInventory = new[] { 0 };
			// A minimum above the maximum makes a window that wraps midnight: 0.75 of a day is
			// 18:00 and 0.25 is 06:00, as the refusal reads.
			q.requiredMinTime = 0.75f;
			q.requiredMaxTime = 0.25f;
		});
		var p = LevelStatus.player;
		// Each refusal names only the first unmet need, so the needs are cleared one by one: the
		// gun, then a Medkit, then the time of day.
		p.weapons[1].hasWeapon = false;
		Walk(new Vector3(3, 0, 0));
		Assert.Equal("To start the quest, get M16A2 firstly", Info());
		Walk(Vector3.zero);
		p.weapons[1].hasWeapon = true;
		Walk(new Vector3(3, 0, 0));
		Assert.Equal("To start the quest, get Medkit firstly", Info());
		Walk(Vector3.zero);
		p.inventory[0].amount = 1;
		// 0.5 of a day is midday, outside the window.
		LevelStatus.skySystem.SetTime(0.5f);
		Walk(new Vector3(3, 0, 0));
		Assert.Equal("Return here between 18:00 and 06:00", Info());
		// After 2.5 s the refusal has also become the level task, and still no quest runs.
		Engine.Run(2.5f);
		Assert.Equal("Return here between 18:00 and 06:00", GameStatus.currLevelTask);
		Assert.Equal(-1, GameStatus.currQuestIndex);
		Walk(Vector3.zero);
		// 0.9 of a day, about 21:36, is inside the window, so the same trigger now starts quest 0.
		LevelStatus.skySystem.SetTime(0.9f);
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(0, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, Quest(0).questState);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RecruitsAreCheckedOnlyWithARecruitFriendAndRequiredTextBecomesTheTask()
	{
		Quest q = null;
		Play(l =>
		{
			// With a RecruitFriend on the player, the trigger checks requiredRecruits, and after
			// 2.5 s its requiredText replaces the refusal as the task.
			UnityEngine.Object.FindObjectOfType<Player>().gameObject.AddComponent<RecruitFriend>();
			q = Trigger(0, new Vector3(3, 1, 0));
			q.requiredRecruits = 1;
			q.requiredText = "Find a friend";
		});
		Walk(new Vector3(3, 0, 0));
		Assert.Equal("You need 1 recruits to start the quest", Info());
		Engine.Run(2.5f);
		Assert.Equal("Find a friend", GameStatus.currLevelTask);
		Assert.Equal(-1, GameStatus.currQuestIndex);
		Walk(Vector3.zero);
		// Destroy takes effect only at the end of the frame, so the field is also cleared at once.
		// With no RecruitFriend the recruit need is skipped and the quest starts.
		UnityEngine.Object.Destroy(LevelStatus.player.recruitFriend);
		LevelStatus.player.recruitFriend = null;
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(0, GameStatus.currQuestIndex);
	}

	[Fact]
	public void QuestGoalIsShownOnCompletionAndAFinishingTriggerHandsTheQuestIn()
	{
		GameObject goal = null, generator = null;
		Quest start = null, finish = null;
		Play(l =>
		{
			start = Trigger(0, new Vector3(3, 1, 0));
			// Both triggers use quest index 0: the start one only activates the quest and the
			// finish one only hands it in.
			start.finishQuest = false;
			finish = Trigger(0, new Vector3(-3, 1, 0));
			finish.activateQuest = false;
			goal = new GameObject("Goal");
			generator = new GameObject("Generator");
		}, q => { q.useQuestGoal = true; q.questGoal = goal; q.needToDestroyObjects = true; q.objectsToDestroy = new[] { generator }; q.updateInterval = 0.1f; });
		Walk(new Vector3(3, 0, 0));
		// Unity's overloaded == reports a destroyed object as null, so this checks that the start
		// trigger removed itself.
		Assert.True(start == null);
		Assert.False(goal.activeSelf);
		// Entering the finish trigger while the quest is only Activated changes nothing.
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal(QuestState.Activated, Quest(0).questState);
		Walk(Vector3.zero);
		// With the generator gone, the quest reaches Completed at its next 0.1 s update and the
		// goal is shown. Only the finish trigger then makes it Done, and that trigger removes
		// itself too.
		UnityEngine.Object.Destroy(generator);
		Engine.Run(0.5f);
		Assert.Equal(QuestState.Completed, Quest(0).questState);
		Assert.True(goal.activeSelf);
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal(QuestState.Done, Quest(0).questState);
		Assert.True(finish == null);
	}

	[Fact]
	public void QuestStatusTriggerSaysTheFirstUnmetGoalThenCompletes()
	{
		Pickup item = null;
		Play(l =>
		{
			Trigger(0, new Vector3(3, 1, 0));
			item = new GameObject("Item").AddComponent<Pickup>();
		}, q =>
		{
			q.needToFindAllItems = true;
			q.itemsToFind = new[] { item };
			// An interval of 1000 s keeps the timed check from running during the test. The state
			// then changes only when the player enters the QuestStatus's own trigger at (−3, 1,
			// 0).
			q.updateInterval = 1000;
			var box = q.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2, 2, 2);
			q.transform.position = new Vector3(-3, 1, 0);
		});
		// The first walk starts the quest; the second enters the status trigger while the item
		// still exists.
		Walk(new Vector3(3, 0, 0));
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal("Not all items were found yet", Info());
		Assert.Equal(QuestState.Activated, Quest(0).questState);
		Walk(Vector3.zero);
		UnityEngine.Object.Destroy(item.gameObject);
		// One step lets the destroyed item go before the status trigger is entered again.
		Engine.Step();
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal(QuestState.Done, Quest(0).questState);
	}

	[Fact]
	public void QuestIntroCameraPlaysOnQuestStartWithThePlayerHiddenThenGivesItBack()
	{
		Transform cam = null, spot = null;
		Play(l =>
		{
			Trigger(0, new Vector3(3, 1, 0));
			cam = new GameObject("QuestCam").AddComponent<Camera>().transform;
			spot = new GameObject("QuestStart").transform;
			spot.position = new Vector3(-5, 0, 5);
			spot.rotation = Quaternion.Euler(0, 180, 0);
		}, q =>
		{
			// A one-second intro camera that hides the player, who is moved to the QuestStart
			// spot, facing 180 degrees.
			q.questIntro.introType = IntroType.IntroCamera;
			q.questIntro.introCamera = cam;
			q.questIntro.introTime = 1;
			q.questIntro.hidePlayer = true;
			q.alternatePlayer.position = spot;
		});
		Walk(new Vector3(3, 0, 0));
		// Two steps after the start, the intro camera is current and the hidden player stands at
		// the spot. After 1.5 s more, past the 1 s intro, the third-person camera is current again
		// and the player and its Body are active.
		Engine.Step(2);
		var p = LevelStatus.player;
		Assert.Same(cam, LevelStatus.currCamera);
		Assert.False(p.gameObject.activeSelf);
		Assert.InRange(Vector3.Distance(p.transform.position, spot.position), 0, 0.01f);
		Assert.InRange(p.transform.eulerAngles.y, 179, 181);
		Engine.Run(1.5f);
		Assert.Same(p.tpsCam.rotateTransform, LevelStatus.currCamera);
		Assert.True(p.gameObject.activeInHierarchy);
		Assert.True(p.transform.Find("Body").gameObject.activeInHierarchy);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AlternatePlayerTakesOverForTheQuestAndHandsBackWhenItIsDone()
	{
		Player main = null, alt = null;
		Transform spot = null;
		CharacterDamage enemy = null;
		Play(l =>
		{
			main = UnityEngine.Object.FindObjectOfType<Player>();
			Trigger(0, new Vector3(3, 1, 0));
			// The alternate player is built inactive and handed to the level. Its health is set to
			// 10 below, so the check after the switch shows it was refilled to the maximum.
			alt = Scenes.Player();
			alt.name = "Pilot";
			alt.gameObject.SetActive(false);
			l.alternatePlayer = alt;
			spot = new GameObject("Cockpit").transform;
			spot.position = new Vector3(20, 0, 20);
			enemy = Enemy(new Vector3(10, 0, 10));
		}, q => { q.alternatePlayer.useAlternatePlayer = true; q.alternatePlayer.position = spot; q.needToKillAllEnemies = true; q.questEnemies = 1; q.updateInterval = 0.1f; });
		alt.playerHealth.hitPoints = 10;
		// On quest start the main player is switched off. The alternate, at the cockpit, becomes
		// LevelStatus.player with its own camera, without the hands but with the gun.
		Walk(new Vector3(3, 0, 0));
		Engine.Step(2);
		Assert.Same(alt, LevelStatus.player);
		Assert.False(main.gameObject.activeSelf);
		Assert.True(alt.gameObject.activeSelf);
		Assert.InRange(Vector3.Distance(alt.transform.position, spot.position), 0, 0.1f);
		Assert.Same(alt.camTransform, LevelStatus.currCamera);
		Assert.Equal(alt.playerHealth.maximumHitPoints, alt.playerHealth.hitPoints);
		Assert.False(alt.weapons[0].hasWeapon);
		Assert.True(alt.weapons[1].hasWeapon);
		// Once the quest is Done, the main player and its camera are back and the alternate is
		// switched off again.
		Kill(enemy);
		Engine.Run(0.5f);
		Assert.Equal(QuestState.Done, Quest(0).questState);
		Assert.Same(main, LevelStatus.player);
		Assert.True(main.gameObject.activeSelf);
		Assert.False(alt.gameObject.activeSelf);
		Assert.Same(main.camTransform, LevelStatus.currCamera);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void MandatoryQuestsRunInAChainFromLevelStartAndCompleteTheLevel()
	{
		CharacterDamage a = null, b = null;
		Play(l =>
		{
			// With the level goal off, the level's end here rests on questsCompleted.
			l.needToCompleteQuests = true;
			l.useLevelGoal = false;
			a = Enemy(new Vector3(10, 0, 10));
			b = Enemy(new Vector3(-10, 0, 10));
		}, q => { q.needToKillAllEnemies = true; q.questEnemies = 1; q.updateInterval = 0.1f; },
		gs =>
		{
			// The first quest starts with the level, and activateNext starts the second once the
			// first is done.
			gs.levels[0].runFirstQuestOnStart = true;
			gs.levels[0].quests[0].activateNext = true;
			gs.levels[0].quests[0].isMandatory = gs.levels[0].quests[1].isMandatory = true;
		});
		Engine.Step(2);
		Assert.Equal(0, GameStatus.currQuestIndex);
		// The first kill finishes quest 0 and starts quest 1. questsCompleted stays false until
		// the second mandatory quest is also done.
		Kill(a);
		Engine.Run(0.5f);
		Assert.Equal(QuestState.Done, Quest(0).questState);
		Assert.Equal(1, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, Quest(1).questState);
		Assert.False(LevelStatus.questsCompleted);
		Kill(b);
		Engine.Run(0.5f);
		Assert.Equal(QuestState.Done, Quest(1).questState);
		Assert.True(LevelStatus.questsCompleted);
		// Four seconds after that, the game has loaded the Score scene registered in Play.
		Engine.Run(4f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PortalFinishesTheActiveQuest()
	{
		Play(l =>
		{
			UnityEngine.Object.FindObjectOfType<Player>().gameObject.AddComponent<RecruitFriend>();
			Trigger(0, new Vector3(3, 1, 0));
			var box = new GameObject("Portal").AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.transform.position = new Vector3(-3, 1, 0);
			var portal = box.gameObject.AddComponent<Portal>();
			portal.teleportPos = new[] { new GameObject("Out").transform };
			// The portal sends the player to (0, 0, −10), which the check reads within 0.1.
			portal.teleportPos[0].position = new Vector3(0, 0, -10);
			portal.completeQuest = true;
		});
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(QuestState.Activated, Quest(0).questState);
		Walk(new Vector3(-3, 0, 0));
		Assert.InRange(LevelStatus.player.transform.position.z, -10.1f, -9.9f);
		Assert.Equal(QuestState.Done, Quest(0).questState);
		// Entering the portal again after the quest is done leaves the completed-quest counter at
		// 1.
		Walk(new Vector3(-3, 0, 0));
		Assert.Equal(1, LevelStatus.gameStatus.completedQuestsCounter);
		Assert.Empty(Engine.exceptions);
	}

	// Job 11.
	[Fact]
	public void QuestsAndLevelObjectsSwitchTheSetOfTheCurrentQuest()
	{
		GameObject guards = null, boss = null;
		Play(l =>
		{
			// The trigger starts quest 1, so the second set applies: boss on, guards off.
			Trigger(1, new Vector3(3, 1, 0));
			guards = new GameObject("Guards");
			boss = new GameObject("Boss");
			var set = new GameObject("QuestObjects").AddComponent<QuestsAndLevelObjects>();
			set.questObjects = new[] {
				new QuestObjects { objectsToActivate = new[] { guards }, objectsToDeactivate = new[] { boss } },
				new QuestObjects { objectsToActivate = new[] { boss }, objectsToDeactivate = new[] { guards } } };
			// Empty endless lists, so outside endless mode only the quest sets act.
			set.endlessToActivate = set.endlessToDeactivate = new GameObject[0];
		});
		// Before any quest runs, the objects already stand as the first set has them.
		Assert.True(guards.activeSelf);
		Assert.False(boss.activeSelf);
		Walk(new Vector3(3, 0, 0));
		Assert.Equal(1, GameStatus.currQuestIndex);
		Assert.False(guards.activeSelf);
		Assert.True(boss.activeSelf);
	}

	[Fact]
	public void EndlessModeSwitchesTheEndlessLists()
	{
		GameObject waves = null, story = null;
		Play(l =>
		{
			waves = new GameObject("Waves");
			// Waves starts inactive and story active. The first quest set activates story, but the
			// endless lists win: waves on, story off.
			waves.SetActive(false);
			story = new GameObject("Story");
			var set = new GameObject("QuestObjects").AddComponent<QuestsAndLevelObjects>();
			set.questObjects = new[] { new QuestObjects { objectsToActivate = new[] { story }, objectsToDeactivate = new GameObject[0] } };
			set.endlessToActivate = new[] { waves };
			set.endlessToDeactivate = new[] { story };
		}, null, gs => gs.endless = true);
		Assert.True(waves.activeSelf);
		Assert.False(story.activeSelf);
	}
}
