/*
 * Tests single mover and timer components. Each test builds one object inside Engine.Build, runs
 * engine time with Engine.Run or Engine.Step, and then checks the transform, rigidbody velocity,
 * active state or destruction. Positions and angles are checked against ranges, which allow for
 * the time being stepped in frames.
 */
using UnityEngine;
using Xunit;
using static LevelKit;

// Jobs 50 and 51: movers and timers, stepped through the engine loop.
public class MoversAndTimersTests : EngineTest
{
	[Fact]
	public void RotateThisSpinsByItsSpeedPerSecond()
	{
		rotateThis r = null;
		Engine.Build(() => { r = new GameObject("spinner").AddComponent<rotateThis>(); r.rotationSpeedX = 0; r.rotationSpeedY = 90; });
		Engine.Run(1f);
		// 90 degrees a second for one second; the 88 to 92 range allows for frame stepping.
		Assert.InRange(r.transform.eulerAngles.y, 88f, 92f);
	}

	[Fact]
	public void MoveThisTranslatesAlongItsOwnAxes()
	{
		moveThis m = null;
		// Make comes from LevelKit through the static import and builds a named object with the
		// component.
		Engine.Build(() => { m = Make<moveThis>("cloud"); m.transform.rotation = Quaternion.Euler(0, 90, 0); m.translationSpeedY = 0; m.translationSpeedZ = 2; });
		Engine.Run(1f);
		// Local forward of a 90 degree yaw is world +x.
		Assert.InRange(m.transform.position.x, 1.95f, 2.05f);
		Assert.InRange(Mathf.Abs(m.transform.position.z), 0f, 0.01f);
	}

	[Fact]
	public void MoveThisAdvancedFallsByGravityAndIsPushedByForce()
	{
		moveThisAdvanced m = null;
		Engine.Build(() => { m = Make<moveThisAdvanced>("spark"); m.translationSpeedY = 0; m.forceX = 2; m.gravity = -4; });
		Engine.Run(1f);
		// Gravity builds a fall speed of 4/s over the second: about 2 units down; force x 2 gives about 1 unit sideways.
		Assert.InRange(m.transform.position.y, -2.1f, -1.9f);
		Assert.InRange(m.transform.position.x, 0.9f, 1.1f);
		// Dampening 0.5 scales the speed by about 0.6 a second, whatever the time run.
		Engine.Build(() => { m = Make<moveThisAdvanced>("smoke"); m.translationSpeedY = 2; m.gravity = 0; m.dampening = 0.5f; });
		Engine.Run(2f);
		// Starting at 2 and scaled by about 0.6 in each of 2 seconds, the speed ends near 2 × 0.36
		// = 0.72, inside 0.6 to 0.9.
		Assert.InRange(m.translationSpeedY, 0.6f, 0.9f);
	}

	[Fact]
	public void ScaleThisTimedGrowsAfterItsDelayHoldsAndShrinksBack()
	{
		scaleThisTimed s = null;
		Engine.Build(() =>
		{
			s = Make<scaleThisTimed>("shockwave");
			s.transform.localScale = new Vector3(1, 2, 1);
			// The target scale is the starting scale times scale on each axis: (1,2,1) × 3 =
			// (3,6,3).
			s.scale = 3; s.delayBeforeBegin = 0.5f; s.scaleUpTime = 1; s.remainScaled = 1; s.scaleDownTime = 1;
		});
		Engine.Run(0.4f);
		Assert.Equal(2f, s.transform.localScale.y);
		// At 1.0 s the growth has run 0.5 s of its 1 s, so y sits half way from 2 to 6, at 4.
		Engine.Run(0.6f);	// half way up
		Assert.InRange(s.transform.localScale.y, 3.9f, 4.1f);
		Engine.Run(1f);	// held
		Assert.Equal(new Vector3(3, 6, 3), s.transform.localScale);
		// At 4 s the whole cycle of 0.5 delay + 1 up + 1 held + 1 down = 3.5 s is over, so the
		// scale is back where it started.
		Engine.Run(2f);	// back down
		Assert.Equal(new Vector3(1, 2, 1), s.transform.localScale);
	}

	[Fact]
	public void ObjectRotatorTurnsOnlyItsEnabledAxesWhileACameraSeesIt()
	{
		ObjectRotator r = null;
		Camera cam = null;
		Engine.Build(() =>
		{
			// The camera at z -10 looks along +z at the fan at the origin; the MeshRenderer gives
			// the fan something to be seen.
			cam = Make<Camera>("Main Camera", new Vector3(0, 0, -10));
			r = Make<ObjectRotator>("fan");
			r.gameObject.AddComponent<MeshRenderer>();
		});
		Engine.Run(1f);
		// With its default settings it turns y by about 45 degrees in a second and leaves x at
		// zero.
		Assert.InRange(r.transform.eulerAngles.y, 44f, 46f);
		Assert.Equal(0f, r.transform.eulerAngles.x, 3);
		Assert.True(r.enabled);
		cam.transform.rotation = Quaternion.Euler(0, 180, 0);	// looks away: the fan is out of view
		// Two frames let the change in visibility reach the rotator, which disables itself while
		// out of view, so its angle stops changing.
		Engine.Step(2);
		Assert.False(r.enabled);
		var y = r.transform.eulerAngles.y;
		Engine.Run(0.5f);
		Assert.Equal(y, r.transform.eulerAngles.y);
		cam.transform.rotation = Quaternion.identity;
		Engine.Step(2);
		Assert.True(r.enabled);
	}

