/// <summary>
/// A plain settable shot radius that is not tied to any collider.
/// </summary>
public class ShotRadiusSource : IShotRadiusSource
{
    public float Radius { get; set; }
}
