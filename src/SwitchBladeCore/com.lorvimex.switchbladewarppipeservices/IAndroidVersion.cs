namespace DALRARA.SwitchBlade.MarketplaceVersioning
{
	public interface IAndroidVersion
	{
		long AndroidVersionCode { get; }

		string AndroidBundleVersion { get; }
	}
}