	[Fact]
	public void AddForceOnStartSetsLocalForwardVelocityAfterItsDelay()
	{
		AddForceOnStart a = null;
		Engine.Build(() =>
		{
			a = Make<AddForceOnStart>("shell");
			var rb = a.gameObject.AddComponent<Rigidbody>();
			rb.useGravity = false;
			a.transform.rotation = Quaternion.Euler(0, -90, 0);
			a.fromStartDelay = 0.5f; a.velocity = 3;
		});
		Engine.Run(0.3f);
		// Before the 0.5 s delay the body is still at rest.
		Assert.Equal(Vector3.zero, a.GetComponent<Rigidbody>().velocity);
		Engine.Run(0.3f);
		// Local forward of a -90 degree yaw is world -x, so velocity 3 shows as x velocity -3, and
		// the body has already moved that way.
		Assert.InRange(a.GetComponent<Rigidbody>().velocity.x, -3.01f, -2.99f);
		Assert.True(a.transform.position.x < -0.05f);
	}

	[Fact]
	public void ActivateWithDelaySwitchesItsTargetOnAfterTheDelay()
	{
		GameObject target = null;
		Engine.Build(() =>
		{
			target = new GameObject("door");
			target.SetActive(false);
			var a = Make<activateWithDelay>("timer");
			a.activateThis = target; a.delay = 1;
		});
		// 0.9 s is just short of the 1 s delay; 1.1 s is just past it.
		Engine.Run(0.9f);
		Assert.False(target.activeSelf);
		Engine.Run(0.2f);
		Assert.True(target.activeSelf);
	}

	[Fact]
	public void DestroyThisTimedRemovesItsObjectAfterDestroyTime()
	{
		GameObject go = null;
		Engine.Build(() => { go = Make<destroyThisTimed>("smoke").gameObject; go.GetComponent<destroyThisTimed>().destroyTime = 1; });
		Engine.Run(0.9f);
		// A destroyed GameObject converts to false, so this checks that the object still exists.
		Assert.True(go);
		Engine.Run(0.2f);
		Assert.False(go);
	}

	[Fact]
	public void TimedObjectDestructorSpawnsItsEffectOnTheGroundAndDetachesChildren()
	{
		GameObject body = null, child = null, effect = Engine.BuildPrefab(() => new GameObject("Decal"));
		Engine.Build(() =>
		{
			// A 10 by 1 by 10 floor centred at y -0.5 has its top face at y 0, where the decal
			// should land below the corpse at x 1.
			var floor = Make<BoxCollider>("Floor", new Vector3(0, -0.5f, 0));
			floor.size = new Vector3(10, 1, 10);
			var d = Make<TimedObjectDestructor>("Corpse", new Vector3(1, 2, 0));
			d.timeOut = 1; d.effect = effect; d.effectOrigin = d.transform; d.detachChildren = true;
			child = new GameObject("Gun");
			child.transform.parent = d.transform;
			body = d.gameObject;
		});
		Engine.Run(1.1f);
		Assert.False(body);
		// The child outlives the destroyed body because detachChildren unparented it first.
		Assert.True(child);
		Assert.Null(child.transform.parent);
		var decal = GameObject.Find("Decal(Clone)");
		Assert.NotNull(decal);
		Assert.InRange(decal.transform.position.y, -0.01f, 0.01f);
		Assert.Equal(1f, decal.transform.position.x, 3);
	}

	[Fact]
	public void TimedObjectDestructorSinksItsObjectBeforeRemovingIt()
	{
		TimedObjectDestructor d = null;
		Engine.Build(() =>
		{
			d = Make<TimedObjectDestructor>("Corpse", new Vector3(0, 1, 0));
			d.gameObject.AddComponent<Rigidbody>().useGravity = false;
			// Removal comes after the 0.5 s timeout plus the sink: 1 unit at 1 unit per second is
			// about 1 s more.
			d.timeOut = 0.5f; d.moveEffect = true; d.moveDist = 1; d.moveSpeed = 1;
		});
		Engine.Run(1f);
		Assert.True(d);
		Assert.True(d.GetComponent<Rigidbody>().isKinematic);
		// At 1 s the body has sunk for about 0.5 s, from y 1 to about 0.5, and has been made
		// kinematic.
		Assert.InRange(d.transform.position.y, 0.4f, 0.6f);
		Engine.Run(0.6f);
		// By 1.6 s the sink has ended and the object is gone.
		Assert.False(d);
	}
}
