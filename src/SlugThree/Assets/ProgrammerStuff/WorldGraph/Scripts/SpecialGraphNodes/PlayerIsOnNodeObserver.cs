/*
 * Sets an animator bool every frame to whether the world-graph state has this node's waypoint
 * selected.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using DALRARA.SwitchBlade.Util.AnimParameters;


// Component to observe if the player is on the given node.
public class PlayerIsOnNodeObserver : SwitchBladeInitializableBehaviour
{
    // Animation.
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector OnPlayerPresent = new AnimParameterSelector();

    [SwitchBladeInject] IWaypointProvider WaypointProvider;
    [SwitchBladeInject] WorldGraphState GraphState;


    // SwitchBladeBehaviour methods:--------------------------------------------------------
    
    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        
        if (isActiveAndEnabled)
        {
            // Runs the enabled-stage hook at once when already active and enabled at
            // initialization.
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }
    
    void Update()
    {
        // Polled each frame, so the parameter follows waypoint selection changes without events.
        bool playerOnNode = GraphState.IsWaypointSelected(WaypointProvider.WaypointId);
        OnPlayerPresent.ApplyBool(playerOnNode);
    }
}
