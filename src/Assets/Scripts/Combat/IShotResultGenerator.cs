public interface IShotResultGenerator
{
    ShotResult GetShootResult(SpawnableShotConfig info);
}
