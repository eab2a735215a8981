/*
 * Publishes to an animator bool, every frame, whether this node's waypoint is not walkable
 * according to IWaypointInfoService.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using DALRARA.SwitchBlade.Util.AnimParameters;


// Component to observe if a waypoint is obscured by information.
public class GraphNodeObscuredObserver : SwitchBladeInitializableBehaviour
{
    // Animation.
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector IsObscuredParameter;

    [SwitchBladeInject] IWaypointInfoService InfoService;
    [SwitchBladeInject] IWaypointProvider WaypointProvider;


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
        IsObscuredParameter.ApplyBool(IsObscured);
    }


    // Public API:--------------------------------------------------------------------------
    
    public bool IsObscured
    {
        get
        {
            // Calling Initialize here lets the property be read before normal initialization,
            // since it needs the injected services.
            Initialize();
            // Obscured means the service reports the waypoint as not walkable.
            return InfoService.IsWaypointWalkable(WaypointProvider.WaypointId) == false;
        }
    }
}
