public interface IWaypointProvider
{
    string WaypointId { get; }
}
