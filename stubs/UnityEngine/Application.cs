// Stand-in for the Unity engine (UnityEngine): Application (scenes through Engine.RegisterScene, quit, platform) and AsyncOperation. Not the real engine.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17
	}

	/// <summary>A level load in progress; done when the scene has been built (at the end of the frame it was asked in).</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal int index;
		internal bool additive;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class Application
	{
		/// <summary>The platform the scripts see; a desktop player unless the host says otherwise.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return false; } }
		public static string absoluteURL { get; set; } = "";
		public static bool HasProLicense() { return false; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.isLoading; } }

		// A whole load destroys every object not kept by DontDestroyOnLoad; additive loads keep them.
		public static void LoadLevel(string name) { Engine.Load(name, -1, false); }
		public static void LoadLevelAdditive(string name) { Engine.Load(name, -1, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.Load(name, -1, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.Load(name, -1, true); }

		public static bool CanStreamedLevelBeLoaded(string name) { return Engine.SceneIndex(name) >= 0; }
		public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1 : 0; }

		/// <summary>Ends the loop: sets Engine.quit, sends OnApplicationQuit and saves PlayerPrefs.</summary>
		public static void Quit()
		{
			if (Engine.quit) return;
			Engine.quit = true;
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}
}
