using UnityEngine;

public class ShotResultGenerator : MonoBehaviour, IShotResultGenerator
{
    public KinematicShotResultCalculator Knockback;

    public ShotResult GetShootResult(SpawnableShotConfig info)
    {
        var aim = info.Direction * info.Power;
        return new ShotResult(new AimResult(aim), Knockback.CalculateKnockbackForVelocity(aim));
    }
}
