/*
 * Moves a world-map character along an A* point graph in response to clicks, drags or its
 * controlling delegate. Input becomes a graph-clamped pending target, and UpdateSeek asks the
 * Seeker for a node path between the graph edges nearest the character and the target. The Seeker
 * callback turns that node path into a polyline and hands it to a PathSpringDamper, and
 * FixedUpdate moves the Rigidbody to the damper's position. Double clicks raise the move type from
 * Walk towards FastCruise, and a cruising path can be extended ahead along the graph, then
 * extended again in Update as its end draws near. PendingWorldPosition, PendingClicks,
 * IsPendingClickReset, LastMoveType and CruisePathIsTerminus carry state between input, Update and
 * the asynchronous callback.
 */
using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using Zenject;

public class WorldPlayerCharacter : SwitchBladeInitializableBehaviour 
{
	/// <summary>
	/// Raised through OnCruise when a path is built with pending double clicks: the normalized
	/// direction of the path's last stretch, the path end where extension starts, and the resulting
	/// move type as an int.
	/// </summary>
	public struct CruiseEvent
	{
		public Vector3 Direction;
		public int CruiseSpeed;
		public Vector3 Location;

		public CruiseEvent(Vector3 dir, Vector3 startLoc, int cruiseSpeed)
		{
			Direction = dir;
			Location = startLoc;
			CruiseSpeed = cruiseSpeed;
		}
	}

	/// <summary>
	/// Raised through OnUpdateDestination when Seek accepts a target, carrying the clamped target
	/// and the move type the pending clicks would produce.
	/// </summary>
	public struct DestinationEvent
	{
		public Vector3 Location;
		public MoveType MoveType;

		public DestinationEvent(Vector3 loc, MoveType moveType)
		{
			Location = loc;
			MoveType = moveType;
		}
	}

	/// <summary>
	/// The integer order is relied on: click counts are added to the enum value and capped at
	/// FastCruise, so Walk plus two double clicks gives min(2, 0+2), which is FastCruise.
	/// </summary>
	public enum MoveType
	{
		Walk,
		SlowCruise,
		FastCruise
	}

	public enum MoveGestureType
	{
		Walk,
		Cruise
	}

	/// <summary>
	/// Loads both prefabs once at construction; Create places the reticule at the new character's
	/// position and initializes both, but returns only the character.
	/// </summary>
	public class Factory : IFactory<Vector3, WorldPlayerCharacter>, ISwitchBladeObjectFactory<Vector3, WorldPlayerCharacter>
	{
		private SimplePrefabFactory PrefabFactory;
		private GameObject ReticulePrefab;
		private WorldPlayerCharacter PlayerPrefab;
		
		public Factory(SimplePrefabFactory prefabFactory)
		{
			PrefabFactory = prefabFactory;
			ReticulePrefab = Resources.Load<GameObject>("ProgrammerPrefabs/WorldMoveReticule");
			PlayerPrefab = Resources.Load<WorldPlayerCharacter> ("ProgrammerPrefabs/WorldEli");
		}

		public WorldPlayerCharacter Create(Vector3 param)
		{
			WorldPlayerCharacter character = PrefabFactory.Instantiate(PlayerPrefab, param, default(Quaternion));
			GameObject reticule = PrefabFactory.InstantiateGameObject(ReticulePrefab, default(Vector3), default(Quaternion));
			reticule.transform.position = character.transform.position;

			character.gameObject.InitializeChildren();
			reticule.InitializeChildren();

			return character;
		}
	}
	
	private const float DEBUG_DRAW_PATH_HEIGHT = 0.5f;
	
	private const float DEBUG_DRAW_DURATION = 2f;

	public event Action<CruiseEvent> OnCruise;

	public event Action<DestinationEvent> OnUpdateDestination;

	/// <summary>
	/// Layer mask for the "Navigation" layer, filled in Awake and used to restrict the screen
	/// raycasts.
	/// </summary>
	private int NavMask;
	
	/// <summary>
	/// Decides whether human input may move the character, supplies the respawn position and is
	/// told the position every frame.
	/// </summary>
	[SwitchBladeInject]
	private IWorldPlayerCharacterDelegate Controller;
	
	[SwitchBladeInject]
	private AstarPath AStarPath;

	private WorldInputController InputController;
	
	private Rigidbody Body;

	public SlugThreeCameraConfigDimension Walking;
	public SlugThreeCameraConfigDimension CruisingSlow;
	public SlugThreeCameraConfigDimension CruisingFast;

