// The scenes the game loads, built as a level designer would place them: the fewest objects that
// let a user go from the main menu through the levels to the score and game-over screens. Art and
// sounds are blank placeholders.
using System;
using UnityEngine;

public static class Scenes
{
	public static readonly string[] levels = { "Level01", "Level02" };

	// Registers every scene the game loads; the start scene first (index 0). onLoad hears each load.
	public static void RegisterAll(Action<string> onLoad = null)
	{
		Register("StartMenu", StartMenu, onLoad);
		for (int i = 0; i < levels.Length; i++)
		{
			int n = i;
			Register(levels[n], () => Level(n), onLoad);
			Register("Quest0" + (n + 1), () => Quest(n), onLoad);
		}
		Register("Score", () => { MainCamera(); Go("Score").AddComponent<Score>(); }, onLoad);
		Register("GameOver", () => { MainCamera(); Go("GameOver").AddComponent<GameOver>(); }, onLoad);
	}

	static void Register(string name, Action build, Action<string> onLoad) => Engine.RegisterScene(name, () => { onLoad?.Invoke(name); build(); });

	// Start scene: GameStatus (kept across loads by its own DontDestroyOnLoad) with its progress bar, the
	// main menu, the fade, and the LevelStatus whose level state the menu saves and reads the done levels through.
	public static void StartMenu()
	{
		MainCamera();
		var gs = Go("GameStatus").AddComponent<GameStatus>();
		gs.levels = new Levels[levels.Length];
		for (int i = 0; i < levels.Length; i++)
			gs.levels[i] = new Levels { level = levels[i], levelDescription = "Level " + (i + 1), levelTask = "Reach the exit",
				quests = new[] { new Quests { level = "Quest0" + (i + 1), questDescription = "Quest " + (i + 1), questTask = "Find the way" } } };
		gs.mainMenu.phoneSkin = Skin();
		gs.mainMenu.tabletSkin = Skin();
		gs.mainMenu.progressBarPrefab = Engine.BuildPrefab(() => { var bar = new GameObject("ProgressBar"); bar.AddComponent<GUITexture>().texture = Tex(); return bar; });
		Go("PauseMenu").AddComponent<PauseMenu>().isMainMenu = true;
		Go("LevelLoadFade").AddComponent<LevelLoadFade>();
		Go("LevelStatus").AddComponent<LevelStatus>();
	}

