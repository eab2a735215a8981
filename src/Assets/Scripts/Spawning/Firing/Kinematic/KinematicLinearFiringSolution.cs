/*
 * Computes straight-line or gravity-affected shots at a fixed launch speed, aimed either at a
 * given target collider or at the point under a screen pointer. Both entry paths run through
 * ComputeBaseSolution, which moves the spawn point out from the shooter, derives a launch velocity
 * and flight duration, then samples the trajectory with ApproximateSolution. Shots blocked before
 * nearly the whole flight are rejected. Accepted shots become KinematicFiringSolution objects
 * carrying the injected Factory, so each Calculate calls Initialize first. Pointer calls can also
 * return the sampled path, gathered in FlightPathCache and copied out.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class KinematicLinearFiringSolution : SwitchBladeInitializableBehaviour, IEffectiveRadiusSource, IPointerFlightPathCalculator, IPointerFiringSolutionVisGenerator, IPointerFiringSolutionCalculator, ISpecifiedFiringSolutionCalculator, ISpecifiedFiringSolutionVisGenerator
{
    /// <summary>
    /// Horizontal range limit in metres from the shot origin; zero or negative disables the range
    /// check.
    /// </summary>
    public float MaxRadius;

    /// <summary>
    /// Physics representation of shooter's projectile. Used to compute spawn position & velocity.
    /// </summary>
    public KinematicSpawnableShot Shot;

    /// <summary>
    /// Speed is fixed for every shot; the gravity branch solves only for the launch angle.
    /// </summary>
    public float Velocity = 5; // m/s

    [SwitchBladeInject]
    KinematicSpawnableShot.Factory Factory;
    /// <summary>
    /// Reused across pointer calls to collect sampled trajectory points; its contents are copied to
    /// an array before being returned, so each call overwrites the previous path.
    /// </summary>
    List<Vector3> FlightPathCache = new List<Vector3>();

    IVisualizedSpecifiedFiringSolutionCalculator ISpecifiedFiringSolutionVisGenerator.SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedSpecifiedFiringSolutionCalculator>();
    }

    /// <summary>
    /// Reports MaxRadius as the reach when it is positive, and null for unlimited reach, matching
    /// the range check in ComputeBaseSolution.
    /// </summary>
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

    /// <summary>
    /// Injects the [SwitchBladeInject] fields, including Factory, which every returned solution
    /// hands on for spawning.
    /// </summary>
    protected override void Initialized()
    {
        this.InjectFields();
    }

    public IFiringSolution Calculate(IShotTarget target, IShooter shooter)
    {
        // Initialize runs before any calculation so Factory is injected before it is copied into a
        // solution.
        Initialize();
        // Aims at the target collider's transform position and passes its bounds for the
        // point-blank check; no surface normal is given, so the aim point is not lifted.
        return ComputeBaseSolution(shooter, target.TargetCollider.transform.position, target.TargetCollider.bounds);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request)
    {
        Initialize();
        return CalculateBasePointerSolution(request);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request, out CalculatedFlightPath? flightPath)
    {
        Initialize();

        // Passing the cache makes ComputeBaseSolution record the sampled trajectory into it.
        var result = this.CalculateBasePointerSolution(request, this.FlightPathCache);
        if (result != null)
        {
            // Radius is the unpadded collider radius, while sampling used the radius scaled by
            // NormalizedRadiusPadding. When the pointer hits something that is not upward-facing
            // terrain, the cache was only cleared and the path is empty.
            flightPath = new CalculatedFlightPath
            {
                Path = this.FlightPathCache.ToArray(),
                Radius = this.Shot.GetComponent<SphereCollider>().radius
            };
        } else
        {
            flightPath = null;
        }
        return result;
    }

    IPointerFiringSolution CalculateBasePointerSolution(PointerFiringSolutionRequest request, List<Vector3> path = null)
    {
        // Clearing first means a call that exits early leaves an empty path rather than a stale
        // one.
        if (path != null)
        {
            path.Clear();
        }

        if (request.ScreenPosition == null) return null;

        // Needs a camera tagged as main; the ray runs from it through the pointer's screen
        // position.
        var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);

        var mask = Mask;

        if (Physics.Raycast(ray, out RaycastHit raycastHit, float.MaxValue, mask))
        {
            // The world transform is filled for any hit, so the caller gets a pointer position
            // even when no firing solution exists.
            var pointerSolution = new KinematicPointerFiringSolution
            {
                WorldTransform = new PointerWorldTransform
                {
                    Position = raycastHit.point,
                    NormalTowardsSurface = raycastHit.normal
                }
            };

            // Only targetable terrain facing mostly upward gets a solution: a dot product above
            // 0.9 means the normal is within about 25.8 degrees of straight up.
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

    /// <summary>
    /// Layer mask for the pointer raycast, the start-overlap check and the sphere casts; the lob
    /// calculator's arc sampling also goes through this mask via ApproximateSolution.
    /// </summary>
    private static int Mask
    {
        get { return 1; }
    }

    KinematicFiringSolution ComputeBaseSolution(IShooter shooter, Vector3 targetPoint, Bounds? targetBounds = null, Vector3? normalTowardsSurface = null, List<Vector3> path = null)
    {
        // Padded radius, e.g. a 0.2 collider radius becomes 0.21; it stays zero without a Shot
        // prefab.
        var shotRadius = 0f;
        if (Shot != null)
        {
            shotRadius = Shot.GetComponent<SphereCollider>().radius * KinematicLobFiringSolution.NormalizedRadiusPadding;
        }

        var actualTargetPoint = targetPoint;
        if (normalTowardsSurface != null)
        {
            // Lifting the aim point by one shot radius along the surface normal aims the shot
            // centre where the sphere would touch the surface.
            actualTargetPoint += shotRadius * normalTowardsSurface.Value;
        }

        var delta = actualTargetPoint - shooter.ShotOrigin;
        delta.y = 0; // Ignore y distance

        // Range is measured horizontally only, e.g. a target 6 m away and 10 m below passes a
        // MaxRadius of 8.
        if (MaxRadius > 0 && delta.magnitude > MaxRadius)
        {
            return null;
        }

        var horizontalShotDirection = delta.normalized;
        // The spawn point is pushed out horizontally toward the target by the shot radius plus the
        // shooter's offset radius, so the shot starts clear of the shooter; deltaLocal is then
        // measured from that point.
        var flightOrigin = shooter.ShotOrigin + horizontalShotDirection * (shotRadius + shooter.HorizontalOffsetRadius);
        var deltaLocal = actualTargetPoint - flightOrigin;

        Vector3 gravity;
        Vector3 velocity = Vector3.zero;
        float duration = float.NaN;
        // With gravity only the launch angle is solved; if the expression under the square root is
        // negative, root, angle and duration become NaN and no solution is returned.
        if (Shot.GetComponent<Rigidbody>().useGravity)
        {
            gravity = Physics.gravity;
            var horizontalDistance = Mathf.Sqrt(deltaLocal.x * deltaLocal.x + deltaLocal.z * deltaLocal.z);
            var height = deltaLocal.y;
            var gravityY = Physics.gravity.y;
            var root = Mathf.Sqrt(-Mathf.Pow(horizontalDistance, 4) * (Mathf.Pow(horizontalDistance, 2) * Mathf.Pow(gravityY, 2) - 2 * height * gravityY * Mathf.Pow(Velocity, 2) - Mathf.Pow(Velocity, 4)));
            var tangent = (Mathf.Pow(horizontalDistance, 4) * -gravityY + Mathf.Pow(horizontalDistance, 2) * height * Mathf.Pow(Velocity, 2) - height * root) / (horizontalDistance * (Mathf.Pow(horizontalDistance, 2) * height * gravityY + Mathf.Pow(horizontalDistance, 2) * Mathf.Pow(Velocity, 2) - root));
            // Adding 2π leaves the sine and cosine used below unchanged.
            var angle = Mathf.Atan(tangent) + 2 * Mathf.PI;
            Debug.Log("angle: " + angle);
            if (!float.IsNaN(angle))
            {
                // The horizontal part uses the flattened delta direction scaled by the cosine, so
                // all vertical speed comes from the sine term.
                velocity = delta.normalized * Mathf.Cos(angle) * Velocity;
                velocity.y = Mathf.Sin(angle) * Velocity;
                Debug.Log(angle * Mathf.Rad2Deg);
                duration = Mathf.Sqrt(2) * horizontalDistance / Mathf.Sqrt((Mathf.Pow(horizontalDistance, 2) * height * gravityY + Mathf.Pow(horizontalDistance, 2) * Mathf.Pow(Velocity, 2) - root) / (Mathf.Pow(horizontalDistance, 2) + Mathf.Pow(height, 2)));
                Debug.Log("T: " + duration);
            }
        }
        else
        {
            // Without gravity the shot flies straight to the aim point, e.g. deltaLocal (3, 0, 4)
            // at 5 m/s gives velocity (3, 0, 4) and duration 1 s.
            gravity = Vector3.zero;
            var velocityDirection = deltaLocal.normalized;
            velocity = velocityDirection * Velocity;
            duration = deltaLocal.magnitude / Velocity;
        }

        if (!float.IsNaN(duration))
        {
            // Sampling returns how far into the flight the sphere got before hitting something;
            // dividing by duration gives the fraction flown, e.g. a hit at 1.2 s of 1.43 s is
            // 0.84, below the 0.98 threshold, so the blocked shot is rejected.
            var time = ApproximateSolution(path, flightOrigin, velocity, shotRadius, duration, gravity);
            var normalizedFlightPath = time / duration;
            if (normalizedFlightPath > KinematicLobFiringSolution.MinNormalizedFlightPath)
            {
                Vector3? pointBlankVelocity = null;
                // Point-blank is checked only when bounds are given: if the target bounds come
                // within one shot radius of the spawn point, the horizontal direction is stored
                // for knockback.
                if (targetBounds != null)
                {
                    var bounds = targetBounds.Value;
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

    /// <summary>
    /// Samples p = start + v·t + ½·g·t² one fixed physics step at a time, sphere-casting between
    /// samples against Mask. Returns Duration when nothing is hit, 0 when the sphere already
    /// overlaps something at the start, otherwise the end time of the step in which the hit
    /// happened, which can overstate the hit time by up to one step. The list, when given, receives
    /// the start point and every sample.
    /// </summary>
    public static float ApproximateSolution(List<Vector3> result, Vector3 StartPosition, Vector3 Velocity, float Radius, float Duration, Vector3 gravity)
    {
        if (result != null)
        {
            result.Clear();
        }

        bool hitSomething = false;

        Vector3 lastPosition = StartPosition;

        float time = 0;
        if (result != null)
        {
            result.Add(lastPosition);
        }

        var overlaps = Physics.OverlapSphere(StartPosition, Radius, Mask);

        if (overlaps.Length > 0)
        {
            return time;
        }

        while (!hitSomething && time < Duration)
        {
            // The last step is clamped to Duration, e.g. 1.43 s at a 0.02 s step takes 72 steps
            // and ends exactly at 1.43.
            time = Mathf.Min(Duration, time + Time.fixedDeltaTime);
            var newPos = StartPosition + Velocity * time + 0.5f * gravity * time * time;

            var ray = new Ray(lastPosition, (newPos - lastPosition).normalized);

            hitSomething = Physics.SphereCast(ray, Radius, out RaycastHit hit, (newPos - lastPosition).magnitude, Mask);
            Debug.DrawLine(newPos, lastPosition, Color.red, .1f, false);

            if (hitSomething)
            {
                // Moves the final point back to where the sphere cast stopped, so the path ends at
                // contact.
                newPos = ray.GetPoint(hit.distance);
            }

            result?.Add(newPos);
            lastPosition = newPos;
        }

        return time;
    }

    /// <summary>
    /// The visualizer is resolved from this component's injection context rather than created here.
    /// </summary>
    public IVisualizedPointerFiringSolutionCalculator SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedPointerFiringSolutionCalculator>();
    }
}
