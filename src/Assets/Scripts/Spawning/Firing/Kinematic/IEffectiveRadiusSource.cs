public interface IEffectiveRadiusSource
{
    float? EffectiveRadius { get; }
}