	// Level n: the player at the origin on a floor, the exit trigger 5 m ahead, and what the level's
	// scripts look up: LevelStatus, PauseMenu, ButtonController, crosshair, sky system with its sounds,
	// water (below the floor), the time scaler, respawn point. The triggers lie on Ignore Raycast (2).
	public static void Level(int n)
	{
		var player = Player();
		Go("LevelStatus").AddComponent<LevelStatus>().levelNameToShow = "Level " + (n + 1);
		Go("PauseMenu").AddComponent<AudioSource>().gameObject.AddComponent<PauseMenu>();
		Go("ButtonController").AddComponent<ButtonController>();
		var cross = Go("Crosshair", null, new Vector3(0.5f, 0.5f, 0));
		cross.AddComponent<GUITexture>().texture = Tex();
		cross.AddComponent<CrosshairAnimator>();
		cross.AddComponent<HideGuiWhenPaused>();
		var info = Go("InfoText", null, new Vector3(0.5f, 0.7f, 0));
		info.AddComponent<GUIText>().material = Mat();
		info.AddComponent<TimedFadeText>();
		info.AddComponent<HideGuiWhenPaused>();
		player.playerGUI.infoTextGUI = info.GetComponent<GUIText>();
		Sky();
		Go("Water").AddComponent<UnderwaterEffects>().waterLevel = -10;
		Go("SlowMo").AddComponent<SlowMo>();
		var floor = Go("Floor", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		var respawn = Go("Respawn").AddComponent<BoxCollider>();
		respawn.isTrigger = true;
		respawn.size = new Vector3(2, 2, 2);
		respawn.center = new Vector3(0, 1, 0);
		respawn.gameObject.AddComponent<Respawn>();
		var exit = Go("LevelCompleted", null, new Vector3(0, 1, 5)).AddComponent<BoxCollider>();
		exit.isTrigger = true;
		exit.size = new Vector3(6, 2, 1);
		exit.gameObject.AddComponent<LevelCompleted>();
		respawn.gameObject.layer = exit.gameObject.layer = 2;
	}

	// A quest's additive scene: its QuestStatus.
	public static void Quest(int n) => Go("Quest").AddComponent<QuestStatus>().questNameToShow = "Quest " + (n + 1);

	// The third-person player (the game's default GameType): controller and motor, TPSAnimation with
	// the clips it cross-fades, LegAnimator, HeadLookController, PlayerSpeech, the "Player" body with its
	// hit capsule, the TPSCamera with its aim targets, and PlayerWeapons, aimed at the camera's fixed
	// target, with the hands (weapon 0) and one UniversalGun (weapon 1).
	public static Player Player()
	{
		var root = Go("Player");
		var cc = root.AddComponent<CharacterController>();
		cc.height = 1.8f;
		cc.radius = 0.35f;
		cc.center = new Vector3(0, 0.9f, 0);
		root.AddComponent<CharacterMotor>();
		root.AddComponent<AudioSource>();
		var anim = root.AddComponent<Animation>();
		foreach (var c in new[] { "normal", "aim", "fire", "crouch" }) anim.AddClip(Clip(c, 1), c);
		var jump = Clip("jump", 1);
		anim.AddClip(jump, "jump");
		root.AddComponent<LegController>();
		root.AddComponent<LegAnimator>();
		root.AddComponent<HeadLookController>();
		var body = Go("Body", root.transform);
		body.tag = "Player";
		var hit = body.AddComponent<CapsuleCollider>();		// a trigger: seen and hit by rays, bumped by nothing
		hit.radius = 0.4f;
		hit.height = 1.9f;
		hit.center = new Vector3(0, 0.9f, 0);
		hit.isTrigger = true;
		var mesh = body.AddComponent<MeshRenderer>();
		var head = Go("Head", body.transform, new Vector3(0, 1.6f, 0.1f));
		var target = Go("CameraTarget", body.transform, new Vector3(0, 1.5f, 0));

		var cam = Go("Camera", root.transform, new Vector3(0.6f, 1.8f, -1.2f));
		cam.tag = "MainCamera";
		var tpsCam = cam.AddComponent<TPSCamera>();
		tpsCam.cameraR = cam.AddComponent<Camera>();
		tpsCam.rotateTransform = cam.transform;
		tpsCam.fstTarget = head.transform;
		tpsCam.thdTarget = target.transform;
		tpsCam.playerMesh = mesh;
		var aimTargets = cam.AddComponent<CameraAimTargets>();
		aimTargets.angleFrom = root.transform;
		aimTargets.distanceFrom = body.transform;
		aimTargets.aimRaycastMask = Physics.DefaultRaycastLayers;	// past the triggers on Ignore Raycast

		var weapons = Go("Weapons", root.transform, new Vector3(0.2f, 1.3f, 0.3f));
		weapons.AddComponent<PlayerWeapons>();
		weapons.AddComponent<AimWeapons>().targetType = Target.CameraFixedTarget;
		var hands = Slot(weapons.transform, "Hands", 0);
		var gunObj = Slot(weapons.transform, "M16A2", 1);
		gunObj.AddComponent<AudioSource>();
		var gun = gunObj.AddComponent<UniversalGun>();
		gun.bulletsLeft = gun.bulletsPerClip;
		gun.sightTarget = Go("Sight", gunObj.transform, new Vector3(0, 0.1f, 0)).transform;

		var player = root.AddComponent<Player>();
		player.weapons = new[] { new Weapons { hasWeapon = true, weaponName = "Hands" }, new Weapons { weapon = gun } };
		player.inventory = new[] { new Inventory { inventoryName = "Medkit", points = 50 } };
		var tps = root.AddComponent<TPSAnimation>();
		tps.tpsAnims = new TPSAnims[player.weapons.Length];
		for (int i = 0; i < tps.tpsAnims.Length; i++)
		{
			var reload = Clip("reload", 1);
			var change = Clip("change", 0.3f);
			tps.tpsAnims[i] = new TPSAnims { normalGroup = "normal", normalAimGroup = "aim", normalFireGroup = "fire", crouchGroup = "crouch",
				reloadAnim = reload, crouchReloadAnim = reload, changeWeaponAnim = change, crouchChangeWeapon = change };
		}
		tps.tpsJumping.jumpingAnimation = jump;
		tps.crouchedPlayerObjectY = 0;		// the Body stands at y 0 and stays there crouched
		root.AddComponent<PlayerSpeech>();
		return player;
	}

	// A child of PlayerWeapons for weapon index i, switched by its SwitchWeapons.
	static GameObject Slot(Transform weapons, string name, int i)
	{
		var slot = Go(name + "Slot", weapons).AddComponent<SwitchWeapons>();
		slot.primaryIndex = i;
		slot.secondaryIndex = -1;
		slot.primaryWeapon = Go(name, slot.transform);
		return slot.primaryWeapon;
	}

	// The sky system with the meshes, lights, billboards and gradient textures it drives, and its sounds.
	static void Sky()
	{
		var sky = Go("Sky").AddComponent<MobileSkySystem>();
		var t = sky.transform;
		sky.clearSkyMesh = Go("ClearSky", t).AddComponent<MeshRenderer>().transform;
		sky.clearSkyMesh.GetComponent<Renderer>().material = Mat();
		sky.cloudsMesh = Go("Clouds", t).AddComponent<MeshRenderer>().transform;
		sky.cloudsMesh.GetComponent<Renderer>().material = Mat();
		sky.sunDirectLight = Go("Sun", t).AddComponent<Light>().transform;
		sky.moonDirectLight = Go("Moon", t).AddComponent<Light>().transform;
		sky.sunBillboard = Go("SunBillboard", t).transform;
		sky.moonBillboard = Go("MoonBillboard", t).transform;
		sky.clouds = new[] { Tex() };
		sky.sunColorGradient = Tex();
		sky.customAmbientLight = Tex();
		sky.customFogColor = Tex();
		sky.customCloudsTint = Tex();
		var sounds = Go("Sounds", t);
		sounds.AddComponent<DayNightSounds>().daySoundsSource = sounds.AddComponent<AudioSource>();
	}

	static void MainCamera()
	{
		var cam = Go("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
	}

	static GameObject Go(string name, Transform parent = null, Vector3 localPosition = default)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };
	static Texture2D Tex() => new Texture2D(1, 1);
	static Material Mat() => new Material(Shader.Find("Diffuse"));
	static GUISkin Skin() => new GUISkin();
}
