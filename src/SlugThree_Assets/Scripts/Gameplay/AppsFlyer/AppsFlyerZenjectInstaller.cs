using Zenject;

namespace DALRARA.SwitchBlade.AppsFlyerService
{
    public class AppsFlyerZenjectInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<AppsFlyerService>().ToSingle();
        }
    }
}
