public interface IShotHitTargetDispatcher
{
    ShotContactEvent OnShotHitTarget { get; }
}
