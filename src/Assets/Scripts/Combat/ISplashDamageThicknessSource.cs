public interface ISplashDamageThicknessSource
{
    float? EffectiveSplashThickness { get; }
}
