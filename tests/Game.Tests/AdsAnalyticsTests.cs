using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DALRARA.SwitchBlade.GoogleAnalytics;
using DALRARA.SwitchBlade.MarketplaceVersioning;
using DALRARA.SwitchBlade.UpsightServiceUtils;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using DALRARA.SwitchBlade.VersionControl;
using DALRARA.SwitchBlade.WarpPipe;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AdsAnalyticsTests : IDisposable
    {
        const string Victory = SlugThreeAdmobPlacementMapper.PLACEMENT_VICTORY;
        readonly List<string> logs = new List<string>();

        public AdsAnalyticsTests()
        {
            TestHost.Boot();
            Application.logMessageReceived += Log;
            global::Analytics.gua.SentHits.Clear();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Log;
            Upsight.ScopesWithContent.Clear();
            Upsight.RewardsForScope.Clear();
            GoogleMobileAds.Api.InterstitialAd.Fills = false;
            GoogleMobileAds.Api.InterstitialAd.UserClicks = false;
        }

        void Log(string message, string stack, LogType type) { logs.Add(message); }

        static void CompleteMainStory()
        {
            var stories = TestHost.Resolve<WGStoryManager>();
            stories.RecreateStory("MainStory");
            using (var story = stories.GetCompletableStory("MainStory")) story.CompleteStory();
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void AnAdIsRefusedUntilTheMainStoryIsCompleteAndThenOnlyOnceInMinTimeBetweenAds()
        {
            var ads = TestHost.Resolve<SlugThreeAdService>();
            Assert.Equal("Story not yet completed: MainStory", ads.TryShowAd(Victory).Error.Message);
            CompleteMainStory();
            Assert.Equal("No fill", ads.TryShowAd(Victory).Error.Message);
            Assert.StartsWith("Not enough time has passed", ads.TryShowAd(Victory).Error.Message);
            Assert.Null(TestHost.Resolve<DALRARA.SwitchBlade.Ads.IAdmobPlacementMapper>().AdUnitIdForPlacement("unknown"));
            Assert.DoesNotContain(logs, l => l.Contains("ads.interstitial"));
        }

        [Fact]
        public void AFilledAdTheUserClicksIsReportedAsOptedInOnceClosed()
        {
            CompleteMainStory();
            GoogleMobileAds.Api.InterstitialAd.Fills = true;
            GoogleMobileAds.Api.InterstitialAd.UserClicks = true;
            Assert.True(TestHost.Resolve<SlugThreeAdService>().TryShowAd(Victory).IsResolved());
            Assert.Contains(logs, l => l.Contains("ads.interstitial with properties: {\"placement\":\"victory\",\"opted_in\":true,\"story_id\":\"MainStory\""));
            Assert.Contains("t=Event&ec=ads&ea=interstitial&el=victory", global::Analytics.gua.SentHits);
        }

        [Fact]
        public void AFilledAdTheUserClosesUnclickedIsReportedAsOptedOut()
        {
            CompleteMainStory();
            GoogleMobileAds.Api.InterstitialAd.Fills = true;
            Assert.IsType<DALRARA.SwitchBlade.Ads.UserClosedAdException>(TestHost.Resolve<SlugThreeAdService>().TryShowAd(Victory).Error);
            Assert.Contains(logs, l => l.Contains("ads.interstitial with properties: {\"placement\":\"victory\",\"opted_in\":false"));
            Assert.Contains("t=Event&ec=ads&ea=interstitial&el=False", global::Analytics.gua.SentHits);
        }

        [Fact]
        public void ThePlacementButtonFadesInOnceUpsightHasContentAndTheAdGuardAllowsAndHidesAndMutesMusicWhenShown()
        {
            var navBar = new GameObject("NavigationBar");
            navBar.AddComponent<SlugThreePlacementIdProvider>().SetPlacementId(SlugThreePlacementIdentifier.reward_video_btn_worldmap);
            var holder = new GameObject("PlacementButton");
            holder.transform.SetParent(navBar.transform);
            var buttonObject = new GameObject("Button");
            buttonObject.transform.SetParent(holder.transform);
            var placement = holder.AddComponent<SlugThreeMarketPlacementButton>();
            Set(placement, "button", buttonObject.AddComponent<Button>());
            var fade = holder.AddComponent<CanvasGroup>();
            Set(placement, "fadeGroup", fade);
            EngineLoop.RunFrames(60);
            Assert.False(buttonObject.activeSelf);

            Upsight.ScopesWithContent.Add("reward_video_btn_worldmap");
            EngineLoop.RunFrames(60);
            Assert.False(buttonObject.activeSelf);
            CompleteMainStory();
            EngineLoop.RunFrames(40);
            Assert.True(buttonObject.activeSelf);
            Assert.InRange(fade.alpha, 0.01f, 0.95f);
            EngineLoop.RunFrames(120);
            Assert.Equal(1f, fade.alpha);

            var mixer = (UnityEngine.Audio.AudioMixer)typeof(AudioMuteHandler).GetField("Mixer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(TestHost.Resolve<AudioMuteHandler>());
            float musicWhileShown = 0f, musicAfter;
            Upsight.RewardsForScope["reward_video_btn_worldmap"] = new KeyValuePair<string, int>("coins", 0);
            Upsight.onRewardUnlocked += (reward, amount) => mixer.GetFloat("MusicVolume", out musicWhileShown);
            placement.ShowPlacement();
            Assert.Equal(-80f, musicWhileShown);
            Assert.True(mixer.GetFloat("MusicVolume", out musicAfter) && musicAfter == 0f);
            Assert.False(buttonObject.activeSelf);
            Assert.Empty(Upsight.ScopesWithContent);
            Assert.Contains("Showing prefetched placement 'reward_video_btn_worldmap'", logs);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AMarketPlacementShowsItsContentWhenEnabled()
        {
            new GameObject("Placement").AddComponent<SlugThreeMarketPlacement>().PlacementId = SlugThreePlacementIdentifier.reward_video_btn_worldmap;
            EngineLoop.RunFrame();
            Assert.Contains(logs, l => l.StartsWith("Placement rejected"));
            Upsight.ScopesWithContent.Add("reward_video_btn_worldmap");
            new GameObject("Placement").AddComponent<SlugThreeMarketPlacement>().PlacementId = SlugThreePlacementIdentifier.reward_video_btn_worldmap;
            EngineLoop.RunFrame();
            Assert.Contains("Loaded placement 'reward_video_btn_worldmap'", logs);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AShownPlacementsRewardGrantsOnlyCoinsAndRestartsTheAdTimer()
        {
            CompleteMainStory();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var market = TestHost.Resolve<SlugThreeMarketService>();
            Upsight.ScopesWithContent.Add("reward_video_btn_worldmap");
            Upsight.RewardsForScope["reward_video_btn_worldmap"] = new KeyValuePair<string, int>("Coins", 50);
            Assert.True(market.ShowPrefetchedPlacement("reward_video_btn_worldmap").IsResolved());
            Assert.Equal(50, inventory.CoinBalance);
            Assert.Equal(AdRejectReason.AdTimerNotExpired, TestHost.Resolve<SlugThreeAdGuard>().GetShowAdDetails(Victory, out _));
            TestHost.Resolve<IUpsightRewardsProcessor>().ProcessReward("gems", 5);
            Assert.Equal(50, inventory.CoinBalance);
        }

        [Fact]
        public void ComscoreSendsItsStartupBeaconWithTheProjectsIdsOnceStarted()
        {
            var comscore = TestHost.Resolve<DALRARA.SwitchBlade.ComscoreCMF.ComscoreCMFAnalytics>();
            EngineLoop.RunFrames(2);
            Assert.Equal("http://b.scorecardresearch.com/p?c1=c2&c2=YOUR_C2_ID&ns_site=cmf-fmc&application_id=com.cyvetro.slugthree" +
                "&name=startup&c8=Slugterra%3A%20Guardian%20Force", WWW.Requested.Last());
            Assert.Contains("Error: WWW did not send to the CMF server: no network in the stand-in", logs);
            Assert.Same(comscore, TestHost.Resolve<DALRARA.SwitchBlade.ComscoreCMF.ComscoreCMFAnalytics>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnalyticsReportEventsWithTheirStorySceneWaypointAndCoinContext()
        {
            var analytics = TestHost.Resolve<SlugThreeAnalyticsService>();
            var inventory = TestHost.Resolve<PlayerInventory>();
            analytics.ReportCoinsPurchased(0);
            Assert.DoesNotContain(logs, l => l.Contains("economy.source"));

            inventory.ModifyCoinBalance(20);
            var loot = new Loot { coinLoot = 20 };
            loot.slugLoot.Add(inventory.OwnedSlugInstances[0]);
            analytics.ReportLoot(AnalyticsLootSource.loot_reward, loot);
            var slug = inventory.OwnedSlugInstances[0].Slug.name;
            Assert.Contains("OfflineAnalyticsSerice received custom event: economy.source.loot_reward with properties: " +
                "{\"value\":20,\"story_id\":\"MainStory\",\"scene_id\":\"WorldGraph\",\"waypoint_id\":\"StartWaypoint\",\"num_story_completions\":0,\"coin_balance\":20}", logs);
            Assert.Contains(logs, l => l.Contains("inventory.slug.loot_reward") && l.Contains("\"name\":\"" + slug + "\""));
            Assert.Contains("t=Event&ec=slug&ea=loot_reward&el=" + inventory.OwnedSlugInstances[0].Rarity + "_" + slug, global::Analytics.gua.SentHits);

            analytics.ReportCoinsPurchased(300);
            Assert.Contains("t=Event&ec=organic&ea=coin_purchase&el=300", global::Analytics.gua.SentHits);
            TestHost.Resolve<GoogleAnalyticsService>().LogScreen("Camp");
            Assert.Equal("t=Appview&cd=Camp", global::Analytics.gua.SentHits.Last());
            Assert.Equal("YOUR_APPSFLYER_DEV_KEY", AppsFlyer.DevKey);
        }

        [Fact]
        public void OfflineAnalyticsLogsLegacyEventsAsJsonUnlessConfiguredQuiet()
        {
            var legacy = (IUpsightAnalyticsServiceLegacy)TestHost.Resolve<IUpsightAnalyticsService>();
            legacy.ReportCustomEvent("combat", st1: "win", value: 3);
            Assert.Contains("OfflineAnalyticsService received custom event: {\"n\":\"combat\",\"st1\":\"win\",\"v\":\"3\"}", logs);
            new OfflineAnalyticsService(new OfflineAnalyticsServiceConfigurator(false)).ReportCustomEvent("quiet");
            Assert.DoesNotContain(logs, l => l.Contains("quiet"));
        }

        [Fact]
        public void TheBuildIsAReleaseWithTheRuntimeVersionAndTheAppsKeys()
        {
            Assert.True(TestHost.Resolve<IReleaseBuildService>().IsReleaseBuild);
            Assert.Equal(Application.version, TestHost.Resolve<IRuntimeBuildVersion>().BuildVersionString);
            var upsight = TestHost.Resolve<UpsightService>();
            Assert.Equal("YOUR_ANDROID_APP_TOKEN", upsight.AppToken);
            Assert.Equal("YOUR_GCM_SENDER_ID", upsight.PushSenderId);
            var ga = TestHost.Resolve<GoogleAnalyticsService>().GetComponentInChildren<global::Analytics>();
            Assert.Equal(("YOUR_GA_TRACKING_CODE", "Slugterra: Guardian Force", Application.version), (ga.trackingID, ga.appName, ga.appVersion));
        }

        class Changeset : IVersionControl
        {
            public int GetCurrentChangesetNumber() { return 412; }
            public string GetCurrentChangesetString() { return "412"; }
        }

        // WarpPipe, the build pipeline, reads its xml files beside the project folder; the version control system gives the changeset.
        [Fact]
        public void WarpPipeVersionsTheBuildFromItsXmlFilesAndTheChangeset()
        {
            var container = new DiContainer();
            container.Install<WarpPipeZenjectInstaller>();
            container.Bind<IVersionControl>().ToInstance(new Changeset());
            var dir = Path.GetFullPath(Application.dataPath + "/../../");
            File.WriteAllText(dir + "versionInfo.xml", "<version><sharedMajorVersion>2</sharedMajorVersion><sharedMinorVersion>3</sharedMinorVersion>" +
                "<sharedMaintenanceReleaseVersion>4</sharedMaintenanceReleaseVersion><androidVersionCodeOffset>10000</androidVersionCodeOffset></version>");
            File.WriteAllText(dir + "keyStoreInfo.xml", "<keystore><keystorePath>keys/slug.keystore</keystorePath><keystorePassword>pw</keystorePassword>" +
                "<alias>slug</alias><aliasPassword>apw</aliasPassword></keystore>");
            try
            {
                var android = container.Resolve<IAndroidVersion>();
                Assert.Equal(10412L, android.AndroidVersionCode);
                Assert.Equal("2.3.4", android.AndroidBundleVersion);
                Assert.Equal("2.3.412", container.Resolve<IAppStoreVersion>().AppStoreBundleVersion);
                var keystore = container.Resolve<IAndroidKeystoreInfo>();
                Assert.Equal((Application.dataPath + "/../../keys/slug.keystore", "pw", "slug", "apw"),
                    (keystore.KeystorePath, keystore.KeystorePassword, keystore.KeystoreAlias, keystore.KeystoreAliasPassword));
            }
            finally
            {
                File.Delete(dir + "versionInfo.xml");
                File.Delete(dir + "keyStoreInfo.xml");
            }

            var defaults = new DiContainer();
            defaults.Install<WarpPipeZenjectInstaller>();
            defaults.Bind<IVersionControl>().ToInstance(new Changeset());
            Assert.Equal("1.0.0", defaults.Resolve<IWebVersion>().WebBundleVersion);
            Assert.Equal(412L, defaults.Resolve<IAndroidVersion>().AndroidVersionCode);
            Assert.Null(defaults.Resolve<IAndroidKeystoreInfo>().KeystorePath);
            Assert.Contains(logs, l => l.StartsWith("Could not parse keystore XML file"));
        }
    }
}
