using UnityEngine;

public interface IPlayerIsAiming
{
    Vector3? PlayerAimFocus { get; }

    AimResult? PlayerAimResult { get; }
}
