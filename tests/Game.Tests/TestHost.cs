using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    // Plays the host's part between tests: a fresh engine loop and a fresh DI root, as a new start of the game.
    public static class TestHost
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        static readonly string AppFolder = Path.Combine(AppContext.BaseDirectory, "AppFolder");

        // A fresh install, unless the app's folder (saves and settings) is kept, as a new start of the game keeps it.
        public static void Start(string sceneName = "Boot", bool keepAppFolder = false)
        {
            Application.persistentDataPath = AppFolder;
            EngineLoop.Reset();
            if (!keepAppFolder && Directory.Exists(AppFolder)) Directory.Delete(AppFolder, true);
            typeof(DALRARA.SwitchBlade.SwitchBladeBehaviourExtensions).GetField("serviceInstance", Static).SetValue(null, null);
            typeof(GameInitializer).GetField("HasInitialized", Static).SetValue(null, false);
            typeof(PersistentDataManager).GetField("instance", Static).SetValue(null, null);
            typeof(Upsight).GetField("onRewardUnlocked", Static).SetValue(null, null);
            OnePF.OpenIAB.Pays = false;
            GoogleMobileAds.Api.InterstitialAd.Fills = false;
            EngineLoop.Begin(sceneName);
        }

        // The game's first scene: GameInitializer builds the DI root and the global services.
        public static void Boot(bool keepAppFolder = false)
        {
            Start("Boot", keepAppFolder);
            new GameObject("GameInitializer").AddComponent<GameInitializer>();
            EngineLoop.RunFrame();
        }

        // The game quits and starts again on the same device.
        public static void Restart() => Boot(true);

        public static T Resolve<T>(bool optional = false, string identifier = null)
        {
            return DALRARA.SwitchBlade.SwitchBladeStatic.InjectResolveType<T>(optional, identifier);
        }

        // The combat scene's root as loading the scene gives it: two friendly and two enemy spawn points.
        public static GameObject CombatSceneRoot()
        {
            var root = new GameObject("CombatEncounter");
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
