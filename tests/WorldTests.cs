/*
 * Tests that build small scenes with a test engine, advance them by simulated seconds (Engine.Run)
 * or frames (Engine.Step), and check sky, lights, fog, distance culling, randomizers, collision
 * helpers, cameras, frame counters, the placing tool and particle scaling. WorldTest sets three
 * global feature flags and offers scene helpers: Level loads the playable level with extra
 * objects, while Engine.Build makes a bare scene. Values set inside a build or level callback are
 * handed out through captured locals, which the test then reads. The frame counter tests expect
 * 50.00 FPS, so each step appears to advance 0.02 s, and the timings below are worked out from
 * that.
 */
using System;
using UnityEngine;
using Xunit;
using static LevelKit;

// Shared by the world tests: lights, water effects and projectors on, and a level scene at hand.
public abstract class WorldTest : EngineTest
{
	/// <summary>
	/// xUnit makes a new test class instance for each test, so each test starts with all three
	/// flags on, whatever an earlier test changed.
	/// </summary>
	protected WorldTest() { GameStatus.enableLights = GameStatus.enableWaterEffects = GameStatus.projectorsAllowed = true; }

	// The StartMenu, then the first level of host/Scenes.cs with extras placed in it.
	protected static void Level(Action extras) => LevelKit.Play(extras);

	/// <summary>
	/// Only the name and length are set; the sound tests identify played clips by name through
	/// AudioSource.played.
	/// </summary>
	protected static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	// A box with a collider, and a Rigidbody when it is a loose body.
	protected static GameObject Box(string name, Vector3 at, Vector3 size, bool body = false)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		// The collider gets the size and the transform keeps scale one, so a box's extent is its
		// position plus or minus half the size.
		go.AddComponent<BoxCollider>().size = size;
		if (body) go.AddComponent<Rigidbody>();
		return go;
	}
}

// Jobs 44, 46-49 and 52-57: sky, lights and fog, detail by distance, look-at, footprints and blood,
// randomizers, collision helpers, other cameras, frame counters, the placing tool, particle scale.
public class WorldTests : WorldTest
{
	/// <summary>
	/// The two texels sit at u 0.25 and 0.75 with clamped edges, so a linear read at u 0.6 gives
	/// (0.6 - 0.25) / 0.5 = 0.7 of the way from one colour to the other, the ambient value the day
	/// test expects.
	/// </summary>
	static Texture2D Gradient(Color from, Color to)
	{
		var t = new Texture2D(2, 1) { wrapMode = TextureWrapMode.Clamp };
		t.SetPixel(0, 0, from); t.SetPixel(1, 0, to);
		return t;
	}

	// ---- 44 day and night ----

	[Fact]
	public void MobileSkySystemRunsTheDaySettingAmbientSunAndNightLamps()
	{
		Level(() => { });
		var sky = LevelStatus.skySystem;
		var lamps = new GameObject("Lamps");
		lamps.SetActive(false);
		sky.nightLightsRoot = lamps;
		sky.customAmbientLight = Gradient(Color.black, Color.white);
		// The timings below expect time to rise by 0.1 per second, so one whole day takes 10 s.
		sky.dayInterval = 10;
		// 0.5 plus 1 s of a 10 s day gives 0.6, hence the range 0.59 to 0.61 just after.
		sky.SetTime(0.5f);
		Engine.Run(1f);
		Assert.InRange(sky.time, 0.59f, 0.61f);
		Assert.InRange(RenderSettings.ambientLight.r, 0.68f, 0.72f);	// the gradient at u 0.6
		Assert.True(sky.sunDirectLight.GetComponent<Light>().enabled);	// the sun is up
		Assert.False(lamps.activeSelf);
		Engine.Run(3f);	// 0.9: night
		Assert.True(lamps.activeSelf);
		Assert.False(sky.sunDirectLight.GetComponent<Light>().enabled);
		int day = sky.day;
		// 0.9 plus 2 s of a 10 s day is 1.1, which wraps to 0.1 and moves the day counter up by
		// one.
		Engine.Run(2f);	// past midnight into 0.1
		Assert.Equal(day + 1, sky.day);
		Assert.InRange(sky.time, 0.05f, 0.15f);
		// 0.75 of 24 hours is 18 hours, written as 18:00.
		Assert.Equal("18:00", sky.GetTime(0.75f, false));
		Assert.Empty(Engine.exceptions);
	}

	// Lamps left on in the level go off in the morning of Awake's SetTime, and follow each SetTime after.
	[Fact]
	public void NightLampsFollowSetTime()
	{
		GameObject lamps = null;
		// The new lamps object starts active, so seeing it inactive afterwards shows the sky
		// switched it off on its own.
		Level(() => GameObject.FindObjectOfType<MobileSkySystem>().nightLightsRoot = lamps = new GameObject("Lamps"));
		var sky = LevelStatus.skySystem;
		Assert.False(lamps.activeSelf);	// 0.4
		sky.SetTime(0.9f);
		Assert.True(lamps.activeSelf);
		sky.SetTime(0.3f);
		// A frame passes here before the check, while the switch to night was checked right after
		// SetTime.
		Engine.Step();
		Assert.False(lamps.activeSelf);
	}

