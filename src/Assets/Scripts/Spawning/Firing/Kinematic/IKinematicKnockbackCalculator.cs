using UnityEngine;

public interface IKinematicKnockbackCalculator
{
    Vector3 CalculateKnockbackForVelocity(Vector3 velocity);
}