	/// <summary>
	/// Largest horizontal distance between a clicked point and its clamp onto the graph for a click
	/// to start a seek; drag updates skip this check.
	/// </summary>
	public float MaxDistanceFromGraphToSeek = 1f;

	/// <summary>
	/// When false, ExtendPathTowardsTerminus returns true at once, so cruising paths end at their
	/// destination and Update never extends them.
	/// </summary>
	public bool ExtendPathWhileCruising = false;

	/// <summary>
	/// Targets whose raw and clamped positions both lie within this distance of the current path
	/// end are ignored unless the seek is forced.
	/// </summary>
	public float MinSeekDistance = 0.25f;

	/// <summary>
	/// When a cruising path has less than this length left, Update extends it by up to
	/// ExtensionRatio times this; with 10 and 2, extension starts under 10 units left and adds just
	/// over 20 units at most.
	/// </summary>
	public float SafeStoppingDistance = 10f;

	public float ExtensionRatio = 2f;

	public bool MoveByClicksOnly;

	private MeshRenderer DialogMesh;

	/// <summary>
	/// Holds the current polyline and the smoothed position and velocity along it; the other
	/// methods only write paths and speed settings into it.
	/// </summary>
	private PathSpringDamper PathDamper = new PathSpringDamper(0f, float.MaxValue);

	/// <summary>
	/// Graph-clamped target awaiting a path request; cleared when the Seeker callback runs, by
	/// StopMovement, or when the target cannot be matched to the graph.
	/// </summary>
	private Vector3? PendingWorldPosition;
	
	private Seeker Seeker;

	/// <summary>
	/// Set only by a click that lands close enough to the graph; while set, Update follows the
	/// dragged screen position.
	/// </summary>
	private bool CurrentDragIsValid;

	/// <summary>
	/// Double clicks counted since the last path result; each one raises the move type by one step.
	/// </summary>
	private int PendingClicks;

	/// <summary>
	/// When set at the time a path result arrives, the counted clicks are dropped, so single clicks
	/// and drags keep the previous move type.
	/// </summary>
	private bool IsPendingClickReset;

	/// <summary>
	/// Predicts the next path's move type by adding the clicks to the last type and capping it,
	/// e.g. SlowCruise (1) plus 3 clicks gives min(2, 4), FastCruise. The reset flag is not taken
	/// into account.
	/// </summary>
	private MoveType? PendingMoveType
	{
		get
		{
			int clicks = PendingClicks;
			if (LastMoveType.HasValue) clicks += (int)LastMoveType.Value;

			return (MoveType)Mathf.Min((int)(MoveType.FastCruise), clicks);
		}
	}

	private bool IsCruising { get { return CurrentMoveType == MoveType.SlowCruise || CurrentMoveType == MoveType.FastCruise; } }

	/// <summary>
	/// Null once the damper reports arrival, even while LastMoveType still holds a value.
	/// </summary>
	public MoveType? CurrentMoveType { get { return PathDamper.IsAtDestination ? (MoveType?)null : LastMoveType; } }
	
	public Vector3 Velocity { get { return PathDamper.CurrentVelocity; } }

	public bool IsMovementHumanControlled { get { return Controller.AllowHumanMovement; } }

	/// <summary>
	/// True when the current path ends where the character should stop; false when extension
	/// stopped at its length cap, so Update extends again near the end.
	/// </summary>
	private bool CruisePathIsTerminus;

	/// <summary>
	/// Uses the dialog mesh bounds; with a respawn position, shifts them so that the transform
	/// would sit at that position, keeping the mesh's offset from the transform and its extents.
	/// </summary>
	public Bounds Bounds 
	{
		get 
		{
			Vector3 toOrigin;
			if (Controller.RespawnPosition != null)
			{
				toOrigin = transform.position - DialogMesh.bounds.center;
				Vector3 center = Controller.RespawnPosition.Value - toOrigin;
				return new Bounds(Controller.RespawnPosition.Value - toOrigin, DialogMesh.bounds.extents);
			}
			else
				return DialogMesh.bounds;
		}
	}


	
	/// <summary>
	/// Move type of the path being followed, null when idle; the base to which double clicks are
	/// added.
	/// </summary>
	private MoveType? LastMoveType;

	private void Awake()
	{
		NavMask = LayerMask.GetMask("Navigation");
	}
	

