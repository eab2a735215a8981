using UnityEngine;

public class KinematicFiringSolution : IFiringSolution
{
    public KinematicSpawnableShot.Factory Factory;
    /// <summary>
    /// Physics representation of shooter's projectile. Used to compute spawn position & velocity.
    /// </summary>
    public KinematicSpawnableShot ShotPrefab;
    public Vector3 Origin;
    public Vector3 InitialVelocity;
    public IShooter Shooter;

    public Vector3? PointBlankVelocity;

    /// <summary>
    /// Each call spawns a separate shot. The spawned shot learns its shooter from the instructions.
    /// </summary>
    public void Execute(FireInstructions instructions)
    {
        Factory.Create(new KinematicSpawnableShotInfo(ShotPrefab, Origin, InitialVelocity, PointBlankVelocity, instructions));
    }
}
