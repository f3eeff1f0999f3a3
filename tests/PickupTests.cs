/*
 * Tests pickups inside a real level. Level uses LevelKit.Play to reach the first level with a
 * player, and PickupObject builds a trigger sphere carrying a Pickup of fixed amount. WalkTo pins
 * the player at one spot for some frames so that its collider stays in the trigger. Objects are
 * made inside Engine.Build or as prefabs and stepped before the player moves. The tests then read
 * hit points, inventory, clips, the level score, the drawn GUIText message, and whether pickup
 * objects still exist.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 21: pickups give their goods once, respawn, drop from Droppables, and stay taken (SaveLoadState).
public class PickupTests : EngineTest
{
	/// <summary>
	/// Set by Level, which each test calls first.
	/// </summary>
	Player player;

	// The host's start scene, then its first level: the player stands at the origin on a floor.
	void Level(bool arcade = false)
	{
		// The |= keeps arcade mode if the start scene already set it, and only turns it on when
		// asked.
		player = LevelKit.Play(null, 5, gs => gs.arcadeMode |= arcade);
		// With regeneration off, hit points change only through pickups, so exact values can be
		// asserted.
		player.playerHealth.regenerateHealth = false;
	}

	static GameObject PickupObject(string name, PickupType type, int amount, Vector3 at)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		var trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 0.5f;
		var p = go.AddComponent<Pickup>();
		p.pickupType = type;
		// Equal minimum and maximum give a fixed amount; deleteAfterUse is on so that tests can
		// check the object is gone.
		p.amountMin = p.amountMax = amount;
		p.deleteAfterUse = true;
		return go;
	}

	void WalkTo(Vector3 at, int frames = 3)
	{
		// Setting the position on every frame holds the player there, so the contact with the
		// trigger lasts the whole span.
		for (int i = 0; i < frames; i++) { player.transform.position = at; Engine.Step(); }
	}

	/// <summary>
	/// The first non-empty GUIText drawn, the pickup message such as Health + 30, or null when
	/// there is none.
	/// </summary>
	static string Info() => GUI.drawn.Where(r => r.kind == "GUIText").Select(r => r.text).FirstOrDefault(t => t != "");

	[Fact]
	public void HealthPickupHealsOnceAndIsGone()
	{
		Level();
		GameObject medkit = null;
		Engine.Build(() => medkit = PickupObject("Medkit", PickupType.Health, 30, new Vector3(0, 1, 3)));
		player.playerHealth.hitPoints = 40;
		Engine.Step(2);
		// The medkit at z 3 is beyond the reach of the trigger while the player stands at the
		// origin.
		Assert.Equal(40, player.playerHealth.hitPoints);	// out of reach
		WalkTo(new Vector3(0, 0, 3), 10);
		// 40 + 30 = 70.
		Assert.Equal(70, player.playerHealth.hitPoints);
		Assert.True(medkit == null);
		Assert.Equal("Health + 30", Info());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PickupLeftInPlaceGivesOnlyOnceAndFullHealthRefusesIt()
	{
		Level();
		GameObject food = null, medkit = null;
		Engine.Build(() =>
		{
			food = PickupObject("Apple", PickupType.Item, 2, new Vector3(3, 1, 0));
			food.GetComponent<Pickup>().deleteAfterUse = false;
			medkit = PickupObject("Medkit", PickupType.Health, 30, new Vector3(-3, 1, 0));
		});
		Engine.Step(2);
		WalkTo(new Vector3(3, 0, 0), 10);
		Assert.Equal(2, player.inventory[0].amount);	// stayed inside, given once
		Assert.True(food != null);
		WalkTo(new Vector3(-3, 0, 0), 5);
		Assert.True(medkit != null);					// full health: left for later
		player.playerHealth.hitPoints = 90;
		WalkTo(new Vector3(-3, 0, 0), 5);
		Assert.Equal(100, player.playerHealth.hitPoints);	// clamped at the maximum
		Assert.True(medkit == null);
	}

	[Fact]
	public void MoneyPickupWithoutScoreGivesItsAmountAsMoney()
	{
		Level();
		Engine.Build(() => PickupObject("Coins", PickupType.Score, 25, new Vector3(0, 1, 3)));
		Engine.Step(2);
		int before = GameStatus.levelScore;
		WalkTo(new Vector3(0, 0, 3));
		// The Score pickup adds its 25 to the level score, and its message calls it Money.
		Assert.Equal(before + 25, GameStatus.levelScore);
		Assert.Equal("Money + 25", Info());
	}

	[Fact]
	public void WeaponPickupGivesAMissingWeaponAndAmmoIsCappedAtMaxClips()
	{
		Level();
		GameObject gunPickup = null, ammo = null;
		Engine.Build(() =>
		{
			gunPickup = PickupObject("M16", PickupType.Weapon, 2, new Vector3(0, 1, 3));
			gunPickup.GetComponent<Pickup>().index = 1;
			ammo = PickupObject("Clips", PickupType.Ammo, 50, new Vector3(3, 1, 0));
			ammo.GetComponent<Pickup>().index = 1;
		});
		Engine.Step(2);
		player.ActivateWeapon(1, false, false);	// the gun is not owned yet
		// Clips start at 20 with a cap of 30: the gun pickup adds its 2 to reach 22, and the ammo
		// pickup's 50 would make 72 but is held at 30.
		player.weapons[1].weaponMaxClips = 30;
		player.weapons[1].weapon.clips = 20;
		WalkTo(new Vector3(0, 0, 3));
		Assert.True(player.weapons[1].hasWeapon);
		Assert.Equal(22, player.weapons[1].weapon.clips);
		Assert.True(gunPickup == null);
		WalkTo(new Vector3(3, 0, 0));
		Assert.Equal(player.weapons[1].weaponMaxClips, player.weapons[1].weapon.clips);
		Assert.True(ammo == null);
	}

	[Fact]
	public void PickupRespawnBringsTheItemBackAfterItsDelay()
	{
		Level();
		var prefab = Engine.BuildPrefab(() => PickupObject("Medkit", PickupType.Health, 10, Vector3.zero));
		Engine.Build(() =>
		{
			var point = new GameObject("Point");
			point.transform.position = new Vector3(0, 1, 4);
			var r = new GameObject("Respawner").AddComponent<PickupRespawn>();
			r.enemyPrefab = new[] { prefab };
			r.respawnPoint = point;
			// Respawn delay 5, checked every 0.5 s: the item taken near 1 s is still absent 3 s
			// later and back after 6.
			r.respawnDelay = 5;
			r.updateInterval = 0.5f;
		});
		Engine.Run(1);
		Assert.Single(Object.FindObjectsOfType<Pickup>());	// spawned at once, the player being near
		player.playerHealth.hitPoints = 50;
		WalkTo(new Vector3(0, 0, 4));
		// One frame back at the origin, away from the spawn point, before the pickups are counted.
		WalkTo(Vector3.zero, 1);
		// 50 + 10 = 60.
		Assert.Equal(60, player.playerHealth.hitPoints);
		Assert.Empty(Object.FindObjectsOfType<Pickup>());
		Engine.Run(3);
		Assert.Empty(Object.FindObjectsOfType<Pickup>());	// not before the delay
		Engine.Run(3);
		Assert.Single(Object.FindObjectsOfType<Pickup>());
	}

	// A mover prefab with a health pickup on it, as a Droppable's dropPrefab.
	static DroppableMover Loot() => Engine.BuildPrefab(() => PickupObject("Loot", PickupType.Health, 20, Vector3.zero)).AddComponent<DroppableMover>();

	[Fact]
	public void DetonatedDroppableDropsFromTheCacheAndTheItemIsTakenOnlyOnceItRests()
	{
		Level();
		var loot = Loot();
		Engine.Build(() =>
		{
			// A cache of size 1 holds a single mover, so the second detonation must hand out that
			// same object again.
			new GameObject("Spawner").AddComponent<Spawner>().caches = new[] { new ObjectCache { prefab = loot.gameObject, cacheSize = 1 } };
			var barrel = new GameObject("Barrel").AddComponent<Droppable>();
			barrel.transform.position = new Vector3(0, 0, 6);
			barrel.isRagdoll = false;
			// Not a ragdoll and no delay: the drop happens on Detonate.
			barrel.delay = 0;
			barrel.dropPrefab = new[] { loot };
		});
		Engine.Step(2);
		Assert.Empty(Object.FindObjectsOfType<DroppableMover>());	// cached ones wait inactive
		player.playerHealth.hitPoints = 50;
		GameObject.Find("Barrel").SendMessage("Detonate", new DamageInfo(100, Vector3.zero, DamageType.Explosion, true));
		Engine.Step();
		var item = Object.FindObjectOfType<DroppableMover>();
		Assert.True(Spawner.spawner.activeCachedObjects.ContainsKey(item.gameObject));
		Assert.True(item.busy);
		float top = 0;
		// Up to 500 frames while the mover is busy, tracking its highest point; the player follows
		// just below it, yet hit points stay 50 while the item is in flight.
		for (int i = 0; i < 500 && item.busy; i++)
		{
			top = Mathf.Max(top, item.transform.position.y);
			WalkTo(item.transform.position - new Vector3(0, 0.9f, 0), 1);	// the player runs into it in mid-air
		}
		Assert.False(item.busy);
		Assert.True(top > 1.5f);
		Assert.Equal(0, item.transform.position.y, 3);	// on the floor
		Assert.Equal(50, player.playerHealth.hitPoints);
		WalkTo(item.transform.position);
		Assert.Equal(70, player.playerHealth.hitPoints);
		Assert.False(item.gameObject.activeSelf);		// handed back to the cache
		GameObject.Find("Barrel").SendMessage("Detonate", new DamageInfo(100, Vector3.zero, DamageType.Explosion, true));
		Engine.Step();
		Assert.Same(item, Object.FindObjectOfType<DroppableMover>());	// the same one handed out again
		// Waits for the second drop to land before walking onto it: 70 + 20 = 90.
		for (int i = 0; i < 500 && item.busy; i++) Engine.Step();
		WalkTo(item.transform.position);
		Assert.Equal(90, player.playerHealth.hitPoints);
	}

	[Fact]
	public void RagdollDropsWhenEnabledWithoutACacheAndNothingWhenUnlucky()
	{
		Level();
		var loot = Loot();
		Droppable body = null;
		Engine.Build(() =>
		{
			body = new GameObject("Ragdoll").AddComponent<Droppable>();
			body.transform.position = new Vector3(0, 0, 6);
			body.dropPrefab = new[] { loot };
			body.delay = 1;
			// Probability 0: the first activation drops nothing, even after its 1 s delay.
			body.probability = 0;
		});
		Engine.Run(2);
		Assert.Null(Object.FindObjectOfType<DroppableMover>());
		// Deactivating and reactivating, with probability now 1, starts a fresh drop that waits
		// its 1 s delay again.
		body.gameObject.SetActive(false);
		body.probability = 1;
		body.gameObject.SetActive(true);
		Engine.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<DroppableMover>());	// waits its delay
		Engine.Run(1);
		Assert.NotNull(Object.FindObjectOfType<DroppableMover>());
	}

	[Fact]
	public void TakenPickupStaysTakenInTheNextLevelThroughSaveLoadState()
	{
		Level(arcade: true);
		GameObject medkit = null, saved = null;
		Engine.Build(() =>
		{
			// The medkit is tracked by a SaveLoadState component and the bandage by
			// Pickup.saveState, so both routes are tested.
			medkit = PickupObject("Medkit", PickupType.Health, 30, new Vector3(2, 1, 0)); medkit.AddComponent<SaveLoadState>();
			saved = PickupObject("Bandage", PickupType.Health, 10, new Vector3(-2, 1, 0)); saved.GetComponent<Pickup>().saveState = true;
		});
		Engine.Step(3);
		player.playerHealth.hitPoints = 50;
		WalkTo(new Vector3(2, 0, 0));
		WalkTo(new Vector3(-2, 0, 0));
		Assert.True(medkit == null && saved == null);
		WalkTo(new Vector3(0, 0, 5), 10);	// into the level's exit: the score screen, then a key for the next level
		Engine.Run(5);
		Assert.Equal("Score", Application.loadedLevelName);
		// Space is held for one frame and then released, so the score screen gets a single press.
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Input.SetKey(KeyCode.Space, false);
		Engine.Run(3);
		Assert.Equal("Level02", Application.loadedLevelName);
		GameObject again = null, other = null, savedAgain = null;
		// The same names and positions as in Level01 are built again: only the two taken before
		// are removed, while Medkit2, never taken, stays.
		Engine.Build(() =>
		{
			savedAgain = PickupObject("Bandage", PickupType.Health, 10, new Vector3(-2, 1, 0)); savedAgain.GetComponent<Pickup>().saveState = true;
			again = PickupObject("Medkit", PickupType.Health, 30, new Vector3(2, 1, 0)); again.AddComponent<SaveLoadState>();
			other = PickupObject("Medkit2", PickupType.Health, 30, new Vector3(0, 1, 2)); other.AddComponent<SaveLoadState>();
		});
		Engine.Step(3);
		Assert.True(again == null && savedAgain == null);
		Assert.True(other != null);
	}
}
