using FluffyUnderware.Curvy;
using UnityEngine;

// Designer-placed marker naming a spline control point as a waypoint of the world graph.
// Without a GraphNodeID it is an anonymous, position-only waypoint.
public class WorldGraphWaypoint : MonoBehaviour
{
	public CurvySplineSegment Location;

	public IDWorldGraphNode GraphNodeID;

	public string WaypointId { get { return GraphNodeID != null ? GraphNodeID.ID : null; } }
}
