/*
 * Computes lobbed shots launched at a fixed incline angle, solving for the launch speed that lands
 * the shot on a target collider or on terrain under a screen pointer. Its pointer handling, range
 * check, spawn offset and point-blank check match the linear calculator, and it reuses that
 * class's static ApproximateSolution to sample the arc and reject blocked shots. It also owns the
 * two tuning constants the linear calculator reads. Accepted shots become KinematicFiringSolution
 * objects carrying the injected Factory.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class KinematicLobFiringSolution : SwitchBladeInitializableBehaviour, IEffectiveRadiusSource, IPointerFlightPathCalculator, IPointerFiringSolutionVisGenerator, IPointerFiringSolutionCalculator, ISpecifiedFiringSolutionCalculator, ISpecifiedFiringSolutionVisGenerator
{
    /// <summary>
    /// Horizontal range limit from the shot origin; zero or negative means unlimited.
    /// </summary>
    public float MaxRadius;

    /// <summary>
    /// Same value as the linear calculator's mask; used here for the pointer raycast, while arc
    /// sampling uses the linear class's mask.
    /// </summary>
    private int Mask
    {
        get { return 1; }
    }

    /// <summary>
    /// Physics representation of shooter's projectile. Used to compute spawn position & velocity.
    /// </summary>
    public KinematicSpawnableShot Shot;

    /// <summary>
    /// Launch angle above horizontal in degrees; at 80 the cosine is about 0.17, so horizontal
    /// speed stays above zero.
    /// </summary>
    [Range(0, 80)]
    public float InclineDegrees = 45;

    /// <summary>
    /// Fraction of the predicted flight time the sampled arc must pass before any hit; also read by
    /// the linear calculator.
    /// </summary>
    public static readonly float MinNormalizedFlightPath = .98f;
    /// <summary>
    /// Multiplier on the collider radius for the aim offset, spawn offset and sphere sampling; also
    /// read by the linear calculator.
    /// </summary>
    public static readonly float NormalizedRadiusPadding = 1.05f;

    [SwitchBladeInject]
    KinematicSpawnableShot.Factory Factory;
    /// <summary>
    /// Reused path buffer for pointer calls; copied to an array before return.
    /// </summary>
    List<Vector3> FlightPathCache = new List<Vector3>();

    IVisualizedSpecifiedFiringSolutionCalculator ISpecifiedFiringSolutionVisGenerator.SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedSpecifiedFiringSolutionCalculator>();
    }

    public float? EffectiveRadius
    {
        get
        {
            if (MaxRadius > 0)
            {
                return MaxRadius;
            }
            else
            {
                return null;
            }
        }
    }

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public IFiringSolution Calculate(IShotTarget target, IShooter shooter)
    {
        Initialize();

        var targetPosition = Vector3.zero;
        var targetBounds = new Bounds();

        // Without a collider the aim point is the world origin and the bounds are an empty box
        // there, still passed on so the point-blank check runs.
        if (target.TargetCollider)
        {
            targetPosition = target.TargetCollider.transform.position;
            targetBounds = target.TargetCollider.bounds;
        }

        return ComputeBaseSolution(shooter, targetPosition, targetBounds);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request)
    {
        Initialize();
        return CalculateBasePointerSolution(request);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request, out CalculatedFlightPath? flightPath)
    {
        Initialize();

        var result = this.CalculateBasePointerSolution(request, this.FlightPathCache);
        if (result != null)
        {
            // Reports the unpadded collider radius alongside the sampled path.
            flightPath = new CalculatedFlightPath
            {
                Path = this.FlightPathCache.ToArray(),
                Radius = this.Shot.GetComponent<SphereCollider>().radius
            };
        }
        else
        {
            flightPath = null;
        }
        return result;
    }

    IPointerFiringSolution CalculateBasePointerSolution(PointerFiringSolutionRequest request, List<Vector3> path = null)
    {
        if (path != null)
        {
            path.Clear();
        }

        if (request.ScreenPosition == null) return null;

        var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);

        var mask = Mask;

        if (Physics.Raycast(ray, out RaycastHit raycastHit, float.MaxValue, mask))
        {
            var pointerSolution = new KinematicPointerFiringSolution
            {
                WorldTransform = new PointerWorldTransform
                {
                    Position = raycastHit.point,
                    NormalTowardsSurface = raycastHit.normal
                }
            };

            // Only upward-facing targetable terrain gets a firing solution; other hits return a
            // pointer transform alone.
            if (raycastHit.collider.InjectResolveType<TargetableTerrain>(optional: true) != null &&
                Vector3.Dot(raycastHit.normal, Vector3.up) > 0.9f)
            {
                pointerSolution.Solution = ComputeBaseSolution(request.Shooter, raycastHit.point, normalTowardsSurface: raycastHit.normal, path: path);
            }

            return pointerSolution;
        }
        else
        {
            return null;
        }
    }

    KinematicFiringSolution ComputeBaseSolution(IShooter shooter, Vector3 targetPoint, Bounds? targetBounds = null, Vector3? normalTowardsSurface = null, List<Vector3> path = null)
    {
        // Unlike the linear calculator this reads Shot without a null check, so a Shot with a
        // SphereCollider must be assigned.
        var shotRadius = this.Shot.GetComponent<SphereCollider>().radius * NormalizedRadiusPadding;

        var actualTargetPoint = targetPoint;
        if (normalTowardsSurface != null)
        {
            actualTargetPoint += shotRadius * normalTowardsSurface.Value;
        }

        var delta = actualTargetPoint - shooter.ShotOrigin;
        delta.y = 0; // Ignore y distance

        if (MaxRadius > 0 && delta.magnitude > MaxRadius)
        {
            return null;
        }

        var horizontalShotDirection = delta.normalized;
        var flightOrigin = shooter.ShotOrigin + horizontalShotDirection * (shotRadius + shooter.HorizontalOffsetRadius);
        var deltaLocal = actualTargetPoint - flightOrigin;
        // Height is dropped so horizontalDistance is ground distance from the spawn point; the
        // height difference is taken separately as localY.
        deltaLocal.y = 0;
        var horizontalDistance = deltaLocal.magnitude;

        var sineInclineAngle = Mathf.Sin(Mathf.Deg2Rad * InclineDegrees);
        var cosInclineAngle = Mathf.Cos(Mathf.Deg2Rad * InclineDegrees);

        var localY = actualTargetPoint.y - flightOrigin.y;
        var gravity = Physics.gravity.y;
        // From y = d·tanθ + g·d²/(2·v²·cos²θ) with g negative, solved for v. Example: d = 10, θ =
        // 45°, localY = 0, g = -9.81 gives 981/10 under the root, so vi ≈ 9.9 m/s. When the target
        // lies above the incline line, the root argument is negative and vi is NaN.
        var vi = Mathf.Sqrt(horizontalDistance * horizontalDistance * gravity / (2 * localY * cosInclineAngle * cosInclineAngle - 2 * horizontalDistance * sineInclineAngle * cosInclineAngle));

        // NaN fails this comparison, so unreachable targets return null.
        if (vi >= 0)
        {
            var horizontalVelocity = cosInclineAngle * vi;
            var verticalVelocity = sineInclineAngle * vi;
            var velocity = new Vector3(horizontalVelocity * horizontalShotDirection.x, verticalVelocity, horizontalVelocity * horizontalShotDirection.z);

            // Horizontal speed is constant, so duration is distance over it; in the example about
            // 10 / 7.0 ≈ 1.43 s.
            var duration = horizontalDistance / horizontalVelocity;
            // Samples the arc with the full gravity vector and the padded radius, filling the path
            // buffer when one is given.
            var time = KinematicLinearFiringSolution.ApproximateSolution(path, flightOrigin, velocity, shotRadius, duration, Physics.gravity);
            var normalizedFlightPath = time / duration;
            // Arcs blocked before 98% of the flight time are rejected.
            if (normalizedFlightPath > MinNormalizedFlightPath)
            {
                Vector3? pointBlankVelocity = null;
                if (targetBounds != null)
                {
                    var bounds = targetBounds.Value;
                    // If the spawn point sits within one padded shot radius of the target bounds,
                    // the horizontal aim direction is stored as the point-blank direction for
                    // knockback.
                    var pointBlankDelta = bounds.ClosestPoint(flightOrigin) - flightOrigin;
                    if (pointBlankDelta.magnitude < shotRadius)
                    {
                        pointBlankVelocity = horizontalShotDirection;
                    }
                }

                return new KinematicFiringSolution
                {
                    Factory = Factory,
                    ShotPrefab = this.Shot,
                    Origin = flightOrigin,
                    PointBlankVelocity = pointBlankVelocity,
                    Shooter = shooter,
                    InitialVelocity = velocity
                };
            }
        }

        return null;
    }

    public IVisualizedPointerFiringSolutionCalculator SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedPointerFiringSolutionCalculator>();
    }
}
