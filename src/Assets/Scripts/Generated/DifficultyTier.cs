using UnityEngine;

/// <summary>
/// A scriptable object used to describe
/// a difficulty tier. It is mostly a data container.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Difficulty Tier")]
public class DifficultyTier : ScriptableObject {
    /// <summary>
    /// The amount to
    /// modify the move count by.
    /// </summary>
    public int MoveModifier;

    /// <summary>
    /// The amount to modify the shot count by.
    /// </summary>
    public int ShotsModifier;

    /// <summary>
    /// The amount to modify hit points by.
    /// </summary>
    public int HitPointsModifier;
}
