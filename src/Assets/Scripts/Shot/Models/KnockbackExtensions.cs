/*
 * Routes a vector to the knockback target method that matches Unity's ForceMode.
 */
using UnityEngine;

public static class KnockbackExtensions
{
    public static void ApplyForceMode(this IKnockbackTarget target, Vector3 force, ForceMode forceMode)
    {
        // Impulse, Acceleration and Force go to the adjusted methods, while VelocityChange goes to
        // the raw one; any other value does nothing.
        switch (forceMode)
        {
            case ForceMode.Impulse:
                target.ApplyAdjustedImpulse (force);
                break;

            case ForceMode.Acceleration:
                target.ApplyAdjustedAcceleration (force);
                break;

            case ForceMode.Force:
                target.ApplyAdjustedForce (force);
                break;

            case ForceMode.VelocityChange:
                target.ApplyRawVelocityChange (force);
                break;
        }
    }
}