	/// <summary>
	/// Injection comes first because Update uses Controller and AStarPath, and the one-point path
	/// gives Seek a valid TerminusPosition. The direct Update call clamps the character onto the
	/// graph before the first frame. A missing input controller is tolerated because
	/// CurrentDragIsValid is only set from its click handler.
	/// </summary>
	protected override void Initialized()
	{
		this.InjectFields();
		PathDamper.SetPath(transform.position);
		Body = GetComponent<Rigidbody>();
		Seeker = GetComponent<Seeker>();
		DialogMesh = GetComponentInChildren<SkeletonAnimator>().GetComponent<MeshRenderer>();
		
	
		InputController = FindObjectOfType<WorldInputController>();
		if(InputController)
		{
			InputController.OnClick.AddListener(OnClicked);
		}
		
		Update();
	}

	/// <summary>
	/// Chooses one of three modes: follow a valid drag, return to the safe point when not human
	/// controlled, or process the pending seek. It then steers along the path, or pins an idle
	/// character to the graph.
	/// </summary>
	private void Update () 
	{
		if( IsMovementHumanControlled && 
			CurrentDragIsValid && !MoveByClicksOnly &&
			InputController.DraggedScreenPosition.HasValue)
		{
			// Drag-driven paths discard counted double clicks.
			IsPendingClickReset = true;
			SeekFromScreenPoint(InputController.DraggedScreenPosition.Value);
		}
		else if(!IsMovementHumanControlled)
		{
			SeekSafePoint();
		}
		else
		{
			UpdateSeek();

			if(PathDamper.IsAtDestination)
			{
				// Clearing the type on arrival makes the next seek start from Walk.
				LastMoveType = null;
			}
		}

		if(LastMoveType.HasValue && PathDamper.HasPath)
		{
			UpdateVelocityAlongPath();
			// The terminus is read before the path is trimmed and replaced; what remains is copied
			// and extended from the old end in its old direction.
			if(IsCruising && !CruisePathIsTerminus && ((PathDamper.TotalPathLength - PathDamper.CurrentPathPosition) < SafeStoppingDistance))
			{
				Vector3 terminusPosition = PathDamper.TerminusPosition;
				Vector3 terminusDirection = PathDamper.TerminusDirection;
				PathDamper.TrimCurrentPath();

				List<Vector3> pathExtensionPoints = ListPool<Vector3>.Claim();
				pathExtensionPoints.AddRange(PathDamper.CurrentPath);

				CruisePathIsTerminus = ExtendPathTowardsTerminus(terminusPosition, terminusDirection, pathExtensionPoints);
				PathDamper.SetPath(pathExtensionPoints);
				ListPool<Vector3>.Release(pathExtensionPoints);
			}
		}
		else
		{
			Vector3 clamped;
			// Idle characters are pulled onto the nearest point of the graph.
			if(GetNearestSegmentFromWorldPosition(transform.position, out clamped))
			{
				PathDamper.SetPath(clamped);
			}
		}

		Controller.TryUpdateRespawnPosition(transform.position);
	}

	private void FixedUpdate()
	{
		// Advances the damper in the physics step and moves the body to its new position.
		PathDamper.Update(Time.deltaTime);

		Body.MovePosition(PathDamper.CurrentPosition);
	}

	/// <summary>
	/// Copies smoothing time and speed cap from the config of the current move type.
	/// </summary>
	private void UpdateVelocityAlongPath()
	{
		if(LastMoveType.HasValue)
		{
			SlugThreeCameraConfigDimension velocityConfig = ConfigForMoveType(LastMoveType.Value);
			PathDamper.SmoothTime = velocityConfig.SmoothTime;
			PathDamper.MaxSpeed = velocityConfig.MaxVelocity;
		}
	}

	private SlugThreeCameraConfigDimension ConfigForMoveType(MoveType t)
	{
		switch(t)
		{
			case MoveType.SlowCruise:
				return CruisingSlow;
			case MoveType.FastCruise:
				return CruisingFast;
			case MoveType.Walk:
				return Walking;
			default:
				return null;
		}
	}

	private bool GetNearestSegmentFromWorldPosition(Vector3 worldPosition, out Vector3 clamped)
	{
		GraphNode closest, furthestOrNull;
		return GetNearestSegmentFromWorldPosition(worldPosition, out clamped, out closest, out furthestOrNull);
	}

