/*
 * Drives the game's sound components through the test engine. Each test builds a few objects
 * inside Engine.Build, then steps or runs the frame loop. It then checks the resulting AudioSource
 * state or the shared AudioSource.played record of clip names. Static LevelStatus fields such as
 * fight, currCamera, player and skySystem carry the world state the sound components read. Tests
 * change those fields between runs to change what the sound code sees.
 */
using UnityEngine;
using Xunit;

// Job 45 (sounds) and the sounds of job 44 (DayNightSounds, AmbienceRandomSound).
public class SoundTests : WorldTest
{
	/// <summary>
	/// True once any source has played a clip of this name during the test. It does not tell which
	/// source played it or whether it is still playing.
	/// </summary>
	static bool Played(string clip) => AudioSource.played.Contains(clip);

	[Fact]
	public void BackgroundMusicFadesInCalmMusicAndCrossFadesToFightMusic()
	{
		BackgroundMusic m = null;
		Engine.Build(() =>
		{
			m = new GameObject("Music").AddComponent<BackgroundMusic>();
			m.backMusicSource = new GameObject("Back").AddComponent<AudioSource>();
			m.fightMusicSource = new GameObject("Fight").AddComponent<AudioSource>();
			m.backMusic = new[] { Clip("calm", 60) };
			m.fightMusic = new[] { Clip("battle", 60) };
			m.alternateBackMusic = new AudioClip[0];
			m.alternateFightMusic = new AudioClip[0];
		});
		// Three seconds let the calm track start and fade in past half volume. The fight source
		// must still be silent, because LevelStatus.fight is false at this point.
		Engine.Run(3f);
		Assert.True(m.backMusicSource.isPlaying);
		Assert.InRange(m.backMusicSource.volume, 0.5f, 1f);
		Assert.False(m.fightMusicSource.isPlaying);
		// Setting the shared fight flag is all it takes to switch tracks. After the next run the
		// fight source must be playing and louder than the back source.
		LevelStatus.fight = true;
		Engine.Run(3f);
		Assert.True(m.fightMusicSource.isPlaying);
		Assert.True(m.fightMusicSource.volume > m.backMusicSource.volume);
		// Pause acts within one frame: the fight source is stopped and its volume is exactly zero,
		// not part way through a fade.
		m.pause = true;
		Engine.Step();
		Assert.False(m.fightMusicSource.isPlaying);
		Assert.Equal(0f, m.fightMusicSource.volume);
	}

	[Fact]
	public void DistanceRandomSoundPicksTheNearOrFarClipByCameraDistance()
	{
		DistanceRandomSound s = null;
		Engine.Build(() =>
		{
			// The camera sits at the origin, so the sound at x = 10 is 10 units away and counts as
			// near. Moving the camera to x = 100 later makes the distance 90.
			LevelStatus.currCamera = new GameObject("Camera").transform;
			s = new GameObject("Thunder", typeof(AudioSource)).AddComponent<DistanceRandomSound>();
			s.transform.position = new Vector3(10, 0, 0);
			s.nearSounds = new[] { Clip("near", 2) };
			s.farSounds = new[] { Clip("far", 2) };
			s.playAudio = true;
		});
		// No step is needed here, because the clip is already played while Build starts the
		// component.
		Assert.True(Played("near"));
		var au = s.GetComponent<AudioSource>();
		Assert.InRange(au.pitch, 0.9f, 1.1f);
		LevelStatus.currCamera.position = new Vector3(100, 0, 0);
		Engine.Step();
		// One frame after the camera moves, the clip is still the near one, so the choice is not
		// remade every frame. After 2.5 s, longer than the 2 passed to Clip, the far clip has been
		// picked for the new distance.
		Assert.Equal("near", au.clip.name);
		Engine.Run(2.5f);
		Assert.Equal("far", au.clip.name);
	}

	[Fact]
	public void RandomSoundPlaysOneOfItsClipsAtARandomPitchOnEnable()
	{
		RandomSound s = null;
		Engine.Build(() =>
		{
			s = new GameObject("Shot", typeof(AudioSource)).AddComponent<RandomSound>();
			s.sounds = new[] { Clip("a", 1), Clip("b", 1) };
			// A pitch range that leaves out the default of 1 shows the pitch really is drawn
			// between pitchMin and pitchMax rather than left alone.
			s.pitchMin = 1.5f; s.pitchMax = 2f;
			s.playAudio = true;
		});
		var au = s.GetComponent<AudioSource>();
		Assert.True(au.isPlaying);
		Assert.Contains(au.clip.name, new[] { "a", "b" });
		Assert.InRange(au.pitch, 1.5f, 2f);
	}

