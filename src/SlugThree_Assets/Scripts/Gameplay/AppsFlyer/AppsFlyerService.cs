using System.Collections.Generic;
using System.Globalization;
using DALRARA.SwitchBlade.Util.Promise;

namespace DALRARA.SwitchBlade.AppsFlyerService
{
    // Starts AppsFlyer with the app's keys, exposes the install's conversion data and reports purchases.
    public class AppsFlyerService
    {
        private Deferred<AppsFlyerConversionData> PendingConversionData = new Deferred<AppsFlyerConversionData>();

        public AppsFlyerService(IAppsFlyerConfigMapper config)
        {
            AppsFlyer.setAppsFlyerKey(config.DevKey);
            AppsFlyer.setAppID(config.AndroidPackageName);
            AppsFlyer.getConversionData(data => PendingConversionData.Resolve(new AppsFlyerConversionData(data)));
        }

        public IPromise<AppsFlyerConversionData> ConversionData { get { return PendingConversionData; } }

        public void TrackPurchase(string sku, string currency, double revenue)
        {
            AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string> {
                { "af_content_id", sku },
                { "af_currency", currency },
                { "af_revenue", revenue.ToString(CultureInfo.InvariantCulture) }
            });
        }
    }
}
