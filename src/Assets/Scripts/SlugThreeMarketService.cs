/*
 * A thin wrapper over the injected market service that forwards availability checks, loads, shows
 * and prefetches by placement name, attaching log messages to the returned promises. The promises
 * come back unchanged, so callers can add their own handlers, as the placement button does to
 * release its music mute.
 */
using DALRARA.SwitchBlade.UpsightServiceUtils;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class SlugThreeMarketService
{
	public SlugThreeMarketService(IUpsightMarketService svc)
	{
		Service = svc;
	}

	private IUpsightMarketService Service;

	public bool HasAvailablePlacementContent(string placement)
	{
		return Service.HasAvailablePlacementContent(placement);
	}

	public IPromise LoadSimplePlacement(string placement)
	{
		var promise = Service.LoadSimplePlacement(placement);
		promise.Done(() => Debug.Log("Loaded placement '" + placement + "'"));
		// Rejections are only logged here; callers that need to react must add their own Fail
		// handler.
		promise.Fail(e => Debug.Log("Placement rejected: '" + e.Message + "'"));
		return promise;
	}

	public IPromise ShowPrefetchedPlacement(string placement)
	{
		var promise = Service.ShowPrefetchedPlacement(placement);
		promise.Done(() =>
			{
				Debug.Log("Showing prefetched placement '" + placement + "'");
			});
		promise.Fail(e =>
			{
				Debug.Log("Prefetched placement rejected: '" + e.Message + "'");
			});
		return promise;
	}

	public void PrefetchPlacementContent(string placement)
	{
		Service.PrefetchPlacementContent(placement);
	}
}
