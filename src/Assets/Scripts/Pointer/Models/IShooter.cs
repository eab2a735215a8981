using UnityEngine;

public interface IShooter
{
    Vector3 ShotOrigin { get; }
    float HorizontalOffsetRadius { get; }
    IShotTarget SelfTarget { get; }
}
