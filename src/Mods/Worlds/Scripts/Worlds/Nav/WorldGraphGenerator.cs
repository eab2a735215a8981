using System;
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using FluffyUnderware.Curvy;
using Pathfinding;
using UnityEngine;

public class WorldGraphGenerator : IWaypointInfoService
{
	public class PathNode : PointNode
	{
		public string WaypointId;

		public PathNode(AstarPath astar)
		: base(astar)
		{ }
	}

	public event Action OnBlockingInfoRefreshed;

	/// <summary>
	/// List of waypoint graph node IDs found in the scene.
	/// </summary>
	public ICollection<string> AvailableWaypoints { get; private set; }

	/// <summary>
	/// List of position-only waypoints found in the scene.
	/// </summary>
	public ICollection<Vector3> AnonymousWaypoints { get; private set; }
	private List<CurvySpline> Splines;
	private List<WorldGraphWaypoint> Waypoints;
	private CurvyGlobalManager Global;

	/// <summary>
	/// The graph used to build paths.
	/// </summary>
	public PointGraph Graph { get; private set; }

	/// <summary>
	/// The system used to scan and build graph data.
	/// </summary>
	public AstarPath AStarPath { get; private set; }

	private Dictionary<string, PathNode> WaypointMap = new Dictionary<string, PathNode>();

	private Deferred Initialized = new Deferred();

	public IPromise Scan()
	{
		// Repeated calls while pending can register this more than once; the guard at the top of
		// PerformInitializationProcedure keeps the build to a single run.
		if(Initialized.IsPending())
		{
			AstarPath.RegisterSafeUpdate(PerformInitializationProcedure);
		}
		return Initialized;
	}

