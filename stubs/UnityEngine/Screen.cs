// Stand-in for the Unity engine (UnityEngine): Screen, Resolution, QualitySettings, SystemInfo (read
// from this machine where it can tell) and Handheld. The screen is what the host or a test sets; nothing is shown.
// Not the real engine.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public sealed class Screen
	{
		static Resolution[] modes;
		// Settable by the host and tests (default 1024x768, windowed).
		public static int width = 1024, height = 768;
		public static float dpi = 96;
		public static bool fullScreen, lockCursor;
		public static int sleepTimeout = -2;	// the system setting
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		// The modes the display offers: what the host or a test sets, else only the current one.
		public static Resolution[] resolutions { get { return modes ?? new[] { currentResolution }; } set { modes = value; } }
		// Back to the defaults (GUI.Reset, so Engine.Reset, calls it), with the quality level and device answers.
		internal static void Reset()
		{
			width = 1024; height = 768; dpi = 96; fullScreen = lockCursor = false;
			sleepTimeout = -2; modes = null; QualitySettings.SetQualityLevel(3);
			SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = false;
		}
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public sealed class QualitySettings
	{
		static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void IncreaseLevel() { SetQualityLevel(level + 1); }
		public static void DecreaseLevel() { SetQualityLevel(level - 1); }
	}

	public sealed class SystemInfo
	{
		// This machine has no gyroscope or accelerometer; the host or a test may say otherwise.
		public static bool supportsGyroscope, supportsAccelerometer;
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return ProcInfo("/proc/cpuinfo", "model name") ?? RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int systemMemorySize
		{
			get
			{
				string kb = ProcInfo("/proc/meminfo", "MemTotal");
				long n;
				if (kb != null && long.TryParse(kb.Split(' ')[0], out n)) return (int)(n / 1024);
				return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
			}
		}
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		// Nothing is rendered: the graphics device is a null one, as in a player run without graphics.
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }

		static string ProcInfo(string file, string key)
		{
			try
			{
				foreach (string line in File.ReadLines(file))
					if (line.StartsWith(key)) return line.Substring(line.IndexOf(':') + 1).Trim();
			}
			catch (Exception) {}
			return null;
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public sealed class Handheld
	{
		// No movie player here: nothing plays, the call returns at once.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
	}
}
