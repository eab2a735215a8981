namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface IMutableDestructibleLens<T> : IMutableLens<T>, IDestructibleLens<T>
	{
	}
}
