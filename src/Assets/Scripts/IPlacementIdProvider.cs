public interface IPlacementIdProvider
{
	string PlacementId { get; }
}