	/// <summary>
	/// Takes the nearest walkable node, then looks for a suitable edge from it whose nearest point
	/// is closer to the input than the node's clamp. With a node at (0,0,0), a neighbour at
	/// (10,0,0) and input (4,0,3), the edge point (4,0,0) at distance 3 beats the node at 5, so the
	/// node and that neighbour are returned. It returns false with the input unchanged when no
	/// walkable node exists.
	/// </summary>
	private bool GetNearestSegmentFromWorldPosition(Vector3 worldPosition, out Vector3 clamped, out GraphNode closest, out GraphNode furthestOrNull)
	{
		NNConstraint constraint = new NNConstraint
		{
			constrainWalkability = true,
			constrainDistance = false
		};

		NNInfo nnWorldPosition = AStarPath.GetNearest(worldPosition, constraint);

		if(nnWorldPosition.constrainedNode == null)
		{
			clamped = worldPosition;
			closest = furthestOrNull = null;
			return false;
		}

		// Node casts assume a point graph.
		PointNode nearestPoint = (PointNode)nnWorldPosition;
		Vector3 nearestClamp = nnWorldPosition.clampedPosition;
		if((Int3)worldPosition == nnWorldPosition.node.position)
		{
			// World Position is exactly on a node in the graph
			// we don't need to do any further inspection
			clamped = nearestClamp;
			closest = nnWorldPosition.node;
			furthestOrNull = null;
			return true;
		}

		GraphNode furthest = null;
		float dist = Vector3.Distance(nnWorldPosition.clampedPosition, worldPosition);
		Vector3 clampedLimit = nnWorldPosition.clampedPosition;
		for(int i = nearestPoint.connections.Length - 1; i >= 0; i--)
		{
			if(!constraint.Suitable(nearestPoint.connections[i])) continue;
			
			Vector3 clampedWorldPosition = ClosestPointOnLine(nearestClamp, (Vector3)nearestPoint.connections[i].position, worldPosition);
			float candidateDist =  Vector3.Distance(clampedWorldPosition, worldPosition);
			if(candidateDist < dist)
			{
				furthest = nearestPoint.connections[i];
				dist = candidateDist;
				clampedLimit = clampedWorldPosition;
			}
		}

		clamped = clampedLimit;
		closest = nnWorldPosition.node;
		furthestOrNull = furthest;
		return true;
	}

	/// <summary>
	/// Accepts a walkable node only if one of its edges passes within the squared threshold of
	/// PointOnEdge, measured in Int3 units. OnEnterPool keeps PointOnEdge, so each claimer sets it
	/// again.
	/// </summary>
	class OnEdgeNNConstraint : NNConstraint, Pathfinding.Util.IAstarPooledObject
	{
		private static int OnLineThresholdSqr = Mathf.RoundToInt(Mathf.Pow(100f, 2));
		
		public Int3 PointOnEdge;
		
		public override bool Suitable(GraphNode node)
		{
			if(!base.Suitable(node)) return false;

			PointNode pNode = (PointNode)node;
			for(int i = pNode.connections.Length - 1; i >= 0; i--)
			{
				float factor = AstarMath.NearestPointFactor(node.position, pNode.connections[i].position, PointOnEdge);
				Int3 pointOnLineAlt = (pNode.connections[i].position - node.position) * factor + node.position;
				float altDist = (pointOnLineAlt - (Int3)PointOnEdge).sqrMagnitude;
				if(altDist < OnLineThresholdSqr) return true;
			}
			return false;
		}


		public void OnEnterPool() { }
	}

	/// <summary>
	/// For a point meant to lie on an edge, such as the character's position, prefers a node with
	/// an edge through it, falling back to any nearest walkable node with a warning. The origin is
	/// the projection onto the chosen edge, or the point itself if no opposite node is found. It
	/// returns false only when no walkable node is found, and the pooled constraint is released on
	/// both paths.
	/// </summary>
	private bool GetNearestSegmentFromPointOnGraph(Vector3 pointOnLine, out Vector3 clampedOrigin, out GraphNode closest, out GraphNode furthestOrNull)
	{
		Int3 intPointOnLine = (Int3)pointOnLine;

		OnEdgeNNConstraint constraint = Pathfinding.Util.ObjectPool<OnEdgeNNConstraint>.Claim();
		constraint.PointOnEdge = intPointOnLine;
		constraint.constrainWalkability = true;

		NNInfo nnOnLine = AStarPath.GetNearest(pointOnLine, constraint);

		GraphNode closeNode = nnOnLine.constrainedNode;
		if(closeNode == null)
		{
			Debug.LogWarning("Failed to find GraphNode along line!");
			closeNode = AStarPath.GetNearest(pointOnLine, new NNConstraint { constrainWalkability = true, constrainDistance = false }).constrainedNode;
		}
		
		if(closeNode != null)
		{
			Int3 clampOrigin;
			GraphNode furthestNode = FindOppositeNodeInLineSegment(constraint, intPointOnLine, (PointNode)closeNode, out clampOrigin);
			if(furthestNode != null)
			{
				clampedOrigin = (Vector3)clampOrigin;
			}
			else
			{
				clampedOrigin = (Vector3)intPointOnLine;
			}

			closest = closeNode;
			furthestOrNull = furthestNode;
			Pathfinding.Util.ObjectPool<OnEdgeNNConstraint>.Release(constraint);
			return true;
		}

		clampedOrigin = (Vector3)intPointOnLine;
		closest = furthestOrNull = null;
		Pathfinding.Util.ObjectPool<OnEdgeNNConstraint>.Release(constraint);
		return false;
	}