	// ---- 46 lights and fog ----

	[Fact]
	public void FlickeringLightIsOffByDayAndFlickersWithItsSoundAtNight()
	{
		Light l = null;
		Level(() =>
		{
			l = Make<Light>("Lamp");
			l.gameObject.AddComponent<AudioSource>();
			var f = l.gameObject.AddComponent<FlickeringLight>();
			// Both probabilities are 1, so at night every chance to flicker or to play a sound is
			// taken.
			f.flickeringProbability = 1; f.soundProbability = 1; f.amplitude = 0.5f; f.@base = 0.5f;
			f.sounds = new[] { Clip("buzz", 0.5f) };
		});
		// Time is written straight into the field rather than through SetTime; the light follows
		// it within two frames.
		LevelStatus.skySystem.time = 0.5f;
		Engine.Step(2);
		Assert.False(l.enabled);
		LevelStatus.skySystem.time = 0.9f;
		Engine.Step(2);
		Assert.True(l.enabled);
		// A colour other than white shows the flicker changed the colour and kept it within range.
		Assert.True(l.color.r <= 1f && l.color != Color.white);
		Assert.Contains("buzz", AudioSource.played);
	}

	/// <summary>
	/// Delay 0.3 s, then a 0.5 s fade of intensity 2: after 0.55 s the fade is halfway, about 1;
	/// after 0.85 s it has ended and the light is off.
	/// </summary>
	[Fact]
	public void FadeLightWaitsItsDelayThenFadesOutAndSwitchesOff()
	{
		Light l = null;
		Engine.Build(() => { l = Make<Light>("Flash"); l.intensity = 2; var f = l.gameObject.AddComponent<FadeLight>(); f.delay = 0.3f; f.fadeTime = 0.5f; });
		Engine.Run(0.3f);
		Assert.Equal(2f, l.intensity);
		Engine.Run(0.25f);
		Assert.InRange(l.intensity, 0.9f, 1.1f);
		Engine.Run(0.3f);
		Assert.False(l.enabled);
		l.gameObject.SetActive(false);	// back in the cache: full again for its next use
		// Deactivating the object puts the intensity back to its start value of 2.
		Assert.Equal(2f, l.intensity);
	}

