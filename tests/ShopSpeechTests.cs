/*
 * Tests the shop stand and the player's spoken lines on the LevelKit level. Level starts the level
 * with no frames run, lets a test set up the player inside Engine.Build, steps three frames and
 * turns off health regeneration. WalkTo holds the player at a point for a few frames so triggers
 * register him. Shop prices the gun, its clips and the medkit and adds a stand whose trigger opens
 * the shop. The shop tests buy through the menu's buttons and read money and stock back. The
 * speech tests give PlayerSpeech named clips and read the playing one through Saying.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 22 (shop) and 24 (speech), in the host's first level.
public class ShopSpeechTests : EngineTest
{
	Player player;

	void Level(System.Action<Player> setUp = null)
	{
		player = LevelKit.Play(frames: 0);
		Engine.Build(() => setUp?.Invoke(player));
		Engine.Step(3);
		// Health stays where a test sets it, which the medkit line in EventsSpeakOneLineAtATime
		// depends on.
		player.playerHealth.regenerateHealth = false;
	}

	void WalkTo(Vector3 at, int frames = 3)
	{
		// The position is set again before every step, so the player stays on the spot while
		// triggers register.
		for (int i = 0; i < frames; i++) { player.transform.position = at; Engine.Step(); }
	}

	/// <summary>
	/// The names are what Press and Shown look for on the shop's buttons.
	/// </summary>
	static Texture Tex(string name) => new Texture2D(64, 64) { name = name };

	// A shop stand with a trigger at (4, 0, 0) selling the gun (weapon 1), its clips and medkits (inventory 0).
	void Shop()
	{
		player.ActivateWeapon(1, false, false);
		var gun = player.weapons[1];
		gun.weaponPrice = 300; gun.weaponTexture = Tex("gun");
		gun.ammoPrice = 50; gun.ammoTexture = Tex("clip");
		gun.weaponMaxClips = 30; gun.weapon.clips = 20;
		player.inventory[0].price = 40; player.inventory[0].inventoryTexture = Tex("medkit");
		Engine.Build(() =>
		{
			var stand = new GameObject("Shop");
			stand.transform.position = new Vector3(4, 1, 0);
			var trigger = stand.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.size = new Vector3(2, 2, 2);
			stand.AddComponent<Shop>().goods = new[] { new Goods(PickupType.Weapon, 1, 1, 0, 0, 0, null, null), new Goods(PickupType.Ammo, 1, 5, 0, 0, 0, null, null), new Goods(PickupType.HealthBag, 0, 3, 0, 0, 0, null, null) };
		});
		Engine.Step();
	}

	[Fact]
	public void ShopOpensListsItsGoodsAndSellsForMoney()
	{
		Level();
		Shop();
		// With 500 money, the gun at 300 leaves 200. Two clips at 50 and one medkit at 40 cost
		// 140, leaving 60, and the two clips take the gun from 20 to 22.
		GameStatus.levelScore = 500;
		WalkTo(new Vector3(4, 0, 0));
		Assert.True(LevelStatus.pauseMenu.showShop);
		Assert.Contains("Money: 500", GUI.drawn.Select(r => r.text));
		Press("Buy Goods");
		Assert.True(Shown("gun") && !Shown("clip"));			// the weapon page
		Press("gun");
		Assert.True(Shown("Money left: 200"));
		Press("Buy");
		Assert.True(player.weapons[1].hasWeapon);
		Assert.Equal(200, GameStatus.levelScore);
		Press("Buy Goods");
		Press("Ammo");
		Press("clip"); Press("clip");
		Press("Other");
		Press("medkit");
		Assert.True(Shown("Money left: 60"));
		Press("Buy");
		Assert.Equal(22, player.weapons[1].weapon.clips);
		Assert.Equal(1, player.inventory[0].amount);
		Assert.Equal(60, GameStatus.levelScore);
		Press("Exit");
		Assert.False(LevelStatus.pauseMenu.showShop);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ShopRefusesWhatTheMoneyDoesNotCoverAndWhatThePlayerHas()
	{
		Level();
		Shop();
		// 100 is below the gun's 300, so the sale is refused and the money stays.
		GameStatus.levelScore = 100;
		WalkTo(new Vector3(4, 0, 0));
		Press("Buy Goods");
		Press("gun");
		Assert.True(Shown("Not enough money!"));
		Press("Buy");
		Assert.False(player.weapons[1].hasWeapon);
		Assert.Equal(100, GameStatus.levelScore);
		Press("Cancel");										// back to the start page
		// Owning the gun now makes it refused for another reason, even with 1000 money.
		player.weapons[1].hasWeapon = true;
		GameStatus.levelScore = 1000;
		Press("Buy Goods");
		Engine.Run(1.1f);
		Press("gun");
		Assert.True(Shown("Can't carry more!"));
	}

	static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	// The player's lines, set on its PlayerSpeech as in the inspector.
	static void Lines(Player p)
	{
		var speech = p.GetComponent<PlayerSpeech>();
		speech.atLevelStartSound = new[] { Clip("hello", 1) };
		speech.atLevelStartDelay = 1;
		speech.triggeredSound = new[] { Clip("look", 1), Clip("there", 1) };
		speech.getHealthSound = new[] { Clip("better", 1) };
		speech.noKeySound = new[] { Clip("locked", 1) };
	}

	/// <summary>
	/// null while nothing plays, otherwise the name of the playing clip.
	/// </summary>
	static string Saying(Player p) => p.au.isPlaying ? p.au.clip.name : null;

	[Fact]
	public void PlayerSpeaksAtLevelStartAndOnceOnItsTrigger()
	{
		Level(Lines);
		Assert.Null(Saying(player));
		// The greeting waits its 1 s delay, then plays for its 1 s length.
		Engine.Run(1);
		Assert.Equal("hello", Saying(player));
		Engine.Run(1);
		Assert.Null(Saying(player));
		Engine.Build(() =>
		{
			var zone = new GameObject("SpeechZone");
			zone.transform.position = new Vector3(0, 1, -4);
			var c = zone.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = new Vector3(2, 2, 2);
			var t = zone.AddComponent<PlayerSpeechTrigger>();
			// Index 1 picks "there" from triggeredSound, after a 0.5 s delay.
			t.soundIndex = 1;
			t.delay = 0.5f;
		});
		WalkTo(new Vector3(0, 0, -4));
		Engine.Run(0.5f);
		Assert.Equal("there", Saying(player));
		// Leaving and returning 2 s later gives the trigger a second chance, which it does not
		// take.
		WalkTo(Vector3.zero);
		Engine.Run(2);
		WalkTo(new Vector3(0, 0, -4));
		Engine.Run(1);
		Assert.Null(Saying(player));							// one-time trigger
	}

	[Fact]
	public void HoldingAGunWithNoSightThePlayerStillSpotsAnEnemy()
	{
		Level(p => p.GetComponent<PlayerSpeech>().enemyDetectionSound = new[] { Clip("contact", 1) });
		player.weapons[1].weapon.sightTarget = null;				// a flare gun
		player.ActivateWeapon(1, false, false);
		// Even with no sight target on the gun, the enemy tagged at (−6, 1, 4) is spotted within a
		// second.
		Engine.Run(1);
		Engine.Build(() =>
		{
			var enemy = new GameObject("Enemy");
			enemy.tag = "Enemy";
			enemy.transform.position = new Vector3(-6, 1, 4);
			enemy.AddComponent<BoxCollider>();
		});
		Engine.Run(1);
		Assert.Equal("contact", Saying(player));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EventsSpeakOneLineAtATime()
	{
		Level(Lines);
		Engine.Run(2.2f);										// the greeting is over
		// At 30 hit points the 50-point medkit heals, so its health line plays. The NoKey sent
		// right after is dropped, and a later NoKey is spoken.
		player.playerHealth.hitPoints = 30;
		Engine.Build(() =>
		{
			var medkit = new GameObject("Medkit");
			medkit.transform.position = new Vector3(2, 1, 0);
			medkit.AddComponent<SphereCollider>().isTrigger = true;
			var p = medkit.AddComponent<Pickup>();
			p.amountMin = p.amountMax = 50;
		});
		WalkTo(new Vector3(2, 0, 0));
		player.SendMessage("NoKey");							// as a locked door sends it
		Engine.Run(0.3f);
		Assert.Equal("better", Saying(player));				// the pickup's health line
		Engine.Run(0.8f);
		Assert.Equal("better", Saying(player));				// the door's line was dropped: one was playing
		Engine.Run(0.5f);
		Assert.Null(Saying(player));
		player.SendMessage("NoKey");
		Engine.Run(1.05f);
		Assert.Equal("locked", Saying(player));
	}
}
