using UnityEngine;
using Xunit;

// Jobs 50 and 51: movers and timers, stepped through the engine loop.
public class MoversAndTimersTests : EngineTest
{
	[Fact]
	public void RotateThisSpinsByItsSpeedPerSecond()
	{
		rotateThis r = null;
		Engine.Build(() => { r = new GameObject("spinner").AddComponent<rotateThis>(); r.rotationSpeedX = 0; r.rotationSpeedY = 90; });
		Engine.Run(1f);
		Assert.InRange(r.transform.eulerAngles.y, 88f, 92f);
	}
}
