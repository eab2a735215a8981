/*
 * Immutable description of a shot source: origin point, horizontal offset radius and the shooter's
 * own target. The public readonly fields are also exposed through explicit IShooter properties, so
 * code holding the interface reads the same values.
 */
using UnityEngine;

public struct Shooter : IShooter
{
    public Shooter (Vector3 shotOrigin, float horizontalOffsetRadius, IShotTarget selfTarget)
    {

        ShotOrigin = shotOrigin;
        HorizontalOffsetRadius = horizontalOffsetRadius;
        SelfTarget = selfTarget;
    }
    public readonly Vector3 ShotOrigin;
    public readonly float HorizontalOffsetRadius;
    public readonly IShotTarget SelfTarget;

    Vector3 IShooter.ShotOrigin {
        get {
            return ShotOrigin;
        }
    }

    float IShooter.HorizontalOffsetRadius {
        get {
            return HorizontalOffsetRadius;
        }
    }

    IShotTarget IShooter.SelfTarget {
        get {
            return SelfTarget;
        }
    }
}
