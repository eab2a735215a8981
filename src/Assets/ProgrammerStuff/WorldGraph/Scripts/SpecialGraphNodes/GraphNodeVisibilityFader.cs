/*
 * Fades a node's renderers toward black while its waypoint is not walkable. An ArtFader added in
 * Awake takes this component as both its colour controller and its number controller. The fader
 * reads the shader property names, the black colour and a fade amount from it. Update eases that
 * amount between 0 and 1 with a spring damper that follows walkability.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using DALRARA.SwitchBlade.Util;


// Component to fade a waypoint's visibility based on IWaypointInfoService.
public class GraphNodeVisibilityFader : SwitchBladeInitializableBehaviour, IArtFaderColorController, IArtFaderNumberController
{
    [SwitchBladeInject] IWaypointProvider WaypointProvider;
    [SwitchBladeInject] IWaypointInfoService InfoService;
    ArtFader Fader;


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    void Awake()
    {
        // Added in Awake so AddRenderer can be called before initialization.
        Fader = gameObject.AddComponent<ArtFader>();
    }

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();

        Fader.RequestColorLens(this);
        Fader.RequestNumberLens(this);
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }


    // Public API---------------------------------------------------------------------------

    public void AddRenderer(Renderer r)
    {
        Fader.AddRenderer(r);
    }


    // IArtFaderColorController:--------------------------------------------------

    public string FadeColorPropertyName { get { return "_Color"; } }
    public Color FadeColor { get { return Color.black; } }

    // IArtFaderNumberController:-------------------------------------------------

    public string FadeNumberPropertyName { get { return "_TextureFade"; } }
    public float FadeNumber { get { return Damper.Current; } }


    // Instance members:--------------------------------------------------------------------

    NumberSpringDamper Damper = new NumberSpringDamper();
    bool HasUpdated = false;

    void Update()
    {
        if (!HasUpdated)
        {
            // The first frame snaps the damper to its target, so a node spawned on an unwalkable
            // waypoint starts fully faded instead of animating in.
            HasUpdated = true;
            Damper.Current = InfoService.IsWaypointWalkable(WaypointProvider.WaypointId) == false ? 1f : 0f;
        }

        Damper.SmoothTime = 0.3f;
        // Example: a waypoint turning unwalkable sets the target to 1, and FadeNumber eases from 0
        // toward 1 with a 0.3 smoothing time.
        Damper.Target = InfoService.IsWaypointWalkable(WaypointProvider.WaypointId) == false ? 1f : 0f;
        Damper.Update(Time.deltaTime);
    }
}
