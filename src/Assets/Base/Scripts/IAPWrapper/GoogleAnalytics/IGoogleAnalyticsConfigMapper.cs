namespace DALRARA.SwitchBlade.GoogleAnalytics
{
	public interface IGoogleAnalyticsConfigMapper
	{
		string GATrackingCode { get; }
		string ProductName { get; }
		string BundleVersion { get; }
	}
}
