/*
 * Holds per-waypoint blocking flags for the flood fill and a dirty flag that signals a refresh is
 * needed. Ids that were never set count as blocking.
 */
using System.Collections.Generic;

public class WorldGraphUpdatableData : IBlockingGraphInfoSource
{
	public bool IsDirty { get; private set; }
	private Dictionary<string, bool> WaypointList
		= new Dictionary<string, bool>();

	public WorldGraphUpdatableData(string originWaypointId)
	{
		this.FloodfillOriginWaypointId = originWaypointId;
	}

	public void SetWaypointBlocking(string waypointId, bool isBlocking)
	{
		bool current;
		if(WaypointList.TryGetValue(waypointId, out current))
		{
			if(current != isBlocking)
			{
				IsDirty = true;
			}
			WaypointList[waypointId] = isBlocking;
		}
		else
		{
			// A new entry marks the data dirty only when it unblocks, because an unknown id
			// already reads as blocking.
			WaypointList.Add(waypointId, isBlocking);
			if(!isBlocking)
			{
				IsDirty = true;
			}
		}
	}

	public void MarkClean()
	{
		IsDirty = false;
	}

	public string FloodfillOriginWaypointId { get; private set; }

	public bool IsBlockingNode(string waypointId)
	{
		bool blocking;
		if(WaypointList.TryGetValue(waypointId, out blocking))
		{
			return blocking;
		}
		return true;
	}
}
