/*
 * Supplies fixed Google Analytics settings: a product name, a tracking code, and a flag asking for
 * the host URL to be appended to the product name.
 */
using DALRARA.SwitchBlade.GoogleAnalytics;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public class GoogleAnalyticsMapper : IGoogleAnalyticsTrackingCodeMapper, IStandardGoogleAnalyticsConfig
	{
		public string ProductName
		{
			get
			{
				return "Slugterra: Guardian Force";
			}
		}

		public string GATrackingCode
		{
			get
			{
				return "YOUR_GA_TRACKING_CODE";
			}
		}

		public bool ShouldAppendHostUrlToProductName
		{
			get
			{
				return true;
			}
		}
	}
}
