using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
/// A component that tracks the opening for
/// the targeting UI.
/// </summary>
public class TargetReticule : SwitchBladeInitializableBehaviour {
    /// <summary>
    /// The target reticule information.
    /// </summary>
    ITargetReticuleInfo Info;

    /// <summary>
    /// The game object that we activate when we are targeting a character.
    /// </summary>
    public GameObject ActiveWhenTargeting;

    /// <summary>
    /// The animator.
    /// </summary>
    public Animator Animator;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    protected override void Initialized () {
        Info = this.InjectResolveType<ITargetReticuleInfo>();
        // Runs both updates at once so the animator state and placement are correct before the
        // first frame.
        Update();
        LateUpdate();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update () {
        if (Info.TargetReticuleInfo != null) {
            Animator.SetBool("CanTarget", Info.TargetReticuleInfo.Value.IsValidTarget);
        } else {
            Animator.SetBool("CanTarget", false);
        }
    }

    /// <summary>
    /// Late update this instance by updating our position.
    /// </summary>
    void LateUpdate () {
        if (Info.TargetReticuleInfo != null) {
            ActiveWhenTargeting.SetActive(true);
            transform.position = Info.TargetReticuleInfo.Value.Position;
            // The negated normal faces into the surface. The extra 90-degree X rotation turns the
            // object's local up axis to point along that direction, laying it flat on the surface.
            transform.rotation = Quaternion.LookRotation(Info.TargetReticuleInfo.Value.NormalTowardsSurface * -1, Vector3.up)
                * Quaternion.Euler(90, 0, 0);
        } else {
            // Hidden when there is no target, so the reticule does not stay where the last target
            // was.
            ActiveWhenTargeting.SetActive(false);
        }
    }
}
