using UnityEngine;

public struct ShotKnockbackOverrideInfo
{
    public Vector3 ShotDirection;
}
