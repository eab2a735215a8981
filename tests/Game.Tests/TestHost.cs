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

        // The host's part of a touch, as the event system sends it: each event goes to the handlers of the nearest object up the hierarchy
        // from the touched one that handles it, with the touch's screen point (given, else the object's screen point under Camera.main).
        public static void Tap(GameObject touched, Vector2? position = null)
        {
            var e = Touch(touched, position);
            Send<IPointerDownHandler>(touched, h => h.OnPointerDown(e));
            Send<IPointerUpHandler>(touched, h => h.OnPointerUp(e));
            Send<IPointerClickHandler>(touched, h => h.OnPointerClick(e));
        }

        // A touch that moves from one screen point to another over some frames; a drop goes to the object under its end, if one is given.
        public static void Drag(GameObject touched, Vector2 from, Vector2 to, GameObject dropOn = null, int moves = 5)
        {
            var e = Touch(touched, from);
            e.pointerDrag = Up<IDragHandler>(touched)?.gameObject;
            Send<IPointerDownHandler>(touched, h => h.OnPointerDown(e));
            Send<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            for (int i = 1; i <= moves; i++)
            {
                EngineLoop.RunFrame();
                e.position = Vector2.Lerp(from, to, (float)i / moves);
                if (i == moves) e.pointerCurrentRaycast = new RaycastResult { gameObject = dropOn, worldPosition = dropOn ? dropOn.transform.position : Vector3.zero };
                Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            }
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
