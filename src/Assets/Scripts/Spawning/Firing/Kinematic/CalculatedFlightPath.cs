using UnityEngine;

public struct CalculatedFlightPath
{
    public Vector3[] Path;
    public float Radius;
}
