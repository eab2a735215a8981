using UnityEngine;

public struct ShotResult
{
    public ShotResult(AimResult aim, Vector3 knockbackImpulse)
    {
        // KnockbackImpulse is kept as given, with no scaling or clamping.
        KnockbackImpulse = knockbackImpulse;
        AimResult = aim;
    }

    // Direction and magnitude of the knockback
    /// <summary>
    /// Force*Time == Impulse
    /// </summary>
    public Vector3 KnockbackImpulse;

    public AimResult AimResult;
}
