/*
 * Builds three scenes on the host's first level and checks carrying the bags, swapping players
 * through a trigger, and the player's water interactions. Each Level method registers the host's
 * scenes and then registers its own scene, whose builder edits the level and fills the test's
 * fields. It then loads StartMenu and that scene in turn, stepping a frame after each, so the
 * fields are only valid once Level has returned. Tests drive the player with keys and engine
 * steps, then assert on player, component and saved PlayerPrefs state.
 */
using UnityEngine;
using Xunit;

// Job 26: carrying the bags. Level 1 of host/Scenes.cs with the player set up for the bags as a
// designer would: UnarmedTPSPlayerCorrections, a third weapon slot (2) for the bags and a second
// inventory slot (1) for them, the two bags with strike colliders and the hands that hold them;
// a bags pickup on the floor and an ActivateObjectOnTriggerEnter 3 m to the right.
public class BagsTests : EngineTest
{
	Player player;
	CarringTheBags bags;
	UnarmedTPSPlayerCorrections corrections;
	/// <summary>
	/// The object the drop zone activates. It starts inactive, so its active state shows whether
	/// the zone fired.
	/// </summary>
	GameObject goal;

	/// <summary>
	/// Places a new object at a local position under parent, or in world space when parent is null.
	/// </summary>
	static GameObject Go(string name, Transform parent, Vector3 pos) { var g = new GameObject(name); g.transform.parent = parent; g.transform.localPosition = pos; return g; }

	static BoxCollider Box(string name, Transform parent, Vector3 pos, Vector3 size, bool trigger)
	{
		var b = Go(name, parent, pos).AddComponent<BoxCollider>(); b.size = size; b.isTrigger = trigger; return b;
	}

	void Level(float bagsAtX = 0)
	{
		Scenes.RegisterAll();
		Engine.RegisterScene("Bags", () => {
			Scenes.Level(0);
			var root = GameObject.Find("Player").transform;
			player = root.GetComponent<Player>();
			// Weapon slot 2 and inventory slot 1 are the bags; the same indices are given to
			// CarringTheBags and to the zone below.
			player.weapons = new[] { player.weapons[0], player.weapons[1], new Weapons { weaponName = "Bags" } };
			player.inventory = new[] { player.inventory[0], new Inventory { inventoryName = "Bags", inventoryType = PickupType.Item } };
			var tps = root.GetComponent<TPSAnimation>();
			// The hands and the bags stand on the no-locomotion clip that the corrections know.
			var stand = new AnimationClip { name = "stand", length = 1 };
			// A third animation set keeps tpsAnims at one entry per weapon.
			tps.tpsAnims = new[] { tps.tpsAnims[0], tps.tpsAnims[1], new TPSAnims { normalGroup = "normal", crouchGroup = "crouch" } };
			tps.tpsAnims[0].noLocomotionStand = tps.tpsAnims[2].noLocomotionStand = stand;
			var idle = new AnimationClip { name = "idle", length = 1 };
			root.GetComponent<Animation>().AddClip(idle, "idle");
			tps.tpsIdle.idleAnimations = new[] { idle };
			var slot = Go("BagsSlot", root.Find("Weapons"), Vector3.zero).AddComponent<SwitchWeapons>();
			// The bags slot holds only a primary object and no secondary.
			slot.primaryIndex = 2; slot.secondaryIndex = -1; slot.primaryWeapon = Go("BagsHold", slot.transform, Vector3.zero);
			corrections = root.gameObject.AddComponent<UnarmedTPSPlayerCorrections>();
			corrections.noLocomotionStand = stand;
			bags = root.gameObject.AddComponent<CarringTheBags>();
			bags.bagsWeaponIndex = 2;
			bags.bagsInventoryIndex = 1;
			// The bags are root-level triggers 0.4 m to each side; when put down, they are
			// expected back at these offsets relative to the player.
			bags.leftBag = Box("LeftBag", null, new Vector3(-0.4f, 0.4f, 0), new Vector3(0.3f, 0.5f, 0.3f), true).transform;
			bags.rightBag = Box("RightBag", null, new Vector3(0.4f, 0.4f, 0), new Vector3(0.3f, 0.5f, 0.3f), true).transform;
			bags.leftHand = Go("LeftHand", root, new Vector3(-0.3f, 0.9f, 0)).transform;
			bags.rightHand = Go("RightHand", root, new Vector3(0.3f, 0.9f, 0)).transform;
			// The prefab is what the death test finds dropped as a clone; the scene copy placed
			// next is the one picked up at the start.
			bags.bagsItemPrefab = Engine.BuildPrefab(() => BagsPickup(Vector3.zero));
			// With bagsAtX 0, the pickup sits on the player's start, so the bags are taken up in
			// the first frames.
			BagsPickup(new Vector3(bagsAtX, 0, 0));
			goal = Go("Goal", null, new Vector3(0, 0, -5));
			goal.SetActive(false);
			// The drop zone is centred 3 m to the right and 1 m wide, covering x 2.5 to 3.5.
			var zone = Box("DropZone", null, new Vector3(3, 1, 0), new Vector3(1, 2, 2), true).gameObject.AddComponent<ActivateObjectOnTriggerEnter>();
			zone.bagsWeaponIndex = 2;
			zone.objectToActivate = goal;
		});
		Application.LoadLevel("StartMenu");
		Engine.Step();
		Application.LoadLevel("Bags");
		Engine.Step();
	}

