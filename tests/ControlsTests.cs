/*
 * Builds the host's first level with touch controls added and checks that simulated touches move,
 * jump, aim and fire the player. It also checks that GUIButton sends its message and hides while
 * paused, that GUIScaling doubles HUD sizes on a 2048-wide screen, that the texture helpers pick
 * and fit textures, and that info text fades. Touches are fed per frame through Input.SetTouches:
 * Hold sends Began and then Stationary on each step, and Release sends Ended and then clears all
 * touches. Control centres come from each GUITexture's screen rectangle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 23: on-screen controls. Touch sticks and buttons drive the player through the level's
// ButtonController; GUIButton sends its message; GUIScaling scales the controls; the texture
// helpers show, fit and fade what they hold.
public class ControlsTests : EngineTest
{
	Player player;
	Joystick stick, jump, fire;

	// A touch control as a level designer places it: a GUITexture at a viewport point, sized by its inset.
	static Joystick Control(string name, JoystickType type, Vector2 at, float size, string message = "")
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(at.x, at.y, 0);
		// With zero scale, the pixelInset alone sets the on-screen size, centred on the viewport
		// point.
		go.transform.localScale = Vector3.zero;
		var gui = go.AddComponent<GUITexture>();
		gui.texture = new Texture2D(1, 1);
		gui.pixelInset = new Rect(-size / 2, -size / 2, size, size);
		var j = go.AddComponent<Joystick>();
		j.joystickType = type;
		j.message = message;
		return j;
	}

	// The host's first level with a movement stick, a jump button and a fire button joined to the
	// player's movement and the ButtonController; the gun (weapon 1) in hand.
	void Level()
	{
		// Zero frames, so the controls are wired in before the level runs; five steps follow.
		player = LevelKit.Play(frames: 0);
		Engine.Build(() =>
		{
			player.currentWeapon = 1;
			stick = Control("MoveStick", JoystickType.Joystick, new Vector2(0.15f, 0.2f), 128);
			jump = Control("JumpButton", JoystickType.Button, new Vector2(0.9f, 0.2f), 64, "Jump");
			fire = Control("FireButton", JoystickType.Button, new Vector2(0.9f, 0.4f), 64, "ReadyToFire");
			player.tpsAnim.tpsMovement.movementJoystick = stick;
			// The fire button serves both the movement's fireJoystick and the ButtonController.
			player.tpsAnim.tpsMovement.fireJoystick = fire;
			var bc = Object.FindObjectOfType<ButtonController>();
			bc.jumpButton = jump;
			bc.fireButton = fire;
			var cross = GameObject.Find("Crosshair").GetComponent<GUITexture>();
			// The crosshair starts transparent and has a fader, so its alpha shows whether aiming
			// faded it in.
			cross.color = new Color(1, 1, 1, 0);
			cross.gameObject.AddComponent<FadeGUITexture>();
			player.playerGUI.crosshairGUI = cross;
		});
		Engine.Step(5);
	}

	static Vector2 Centre(Joystick j) => j.gui.GetScreenRect().center;

	static void Touch(Vector2 at, TouchPhase phase, int finger = 0) => Input.SetTouches(new Touch(finger, at, phase));

	static void Tap(Joystick j)
	{
		Touch(Centre(j), TouchPhase.Began); Engine.Step();
		Touch(Centre(j), TouchPhase.Ended); Engine.Step();
		Input.SetTouches(); Engine.Step();
	}

	static void Hold(Vector2 at, float seconds)
	{
		Touch(at, TouchPhase.Began); Engine.Step();
		// The loop adds 0.02 per frame, so it runs about seconds / 0.02 Stationary frames.
		for (float t = 0.02f; t < seconds; t += 0.02f) { Touch(at, TouchPhase.Stationary); Engine.Step(); }
	}

	static void Release(Vector2 at) { Touch(at, TouchPhase.Ended); Engine.Step(); Input.SetTouches(); Engine.Step(); }

	[Fact]
	public void TouchStickMovesThePlayerAndButtonsJumpAimAndFireThroughTheButtonController()
	{
		Level();
		var start = player.transform.position;
		// 60 pixels below the centre of a 128 pixel stick reads as about −0.9 on y.
		Hold(Centre(stick) + new Vector2(0, -60), 1);
		Assert.InRange(stick.position.y, -0.95f, -0.9f);
		Assert.True(start.z - player.transform.position.z > 2);		// pulled down: back, away from the level's exit
		Release(Centre(stick));
		Assert.Equal(Vector2.zero, stick.position);
		Engine.Step(20);
		var stop = player.transform.position;
		Engine.Step(20);
		Assert.True((player.transform.position - stop).magnitude < 0.01f);	// let go: it stops

		float top = 0;
		Tap(jump);
		for (int i = 0; i < 50; i++) { Engine.Step(); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top > 0.5f);

		var gun = player.weapons[1].weapon;
		int bullets = gun.bulletsLeft;
		Tap(fire);											// the first press raises the gun
		Engine.Run(1);
		Assert.True(player.tpsAnim.aim);
		Assert.Equal(bullets, gun.bulletsLeft);
		Assert.True(GameObject.Find("Crosshair").GetComponent<GUITexture>().color.a > 0.4f);	// faded in while aimed
		Hold(Centre(fire), 0.3f);							// one tap held: ready, not yet firing
		Release(Centre(fire));
		Assert.Equal(bullets, gun.bulletsLeft);
		Engine.Run(0.5f);
		Tap(fire);
		Hold(Centre(fire), 0.6f);							// a double tap held fires
		Assert.True(gun.bulletsLeft < bullets);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void JumpStickJumpsOnADoubleTapHeld()
	{
		Level();
		Joystick stickJump = null;
		Engine.Build(() => stickJump = Control("JumpStick", JoystickType.Joystick, new Vector2(0.7f, 0.2f), 100));
		player.tpsAnim.tpsMovement.jumpJoystick = stickJump;
		Engine.Step();
		float top = 0;
		Hold(Centre(stickJump), 0.6f);							// one tap held: no jump
		for (int i = 0; i < 30; i++) { Engine.Step(); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top < 0.05f);
		Release(Centre(stickJump));
		Engine.Run(1);
		Tap(stickJump);
		Hold(Centre(stickJump), 0.1f);
		for (int i = 0; i < 40; i++) { Engine.Step(); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top > 0.5f);
	}

	[Fact]
	public void GUIButtonSendsItsMessageToItsTargetAndShowsOnlyAsSetForPause()
	{
		Level();
		var menu = Object.FindObjectOfType<PauseMenu>();
		GUIButton button = null;
		Engine.Build(() => { button = new GameObject("MenuButton").AddComponent<GUIButton>(); button.text = "Menu"; button.target = menu.gameObject; });
		Engine.Step(2);
		Assert.Contains(GUI.drawn, r => r.kind == "Button" && r.text == "Menu");
		GUI.Press("Menu");
		Engine.Step();
		Assert.True(menu.ingameMenu);
		// A time scale of 0 counts as paused here; the button vanishes until showWhenPaused is
		// set.
		Time.timeScale = 0;
		Engine.Step(2);
		Assert.DoesNotContain(GUI.drawn, r => r.text == "Menu");
		button.showWhenPaused = true;
		Engine.Step();
		Assert.Contains(GUI.drawn, r => r.text == "Menu");
	}

	[Fact]
	public void GUIScalingScalesTextsTexturesAndSticksByTheScreenWidth()
	{
		Screen.width = 2048;									// guiMult: this width over the menu's 1024
		Scenes.RegisterAll();
		Application.LoadLevel("StartMenu");
		GUIText text = null;
		GUITexture tex = null;
		Joystick j = null;
		Engine.Build(() =>
		{
			var hud = new GameObject("HUD");
			text = new GameObject("Ammo").AddComponent<GUIText>();
			text.transform.parent = hud.transform;
			text.pixelOffset = new Vector2(10, -20);
			tex = new GameObject("Health").AddComponent<GUITexture>();
			tex.transform.parent = hud.transform;
			tex.pixelInset = new Rect(5, 5, 64, 32);
			j = Control("Stick", JoystickType.Joystick, new Vector2(0.2f, 0.2f), 50);
			j.transform.parent = hud.transform;
			hud.AddComponent<GUIScaling>();
		});
		Engine.Step();
		var gs = Object.FindObjectOfType<GameStatus>();
		Assert.Equal(2, GameStatus.guiMult);
		Assert.Equal(new Vector2(20, -40), text.pixelOffset);
		Assert.Equal(gs.mainMenu.defaultFontSize * 2, text.fontSize);
		Assert.Equal(new Rect(10, 10, 128, 64), tex.pixelInset);
		// 40 px to the right is outside the original 25 px half-size but inside the doubled 50.
		Hold(Centre(j) + new Vector2(40, 0), 0.1f);			// inside the doubled stick only
		Assert.True(j.IsFingerDown());
	}

	[Fact]
	public void TextureHelpersPickFitAndFade()
	{
		GUITexture picked = null, full = null, wide = null;
		Texture a = new Texture2D(1, 1), b = new Texture2D(1, 1);
		Engine.Build(() =>
		{
			picked = new GameObject("Back").AddComponent<GUITexture>();
			picked.gameObject.AddComponent<GUITextureSelector>().imageSelect = new[] { new ImageSelect { aspectRatio = 1.3f, image = a }, new ImageSelect { aspectRatio = 1.7f, image = b } };
			full = new GameObject("Splash").AddComponent<GUITexture>();
			full.texture = new Texture2D(512, 512);
			full.gameObject.AddComponent<FullscreenGUITexture>();
			wide = new GameObject("Cover").AddComponent<GUITexture>();
			wide.texture = new Texture2D(512, 512);
			wide.gameObject.AddComponent<FullscreenGUITexture>().inscribed = false;
		});
		Engine.Step(2);
		Assert.Same(a, picked.texture);						// 4:3 screen
		// On the 1024 × 768 screen, a square fitted inside is 768 across, offset by half its size
		// to centre it.
		Assert.Equal(new Rect(-384, -384, 768, 768), full.pixelInset);	// fits inside, centred
		Assert.Equal(1024, wide.pixelInset.width);			// covers the screen
		Screen.width = 1920; Screen.height = 1080;
		// The selector is run again after the screen change; 1920 / 1080 ≈ 1.78 picks the 1.7
		// entry.
		picked.GetComponent<GUITextureSelector>().SelectTexture();
		Assert.Same(b, picked.texture);
	}

	[Fact]
	public void InfoTextShowsThenFadesAndClears()
	{
		Level();
		var info = player.playerGUI.infoTextGUI;
		var fade = info.GetComponent<TimedFadeText>();
		player.InfoText("Armor found");
		// Just before liveTime ends, the text is fully opaque. Halfway through the fade its alpha
		// lies in between, and once the fade is over the text is cleared and alpha reset to 1.
		Engine.Run(fade.liveTime - 0.1f);
		Assert.Equal("Armor found", info.text);
		Assert.Equal(1, info.material.color.a);
		Engine.Run(fade.fadeTime * 0.5f + 0.1f);
		Assert.InRange(info.material.color.a, 0.1f, 0.9f);
		Engine.Run(fade.fadeTime * 0.5f + 0.1f);
		Assert.Equal("", info.text);
		Assert.Equal(1, info.material.color.a);
	}
}
