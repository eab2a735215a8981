/*
 * Previews a friendly character's pending dash. A line is stretched to the dash distance and
 * turned to its aim, and a circle the width of the character's horizontal offset radius marks the
 * landing point. Both are hidden when there is no pending dash or no character was injected. As an
 * IArtFaderController it holds a lens from ArtToFade while enabled and supplies Opacity, which
 * fades as the dash gets longer.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

public class MoveVisualizer : SwitchBladeInitializableBehaviour, IArtFaderController
{
    public GameObject Line;
    public GameObject Circle;
    public ArtFader ArtToFade;

    public float FadeStartDistance = 3;
    public float FadeEndDistance = 7;

    [SwitchBladeInjectOptional]
    FriendlyCharacter Character;

    ILens FadeLens;

    protected override void Initialized()
    {
        this.InjectFields();
        InitializedThenEnabled();
    }

    protected override void InitializedThenEnabled()
    {
        if (ArtToFade != null) FadeLens = ArtToFade.RequestLens(this);
    }

    void OnDisable()
    {
        if (FadeLens != null) { FadeLens.Finish(); FadeLens = null; }
    }

    void LateUpdate()
    {
        if (Line != null) {
            if (Character != null && Character.CurrentPendingDash != null)
            {
                var dist = Character.CurrentPendingDash.Value.ProjectedDistance;
                var dir = Character.CurrentPendingDash.Value.Aim.AimDirection;

                Line.SetActive(true);

                // Scaling local X by the distance stretches the line along its X axis to the dash
                // length.
                Line.transform.localScale = new Vector3(dist, 1, 1);
                // The yaw is the aim's XZ angle negated, because a positive Y rotation turns
                // clockwise seen from above, then offset by 180 degrees. An aim along +X gives
                // -180.
                Line.transform.localRotation = Quaternion.Euler(0, -Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg - 180, 0);
            } else {
                Line.SetActive(false);
            }
        }
        if (Circle != null) {
            if (Character != null && Character.CurrentPendingDash != null)
            {
                Circle.SetActive(true);

                var pos = Character.transform.position + Character.CurrentPendingDash.Value.Aim.AimDirection * Character.CurrentPendingDash.Value.ProjectedDistance;
                Circle.transform.position = pos;
                // Twice the horizontal offset radius gives the circle's diameter.
                var size = Character.HorizontalOffsetRadius * 2;
                Circle.transform.localScale = new Vector3(size, size, size);
            } else {
                Circle.SetActive(false);
            }
        }
    }

    public float Opacity
    {
        get
        {
            if (Character != null && Character.CurrentPendingDash != null)
            {
                var dist = Character.CurrentPendingDash.Value.ProjectedDistance;
                // With the defaults 3 and 7, a dash of 5 gives InverseLerp 0.5 and so opacity 0.5.
                // A dash of 3 or less gives 1, and 7 or more gives 0.
                return 1 - Mathf.Clamp01(Mathf.InverseLerp(FadeStartDistance, FadeEndDistance, dist));
            }
            else return 0.0f;
        }
    }
}
