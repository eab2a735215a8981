using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    // Plays the host's part between tests: a fresh engine loop and a fresh DI root, as a new start of the game.
    public static class TestHost
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static void Start(string sceneName = "Boot")
        {
            EngineLoop.Reset();
            typeof(DALRARA.SwitchBlade.SwitchBladeBehaviourExtensions).GetField("serviceInstance", Static).SetValue(null, null);
            typeof(GameInitializer).GetField("HasInitialized", Static).SetValue(null, false);
            typeof(PersistentDataManager).GetField("instance", Static).SetValue(null, null);
            typeof(Upsight).GetField("onRewardUnlocked", Static).SetValue(null, null);
            OnePF.OpenIAB.Pays = false;
            GoogleMobileAds.Api.InterstitialAd.Fills = false;
            EngineLoop.Begin(sceneName);
        }

        // The game's first scene: GameInitializer builds the DI root and the global services.
        public static void Boot()
        {
            Start();
            new GameObject("GameInitializer").AddComponent<GameInitializer>();
            EngineLoop.RunFrame();
        }

        public static T Resolve<T>(bool optional = false, string identifier = null)
        {
            return DALRARA.SwitchBlade.SwitchBladeStatic.InjectResolveType<T>(optional, identifier);
        }

        // The combat scene's root as loading the scene gives it: a ground, two friendly and two enemy spawn points.
        public static GameObject CombatSceneRoot()
        {
            var root = new GameObject("CombatEncounter");
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.transform.SetParent(root.transform);
            ground.size = new Vector3(40f, 1f, 40f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            for (int i = 0; i < 4; i++)
            {
                var point = new GameObject("Spawn" + i).AddComponent<PlayerSpawnPoint>();
                point.transform.SetParent(root.transform);
                point.IsFriendlySpawnPoint = i < 2;
                point.transform.position = new Vector3(i * 3f, 0f, 0f);
            }
            return root;
        }
    }
}
