public interface IBlockingGraphInfoSource
{
	string FloodfillOriginWaypointId { get; }

	bool IsBlockingNode(string waypointId);
}