	// A radio switched off for a few frames plays again when switched back on.
	[Fact]
	public void RandomSoundPlaysAgainWhenItsObjectComesBack()
	{
		RandomSound s = null;
		Engine.Build(() =>
		{
			s = new GameObject("Radio", typeof(AudioSource)).AddComponent<RandomSound>();
			s.sounds = new[] { Clip("song", 60) };
			s.playAudio = true;
		});
		// One step first, so the sound has started before the object is switched off. Three frames
		// inactive, then two active, check that re-enabling starts the clip again, not only the
		// first start.
		Engine.Step();
		s.gameObject.SetActive(false);
		Engine.Step(3);
		s.gameObject.SetActive(true);
		Engine.Step(2);
		Assert.True(s.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ForcedAudioSourceRestartReplacesASourceThatLostItsRange()
	{
		GameObject go = null;
		Engine.Build(() =>
		{
			go = new GameObject("Radio");
			var au = go.AddComponent<AudioSource>();
			// These unusual volume and range values let the later checks tell that the surviving
			// source carries the first settings rather than defaults.
			au.volume = 0.4f; au.maxDistance = 80;
			go.AddComponent<ForcedAudioSourceRestart>();
		});
		Engine.Step();
		// Shrinking maxDistance after the first frame makes the source lose its range. Two steps
		// later exactly one source must remain, with 80 and 0.4 restored.
		go.GetComponent<AudioSource>().maxDistance = 10;
		Engine.Step(2);
		var sources = go.GetComponents<AudioSource>();
		Assert.Single(sources);
		Assert.Equal(80f, sources[0].maxDistance);
		Assert.Equal(0.4f, sources[0].volume);
	}

	// A crate dropped from height hits the floor hard; one dropped on a small thing gives the weak sound.
	[Fact]
	public void OnCollisionSoundPlaysAHitSoundOnAHardLanding()
	{
		Engine.Build(() =>
		{
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
			// The can is tagged SmallThing and lies under the second crate. That crate lands on it
			// and gives the weak sound, while the first crate lands on the floor and gives the hit
			// sound.
			Box("Can", new Vector3(5, 0.25f, 0), new Vector3(1, 0.5f, 1)).tag = "SmallThing";
			Crate(new Vector3(0, 3, 0));
			Crate(new Vector3(5, 3.25f, 0));
		});
		// 1.5 s covers both falls of about 3 m. The exception check makes sure neither landing
		// threw inside the engine.
		Engine.Run(1.5f);
		Assert.True(Played("hit"));
		Assert.True(Played("weak"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Builds a unit-sized crate with a body, a source and both hit clips. moveSound is an empty
	/// array rather than null, so there is no scrape unless a test supplies one.
	/// </summary>
	static OnCollisionSound Crate(Vector3 at)
	{
		var crate = Box("Crate", at, Vector3.one, true);
		crate.AddComponent<AudioSource>();
		var s = crate.AddComponent<OnCollisionSound>();
		s.hitSound = new[] { Clip("hit", 0.5f) };
		s.weakHitSound = new[] { Clip("weak", 0.5f) };
		s.moveSound = new AudioClip[0];
		return s;
	}

	// A crate pushed along the floor scrapes, and the scrape pauses once it comes to rest.
	[Fact]
	public void OnCollisionSoundScrapesWhileACrateSlidesAndPausesAtRest()
	{
		OnCollisionSound s = null;
		Engine.Build(() =>
		{
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
			s = Crate(new Vector3(0, 0.5f, 0));
			s.moveSound = new[] { Clip("scrape", 5) };
		});
		// Half a second lets the crate settle before it is pushed at 3 m/s. Three steps later it
		// is sliding and the scrape is playing. Two more seconds let it come to rest, so the
		// source has paused.
		Engine.Run(0.5f);
		s.GetComponent<Rigidbody>().velocity = new Vector3(3, 0, 0);
		Engine.Step(3);
		Assert.True(s.GetComponent<AudioSource>().isPlaying);
		Engine.Run(2f);
		Assert.False(s.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void OnTriggerSoundPlaysAHitSoundWhenItsBodyFliesIntoATrigger()
	{
		OnTriggerSound s = null;
		Engine.Build(() =>
		{
			// The ball's front starts at z = 0.25 and the bush's near face is at z = 2. At 5 m/s
			// with no gravity, contact comes after about 0.35 s, which lies between the 0.2 s and
			// 0.6 s checks.
			Box("Bush", new Vector3(0, 0, 3), new Vector3(2, 2, 2)).GetComponent<Collider>().isTrigger = true;
			var ball = Box("Ball", Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), true);
			ball.AddComponent<AudioSource>();
			s = ball.AddComponent<OnTriggerSound>();
			s.hitSound = new[] { Clip("rustle", 0.5f) };
			s.weakHitSound = new AudioClip[0];
			s.moveSound = new AudioClip[0];
			var rb = ball.GetComponent<Rigidbody>();
			rb.useGravity = false;
			rb.velocity = new Vector3(0, 0, 5);
		});
		Engine.Run(0.2f);
		Assert.False(Played("rustle"));
		Engine.Run(0.4f);
		Assert.True(Played("rustle"));
	}

	[Fact]
	public void TriggeredSoundPlaysOnceWhenThePlayerWalksIn()
	{
		TriggeredSound t = null;
		Level(() =>
		{
			var zone = Box("Creak", new Vector3(0, 1, 2), new Vector3(2, 2, 1));
			zone.GetComponent<Collider>().isTrigger = true;
			zone.AddComponent<AudioSource>();
			t = zone.AddComponent<TriggeredSound>();
			t.sound = Clip("creak", 0.2f);
		});
		// Moving the player into the zone centred at z = 2 and stepping three frames lets the
		// trigger fire and start the creak.
		var player = LevelStatus.player.transform;
		player.position = new Vector3(0, 0, 2);
		Engine.Step(3);
		Assert.True(t.GetComponent<AudioSource>().isPlaying);
		// The player leaves and comes back after the 0.2 clip has finished, and the second entry
		// plays nothing.
		player.position = Vector3.zero;
		Engine.Run(0.5f);
		player.position = new Vector3(0, 0, 2);
		Engine.Step(3);
		Assert.False(t.GetComponent<AudioSource>().isPlaying);	// one-time use
	}

	[Fact]
	public void RestorePitchOnActivationResetsThePitchEachTimeTheObjectComesBack()
	{
		AudioSource au = null;
		Engine.Build(() => { au = new GameObject("Barrel").AddComponent<AudioSource>(); au.gameObject.AddComponent<RestorePitchOnActivation>(); });
		// Pitch is changed while the object is active, then the object is toggled off and on with
		// no frame between. The reset therefore has to happen during activation itself.
		au.pitch = 0.3f;
		au.gameObject.SetActive(false);
		au.gameObject.SetActive(true);
		Assert.Equal(1f, au.pitch);
	}

	[Fact]
	public void DayNightSoundsPlayDaySoundsByDayAndFadeToNightSoundsAtNight()
	{
		DayNightSounds d = null;
		Level(() =>
		{
			d = Object.FindObjectOfType<DayNightSounds>();
			d.nightSoundsSource = new GameObject("Night").AddComponent<AudioSource>();
			d.daySounds = new[] { Clip("birds", 30) };
			d.nightSounds = new[] { Clip("crickets", 30) };
			d.mixTime = 1;
		});
		// In the sky system's day fraction, 0.5 gives day sounds and 0.9 night sounds. With
		// mixTime 1, five seconds are ample for the day source to drop below 0.1 and the night
		// source to rise above 0.9.
		LevelStatus.skySystem.time = 0.5f;
		Engine.Run(1f);
		Assert.True(d.daySoundsSource.isPlaying);
		Assert.True(d.daySoundsSource.volume > 0.9f);
		LevelStatus.skySystem.SetTime(0.9f);
		Engine.Run(5f);
		Assert.True(d.nightSoundsSource.volume > 0.9f);
		Assert.True(d.daySoundsSource.volume < 0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AmbienceRandomSoundPlaysOnlyInsideItsTimeWindow()
	{
		AudioSource au = null;
		Level(() =>
		{
			var a = new GameObject("Owl", typeof(AudioSource)).AddComponent<AmbienceRandomSound>();
			a.clips = new[] { Clip("hoot", 1) };
			a.timeFrom = 0.8f; a.timeTo = 0.2f;	// night, across midnight
			au = a.GetComponent<AudioSource>();
		});
		// At 0.5, outside the wrapped window from 0.8 to 0.2, a whole second passes without a
		// hoot. At 0.1, inside it, two steps are enough for the clip to start.
		LevelStatus.skySystem.time = 0.5f;
		Engine.Run(1f);
		Assert.False(Played("hoot"));
		LevelStatus.skySystem.time = 0.1f;
		Engine.Step(2);
		Assert.True(au.isPlaying);
		Assert.Equal("hoot", au.clip.name);
	}
}
