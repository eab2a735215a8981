/*
 * Applies MaterialsToApply to this object's waypoint through a material lens held while the
 * component is initialized and enabled. OnDisable finishes the lens, and re-enabling finishes any
 * older lens first, so only one is held at a time.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public class WaypointMaterialLens : SwitchBladeInitializableBehaviour
{
    [SerializeField]
    Material[] MaterialsToApply;
    
    [SwitchBladeInject]
    IWaypointProvider Waypoint;
    [SwitchBladeInject]
    WorldGraphState State;

    IMutableLens<Material[]> Lens;

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        // Covers initialization that happens after the object is already enabled.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }
    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
        Lens = State.GetWaypoint(Waypoint.WaypointId).RequestMaterialLens();
        Lens.SetData(MaterialsToApply);
    }

    void OnDisable()
    {
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
    }
}
