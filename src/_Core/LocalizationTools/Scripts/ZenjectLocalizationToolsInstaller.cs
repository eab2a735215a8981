using Zenject;

namespace DALRARA.SwitchBlade.LocalizationTools {
    public class ZenjectLocalizationToolsInstaller : Installer {
        public override void InstallBindings() {
            Container.Bind<ISystemLanguageMapper>().ToSingle<LanguageMapper>();
            Container.Bind<LocalizationService>().ToSingle();
        }
    }
}
