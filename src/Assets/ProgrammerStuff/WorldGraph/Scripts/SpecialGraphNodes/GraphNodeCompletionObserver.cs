/*
 * Keeps a node's visuals in step with whether its story element is complete. The story, element,
 * waypoint and graph state all come through injection. UpdateActiveness toggles two GameObject
 * lists from the element's completion, once at initialization and again every frame. Update also
 * pushes two animator bool parameters: whether the player's waypoint is selected and whether the
 * element is complete.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using UnityEngine;


// Observe if the node is complete or not, enabling certain game objects if they exist.
public class GraphNodeCompletionObserver : SwitchBladeInitializableBehaviour
{
    /// <summary>
    /// Injected providers, named after the id each one supplies.
    /// </summary>
    [SwitchBladeInject] IWGStoryProvider StoryId;
    [SwitchBladeInject] IWGStoryElementProvider StoryElementId;
    [SwitchBladeInject] IWGReadableStoryProvider StoryProvider;
    [SwitchBladeInject] WorldGraphState GraphState;
    [SwitchBladeInject] IWaypointProvider WaypointProvider;


    // GameObject management.
    public List<GameObject> ActiveWhenIncomplete = new List<GameObject>();
    public List<GameObject> ActiveWhenComplete = new List<GameObject>();
    
    
    // Animation.
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector OnPlayerPresent = new AnimParameterSelector();
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector IsEncounterComplete = new AnimParameterSelector();


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        // Sets the objects before the first frame so they don't start in the wrong state.
        UpdateActiveness();
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }


    // Observation.-----------------------------------------------------------------------

    void UpdateActiveness()
    {
        // Determine if complete.
        bool complete = StoryProvider.Observer.GetStoryElementIsComplete(StoryId.StoryId, StoryElementId.StoryElementId);

        // Enable game objects.
        for (int i = ActiveWhenIncomplete.Count - 1; i >= 0; --i)
        {
            var element = ActiveWhenIncomplete[i];
            // Objects are switched only when their state differs; for example, with complete true
            // an active entry here is deactivated. Entries are read without a null check, so each
            // must be assigned.
            if (element.activeSelf == complete)
            {
                element.SetActive(!complete);
            }
        }
        for (int i = ActiveWhenComplete.Count - 1; i >= 0; --i)
        {
            var element = ActiveWhenComplete[i];
            if (element.activeSelf != complete)
            {
                element.SetActive(complete);
            }
        }
    }

    /// <summary>
    /// Polls every frame rather than reacting to story events.
    /// </summary>
    void Update()
    {
        // Set values to the animator for observing.
        bool playerOnNode = GraphState.IsWaypointSelected(WaypointProvider.WaypointId);
        OnPlayerPresent.ApplyBool(playerOnNode);
        bool complete = StoryProvider.Observer.GetStoryElementIsComplete(StoryId.StoryId, StoryElementId.StoryElementId);
        IsEncounterComplete.ApplyBool(complete);
        
        // Determine if things need to be toggled based on completion.
        UpdateActiveness();
    }
}