	private void PerformInitializationProcedure()
	{
		// Runs only once: later calls find the deferred resolved and return. If an exception is
		// thrown below, it stays pending and the next Scan retries.
		if(!Initialized.IsPending()) { return; }

		foreach(CurvySpline spline in Splines)
		{
			// Refresh every spline before reading control point Approximation data below, so the
			// sampled positions match the current curve shape.
			spline.SetDirtyAll();
			spline.Refresh();
		}

		// Skip creating nodes for connections that overlap a control point with a waypoint
		// store which control points have waypoints
		Dictionary<CurvySplineSegment, string> waypointMap = new Dictionary<CurvySplineSegment, string>();
		foreach(WorldGraphWaypoint waypoint in Waypoints)
		{
			if(waypoint.Location != null && waypoint.WaypointId != null)
			{
				// Two waypoints on the same control point are a conflict and abort the scan.
				if(waypointMap.ContainsKey(waypoint.Location))
				{
					throw new WaypointConflictException(waypointMap[waypoint.Location], waypoint.WaypointId);
				}
				waypointMap.Add(waypoint.Location, waypoint.WaypointId);
			}
		}

		Dictionary<Transform, PathNode> transformMap = new Dictionary<Transform, PathNode>();
		CurvyConnection[] connections = Global.Connections;
		// Kept in Int3 units (1000 per world unit) until converted at the end.
		int maxDirectionalDist = 0;
		List<CurvySplineSegment> ctrlBuffer = new List<CurvySplineSegment>();
		// find intersections between the global connections and any ol' spline control node
		// Ideally this loop will only find ONE intersection, but we need to make sure max directional dist is still
		// calculated if there are multiple connections to a control node.
		foreach(CurvyConnection conn in connections.Where((CurvyConnection o) => o.ControlPoints.Any((CurvySplineSegment ctrl) => ctrl != null && Splines.Contains(ctrl.Spline))))
		{
			string specialOverride = null;
			// used for positioning nodes that didn't include a curve control point
			// (they have constant position in worldspace, so we only need to do the calculation once)
			CurvySplineSegment specialOverrideCtrl = null;
			for(int i = 0; i < conn.Count; i++)
			{
				// Null slots are skipped, so ctrlBuffer.Count counts only real control points.
				if(conn[i] == null) { continue; }
				ctrlBuffer.Add(conn[i]);
				string waypointId;
				if(waypointMap.TryGetValue(conn[i], out waypointId) && waypointId != null)
				{
					// Only one control point per connection may carry a waypoint.
					if(specialOverrideCtrl != null)
					{
						throw new WaypointConflictException(specialOverride, waypointId);
					}
					specialOverride = waypointId;
					specialOverrideCtrl = conn[i];
				}
			}

			// A lone control point gets a node here only if it has a waypoint. Otherwise the
			// spline pass below creates it.
			if(ctrlBuffer.Count == 1)
			{
				// isolated control node
				if(specialOverride != null)
				{
					PathNode node = Graph.AddNode(new PathNode(AstarPath.active), new Int3(specialOverrideCtrl.transform.position));
					transformMap.Add(specialOverrideCtrl.transform, node);
					node.WaypointId = specialOverride;
					WaypointMap.Add(specialOverride, node);
				}
			}
			else if(ctrlBuffer.Count > 1)
			{
				// create a node at the center of the connection if it doesn't have a waypoint attached
				PathNode connectionCenter;
				if(specialOverrideCtrl != null)
				{
					// write down control point node as "center"
					connectionCenter = Graph.AddNode(new PathNode(AstarPath.active), new Int3(specialOverrideCtrl.transform.position));
					connectionCenter.WaypointId = specialOverride;
					transformMap.Add(specialOverrideCtrl.transform, connectionCenter);
					WaypointMap.Add(specialOverride, connectionCenter);
				}
				else
				{
					// find naive center from all control node positions
					Vector3 pos = ctrlBuffer[0].transform.position;
					for(int i = 1; i < ctrlBuffer.Count; i++) { pos += ctrlBuffer[i].transform.position; }
					pos /= ctrlBuffer.Count;

					connectionCenter = Graph.AddNode(new PathNode(AstarPath.active), (Int3) pos);
				}

				for(int i = 0; i < ctrlBuffer.Count; i++)
				{
					var ctrlTransform = ctrlBuffer[i].transform;
					// Skips a transform already mapped, either as the waypoint centre or by an
					// earlier connection, so it never gets a second node.
					if(transformMap.ContainsKey(ctrlTransform)) { continue; }

					Int3 pos = (Int3) ctrlTransform.position;

					var magnitude = connectionCenter.position - pos;

					// don't let other nodes get too close
					// so we don't get monster-sized graphs
					if(magnitude.magnitude < 100) // juuust big enough for curve tesselation
					{
						transformMap.Add(ctrlTransform, connectionCenter);
						continue;
					}

					// if the distance is satisfactory, create the peripheral node
					var node = Graph.AddNode(new PathNode(AstarPath.active), pos);
					transformMap.Add(ctrlTransform, node);

					// reuse the Int3 we allocated for the cost magnitude
					magnitude = node.position - connectionCenter.position;
					// The same cost is used in both directions, so the link is symmetric.
					uint cost = (uint) magnitude.costMagnitude;
					connectionCenter.AddConnection(node, cost);
					node.AddConnection(connectionCenter, cost);

					maxDirectionalDist = Mathf.Max(maxDirectionalDist, MaxDirectionalDist(connectionCenter, node));
				}
			}
			// The buffer is shared across connections and must be empty before the next one.
			ctrlBuffer.Clear();
		}

		// connect curve control nodes
		foreach(var spline in Splines)
		{
			// Reset per spline, but kept across segments so consecutive segments chain into one
			// path.
			PathNode previousNode = null;
			foreach(var segment in spline.ControlPoints)
			{
				// skip the last approximate point because it delegates 
				// to the average of the last two approximate points
				for(int i = 0; i < segment.Approximation.Length; i++)
				{
					if(segment.Approximation.Length > 1 && i == segment.Approximation.Length - 1) { break; }

					PathNode node = null;
					// skip inner nodes that connect to global nodes
					if(i == 0 && transformMap.TryGetValue(segment.transform, out node)) 
					{ }
					else
					{
						var pos = spline.transform.localToWorldMatrix.MultiplyPoint3x4(segment.Approximation[i]);
						node = Graph.AddNode(new PathNode(AstarPath.active), new Int3(pos));
						// the segment takes on the parent network object's waypoint identity
						// if it has one
						if(i == 0)
						{
							string specificId;
							// A waypoint control point outside any connection gets its id here.
							// Dictionary.Add throws if the id is already registered.
							if(waypointMap.TryGetValue(segment, out specificId))
							{
								node.WaypointId = specificId;
								if(node.WaypointId != null)
								{
									WaypointMap.Add(node.WaypointId, node);
								}
							}
						}
					}

					if(previousNode != null)
					{
						uint cost = (uint) (previousNode.position - node.position).costMagnitude;
						node.AddConnection(previousNode, cost);
						previousNode.AddConnection(node, cost);

						maxDirectionalDist = Mathf.Max(maxDirectionalDist, MaxDirectionalDist(previousNode, node));
					}
					previousNode = node;
				}
			}
		}

		if(Graph.nodeCount > 1)
		{
			// NOTE: this formula is necessary to simultaneously keep narrow corridors from looping
			// while keeping large areas from getting disjointed
			var maxDist = (float) maxDirectionalDist / 1000 + 1;
			AStarPath.maxNearestNodeDistance = Mathf.Max(25, Mathf.Sqrt(2 * maxDist * maxDist));

			Graph.maxDistance = maxDist;
			Graph.optimizeForSparseGraph = true;
			Graph.optimizeFor2D = true;
			// Rebuilt after the options are set, so nearest-node lookups see every node added
			// above.
			Graph.RebuildNodeLookup();
		}

		Debug.Log("Discovered " + Graph.nodeCount + " pathfinding nodes.");

		Initialized.Resolve();
	}

	// Gets the largest distance along any local axis
	private int MaxDirectionalDist(GraphNode a, GraphNode b) =>
		Mathf.Max(Mathf.Abs(a.position.x - b.position.x), Mathf.Abs(a.position.y - b.position.y), Mathf.Abs(a.position.z - b.position.z));

