/*
 * Places two teleporter nodes in the world graph for a story: a plain transport node at the
 * entrance waypoint and a story-completing node at the exit waypoint. Each node is created only
 * when its waypoint lies in the currently loaded scene and resolves to a position. Both nodes get
 * the same Locale, built from GlobalWaypoint and the default story.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class WGEntryExit : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    [SerializeField] public WorldGraphTransitionLocale GlobalWaypoint;
    [SerializeField] public WorldGraphTransitionLocale EntranceLocation;
    [SerializeField] public WorldGraphWaypointInScene ExitLocation;

    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] WorldConstants WorldConstants;
    [SwitchBladeInject] IWGSceneProvider CurrentScene;
    [SwitchBladeInject] IWaypointInfoService WaypointInfoService;
    
    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        if(isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }
    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }
    public void PopulateWorldGraph(StoryElementWrapper elementWrapper)
    {
        TryCreateTeleporter(this.EntranceLocation.Scene.ID, this.EntranceLocation.Waypoint.ID, false);
        TryCreateTeleporter(this.ExitLocation.Scene.ID, this.ExitLocation.Waypoint.ID, true);
    }
    /// <summary>
    /// completeCurrentStory picks the prefab: true loads the complete-story node and false loads
    /// the plain transport node.
    /// </summary>
    private void TryCreateTeleporter(string fromScene, string fromWaypoint, bool completeCurrentStory)
    {
        Vector3 pos;
        if (fromScene == CurrentScene.SceneId && WaypointInfoService.TryGetPositionForWaypoint(fromWaypoint, out pos))
        {
            GraphTransport transporterToFetch;
            if (completeCurrentStory)
            {
                transporterToFetch = Resources.Load<GraphTransport>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/CompleteStoryGraphNode");
            }
            else
            {
                transporterToFetch = Resources.Load<GraphTransport>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/TransportGraphNode");
            }
            
            // The Locale uses GlobalWaypoint's scene, origin and waypoint together with
            // WorldConstants.DefaultStory, whichever of the two nodes is being built.
            PlayerLocale fromLocale = new PlayerLocale(this.GlobalWaypoint.Scene.ID, this.WorldConstants.DefaultStory.ID, this.GlobalWaypoint.Origin.ID, this.GlobalWaypoint.Waypoint.ID);
            // The node sits at the waypoint position itself, without the GraphOffset that the
            // conversation and loot populators add.
            GraphTransport newTrans = PrefabFactory.Instantiate<GraphTransport>(transporterToFetch, pos, new Quaternion());
            newTrans.WaypointId = fromWaypoint;
            newTrans.Locale = fromLocale;
            newTrans.gameObject.InitializeChildren();
        }
    }
}
