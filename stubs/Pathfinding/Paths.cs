// Stand-in for the A* Pathfinding Project: the Seeker and the paths it asks AstarPath to search (A* over node connections,
// the ends at the points of the end nodes nearest to the start and end).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
	public enum PathCompleteState { NotCalculated, Error, Complete, Partial }

	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public OnPathDelegate callback;
		public PathCompleteState CompleteState;
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = new List<Vector3>();
		internal OnPathDelegate seekerCallback;
		internal bool done;
		internal Vector3 startPoint;
		internal Vector3[] endPoints;

		public bool IsDone() => done;

		public float GetTotalLength()
		{
			float length = 0;
			for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
			return length;
		}

		internal void Calculate(AstarPath astar)
		{
			var walkable = new NNConstraint { constrainDistance = false };
			GraphNode start = astar.GetNearest(startPoint, walkable).node;
			var ends = new Dictionary<GraphNode, Vector3>();
			foreach (var e in endPoints)
			{
				var n = astar.GetNearest(e, walkable).node;
				if (n != null && (start == null || n.Area == start.Area) && !ends.ContainsKey(n)) ends[n] = e;
			}
			var targets = new HashSet<GraphNode>(ends.Keys);
			CompleteState = PathCompleteState.Error;
			if (start != null && targets.Count > 0)
			{
				var cameFrom = new Dictionary<GraphNode, GraphNode>();
				var cost = new Dictionary<GraphNode, double> { { start, 0 } };
				var open = new PriorityQueue<GraphNode, double>();
				var closed = new HashSet<GraphNode>();
				open.Enqueue(start, Heuristic(start, targets));
				while (open.Count > 0)
				{
					var current = open.Dequeue();
					if (!closed.Add(current)) continue;
					if (targets.Contains(current))
					{
						for (var n = current; n != null; n = cameFrom.TryGetValue(n, out var prev) ? prev : null) path.Insert(0, n);
						// The ends are the points of the end nodes nearest to the start and end, as the seeker's modifier sets them.
						vectorPath = path.Select(n => (Vector3)n.position).ToList();
						if (path.Count == 1 && start.ClosestPoint(startPoint) != current.ClosestPoint(ends[current])) vectorPath.Add(vectorPath[0]);
						vectorPath[0] = start.ClosestPoint(startPoint);
						vectorPath[vectorPath.Count - 1] = current.ClosestPoint(ends[current]);
						CompleteState = PathCompleteState.Complete;
						break;
					}
					var pn = current as PointNode;
					current.GetConnections(next =>
					{
						if (!next.Walkable || closed.Contains(next)) return;
						double g = cost[current] + (pn != null ? pn.CostTo(next) : (next.position - current.position).costMagnitude);
						if (cost.TryGetValue(next, out var known) && known <= g) return;
						cost[next] = g;
						cameFrom[next] = current;
						open.Enqueue(next, g + Heuristic(next, targets));
					});
				}
			}
			done = true;
			if (seekerCallback != null) seekerCallback(this);
			if (callback != null) callback(this);
		}

		static double Heuristic(GraphNode n, HashSet<GraphNode> targets) => targets.Min(t => (double)(t.position - n.position).magnitude);
	}

	public class MultiTargetPath : Path { }

	public class Seeker : MonoBehaviour
	{
		Path current;

		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null) => Start(new Path(), start, new[] { end }, callback);

		public MultiTargetPath StartMultiTargetPath(Vector3 start, Vector3[] endPoints, bool pathsForAll, OnPathDelegate callback = null, int graphMask = -1) =>
			(MultiTargetPath)Start(new MultiTargetPath(), start, endPoints, callback);

		Path Start(Path p, Vector3 start, Vector3[] ends, OnPathDelegate callback)
		{
			if (current != null && !current.done) { current.done = true; current.CompleteState = PathCompleteState.Error; }
			p.startPoint = start;
			p.endPoints = ends;
			p.seekerCallback = callback;
			current = p;
			if (AstarPath.active != null) AstarPath.active.Enqueue(p);
			else { p.done = true; p.CompleteState = PathCompleteState.Error; }
			return p;
		}

		public Path GetCurrentPath() => current;

		// Paths are not pooled here, so there is no claim to release.
		public void ReleaseClaimedPath() { }
	}
}
