namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface ILensFactory<T>
	{
		T CreateLens();
	}
}
