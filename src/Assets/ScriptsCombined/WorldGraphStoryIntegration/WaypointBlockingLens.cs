/*
 * Blocks navigation through this object's waypoint while the component is initialized and enabled,
 * by holding a lock lens from WorldGraphState and finishing it on disable. Any previous lens is
 * finished before a new one is created, so re-enabling never stacks locks.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public class WaypointBlockingLens : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    IWaypointProvider Waypoint;
    [SwitchBladeInject]
    WorldGraphState State;

    ILens Lens;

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
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
        Lens = State.CreateLockNavigationLens(Waypoint.WaypointId);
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
