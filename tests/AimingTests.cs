/*
 * Drives the host's first level through the engine test harness to check the player's weapon
 * handling. It covers the unarmed speed and idle corrections, leg stepping, head turning in first
 * person, and weapon and item cycling. It also covers pickups with auto-select and dropping,
 * auto-aim, crosshair sizing, the laser sight, and an enemy gun aimed through a bending spine.
 * Each test builds the level through Level, whose callback edits the Player before the first
 * frames run, then feeds input through Press, Key or Input and steps the engine before asserting
 * on component state. Weapons, animation sets and weapon slots are kept parallel by index, and the
 * cycling tests rely on that.
 */
using System;
using UnityEngine;
using Xunit;
using static LevelKit;

// Job 15 (the unarmed corrections, the legs' start), job 18 (next/previous weapon, auto-select,
// auto-aim, crosshair, laser sight), job 20 (next/previous item), the HeadLook, and an
// enemy's weapon aimed while its HeadLookController bends the spine: in the host's Level01.
public class AimingTests : EngineTest
{
	/// <summary>
	/// Hands LevelKit's Play a setup action that finds the scene object named Player and passes its
	/// Player component to extras. Because of the null-conditional call, a null extras skips the
	/// lookup entirely. frames is passed through, so Level(null, 1) starts with fewer steps than
	/// the default 3.
	/// </summary>
	static Player Level(Action<Player> extras = null, int frames = 3) => Play(() => extras?.Invoke(GameObject.Find("Player").GetComponent<Player>()), frames);
	/// <summary>
	/// A bare clip with only a name and a one-second length, used below as a marker clip or an idle
	/// clip.
	/// </summary>
	static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 1 };
	/// <summary>
	/// Holds the button for exactly one frame and releases it for one more, so each call counts as
	/// a single press in the tests below.
	/// </summary>
	static void Press(string button) { Input.SetButton(button, true); Engine.Step(); Input.SetButton(button, false); Engine.Step(); }
	/// <summary>
	/// Unlike Press, this gives a full second of play after the release, so a weapon switch started
	/// by the key has settled before the caller asserts on it.
	/// </summary>
	static void Key(string key) { Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); Engine.Run(1); }

	// The HUD's weapon icon and item icon and name; the ButtonController shows the weapon side first.
	static void Hud(Player p)
	{
		// All three HUD elements are new GUI objects set on the player's GUI before the level
		// runs, so tests can read their active state and text.
		p.playerGUI.weaponGUI = Go("WeaponIcon").AddComponent<GUITexture>();
		p.playerGUI.inventoryGUI = Go("ItemIcon").AddComponent<GUITexture>();
		p.playerGUI.invNameGUI = Go("ItemName").AddComponent<GUIText>();
	}

	// ---- 15: third person ----

	[Fact]
	public void BareHandsTakeTheCorrectedSpeedsAndIdlesAndTheGunGivesTheMotorsBack()
	{
		// Declared outside the setup lambda so the test body can reach the component that the
		// setup adds.
		UnarmedTPSPlayerCorrections c = null;
		var p = Level(pl => {
			pl.currentWeapon = 0;
			var tps = pl.GetComponent<TPSAnimation>();
			// Two idle clips: the assertions below expect the corrections to cut them to one while
			// bare-handed, and the gun to bring both back.
			tps.tpsIdle.idleAnimations = new[] { Clip("idle1"), Clip("idle2") };
			// The clips are also added to the Animation under their own names, so they can be
			// played by name.
			foreach (var idle in tps.tpsIdle.idleAnimations) pl.GetComponent<Animation>().AddClip(idle, idle.name);
			c = pl.gameObject.AddComponent<UnarmedTPSPlayerCorrections>();
			c.noLocomotionStand = tps.tpsAnims[0].noLocomotionStand = Clip("stand");	// the hands' marker clip
			// The corrected values are 3 m/s forward and a 0.3 walk multiplier, against the gun's
			// 6 and 0.5 asserted after the switch.
			c.maxForwardSpeed = 3;
			c.walkMultiplier = 0.3f;
		});
		Assert.Equal(3, p.cm.movement.maxForwardSpeed);
		Assert.Equal(0.3f, p.tpsAnim.tpsMovement.currWalkMultiplier);
		Assert.Single(p.tpsAnim.tpsIdle.idleAnimations);
		Input.SetKey(KeyCode.W, true);
		Engine.Run(0.5f);
		// The first half second is left for acceleration, so only the later half is measured
		// against the 1.5 m expected, with a tolerance of ±0.1.
		float z = p.transform.position.z;
		Engine.Run(0.5f);
		Input.SetKey(KeyCode.W, false);
		Assert.InRange(p.transform.position.z - z, 1.4f, 1.6f);		// 3 m/s for 0.5 s
		// Key 1 selects slot 1, the gun, and every corrected value must flip back to the armed
		// one.
		Key("1");
		Assert.Equal(1, p.currentWeapon);
		Assert.Equal(6, p.cm.movement.maxForwardSpeed);
		Assert.Equal(0.5f, p.tpsAnim.tpsMovement.currWalkMultiplier);
		Assert.Equal(2, p.tpsAnim.tpsIdle.idleAnimations.Length);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheThirdPersonAnimationStartsTheLegsEvenWhenSetNotToStartThemselves()
	{
		var p = Level(pl => {
			// Two legs that use the player's own transform as ankle: just enough LegInfo for the
			// animator to keep step counts.
			pl.GetComponent<LegController>().legs = new[] { new LegInfo { ankle = pl.transform }, new LegInfo { ankle = pl.transform } };
			// With the automatic start turned off, steps can only be counted if the third-person
			// animation starts the legs itself.
			pl.GetComponent<LegAnimator>().startAutomatically = false;
		});
		Input.SetKey(KeyCode.S, true);
		Engine.Run(1);
		var legs = p.GetComponent<LegAnimator>().legStates;
		// One second of walking backwards must count at least one step on each leg.
		Assert.True(legs[0].stepNr >= 1 && legs[1].stepNr >= 1);
	}

	// ---- HeadLook, its share set by TPSAnimation ----

	[Fact]
	public void HeadLookTurnsTheHeadByItsShareOnlyInTheFirstPersonView()
	{
		Transform bone = null;
		HeadLook look = null;
		var p = Level(pl => {
			// The head bone sits 1.6 m up under Body, at the same height as the target, so turning
			// toward the target is a pure yaw.
			bone = Go("HeadBone", pl.transform.Find("Body"), new Vector3(0, 1.6f, 0)).transform;
			look = pl.gameObject.AddComponent<HeadLook>();
			look.head = bone;
			// The target is 5 m away, 60 degrees of yaw off forward; with a 0.5 share the head
			// should end up turned 30 degrees.
			look.target = Go("LookAt", Quaternion.Euler(0, 60, 0) * Vector3.forward * 5 + new Vector3(0, 1.6f, 0)).transform;
			look.rotationMultiplier = 0.5f;
		});
		Engine.Run(0.5f);
		Assert.Equal(0, look.rotationMultiplier);						// third person: the head keeps its pose
		Assert.True(Vector3.Angle(p.transform.forward, bone.forward) < 0.5f);
		// Holding Camera for three frames leaves the third-person view; after that, the share
		// given in setup is expected back on the HeadLook.
		Input.SetButton("Camera", true);
		Engine.Step(3);
		Input.SetButton("Camera", false);
		Engine.Run(0.5f);
		Assert.False(p.tpsCam.startThirdPerson);
		Assert.Equal(0.5f, look.rotationMultiplier);
		Assert.InRange(Vector3.Angle(p.transform.forward, bone.forward), 29f, 31f);	// half the 60 degrees
	}

	// ---- 18: weapon switching and aiming ----

	// Two more slots: a pistol not owned yet (2) and a knife (3).
	static GameObject[] MoreWeapons(Player p)
	{
		var tps = p.GetComponent<TPSAnimation>();
		// Slot 2 is a pistol that is not owned, so cycling must skip it. The knife leaves
		// hasWeapon unset, yet the cycling test expects to reach it.
		p.weapons = new[] { p.weapons[0], p.weapons[1], new Weapons { weaponName = "Pistol", hasWeapon = false }, new Weapons { weaponName = "Knife" } };
		// tpsAnims keeps one entry per weapon slot, reusing the existing sets for the new slots.
		tps.tpsAnims = new[] { tps.tpsAnims[0], tps.tpsAnims[1], tps.tpsAnims[0], tps.tpsAnims[0] };
		var held = new GameObject[2];
		for (int i = 2; i < 4; i++)
		{
			// Each new slot is a SwitchWeapons under the player's Weapons object, with one primary
			// object and no secondary (-1).
			var slot = Go(p.weapons[i].weaponName + "Slot", p.transform.Find("Weapons")).AddComponent<SwitchWeapons>();
			slot.primaryIndex = i;
			slot.secondaryIndex = -1;
			// held[0] ends up as the pistol's object and held[1] as the knife's.
			held[i - 2] = slot.primaryWeapon = Go(p.weapons[i].weaponName, slot.transform);
		}
		return held;
	}

	[Fact]
	public void NextAndPreviousItemButtonsStepThroughTheWeaponsHeldWhileTheWeaponIconShows()
	{
		GameObject[] more = null;
		// HUD, four weapons and the items are all set up. The weapon icon shows by default, so
		// NextItem steps through weapons rather than items.
		var p = Level(pl => { Hud(pl); more = MoreWeapons(pl); pl.inventory = Items(); });
		Press("NextItem");
		Assert.Equal(3, p.currentWeapon);								// past the pistol not owned
		Assert.True(more[1].activeSelf);
		// The switch hides the gun's object while the knife's shows.
		Assert.False(p.weapons[1].weapon.gameObject.activeSelf);
		Press("NextItem");
		Assert.Equal(3, p.currentWeapon);								// the last one: no wrap
		Press("PreviousItem");
		Assert.Equal(1, p.currentWeapon);
		Assert.False(more[1].activeSelf);
		Input.SetAxis("Mouse ScrollWheel", 0.1f);						// the wheel up: the one before
		Engine.Step();
		Input.SetAxis("Mouse ScrollWheel", 0);
		Engine.Step();
		Assert.Equal(0, p.currentWeapon);
		Assert.False(p.weapons[1].weapon.gameObject.activeSelf);
		Assert.Equal(0, p.currentInventory);							// the items hidden stay
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithAutoselectAWeaponPickedUpIsTakenInHand()
	{
		// StartMenu is registered with a builder that runs the usual start menu setup and then
		// turns autoselectWeapons on in GameStatus.
		Engine.RegisterScene("StartMenu", () => { Scenes.StartMenu(); GameObject.Find("GameStatus").GetComponent<GameStatus>().autoselectWeapons = true; });
		var p = Level(pl => {
			pl.currentWeapon = 0;
			// The gun starts unowned and out of hand; the trigger 3 m ahead is a weapon pickup for
			// index 1.
			pl.weapons[1].hasWeapon = false;
			var pickup = Go("M16Pickup", new Vector3(0, 1, 3)).AddComponent<SphereCollider>();
			pickup.isTrigger = true;
			pickup.radius = 0.5f;
			var pu = pickup.gameObject.AddComponent<Pickup>();
			pu.pickupType = PickupType.Weapon;
			pu.index = 1;
		});
		Assert.False(p.weapons[1].weapon.gameObject.activeSelf);
		// The player is placed inside the trigger on each of three frames rather than walked
		// there.
		for (int i = 0; i < 3; i++) { p.transform.position = new Vector3(0, 0, 3); Engine.Step(); }
		Assert.True(p.weapons[1].hasWeapon);
		Assert.Equal(1, p.currentWeapon);
		Assert.True(p.weapons[1].weapon.gameObject.activeSelf);
	}

	[Fact]
	public void APlayerWhoCarriesOneWeaponTakesUpANewOneAndDropsTheGunHeHeld()
	{
		// A prefab with a box collider and a rigidbody stands in for the dropped gun; its
		// Rigidbody becomes the gun's droppableWeapon.
		var drop = Engine.BuildPrefab(() => {
			var g = new GameObject("M16Drop");
			g.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.8f);
			g.AddComponent<Rigidbody>();
			return g;
		});
		GameObject axe = null;
		var p = Level(pl => {
			// Carrying at most one weapon means that taking the axe must give up the gun.
			pl.maxCarriedWeapons = 1;
			pl.weapons = new[] { pl.weapons[0], pl.weapons[1], new Weapons { weaponName = "Axe", hasWeapon = false } };
			pl.weapons[1].droppableWeapon = drop.GetComponent<Rigidbody>();
			pl.weapons[1].dropPosition = Go("DropPoint", pl.transform, new Vector3(0.5f, 1, 0.5f)).transform;
			var tps = pl.GetComponent<TPSAnimation>();
			tps.tpsAnims = new[] { tps.tpsAnims[0], tps.tpsAnims[1], tps.tpsAnims[0] };
			var slot = Go("AxeSlot", pl.transform.Find("Weapons")).AddComponent<SwitchWeapons>();
			slot.primaryIndex = 2;
			slot.secondaryIndex = -1;
			axe = slot.primaryWeapon = Go("Axe", slot.transform);
			var pickup = Go("AxePickup", new Vector3(0, 1, 3)).AddComponent<SphereCollider>();
			pickup.isTrigger = true;
			pickup.radius = 0.5f;
			var pu = pickup.gameObject.AddComponent<Pickup>();
			pu.pickupType = PickupType.Weapon;
			pu.index = 2;
		});
		Assert.True(GameStatus.autoselectWeapon);							// one weapon: auto-select whatever the settings say
		for (int i = 0; i < 3; i++) { p.transform.position = new Vector3(0, 0, 3); Engine.Step(); }
		Assert.Equal(2, p.currentWeapon);
		Assert.True(axe.activeSelf);
		Assert.False(p.weapons[1].hasWeapon);
		Assert.False(p.weapons[1].weapon.gameObject.activeSelf);
		// The dropped gun is found under the prefab's clone name.
		Assert.NotNull(GameObject.Find("M16Drop(Clone)"));
	}

	// An enemy standing 10 m off, 37 degrees right of where the player faces.
	static Transform Foe()
	{
		// The horizontal distance is √(6² + 8²) = 10, and atan(6/8) ≈ 36.9 degrees to the right of
		// +z.
		var box = Go("Foe", new Vector3(6, 1, 8)).AddComponent<BoxCollider>();
		box.size = new Vector3(0.8f, 2, 0.8f);
		// The Enemy tag is what makes the box a candidate for auto-aim in the tests below.
		box.tag = "Enemy";
		return box.transform;
	}

	[Fact]
	public void AutoAimTurnsTheAimingPlayerToTheEnemyInSightAndPutsTheCrosshairOnIt()
	{
		PlayerPrefs.SetInt("autoAiming", 1);							// the game settings' auto-aiming, saved
		Transform foe = null;
		var p = Level(pl => foe = Foe());
		// Fire2 raises the weapon to aim; the two seconds that follow give auto-aim time to turn
		// the player.
		Press("Fire2");
		Engine.Run(2);
		Assert.True(PlayerSpeech.autoAim);
		Assert.Same(foe, PlayerSpeech.enemy);
		// The player's forward must lie within 2 degrees of the horizontal direction to the foe.
		Assert.True(Vector3.Angle(p.transform.forward, new Vector3(6, 0, 8)) < 2f);
		// Both positions are compared in viewport units: the foe's projected centre against the
		// crosshair's position.
		Assert.True(Vector3.Distance(Camera.main.WorldToViewportPoint(foe.position), CrosshairAnimator.t.position) < 0.01f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AWeaponLeftOutOfAutoAimKeepsThePlayerFacingTheView()
	{
		PlayerPrefs.SetInt("autoAiming", 1);
		// Same foe and same saved setting, but the gun opts out of auto-aim.
		var p = Level(pl => { Foe(); pl.weapons[1].enableAutoAiming = false; });
		Press("Fire2");
		Engine.Run(2);
		Assert.True(p.tpsAnim.aim);
		Assert.False(PlayerSpeech.autoAim);
		// The player keeps facing +z, and the crosshair stays at the viewport centre.
		Assert.True(Vector3.Angle(p.transform.forward, Vector3.forward) < 1f);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0), CrosshairAnimator.t.position);
	}

	[Fact]
	public void TheCrosshairIsSmallAtRestKicksOutOnAShotAndGrowsWhileMoving()
	{
		var p = Level();
		var cross = GameObject.Find("Crosshair").GetComponent<GUITexture>();
		var gun = p.weapons[1].weapon;
		// Every expected width below is multiplied by guiMult, since the crosshair's sizes scale
		// with it.
		float m = GameStatus.guiMult;
		Engine.Run(1);
		Assert.Equal(32 * m, cross.pixelInset.width, 1);				// minSize
		// One press, then Fire1 is held so the gun keeps firing over the next 20 frames.
		Press("Fire1");
		Input.SetButton("Fire1", true);
		int kicks = 0;
		for (int i = 0; i < 20; i++)
		{
			Engine.Step();
			// Only frames on which the gun fired are checked; on those frames m_LastFrameShot
			// equals the current frame count.
			if (gun.m_LastFrameShot != Time.frameCount) continue;
			kicks++;
			// For example, with inaccuracy 0.2 the grown size is 64 + 6.4 = 70.4, and the kick is
			// 70.4 × 1.25 = 88 pixels, times guiMult.
			Assert.Equal((64 + 64 * gun.inaccuracy * 0.5f) * 1.25f * m, cross.pixelInset.width, 2);	// a quarter over the grown size
		}
		// At least three shots, so the width check inside the loop ran more than once.
		Assert.True(kicks >= 3);
		Input.SetButton("Fire1", false);
		Engine.Run(1);
		// After a second without firing, the width is back at the 32 minimum.
		Assert.Equal(32 * m, cross.pixelInset.width, 0);
		// Walking backwards grows the crosshair to its maximum.
		Input.SetKey(KeyCode.S, true);
		Engine.Run(1);
		Assert.Equal(64 * m, cross.pixelInset.width, 0);				// maxSize
	}

	[Fact]
	public void TheLaserSightTogglesOnItsWeaponReachesTheWallAndGoesOutWhenTheWeaponChanges()
	{
		LineRenderer laser = null;
		var p = Level(pl => {
			// The laser is a child of the gun, starts disabled, and is bound to weapon index 1.
			var l = Go("laserSight", pl.weapons[1].weapon.transform, new Vector3(0, 0.05f, 0.3f));
			laser = l.AddComponent<LineRenderer>();
			laser.enabled = false;
			l.AddComponent<LaserSightScript>().weaponIndex = 1;
			// The 0.5 m thick wall is centred at z = 3, so its near face is at 3 − 0.25 = 2.75,
			// where the laser's end point is expected.
			Go("Wall", new Vector3(0, 1, 3)).AddComponent<BoxCollider>().size = new Vector3(10, 4, 0.5f);
		});
		Engine.Run(0.5f);
		Press("LaserSight");
		Assert.True(laser.enabled);
		Assert.Equal(laser.transform.position, laser.positions[0]);
		Assert.Equal(2.75f, laser.positions[1].z, 3);					// the wall's face
		// The backquote key selects slot 0, the bare hands. The laser must go out, and it stays
		// out when the gun comes back until it is toggled again.
		Key("`");
		Assert.Equal(0, p.currentWeapon);
		Assert.False(laser.enabled);
		Key("1");
		Assert.False(laser.enabled);
		Press("LaserSight");
		Assert.True(laser.enabled);
	}

	// ---- 20: inventory ----

	// A medkit, food run out and two packs of pills.
	static Inventory[] Items() => new[] {
		new Inventory { inventoryName = "Medkit", points = 50, amount = 1 },
		new Inventory { inventoryName = "Food", inventoryType = PickupType.Food, points = 20 },
		new Inventory { inventoryName = "Pills", inventoryType = PickupType.Drugs, points = 10, amount = 2 } };

	[Fact]
	public void WithTheItemsShownTheButtonsStepThroughTheItemsHeldAndTheHudNamesThem()
	{
		// Items only, with no extra weapons; the item icon stays hidden until ShowInventory
		// switches the HUD over.
		var p = Level(pl => { Hud(pl); pl.inventory = Items(); });
		Assert.False(p.playerGUI.inventoryGUI.gameObject.activeSelf);
		Press("ShowInventory");
		Assert.True(p.playerGUI.inventoryGUI.gameObject.activeSelf);
		Assert.False(p.playerGUI.weaponGUI.gameObject.activeSelf);
		Assert.Equal("Medkit", p.playerGUI.invNameGUI.text);
		Press("NextItem");
		Assert.Equal(2, p.currentInventory);							// past the food run out
		Assert.Equal("Pills", p.playerGUI.invNameGUI.text);
		Press("NextItem");
		Assert.Equal(2, p.currentInventory);							// the last one: no wrap
		Press("PreviousItem");
		// Going back also skips the empty food, so the index goes from 2 straight to 0.
		Assert.Equal(0, p.currentInventory);
		Assert.Equal(1, p.currentWeapon);								// the weapons hidden stay
	}

	// ---- an enemy's weapon, aimed while its HeadLookController bends the spine it hangs on ----

	// A bone lined up with its parent, as a rig's bones stand.
	static Transform Bone(string name, Transform parent, Vector3 pos)
	{
		var t = Go(name, parent, pos).transform;
		// An identity local rotation, so any later rotation of the chest can be measured against
		// identity.
		t.localRotation = Quaternion.identity;
		return t;
	}

	[Fact]
	public void AnEnemyWhoseSpineBendsToThePlayerPointsItsWeaponAtHim()
	{
		// Only one startup frame runs before the enemy is built into the running level.
		var p = Level(null, 1);
		AimWeapons aim = null;
		Transform chest = null;
		Engine.Build(() => {
			var ai = EnemyTests.Enemy(new Vector3(8, 0, 10), 200);
			var spine = Bone("Spine", ai.transform, new Vector3(0, 1, 0));
			chest = Bone("Chest", spine, new Vector3(0, 0.3f, 0));
			var head = Bone("Head", chest, new Vector3(0, 0.5f, 0));
			var hlc = ai.gameObject.AddComponent<HeadLookController>();
			// Two segments: spine to chest, used for aiming and capped at 40 degrees of bending,
			// then the head alone, capped at 60.
			hlc.segments = new[] {
				new BendingSegment { firstTransform = spine, lastTransform = chest, useForAiming = true, bendingMultiplier = 1, maxAngleDifference = 90, maxBendingAngle = 40, responsiveness = 4 },
				new BendingSegment { firstTransform = head, lastTransform = head, bendingMultiplier = 1, maxAngleDifference = 90, maxBendingAngle = 60, responsiveness = 4 } };
			var gun = ai.GetComponentInChildren<UniversalGun>().transform;
			// The gun is re-parented onto the chest so that bending carries it. It is turned 5 and
			// 15 degrees off, so the aim has to correct it.
			gun.parent = chest;
			gun.localPosition = new Vector3(0.2f, 0, 0.4f);
			gun.localRotation = Quaternion.Euler(5, 15, 0);				// held off the aim line at rest
			aim = gun.gameObject.AddComponent<AimWeapons>();
			aim.targetType = Target.EnemyWeapon;
		});
		var target = p.playerObject.transform;
		int aimedFor = 0;
		// Steps until the aim has been on, with the player as its custom target, for 30 frames in
		// a row, within at most 200 frames. Any break resets the count to 0.
		for (int i = 0; i < 200 && aimedFor < 30; i++)
		{
			Engine.Step();
			aimedFor = aim.on && aim.customTargetSettings.customTarget == target ? aimedFor + 1 : 0;
		}
		Assert.Equal(30, aimedFor);
		Assert.True(Quaternion.Angle(Quaternion.identity, chest.localRotation) > 1f);	// the spine is bent
		// The gun's forward must point within 2 degrees of the player.
		Assert.True(Vector3.Angle(aim.transform.forward, target.position - aim.transform.position) < 2f);
		Assert.Empty(Engine.exceptions);
	}
}
