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
        // creates its root objects as loading it gives them.
        internal static void Ambush(float enemyX, float far, System.Action<CombatEncounter> scene = null)
        {
            WorldMapTests.OpenMap(WorldMapTests.StoryWaypoints);
            TestHost.Tap(WorldMapTests.WalkTo<GraphCombatEncounter>("Ambush"));
            EngineLoop.RunFrame();
            WorldMapTests.TapDialog();
            ScreenTests.RunUntilLoaded("Arena");
            Arena(enemyX, far, scene);
        }

        // An arena's root objects: a targetable ground walled in from x=-3 to `far`, two friendly spawn points at x=0 and the enemy's
        // at `enemyX`; a scene may hold more (`scene`, given the encounter before its first frame).
        internal static void Arena(float enemyX, float far, System.Action<CombatEncounter> scene = null)
        {
            var root = new GameObject("CombatEncounter").transform;
            Box(root, new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f)).gameObject.AddComponent<TargetableTerrain>();
            foreach (var x in new[] { -3f, far }) Box(root, new Vector3(x, 1f, 0f), new Vector3(1f, 2f, 13f));
            foreach (var z in new[] { -6f, 6f }) Box(root, new Vector3((far - 3f) / 2f, 1f, z), new Vector3(far + 4f, 2f, 1f));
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
            for (int i = 0; i < 600 && !Resolved; i++) EngineLoop.RunFrame();
            Assert.True(Hud.VictoryScreen.activeSelf);
            Assert.Equal("+ 50", Object.FindObjectOfType<PopulateLootReport>().CoinText.text);

            TestHost.Tap(Hud.VictoryScreen);
            ScreenTests.RunUntilLoaded("WorldGraph");
            WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
            Assert.True(Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryFight"));
            Assert.Equal(coins + 50, TestHost.Resolve<PlayerInventory>().CoinBalance);
            Assert.Null(TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            EngineLoop.RunFrames(60); // the map shows the story as it is now: the way past the fight is open
            WorldMapTests.WalkTo<GraphTransport>("Ferry");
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

            TestHost.Tap(Hud.DefeatScreen);
            ScreenTests.RunUntilLoaded("WorldGraph");
            WorldMapTests.MapScene(WorldMapTests.StoryWaypoints);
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
