using DALRARA.SwitchBlade.Util.Promise;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IUpsightMarketService
	{
		bool HasAvailablePlacementContent(string placement);

		IPromise LoadSimplePlacement(string placement);

		IPromise ShowPrefetchedPlacement(string placement);

		void PrefetchPlacementContent(string placement);
	}
}
