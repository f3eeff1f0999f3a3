/*
 * Builds a scripted first-person level in the test engine and drives the player with simulated
 * keys, buttons and mouse axes, then checks position, clip playback, camera pitch, ladder climbing
 * and arm IK against the speeds and sizes set on the components. Each first-person test calls
 * FirstPersonLevel, which registers the start menu and the level, loads them in that order and
 * returns the Player found in the scene. An optional callback adds extra objects inside the
 * level's builder. ThirdPersonTests start the shared LevelKit level instead and check the view
 * switch, forward movement and crouching there.
 */
using System;
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 14 and 15 (first- and third-person play, the view switch) with the CharacterMotor
// and the head and arm followers.
public class PlayerTests : EngineTest
{
	// A first-person level: the start menu's GameStatus, then a floor, a wall 6 m ahead and a player
	// with FPSCamera, FPSAnimation (clips on the arms' Animation), ArmIK and a gun with a left-arm point.
	static Player FirstPersonLevel(Action extras = null)
	{
		Engine.RegisterScene("StartMenu", Scenes.StartMenu);
		Engine.RegisterScene("Level", () => {
			Go("PauseMenu").AddComponent<AudioSource>().gameObject.AddComponent<PauseMenu>();
			Go("Floor", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
			var cross = Go("Crosshair");
			cross.AddComponent<GUITexture>();
			cross.AddComponent<CrosshairAnimator>();
			// Centre z 8 and depth 1 put the wall's near face at z 7.5. Its 10 m width spans x −5
			// to 5, so the slope test puts its ramp at x 30, clear of it.
			Go("Wall", null, new Vector3(0, 1, 8)).AddComponent<BoxCollider>().size = new Vector3(10, 2, 1);
			var root = Go("Player");
			var cc = root.AddComponent<CharacterController>();
			// Height 1.8 with centre 0.9 puts the capsule's bottom at the root's origin, so a
			// grounded player reads y 0, which the tests check within 0.01.
			cc.height = 1.8f; cc.radius = 0.35f; cc.center = new Vector3(0, 0.9f, 0);
			root.AddComponent<CharacterMotor>();
			root.AddComponent<AudioSource>();
			var body = Go("Body", root.transform, new Vector3(0, 1.6f, 0));
			body.tag = "Player";
			var cam = Go("Camera", body.transform);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			var fpsCam = cam.AddComponent<FPSCamera>();
			fpsCam.downSightObject = Go("DownSight", cam.transform).transform;
			var aimTargets = cam.AddComponent<CameraAimTargets>();
			aimTargets.angleFrom = aimTargets.distanceFrom = cam.transform;
			var arms = fpsCam.downSightObject.gameObject.AddComponent<Animation>();
			// Each arm bone is 0.3 m long; the aiming test checks that the forearm still sits that
			// far from the upper arm after IK.
			var upper = Go("UpperArm", fpsCam.downSightObject, new Vector3(-0.3f, -0.2f, 0));
			var fore = Go("Forearm", upper.transform, new Vector3(0, 0, 0.3f));
			var hand = Go("Hand", fore.transform, new Vector3(0, 0, 0.3f));
			var ik = root.AddComponent<ArmIK>();
			ik.arms[0].upperArm = upper.transform; ik.arms[0].forearm = fore.transform; ik.arms[0].hand = hand.transform;
			var weapons = Go("Weapons", fpsCam.downSightObject, new Vector3(0.2f, -0.2f, 0.4f));
			weapons.AddComponent<PlayerWeapons>();
			var handsSlot = Go("HandsSlot", weapons.transform).AddComponent<SwitchWeapons>();
			// The slots' primary indices 0 and 1 match the places of the hands and the gun in
			// player.weapons below.
			handsSlot.primaryIndex = 0; handsSlot.secondaryIndex = -1; handsSlot.primaryWeapon = Go("Hands", handsSlot.transform);
			var gunSlot = Go("GunSlot", weapons.transform).AddComponent<SwitchWeapons>();
			gunSlot.primaryIndex = 1; gunSlot.secondaryIndex = -1; gunSlot.primaryWeapon = Go("Gun", gunSlot.transform);
			gunSlot.primaryWeapon.AddComponent<AudioSource>();
			var gun = gunSlot.primaryWeapon.AddComponent<UniversalGun>();
			gun.bulletsLeft = gun.bulletsPerClip;
			gun.leftArmPos = Go("LeftArmPos", gun.transform, new Vector3(-0.35f, 0, 0.1f)).transform;
			gun.sightTarget = Go("Sight", gun.transform, new Vector3(0, 0.1f, 0)).transform;
			var player = root.AddComponent<Player>();
			// Only the hands entry is marked as owned; the gun entry holds the UniversalGun but
			// leaves hasWeapon at its default.
			player.weapons = new[] { new Weapons { hasWeapon = true, weaponName = "Hands" }, new Weapons { weapon = gun } };
			player.inventory = new Inventory[0];
			root.AddComponent<PlayerSpeech>();
			var fps = root.AddComponent<FPSAnimation>();
			fps.playerObject = body.transform;
			fps.fpsAnims = new FPSAnims[2];
			var jump = new AnimationClip { name = "jump", length = 1 };
			// Both FPSAnims entries point at the same arms Animation, so a check through
			// fpsAnims[1] sees whatever plays on it. The jump clip is one shared instance and the
			// only clip added to the Animation here.
			for (int i = 0; i < 2; i++)
			{
				Func<string, AnimationClip> clip = n => new AnimationClip { name = n, length = 1 };
				fps.fpsAnims[i] = new FPSAnims { animatedMesh = arms, standAnim = clip("stand"), standAimAnim = clip("standAim"), walkAnim = clip("walk"),
					walkAimAnim = clip("walkAim"), runAnim = clip("run"), runAimAnim = clip("runAim"), jumpingAnimation = jump, idleAnimations = new AnimationClip[0] };
			}
			arms.AddClip(jump, "jump");
			Go("LevelStatus").AddComponent<LevelStatus>();
			// Runs last inside the builder, so a test's extra objects join the level along with
			// everything else.
			extras?.Invoke();
		});
		// The menu is loaded and stepped once before the level loads. The level then gets three
		// steps before the Player is looked up, so every test starts on a level that has already
		// run.
		Application.LoadLevel("StartMenu");
		Engine.Step();
		Application.LoadLevel("Level");
		Engine.Step(3);
		return UnityEngine.Object.FindObjectOfType<Player>();
	}

	[Fact]
	public void ForwardInFirstPersonRunsAtTopSpeedWithTheRunClipAndStopsAtAWall()
	{
		var p = FirstPersonLevel();
		Input.SetKey(KeyCode.W, true);
		// Only the second half-second is measured, which leaves out the start from rest: 6 m/s for
		// 0.5 s gives 3 m.
		Engine.Run(0.5f);
		float z = p.transform.position.z;
		Engine.Run(0.5f);
		Assert.InRange(p.transform.position.z - z, 2.9f, 3.1f);	// maxForwardSpeed 6 for 0.5 s
		Assert.True(p.fpsAnim.fpsAnims[1].animatedMesh.IsPlaying("run1"));
		// Two more seconds are enough to reach the wall: 7.5 less the 0.35 radius is 7.15, inside
		// the asserted 7.1 to 7.2.
		Engine.Run(2f);
		Assert.InRange(p.transform.position.z, 7.1f, 7.2f);			// the wall's face at 7.5, less the radius
		Assert.InRange(p.transform.position.y, -0.01f, 0.01f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ShiftWalksAtTheWalkShareWithTheWalkClipAndMouseTurnsThePlayer()
	{
		var p = FirstPersonLevel();
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.LeftShift, true);
		// The first half-second is skipped again; 0.5 × 6 = 3 m/s, so 1.5 m in the measured 0.5 s.
		Engine.Run(0.5f);
		float z = p.transform.position.z;
		Engine.Run(0.5f);
		Assert.InRange(p.transform.position.z - z, 1.4f, 1.6f);	// walkMultiplier 0.5 of 6 m/s
		Assert.True(p.fpsAnim.fpsAnims[1].animatedMesh.IsPlaying("walk1"));
		// W is released first so only the turn acts; the bounds of 30 to 76 degrees equal about 10
		// to 25 frames of 3 degrees each.
		Input.SetKey(KeyCode.W, false);
		Input.SetAxis("Mouse X", 0.1f);	// 3 degrees a frame at sensitivity 30
		Engine.Run(0.5f);
		Assert.InRange(p.transform.eulerAngles.y, 30f, 76f);
	}

	[Fact]
	public void JumpLiftsThePlayerByTheJumpHeightAndHeLands()
	{
		var p = FirstPersonLevel();
		// Jump is held for a single step so only one jump starts. The loop then keeps the highest
		// root y over 60 steps, and the checks after it want him back at y 0, grounded, with the
		// jump clip stopped.
		Input.SetButton("Jump", true);
		Engine.Step();
		Input.SetButton("Jump", false);
		float top = 0;
		for (int i = 0; i < 60; i++) { Engine.Step(); top = Mathf.Max(top, p.transform.position.y); }
		Assert.InRange(top, 0.9f, 1.15f);							// baseHeight 1
		Assert.InRange(p.transform.position.y, -0.01f, 0.01f);
		Assert.True(p.cm.grounded);
		Assert.False(p.fpsAnim.fpsAnims[1].animatedMesh.IsPlaying("jump"));
	}

	[Fact]
	public void CrouchShrinksTheControllerAndSlowsTheRun()
	{
		var p = FirstPersonLevel();
		Input.SetButton("Crouch", true);
		Engine.Step();
		Input.SetButton("Crouch", false);
		// Checked at once after the single press: half the 1.8 set in the level.
		Assert.Equal(0.9f, p.controller.height);
		Input.SetKey(KeyCode.W, true);
		// 0.8 × 6 = 4.8 m/s, so 2.4 m in the measured half-second.
		Engine.Run(0.5f);
		float z = p.transform.position.z;
		Engine.Run(0.5f);
		Assert.InRange(p.transform.position.z - z, 2.3f, 2.5f);	// crouchMultiplier 0.8 of 6 m/s
	}

	[Fact]
	public void UpASlopeTheRunKeepsItsSpeedAlongTheGround()
	{
		// Euler −30 about x tilts the ramp's forward axis to about (0, 0.5, 0.87), so the ramp
		// rises towards +z.
		var slope = Quaternion.Euler(-30, 0, 0);
		var p = FirstPersonLevel(() => {
			var ramp = Go("Ramp", null, new Vector3(30, 0, 0));
			ramp.transform.rotation = slope;
			ramp.AddComponent<BoxCollider>().size = new Vector3(4, 1, 80);
		});
		// slope × (0, 0.5, 2) goes half the ramp's 1 m thickness out along its normal and 2 m
		// along its length, which puts the root on the ramp's top face.
		p.transform.position = new Vector3(30, 0, 0) + slope * new Vector3(0, 0.5f, 2);
		Input.SetKey(KeyCode.W, true);
		Engine.Run(0.5f);
		var at = p.transform.position;
		Engine.Run(0.5f);
		// The straight-line distance includes the climb. A run that kept 6 m/s only across the
		// ground would cover 3 / cos 30 ≈ 3.46 m and fail the 3.1 bound.
		Assert.InRange(Vector3.Distance(at, p.transform.position), 2.9f, 3.1f);	// 6 m/s along the slope, as on the flat
	}

	[Fact]
	public void WithNoHeadBobObjectTheViewKeepsTheLookAndBobsOnTheWalk()
	{
		var p = FirstPersonLevel();								// its FPSCamera has no headBobObject
		Input.SetAxis("Mouse Y", 1);								// 10 degrees up at sensitivity 10
		// One step of Mouse Y, then a second with no input, lets the view settle before the pitch
		// is read.
		Engine.Step();
		Input.SetAxis("Mouse Y", 0);
		Engine.Run(1f);
		// DeltaAngle turns an Euler x such as 350 into −10, so looking up reads as negative.
		Func<float> pitch = () => Mathf.DeltaAngle(0, p.fpsCam.transform.eulerAngles.x);
		Assert.Equal(-10, pitch(), 2);
		Input.SetKey(KeyCode.W, true);
		// lo starts above and hi below any pitch near −10, so the first sample replaces both.
		float lo = 0, hi = -90;
		for (int i = 0; i < 30; i++) { Engine.Step(); lo = Mathf.Min(lo, pitch()); hi = Mathf.Max(hi, pitch()); }
		Assert.InRange(lo, -10.6f, -10.3f);						// headBobRotation.x 0.5 either way
		Assert.InRange(hi, -9.7f, -9.4f);
	}

	[Fact]
	public void OnALadderForwardClimbsWithoutGravity()
	{
		var p = FirstPersonLevel(() => {
			// The 2 × 4 × 2 trigger centred at (0, 2, 1) spans y 0 to 4 and z 0 to 2. The player
			// starts inside it and is still inside at about 3 m up.
			var ladder = Go("Ladder", null, new Vector3(0, 2, 1)).AddComponent<BoxCollider>();
			ladder.isTrigger = true;
			ladder.size = new Vector3(2, 4, 2);
			ladder.tag = "Ladder";
		});
		Input.SetKey(KeyCode.W, true);
		Engine.Run(1f);
		Assert.True(p.cm.ladderClimbing);
		Assert.InRange(p.transform.position.y, 2.7f, 3.01f);		// maxClimbingSpeed 3 from inside the ladder's trigger
		Input.SetKey(KeyCode.W, false);
		// Half a second lets any motion left after the release die down. The height must then hold
		// to three places for a full second.
		Engine.Run(0.5f);
		float y = p.transform.position.y;
		Engine.Run(1f);
		Assert.Equal(y, p.transform.position.y, 3);				// he holds on: no gravity
	}

	[Fact]
	public void AimingPutsTheLeftHandOnTheWeaponsLeftArmPoint()
	{
		var p = FirstPersonLevel();
		// DownSight stays held through the two steps and is never released in this test.
		Input.SetButton("DownSight", true);
		Engine.Step(2);
		var arm = p.GetComponent<ArmIK>().arms[0];
		Assert.Equal(1, arm.adjustment);
		Assert.True(Vector3.Distance(arm.hand.position, p.weapons[1].weapon.leftArmPos.position) < 0.01f);
		Assert.True(Vector3.Distance(arm.forearm.position, arm.upperArm.position) > 0.299f);	// the bones keep their lengths
	}
}

public class ThirdPersonTests : EngineTest
{
	[Fact]
	public void TheCameraButtonSwitchesToTheHeadAndBackBehindThePlayer()
	{
		var p = Play(frames: 3);
		var cam = p.tpsCam.transform;
		var head = p.tpsCam.fstTarget;
		// The Camera button is held for three steps. After that, startThirdPerson is false and the
		// camera hangs under fstTarget, within 5 cm of it.
		Input.SetButton("Camera", true);
		Engine.Step(3);
		Input.SetButton("Camera", false);
		Assert.False(p.tpsCam.startThirdPerson);
		Assert.Same(head, cam.parent);
		Assert.True(Vector3.Distance(cam.position, head.position) < 0.05f);
		// One released step separates the presses, so the second press is a new switch. It puts
		// the camera back under the player, more than 0.5 m behind it in the player's own frame.
		Engine.Step();
		Input.SetButton("Camera", true);
		Engine.Run(1f);
		Assert.True(p.tpsCam.startThirdPerson);
		Assert.Same(p.transform, cam.parent);
		Assert.True(p.transform.InverseTransformPoint(cam.position).z < -0.5f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ForwardMovesTheThirdPersonPlayerAndTheCameraKeepsBehind()
	{
		var p = Play(frames: 3);
		Input.SetKey(KeyCode.W, true);
		Engine.Run(1f);
		Assert.InRange(p.transform.position.z, 4.5f, 6f);
		var local = p.transform.InverseTransformPoint(p.tpsCam.transform.position);
		Assert.InRange(local.z, -3f, -0.5f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CrouchingLowersTheControllerAndLeavesTheBodyOnTheGround()
	{
		var p = Play(frames: 3);
		// After one press of the LevelKit helper, crouch is set, the controller is halved to 0.9
		// and playerTransform stays at local y 0.
		Button("Crouch");
		Engine.Run(0.5f);
		Assert.True(p.tpsAnim.crouch);
		Assert.Equal(0.9f, p.controller.height);
		Assert.Equal(0, p.playerTransform.localPosition.y, 2);
	}
}
