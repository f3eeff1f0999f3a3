// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener, AudioReverbZone and their enums.
// Nothing is heard: a source plays for its clip's length (over pitch, in scaled time) and keeps its settings. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioReverbPreset { Off, Generic, PaddedCell, Room, Bathroom, Livingroom, Stoneroom, Auditorium, Concerthall, Cave, Arena, Hangar,
		CarpetedHallway, Hallway, StoneCorridor, Alley, Forest, City, Mountains, Quarry, Plain, ParkingLot, SewerPipe, Underwater, Drugged, Dizzy, Psychotic, User }

	public class AudioClip : Object
	{
		public int samples, frequency = 44100;
		/// <summary>Seconds: samples over frequency (hosts and tests set it).</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } set { samples = (int)System.Math.Round(value * frequency); } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		/// <summary>While true, sources without ignoreListenerPause stand still.</summary>
		public static bool pause;
	}

	public class AudioReverbZone : Behaviour
	{
		public AudioReverbPreset reverbPreset = AudioReverbPreset.Generic;
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Names of the clips played (Play and PlayOneShot), newest last, at most 100: for hosts and tests.</summary>
		public static readonly List<string> played = new List<string>();
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop, playOnAwake = true, ignoreListenerPause, ignoreListenerVolume;
		/// <summary>Playback position in seconds.</summary>
		public float time;
		bool playing, paused, touched;
		int lastFrame = -2;
		List<float> shots = new List<float>();

		public bool isPlaying { get { return playing || shots.Count > 0; } }

		static void Log(AudioClip c) { played.Add(c.name); if (played.Count > 100) played.RemoveAt(0); }
		public void Play()
		{
			touched = true;
			if (!paused) time = 0f;
			paused = false;
			playing = clip != null;
			if (playing) Log(clip);
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip == null) return; shots.Add(clip.length); Log(clip); }
		public void Stop() { touched = true; playing = paused = false; time = 0f; shots.Clear(); }
		public void Pause() { touched = true; if (playing) { playing = false; paused = true; } }
		/// <summary>Its object went inactive: it stops at once, as on disable, and plays on awake again when it comes back.</summary>
		internal void Off() { Stop(); touched = false; }

		/// <summary>Sources start on enable when playOnAwake (unless a script already played or stopped them that frame), and advance.</summary>
		internal override void EngineUpdate()
		{
			if (lastFrame != Time.frameCount - 1 && lastFrame != Time.frameCount && playOnAwake && !touched && clip != null) Play();
			lastFrame = Time.frameCount;
			touched = false;
			if (AudioListener.pause && !ignoreListenerPause) return;
			float dt = Time.deltaTime * Mathf.Abs(pitch);
			for (int i = shots.Count - 1; i >= 0; i--) if ((shots[i] -= dt) <= 0f) shots.RemoveAt(i);
			if (!playing) return;
			if (clip == null) { playing = false; return; }
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else { playing = false; time = 0f; }
		}
		internal override void AfterClone() { shots = new List<float>(shots); lastFrame = -2; }
	}
}
