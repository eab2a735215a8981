/*
 * Knockback pushes opposite the travel direction with magnitude KnockbackImpulse; zero velocity
 * gives none.
 */
using System;
using UnityEngine;

[Serializable]
public struct KinematicShotResultCalculator : IKinematicKnockbackCalculator
{
    public float KnockbackImpulse;

    public Vector3 CalculateKnockbackForVelocity(Vector3 velocity)
    {
        return velocity.normalized * -1 * KnockbackImpulse;
    }
}
