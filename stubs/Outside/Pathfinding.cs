// Stand-in for the outside A* pathfinding package (the path component on an AI or the player): a small
// stand-in, not the real package. It answers the message TargetPosition(Vector3) with a path over the
// level's waypoints (components named nodeType, e.g. the game's AutoWayPoint) joined wherever a
// Physics.Linecast finds the way clear, or straight when the way to the target is clear. It sends back
// CurrentWaypoint(Vector3) with the next point to steer to and Path(Vector3[]) with the whole path.
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Pathfinding/Path Seeker")]
public class PathSeeker : MonoBehaviour
{
	public string nodeType = "AutoWayPoint";	// components of this type name are the graph's nodes
	public float repathRate = 0.5f;			// seconds between two path searches
	public float nextWaypointDistance = 1.5f;	// horizontal distance at which the next point is taken
	public float endReach = 1.0f;				// a hit this close to the target (its own collider) counts as clear
	public LayerMask obstacles = -1;
	public float graphRefresh = 3.0f;			// seconds the waypoint graph is kept before it is rebuilt

	Vector3[] path = new Vector3[0];
	int index;
	float nextRepath = -1;
	List<Vector3> nodes = new List<Vector3>();
	bool[,] links;
	float graphTime = -1;

	public void TargetPosition(Vector3 target)
	{
		if (Time.time >= nextRepath || Time.time < nextRepath - repathRate)
		{
			nextRepath = Time.time + repathRate;
			path = FindPath(transform.position, target);
			index = 1;
			SendMessage("Path", path, SendMessageOptions.DontRequireReceiver);
		}
		while (index < path.Length - 1 && Flat(path[index] - transform.position).magnitude < nextWaypointDistance)
			index++;
		SendMessage("CurrentWaypoint", path[Mathf.Min(index, path.Length - 1)], SendMessageOptions.DontRequireReceiver);
	}

	static Vector3 Flat(Vector3 v) { v.y = 0; return v; }

	Vector3[] FindPath(Vector3 start, Vector3 goal)
	{
		// Own colliders are switched off meanwhile, so the lines do not stop at the seeker itself.
		List<Collider> own = new List<Collider>();
		foreach (Collider c in transform.root.GetComponentsInChildren<Collider>())
			if (c.enabled) { c.enabled = false; own.Add(c); }
		Vector3[] result = Search(start, goal);
		foreach (Collider c in own) c.enabled = true;
		return result;
	}

	Vector3[] Search(Vector3 start, Vector3 goal)
	{
		if (Clear(start, goal)) return new Vector3[] { start, goal };
		if (graphTime < 0 || Time.time >= graphTime + graphRefresh || Time.time < graphTime) BuildGraph();
		// Dijkstra over start (n), goal (n + 1) and the waypoints (0 .. n - 1).
		int n = nodes.Count;
		float[] dist = new float[n + 2];
		int[] prev = new int[n + 2];
		bool[] done = new bool[n + 2];
		for (int i = 0; i < n + 2; i++) { dist[i] = float.MaxValue; prev[i] = -1; }
		dist[n] = 0;
		while (true)
		{
			int u = -1;
			for (int i = 0; i < n + 2; i++)
				if (!done[i] && dist[i] < float.MaxValue && (u < 0 || dist[i] < dist[u])) u = i;
			if (u < 0 || u == n + 1) break;
			done[u] = true;
			Vector3 pu = u == n ? start : nodes[u];
			for (int v = 0; v < n + 2; v++)
			{
				if (done[v] || v == n) continue;
				Vector3 pv = v == n + 1 ? goal : nodes[v];
				bool linked = u < n && v < n ? links[u, v] : Clear(pu, pv);
				float d = dist[u] + Vector3.Distance(pu, pv);
				if (linked && d < dist[v]) { dist[v] = d; prev[v] = u; }
			}
		}
		// No way round: go straight and let the mover meet the obstacle.
		if (prev[n + 1] < 0) return new Vector3[] { start, goal };
		List<Vector3> result = new List<Vector3>();
		for (int v = n + 1; v >= 0; v = prev[v]) result.Insert(0, v == n + 1 ? goal : v == n ? start : nodes[v]);
		return result.ToArray();
	}

	void BuildGraph()
	{
		graphTime = Time.time;
		nodes = new List<Vector3>();
		foreach (MonoBehaviour m in FindObjectsOfType<MonoBehaviour>())
			if (m.GetType().Name == nodeType && m.isActiveAndEnabled) nodes.Add(m.transform.position);
		links = new bool[nodes.Count, nodes.Count];
		for (int i = 0; i < nodes.Count; i++)
			for (int j = i + 1; j < nodes.Count; j++)
				links[i, j] = links[j, i] = Clear(nodes[i], nodes[j]);
	}

	// The way is clear when nothing solid lies between (triggers are passed through).
	bool Clear(Vector3 from, Vector3 to)
	{
		RaycastHit hit;
		for (int i = 0; i < 8 && Physics.Linecast(from, to, out hit, obstacles); i++)
		{
			if (!hit.collider.isTrigger) return Vector3.Distance(hit.point, to) <= endReach;
			from = hit.point + (to - from).normalized * 0.05f;
		}
		return true;
	}
}
