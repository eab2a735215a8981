/*
 * Supplies AppsFlyer settings as fixed strings: dev key, iOS app id, Android package name and
 * Android public key.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

namespace DALRARA.SwitchBlade.AppsFlyerService
{
    public class AppsFlyerConfigMapper : IAppsFlyerConfigMapper
    {
        public string DevKey => "YOUR_APPSFLYER_DEV_KEY";
        public string iOSAppId => "YOUR_IOS_APP_ID";

        public string AndroidPackageName => "com.cyvetro.slugthree";

        public string AndroidPublicKey =>
            "YOUR_ANDROID_PUBLIC_KEY";
    }
}
