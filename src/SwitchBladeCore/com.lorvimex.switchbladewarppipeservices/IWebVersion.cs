namespace DALRARA.SwitchBlade.MarketplaceVersioning
{
	public interface IWebVersion
	{
		string WebBundleVersion { get; }
	}
}
