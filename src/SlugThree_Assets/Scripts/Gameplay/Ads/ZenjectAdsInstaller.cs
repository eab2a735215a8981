using Zenject;

namespace DALRARA.SwitchBlade.Ads
{
	public class ZenjectAdsInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<IAdMobService>().ToSingle<AdMobService>();
		}
	}
}
