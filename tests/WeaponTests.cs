/*
 * Plays the third-person level through LevelKit.Play and checks the player's gun and melee strike
 * by input alone. Buttons and keys are pressed through Input between engine steps. Results are
 * read back from the gun's bulletsLeft, clips and burstMode, from the player's currentWeapon, and
 * from DamageReceiver hit points. The gun is taken from weapons[1] and given a built bullet or
 * hull prefab after Play, so its shots land in the test's own targets.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 17 (shooting), 18 (weapon switching and aiming) and 19 (melee) in the third-person level.
public class WeaponTests : EngineTest
{
	static DamageReceiver Target(Vector3 at)
	{
		// The target is a 4 by 4 plate half a unit thick, wide enough that shots from a player
		// near the origin hit it without exact aim.
		var box = Go("Target", null, at).AddComponent<BoxCollider>();
		box.size = new Vector3(4, 4, 0.5f);
		return box.gameObject.AddComponent<DamageReceiver>();
	}

	static GameObject BulletPrefab() => Engine.BuildPrefab(() => {
		var b = new GameObject("Bullet");
		b.AddComponent<UniversalBullet>();
		return b;
	});

	// Fire1 once raises the aim; pressed again and held it fires.
	static void Fire(float seconds)
	{
		Input.SetButton("Fire1", true); Engine.Step(); Input.SetButton("Fire1", false); Engine.Step();
		Input.SetButton("Fire1", true); Engine.Run(seconds); Input.SetButton("Fire1", false);
		// Five steps after release let any bullets still in flight arrive before hit points are
		// read.
		Engine.Step(5);
	}

	[Fact]
	public void HeldFireSpendsBulletsAndTheBulletsDamageWhatTheyHit()
	{
		DamageReceiver target = null;
		var bullet = BulletPrefab();
		var p = Play(() => target = Target(new Vector3(0, 1.5f, 4)), 3);
		var gun = p.weapons[1].weapon;
		gun.bullet[0] = bullet;
		Fire(0.5f);
		// The gun starts with 30 rounds, so this is the number spent. For example, 5 shots at 20
		// damage each take 100 from the target, leaving 0.
		int shots = 30 - gun.bulletsLeft;
		Assert.InRange(shots, 4, 6);									// fireRate 0.1
		Assert.Equal(100 - shots * 20, target.hitPoints);				// UniversalBullet damage 20
		Assert.Empty(Engine.exceptions);
	}

	// A bullet passes a glass pane, hitting it once, and hits what stands behind it.
	[Fact]
	public void ABulletThroughGlassHitsThePaneOnceAndWhatIsBehind()
	{
		DamageReceiver pane = null, target = null;
		var bullet = BulletPrefab();
		var p = Play(() => { target = Target(new Vector3(0, 1.5f, 4)); pane = Target(new Vector3(0, 1.5f, 2)); pane.gameObject.tag = "Glass"; }, 3);
		var gun = p.weapons[1].weapon;
		gun.bullet[0] = bullet;
		gun.burstMode = BurstMode.Single;
		Fire(0.5f);
		// Single mode fires one bullet, and each receiver ends at 80, one hit of 20. The pane is
		// struck once, not once per frame the bullet spends inside it, and the bullet still
		// reaches the target behind.
		Assert.Equal(80, pane.hitPoints);
		Assert.Equal(80, target.hitPoints);
	}

	[Fact]
	public void SingleModeFiresOnceAPressAndBurstModeThrice()
	{
		var p = Play(frames: 3);
		var gun = p.weapons[1].weapon;
		gun.burstMode = BurstMode.Single;
		Fire(0.5f);
		// In single mode the half-second hold fires one round, taking 30 to 29. The first press in
		// Fire only raised the aim.
		Assert.Equal(29, gun.bulletsLeft);
		// One BurstMode press switches Single to Burst. A one-second hold then fires one burst of
		// three, taking 29 to 26.
		Input.SetButton("BurstMode", true); Engine.Step(); Input.SetButton("BurstMode", false);
		Assert.Equal(BurstMode.Burst, gun.burstMode);
		Input.SetButton("Fire1", true); Engine.Run(1f); Input.SetButton("Fire1", false);
		Assert.Equal(26, gun.bulletsLeft);
	}

	[Fact]
	public void AnEmptyGunReloadsFromAClipAndEjectsAHullAShot()
	{
		var hull = Engine.BuildPrefab(() => {
			var h = new GameObject("Hull");
			h.AddComponent<BoxCollider>().size = Vector3.one * 0.02f;
			h.AddComponent<Rigidbody>();
			h.AddComponent<EmptyHull>();
			return h;
		});
		var p = Play(frames: 3);
		var gun = p.weapons[1].weapon;
		gun.emptyHull = hull.GetComponent<Rigidbody>();
		gun.throwPos = gun.transform;
		// With two rounds loaded, the shots empty the gun and eject two hulls. A reload then takes
		// one of the three clips, leaving 2 clips and a full 30 rounds.
		gun.bulletsLeft = 2;
		gun.clips = 3;
		Fire(0.3f);
		Assert.Equal(0, gun.bulletsLeft);
		Assert.Equal(2, Object.FindObjectsOfType<EmptyHull>().Length);
		Input.SetButton("Reload", true); Engine.Step(); Input.SetButton("Reload", false);
		// Running a little past reloadTime lets the reload finish whatever its configured length.
		Engine.Run(gun.reloadTime + 0.1f);
		Assert.Equal(30, gun.bulletsLeft);
		Assert.Equal(2, gun.clips);
	}

	[Fact]
	public void NumberKeysSwitchBetweenTheHandsAndTheGun()
	{
		var p = Play(frames: 3);
		var gun = p.weapons[1].weapon.gameObject;
		// The backquote key selects slot 0, the hands, and deactivates the gun's object. Key 1
		// brings slot 1 back and reactivates it.
		Input.SetKey("`", true); Engine.Step(); Input.SetKey("`", false);
		Engine.Run(1f);
		Assert.Equal(0, p.currentWeapon);
		Assert.False(gun.activeSelf);
		Input.SetKey("1", true); Engine.Step(); Input.SetKey("1", false);
		Engine.Run(1f);
		Assert.Equal(1, p.currentWeapon);
		Assert.True(gun.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InThirdPersonTheWeaponsTurnTowardTheCameraAimPoint()
	{
		var p = Play(frames: 3);
		var weapons = p.playerWeapons.transform;
		Input.SetButton("Fire2", true); Engine.Step(); Input.SetButton("Fire2", false);	// aim
		Input.SetAxis("Mouse Y", 0.5f);	// tilts the view 0.7 degrees a frame (multiplier 0.14, sensitivity 10)
		Engine.Run(0.5f);
		Input.SetAxis("Mouse Y", 0);
		Engine.Run(1f);
		Assert.True(CameraAimTargets.aimed);
		// The weapons must point within 2 degrees of the fixed aim point, and the tilt must show
		// in the vertical part of their forward vector, between 0.2 and 0.4.
		Assert.True(Vector3.Angle(weapons.forward, CameraAimTargets.fixedTargetPos - weapons.position) < 2f);
		Assert.InRange(Mathf.Abs(weapons.forward.y), 0.2f, 0.4f);
	}

	[Fact]
	public void AStrikePartDamagesWhatItTouchesOnlyWhileFiringThenCoolsDown()
	{
		DamageReceiver target = null;
		var p = Play(() => {
			// The fist sits 0.5 m ahead of the body at 1 m height. Its 0.3 m trigger reaches the
			// plate centred at z = 0.9, and the plate's kinematic body keeps it still.
			var fist = Go("Fist", GameObject.Find("Body").transform, new Vector3(0, 1, 0.5f));
			var trigger = fist.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 0.3f;
			var strike = fist.AddComponent<MeleeStrike>();
			strike.continuous = true;
			strike.damageLayers = -1;
			target = Target(new Vector3(0, 1, 0.9f));
			target.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}, 3);
		// A second without Fire1 shows that touching alone does no damage. After 0.3 s of firing,
		// one 10-point hit has landed, and 2.2 s more allow one or two further hits.
		Engine.Run(1f);
		Assert.Equal(100, target.hitPoints);
		Input.SetButton("Fire1", true);
		Engine.Run(0.3f);
		Assert.Equal(90, target.hitPoints);
		Engine.Run(2.2f);
		Assert.InRange(target.hitPoints, 70, 80);					// strikeInterval 1, 0.75 to 1.25 s apart
	}
}
