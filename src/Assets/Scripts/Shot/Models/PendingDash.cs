/// <summary>
/// Mutable value pairing an aim result with a projected dash distance.
/// </summary>
public struct PendingDash
{
    public AimResult Aim;
    public float ProjectedDistance;

    public PendingDash(AimResult aim, float projectedDistance)
    {
        Aim = aim;
        ProjectedDistance = projectedDistance;
    }
}
