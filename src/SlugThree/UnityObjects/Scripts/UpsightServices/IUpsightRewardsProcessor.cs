namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
    public interface IUpsightRewardsProcessor
    {
        void ProcessReward(string reward, int quantity);
    }
}