	/// <summary>
	/// Projects the point onto each suitable edge, clamped at the node end, and keeps the edge
	/// where the directions from the projection to both ends are most opposed. For node (0,0,0),
	/// neighbours A (10,0,0) and B (0,0,10) and point (5,0,0), edge A gives a dot of -1. Edge B
	/// projects onto the node, giving a zero direction and a dot of 0, so A wins.
	/// </summary>
	private GraphNode FindOppositeNodeInLineSegment(NNConstraint isValid, Int3 pointNearestLine, PointNode firstNodeInSegment, out Int3 pointOnLine)
	{
		if(pointNearestLine == firstNodeInSegment.position)
		{
			pointOnLine = Int3.zero;
			return null;
		}

		GraphNode furthest = null;
		Int3 bestPointOnLine = Int3.zero;
		float candidateAngle = float.MaxValue;
		for(int i = firstNodeInSegment.connections.Length - 1; i >= 0; i--)
		{
			if(!isValid.Suitable(firstNodeInSegment.connections[i])) continue;

			float factor = AstarMath.NearestPointFactor(firstNodeInSegment.position, firstNodeInSegment.connections[i].position, pointNearestLine);
			Int3 candidatePointOnLine = (firstNodeInSegment.connections[i].position - firstNodeInSegment.position) * Mathf.Max(0f, factor) + firstNodeInSegment.position;
			Vector3 originNodeDirection = ((Vector3)(firstNodeInSegment.position - candidatePointOnLine)).normalized;
			Vector3 cNodeDirection = ((Vector3)(firstNodeInSegment.connections[i].position - candidatePointOnLine)).normalized;
			float angle = Vector3.Dot(cNodeDirection, originNodeDirection);
			if(angle < candidateAngle)
			{
				furthest = firstNodeInSegment.connections[i];
				bestPointOnLine = candidatePointOnLine;
				candidateAngle = angle;
			}
		}

		pointOnLine = bestPointOnLine;
		return furthest;
	}

