using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 26-34 in a third-person level from host/Scenes.cs, each scene extended as a designer would.
public abstract class LevelTest : EngineTest
{
	protected Player player;

	protected static GameObject Go(string name, Vector3 pos, Transform parent = null) { var g = new GameObject(name); g.transform.parent = parent; g.transform.localPosition = pos; return g; }

	protected static BoxCollider Box(string name, Vector3 pos, Vector3 size, bool trigger)
	{
		var b = Go(name, pos).AddComponent<BoxCollider>(); b.size = size; b.isTrigger = trigger; return b;
	}

	// Level 1 with the designer's additions built into the same scene, then a frame for Start.
	protected void Level(System.Action extra = null)
	{
		Scenes.RegisterAll();
		Engine.RegisterScene("Test", () => { Scenes.Level(0); extra?.Invoke(); });
		Application.LoadLevel("StartMenu");
		Engine.Step();
		Application.LoadLevel("Test");
		Engine.Step();
		player = LevelStatus.player;
	}

	protected static void Press(string button) { Input.SetButton(button, true); Engine.Step(); Input.SetButton(button, false); Engine.Step(); }
}

// Job 32 and the AStar route of issue 13.
public class RadarTests : LevelTest
{
	Radar radar;
	Transform target;

	void RadarLevel(PathType route)
	{
		Level(() => {
			var p = GameObject.Find("Player");
			p.AddComponent<NavMeshAgent>();
			p.AddComponent<PathSeeker>();
			radar = Go("Radar", new Vector3(0, 50, 0)).AddComponent<Radar>();
			var cam = Go("RadarCamera", Vector3.zero, radar.transform).AddComponent<Camera>();
			cam.orthographic = true; cam.orthographicSize = 20; cam.rect = new Rect(0.75f, 0.75f, 0.25f, 0.25f);
			radar.radarCamera = cam.transform;
			Go("Route", new Vector3(0, -1, 0), radar.transform).AddComponent<LineRenderer>();
			radar.routePathfinding = route;
			radar.mapMaterial = new Material(Shader.Find("Diffuse"));
			radar.friendsTexture = radar.enemiesTexture = new Texture2D(8, 8);
			target = Go("Target", new Vector3(0, 0, 30)).transform;
			radar.target = target;
			// A wall across the way, with waypoints round its end.
			Box("Wall", new Vector3(-2, 1.5f, 15), new Vector3(16, 4, 1), false);
			Go("WP1", new Vector3(8, 1, 12)).AddComponent<AutoWayPoint>();
			Go("WP2", new Vector3(8, 1, 18)).AddComponent<AutoWayPoint>();
			Go("Ally", new Vector3(3, 1, 3)).tag = "Friend";
			Go("Foe", new Vector3(-5, 1, 8)).tag = "Enemy";
			Go("FarFoe", new Vector3(0, 1, 40)).tag = "Enemy";
		});
	}

	[Fact]
	public void AStarRouteGoesRoundTheWallToTheTarget()
	{
		RadarLevel(PathType.AStar);
		Engine.Run(1.5f);
		Vector3[] path = player.path;
		Assert.NotNull(path);
		Assert.True(path.Length >= 3);
		Assert.Equal(target.position, path[path.Length - 1]);
		Assert.True(path.Skip(1).Take(path.Length - 2).All(p => p.x > 6), "the route passes the wall's open end");
		var line = radar.GetComponentInChildren<LineRenderer>();
		Assert.True(line.enabled);
		Assert.Equal(path.Length, line.positions.Length);
		Assert.Equal(new Vector3(target.position.x, line.transform.position.y, target.position.z), line.positions[path.Length - 1]);
		Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions.Take(2)));
	}

	[Fact]
	public void MapFollowsThePlayerAndShowsBlipsInRange()
	{
		RadarLevel(PathType.None);
		player.transform.position = new Vector3(4, 0, 6);
		Engine.Run(1.5f);
		Assert.Equal(4, radar.transform.position.x, 3);
		Assert.Equal(6, radar.transform.position.z, 3);
		Assert.Equal(50, radar.transform.position.y, 3);
		// One friend and one enemy lie inside 0.75 of the 20 m view; the far enemy does not.
		Assert.True(2 == GUI.drawn.Count(r => r.kind == "DrawTexture"), string.Join(" | ", GUI.drawn.Select(r => r.kind + ":" + r.text)));
	}
}
