/*
 * Builds AI enemies in code and runs them in the test level to check patrol, sight, shooting,
 * death, hit reactions and A* pathfinding. Each test calls Play to start the level, places objects
 * inside Engine.Build, then advances time with Engine.Run or Engine.Step before asserting on the
 * enemy. Character assembles the body and is internal so other tests can reuse it. Enemy turns
 * that body into an EnemyAI with eyes, and Waypoint and Wall add scenery. Most tests end by
 * requiring Engine.exceptions to be empty, so any script error during the run fails them.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 35 and 13 (AStar): an enemy in a level with the third-person player.
public class EnemyTests : EngineTest
{
	/// <summary>
	/// The default length of one second is used for the body's clips; the impact clips in the wound
	/// test are made at 0.5 seconds.
	/// </summary>
	static AnimationClip Clip(string name, float length = 1) => new AnimationClip { name = name, length = length };

	// An AI body as placed in a level: controller, motor, clips without locomotion, damage, and a gun
	// when armed.
	internal static GameObject Character(string name, Vector3 pos, float yaw, bool armed, out Transform eyes)
	{
		var root = new GameObject(name);
		root.transform.position = pos;
		root.transform.rotation = Quaternion.Euler(0, yaw, 0);
		var cc = root.AddComponent<CharacterController>();
		// The capsule is 1.8 tall with its center at 0.9, so its bottom sits at the root position
		// and the body stands on ground at y = 0.
		cc.height = 1.8f; cc.radius = 0.35f; cc.center = new Vector3(0, 0.9f, 0);
		root.AddComponent<CharacterMotor>();
		root.AddComponent<AudioSource>();
		var a = root.AddComponent<Animation>();
		// Each clip is registered under its own name so the AIAnims entry below can read it back
		// with a[name]; the two name lists must match.
		foreach (var n in new[] { "stand", "walk", "run", "aim", "shoot" }) a.AddClip(Clip(n), n);
		// The eyes sit 1.6 up, near the top of the 1.8 capsule, and are handed back through out so
		// the caller can tag them and use them as the look origin.
		eyes = new GameObject("Eyes").transform;
		eyes.parent = root.transform;
		eyes.localPosition = new Vector3(0, 1.6f, 0);
		var w = root.AddComponent<AIWeapons>();
		if (armed)
		{
			var gun = new GameObject("Gun");
			gun.transform.parent = root.transform;
			gun.transform.localPosition = new Vector3(0.2f, 1.3f, 0.4f);
			gun.AddComponent<AudioSource>();
			// Thirty bullets is the count the tests compare against to tell whether the enemy has
			// fired.
			gun.AddComponent<UniversalGun>().bulletsLeft = 30;
			w.weapons = new[] { gun };
			w.selectWeaponOnStart = true;
		}
		// The test that kills an enemy expects this score of 10 to be added to
		// GameStatus.levelScore.
		root.AddComponent<CharacterDamage>().score = 10;
		var anim = root.AddComponent<AIAnimation>();
		anim.hasWeapon = armed;
		anim.aiNoLocomotion.hasNoLocomotion = true;
		anim.aiAnims = new[] { new AIAnims { noLocomotionStand = a["stand"].clip, noLocomotionWalk = a["walk"].clip, noLocomotionRun = a["run"].clip, aimingAnim = a["aim"].clip, shootAnim = a["shoot"].clip } };
		return root;
	}

	internal static EnemyAI Enemy(Vector3 pos, float yaw = 0)
	{
		Transform eyes;
		var ai = Character("Enemy", pos, yaw, true, out eyes).AddComponent<EnemyAI>();
		eyes.tag = "Enemy";
		ai.lookFrom = eyes;
		// DefaultRaycastLayers covers every layer except Ignore Raycast, so the walls built in
		// these tests block the enemy's line of sight.
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers;
		return ai;
	}

	internal static AutoWayPoint Waypoint(Vector3 pos)
	{
		var go = new GameObject("Waypoint");
		go.transform.position = pos;
		return go.AddComponent<AutoWayPoint>();
	}

	static BoxCollider Wall(Vector3 pos, Vector3 size)
	{
		var w = new GameObject("Wall").AddComponent<BoxCollider>();
		w.transform.position = pos;
		w.size = size;
		return w;
	}

	[Fact]
	public void EnemyPatrolsToItsWaypointWhileThePlayerIsOutOfRange()
	{
		Play();
		EnemyAI ai = null;
		// The enemy stands 20 from the player's start at the origin and is turned 180 to face it,
		// but its attack range of 10 is too short; the only waypoint is 8 to its side.
		Engine.Build(() => { ai = Enemy(new Vector3(0, 0, 20), 180); ai.attackRange = 10; Waypoint(new Vector3(8, 0, 20)); });
		Engine.Run(4);
		Assert.False(ai.wasDetected);
		// Four seconds of walking should cover most of the 8 units to the waypoint; the range 5 to
		// 9 allows for stopping short or overshooting slightly.
		Assert.InRange(ai.transform.position.x, 5f, 9f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EnemySeesThePlayerTurnsAndShoots()
	{
		Play();
		EnemyAI ai = null;
		// At (10, 0, 10) facing +z, the player at the origin is about 14 away, behind and to one
		// side, so the enemy must turn before it can aim.
		Engine.Build(() => { ai = Enemy(new Vector3(10, 0, 10), 0); });
		Engine.Run(4);
		Assert.True(ai.wasDetected);
		Assert.True(ai.GetComponentInChildren<UniversalGun>().bulletsLeft < 30);
		// The direction from the enemy to the origin is -position, so an angle under 10 degrees
		// means the enemy now faces the player.
		Assert.True(Vector3.Angle(ai.transform.forward, -ai.transform.position) < 10);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EnemyBehindAWallDoesNotSeeThePlayer()
	{
		Play();
		EnemyAI ai = null;
		// The wall at z = 10 spans x from -3 to 3 and stands 2 high, so it cuts the line from the
		// eyes at height 1.6 to the player.
		Engine.Build(() => { Wall(new Vector3(0, 1, 10), new Vector3(6, 2, 0.5f)); ai = Enemy(new Vector3(0, 0, 20), 180); });
		Engine.Run(2);
		Assert.False(ai.wasDetected);
		Assert.Equal(30, ai.GetComponentInChildren<UniversalGun>().bulletsLeft);
	}

	[Fact]
	public void KilledEnemyCountsScoreLeavesItsDeadReplacementAndIsGone()
	{
		Play();
		// The corpse is built as a prefab, so the kill leaves a clone named Corpse(Clone), which
		// the last assertion finds by that name.
		var corpse = Engine.BuildPrefab(() => new GameObject("Corpse"));
		EnemyAI ai = null;
		Engine.Build(() => { ai = Enemy(new Vector3(0, 0, 20), 180); ai.attackRange = 5; ai.GetComponent<CharacterDamage>().deadReplacement = corpse.transform; });
		Engine.Step(5);
		// The counters are read just before the damage because GameStatus is static and may still
		// hold totals from earlier runs.
		int killed = GameStatus.enemiesKilled, score = GameStatus.levelScore;
		// With 100 hit points, the first 60 damage leaves the enemy alive at 40, and the second 60
		// kills it.
		ai.SendMessage("ApplyDamage", new DamageInfo(60, Vector3.forward, DamageType.Bullet, false));
		Engine.Step();
		// Unity's overloaded == reports a destroyed object as null, so ai != null means the enemy
		// still exists.
		Assert.True(ai != null);
		ai.SendMessage("ApplyDamage", new DamageInfo(60, Vector3.forward, DamageType.Bullet, false));
		Engine.Step(2);
		Assert.True(ai == null);
		Assert.Equal(killed + 1, GameStatus.enemiesKilled);
		Assert.Equal(score + 10, GameStatus.levelScore);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 20), GameObject.Find("Corpse(Clone)").transform.position) < 0.01f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WoundedEnemyPlaysItsImpactClipFromTheHitSide()
	{
		Play();
		EnemyAI ai = null;
		Engine.Build(() => {
			ai = Enemy(new Vector3(0, 0, 20), 180); ai.attackRange = 5;
			var a = ai.GetComponent<Animation>();
			var d = ai.GetComponent<AIAnimation>().aiDamage;
			foreach (var n in new[] { "hitFront", "hitBack", "hitLeft", "hitRight" }) a.AddClip(Clip(n, 0.5f), n);
			d.impactFront = new[] { a["hitFront"].clip }; d.impactBack = new[] { a["hitBack"].clip };
			d.impactLeft = new[] { a["hitLeft"].clip }; d.impactRight = new[] { a["hitRight"].clip };
		});
		Engine.Step(5);
		// Shot from behind: the bullet travels the way the enemy faces.
		ai.SendMessage("ApplyDamage", new DamageInfo(10, ai.transform.forward, DamageType.Bullet, false));
		Engine.Step(2);
		Assert.True(ai.GetComponent<Animation>().IsPlaying("hitBack"));
		// A 10 damage bullet on 100 hit points leaves 90; no armor or reduction applies.
		Assert.Equal(90, ai.GetComponent<CharacterDamage>().hitPoints, 0);
		// One more second outlasts the 0.5 second impact clip, after which the AI animation should
		// no longer be busy.
		Engine.Run(1);
		Assert.False(ai.GetComponent<AIAnimation>().busy);
	}

	// With usePathfinding = AStar the path component (PathSeeker) leads the enemy round a
	// wall to the player it was sent.
	[Fact]
	public void AStarEnemyWalksRoundTheWallToThePlayer()
	{
		var player = Play();
		EnemyAI ai = null;
		Engine.Build(() => {
			// The 8 wide wall at z = 10 stands across the straight path from z = 20 to the origin,
			// and both waypoints at x = 6 lie past its end at x = 4.
			Wall(new Vector3(0, 1, 10), new Vector3(8, 2, 0.5f));
			Waypoint(new Vector3(6, 1, 14)); Waypoint(new Vector3(6, 1, 6));
			ai = Enemy(new Vector3(0, 0, 20), 180);
			ai.usePathfinding = EnemyPathType.AStar;
			ai.gameObject.AddComponent<PathSeeker>();
		});
		// ForceEnemy hands over the player's transform directly, so the enemy sets out even though
		// the wall hides the player.
		ai.SendMessage("ForceEnemy", GameObject.FindWithTag("Player").transform);
		Engine.Run(12);
		// A z below 9 puts the enemy past the wall's near face at z = 9.75.
		Assert.True(ai.transform.position.z < 9, "passed the wall: " + ai.transform.position);
		Assert.True(ai.wasDetected);
		Assert.Empty(Engine.exceptions);
	}
}
