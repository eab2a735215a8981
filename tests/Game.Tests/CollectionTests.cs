using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CollectionTests
    {
        internal static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        internal static T UI<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        // The Camp scene as loading it would: its root, the navigation bar and the collection screen.
        internal static SelectionToggleManager Camp(PlayerInventory inventory, int extraIdentified, int unidentified)
        {
            var slug = Resources.Load<Slug>("Data/Slugs/Slug/Infurnus");
            for (int i = 0; i < extraIdentified + unidentified; i++)
                inventory.AddSlugToInventory(new SlugObject(slug, inventory.OwnedSlugInstances[0].Powers, "Novice", 1000, i < extraIdentified, (Rarity)(i % 3)));
            SceneManager.LoadScene("Camp");
            return CampScene();
        }

        static SelectionToggleManager CampScene()
        {
            var camp = new GameObject("Camp").AddComponent<Camp>();
            UI<NavigationBar>("NavigationBar", camp.transform);
            var manager = UI<SelectionToggleManager>("Collection", camp.transform);
            Set(manager, "PageNumberText", UI<Text>("Page", manager.transform));
            Set(manager, "SlugEquippedNumberText", UI<Text>("Equipped", manager.transform));
            Set(manager, "PrevButton", UI<Button>("Prev", manager.transform));
            Set(manager, "NextButton", UI<Button>("Next", manager.transform));
            manager.Rows = new[] { new GameObject("Row0"), new GameObject("Row1") };
            foreach (var row in manager.Rows) row.transform.SetParent(manager.transform);
            EngineLoop.RunFrames(2);
            return manager;
        }

        static string Text(SelectionToggleManager m, string field) => ((Text)typeof(SelectionToggleManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m)).text;
        static SlugSelectionElement[] Elements(SelectionToggleManager m) => m.GetComponentsInChildren<SlugSelectionElement>();

        [Fact]
        public void CollectionPagesFiltersAndSorts()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var m = Camp(inventory, 10, 2);
            Assert.Equal(8, Elements(m).Length);
            Assert.Equal("1/2", Text(m, "PageNumberText"));
            Assert.Equal("2/4", Text(m, "SlugEquippedNumberText"));
            Assert.Equal(4, m.Rows[0].transform.childCount);
            Assert.Equal(new[] { "Frostcrawler", "Infurnus" }, Elements(m).Select(e => e.Slug.name).Distinct());
            m.NextPage();
            m.NextPage();
            EngineLoop.RunFrame();
            Assert.Equal("2/2", Text(m, "PageNumberText"));
            Assert.Equal(4, Elements(m).Length);
            m.ChangeViewNumber();
            m.PreviousPage();
            EngineLoop.RunFrame();
            Assert.Equal(10, Elements(m).Length);
            m.ChangeSort();
            EngineLoop.RunFrame();
            Assert.Equal(Rarity.Rare, Elements(m)[0].SlugInstance.Rarity);
            m.ChangeViewNumber(); // 4 a page: on the last of 3 pages, 6 a page leaves 2
            m.NextPage();
            m.NextPage();
            m.ChangeViewNumber();
            EngineLoop.RunFrame();
            Assert.Equal(("2/2", 6), (Text(m, "PageNumberText"), Elements(m).Length));

            m.ShowEquippedOnlyToggle();
            EngineLoop.RunFrame();
            Assert.Equal(2, Elements(m).Length);
            m.UnboxModeToggle();
            EngineLoop.RunFrame();
            Assert.Equal(SelectionToggleManager.Filter.NotIdentified, m.SelectionFilter);
            Assert.True(Elements(m).All(e => !e.SlugInstance.Identified && !e.InfoBadge.activeSelf));
            m.ChangeUnboxMode(false);
            m.ReleaseModeToggle();
            EngineLoop.RunFrame();
            Assert.True(Elements(m).All(e => e.OverlayRelease.activeSelf));
            m.ChangeViewNumber(); // 10 a page: the last page's 2 slugs released, the first page shows
            m.ChangeViewNumber();
            m.NextPage();
            for (int i = 0; i < 2; i++)
            {
                EngineLoop.RunFrame();
                TestHost.Tap(Elements(m)[0].OverlayRelease);
                TestHost.Tap(Object.FindObjectOfType<ConfirmationPopup>().ButtonOk.gameObject);
            }
            EngineLoop.RunFrame();
            Assert.Equal(("1/1", 10), (Text(m, "PageNumberText"), Elements(m).Length));
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        static void Tap(SlugSelectionElement element) => TestHost.Tap(element.GetComponentInChildren<Toggle>().gameObject);

        [Fact]
        public void EquipsUpToLoadoutLimitThenPopupShowsEquipped()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var m = Camp(inventory, 3, 0);
            var free = Elements(m).Where(e => !inventory.IsEquippedSlug(e.SlugInstance)).ToArray();
            var changes = 0;
            free[0].OnEquippedChanged.AddListener(v => changes++);
            Tap(free[0]);
            Tap(free[1]);
            Assert.Equal(1, changes);
            Assert.Equal("4/4", Text(m, "SlugEquippedNumberText"));
            Assert.Equal("SlugSelectIdle", free[0].SlugImage.GetComponentInChildren<SkeletonAnimation>().AnimationName);

            free[2].OnEquippedChanged.AddListener(v => changes++); // refused, it reports no change
            Tap(free[2]);
            Assert.Equal(1, changes);
            Assert.False(inventory.IsEquippedSlug(free[2].SlugInstance));
            Assert.False(free[2].GetComponentInChildren<Toggle>().isOn);
            var popup = Object.FindObjectOfType<ConfirmationPopup>();
            Assert.False(popup.ButtonCancel.gameObject.activeSelf);
            TestHost.Tap(popup.ButtonOk.gameObject);
            EngineLoop.RunFrame();
            Assert.Equal(SelectionToggleManager.Filter.EquippedOnly, m.CurrentFilter);
            Assert.Equal(4, Elements(m).Length);
            Assert.Null(Object.FindObjectOfType<ConfirmationPopup>());

            Tap(Elements(m)[0]);
            Assert.Equal("3/4", Text(m, "SlugEquippedNumberText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The slug a won fight dropped shows as new at the camp; on the Unbox screen a tap identifies it and shows its name and powers,
        // and the next start holds it identified; its release asks for a confirmation, which may be cancelled.
        [Fact]
        public void IdentifyRevealsAndReleaseNeedsConfirmation()
        {
            FightTests.Ambush(6f, 10f);
            FightTests.ShootUntilDefeated(FightTests.Bandit);
            var slug = FightTests.Victory().slug;
            FightTests.BackToTheMap();
            TestHost.Tap(ScreenTests.Tapped(Object.FindObjectOfType<NavigationBar>(), "Campfire"));
            ScreenTests.RunUntilLoaded("Camp");
            var inventory = TestHost.Resolve<PlayerInventory>();
            var m = CampScene();
            var anyNew = Shown<ActiveIfNewSlugs>(m, "ShowGameObject");
            var unbox = UI<BeginSlugUnboxingProcedure>("Unbox", m.transform); // the screen's unbox button
            unbox.gameObject.AddComponent<Button>().onClick.AddListener(unbox.ShowBoxedSlugs);
            EngineLoop.RunFrame();
            Assert.True(anyNew.activeSelf);
            TestHost.Tap(unbox.gameObject);
            EngineLoop.RunFrame();
            var box = Elements(m).Single();
            Assert.Same(slug, box.SlugInstance);
            Assert.True(box.OverlayUnidentified.activeSelf);
            TestHost.Tap(box.OverlayUnidentified);
            Assert.True(box.SlugInstance.Identified);
            Assert.Equal("BoxUnlock", box.SlugImage.GetComponentInChildren<SkeletonAnimation>().AnimationName);
            EngineLoop.RunFrames(70);
            Assert.True(box.NewBadge.activeSelf && box.InfoBadge.activeSelf && !box.OverlayUnidentified.activeSelf);
            Assert.EndsWith("\n" + slug.Slug.name.ToUpper(), box.TextName.text);
            Assert.Equal(slug.Powers.Count, box.SkillSlots.Count(s => s.gameObject.activeSelf));
            Assert.Equal(0, inventory.NumberOfUnidentifiedSlugs());
            TestHost.Tap(unbox.gameObject);
            Assert.False(unbox.GetComponent<Button>().interactable);
            EngineLoop.RunFrame();
            var shown = Elements(m).Single(e => e.SlugInstance == box.SlugInstance);
            Assert.True(shown.NewBadge.activeSelf);

            TestHost.Restart();
            var kept = TestHost.Resolve<PlayerInventory>().OwnedSlugInstances.Last();
            Assert.True(kept.Identified);
            Assert.Equal((slug.Slug.name, slug.TierName), (kept.Slug.name, kept.TierName));
            Assert.Equal(slug.Powers.Select(p => p.name), kept.Powers.Select(p => p.name));
            inventory = TestHost.Resolve<PlayerInventory>();
            m = Camp(inventory, 0, 0);
            var releaseMode = UI<BeginReleaseMode>("ReleaseMode", m.transform); // the screen's release-mode button
            releaseMode.gameObject.AddComponent<Button>().onClick.AddListener(releaseMode.EnterReleaseSlugsMode);
            EngineLoop.RunFrame();
            shown = Elements(m).Single(e => e.SlugInstance == kept);
            int owned = inventory.OwnedSlugInstances.Count;
            TestHost.Tap(releaseMode.gameObject);
            TestHost.Tap(shown.OverlayRelease);
            Assert.Equal(owned, inventory.OwnedSlugInstances.Count);
            TestHost.Tap(Object.FindObjectOfType<ConfirmationPopup>().ButtonCancel.gameObject);
            EngineLoop.RunFrame();
            Assert.Null(Object.FindObjectOfType<ConfirmationPopup>());
            Assert.Equal(owned, inventory.OwnedSlugInstances.Count);
            TestHost.Tap(shown.OverlayRelease);
            TestHost.Tap(Object.FindObjectOfType<ConfirmationPopup>().ButtonOk.gameObject);
            EngineLoop.RunFrame();
            Assert.DoesNotContain(kept, inventory.OwnedSlugInstances);
            Assert.Equal(owned - 1, Elements(m).Length);
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        static GameObject Shown<T>(SelectionToggleManager m, string field) where T : Component
        {
            var target = new GameObject(typeof(T).Name + "Target");
            Set(UI<T>(typeof(T).Name, m.transform), field, target);
            return target;
        }

        static Button Enabled<T>(SelectionToggleManager m) where T : Component
        {
            var button = UI<Button>(typeof(T).Name + "Button", m.transform);
            Set(UI<T>(typeof(T).Name, m.transform), "Button", button);
            return button;
        }

        [Fact]
        public void FilterIndicatorsButtonsAndEquipListenersFollowTheCollection()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var m = Camp(inventory, 0, 1);
            var all = Shown<ActiveIfFilteringAllIdentified>(m, "ActiveGameObject");
            var equipped = Shown<ActiveIfFilteringEquipped>(m, "ActiveGameObject");
            var boxes = Shown<ActiveIfFilteringNewSlugs>(m, "ActiveGameObject");
            var anyNew = Shown<ActiveIfNewSlugs>(m, "ShowGameObject");
            var canNew = Enabled<EnabledWhenCanFilterNewSlugs>(m);
            var canEquipped = Enabled<EnabledWhenCanFilterEquipped>(m);
            var canAll = Enabled<EnabledWhenCanFilterAllIdentifiedAndEquipped>(m);
            var element = Elements(m)[0];
            var listener = UI<ListenForSlugSelectionElementChangedActiveness>("Listener", element.transform);
            listener.OnDisabled = false;
            var reaction = new GameObject("Reaction");
            reaction.SetActive(false);
            listener.gameObject.AddComponent<EnableComponentOnAction>().Object = reaction;
            EngineLoop.RunFrames(2);
            Assert.True(all.activeSelf && anyNew.activeSelf && !equipped.activeSelf && !boxes.activeSelf);
            Assert.True(canNew.interactable && canEquipped.interactable && !canAll.interactable);

            Tap(element);
            Assert.False(reaction.activeSelf);
            Tap(element);
            Assert.True(reaction.activeSelf);

            m.ShowEquippedOnlyToggle();
            EngineLoop.RunFrame();
            Assert.True(equipped.activeSelf && !all.activeSelf);
            Assert.True(canAll.interactable && !canEquipped.interactable);
            m.UnboxModeToggle();
            EngineLoop.RunFrame();
            Assert.True(boxes.activeSelf && !canNew.interactable);
            UI<BeginReleaseMode>("Release", m.transform).EnterReleaseSlugsMode();
            Assert.All(Elements(m), e => Assert.True(e.OverlayRelease.activeSelf));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ElementFactoryFillsTheLoadedItem()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var factory = new SlugSelectionElement.Factory(TestHost.Resolve<SimplePrefabFactory>(), null);
            var slug = inventory.OwnedSlugInstances[0];
            var element = factory.Create(slug);
            Assert.Same(slug, element.SlugInstance);
            Assert.Equal(slug.Powers.Count, element.SkillSlots.Count(s => s.gameObject.activeSelf));
            Assert.True(element.InfoBadge.activeSelf);
        }
    }
}
