public interface IShotGuidance
{
    void ShootAt(SpawnableShotConfig info);
}
