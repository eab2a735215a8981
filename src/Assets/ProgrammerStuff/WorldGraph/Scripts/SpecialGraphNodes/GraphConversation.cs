/*
 * Spawned node that plays a dialog and, when the dialog finishes, marks this node's story element
 * complete through WGStoryManager. DialogPrefab is assigned before initialization; Initialized
 * creates the dialog instance as a child of the node, and StartConversation activates it.
 */
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using UnityEngine;


// MonoBehaviour main for a special node to trigger an in game conversation.
public class GraphConversation : SwitchBladeInitializableBehaviour,
    IDefaultConversationCharacterProvider, IWGStoryProvider, IWGStoryElementProvider, IWaypointProvider
{
    // Parameters passed by the storyswitch.
    [NonSerialized]
    public DialogActivator DialogPrefab;

    [SwitchBladeInject] SimplePrefabFactory Factory;
    [SwitchBladeInject] WGStoryManager StoryManager;
    DialogActivator DialogInstance;


    // IWGStoryElementProvider and IWaypointProvider:------------------------------------------

    public string WaypointId { get; set; }
    public string StoryElementId { get; set; }
    public string StoryId { get; set; }
    public WorldSpineCharacterInfo DefaultConversationCharacterInfo { get; set; }


    // SwitchBladeBehaviour methods:------------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();

        if (DialogPrefab != null)
        {
            // Without a prefab no instance exists, and StartConversation then does nothing.
            DialogInstance = Factory.Instantiate<DialogActivator>(DialogPrefab);
            DialogInstance.transform.SetParent(transform, false);
        }
    }


    // Public API:--------------------------------------------------------------------------

    public void StartConversation()
    {
        // Ensures the dialog instance has been created before it is checked.
        Initialize();
        if (DialogInstance != null)
        {
            DialogInstance.Activate().Done(
                () =>
                {
                    // Completion only happens inside the dialog's Done callback, and the using
                    // block disposes the completable element right after CompleteStoryElement.
                    using (var element = StoryManager.GetCompletableStoryElement(StoryId, StoryElementId))
                    {
                        element.CompleteStoryElement();
                    }
                });
        }
    }
}
