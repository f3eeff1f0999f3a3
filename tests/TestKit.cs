using System.Collections.Generic;
using System.IO;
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

	// The first call notes each static field's start value; later calls put them back.
	static void RestoreStatics()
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
