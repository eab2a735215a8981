using DALRARA.SwitchBlade.Util.Promise;

namespace DALRARA.SwitchBlade.Ads
{
	public interface IAdMobService
	{
		IPromise LoadAd(string placementId);
	}
}
