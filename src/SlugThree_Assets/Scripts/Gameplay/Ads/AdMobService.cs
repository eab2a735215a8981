using System;
using DALRARA.SwitchBlade.Util.Promise;
using GoogleMobileAds.Api;

namespace DALRARA.SwitchBlade.Ads
{
	// Loads the interstitial of a placement's ad unit and shows it; the promise resolves when the ad is closed after being shown.
	public class AdMobService : IAdMobService
	{
		private IAdmobPlacementMapper Mapper;

		public AdMobService(IAdmobPlacementMapper mapper)
		{
			Mapper = mapper;
		}

		public IPromise LoadAd(string placementId)
		{
			var deferred = new Deferred();
			var adUnitId = Mapper.AdUnitIdForPlacement(placementId);
			if (adUnitId == null)
			{
				return deferred.Reject(new Exception("No ad unit for placement '" + placementId + "'"));
			}

			var ad = new InterstitialAd(adUnitId);
			ad.OnAdLoaded += (sender, args) => ad.Show();
			ad.OnAdFailedToLoad += (sender, args) =>
			{
				deferred.Reject(new Exception(args.Message));
				ad.Destroy();
			};
			ad.OnAdClosed += (sender, args) =>
			{
				deferred.Resolve();
				ad.Destroy();
			};
			ad.LoadAd(new AdRequest.Builder().Build());
			return deferred;
		}
	}
}
