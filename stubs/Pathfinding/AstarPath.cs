// Stand-in for the A* Pathfinding Project: the AstarPath component (graphs and their scan, nearest node, queued paths and work
// items, flood fill).
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public class AstarWorkItem
	{
		internal readonly Func<bool, bool> update;
		public AstarWorkItem(Func<bool, bool> update) { this.update = update; }
	}

	public static AstarPath active;

	public PathLog logPathResults;
	public float maxFrameTime = 1f;
	public bool scanOnStartup = true;
	public float maxNearestNodeDistance = 100;
	public AstarData astarData = new AstarData();

	readonly List<AstarWorkItem> workItems = new List<AstarWorkItem>();
	readonly List<Path> pathQueue = new List<Path>();

	public NavGraph[] graphs => astarData.graphs;

	void Awake() { active = this; }

	void OnDestroy() { if (active == this) active = null; }

	void Update()
	{
		foreach (var item in workItems.ToArray())
			if (item.update(false)) workItems.Remove(item);
		var paths = pathQueue.ToArray();
		pathQueue.Clear();
		foreach (var p in paths) if (!p.done) p.Calculate(this);
	}

	// Paths are computed between frames, so an update is always safe to run at once.
	public static void RegisterSafeUpdate(Action callback)
	{
		if (callback != null) callback();
	}

	public void AddWorkItem(AstarWorkItem item) { workItems.Add(item); }

	internal void Enqueue(Path p) { pathQueue.Add(p); }

	// A scan lays the recast graphs' nodes from the colliders (node graphs are built by code), then finds the connected areas.
	public void Scan()
	{
		foreach (var g in graphs) g.Scan();
		FloodFill();
	}

	public void FloodFill(GraphNode seed = null)
	{
		uint area = 0;
		var all = new List<GraphNode>();
		foreach (var g in graphs) g.GetNodes(n => { n.Area = 0; all.Add(n); return true; });
		foreach (var n in all)
		{
			if (n.Area != 0 || !n.Walkable) continue;
			area++;
			var stack = new Stack<GraphNode>();
			n.Area = area;
			stack.Push(n);
			while (stack.Count > 0)
				stack.Pop().GetConnections(c => { if (c.Area == 0 && c.Walkable) { c.Area = area; stack.Push(c); } });
		}
	}

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		NNInfo best = new NNInfo();
		float bestDist = float.PositiveInfinity;
		foreach (var g in graphs)
		{
			var info = g.GetNearest(position, constraint);
			if (info.node == null) continue;
			float d = (info.clampedPosition - position).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = info; }
		}
		if (best.node != null && constraint != null && constraint.constrainDistance && bestDist > maxNearestNodeDistance * maxNearestNodeDistance)
			return new NNInfo();
		return best;
	}
}

namespace Pathfinding
{
	public enum PathLog { OnlyErrors }

	public class AstarData
	{
		internal NavGraph[] graphs = new NavGraph[0];

		public RecastGraph recastGraph => graphs.OfType<RecastGraph>().FirstOrDefault();

		public void AddGraph(NavGraph graph) { graphs = graphs.Concat(new[] { graph }).ToArray(); }
	}

	// Dynamic navmesh tile updates are plain here: the navmesh is laid by a whole scan.
	public class TileHandlerHelper : MonoBehaviour
	{
		public void ForceUpdate() { }
	}

	public class NavmeshCut : MonoBehaviour
	{
		public void ForceUpdate() { }
	}

	public static class AstarMath
	{
		public static float NearestPointFactor(Int3 lineStart, Int3 lineEnd, Int3 point)
		{
			var dir = lineEnd - lineStart;
			double magn = dir.sqrMagnitude;
			var rel = point - lineStart;
			double dot = (double)rel.x * dir.x + (double)rel.y * dir.y + (double)rel.z * dir.z;
			return magn != 0 ? (float)(dot / magn) : (float)dot;
		}
	}
}
