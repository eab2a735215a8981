using DALRARA.SwitchBlade;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// NodeStorySwitch instance to receive Combat Encounter story elements.
public class WGCombatEncounter : SwitchBladeInitializableBehaviour, IWGStoryPopulator
{
    public WorldGraphWaypointInScene Location;
    public SlugThreeCombatEncounter Encounter;
    public DialogActivator PreCombatDialog;

    // For the offset between the waypoint and the special node.
    public static readonly Vector3 GraphOffset = new Vector3(1.5f, 0, 1f);

    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] IWGSceneProvider SceneProvider;
    [SwitchBladeInject] IWaypointInfoService WaypointService;
    [SwitchBladeInject] ISwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject> CharacterFactory;


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
    }


    // IWGStoryPopulator methods:-----------------------------------------------------------

    public void PopulateWorldGraph(StoryElementWrapper elementWrapper)
    {
        Initialize();

        // Get the option index out of the story subitems.
        int optionIndex = -1, sceneIndex = -1;
        // Both indices start at -1 and change only when a stored pair is read or a fresh pair is
        // selected.
        CombatEncounterInfo combatInfo = null;
        using (var read = elementWrapper.CheckoutReadableData())
        {
            // Both keys must be present. Missing data or a missing key falls through to a fresh
            // selection.
            if (read != null && read.TryReadInt("optionindex", out int readOptionIndex) &&
                read.TryReadInt("sceneindex", out int readSceneIndex))
            {
                optionIndex = readOptionIndex;
                sceneIndex = readSceneIndex;
                try
                {
                    // Stored indices are reused so the same combat returns on later loads. An
                    // ArgumentException means the pair no longer fits the encounter, so combatInfo
                    // stays null.
                    combatInfo = Encounter.GenerateCombatEncounter(sceneIndex, optionIndex);
                }
                catch (System.ArgumentException)
                {
                    // The stored chosen combat setup is now gone in some way. Just generate a new one.
                }
            }
        }

        // If we didn't have a valid combat, generate and store a new one.
        if (combatInfo == null)
        {
            optionIndex = Encounter.SelectEncounterOption();
            sceneIndex = Encounter.SelectCombatScene();
            // A negative index from either selector means no combat, so nothing is stored or
            // spawned.
            if (optionIndex >= 0 && sceneIndex >= 0)
            {
                combatInfo = Encounter.GenerateCombatEncounter(sceneIndex, optionIndex);
            }
        }

        // Write the option index to the story subitem so we can retrieve it later.
        if (combatInfo != null)
        {
            // The pair is written even when it was just read, so the stored indices always match
            // the combat chosen here.
            using (var write = elementWrapper.CheckoutWritableData())
            {
                write.WriteInt("optionindex", optionIndex);
                write.WriteInt("sceneindex", sceneIndex);
            }

            // Get the waypoint position in the scene. If we fail, don't instantiate a prefab.
            if (SceneProvider.SceneId != Location.Scene.ID ||
                WaypointService.TryGetPositionForWaypoint(Location.Waypoint.ID, out Vector3 position) ==
                false)
            {
                // The indices are stored before this check, so the choice persists even when no
                // node is spawned in this scene.
                return;
            }

            // For example, a waypoint at (10, 0, 5) puts the node at (11.5, 0, 6).
            position += GraphOffset;

            // Generate a node.
            var node = PrefabFactory.Instantiate(
                Resources.Load<GraphCombatEncounter>("ProgrammerPrefabs/WorldGraph/SpecialGraphNodes/FightGraphNode"),
                position);
            node.WaypointId = Location.Waypoint.ID;

            // Initialize properties.
            node.Encounter = combatInfo;
            // A null PreCombatDialog makes StartEncounter go straight to combat.
            node.DialogPrefab = PreCombatDialog;
            // StartEncounter builds the StoryElementInfo passed to LoadCombat from these two ids.
            node.StoryId = elementWrapper.StoryID;
            node.StoryElementId = elementWrapper.StoryElementID;

            // Get the observer for the node.
            var observer = node.GetComponent<GraphNodeCompletionObserver>();

            // Only the first AI character is shown. With none, no character, smoke or fader is
            // added.
            var character = combatInfo.EnemyTeam.AICharacters.FirstOrDefault();
            if (character != null && character.Character != null)
            {
                node.DefaultConversationCharacterInfo = new WorldSpineCharacterInfo(character.Character, true);
                var instance = CharacterFactory.Create(node.gameObject.transform, node.DefaultConversationCharacterInfo);

                // Because the animations make the character face right, and the character models always face left, make sure to flip the scale on X.
                instance.transform.localScale = new Vector3(
                    instance.transform.localScale.x * -1f,
                    instance.transform.localScale.y,
                    instance.transform.localScale.z);

                // Create a smoke emitter.
                var smokeReference = Resources.Load<GameObject>("ProgrammerPrefabs/WorldGraph/SmokeEmitter");
                // The smoke spawns at the character's position and is parented to the node, so it
                // goes with the node.
                var smoke = Instantiate(smokeReference, instance.transform.position, Quaternion.identity);
                smoke.transform.SetParent(node.transform);

                // Make sure the instance is activated when incomplete.
                observer.ActiveWhenIncomplete.Add(instance);

                // Make the spine character appear out of existence.
                var fader = node.gameObject.AddComponent<GraphNodeVisibilityFader>();

                // Pass the enemy as a fader target, but not the smoke which is a particle emitter.
                fader.AddRenderer(instance.GetComponent<MeshRenderer>());
            }

            // Recurse into the object so any additional scripts will be initialized.
            node.gameObject.InitializeChildren();
        }
    }
}
