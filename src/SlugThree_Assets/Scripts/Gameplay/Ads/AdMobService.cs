using System;
using DALRARA.SwitchBlade.Util.Promise;
using GoogleMobileAds.Api;

namespace DALRARA.SwitchBlade.Ads
{
	// Loads the interstitial of a placement's ad unit and shows it; the promise resolves when the user closes it after clicking it (opting in), and rejects with UserClosedAdException when closed unclicked.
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
			var clicked = false;
			ad.OnAdLeavingApplication += (sender, args) => clicked = true;
			ad.OnAdClosed += (sender, args) =>
			{
				if (clicked)
				{
					deferred.Resolve();
				}
				else
				{
					deferred.Reject(new UserClosedAdException());
				}
				ad.Destroy();
			};
			ad.LoadAd(new AdRequest.Builder().Build());
			return deferred;
		}
	}
}
