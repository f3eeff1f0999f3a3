// Stand-in for the Unity engine (UnityEngine): Time, on the engine's fixed frame step (deterministic). Not the real engine.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double t, fixedT, unscaled, levelLoadT;
		static float dt = Engine.frameTime, scale = 1, fixedDt = Engine.frameTime;
		static int frames;
		internal static bool levelLoaded;

		internal static void Reset() { t = fixedT = unscaled = levelLoadT = 0; levelLoaded = false; scale = 1; fixedDt = dt = Engine.frameTime; frames = 0; }
		internal static void NextFrame() { frames++; unscaled += Engine.frameTime; dt = Engine.frameTime * scale; t += dt; if (levelLoaded) { levelLoadT = t; levelLoaded = false; } }

		/// <summary>Scaled time at the start of this frame (in FixedUpdate: of this fixed step).</summary>
		public static float time { get { return (float)(Engine.inFixed ? fixedT : t); } }
		public static float deltaTime { get { return Engine.inFixed ? fixedDt : dt; } }
		public static float fixedDeltaTime { get { return fixedDt; } }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		/// <summary>0 while a level loads and in the first frame after it.</summary>
		public static float timeSinceLevelLoad { get { return (float)(t - levelLoadT); } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static int frameCount { get { return frames; } }
	}
}
