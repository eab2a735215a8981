/*
 * Caches one firing solution per target for the most recent shooter and reports the radius ring to
 * draw. UpdateVisualization records the shooter and its shot origin, clears the cache, and refills
 * it with the calculator's results, leaving out targets whose solution is null.
 * CurrentlyAvailableTargets and CurrentSolutionForTarget read that cache until the next update.
 * TargetUIInfo draws a ring at the last origin using the effective radius, and in tutorial levels
 * only while the tutorial UI enables it.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;

public class SpecifiedShotVisualizer : SwitchBladeInitializableBehaviour, IVisualizedSpecifiedFiringSolutionCalculator, IShooterSource, ITargetUIInfo
{
    [SwitchBladeInject]
    private ISpecifiedFiringSolutionCalculator Calculator;
    [SwitchBladeInject]
    private IEffectiveRadiusSource RadiusSource;
    [SwitchBladeInject]
    private CombatEncounter Encounter;

    private Dictionary<IShotTarget, IFiringSolution> Solutions = new Dictionary<IShotTarget, IFiringSolution>();
    private Vector3 LastPosition;
    private IShooter LastShooter;

    protected override void Initialized()
    {
        // Resolves the same three dependencies by type, without InjectFields.
        Calculator = this.InjectResolveType<ISpecifiedFiringSolutionCalculator>(false);
        RadiusSource = this.InjectResolveType<IEffectiveRadiusSource>(false);
        Encounter = this.InjectResolveType<CombatEncounter>(false);
    }

    public void UpdateVisualization(VisualizedSpecifiedFiringSolutionRequest request)
    {
        Initialize();
        LastPosition = request.Shooter.ShotOrigin;
        LastShooter = request.Shooter;
        // Clearing drops targets from the previous update even when the new list omits them.
        Solutions.Clear();
        foreach (var target in request.PossibleTargets)
        {
            var solution = Calculator.Calculate(target, request.Shooter);
            if (solution != null)
            {
                Solutions.Add(target, solution);
            }
        }
    }

    /// <summary>
    /// A live view of the dictionary keys, so it reflects the latest update.
    /// </summary>
    public IEnumerable<IShotTarget> CurrentlyAvailableTargets => Solutions.Keys;

    public IFiringSolution CurrentSolutionForTarget(IShotTarget t)
    {
        IFiringSolution f;
        // TryGetValue leaves f null for a target that has no cached solution.
        Solutions.TryGetValue(t, out f);
        return f;
    }

    public void Finish()
    {
        gameObject.GameplayDestroy();
    }


    public TargetUIInfo? TargetUIInfo {
        get
        {
            Initialize();
            if (Encounter.IsTutorialLevel)
            {
                // In tutorial levels the ring needs the tutorial UI instance, its
                // enableBasicShotVisualizer flag and a non-null radius.
                if(TutorialBattleUI.Instance != null && TutorialBattleUI.Instance.enableBasicShotVisualizer && RadiusSource.EffectiveRadius != null)
                {
                    return new TargetUIInfo
                    {
                        Origin = LastPosition,
                        Radius = RadiusSource.EffectiveRadius.Value
                    };
                }
            } else if(RadiusSource.EffectiveRadius != null)
            {
                return new TargetUIInfo
                {
                    Origin = LastPosition,
                    Radius = RadiusSource.EffectiveRadius.Value
                };
            }
            // Null when there is no effective radius, for example from BRStraightRadialPath with
            // ExplodeUponReachingMaxLength off.
            return null;
        }
    }

    /// <summary>
    /// Null until UpdateVisualization has run once.
    /// </summary>
    public IShooter Shooter { get { Initialize(); return LastShooter; } }
}