	public WorldGraphGenerator(
		SimplePrefabFactory f, List<WorldGraphPathSpline> splines, List<WorldGraphWaypoint> waypoints, CurvyGlobalManager global
	)
	{
		// Reading CurvySpline forces each wrapper to initialize first.
		this.Splines = splines.Select(o => o.CurvySpline).ToList();
		this.Global = global;
		this.Waypoints = waypoints;

		AvailableWaypoints = Waypoints
			.Where(o => o.GraphNodeID != null && o.Location != null)
			.Select(o => o.GraphNodeID.ID)
			.ToList()
			.AsReadOnly();

		AnonymousWaypoints = Waypoints
			.Where(o => o.GraphNodeID == null && o.Location != null)
			.Select(o => o.Location.position)
			.ToList()
			.AsReadOnly();

		var astarObj = f.InstantiateBlankGameObject("Astar", default(Vector3), default(Quaternion));
		// While the object is inactive, AstarPath's Awake is deferred, so these settings are in
		// place before it runs. scanOnStartup is off because Scan builds the graph manually.
		astarObj.SetActive(false);

		this.AStarPath = astarObj.AddComponent<AstarPath>();
		this.AStarPath.maxFrameTime = 1;
		this.AStarPath.scanOnStartup = false;
		this.AStarPath.logPathResults = PathLog.OnlyErrors;

		astarObj.SetActive(true);

		Graph = new PointGraph();
		AStarPath.astarData.AddGraph(Graph);
	}

	/// <summary>
	/// Always false until the scan has resolved.
	/// </summary>
	public bool CheckWaypointExists(string id) => WaypointMap.ContainsKey(id);

	public class WaypointConflictException : Exception
	{
		public WaypointConflictException(string preexisting, string duplicate) 
		: base("Waypoint '" + preexisting+ "' assigned to same location as preexisting waypoint '" + duplicate + "'")
		{}
	}

	public bool TryGetPositionForWaypoint(string id, out Vector3 pos)
	{
		PathNode node;
		if(WaypointMap.TryGetValue(id, out node))
		{
			pos = (Vector3) node.position;
			return true;
		}
		// Vector3.zero is a placeholder only. Callers must check the return value.
		pos = Vector3.zero;
		return false;
	}

	public bool IsWaypointWalkable(string id)
	{
		PathNode node;
		return WaypointMap.TryGetValue(id, out node) && node.Walkable;
	}

	public IPromise RefreshWithBlockingInfo(IBlockingGraphInfoSource blockingInfo)
	{
		Deferred promise = new Deferred();
		Scan().Done(() =>
		{
			AstarPath.RegisterSafeUpdate(() =>
			{
				// With an unknown origin, everything is made walkable again and the promise is
				// rejected.
				if(!WaypointMap.ContainsKey(blockingInfo.FloodfillOriginWaypointId))
				{
					Graph.GetNodes((GraphNode n) =>
					{
						n.Walkable = true;
						return true;
					});

					promise.Reject(new Exception("Origin waypoint '" + blockingInfo.FloodfillOriginWaypointId + "' not found in scene!"));
					return;
				}

				PathNode start = WaypointMap[blockingInfo.FloodfillOriginWaypointId];
				Queue<GraphNode> toExpand = new Queue<GraphNode>();
				toExpand.Enqueue(start);

				Dictionary<GraphNode, bool> blockingMap = new Dictionary<GraphNode, bool>();
				blockingMap.Add(start, blockingInfo.IsBlockingNode(start.WaypointId));

				// Breadth-first walk from the origin. The start is always walkable, and blocking
				// nodes are still expanded so their neighbours are recorded as blocking.
				while(toExpand.Count > 0)
				{
					PathNode current = (PathNode)toExpand.Dequeue();
					bool currentIsBlocking = blockingMap[current];
					current.Walkable = current == start || !currentIsBlocking;

					if(currentIsBlocking)
					{
						current.GetConnections(con =>
						{
							if(!blockingMap.ContainsKey(con))
							{
								blockingMap.Add(con, true);
								toExpand.Enqueue(con);
							}
						});
					}
					// if it's not blocking, we always want to search!
					else
					{
						current.GetConnections(con =>
						{
							if(!blockingMap.ContainsKey(con))
							{
								blockingMap.Add(con, current.WaypointId != null && blockingInfo.IsBlockingNode(current.WaypointId));
							}
							else if(blockingMap[con] && (current.WaypointId == null || !blockingInfo.IsBlockingNode(current.WaypointId)))
							{
								// allow the node to be reevaluated if we accidentally got it without a waypoint,
								// and we have a proper waypoint path to get there
								blockingMap[con] = false;
							}
							else { return; }
							toExpand.Enqueue(con);
						});
					}
				}

				// Nodes the walk never reached become unwalkable.
				Graph.GetNodes(node =>
				{
					if(!blockingMap.ContainsKey(node))
					{
						node.Walkable = false;
					}
					return true;
				});

				// make sure all islands are recalculated
				this.AStarPath.FloodFill(start);

				// The promise resolves before the event fires.
				promise.Resolve();
				if(OnBlockingInfoRefreshed != null)
				{
					OnBlockingInfoRefreshed();
				}
			});
		});
		return promise;
	}
}
