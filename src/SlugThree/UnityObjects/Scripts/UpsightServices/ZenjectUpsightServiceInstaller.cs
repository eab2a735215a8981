using Zenject;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
    public class ZenjectUpsightServiceInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<UpsightService>().ToSingle();
            Container.Bind<IUpsightMarketService>().ToSingle<UpsightMarketService>();
            Container.Bind<IUpsightAnalyticsService>().ToSingle<OfflineAnalyticsService>();
        }
    }
}
