// Stand-in for the A* Pathfinding Project: graphs, nodes, integer coordinates and nearest-node queries; a recast graph's scan
// lays walkable nodes on a grid over the tops of the colliders in its mask, and its linecast answers from them.
using System;
using System.Collections.Generic;
using System.Linq;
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

		// The point of the node nearest to p: a point node is its position.
		internal virtual Vector3 ClosestPoint(Vector3 p) => (Vector3)position;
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

		// Node graphs built by code have nothing to scan.
		internal virtual void Scan() { }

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
				float d = (n.ClosestPoint(position) - position).sqrMagnitude;
				if (d < bestDist) { bestDist = d; best = n; }
			}
			return best == null ? new NNInfo() : new NNInfo { node = best, constrainedNode = best, clampedPosition = best.ClosestPoint(position) };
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

	// A cell of the recast graph's grid: a walkable top, joined to the neighbouring cells a character can step to.
	internal class MeshNode : GraphNode
	{
		internal int x, z;
		internal float half;
		internal readonly List<MeshNode> connections = new List<MeshNode>();

		public override void GetConnections(Action<GraphNode> action) { foreach (var c in connections) action(c); }

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			var c = (Vector3)position;
			return new Vector3(Mathf.Clamp(p.x, c.x - half, c.x + half), c.y, Mathf.Clamp(p.z, c.z - half, c.z + half));
		}
	}

	// The navmesh as a grid of cells a character wide over the forced bounds: a cell's node stands on each top of a
	// non-trigger collider in the mask that is no steeper than maxSlope and where no such collider comes within the
	// character radius above it; neighbours join where the rise between them is no steeper than maxSlope.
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

		readonly Dictionary<(int, int), List<MeshNode>> cells = new Dictionary<(int, int), List<MeshNode>>();
		float size;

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

		internal override void Scan()
		{
			nodes.Clear();
			cells.Clear();
			size = 2f * characterRadius;
			if (!rasterizeColliders || size <= 0f) return;
			float cos = Mathf.Cos(maxSlope * Mathf.Deg2Rad), climb = size * Mathf.Tan(maxSlope * Mathf.Deg2Rad);
			var min = forcedBounds.min;
			int nx = Mathf.FloorToInt(forcedBounds.size.x / size), nz = Mathf.FloorToInt(forcedBounds.size.z / size);
			// The colliders in the bounds are found once; each cell's downward ray and each top's clearance then test their shapes.
			var solids = Physics.OverlapSphere(forcedBounds.center, forcedBounds.extents.magnitude, mask.value).Where(c => !c.isTrigger).Select(c => c.Shape()).ToArray();
			for (int x = 0; x < nx; x++)
				for (int z = 0; z < nz; z++)
				{
					var top = new Vector3(min.x + (x + 0.5f) * size, forcedBounds.max.y + 0.01f, min.z + (z + 0.5f) * size);
					foreach (var solid in solids)
					{
						if (!solid.Cast(top, Vector3.down, 0f, forcedBounds.size.y + 0.02f, out var hit) || hit.normal.y < cos) continue;
						var standing = hit.point + Vector3.up * (characterRadius / cos + 0.01f);
						var body = new Shape(standing, standing, characterRadius);
						if (solids.Any(other => body.Separation(other, out _, out _) <= 0f)) continue;
						var node = new MeshNode { position = (Int3)hit.point, x = x, z = z, half = size / 2f };
						nodes.Add(node);
						if (!cells.ContainsKey((x, z))) cells[(x, z)] = new List<MeshNode>();
						cells[(x, z)].Add(node);
					}
				}
			// A diagonal joins only where both cells beside it are walkable too, so that no path cuts a corner.
			foreach (MeshNode node in nodes)
				for (int dx = -1; dx <= 1; dx++)
					for (int dz = -1; dz <= 1; dz++)
						if ((dx != 0 || dz != 0) && (dx == 0 || dz == 0 || Near(node.x + dx, node.z, node, climb) != null && Near(node.x, node.z + dz, node, climb) != null))
						{
							var next = Near(node.x + dx, node.z + dz, node, climb * new Vector2(dx, dz).magnitude);
							if (next != null) node.connections.Add(next);
						}
		}

		// The node of a cell that a character on the given node can step to, if any.
		MeshNode Near(int x, int z, MeshNode from, float climb) =>
			cells.TryGetValue((x, z), out var list) ? list.FirstOrDefault(n => Mathf.Abs(((Vector3)n.position).y - ((Vector3)from.position).y) <= climb) : null;

		// A line is obstructed where it leaves the navmesh: followed over the cells from the hint's node, it must reach
		// each next cell under it through a connection.
		public bool Linecast(Vector3 origin, Vector3 end, GraphNode hint)
		{
			var node = hint as MeshNode ?? GetNearest(origin).node as MeshNode;
			if (node == null) return true;
			var delta = end - origin;
			delta.y = 0f;
			int steps = Mathf.CeilToInt(delta.magnitude / (size * 0.25f));
			var min = forcedBounds.min;
			for (int i = 1; i <= steps; i++)
			{
				var p = origin + delta * (i / (float)steps);
				int x = Mathf.FloorToInt((p.x - min.x) / size), z = Mathf.FloorToInt((p.z - min.z) / size);
				if (x == node.x && z == node.z) continue;
				node = node.connections.FirstOrDefault(c => c.x == x && c.z == z);
				if (node == null) return true;
			}
			return false;
		}
	}
}
