using Object = UnityEngine.Object;
using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreenTests
    {
        static T Child<T>(Component parent) where T : Component => CollectionTests.UI<T>(typeof(T).Name, parent.transform);

        internal static void RunUntilLoaded(string scene)
        {
            for (int i = 0; i < 200 && (SceneManager.GetActiveScene().name != scene || !TestHost.Resolve<AsyncLoadManager>().CanBeginAsyncLoad); i++) EngineLoop.RunFrame(0.05f);
        }

        [Fact]
        public void SlugSelectFromCampThenBackReturnsToCamp()
        {
            TestHost.Boot();
            var manager = TestHost.Resolve<SlugThreeSceneManager>();
            var loading = (LoadingScreen)TestHost.Resolve<ILoadingScreen>();
            SceneManager.LoadScene("Camp");
            var camp = new GameObject("Camp").AddComponent<Camp>();
            var select = Child<BeginSlugSelectProcedure>(camp);
            EngineLoop.RunFrame();

            select.LoadSlugSelect();
            Assert.True(manager.CanGoBack);
            EngineLoop.RunFrames(5, 0.05f);
            Assert.Equal("Camp", SceneManager.GetActiveScene().name);
            Assert.True(loading.screen.gameObject.activeSelf && loading.screen.alpha > 0f);
            RunUntilLoaded("SlugSelection");
            Assert.Equal(new[] { "SlugSelection" }, manager.SceneHistory);
            Assert.False(camp);

            var selection = new GameObject("SlugSelection").AddComponent<SlugSelection>();
            var back = Child<BeginBackwardsProcedure>(selection);
            EngineLoop.RunFrames(20, 0.05f);
            Assert.False(loading.screen.gameObject.activeSelf);
            back.LoadLastScene();
            RunUntilLoaded("Camp");
            Assert.False(manager.CanGoBack);
            Assert.Equal(2, manager.TotalTransitionsDuringSession);
            Assert.Empty(EngineLoop.Exceptions);
        }
    

        // The Store scene as loading it would: the selection root (its container gives the info popup) and the store page.
        static SlugStore Store(int count)
        {
            SceneManager.LoadScene("Store");
            return Store(Enumerable.Range(0, count).Select(i =>
            {
                var info = ScriptableObject.CreateInstance<SlugStoreInfo>();
                info.Slug = Resources.Load<Slug>(i % 2 == 0 ? "Data/Slugs/Slug/Infurnus" : "Data/Slugs/Slug/Frostcrawler");
                info.Price = i == 0 ? 100 : 1000;
                info.Rarity = (Rarity)(i % 3);
                return info;
            }).ToArray());
        }

        static SlugStore Store(SlugStoreInfo[] catalogue)
        {
            var root = new GameObject("SlugSelection").AddComponent<SlugSelection>();
            var store = Child<SlugStore>(root);
            CollectionTests.Set(store, "PageNumberText", Child<Text>(store));
            CollectionTests.Set(store, "PrevButton", CollectionTests.UI<Button>("Prev", store.transform));
            CollectionTests.Set(store, "NextButton", CollectionTests.UI<Button>("Next", store.transform));
            store.ItemRows = new[] { new GameObject("Row0"), new GameObject("Row1") };
            foreach (var row in store.ItemRows) row.transform.SetParent(store.transform);
            store.SlugInfos = catalogue;
            EngineLoop.RunFrames(2);
            return store;
        }

        [Fact]
        public void StorePagesEightSlugsAtATime()
        {
            TestHost.Boot();
            var store = Store(10);
            var items = store.GetComponentsInChildren<SlugStoreItem>();
            Assert.Equal(8, items.Length);
            Assert.Equal("100", items[0].TextPrice.text);
            Assert.Equal("COMMON\nINFURNUS", items[0].TextName.text);
            store.NextPage();
            EngineLoop.RunFrame();
            Assert.Equal(2, store.GetComponentsInChildren<SlugStoreItem>().Length);
            store.PreviousPage();
            EngineLoop.RunFrames(2);
            Assert.Equal(8, store.GetComponentsInChildren<SlugStoreItem>().Length);
            Assert.Empty(EngineLoop.Exceptions);
        }

        internal static GameObject Tapped(Component within, string name) => within.GetComponentsInChildren<Button>().First(b => b.name == name).gameObject;

        // The chest's coins buy the catalogue's Infurnus; Frostcrawler costs more, so the store offers coins, which billing does not sell.
        [Fact]
        public void TheChestsCoinsBuyASlugFromTheCatalogueAndTooFewCoinsAskToBuyCoins()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            SceneManager.LoadScene("WorldGraph");
            WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
            TestHost.Tap(Tapped(Object.FindObjectOfType<GraphLootNode>(), "Button"));
            TestHost.Tap(Object.FindObjectOfType<PopulateLootReport>().gameObject);
            TestHost.Tap(Tapped(Object.FindObjectOfType<NavigationBar>(), "Store"));
            RunUntilLoaded("Store");
            var items = Store(Resources.LoadAll<SlugStoreInfo>("Data/SlugStore")).GetComponentsInChildren<SlugStoreItem>();
            Assert.Equal(new[] { "UNCOMMON\nFROSTCRAWLER", "COMMON\nINFURNUS" }, items.Select(i => i.TextName.text));
            Assert.Equal(100, inventory.CoinBalance);

            int owned = inventory.OwnedSlugInstances.Count;
            TestHost.Tap(Tapped(items[1], "Buy"));
            Assert.Equal(0, inventory.CoinBalance);
            Assert.Equal(owned + 1, inventory.OwnedSlugInstances.Count);
            Assert.Equal("Infurnus", inventory.OwnedSlugInstances.Last().Slug.name);
            TestHost.Tap(Object.FindObjectOfType<SlugInfoDisplay>().gameObject);

            TestHost.Tap(Tapped(items[0], "Buy"));
            var popup = Object.FindObjectOfType<ConfirmationPopup>();
            Assert.Equal("Not enough coins.", popup.TextMessage.text);
            var iap = TestHost.Resolve<IAPStore>();
            Assert.False(iap.gameObject.activeSelf);
            TestHost.Tap(popup.ButtonOk.gameObject);
            Assert.True(iap.gameObject.activeSelf);
            EngineLoop.RunFrames(10);
            Assert.Equal(0, inventory.CoinBalance);
            Assert.Equal(owned + 1, inventory.OwnedSlugInstances.Count);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A scene's back button, as the camp, the collection and the store hold one.
        static GameObject BackButton()
        {
            var back = new GameObject("Back").AddComponent<BeginBackwardsProcedure>();
            back.gameObject.AddComponent<Button>().onClick.AddListener(back.LoadLastScene);
            return back.gameObject;
        }

        [Fact]
        public void PlayOpensTheMapWhoseNavigationBarReachesTheCampTheCollectionAndTheStoreAndBack()
        {
            TestHost.Boot();
            var play = new GameObject("Play").AddComponent<BeginCavernProcedure>(); // the boot scene's Play button
            play.gameObject.AddComponent<Button>().onClick.AddListener(play.LoadCavern);
            TestHost.Tap(play.gameObject);
            foreach (var (button, scene) in new[] { ("Campfire", "Camp"), ("Arsenal", "SlugSelection"), ("Store", "Store") })
            {
                RunUntilLoaded("WorldGraph");
                WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
                TestHost.Tap(Tapped(Object.FindObjectOfType<NavigationBar>(), button));
                Assert.NotNull(TestHost.Resolve<PendingWorldGraph>().PeekPendingSnapshot());
                RunUntilLoaded(scene);
                if (scene == "Camp") new GameObject("Camp").AddComponent<Camp>();
                else new GameObject("SlugSelection").AddComponent<SlugSelection>();
                EngineLoop.RunFrame();
                TestHost.Tap(BackButton());
            }
            RunUntilLoaded("WorldGraph");
            var manager = TestHost.Resolve<SlugThreeSceneManager>();
            Assert.Equal(new[] { "WorldGraph", "Camp", "WorldGraph", "SlugSelection", "WorldGraph", "Store", "WorldGraph" }, manager.SceneHistory);
            Assert.False(manager.CanGoBack);
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void InfoPopupsShowPowersAndHiddenOffersBuy()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var collection = CollectionTests.Camp(inventory, 0, 0);
            var element = collection.GetComponentsInChildren<SlugSelectionElement>()[0];
            TestHost.Tap(element.InfoBadge);
            var display = Object.FindObjectOfType<SlugInfoDisplay>();
            var labels = display.GetComponentsInChildren<SlugPowerInfoIcon>();
            Assert.Equal(element.SlugInstance.Powers.Count, labels.Length);
            Assert.Equal(element.SlugInstance.Powers[0].BaseManaCost.ToString(), labels[0].ManaCost.text);
            EngineLoop.RunFrame();
            labels[0].DisplayPopup();
            var power = Object.FindObjectOfType<SlugPowerInfoDisplay>();
            Assert.Equal(labels[0].ManaCost.text, power.ManaCostText.text);
            power.Remove();
            TestHost.Tap(display.gameObject);
            EngineLoop.RunFrame();
            Assert.Null(Object.FindObjectOfType<SlugPowerInfoDisplay>());
            Assert.Null(Object.FindObjectOfType<SlugInfoDisplay>());

            inventory.ModifyCoinBalance(1000 - inventory.CoinBalance);
            var store = Store(1);
            var item = store.GetComponentInChildren<SlugStoreItem>();
            item.ShowInfo();
            display = Object.FindObjectOfType<SlugInfoDisplay>();
            var slots = display.GetComponentsInChildren<SlugPowerSlot>(true);
            Assert.All(slots, s => Assert.False(s.GetComponentInChildren<SlugSkillElement>(true).gameObject.activeSelf));
            Assert.Equal("100", display.GetComponentsInChildren<Text>().Single(t => t.name == "Price").text);
            TestHost.Tap(Tapped(display, "Buy"));
            Assert.Equal(900, inventory.CoinBalance);
            var bought = inventory.OwnedSlugInstances.Last();
            Assert.Equal(bought.Powers.Count, slots.Count(s => s.GetComponentInChildren<SlugSkillElement>(true).gameObject.activeSelf));
            slots[0].ShowSkillPopup();
            Assert.NotNull(Object.FindObjectOfType<SlugPowerInfoDisplay>());
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void LootReportShowsCoinsThenSlugsThenTriesAdAndDismisses()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            var loot = new Loot { coinLoot = 50 };
            loot.slugLoot.AddRange(inventory.OwnedSlugInstances);
            var factory = TestHost.Resolve<ISwitchBladeObjectFactory<PopulateLootReport.LootReportInfo, PopulateLootReport>>();
            var report = factory.Create(new PopulateLootReport.LootReportInfo(loot, true));
            EngineLoop.RunFrame();
            Assert.Equal("+ 50", report.CoinText.text);
            Assert.Equal(2, report.SlugRoot.GetComponentsInChildren<LootUIItem>(true).Length);
            var root = new GameObject("Slugs").transform; // a slug's icon sits at its root, wherever that is
            root.position = new Vector3(100, 50, 0);
            var item = TestHost.Resolve<ISwitchBladeObjectFactory<LootUIItem.LootInfo, LootUIItem>>().Create(new LootUIItem.LootInfo(root, report.SlugLootPrefab));
            Assert.Equal(root.position, item.transform.position);
            Assert.True(report.CoinLootDisplayElements[0].activeSelf);
            Assert.False(report.SlugLootDisplayElements[0].activeSelf);
            TestHost.Tap(report.gameObject);
            EngineLoop.RunFrame();
            Assert.False(report.CoinLootDisplayElements[0].activeSelf);
            Assert.True(report.SlugLootDisplayElements[0].activeSelf);
            Assert.True(report.IsDismissed.IsPending());
            TestHost.Tap(report.gameObject);
            EngineLoop.RunFrames(3);
            Assert.False(report.SlugLootDisplayElements[0].activeSelf);
            Assert.True(report.IsDismissed.IsResolved());
            report.Destroy();
            EngineLoop.RunFrame();
            Assert.False(report);

            var empty = factory.Create(new PopulateLootReport.LootReportInfo());
            Assert.True(empty.IsDismissed.IsResolved());
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void CampContainerBindsNavigationBarWhoseLocksHideContent()
        {
            TestHost.Boot();
            Assert.Null(TestHost.Resolve<SlugThreeDebugService>(true));
            TestHost.Resolve<Zenject.DiContainer>().Rebind<DALRARA.SwitchBlade.Util.ReleaseBuildService.IReleaseBuildService>().ToInstance(new SlugThreeBuildConfiguration(false));
            SceneManager.LoadScene("Camp");
            var camp = new GameObject("Camp").AddComponent<Camp>();
            var bar = Child<NavigationBar>(camp);
            bar.CampfireButton = new GameObject("Campfire");
            bar.CampfireButton.transform.SetParent(bar.transform);
            bar.StoreGroup = Child<CanvasGroup>(bar);
            bar.ArsenalGroup = CollectionTests.UI<CanvasGroup>("Arsenal", bar.transform);
            var lockContent = Child<LockNavigationBarContent>(camp);
            lockContent.HideCampfire = lockContent.HideStore = true;
            EngineLoop.RunFrames(2);
            Assert.NotNull(GameObject.Find("CampDebugCanvas(Clone)"));
            Assert.False(bar.CampfireButton.activeSelf);
            Assert.False(bar.StoreGroup.interactable);
            Assert.Equal(0f, bar.StoreGroup.alpha);
            Assert.True(bar.ArsenalGroup.interactable);
            lockContent.gameObject.SetActive(false);
            EngineLoop.RunFrame();
            Assert.True(bar.CampfireButton.activeSelf && bar.StoreGroup.interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DevToolsAreBoundOnlyInNonReleaseBuilds()
        {
            TestHost.Boot();
            Assert.Null(TestHost.Resolve<DebugLoggingService>(true));
            var container = new Zenject.DiContainer();
            container.Bind<DALRARA.SwitchBlade.Util.ReleaseBuildService.IReleaseBuildService>().ToInstance(new SlugThreeBuildConfiguration(false));
            container.Install<GlobalZenjectInstaller>();
            Assert.NotNull(container.Resolve<SlugThreeDebugService>());
            var log = container.Resolve<DebugLoggingService>();
            log.MaxLines = 2;
            Debug.Log("one");
            Debug.LogWarning("two");
            Debug.Log("three");
            Assert.Equal("Warning: two\nthree", log.LogText.text);
        }
    
        [Fact]
        public void TheCampsDebugListLoadsAnEncounterSceneOnceAndForfeitReturnsToCavern()
        {
            TestHost.Boot();
            var manager = TestHost.Resolve<SlugThreeSceneManager>();
            var pending = TestHost.Resolve<PendingCombatEncounter>();
            TestHost.Resolve<Zenject.DiContainer>().Rebind<DALRARA.SwitchBlade.Util.ReleaseBuildService.IReleaseBuildService>().ToInstance(new SlugThreeBuildConfiguration(false));
            SceneManager.LoadScene("Camp");
            new GameObject("Camp").AddComponent<Camp>();
            EngineLoop.RunFrames(2);
            var list = Object.FindObjectsOfType<GenerateCombatEncounter>(); // the debug list: a button for each encounter
            Assert.Equal(new[] { "FirstSkirmish", "StalkerAmbush" }, list.Select(b => b.GetComponentInChildren<Text>().text));
            var fight = list[0];
            TestHost.Tap(fight.gameObject);
            TestHost.Tap(fight.gameObject);
            var info = pending.PeekPendingEncounter();
            Assert.Same(Resources.Load<EnemyTeam>("Data/Teams/Bandits"), info.EnemyTeam);
            string combatScene = info.CombatScene.RuntimePath;
            RunUntilLoaded(combatScene);
            Assert.Equal(1, manager.TotalTransitionsDuringSession);
            Assert.True(manager.CanGoBack);

            var buttons = new GameObject("Buttons");
            buttons.AddComponent<BeginRestartCombatProcedure>().RestartCombat();
            RunUntilLoaded(combatScene);
            Assert.Equal(2, manager.TotalTransitionsDuringSession);

            var forfeit = new GameObject("Forfeit").AddComponent<ForfeitRequest>();
            CollectionTests.Set(forfeit, "BeginCavernProcedure", forfeit.gameObject.AddComponent<BeginCavernProcedure>());
            EngineLoop.RunFrame();
            forfeit.PopupForfeitConfirmation();
            var popup = Object.FindObjectOfType<ConfirmationPopup>();
            Assert.Equal("Player_Responds_Yes", popup.ButtonOk.GetComponentInChildren<Text>().text);
            TestHost.Tap(popup.ButtonOk.gameObject);
            var locale = TestHost.Resolve<PlayerInformationService>().Locale;
            string cavern = TestHost.Resolve<WorldGraphSceneDatabase>().SceneInfoForSceneId(locale.SceneId).RuntimePath;
            RunUntilLoaded(cavern);
            Assert.Equal(new[] { combatScene, combatScene, cavern }, manager.SceneHistory);

            // Done choosing the party: the pending encounter's scene loads once however often the button is pressed.
            var finish = new GameObject("Finish").AddComponent<FinishSelectingSlugsProcedure>();
            finish.LoadCombat();
            finish.LoadCombat();
            RunUntilLoaded(combatScene);
            Assert.Equal(new[] { combatScene, combatScene, cavern, combatScene }, manager.SceneHistory);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LoadManagerRefusesOverlappingLoadsAndSupportsEachMode()
        {
            TestHost.Boot();
            var loads = TestHost.Resolve<AsyncLoadManager>();
            var kept = new GameObject("Kept");
            loads.TryLoadSceneAdditive("Overlay");
            Assert.True(kept);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
            var op = loads.TryLoadSceneAdditiveAsync("Overlay2");
            Assert.False(loads.CanBeginAsyncLoad);
            Assert.Throws<System.Exception>(() => loads.TryLoadSceneAsync("Store"));
            Assert.Throws<System.Exception>(() => loads.TryLoadScene("Store"));
            op.AllowLoadCompletion = false;
            EngineLoop.RunFrames(3);
            Assert.False(op.IsFinished);
            op.AllowLoadCompletion = true;
            EngineLoop.RunFrames(2);
            Assert.True(op.IsFinished && loads.CanBeginAsyncLoad);
            loads.TryLoadScene("Store");
            Assert.Equal("Store", SceneManager.GetActiveScene().name);
            Assert.False(kept);

            var manager = TestHost.Resolve<SlugThreeSceneManager>();
            manager.GoBack();
            Assert.Equal(0, manager.TotalTransitionsDuringSession);
            new GameObject("Reload").AddComponent<Reload>().NextLevel();
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
            var target = new GameObject("Panel");
            var toggle = new GameObject("Toggle").AddComponent<ToggleActiveness>();
            toggle.Object = target;
            toggle.StartEnabled = false;
            EngineLoop.RunFrame();
            Assert.False(target.activeSelf);
            toggle.ToggleActive();
            Assert.True(target.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        // The combat scene as loading it would give: spawn points, then the CombatEncounter root, with the pending encounter set.
        internal static CombatEncounter Fight()
        {
            TestHost.Boot();
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish").GenerateRandomizedCombatEncounter());
            var root = new GameObject("CombatEncounter");
            for (int i = 0; i < 4; i++)
            {
                var point = CollectionTests.UI<PlayerSpawnPoint>("Spawn" + i, root.transform);
                point.IsFriendlySpawnPoint = i < 2;
                point.transform.position = new Vector3(i * 3f, 0f, 0f);
            }
            return root.AddComponent<CombatEncounter>();
        }

        static T Template<T>(GameObject templates, string name) where T : Component => CollectionTests.UI<T>(name, templates.transform);

        [Fact]
        public void SpecialMoveHUDQueuesHandCardsWithDescriptionsAndHandlesClickAndDrag()
        {
            var encounter = Fight();
            EngineLoop.RunFrame();
            var state = SwitchBladeBehaviourExtensions.InjectResolveType<CombatState>(encounter);
            var deck = (MutableSlugPowerDeck)state.FriendlyState.Deck;
            deck.ReturnHandToDeck();
            var hand = deck.CardsInHand;
            foreach (var name in new[] { "Ice Shard", "Fireball" })
            {
                var card = deck.CardsInDeck.First(p => p.Name == name);
                deck.CardsInDeck.Remove(card);
                hand.Insert(0, card);
            }
            var templates = new GameObject("Templates");
            templates.SetActive(false);
            var icon = Template<SpecialMoveHUDIcon>(templates, "Icon");
            CollectionTests.UI<TextDescription>("Label", icon.transform).Text = icon.transform.GetChild(0).gameObject.AddComponent<Text>();
            var cost = CollectionTests.UI<TextDictionaryDescription>("Cost", icon.transform);
            cost.DescriptionKey = "cost";
            cost.Text = cost.gameObject.AddComponent<Text>();
            var sprite = CollectionTests.UI<SpriteDescription>("Portrait", icon.transform);
            sprite.Image = sprite.gameObject.AddComponent<Image>();
            var node = Template<PlayerTurnUINode>(templates, "Node");
            var look = CollectionTests.UI<PlayerTurnUINodeRenderer>("Look", node.transform);
            look.Animator = look.gameObject.AddComponent<Animator>();

            var hud = Child<SpecialMoveHUD>(encounter);
            var queue = Child<IconQueue>(hud);
            queue.SlotPrefab = Template<PlayerTurnQueueSlot>(templates, "Slot");
            queue.SlotPrefab.gameObject.AddComponent<RectTransform>();
            queue.NodePrefab = node;
            CollectionTests.Set(hud, "Queue", queue);
            CollectionTests.Set(hud, "ReloadButton", new GameObject("Reload"));
            hud.IconPrefab = icon;
            EngineLoop.RunFrames(4);
            Assert.Empty(EngineLoop.Exceptions);

            Assert.Equal(hand.Count, queue.Nodes.Count);
            var first = queue.Nodes[0];
            Assert.Equal(hand[0].BaseManaCost.ToString(), first.GetComponentsInChildren<Text>()[1].text);
            Assert.Equal(hand[0].Name + " (" + hand[0].BaseManaCost + ")", first.GetComponentsInChildren<Text>()[0].text);

            first.OnClick();
            Assert.NotNull(Object.FindObjectOfType<SlugPowerInfoDisplay>());
            state.CurrentState.SpendMana(state.CurrentState.CurrentMana);
            var costly = queue.Nodes[0];
            var drag = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 100), pointerDrag = costly.gameObject };
            costly.OnBeginDrag(drag);
            EngineLoop.RunFrame();
            Assert.NotNull(costly.DragInfo);
            Assert.False(hud.IsUsingSpecial);
            costly.OnEndDrag(drag);
            queue.GetComponentInChildren<PlayerTurnQueueSlot>().OnDrop(drag);
            EngineLoop.RunFrame();
            Assert.Null(costly.DragInfo);
            Assert.Equal(hand.Count, queue.Nodes.Count);
            Assert.False(costly.GetComponentInChildren<PlayerTurnUINodeRenderer>().Animator.GetBool("IsAvailable"));

            var controller = SwitchBladeBehaviourExtensions.InjectResolveType<CombatSelectionController>(encounter);
            var enemies = new System.Collections.Generic.List<IShotTarget>();
            state.ListEnemyTargets(enemies);
            drag.position = Camera.main.WorldToScreenPoint(enemies[0].TargetCollider.transform.position);
            state.CurrentState.GainMana(2);
            var mana = state.CurrentState.CurrentMana;
            queue.Nodes[0].OnBeginDrag(drag);
            EngineLoop.RunFrames(3);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.True(hud.IsUsingSpecial);
            Assert.False(controller.CanEndPlayerTurn);
            Assert.True(queue.Nodes[0].GetComponentInChildren<PlayerTurnUINodeRenderer>().Animator.GetBool("IsAvailable"));
            queue.Nodes[0].OnEndDrag(drag); // dropped on the enemy: the Fireball fires at it
            Assert.Equal(--mana, state.CurrentState.CurrentMana);
            Assert.Equal(1, hand.Count);
            Assert.False(controller.CanEndPlayerTurn); // until its shot is over

            var heroes = new System.Collections.Generic.List<FriendlyCharacter>();
            state.ListFriendlyCharacters(heroes);
            var bar = CollectionTests.UI<DescribeHitpoints>("HealthBar", heroes[0].transform);
            var fill = CollectionTests.UI<FillDescription>("Fill", bar.transform);
            fill.image = fill.gameObject.AddComponent<Image>();
            fill.image.type = Image.Type.Filled;
            EngineLoop.RunFrames(2);
            var hp = SwitchBladeBehaviourExtensions.InjectResolveType<HPModule>(heroes[0]);
            hp.DoDamage(hp.MaxHits / 2);
            EngineLoop.RunFrame();
            Assert.Equal(0.5f, fill.image.fillAmount, 3);

            // Ice Shard maps the pointer onto the ground plane: it fires, and the queue reloads without the card.
            var shard = hand[0];
            queue.Nodes[0].OnBeginDrag(drag);
            EngineLoop.RunFrames(3);
            queue.Nodes[0].OnEndDrag(drag);
            Assert.Equal(mana - shard.BaseManaCost, state.CurrentState.CurrentMana);
            Assert.DoesNotContain(shard, hand);
            Assert.NotNull(Object.FindObjectOfType<KinematicSpawnableShot>());
            EngineLoop.RunFrames(2);
            Assert.Equal(hand.Count, queue.Nodes.Count);
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void CoinCounterFollowsBalanceAndDisplayHelpersCopyState()
        {
            TestHost.Boot();
            var inventory = TestHost.Resolve<PlayerInventory>();
            inventory.ModifyCoinBalance(-inventory.CoinBalance);
            var coins = new GameObject("Coins").AddComponent<DescribeCoins>();
            var label = Child<TextDescription>(coins);
            label.Text = label.gameObject.AddComponent<Text>();
            var coloring = label.gameObject.AddComponent<TextColoring>();
            coloring.textLabel = label.Text;
            label.Text.color = Color.white;
            EngineLoop.RunFrames(2);
            Assert.Equal("0", label.Text.text);
            Assert.Equal(Color.red, label.Text.color);
            inventory.ModifyCoinBalance(250);
            EngineLoop.RunFrame();
            Assert.Equal("250", label.Text.text);
            Assert.Equal(Color.white, label.Text.color);

            var copy = new GameObject("Copy").AddComponent<CopyCanvasGroup>();
            copy.ToObserve = copy.gameObject.AddComponent<CanvasGroup>();
            copy.ToUpdate = Child<CanvasGroup>(copy);
            copy.ToObserve.alpha = 0.25f;
            copy.ToObserve.interactable = false;
            var clicks = 0;
            var click = copy.gameObject.AddComponent<ClickHandler>();
            click.OnSelected.AddListener(() => clicks++);
            TestHost.Tap(click.gameObject);
            EngineLoop.RunFrame();
            Assert.Equal(0.25f, copy.ToUpdate.alpha);
            Assert.False(copy.ToUpdate.interactable);
            Assert.Equal(1, clicks);

            var set = ScriptableObject.CreateInstance<SpineCharacterAnimatorSet>();
            set.WorldControllerOverride = new RuntimeAnimatorController();
            Resources.Load<SkeletonAnimator>("SpineCharacterPrefabs/Eli").gameObject.AddComponent<SpineCharacterCustomizer>().AnimatorSet = set;
            var parent = new GameObject("Portrait").transform;
            var character = TestHost.Resolve<CanvasCharacterFactory>().Create(parent, new WorldSpineCharacterInfo(Resources.Load<SpineCharacter>("Data/SpineCharacters/Eli"), false));
            Assert.Same(parent, character.transform.parent);
            Assert.False(character.GetComponent<MeshRenderer>().enabled);
            Assert.True(character.GetComponent<SkeletonAnimator>().forceRenderMeshes);
            character.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
            EngineLoop.RunFrame();
            Assert.Equal(1, character.GetComponent<CanvasRenderer>().materialCount);
            Assert.Same(set.WorldControllerOverride, character.GetComponent<Animator>().runtimeAnimatorController);
            var shader = character.AddComponent<OverrideSpineShaders>();
            shader.Shader = new Shader();
            character.SendMessage("OnWillRenderObject");
            Assert.Same(shader.Shader, character.GetComponent<MeshRenderer>().sharedMaterials[0].shader);
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        [Fact]
        public void CampfireFromSelectionGoesBackToSelectionAndCavernEntryReturnsToLocale()
        {
            TestHost.Boot();
            var manager = TestHost.Resolve<SlugThreeSceneManager>();
            SceneManager.LoadScene("SlugSelection");
            var selection = new GameObject("SlugSelection").AddComponent<SlugSelection>();
            var campfire = Child<BeginCampfireProcedure>(selection);
            EngineLoop.RunFrame();
            campfire.LoadCampfire();
            RunUntilLoaded("Camp");
            Assert.True(TestHost.Resolve<PendingCampfire>().TryPeekPendingSceneData(out var pendingCamp) && !pendingCamp.ShowLogoOnStartup);
            manager.GoBack();
            RunUntilLoaded("SlugSelection");
            Assert.False(manager.CanGoBack);

            var cavern = new CavernHistoryAppenderAndTransition(manager, TestHost.Resolve<PlayerInformationService>(), TestHost.Resolve<WorldGraphSceneDatabase>());
            cavern.TryAppendHistory();
            new GameObject("Back").AddComponent<BeginBackwardsProcedure>().LoadLastScene();
            RunUntilLoaded("WorldGraph");
            Assert.Equal(new[] { "Camp", "SlugSelection", "WorldGraph" }, manager.SceneHistory);

            var inventory = TestHost.Resolve<PlayerInventory>();
            inventory.ModifyCoinBalance(300);
            new GameObject("Reset").AddComponent<BeginResetProfileProcedure>().ResetProfile();
            Assert.False(ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
