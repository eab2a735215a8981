using UnityEngine;

public struct TargetReticuleInfo {
    public bool IsValidTarget;
    public Vector3 Position;
    public Vector3 NormalTowardsSurface;
}
