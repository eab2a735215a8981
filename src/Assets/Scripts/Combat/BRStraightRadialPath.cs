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
}
