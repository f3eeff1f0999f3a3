/*
 * Builds level actors on top of LevelKit.Play. ActorsLevelTest keeps the returned player and adds
 * a box-collider helper. Each test class adds its objects in the Level callback, so they exist in
 * the scene before the level's first Start. Tests then move player.transform, press keys or
 * buttons, or set LevelStatus and GameStatus state. They run the engine for times set against the
 * delays and durations configured in the same test, then read back positions, hit points, GUI
 * text, active flags and render or audio settings.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 26-34 in a third-person level from host/Scenes.cs, each scene extended as a designer would.
public abstract class ActorsLevelTest : EngineTest
{
	/// <summary>
	/// Set by Level, and read by every derived test after the scene is built.
	/// </summary>
	protected Player player;

	/// <summary>
	/// Serves both for solid walls and floors and, with trigger true, for zones that the player or
	/// a body enters.
	/// </summary>
	protected static BoxCollider Box(string name, Vector3 pos, Vector3 size, bool trigger)
	{
		var b = Go(name, pos).AddComponent<BoxCollider>(); b.size = size; b.isTrigger = trigger; return b;
	}

	// Level 1 with the designer's additions built into the same scene, then a frame for Start.
	protected void Level(System.Action extra = null) => player = LevelKit.Play(extra);
}

// Job 32 and the radar's AStar route.
public class RadarTests : ActorsLevelTest
{
	Radar radar;
	Transform target;

	void RadarLevel(PathType route)
	{
		Level(() => {
			var p = GameObject.Find("Player");
			p.AddComponent<NavMeshAgent>();
			p.AddComponent<PathSeeker>();
			// The radar hovers 50 m up. Its orthographic camera shows a 20 m half-height in the
			// top-right quarter of the screen.
			radar = Go("Radar", new Vector3(0, 50, 0)).AddComponent<Radar>();
			var cam = Go("RadarCamera", Vector3.zero, radar.transform).AddComponent<Camera>();
			cam.orthographic = true; cam.orthographicSize = 20; cam.rect = new Rect(0.75f, 0.75f, 0.25f, 0.25f);
			radar.radarCamera = cam.transform;
			Go("Route", new Vector3(0, -1, 0), radar.transform).AddComponent<LineRenderer>();
			radar.routePathfinding = route;
			radar.mapMaterial = new Material(Shader.Find("Diffuse"));
			radar.friendsTexture = radar.enemiesTexture = new Texture2D(8, 8);
			target = Go("Target", new Vector3(0, 0, 30)).transform;
			radar.target = target;
			// A wall across the way, with waypoints round its end.
			Box("Wall", new Vector3(-2, 1.5f, 15), new Vector3(16, 4, 1), false);
			// The wall spans x from -10 to 6 at z = 15, so the waypoints at x = 8 lie just past
			// its end, one on each side of it.
			Go("WP1", new Vector3(8, 1, 12)).AddComponent<AutoWayPoint>();
			Go("WP2", new Vector3(8, 1, 18)).AddComponent<AutoWayPoint>();
			Go("Ally", new Vector3(3, 1, 3)).tag = "Friend";
			Go("Foe", new Vector3(-5, 1, 8)).tag = "Enemy";
			Go("FarFoe", new Vector3(0, 1, 40)).tag = "Enemy";
		});
	}

	[Fact]
	public void AStarRouteLineDrawsThePlayersPathToTheTarget()
	{
		// AStar makes the route follow the player's path round the wall to the target 30 m ahead.
		// 1.5 s lets the path be found and drawn.
		RadarLevel(PathType.AStar);
		Engine.Run(1.5f);
		var line = radar.GetComponentInChildren<LineRenderer>();
		float y = line.transform.position.y;
		Assert.True(line.enabled);
		// Every line point must equal the matching path point flattened to the line's height, in
		// order, and the last must be the target itself.
		Assert.Equal(player.path.Select(p => new Vector3(p.x, y, p.z)), line.positions);
		Assert.Equal(new Vector3(target.position.x, y, target.position.z), line.positions.Last());
		Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions.Take(2)));
	}

	[Fact]
	public void MapFollowsThePlayerAndShowsBlipsInRange()
	{
		RadarLevel(PathType.None);
		// With the player at (4, 6), the ally is about 3.2 m away, the foe about 9.2 m and the far
		// foe about 34 m. Only the first two fall inside 15 m, so two textures are drawn.
		player.transform.position = new Vector3(4, 0, 6);
		Engine.Run(1.5f);
		// The radar follows the player in x and z but keeps its own 50 m height.
		Assert.Equal(4, radar.transform.position.x, 3);
		Assert.Equal(6, radar.transform.position.z, 3);
		Assert.Equal(50, radar.transform.position.y, 3);
		// One friend and one enemy lie inside 0.75 of the 20 m view; the far enemy does not.
		Assert.True(2 == GUI.drawn.Count(r => r.kind == "DrawTexture"), string.Join(" | ", GUI.drawn.Select(r => r.kind + ":" + r.text)));
	}
}

// Job 34: SlowMo.
public class SlowMoTests : ActorsLevelTest
{
	[Fact]
	public void KeypadEasesTimeAndPitchDownAndBack()
	{
		Level();
		var slow = Object.FindObjectOfType<SlowMo>();
		var music = Go("Music", Vector3.zero).AddComponent<AudioSource>();
		var ui = Go("UiSound", Vector3.zero).AddComponent<AudioSource>(); ui.tag = "InCamera";
		// One press of [-] halves timeMultiplier from 1 to 0.5. Time.timeScale then eases toward
		// it over the four-second run.
		Input.SetKey("[-]", true); Engine.Step(); Input.SetKey("[-]", false);
		Assert.Equal(0.5f, slow.timeMultiplier);
		Engine.Run(4);
		Assert.InRange(Time.timeScale, 0.48f, 0.55f);
		// Ordinary sources follow timeScale in pitch, while a source tagged InCamera keeps pitch
		// 1.
		Assert.Equal(Time.timeScale, music.pitch);
		Assert.Equal(1f, ui.pitch);
		// Halving stops at 1/8; doubling stops at 1 and then time snaps back to exactly 1.
		for (int i = 0; i < 4; i++) { Input.SetKey("[-]", true); Engine.Step(); Input.SetKey("[-]", false); Engine.Step(); }
		Assert.Equal(0.125f, slow.timeMultiplier);
		// From 0.5, four halvings give 0.25, 0.125, 0.125, 0.125. Four doublings then give 0.25,
		// 0.5, 1, 1.
		for (int i = 0; i < 4; i++) { Input.SetKey("[+]", true); Engine.Step(); Input.SetKey("[+]", false); Engine.Step(); }
		Assert.Equal(1f, slow.timeMultiplier);
		// Six seconds let the easing finish and snap to exactly 1, which the equality checks need.
		Engine.Run(6);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, music.pitch);
	}
}

// Job 27: jump pads and ladders.
public class JumppadAndLadderTests : ActorsLevelTest
{
	[Fact]
	public void TrampolineThrowsThePlayerUp()
	{
		// The pad is a trigger with jumpHeight 5, and the peak must land in a band round it.
		Level(() => { var pad = Box("Pad", new Vector3(0, 0.1f, 0), new Vector3(2, 0.4f, 2), true); pad.gameObject.AddComponent<Jumppad>().jumpHeight = 5; });
		float top = 0;
		// Sampling every frame keeps the highest point, which a single read at the end would miss.
		for (int i = 0; i < 100; i++) { Engine.Step(); top = Mathf.Max(top, player.transform.position.y); }
		Assert.InRange(top, 3.5f, 6f);
	}

	[Fact]
	public void LadderClimbsAndTheTopLetsGo()
	{
		GameObject lid = null;
		Level(() => {
			// The ladder trigger reaches the player's start at the origin, so climbing begins
			// within two steps and the lid is hidden.
			var ladder = Box("Ladder", new Vector3(0, 2.5f, 0.5f), new Vector3(1, 5, 1), true); ladder.tag = "Ladder";
			lid = Box("Lid", new Vector3(0, 6, 3), new Vector3(2, 0.2f, 2), false).gameObject;
			var top = Box("LadderTop", new Vector3(0, 6.5f, 0.5f), new Vector3(1, 1, 1), true); top.tag = "TopLadder";
			top.gameObject.AddComponent<Ladder>().ladderTop = lid;
		});
		Engine.Step(2);
		Assert.True(player.cm.ladderClimbing);
		Assert.False(lid.activeSelf);
		Input.SetKey("w", true);
		// Holding w climbs until the LadderTop trigger at 6.5 m ends the climb. The 200-frame cap
		// stops a failed climb from looping forever. The lid then shows again and is hidden once
		// more after 1.2 s.
		for (int i = 0; i < 200 && player.cm.ladderClimbing; i++) Engine.Step();
		Input.SetKey("w", false);
		Assert.False(player.cm.ladderClimbing);
		Assert.True(player.transform.position.y > 4);
		Assert.True(lid.activeSelf);
		Engine.Run(1.2f);
		Assert.False(lid.activeSelf);
	}
}

// Jobs 29 and 30: doors, keys and the Trigger component.
public class DoorsTests : ActorsLevelTest
{
	Doors door;

	/// <summary>
	/// The door's own trigger is 3 by 2 by 3, centred 1 m up, and the leaf hangs 1.5 m to its left.
	/// Only doorL is set, so tests read that leaf's z angle.
	/// </summary>
	void DoorAt(Vector3 pos, bool useTrigger)
	{
		door = Go("Door", pos).AddComponent<Doors>();
		door.useTrigger = useTrigger;
		var zone = door.gameObject.AddComponent<BoxCollider>(); zone.isTrigger = true; zone.size = new Vector3(3, 2, 3); zone.center = new Vector3(0, 1, 0);
		var leaf = Box("Leaf", Vector3.zero, new Vector3(1, 2, 0.1f), false);
		leaf.transform.parent = door.transform; leaf.transform.localPosition = new Vector3(-1.5f, 1, 0);
		door.doorL = leaf.transform;
	}

	[Fact]
	public void TriggerDoorOpensOnEnterAndClosesOnExit()
	{
		// The player starts at the origin, inside the door's zone, so the door swings to 120
		// degrees without the player moving. Moving the player to x = 10 leaves the zone and
		// closes the door.
		Level(() => DoorAt(Vector3.zero, true));
		Engine.Run(1.5f);
		Assert.Equal(120f, door.doorL.localEulerAngles.z, 1);
		Assert.False(door.doorL.GetComponent<Collider>().isTrigger);
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(1.5f);
		Assert.Equal(0f, door.doorL.localEulerAngles.z, 1);
	}

	[Fact]
	public void ActionKeyTriggerOpensTheDoorOnlyWithinReach()
	{
		Trigger trigger = null;
		Level(() => {
			DoorAt(new Vector3(5, 0, 8), false);
			trigger = Go("Switch", new Vector3(5, 1, 1.5f)).AddComponent<Trigger>();
			trigger.triggerType = TriggerType.ActionKey; trigger.actionType = ActionType.OpenDoors; trigger.actionObject = door.gameObject;
			trigger.actionDelay = 0.5f; trigger.actionKeyDistance = 2;
		});
		// At z = -3 the player is about 4.6 m from the switch, beyond actionKeyDistance 2, so the
		// press is ignored. At z = 0 the distance is about 1.8 m, counting the 1 m height.
		player.transform.position = new Vector3(5, 0, -3);
		Engine.Step();
		Button("Action");
		Engine.Run(2);
		Assert.Equal(0f, door.doorL.localEulerAngles.z, 1);
		player.transform.position = new Vector3(5, 0, 0);
		Engine.Step();
		Button("Action");
		// At 0.4 s the press is still inside actionDelay 0.5, so the door is shut. 1.5 s more
		// cover the delay and the swing to 120.
		Engine.Run(0.4f);
		Assert.Equal(0f, door.doorL.localEulerAngles.z, 1);
		Engine.Run(1.5f);
		Assert.Equal(120f, door.doorL.localEulerAngles.z, 1);
	}

	// The press that starts an animated camera does not also skip it.
	[Fact]
	public void ActionKeyTriggerShowsItsAnimatedCameraForItsTime()
	{
		GameObject cam = null;
		Level(() => {
			cam = Go("CutsceneCamera", new Vector3(0, 5, 0));
			cam.AddComponent<Camera>();
			var trigger = Go("Switch", new Vector3(5, 1, 1.5f)).AddComponent<Trigger>();
			trigger.triggerType = TriggerType.ActionKey; trigger.actionType = ActionType.AnimatedCamera; trigger.actionObject = cam;
			trigger.audioNewVolume = 2; trigger.actionKeyDistance = 2;
		});
		// The player is within 2 m of the switch. One second after the press the cutscene camera
		// is current, and 1.5 s later it has handed back.
		player.transform.position = new Vector3(5, 0, 0);
		Engine.Step();
		Button("Action");
		Engine.Run(1);
		Assert.Equal(cam.transform, LevelStatus.currCamera);
		Engine.Run(1.5f);
		Assert.NotEqual(cam.transform, LevelStatus.currCamera);
	}

	[Fact]
	public void KeyOpensTheDoorOnlyWithTheKey()
	{
		// Away from the level's exit trigger (z = 5 on the x = 0 line).
		Level(() => {
			DoorAt(new Vector3(10, 0, 12), false);
			var b = Box("CardReader", new Vector3(10, 1, 5), new Vector3(2, 2, 1), true);
			b.gameObject.AddComponent<AudioSource>();
			b.gameObject.AddComponent<KeyOpensDoor>().doorObject = door.gameObject;
		});
		// Standing in the card reader without the key shows the required text and leaves the door
		// at z = 12 shut.
		player.transform.position = new Vector3(10, 0, 5);
		Engine.Run(1.5f);
		Assert.Equal("Blue access card required", player.playerGUI.infoTextGUI.text);
		Assert.Equal(0f, door.doorL.localEulerAngles.z, 1);
		// Stepping out and back in gives a fresh entry, so the reader checks again after
		// hasFirstKey is set.
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Step(2);
		player.hasFirstKey = true;
		player.transform.position = new Vector3(10, 0, 5);
		Engine.Run(2);
		Assert.Equal("Blue access card used", player.playerGUI.infoTextGUI.text);
		Assert.True(player.firstKeyUsed);
		Assert.Equal(120f, door.doorL.localEulerAngles.z, 1);
	}

	[Fact]
	public void TriggerTypesStartTheirActions()
	{
		GameObject a = null, b = null, c = null;
		Level(() => {
			a = Go("A", Vector3.zero); a.SetActive(false);
			b = Go("B", Vector3.zero); b.SetActive(false);
			c = Go("C", Vector3.zero); c.SetActive(false);
			// FromStart with delay 2 activates A between the 1.5 s and 2.5 s checks. OnCollide
			// with actionDelay 1 activates B a second after the player enters its zone at (10, 6).
			// PlayerHasFirstKey activates C only once the key flag is set.
			var t1 = Go("FromStart", Vector3.zero).AddComponent<Trigger>();
			t1.triggerType = TriggerType.FromStart; t1.fromStartDelay = 2; t1.actionType = ActionType.SetActive; t1.actionObject = a;
			var zone = Box("Collide", new Vector3(10, 1, 6), new Vector3(2, 2, 1), true);
			var t2 = zone.gameObject.AddComponent<Trigger>();
			t2.triggerType = TriggerType.OnCollide; t2.actionType = ActionType.SetActive; t2.actionObject = b; t2.actionDelay = 1;
			var t3 = Go("Key", Vector3.zero).AddComponent<Trigger>();
			t3.triggerType = TriggerType.PlayerHasFirstKey; t3.actionType = ActionType.SetActive; t3.actionObject = c;
		});
		Engine.Run(1.5f);
		Assert.False(a.activeSelf);
		Engine.Run(1);
		Assert.True(a.activeSelf);
		player.transform.position = new Vector3(10, 0, 6);
		Engine.Run(0.5f);
		Assert.False(b.activeSelf);
		Engine.Run(1);
		Assert.True(b.activeSelf);
		Assert.False(c.activeSelf);
		player.hasFirstKey = true;
		Engine.Step(2);
		Assert.True(c.activeSelf);
	}
}

// Job 31: bombs and explosions.
public class BombTests : ActorsLevelTest
{
	Bomb bomb;
	Transform explosion;

	void BombAt(Vector3 pos, bool visibilityCheck = false)
	{
		// The explosion prefab carries either plain damage or the visibility-checking kind, with
		// addForce off in both cases. The bomb's DamageReceiver is given it as its explosion.
		explosion = Engine.BuildPrefab(() => {
			var e = new GameObject("Explosion");
			if (visibilityCheck) e.AddComponent<DetonatorDamageCheckVisibility>().addForce = false;
			else e.AddComponent<DetonatorDamage>().addForce = false;
			return e;
		}).transform;
		var go = Go("Bomb", pos);
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		go.AddComponent<AudioSource>();
		go.AddComponent<DamageReceiver>().explosion = explosion;
		Go("Case", Vector3.zero, go.transform).AddComponent<MeshRenderer>();
		bomb = go.AddComponent<Bomb>();
		bomb.ghostMaterial = new Material[0];
		bomb.isTimedBomb = true; bomb.timeToDetonate = 3; bomb.deactivateTime = 2;
	}

	static CharacterDamage Dummy(string name, Vector3 pos)
	{
		var d = Go(name, pos);
		d.AddComponent<CapsuleCollider>();
		d.AddComponent<AudioSource>();
		d.layer = 8;	// characters are not obstacles (obstacleLayerMask is Default)
		// regenerateHealth is off so hit points stay where the blast left them for the checks.
		var cd = d.AddComponent<CharacterDamage>(); cd.regenerateHealth = false;
		return cd;
	}

	[Fact]
	public void TimedBombCountsDownAndItsBlastHurtsWhatIsInRange()
	{
		CharacterDamage near = null, far = null;
		// Near stands 2 m from the bomb and Far 10 m away.
		Level(() => { BombAt(new Vector3(10, 0.25f, 10)); near = Dummy("Near", new Vector3(12, 1, 10)); far = Dummy("Far", new Vector3(20, 1, 10)); });
		Engine.Run(1);
		// One second into the 3 s timer the text shows 2.00. 2.5 s more pass detonation, and the
		// bomb object is destroyed.
		Assert.Equal("Time to detonate: 2.00", player.playerGUI.infoTextGUI.text);
		Engine.Run(2.5f);
		Assert.True(bomb == null);
		// Within the 5 m radius the 250 damage, scaled down by distance, exceeds 100 hit points.
		Assert.InRange(near.hitPoints, 0, 0);
		Assert.Equal(100, far.hitPoints);
	}

	[Fact]
	public void ActionKeyNearTheBombDefusesIt()
	{
		// A tripwire bomb (no timer): the countdown text would cover the defusing texts.
		Level(() => { BombAt(new Vector3(10, 0.25f, 2)); bomb.isTimedBomb = false; bomb.detonatorLength = 0; });
		// The player stands 2 m from the bomb and presses Action to start defusing. deactivateTime
		// 2 ends it within the next 3 s, and four more seconds show that no explosion damage
		// object ever appears.
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Step();
		Button("Action");
		Engine.Run(0.5f);
		Assert.Equal("Deactivating bomb...", player.playerGUI.infoTextGUI.text);
		Engine.Run(3);
		Assert.Equal("Bomb deactivated", player.playerGUI.infoTextGUI.text);
		Assert.True(bomb == null);
		Engine.Run(4);
		Assert.Empty(Object.FindObjectsOfType<DetonatorDamage>());
	}

	// A tripwire bomb with its beam: the player stepping into the beam sets it off.
	[Fact]
	public void PlayerWalkingIntoTheBeamSetsOffATripwireBomb()
	{
		Level(() => {
			BombAt(new Vector3(10, 0.5f, 5));
			Go("Beam", Vector3.zero, bomb.transform).AddComponent<LineRenderer>();
			// The player at z = 7 stands 2 m from the bomb at z = 5, within the 4 m
			// detonatorLength on layer mask 1, so the bomb goes off within a second.
			bomb.isTimedBomb = false; bomb.detonatorLength = 4; bomb.detonatorLayerMask = 1;
		});
		Engine.Run(1);
		Assert.True(bomb != null);
		player.transform.position = new Vector3(10, 0, 7);
		Engine.Run(1);
		Assert.True(bomb == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CheckVisibilityGivesLessDamageBehindAWall()
	{
		CharacterDamage open = null, covered = null;
		Level(() => {
			BombAt(new Vector3(10, 1, 10), true);
			bomb.isTimedBomb = false; bomb.detonatorLength = 0;
			// Open is 3 m to one side of the bomb and Covered 3 m to the other. The wall at x =
			// 8.5 lies between Covered and the blast.
			open = Dummy("Open", new Vector3(13, 1, 10)); covered = Dummy("Covered", new Vector3(7, 1, 10));
			Box("Wall", new Vector3(8.5f, 1, 10), new Vector3(0.2f, 3, 3), false);
		});
		// The message sets the bomb off at once, with no timer or beam, so two steps are enough to
		// apply the damage.
		bomb.SendMessage("DelayedDetonate");
		Engine.Step(2);
		// Both stand 2.5 m from the blast on their near side: half the damage, 125 in the open, 7.5 behind the wall.
		Assert.Equal(0, open.hitPoints);
		Assert.Equal(92.5f, covered.hitPoints, 1);
	}
}

// Job 33: the sleep point.
public class GoSleepTests : ActorsLevelTest
{
	GoSleep sleep;

	void SleepLevel(bool questActive)
	{
		Level(() => {
			var bed = Box("Bed", new Vector3(10, 1, 0), new Vector3(2, 2, 2), true);
			sleep = bed.gameObject.AddComponent<GoSleep>();
			sleep.enemyText = new[] { "Enemies are near!" };
		});
		// After the level is built: arcade mode off, quest 0 of level 0 active or done, time 0.9,
		// and the player at 40 hit points so the heal can be seen.
		var gs = LevelStatus.gameStatus;
		gs.arcadeMode = false;
		GameStatus.currLevelIndex = 0; GameStatus.currQuestIndex = 0;
		gs.levels[0].quests[0].number = 1;
		gs.levels[0].quests[0].questState = questActive ? QuestState.Activated : QuestState.Done;
		LevelStatus.skySystem.SetTime(0.9f);
		player.playerHealth.hitPoints = 40;
	}

	[Fact]
	public void SleepingAtNightPassesToMorningHealsAndSaves()
	{
		SleepLevel(false);
		player.transform.position = new Vector3(10, 0, 0);
		// Twelve seconds let the sleep carry the day round to about 0.333 to 0.36. The player is
		// healed to maximum, and resumeQuestIndex 0 is saved.
		Engine.Run(12);
		Assert.InRange(LevelStatus.skySystem.time, 0.333f, 0.36f);
		Assert.Equal(player.playerHealth.maximumHitPoints, player.playerHealth.hitPoints);
		Assert.False(player.hidePlayer);
		Assert.Equal(0, PlayerPrefs.GetInt("resumeQuestIndex", -1));
	}

	[Fact]
	public void WithAnActiveObjectiveItSleepsButDoesNotSave()
	{
		SleepLevel(true);
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(12);
		Assert.InRange(LevelStatus.skySystem.time, 0.333f, 0.36f);
		// With the quest still active, the same sleep happens but no resume key is written.
		Assert.False(PlayerPrefs.HasKey("resumeQuestIndex"));
	}

	[Fact]
	public void RefusedInAFightOrByDay()
	{
		SleepLevel(false);
		// In a fight, entering the bed shows enemyText and the player stays visible.
		LevelStatus.fight = true;
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(1);
		Assert.Equal("Enemies are near!", player.playerGUI.infoTextGUI.text);
		Assert.False(player.hidePlayer);
		LevelStatus.fight = false;
		player.transform.position = Vector3.zero;
		Engine.Step(2);
		// After leaving and re-entering at 0.5, eight seconds pass with time still near 0.5, so no
		// sleep happens by day.
		LevelStatus.skySystem.SetTime(0.5f);
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(8);
		Assert.InRange(LevelStatus.skySystem.time, 0.5f, 0.52f);
	}
}

// Job 28: water level and the underwater look.
public class WaterTests : ActorsLevelTest
{
	UnderwaterEffects under;

	/// <summary>
	/// Both surfaces start 10 m below. DayNightSounds gets a night source and clips, and the camera
	/// gets a reverb zone, so the switch to underwater reverb has objects to act on.
	/// </summary>
	void WaterLevelScene(System.Action extra = null)
	{
		Level(() => {
			under = Object.FindObjectOfType<UnderwaterEffects>();
			under.waterSurface = Go("Surface", new Vector3(0, -10, 0)).AddComponent<MeshRenderer>();
			under.underwaterSurface = Go("UnderSurface", new Vector3(0, -10, 0)).AddComponent<MeshRenderer>();
			under.uDensity = 0.2f;
			// The ambience the sky system switches to the underwater reverb.
			var amb = Object.FindObjectOfType<DayNightSounds>();
			amb.nightSoundsSource = Go("Night", Vector3.zero, amb.transform).AddComponent<AudioSource>();
			amb.daySounds = amb.nightSounds = new[] { new AudioClip() };
			GameObject.Find("Camera").AddComponent<AudioReverbZone>();
			extra?.Invoke();
		});
	}

	[Fact]
	public void ChangeWaterLevelFloodsTheViewWithTheUnderwaterLook()
	{
		WaterLevelScene(() => {
			var zone = Box("Flood", new Vector3(10, 1, 0), new Vector3(2, 2, 2), true);
			zone.gameObject.AddComponent<ChangeWaterLevel>().newWaterLevel = 5;
		});
		// Two steps at the start show dry conditions. Entering the zone at x = 10 raises the water
		// to 5, above the player, which must bring squared-exponential fog at uDensity, the
		// underwater surface in place of the normal one, and the underwater reverb preset.
		Engine.Step(2);
		Assert.False(under.belowWater);
		Assert.True(under.waterSurface.enabled);
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Step(3);
		Assert.Equal(5, under.waterLevel);
		Assert.True(under.belowWater);
		Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
		Assert.Equal(0.2f, RenderSettings.fogDensity);
		Assert.False(under.waterSurface.enabled);
		Assert.True(under.underwaterSurface.enabled);
		Assert.Equal(AudioReverbPreset.Underwater, player.camTransform.GetComponent<AudioReverbZone>().reverbPreset);
		Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions.Take(1)));
	}

	[Fact]
	public void WaterRisesWhileItsQuestIsActiveAndFallsWhenDone()
	{
		WaterLevel water = null;
		WaterLevelScene(() => {
			water = Go("Flood", Vector3.zero).AddComponent<WaterLevel>();
			// Quest 0 drives the water. With 0.5 s each for upTime, speedTime and downTime, it
			// rises to maxWaterLevel 3 and then falls back to startWaterLevel -1.
			water.questIndex = 0; water.maxWaterLevel = 3; water.upTime = water.speedTime = water.downTime = 0.5f;
			water.waterSurfNormal = Go("Lake", new Vector3(0, -1, 0)).transform;
			water.waterSurfToMove = Go("Rising", new Vector3(0, -1, 0)).transform;
			water.underwaterSurf = Go("RisingUnder", new Vector3(0, -1, 0)).transform;
			water.startWaterLevel = -1;
		});
		var quest = LevelStatus.gameStatus.levels[0].quests[0];
		GameStatus.currLevelIndex = 0; GameStatus.currQuestIndex = 0;
		quest.questState = QuestState.Activated;
		// Four seconds bring the level within 0.1 of 3 and hide the normal surface, with the
		// underwater surface exactly at the level. Marking the quest Done then lowers it to -1
		// within 0.02 over five seconds.
		Engine.Run(4);
		Assert.InRange(under.waterLevel, 2.9f, 3f);
		Assert.False(water.waterSurfNormal.gameObject.activeSelf);
		Assert.Equal(under.waterLevel, water.underwaterSurf.position.y);
		quest.questState = QuestState.Done;
		Engine.Run(5);
		Assert.InRange(under.waterLevel, -1.02f, -0.98f);
		Assert.True(water.waterSurfNormal.gameObject.activeSelf);
	}
}

// Job 27: pushing bodies.
public class PushBodiesTests : ActorsLevelTest
{
	[Fact]
	public void WalkingIntoALooseCratePushesIt()
	{
		Rigidbody crate = null;
		Level(() => {
			// The player at (3, 0, 0) walks forward with w into the loose crate 2 m ahead. After
			// 1.5 s the push must have moved the crate beyond z = 2.3.
			GameObject.Find("Player").AddComponent<FirstPersonPushBodies>().pushPower = 2;
			var box = Box("Crate", new Vector3(3, 0.5f, 2), new Vector3(1, 1, 1), false);
			crate = box.gameObject.AddComponent<Rigidbody>();
		});
		player.transform.position = new Vector3(3, 0, 0);
		Input.SetKey("w", true);
		Engine.Run(1.5f);
		Input.SetKey("w", false);
		Assert.True(crate.transform.position.z > 2.3f);
	}
}
