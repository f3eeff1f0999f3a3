/*
 * Plays scenarios with the level's actors. Each test calls Play to set up the level with the
 * player, builds its objects inside Engine.Build, or as prefabs with Engine.BuildPrefab, and
 * advances the engine with Run for a span of time or Step for a number of frames. It then checks
 * positions, the counters in GameStatus and LevelStatus, and Engine.exceptions. The helpers
 * Sentry, Vehicle, Soldier, Animal and Jeep assemble the rigs the components expect. Named is
 * shared by the classes to find spawned clones by name. Counters are read before the action, so
 * the assertions compare differences rather than absolute values.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 38 and 39: the sentry gun and damage receivers, in a level with the third-person player.
public class ActorTests : EngineTest
{
	/// <summary>
	/// Clones are matched by their full names, such as "Crew(Clone)". The result holds every match
	/// among the transforms FindObjectsOfType returns, wherever they sit in the hierarchy.
	/// </summary>
	internal static Transform[] Named(string name) => System.Array.FindAll(Object.FindObjectsOfType<Transform>(), x => x.name == name);

	// A turret: a base turning left and right, a barrel tilting, the eye and the gun on the barrel.
	static SentryGun Sentry(Vector3 pos, int bullets, int clips)
	{
		var root = new GameObject("Sentry");
		root.transform.position = pos;
		root.AddComponent<AudioSource>();
		// The chain is root, then Base, then Barrel 1.2 up, then Gun 0.6 forward. Base, Barrel and
		// Gun are the three references handed to the SentryGun below.
		var h = Go("Base", root.transform, Vector3.zero);
		var v = Go("Barrel", h.transform, new Vector3(0, 1.2f, 0));
		var gun = Go("Gun", v.transform, new Vector3(0, 0, 0.6f));
		gun.AddComponent<AudioSource>();
		var g = gun.AddComponent<UniversalGun>();
		// The gun starts with one full clip of the given size loaded plus clips more. So 6 and 0
		// allow six shots, and 3 and 1 also allow six, the second three only after a reload of 1.
		g.bulletsLeft = bullets; g.bulletsPerClip = bullets; g.clips = clips; g.reloadTime = 1;
		var s = root.AddComponent<SentryGun>();
		s.hRotationObject = h.transform;
		s.vRotationObject = v.transform;
		s.lookFrom = gun.transform;
		s.lookFromLayerMask = Physics.DefaultRaycastLayers;
		s.rotationSpeed = 90;
		// Equal minimum and maximum fix the pause between bursts at 0.2, so the timing of the
		// tests does not depend on chance.
		s.burstIntervalMin = s.burstIntervalMax = 0.2f;
		return s;
	}

	[Fact]
	public void SentryTurnsToThePlayerFiresAndStopsWhenItsGunIsEmpty()
	{
		Play();
		SentryGun s = null;
		// The sentry stands at (10,0,10) and the player at the origin, so the direction it must
		// face is (-10,0,-10). At 90 degrees a second of turning, two seconds are enough to come
		// within 15 degrees of it.
		Engine.Build(() => { s = Sentry(new Vector3(10, 0, 10), 6, 0); });
		var gun = s.GetComponentInChildren<UniversalGun>();
		Engine.Run(2);
		Assert.True(Vector3.Angle(s.hRotationObject.forward, new Vector3(-10, 0, -10)) < 15, "turned " + s.hRotationObject.eulerAngles);
		// Six bullets and no spare clip: six more seconds leave the gun empty. The last shot must
		// also be over two seconds old.
		Engine.Run(6);
		Assert.Equal(0, gun.bulletsLeft);
		// Once the gun told it GunIsEmpty the turret pulls the trigger no more.
		Assert.True(gun.lastFireTime < Time.time - 2, "still firing at " + gun.lastFireTime);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SentryResumesFiringAfterItsGunReloads()
	{
		Play();
		SentryGun s = null;
		Engine.Build(() => { s = Sentry(new Vector3(10, 0, 10), 3, 1); });
		var gun = s.GetComponentInChildren<UniversalGun>();
		// Three bullets, one spare clip and a reload time of 1. Reaching zero clips and zero
		// bullets within eight seconds needs the turret to fire again after the reload, six shots
		// in all.
		Engine.Run(8);
		Assert.Equal(0, gun.clips);
		Assert.Equal(0, gun.bulletsLeft);
	}

	// A destructible vehicle: broken under brokenPoints it stops its parts, lets its crew out and
	// blows up after brokenDelay, leaving the explosion and its wreck, and counts as a kill.
	static DamageReceiver Vehicle(out SentryGun turret)
	{
		// Built as prefabs, so their instances show up in the level under the "(Clone)" names the
		// assertions look for. The wreck carries a Hull child.
		var crew = Engine.BuildPrefab(() => new GameObject("Crew"));
		var boom = Engine.BuildPrefab(() => new GameObject("Explosion"));
		var wreck = Engine.BuildPrefab(() => { var w = new GameObject("Wreck"); new GameObject("Hull").transform.parent = w.transform; return w; });
		var root = new GameObject("Tank");
		root.transform.position = new Vector3(0, 0, 30);
		root.AddComponent<BoxCollider>().size = new Vector3(3, 2, 5);
		root.AddComponent<AudioSource>();
		var d = root.AddComponent<DamageReceiver>();
		// brokenPoints of 30 is below both the 80 damage of the first vehicle test and the 150 of
		// the second. crewSpawnDelay 1 and brokenDelay 2 set the times the first test checks at
		// 0.5, 1.5 and 2.5 seconds.
		d.brokenPoints = 30; d.brokenDelay = 2; d.crewSpawnDelay = 1; d.score = 50;
		d.crewPrefabs = new[] { crew.transform, crew.transform };
		// The points are offsets from the tank. The first, (3,0,0), on a tank at (0,0,30) gives
		// the crew position (3,0,30) asserted below.
		d.crewSpawnPoints = new[] { new Vector3(3, 0, 0), new Vector3(-3, 0, 0) };
		d.explosion = boom.transform; d.deadReplacement = wreck.transform;
		// The turret rides 2 up on the tank as its child, holding 30 bullets. Its full count after
		// the tank breaks shows it was disabled with the vehicle.
		turret = Sentry(Vector3.zero, 30, 0);
		turret.transform.parent = root.transform;
		turret.transform.localPosition = new Vector3(0, 2, 0);
		return d;
	}

	[Fact]
	public void DamageReceiverBreaksLetsItsCrewOutAndExplodes()
	{
		Play();
		DamageReceiver d = null; SentryGun turret = null;
		Engine.Build(() => d = Vehicle(out turret));
		// One step lets the new components start before the counters are read and the damage is
		// sent.
		Engine.Step();
		int killed = GameStatus.enemiesKilled, score = GameStatus.levelScore;
		d.SendMessage("ApplyDamage", new DamageInfo(80, Vector3.forward, DamageType.Bullet, false));
		// Half a second after the 80 damage the tank is broken, but crewSpawnDelay 1 has not
		// passed, so no crew exists yet.
		Engine.Run(0.5f);
		Assert.True(d.broken);
		Assert.Empty(Named("Crew(Clone)"));
		var gun = turret.GetComponentInChildren<UniversalGun>();
		// At 1.5 seconds both crew members are out, the first at its spawn offset from the tank.
		Engine.Run(1);
		var crew = Named("Crew(Clone)");
		Assert.Equal(2, crew.Length);
		Assert.Equal(new Vector3(3, 0, 30), crew[0].position);
		Assert.Equal(30, gun.bulletsLeft);	// the turret was disabled with the vehicle
		// At 2.5 seconds, past brokenDelay 2, the tank is destroyed. d == null uses the engine's
		// equality, which treats a destroyed object as null.
		Engine.Run(1);
		Assert.True(d == null);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.NotNull(GameObject.Find("Wreck(Clone)"));
		// One more kill and the tank's score of 50 added to the level score.
		Assert.Equal(killed + 1, GameStatus.enemiesKilled);
		Assert.Equal(score + 50, GameStatus.levelScore);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DamageReceiverDestroyedAtOnceSkipsBreakingAndFreesItsCrewWithTheExplosion()
	{
		Play();
		DamageReceiver d = null; SentryGun turret = null;
		Engine.Build(() => d = Vehicle(out turret));
		Engine.Step();
		// 150 explosion damage is enough to destroy the vehicle at once. Two steps later it is
		// either gone or not in the broken state, and the crew and wreck are already there.
		d.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.forward, DamageType.Explosion, false));
		Engine.Step(2);
		Assert.False(d != null && d.broken);
		Assert.Equal(2, Named("Crew(Clone)").Length);
		Assert.NotNull(GameObject.Find("Wreck(Clone)"));
	}
}

// Job 40: respawns and waves, in a level with the third-person player at the origin.
public class RespawnTests : EngineTest
{
	/// <summary>
	/// The prefab is built once and cloned by each respawn. With regeneration off, damage taken is
	/// never healed back during the test.
	/// </summary>
	static GameObject Soldier() => Engine.BuildPrefab(() => {
		var go = new GameObject("Soldier");
		go.AddComponent<CharacterController>();
		go.AddComponent<AudioSource>();
		go.AddComponent<CharacterDamage>().regenerateHealth = false;
		return go;
	});

	[Fact]
	public void EnemyRespawnSpawnsItsGroupRoundThePointAndCountsItsDead()
	{
		Play();
		var soldier = Soldier();
		EnemyRespawn r = null;
		Engine.Build(() => {
			r = new GameObject("EnemyRespawn").AddComponent<EnemyRespawn>();
			r.transform.position = new Vector3(0, 0, 20);
			// Two soldiers spread on a radius of 5 round the spawn point at (0,0,20). Each lands 5
			// from it, checked to two decimal places.
			r.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { soldier, soldier }, respawnPoint = new[] { Go("SpawnPoint", new Vector3(0, 0, 20)) }, radius = 5 } };
		});
		int alive = LevelStatus.enemyAliveCount;
		Engine.Run(2);
		var spawned = ActorTests.Named("Soldier(Clone)");
		Assert.Equal(2, spawned.Length);
		Assert.Equal(5, Vector3.Distance(spawned[0].position, new Vector3(0, 0, 20)), 2);
		Assert.Equal(alive + 2, LevelStatus.enemyAliveCount);
		// The spawned soldier points back at its respawn. Killing it with 200 damage takes the
		// alive count from alive + 2 down to alive + 1, and leaves one clone.
		Assert.Same(r.gameObject, spawned[0].GetComponent<CharacterDamage>().respawnObject);
		spawned[0].SendMessage("ApplyDamage", new DamageInfo(200, Vector3.zero, DamageType.Bullet, false));
		Engine.Run(2);
		Assert.Single(ActorTests.Named("Soldier(Clone)"));
		Assert.Equal(alive + 1, LevelStatus.enemyAliveCount);
		Assert.Empty(Engine.exceptions);
	}

	// A unit without damage scripts, hidden far from the camera and shown again, counts again.
	[Fact]
	public void EnemyRespawnCountsAUnitShownAgainAfterItWasHidden()
	{
		Play();
		var car = Engine.BuildPrefab(() => new GameObject("Car"));
		Engine.Build(() => {
			var r = Go("EnemyRespawn", new Vector3(0, 0, 20)).AddComponent<EnemyRespawn>();
			// A car with no damage scripts, recognised as an enemy, with a disableRange of 40. At
			// z = 60 it is farther than that from the player at the origin, so it is hidden and
			// not counted; back at z = 20 it shows and counts again.
			r.prefabRecognition = PrefabRecognition.Enemy; r.disableRange = 40;
			r.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { car }, respawnPoint = new[] { r.gameObject } } };
		});
		int alive = LevelStatus.enemyAliveCount;
		Engine.Run(2);
		var spawned = ActorTests.Named("Car(Clone)")[0];
		spawned.position = new Vector3(0, 0, 60);
		Engine.Run(2);
		Assert.False(spawned.gameObject.activeSelf);
		Assert.Equal(alive, LevelStatus.enemyAliveCount);
		spawned.position = new Vector3(0, 0, 20);
		Engine.Run(2);
		Assert.True(spawned.gameObject.activeSelf);
		Assert.Equal(alive + 1, LevelStatus.enemyAliveCount);
	}

	[Fact]
	public void EnemyRespawnInSightOfTheCameraShowsItsEffect()
	{
		Play();
		var soldier = Soldier();
		var flash = Engine.BuildPrefab(() => new GameObject("Flash"));
		Engine.Build(() => {
			var r = Go("EnemyRespawn", new Vector3(0, 0, 20)).AddComponent<EnemyRespawn>();
			r.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { soldier }, respawnPoint = new[] { r.gameObject }, respawnEffect = flash } };
		});
		Engine.Run(2);
		// The effect prefab's clone appearing within two seconds is what shows the spawn was
		// judged in sight.
		Assert.NotNull(GameObject.Find("Flash(Clone)"));			// the line to the camera passes the Respawn trigger
	}

	[Fact]
	public void EnemyRespawnOutOfSpawnRangeWaitsForThePlayer()
	{
		Play();
		var soldier = Soldier();
		Engine.Build(() => {
			var r = new GameObject("EnemyRespawn").AddComponent<EnemyRespawn>();
			// At z = 80 the respawn is far from the player at the origin. Three seconds pass and
			// no soldier is spawned.
			r.transform.position = new Vector3(0, 0, 80);
			r.randomEnemy = new[] { new RandomEnemy { enemyPrefab = new[] { soldier }, respawnPoint = new[] { Go("SpawnPoint", new Vector3(0, 0, 80)) } } };
		});
		Engine.Run(3);
		Assert.Empty(ActorTests.Named("Soldier(Clone)"));
	}

	[Fact]
	public void EnemyMassRespawnSendsItsWaveOneByOneAtItsRate()
	{
		Play();
		var soldier = Soldier();
		Engine.Build(() => {
			var r = new GameObject("EnemyMassRespawn").AddComponent<EnemyMassRespawn>();
			r.transform.position = new Vector3(0, 0, 20);
			r.randomEnemy = new[] { new RandomMassEnemy { enemyPrefab = new[] { soldier }, respawnPoint = new[] { Go("SpawnPoint", new Vector3(0, 0, 20)) },
				minNumberOfEnemies = 3, maxNumberOfEnemies = 3, startRateEnemies = 0, respawnRate = 2 } };
		});
		Engine.Run(2);
		Assert.Single(ActorTests.Named("Soldier(Clone)"));
		Engine.Run(6);
		Assert.Equal(3, ActorTests.Named("Soldier(Clone)").Length);
		Assert.Empty(Engine.exceptions);
	}
}

// Job 40: the scripted sequences (hostages, hunters and zombies; the base siege).
public class SequenceTests : EngineTest
{
	[Fact]
	public void HostagesHuntersZombiesReusesDistinctRespawnsAndTurnsTheRestToZombies()
	{
		Play();
		var soldier = Engine.BuildPrefab(() => { var g = new GameObject("Soldier"); g.AddComponent<AudioSource>(); g.AddComponent<CharacterDamage>(); return g; });
		var hunter = Engine.BuildPrefab(() => new GameObject("Hunter"));
		var zombie = Engine.BuildPrefab(() => new GameObject("Zombie"));
		HostagesHuntersZombies h = null;
		Engine.Build(() => {
			var root = new GameObject("Respawns");
			var spawns = new EnemyMassRespawn[5];
			// Five respawns under one root, each spawning the plain soldier until the sequence
			// changes its prefab.
			for (int i = 0; i < spawns.Length; i++)
			{
				spawns[i] = new GameObject("Respawn" + i).AddComponent<EnemyMassRespawn>();
				spawns[i].transform.parent = root.transform;
				spawns[i].randomEnemy = new[] { new RandomMassEnemy { enemyPrefab = new[] { soldier } } };
			}
			root.SetActive(false);
			h = new GameObject("Sequence").AddComponent<HostagesHuntersZombies>();
			h.respawnsRoot = root; h.respawnsToReuse = spawns;
			h.hunterPrefabs = new[] { hunter }; h.zombiesPrefabs = new[] { zombie };
		});
		// With quest index 2 the sequence gathers its respawns under a new HostagesHuntersRespawns
		// object. The checks below expect four of them, two of which spawn hunters.
		GameStatus.currQuestIndex = 2;
		Engine.Run(1);
		var reused = GameObject.Find("HostagesHuntersRespawns").GetComponentsInChildren<EnemyMassRespawn>();
		Assert.Equal(4, reused.Length);
		// The names go into a set: four distinct names among four respawns means none was picked
		// twice.
		Assert.Equal(4, new System.Collections.Generic.HashSet<string>(System.Array.ConvertAll(reused, r => r.name)).Count);
		Assert.Equal(2, System.Array.FindAll(reused, r => r.randomEnemy[0].enemyPrefab[0] == hunter).Length);
		// Quest index 3: two steps later every respawn in respawnsToReuse spawns the zombie
		// prefab.
		GameStatus.currQuestIndex = 3;
		Engine.Step(2);
		Assert.All(h.respawnsToReuse, r => Assert.Same(zombie, r.randomEnemy[0].enemyPrefab[0]));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BaseSeigeStartsWhenThePlayerComesNearAndHandsBackTheZoneWhenHeLeaves()
	{
		var player = Play();
		BaseSeige b = null;
		Engine.Build(() => {
			b = new GameObject("Base").AddComponent<BaseSeige>();
			b.transform.position = new Vector3(0, 0, 100);
			// An entering probability of 1 starts the siege every time the player comes near, so
			// the test does not depend on chance.
			b.enteringProbability = 1;
			b.randomObjects = new[] { new GameObject("AttackA"), new GameObject("AttackB") };
			b.@object = new GameObject("Siege");
			foreach (var o in b.randomObjects) o.SetActive(false);
			b.@object.SetActive(false);
		});
		LevelStatus.aiZone = 1;
		// With the player at the origin, 100 from the base, nothing starts.
		Engine.Run(2);
		Assert.False(b.@object.activeSelf);
		// At z = 60 the player is 40 from the base. The siege object turns on, exactly one of the
		// two attack objects is picked, and the AI zone goes from 1 to 2.
		player.transform.position = new Vector3(0, 0, 60);
		Engine.Run(2);
		Assert.True(b.@object.activeSelf);
		Assert.Single(System.Array.FindAll(b.randomObjects, o => o.activeSelf));
		Assert.Equal(2, LevelStatus.aiZone);
		// Back at the origin, the zone returns to 1.
		player.transform.position = Vector3.zero;
		Engine.Run(2);
		Assert.Equal(1, LevelStatus.aiZone);
		Assert.Empty(Engine.exceptions);
	}
}

// Jobs 41 and 42: saving a hostage, and the AI helpers.
public class HostageAndHelperTests : EngineTest
{
	[Fact]
	public void SaveCitizenLiftsAFollowingHostageOverTheBarrierAndPaysTheReward()
	{
		Play();
		FriendlyAI f = null;
		Engine.Build(() => {
			Transform eyes;
			f = EnemyTests.Character("Hostage", new Vector3(3, 0, 3), 0, false, out eyes).AddComponent<FriendlyAI>();
			f.lookFrom = eyes; f.lookFromLayerMask = Physics.DefaultRaycastLayers;
			f.playerLostDistance = 30;
			var save = new GameObject("SaveZone").AddComponent<BoxCollider>();
			save.isTrigger = true; save.size = new Vector3(4, 2, 4);
			save.transform.position = new Vector3(-10, 1, 10);
			save.gameObject.AddComponent<SaveCitizen>().newWaypointsName = "Safe";
		});
		// The hostage at (3,0,3) notices the player at the origin within a second.
		Engine.Run(1);
		Assert.True(f.playerDetected);
		int score = GameStatus.levelScore;
		// The save zone is a 4 by 2 by 4 trigger centred at (-10,1,10), so this position is inside
		// it.
		f.transform.position = new Vector3(-10, 0, 10);
		Engine.Step(3);
		// Within three steps the reward of 250 is paid, the hostage's waypoint group becomes the
		// zone's "Safe", its lost distance drops to 2, and it is lifted above 2 m. A second later
		// its CharacterController is on again.
		Assert.Equal(score + 250, GameStatus.levelScore);
		Assert.Equal("Safe", f.waypointsGroupName);
		Assert.Equal(2, f.playerLostDistance);
		Assert.True(f.transform.position.y > 2);
		Engine.Run(1);
		Assert.True(f.GetComponent<CharacterController>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NavmeshColliderTriggerHoldsTheGroundColliderWhileThePlayerIsInside()
	{
		var player = Play();
		GameObject ground = null;
		Engine.Build(() => {
			ground = new GameObject("NavmeshCollider");
			ground.SetActive(false);
			var t = new GameObject("GroundTrigger").AddComponent<BoxCollider>();
			t.isTrigger = true; t.size = new Vector3(4, 4, 4); t.transform.position = new Vector3(0, 0, 20);
			t.gameObject.AddComponent<NavmeshColliderTrigger>();
		});
		// The inactive ground object is handed to the player's state machine before the player
		// steps into the 4 m trigger at z = 20.
		player.levelStateMachine.navmeshCollider = ground;
		player.transform.position = new Vector3(0, 0, 20);
		Engine.Step(3);
		Assert.True(LevelStatus.isPlayerInsideGroundTrigger);
		Assert.True(ground.activeSelf);
		// Leaving the trigger clears the flag and turns the ground object off again.
		player.transform.position = Vector3.zero;
		Engine.Step(3);
		Assert.False(LevelStatus.isPlayerInsideGroundTrigger);
		Assert.False(ground.activeSelf);
	}

	[Fact]
	public void AimOffscreenAimsAtTheTargetOnlyWhileUnseen()
	{
		Play();
		AimOffscreen aim = null;
		Engine.Build(() => {
			var enemy = new GameObject("Enemy");
			enemy.transform.position = new Vector3(0, 1, 20);	// in front of the player's camera
			enemy.AddComponent<MeshRenderer>();
			aim = enemy.AddComponent<AimOffscreen>();
			aim.aimObject = new GameObject("Gun").transform;
			aim.aimObject.parent = enemy.transform;
			aim.aimObject.localPosition = Vector3.zero;
			aim.target = new GameObject("Target").transform;
			aim.target.position = new Vector3(-30, 0, -30);
		});
		Engine.Step(3);
		// While the enemy at z = 20 is in view, its gun keeps its forward facing.
		Assert.Equal(Vector3.forward, aim.aimObject.forward);
		// Behind the camera at (0,0,-30), the direction to the target at (-30,0,-30) is (-30,0,0),
		// which is Vector3.left.
		aim.transform.position = new Vector3(0, 0, -30);	// behind the camera
		Engine.Step(3);
		Assert.True(Vector3.Angle(aim.aimObject.forward, Vector3.left) < 1, "aims " + aim.aimObject.forward);
		// Back in view, the gun returns to facing forward.
		aim.transform.position = new Vector3(0, 1, 20);
		Engine.Step(3);
		Assert.Equal(Vector3.forward, aim.aimObject.forward);
	}
}

// Job 43: the final scene, entered by the player in a level.
public class FinalSceneTests : EngineTest
{
	[Fact]
	public void FinalSceneSlowsTimePlaysItsMusicAndCompletesTheQuestNearItsEnd()
	{
		var player = Play();
		FinalSceneScript f = null;
		Engine.Build(() => {
			var go = new GameObject("FinalScene");
			go.transform.position = new Vector3(0, 1, 20);
			var c = go.AddComponent<BoxCollider>(); c.isTrigger = true; c.size = new Vector3(4, 2, 4);
			go.AddComponent<AudioSource>();
			f = go.AddComponent<FinalSceneScript>();
			f.weaponIndex = 1;	// the gun the player holds in the final scene
			f.finalMusic = new AudioClip { name = "final" };
			f.finalMusic.length = 4;
			f.movementPos = new GameObject("MovementPos").transform; f.movementPos.position = new Vector3(0, 0, 25);
			var rig = new GameObject("Rig"); var arm = new GameObject("Arm"); arm.transform.parent = rig.transform;
			f.afterfadeCamera = new GameObject("AfterfadeCamera").transform; f.afterfadeCamera.parent = arm.transform;
			f.detachObjs = new GameObject("Detach").transform; f.detachObjs.parent = go.transform;
			f.introObjs = new GameObject("Intro"); f.afterfadeObjs = new GameObject("Afterfade");
		});
		GameStatus.currQuestIndex = 0;	// the final scene plays in the level's quest
		player.transform.position = new Vector3(0, 0, 20);
		Engine.Step(2);
		// Entering the trigger halves the player's time multiplier to 0.5, starts the music and
		// sets the sky time to 0.4.
		Assert.Equal(0.5f, player.timeScaler.timeMultiplier);
		Assert.True(f.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0.4f, LevelStatus.skySystem.time, 2);
		Engine.Run(6);	// the music plays slowed down with the time
		// After the run, "Island_2" is queued as the level to add. The detach object has no
		// parent, the arm holding the after-fade camera has been taken out of its rig, and the
		// first quest of the first level is done.
		Assert.Equal("Island_2", GameStatus.addLevel);
		Assert.Null(f.detachObjs.parent);
		Assert.Null(f.afterfadeCamera.parent.parent);
		Assert.Equal(QuestState.Done, LevelStatus.gameStatus.levels[0].quests[0].questState);
		Assert.Empty(Engine.exceptions);
	}
}

// Job 36: an animal in a level with the third-person player.
public class AnimalTests : EngineTest
{
	static AnimalAI Animal(Vector3 pos)
	{
		var root = new GameObject("Wolf");
		root.transform.position = pos;
		// Turned 180 degrees, the wolf at z = 25 faces the player at the origin.
		root.transform.rotation = Quaternion.Euler(0, 180, 0);
		var cc = root.AddComponent<CharacterController>();
		cc.height = 1f; cc.radius = 0.4f; cc.center = new Vector3(0, 0.5f, 0);
		root.AddComponent<CharacterMotor>();
		root.AddComponent<AudioSource>();
		var a = root.AddComponent<Animation>();
		// Clips of length 1 named stand, walk and run are registered, so the settings for an
		// animal without locomotion can point at them below.
		foreach (var n in new[] { "stand", "walk", "run" }) a.AddClip(new AnimationClip { name = n, length = 1 }, n);
		root.AddComponent<CharacterDamage>().score = 5;
		var eyes = new GameObject("Eyes");
		eyes.tag = "Enemy";
		eyes.transform.parent = root.transform;
		eyes.transform.localPosition = new Vector3(0, 0.8f, 0.5f);
		var ai = root.AddComponent<AnimalAI>();
		ai.lookFrom = eyes.transform;
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers;
		ai.jumpWhenAttack = false;
		ai.animalNoLocomotion.hasNoLocomotion = true;
		ai.animalNoLocomotion.standingAnim = a["stand"].clip; ai.animalNoLocomotion.walkAnim = a["walk"].clip; ai.animalNoLocomotion.runAnim = a["run"].clip;
		return ai;
	}

	[Fact]
	public void AnimalSpotsThePlayerRunsAtHimAndDiesWhenShot()
	{
		Play();
		AnimalAI ai = null;
		Engine.Build(() => { ai = Animal(new Vector3(0, 0, 25)); });
		Engine.Run(3);
		// After three seconds it must be under z = 20, at least five metres nearer the player.
		Assert.True(ai.transform.position.z < 20, "at " + ai.transform.position);
		int score = GameStatus.levelScore;
		// 150 damage kills it: within a second it is destroyed and the level score rises by its 5.
		ai.SendMessage("ApplyDamage", new DamageInfo(150, -Vector3.forward, DamageType.Bullet, false));
		Engine.Run(1);
		Assert.True(ai == null);
		Assert.Equal(score + 5, GameStatus.levelScore);
		Assert.Empty(Engine.exceptions);
	}
}

// Job 37: an enemy car, VehicleAI driving SimpleCar, in a level with the third-person player.
public class VehicleTests : EngineTest
{
	// A jeep as a designer sets it up: body box and rigidbody, four wheel models, the eyes on the
	// roof (tagged Enemy) and where they ride; SimpleCar adds the WheelColliders itself.
	static VehicleAI Jeep(Vector3 pos)
	{
		var car = new GameObject("Jeep");
		car.layer = 9;	// the vehicles' layer, left out of what the eyes look at
		car.transform.position = pos;
		// Turned 180 degrees, the jeep faces the player, who stands toward negative z.
		car.transform.rotation = Quaternion.Euler(0, 180, 0);
		var box = car.AddComponent<BoxCollider>(); box.size = new Vector3(2, 1, 4); box.center = new Vector3(0, 0.3f, 0);
		car.AddComponent<Rigidbody>().mass = 50;
		car.AddComponent<AudioSource>();
		var c = car.AddComponent<SimpleCar>();
		// Places a child at a local offset with no local rotation.
		Transform Part(string n, Vector3 local) { var w = new GameObject(n).transform; w.parent = car.transform; w.localPosition = local; w.localRotation = Quaternion.identity; return w; }
		c.wheelFR = Part("FR", new Vector3(1, -0.3f, 1.5f)); c.wheelFL = Part("FL", new Vector3(-1, -0.3f, 1.5f));
		c.wheelBR = Part("BR", new Vector3(1, -0.3f, -1.5f)); c.wheelBL = Part("BL", new Vector3(-1, -0.3f, -1.5f));
		c.lookFrom = Part("Eyes", new Vector3(0, 1.5f, 0)); c.lookFrom.tag = "Enemy";
		c.lookPosition = Part("LookPosition", new Vector3(0, 1.5f, 0));
		var ai = car.AddComponent<VehicleAI>();
		ai.lookFrom = c.lookFrom;
		// Clearing bit 9 (1 << 9 = 512) from the default mask leaves the jeep's own layer out of
		// the raycasts.
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers & ~(1 << 9);
		return ai;
	}

	[Fact]
	public void VehicleAIDrivesItsCarTowardThePlayerAndStaysLevel()
	{
		var player = Play();
		VehicleAI ai = null;
		Engine.Build(() => ai = Jeep(new Vector3(8, 0.6f, 30)));	// ahead of the player, off to one side
		float closest = float.MaxValue, tilt = 0;
		// Over 300 steps it keeps the nearest horizontal distance to the player and the largest
		// angle between the car's up and world up.
		for (int i = 0; i < 300; i++)
		{
			Engine.Step();
			Vector3 d = ai.transform.position - player.playerTransform.position; d.y = 0;
			closest = Mathf.Min(closest, d.magnitude);
			Vector3 up = ai.transform.up;
			tilt = Mathf.Max(tilt, Vector3.Angle(up, Vector3.up));
		}
		Assert.True(ai.wasDetected);
		Assert.True(closest < 6, "closest " + closest);
		Assert.True(tilt < 10, "tilted " + tilt);
		// By the end it must have stopped, not just be passing near him.
		Assert.True(ai.speed == 0 && ai.GetComponent<Rigidbody>().velocity.magnitude < 0.5f, "still driving");	// held off near him
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CarBacksAndTurnsAwayFromWhatItHits()
	{
		var player = Play();
		VehicleAI ai = null;
		Engine.Build(() => {
			ai = Jeep(new Vector3(0, 0.6f, 30));
			var crate = new GameObject("Crate").AddComponent<BoxCollider>();	// low: the eyes see over it
			// A crate 4 wide, 0.8 tall and 1 deep centred at z = 18, so the face toward the jeep
			// is at 18.5.
			crate.transform.position = new Vector3(0, 0.4f, 18); crate.size = new Vector3(4, 0.8f, 1);
		});
		var t = ai.transform;
		float nearest = float.MaxValue, backed = 0, turned = 0;	// how far it backed and turned since it came nearest
		for (int i = 0; i < 300; i++)
		{
			Engine.Step();
			// Each time the car gets nearer, backed and turned reset to 0. They measure only the
			// motion after the nearest point: how far z rose since, and how far the heading left
			// 180 degrees.
			if (t.position.z < nearest) { nearest = t.position.z; backed = turned = 0; }
			backed = Mathf.Max(backed, t.position.z - nearest);
			turned = Mathf.Max(turned, Mathf.Abs(Mathf.DeltaAngle(t.eulerAngles.y, 180)));
		}
		Assert.True(nearest > 20 && nearest < 21, "stopped by the crate (its face at 18.5, the nose 2 m ahead): " + nearest);
		Assert.True(backed > 1, "did not back away: " + backed);
		Assert.True(turned > 5, "did not turn: " + turned);
		Assert.Empty(Engine.exceptions);
	}
}