	static GameObject BagsPickup(Vector3 at)
	{
		var p = Box("BagsPickup", null, at + new Vector3(0, 0.5f, 0), Vector3.one, true).gameObject.AddComponent<Pickup>();
		// Each pickup gives exactly one bags item and is removed after use.
		p.pickupType = PickupType.Item; p.index = 1; p.amountMin = p.amountMax = 1; p.deleteAfterUse = true;
		return p.gameObject;
	}

	/// <summary>
	/// After the key is released, three frames let movement and triggers settle.
	/// </summary>
	void Walk(string key, float seconds) { Input.SetKey(key, true); Engine.Run(seconds); Input.SetKey(key, false); Engine.Step(3); }

	[Fact]
	public void BagsAreCarriedWhileMovingAndPutDownBesideThePlayer()
	{
		Level();
		// A few frames on the pickup give the single bags item and the switch into carrying.
		Engine.Step(3);
		Assert.Equal(1, player.inventory[1].amount);
		Assert.True(bags.switched);
		Assert.True(bags.leftBag.gameObject.activeSelf);
		Input.SetKey("d", true);
		// Moving right takes up the bags weapon (2) and hangs each bag on its hand.
		Engine.Run(0.5f);
		Assert.Equal(2, player.currentWeapon);
		Assert.Same(bags.leftHand, bags.leftBag.parent);
		Assert.Equal(bags.rightHand.position, bags.rightBag.position);
		Assert.Equal(1.5f, player.cm.movement.maxSidewaysSpeed);
		// Three seconds of walking right reach the zone at x 2.5. The goal activates, the bags are
		// put down and the gun comes back.
		Engine.Run(2.5f);
		Input.SetKey("d", false);
		Engine.Step(3);
		Assert.True(goal.activeSelf);
		Assert.Equal(1, player.currentWeapon);
		Assert.Null(bags.leftBag.parent);
		// The left bag rests at its first offset (−0.4, 0.4, 0) in the player's local frame,
		// within 5 cm.
		Assert.True(Vector3.Distance(player.transform.TransformPoint(new Vector3(-0.4f, 0.4f, 0)), bags.leftBag.position) < 0.05f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheZoneWaitsForThePlayerCarryingTheBags()
	{
		// The bags start 6 m to the right, past the zone, so the first walk crosses it without
		// them.
		Level(6);
		Walk("d", 2.5f);	// through the zone with the gun, on to the bags
		Assert.False(goal.activeSelf);
		Assert.Equal(1, player.inventory[1].amount);
		Walk("a", 4);	// back through it with the bags
		Assert.True(goal.activeSelf);
	}

	[Fact]
	public void DeathDropsTheBagsWhereThePlayerFell()
	{
		Level();
		// A short dead time, so the drop falls inside the one second run below.
		player.playerHealth.deadTime = 0.5f;
		Input.SetKey("d", true);
		Engine.Run(1);
		Vector3 fell = player.transform.position;
		// 1000 damage is far beyond the player's health, so this kills.
		player.SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.zero, DamageType.Bullet, false));
		Input.SetKey("d", false);
		Engine.Run(1);
		var dropped = GameObject.Find("BagsPickup(Clone)");
		Assert.NotNull(dropped);
		// The dropped pickup stands 1 m above where the player fell, within 5 cm.
		Assert.True(Vector3.Distance(fell + Vector3.up, dropped.transform.position) < 0.05f);
		Assert.Equal(0, player.inventory[1].amount);
		Assert.Equal(0, GameStatus.itemsFound);
		Assert.Empty(Engine.exceptions);
		// Besides the drop, death clears carrying: bags hidden, gun in hand, and the corrections
		// left with a forward speed of 4.
		Assert.False(bags.leftBag.gameObject.activeSelf);
		Assert.Equal(1, player.currentWeapon);
		Assert.Equal(4, corrections.maxForwardSpeed);
	}

