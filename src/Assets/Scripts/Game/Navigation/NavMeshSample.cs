/*
 * Builds a per-request snapshot of the active recast graph. QueueSample adds a work item to
 * AstarPath that claims a pooled sampler and walks the graph's nodes, recording each node's index,
 * position and node, building symmetric adjacency from its connections, and choosing the node
 * nearest a point as StartCell. The callback then runs synchronously and the sampler goes back to
 * the pool, so callers must not keep it past the callback. Line of sight between cells comes from
 * recast linecasts and is memoized in both directions.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using Random=UnityEngine.Random;

public class NavMeshSample : IAstarPooledObject
{
	/// <summary>
	/// Stays -1 until QueueSample sees a node.
	/// </summary>
	public int StartCell = -1;

	private Dictionary<int, GridCellInfo> CellCache = new Dictionary<int, GridCellInfo>();
	private Dictionary<int, List<int>> AdjacentCellCache = new Dictionary<int, List<int>>();
	private Dictionary<int, Dictionary<int, bool>> LinearCellCache = new Dictionary<int, Dictionary<int, bool>>();


	/// <summary>
	/// Clears the inner adjacency and linearity collections but keeps their outer entries, so the
	/// allocated lists and dictionaries are reused the next time the sampler is claimed.
	/// </summary>
	public void OnEnterPool()
	{
		CellCache.Clear();
		foreach (var kvp in AdjacentCellCache)
		{
			kvp.Value.Clear();
		}
		foreach (var kvp in LinearCellCache)
		{
			kvp.Value.Clear();
		}
	}


	/// <summary>
	/// Records an undirected edge once and returns true only when it is new. Only aList is checked
	/// for duplicates, which works because both lists are always updated together.
	/// </summary>
	internal bool Connect(int a, int b)
	{
		List<int> aList;
		AdjacentCellCache.TryGetValue(a, out aList);
		List<int> bList;
		AdjacentCellCache.TryGetValue(b, out bList);
		if(bList == null)
		{
			bList = new List<int>();
			AdjacentCellCache.Add(b, bList);
		}
		if(aList == null)
		{
			aList = new List<int>();
			AdjacentCellCache.Add(a, aList);
			aList.Add(b);
			bList.Add(a);
			return true;
		}
		if(!aList.Contains(b))
		{
			aList.Add(b);
			bList.Add(a);
			return true;
		}
		return false;
	}

	public ICollection<GridCellInfo> SampledInfos
	{
		get { return CellCache.Values; }
	}

	/// <summary>
	/// Uses the Dictionary indexer, so an index that was not sampled throws KeyNotFoundException.
	/// </summary>
	public GridCellInfo CellForIndex(int i)
	{
		return CellCache[i];
	}
	public ICollection<int> AdjacentCells(int cellIndex)
	{
		// Returns the cached list itself, not a copy, and throws for an index that has no
		// adjacency entry.
		return AdjacentCellCache[cellIndex];
	}

	public int? NearestCell(Vector3 point)
	{
		var r = AstarPath.active.astarData.recastGraph.GetNearest(point);
		if(r.node != null)
		{
			var n = r.node;
			return n.NodeIndex;
		}
		return null;
	}

	public bool CalculateCellIsLinear(int aIndex, Vector3 point)
	{
		// Not cached, because the endpoint is an arbitrary point and not a cell.
		var linecastHit = AstarPath.active.astarData.recastGraph.Linecast(CellCache[aIndex].Position, point, CellCache[aIndex].Node);
		return !linecastHit;
	}

	public bool CellsAreLinear(int aIndex, int bIndex)
	{
		// A cell is always linear with itself, and this case skips the linecast.
		if (aIndex == bIndex) return true;
		Dictionary<int, bool> bDict;
		if(!LinearCellCache.TryGetValue(aIndex, out bDict))
		{
			bDict = new Dictionary<int, bool>();
			LinearCellCache.Add(aIndex, bDict);
		}
		bool val;
		if(!bDict.TryGetValue(bIndex, out val))
		{
			Dictionary<int, bool> aDict;
			if(!LinearCellCache.TryGetValue(bIndex, out aDict))
			{
				aDict = new Dictionary<int, bool>();
				LinearCellCache.Add(bIndex, aDict);
			}
			var linecastHit = AstarPath.active.astarData.recastGraph.Linecast(CellCache[aIndex].Position, CellCache[bIndex].Position, CellCache[aIndex].Node);
			val = !linecastHit;
			// Stores the result under both (a, b) and (b, a), so a later query in either order is
			// a cache hit.
			bDict.Add(bIndex, val);
			aDict.Add(aIndex, val);
		}
		return val;
	}

	public static void QueueSample(Vector3 nearestPoint, Action<NavMeshSample> sample)
	{
		AstarPath.active.AddWorkItem(new AstarPath.AstarWorkItem(force =>
		{
			NavMeshSample sampler = ObjectPool<NavMeshSample>.Claim();
			float nearestSqrMagnitude = float.MaxValue;
			var recast = AstarPath.active.astarData.recastGraph;
			recast.GetNodes(node =>
			{
				// Guards against adding the same node index twice to the cell cache.
				var cell = new GridCellInfo(node.NodeIndex, (Vector3)node.position, node);
				if(!sampler.CellCache.ContainsKey(cell.Index))
				{
					sampler.CellCache.Add(cell.Index, cell);
				}
				node.GetConnections(n =>
				{
					sampler.Connect(node.NodeIndex, n.NodeIndex);
				});
				// Keeps the smallest squared distance seen, so StartCell ends up as the node
				// nearest nearestPoint.
				var nsm = ((Vector3)node.position - nearestPoint).sqrMagnitude;
				if(nsm < nearestSqrMagnitude)
				{
					nearestSqrMagnitude = nsm;
					sampler.StartCell = cell.Index;
				}
				return true;
			} );
			sample.Invoke(sampler);
			ObjectPool<NavMeshSample>.Release(sampler);
			return true;
		}));
	}

	/// <summary>
	/// Equality and hash use Index only, so two infos with the same index compare equal even if
	/// their positions differ.
	/// </summary>
	public struct GridCellInfo
	{
		internal readonly GraphNode Node;
		public readonly int Index;
		public readonly Vector3 Position;


		public GridCellInfo(int index, Vector3 position, GraphNode node)
		{
			Index = index;
			Position = position;
			Node = node;
		}

		public override bool Equals(object obj)
		{
			return obj is GridCellInfo && ((GridCellInfo)obj).Index == Index;
		}

		public override int GetHashCode()
		{
			return Index;
		}
	}
}
