/*
 * A targeting condition that rejects aim points too close to the shooter or to players, sized by
 * MinDistance. The same settings are copied onto aiming visualizers and reported per target
 * through MinDistanceFromTarget. With DistanceFromShooterOnly set, only the shooter's own shot
 * target counts as a nearby player.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Zenject;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRMinDistanceFromPlayersCondition : SwitchBladeInitializableBehaviour, IBasicRecipeVisPostProcessor, IBasicRecipeTargetCondition, IMinDistanceFromTargetInfo
{
    [SwitchBladeInjectOptional]
    private IShotTarget SelfTarget;
    public float MinDistance;
    public bool DistanceFromShooterOnly;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public bool TargetIsValid(BasicRecipeConfirmedTarget targ)
    {
        // A non-positive MinDistance disables the condition entirely.
        if (MinDistance <= 0)
            return true;

        Vector3 disp = targ.Target.TargetPoint - targ.Shooter.ShotOrigin;
        // The shooter check is horizontal only. With MinDistance 3, a target 2 units away on the
        // ground plane is rejected whatever the height difference.
        disp.y = 0;
        if (disp.magnitude < MinDistance)
        {
            return false;
        }

        // The player check, by contrast, uses a full 3D sphere of radius MinDistance around the
        // target point.
        var colliders = Physics.OverlapSphere(targ.Target.TargetPoint, MinDistance, LayerMask.GetMask("Player"));
        foreach (var c in colliders)
        {
            var target = c.InjectResolveType<IShotTarget>(true, null);
            if (target != null)
            {
                // Without the shooter-only flag, any player found blocks the target; with it, only
                // the shooter's own target does.
                if (!DistanceFromShooterOnly || target == targ.Shooter.SelfTarget)
                    return false;
            }
        }

        return true;
    }

    public void PostProcess(GameObject visualizer)
    {
        // Hands the current settings to the visualizer as a new component, so its display matches
        // this condition.
        var over = visualizer.AddComponent<MinDistanceFromTargetOverride>();
        over.MinDistance = MinDistance;
        over.DistanceFromShooterOnly = DistanceFromShooterOnly;
    }

    public float? MinDistanceFromTarget(IShotTarget t)
    {
        if (CheckTarget(t))
            return MinDistance;
        return null;
    }

    private bool CheckTarget(IShotTarget t)
    {
        // In shooter-only mode the distance applies only to this object's own optionally injected
        // SelfTarget; any other target gets null.
        if (DistanceFromShooterOnly && t != SelfTarget)
            return false;
        return true;

    }
}
