// Stand-in for the A* Pathfinding Project: graphs, nodes, integer coordinates and nearest-node queries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public struct Int3
	{
		const float Precision = 1000f;
		public int x, y, z;

		public static Int3 zero => new Int3();

		Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

		public Int3(Vector3 position)
		{
			x = (int)Math.Round(position.x * Precision);
			y = (int)Math.Round(position.y * Precision);
			z = (int)Math.Round(position.z * Precision);
		}

		public float sqrMagnitude => (float)((double)x * x + (double)y * y + (double)z * z);
		public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);
		public int costMagnitude => (int)Math.Round(magnitude);

		public static explicit operator Int3(Vector3 v) => new Int3(v);
		public static explicit operator Vector3(Int3 i) => new Vector3(i.x / Precision, i.y / Precision, i.z / Precision);
		public static Int3 operator +(Int3 a, Int3 b) => new Int3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Int3 operator -(Int3 a, Int3 b) => new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Int3 operator *(Int3 a, float f) => new Int3((int)Math.Round(a.x * f), (int)Math.Round(a.y * f), (int)Math.Round(a.z * f));
		public static bool operator ==(Int3 a, Int3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Int3 a, Int3 b) => !(a == b);
		public override bool Equals(object o) => o is Int3 i && i == this;
		public override int GetHashCode() => x * 73856093 ^ y * 19349663 ^ z * 83492791;
	}

	public abstract class GraphNode
	{
		static int nextIndex;
		public Int3 position;
		public bool Walkable = true;
		public readonly int NodeIndex = nextIndex++;
		internal uint Area;

		public abstract void GetConnections(Action<GraphNode> action);
	}

	public class PointNode : GraphNode
	{
		public GraphNode[] connections = new GraphNode[0];
		internal uint[] connectionCosts = new uint[0];

		public PointNode(AstarPath astar) { }

		public void AddConnection(GraphNode node, uint cost)
		{
			int i = Array.IndexOf(connections, node);
			if (i >= 0) { connectionCosts[i] = cost; return; }
			Array.Resize(ref connections, connections.Length + 1);
			Array.Resize(ref connectionCosts, connectionCosts.Length + 1);
			connections[i = connections.Length - 1] = node;
			connectionCosts[i] = cost;
		}

		public override void GetConnections(Action<GraphNode> action) { foreach (var c in connections) action(c); }

		internal uint CostTo(GraphNode node) => connectionCosts[Array.IndexOf(connections, node)];
	}

	public struct NNInfo
	{
		public GraphNode node;
		public GraphNode constrainedNode;
		public Vector3 clampedPosition;

		public static explicit operator GraphNode(NNInfo info) => info.node;
	}

	public class NNConstraint
	{
		public bool constrainWalkability = true;
		public bool constrainDistance = true;

		public virtual bool Suitable(GraphNode node) => !constrainWalkability || node.Walkable;
	}

	public abstract class NavGraph
	{
		internal readonly List<GraphNode> nodes = new List<GraphNode>();

		public void GetNodes(Func<GraphNode, bool> action)
		{
			foreach (var n in nodes.ToArray()) if (!action(n)) return;
		}

		public NNInfo GetNearest(Vector3 position, NNConstraint constraint = null)
		{
			GraphNode best = null;
			float bestDist = float.PositiveInfinity;
			foreach (var n in nodes)
			{
				if (constraint != null && !constraint.Suitable(n)) continue;
				float d = ((Vector3)n.position - position).sqrMagnitude;
				if (d < bestDist) { bestDist = d; best = n; }
			}
			return best == null ? new NNInfo() : new NNInfo { node = best, constrainedNode = best, clampedPosition = (Vector3)best.position };
		}
	}

	public class PointGraph : NavGraph
	{
		public float maxDistance;
		public bool optimizeForSparseGraph;
		public bool optimizeFor2D;

		public int nodeCount => nodes.Count;

		public T AddNode<T>(T node, Int3 position) where T : PointNode
		{
			node.position = position;
			nodes.Add(node);
			return node;
		}

		// Nearest-node queries search the node list directly, so there is no separate lookup to rebuild.
		public void RebuildNodeLookup() { }
	}

	// Recast rasterization of meshes and colliders is not simulated: the graph has no nodes, only its settings and bounds.
	public class RecastGraph : NavGraph
	{
		public float maxSlope;
		public bool useTiles;
		public bool rasterizeMeshes;
		public bool rasterizeColliders;
		public int editorTileSize;
		public float contourMaxError;
		public float maxEdgeLength;
		public float characterRadius;
		public LayerMask mask;
		public Bounds forcedBounds;

		public void SnapForceBoundsToScene()
		{
			bool any = false;
			foreach (var c in UnityEngine.Object.FindObjectsOfType<Collider>())
			{
				if (!rasterizeColliders || !c.enabled || ((mask.value >> c.gameObject.layer) & 1) == 0) continue;
				if (any) forcedBounds.Encapsulate(c.bounds); else forcedBounds = c.bounds;
				any = true;
			}
		}

		// A line is obstructed when it leaves the navmesh; with no rasterized navmesh every line does.
		public bool Linecast(Vector3 origin, Vector3 end, GraphNode hint) => true;
	}
}
