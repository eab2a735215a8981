using UnityEngine;

public interface IKnockbackTarget
{
    Vector3 Position { get; }
    void ApplyAdjustedImpulse(Vector3 impulse);
    void ApplyAdjustedAcceleration(Vector3 acceleration);
    void ApplyAdjustedForce(Vector3 force);
    void ApplyRawVelocityChange(Vector3 velocityChange);
}
