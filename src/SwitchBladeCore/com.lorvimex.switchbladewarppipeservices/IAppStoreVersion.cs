namespace DALRARA.SwitchBlade.MarketplaceVersioning
{
	public interface IAppStoreVersion
	{
		string AppStoreBundleVersion { get; }

		string AppStoreShortBundleVersion { get; }
	}
}
