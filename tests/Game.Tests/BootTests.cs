using DALRARA.SwitchBlade.Ads;
using DALRARA.SwitchBlade.AppsFlyerService;
using DALRARA.SwitchBlade.GoogleAnalytics;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.LocalizationTools;
using DALRARA.SwitchBlade.MarketplaceVersioning;
using DALRARA.SwitchBlade.UpsightServiceUtils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class BootTests
    {
        [Fact]
        public void TheGameBootsFromGameInitializerAndEachInstallerServes()
        {
            TestHost.Boot();

            Assert.Empty(EngineLoop.Exceptions);
            Assert.NotNull(GameObject.Find("Silence").GetComponent<SoundtrackOverride>());
            Assert.NotNull(Object.FindObjectOfType<AudioMuteHandler>());
            Assert.Equal(60, Application.targetFrameRate);

            Assert.NotNull(TestHost.Resolve<IRuntimeBuildVersion>());                 // GlobalZenjectEditorInstaller
            Assert.NotNull(TestHost.Resolve<SoundtrackManager>());                    // GlobalZenjectInstaller
            Assert.NotNull(TestHost.Resolve<IPurchaseService>());                     // ZenjectIAPInstaller
            Assert.NotNull(TestHost.Resolve<LocalizationService>());                  // ZenjectLocalizationToolsInstaller
            Assert.NotNull(TestHost.Resolve<SoundEffectFactory2D>());                 // ZenjectAudioToolsInstaller
            Assert.NotNull(TestHost.Resolve<GoogleAnalyticsService>());               // StandardGoogleAnalyticsZenjectInstaller
            Assert.NotNull(TestHost.Resolve<AppsFlyerService>());                     // AppsFlyerZenjectInstaller
            Assert.NotNull(TestHost.Resolve<UpsightService>());                       // ZenjectUpsightServiceInstaller
            Assert.NotNull(TestHost.Resolve<IAdMobService>());                        // ZenjectAdsInstaller
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
