using UnityEngine;

/// <summary>
/// A scriptable object used to associate a class with a location.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Combat Class")]
public class CombatClass : ScriptableObject, IPhysicalHPModuleInfo, IResourceInfo, ICharacterInfo, IHPModuleInfo {
    /// <summary>
    /// The basic shot information.
    /// </summary>
    [SerializeField]
    BasicShotInfo BasicShotInfo;

    /// <summary>
    /// How many moving actions can they do per turn?
    /// </summary>
    /// <value>The max moves.</value>
    [SerializeField]
    int MaxMoves = 1;

    /// <summary>
    /// How many basic attack actions can they do per turn?
    /// </summary>
    /// <value>The max basic shots.</value>
    [SerializeField]
    int MaxBasicShots = 1;

    /// <summary>
    /// How much max hit point can they have in a battle?
    /// </summary>
    [SerializeField]
    int MaxHitPoints = 2;

    [SerializeField]
    float BaseMass = 1f;

    /// <summary>
    /// Explicit interface implementations are reachable only through the interface, so other
    /// scripts cannot read these serialized values through the class type directly.
    /// </summary>
    float IPhysicalHPModuleInfo.BaseMassSquared {
        get {
            return BaseMass;
        }
    }

    int IResourceInfo.MaxMoves {
        get {
            return MaxMoves;
        }
    }

    int IResourceInfo.MaxBasicShots {
        get {
            return MaxBasicShots;
        }
    }

    /// <summary>
    /// Gets the basic attack information.
    /// </summary>
    /// <value>The basic attack.</value>
    BasicShotInfo ICharacterInfo.BasicShot {
        get {
            return BasicShotInfo;
        }
    }

    /// <summary>
    /// The int max hit points widens to decimal without loss, so HP modules start at full health.
    /// </summary>
    decimal IHPModuleInfo.InitialHitpoints {
        get {
            return MaxHitPoints;
        }
    }
}
