/*
 * Launches a shot. SpawnCopy instantiates this shot prefab just outside the shooter's horizontal
 * radius, facing the flattened direction, and starts the copy. BeginShot takes an interstitial
 * lens for the current round and finishes it at once when DelayEndOfRound is false, or on destroy
 * otherwise. It then records the normalized direction and power, hands them to the injected
 * guidance, and returns the injected result generator's result.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public class SpawnableShot : SwitchBladeInitializableBehaviour, IShot
{
    [SwitchBladeInject]
    private IShotGuidance Logic;
    [SwitchBladeInject]
    private IShotResultGenerator ResultGenerator;
    [SwitchBladeInject]
    private CombatState Controller;

    private SpawnableShotConfig Info;
    private RoundLens Lens;
    public bool DelayEndOfRound = true;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    private void OnGameplayDestroy()
    {
        if (Lens != null)
        {
            Lens.Finish();
        }
    }

    public ShotResult SpawnCopy(SimplePrefabFactory factory, Vector3 dir, float power, IShooter shooter)
    {
        var radius = shooter.HorizontalOffsetRadius;
        var newShot = factory.Instantiate(this);
        var size = newShot.GetComponent<Collider>().bounds.size;
        // Uses full bounds sizes, not half-extents, taking the larger of x and y.
        var shotRadius = Mathf.Max(size.x, size.y);
        // Flattens the direction before both the spawn point and the rotation, so the shot starts
        // level.
        dir.y = 0;
        // Example: HorizontalOffsetRadius 1 and a shot size of 0.5 put the spawn point 1.6 units
        // from ShotOrigin.
        var point = shooter.ShotOrigin + dir.normalized * (radius + shotRadius + 0.1f);
        var quad = Quaternion.LookRotation(dir);
        newShot.transform.position = point;
        newShot.transform.rotation = quad;
        return newShot.BeginShot(dir, power);
    }

    public SpawnableShotConfig ShotInfo { get => Info; }

    ShotResult BeginShot(Vector3 dir, float power)
    {
        // Injection must finish before Controller, Logic and ResultGenerator are used below.
        Initialize();
        Lens = Controller.RequestInterstitialLensForCurrentRound();
        if (!DelayEndOfRound)
        {
            Lens.Finish();
        }
        Info = new SpawnableShotConfig
        {
            Direction = dir.normalized,
            Power = power
        };
        Logic.ShootAt(Info);
        return ResultGenerator.GetShootResult(Info);
    }
}
