using UnityEngine;

public interface IWorldGraphNodeSelectionDelegate
{
	bool TryTravelToWaypoint(Vector3 position, string waypointId);

	bool TryRunToWaypoint(Vector3 position, string waypointId);
}
