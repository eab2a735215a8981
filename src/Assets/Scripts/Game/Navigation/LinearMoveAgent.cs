/*
 * Finds a path for the agent as a chain of straight segments over the sampled recast graph, cut
 * into steps no longer than maxMoveDistance. Compute queues a nav mesh sample and runs an A*-style
 * search inside the sampler callback. The cost is a LinearDistance, which ranks paths by number of
 * moves first and total length second. Each newly reached cell links back to the earliest ancestor
 * on the current chain that has a clear line to it, so segments can skip cells. A caller-supplied
 * goal function classifies each expanded cell, and the best goal's chain is unrolled into per-step
 * positions delivered through a promise.
 */
using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;
using Pathfinding;
using Pathfinding.RVO;
using Pathfinding.Util;
using Pathfinding.Voxels;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class LinearMoveAgent
{
	/// <summary>
	/// What the goal function sees for one expanded cell: the cell itself and the cost of the best
	/// path found to it so far.
	/// </summary>
	public struct LinearMoveNodeInfo
	{
		public NavMeshSample.GridCellInfo Cell;
		public LinearDistance Distance;


		public LinearMoveNodeInfo(NavMeshSample.GridCellInfo cell, LinearDistance distance)
		{
			Cell = cell;
			Distance = distance;
		}
	}


	public class LinearMovePath
	{
		public Vector3[] Moves
		{
			get; internal set;
		}
	}

	/// <summary>
	/// FinalGoal records the node and ends the search, NewBestGoal records it and keeps searching,
	/// NotGoal only keeps searching, and InvalidMove drops the node without expanding it.
	/// </summary>
	public enum LinearMoveGoalResultMode
	{
		FinalGoal,
		NewBestGoal,
		NotGoal,
		InvalidMove
	}

	public delegate LinearMoveGoalResultMode CheckGoalDelegate(LinearMoveNodeInfo info);


	/// <summary>
	/// Returns at once with an unsettled promise, which is resolved or rejected later, when the
	/// queued sample work item runs. maxMoveDistance is a divisor in every cost, so it must be
	/// positive.
	/// </summary>
	public static IPromise<LinearMovePath> Compute(CheckGoalDelegate goalFunc, IPathfindingHeuristicCalculator heuristicCalculator, AINavAgentController.AINavAgentLens lens, float maxMoveDistance)
	{
		var deferred = new Deferred<LinearMovePath>();
		Vector3 agentPosition = lens.CurrentPosition;
		NavMeshSample.QueueSample(agentPosition, sampler =>
		{
			if (sampler.SampledInfos.Count == 0)
			{
				deferred.Reject(new Exception("No nodes in nav graph"));
				return;
			}
			// openByNavMesh keeps exactly one search node per cell index, so costs and parents
			// attach to the same node whichever neighbour reaches it. There is no closed set, so a
			// node that has been removed from openSet can be re-added if a cheaper route reaches
			// it later.
			Dictionary<int, GraphItem> openByNavMesh = new Dictionary<int, GraphItem>();
			HashSet<GraphItem> openSet = new HashSet<GraphItem>();
			Dictionary<GraphItem, GraphItem> cameFrom = new Dictionary<GraphItem, GraphItem>();
			Dictionary<GraphItem, LinearDistance> gScore = new Dictionary<GraphItem, LinearDistance>();
			Dictionary<GraphItem, LinearDistance> fScore = new Dictionary<GraphItem, LinearDistance>();

			// The start node is the agent's exact position and has no cell (CellIndex stays -1).
			// Its only neighbour is the sampler's StartCell, the cell nearest the agent.
			GraphItem start = ObjectPool<GraphItem>.Claim();
			start.Reconfigure(agentPosition);
			openSet.Add(start);
			gScore.Add(start, LinearDistance.Zero);
			fScore.Add(start, new LinearDistance(maxMoveDistance, heuristicCalculator.EstimateDistance(agentPosition)));

			GraphItem bestGoal = null;
			// A pooled list is reused on each expansion of the start node to present StartCell as
			// its adjacency.
			List<int> oneElementList = ListPool<int>.Claim();
			while (openSet.Count > 0)
			{
				//Find item in open set with min estimated distance
				LinearDistance minEstimatedDistance = LinearDistance.Default;
				GraphItem current = null;
				// Linear scan for the lowest fScore. The first item is always taken because
				// current is null, so the initial minEstimatedDistance never decides anything.
				foreach (var item in openSet)
				{
					if (current == null || fScore[item] < minEstimatedDistance)
					{
						current = item;
						minEstimatedDistance = fScore[item];
					}
				}
				bool valid = true;//If node position is not a valid agent position, skip it
				// The goal function is consulted only for real cells, so the cellless start node
				// is never a goal.
				if(current.CellIndex >= 0)
				{
					bool isFinalGoal = false;
					switch (goalFunc(new LinearMoveNodeInfo(sampler.CellForIndex(current.CellIndex), gScore[current])))
					{
						case LinearMoveGoalResultMode.FinalGoal:
							bestGoal = current;
							isFinalGoal = true;
							break;
						case LinearMoveGoalResultMode.NewBestGoal:
							bestGoal = current;
							break;
						case LinearMoveGoalResultMode.InvalidMove:
							valid = false;
							break;
					}
					// Leaves the loop before current is removed; the open set is discarded anyway.
					if (isFinalGoal) break;
				}
				openSet.Remove(current);
				if(!valid)
				{
					// An invalid node is not expanded, so nothing is reached through it on this
					// visit.
					continue;
				}
				IEnumerable<int> adjacentCells;
				if(current.CellIndex >= 0)
				{
					adjacentCells = sampler.AdjacentCells(current.CellIndex);
				}else
				{
					oneElementList.Clear();
					oneElementList.Add(sampler.StartCell);
					adjacentCells = oneElementList;
				}
				foreach (var sc in adjacentCells)
				{
					GraphItem adjacent;
					if (!openByNavMesh.TryGetValue(sc, out adjacent))
					{
						adjacent = ObjectPool<GraphItem>.Claim();
						adjacent.Reconfigure(sampler.CellForIndex(sc).Position, sc);
						openByNavMesh.Add(sc, adjacent);
						gScore.Add(adjacent, LinearDistance.Default);
						fScore.Add(adjacent, LinearDistance.Default);
					}
					// The cost is measured from the earliest ancestor with line of sight to
					// adjacent, or from current if there is none. For example, with
					// maxMoveDistance 2, a parent cost of (1 move, 1.5) and a 3-unit segment
					// costing (2, 3), the tentative cost is (3, 4.5).
					var pIndex = FurthestLinearItem(sampler, cameFrom, adjacent, current);
					var tentative_gScore = gScore[pIndex] + new LinearDistance(maxMoveDistance, (pIndex.Position - adjacent.Position).magnitude);
					if(tentative_gScore < gScore[adjacent])
					{
						cameFrom[adjacent] = pIndex;
						gScore[adjacent] = tentative_gScore;
						var estimatedDist = fScore[adjacent];
						fScore[adjacent] = tentative_gScore + new LinearDistance(maxMoveDistance, heuristicCalculator.EstimateDistance(adjacent.Position));
						// A newly created node has the Default fScore, so any finite estimate
						// re-adds it. A node already seen is reopened only when its new estimate
						// beats its old one.
						if (!openSet.Contains(adjacent) && fScore[adjacent] < estimatedDist)
						{
							openSet.Add(adjacent);
						}
					}
				}
			}
			if (bestGoal != null)
			{
				// NumMoves of the goal is the sum of ceil(segment / maxMoveDistance) over its
				// chain. The unroll below computes the same ceilings from the same positions, so
				// it fills the array exactly, working back from the end.
				var path = new Vector3[gScore[bestGoal].NumMoves];
				int pathIndex = path.Length;
				// Walks from the goal back toward the start, which has no cameFrom entry and ends
				// the loop.
				for (var i = bestGoal; cameFrom.ContainsKey(i); i = cameFrom[i])
				{
					var dist = (cameFrom[i].Position - i.Position).magnitude;
					var moveDistances = dist / maxMoveDistance;
					var numMoves = Mathf.CeilToInt(moveDistances);
					pathIndex -= numMoves;
					for(var j = 0; j < numMoves; j++)
					{
						// The step fraction is clamped so the last step lands exactly on the
						// segment end. For example, a 5-unit segment with maxMoveDistance 2 gives
						// a ratio of 2.5, 3 moves, and t values of 0.4, 0.8 and 1.
						path[pathIndex + j] = Vector3.Lerp(cameFrom[i].Position, i.Position, Mathf.Clamp01((j+1) / moveDistances));
					}
				}
				deferred.Resolve(new LinearMovePath{ Moves = path });
			}else
			{
				deferred.Reject(new Exception("No linear path"));
			}
			// Returns the pooled list and every cell node to their pools once the promise has been
			// settled.
			ListPool<int>.Release(oneElementList);
			foreach (var item in openByNavMesh)
			{
				ObjectPool<GraphItem>.Release(item.Value);
			}
		});
		return deferred;
	}

	/// <summary>
	/// Climbs the ancestors of current, starting from its parent, for a node with a clear line to
	/// adjacent. If none has one, falls back to current.
	/// </summary>
	private static GraphItem FurthestLinearItem(NavMeshSample sampler, Dictionary<GraphItem, GraphItem> cameFrom, GraphItem adjacent, GraphItem current)
	{
		GraphItem previousX;
		if (cameFrom.TryGetValue(current, out previousX))
		{
			var a = RecursiveFurthestLinearItem(sampler, cameFrom, adjacent, previousX);
			if (a != null) return a;
		}
		return current;
	}

	private static GraphItem RecursiveFurthestLinearItem(NavMeshSample sampler, Dictionary<GraphItem, GraphItem> cameFrom, GraphItem adjacent, GraphItem prev)
	{
		GraphItem previousX;
		if (cameFrom.TryGetValue(prev, out previousX))
		{
			// Recursing to the root before testing makes the ancestor nearest the start win.
			// Recursion depth grows with the length of the chain.
			var item = RecursiveFurthestLinearItem(sampler, cameFrom, adjacent, previousX);
			if(item != null) return item;
		}
		// The start node has no cell, so the line of sight from its raw position is tested
		// directly and not cached. Cell pairs go through the sampler's symmetric cache.
		if (prev.CellIndex < 0)
		{
			var linear = sampler.CalculateCellIsLinear(adjacent.CellIndex, prev.Position);
			if (linear)
			{
				return prev;
			}
		}
		else if(sampler.CellsAreLinear(adjacent.CellIndex, prev.CellIndex))
		{
			return prev;
		}
		return null;
	}

	/// <summary>
	/// A path cost: steps first, length as tie-breaker. For example, (3 moves, 10) ranks below (4
	/// moves, 2).
	/// </summary>
	public struct LinearDistance
	{
		public int NumMoves;
		public float TotalDistance;


		public LinearDistance(float maxMoveDistance, float dist)
		{
			// For example, max 2 and dist 3 give a ratio of 1.5, which rounds up to 2 moves.
			var ratio = dist / maxMoveDistance;
			NumMoves = Mathf.CeilToInt(ratio);
			TotalDistance = dist;
		}

		/// <summary>
		/// Compares greater than any reached cost, so the first tentative cost for a node always
		/// replaces it.
		/// </summary>
		public static LinearDistance Default
		{
			get
			{
				var ret = new LinearDistance();
				ret.NumMoves = int.MaxValue;
				ret.TotalDistance = float.MaxValue;
				return ret;
			}
		}

		public static LinearDistance Zero
		{
			get
			{
				var ret = new LinearDistance();
				ret.NumMoves = 0;
				ret.TotalDistance = 0f;
				return ret;
			}
		}

		public static LinearDistance operator +(LinearDistance c1, LinearDistance c2)
		{
			var ret = new LinearDistance();
			ret.NumMoves = c1.NumMoves + c2.NumMoves;
			ret.TotalDistance = c1.TotalDistance + c2.TotalDistance;
			return ret;
		}

		public static bool operator <(LinearDistance c1, LinearDistance c2)
		{
			if (c1.NumMoves < c2.NumMoves) return true;
			if (c1.NumMoves == c2.NumMoves && c1.TotalDistance < c2.TotalDistance) return true;
			return false;
		}

		public static bool operator >(LinearDistance c1, LinearDistance c2)
		{
			if (c1.NumMoves > c2.NumMoves) return true;
			if (c1.NumMoves == c2.NumMoves && c1.TotalDistance > c2.TotalDistance) return true;
			return false;
		}
	}

	/// <summary>
	/// A pooled search node. Equality is by reference, so two nodes with the same CellIndex are
	/// still distinct keys; the hash only spreads them by cell.
	/// </summary>
	private class GraphItem : IAstarPooledObject
	{
		public int CellIndex;
		public Vector3 Position;


		public void Reconfigure(Vector3 position, int cellIndex = -1)
		{
			Position = position;
			CellIndex = cellIndex;
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return CellIndex;
		}

		/// <summary>
		/// Resets the node on release, so a node claimed again starts as a cellless node at the
		/// origin.
		/// </summary>
		public void OnEnterPool()
		{
			CellIndex = -1;
			Position = Vector3.zero;
		}
	}
}
