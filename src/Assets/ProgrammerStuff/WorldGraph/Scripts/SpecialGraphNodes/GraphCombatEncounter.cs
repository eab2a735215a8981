/*
 * Spawned node that starts a combat encounter, optionally after playing a dialog first. Encounter
 * and DialogPrefab are set at runtime by WGCombatEncounter before initialization. Initialized then
 * instantiates the dialog as a child. StartEncounter either waits for that dialog or loads combat
 * at once, tagging the combat with this node's story and element ids.
 */
using DALRARA.SwitchBlade;
using UnityEngine;


// A wrapper around BeginCombatProcedure, exposing properties to be referenced by ScriptableObjects.
public class GraphCombatEncounter : SwitchBladeInitializableBehaviour,
    IDefaultConversationCharacterProvider, IWGStoryProvider, IWGStoryElementProvider, IWaypointProvider
{
    // Parameters passed to the combat procedure.
    [System.NonSerialized]
    public CombatEncounterInfo Encounter;
    [System.NonSerialized]
    public DialogActivator DialogPrefab;

    // Parameters needed for IWGStoryElementProvider.
    public string WaypointId { get; set; }
    public string StoryElementId { get; set; }
    public string StoryId { get; set; }
    public WorldSpineCharacterInfo DefaultConversationCharacterInfo { get; set; }

    [SwitchBladeInject] private SimplePrefabFactory Factory;
    private DialogActivator DialogInstance;

    private BeginCombatProcedure CombatProcedure;


    // SwitchBladeBehaviour methods:------------------------------------------------------------

    void Awake()
    {
        CombatProcedure = gameObject.AddComponent<BeginCombatProcedure>();
    }

    protected override void Initialized()
    {
        this.InjectFields();

        if (DialogPrefab != null)
        {
            // Parented with worldPositionStays false so the dialog keeps its prefab-local offset
            // under this node.
            DialogInstance = Factory.Instantiate<DialogActivator>(DialogPrefab);
            DialogInstance.transform.SetParent(transform, false);
        }
    }


    // Public API:------------------------------------------------------------------------------

    public void StartEncounter()
    {
        // Makes sure injection and dialog creation have run even if StartEncounter is called
        // early.
        Initialize();
        if (DialogInstance != null)
        {
            DialogInstance.Activate().Done(
                () => { CombatProcedure.LoadCombat(Encounter, new StoryElementInfo(StoryId, StoryElementId)); });
        }
        else
        {
            CombatProcedure.LoadCombat(Encounter, new StoryElementInfo(StoryId, StoryElementId));
        }
    }
}
