using System.Collections.Generic;

namespace DALRARA.SwitchBlade.AppsFlyerService
{
    // The attribution of this install, as AppsFlyer reports it.
    public class AppsFlyerConversionData
    {
        public readonly string media_source;

        public AppsFlyerConversionData(Dictionary<string, string> data)
        {
            data.TryGetValue("media_source", out media_source);
        }
    }
}
