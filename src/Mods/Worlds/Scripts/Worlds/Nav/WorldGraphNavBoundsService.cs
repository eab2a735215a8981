using System.Linq;
using DALRARA.SwitchBlade;
using Pathfinding;
using UnityEngine;

public class WorldGraphNavBoundsService : IScrollAgentBoundsService
{
	PointGraph Graph;

	float? Height;

	Bounds Bounds;

	WorldConstants Constants;

	IScrollingPlate Plate;

	public WorldGraphNavBoundsService(
		AstarPath path,
		WorldConstants constants,
		IWaypointInfoService waypointService,
		[SwitchBladeInjectOptional] IScrollingPlate plate = null)
	{
		// First throws if the AstarPath has no PointGraph.
		Graph = path.graphs.First(o => o is PointGraph) as PointGraph;
		this.Plate = plate;
		this.Constants = constants;

		// Determine the 2d plane that is perpendicular from the foreground
		// as scrolling bounds. We want to limit scrolling to the farthest-away
		// surface, as it is most likely to be the floor of the level.
		Vector3 pos;
		foreach(var id in waypointService.AvailableWaypoints)
		{
			if(waypointService.TryGetPositionForWaypoint(id, out pos))
			{
				// Keeps the largest y among the resolvable waypoints.
				if(Height == null || Height.Value < pos.y)
				{
					Height = pos.y;
				}
			}
		}

		// extend the bounds appropriately
		Bounds? b = null;
		Graph.GetNodes((GraphNode node) =>
		{
			if(b == null)
			{
				// Bounds is a struct, so the nullable's copy is modified and written back.
				b = new Bounds((Vector3) node.position, Vector3.zero);
			}
			else
			{
				Bounds copy = b.Value;
				copy.Encapsulate((Vector3) node.position);
				b = copy;
			}
			return true;
		});

		// With no nodes, Bounds stays the default: zero size at the origin.
		if(b != null)
		{
			this.Bounds = b.Value;
		}
	}

	public Bounds LevelBounds
	{
		get
		{
			var bounds = Bounds;
			FloatRectOffset padding = new FloatRectOffset(Constants.NavBoundsPadding);
			if(Plate != null) { padding.Add(Plate.ExtraScrollingMargins); }

			// Z is camera depth
			bounds.Encapsulate(new Vector3(Bounds.min.x - padding.Left, Bounds.center.y, Bounds.center.z));
			bounds.Encapsulate(new Vector3(Bounds.max.x + padding.Right, Bounds.center.y, Bounds.center.z));
			bounds.Encapsulate(new Vector3(Bounds.center.x, Bounds.center.y, Bounds.max.z + padding.Top));
			bounds.Encapsulate(new Vector3(Bounds.center.x, Bounds.center.y, Bounds.min.z - padding.Bottom));

			if(Height != null)
			{
				// Flattens the bounds to a plane at Height with zero y extent.
				bounds.center = new Vector3(bounds.center.x, Height.Value, bounds.center.z);
				bounds.extents = new Vector3(bounds.extents.x, 0, bounds.extents.z);
			}

			return bounds;
		}
	}
}
