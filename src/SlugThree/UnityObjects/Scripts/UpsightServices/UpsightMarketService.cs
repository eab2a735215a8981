using DALRARA.SwitchBlade.Util.Promise;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
    // Fetches and shows Upsight placement content, starting Upsight first; hands the rewards Upsight unlocks to the rewards processor.
    public class UpsightMarketService : IUpsightMarketService
    {
        private UpsightService Upsight;

        public UpsightMarketService(UpsightService upsight, IUpsightRewardsProcessor rewards)
        {
            Upsight = upsight;
            global::Upsight.onRewardUnlocked += rewards.ProcessReward;
        }

        public bool HasAvailablePlacementContent(string placement)
        {
            Upsight.Initialize();
            return global::Upsight.hasContentForScope(placement);
        }

        public void PrefetchPlacementContent(string placement)
        {
            Upsight.Initialize();
            global::Upsight.prefetchScope(placement);
        }

        public IPromise ShowPrefetchedPlacement(string placement)
        {
            Upsight.Initialize();
            var deferred = new Deferred();
            if (global::Upsight.showScope(placement))
            {
                return deferred.Resolve();
            }
            return deferred.Reject(new NoUpsightPlacementException());
        }

        public IPromise LoadSimplePlacement(string placement)
        {
            PrefetchPlacementContent(placement);
            return ShowPrefetchedPlacement(placement);
        }
    }
}
