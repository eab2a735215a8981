/*
 * Sets up a world-map scene. On initialization it works out the active scene and story, chooses
 * the player's starting waypoints, and builds a nested dependency container of scene objects,
 * factories and services, binding itself as the scene, story and snapshot provider. Story readers
 * go through Observer, which shows a frozen snapshot while any snapshot lock is held and the live
 * story otherwise. On the first Update it spawns the default soundtrack, navigation bar and line
 * drawer (plus a debug canvas outside release builds), then starts WorldGraphState. PlayerDelegate
 * just stores the last respawn position and always allows movement.
 */
using Artemis.SaveState;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using FluffyUnderware.Curvy;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using DALRARA.SwitchBlade.MatchEngine;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.CameraTools;
using Pathfinding;

using System.Collections.Generic;
using System.Linq;

public class WorldGraph
    : SwitchBladeInitializableBehaviour
    , IWorldGraphSnapshotCondition
    , IWGReadableStoryProvider
    , IWGStoryProvider
    , IWGSceneProvider
    , IPropertySource<SwitchBladeNestedContainer>
{
    [SwitchBladeInject] private SwitchBladeFactory.ZenjectNestedContainerFactory Factory;
    [SwitchBladeInject] private IReleaseBuildService ReleaseBuildService;

    [SwitchBladeInject] private PendingWorldGraph PendingWorldGraph;
    [SwitchBladeInject] private WorldGraphSceneDatabase SceneDatabase;
    [SwitchBladeInject] private PlayerInformationService PlayerInfoService;
    [SwitchBladeInject] private SlugThreeSceneManager SceneManager;

    [SwitchBladeInject] private WGStoryManager StoryManager;
    [SwitchBladeInject] private WorldConstants WorldConstants;

    /// <summary>
    /// Returns OldSnapshot whenever one is set, so readers see the story as it was when the lock
    /// was taken rather than its live changes.
    /// </summary>
    public IWGReadableStory Observer
    {
        get
        {
            if (OldSnapshot != null) {
                return OldSnapshot;
            } else {
                return StoryManager.ObservableStory;
            }
        }
    }

    public string InitialEntranceWaypoint { get; private set; }
    public string InitialPlayerWaypoint { get; private set; }

    /// <summary>
    /// Tracks outstanding snapshot locks; OldSnapshot is kept while any lens created here still
    /// exists.
    /// </summary>
    LensManager<Lens> LockStorySnapshotManager = new LensManager<Lens>();
    IWGReadableStory OldSnapshot;
    /// <summary>
    /// Lock taken during initialization when a pending snapshot is restored; it is released through
    /// TransitionToCurrentStoryState.
    /// </summary>
    IDestructibleLens InitialStoryLock;

    /// <summary>
    /// Steps run in order: scene id, then locale, then debug overrides, then validation, snapshot
    /// restore and finally the container. It throws if the scene has no database entry, no story is
    /// found or no entrance waypoint is known.
    /// </summary>
    protected override void Initialized()
    {
        this.InjectFields();

        string scenePath = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        SceneId = SceneDatabase.SceneIdForRuntimePath(scenePath);
        if (SceneId == null) {
            throw new System.Exception(string.Format("No WorldGraphScene ScriptableObject is associated with scene '{0}'", scenePath));
        }

        string initialPlayerWaypoint = null;
        string initialEntranceWaypoint = null;

        PlayerLocale locale;
        // A pending locale, when present, wins over the locale saved in PlayerInfoService.
        if (PendingWorldGraph.ConsumePendingLocale(out locale)) {
            StoryId = locale.StoryId;
            initialPlayerWaypoint = locale.CurrentWaypointId;
            initialEntranceWaypoint = locale.EntranceWaypointId;
        }
        else {
            StoryId = PlayerInfoService.Locale.StoryId;
            initialPlayerWaypoint = PlayerInfoService.Locale.CurrentWaypointId;
            initialEntranceWaypoint = PlayerInfoService.Locale.EntranceWaypointId;
        }

        // Debug overrides apply only outside release builds and only before any scene transition
        // this session, so they affect the first loaded scene but not later arrivals. A spawn
        // point override sets both waypoints to the same id.
        if (!ReleaseBuildService.IsReleaseBuild && SceneManager.TotalTransitionsDuringSession == 0) {
            WorldGraphDebugOverride overrides = GetComponent<WorldGraphDebugOverride>();
            if (overrides != null && overrides.Story != null) {
                StoryId = overrides.Story.ID;
            }
            if (overrides != null && overrides.SpawnPoint != null) {
                initialPlayerWaypoint = overrides.SpawnPoint.ID;
                initialEntranceWaypoint = overrides.SpawnPoint.ID;
            }
        }

        if (StoryId == null) {
            throw new System.Exception("Could not find a Story to activate!");
        }

        if (initialEntranceWaypoint == null) {
            throw new System.Exception("Could not find an entrance waypoint!");
        }
        // A missing player waypoint falls back to the entrance, e.g. entrance "A" and no player
        // waypoint gives "A" for both.
        if (initialPlayerWaypoint == null) {
            initialPlayerWaypoint = initialEntranceWaypoint;
        }
        IWGReadableStory pendingSnapshot;
        // The && short-circuits, so a pending snapshot is consumed only when the story is
        // InProgress; otherwise it is left untouched and the live story is shown.
        if ((StoryManager.ObservableStory.GetStoryState(StoryId) == WGStoryState.InProgress) && (PendingWorldGraph.ConsumePendingSnapshot(out pendingSnapshot))) {
            OldSnapshot = pendingSnapshot;
            // OldSnapshot is already set here, so RequestLockStorySnapshot keeps the restored
            // snapshot instead of capturing a new one.
            InitialStoryLock = RequestLockStorySnapshot();
        }

        InitialEntranceWaypoint = initialEntranceWaypoint;
        InitialPlayerWaypoint = initialPlayerWaypoint;

        var container = Factory.ParentContainer.CreateSubContainer();
        container.Bind<Transform>("InstantiateDefaultParent").ToInstance(transform);
        container.Bind<SwitchBladeInstantiator>().ToSingle();
        container.Install<ZenjectCameraToolsInstaller>();

        container.Bind<SimplePrefabFactory>().ToSingle();

        // Both lists are built by a scene search on first resolve and then reused as singletons.
        container.Bind<List<WorldGraphWaypoint>>().ToSingleMethod(
            context => FindObjectsOfType<WorldGraphWaypoint>().ToList());
        container.Bind<List<WorldGraphPathSpline>>().ToSingleMethod(
            context => FindObjectsOfType<WorldGraphPathSpline>().ToList());
        container.Bind<CurvyGlobalManager>()
            .ToSingleMethod(context => FindObjectOfType<CurvyGlobalManager>());
        container.Bind<WorldGraphGenerator>().ToSingle();
        container.Bind<IWaypointInfoService>().ToLookup<WorldGraphGenerator>();
        container.Bind<IWaypointProvider>().ToPropertyInParent();
        container.Bind<IWGSceneProvider>().ToInstance(this);
        container.Bind<IWGStoryProvider>().ToInstance(this);
        container.Bind<IWGReadableStoryProvider>().ToInstance(this);
        container.Bind<IWorldGraphSnapshotCondition>().ToInstance(this);
        container.Bind<GraphLootNode>().ToComponentInSameObject();
        container.Bind<ISceneHistoryAppender>().ToSingle<CavernHistoryAppenderAndTransition>();
        container.Bind<IWGStoryElementProvider>().ToPropertyInParent();
        container.Bind<AstarPath>().ToGetter<WorldGraphGenerator>(manager => manager.AStarPath);

        // Factories
        container.Bind<WGStory.Factory>().ToSingle();
        container.BindSwitchBladeObjectFactory<Vector3, WorldPlayerCharacter>().ToSingle<WorldPlayerCharacter.Factory>();
        container.BindSwitchBladeObjectFactory<string, Vector3, WorldGraphNode>().ToSingle<WorldGraphNode.Factory>();

        container.Bind<IWorldPlayerCharacterDelegate>().ToSingle<PlayerDelegate>();
        container.Bind<IScrollAgentBoundsService>().ToSingle<WorldGraphNavBoundsService>();
        // The plate is bound only if the scene contains a WorldGraphScrollingPlate; the condition
        // repeats the scene search on each resolve.
        container.Bind<IScrollingPlate>()
            .ToSingleMethod<WorldGraphScrollingPlate>(cont => FindObjectOfType<WorldGraphScrollingPlate>())
            .When(cont => FindObjectOfType<WorldGraphScrollingPlate>() != null);
        container.Bind<ScrollAgent>().ToSingleMethod<ScrollAgent>(cont => FindObjectOfType<ScrollAgent>());
        container.Bind<WorldPlayerCharacter>().ToMethod(o => FindObjectOfType<WorldPlayerCharacter>());
        container.Bind<Collider>().ToComponentInParent();
        // Reuses the WorldCharacterContactSensor already on the collider's object, or adds one if
        // there is none.
        container.Bind<DALRARA.SwitchBlade.Util.PhysicsZoneHandler3D<WorldPlayerCharacter>>().ToGetter<Collider>(col => col.GetComponent<WorldCharacterContactSensor>() ? col.GetComponent<WorldCharacterContactSensor>() : col.gameObject.AddComponent<WorldCharacterContactSensor>());
        container.Bind<IValidContactList<WorldPlayerCharacter>>().ToTransient<ValidContactListWrapper<WorldPlayerCharacter>>();
        container.Bind<WorldGraphState>().ToSingleGameObject<WorldGraphState>("WorldGraphState");
        container.Bind<IWorldGraphNodeSelectionDelegate>().ToLookup<WorldGraphState>();
        container.Bind<WorldGraph>().ToInstance(this);
        container.BindSwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject>().ToSingle<WorldSpineCharacter.WorldCharacterFactory>();
        // Each resolve builds a new selector from the transform of the object being injected and
        // ExpectedPlayerRadius loaded from the combat constants resource.
        container.Bind<SpawnPointSelector>().ToMethod(cont => new SpawnPointSelector(((Component)cont.ObjectInstance).transform, Resources.Load<CombatConstants>("Constants/CombatConstants").ExpectedPlayerRadius));
        container.Bind<WorldGraphNode>().ToComponentInParent();

        // Container stays null until this line runs, which TryGetProperty reports as failure.
        Container = Factory.Create(container);
    }

    /// <summary>
    /// Every call creates a new lens; only the first, when no snapshot exists, captures one, and
    /// later locks share it. UpdateStoryLock is registered on each lens.
    /// </summary>
    public IDestructibleLens RequestLockStorySnapshot()
    {
        Lens lens = LockStorySnapshotManager.CreateLens();
        if (OldSnapshot == null) {
            OldSnapshot = StoryManager.CreateSnapshot();
        }

        lens.Always(UpdateStoryLock);
        return lens;
    }

    void UpdateStoryLock()
    {
        // The snapshot is cleared only when no lenses remain, so finishing one of two locks keeps
        // it frozen.
        if (!LockStorySnapshotManager.AnyLensesExist()) {
            OldSnapshot = null;
        }
    }

    bool HasBegun;
    SwitchBladeNestedContainer Container;

    /// <summary>
    /// The startup work runs once, on the first frame, and depends on Container having been built
    /// by Initialized.
    /// </summary>
    void Update()
    {
        if (!HasBegun) {
            HasBegun = true;

            if (!ReleaseBuildService.IsReleaseBuild) {
                var debugCanvas = Container.Container.Resolve<SimplePrefabFactory>().InstantiateGameObject(
                    Resources.Load<GameObject>("ProgrammerPrefabs/WorldDebugCanvas"));
                debugCanvas.transform.SetParent(transform);
                debugCanvas.InitializeChildren();
            }
            var factory = Container.Container.Resolve<SimplePrefabFactory>();
            var defaultSoundtrackObj = factory.InstantiateBlankGameObject("DefaultSoundtrack");
            var defaultSoundtrack = defaultSoundtrackObj.AddComponent<SoundtrackOverride>();
            // The lowest possible priority value is given to the default soundtrack.
            defaultSoundtrack.Priority = int.MinValue;
            defaultSoundtrack.Soundtrack = WorldConstants.DefaultWorldSoundtrack;


            var navBar = factory.InstantiateGameObject(
                Resources.Load<GameObject>("ProgrammerPrefabs/WorldGraph/NavigationBar"));
            var placementIdProvider = navBar.AddComponent<SlugThreePlacementIdProvider>();
            placementIdProvider.SetPlacementId(SlugThreePlacementIdentifier.reward_video_btn_worldmap);

            // The line drawer is placed slightly below the origin on y, at -0.015.
            factory.InstantiateGameObject(
                Resources.Load<GameObject>("ProgrammerPrefabs/WorldGraph/LineDrawer"), new Vector3(0.0f, -0.015f, 0.0f));

            Container.Container.Resolve<WorldGraphState>().Begin();
        }
    }

    /// <summary>
    /// The saved locale always pairs the given waypoints with this scene's SceneId and StoryId.
    /// </summary>
    public void UpdateWaypoint(string entranceWaypointId, string waypointId)
    {
        var locale = new PlayerLocale(SceneId, StoryId, entranceWaypointId, waypointId);
        PlayerInfoService.UpdateLocale(locale);
    }

    /// <summary>
    /// True while the lock taken for a restored snapshot exists and has not been finished.
    /// </summary>
    public bool NeedsTransitionToCurrentStoryState()
    {
        return InitialStoryLock != null && !InitialStoryLock.IsFinished;
    }

    public void TransitionToCurrentStoryState()
    {
        if (InitialStoryLock != null) {
            InitialStoryLock.Finish();
        }
    }

    public string SceneId { get; private set; }
    public string StoryId { get; private set; }

    /// <summary>
    /// Hands the frozen snapshot on if one is held, otherwise a fresh one, so that the next
    /// initialization can consume it as the pending snapshot.
    /// </summary>
    public void TryTakeStorySnapshot()
    {
        IWGReadableStory snapshot = OldSnapshot;
        if (snapshot == null) {
            snapshot = StoryManager.CreateSnapshot();
        }
        PendingWorldGraph.SetPendingSnapshot(snapshot);
    }

    /// <summary>
    /// Calls Initialize first so the container can be built on demand; the result is false if it
    /// still is null.
    /// </summary>
    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        Initialize();
        result = Container;
        return result != null;
    }
}

/// <summary>
/// Keeps the most recent position passed to it as the respawn point and never blocks human
/// movement.
/// </summary>
public class PlayerDelegate : IWorldPlayerCharacterDelegate
{
    public Vector3? RespawnPosition { get; set; }

    public bool AllowHumanMovement { get { return true; } }

    public void TryUpdateRespawnPosition(Vector3 position)
    {
        RespawnPosition = position;
    }
}
