using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using FullInspector;
using UnityEngine;

/// <summary>
/// A scriptable object used to associate a class with a location.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Enemy Class")]
public class EnemyClass : BaseScriptableObject, IPhysicalHPModuleInfo, IResourceInfo, IHPModuleInfo {
    // We need to store a list of enemy basic shot infos SO we can place them on an inspector.
    [Serializable] public class EnemyBasicShotInfo {
        // The description of the shot used by the enemy.
        public BasicShotInfo ShotInfo;

        // The minimum round on which to use this.
        public int MinimumRoundNumber = 1;
    }

    // The style of movement that this enemy uses.
    public enum MovementStyle {
        NavAgent, // Uses the navigation agent so the enemy walks around.
        Fling // Uses a FlingMovement component to control movement
    }

    /// <summary>
    /// Chooses between walking with the navigation agent and flinging. Each style needs its
    /// matching component on the enemy.
    /// </summary>
    public MovementStyle MoveStyle;

    // How much max hit point can they have in a battle?
    [SerializeField] int MaxHitPoints = 2;

    // The list enemy basic shot infos.
    [SerializeField] List<EnemyBasicShotInfo> EnemyBasicShotInfos = new List<EnemyBasicShotInfo>();

    // The list of evasive shot infos.
    [SerializeField] List<EnemyBasicShotInfo> EvasiveShotInfos = new List<EnemyBasicShotInfo>();

    // The base mass of this enemy. This is used for fling movement
    // and causes an enemy to stop at a certain distance based on
    // their mass.
    [SerializeField] float BaseMass = 1f;

    // The distance this enemy can move on their turn.
    [SerializeField] float MaximumMoveDistance = 5f;

    /// <summary>
    /// How many moving actions can they do per turn?
    /// </summary>
    /// <value>The max moves.</value>
    public int NumMoves = 2;

    /// <summary>
    /// How many basic attack actions can they do per turn?
    /// </summary>
    /// <value>The max basic shots.</value>
    public int NumBasicShots = 1;

    float IPhysicalHPModuleInfo.BaseMassSquared {
        get {
            return BaseMass;
        }
    }

    int IResourceInfo.MaxMoves {
        get {
            return NumMoves;
        }
    }

    int IResourceInfo.MaxBasicShots {
        get {
            return NumBasicShots;
        }
    }

    public float MaxMoveDistance {
        get {
            return MaximumMoveDistance;
        }
    }

    public decimal InitialHitpoints {
        get {
            return MaxHitPoints;
        }
    }

    /// <summary>
    /// Picks the entry with the highest minimum round that does not exceed the current round. With
    /// entries at 1 and 3, round 2 uses the round-1 shot and round 5 uses the round-3 shot. It
    /// returns null when the list is empty or every minimum is above the round. Ties keep list
    /// order.
    /// </summary>
    public BasicShotInfo BasicShotInfoForRound (RoundInfo info) {
        var min = EnemyBasicShotInfos
            .OrderByDescending(o => o.MinimumRoundNumber)
            .FirstOrDefault(o => o.MinimumRoundNumber <= info.RoundNumber);

        return min != null ? min.ShotInfo : null;
    }

    public BasicShotInfo EvasiveShotInfoForRound (RoundInfo info) {
        var min = EvasiveShotInfos
            .OrderByDescending(o => o.MinimumRoundNumber)
            .FirstOrDefault(o => o.MinimumRoundNumber <= info.RoundNumber);

        return min != null ? min.ShotInfo : null;
    }
    
    /// <summary>
    /// Snapshots the scalar values, so tier changes never touch the asset. The two shot lists are
    /// passed as references and remain shared with this asset.
    /// </summary>
    public EnemyClassInfo GetEnemyClassInfo (DifficultyTier tier = null) {
        var result = new EnemyClassInfo(MaxHitPoints,
                                        EnemyBasicShotInfos,
                                        EvasiveShotInfos,
                                        BaseMass,
                                        MaximumMoveDistance,
                                        NumMoves,
                                        NumBasicShots,
                                        MoveStyle);

        // Modifiers are added without clamping. NumMoves 2 with a MoveModifier of -3 gives -1, so
        // tiers must be authored to keep counts sensible.
        if (tier != null) {
            result.NumBasicShots += tier.ShotsModifier;
            result.MaxHitPoints  += tier.HitPointsModifier;
            result.NumMoves      += tier.MoveModifier;
        }

        return result;
    }
}

