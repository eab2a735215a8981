using System;
using System.IO;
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
        static readonly string AppFolder = Path.Combine(AppContext.BaseDirectory, "AppFolder");

        // A fresh install, unless the app's folder (saves and settings) is kept, as a new start of the game keeps it. The app's folder is
        // the tests' own, or on a device the one the engine names at each start.
        public static void Start(string sceneName = "Boot", bool keepAppFolder = false, bool onDevice = false)
        {
            EngineLoop.Reset(); // the last start quits
            Application.persistentDataPath = onDevice ? null : AppFolder;
            if (!keepAppFolder && Directory.Exists(AppFolder)) Directory.Delete(AppFolder, true);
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
        public static void Boot(bool keepAppFolder = false, bool onDevice = false)
        {
            Start("Boot", keepAppFolder, onDevice);
            new GameObject("GameInitializer").AddComponent<GameInitializer>();
            EngineLoop.RunFrame();
        }

        // The game quits and starts again on the same device.
        public static void Restart(bool onDevice = false) => Boot(true, onDevice);

        public static T Resolve<T>(bool optional = false, string identifier = null)
        {
            return DALRARA.SwitchBlade.SwitchBladeStatic.InjectResolveType<T>(optional, identifier);
        }

        // The host's part of a touch, as the event system sends it (a press readies a drag): each event goes to the handlers of the nearest object up the hierarchy
        // from the touched one that handles it, with the touch's screen point (given, else the object's screen point under Camera.main).
        public static void Tap(GameObject touched, Vector2? position = null)
        {
            var e = Touch(touched, position);
            Send<IPointerDownHandler>(touched, h => h.OnPointerDown(e));
            Send<IInitializePotentialDragHandler>(Up<IDragHandler>(touched)?.gameObject, h => h.OnInitializePotentialDrag(e));
            Send<IPointerUpHandler>(touched, h => h.OnPointerUp(e));
            Send<IPointerClickHandler>(touched, h => h.OnPointerClick(e));
        }

        // A touch that moves from one screen point to another over some frames; a drop goes to the object under its end, if one is given.
        public static void Drag(GameObject touched, Vector2 from, Vector2 to, GameObject dropOn = null, int moves = 5) => Lift(touched, Hold(touched, from, to, dropOn, moves), dropOn);

        // The same touch, moved and still held down; Lift ends it.
        public static PointerEventData Hold(GameObject touched, Vector2 from, Vector2 to, GameObject dropOn = null, int moves = 5)
        {
            var e = Touch(touched, from);
            e.pointerDrag = Up<IDragHandler>(touched)?.gameObject;
            Send<IPointerDownHandler>(touched, h => h.OnPointerDown(e));
            Send<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            for (int i = 1; i <= moves; i++)
            {
                e.position = Vector2.Lerp(from, to, (float)i / moves);
                var over = i == moves ? dropOn : Camera.main ? Under(e.position) : null; // once moved, the touch is over what lies under it
                e.pointerCurrentRaycast = new RaycastResult { gameObject = over, worldPosition = over ? over.transform.position : Vector3.zero };
                Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                Input.Held = e.position;
                EngineLoop.RunFrame(); // the move's frame: the game sees the touch where it moved, at its end too before it lifts
            }
            return e;
        }

        public static void Lift(GameObject touched, PointerEventData e, GameObject dropOn = null)
        {
            Input.Held = null;
            Send<IPointerUpHandler>(touched, h => h.OnPointerUp(e));
            Send<IDropHandler>(dropOn, h => h.OnDrop(e));
            Send<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
        }

        static PointerEventData Touch(GameObject touched, Vector2? position)
        {
            if (!touched.activeInHierarchy) throw new InvalidOperationException("'" + touched.name + "' is not shown, so it cannot be touched");
            var at = touched.transform.position;
            return new PointerEventData(EventSystem.current)
            {
                position = position ?? (Camera.main ? (Vector2)Camera.main.WorldToScreenPoint(at) : Vector2.zero),
                pointerCurrentRaycast = new RaycastResult { gameObject = touched, worldPosition = at },
            };
        }

        static Component Up<T>(GameObject touched) where T : class
        {
            for (var t = touched ? touched.transform : null; t != null; t = t.parent)
            {
                var handler = t.GetComponents<Component>().FirstOrDefault(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled));
                if (handler != null) return handler;
            }
            return null;
        }

        static void Send<T>(GameObject touched, Action<T> handle) where T : class
        {
            var handler = Up<T>(touched);
            if (handler == null) return;
            foreach (var c in handler.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handle(h);
        }

        // The object a touch at a screen point lands on: the nearest collider under it, as the camera's physics raycaster finds it.
        static GameObject Under(Vector2 screen)
        {
            var hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(screen), float.MaxValue, -1);
            return hits.Length > 0 ? hits[0].collider.gameObject : null;
        }

        public static void Tap(Vector2 screen) => Tap(Under(screen), screen);

        public static void Drag(Vector2 from, Vector2 to, int moves = 5) => Drag(Under(from), from, to, Under(to), moves);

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
