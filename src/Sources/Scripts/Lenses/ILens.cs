namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface ILens
	{
		void Finish();
		bool IsFinished { get; }
	}

	public interface ILens<T> : ILens
	{
		T Data { get; }
	}
}
