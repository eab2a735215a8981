using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SavingTests
    {
        const string Locale = "Data.txt?tag=CurrentPlayerLocale";

        // On a device whose local data folder is not made yet, each start run from another folder.
        [Fact]
        public void TheInventoryAndSettingsAreSavedAndLoadedBackOnTheNextStart()
        {
            var device = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var (folder, dataHome) = (Environment.CurrentDirectory, Environment.GetEnvironmentVariable("XDG_DATA_HOME"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(device, "data"));
            try
            {
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(device, "first")).FullName;
                TestHost.Boot(onDevice: true);
                var inventory = TestHost.Resolve<PlayerInventory>();
                var slug = inventory.AddRandomSlugToInventory(4, Rarity.Uncommon);
                inventory.IdentifySlug(slug);
                inventory.RemoveEquipSlug(inventory.OwnedSlugInstances[0]);
                inventory.AddEquipSlug(slug);
                inventory.ModifyCoinBalance(300);
                TestHost.Resolve<AudioMuteHandler>().ToggleMuteSFX();

                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(device, "next")).FullName;
                TestHost.Restart(onDevice: true);
                var loaded = TestHost.Resolve<PlayerInventory>();

                Assert.NotSame(inventory, loaded);
                Assert.Equal(300, loaded.CoinBalance);
                Assert.Equal(new[] { "Infurnus", "Frostcrawler", slug.Slug.name }, loaded.OwnedSlugInstances.Select(s => s.Slug.name));
                var copy = loaded.OwnedSlugInstances[2];
                Assert.Equal(slug.Powers.Select(p => p.name), copy.Powers.Select(p => p.name));
                Assert.Contains(copy.Powers[0], TestHost.Resolve<SlugInfoDatabase>().PowersForSlug(copy.Slug));
                Assert.Equal(new object[] { "Skilled", Rarity.Uncommon, true, 1000 }, new object[] { copy.TierName, copy.Rarity, copy.Identified, copy.Value });
                Assert.Equal(new[] { loaded.OwnedSlugInstances[1], copy }, loaded.EquippedSlugInstances);
                Assert.True(TestHost.Resolve<AudioMuteHandler>().PlayerMutedSFX);
                Assert.Empty(EngineLoop.Exceptions);
            }
            finally
            {
                TestHost.Start();
                Environment.CurrentDirectory = folder;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                Directory.Delete(device, true);
            }
        }

        [Fact]
        public void ASavedSlugWithoutAnIdIsDroppedAndTheEquippedOnesStayTheSame()
        {
            const string owned = PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs;
            TestHost.Boot();
            TestHost.Resolve<PlayerInventory>();
            var saved = ES2.LoadList<SlugInstanceSaveData>(owned);
            saved.Insert(0, new SlugInstanceSaveData { SlugId = "", PowerIds = new List<string>() });
            ES2.Save(saved, owned);
            ES2.Save(new List<int> { 1, 2 }, PersistentDataManager.FileName + PersistentDataManager.SaveTagEquippedSlugs);
            TestHost.Restart();
            var inventory = TestHost.Resolve<PlayerInventory>();
            Assert.Equal(new[] { "Infurnus", "Frostcrawler" }, inventory.OwnedSlugInstances.Select(s => s.Slug.name));
            Assert.Equal(inventory.OwnedSlugInstances, inventory.EquippedSlugInstances);
        }

        [Fact]
        public void ThePlayersPlaceStartsAtTheWorldDefaultsAndIsSavedWhenItChanges()
        {
            TestHost.Boot();
            var info = TestHost.Resolve<PlayerInformationService>();
            var start = new PlayerLocale("WorldGraph", "MainStory", "StartWaypoint", "StartWaypoint");
            Assert.Equal(start, info.Locale);
            info.UpdateLocale(start);
            Assert.False(ES2.Exists(Locale));

            var moved = new PlayerLocale("WorldGraph", "MainStory", "StartWaypoint", "Bridge");
            info.UpdateLocale(moved);
            TestHost.Restart();
            Assert.Equal(moved, TestHost.Resolve<PlayerInformationService>().Locale);

            ES2.Save(new Dictionary<string, string> { { "StoryId", "Other" }, { "SceneId", "Other" } }, Locale);
            TestHost.Restart();
            Assert.Equal(start, TestHost.Resolve<PlayerInformationService>().Locale);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PersistentPartsAreSavedTogetherThroughTheManager()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var info = TestHost.Resolve<PlayerInformationService>();
            PersistentDataManager.Instance.Reset();

            inventory.ModifyCoinBalance(7);   // the inventory saves the passive parts with it
            Assert.True(ES2.Exists(Locale));

            PersistentDataManager.Instance.Reset();
            Assert.False(ES2.Exists(PersistentDataManager.FileName));
            PersistentDataManager.Instance.SaveAll();
            Assert.True(ES2.Exists(Locale));
            Assert.Equal(7, ES2.Load<int>(PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins));

            PersistentDataManager.Instance.Reset();
            PersistentDataManager.Instance.SaveAll(new List<IPersistent> { inventory });
            Assert.True(ES2.Exists(Locale));
            Assert.False(ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins));
        }

        [Fact]
        public void ResettingTheProfileStartsTheNextGameAfresh()
        {
            TestHost.Boot();
            TestHost.Resolve<PlayerInventory>().ModifyCoinBalance(40);
            TestHost.Resolve<PlayerInformationService>().UpdateLocale(new PlayerLocale("WorldGraph", "MainStory", "StartWaypoint", "Bridge"));
            TestHost.Resolve<WGStoryManager>().RecreateStory("MainStory");

            new GameObject("ResetButton").AddComponent<BeginResetProfileProcedure>().ResetProfile();
            TestHost.Restart();

            Assert.Equal(0, TestHost.Resolve<PlayerInventory>().CoinBalance);
            Assert.Equal(2, TestHost.Resolve<PlayerInventory>().OwnedSlugInstances.Count);
            Assert.Equal("StartWaypoint", TestHost.Resolve<PlayerInformationService>().Locale.CurrentWaypointId);
            Assert.Equal(WGStoryState.NotStarted, TestHost.Resolve<WGStoryManager>().ObservableStory.GetStoryState("MainStory"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
