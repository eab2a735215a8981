public interface IBasicRecipeShotMapper
{
    BasicRecipeMappedShot TryMapShotTarget(IShotTarget t, IShooter shooter);
    BasicRecipeMappedShot TryMapRaycast(PointerFiringSolutionRequest request);
}
