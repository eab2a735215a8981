public interface IShotRadiusSource
{
    float Radius { get; }
}
