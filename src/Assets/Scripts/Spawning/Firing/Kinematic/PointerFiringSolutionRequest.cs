using UnityEngine;

public struct PointerFiringSolutionRequest
{
    public Vector3? ScreenPosition;
    public IShooter Shooter;
}
