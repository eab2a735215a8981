using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Tests
{
    // Plays the host's part between tests: a fresh engine loop and a fresh DI root, as a new start of the game.
    public static class TestHost
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static void Start(string sceneName = "Boot")
        {
            EngineLoop.Reset();
            Input.Held = null;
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

        // The object a touch at a screen point lands on: the nearest collider under it, as the camera's physics raycaster finds it.
        public static GameObject Under(Vector2 screen)
        {
            var hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(screen), float.MaxValue, -1);
            return hits.Length > 0 ? hits[0].collider.gameObject : null;
        }

        // A tap, as the event system delivers it: down, up and click to the nearest handlers up the touched object's hierarchy.
        public static void Tap(GameObject target, Vector2? screen = null)
        {
            var data = Pointer(target, screen ?? (Vector2)Camera.main.WorldToScreenPoint(target.transform.position));
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IInitializePotentialDragHandler>(target, h => h.OnInitializePotentialDrag(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        public static void Tap(Vector2 screen) => Tap(Under(screen), screen);

        // A drag from one screen point to another over a few frames, begun on the touched object and dropped where it ends.
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5)
        {
            var data = Pointer(target, from);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IInitializePotentialDragHandler>(target, h => h.OnInitializePotentialDrag(data));
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            for (int i = 1; i <= steps; i++)
            {
                Input.Held = data.position;
                EngineLoop.RunFrame();
                data.position = Vector2.Lerp(from, to, i / (float)steps);
                Send<IDragHandler>(target, h => h.OnDrag(data));
            }
            Input.Held = null;
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            var end = Camera.main != null ? Under(to) : null;
            if (end != null) Send<IDropHandler>(end, h => h.OnDrop(data));
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
        }

        public static void Drag(Vector2 from, Vector2 to, int steps = 5) => Drag(Under(from), from, to, steps);

        static PointerEventData Pointer(GameObject target, Vector2 screen) =>
            new PointerEventData(EventSystem.current) { position = screen, pointerDrag = target, pointerCurrentRaycast = new RaycastResult { gameObject = target } };

        static void Send<T>(GameObject target, Action<T> handle)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled).OfType<T>().ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) handle(h);
                return;
            }
        }

        // The combat scene's root as loading the scene gives it: a ground, two friendly and two enemy spawn points.
        public static GameObject CombatSceneRoot()
        {
            var root = new GameObject("CombatEncounter");
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.transform.SetParent(root.transform);
            ground.size = new Vector3(40f, 1f, 40f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.gameObject.AddComponent<TargetableTerrain>();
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
