/*
 * Checks the player's health rules in the third-person level: armor sharing, regeneration, oxygen
 * and hunger, death and respawn, the ragdoll camera, an instant death collider, and the medkit.
 * Each test starts the level with Play and most step three frames. The tests then set PlayerHealth
 * fields directly and deal damage through Hit. Time is advanced with Engine.Run, and the expected
 * numbers follow from the default rates noted beside the assertions.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Job 16 (health, damage and death, with Respawn) and job 20 (inventory) in the
// third-person level.
public class HealthTests : EngineTest
{
	/// <summary>
	/// Damage goes in by message with a fixed forward direction and the last flag false, so only
	/// the amount and the type vary between calls.
	/// </summary>
	static void Hit(Player p, float damage, DamageType type = DamageType.Bullet) => p.SendMessage("ApplyDamage", new DamageInfo(damage, Vector3.forward, type, false));

	[Fact]
	public void ArmorTakesItsShareOfAHitUntilItBreaksThenHitPointsTakeAll()
	{
		var p = Play(frames: 3);
		// Regeneration is off so hit points stay at exactly what the hits leave.
		p.playerHealth.regenerateHealth = false;
		p.playerHealth.hasArmor = true;
		// A 40 damage bullet splits into 32 for armor (100 to 68) and 8 for hit points (100 to
		// 92).
		Hit(p, 40);
		Assert.Equal(68, p.playerHealth.armor, 3);			// 80% of a bullet
		Assert.Equal(92, p.playerHealth.hitPoints, 3);		// 20%
		// Ten armor is less than the 32 share, so the armor breaks: it drops to 0, hasArmor turns
		// off, and the whole 40 comes off hit points, taking them from 92 to 52.
		p.playerHealth.armor = 10;
		Hit(p, 40);
		Assert.False(p.playerHealth.hasArmor);
		Assert.Equal(0, p.playerHealth.armor);
		Assert.Equal(52, p.playerHealth.hitPoints, 3);
	}

	[Fact]
	public void HitPointsRegenerateAtTheirSpeed()
	{
		var p = Play(frames: 3);
		// 50 damage leaves 50 hit points, and five seconds of regeneration at 2 a second bring
		// them to about 60.
		Hit(p, 50);
		Engine.Run(5f);
		Assert.InRange(p.playerHealth.hitPoints, 59.5f, 60.5f);	// regeneratingSpeed 2
	}

	[Fact]
	public void UnderwaterOxygenRunsOutThenHitPointsFallAndHungerDrainsFood()
	{
		// The water level of 5 is above the player standing at y = 0.
		var p = Play(() => Object.FindObjectOfType<UnderwaterEffects>().waterLevel = 5, 3);
		// At 5 a second, this oxygen is gone after about one second, leaving roughly one second of
		// damage before the check.
		p.playerHealth.oxigenAmount = 5;
		Engine.Run(2f);
		Assert.Equal(0, p.playerHealth.oxigenAmount);
		Assert.InRange(p.playerHealth.hitPoints, 94f, 96f);		// oxygenSpeed 5 a second once it is out
		p.playerHealth.hungerDamage = true;
		p.playerHealth.foodSpeed = 10;
		p.playerHealth.foodAmount = 10;
		// The water level is lowered to -10 so that only hunger acts in the second run.
		Object.FindObjectOfType<UnderwaterEffects>().waterLevel = -10;
		Engine.Run(2f);
		Assert.Equal(0, p.playerHealth.foodAmount);
		Assert.True(p.playerHealth.hitPoints < 90);					// starving costs twice foodSpeed
	}

	[Fact]
	public void ADeadPlayerWithLivesLeftComesBackAtTheLastRespawnPointHePassed()
	{
		Transform second = null;
		var p = Play(() => {
			var r = Go("Respawn2", null, new Vector3(10, 0, 0)).AddComponent<BoxCollider>();
			r.isTrigger = true;
			r.size = new Vector3(2, 2, 2);
			r.center = new Vector3(0, 1, 0);
			second = r.gameObject.AddComponent<Respawn>().transform;
		}, 3);
		// Three frames inside Respawn2's trigger make it the last respawn point passed; the player
		// then walks away to x = -5.
		p.transform.position = new Vector3(10, 0, 0);
		Engine.Step(3);
		p.transform.position = new Vector3(-5, 0, 0);
		Engine.Step(3);
		// 300 damage is far past 100 hit points; one life is used, leaving 4.
		Hit(p, 300);
		Assert.True(p.isDead);
		Assert.Equal(4, p.playerHealth.lives);
		Engine.Run(13f);												// deadTime 3 at a quarter of the time scale
		Assert.False(p.isDead);
		// The player comes back at Respawn2 at (10, 0, 0), not where he died.
		Assert.True(Vector3.Distance(second.position, p.transform.position) < 0.01f);
		Assert.Equal(100, p.playerHealth.hitPoints);
		Assert.Equal("One life used", p.playerGUI.infoTextGUI.text);
		Assert.False(LevelStatus.pauseMenu.gameOver);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ComingBackFromTheDeadBodysRagdollCameraGivesThePlayersViewBack()
	{
		var p = Play(frames: 3);
		// The dead replacement carries its own TPSCamera with ragdollCamera set; this camera
		// becomes current while the player is dead.
		p.playerHealth.deadReplacement = Engine.BuildPrefab(() => {
			var dead = Go("DeadPlayer");
			var cam = Go("RagdollCamera", dead.transform, new Vector3(0, 1.5f, -2));
			var tps = cam.AddComponent<TPSCamera>();
			tps.ragdollCamera = true;
			tps.cameraR = cam.AddComponent<Camera>();
			tps.fstTarget = tps.thdTarget = Go("Target", dead.transform, new Vector3(0, 1.5f, 0)).transform;
			return dead;
		}).transform;
		Hit(p, 300);
		Engine.Step(5);
		Assert.Equal("RagdollCamera", LevelStatus.currCamera.name);
		Engine.Run(13f);
		Assert.False(p.isDead);
		// After the respawn, the current camera is the player's own camera transform again.
		Assert.Same(p.camTransform, LevelStatus.currCamera);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WalkingIntoAnInstantDeathColliderKills()
	{
		var p = Play(() => {
			var pit = Go("Pit", null, new Vector3(0, 1, 3)).AddComponent<BoxCollider>();
			pit.size = new Vector3(4, 2, 1);
			pit.gameObject.AddComponent<InstantDeathCollider>().Reset();
		}, 3);
		// Holding W walks the player forward into the pit, whose near face is at z = 2.5.
		Input.SetKey(KeyCode.W, true);
		Engine.Run(1f);
		Assert.True(p.isDead);
		Assert.Equal(4, p.playerHealth.lives);
	}

	[Fact]
	public void UsingAMedkitHealsByTheMissingPointsAndShowsIt()
	{
		var p = Play(frames: 3);
		p.playerHealth.regenerateHealth = false;
		// The first inventory slot is the medkit, and it starts with 50 points.
		p.inventory[0].amount = 1;
		Hit(p, 30);
		Button("UseInventory");
		Assert.Equal(100, p.playerHealth.hitPoints);
		Assert.Equal(20, p.inventory[0].points);						// 50 less the 30 used
		Assert.Equal(1, p.inventory[0].amount);
		Assert.Equal("Health + 30", p.playerGUI.infoTextGUI.text);
		// The second hit leaves 70 hit points, and the kit's remaining 20 bring them to 90. That
		// empties the kit, so its amount drops to 0 and its points return to 50.
		Hit(p, 30);
		Button("UseInventory");
		Assert.Equal(90, p.playerHealth.hitPoints);
		Assert.Equal(0, p.inventory[0].amount);						// the kit used up
		Assert.Equal(50, p.inventory[0].points);
	}
}
