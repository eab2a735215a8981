namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface IMutableLens<T> : ILens<T>
	{
		void SetData(T data);
	}
}
