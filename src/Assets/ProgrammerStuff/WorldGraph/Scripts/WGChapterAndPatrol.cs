/*
 * Story populator that spawns a chapter-and-patrol node at a waypoint when the world graph is
 * built for the matching scene. It loads the node prefab from Resources and places it at the
 * waypoint's position. It gives the node a chapter PlayerLocale and, if a patrol id is set, a
 * patrol PlayerLocale sharing the same start location, then sets the waypoint id.
 * InitializeChildren comes last so the node initializes with those values in place.
 */
using DALRARA.SwitchBlade;
using UnityEngine;


public class WGChapterAndPatrol : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    public IDStory ChapterId;
    public IDStory PatrolId;
    public WorldGraphTransitionLocale StartLocation;
    public WorldGraphWaypointInScene Location;

    [SwitchBladeInject] IWaypointInfoService InfoService;
    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] IWGSceneProvider Scene;


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }


    // IWGStoryPopulator methods:-----------------------------------------------------------

    public void PopulateWorldGraph(StoryElementWrapper elementWrapper)
    {
        // Makes sure injection has run, since PopulateWorldGraph needs the info service and scene
        // provider.
        Initialize();

        // Get the waypoint position in the scene. If we fail, don't instantiate a prefab.
        if (Location.Waypoint == null ||
            Location.Scene == null ||
            InfoService.TryGetPositionForWaypoint(Location.Waypoint.ID, out Vector3 position) == false ||
            Scene.SceneId != Location.Scene.ID)
        {
            return;
        }

        // Generate a node.
        var chapterNodePrefab = Resources.Load<GraphChapterAndPatrol>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/ChapterAndPatrolGraphNode");
        var node = PrefabFactory.Instantiate(
            chapterNodePrefab,
            position);

        // Initialize parameters.
        node.Chapter = new PlayerLocale(
            StartLocation.Scene.ID,
            ChapterId.ID,
            StartLocation.Origin.ID,
            StartLocation.Waypoint.ID);

        // Without a PatrolId, Patrol stays null, which GraphChapterAndPatrol treats as no patrol.
        if (PatrolId != null)
        {
            node.Patrol = new PlayerLocale(
                StartLocation.Scene.ID,
                PatrolId.ID,
                StartLocation.Origin.ID,
                StartLocation.Waypoint.ID);
        }

        // Copied from the placement waypoint, not from the start location.
        node.WaypointId = Location.Waypoint.ID;

        // Recurse into the object so any additional scripts will be initialized.
        node.gameObject.InitializeChildren();
    }
}
