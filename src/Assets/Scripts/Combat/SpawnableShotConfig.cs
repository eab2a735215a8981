using UnityEngine;

public struct SpawnableShotConfig
{
    public Vector3 Direction;
    public float Power;
}
