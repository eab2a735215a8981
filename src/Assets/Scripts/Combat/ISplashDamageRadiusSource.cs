public interface ISplashDamageRadiusSource
{
    float? EffectiveSplashRadius { get; }
}
