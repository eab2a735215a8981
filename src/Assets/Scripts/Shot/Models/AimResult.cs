using UnityEngine;

public struct AimResult
{
    /// <summary>
    /// Not normalized, so the vector's length is kept as given.
    /// </summary>
    public AimResult(Vector3 direction)
    {
        AimDirection = direction;
    }

    // Direction and magnitude in 3 space relative to shot origin 
    public Vector3 AimDirection;
}
