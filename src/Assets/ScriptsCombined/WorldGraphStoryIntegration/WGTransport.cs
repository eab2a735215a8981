/*
 * Creates transport graph nodes for a link between two scene waypoints. When the current scene is
 * the source scene and the waypoint's position is known, it instantiates the transport prefab
 * there and points it at the destination scene, origin and waypoint within the current story. With
 * Bidirectional set, the reverse link is tried too, so one component serves both ends.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class WGTransport : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    public WorldGraphTransitionLocale FromLocation;
    public WorldGraphTransitionLocale ToLocation;
    public bool Bidirectional = true;

    [SwitchBladeInject]
    SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject]
    IWGStoryProvider CurrentStory;
    [SwitchBladeInject]
    IWGSceneProvider CurrentScene;
    [SwitchBladeInject]
    IWaypointInfoService WaypointInfoService;
    
    protected override void Initialized()
    {
        this.InjectFields();
    }
    public void PopulateWorldGraph(StoryElementWrapper elementWrapper)
    {
        GraphTransport enterPrefab = null;
        // Passed by ref so the prefab is loaded from Resources at most once and reused for the
        // reverse direction; it stays null if neither end is in this scene.
        TryCreateTeleporter(ref enterPrefab, FromLocation, ToLocation);
        if( Bidirectional ) {
            TryCreateTeleporter(ref enterPrefab, ToLocation, FromLocation);
        }
    }
    void TryCreateTeleporter(ref GraphTransport prefab, WorldGraphTransitionLocale from, WorldGraphTransitionLocale to)
    { 
        Vector3 waypointPosition;
        if( from.Scene.ID == CurrentScene.SceneId &&
            WaypointInfoService.TryGetPositionForWaypoint(
                from.Waypoint.ID,
                out waypointPosition) )
        {
            if( prefab == null )
            {
                prefab = Resources.Load<GraphTransport>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/TransportGraphNode");
            }
            var transportLocale = new PlayerLocale(
                to.Scene.ID,
                CurrentStory.StoryId,
                to.Origin.ID,
                to.Waypoint.ID);
            var instance = PrefabFactory.Instantiate(
                prefab,
                waypointPosition,
                default(Quaternion));
            instance.WaypointId = from.Waypoint.ID;
            instance.Locale = transportLocale;
            instance.gameObject.InitializeChildren();
        }
    }
}
