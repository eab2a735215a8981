using UnityEngine;

public interface IShotTarget
{
    Collider TargetCollider { get; }
}
