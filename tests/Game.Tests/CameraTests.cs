using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CameraTests
    {
        static void NoExceptions()
        {
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n----\n", EngineLoop.Exceptions.Select(e => e.ToString())));
        }

        // A scene whose installer installs the camera tools (the slug selection screen), with its main camera.
        static SlugSelection Scene()
        {
            TestHost.Boot();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var root = new GameObject("SlugSelection").AddComponent<SlugSelection>();
            EngineLoop.RunFrame();
            return root;
        }

        static CameraTargetInfoSource Target(Vector3 position, Vector3 eulers, float diagonal = 10f, bool additive = false)
        {
            return new CameraTargetInfoSource { TargetInfo = new CameraTargetInfo { CapturePosition = position, CaptureEulers = eulers, CaptureAspect = 16f / 9f, CaptureDiagonal = diagonal, IsAdditive = additive } };
        }

        static SlugThreeCameraConfig Smooth(float time)
        {
            return new SlugThreeCameraConfig { Move = new SlugThreeCameraConfigDimension(time, 0f), Zoom = new SlugThreeCameraConfigDimension(time, 0f), Rotate = new SlugThreeCameraConfigDimension(time, 0f) };
        }

        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void TheRigSpringDampsTheMainCameraTowardTheHighestPriorityTargetWithOffsetLayersOnTop()
        {
            var root = Scene();
            var handler = root.InjectResolveType<ICameraHandlerSource>().CameraHandler;
            var camera = Camera.main;
            Assert.Same(handler, camera.GetComponent<CameraHandler>());
            var low = handler.RequestOverride();
            low.Target = Target(new Vector3(-20, 0, 0), new Vector3(60, 0, 0));
            var high = handler.RequestOverride();
            high.Priority = 5;
            high.Target = Target(new Vector3(10, 0, 5), new Vector3(60, 0, 0));
            high.Config = Smooth(0.3f);
            var goal = CameraHeading.FromTargetInfo(camera, high.Target.TargetInfo);

            EngineLoop.RunFrame(0.05f);
            var first = Vector3.Distance(camera.transform.position, goal.CameraPosition);
            Assert.True(first > 0.1f);
            Assert.False(handler.CameraPositionMatchesTarget);
            EngineLoop.RunFrames(100, 0.05f);
            Assert.True(Vector3.Distance(camera.transform.position, goal.CameraPosition) < 0.01f);
            Assert.Equal(60f, camera.transform.eulerAngles.x, 0);
            Assert.Equal(CameraUtility.CalculateOrthographicSize(high.Target.TargetInfo, camera.aspect), camera.orthographicSize, 3);
            Assert.True(handler.CameraPositionMatchesTarget);
            Assert.True(handler.CameraIsCloseEnough(0.05f, 0.1f));

            // An additive target on an offset layer shifts the camera on top of the base layer.
            var shake = handler.RequestOffsetOverride(1);
            shake.Target = Target(new Vector3(0, 0, 2), Vector3.zero, 0f, true);
            handler.JumpToDestination();
            Near(goal.CameraPosition + new Vector3(0, 0, 2), camera.transform.position);
            shake.Finish();
            EngineLoop.RunFrames(60, 0.05f);
            Near(goal.CameraPosition, camera.transform.position);

            // Finishing the top handle hands the camera back to the one beneath it, which has no config: it moves at once.
            high.Finish();
            EngineLoop.RunFrames(2, 0.05f);
            Near(CameraHeading.FromTargetInfo(camera, low.Target.TargetInfo).CameraPosition, camera.transform.position);
            NoExceptions();
        }

        [Fact]
        public void AShiftMovesTheBaseAtOnceAndTheLayerAboveEasesTheCameraAfterItWhileAJumpMovesTheCamera()
        {
            var root = Scene();
            var handler = root.InjectResolveType<ICameraHandlerSource>().CameraHandler;
            var camera = Camera.main;
            var handle = handler.RequestOverride();
            handle.Target = Target(new Vector3(5, 0, 0), new Vector3(45, 30, 0));
            EngineLoop.RunFrame(0.05f);
            handle.Config = Smooth(20f);

            // The shift lands the base layer on its destination; layer 1 takes up the difference, heading too, and eases back with its default
            // config; a second shift while it eases leaves the camera where it is as well.
            foreach (var eulers in new[] { new Vector3(90, 0, 0), new Vector3(30, 120, 0) })
            {
                handle.Target = Target(new Vector3(5, 0, 0), eulers);
                var (before, turned) = (camera.transform.position, camera.transform.rotation);
                handler.ShiftToDestination();
                Near(before, camera.transform.position);
                Assert.True(Quaternion.Angle(turned, camera.transform.rotation) < 0.01f);
                EngineLoop.RunFrame(0.05f);
            }
            var goal = CameraHeading.FromTargetInfo(camera, handle.Target.TargetInfo).CameraPosition;
            EngineLoop.RunFrames(60, 0.05f);
            Near(goal, camera.transform.position, 0.05f);

            var elsewhere = Target(new Vector3(-30, 0, 0), new Vector3(90, 0, 0)).TargetInfo;
            handler.JumpTo(elsewhere);
            Near(CameraHeading.FromTargetInfo(camera, elsewhere).CameraPosition, camera.transform.position);
            handler.JumpToDestination();
            Near(goal, camera.transform.position);
            Assert.True(handler.CameraIsCloseEnough(0.01f, 0.1f));
            NoExceptions();
        }

        [Fact]
        public void ConfigFlagsLetTheLayerAboveAbsorbABaseMoveAndKeepTheCameraMovingWhenTimeIsStopped()
        {
            var root = Scene();
            var handler = root.InjectResolveType<ICameraHandlerSource>().CameraHandler;
            var camera = Camera.main;
            var handle = handler.RequestOverride();
            handle.Target = Target(new Vector3(10, 0, 0), new Vector3(90, 0, 0));
            var config = Smooth(0f);
            config.ShiftBeneathHigherLayers = true;
            handle.Config = config;
            var goal = CameraHeading.FromTargetInfo(camera, handle.Target.TargetInfo).CameraPosition;
            EngineLoop.RunFrame(0.05f);
            Assert.True(Vector3.Distance(camera.transform.position, goal) > 1f);
            EngineLoop.RunFrames(60, 0.05f);
            Near(goal, camera.transform.position, 0.05f);

            config.ShiftBeneathHigherLayers = false;
            handle.Target = Target(new Vector3(-10, 0, 0), new Vector3(90, 0, 0));
            EngineLoop.RunFrame(0.05f);
            Near(CameraHeading.FromTargetInfo(camera, handle.Target.TargetInfo).CameraPosition, camera.transform.position, 0.05f);

            Time.timeScale = 0f;
            handle.Config = Smooth(0.3f);
            handle.Target = Target(new Vector3(0, 0, 10), new Vector3(90, 0, 0));
            var before = camera.transform.position;
            EngineLoop.RunFrames(10, 0.05f);
            Near(before, camera.transform.position);
            ((SlugThreeCameraConfig)handle.Config).IgnoreTimeScaling = true;
            EngineLoop.RunFrames(60, 0.05f);
            Near(CameraHeading.FromTargetInfo(camera, handle.Target.TargetInfo).CameraPosition, camera.transform.position, 0.05f);
            Time.timeScale = 1f;

            // A layer that adjusts to the ones beneath takes up a base turn, then eases the camera after it.
            handle.Config = null;
            var layer = handler.RequestOffsetOverride(1);
            layer.Target = Target(Vector3.zero, Vector3.zero, 0f, true);
            layer.Config = Smooth(0.3f);
            ((SlugThreeCameraConfig)layer.Config).AdjustToLowerLayers = true;
            EngineLoop.RunFrames(60, 0.05f);
            var turned = camera.transform.rotation;
            handle.Target = Target(new Vector3(0, 0, 10), new Vector3(60, 0, 0));
            EngineLoop.RunFrame(0.05f);
            Assert.True(Quaternion.Angle(turned, camera.transform.rotation) < 3f, camera.transform.eulerAngles.ToString());
            EngineLoop.RunFrames(60, 0.05f);
            Assert.Equal(60f, camera.transform.eulerAngles.x, 0);
            NoExceptions();
        }

        [Fact]
        public void AChaseCameraHoldsAnOverrideWhileEnabledAndJumpsToItsTargetOnStart()
        {
            var root = Scene();
            var go = new GameObject("Chase", typeof(RectTransform));
            go.transform.SetParent(root.transform);
            go.transform.position = new Vector3(3, 0, 7);
            go.transform.rotation = Quaternion.Euler(70, 0, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(16, 9);
            var target = go.AddComponent<SlugThreeCameraTarget>();
            var chase = go.AddComponent<SlugThreeCameraChase>();
            chase.Target = target;
            chase.JumpToOnStart = true;
            chase.Priority = 3;
            EngineLoop.RunFrame();

            var camera = Camera.main;
            var simulation = camera.GetComponents<CameraSimulation>().Single();
            var handle = simulation.GetComponent<CameraOverrideHandle>();
            Assert.Equal(3f, handle.Priority);
            Assert.Same(target.Property, handle.Target);
            Near(CameraHeading.FromTargetInfo(camera, target.Property.TargetInfo).CameraPosition, camera.transform.position);

            chase.enabled = false;
            EngineLoop.RunFrame();
            Assert.Null(simulation.GetComponent<CameraOverrideHandle>());
            chase.enabled = true;
            EngineLoop.RunFrame();
            Assert.NotNull(simulation.GetComponent<CameraOverrideHandle>());
            NoExceptions();
        }

        [Fact]
        public void TheLayerAssetsGiveEachOffsetLayerItsDefaultConfigAndAZeroAdditiveTarget()
        {
            var root = Scene();
            var defaults = TestHost.Resolve<ICameraOffsetLayerDefaults>();
            Assert.Equal(new[] { 1 }, defaults.DefaultOffsetLayers);
            Assert.Equal(0.3f, defaults.DefaultConfigForOffsetLayer(1).Move.SmoothTime);
            Assert.Null(defaults.DefaultConfigForOffsetLayer(2));
            Assert.True(defaults.DefaultTargetForOffsetLayer(2).TargetInfo.IsAdditive);

            var handler = root.InjectResolveType<ICameraHandlerSource>().CameraHandler;
            handler.RequestOverride();
            var layer = handler.GetComponentsInChildren<CameraSimulation>().Single(s => s.name == "Layer 1");
            var fallback = layer.GetComponent<CameraOverrideHandle>();
            Assert.Equal(int.MinValue, fallback.Priority);
            Assert.Same(defaults.DefaultConfigForOffsetLayer(1), fallback.Config);
        }

        [Fact]
        public void FramingMathTurnsARectIntoATargetAPoseAndCorners()
        {
            TestHost.Start();
            var t = new GameObject("frame").transform;
            t.position = new Vector3(1, 2, 3);
            t.rotation = Quaternion.Euler(90, 0, 0);
            var rect = new Rect(-8, -4.5f, 16, 9);

            var info = CameraUtility.GetTargetInfo(rect, t);
            Near(t.position, info.CapturePosition);
            Assert.Equal(16f / 9f, info.CaptureAspect, 4);
            Assert.Equal(Mathf.Sqrt(16 * 16 + 9 * 9), info.CaptureDiagonal, 3);

            // A camera of the same aspect sees the rect's height through its field of view; a narrower one fits its width.
            var heading = new CameraHeading(info, 60f, 16f / 9f);
            var height = 4.5f / Mathf.Tan(30f * Mathf.Deg2Rad);
            Near(t.position + Vector3.up * height, heading.CameraPosition);
            Assert.Equal(4.5f, CameraUtility.CalculateOrthographicSize(info, 16f / 9f), 3);
            Assert.Equal(8f, CameraUtility.CalculateOrthographicSize(info, 1f), 3);
            Assert.True(new CameraHeading(info, 60f, 1f).CameraPosition.y > heading.CameraPosition.y);

            var corners = CameraUtility.LocalPlaneToWorldVerts(rect, t);
            Near(new Vector3(-7, 2, -1.5f), corners[0]);
            Near(new Vector3(9, 2, 7.5f), corners[3]);
            var bounds = CameraUtility.LocalPlaneToWorldBounds(rect, t);
            Near(new Vector3(16, 0, 9), bounds.size);

            var go = new GameObject("rt", typeof(RectTransform));
            go.transform.position = t.position;
            go.transform.rotation = t.rotation;
            ((RectTransform)go.transform).sizeDelta = new Vector2(16, 9);
            var fromRect = go.AddComponent<RectTransformCameraTarget>().TargetInfo;
            Near(info.CapturePosition, fromRect.CapturePosition);
            Assert.Equal(info.CaptureDiagonal, fromRect.CaptureDiagonal, 3);
            Assert.Equal(info.CaptureAspect, fromRect.CaptureAspect, 3);
            // A target with no RectTransform frames its own position as a point.
            var spot = new GameObject("spot").AddComponent<RectTransformCameraTarget>();
            spot.transform.position = t.position;
            Near(t.position, new CameraHeading(spot.TargetInfo, 60f, 16f / 9f).CameraPosition);
            Assert.Equal(0f, CameraUtility.CalculateOrthographicSize(spot.TargetInfo, 16f / 9f));

            var damper = new DALRARA.SwitchBlade.Util.NumberSpringDamper();
            DALRARA.SwitchBlade.Util.CameraUtilityExtensions.SetFromCameraDimension(damper, new CameraConfigDimension(0.4f, 7f));
            Assert.Equal(0.4f, damper.SmoothTime);
            Assert.Equal(7f, damper.MaxSpeed);
        }
        // The combat scene as loading it would give: an arena floor, spawn points, the CombatEncounter root with the pending encounter set.
        static CombatEncounter Fight()
        {
            TestHost.Boot();
            var asset = Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish");
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(asset.GenerateRandomizedCombatEncounter());
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.size = new Vector3(40, 1, 30);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            var root = new GameObject("CombatEncounter");
            for (int i = 0; i < 4; i++)
            {
                var point = new GameObject("Spawn" + i).AddComponent<PlayerSpawnPoint>();
                point.transform.SetParent(root.transform);
                point.IsFriendlySpawnPoint = i < 2;
                point.transform.position = new Vector3(i * 3f, i * 0.1f, 0f);
            }
            var encounter = root.AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(40, 0.05f);
            return encounter;
        }

        static GameObject Child(CombatEncounter encounter, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(encounter.transform);
            return go;
        }

        [Fact]
        public void TheCombatCameraChasesTheScrollAgentCenteredOnTheSelectedPlayer()
        {
            var encounter = Fight();
            NoExceptions();
            var agent = Object.FindObjectOfType<ScrollAgent>();
            var player = encounter.InjectResolveType<CombatSelectionController>().SelectedPlayer;
            Near(player.transform.position, agent.transform.position);

            var camera = Camera.main;
            var target = agent.GetComponentInChildren<SlugThreeCameraTarget>();
            Near(CameraHeading.FromTargetInfo(camera, target.Property.TargetInfo).CameraPosition, camera.transform.position, 0.05f);
            Assert.Equal(60f, camera.transform.eulerAngles.x, 0);

            // The scroll agent stays inside the arena, flattened to the highest spawn point.
            var bounds = encounter.InjectResolveType<IScrollAgentBoundsService>().LevelBounds;
            Assert.Equal(0.3f, bounds.center.y, 4);
            Assert.Equal(0f, bounds.size.y);
            Assert.True(bounds.max.x > 20f);
            agent.GetComponent<CenterOnLastHumanPlayer>().enabled = false;
            agent.FocusOn(new Vector3(500, 0, -500));
            Assert.Equal(bounds.max.x, agent.transform.position.x, 3);
            Assert.Equal(bounds.min.z, agent.transform.position.z, 3);
        }

        [Fact]
        public void AimingLeadsTheScrollAgentAndAShiftLeavesTheCameraWhereItIsThenEasesItOver()
        {
            var encounter = Fight();
            var agent = Object.FindObjectOfType<ScrollAgent>();
            var controller = encounter.InjectResolveType<CombatSelectionController>();
            var player = controller.SelectedPlayer;
            var indicator = new GameObject("indicator");
            var renderer = Child(encounter, "CameraRenderer").AddComponent<CameraRenderer>();
            renderer.ScrollAgent = agent;
            renderer.ActiveWhileDragging = indicator;
            EngineLoop.RunFrame();
            Assert.False(indicator.activeSelf);

            var camera = Camera.main;
            var drag = player.GetComponentInChildren<DragHandler>();
            drag.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = camera.WorldToScreenPoint(player.transform.position + new Vector3(0.5f, 0f, 0f)) });
            drag.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = camera.WorldToScreenPoint(player.transform.position + new Vector3(5f, 0f, 0f)) });
            EngineLoop.RunFrame();
            var aim = controller.PlayerAimResult.Value.AimDirection;
            Assert.True(aim.x < -0.5f);
            Near(player.transform.position + aim, agent.transform.position);
            drag.OnEndDrag(null);

            agent.GetComponent<CenterOnLastHumanPlayer>().enabled = false;
            var before = camera.transform.position;
            encounter.InjectResolveType<CombatScrollService>().ShiftTo(new Vector3(-10, 0, 5));
            Near(new Vector3(-10, 0, 5), agent.transform.position);
            Near(before, camera.transform.position);
            EngineLoop.RunFrames(60, 0.05f);
            var target = agent.GetComponentInChildren<SlugThreeCameraTarget>();
            Near(CameraHeading.FromTargetInfo(camera, target.Property.TargetInfo).CameraPosition, camera.transform.position, 0.05f);
            NoExceptions();
        }

        [Fact]
        public void FramingActiveCombatantsCoversEveryTargetAndAnActionJumpsTheCameraToItsTarget()
        {
            var encounter = Fight();
            var go = Child(encounter, "Frame");
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(1, 1);
            go.AddComponent<FrameActiveCombatants>();
            var target = go.AddComponent<SlugThreeCameraTarget>();
            EngineLoop.RunFrame();
            var rect = (RectTransform)go.transform;
            var targets = new System.Collections.Generic.List<IShotTarget>();
            encounter.InjectResolveType<CombatState>().ListTargets(targets);
            Assert.True(targets.Count >= 3);
            foreach (var t in targets)
            {
                var c = t.TargetCollider.bounds.center;
                Assert.True(Mathf.Abs(c.x - rect.position.x) < rect.sizeDelta.x / 2 && Mathf.Abs(c.z - rect.position.z) < rect.sizeDelta.y / 2);
            }

            var responder = Child(encounter, "OnAction").AddComponent<OnActionJumpToCameraTarget>();
            responder.CameraTarget = target;
            responder.DispatchEvent();
            var camera = Camera.main;
            Near(CameraHeading.FromTargetInfo(camera, target.Property.TargetInfo).CameraPosition, camera.transform.position);
            Assert.Equal(90f, camera.transform.eulerAngles.x, 0);
            NoExceptions();
        }
        // The world map scene: a path through three control points with two waypoints, a scrolling plate, a scroll agent, then the WorldGraph root.
        [Fact]
        public void TheWorldMapScrollBoundsWrapThePathNodesWithPaddingAndPlateMarginsAtTheHighestWaypoint()
        {
            TestHost.Boot();
            UnityEngine.SceneManagement.SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Curvy").AddComponent<FluffyUnderware.Curvy.CurvyGlobalManager>();
            var spline = new GameObject("Path", typeof(FluffyUnderware.Curvy.CurvySpline), typeof(WorldGraphPathSpline));
            var points = new[] { new Vector3(0, 0, 0), new Vector3(5, 2, 4), new Vector3(10, 0, 8) }.Select((p, i) =>
            {
                var cp = new GameObject("CP" + i).AddComponent<FluffyUnderware.Curvy.CurvySplineSegment>();
                cp.transform.SetParent(spline.transform);
                cp.transform.position = p;
                return cp;
            }).ToArray();
            var start = new GameObject("Start").AddComponent<WorldGraphWaypoint>();
            start.Location = points[0];
            start.GraphNodeID = Resources.Load<IDWorldGraphNode>("Data/WorldGraphNodes/StartWaypoint");
            var hill = new GameObject("Hill").AddComponent<WorldGraphWaypoint>();
            hill.Location = points[1];
            hill.GraphNodeID = new IDWorldGraphNode { name = "Hill" };
            var plate = new GameObject("Plate").AddComponent<WorldGraphScrollingPlate>();
            plate.Margins = new FloatRectOffset(0f) { Left = 3f };
            var graph = new GameObject("WorldGraph").AddComponent<WorldGraph>();
            var agent = new GameObject("ScrollAgent").AddComponent<ScrollAgent>();
            agent.transform.SetParent(graph.transform);
            EngineLoop.RunFrames(3);
            NoExceptions();

            var bounds = graph.InjectResolveType<IScrollAgentBoundsService>().LevelBounds;
            Assert.Equal(2f, bounds.center.y, 4);
            Assert.Equal(0f, bounds.size.y);
            Assert.Equal(-4f, bounds.min.x, 3);
            Assert.Equal(11f, bounds.max.x, 3);
            Assert.Equal(-1f, bounds.min.z, 3);
            Assert.Equal(9f, bounds.max.z, 3);
            Assert.Same(agent, graph.InjectResolveType<ScrollAgent>());
            agent.FocusOn(new Vector3(-50, 0, 50));
            Near(new Vector3(-4, 0, 9), agent.transform.position);

            var frame = new DALRARA.SwitchBlade.Util.CoordinateServiceXY(new Rect(0, 0, 10, 8), new Vector2(16, 9));
            Assert.Equal(new Vector3(3, 4, 0), frame.FrameToWorld(new Vector2(3, 4)));
            Assert.Equal(new Vector2(3, 4), frame.WorldToFrame(new Vector3(3, 4, 7)));
        }
    }
}
