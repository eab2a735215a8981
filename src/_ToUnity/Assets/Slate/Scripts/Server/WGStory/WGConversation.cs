/*
 * Places a conversation node in the world graph at a configured waypoint, but only when the
 * current scene is that waypoint's scene. PopulateWorldGraph loads the conversation node prefab
 * and gives it the waypoint, the dialog prefab, and the story and element IDs from the wrapper.
 * When a character is set, it also spawns that character under the node.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class WGConversation : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    [SerializeField] public WorldGraphWaypointInScene Location;
    [SerializeField] public SpineCharacter Character;
    [SerializeField] public DialogActivator DialogPrefab;

    [SwitchBladeInject] IWGSceneProvider SceneProvider;
    [SwitchBladeInject] IWaypointInfoService WaypointService;
    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] ISwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject> CharacterFactory;
    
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
        // Runs before any injected service is read.
        Initialize();
        Vector3 pos;
        // Nothing is created when another scene is loaded or the waypoint position can't be
        // resolved.
        if (SceneProvider.SceneId != Location.Scene.ID || !WaypointService.TryGetPositionForWaypoint(Location.Waypoint.ID, out pos))
        {
            return;
        }
        Vector3 graphPosition = pos + WGCombatEncounter.GraphOffset;
        var newConversation = PrefabFactory.Instantiate<GraphConversation>(Resources.Load<GraphConversation>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/ConversationGraphNode"), graphPosition, new Quaternion());
        newConversation.WaypointId = Location.Waypoint.ID;
        newConversation.DialogPrefab = DialogPrefab;
        newConversation.StoryElementId = elementWrapper.StoryElementID;
        newConversation.StoryId = elementWrapper.StoryID;
        // The character info is set even when Character is null; only the spawned model below
        // depends on Character.
        newConversation.DefaultConversationCharacterInfo = new WorldSpineCharacterInfo(Character, false);
        if (Character != null)
        {
            var worldChar = CharacterFactory.Create(newConversation.transform, newConversation.DefaultConversationCharacterInfo);
            // Negating the x scale mirrors the character horizontally, while y and z stay as they
            // were.
            worldChar.transform.localScale = new Vector3(worldChar.transform.localScale.x * -1, worldChar.transform.localScale.y, worldChar.transform.localScale.z);
            newConversation.gameObject.AddComponent<GraphNodeVisibilityFader>().AddRenderer(worldChar.GetComponent<MeshRenderer>());
        }
        // Runs only after every field on the node has been assigned.
        newConversation.gameObject.InitializeChildren();

    }
}
