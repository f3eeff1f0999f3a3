using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine with its own PlayerPrefs file.
public abstract class EngineTest : System.IDisposable
{
	protected EngineTest()
	{
		Engine.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".txt");
	}

	public void Dispose()
	{
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
		Engine.Reset();
	}
}