	[Fact]
	public void LeavingTheLevelWithTheBagsLeavesThemBehind()
	{
		Level();
		Walk("w", 5);	// into the level's exit at z = 5
		Engine.Run(4);
		Assert.Equal("Score", Application.loadedLevelName);
		// The saved amount under this key reads 0, not the −1 returned when nothing was saved.
		Assert.Equal(0, PlayerPrefs.GetInt("1invAmount1", -1));
	}

	[Fact]
	public void ADoneQuestSavesTheBagsAsDelivered()
	{
		Level();
		Walk("d", 0.5f);
		// Outside arcade mode, marking the current quest done is what makes the bags count as
		// delivered.
		player.gameStatus.arcadeMode = false;
		GameStatus.currQuestIndex = 0;
		player.gameStatus.levels[0].quests[0].questState = QuestState.Done;
		Engine.Step(3);
		Assert.False(bags.switched);
		Assert.Equal(0, player.inventory[1].amount);
		Assert.Equal(0, GameStatus.itemsFound);
		// The resume keys store zero items found and the gun as the current weapon.
		Assert.Equal(0, PlayerPrefs.GetInt("resumeitemsFound", -1));
		Assert.Equal(1, PlayerPrefs.GetInt("resumecurrentWeapon", -1));
	}
}

// Job 27's ReplacePlayer: level 1 with a second, heavier player built beside it and a trigger 3 m to
// the right that swaps the walking player for it.
public class ReplacePlayerTests : EngineTest
{
	Player player, heavy;
	ReplacePlayer swap;

	void Level()
	{
		Scenes.RegisterAll();
		Engine.RegisterScene("Swap", () => {
			Scenes.Level(0);
			player = Object.FindObjectOfType<Player>();
			// A second player, parked far off and turned 180 degrees, so the test can tell whose
			// position and yaw the swap keeps.
			heavy = Scenes.Player();
			heavy.name = "Heavy";
			heavy.transform.position = new Vector3(-10, 0, -10);
			heavy.transform.eulerAngles = new Vector3(0, 180, 0);
			var zone = new GameObject("SwapZone").AddComponent<BoxCollider>();
			zone.transform.position = new Vector3(3, 1, 0);
			zone.size = new Vector3(1, 2, 2);
			zone.isTrigger = true;
			swap = zone.gameObject.AddComponent<ReplacePlayer>();
			// The zone replaces currentPlayer with playerToReplace.
			swap.currentPlayer = player.transform;
			swap.playerToReplace = heavy.transform;
		});
		Application.LoadLevel("StartMenu");
		Engine.Step();
		Application.LoadLevel("Swap");
		Engine.Step(3);
	}

