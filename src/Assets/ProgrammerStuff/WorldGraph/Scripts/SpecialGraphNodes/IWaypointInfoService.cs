using System.Collections.Generic;
using UnityEngine;

public interface IWaypointInfoService
{
    ICollection<string> AvailableWaypoints { get; }
    bool TryGetPositionForWaypoint(string id, out Vector3 pos);
    bool IsWaypointWalkable(string id);
}
