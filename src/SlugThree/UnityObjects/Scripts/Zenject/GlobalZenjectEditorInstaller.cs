/*
 * Registers build configuration, Upsight key source, runtime version and analytics mapper bindings
 * in the Zenject container. The build configuration is always constructed with its release flag
 * set to true.
 */
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.MarketplaceVersioning;
using DALRARA.SwitchBlade.UpsightServiceUtils;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using UnityEngine;
using Zenject;

public class GlobalZenjectEditorInstaller : Installer
{
    public override void InstallBindings()
    {
        bool isReleaseBuild = true;
        SlugThreeBuildConfiguration config = new SlugThreeBuildConfiguration(isReleaseBuild);
        Container.Bind<IReleaseBuildService>().ToInstance(config);
        Container.Bind<IUpsightApiKeySource>().ToSingle<UpsightKeySource>();
        Container.Bind<IRuntimeBuildVersion>().ToSingle<RuntimeBuildVersion>();

        // Every interface GoogleAnalyticsMapper implements is bound to one shared instance.
        Container.BindAllInterfacesToSingle<GoogleAnalyticsMapper>();
    }
}
