/*
 * Computes a lobbed, ballistic shot path from the shooter to a target point at a fixed launch
 * incline. It solves for the launch speed under Physics.gravity and samples the arc at the physics
 * timestep into a caller-supplied list. MaxRadius, when positive, limits range and is also
 * reported as the effective radius. FiringRequestToRaycasts is a shared helper that shot mappers
 * use to turn a screen position into every hit along the camera ray, nearest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Zenject;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRLobPathGenerator : SwitchBladeInitializableBehaviour, IEffectiveRadiusSource, IBasicRecipePathGenerator
{
    private int Mask
    {
        get
        {
            return 1;
        }
    }

    [Range(0f, 80f)]
    public float InclineDegrees = 45f;
    /// <summary>
    /// Zero or less means unlimited range: EffectiveRadius then reports null and TryGetPath skips
    /// the range check.
    /// </summary>
    public float MaxRadius;

    [SwitchBladeInject]
    private CombatConstants Constants;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public float? EffectiveRadius
    {
        get
        {
            if (MaxRadius > 0)
                return MaxRadius;

            return null;
        }
    }

    public bool TryGetPath(IShooter shooter, float radius, Vector3 targetPoint, Vector3? normalTowardsTargetPoint, List<Vector3> path, out BasicRecipePath result)
    {
        // Makes sure injection has run, so Constants is set before it is read below.
        Initialize();
        result = default(BasicRecipePath);
        if (normalTowardsTargetPoint != null)
        {
            // Pushes the aim point out by radius along the given normal, so the arc ends that far
            // from the surface.
            targetPoint += radius * normalTowardsTargetPoint.Value;
        }

        var delta = targetPoint - shooter.ShotOrigin;
        // Range and direction are measured on the horizontal plane only.
        delta.y = 0;
        if (MaxRadius > 0 && delta.magnitude > MaxRadius)
        {
            return false;
        }

        var direction = delta.normalized;
        // The launch point starts outside the shooter, offset horizontally toward the target by
        // the shot radius plus the shooter's horizontal offset radius.
        var origin = shooter.ShotOrigin + direction * (radius + shooter.HorizontalOffsetRadius);
        var local = targetPoint - origin;
        var height = local.y;
        local.y = 0;
        var distance = local.magnitude;

        var sine = Mathf.Sin(Mathf.Deg2Rad * InclineDegrees);
        var cosine = Mathf.Cos(Mathf.Deg2Rad * InclineDegrees);
        // Inverted from the projectile height equation h = d·tanθ + g·d²/(2v²cos²θ), with g =
        // Physics.gravity.y (negative). Example: 45°, d 10, h 0, g -9.81 gives v² = 100·-9.81 /
        // -10 = 98.1, so v ≈ 9.9.
        var speed = Mathf.Sqrt(distance * distance * Physics.gravity.y / (2 * height * cosine * cosine - 2 * distance * sine * cosine));
        // A target too high for the incline makes the square-root argument negative and speed NaN;
        // zero distance gives speed 0. The comparison rejects both.
        if (!(speed > 0))
        {
            return false;
        }

        var velocity = new Vector3(cosine * speed * direction.x, sine * speed, cosine * speed * direction.z);
        // Duration is horizontal distance over horizontal speed; for the example above, 10 /
        // (0.707 · 9.9) ≈ 1.43 s.
        ApproximatePath(path, origin, velocity, distance / (cosine * speed), Physics.gravity, Time.fixedDeltaTime);
        result = new BasicRecipePath(origin, velocity, true, Constants.DefaultMaxShotDuration, 0.99f);
        return true;
    }

    /// <summary>
    /// Fills result with the start point plus one point per deltaTime step along x(t) = start + v·t
    /// + ½·g·t². A null result list computes nothing visible, and a Duration of zero or less yields
    /// only the start point.
    /// </summary>
    public static void ApproximatePath(
        List<Vector3> result,
        Vector3 StartPosition,
        Vector3 Velocity,
        float Duration,
        Vector3 gravity,
        float deltaTime)
    {
        if (result != null)
        {
            result.Clear();
        }
        Vector3 previousPoint = StartPosition;
        float elapsedTime = 0;

        if (result != null)
            result.Add(previousPoint);

        while (elapsedTime < Duration)
        {
            // The last step is clamped to Duration, so the final sample lands exactly on the arc's
            // end even when Duration is not a multiple of deltaTime.
            elapsedTime = Mathf.Min(Duration, elapsedTime + deltaTime);
            var point = StartPosition + Velocity * elapsedTime + 0.5f * gravity * elapsedTime * elapsedTime;

            if (result != null)
                result.Add(point);

            previousPoint = point;
        }
    }

    public static RaycastHit[] FiringRequestToRaycasts(PointerFiringSolutionRequest request)
    {
        // ScreenPosition must have a value here; reading Value on an empty nullable throws.
        var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);
        // Unlimited length and a mask of all bits, so every collider on the ray is returned.
        var hits = Physics.RaycastAll(ray, float.MaxValue, int.MaxValue);

        // sort by min distance
        Array.Sort(hits, (RaycastHit r1, RaycastHit r2) => r1.distance.CompareTo(r2.distance));
        return hits;
    }
}
