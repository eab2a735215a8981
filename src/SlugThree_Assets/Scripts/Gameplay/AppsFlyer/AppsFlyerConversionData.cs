using System.Collections.Generic;

namespace DALRARA.SwitchBlade.AppsFlyerService
{
    // The attribution of this install, as AppsFlyer reports it.
    public class AppsFlyerConversionData
    {
        public readonly string af_status;
        public readonly string media_source;

        public AppsFlyerConversionData(Dictionary<string, string> data)
        {
            data.TryGetValue("af_status", out af_status);
            data.TryGetValue("media_source", out media_source);
        }
    }
}
