/*
 * Places a loot node in the world graph at a configured waypoint when the current scene holds that
 * waypoint. The node gets the waypoint, the story and element IDs, and both loot boxes. A gold or
 * silver visual, chosen by Appearance, is then spawned under the node and handed to its
 * LootNodeAvailabilityObserver.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class WGLoot : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    [SerializeField] public WorldGraphWaypointInScene Location;
    [SerializeField] public LootBox Loot;
    [SerializeField] public LootBox SubsequentLoot;
    [SerializeField] public LootAppearance Appearance;

    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] IWGSceneProvider SceneProvider;
    [SwitchBladeInject] IWaypointInfoService WaypointService;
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
    public void PopulateWorldGraph(StoryElementWrapper elementWrapper)
    {
        Vector3 pos;
        // Returns without creating anything when another scene is loaded or the waypoint position
        // can't be resolved.
        if (SceneProvider.SceneId != Location.Scene.ID || !WaypointService.TryGetPositionForWaypoint(Location.Waypoint.ID, out pos))
        {
            return;
        }
        Vector3 graphPosition = pos + WGCombatEncounter.GraphOffset;

    
        var newLoot = PrefabFactory.Instantiate<GraphLootNode>(Resources.Load<GraphLootNode>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/LootGraphNode"), graphPosition, new Quaternion());
        newLoot.WaypointId = Location.Waypoint.ID;
        newLoot.StoryId = elementWrapper.StoryID;
        newLoot.StoryElementId = elementWrapper.StoryElementID;
        newLoot.Loot = this.Loot;
        newLoot.SubsequentLoot = this.SubsequentLoot;

        GameObject article;
        // Fancy gives the gold visual; Bland and any other value fall through to the silver one.
        switch (Appearance)
        {
            case LootAppearance.Fancy:
                article = Resources.Load<GameObject>("ProgrammerPrefabs/WorldGraph/GoldLoot");
                break;
            case LootAppearance.Bland:
            default:
                article = Resources.Load<GameObject>("ProgrammerPrefabs/WorldGraph/SilverLoot");
                break;
        }
        
        
        var loot = PrefabFactory.InstantiateGameObject(article, graphPosition, new Quaternion());
        // Passing true keeps the visual at graphPosition while it becomes a child of the node.
        loot.transform.SetParent(newLoot.transform, true);

        var observer = newLoot.GetComponent<LootNodeAvailabilityObserver>();
        // Needs the LootGraphNode prefab to carry a LootNodeAvailabilityObserver; the visual is
        // added to its ActiveWhenIncomplete list.
        observer.ActiveWhenIncomplete.Add(loot);

        newLoot.gameObject.InitializeChildren();

    }
}
