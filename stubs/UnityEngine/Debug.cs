// Stand-in for the Unity engine (UnityEngine): Debug and Gizmos (log lines go to Engine.log; lines and gizmos are not drawn). Not the real engine.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message) { Engine.log?.Invoke(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	/// <summary>Editor drawing: nothing is drawn, the color is held.</summary>
	public sealed class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
