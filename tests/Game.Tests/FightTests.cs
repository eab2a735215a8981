using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // A fight played by touch alone: the map's fight node, the arena, and back to the map.
    [Collection("Engine")]
    public class FightTests
    {
        static WGStoryManager Stories => TestHost.Resolve<WGStoryManager>();
        internal static CombatState State => Object.FindObjectOfType<CombatEncounter>().InjectResolveType<CombatState>();
        static CombatResolution Hud => Object.FindObjectOfType<CombatResolution>();
        internal static AICharacter Bandit => Object.FindObjectOfType<AICharacter>();
        internal static FriendlyCharacter[] Friends => Object.FindObjectsOfType<FriendlyCharacter>();

        static BoxCollider Box(Transform root, Vector3 center, Vector3 size)
        {
            var box = new GameObject("Wall").AddComponent<BoxCollider>();
            box.transform.SetParent(root);
            box.transform.position = center;
            box.size = size;
            return box;
        }

        // On the map, the player walks to the fight's node and taps its button, then the bandit's line; the arena loads, and the host
        // creates its root objects as loading it gives them; the player's save holds `deck`, if given.
        internal static void Ambush(float enemyX, float far, string[] deck = null, bool cover = false, System.Action<CombatEncounter> scene = null)
        {
            if (deck == null) WorldMapTests.OpenMap(WorldMapTests.StoryWaypoints);
            else SavedDeck(deck);
            TestHost.Tap(WorldMapTests.WalkTo<GraphCombatEncounter>("Ambush"));
            EngineLoop.RunFrame();
            WorldMapTests.TapDialog();
            ScreenTests.RunUntilLoaded("Arena");
            Arena(enemyX, far, scene, cover);
        }

        // An arena's root objects: a targetable ground walled in from x=-3 to `far`, two friendly spawn points at x=0 and the enemy's
        // at `enemyX`, and a low wall at x=3 covering the bandit if asked; a scene may hold more (`scene`, given the encounter before its first frame).
        internal static void Arena(float enemyX, float far, System.Action<CombatEncounter> scene = null, bool cover = false)
        {
            var root = new GameObject("CombatEncounter").transform;
            Box(root, new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f)).gameObject.AddComponent<TargetableTerrain>();
            foreach (var x in new[] { -3f, far }) Box(root, new Vector3(x, 1f, 0f), new Vector3(1f, 2f, 13f));
            foreach (var z in new[] { -6f, 6f }) Box(root, new Vector3((far - 3f) / 2f, 1f, z), new Vector3(far + 4f, 2f, 1f));
            if (cover) Box(root, new Vector3(3f, 1f, 0f), new Vector3(0.5f, 2f, 5f));
            foreach (var (x, z) in new[] { (0f, -1.5f), (0f, 1.5f), (enemyX, 0f) })
            {
                var point = new GameObject("Spawn").AddComponent<PlayerSpawnPoint>();
                point.transform.SetParent(root);
                point.IsFriendlySpawnPoint = x == 0f;
                point.transform.position = new Vector3(x, 0f, z);
            }
            var encounter = root.gameObject.AddComponent<CombatEncounter>();
            scene?.Invoke(encounter);
            EngineLoop.RunFrames(30);
        }

        // The player's save before the game starts: one equipped slug of each power's slug, holding the given powers, which deal the fight's hand;
        // then the game starts and the map opens.
        static void SavedDeck(string[] powers)
        {
            TestHost.Boot();
            var slugs = powers.GroupBy(p => p.StartsWith("Infurnus") ? "Infurnus" : "Frostcrawler").Select(g => new SlugInstanceSaveData
                { SlugId = g.Key, TeirName = "Novice", Value = 1000, Identified = true, PowerIds = g.ToList() }).ToList();
            ES2.Save(slugs, PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs);
            ES2.Save(Enumerable.Range(0, slugs.Count).ToList(), PersistentDataManager.FileName + PersistentDataManager.SaveTagEquippedSlugs);
            TestHost.Restart();
            UnityEngine.SceneManagement.SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
        }

        internal static Vector2 Screen(Component c, Vector3 offset = default) => Camera.main.WorldToScreenPoint(c.transform.position + offset);
        internal static int Hp(Component c) => c ? (int)c.InjectResolveType<HPModule>().RemainingHits : 0;

        // What the HUD shows at a path under a character or the HUD: a label's text, or whether an object is shown.
        static string Shown(Component c, string path) => Find(c, path).GetComponent<Text>().text;
        static bool On(Component c, string path) => Find(c, path).gameObject.activeInHierarchy;
        static Transform Find(Component c, string path) => path.Split('/').Aggregate(c.transform, (t, n) => t.Cast<Transform>().First(x => x.name == n));

        // Frames until what was set going (a slide, a shot, the AI's round) is over and the player may act again, or the fight is over.
        internal static void Settle()
        {
            for (int i = 0; i < 1200 && (State.AnyInterstitialLensesExist || !State.RoundInfo.IsFriendlyRound) && !Resolved; i++) EngineLoop.RunFrame();
            EngineLoop.RunFrame();
        }

        static bool Resolved => Hud.VictoryScreen.activeSelf || Hud.DefeatScreen.activeSelf;

        internal static void EndTurn()
        {
            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            for (int i = 0; i < 60 && State.RoundInfo.IsFriendlyRound; i++) EngineLoop.RunFrame();
            Assert.False(State.RoundInfo.IsFriendlyRound);
            Settle();
        }

        // The selected character is pulled back from the bandit by a drag on it: it slides into the bandit and kicks it away.
        internal static void FlingIntoBandit(FriendlyCharacter hero)
        {
            var toBandit = (Bandit.transform.position - hero.transform.position).normalized;
            TestHost.Drag(Screen(hero), Screen(hero, -3f * toBandit));
            Settle();
        }

        // A card the team's mana pays for, dragged from the hand onto the ground 3 m beside the character, clear of the others.
        static void PlayCard(FriendlyCharacter hero)
        {
            var card = Object.FindObjectOfType<IconQueue>().Nodes.First(n => new[] { "Ice Shard", "Fireball" }.Contains(n.transform.GetChild(0).name));
            TestHost.Drag(card.gameObject, card.transform.position, Screen(hero, new Vector3(0f, 0f, hero.transform.position.z > 0f ? -3f : 3f)));
            Settle();
        }

        // Each friendly character with a shot left shoots the bandit; it shoots back in its turn; until it dies.
        internal static void ShootUntilDefeated(AICharacter bandit, System.Action onShot = null)
        {
            while (true)
            {
                foreach (var friend in Friends.Where(f => Hp(f) > 0 && Shown(f, "Hud/Shots") != "0" && Hp(bandit) > 0))
                {
                    var hp = Hp(bandit);
                    TestHost.Tap(friend.InteractionCollider.gameObject);
                    TestHost.Tap(bandit.gameObject);
                    Settle();
                    Assert.Equal(hp - 1, Hp(bandit));
                    onShot?.Invoke();
                }
                if (Hp(bandit) == 0) break;
                var friendsHp = Friends.Sum(Hp);
                EndTurn();
                Assert.True(Friends.Sum(Hp) < friendsHp);
            }
        }

        [Fact]
        public void AFightPlayedByTouchIsWonAndItsLootTakenBackToTheMap()
        {
            Ambush(6f, 10f);
            var coins = TestHost.Resolve<PlayerInventory>().CoinBalance;
            var bandit = Bandit;
            var hero = Friends.OrderBy(f => Vector3.Distance(f.transform.position, bandit.transform.position)).First();
            TestHost.Tap(Screen(hero));
            Assert.True(On(hero, "Hud/Expanded"));
            var (start, banditStart) = (hero.transform.position, bandit.transform.position);
            FlingIntoBandit(hero);
            Assert.True(Vector3.Distance(hero.transform.position, start) > 3f);
            Assert.True(Vector3.Dot(bandit.transform.position - banditStart, banditStart - start) > 1f); // kicked away
            Assert.Equal(3, Hp(bandit));

            TestHost.Tap(bandit.gameObject);
            Settle();
            Assert.Equal(2, Hp(bandit));
            PlayCard(hero);
            Assert.Equal(0, State.FriendlyState.CurrentMana);
            Assert.Equal(2, Object.FindObjectOfType<IconQueue>().Nodes.Count);

            ShootUntilDefeated(bandit);
            var (slug, shown) = Victory();
            var gained = TestHost.Resolve<PlayerInventory>().CoinBalance - coins;
            Assert.Equal(slug.TierName == "Novice" ? 350 : 50, gained); // the slug, a Novice worth 100 or an Apprentice worth 400, leaves the rest of the loot's 400 in coins beside its fixed 50
            Assert.Equal("+ " + gained, shown);
            Assert.False(ES2.LoadList<SlugInstanceSaveData>(PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs).Last().Identified);

            BackToTheMap();
            Assert.True(Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryFight"));
            Assert.Equal(coins + gained, TestHost.Resolve<PlayerInventory>().CoinBalance);
            Assert.Null(TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            EngineLoop.RunFrames(60); // the map shows the story as it is now: the way past the fight is open
            WorldMapTests.WalkTo<GraphTransport>("Ferry");
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The fight is won: the victory screen shows, and the loot report shows its coins, then after a tap its slug, and a tap dismisses it;
        // the slug the loot dropped is the inventory's last, still boxed.
        internal static (SlugObject slug, string coinsShown) Victory()
        {
            for (int i = 0; i < 600 && !Resolved; i++) EngineLoop.RunFrame();
            Assert.True(Hud.VictoryScreen.activeSelf);
            var report = Object.FindObjectOfType<PopulateLootReport>();
            var (coins, slugs) = (report.CoinLootDisplayElements[0], report.SlugLootDisplayElements[0]);
            Assert.True(coins.activeSelf && !slugs.activeSelf);
            TestHost.Tap(report.gameObject);
            EngineLoop.RunFrame();
            Assert.True(!coins.activeSelf && slugs.activeSelf);
            Assert.Single(report.SlugRoot.GetComponentsInChildren<LootUIItem>());
            TestHost.Tap(report.gameObject);
            EngineLoop.RunFrame();
            Assert.True(!slugs.activeSelf && report.IsDismissed.IsResolved());
            var slug = TestHost.Resolve<PlayerInventory>().OwnedSlugInstances.Last();
            Assert.False(slug.Identified);
            return (slug, report.CoinText.text);
        }

        // The victory or defeat screen is tapped: the map loads.
        internal static void BackToTheMap(bool won = true)
        {
            TestHost.Tap(won ? Hud.VictoryScreen : Hud.DefeatScreen);
            ScreenTests.RunUntilLoaded("WorldGraph");
            WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
        }

        static string[] Three(string power) => new[] { power, power, power };
        static TeamState Team => State.FriendlyState;
        internal static PlayerTurnUINode Card(string name) => Object.FindObjectOfType<IconQueue>().Nodes.First(n => n.transform.GetChild(0).name == name);

        // A card dragged from the hand and dropped where it aims at a screen point (the hand aims a little above the touch); frames until
        // what it set going is over.
        internal static void Play(string card, Vector2 at)
        {
            TestHost.Drag(Card(card).gameObject, Card(card).transform.position, Aim(at));
            Settle();
        }

        // Whether the hand's card shows that it can be played: its node's animator, as the HUD's renderer sets it each frame.
        internal static bool Available(string card) => Card(card).GetComponent<Animator>().GetBool("IsAvailable");

        static Vector2 Aim(Vector2 at) => at - new Vector2(0f, Resources.Load<CombatConstants>("Constants/CombatConstants").TouchYOffsetInches * UnityEngine.Screen.dpi);

        // A fireball dragged from the hand onto the bandit: it costs its mana and card, hurts the bandit and knocks it away.
        [Fact]
        public void AFireballPlayedOntoTheBanditHurtsItAndKnocksItBack()
        {
            Ambush(6f, 10f, Three("InfurnusFireball"));
            var bandit = Bandit;
            var (start, hero) = (bandit.transform.position, Friends.Single(f => On(f, "Hud/Expanded")));
            Assert.Equal((1, 3, 3), (Team.CurrentMana, Team.Deck.CardsInHand.Count, Hp(bandit)));
            Assert.True(Available("Fireball"));
            Play("Fireball", Screen(bandit));
            Assert.False(Available("Fireball")); // the mana is spent

            Assert.Equal((0, 2, 2), (Team.CurrentMana, Team.Deck.CardsInHand.Count, Hp(bandit)));
            Assert.True(Vector3.Dot(bandit.transform.position - start, start - hero.transform.position) > 0.5f, bandit.transform.position.ToString());
            Assert.Equal(4, Friends.Sum(Hp));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Cards whose shots meet the bandit, each in a fight of its own: the ice shard hurts it in passing, the zigzag knocks it into the
        // nearest slinger, the freeze holds it in place through its round, and the ricochet glances off the walls round a cover to reach it.
        [Fact]
        public void ShotsThatMeetTheBanditActOnItAsTheirPowersSay()
        {
            Ambush(6f, 10f, Three("FrostcrawlerIceShard"));
            var bandit = Bandit;
            Play("Ice Shard", Screen(bandit));
            Assert.Equal((2, 0), (Hp(bandit), Team.CurrentMana));

            Ambush(6f, 10f, Three("InfurnusZigzag"));
            var (start, next) = (Bandit.transform.position, Friends.Single(f => !On(f, "Hud/Expanded")).transform.position);
            Play("Zigzag", Screen(Bandit));
            EngineLoop.RunFrames(60); // the knock's slide
            Assert.Equal(1, Hp(Bandit));
            Assert.True(Vector3.Angle(Bandit.transform.position - start, next - start) < 30f, Bandit.transform.position.ToString());

            Ambush(6f, 10f, Three("FrostcrawlerFreeze"));
            bandit = Bandit;
            Play("Freeze", Screen(bandit));
            start = bandit.transform.position;
            TestHost.Tap(bandit.gameObject); // the selected slinger's shot hurts it, but does not push it
            Settle();
            Assert.Equal(1, Hp(bandit));
            Assert.True(Vector3.Distance(start, bandit.transform.position) < 0.01f);
            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            for (int i = 0; i < 60 && State.RoundInfo.IsFriendlyRound; i++) EngineLoop.RunFrame();
            Assert.True(bandit.ResourceState.MovementIsDisabled);
            Settle();
            Assert.False(bandit.ResourceState.MovementIsDisabled || bandit.GetComponent<Rigidbody>().isKinematic); // thawed for the next round

            Ambush(6f, 10f, Three("FrostcrawlerRicochet"), cover: true);
            Play("Ricochet", Screen(Bandit));
            Assert.Equal((2, 0), (Hp(Bandit), Team.CurrentMana));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Cards that land beside the bandit leave their effect there: a storm in which it can neither move nor shoot in its round, a blast
        // that hurts it and throws it away, and a wall of fire that burns it and stays. The mana comes as the rounds pass, and the
        // replenish card played first brings more of it.
        [Fact]
        public void CardsLandingBesideTheBanditLeaveTheirEffectThere()
        {
            Ambush(6f, 10f, new[] { "InfurnusReplenish", "FrostcrawlerBlizzard", "InfurnusInferno" });
            var bandit = Bandit;
            Vector2 Beside(float dx) => Screen(bandit, new Vector3(dx, -0.5f, 0f));
            Play("Replenish", Screen(Friends.Single(f => !On(f, "Hud/Expanded")), new Vector3(0f, -0.5f, 0f)));
            EndTurn();
            Play("Blizzard", Beside(1.5f));
            var (at, friendsHp) = (bandit.transform.position, Friends.Sum(Hp));
            EndTurn();
            Assert.Equal((at, friendsHp, 3), (bandit.transform.position, Friends.Sum(Hp), Hp(bandit)));

            Play("Inferno", Beside(1.5f));
            EngineLoop.RunFrames(60); // the throw
            Assert.Equal(2, Hp(bandit));
            Assert.True(bandit.transform.position.x < at.x - 1f, bandit.transform.position.ToString());

            Ambush(6f, 10f, Three("InfurnusFlameWall"));
            EndTurn();
            Play("Flame Wall", Screen(Bandit, new Vector3(-0.7f, -0.5f, 0f)));
            EngineLoop.RunFrames(30);
            Assert.Equal((2, 0), (Hp(Bandit), Team.CurrentMana));
            Assert.NotNull(GameObject.Find("FlameWall(Clone)"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A friendly slinger that has shot and moved is replenished by the other's card: its shot and a move come back; the team's mana is
        // paid back, now and from the next round on, and a card is drawn in place of the one played.
        [Fact]
        public void ReplenishGivesAFriendBackItsShotAndMoveAndTheTeamManaAndACard()
        {
            Ambush(6f, 10f, Three("InfurnusReplenish"));
            var (hero, friend) = (Friends.Single(f => On(f, "Hud/Expanded")), Friends.Single(f => !On(f, "Hud/Expanded")));
            TestHost.Tap(friend.InteractionCollider.gameObject);
            TestHost.Tap(Bandit.gameObject);
            Settle();
            TestHost.Drag(Screen(friend), Screen(friend, new Vector3(1f, 0f, friend.transform.position.z > 0f ? -1f : 1f))); // a dash away from the other
            Settle();
            Assert.Equal(("0", "0"), (Shown(friend, "Hud/Moves"), Shown(friend, "Hud/Shots")));
            TestHost.Tap(hero.InteractionCollider.gameObject);
            Play("Replenish", Screen(friend, new Vector3(0f, -0.5f, 0f)));

            Assert.Equal(("1", "1"), (Shown(friend, "Hud/Moves"), Shown(friend, "Hud/Shots")));
            Assert.Equal((1, 3), (Team.CurrentMana, Team.Deck.CardsInHand.Count));
            EndTurn();
            Assert.Equal(3, Team.CurrentMana);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A card the mana cannot pay for is not played, and neither is a fireball dropped on its own slinger: nothing is spent.
        [Fact]
        public void ACardTheManaCannotPayOrDroppedOnNoTargetIsRefused()
        {
            Ambush(6f, 10f, new[] { "InfurnusInferno", "InfurnusFireball", "InfurnusFireball" });
            var (bandit, hero) = (Bandit, Friends.Single(f => On(f, "Hud/Expanded")));
            Assert.Equal((false, true), (Available("Inferno"), Available("Fireball")));
            Play("Inferno", Screen(bandit));
            Play("Fireball", Screen(hero));
            Assert.Equal((1, 3, 3, 4), (Team.CurrentMana, Team.Deck.CardsInHand.Count, Hp(bandit), Friends.Sum(Hp)));
            Assert.Null(Object.FindObjectOfType<KinematicSpawnableShot>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheBanditFlingsInAndShootsUntilTheSlingersFallAndTheDefeatLeadsBackToTheMap()
        {
            Ambush(14f, 17f); // out of the slingers' reach
            var bandit = Bandit;
            var start = bandit.transform.position;
            EndTurn();
            Assert.True(bandit.transform.position.x < start.x - 2f); // flung closer over the navmesh
            Assert.True(Friends.Sum(Hp) < 4);
            for (int round = 0; round < 5 && !Resolved; round++) EndTurn();
            Assert.True(Hud.DefeatScreen.activeSelf);
            Assert.Empty(Friends);

            BackToTheMap(won: false);
            Assert.False(Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryFight"));
            Assert.Null(TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The HUD shows the team's deck and mana, whose turn it is, and each character's hit points, moves and shots, as they change.
        [Fact]
        public void TheHudShowsTheFightsValuesAsTheyChange()
        {
            Ambush(6f, 10f);
            var bandit = Bandit;
            var hero = Friends.Single(f => On(f, "Hud/Expanded"));
            bool[] Mana() => Enumerable.Range(0, 3).Select(i => On(Hud, "ManaDisplay/Mana/Drop" + i) && On(Hud, "ManaDisplay/Mana/Drop" + i + "/Full")).ToArray();
            Assert.Equal(("3", "3"), (Shown(Hud, "Deck"), Shown(bandit, "Hud/HitPoints")));
            Assert.Equal(("2", "1", "1"), (Shown(hero, "Hud/HitPoints"), Shown(hero, "Hud/Moves"), Shown(hero, "Hud/Shots")));
            Assert.Equal(new[] { true, false, false }, Mana());
            Assert.True(On(Hud, "FriendlyTurn/Banner") && On(hero, "Hud/Turn"));

            TestHost.Tap(bandit.gameObject);
            Settle();
            FlingIntoBandit(hero);
            PlayCard(hero);
            Assert.Equal(("2", "0", "0"), (Shown(bandit, "Hud/HitPoints"), Shown(hero, "Hud/Moves"), Shown(hero, "Hud/Shots")));
            Assert.Equal(new[] { false, false, false }, Mana());

            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            EngineLoop.RunFrames(2);
            Assert.False(On(Hud, "FriendlyTurn/Banner") || On(hero, "Hud/Turn"));
            Assert.True(On(bandit, "Hud/Turn"));
            Settle();
            Assert.True(Friends.Sum(f => int.Parse(Shown(f, "Hud/HitPoints"))) < 4); // the bandit's shots
            Assert.True(On(Hud, "FriendlyTurn/Banner"));
            Assert.Equal(new[] { true, true, false }, Mana());
            Assert.Equal("2", Shown(Hud, "Deck"));
            Assert.All(Friends.Where(f => Hp(f) > 0), f => Assert.Equal(("1", "1"), (Shown(f, "Hud/Moves"), Shown(f, "Hud/Shots"))));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
