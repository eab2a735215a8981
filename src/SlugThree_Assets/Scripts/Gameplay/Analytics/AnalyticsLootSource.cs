public enum AnalyticsLootSource
{
	store_purchase,
	loot_reward
}