	[Fact]
	public void WalkingIntoTheZoneSwapsInTheOtherPlayerWhereTheFirstStood()
	{
		Level();
		// The replacement is expected inactive until the swap.
		Assert.False(heavy.gameObject.activeSelf);
		Assert.True(player.gameObject.activeSelf);
		// The walking player is put in first person, so the test can check that the view mode
		// carries over.
		player.tpsCam.startThirdPerson = false;
		Input.SetKey("d", true);
		float yaw = 0;
		// Walks right until the first player is destroyed, which makes the Unity object compare
		// equal to null, for at most 200 frames. The last yaw seen before that is kept.
		for (int i = 0; i < 200 && player; i++) { yaw = player.transform.eulerAngles.y; Engine.Step(); }
		Input.SetKey("d", false);
		Assert.True(player == null);
		Assert.True(heavy.gameObject.activeSelf);
		// The replacement stands where the first one entered the zone's left side, around x 2.1 to
		// 2.7.
		Assert.InRange(heavy.transform.position.x, 2.1f, 2.7f);
		Assert.False(heavy.tpsCam.startThirdPerson);
		Assert.Same(heavy.camTransform, LevelStatus.currCamera);
		Assert.True(heavy.camTransform.gameObject.activeInHierarchy);
		// The new player keeps the yaw it took over (0), not its own (180).
		Engine.Run(1);
		Assert.InRange(Mathf.DeltaAngle(yaw, heavy.transform.eulerAngles.y), -1, 1);
		// The level goes on with the new player, whose crouch lowers its own body.
		Assert.Same(heavy, LevelStatus.player);
		heavy.tpsAnim.crouchedPlayerObjectY = -0.4f;
		Input.SetButton("Crouch", true);
		Engine.Step();
		Input.SetButton("Crouch", false);
		Engine.Run(0.5f);
		Assert.Equal(-0.4f, heavy.transform.Find("Body").localPosition.y, 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ACrateFallingIntoTheZoneSwapsNothing()
	{
		Level();
		// A crate with a rigidbody, dropped from 3 m onto the zone's centre.
		Engine.Build(() => {
			var crate = new GameObject("Crate").AddComponent<BoxCollider>();
			crate.transform.position = new Vector3(3, 3, 0);
			crate.gameObject.AddComponent<Rigidbody>();
		});
		Engine.Run(1.5f);
		// The crate has fallen through the trigger, yet neither player changed.
		Assert.True(GameObject.Find("Crate").transform.position.y < 1);
		Assert.True(player.gameObject.activeSelf);
		Assert.False(heavy.gameObject.activeSelf);
	}
}

// Job 28's WaterInteractions: level 1 of host/Scenes.cs with a pool beside the start: the floor ends
// at x = 2, the pool's bottom lies 3 m down, its surface (a thin trigger tagged Water on the Water
// layer) at y = -0.3; a ramp may lead down into it. The player carries WaterInteractions with its
// wake and ripple emitters and a splash prefab.
public class WaterInteractionsTests : EngineTest
{
	Player player;
	WaterInteractions water;
	ParticleEmitter wake, ripples;

	static GameObject Go(string name, Transform parent, Vector3 pos) { var g = new GameObject(name); g.transform.parent = parent; g.transform.localPosition = pos; return g; }

	static BoxCollider Box(string name, Vector3 pos, Vector3 size)
	{
		var b = Go(name, null, pos).AddComponent<BoxCollider>(); b.size = size; return b;
	}

	void Level(bool ramp)
	{
		Scenes.RegisterAll();
		Engine.RegisterScene("Pool", () => {
			Scenes.Level(0);
			var floor = GameObject.Find("Floor");
			// Centred at −24 with a width of 52, the floor spans x −50 to 2 and ends at the pool's
			// edge.
			floor.transform.position = new Vector3(-24, -0.5f, 0);
			floor.GetComponent<BoxCollider>().size = new Vector3(52, 1, 100);
			// The pool bottom's top face is at −3.5 + 0.5 = −3, spanning x 2 to 20.
			Box("PoolBottom", new Vector3(11, -3.5f, 0), new Vector3(18, 1, 10));
			// From (2, 0) down to (8, -3): 26.57 degrees.
			if (ramp) Box("Ramp", new Vector3(4.91f, -1.68f, 0), new Vector3(6.75f, 0.4f, 10)).transform.eulerAngles = new Vector3(0, 0, -26.57f);
			// The surface is 2 cm thick at y −0.3, over the same x 2 to 20.
			var surface = Box("WaterSurface", new Vector3(11, -0.3f, 0), new Vector3(18, 0.02f, 10));
			surface.isTrigger = true;
			surface.tag = "Water";
			// Layer 4 matches waterLayers = 1 << 4 below.
			surface.gameObject.layer = 4;
			var root = GameObject.Find("Player").transform;
			player = root.GetComponent<Player>();
			water = root.gameObject.AddComponent<WaterInteractions>();
			water.waterLayers = 1 << 4;
			water.waterImpactSound = new AudioClip { name = "splash" };
			// The wake container carries an AudioSource. Both emitters start off, so the tests can
			// see them switched on.
			water.movementContainer = Go("Wake", root, Vector3.zero).transform;
			water.movementContainer.gameObject.AddComponent<AudioSource>();
			wake = Go("WakeParticles", water.movementContainer, Vector3.zero).AddComponent<ParticleEmitter>();
			water.standingContainer = Go("Ripples", root, Vector3.zero).transform;
			ripples = Go("RippleParticles", water.standingContainer, Vector3.zero).AddComponent<ParticleEmitter>();
			wake.emit = ripples.emit = false;
			water.jumpParticle = Engine.BuildPrefab(() => {
				var s = new GameObject("Splash");
				s.AddComponent<AudioSource>();
				Go("Drops", s.transform, Vector3.zero).AddComponent<ParticleEmitter>().emit = false;
				return s;
			});
		});
		Application.LoadLevel("StartMenu");
		Engine.Step();
		Application.LoadLevel("Pool");
		Engine.Step();
	}

	/// <summary>
	/// Holds the key until done is true or 500 frames pass, then fails the test if done is still
	/// false.
	/// </summary>
	void WalkUntil(string key, System.Func<bool> done)
	{
		Input.SetKey(key, true);
		for (int i = 0; i < 500 && !done(); i++) Engine.Step();
		Input.SetKey(key, false);
		Assert.True(done());
	}

	[Fact]
	public void WadesInDivesAndSurfacesDownAndUpTheRamp()
	{
		Level(true);
		Assert.False(water.on);
		// Partway down the ramp, whose slope is 0.5: at x 3.5 it is about 0.75 m below the floor,
		// in the shallow end.
		WalkUntil("d", () => player.transform.position.x > 3.5f);
		Engine.Step(2);
		Assert.True(water.on);
		Assert.True(player.inWater);
		Assert.False(player.underWater);
		Assert.InRange(water.waterDepth, 0.2f, 1.2f);
		Assert.True(wake.emit);
		// The wake sits just above the −0.3 surface, at −0.28.
		Assert.Equal(-0.28f, water.movementContainer.position.y, 2);
		// Past the ramp's foot at x 8 and into the 3 m deep part.
		WalkUntil("d", () => player.transform.position.x > 12);
		Engine.Step(2);
		Assert.True(player.underWater);
		Assert.False(wake.emit);
		Assert.Equal(-0.31f, LevelStatus.underwaterScript.waterLevel, 2);
		Assert.True(LevelStatus.underwaterScript.belowWater);
		WalkUntil("a", () => player.transform.position.x < 4);
		Engine.Step(2);
		Assert.False(player.underWater);
		Assert.True(player.inWater);
		WalkUntil("a", () => player.transform.position.x < 0);
		Engine.Step(2);
		Assert.False(player.inWater);
		Assert.False(water.on);
		Assert.Equal(0, water.waterDepth);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FallingIntoDeepWaterSplashesAtTheSurface()
	{
		Level(false);
		// Without the ramp, the player walks off the floor's edge at x 2 and drops into deep
		// water.
		WalkUntil("d", () => player.transform.position.y < -0.5f);
		Engine.Run(1);
		var splashes = Object.FindObjectsOfType<TimedObjectDestructor>();
		Assert.NotEmpty(splashes);
		foreach (var s in splashes)
		{
			Assert.Equal("Splash(Clone)", s.name);
			// Each splash appears at the surface height −0.28 and has emitted particles.
			Assert.Equal(-0.28f, s.transform.position.y, 2);
			Assert.True(s.GetComponentInChildren<ParticleEmitter>().particleCount > 0);
		}
		Assert.Contains("splash", AudioSource.played);
		// After two more seconds, every splash object has destroyed itself.
		Engine.Run(2);
		Assert.Empty(Object.FindObjectsOfType<TimedObjectDestructor>());
		Assert.Empty(Engine.exceptions);
	}

	// No Water collider here: the quest's ChangeWaterLevel zones behind the start raise the shared
	// level over the player's head, then lower it to waist height, and the player follows it.
	[Fact]
	public void WaterRaisedOverThePlayerWithoutASurfaceStillFloodsIt()
	{
		Level(false);
		Engine.Build(() => {
			// Zones at z −3 and −6 behind the start set the level to 2.5 m and then to 1 m.
			foreach (var (z, level) in new[] { (-3f, 2.5f), (-6f, 1f) })
			{
				var zone = Box("Flood", new Vector3(0, 1, z), new Vector3(4, 2, 1));
				zone.isTrigger = true;
				zone.gameObject.AddComponent<ChangeWaterLevel>().newWaterLevel = level;
			}
		});
		WalkUntil("s", () => player.transform.position.z < -3.5f);
		Engine.Step(2);
		Assert.True(water.on);
		Assert.True(player.underWater);
		WalkUntil("s", () => player.transform.position.z < -6.5f);
		Engine.Run(1);
		Assert.False(player.underWater);
		Assert.True(player.inWater);
		Assert.Equal(1, water.waterDepth, 2);
		Assert.True(ripples.emit);
		Assert.False(wake.emit);
		// The ripples stand just above the 1 m level, at 1.01.
		Assert.Equal(1.01f, water.standingContainer.position.y, 2);
		Assert.Empty(Engine.exceptions);
	}
}
