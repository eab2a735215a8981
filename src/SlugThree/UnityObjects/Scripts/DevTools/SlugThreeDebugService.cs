/// <summary>
/// Holder for one mutable air-walk flag, bound by the global installer only in non-release builds.
/// </summary>
public class SlugThreeDebugService
{
    public bool IsAirWalkEnabled;

    public SlugThreeDebugService()
    {
    }
}
