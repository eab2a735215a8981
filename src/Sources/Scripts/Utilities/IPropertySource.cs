namespace DALRARA.SwitchBlade
{
	// A component that publishes a typed property to TryGetProperty lookups
	public interface IPropertySource<T>
	{
		bool TryGetProperty(out T result);
	}
}
