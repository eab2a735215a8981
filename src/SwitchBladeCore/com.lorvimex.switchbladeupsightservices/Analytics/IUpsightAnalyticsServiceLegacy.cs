namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IUpsightAnalyticsServiceLegacy
	{
		void ReportCustomEvent(string name, string st1 = null, string st2 = null, string st3 = null, int? value = null, int? level = null, string data = null);
	}
}
