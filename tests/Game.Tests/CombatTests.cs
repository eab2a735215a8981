using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CombatTests
    {
        // The combat scene as loading it would give: spawn points, then the CombatEncounter root, with the pending encounter set.
        static CombatEncounter StartFight(bool debugOverride = false, System.Action<GameObject> arena = null, bool noFriendlyTeam = false, System.Action<CombatEncounter> scene = null)
        {
            TestHost.Boot();
            var info = Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish").GenerateRandomizedCombatEncounter();
            if (noFriendlyTeam) info = new CombatEncounterInfo(info.EncounterId, null, info.EnemyTeam, info.CombatScene, tier: info.Tier);
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(info);
            var root = TestHost.CombatSceneRoot();
            arena?.Invoke(root);
            if (debugOverride) root.AddComponent<CombatEncounterDebugOverride>().DeckReplenishOverride = false;
            var encounter = root.AddComponent<CombatEncounter>();
            scene?.Invoke(encounter);
            EngineLoop.RunFrames(3);
            return encounter;
        }

        static T Get<T>(CombatEncounter encounter)
        {
            return encounter.InjectResolveType<T>();
        }

        static void NoExceptions()
        {
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n----\n", EngineLoop.Exceptions.Select(e => e.ToString())));
        }

        [Fact]
        public void StartingAFightSpawnsBothTeamsAndBeginsTheFirstFriendlyRound()
        {
            var encounter = StartFight();
            NoExceptions();
            var state = Get<CombatState>(encounter);
            Assert.True(state.RoundInfo.IsFriendlyRound);
            Assert.Equal(1, state.RoundInfo.RoundNumber);
            var friendlies = new List<FriendlyCharacter>();
            state.ListFriendlyCharacters(friendlies);
            Assert.Equal(2, friendlies.Count);
            Assert.Contains(friendlies, f => f.ToString().Contains("Eli"));
            Assert.Single(Object.FindObjectsOfType<AICharacter>());
            Assert.Equal(3, state.FriendlyState.Deck.CardsInHand.Count);
            Assert.NotNull(Get<CombatSelectionController>(encounter).SelectedPlayer);
            Assert.Same(encounter, Get<ITeamInfoSource>(encounter));
            Assert.IsType<CombatResolution>(Get<IPendingCombatEncounterCanceller>(encounter));
            Assert.Contains(Object.FindObjectsOfType<SoundtrackRoot>(), r => r.name == "Battle");
            var resolve = typeof(SwitchBladeBehaviourExtensions).GetMethod("InjectResolveType");
            foreach (var contract in new[] { typeof(ISlugPowerPrewarmer), typeof(ISpecialMoveHUDInfo), typeof(IPlayerIsAiming), typeof(ISelectedPlayer),
                typeof(ISpecialMoveDelegate), typeof(IMinDistanceFromTargetInfo), typeof(IBasicShotPrewarmer), typeof(ISlugPrewarmer), typeof(CombatScrollService),
                typeof(IRoundSequenceController), typeof(List<KillArea>), typeof(ISwitchBladeObjectFactory<DALRARA.SwitchBlade.Util.PoolingService>),
                typeof(ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>) })
                Assert.NotNull(resolve.MakeGenericMethod(contract).Invoke(null, new object[] { encounter, false, null }));
        }

        [Fact]
        public void ADebugOverrideKeepsItsDeckRefillSettingAndAnEncounterWithoutTeamOrSoundtrackUsesTheDefaults()
        {
            var encounter = StartFight(debugOverride: true, noFriendlyTeam: true,
                scene: e => typeof(CombatEncounter).GetField("DisplayMana", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(e, false));
            NoExceptions();
            Assert.False(encounter.DrawFromDiscardPile);
            var constants = Resources.Load<CombatConstants>("Constants/CombatConstants");
            Assert.Same(constants.FriendlySlingers, encounter.FriendlySlingers);
            Assert.Equal(2, Object.FindObjectsOfType<FriendlyCharacter>().Length);
            Assert.Same(constants.DefaultSoundtrack, Object.FindObjectsOfType<SoundtrackOverride>().Single(s => s.name == "Soundtrack").Soundtrack);
            Assert.False(Active(Object.FindObjectOfType<CombatResolution>(), "ManaDisplay"));
        }

        [Fact]
        public void ASpawnSetPlacesEachTeamAtTheSpawnPointsOfOneClusterOfItsSide()
        {
            var encounter = StartFight(arena: root =>
            {
                var set = Prop<PlayerSpawnSet>(root, "SpawnSet");
                foreach (var x in new[] { 20f, 40f, 60f })
                {
                    var cluster = Prop<PlayerSpawnCluster>(set.gameObject, "Cluster" + x);
                    cluster.isFriendly = x < 50f;
                    for (int i = 0; i < 2; i++) Prop<PlayerSpawnPoint>(cluster.gameObject, "Point" + i).transform.position = new Vector3(x, 0f, i * 3f);
                }
            });
            NoExceptions();
            var friendlies = Object.FindObjectsOfType<FriendlyCharacter>().Select(f => f.transform.position).ToArray();
            Assert.Equal(2, friendlies.Length);
            Assert.Single(friendlies.Select(p => Mathf.Round(p.x)).Distinct());
            Assert.Contains(Mathf.Round(friendlies[0].x), new[] { 20f, 40f });
            Assert.Equal(new[] { 0f, 3f }, friendlies.Select(p => Mathf.Round(p.z)).OrderBy(z => z));
            Assert.Equal(60f, Object.FindObjectOfType<AICharacter>().transform.position.x, 3);
        }

        [Fact]
        public void EndingTheTurnLetsTheAIShootItsRoundThenBeginsTheNextFriendlyRound()
        {
            var sequenced = new List<string>();
            var encounter = StartFight(arena: root =>
            {
                foreach (var phase in new[] { "AI", "Human" })
                {
                    var listener = Prop<ListenForRoundSequencePhase>(root, phase);
                    listener.Phase = Resources.Load<RoundSequencePhase>("Data/RoundSequencePhases/" + phase);
                    listener.gameObject.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => sequenced.Add(phase));
                }
            });
            Assert.Equal(new[] { "Human", "AI" }, sequenced);
            var state = Get<CombatState>(encounter);
            var resources = state.StateForCharacter(Get<CombatSelectionController>(encounter).SelectedPlayer).Resources;
            resources.ModifyMoves(-1);
            Assert.Equal(1, state.FriendlyState.CurrentMana);
            ((MutableSlugPowerDeck)state.FriendlyState.Deck).ConsumeCard(0);

            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            EngineLoop.RunFrame();
            Assert.False(state.RoundInfo.IsFriendlyRound);
            for (int i = 0; i < 1000 && !state.RoundInfo.IsFriendlyRound; i++) EngineLoop.RunFrame(0.1f);

            NoExceptions();
            Assert.True(state.RoundInfo.IsFriendlyRound);
            Assert.Equal(2, state.RoundInfo.RoundNumber);
            Assert.Equal(1, resources.RemainingMoves);
            Assert.Equal(2, state.FriendlyState.CurrentMana);
            Assert.Equal(3, state.FriendlyState.Deck.CardsInHand.Count);
            var ai = Object.FindObjectOfType<AICharacter>().ResourceState;
            Assert.Equal(0, ai.RemainingShots);
            Assert.Equal(new[] { "Human", "AI", "Human", "AI", "Human", "AI" }, sequenced);
            Assert.Throws<System.ArgumentException>(() => Get<IRoundSequenceController>(encounter)
                .RegisterSequencedGameRoundParticipant(Object.FindObjectOfType<ListenForRoundSequencePhase>(), null, new Deferred()));
        }

        class QueuedAction : ISequencedParticipant
        {
            public string Name;
            public List<string> Begun;
            public void BeginParticipating() => Begun.Add(Name);
        }

        [Fact]
        public void ActionsQueuedWithinATurnBeginOneAtATimeInPhaseOrderAfterTheInterstitialLens()
        {
            var state = Get<CombatState>(StartFight());
            var begun = new List<string>();
            int Phase(string name) => Resources.Load<RoundSequencePhase>("Data/RoundSequencePhases/" + name).OrderInTurn;
            var busy = state.RequestInterstitialLensForCurrentRound();
            var ai = state.QueueInterstitialActionForCurrentRound(new QueuedAction { Name = "AI", Begun = begun }, Phase("AI"));
            var human = state.QueueInterstitialActionForCurrentRound(new QueuedAction { Name = "Human", Begun = begun }, Phase("Human"));
            var last = state.QueueInterstitialActionForCurrentRound(new QueuedAction { Name = "Appended", Begun = begun });
            Assert.Empty(begun);
            busy.Finish();
            Assert.Equal(new[] { "Human" }, begun);
            human.Finish();
            Assert.Equal(new[] { "Human", "AI" }, begun);
            ai.Finish();
            last.Finish();
            Assert.Equal(new[] { "Human", "AI", "Appended" }, begun);
            Assert.False(state.RequestPromiseForAllInterstitialLensesFinished().IsPending());
            NoExceptions();
        }

        static SlugPower Power(string name) => Resources.Load<SlugPower>("Data/Slugs/SlugPower/" + name);

        [Fact]
        public void TheDeckDrawsDiscardsRedrawsEveryCopyAndRefillsFromTheDiscardPileOnlyWhenAsked()
        {
            var fire = Power("InfurnusFireball");
            var ice = Power("FrostcrawlerIceShard");
            var deck = new MutableSlugPowerDeck(2, false);
            deck.ResetDeck(new SlugPowerSet(new[] { fire, fire, ice }), false);
            deck.DrawCards(1, SlugPowerDeckLocation.BottomOfDeck);
            Assert.Equal(new[] { ice }, deck.CardsInHand);
            deck.RedrawHand();
            Assert.Equal(3, deck.CardsInHand.Count + deck.CardsInDeck.Count);
            Assert.Equal(2, deck.CardsInHand.Concat(deck.CardsInDeck).Count(c => c == fire));

            deck.ConsumeCard(0);
            deck.ConsumeCard(0);
            deck.Refresh();
            Assert.Single(deck.CardsInHand);
            Assert.Equal(3, deck.DeckSize + deck.CardsInHand.Count);

            var refilling = new MutableSlugPowerDeck(2, true);
            refilling.ResetDeck(new SlugPowerSet(new[] { fire, fire, fire }));
            refilling.Refresh();
            refilling.ConsumeCard(0);
            refilling.ConsumeCard(0);
            refilling.Refresh();
            Assert.Equal(2, refilling.CardsInHand.Count);
            Assert.Equal(1, refilling.DeckSize);
        }

        [Fact]
        public void ADebugOverrideDealsItsOwnDeckAndTheReloadButtonRedealsTheDiscardsForAllTheMana()
        {
            var fire = Power("InfurnusFireball");
            var ice = Power("FrostcrawlerIceShard");
            var powers = ScriptableObject.CreateInstance<SlugPowerSetOverride>();
            typeof(SlugPowerSetOverride).GetField("Powers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(powers, new List<SlugPower> { fire, null, ice, fire });
            ReloadDeck reload = null;
            var encounter = StartFight(debugOverride: true, arena: root => reload = Prop<ReloadDeck>(root, "ReloadButton"),
                scene: e => e.GetComponent<CombatEncounterDebugOverride>().FriendlyDeckOverride = powers);
            var team = Get<CombatState>(encounter).FriendlyState;
            var deck = (MutableSlugPowerDeck)team.Deck;
            Assert.Equal(new[] { ice, fire, fire }, deck.CardsInHand.OrderBy(c => c.name));
            Assert.Equal(0, deck.DeckSize);
            while (deck.CardsInHand.Count > 0) deck.ConsumeCard(0);
            deck.Refresh();
            Assert.Empty(deck.CardsInHand);

            reload.ReplenishDeck();
            Assert.Equal(new[] { ice, fire, fire }, deck.CardsInHand.OrderBy(c => c.name));
            Assert.Equal(0, deck.DeckSize);
            Assert.Equal(0, team.CurrentMana);
            NoExceptions();
        }

        [Fact]
        public void TeamManaFollowsTheRoundAndStaysWithinTheCeiling()
        {
            var config = Resources.Load<ManaConfig>("Constants/FriendlyManaConfig");
            var team = new TeamState(config, new MutableSlugPowerDeck(3, true));
            Assert.Equal(1, team.CurrentMana);
            team.Refresh(new RoundInfo(true, 3));
            Assert.Equal(3, team.CurrentMana);
            Assert.False(team.SpendMana(4));
            Assert.True(team.SpendMana(2));
            Assert.Equal(1, team.CurrentMana);
            team.GainMana(10);
            Assert.Equal(config.ManaCeiling, team.CurrentMana);
            team.Refresh(new RoundInfo(false, 4));
            Assert.Equal(5, team.CurrentMana);
            team.AugmentManaCurve(1);
            Assert.Equal(5, team.MaxMana);
            team.AugmentManaCurve(-9);
            Assert.Equal(1, team.MaxMana);
            team.AugmentManaCurve(6);
            team.Refresh(new RoundInfo(false, 1));
            team.AugmentManaCurve(-1); // a small cut of a stretched curve
            Assert.Equal(2, team.MaxMana);

            var looping = ScriptableObject.CreateInstance<ManaConfig>();
            ((AnimationCurve)typeof(ManaConfig).GetField("ManaCurve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(looping)).postWrapMode = WrapMode.Loop;
            Assert.Equal(looping.ManaForRound(looping.MaxRound), looping.ManaCeiling);
            var low = ScriptableObject.CreateInstance<ManaConfig>();
            typeof(ManaConfig).GetField("ManaCurve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(low, AnimationCurve.Linear(0f, 0f, 1f, 0.5f));
            Assert.Equal(low.ManaForRound(low.MaxRound), low.ManaCeiling);
        }

        [Fact]
        public void ResourcesStayWithinTheirMaximaAndLensesDisableThem()
        {
            ICharacterTracker slinger = new ResourceState(Resources.Load<CombatClass>("Data/Classes/Slinger"));
            slinger.ModifyMoves(5);
            Assert.Equal(1, slinger.RemainingMoves);
            slinger.ConsumeAllMoves();
            slinger.ModifyShots(-3);
            Assert.Equal(0, slinger.RemainingMoves + slinger.RemainingShots);
            slinger.Refresh();
            Assert.Equal(2, slinger.RemainingMoves + slinger.RemainingShots);

            var state = (ResourceState)slinger;
            var lens = slinger.RequestDisableShootingLens();
            Assert.True(state.ShootingIsDisabled);
            Assert.False(state.MovementIsDisabled);
            lens.Finish();
            Assert.False(state.ShootingIsDisabled);

            var unlimited = Resources.Load<EnemyClass>("Data/Classes/Bandit").GetEnemyClassInfo();
            unlimited.NumMoves = -1;
            var free = new ResourceState(unlimited);
            free.ModifyMoves(-1);
            Assert.Equal(1, free.RemainingMoves);
        }

        [Fact]
        public void HitPointsClampAndDeathResolvesAtZero()
        {
            var hp = new HPModule(Resources.Load<CombatClass>("Data/Classes/Slinger"));
            var physical = new PhysicalHPModule(hp);
            Vector3 knockback = Vector3.zero;
            physical.OnDamaged += (hits, impulse) => knockback = impulse;
            physical.DoDamage(1, Vector3.right);
            Assert.Equal(Vector3.right, knockback);
            Assert.Equal(1m, hp.RemainingHits);
            hp.RestoreDamage(5);
            Assert.Equal(2m, hp.RemainingHits);
            hp.DoDamage(1);
            hp.RestoreAllDamage();
            Assert.Equal(2m, hp.RemainingHits);
            Assert.True(hp.Promise.IsPending());
            hp.DoDamage(7);
            Assert.Equal(0m, hp.RemainingHits);
            Assert.False(hp.Promise.IsPending());
            Assert.Equal(1m, new HPModule().MaxHits);
        }

        [Fact]
        public void CombatDataAppliesTheTierAndKeepsEliOnARandomTeam()
        {
            var encounter = Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish");
            var info = encounter.GenerateRandomizedCombatEncounter();
            Assert.Equal("Arena", info.CombatScene.RuntimePath);
            Assert.Throws<System.ArgumentOutOfRangeException>(() => encounter.GenerateCombatEncounter(1, 0));

            var bandit = info.EnemyTeam.AICharacters[0].Class.GetEnemyClassInfo(info.Tier);
            Assert.Equal(3m, bandit.InitialHitpoints);
            Assert.Equal(2, ((IResourceInfo)bandit).MaxBasicShots);
            Assert.NotNull(bandit.BasicShotInfoForRound(new RoundInfo(false, 1)));

            for (int i = 0; i < 10; i++)
            {
                var team = info.FriendlyTeam.HumanCharacters;
                Assert.Equal(2, team.Count);
                Assert.Contains(team, c => c.name == "Eli");
            }
        }

        [Fact]
        public void AnEncounterPicksItsOptionByWeightAndGivesNoneWithoutScenesOrOptions()
        {
            var encounter = ScriptableObject.CreateInstance<SlugThreeCombatEncounter>();
            Assert.Null(encounter.GenerateRandomizedCombatEncounter());
            void Set(string field, object value) => typeof(SlugThreeCombatEncounter).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(encounter, value);
            Set("ScenePool", new[] { Resources.Load<SlugThreeCombatScene>("Data/CombatScenes/Arena") });
            Assert.Null(encounter.GenerateRandomizedCombatEncounter());
            Set("Options", new List<SlugThreeCombatEncounter.CombatEncounterOption> { null }); // an option whose asset is gone
            Assert.Null(encounter.GenerateRandomizedCombatEncounter());
            var teams = new[] { ScriptableObject.CreateInstance<EnemyTeam>(), Resources.Load<EnemyTeam>("Data/Teams/Bandits") };
            List<EnemyTeam> Picks(float first, float second)
            {
                Set("Options", new List<SlugThreeCombatEncounter.CombatEncounterOption> {
                    new SlugThreeCombatEncounter.CombatEncounterOption { EnemyTeam = teams[0], Weight = first },
                    new SlugThreeCombatEncounter.CombatEncounterOption { EnemyTeam = teams[1], Weight = second } });
                return Enumerable.Range(0, 40).Select(i => encounter.GenerateRandomizedCombatEncounter().EnemyTeam).Distinct().ToList();
            }
            Assert.Equal(new[] { teams[1] }, Picks(0f, 1f));
            Assert.Equal(new[] { teams[0] }, Picks(1f, 0f));
            Assert.Equal(2, Picks(0f, 0f).Count);
            Assert.Throws<System.ArgumentOutOfRangeException>(() => encounter.GenerateCombatEncounter(0, 2));
        }

        // Once the bodies rest on the ground, a drag pulls the selected character back from its friend: it is flung towards it.
        static (FriendlyCharacter, Rigidbody, Vector3, Vector3) FlingTowardsFriend(CombatEncounter encounter, float pull)
        {
            EngineLoop.RunFrames(30);
            var player = Get<CombatSelectionController>(encounter).SelectedPlayer;
            var friend = Object.FindObjectsOfType<FriendlyCharacter>().Single(f => f != player).GetComponent<Rigidbody>();
            var start = player.transform.position;
            var toFriend = (friend.position - start).normalized;
            TestHost.Drag(Camera.main.WorldToScreenPoint(start), Camera.main.WorldToScreenPoint(start - toFriend * pull));
            return (player, friend, start, toFriend);
        }

        [Fact]
        public void AFlungCharacterSlidesToAHaltUnderItsFrictionThenItsKickPushesTheCharactersNearby()
        {
            var encounter = StartFight();
            var state = Get<CombatState>(encounter);
            var controller = Get<CombatSelectionController>(encounter);
            // Pulled back a little past the fling's dead zone, it slides about a metre towards its friend, halts, and then kicks.
            var (player, friend, start, toFriend) = FlingTowardsFriend(encounter, 1.12f);
            Assert.Equal(0, state.StateForCharacter(player).Resources.RemainingMoves);
            int frames = 0;
            while (state.AnyInterstitialLensesExist)
            {
                Assert.False(controller.CanEndPlayerTurn);
                Assert.Equal(Vector3.zero, friend.velocity);
                EngineLoop.RunFrame();
                Assert.InRange(++frames, 1, 60);
            }

            Assert.True(frames > 10);
            Assert.InRange(Vector3.Dot(player.transform.position - start, toFriend), 0.9f, 1.6f);
            Assert.True(Vector3.Dot(friend.velocity, toFriend) > 1f);
            Assert.True(Vector3.Dot(player.GetComponent<Rigidbody>().velocity, toFriend) < 0f);
            Assert.True(controller.CanEndPlayerTurn);
            Assert.Null(Object.FindObjectOfType<SpawnableKick>());
            NoExceptions();
        }

        [Fact]
        public void AFlingIntoAnotherCharacterKicksItOnContact()
        {
            var encounter = StartFight();
            var (player, friend, start, toFriend) = FlingTowardsFriend(encounter, 2f);
            for (int frame = 0; frame < 10 && friend.velocity == Vector3.zero; frame++) EngineLoop.RunFrame();

            Assert.InRange(Vector3.Dot(player.transform.position - start, toFriend), 1.8f, 2.1f);
            Assert.True(Vector3.Dot(friend.velocity, toFriend) > 1f);
            Assert.True(Vector3.Dot(player.GetComponent<Rigidbody>().velocity, toFriend) < 0f);
            NoExceptions();
        }

        [Fact]
        public void TouchingAnotherCharacterSelectsItAndTouchingAnEnemyFiresItsBasicShot()
        {
            var encounter = StartFight();
            var state = Get<CombatState>(encounter);
            var controller = Get<CombatSelectionController>(encounter);
            var other = Object.FindObjectsOfType<FriendlyCharacter>().Single(f => f != controller.SelectedPlayer);
            TestHost.Tap(other.InteractionCollider.gameObject);
            Assert.Same(other, controller.SelectedPlayer);
            Assert.False(controller.TrySelectCharacter(null));

            TestHost.Tap(Object.FindObjectOfType<AICharacter>().gameObject);
            Assert.Equal(0, state.StateForCharacter(other).Resources.RemainingShots);
            Assert.True(state.AnyInterstitialLensesExist);
            Assert.False(controller.CanEndPlayerTurn);
            NoExceptions();
        }

        [Fact]
        public void DamageKnocksACharacterBackAndItsDeathBeginsAtZeroHitPoints()
        {
            var encounter = StartFight();
            var enemy = Object.FindObjectOfType<AICharacter>();
            var rig = enemy.GetComponent<PhysicsRig>();
            var hp = enemy.InjectResolveType<IPhysicalHPModule>();
            DamageResult? damaged = null;
            rig.OnDamaged += d => damaged = d;
            hp.DoDamage(1, new Vector3(0f, 0f, 4f));
            Assert.NotNull(damaged);
            Assert.True(rig.CurrentVelocity.z > 0f);
            Assert.True(rig.BegunDeathPromise.IsPending());
            hp.DoDamage(2, Vector3.zero);
            Assert.False(rig.BegunDeathPromise.IsPending());
            var alignment = enemy.InjectResolveType<IActorAlignment>();
            Assert.False(alignment.IsOnFriendlyTeam);
            Assert.Equal(2, enemy.InjectResolveType<ICharacterTracker>().MaxShots);
            NoExceptions();
        }

        // A shot's damage responder hits the character; its death finishes once its body rests.
        static void KillByDamage(Component character)
        {
            var shot = new GameObject("Shot").AddComponent<DamagePlayerOnAction>();
            shot.Damage = 10;
            shot.DispatchEvent(new SwitchBladeComponentWrapper(character));
        }

        [Fact]
        public void DefeatingTheLastEnemyWinsAndTheVictoryScreenConsumesTheEncounter()
        {
            var encounter = StartFight();
            var enemy = Object.FindObjectOfType<AICharacter>();
            KillByDamage(enemy);
            EngineLoop.RunFrames(200);
            Assert.False(enemy);
            var resolution = Object.FindObjectOfType<CombatResolution>();
            Assert.True(resolution.VictoryScreen.activeSelf);
            Assert.False(resolution.DefeatScreen.activeSelf);
            resolution.VictoryScreen.GetComponent<FinishVictoryScreen>().Finish();
            Assert.False(resolution.VictoryScreen.activeSelf);
            Assert.Null(TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            NoExceptions();
        }

        [Fact]
        public void LosingEveryFriendlyCharacterIsADefeat()
        {
            var encounter = StartFight();
            foreach (var f in Object.FindObjectsOfType<FriendlyCharacter>()) KillByDamage(f);
            EngineLoop.RunFrames(200);
            Assert.Empty(Object.FindObjectsOfType<FriendlyCharacter>());
            var resolution = Object.FindObjectOfType<CombatResolution>();
            Assert.True(resolution.DefeatScreen.activeSelf);
            Get<IPendingCombatEncounterCanceller>(encounter).TryCancelCombatEncounter();
            Assert.Null(TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            NoExceptions();
        }

        [Fact]
        public void ASceneTargetWithAnAlignmentIsListedWithItsTeamWhileEnabled()
        {
            var targets = new Dictionary<bool, ShotTarget>();
            var bandit = Resources.Load<EnemyClass>("Data/Classes/Bandit").GetEnemyClassInfo();
            var encounter = StartFight(arena: root =>
            {
                foreach (var friendly in new[] { false, true })
                {
                    var target = targets[friendly] = Prop<ShotTarget>(root, friendly ? "Ally" : "Dummy");
                    target.gameObject.AddComponent<SphereCollider>();
                    target.gameObject.AddComponent<AlignmentSource>().IsOnFriendlyTeam = friendly;
                    target.gameObject.AddComponent<EnemyClassSource>().ClassInfo = bandit;
                    target.gameObject.AddComponent<CombatActor>();
                    target.gameObject.AddComponent<AlignedShotTarget>();
                }
            });
            var state = Get<CombatState>(encounter);
            List<IShotTarget> Listed(System.Action<CombatState, List<IShotTarget>> list) { var l = new List<IShotTarget>(); list(state, l); return l; }
            Assert.Contains(targets[false], Listed((s, l) => s.ListEnemyTargets(l)));
            Assert.DoesNotContain(targets[true], Listed((s, l) => s.ListEnemyTargets(l)));
            Assert.Contains(targets[true], Listed((s, l) => s.ListTargets(l)));
            Assert.Same(bandit, targets[false].GetComponent<AlignedShotTarget>().InjectResolveType<EnemyClassInfo>());

            targets[false].gameObject.SetActive(false);
            Assert.DoesNotContain(targets[false], Listed((s, l) => s.ListTargets(l)));
            targets[false].gameObject.SetActive(true);
            Assert.Contains(targets[false], Listed((s, l) => s.ListEnemyTargets(l)));
            NoExceptions();
        }

        [Fact]
        public void ACharactersRendererAnimatesItsDashAndDeathAndLeavesAtTheEndState()
        {
            var encounter = StartFight();
            Assert.Equal(3, Object.FindObjectsOfType<PlayerRenderer>().Length);
            var enemy = Object.FindObjectOfType<AICharacter>();
            var renderer = Object.FindObjectsOfType<PlayerRenderer>().Single(r => r.transform.position == enemy.transform.position);
            var spine = renderer.SpineContainer.GetComponentInChildren<Animator>();

            enemy.GetComponent<PhysicsRig>().Dash(new Vector3(-5f, 0f, 0f));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "MaleDash");
            EngineLoop.RunFrame();
            Assert.True(spine.GetBool("IsDashing"));
            Assert.False(spine.GetBool("IsIdle"));
            Assert.True(renderer.SpineContainer.GetComponentInChildren<SkeletonAnimator>().skeleton.flipX);

            var hp = enemy.InjectResolveType<IPhysicalHPModule>();
            hp.DoDamage(5, Vector3.zero);
            Assert.True(spine.GetBool("Die"));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "MaleFatallyWounded");
            EngineLoop.RunFrames(200); // the body rests, the death finishes, the renderer's explosion plays and ends in its Destroyed state
            Assert.False(renderer);
            NoExceptions();
        }

        static string Describe<T>(Component c) where T : IPropertySource<IDescriptionSource>
        {
            return ((IPropertySource<IDescriptionSource>)c.GetComponentInChildren<T>()).TryGetProperty(out var d) ? d.Description : null;
        }

        static Transform Find(Component c, string path) => path.Split('/').Aggregate(c.transform, (t, n) => t.Cast<Transform>().First(x => x.name == n));

        static bool Active(Component c, string path) => Find(c, path).gameObject.activeSelf;

        [Fact]
        public void TheHudDescribesTheTeamAndEachCharacter()
        {
            var encounter = StartFight();
            var state = Get<CombatState>(encounter);
            var controller = Get<CombatSelectionController>(encounter);
            var hud = Object.FindObjectOfType<CombatResolution>();
            EngineLoop.RunFrame();

            Assert.Equal(state.FriendlyState.Deck.CardsInDeck.Count.ToString(), Describe<DescribeDeck>(hud));
            Assert.Equal(" 1/1 ", Describe<DescribeMana>(hud));
            Assert.True(Active(hud, "ManaDisplay/Mana/Drop0/Full"));
            Assert.False(Active(hud, "ManaDisplay/Mana/Drop1"));
            Assert.True(Active(hud, "FriendlyTurn/Banner"));
            Assert.False(Active(hud, "EndTurn/Hint"));

            var player = controller.SelectedPlayer;
            var other = Object.FindObjectsOfType<FriendlyCharacter>().Single(f => f != player);
            Assert.Equal("2", Describe<DescribeHitpoints>(player));
            Assert.Equal("1", Describe<DescribeMoves>(player));
            Assert.Equal("1", Describe<DescribeShots>(player));
            Assert.True(Active(player, "Hud/Expanded"));
            Assert.False(Active(other, "Hud/Expanded"));
            Assert.True(Active(player, "Hud/Turn"));
            Assert.False(Active(player, "Hud/Target"));

            var enemy = Object.FindObjectOfType<AICharacter>();
            Assert.False(Active(enemy, "Hud/Turn"));
            Assert.True(Active(enemy, "Hud/Target"));
            Assert.False(Active(enemy, "Hud/MinDistance"));
            var tooClose = controller.OverrideMinDistanceFromTarget(t => 100f);
            EngineLoop.RunFrame();
            Assert.False(Active(enemy, "Hud/Target"));
            Assert.True(Active(enemy, "Hud/MinDistance"));
            Assert.Equal(200f, Find(enemy, "Hud/MinDistance").localScale.x);
            tooClose.Finish();
            var shotVisualizer = (Component)Get<ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, IVisualizedSpecifiedFiringSolutionCalculator>>(encounter)
                .Create(new BasicShotAndVisGeneratorInfo(Resources.Load<BasicShotInfo>("Data/BasicShotInfos/Sling"), new VisGeneratorInfo()));
            var minDistance = shotVisualizer.gameObject.AddComponent<MinDistanceFromTargetOverride>();
            minDistance.MinDistance = 50f;
            EngineLoop.RunFrame();
            Assert.Equal(50f, controller.MinDistanceFromTarget(enemy));
            minDistance.enabled = false;
            Assert.Null(controller.MinDistanceFromTarget(enemy));

            foreach (var f in Object.FindObjectsOfType<FriendlyCharacter>())
            {
                var r = state.StateForCharacter(f).Resources;
                r.ConsumeAllMoves();
                r.ConsumeAllShots();
            }
            state.FriendlyState.SpendMana(1);
            var busy = state.RequestInterstitialLensForCurrentRound();
            EngineLoop.RunFrame();
            busy.Finish();
            EngineLoop.RunFrames(2);
            Assert.Equal("0", Describe<DescribeMoves>(player));
            Assert.Equal(" 0/1 ", Describe<DescribeMana>(hud));
            Assert.True(Active(hud, "EndTurn/Hint"));

            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            EngineLoop.RunFrames(2);
            Assert.False(state.RoundInfo.IsFriendlyRound);
            Assert.True(Active(enemy, "Hud/Turn"));
            Assert.False(Active(player, "Hud/Turn"));
            Assert.False(Active(hud, "FriendlyTurn/Banner"));
            NoExceptions();
        }

        static T Prop<T>(GameObject root, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            return go.AddComponent<T>();
        }

        [Fact]
        public void ArenaPropsMoveWithTheRoundsAndCollectiblesShowOneAtATime()
        {
            MoveAtRoundBegin platform = null;
            CollectibleSequence sequence = null;
            RandomizeActivationAtStart random = null;
            SpawnPrefab spawner = null;
            var encounter = StartFight(arena: root =>
            {
                platform = Prop<MoveAtRoundBegin>(root, "Platform");
                platform.moveMode = MoveMode.Translate;
                platform.moveProg = MoveProgression.Constant;
                platform.moveAxis = Vector3.right;
                platform.moveAmount = 2f;
                sequence = Prop<CollectibleSequence>(root, "Collectibles");
                for (int i = 0; i < 2; i++)
                {
                    var gem = Prop<Collectible>(sequence.gameObject, "Gem" + i).gameObject.AddComponent<SphereCollider>();
                    gem.isTrigger = true;
                    gem.transform.position = new Vector3(0f, 0.5f, i * 10f); // the first at the first friendly spawn point
                }
                random = Prop<RandomizeActivationAtStart>(root, "Props");
                random.Props = Enumerable.Range(0, 30).Select(i => Prop<Wall>(random.gameObject, "Crate" + i).gameObject).ToArray();
                spawner = Prop<SpawnPrefab>(root, "Spawner");
                spawner.Prefab = Resources.Load<GameObject>("ProgrammerPrefabs/CombatLightingRig");
            });
            var gems = sequence.GetComponentsInChildren<Collectible>(true);
            Assert.True(gems[0].IsCollected); // by the character standing on it
            Assert.False(gems[0].gameObject.activeSelf);
            Assert.True(gems[1].gameObject.activeSelf);
            Assert.True(sequence.CreateSequenceCollectedPromise().IsPending());

            EngineLoop.RunFrames(120, 0.02f);
            Assert.Equal(2f, platform.transform.position.x, 1);
            Assert.Contains(random.Props, p => p.activeSelf);
            Assert.Contains(random.Props, p => !p.activeSelf);
            Assert.Single(spawner.transform.Cast<Transform>());
            NoExceptions();
        }

        [Fact]
        public void ACharactersBodyTakesForcesUnlessLockedAndItsLensesScaleFrictionAndBounce()
        {
            var encounter = StartFight(arena: root =>
            {
                foreach (var x in new[] { 4.5f, 7.5f }) Prop<BoxCollider>(root, "Wall").transform.position = new Vector3(x, 0.5f, 0f); // on the left of each enemy spawn point
            });
            var enemy = Object.FindObjectOfType<AICharacter>();
            var rig = enemy.GetComponent<PhysicsRig>();
            var impulse = new Vector3(4f, 0f, 0f);
            var slide = rig.ComputeProjectedDistance(impulse);
            var friction = enemy.InjectResolveType<ILensFactory<FrictionLens>>().CreateLens();
            friction.SetData(2f);
            Assert.Equal(slide / 2f, rig.ComputeProjectedDistance(impulse), 3);
            friction.Finish();

            var locked = rig.KinematicsModule.RequestLockForcesLens();
            rig.Dash(impulse);
            Assert.Equal(Vector3.zero, rig.CurrentVelocity);
            locked.Finish();
            rig.Dash(-impulse);
            Assert.True(rig.CurrentVelocity.x < 0f);

            var bounce = enemy.InjectResolveType<ILensFactory<BounceLens>>().CreateLens();
            bounce.SetData(0.5f);
            float into = 0f, back = 0f;
            for (int i = 0; i < 10; i++, EngineLoop.RunFrame()) (into, back) = (Mathf.Min(into, rig.CurrentVelocity.x), Mathf.Max(back, rig.CurrentVelocity.x));
            Assert.True(rig.CurrentVelocity.x > 0f); // sent back off the wall
            Assert.InRange(back, 0.1f, -0.5f * into); // at half its speed into it at most

            rig.JumpToGround(new Vector3(7f, 1f, 2f));
            Assert.Equal(Vector3.zero, rig.CurrentVelocity);
            NoExceptions();
        }

        [Fact]
        public void TheDebugListOffersEveryEncounterAndStartsTheChosenOne()
        {
            TestHost.Boot();
            var list = new GameObject("DebugList").AddComponent<DebugListCombatEncounters>();
            list.Prefab = Resources.Load<GenerateCombatEncounter>("ProgrammerPrefabs/Debug/CombatEncounterButton");
            EngineLoop.RunFrame();

            var entries = list.GetComponentsInChildren<GenerateCombatEncounter>(true);
            Assert.Equal(Resources.LoadAll<SlugThreeCombatEncounter>("Data/CombatEncounter").Length, entries.Length);
            Assert.Equal("FirstSkirmish", entries[0].GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            var saved = new GameObject("SavedButton", typeof(BeginCombatProcedure)).AddComponent<GenerateCombatEncounter>(); // as the editor saved it in a scene
            saved.Encounter = entries[0].Encounter;
            Assert.Single(saved.GetComponents<BeginCombatProcedure>());
            entries[0].Begin();
            for (int i = 0; i < 200 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Arena"; i++) EngineLoop.RunFrame(0.1f);
            Assert.Equal("FirstSkirmish", TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter().EncounterId);
            Assert.Equal("Arena", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            NoExceptions();
        }
    }
}
