using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class InventoryTests
    {
        static PlayerInventory BootInventory()
        {
            TestHost.Boot();
            return TestHost.Resolve<PlayerInventory>();
        }

        static int RatingOf(SlugObject slug)
        {
            return Resources.Load<SlugDropTable>("Data/Economy/SlugTierDrops").SlugTiers.Single(t => t.TierDescription == slug.TierName).PowerRating;
        }

        [Fact]
        public void CatalogueConstantsAndSceneDataLoadFromResources()
        {
            TestHost.Boot();
            var database = TestHost.Resolve<SlugInfoDatabase>();
            var slugs = Resources.Load<SlugSet>("Data/Slugs/SlugSet/StartingSlugs").Slugs;

            Assert.Equal("Infurnus", database.DefaultFallback.name);
            Assert.Equal(new[] { "Fireball", "Flame Wall", "Inferno", "Replenish", "Zigzag" }, database.PowersForSlug(slugs[0]).Select(p => p.Name).OrderBy(n => n));
            Assert.All(database.PowersForSlug(slugs[1]), p => Assert.Same(slugs[1], p.Slug));
            Assert.Equal("WorldGraph", TestHost.Resolve<WorldGraphSceneDatabase>().SceneInfoForSceneId("WorldGraph").RuntimePath);
            Assert.Equal("WorldGraph", TestHost.Resolve<WorldGraphSceneDatabase>().SceneIdForRuntimePath("WorldGraph"));
            Assert.Null(TestHost.Resolve<WorldGraphSceneDatabase>().SceneInfoForSceneId("Nowhere"));
            Assert.True(TestHost.Resolve<WorldGraphStoryDatabase>().InfoForStoryId("MainStory", out StoryInfo story));
            Assert.Equal(AnalyticsStoryType.main_story, story.AnalyticsStoryType);
            Assert.False(TestHost.Resolve<WorldGraphStoryDatabase>().InfoForStoryId("NoStory", out _));
            Assert.Equal("MainStory", TestHost.Resolve<WorldConstants>().DefaultStory.ID);
            Assert.Equal(TestHost.Resolve<WorldConstants>().DefaultStory, TestHost.Resolve<GameConstants>().DisableAdsBeforeCompletion.Single());
            Assert.NotNull(TestHost.Resolve<InterfaceConstants>().ButtonTapSFX);
            var combat = Resources.Load<CombatConstants>("Constants/CombatConstants");
            Assert.Equal(new[] { 1, 3, 5, 5 }, new[] { 1, 3, 5, 9 }.Select(combat.FriendlyManaConfig.ManaForRound));

            var campfire = TestHost.Resolve<PendingCampfire>();
            campfire.SetPendingSceneData(new PendingCampfireInfo(true));
            Assert.True(campfire.TryPeekPendingSceneData(out var info) && info.ShowLogoOnStartup);
            Assert.True(campfire.TryConsumePendingSceneData(out _));
            Assert.False(campfire.TryConsumePendingSceneData(out _));
            var world = TestHost.Resolve<PendingWorldGraph>();
            world.SetPendingLocale(new PlayerLocale("WorldGraph", "MainStory", "A", "B"));
            Assert.True(world.ConsumePendingLocale(out var locale) && locale.CurrentWaypointId == "B");
            Assert.False(world.PeekPendingLocale(out _));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheInventoryStartsFromTheStartingSlugsAndManagesSlugsAndCoins()
        {
            var inventory = BootInventory();

            Assert.Equal(new[] { "Infurnus", "Frostcrawler" }, inventory.OwnedSlugInstances.Select(s => s.Slug.name));
            Assert.Equal(inventory.OwnedSlugInstances, inventory.EquippedSlugInstances);
            Assert.Equal(6, inventory.GetSlugPowers().SlugPowers.Count);
            Assert.Equal(0, inventory.CoinBalance);

            var slug = inventory.AddRandomSlugToInventory(3, Rarity.Uncommon);
            Assert.Contains(slug, inventory.OwnedSlugInstances);
            Assert.Equal("Adept", slug.TierName);
            Assert.InRange(slug.Powers.Sum(p => p.BaseManaCost), 1, 3);
            Assert.All(slug.Powers, p => Assert.Same(slug.Slug, p.Slug));
            Assert.Equal(1, inventory.NumberOfUnidentifiedSlugs());
            inventory.IdentifySlug(slug);
            Assert.Equal(0, inventory.NumberOfUnidentifiedSlugs());

            Assert.True(inventory.AddEquipSlug(slug));
            Assert.True(inventory.AddEquipSlug(inventory.AddRandomSlugToInventory(1, Rarity.Common)));
            Assert.False(inventory.CanEquipSlugInstance());
            Assert.False(inventory.AddEquipSlug(inventory.OwnedSlugInstances[0]));
            Assert.Equal(6 + slug.Powers.Count + 1, inventory.GetSlugPowers().SlugPowers.Count);
            inventory.RemoveEquipSlug(slug);
            Assert.False(inventory.IsEquippedSlug(slug));
            inventory.RemoveSlugFromInventory(slug);
            Assert.DoesNotContain(slug, inventory.OwnedSlugInstances);

            inventory.ModifyCoinBalance(250);
            inventory.ModifyCoinBalance(-100);
            Assert.Equal(150, inventory.CoinBalance);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void RandomSlugPowerListsFollowTheRatingAndTheSameCap()
        {
            var inventory = BootInventory();
            for (int i = 0; i < 30; i++)
            {
                var slug = inventory.AddRandomSlugToInventory(10, Rarity.Rare);
                Assert.InRange(slug.Powers.Count, 1, PlayerInventory.MAX_POWERS);
                Assert.True(slug.Powers.Sum(p => p.BaseManaCost) <= 10);
                Assert.All(slug.Powers.GroupBy(p => p), g => Assert.True(g.Count() <= PlayerInventory.MAX_INSTANCES_OF_SAME_POWER_IN_ONE_SLUG_INSTANCE));
            }
        }

        [Fact]
        public void ARetryForASlugWithoutPowersKeepsTheRolledRating()
        {
            var inventory = BootInventory();
            // A slug of the set that has no powers yet: AddRandomSlugToInventoryWithMaxPower must roll again with the rating it determined.
            Resources.Load<SlugSet>("Data/Slugs/SlugSet/StartingSlugs").Slugs.Add(ScriptableObject.CreateInstance<Slug>());

            var ratings = Enumerable.Range(0, 60).Select(i => RatingOf(inventory.AddRandomSlugToInventoryWithMaxPower(10, Rarity.Common))).ToList();

            Assert.All(ratings, r => Assert.InRange(r, 1, 10));
            Assert.True(ratings.Count(r => r == 10) < 8, "rating 10 has a drop rate of 1/121, got it " + ratings.Count(r => r == 10) + " times in 60");
        }

        [Fact]
        public void LootBoxesGiveCoinsAndSlugsToTheInventory()
        {
            var inventory = BootInventory();
            var box = ScriptableObject.CreateInstance<LootBox>();
            box.MinValue = box.MaxValue = 500;
            box.specifiedCoinDrop = 50;
            box.lootTable.Add(new LootChance { type = LootType.Slug, chance = 100 });
            box.lootTable.Add(new LootChance { type = LootType.Consumable, chance = 100 });
            box.specifiedSlugs.Add(Resources.Load<SlugDefinition>("Data/Slugs/SlugInstance/StartingFrostcrawler"));

            var loot = inventory.ProcessLoot(box);

            Assert.Equal(2, loot.slugLoot.Count);
            int rating = RatingOf(loot.slugLoot[0]);
            Assert.InRange(rating, 1, 2);   // 500 coins buy at most a rating-2 slug (2 * 2 * 100)
            Assert.Equal(Rarity.Common, loot.slugLoot[0].Rarity);
            Assert.Equal("Frostcrawler", loot.slugLoot[1].Slug.name);
            Assert.Equal(500 - rating * rating * 100 + 50, loot.coinLoot);
            Assert.Equal(loot.coinLoot, inventory.CoinBalance);
            Assert.Equal(4, inventory.OwnedSlugInstances.Count);

            box.MinValue = 600;
            Assert.Null(inventory.ProcessLoot(box));
            Assert.Null(inventory.ProcessLoot(null));
            box.MinValue = box.MaxValue = 150;
            box.specifiedSlugs.Clear();
            box.specifiedCoinDrop = 0;
            loot = inventory.ProcessLoot(box);   // too little for any slug
            Assert.Equal(150, loot.coinLoot);
            Assert.Empty(loot.slugLoot);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void RarityFollowsThePowerRatingTable()
        {
            Assert.Equal(new[] { Rarity.Common, Rarity.Common, Rarity.Common, Rarity.Uncommon, Rarity.Uncommon, Rarity.Rare, Rarity.Rare },
                new[] { 0, 1, 3, 4, 5, 6, 10 }.Select(GlobalSettings.GetRarityFromPowerRating));
        }
    }
}