	/// <summary>
	/// A FadeLight on an object without a Light must remove itself within one frame and throw
	/// nothing.
	/// </summary>
	[Fact]
	public void FadeLightWithoutALightRemovesItselfQuietly()
	{
		Engine.Build(() => Make<FadeLight>("Spark"));
		Engine.Step();
		Assert.Null(GameObject.FindObjectOfType<FadeLight>());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void OnStartFogThickensTheFogAfterItsDelayAndClearsItAgain()
	{
		// Fog starts off with a base density of 0.02, the value it should return to at the end.
		RenderSettings.fog = false;
		RenderSettings.fogDensity = 0.02f;
		Engine.Build(() => { var f = Make<OnStartFog>("Fog"); f.fromStartDelay = 1; f.fogDensity = 0.12f; f.fogTime = 5; });
		Engine.Run(0.5f);
		// Fog is switched on before the 1 s delay ends, but the density has not moved yet.
		Assert.True(RenderSettings.fog);
		Assert.Equal(0.02f, RenderSettings.fogDensity, 4);
		Engine.Run(1.2f);	// risen over 0.5 s, held for 0.5 s
		Assert.Equal(0.12f, RenderSettings.fogDensity, 3);
		Engine.Run(3f);
		// At 4.7 s the density is somewhere on its way back down, between the peak and the base.
		Assert.InRange(RenderSettings.fogDensity, 0.03f, 0.11f);
		Engine.Run(3f);
		// At 7.7 s the density is back at the base of 0.02.
		Assert.Equal(0.02f, RenderSettings.fogDensity, 3);
	}

	// ---- 47 distance culling and detail ----

	[Fact]
	public void LevelOfDetailHidesFarObjectsAndChangeLODDistanceWidensTheRange()
	{
		LevelOfDetail near = null, far = null;
		Engine.Build(() =>
		{
			// Distance checks measure from LevelStatus.currCamera, placed here at the origin.
			LevelStatus.currCamera = new GameObject("Camera").transform;
			near = Make<LevelOfDetail>("Rock", new Vector3(0, 0, 50));
			far = Make<LevelOfDetail>("House", new Vector3(0, 0, 200));
			foreach (var o in new[] { near, far }) { o.gameObject.AddComponent<MeshRenderer>(); o.gameObject.AddComponent<BoxCollider>(); }
		});
		// Each distance test waits a little over a second before asserting, so a check spaced up
		// to a second apart has run.
		Engine.Run(1.1f);
		Assert.True(near.GetComponent<Renderer>().enabled);
		// At 200 m both the renderer and the collider are off; at 50 m the renderer stays on.
		Assert.False(far.GetComponent<Renderer>().enabled);
		Assert.False(far.GetComponent<Collider>().enabled);
		// With the camera at z 150, the rock is 100 m away and the house 50 m, so their states
		// swap.
		LevelStatus.currCamera.position = new Vector3(0, 0, 150);
		Engine.Run(1.1f);
		Assert.False(near.GetComponent<Renderer>().enabled);
		Assert.True(far.GetComponent<Collider>().enabled);

		ChangeLODDistance change = null;
		// ChangeLODDistance pushes its new distance down to LevelOfDetail children, set here as
		// the rock's parent.
		Engine.Build(() => { change = Make<ChangeLODDistance>("Town"); near.transform.parent = change.transform; change.newDistance = 500; });
		// The new distance is already in place as soon as the build returns, before any frame has
		// run.
		Assert.Equal(500f, near.activeDistance);
		Engine.Run(1.1f);
		// The rock, still 100 m away, is now inside the widened 500 m range and shows again.
		Assert.True(near.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void RandomTreeTakesARandomLookAndHidesBeyondItsDistance()
	{
		RandomTree tree = null;
		// Materials with a null shader are enough here; the test only checks which object the
		// renderer ends up with.
		var mats = new[] { new Material((Shader)null), new Material((Shader)null) };
		Engine.Build(() =>
		{
			LevelStatus.currCamera = new GameObject("Camera").transform;
			tree = Make<RandomTree>("Tree", new Vector3(0, 0, 150));
			tree.treeTransform = tree.transform;
			tree.treeRenderer = tree.gameObject.AddComponent<MeshRenderer>();
			tree.materials = mats;
			tree.minScale = 1.5f; tree.maxScale = 2;
			tree.checkDistance = true;
		});
		Engine.Step();
		// The random scale is drawn from minScale to maxScale, 1.5 to 2.
		Assert.InRange(tree.transform.localScale.y, 1.5f, 2f);
		Assert.Contains(tree.treeRenderer.sharedMaterial, mats);
		Engine.Run(1.1f);
		Assert.False(tree.treeRenderer.enabled);
		// The camera at z 100 leaves the tree 50 m away, close enough for it to show again.
		LevelStatus.currCamera.position = new Vector3(0, 0, 100);
		Engine.Run(1.1f);
		Assert.True(tree.treeRenderer.enabled);
	}

	/// <summary>
	/// One tree at the origin, seen from 30, 70 and 120 m: full tree with its collider near, only
	/// the LOD renderer in between, and nothing at all far off.
	/// </summary>
	[Fact]
	public void RandomTree2ShowsTheFullTreeNearTheLodTreeFartherAndNothingBeyond()
	{
		RandomTree2 tree = null;
		Engine.Build(() =>
		{
			LevelStatus.currCamera = new GameObject("Camera").transform;
			tree = Make<RandomTree2>("Tree");
			tree.prefabRootTransform = tree.transform;
			tree.treeRenderer = new GameObject("Full").AddComponent<MeshRenderer>();
			tree.lodRenderer = new GameObject("Billboard").AddComponent<MeshRenderer>();
			tree.treeCollider = tree.gameObject.AddComponent<CapsuleCollider>();
			// An empty material list must still let the tree run its distance checks.
			tree.materials = new Material[0];
			tree.checkDistance = true;
		});
		foreach (var (z, full, lod) in new[] { (30f, true, false), (70f, false, true), (120f, false, false) })
		{
			LevelStatus.currCamera.position = new Vector3(0, 0, z);
			Engine.Run(1.1f);
			Assert.Equal(full, tree.treeRenderer.enabled);
			Assert.Equal(lod, tree.lodRenderer.enabled);
			Assert.Equal(full, tree.treeCollider.enabled);
		}
	}

	[Fact]
	public void DeactivateOnDistanceSwitchesItsObjectByCameraDistance()
	{
		GameObject house = null;
		Engine.Build(() =>
		{
			LevelStatus.currCamera = new GameObject("Camera").transform;
			house = new GameObject("House");
			house.transform.position = new Vector3(0, 0, 150);
			var d = Make<DeactivateOnDistance>("Culler");
			d.objectToDeactivate = house;
			// With checkOnEnable set, the house is already switched by distance within the first
			// three frames.
			d.checkOnEnable = true;
		});
		Engine.Step(3);
		Assert.False(house.activeSelf);
		// From z 100 the house is 50 m away and comes back on.
		LevelStatus.currCamera.position = new Vector3(0, 0, 100);
		Engine.Run(1.1f);
		Assert.True(house.activeSelf);
	}

	[Fact]
	public void DeactivateObjectsOnDistCullsEachObjectByItsOwnDistance()
	{
		GameObject a = null, b = null;
		Engine.Build(() =>
		{
			LevelStatus.currCamera = new GameObject("Camera").transform;
			a = new GameObject("Shed"); a.transform.position = new Vector3(0, 0, 40);
			b = new GameObject("Tower"); b.transform.position = new Vector3(0, 0, 150);
			var d = Make<DeactivateObjectsOnDist>("Culler");
			d.objectsToDeactivate = new[] { a, b };
			// The arrays line up by index: each object has its own distance and its own
			// checkOnEnable flag.
			d.activeDistances = new[] { 50f, 200f };
			d.checkOnEnable = new[] { true, false };
		});
		Assert.False(b.activeSelf);	// hidden until its first check
		Engine.Run(1.1f);
		Assert.True(a.activeSelf);
		Assert.True(b.activeSelf);
		// From z -20, the shed is 60 m away, beyond its 50 m, and the tower 170 m, within its 200
		// m.
		LevelStatus.currCamera.position = new Vector3(0, 0, -20);
		Engine.Run(1.1f);
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);
	}

	[Fact]
	public void SetupAtsMobileVegetationShadersFeedsTheGlobalShaderValues()
	{
		Engine.Build(() => Make<setupAtsMobileVegetationShaders>("Vegetation"));
		Engine.Run(0.5f);
		Assert.Equal(2f, Shader.GetGlobalFloat("_VertexLitWaveScale"));
		var wind = Shader.GetGlobalColor("_GrassWind");
		Assert.Equal(0.5f, wind.a);
		// The expected wind value is worked out from the same real-time clock when the assertion
		// runs, and agrees to three decimals.
		Assert.Equal(0.85f * Mathf.Sin(Time.realtimeSinceStartup * 1.5f), wind.r, 3);
	}

	// ---- 48 look-at and snap ----

	[Fact]
	public void PropEffectsLookAtFacesTheCurrentCameraWhileSeen()
	{
		PropEffectsLookAt p = null;
		Engine.Build(() =>
		{
			LevelStatus.currCamera = Make<Camera>("Camera").transform;
			p = Make<PropEffectsLookAt>("Fire", new Vector3(3, 0, 10));
			p.gameObject.AddComponent<MeshRenderer>();
		});
		Engine.Step(2);
		var toCamera = (LevelStatus.currCamera.position - p.transform.position).normalized;
		// A dot product near 1 means the prop's forward axis points straight at the camera.
		Assert.InRange(Vector3.Dot(p.transform.forward, toCamera), 0.999f, 1.001f);
		// Turned 180 degrees, the camera faces away from the prop, and the component then disables
		// itself.
		LevelStatus.currCamera.rotation = Quaternion.Euler(0, 180, 0);
		Engine.Step(2);
		Assert.False(p.enabled);
	}

	[Fact]
	public void LookFromSnapUnderThePlayerSnapsWhileSeenAndEasesBackWhenNot()
	{
		Transform from = null, to = null;
		Renderer seen = null;
		Level(() =>
		{
			// The scope hangs under the level's Player, 1 m up and 10 m ahead.
			var s = Go("Scope", GameObject.Find("Player").transform, new Vector3(0, 1, 10)).AddComponent<LookFromSnap>();
			seen = s.gameObject.AddComponent<MeshRenderer>();
			from = Go("LookFrom", s.transform).transform;
			to = Go("SnapTo", s.transform, new Vector3(0, 1, -2)).transform;
			s.lookFromTransform = from; s.snapToTransform = to;
		});
		Engine.Step(2);
		// While its renderer is visible, the look-from point sits exactly on the snap target.
		Assert.Equal(to.position, from.position);
		// With the renderer off the scope is no longer seen; after 2 s the look-from point is back
		// at its parent's origin.
		seen.enabled = false;
		Engine.Run(2f);
		Assert.InRange(from.localPosition.magnitude, 0f, 0.01f);
	}

	// ---- 49 footprints and blood ----

	[Fact]
	public void FootPrintsPutAPrintDownForEachStepAfterLeavingABloodPoolAndNoneWhileStanding()
	{
		var left = Engine.BuildPrefab(() => new GameObject("BloodL"));
		var right = Engine.BuildPrefab(() => new GameObject("BloodR"));
		moveThis walk = null;
		Engine.Build(() =>
		{
			var floor = Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(50, 1, 50));
			// The floor's layer 8 matches the footprint mask 1 << 8 set below, so prints can be
			// placed on it.
			floor.layer = 8;
			// The trigger pool is a 2 m cube around the walker's start, from z -1 to 1, so the
			// walker starts inside it.
			var pool = Box("Pool", new Vector3(0, 1, 0), new Vector3(2, 2, 2));
			pool.GetComponent<Collider>().isTrigger = true;
			pool.AddComponent<FootPrintsStarter>().footprintsType = FootprintsType.Blood;

			var ch = new GameObject("Walker");
			var cc = ch.AddComponent<CharacterController>();
			cc.height = 1.8f; cc.radius = 0.35f; cc.center = new Vector3(0, 0.9f, 0);
			var lc = ch.AddComponent<LegController>();
			lc.legs = new LegInfo[2];
			for (int i = 0; i < 2; i++)
			{
				var ankle = new GameObject(i == 0 ? "AnkleL" : "AnkleR").transform;
				ankle.parent = ch.transform;
				// Ankles sit 0.15 m either side of the centre and 0.1 m up; prints land on the
				// floor top at y 0, not at ankle height.
				ankle.localPosition = new Vector3(i == 0 ? -0.15f : 0.15f, 0.1f, 0);
				lc.legs[i] = new LegInfo { ankle = ankle };
			}
			ch.AddComponent<LegAnimator>();
			var fp = ch.AddComponent<FootPrints>();
			fp.bloodFootprintL = left; fp.bloodFootprintR = right;
			fp.footprintLayers = 1 << 8;
			walk = ch.AddComponent<moveThis>();
			// 1.2 m/s for 4 s is 4.8 m; the capsule leaves the pool after its far face at z 1 plus
			// its 0.35 m radius.
			walk.translationSpeedY = 0; walk.translationSpeedZ = 1.2f;
		});
		Engine.Run(4f);
		int nl = 0, nr = 0;
		foreach (var t in GameObject.FindObjectsOfType<Transform>()) { if (t.name == "BloodL(Clone)") { nl++; Assert.Equal(0f, t.position.y, 3); } if (t.name == "BloodR(Clone)") nr++; }
		// 4.8 m walked, 1.35 m of it inside the pool: about 5 to 6 steps outside, one print each, feet taking turns.
		Assert.InRange(nl + nr, 5, 6);
		// The left and right counts differ by at most one, so the feet took turns.
		Assert.InRange(nl - nr, -1, 1);
		// With the walker stopped, two more seconds must add no prints.
		walk.enabled = false;
		Engine.Run(2f);
		int after = 0;
		foreach (var t in GameObject.FindObjectsOfType<Transform>()) if (t.name.StartsWith("Blood")) after++;
		Assert.Equal(nl + nr, after);
	}

	// The player walks on the level's keys: each leg step plays a step sound (alternative mode), none while standing;
	// in the other mode the animations' OnFootStrike plays it.
	[Fact]
	public void FootPrintsPlayAStepSoundForEachStepOfTheWalkingPlayer()
	{
		FootPrints fp = null;
		Level(() =>
		{
			var p = GameObject.Find("Player");
			var lc = p.GetComponent<LegController>();
			// Both legs use the player's own transform as ankle, which is enough for the leg
			// animator to count steps.
			lc.legs = new[] { new LegInfo { ankle = p.transform }, new LegInfo { ankle = p.transform } };
			fp = p.AddComponent<FootPrints>();
			fp.footAudioSource = p.GetComponent<AudioSource>();
			fp.dirtSteps = new[] { Clip("step", 0.1f) };
			fp.alternative = true;
		});
		Input.SetAxis("Vertical", -1);	// away from the level's exit
		Engine.Run(2f);
		int steps = AudioSource.played.FindAll(c => c == "step").Count;
		var legs = fp.GetComponent<LegAnimator>().legStates;
		Assert.True(steps >= 2);
		// Each sound matches one counted step across both legs' stepNr totals.
		Assert.Equal(legs[0].stepNr + legs[1].stepNr, steps);
		Input.SetAxis("Vertical", 0);
		// A second passes first so the last step can finish; the count is then read and must not
		// change over the next second.
		Engine.Run(1f);
		steps = AudioSource.played.FindAll(c => c == "step").Count;
		Engine.Run(1f);
		Assert.Equal(steps, AudioSource.played.FindAll(c => c == "step").Count);
		// In the other mode walking for 0.5 s plays nothing, and the one OnFootStrike message
		// plays exactly one step.
		fp.alternative = false;
		Input.SetAxis("Vertical", -1);
		Engine.Run(0.5f);
		fp.BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
		Assert.Equal(steps + 1, AudioSource.played.FindAll(c => c == "step").Count);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BloodPoolDropsOnePoolUnderAStillBodyAndLetsItGrow()
	{
		var poolPrefab = Engine.BuildPrefab(() =>
		{
			var g = new GameObject("Pool");
			var p = new GameObject("Projector").AddComponent<Projector>();
			p.transform.parent = g.transform;
			// The prefab's projector starts at size 0.1; the pool grows it toward finalSize.
			p.orthographicSize = 0.1f;
			return g;
		});
		Engine.Build(() =>
		{
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
			var b = Make<BloodPool>("Corpse", new Vector3(2, 0.3f, 0));
			var rb = b.gameObject.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			b.bloodPoolOrigin = rb; b.bloodPoolPrefab = poolPrefab.transform;
			b.delay = 0.5f; b.bleedingTime = 2; b.finalSize = 1;
			b.raycastLayerMask = -1;
		});
		// With a 0.5 s delay there is no pool at 0.4 s and one at 0.7 s.
		Engine.Run(0.4f);
		Assert.Null(GameObject.Find("Pool(Clone)"));
		Engine.Run(0.3f);
		var pool = GameObject.Find("Pool(Clone)");
		Assert.NotNull(pool);
		// The pool lands on the floor top at y 0, straight under the body at x 2.
		Assert.Equal(new Vector3(2, 0, 0), pool.transform.position);
		Engine.Run(3f);
		// Bleeding lasts 2 s toward finalSize 1, so after 3.7 s in all the size is between 0.5 and
		// 1.
		Assert.InRange(pool.GetComponentInChildren<Projector>().orthographicSize, 0.5f, 1f);
		int count = 0;
		foreach (var t in GameObject.FindObjectsOfType<Projector>()) count++;
		// Exactly one projector in the scene: a single pool is dropped, not one per frame.
		Assert.Equal(1, count);
	}

	// ---- 52 randomizers ----

	[Fact]
	public void RandomActivatorKeepsOneRandomObjectOnEachTimeItIsEnabled()
	{
		RandomActivator r = null;
		Engine.Build(() =>
		{
			r = Make<RandomActivator>("Props");
			r.objects = new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") };
		});
		Assert.Single(System.Array.FindAll(r.objects, o => o.activeSelf));
		// All three objects are switched on while the activator is off; enabling it again keeps
		// only one.
		r.gameObject.SetActive(false);
		foreach (var o in r.objects) o.SetActive(true);
		r.gameObject.SetActive(true);
		Assert.Single(System.Array.FindAll(r.objects, o => o.activeSelf));
	}

	[Fact]
	public void RandomCharacterKeepsOnePieceOfEachPartAndTheSameLookWhenReenabled()
	{
		RandomCharacter c = null;
		Engine.Build(() =>
		{
			c = Make<RandomCharacter>("Citizen");
			GameObject[] Parts(string n) { var a = new GameObject[3]; for (int i = 0; i < 3; i++) { a[i] = new GameObject(n + i); a[i].transform.parent = c.transform; } return a; }
			// Pants are left empty to show that an empty part list is allowed while the other
			// parts still get one piece each.
			c.faces = Parts("Face"); c.hairs = Parts("Hair"); c.tops = Parts("Top"); c.pants = new GameObject[0]; c.shoes = Parts("Shoe");
		});
		Engine.Step();
		var face = System.Array.Find(c.faces, o => o.activeSelf);
		foreach (var part in new[] { c.faces, c.hairs, c.tops, c.shoes }) Assert.Single(System.Array.FindAll(part, o => o.activeSelf));
		c.gameObject.SetActive(false);
		foreach (var f in c.faces) f.SetActive(true);
		c.gameObject.SetActive(true);
		// After being re-enabled the character shows the same face as before, not a new random
		// one.
		Assert.Equal(new[] { face }, System.Array.FindAll(c.faces, o => o.activeSelf));
	}

	[Fact]
	public void RandomMaterialGivesTheRendererOneOfItsMaterials()
	{
		var mats = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		MeshRenderer r = null;
		Engine.Build(() => { r = Make<MeshRenderer>("Hull"); r.gameObject.AddComponent<RandomMaterial>().materials = mats; });
		Assert.Contains(r.sharedMaterial, mats);
	}

	// ---- 53 collision helpers ----

	// A fence: a solid box first, then a wider trigger around it that the helper listens on.
	static GameObject Fence<T>() where T : Component
	{
		// The solid box is 0.2 m thick at z 3 and the trigger is 2 m deep, from z 2 to 4, so a
		// body reaches the trigger before the wall.
		var fence = Box("Fence", new Vector3(0, 0.5f, 3), new Vector3(4, 1, 0.2f));
		var zone = fence.AddComponent<BoxCollider>();
		zone.size = new Vector3(4, 1, 2);
		zone.isTrigger = true;
		fence.AddComponent<T>();
		fence.GetComponent<Rigidbody>().isKinematic = true;
		return fence;
	}

	static Rigidbody Ball(string name, float x)
	{
		// Balls start at z 0 moving 4 m/s with no gravity: 6 m in 1.5 s if free, while a blocked
		// 0.4 m ball stops near z 2.7, short of z 3.
		var rb = Box(name, new Vector3(x, 0.5f, 0), new Vector3(0.4f, 0.4f, 0.4f), true).GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.velocity = new Vector3(0, 0, 4);
		return rb;
	}

	[Fact]
	public void IgnoreCollisionByLayerLetsBodiesOfItsLayersPassTheFence()
	{
		Rigidbody ghost = null, rock = null;
		Engine.Build(() =>
		{
			// Only layer 9 is ignored, set on the ghost; the rock on the default layer is stopped.
			Fence<IgnoreCollisionByLayer>().GetComponent<IgnoreCollisionByLayer>().layersToIgnore = 1 << 9;
			ghost = Ball("Ghost", -1); ghost.gameObject.layer = 9;
			rock = Ball("Rock", 1);
		});
		Engine.Run(1.5f);
		Assert.True(ghost.position.z > 4);
		Assert.True(rock.position.z < 3);
	}

	[Fact]
	public void IgnoreCollisionByTagLetsBodiesWithItsTagPassTheFence()
	{
		Rigidbody thing = null, rock = null;
		Engine.Build(() =>
		{
			// No tag is set on the helper here; the test expects bodies tagged Thing to pass and
			// others to be stopped.
			Fence<IgnoreCollisionByTag>();
			thing = Ball("Thing", -1); thing.gameObject.tag = "Thing";
			rock = Ball("Rock", 1);
		});
		Engine.Run(1.5f);
		Assert.True(thing.position.z > 4);
		Assert.True(rock.position.z < 3);
	}

	[Fact]
	public void DestroyObjectByNameAndByTagRemoveOnlyTheMatchingBodiesThatEnter()
	{
		Rigidbody bottle = null, can = null, thing = null;
		Engine.Build(() =>
		{
			// Both zones are kinematic trigger bodies 2 m wide, the bin over x -3 to -1 and the
			// pit over x 1 to 3, both from z 2 to 4.
			var z1 = Box("Bin", new Vector3(-2, 0.5f, 3), new Vector3(2, 1, 2), true);
			z1.GetComponent<Collider>().isTrigger = true;
			z1.GetComponent<Rigidbody>().isKinematic = true;
			z1.AddComponent<DestroyObjectByName>().nameToDestroy = "Bottle";
			var z2 = Box("Pit", new Vector3(2, 0.5f, 3), new Vector3(2, 1, 2), true);
			z2.GetComponent<Collider>().isTrigger = true;
			z2.GetComponent<Rigidbody>().isKinematic = true;
			z2.AddComponent<DestroyOnTriggerEnterByTag>();
			bottle = Ball("Bottle", -2.5f);
			// The can enters the bin too but keeps its life, since only the name Bottle matches.
			can = Ball("Can", -1.5f);
			thing = Ball("Barrel", 2); thing.gameObject.tag = "Thing";
		});
		Engine.Run(1f);
		// A destroyed Unity object converts to false, so these checks read whether each body still
		// exists.
		Assert.False(bottle);
		Assert.False(thing);
		Assert.True(can);
	}

	// ---- 54 other cameras ----

	[Fact]
	public void GyroCameraTurnsWithTheGyroscopeRateAndClampsItsPitch()
	{
		// All four flags are set so the gyro path runs rather than the VR or touch paths.
		GameStatus.useGyro = true; GameStatus.gyroSupported = true; GameStatus.fullVR = false; GameStatus.gyroSensitivity = 3;
		GyroCamera g = null;
		Engine.Build(() => g = Make<GyroCamera>("Camera"));
		Input.gyro.rotationRateUnbiased = new Vector3(-10, 1, 0);
		Engine.Step(10);
		Assert.True(Input.gyro.enabled);
		Assert.InRange(g.transform.eulerAngles.y, 329f, 331f);	// 10 frames of -3 degrees
		Assert.InRange(g.transform.eulerAngles.x, 79f, 81f);	// pitch held at yMaxLimit
	}

	[Fact]
	public void MouseOrbitZoomKeepsTheTaggedObjectsInViewAndOrbitsWhileSpaceIsHeld()
	{
		Camera cam = null;
		Engine.Build(() =>
		{
			cam = Make<Camera>("Camera");
			cam.gameObject.AddComponent<MouseOrbitZoom>();
			// Two tagged objects at x -2 and 2, z 20: their centre is (0, 0, 20) and they are
			// close together.
			foreach (var x in new[] { -2f, 2f }) { var p = new GameObject("Player"); p.tag = "InCamera"; p.transform.position = new Vector3(x, 0, 20); }
		});
		Engine.Run(3f);
		var toCenter = new Vector3(0, 0, 20) - cam.transform.position;
		Assert.InRange(Vector3.Dot(cam.transform.forward, toCenter.normalized), 0.999f, 1.001f);
		Assert.True(toCenter.magnitude < 9);	// two players close together: the camera closes in
		var yaw = cam.transform.eulerAngles.y;
		Input.SetAxis("Mouse X", 1);
		Engine.Step();
		// Mouse X alone leaves the yaw unchanged; orbiting needs space to be held.
		Assert.Equal(yaw, cam.transform.eulerAngles.y, 3);
		Input.SetKey("space", true);
		Engine.Step();
		// With space held, one frame at a full Mouse X axis turns the camera about 30 degrees.
		Assert.InRange(Mathf.DeltaAngle(yaw, cam.transform.eulerAngles.y), 29f, 31f);
	}

	[Fact]
	public void InheritedRagdollCameraEffectsCopiesTheEffectStatesOfThePlayerCamera()
	{
		Level(() => { });
		var playerCam = LevelStatus.player.tpsCam;
		// The player camera's aim targets are off; the ragdoll camera has them on until it copies
		// that state.
		playerCam.GetComponent<CameraAimTargets>().enabled = false;
		GameObject rag = null;
		Engine.Build(() =>
		{
			rag = new GameObject("RagdollCamera");
			rag.AddComponent<CameraAimTargets>();
			// MobileBloom is in the list but on neither camera; the test checks only the aim
			// targets and no failure from the missing one.
			rag.AddComponent<InheritedRagdollCameraEffects>().inheritedEffects = new[] { "CameraAimTargets", "MobileBloom" };
		});
		Engine.Step();
		Assert.False(rag.GetComponent<CameraAimTargets>().enabled);
	}

	// ---- 55 frame counters ----

	[Fact]
	public void ShowFpsWritesFrameTimeAndRateEachSecond()
	{
		GUIText text = null;
		Engine.Build(() => { text = Make<GUIText>("Fps"); text.gameObject.AddComponent<ShowFps>(); });
		Engine.Run(1.1f);
		// Frame time with one decimal in ms, rate with two decimals, then the average rate after a
		// gap.
		Assert.Matches(@"^\d+\.\dms \d+\.\d\dFPS     AvgFPS : \d+\.\d\d$", text.text);
		Engine.Run(1f);	// the second interval counts whole 0.02 s frames
		// 0.02 s frames give 20.0 ms and 50.00 FPS.
		Assert.StartsWith("20.0ms 50.00FPS", text.text);
	}

	[Fact]
	public void FramesPerSecondShowsTheRateOnlyAfterTheZeroKey()
	{
		GUIText text = null;
		// The preset text x must be cleared to empty while the counter is hidden.
		Engine.Build(() => { text = Make<GUIText>("Fps"); text.gameObject.AddComponent<FramesPerSecond>(); text.text = "x"; });
		Engine.Run(1f);
		Assert.Equal("", text.text);
		Input.SetKey("0", true);
		// The 0 key is held for a single frame, which is enough to switch the counter on.
		Engine.Step();
		Input.SetKey("0", false);
		Engine.Run(0.6f);
		Assert.Equal("50.00", text.text);
		// The rate is also drawn as a GUIText entry with the same text.
		Assert.Contains(GUI.drawn, r => r.kind == "GUIText" && r.text == "50.00");
	}

	// ---- 56 the placing tool ----

	[Fact]
	public void RaycastPlacesTheSelectedPrefabWhereTheMouseRayHits()
	{
		var crate = Engine.BuildPrefab(() => new GameObject("Crate"));
		var barrel = Engine.BuildPrefab(() => new GameObject("Barrel"));
		Raycast tool = null;
		Engine.Build(() =>
		{
			var cam = Make<Camera>("Main Camera", new Vector3(0, 10, 0));
			cam.tag = "MainCamera";
			// A camera 10 m up, pitched 90 degrees, looks straight down, so the ray through the
			// screen centre meets the floor top at the origin.
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(50, 1, 50));
			tool = Make<Raycast>("Tool");
			tool.moveThis = new GameObject("Marker");
			tool.createThis = new[] { crate, barrel };
			tool.writeThis = Make<GUIText>("Selected");
		});
		Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
		Engine.Step();
		// The selected prefab index is shown as text, starting at 0.
		Assert.Equal("0", tool.writeThis.text);
		Assert.InRange(Vector3.Distance(Vector3.zero, tool.moveThis.transform.position), 0f, 0.001f);
		Input.SetKey("space", true);
		// One frame with space down moves the selection to index 1, the barrel.
		Engine.Step();
		Input.SetKey("space", false);
		Assert.Equal("1", tool.writeThis.text);
		Input.SetMouseButton(0, true);
		Engine.Run(0.3f);
		Input.SetMouseButton(0, false);
		var placed = System.Array.FindAll(GameObject.FindObjectsOfType<Transform>(), t => t.name == "Barrel(Clone)");
		// 0.3 s held at one placement each 0.1 s gives two or three barrels, each on the floor at
		// y 0.
		Assert.InRange(placed.Length, 2, 3);	// one each 0.1 s while held
		Assert.Equal(0f, placed[0].position.y, 3);
		Input.SetKey(KeyCode.DownArrow, true);
		// Holding the down arrow for six frames ends with the index back at 0.
		Engine.Step(6);
		Assert.Equal("0", tool.writeThis.text);
	}

	// ---- 57 particle scale ----

	[Fact]
	public void ParticleScaleScalesTheEmittersSizesAndSpeeds()
	{
		ParticleEmitter e = null;
		Engine.Build(() =>
		{
			e = Make<ParticleEmitter>("Smoke");
			e.minSize = 0.5f; e.maxSize = 1; e.localVelocity = new Vector3(0, 2, 0); e.rndAngularVelocity = 10;
			// A scale of 3 multiplies each size and speed: 0.5 to 1.5, 1 to 3, (0, 2, 0) to (0, 6,
			// 0), and 10 to 30, all by the first frame.
			e.gameObject.AddComponent<ParticleScale>().particleScale = 3;
		});
		Engine.Step();
		Assert.Equal(1.5f, e.minSize);
		Assert.Equal(3f, e.maxSize);
		Assert.Equal(new Vector3(0, 6, 0), e.localVelocity);
		Assert.Equal(30f, e.rndAngularVelocity);
	}
}

