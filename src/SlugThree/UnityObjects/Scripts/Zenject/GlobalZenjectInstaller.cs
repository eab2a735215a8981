/*
 * Registers the game's global services in the Zenject container, grouped by subsystem: purchases,
 * localization, audio, analytics and attribution, ads, constants, databases, persistent player
 * data, UI factories, loading, the store, story, dialog, loot report, soundtrack and developer
 * tools. Most types are bound as single shared instances. Several are created by methods that load
 * a prefab or asset from Resources, and those that must outlive a scene are marked
 * DontDestroyOnLoad or bound as indestructible. The dev-tool section resolves IReleaseBuildService
 * while installing, so that service must already be bound when this method reaches it.
 */
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.AppsFlyerService;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.Util.Json;
using DALRARA.SwitchBlade.Util.Json.Tools;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using UnityEngine;
using Zenject;

public class GlobalZenjectInstaller : Installer
{
    public override void InstallBindings()
    {
        // IAP
        Container.Bind<IPurchaseProcessor>().ToSingle<PurchaseProcessor>();
        Container.Install<ZenjectIAPInstaller>();

        // Localization
        Container.Install<DALRARA.SwitchBlade.LocalizationTools.ZenjectLocalizationToolsInstaller>();
        // Rebind drops any existing binding for this interface, so placing it after the
        // localization sub-installer makes LanguageMapper the one resolved.
        Container.Rebind<DALRARA.SwitchBlade.LocalizationTools.ISystemLanguageMapper>().ToSingle<DALRARA.SwitchBlade.LocalizationTools.LanguageMapper>();

        // Audio Tools
        Container.Bind<SimplePrefabFactory>().ToSingle<SimplePrefabFactory>();
        Container.Install<ZenjectAudioToolsInstaller>();

        // Google Analytics
        Container.Install<DALRARA.SwitchBlade.GoogleAnalytics.StandardGoogleAnalyticsZenjectInstaller>();

        // AppsFlyer
        Container.Bind<IAppsFlyerConfigMapper>().ToSingle<AppsFlyerConfigMapper>();
        Container.Install<AppsFlyerZenjectInstaller>();

        // comScore
        Container.Bind<SwitchBladeInstantiator>().ToSingle();
        Container.Bind<DALRARA.SwitchBlade.ComscoreCMF.IComscoreCMFMapper>().ToSingle<DALRARA.SwitchBlade.ComscoreCMF.ComscoreCMFMapper>();
        Container.Install<DALRARA.SwitchBlade.ComscoreCMF.ZenjectComscoreCMFInstaller>();

        // Upsight
        Container.Bind<DALRARA.SwitchBlade.UpsightServiceUtils.IUpsightRewardsProcessor>().ToSingle<UpsightRewardsProcessor>();
        Container.Install<DALRARA.SwitchBlade.UpsightServiceUtils.ZenjectUpsightServiceInstaller>();

        // AdMob
        Container.Install<DALRARA.SwitchBlade.Ads.ZenjectAdsInstaller>();
        // The game's own ad service and ad guard are shared singles; the guard is the one
        // UpsightRewardsProcessor resets after each reward.
        Container.Bind<SlugThreeAdService>().ToSingle();
        Container.Bind<SlugThreeAdGuard>().ToSingle();
        Container.Bind<DALRARA.SwitchBlade.Ads.IAdmobPlacementMapper>().ToSingle<SlugThreeAdmobPlacementMapper>();
        Container.Bind<DALRARA.SwitchBlade.UpsightServiceUtils.IMarketPlacementMapper>().ToSingle<SlugThreeUpsightPlacementMapper>();
        Container.Bind<IPlacementIdProvider>().ToComponentInParent<IPlacementIdProvider>();

        // Internal Analytics
        Container.Bind<SlugThreeAnalyticsService>().ToSingle();
        Container.Bind<SlugThreeMarketService>().ToSingle();

        // Constants
        Container.Bind<WorldConstants>().ToSingleMethod(cont => Resources.Load<WorldConstants>("Constants/WorldConstants"));
        Container.Bind<InterfaceConstants>().ToSingleMethod(cont => Resources.Load<InterfaceConstants>("Constants/InterfaceConstants"));
        Container.Bind<GameConstants>().ToSingleMethod(cont => Resources.Load<GameConstants>("Constants/GameConstants"));

        // Camera Tools
        Container.Bind<DALRARA.SwitchBlade.CameraTools.ICameraOffsetLayerDefaults>().ToSingle<SlugThreeCameraLayer.SlugThreeCameraDefaults>();

        // Databases
        Container.Bind<SlugInfoDatabase>().ToSingle();
        Container.Bind<WorldGraphSceneDatabase>().ToSingle();
        Container.Bind<WorldGraphStoryDatabase>().ToSingle();

        // Persistent Data Manager
        Container.Bind<PlayerInventory>().ToSingle();
        Container.Bind<PendingCombatEncounter>().ToSingle();
        Container.Bind<PendingWorldGraph>().ToSingle();
        Container.Bind<PendingCampfire>().ToSingle();
        Container.Bind<PersistentDataManager>().ToSingle();
        Container.Bind<PlayerInformationService>().ToSingle();

        // UI
        Container.BindSwitchBladeObjectFactory<SlugPower, SlugPowerInfoDisplay>().ToSingle<SlugPowerInfoDisplay.Factory>();
        Container.Bind<IDescriptionSource>().ToPropertyInParent<IDescriptionSource>();
        Container.Bind<ISpriteDescriptionSource>().ToPropertyInParent<ISpriteDescriptionSource>();
		Container.Bind<INumericalDescriptionSource>().ToPropertyInParent<INumericalDescriptionSource>();
		Container.Bind<IDescriptionDictionary>().ToPropertyInParent<IDescriptionDictionary>();
        Container.Bind<ISlugUIElement>().ToPropertyInSameObject<ISlugUIElement>();
        Container.BindSwitchBladeObjectFactory<ConfirmationPopupInfo, ConfirmationPopup>().ToSingle<ConfirmationPopup.Factory>();

        // Action Responders
        Container.Install<ActionResponderSystemInstaller>();

        // Loading System
        Container.Bind<SlugThreeSceneManager>().ToSingleIndestructible<SlugThreeSceneManager>();
        Container.Bind<AsyncLoadManager>().ToSingleIndestructible<AsyncLoadManager>();
        // The loading screen is cloned from a Resources prefab rather than constructed.
        Container.Bind<ILoadingScreen>().ToSingleIndestructiblePrefab<ILoadingScreen>(Resources.Load<GameObject>("ProgrammerPrefabs/LoadingScreen"));

        // IAP Store
        Container.Bind<IPurchaseMap>().ToSingle<PurchaseMap>();
        Container.Bind<IStore>().ToPropertyInParent<IStore>();
        Container.Bind<IPurchaseValueMapper>().ToSingle<PurchaseMap>();
        Container.Bind<IAPStore>().ToSingleIndestructiblePrefab<IAPStore>(Resources.Load<GameObject>("UI/StoreIAP"));

        // Localization
        Container.Bind<DALRARA.SwitchBlade.LocalizationTools.ILocalizationXMLParser>().ToSingle<DALRARA.SwitchBlade.LocalizationTools.GeneralLocalizationXMLParser>();
        // The localization mapper is built here with the asset folder name passed to its
        // constructor.
        Container.Bind<DALRARA.SwitchBlade.LocalizationTools.ILocalizationAssetLocationMapper>().ToSingleInstance<DALRARA.SwitchBlade.LocalizationTools.LocalizationMapper>(new DALRARA.SwitchBlade.LocalizationTools.LocalizationMapper("Localization"));
        Container.Bind<DALRARA.SwitchBlade.LocalizationTools.ILanguageService>().ToSingle<DALRARA.SwitchBlade.LocalizationTools.SystemLanguageService>();

        // World Graph Story Manager
        Container.Bind<WGStoryManager>().ToSingle();
        // ToLookup makes the readable story provider resolve to the WGStoryManager bound just
        // above instead of a separate object.
        Container.Bind<IWGReadableStoryProvider>().ToLookup<WGStoryManager>();
        Container.Bind<WorldNavSelectable>().ToComponentInParent<WorldNavSelectable>();

        // Dialog System
        Container.Bind<CanvasCharacterFactory>().ToSingle();
        // The dialog queue is cloned from its prefab once and kept across scene loads, so every
        // DialogActivator pushes onto the same queue.
        Container.Bind<DialogQueue>().ToSingleMethod(cont => {
            var prefab = Resources.Load<DialogQueue>("ProgrammerPrefabs/Dialog/DialogQueue");
            var instance = GameObject.Instantiate(prefab);
            GameObject.DontDestroyOnLoad(instance);
            return instance;
        });
        // DialogEntry.Factory loads its prefab in its constructor, so binding it as single loads
        // that prefab once.
        Container.Bind<DialogEntry.Factory>().ToSingle();
        Container.Bind<IDefaultConversationCharacterProvider>().ToPropertyInParent<IDefaultConversationCharacterProvider>();

        // Loot Report
        Container.BindSwitchBladeObjectFactory<PopulateLootReport.LootReportInfo, PopulateLootReport>().ToSingle<PopulateLootReport.LootReportFactory>();

        Container.BindSwitchBladeObjectFactory<LootUIItem.LootInfo, LootUIItem>().ToSingle<LootUIItem.Factory>();

        // Soundtrack Manager
        Container.Bind<SoundtrackManager>().ToSingleMethod(cont =>
        {
            // The soundtrack manager gets a new empty object instead of a prefab;
            // InitializeChildren is called after AddComponent, once the component exists.
            var go = new GameObject("SoundtrackManager");
            GameObject.DontDestroyOnLoad(go);
            var soundtrackManager = go.AddComponent<SoundtrackManager>();
            go.InitializeChildren();
            return soundtrackManager;
        });

        // Audio Mute Handler
        Container.Bind<AudioMuteHandler>().ToSingleMethod(cont =>
        {
            AudioMuteHandler muteHandler = GameObject.Instantiate(Resources.Load<AudioMuteHandler>("ProgrammerPrefabs/AudioPrefabs/MuteHandler"));
            muteHandler.gameObject.InitializeChildren();
            // Passing the component keeps its whole GameObject across scene loads.
            GameObject.DontDestroyOnLoad(muteHandler);
            return muteHandler;
        });

        // Soundtrack Song
        Container.BindSwitchBladeObjectFactory<SoundtrackClipInfo, Transform, SoundtrackSongHandle>().ToSingle<SoundtrackSongHandle.Factory>();
        // Both bindings use SlugThreeSoundtrack.Factory, so a clip selector can be built from a
        // string or from a SlugThreeSoundtrack.
        Container.BindSwitchBladeObjectFactory<string, Transform, ISoundtrackAudioClipSelector>().ToSingle<SlugThreeSoundtrack.Factory>();
        Container.BindSwitchBladeObjectFactory<SlugThreeSoundtrack, Transform, ISoundtrackAudioClipSelector>().ToSingle<SlugThreeSoundtrack.Factory>();

        // Dev Tools
        if (!Container.Resolve<IReleaseBuildService>().IsReleaseBuild && !Application.isEditor)
        {
            Container.Bind<DebugLoggingService>().ToSingleMethod(cont => {
                var prefab = Resources.Load<DebugLoggingService>("ProgrammerPrefabs/DebugLogCanvas");
                var instance = GameObject.Instantiate(prefab);
                instance.gameObject.InitializeChildren();
                GameObject.DontDestroyOnLoad(instance.gameObject);
                return instance;
            });
        }

		// Dev Tools for AirWalk.
		if (!Container.Resolve<IReleaseBuildService>().IsReleaseBuild)
		{
            // Unlike the log canvas above, this is bound in every non-release build, the editor
            // included.
            Container.Bind<SlugThreeDebugService>().ToSingle();
        }
	}
}
