public interface IWorldGraphSnapshotCondition
{
	void TryTakeStorySnapshot();
}
