using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using FluffyUnderware.Curvy;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class WorldMapTests
    {
        const string Start = "StartWaypoint";
        static readonly Vector3 Offset = WGCombatEncounter.GraphOffset;
        static WorldGraphScene ThisScene => Resources.Load<WorldGraphScene>("Data/WorldGraphScenes/WorldGraph");
        static readonly WorldGraphScene Cavern = new WorldGraphScene { name = "Cavern" };

        static IDWorldGraphNode Id(string name) =>
            name == Start ? Resources.Load<IDWorldGraphNode>("Data/WorldGraphNodes/" + Start) : new IDWorldGraphNode { name = name };

        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        // Scene content a designer places: splines through control points, waypoints on control points, connections.
        static CurvySplineSegment[] Spline(params Vector3[] points)
        {
            var spline = new GameObject("Path", typeof(CurvySpline), typeof(WorldGraphPathSpline));
            return points.Select(p =>
            {
                var cp = new GameObject("CP").AddComponent<CurvySplineSegment>();
                cp.transform.SetParent(spline.transform);
                cp.transform.position = p;
                return cp;
            }).ToArray();
        }

        static CurvySplineSegment[] Line(params float[] xs) => Spline(xs.Select(x => new Vector3(x, 0, 0)).ToArray());

        static void Waypoint(CurvySplineSegment at, string id)
        {
            var w = new GameObject("Waypoint").AddComponent<WorldGraphWaypoint>();
            w.Location = at;
            w.GraphNodeID = id == null ? null : Id(id);
        }

        static void Connect(params CurvySplineSegment[] points)
        {
            var c = new GameObject("Connection").AddComponent<CurvyConnection>();
            c.transform.SetParent(Object.FindObjectOfType<CurvyGlobalManager>().transform);
            c.ControlPoints.AddRange(points);
        }

        // The host's part: boot, load the map scene with its content, and create its WorldGraph.
        internal static WorldGraph OpenMap(Action content, Action<GameObject> onGraph = null)
        {
            TestHost.Boot();
            SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            return MapScene(content, onGraph);
        }

        // The map scene's root objects as loading it gives them: its camera looking down on the map, the splines' manager, its content
        // and the WorldGraph.
        internal static WorldGraph MapScene(Action content, Action<GameObject> onGraph = null)
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(7.5f, 40, 15);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            new GameObject("Curvy").AddComponent<CurvyGlobalManager>();
            content();
            var go = new GameObject("WorldGraph");
            onGraph?.Invoke(go);
            var graph = go.AddComponent<WorldGraph>();
            EngineLoop.RunFrames(3);
            return graph;
        }

        // The story's map: the waypoints MainStory names along the path from the cave mouth to the exit, and across the river the far
        // shore, which only the ferry reaches.
        internal static void StoryWaypoints()
        {
            var path = Line(-5, 0, 5, 10, 15, 20);
            var ids = new[] { "CaveMouth", Start, "Campsite", "Ambush", "Ferry", "Exit" };
            for (int i = 0; i < ids.Length; i++) Waypoint(path[i], ids[i]);
            Waypoint(Spline(new Vector3(0, 0, 30), new Vector3(5, 0, 30))[0], "FarShore");
        }

        // The story's map after a start in which the fight at the ambush was won.
        static void StoryWaypointsPastTheFight()
        {
            StoryWaypoints();
            Stories.RecreateStory("MainStory");
            using (var e = Stories.GetCompletableStoryElement("MainStory", "MainStoryFight")) e.CompleteStoryElement();
        }

        // Start -- Gate -- Far -- an anonymous waypoint, along x.
        static WorldGraph OpenLine() => OpenMap(OpenLineContent);

        static void OpenLineContent()
        {
            var cps = Line(0, 5, 10, 15);
            Waypoint(cps[0], Start);
            Waypoint(cps[1], "Gate");
            Waypoint(cps[2], "Far");
            Waypoint(cps[3], null);
        }

        static T Get<T>(WorldGraph graph) => graph.InjectResolveType<T>();
        static WGStoryManager Stories => TestHost.Resolve<WGStoryManager>();
        static WorldPlayerCharacter Player => Object.FindObjectOfType<WorldPlayerCharacter>();
        static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.05f;

        // Job 1
        [Fact]
        public void TheMapBootsOnItsStoryWithThePlayerAtTheSavedWaypoint()
        {
            var graph = OpenLine();
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal("WorldGraph", graph.SceneId);
            Assert.Equal("MainStory", graph.StoryId);
            Assert.Equal(Vector3.zero, Player.transform.position);
            var navBar = GameObject.Find("NavigationBar(Clone)");
            Assert.NotNull(navBar.GetComponent<NavigationBar>());
            Assert.NotNull(navBar.GetComponent<SlugThreePlacementIdProvider>());
            Assert.NotNull(GameObject.Find("LineDrawer(Clone)"));
            Assert.Equal(int.MinValue, GameObject.Find("DefaultSoundtrack").GetComponent<SoundtrackOverride>().Priority);
            var state = Get<WorldGraphState>(graph);
            Assert.All(new[] { Start, "Gate", "Far" }, id => Assert.NotNull(state.GetWaypoint(id)));
            Assert.True(state.IsWaypointSelected(Start));
        }

        [Fact]
        public void ThePendingLocaleWinsOverTheSavedOneAndTheDebugOverrideIsIgnoredInAReleaseBuild()
        {
            var graph = OpenMap(() =>
            {
                var cps = Line(0, 5);
                Waypoint(cps[0], Start);
                Waypoint(cps[1], "Gate");
                TestHost.Resolve<PendingWorldGraph>().SetPendingLocale(new PlayerLocale("WorldGraph", "SideStory", Start, "Gate"));
            });
            Assert.Equal("SideStory", graph.StoryId);
            Assert.Equal("Gate", graph.InitialPlayerWaypoint);
            Assert.Equal(new Vector3(5, 0, 0), Player.transform.position);
            graph = OpenMap(() => Waypoint(Line(0, 5)[1], "Gate"), go =>
            {
                var o = go.AddComponent<WorldGraphDebugOverride>();
                o.Story = new IDStory { name = "SideStory" };
                o.SpawnPoint = Id("Gate");
            });
            Assert.Equal("MainStory", graph.StoryId);
            Assert.Equal(Start, graph.InitialEntranceWaypoint);
        }

        [Theory]
        [InlineData("Elsewhere", "MainStory", Start, "No WorldGraphScene")]
        [InlineData("WorldGraph", null, Start, "Could not find a Story")]
        [InlineData("WorldGraph", "MainStory", null, "Could not find an entrance")]
        public void TheMapRefusesToOpenWithoutItsSceneStoryOrEntrance(string scene, string story, string entrance, string message)
        {
            TestHost.Boot();
            SceneManager.LoadScene(scene);
            EngineLoop.RunFrame();
            TestHost.Resolve<PendingWorldGraph>().SetPendingLocale(new PlayerLocale("WorldGraph", story, entrance, null));
            new GameObject("WorldGraph").AddComponent<WorldGraph>();
            EngineLoop.RunFrame();
            Assert.Contains(message, EngineLoop.Exceptions[0].Message);
        }

        [Fact]
        public void ASnapshotLockFreezesTheStoryUntilFinishedAndTheLocaleIsSaved()
        {
            var graph = OpenLine();
            var lens = graph.RequestLockStorySnapshot();
            using (var story = Stories.GetCompletableStory("MainStory")) story.CompleteStory();
            Assert.Equal(WGStoryState.InProgress, graph.Observer.GetStoryState("MainStory"));
            graph.TryTakeStorySnapshot();
            Assert.Equal(WGStoryState.InProgress, TestHost.Resolve<PendingWorldGraph>().PeekPendingSnapshot().GetStoryState("MainStory"));
            lens.Finish();
            Assert.Equal(WGStoryState.Completed, graph.Observer.GetStoryState("MainStory"));
            graph.UpdateWaypoint(Start, "Far");
            Assert.Equal(new PlayerLocale("WorldGraph", "MainStory", Start, "Far"), new PlayerInformationService(TestHost.Resolve<WorldConstants>()).Locale);
        }

        [Fact]
        public void AMapOpenedOnAnOldSnapshotShowsTheCurrentStoryAfterTheUpdateDelay()
        {
            var graph = OpenMap(() =>
            {
                Waypoint(Line(0, 5)[0], Start);
                Stories.RecreateStory("MainStory");
                TestHost.Resolve<PendingWorldGraph>().SetPendingSnapshot(Stories.CreateSnapshot());
                using (var element = Stories.GetCompletableStoryElement("MainStory", "Chest")) element.CompleteStoryElement();
            });
            Assert.False(graph.Observer.GetStoryElementIsComplete("MainStory", "Chest"));
            EngineLoop.RunFrames(60);
            Assert.True(graph.Observer.GetStoryElementIsComplete("MainStory", "Chest"));
            Assert.False(graph.NeedsTransitionToCurrentStoryState());
        }

        // Job 2
        [Fact]
        public void ThePathGraphAnswersForTheWaypointsAndBlocksBeyondALockedOne()
        {
            var graph = OpenLine();
            var generator = Get<WorldGraphGenerator>(graph);
            var state = Get<WorldGraphState>(graph);
            int refreshed = 0;
            generator.OnBlockingInfoRefreshed += () => refreshed++;
            Assert.True(generator.TryGetPositionForWaypoint("Far", out var far));
            Assert.Equal(new Vector3(10, 0, 0), far);
            Assert.False(generator.TryGetPositionForWaypoint("Nowhere", out _));
            Assert.True(generator.CheckWaypointExists("Gate") && !generator.CheckWaypointExists("Nowhere"));
            Assert.Equal(new Vector3(15, 0, 0), Assert.Single(generator.AnonymousWaypoints));
            Assert.True(generator.IsWaypointWalkable("Far"));
            var lens = state.CreateLockNavigationLens("Gate");
            EngineLoop.RunFrames(2);
            Assert.True(generator.IsWaypointWalkable(Start) && generator.IsWaypointWalkable("Gate"));
            Assert.False(generator.IsWaypointWalkable("Far"));
            Assert.Equal(1, refreshed);
            Assert.False(state.TryTravelToWaypoint(far, "Far"));
            Assert.True(state.TryTravelToWaypoint(new Vector3(5, 0, 0), "Gate"));
            lens.Finish();
            EngineLoop.RunFrames(2);
            Assert.True(generator.IsWaypointWalkable("Far"));
            Assert.Equal(2, refreshed);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AConnectionLinksEachSplineThroughItsOwnPeripheralNode()
        {
            var graph = OpenMap(() =>
            {
                var a = Line(0, 10);
                var b = Spline(new Vector3(10, 0, 1), new Vector3(10, 0, 10));
                Connect(a[1], b[0]);
                Waypoint(a[0], Start);
            });
            var nodes = new List<GraphNode>();
            Get<WorldGraphGenerator>(graph).Graph.GetNodes(n => { nodes.Add(n); return true; });
            var end = (PointNode)nodes.Single(n => n.position == (Int3)new Vector3(10, 0, 0));
            Assert.Equal(2, end.connections.Length);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheRefreshFailsWhenItsOriginWaypointIsNotInTheScene()
        {
            var generator = Get<WorldGraphGenerator>(OpenLine());
            Exception failure = null;
            generator.RefreshWithBlockingInfo(new WorldGraphUpdatableData("Nowhere")).Fail(e => failure = e);
            Assert.Contains("'Nowhere' not found", failure.Message);
            Assert.True(generator.IsWaypointWalkable("Far"));
        }

        [Fact]
        public void AnUnknownWaypointThatOpensMarksTheBlockingInfoDirty()
        {
            var data = new WorldGraphUpdatableData(Start);
            data.SetWaypointBlocking("Far", false);
            Assert.True(data.IsDirty && !data.IsBlockingNode("Far"));
        }

        // Job 3
        // A tap at a node's place on screen.
        static void Click(WorldGraphNode node) => TestHost.Tap((Vector2)Camera.main.WorldToScreenPoint(node.transform.position));

        [Fact]
        public void ClickingANodeWalksThePlayerThereAlongThePath()
        {
            var graph = OpenLine();
            var state = Get<WorldGraphState>(graph);
            var player = Player;
            var destinations = new List<WorldPlayerCharacter.DestinationEvent>();
            player.OnUpdateDestination += destinations.Add;
            int walks = 0;
            player.GetComponentInChildren<CharacterRenderer>().OnWalk.AddListener(() => walks++);
            var zone = new GameObject("Zone").AddComponent<WorldCharacterContactSensor>(); // a zone of the scene at Far
            zone.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            zone.transform.position = new Vector3(10, 0, 0);
            Click(state.GetWaypoint("Far"));
            EngineLoop.RunFrames(30);
            Assert.Equal(WorldPlayerCharacter.MoveType.Walk, player.CurrentMoveType);
            Assert.InRange(player.transform.position.x, 0.1f, 9.9f);
            EngineLoop.RunFrames(300);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(new Vector3(10, 0, 0), Assert.Single(destinations).Location);
            Assert.Equal(WorldPlayerCharacter.MoveType.Walk, destinations[0].MoveType);
            Assert.Equal(1, walks);
            Assert.Null(player.CurrentMoveType);
            Assert.True(Near(new Vector3(10, 0, 0), player.transform.position));
            Assert.True(state.IsWaypointSelected("Far"));
            Assert.Equal("Far", TestHost.Resolve<PlayerInformationService>().Locale.CurrentWaypointId);
            Assert.Equal(player.transform.position, Get<IWorldPlayerCharacterDelegate>(graph).RespawnPosition);
            Assert.True(Near(player.transform.position, Object.FindObjectOfType<MoveReticuleRenderer>().transform.position));
            Assert.True(zone.PlayerIsTouching(player));
            var unused = new GameObject("Eli").AddComponent<CharacterRenderer>(); // disabled from the start, it goes without ever starting
            unused.enabled = false;
            Object.Destroy(unused.gameObject);
            EngineLoop.RunFrame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AReticulesSeparateTargetFloatsToTheDestination()
        {
            var graph = OpenLine();
            var state = Get<WorldGraphState>(graph);
            var reticule = new GameObject("Reticule").AddComponent<MoveReticuleRenderer>();
            reticule.transform.SetParent(graph.transform);
            reticule.PositionWithCharacter = new GameObject("Art").transform;
            EngineLoop.RunFrame();
            Click(state.GetWaypoint("Gate"));
            EngineLoop.RunFrames(30);
            Assert.True(Near(new Vector3(5, 0, 0), reticule.PositionWithCharacter.position));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ATapOrADragOnTheGroundWalksThePlayerThere()
        {
            var graph = OpenMap(() =>
            {
                OpenLineContent();
                var ground = new GameObject("Ground", typeof(WorldNavSelectable), typeof(WorldInputController)).AddComponent<BoxCollider>();
                ground.gameObject.layer = LayerMask.NameToLayer("Navigation");
                ground.size = new Vector3(40, 1, 40);
                ground.transform.position = new Vector3(0, -0.5f, 0);
            });
            Camera.main.transform.position = new Vector3(7, 20, 0);
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            var player = Player;
            TestHost.Tap(Camera.main.WorldToScreenPoint(new Vector3(7, 0, 0.5f)));
            EngineLoop.RunFrames(200);

            Assert.True(Near(new Vector3(7, 0, 0), player.transform.position));
            TestHost.Drag(Camera.main.WorldToScreenPoint(new Vector3(8, 0, 0.8f)), Camera.main.WorldToScreenPoint(new Vector3(13, 0, -0.5f)), 60);
            Assert.InRange(player.transform.position.x, 10f, 13f);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ADoubleClickCruisesAndExtendsThePathBeyondTheNodeUnlessItIsADeadEnd()
        {
            var state = Get<WorldGraphState>(OpenLine());
            var player = Player;
            var cruises = new List<WorldPlayerCharacter.CruiseEvent>();
            player.OnCruise += cruises.Add;
            Click(state.GetWaypoint("Gate"));
            Click(state.GetWaypoint("Gate"));
            EngineLoop.RunFrames(2);
            Assert.Equal(WorldPlayerCharacter.MoveType.SlowCruise, player.CurrentMoveType);
            Assert.Equal(new Vector3(1, 0, 0), cruises.Last().Direction);
            Assert.Equal(Quaternion.LookRotation(Vector3.right), Object.FindObjectOfType<MoveReticuleRenderer>().RotateWithCruise.rotation);
            EngineLoop.RunFrames(300);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.True(Near(new Vector3(15, 0, 0), player.transform.position));
            Click(state.GetWaypoint(Start));
            Click(state.GetWaypoint(Start));
            EngineLoop.RunFrames(300);
            Assert.True(Near(Vector3.zero, player.transform.position));
        }

        [Fact]
        public void ACruiseExtendsAlongTheBranchThatContinuesItsDirection()
        {
            var graph = OpenMap(() =>
            {
                var a = Line(0, 5, 10);
                var side = Spline(new Vector3(10, 0, 0), new Vector3(10, 0, 1));
                var ahead = Spline(new Vector3(10, 0, 0), new Vector3(20, 0, 5));
                Connect(a[2], side[0], ahead[0]);
                Waypoint(a[0], Start);
                Waypoint(a[1], "Gate");
            });
            Get<IWorldGraphNodeSelectionDelegate>(graph).TryRunToWaypoint(new Vector3(5, 0, 0), "Gate");
            EngineLoop.RunFrames(400);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.True(Near(new Vector3(20, 0, 5), Player.transform.position));
        }

        [Fact]
        public void TheInputControllerReportsDoubleClicksAndDrags()
        {
            TestHost.Start();
            var input = new GameObject("Input").AddComponent<WorldInputController>();
            var clicks = new List<WorldInputController.ClickResult>();
            input.OnClick.AddListener(clicks.Add);
            TestHost.Drag(input.gameObject, new Vector2(3, 4), new Vector2(5, 6));
            Assert.Null(input.DraggedScreenPosition);
            TestHost.Tap(input.gameObject);
            EngineLoop.RunFrame();
            TestHost.Tap(input.gameObject);
            EngineLoop.RunFrame();
            TestHost.Tap(input.gameObject);
            EngineLoop.RunFrame(0.5f);
            TestHost.Tap(input.gameObject, new Vector2(7, 8));
            var taps = clicks.Where(c => c.ResultType == WorldInputController.ClickResultType.PointerClick);
            Assert.Equal(new[] { false, true, false, false }, taps.Select(c => c.IsDoubleClick));
            Assert.Equal((new Vector2(3, 4), new Vector2(7, 8)), (clicks[0].ScreenCoordinates, taps.Last().ScreenCoordinates));
            Assert.Equal(WorldInputController.ClickResultType.PointerDown, clicks[0].ResultType);
        }

        // Job 4
        static WorldGraphWaypointInScene At(WorldGraphScene scene, string waypoint) =>
            new WorldGraphWaypointInScene { Scene = scene, Waypoint = Id(waypoint) };

        static WorldGraphTransitionLocale Locale(WorldGraphScene scene, string waypoint) =>
            new WorldGraphTransitionLocale { Scene = scene, Origin = Id(waypoint), Waypoint = Id(waypoint) };

        // A story element as a story prefab holds it, populated as WGStory does, under the map's container.
        static void Populate<T>(WorldGraph graph, Action<T> setup, string element = "Element") where T : Component
        {
            var go = new GameObject(element);
            go.transform.SetParent(graph.transform);
            var populator = go.AddComponent<T>();
            setup(populator);
            go.InitializeChildren();
            if (populator is IWGStoryPopulator p) p.PopulateWorldGraph(new StoryElementWrapper(Stories, "MainStory", element));
            else ((IWGStatelessStoryPopulator)populator).PopulateWorldGraph();
        }

        static T Node<T>(string waypoint) where T : Component, IWaypointProvider =>
            Assert.Single(Object.FindObjectsOfType<T>().Where(n => n.WaypointId == waypoint));

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void TheStoryPrefabFillsTheMapAndAStoryNotInProgressStartsAfresh(bool completed, bool lootTaken)
        {
            OpenMap(() =>
            {
                Waypoint(Line(0, 5)[0], Start);
                Stories.RecreateStory("MainStory");
                using (var e = Stories.GetCompletableStoryElement("MainStory", "MainStoryChest")) e.CompleteStoryElement();
                if (completed) using (var s = Stories.GetCompletableStory("MainStory")) s.CompleteStory();
            });
            var loot = Node<GraphLootNode>(Start);
            Assert.Equal(Offset, loot.transform.position);
            Assert.Equal("MainStoryChest", loot.StoryElementId);
            Assert.Equal(lootTaken, Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryChest"));
            Assert.Equal(!lootTaken, loot.IsLootAvailable);
            Assert.Equal(!lootTaken, loot.GetComponent<LootNodeAvailabilityObserver>().ActiveWhenIncomplete[0].activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EachPopulatorPlacesItsNodeAtItsWaypointInThisSceneOnly()
        {
            var graph = OpenLine();
            Populate<WGTransport>(graph, t => { t.FromLocation = Locale(ThisScene, "Gate"); t.ToLocation = Locale(Cavern, "Hole"); });
            var transport = Node<GraphTransport>("Gate");
            Assert.Equal(new PlayerLocale("Cavern", "MainStory", "Hole", "Hole"), transport.Locale);
            Assert.Equal(new Vector3(5, 0, 0), transport.transform.position);
            Populate<WGEntryExit>(graph, t =>
            {
                t.GlobalWaypoint = Locale(Cavern, "Hole");
                t.EntranceLocation = Locale(ThisScene, Start);
                t.ExitLocation = At(ThisScene, "Far");
            });
            Assert.False(Node<GraphTransport>(Start).CompleteCurrentStory);
            Assert.True(Node<GraphTransport>("Far").CompleteCurrentStory);
            Populate<WGChapterAndPatrol>(graph, t =>
            {
                t.ChapterId = new IDStory { name = "Chapter1" };
                t.StartLocation = Locale(Cavern, "Hole");
                t.Location = At(ThisScene, "Far");
            });
            var chapter = Node<GraphChapterAndPatrol>("Far");
            Assert.Equal(new PlayerLocale("Cavern", "Chapter1", "Hole", "Hole"), chapter.Chapter);
            Assert.Null(chapter.Patrol);
            Populate<WGConversation>(graph, t => t.Location = At(ThisScene, "Gate"));
            Assert.Equal(new Vector3(5, 0, 0) + Offset, Node<GraphConversation>("Gate").transform.position);
            Populate<WGLoot>(graph, t => t.Location = At(Cavern, "Gate"));
            Populate<WGConversation>(graph, t => t.Location = At(ThisScene, "Nowhere"));
            Assert.Single(Object.FindObjectsOfType<GraphLootNode>());
            Assert.Single(Object.FindObjectsOfType<GraphConversation>());
            Populate<WGOverrideSoundtrack>(graph, t => t.InScenes.Add(Cavern));
            Populate<WGSpawnPrefabInScenes>(graph, t => t.Prefab = new GameObject("Decor"));
            Populate<WGOverrideSoundtrack>(graph, t => { });
            Assert.Equal(2, Object.FindObjectsOfType<SoundtrackOverride>().Count(o => o.Priority == -int.MaxValue)); // MainStory's and the last one
            Assert.NotNull(GameObject.Find("Decor(Clone)"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Job 5
        static DialogActivator Dialog()
        {
            var go = new GameObject("Dialog");
            var line = go.AddComponent<DialogFactory>();
            line.Character = Resources.Load<SpineCharacter>("Data/SpineCharacters/Eli");
            line.LocalizedStringId = "dialog_hello";
            return go.AddComponent<DialogActivator>();
        }

        static Animator Animate(GameObject go, string parameter)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { parameters = new[] { new AnimatorControllerParameter { name = parameter } } };
            return animator;
        }

        [Fact]
        public void ANodeShowsLockedCustomOrBasicArtFromItsWaypointsLenses()
        {
            var state = Get<WorldGraphState>(OpenLine());
            var gate = state.GetWaypoint("Gate");
            var far = state.GetWaypoint("Far");
            int changes = 0;
            far.OnNodeArtChanged += () => changes++;
            var lockedAnim = Animate(far.gameObject, "IsLocked");
            far.IsLocked = new AnimParameterSelector { Parent = lockedAnim, Name = "IsLocked" };
            var start = state.GetWaypoint(Start).gameObject;
            start.AddComponent<PlayerIsOnNodeObserver>().OnPlayerPresent = new AnimParameterSelector { Parent = Animate(start, "Here"), Name = "Here" };
            var blocking = gate.gameObject.AddComponent<WaypointBlockingLens>();
            var paint = gate.gameObject.AddComponent<WaypointMaterialLens>();
            var materials = new[] { new Material() };
            SetField(paint, "MaterialsToApply", materials);
            EngineLoop.RunFrames(3);
            Assert.True(far.LockedNodeArt.activeSelf && lockedAnim.GetBool("IsLocked"));
            Assert.True(start.GetComponent<Animator>().GetBool("Here"));
            Assert.False(far.NodeArt.activeSelf);
            Assert.Equal(1, changes);
            Assert.True(gate.CustomNodeArt.activeSelf);
            Assert.Equal(materials, gate.CustomNodeArt.GetComponent<Renderer>().sharedMaterials);
            blocking.enabled = false;
            paint.enabled = false;
            EngineLoop.RunFrames(3);
            Assert.True(far.NodeArt.activeSelf && gate.NodeArt.activeSelf);
            Assert.False(far.LockedNodeArt.activeSelf || gate.CustomNodeArt.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnObscuredNodeFadesItsArtAndReportsIt()
        {
            var graph = OpenLine();
            Populate<WGConversation>(graph, t => t.Location = At(ThisScene, "Far"));
            var node = Node<GraphConversation>("Far");
            var fader = node.gameObject.AddComponent<GraphNodeVisibilityFader>();
            var obscured = node.gameObject.AddComponent<GraphNodeObscuredObserver>();
            Get<WorldGraphState>(graph).CreateLockNavigationLens("Gate");
            EngineLoop.RunFrames(120);
            Assert.True(obscured.IsObscured);
            Assert.True(fader.FadeNumber > 0.99f);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The player walks to a story element's waypoint by tapping its node; its node's button shows while they stand there.
        internal static GameObject WalkTo<T>(string waypoint) where T : Component, IWaypointProvider
        {
            var state = Object.FindObjectOfType<WorldGraphState>();
            var button = Node<T>(waypoint).GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "Button").gameObject;
            Assert.Equal(state.IsWaypointSelected(waypoint), button.GetComponent<Animator>().GetBool("PlayerIsPresent"));
            Click(state.GetWaypoint(waypoint));
            for (int i = 0; i < 900 && !state.IsWaypointSelected(waypoint); i++) EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.True(button.GetComponent<Animator>().GetBool("PlayerIsPresent"));
            return button;
        }

        static void Shows(string name, string line)
        {
            EngineLoop.RunFrame();
            var entry = TestHost.Resolve<DialogQueue>().Content.GetComponentInChildren<DialogEntry>();
            Assert.Equal((name, line), (entry.CharacterName.text, entry.Dialog.text));
        }

        internal static void TapDialog() => TestHost.Tap(TestHost.Resolve<DialogQueue>().Canvas.gameObject);

        [Fact]
        public void TheChestsButtonPaysItsLootAndShowsTheReportUnderASnapshotLockUntilTapped()
        {
            var graph = OpenMap(StoryWaypoints);
            var coins = TestHost.Resolve<PlayerInventory>().CoinBalance;
            var button = WalkTo<GraphLootNode>(Start);
            TestHost.Tap(button);
            Assert.Equal(coins + 100, TestHost.Resolve<PlayerInventory>().CoinBalance);
            Assert.False(graph.Observer.GetStoryElementIsComplete("MainStory", "MainStoryChest"));
            var report = Object.FindObjectOfType<PopulateLootReport>();
            EngineLoop.RunFrame();
            Assert.Equal("+ 100", report.CoinText.text);
            TestHost.Tap(report.gameObject);
            EngineLoop.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<PopulateLootReport>());
            Assert.True(graph.Observer.GetStoryElementIsComplete("MainStory", "MainStoryChest"));
            Assert.False(button.activeInHierarchy);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheFightsButtonStartsTheEncounterItNamesAfterTheBanditsLineAndTheFightBarsTheWayPastIt()
        {
            OpenMap(StoryWaypoints);
            Click(Object.FindObjectOfType<WorldGraphState>().GetWaypoint("Ferry"));
            EngineLoop.RunFrames(60);
            Assert.True(Near(Vector3.zero, Player.transform.position));
            TestHost.Tap(WalkTo<GraphCombatEncounter>("Ambush"));
            Shows("Bandit", "Your slugs or your coins, slinger!");
            Assert.Equal(0, TestHost.Resolve<SlugThreeSceneManager>().TotalTransitionsDuringSession);
            var encounter = Node<GraphCombatEncounter>("Ambush").Encounter;
            TapDialog();
            ScreenTests.RunUntilLoaded(encounter.CombatScene.RuntimePath);
            Assert.Same(encounter, TestHost.Resolve<PendingCombatEncounter>().PeekPendingEncounter());
            Assert.Equal(Resources.Load<EnemyTeam>("Data/Teams/Bandits"), encounter.EnemyTeam);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheFerrysButtonCarriesThePlayerToTheFarShoreWhereTheChaptersButtonStartsIt()
        {
            OpenMap(StoryWaypointsPastTheFight);
            TestHost.Tap(WalkTo<GraphTransport>("Ferry"));
            EngineLoop.RunFrame();
            ScreenTests.RunUntilLoaded("WorldGraph");
            MapScene(StoryWaypoints);
            Assert.True(Near(new Vector3(0, 0, 30), Player.transform.position));
            Assert.NotNull(WalkTo<GraphTransport>("FarShore"));
            TestHost.Tap(WalkTo<GraphChapterAndPatrol>("FarShore"));
            EngineLoop.RunFrame();
            ScreenTests.RunUntilLoaded("WorldGraph");
            Assert.Equal("FirstChapter", MapScene(StoryWaypoints).StoryId);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MarloTalksAtTheCampsiteInTheDevicesLanguageAndTheTalkCompletesItsElement()
        {
            OpenMap(StoryWaypoints);
            var button = WalkTo<GraphConversation>("Campsite");
            TestHost.Tap(button);
            Shows("Marlo", "Eli! You made it through the cave.");
            TapDialog();
            Shows("Eli", "Barely. What lies ahead?");
            TapDialog();
            Shows("Marlo", "Bandits by the river. Keep your slugs close.");
            Assert.False(Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryTalk"));
            TapDialog();
            EngineLoop.RunFrames(2);
            Assert.True(Stories.ObservableStory.GetStoryElementIsComplete("MainStory", "MainStoryTalk"));
            Assert.False(TestHost.Resolve<DialogQueue>().Canvas.gameObject.activeSelf);
            try
            {
                Application.systemLanguage = SystemLanguage.French;
                TestHost.Tap(button);
                Shows("Marlo", "Éli! Tu as traversé la caverne.");
                TapDialog();
                Shows("Éli", "De justesse. Qu'est-ce qui nous attend?");
                TapDialog();
                Shows("Marlo", "Des bandits près de la rivière. Garde tes limaces près de toi.");
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheExitsButtonCompletesTheStoryAndTheMapOpensItAfreshAtTheGlobalWaypoint()
        {
            OpenMap(StoryWaypointsPastTheFight);
            TestHost.Tap(WalkTo<GraphTransport>("Exit"));
            Assert.Equal(WGStoryState.Completed, Stories.ObservableStory.GetStoryState("MainStory"));
            Assert.Equal(WGStoryState.InProgress, TestHost.Resolve<PendingWorldGraph>().PeekPendingSnapshot().GetStoryState("MainStory"));
            EngineLoop.RunFrame();
            ScreenTests.RunUntilLoaded("WorldGraph");
            MapScene(StoryWaypoints);
            Assert.Equal(1, Stories.ObservableStory.GetTotalStoryCompletions("MainStory"));
            Assert.Equal(WGStoryState.InProgress, Stories.ObservableStory.GetStoryState("MainStory"));
            Assert.True(Near(Vector3.zero, Player.transform.position));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AChapterNodeLabelsStartResumeOrReplay()
        {
            var graph = OpenLine();
            Populate<WGChapterAndPatrol>(graph, t =>
            {
                t.ChapterId = new IDStory { name = "Chapter1" };
                t.PatrolId = new IDStory { name = "Patrol1" };
                t.StartLocation = Locale(ThisScene, "Gate");
                t.Location = At(ThisScene, "Far");
            });
            var node = Node<GraphChapterAndPatrol>("Far");
            var text = TestHost.Resolve<DALRARA.SwitchBlade.LocalizationTools.LocalizationService>();
            EngineLoop.RunFrame();
            Assert.Equal(text.GetLocalizedString("button_startChapter", "ui"), node.ChapterDescription.Description);
            Stories.RecreateStory("Chapter1");
            EngineLoop.RunFrame();
            Assert.Equal(text.GetLocalizedString("button_resumeChapter", "ui"), node.ChapterDescription.Description);
            Assert.False(node.ActiveWhenPatrol[0].activeSelf);
            using (var s = Stories.GetCompletableStory("Chapter1")) s.CompleteStory();
            EngineLoop.RunFrame();
            Assert.Equal(text.GetLocalizedString("button_replayChapter", "ui"), node.ChapterDescription.Description);
            Assert.True(node.ActiveWhenPatrol[0].activeSelf && node.ActiveWhenChapterComplete[0].activeSelf);
            TestHost.Tap(node.ActiveWhenPatrol[0]);
            EngineLoop.RunFrames(2);
            Assert.True(TestHost.Resolve<PendingWorldGraph>().PeekPendingLocale(out var locale));
            Assert.Equal("Patrol1", locale.StoryId);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AlignToGroundHoldsOneFaderLensAcrossReenablesAndReleasesItWhenDestroyed()
        {
            TestHost.Start();
            var art = new GameObject("Art", typeof(MeshRenderer));
            var fader = art.AddComponent<ArtFader>();
            fader.AddRenderer(art.GetComponent<MeshRenderer>());
            var shadow = new GameObject("Shadow");
            shadow.transform.SetParent(art.transform);
            var align = shadow.AddComponent<AlignToGround>();
            align.ArtFader = fader;
            EngineLoop.RunFrame();
            Assert.Equal(0f, art.GetComponent<MeshRenderer>().material.GetColor("_Color").a);
            align.enabled = false;
            align.enabled = true;
            Object.Destroy(align);
            EngineLoop.RunFrames(2);
            Assert.Equal(1f, art.GetComponent<MeshRenderer>().material.GetColor("_Color").a);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Job 6
        [Fact]
        public void ASplineReferenceForwardsQueriesAndRefreshEventsOfItsTarget()
        {
            TestHost.Start();
            var spline = Line(0, 5, 10)[0].Spline;
            var reference = new GameObject("Reference").AddComponent<CurvySplineReference>();
            SetField(reference, "Spline", spline);
            EngineLoop.RunFrame();
            Assert.Equal(10f, reference.Length, 3);
            Assert.True(reference.IsInitialized);
            Assert.Equal(spline.Interpolate(0.3f), reference.Interpolate(0.3f));
            Assert.Equal(0.5f, reference.GetNearestPointTF(new Vector3(5, 2, 0)), 3);
            var refreshed = new List<CurvySplineBase>();
            reference.OnRefresh.AddListener(e => refreshed.Add(e.Spline));
            reference.enabled = true;
            EngineLoop.RunFrame();
            spline.transform.GetChild(2).position = new Vector3(20, 0, 0);
            reference.Refresh();
            Assert.Equal(new CurvySplineBase[] { reference }, refreshed);
            Assert.Equal(20f, reference.Length, 3);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ACurveSpawnerRecreatesItsPrefabsAlongTheSplineOnRefresh()
        {
            TestHost.Start();
            var spline = Line(0, 10)[0].Spline;
            var spawner = new GameObject("Fence").AddComponent<SplinalTapCurveSpawner>();
            spawner.Spline = spline;
            spawner.Spawn = new List<CurveSpawnerSequence> { new CurveSpawnerSequence { Prefab = new GameObject("Post"), Distance = 2 } };
            spawner.WorldOffset = new Vector3(0, 1, 0);
            EngineLoop.RunFrame();
            spawner.enabled = true;
            EngineLoop.RunFrame();
            spline.Refresh();
            Assert.Equal(5, spawner.transform.childCount);
            for (int i = 0; i < 5; i++)
            {
                Assert.InRange(spawner.transform.GetChild(i).position.x, 2f * i, 2f * i + 0.25f);
                Assert.Equal(1f, spawner.transform.GetChild(i).position.y, 3);
            }
            spline.transform.GetChild(1).position = new Vector3(4, 0, 0);
            spline.Refresh();
            Assert.Equal(2, spawner.transform.childCount);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheCurvyUtilitiesFlattenOutlineAndWalkASpline()
        {
            TestHost.Start();
            var spline = Spline(new Vector3(0, 0, 1), new Vector3(5, 0, 3), new Vector3(5, 5, -2))[0].Spline;
            CurvyExtensionUtility.AlignPositionsTo2D(spline);
            Assert.All(spline.ControlPoints, cp => Assert.Equal(1f, cp.transform.position.z));
            var outline = CurvyExtensionUtility.Create2DOutline(spline);
            Assert.Equal(new Vector2(0, 0), outline[0]);
            Assert.Equal(new Vector2(5, 5), outline[outline.Length - 1]);
            Assert.False(CurvyExtensionUtility.IsClosed(spline));
            float tf = 0;
            int direction = 1;
            var corner = spline.MoveByAngleAlgorithm(ref tf, ref direction, 45, CurvyClamping.Clamp, 0.001f, false);
            Assert.InRange(tf, 0.01f, 0.99f);
            Assert.Equal(spline.Interpolate(tf), corner);
            spline.MoveByAngleAlgorithm(ref tf, ref direction, 720, CurvyClamping.Clamp, 0.001f, true);
            Assert.Equal(1f, tf);
        }

        [Fact]
        public void TheCurvyCompareHelpersTakeANullOnEitherSide()
        {
            bool modified = false;
            string name = null;
            CurvyExtensionUtility.Compare(null, ref name, "Path", ref modified);
            Assert.Equal("Path", name);
            Assert.True(modified);
            modified = false;
            var curve = new AnimationCurve(new Keyframe(0f, 1f));
            CurvyExtensionUtility.CompareAnimationCurve(null, ref curve, null, ref modified);
            Assert.Equal(0, curve.length);
            Assert.True(modified);
        }

        [Fact]
        public void ARegeneratorIsRemadeOnlyForANewParent()
        {
            TestHost.Start();
            var owner = new GameObject("Owner");
            Regenerator<int> regenerator = null;
            Assert.True(Regenerator<int>.UpdateInfo(owner, ref regenerator, 1));
            var first = regenerator;
            Assert.False(Regenerator<int>.UpdateInfo(owner, ref regenerator, 2));
            Assert.Same(first, regenerator);
            Assert.True(Regenerator<int>.UpdateInfo(new GameObject("Other"), ref regenerator, 2));
            Assert.NotSame(first, regenerator);
            Regenerator<int>.CleanUp(ref regenerator);
            Assert.True(regenerator == null);
        }
    
        // A Spine display helper placed on the map: the map's factory dresses the character, set at its spawn point.
        [Fact]
        public void AWorldSpineCharacterSpawnsItsDressedCharacterAtItsSpawnPoint()
        {
            OpenLine();
            var graph = Object.FindObjectOfType<WorldGraph>();
            var host = new GameObject("Rook");
            host.transform.SetParent(graph.transform);
            host.transform.position = new Vector3(3f, 0f, 0f);
            var placed = host.AddComponent<WorldSpineCharacter>();
            placed.Character = Resources.Load<SpineCharacter>("Data/SpineCharacters/Rook");
            EngineLoop.RunFrames(2);

            Assert.Empty(EngineLoop.Exceptions);
            var spawned = host.transform.GetChild(0).gameObject;
            Assert.NotNull(spawned.GetComponent<FaceCamera>());
            Assert.Equal(0.5f, spawned.GetComponent<OffsetTowardsCamera>().OffsetDistance);
            Assert.Equal(0.5f, Vector3.Distance(new Vector3(3f, 0.5f, 0f), spawned.transform.position), 2); // at the spawn point, offset toward the camera
        }
}
}
