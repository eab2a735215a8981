/*
 * While enabled, registers a minimum-distance override with CombatSelectionController and finishes
 * it on disable. The override returns MinDistance for every target. When DistanceFromShooterOnly
 * is set, it returns MinDistance only for the current shooter's own target and null for all
 * others.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

public class MinDistanceFromTargetOverride : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    CombatSelectionController Controller;
    [SwitchBladeInject]
    IShooterSource Shooter;

    ILens Override;

    public float MinDistance { get; set; }
    public bool DistanceFromShooterOnly { get; set; }

    protected override void Initialized()
    {
        this.InjectFields();
        InitializedThenEnabled();
    }

    protected override void InitializedThenEnabled()
    {
        // A new lens is requested on each enable, and OnDisable finishes it. The lambda reads
        // MinDistance and DistanceFromShooterOnly at call time, so later changes take effect.
        Override = Controller.OverrideMinDistanceFromTarget((target) =>
        {
            if (DistanceFromShooterOnly) {
                if (Shooter.Shooter != null && target == Shooter.Shooter.SelfTarget) {
                    return MinDistance;
                } else return null;
            } else {
                return MinDistance;
            }
        });
    }

    void OnDisable()
    {
        if (Override != null) { Override.Finish(); Override = null; }
    }
}
