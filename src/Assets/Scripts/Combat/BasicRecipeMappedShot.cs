/// <summary>
/// Value types passed along the basic recipe shot pipeline. A mapped shot holds an optional
/// location, which pairs an optional crosshair transform with an optional target. A confirmed
/// target fixes that target together with its shooter. A path holds launch data for the flight:
/// origin, velocity, gravity flag, duration limit and the share of the path that must be
/// unobstructed.
/// </summary>
public struct BasicRecipeMappedShot
{
    public readonly BasicRecipeMappedShotLocation? MappedLocation;
    public BasicRecipeMappedShot(BasicRecipeMappedShotLocation? mappedLocation)
    {
        MappedLocation = mappedLocation;
    }
    /// <summary>
    /// Reads both .Value properties, so it throws InvalidOperationException unless MappedLocation
    /// and its MappedTarget are both set. Call it only on a shot that mapped.
    /// </summary>
    public BasicRecipeConfirmedTarget ToConfirmedTarget(IShooter shooter) => new BasicRecipeConfirmedTarget(MappedLocation.Value.CrosshairLocation, MappedLocation.Value.MappedTarget.Value, shooter);
}

public struct BasicRecipeMappedShotLocation
{
    public readonly PointerWorldTransform? CrosshairLocation;
    public readonly BasicRecipeMappedShotTarget? MappedTarget;
    public BasicRecipeMappedShotLocation(PointerWorldTransform? crosshairLocation, BasicRecipeMappedShotTarget? mappedShot) { CrosshairLocation = crosshairLocation;  MappedTarget = mappedShot; }
}

public struct BasicRecipeMappedShotTarget
{
    public readonly UnityEngine.Vector3 TargetPoint;
    /// <summary>
    /// Stays null when no facing is known; BRStraightRadialPath.TryGetPath accepts it as nullable.
    /// </summary>
    public readonly UnityEngine.Vector3? NormalTowardsTargetPoint;
    public readonly bool ShotShouldIgnorePlayers;
    /// <summary>
    /// Together with FlightDelegateMask, it describes which colliders should stop the shot in
    /// flight, as ShouldBlockTerrain and ShouldBlockTerrainMask do for terrain.
    /// </summary>
    public readonly ShouldBlockShot FlightDelegate;
    public readonly int FlightDelegateMask;
    public BasicRecipeMappedShotTarget(
        UnityEngine.Vector3 targetPoint, 
        UnityEngine.Vector3? normalTowardsTargetPoint,
        bool shotShouldIgnorePlayers, 
        ShouldBlockShot flightDelegate, 
        int flightDelegateMask)
    {
        TargetPoint = targetPoint;
        NormalTowardsTargetPoint = normalTowardsTargetPoint;
        ShotShouldIgnorePlayers = shotShouldIgnorePlayers;
        FlightDelegate = flightDelegate;
        FlightDelegateMask = flightDelegateMask;
    }

    public delegate bool ShouldBlockShot(UnityEngine.Collider col);
}

public struct BasicRecipeConfirmedTarget
{
    public readonly PointerWorldTransform? CrosshairLocation;
    public readonly BasicRecipeMappedShotTarget Target;
    public readonly IShooter Shooter;
    public BasicRecipeConfirmedTarget(PointerWorldTransform? worldTransform, BasicRecipeMappedShotTarget target, IShooter shooter)
    {
        CrosshairLocation = worldTransform;
        Target = target;
        Shooter = shooter;
    }
}

public struct BasicRecipePath
{
    public readonly UnityEngine.Vector3 Origin;
    public readonly UnityEngine.Vector3 InitialVelocity;
    /// <summary>
    /// BRStraightRadialPath passes false here, for a straight shot.
    /// </summary>
    public readonly bool UseGravity;
    public readonly float MaxShotDuration;
    /// <summary>
    /// Given as a fraction; BRStraightRadialPath passes 0.99.
    /// </summary>
    public readonly float MinimumUnobstructedPathPercent;
    public BasicRecipePath(UnityEngine.Vector3 origin, UnityEngine.Vector3 initialVelocity, bool useGravity, float maxShotDuration, float minimumUnobstructedPathPercent)
    {
        Origin = origin;
        InitialVelocity = initialVelocity;
        UseGravity = useGravity;
        MaxShotDuration = maxShotDuration;
        MinimumUnobstructedPathPercent = minimumUnobstructedPathPercent;
    }
}
