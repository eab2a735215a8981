/// <summary>
/// Mutable value pairing a BasicShotInfo with a single IShotTarget for one request.
/// </summary>
public struct SpecifiedShotHeuristicRequest
{
    public SpecifiedShotHeuristicRequest(BasicShotInfo info, IShotTarget target)
    {
        Info = info;
        Target = target;
    }

    public BasicShotInfo Info;
    public IShotTarget Target;

}