/// <summary>
/// Per-battle copy of an enemy class after difficulty adjustments. Its counts and hit points can be
/// changed independently of the asset.
/// </summary>
public class EnemyClassInfo : IPhysicalHPModuleInfo, IResourceInfo, IHPModuleInfo {
    // How much max hit point can they have in a battle?
    public int MaxHitPoints;

    // The list enemy basic shot infos.
    public readonly List<EnemyClass.EnemyBasicShotInfo> EnemyBasicShotInfos;

    // The list of evasive shot infos.
    public readonly List<EnemyClass.EnemyBasicShotInfo> EvasiveShotInfos;

    // The base mass of this enemy. This is used for fling movement
    // and causes an enemy to stop at a certain distance based on
    // their mass.
    public float BaseMass;

    // The distance this enemy can move on their turn.
    public float MaximumMoveDistance;

    /// <summary>
    /// How many moving actions can they do per turn?
    /// </summary>
    /// <value>The max moves.</value>
    public int NumMoves;

    /// <summary>
    /// How many basic attack actions can they do per turn?
    /// </summary>
    /// <value>The max basic shots.</value>
    public int NumBasicShots;

    public readonly EnemyClass.MovementStyle MoveStyle;

    public EnemyClassInfo(
        int maxHitPoints,
        List<EnemyClass.EnemyBasicShotInfo> enemyBasicShotInfos,
        List<EnemyClass.EnemyBasicShotInfo> evasiveShotInfos,
        float baseMass,
        float maximumMoveDistance,
        int numMoves,
        int numBasicShots,
        EnemyClass.MovementStyle moveStyle) {

        MaxHitPoints = maxHitPoints;
        EnemyBasicShotInfos = enemyBasicShotInfos;
        EvasiveShotInfos = evasiveShotInfos;
        BaseMass = baseMass;
        MaximumMoveDistance = maximumMoveDistance;
        NumMoves = numMoves;
        NumBasicShots = numBasicShots;
        MoveStyle = moveStyle;
    }

    int IResourceInfo.MaxMoves {
        get {
            return NumMoves;
        }
    }

    int IResourceInfo.MaxBasicShots {
        get {
            return NumBasicShots;
        }
    }

    public float BaseMassSquared {
        get {
            return BaseMass;
        }
    }

    public decimal InitialHitpoints {
        get {
            return MaxHitPoints;
        }
    }

    public float MaxMoveDistance {
        get {
            return MaximumMoveDistance;
        }
    }

    /// <summary>
    /// Same round-based selection as on the enemy class. Null means no shot is available for this
    /// round.
    /// </summary>
    public BasicShotInfo BasicShotInfoForRound (RoundInfo info) {
        var min = EnemyBasicShotInfos
            .OrderByDescending(o => o.MinimumRoundNumber)
            .FirstOrDefault(o => o.MinimumRoundNumber <= info.RoundNumber);

        return min != null ? min.ShotInfo : null;
    }

    public BasicShotInfo EvasiveShotInfoForRound (RoundInfo info) {
        var min = EvasiveShotInfos
            .OrderByDescending(o => o.MinimumRoundNumber)
            .FirstOrDefault(o => o.MinimumRoundNumber <= info.RoundNumber);

        return min != null ? min.ShotInfo : null;
    }

    /// <summary>
    /// Lists all the basic shots of this enemy.
    /// </summary>
    /// <param name="toPopulate">To populate.</param>
    public void ListAllBasicShots(ICollection<BasicShotInfo> toPopulate) {
        // Basic shots are added before evasive shots. Duplicates and null shot infos are added
        // as-is if the collection accepts them.
        foreach (var s in EnemyBasicShotInfos) {
            toPopulate.Add(s.ShotInfo);
        }

        foreach (var e in EvasiveShotInfos) {
            toPopulate.Add(e.ShotInfo);
        }
    }
}
