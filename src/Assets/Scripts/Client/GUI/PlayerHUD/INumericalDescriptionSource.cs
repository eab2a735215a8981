namespace DALRARA.SwitchBlade
{
	public interface INumericalDescriptionSource
	{
		float NumericalDescription { get; }
	}
}
