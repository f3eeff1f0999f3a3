using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine with its own PlayerPrefs file, and with the game's static
// fields as a fresh run of the program has them.
public abstract class EngineTest : System.IDisposable
{
	static List<KeyValuePair<FieldInfo, object>> statics;

	protected EngineTest()
	{
		Engine.Reset();
		Engine.log = null;
		RestoreStatics();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".txt");
	}

	public void Dispose()
	{
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
		Engine.Reset();
		Engine.log = null;
	}

	// The first call notes each static field's start value; later calls put them back (as a restart does).
	protected static void RestoreStatics()
	{
		if (statics == null)
		{
			statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (var t in typeof(GameStatus).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
		}
		else foreach (var s in statics) s.Key.SetValue(null, s.Value);
	}
}

// The host's scenes as the tests play them, placed objects, and input as a user gives it.
internal static class LevelKit
{
	// From the host's start scene (menu, when given, sets up its GameStatus) into its third-person
	// Level01 with extras built into the level's scene; steps frames there and gives its player.
	public static Player Play(System.Action extras = null, int frames = 1, System.Action<GameStatus> menu = null)
	{
		Engine.RegisterScene("StartMenu", Scenes.StartMenu);
		Engine.RegisterScene("Level01", () => { Scenes.Level(0); extras?.Invoke(); });
		Scenes.RegisterAll();
		Application.LoadLevel("StartMenu");
		Engine.Step();
		menu?.Invoke(Object.FindObjectOfType<GameStatus>());
		Application.LoadLevel("Level01");
		Engine.Step(frames);
		return LevelStatus.player;
	}

	public static GameObject Go(string name, Transform parent = null, Vector3 pos = default)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = pos;
		return go;
	}
	public static GameObject Go(string name, Vector3 pos, Transform parent = null) => Go(name, parent, pos);
	public static T Make<T>(string name, Vector3 pos = default) where T : Component => Go(name, pos).AddComponent<T>();

	// A control pressed on the screen; a key or button pressed and let go; a text on the screen.
	public static void Press(string text) { GUI.Press(text); Engine.Step(2); }
	public static void Key(string key) { Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); Engine.Step(); }
	public static void Button(string name) { Input.SetButton(name, true); Engine.Step(); Input.SetButton(name, false); Engine.Step(); }
	public static bool Shown(string text) => GUI.drawn.Any(r => r.text == text);
}
