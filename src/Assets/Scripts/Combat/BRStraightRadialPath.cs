/*
 * Builds a straight, gravity-free, horizontal shot path from the shooter toward a target point,
 * for use as a basic recipe path generator. TryGetPath rejects targets that are too close, or
 * beyond MaxShotLength when the shot explodes there, and otherwise fills a two-point preview path
 * and returns launch data. EffectiveRadius reports MaxShotLength only when the shot explodes at
 * that length.
 */
using System.Collections.Generic;
using UnityEngine;
using DALRARA.SwitchBlade;

public class BRStraightRadialPath : SwitchBladeInitializableBehaviour, IEffectiveRadiusSource, IBasicRecipePathGenerator
{
    public float Velocity = 5;
    public float MaxShotLength = 15;
    public bool ExplodeUponReachingMaxLength = true;
    [SwitchBladeInject]
    private CombatConstants Constants;

    public float? EffectiveRadius { get => ExplodeUponReachingMaxLength ? MaxShotLength : (float?)null; }

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public bool TryGetPath(IShooter shooter, float radius, Vector3 targetPoint, Vector3? normalTowardsTargetPoint, List<Vector3> path, out BasicRecipePath result)
    {
        // Runs field injection first, because Constants is read below when the shot does not
        // explode at max length.
        Initialize();
        var direction = targetPoint - shooter.ShotOrigin;
        // Flattens the aim, so the path stays at the height of ShotOrigin whatever the target's
        // height.
        direction.y = 0;
        var distance = direction.magnitude;
        var offset = shooter.HorizontalOffsetRadius + radius;
        // Example: HorizontalOffsetRadius 1 plus radius 0.5 gives offset 1.5, so a target 1.2 away
        // fails; with MaxShotLength 15 and exploding on, a target 16 away also fails.
        if (distance <= offset || (ExplodeUponReachingMaxLength && distance > MaxShotLength))
        {
            result = default(BasicRecipePath);
            return false;
        }
        direction /= distance;
        var origin = shooter.ShotOrigin + direction * offset;
        path.Clear();
        path.Add(origin);
        path.Add(shooter.ShotOrigin + direction * distance);
        // Example: offset 1.5, MaxShotLength 15 and Velocity 5 give (15 - 1.5) / 5 = 2.7 seconds
        // of flight.
        var duration = ExplodeUponReachingMaxLength ? (MaxShotLength - offset) / Velocity : Constants.DefaultMaxShotDuration;
        result = new BasicRecipePath(origin, direction * Velocity, false, duration, 0.99f);
        return true;
    }
}