	/// <summary>
	/// Projects onto segment vA–vB, clamped to its ends: for (0,0,0) to (10,0,0) and point
	/// (12,0,3), t is 12, at least d of 10, so vB is returned. Equal endpoints give t of 0 and
	/// return vA.
	/// </summary>
	private static Vector3 ClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint)
	{
		var vVector1 = vPoint - vA;
		var vVector2 = (vB - vA).normalized;
		
		var d = Vector3.Distance(vA, vB);
		var t = Vector3.Dot(vVector2, vVector1);

		if (t <= 0) 
			return vA;
		if (t >= d) 
			return vB; 
		
		var vVector3 = vVector2 * t;
		
		return vA + vVector3;
	}

	/// <summary>
	/// Waits while there is no target or the Seeker is busy; the target is kept and retried on the
	/// next frame. An unmatched destination is dropped. The request runs between node positions,
	/// and the callback rebuilds the real polyline from the clamped ends.
	/// </summary>
	private void UpdateSeek()
	{
		if(PendingWorldPosition == null) return;

		if(Seeker.GetCurrentPath() != null && !Seeker.GetCurrentPath().IsDone()) return;

		GraphNode originClosest, originFurthest;
		Vector3 clampedOrigin;
		if(!GetNearestSegmentFromPointOnGraph(transform.position, out clampedOrigin, out originClosest, out originFurthest)) return;

		GraphNode destinationClosest, destinationFurthest;
		Vector3 clampedDestination;
		if(!GetNearestSegmentFromWorldPosition(PendingWorldPosition.Value, out clampedDestination, out destinationClosest, out destinationFurthest))
		{
			PendingWorldPosition = null;
			return;
		}
		
		Seeker.StartPath((Vector3)originClosest.position, (Vector3)destinationClosest.position, (p) =>
		{
			int pendingMoveClicks = PendingClicks;

			if(IsPendingClickReset)
				pendingMoveClicks = 0;
			IsPendingClickReset = false;

			PendingClicks = 0;
			// A target cleared in the meantime, for example by StopMovement, discards the result,
			// though the click counters are still reset.
			if(!PendingWorldPosition.HasValue) return;

			PendingWorldPosition = null;
			
			if(p.CompleteState == PathCompleteState.Complete || p.CompleteState == PathCompleteState.Partial)
			{
				List<Vector3> path = ListPool<Vector3>.Claim();
				// Both ends lie on the same edge, so a straight line between the clamped points is
				// enough.
				if((destinationClosest == originClosest || destinationClosest == originFurthest) &&
					(destinationFurthest == originClosest || destinationFurthest == originFurthest))
				{
					path.Add(clampedOrigin);
					path.Add(clampedDestination);
				}
				else
				{
					// With a single node, that node is added between the two ends only when both
					// ends lie on edges rather than on a node.
					if(p.path.Count == 1) // we start and end in same quad
					{
						path.Add(clampedOrigin);
						if(destinationFurthest != null && originFurthest != null)
						{
							path.Add((Vector3)p.path[0].position);
						}
						path.Add(clampedDestination);
					}
					else
					{
						// If the path's second node is the far end of the origin's edge, the first
						// point is replaced so the character does not step back to the near node;
						// the destination end is treated the same way.
						if(p.path[1] == originFurthest)
						{
							path.AddRange(p.vectorPath);
							path[0] = clampedOrigin;
						}
						else
						{
							path.Add(clampedOrigin);
							path.AddRange(p.vectorPath);
						}

						if(p.path[p.path.Count-2] == destinationFurthest)
						{
							path[path.Count-1] = clampedDestination;
						}
						else
						{
							path.Add(clampedDestination);
						}
					}
				}

				// The character may have moved since the request, so the path starts at the
				// nearest point on its nearest segment. From [A,B,C] with the nearest point P on
				// B–C, RemoveRange(0,1) leaves [B,C], which becomes [P,C]. The current position is
				// prepended when it differs at Int3 precision.
				int pathInsertIndex = -1;
				Vector3 pathInserted = default(Vector3);
				float pathInsertionDistance = float.MaxValue;
				for(int i = 1; i < path.Count; i++)
				{
					Vector3 clampedToLine = ClosestPointOnLine(path[i], path[i-1], transform.position);
					float distance = Vector3.Distance(clampedToLine, transform.position);
					if(distance < pathInsertionDistance)
					{
						pathInsertIndex = i - 1;
						pathInserted = clampedToLine;
						pathInsertionDistance = distance;
					}
				}

				path.RemoveRange(0, pathInsertIndex);
				path[0] = pathInserted;
				if((Int3)pathInserted != (Int3)transform.position) path.Insert(0, transform.position);

				int moveType;
				if(!LastMoveType.HasValue)  moveType = (int)MoveType.Walk;
				else moveType = (int)LastMoveType.Value;

				if(pendingMoveClicks > 0)
				{
					moveType = Mathf.Min((int)MoveType.FastCruise, moveType + pendingMoveClicks);

					Vector3 direction = Vector3.zero;
					// Sums segments backwards until the direction reaches 0.1, so zero-length
					// final segments still yield a direction.
					for(int i = path.Count - 2; i >= 0 && direction.magnitude < 0.1f; i--)
					{
						direction += path[i+1] - path[i];
					}

					Vector3 dir = direction.normalized;
					Vector3 start = path[path.Count - 1];

					CruisePathIsTerminus = ExtendPathTowardsTerminus(start, dir, path);

					if(OnCruise != null)
					{
						OnCruise(new CruiseEvent(dir, start, moveType));
					}
				}
				else
				{
					// Without new clicks the path counts as final, so Update does not extend it
					// even if the move type is a cruise.
					CruisePathIsTerminus = true;
				}

				LastMoveType = (MoveType)moveType;
				PathDamper.SetPath(path);
				UpdateVelocityAlongPath();
				
				if(IsCruising)
				{
					// Cruising starts at full speed instead of accelerating.
					PathDamper.VelocityAlongPath = PathDamper.MaxSpeed;
				}

				ListPool<Vector3>.Release(path);

				Seeker.ReleaseClaimedPath();
			}
		});
	}

	/// <summary>
	/// Returns true when the path should count as final (extension disabled, no graph node found,
	/// no neighbour ahead, or a dead end) and false when the length cap stopped it. pPrevious is
	/// the next node to append and pTerminus the node just behind it.
	/// </summary>
	private bool ExtendPathTowardsTerminus(Vector3 startPosition, Vector3 startDirection, List<Vector3> toAppend)
	{
		if(!ExtendPathWhileCruising) return true;

		Vector3 clampedPosition;
		GraphNode terminus;
		GraphNode other;
		if(!GetNearestSegmentFromPointOnGraph(startPosition, out clampedPosition, out terminus, out other)) return true;

		PointNode pTerminus = (PointNode)terminus;
		PointNode pPrevious = pTerminus;
		if(other == null)
		{
			// pick the node with the direction closest to our own
			float candiDirection = 0f;
			for(int i = pTerminus.connections.Length - 1; i >= 0; i--)
			{
				if(!pTerminus.connections[i].Walkable) continue;
				
				Vector3 candiDir = (Vector3)pTerminus.connections[i].position - (Vector3)pTerminus.position;
				float candiIntention = Vector3.Dot(candiDir.normalized, startDirection);

				if(candiIntention > candiDirection)
				{
					pPrevious = (PointNode)pTerminus.connections[i];
					candiDirection = candiIntention;
				}
			}
			if(pPrevious == pTerminus) return true; // a dead end: nothing ahead
		}
		else
		{
			// this point on line may not be in the correct direction
			// reverse our assumptions
			Vector3 det = ((Vector3)terminus.position) - clampedPosition;
			// If the direction from the clamped point to the terminus node agrees with travel,
			// that node lies ahead and is appended first.
			if(Vector3.Dot(det.normalized, startDirection) >= 0f)
			{
				pPrevious = (PointNode)terminus;
				pTerminus = (PointNode)other;
			}
			else
			{
				pPrevious = (PointNode)other;
				pTerminus = (PointNode)terminus;
			}
		}

		int count = toAppend.Count;
		float pathLength = 0f;
		float maxDistance = ExtensionRatio * SafeStoppingDistance;
		int safety = 0;
		bool maxPathLengthWasReached = true;
		Vector3 direction = startDirection;
		while(true)
		{
			// The first step measures from the clamped start, later steps from the last appended
			// point.
			pathLength += Vector3.Distance((safety == 0) ? clampedPosition : toAppend[toAppend.Count - 1], 
				(Vector3)pPrevious.position);

			toAppend.Add((Vector3)pPrevious.position);
			safety++;

			if(pathLength > maxDistance)
			{
				maxPathLengthWasReached = false;
				break;
			}

			// attempt to get a continuation of the path...
			PointNode candidate = null;
			// The NaN start with the null check accepts the first walkable neighbour even if it
			// points backwards; only the node just left is excluded.
			float candiDirection = float.NaN;
			for(int i = pPrevious.connections.Length - 1; i >= 0; i--)
			{
				// don't run back to the start you're trying to go!
				if(pPrevious.connections[i].Walkable && pPrevious.connections[i] != pTerminus)
				{
					Vector3 candiDir = (Vector3)pPrevious.connections[i].position - (Vector3)pPrevious.position;
					float candiIntention =Vector3.Dot(candiDir.normalized, direction);
					if(candidate == null || candiIntention > candiDirection)
					{
						candidate = (PointNode)pPrevious.connections[i];
						candiDirection = candiIntention;
					}
				}
			}

			if(candidate != null)
			{
				pTerminus = pPrevious;
				pPrevious = candidate;
				direction = ((Vector3)pPrevious.position - (Vector3)pTerminus.position).normalized;
			}
			else
			{
				// hit a dead end
				break;
			}
		}

		return maxPathLengthWasReached;
	}
	
	/// <summary>
	/// Clears the pending target, move type and drag, and hands the damper a null path.
	/// </summary>
	private void StopMovement()
	{
		LastMoveType = null;
		PendingWorldPosition = null;
		CurrentDragIsValid = false;
		PathDamper.SetPath(null as List<Vector3>);
	}

	/// <summary>
	/// A double click adds one click step and cancels the reset. Otherwise a PointerClick in
	/// click-only mode or a PointerDown in drag mode resets the count, and other results are
	/// ignored. The seek is forced only for PointerClick.
	/// </summary>
	private void OnClicked(WorldInputController.ClickResult result)
	{
		if(!IsMovementHumanControlled) return;
		
		if(result.IsDoubleClick)
		{
			PendingClicks++;
			IsPendingClickReset = false;
		}
		else if(MoveByClicksOnly && result.ResultType == WorldInputController.ClickResultType.PointerClick)
		{
			IsPendingClickReset = true;
		}
		else if(!MoveByClicksOnly && result.ResultType == WorldInputController.ClickResultType.PointerDown)
		{
			IsPendingClickReset = true;
		}
		else
		{
			return;
		}

		CurrentDragIsValid = false;
		Vector3 hit, clamped;
		float distanceToNavMesh;
		if(WorldNavPointFromScreenPoint(result.ScreenCoordinates, out hit, out clamped, out distanceToNavMesh) && distanceToNavMesh <= MaxDistanceFromGraphToSeek)
		{
			CurrentDragIsValid = true;
			Seek(clamped, result.ResultType == WorldInputController.ClickResultType.PointerClick);
		}
	}

	/// <summary>
	/// Raycasts from the main camera on the Navigation layer and keeps only colliders resolving to
	/// a WorldNavSelectable. Each hit is clamped to the graph, and the hit closest to its clamp in
	/// the horizontal plane wins. The distance is NaN on failure.
	/// </summary>
	private bool WorldNavPointFromScreenPoint(Vector2 screen, out Vector3 worldPoint, out Vector3 clampedWorldPoint, out float distanceToNavMesh)
	{
		Ray ray = Camera.main.ScreenPointToRay(screen);

		bool hitNavigation = false;
		var hitPoint = Vector3.zero;
		var clampedPoint = Vector3.zero;
		float closestDistance = float.MaxValue;

		RaycastHit[] hits = Physics.RaycastAll(ray, float.MaxValue, NavMask);
		foreach(RaycastHit hit in hits)
		{
			if(hit.collider.InjectResolveType<WorldNavSelectable>(true) == null) continue;

			Vector3 clamped;
			if(!GetNearestSegmentFromWorldPosition(hit.point, out clamped)) continue;
			
			float hitDistance = Vector3.Distance(new Vector3(hit.point.x, 0f, hit.point.z), new Vector3(clamped.x, 0f, clamped.z));
			if(hitDistance < closestDistance)
			{
				hitNavigation = true;
				closestDistance = hitDistance;
				hitPoint = hit.point;
				clampedPoint = clamped;
			}
		}

		if(hitNavigation)
		{
			worldPoint = hitPoint;
			clampedWorldPoint = clampedPoint;
			distanceToNavMesh = closestDistance;
			return true;
		}

		worldPoint = clampedWorldPoint = Vector3.zero;
		distanceToNavMesh = float.NaN;
		return false;
	}

	/// <summary>
	/// Drags skip the distance limit; Seek's MinSeekDistance check keeps most frames from issuing
	/// new requests.
	/// </summary>
	private void SeekFromScreenPoint(Vector2 screen)
	{
		Vector3 hit, clamped;
		float distanceToNavMesh;
		// don't bother checking if we're dragging around a distant point
		if(WorldNavPointFromScreenPoint(screen, out hit, out clamped, out distanceToNavMesh))
		{
			Seek(clamped);
		}
	}

	/// <summary>
	/// Returns to the respawn position when it can be matched to the graph, otherwise stops.
	/// </summary>
	private void SeekSafePoint()
	{
		Vector3 safe;
		if(Controller.RespawnPosition != null && GetNearestSegmentFromWorldPosition(Controller.RespawnPosition.Value, out safe))
		{
			Seek(safe);
		}
		else
		{
			StopMovement();
		}
	}

	/// <summary>
	/// Forces a new destination even near the current end, adding one click step when asked.
	/// </summary>
	public void SeekPosition(Vector3 worldPosition, bool incrementMoveType)
	{
		Seek(worldPosition, true, (incrementMoveType ? 1 : 0));
	}

	/// <summary>
	/// Checks both the raw and the clamped target against the current end. With 0.25 and an end at
	/// (5,0,0), a target at (5.2,0,3) passes the first check, but its clamp at (5.2,0,0) lies
	/// within 0.2 and is rejected. An accepted target calls UpdateSeek at once so the request can
	/// start in the same frame.
	/// </summary>
	private void Seek(Vector3 worldPosition, bool forceUpdateDestination = false, int incrementClicks = 0)
	{
		if(forceUpdateDestination || Vector3.Distance(worldPosition, PathDamper.TerminusPosition) > MinSeekDistance)
		{
			Vector3 clamped;
			
			if(GetNearestSegmentFromWorldPosition(worldPosition, out clamped))
			{
				if(forceUpdateDestination || Vector3.Distance(clamped, PathDamper.TerminusPosition) > MinSeekDistance)
				{
					PendingWorldPosition = clamped;
					PendingClicks += incrementClicks;
					if(OnUpdateDestination != null) 
					{
						MoveType moveTypeAttempting = MoveType.Walk;
						if(PendingMoveType != null) moveTypeAttempting = PendingMoveType.Value;
						OnUpdateDestination(new DestinationEvent(clamped, moveTypeAttempting));
					}
					UpdateSeek();
				}
			}
		}
	}
}
