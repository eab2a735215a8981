/*
 * Mutable value type that carries only an Impulse vector.
 */
using UnityEngine;

public struct DamageResult
{
    public DamageResult(Vector3 impulse)
    {
        Impulse = impulse;
    }

    public Vector3 Impulse;
}
