using UnityEngine;

public struct TargetUIInfo {
    public Vector3 Origin;
    public float Radius;
}
