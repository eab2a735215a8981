/*
 * Shows an ad only when SlugThreeAdGuard allows it. On Allowed, it restarts the guard's timer and
 * asks AdMob to load the placement. On any rejection, it returns a promise that is already
 * rejected with the guard's details as the exception message. Analytics handlers are attached to
 * the returned promise in both cases. A resolved promise is reported as an opted-in interstitial,
 * and a UserClosedAdException failure as opted-out. Other failures are only logged.
 */
using System;
using DG.Tweening;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Ads;
using UnityEngine;

public class SlugThreeAdService
{
	private DateTime? LastAdTime;
	private IAdMobService Admob;
	private SlugThreeAnalyticsService AnalyticsService;
	private SlugThreeAdGuard AdGuard;

	public SlugThreeAdService(IAdMobService admobService, SlugThreeAnalyticsService analyticsService, SlugThreeAdGuard adGuard)
	{
		Admob = admobService;
		AnalyticsService = analyticsService;
		AdGuard = adGuard;
	}

	public DALRARA.SwitchBlade.Util.Promise.IPromise TryShowAd(string placementId)
	{
		DALRARA.SwitchBlade.Util.Promise.IPromise promise = null;

		// ask the ad guard whether an ad may be shown
		string adDetails;
		var rejectReason = AdGuard.GetShowAdDetails(placementId, out adDetails);
		switch (rejectReason)
		{
			// The timer restarts when loading begins, not when the ad succeeds, so a failed load
			// still starts the cool-down.
			case AdRejectReason.Allowed:
				// reset timer
				AdGuard.ResetAdTimer();

				// load the ad
				promise = Admob.LoadAd(placementId);
				break;
			case AdRejectReason.StoryNotCompleted:
			case AdRejectReason.AdTimerNotExpired:
				promise = new DALRARA.SwitchBlade.Util.Promise.Deferred().Reject(new Exception(adDetails));
				break;
		}

		promise.Done(() =>
		{
			Debug.Log("Ad request resolved");
			AnalyticsService.ReportInterstitialAd(placementId, didOptIn: true);
		}).Fail(e =>
		{
			Debug.LogFormat("Ad request rejected: {0}", (object)e.Message);
			switch (e)
			{
				// Only a user-closed failure produces an analytics event; guard rejections and
				// load errors fall through silently.
				case UserClosedAdException _:
					AnalyticsService.ReportInterstitialAd(placementId, didOptIn: false);
					break;
			}
		});

		return promise;
	}
}
