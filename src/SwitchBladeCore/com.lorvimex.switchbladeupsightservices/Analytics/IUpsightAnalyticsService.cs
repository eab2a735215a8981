namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	using System.Collections.Generic;

	public interface IUpsightAnalyticsService
	{
		void ReportCustomEvent(string eventname, Dictionary<string, object> properties);
	}
}
